/*
 * Plans and runs the enemy side's turn. StartTurn resets every enemy's AI and gathers one picked
 * action per action slot of each living enemy into ActionPool. It then scores every ordering of
 * those entries and keeps the best in MonsterOrder. StartMonsterAction plays MonsterOrder one
 * entry at a time: it selects the monster and, after 0.3 seconds, runs its StartPickedAction,
 * which advances the index. It returns false once no entries are left.
 */
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using static MonsterAIManager;

public class MonsterAIManager : AbstractMonsterAIManager
{
    public struct ActionPoolEntry
    {
        public Monster Monster;
        public BaseAction PickedAction;
        public int HitsCount;
        public float DamageScore;
        public int TurnOrder;
    }

    private float bestScore = 0;
    private int currentActionIndex = 0;

    public List<ActionPoolEntry> MonsterOrder { get; protected set; }
    public List<ActionPoolEntry> ActionPool { get; protected set; }

    private List<ActionPoolEntry> TempOrder = new List<ActionPoolEntry>();

    override public bool StartMonsterAction()
    {
        if (currentActionIndex < MonsterOrder.Count)
        {
            CombatController.Instance.SelectMonster(MonsterOrder[currentActionIndex].Monster);
            Timer.StartTimer(this.gameObject, 0.3f, MonsterOrder[currentActionIndex].Monster.AI.StartPickedAction, false);
            return true;
        }
        return false;
    }

    public BaseAction GetCurrentAction()
    {
        return MonsterOrder[currentActionIndex].PickedAction;
    }

    public void IncreaseCurrentAction()
    {
        currentActionIndex++;
    }

    /// <summary>
    /// ResetAI runs for every enemy before any pick, because PickAction reads other monsters'
    /// WillReceiveHeal flags and the growing ActionPool.
    /// </summary>
    public override void StartTurn()
    {
        MonsterOrder.Clear();
        currentActionIndex = 0;
        foreach (Monster monster in CombatController.Instance.Enemies)
        {
            monster.AI.ResetAI();
        }

        foreach (Monster monster in CombatController.Instance.Enemies)
        {
            if (monster.IsDead() == false)
            {
                for (int i = 0; i < monster.CurrentStats.actionCount; ++i)
                {
                    ActionPoolEntry entry;
                    entry.PickedAction = monster.AI.PickAction();
                    entry.Monster = monster;
                    entry.HitsCount = monster.AI.HitsCount;
                    entry.DamageScore = monster.AI.DamageScore;
                    entry.TurnOrder = monster.AI.OrderInTurn;

                    ActionPool.Add(entry);
                }
            }
        }

        bestScore = -10000f;
        IterateActions();

        // Emptied after ordering, so the next turn starts with no earlier picks.
        ActionPool.Clear();
    }

    /// <summary>
    /// Backtracks over every permutation. Each level moves one entry from ActionPool to TempOrder,
    /// recurses, then puts it back at the same index. n entries give n! orderings, for example 24
    /// for 4. With an empty pool nothing is scored and MonsterOrder stays empty.
    /// </summary>
    private void IterateActions()
    {
        for (int i = 0; i < ActionPool.Count; ++i)
        {
            TempOrder.Add(ActionPool[i]);
            ActionPool.RemoveAt(i);
            if (ActionPool.Count > 0)
            {
                IterateActions();
            }
            else
            {
                CheckScore();
            }

            ActionPool.Insert(i, TempOrder[TempOrder.Count - 1]);
            TempOrder.RemoveAt(TempOrder.Count - 1);
        }
    }

    /// <summary>
    /// Adds each entry's DamageScore, raised by 5% for each hit scheduled before it. Example: A
    /// (10, 2 hits) then B (20, 1 hit) scores 10 + 20 × 1.1 = 32, and B then A scores 20 + 10 ×
    /// 1.05 = 30.5, so A goes first. An entry outside its pinned TurnOrder costs 10000.
    /// </summary>
    private void CheckScore()
    {
        float orderScore = 0;
        float scheduledDeadHits = 0;

        for (int i = 0; i < TempOrder.Count; ++i)
        {
            ActionPoolEntry entry = TempOrder[i];
            orderScore += (entry.DamageScore) * (1f + scheduledDeadHits / 20f);
            scheduledDeadHits += entry.HitsCount;

            if (entry.TurnOrder != -1 && entry.TurnOrder != i)
            {
                orderScore -= 10000f;
            }
        }

        if (orderScore > bestScore)
        {
            bestScore = orderScore;
            MonsterOrder.Clear();
            MonsterOrder.AddRange(TempOrder);
        }
    }

    private void Start()
    {
        MonsterOrder = new List<ActionPoolEntry>();
        ActionPool = new List<ActionPoolEntry>();
    }

    private void Update()
    {
    }
}
