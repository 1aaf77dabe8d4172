/*
 * Whenever the owner debuffs an enemy through a damage action, this appends an extra hit on that
 * enemy. The hit is worth Damage times the action's attack stat (attack 40 gives 20) and lands
 * half a second after the last queued hit.
 */
using UnityEngine;

public class PassiveProliferate : PassiveSkill
{
    public GameObject AnimElement;
    public float Damage = 0.5f;

    public override void OnApplyDebuffToEnemy(Monster applier, BaseAction action, Monster target, BuffManager.DebuffType debuffType)
    {
        // Debuffs applied outside an action pass null here and get no extra hit.
        if (action != null)
        {
            ActionDamage actionDamage = action.GetComponent<ActionDamage>();
            if (null != actionDamage)
            {
                actionDamage.AddDamageToQueue(target, Damage * (float)actionDamage.GetAttackStatValue(), actionDamage.DamageQueue[actionDamage.DamageQueue.Count - 1].hitTime + 0.5f, null, false);
                // A preview only gets the queued damage, so its estimate includes the hit without
                // lengthening the action or starting the effect.
                if (!IsPreview(action))
                {
                    action.Duration += 0.5f;
                    // The effect time is taken from the last queue entry's hitTime minus HitTimer.
                    Timer.StartTimer(target.gameObject, actionDamage.DamageQueue[actionDamage.DamageQueue.Count - 1].hitTime - actionDamage.HitTimer, new Timer.TimeoutFunctionMonster(ProliferateProcEffect), target);
                }
            }
        }
    }

    public void ProliferateProcEffect(Monster target)
    {
        global::AnimElement.PlayAnimElement(this.AnimElement, target.transform.position, false, false);
    }
}
