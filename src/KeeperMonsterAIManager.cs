using System.Collections.Generic;
using UnityEngine;
using RewiredConsts;

/// <summary>
/// Chooses which enemy acts next by trying every order of the monsters that have not acted and
/// adding up their slot ratings.
/// </summary>
public class KeeperMonsterAIManager : AbstractMonsterAIManager
{
    public struct ActionPoolEntry
    {
        public Monster Monster;
        public BaseAction PickedAction;
        public int HitsCount;
        public float DamageScore;
    }

    private void Start()
    {

    }

    private void Update()
    {

    }

    // Start a brand new turn
    public override bool StartMonsterAction()
    {
        // Select the best monster and action to do
        MonsterPool.Clear();
        foreach (Monster monster in CombatController.Instance.Enemies)
        {
            // Monsters that have already acted this turn leave the pool, so the pool size tells
            // which slot is next.
            if (monster.IsDead() || monster.FinishedTurn) continue;

            monster.KeeperAI.RateActions();
            MonsterPool.Add(monster.KeeperAI);
        }

        if (MonsterPool.Count > 0)
        {
            // Starting below zero lets an order whose total is 0 still be chosen.
            bestScore = -1f;
            IterateActions();

            // Select the monster
            CombatController.Instance.SelectMonster(NextActingMonster.Monster);
            // The action waits 0.3 s; NextActingMonster must not change before then.
            Timer.StartTimer(gameObject, 0.3f, StartSelectedAction); // Delay for a nicer display of who's acting and for the AI processing

            return true;
        }
        else return false;
    }

    // Start the selected monster's action (time delay is for a nicer feel)
    protected void StartSelectedAction()
    {
        KeeperMonsterAI.RatedAction action;
        // With 3 in the pool this is the first slot, with 2 the middle and with 1 the last. This
        // must match the rules in CheckScore.
        if (MonsterPool.Count == 3)
            action = NextActingMonster.BestFirstAction;
        else if (MonsterPool.Count == 2)
        {
            // With a dead enemy, two monsters cover the whole turn, so the remaining one may use
            // either its first or its middle rating.
            if (CombatController.Instance.GetFirstDeadMonster(CombatController.Instance.Enemies) >= 0)
                action = NextActingMonster.BestFirstAction.Rating > NextActingMonster.BestMiddleAction.Rating ? NextActingMonster.BestFirstAction : NextActingMonster.BestMiddleAction;
            else
                action = NextActingMonster.BestMiddleAction;
        }
        else
            action = NextActingMonster.BestLastAction;

        // Find out the target to pick & start the action
        ITargetable target = null;
        switch (action.action.TargetType)
        {
            case ETargetType.AllEnemies:
                target = GameController.Instance.Combat.TargetPlayerMonsters;
                break;
            case ETargetType.AllAllies:
                target = GameController.Instance.Combat.TargetEnemies;
                break;
            default:
                // Single-target actions rely on the Target set in RateAction. A slot rated with no
                // target (only the mana term) falls back to the acting monster, an ally.
                target = action.Target != null ? action.Target.TryToTarget(NextActingMonster.Monster) : NextActingMonster.Monster;
                break;
        }

        NextActingMonster.Monster.StartAction(action.action, target);
    }

    // Start a single action in a turn (like some Fast & Slow monsters)
    public override void StartTurn()
    {

    }

    public KeeperMonsterAI NextActingMonster { get; protected set; }

    private List<KeeperMonsterAI> TempOrder = new List<KeeperMonsterAI>();
    private List<KeeperMonsterAI> MonsterPool = new List<KeeperMonsterAI>();

    /// <summary>
    /// Builds every order of the pool by recursion, then puts each element back so the pool is
    /// unchanged afterward. The RemoveAt and Insert calls must stay paired.
    /// </summary>
    private void IterateActions()
    {
        for (int i = 0; i < MonsterPool.Count; i++)
        {
            TempOrder.Add(MonsterPool[i]);
            MonsterPool.RemoveAt(i);

            if (MonsterPool.Count > 0)
                IterateActions();
            else
                CheckScore();

            // Reinserting at the same index keeps i valid for the next pass of the loop.
            MonsterPool.Insert(i, TempOrder[TempOrder.Count - 1]);
            TempOrder.RemoveAt(TempOrder.Count - 1);
        }
    }

    private float bestScore = 0;

    private void CheckScore()
    {
        float score = 0f;
        if (TempOrder.Count == 3)
        {
            score = TempOrder[0].BestFirstAction.Rating + TempOrder[1].BestMiddleAction.Rating + TempOrder[2].BestLastAction.Rating;
        }
        else if (TempOrder.Count == 2)
        {
            // This must match the slot choice in StartSelectedAction, or the scored action is not
            // the one that is performed.
            if (CombatController.Instance.GetFirstDeadMonster(CombatController.Instance.Enemies) >= 0)
                score = Mathf.Max(TempOrder[0].BestFirstAction.Rating, TempOrder[0].BestMiddleAction.Rating) + TempOrder[1].BestLastAction.Rating;
            else
                score = TempOrder[0].BestMiddleAction.Rating + TempOrder[1].BestLastAction.Rating;
        }
        else
        {
            score = TempOrder[0].BestLastAction.Rating;
        }

        if (score > bestScore)
        {
            bestScore = score;
            // Only the first monster of the best order is kept; the next call scores the order
            // again.
            NextActingMonster = TempOrder[0];
        }
    }
}
