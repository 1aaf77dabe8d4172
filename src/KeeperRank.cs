/*
 * Derives the player's keeper rank from the number of recorded champion scores, using a fixed
 * champion threshold per rank, and supplies localized rank names and the feature some ranks
 * unlock. The current rank, the next rank and the champions still needed all come from the same
 * threshold table.
 */
using UnityEngine;

public class KeeperRank : MonoBehaviour
{
    public string GetKeeperRankName(EKeeperRank rank)
    {
        switch(rank)
        {
            case EKeeperRank.KeeperAspirant:
                return Utils.LOCA("Keeper Aspirant", ELoca.KeeperRank);
            case EKeeperRank.KeeperNovice:
                return Utils.LOCA("Keeper Novice", ELoca.KeeperRank);
            case EKeeperRank.KeeperSeeker:
                return Utils.LOCA("Keeper Seeker", ELoca.KeeperRank);
            case EKeeperRank.KeeperLancer:
                return Utils.LOCA("Keeper Lancer", ELoca.KeeperRank);
            case EKeeperRank.KeeperRanger:
                return Utils.LOCA("Keeper Ranger", ELoca.KeeperRank);
            case EKeeperRank.KeeperKnight:
                return Utils.LOCA("Keeper Knight", ELoca.KeeperRank);
            case EKeeperRank.KeeperDragoon:
                return Utils.LOCA("Keeper Dragoon", ELoca.KeeperRank);
            case EKeeperRank.KeeperMaster:
                return Utils.LOCA("Keeper Master", ELoca.KeeperRank);
        }
        return string.Empty;
    }

    public EKeeperRank GetKeeperRank()
    {
        int championsBeaten = ProgressManager.Instance.ChampionScores.Count;
        // Walks ranks in ascending value and stops at the first one not yet reached, so rank
        // values must rise with their thresholds. With 6 champions Lancer needs 7, so Seeker is
        // returned; with 20 or more the loop never stops early and Master is returned.
        foreach (EKeeperRank rank in System.Enum.GetValues(typeof(EKeeperRank)))
        {
            if(championsBeaten < GetChampionsRequiredForRank(rank))
            {
                // The first rank needs 0, so championsBeaten is never below it and rank-1 never falls below
                // the first rank.
                return rank-1;
            }
        }
        return EKeeperRank.KeeperMaster;
    }

    public EKeeperRank GetNextKeeperRank()
    {
        EKeeperRank current = GetKeeperRank();
        if (current == EKeeperRank.KeeperMaster)
            return EKeeperRank.KeeperMaster;
        return current + 1;
    }

    public int GetChampionsRequiredForNextRank()
    {
        EKeeperRank current = GetKeeperRank();
        if (current == EKeeperRank.KeeperMaster)
            return 0;
        // With 6 champions the current rank is Seeker and the next is Lancer at 7, leaving 1 to
        // go.
        return GetChampionsRequiredForRank(current + 1) - ProgressManager.Instance.ChampionScores.Count;
    }

    public int GetChampionsRequiredForRank(EKeeperRank rank)
    {
        switch (rank)
        {
            case EKeeperRank.KeeperAspirant:
                return 0;
            case EKeeperRank.KeeperNovice:
                return 3;
            case EKeeperRank.KeeperSeeker:
                return 5;
            case EKeeperRank.KeeperLancer:
                return 7;
            case EKeeperRank.KeeperRanger:
                return 10;
            case EKeeperRank.KeeperKnight:
                return 13;
            case EKeeperRank.KeeperDragoon:
                return 16;
            case EKeeperRank.KeeperMaster:
                return 20;
        }
        return 0;
    }

    public string GetNewAvailableRankFeature()
    {
        EKeeperRank rank = GetKeeperRank();
        // Only Novice and Seeker name a feature; every other rank yields an empty string.
        switch (rank)
        {
            case EKeeperRank.KeeperNovice:
                return Utils.LOCA("Duel Circle", ELoca.UI);
            case EKeeperRank.KeeperSeeker:
                return Utils.LOCA("Infinity Arena", ELoca.UI);
        }

        return string.Empty;
    }
}
