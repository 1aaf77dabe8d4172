/*
 * Counts hits during a combat round. HitCounter raises the damage multiplier by 5% per hit for the
 * whole round. LastAttackHitCounter covers a single action and is shown as a combo message when
 * ActionFinished finds monsters still to act.
 */
using UnityEngine;

public class ComboMeter : MonoBehaviour
{

    public int HitCounter { get; private set; }
    public int LastAttackHitCounter { get; private set; }

    public ComboMessage.ComboType ComboType { get; set; }

    public float GetDamageMultiplicator()
    {
        // Example: four hits give 1.2.
        return 1.0f + HitCounter * 0.05f;
    }

    public void StartCombatRound(bool switchView)
    {
        HitCounter = 0;
        LastAttackHitCounter = 0;

        if (switchView)
        {
            if (UIController.Instance.CombatUI.ComboView.IsVisible)
            {
                UIController.Instance.CombatUI.ComboView.Hide(true);
            }
            else
            {
                UIController.Instance.CombatUI.ComboView.Show();
            }
        }
    }

    public void TriggerHit()
    {
        HitCounter += 1;
        LastAttackHitCounter += 1;
    }

    public void ActionFinished()
    {
        int monsterCount = 0;

        // Enemy turns are counted only in keeper battles.
        if (!CombatController.Instance.IsPlayerTurn && !CombatController.Instance.CurrentEncounter.IsKeeperBattle)
        {
            return;
        }

        if (CombatController.Instance.IsPlayerTurn)
        {
            foreach (Monster mon in CombatController.Instance.PlayerMonsters)
            {
                if (!mon.IsDead() && !mon.FinishedTurn)
                {
                    monsterCount += 1;
                }
            }
        }
        else
        {
            foreach (Monster mon in CombatController.Instance.Enemies)
            {
                if (!mon.IsDead() && !mon.FinishedTurn)
                {
                    monsterCount += 1;
                }
            }
        }

        // No message appears after the side's last action.
        if (monsterCount > 0)
        {
            CombatUIController.Instance.ComboMessage.ShowMessage(LastAttackHitCounter, ComboType);
        }

        LastAttackHitCounter = 0;
        // The hit display updates half a second later.
        Timer.StartTimer(gameObject, 0.5f, CombatUIController.Instance.ComboView.UpdateHits);
    }
}
