/*
 * Scores a finished fight. Reset clears the counters, ActionStarted runs for each player monster
 * action, and OnEndPlayerTurn runs at each end of a player turn. CalculateResult then adds
 * difficulty, turn, healthiness and overkill points into TotalPoints and maps them to stars and
 * reward multipliers. CalculateResult raises MonsterHealthinessPercent to a power and adds to
 * OverkillDamagePercent in place, so it is meant to run once per Reset.
 */
using UnityEngine;

public class CombatResult
{
    /// <summary>
    /// Sum of the acting monster's level, added once per action; divided by totalActionsCount, it
    /// weights the player level by how often each monster acted.
    /// </summary>
    private int totalLevelCount;
    private int totalActionsCount;

    /// <summary>
    /// Counts OnEndPlayerTurn calls, including the first one, which is skipped.
    /// </summary>
    private int healthinessTurnCount;

    public int EnemyDifficulty { get; set; }
    public int TurnsPlayed { get; set; }
    public int MonsterActed { get; set; }
    public int TurnPoints { get; set; }
    public int MonsterHealthiness { get; set; }
    public float MonsterHealthinessPercent { get; set; }
    public int TotalPoints { get; set; }
    public int StarsGained { get; set; }
    public float OverkillDamagePercent { get; set; }
    public int OverkillDamagePoints { get; set; }
    public int DotDamageCount { get; set; }

    // Rewards
    public float RareLootChance { get; protected set; }
    public float GoldBonus { get; protected set; }

    public void Reset()
    {
        TurnsPlayed = 0;
        MonsterActed = 0;
        totalLevelCount = 0;
        totalActionsCount = 0;

        MonsterHealthinessPercent = 1.0f;
        healthinessTurnCount = 0;

        OverkillDamagePercent = 0;
        DotDamageCount = 0;
    }

    public void ActionStarted(Monster monster)
    {
        totalActionsCount += 1;
        totalLevelCount += monster.Level;

        // Actions within the current player turn; reset when the turn completes, so a non-zero
        // value at the end means a partial turn.
        MonsterActed += 1;

        // Player ends turn if all monsters acted
        bool playerTurnOver = true;
        foreach (Monster mon in CombatController.Instance.PlayerMonsters)
        {
            // The turn is over when no living monster still has an unfinished turn.
            if(!mon.FinishedTurn && !mon.IsDead())
            {
                playerTurnOver = false;
            }
        }

        if (playerTurnOver)
        {
            TurnsPlayed += 1;
            MonsterActed = 0;
        }
    }

    public void OnEndPlayerTurn()
    {
        healthinessTurnCount += 1;

        // Dont count first turn
        if (healthinessTurnCount == 1)
            return;

        var cont = GameController.Instance.Combat;
        float healthiness = 0;
        int monsterCount = cont.PlayerMonsters.Count;
        for (int i = 0; i < cont.PlayerMonsters.Count; i++)
        {
            healthiness += cont.PlayerMonsters[i].CurrentHealth / (float)cont.PlayerMonsters[i].MaxHealth;
        }
        // Average fraction of health across player monsters, dead ones included. The running mean
        // below stores the second call's value directly ((P*0 + h)/1) and averages in later ones,
        // e.g. 0.8 then 0.6 gives 0.7.
        healthiness /= monsterCount;

        // Add current healthiness plus previous ones
        MonsterHealthinessPercent = (MonsterHealthinessPercent * (healthinessTurnCount - 2) + healthiness) / (healthinessTurnCount - 1);
    }

