/*
 * A list entry showing a passive skill's icon and name, with both hidden when no skill is set.
 */
using UnityEngine;

public class SkillMenuItem : MenuListItem {

    public PassiveSkill Skill { get; protected set; }
    public void SetSkill(PassiveSkill skill)
    {
        Skill = skill;
		if (skill != null)
		{
			icon.SetSprite(skill.GetIcon());
			text.text = skill.GetName();            
        }
		text.gameObject.SetActive(skill!=null);
		icon.gameObject.SetActive(skill != null);
    }
	
    /// <summary>
    /// Takes the parent's x, so the target keeps in line with the list horizontally.
    /// </summary>
    public override Vector3 GetTargetPosition()
    {
        var pos = transform.position;
        pos.x = transform.parent.transform.position.x;
        return pos;
    }
}
