/*
 * Plays an animation element beside the caster and, when the single target is another monster,
 * marks it as the one the caster's next incoming attack is redirected to.
 */
using UnityEngine;

public class ActionRedirect : ActionModifier
{
    public GameObject AnimElement;
    public Vector3 Offset;

    // Use this for initialization
    private void Start()
    {
        Vector3 offset = Offset;
        // The horizontal offset follows the caster's facing, and the element is flipped unless the
        // direction is 1.
        offset.x *= Action.Caster.Direction;
        global::AnimElement.PlayAnimElement(this.AnimElement, Action.Caster.transform.position + offset, Action.Caster.Direction == 1 ? false : true);

        Monster target = (Monster)Action.Target;
        if (target != Action.Caster)
        {
            Action.Caster.SkillManager.RedirectNextAttackToTarget = target;
        }
    }

    public string GetTooltip(BaseAction action)
    {
        return Utils.LOCA("Redirects the next attack on target ally to this Monster.", ELoca.UI) + "\n";
    }
}