    public void CalculateResult()
    {
        var cont = GameController.Instance.Combat;

        // Generate a difficulty based monster level and stats
        float playerLevel = 0;
        float enemyLevel = 0;
        float enemyStats = 0;

        if (totalActionsCount != 0)
        {
            // The +1 is added after averaging; levels 5, 5 and 6 over three actions give about
            // 6.33.
            playerLevel = totalLevelCount / (float)totalActionsCount + 1;
        }

        for (int i = 0; i < cont.Enemies.Count; i++)
        {
            enemyLevel += cont.Enemies[i].Level;

            int difficulty = cont.Enemies[i].DifficultyRating;
            if(cont.Enemies[i].Shift != EShift.Normal)
            {
                // A non-Normal shift counts as one step more difficult.
                difficulty += 1;
            }

            // Example: difficulty 2 with a shift becomes 3 and adds 900 plus the stat bonus.
            enemyStats += difficulty * 250 + 150 + cont.Enemies[i].CurrentStats.DifficultyRatingBonus;
        }

        // If enemy count is less than 3, decrease certain point rewards
        // unless you only have one monster left, then increase points
        if (cont.Enemies.Count < Constants.ACTIVE_MONSTER_COUNT)
        {
            // With fewer enemies than active slots, a full player team halves enemyStats (not for
            // champions), and a reduced team multiplies them by 1.5.
            if (PlayerController.Instance.Monsters.Active.Count >= Constants.ACTIVE_MONSTER_COUNT)
            {
                if (!CombatController.Instance.CurrentEncounter.IsChampion)
                {
                    enemyStats *= 0.5f;
                }
            }
            else
            {
                enemyStats *= 1.5f;
            }
        }

        enemyLevel /= cont.Enemies.Count;
        float difficultyPoints = 300 + enemyStats;
        if (playerLevel > enemyLevel)
        {
            // Overleveled: each level of gap removes a twelfth, down to a floor of 0.25, so a gap
            // of 3 gives 0.75. Underleveled: each level adds a twentieth, up to double, so a gap
            // of 5 gives 1.25.
            difficultyPoints *= Mathf.Max(12 + enemyLevel - playerLevel, 3) / 12;
        }
        else
        {
            difficultyPoints *= Mathf.Min(20 + enemyLevel - playerLevel, 40) / 20;
        }
        EnemyDifficulty = (int)difficultyPoints;

        // 8000 base turn points - minus 1500 (1000 for champions) points per turn
        TurnPoints = 8000;
        int turnCost = CombatController.Instance.CurrentEncounter.IsChampion ? 1000 : 1500;
        TurnPoints -= TurnsPlayed * turnCost;
        if (MonsterActed > 0)
        {
            // A partial turn costs its share by monsters acted, in integer math: 2 of 3 with cost
            // 1500 deducts 1000, so three full turns plus that leave 8000 - 4500 - 1000 = 2500.
            TurnPoints -= turnCost - ((Constants.ACTIVE_MONSTER_COUNT - MonsterActed) * turnCost / Constants.ACTIVE_MONSTER_COUNT);
        }

        // 3500 points at 100% healthiness - 0 points at 0% healthiness
        MonsterHealthinessPercent = Mathf.Pow(MonsterHealthinessPercent, 1.5f);
        // The power of 1.5 favours high averages: 0.7 becomes about 0.586, worth about 2049
        // points.
        MonsterHealthiness = (int)(MonsterHealthinessPercent * 3500);

        // Each counted DoT adds 3%, and each player buff and enemy debuff adds 1%; every full 1.0
        // is worth 3000 points.
        OverkillDamagePercent += DotDamageCount * 3.0f / 100;

        foreach (Monster mon in CombatController.Instance.PlayerMonsters)
        {
            OverkillDamagePercent += mon.BuffManager.BuffCount / 100.0f;
        }

        foreach (Monster mon in CombatController.Instance.Enemies)
        {
            OverkillDamagePercent += mon.BuffManager.GetTotalDebuffCount() / 100.0f;
        }

        OverkillDamagePoints = Mathf.RoundToInt(OverkillDamagePercent * 3000);

        TotalPoints = Mathf.Max(0, EnemyDifficulty + TurnPoints + MonsterHealthiness + OverkillDamagePoints);

        // 2000 points per star, max 5 stars, min 1 star
        StarsGained = Mathf.Clamp(TotalPoints / 2000, 1, 5);

        // The cases cover the whole clamped range, so both reward values are always set here.
        switch (StarsGained)
        {
            case 1:
                RareLootChance = 0.2f;
                GoldBonus = 1.0f;
                break;
            case 2:
                RareLootChance = 0.3f;
                GoldBonus = 1.1f;
                break;
            case 3:
                RareLootChance = 0.4f;
                GoldBonus = 1.2f;
                break;
            case 4:
                RareLootChance = 0.6f;
                GoldBonus = 1.3f;
                break;
            case 5:
                RareLootChance = 1.0f;
                GoldBonus = 1.5f;
                break;
        }
    }
}
