/*
 * Lets a monster avoid death once while TriggeredPhoenixAffinity is unset. The first PreventDeath
 * call sets that flag, plays the effect, returns true and schedules a heal one second later. Every
 * later call returns false.
 */
using UnityEngine;

public class PassivePhoenixAffinity : PassiveSkill
{
    public GameObject AnimElement;
    public float HealAmount = 0.25f;

    public override bool PreventDeath(Monster monster)
    {
        if (!monster.TriggeredPhoenixAffinity)
        {
            monster.TriggeredPhoenixAffinity = true;
            global::AnimElement.PlayAnimElement(this.AnimElement, monster.transform.position, false, false);
            Timer.StartTimer(monster.gameObject, 1f, new Timer.TimeoutFunctionMonster(PhoenixAffinityTrigger), monster);
            return true;
        }
        return false;
    }

    private void PhoenixAffinityTrigger(Monster monster)
    {
        // For example, MaxHealth 200 with HealAmount 0.25 and healMultiplicator 1 heals 50.
        var amount = Mathf.RoundToInt(monster.MaxHealth * HealAmount * monster.CurrentStats.healMultiplicator);
        monster.Heal(monster, amount, true, false, false);
        monster.Animator.Play("idle");
    }
}
