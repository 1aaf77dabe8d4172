/*
 * Starts a monster encounter and routes the impulse by its outcome: slot 0 after a loss, slot 1
 * after a win. OnEncounterCompleted stores the result and finishes the node, and
 * GetImpulseConnectionIndex reads that result afterwards.
 */
using UnityEngine;

public class StartCombatAction : ScriptAction
{
   public GameObject MonsterEncounter;

   protected bool wonCombat;

   public override void StartNode(ScriptImpulse impulse)
   {
      NPC npc = ScriptOwner.GetComponent<NPC>();
      MonsterEncounter encounter = MonsterEncounter.GetComponent<MonsterEncounter>();
      encounter.OnEncounterCompleted += OnEncounterCompleted;
      encounter.StartCombat(false);
   }

   public override int ConnectionSlots
   {
      get
      {
         return 2;
      }
   }

   public override Color GetConnectionColor(int connectionSlot)
   {
      if (connectionSlot == 0)
      {
         // Slot 0, the loss branch, is drawn orange-red; slot 1, the win branch, is drawn green.
         return new Color(1f,0.3f,0f);
      }
      else
      {
         return new Color(0.0f, 1f, 0.5f);
      }
   }

   protected void OnEncounterCompleted(bool wonCombat)
   {
      this.wonCombat = wonCombat;
      Finish();
   }

   public override int GetImpulseConnectionIndex()
   {
      return wonCombat ? 1 : 0;
   }
}
