/*
 * Displays a skill's icon as an entry in a selection view, giving the icon sprite as its bounds
 * and its own position as the target. The outline starts hidden and is recoloured every frame.
 */
using UnityEngine;

public class BaseSkillIcon : MonoBehaviour, ISelectionViewSelectable
{
	public tk2dSprite Icon;
	public tk2dTiledSprite Outline;

	public BaseSkill Skill { get; protected set; }

	private void Start()
	{
		this.Outline.gameObject.SetActive(false);
	}

	private void Update()
	{
		this.Outline.color = GameDefines.GetLearnedSkillColor();
	}

	public void SetSkill(BaseSkill skill)
	{
		this.Skill = skill;
		this.gameObject.SetActive(true);
		this.Icon.SetSprite(skill.GetIcon());
	}

	public tk2dBaseSprite GetBoundingSprite()
	{
		return this.Icon;
	}

	public Vector3 GetTargetPosition()
	{
		return this.transform.position;
	}

	public virtual Vector3 GetArrowOffset()
	{
		return Vector3.zero;
	}
}
