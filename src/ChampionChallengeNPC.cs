/*
 * An NPC whose interaction opens the champion challenge window for its assigned MonsterEncounter.
 */
using UnityEngine;

public class ChampionChallengeNPC : Interactable
{
    public MonsterEncounter Encounter;

    public override bool ConsumesInteraction()
    {
       return true;
    }

    public override void Interact()
    {
        UIController.Instance.ChampionChallenge.Open(Encounter);        
    }
}
