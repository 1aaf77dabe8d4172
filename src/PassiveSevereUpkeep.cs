/*
 * Each burn or poison tick the owner causes gives the ticked enemy a TriggerChance roll for one
 * Wound stack. Wound is also returned for overlay display.
 */
using UnityEngine;

public class PassiveSevereUpkeep : PassiveSkill
{
    public float TriggerChance = 0.5f;

    public override SpecialBuff GetOverlaySpecialBuff(BuffManager buffManager)
    {
        return BuffManager.CreateSpecialBuff(BuffManager.ESpecialBuff.Wound);
    }

    public override void OnTriggerBurnDamage(Monster monster, Monster enemy, int damage, float intensity)
    {
        TriggerEffect(enemy);
    }

    public override void OnTriggerPoisonDamage(Monster monster, Monster enemy, int damage, float intensity)
    {
        TriggerEffect(enemy);
    }

    private void TriggerEffect(Monster enemy)
    {
        // Every tick rolls on its own, so a burn tick and a poison tick on the same enemy can each
        // add a stack.
        if (Random.Range(0f, 1f) < this.TriggerChance)
        {
            enemy.BuffManager.AddSpecialBuff(BuffManager.ESpecialBuff.Wound, 1, true);
        }
    }
}
