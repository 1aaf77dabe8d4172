/*
 * Turns the caster's current shield into extra damage on the first queued hit and empties the
 * shield unless the action is only a preview; a shield of 40 with Multiplicator 1.5 adds 60.
 */
using UnityEngine;

public class ActionShieldBurst : ActionModifier
{
	public float Multiplicator = 1;

	public override void OnActionDamageStarted(ActionDamage actionDamage)
	{
		ActionDamage.DamageQueueItem item = actionDamage.DamageQueue[0];

		item.baseDamage += actionDamage.Action.Caster.Shield * Multiplicator;

		actionDamage.DamageQueue[0] = item;

		if (!IsPreview())
		{
			actionDamage.Action.Caster.Shield = 0;
			actionDamage.Action.Caster.CalculateCurrentStats();
		}
	}
}
