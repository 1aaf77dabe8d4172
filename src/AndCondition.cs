/*
 * Acts as an AND join in a node graph: it lets execution pass on only after each incoming
 * connection has fired. On the first impulse it counts how many slots, across all nodes of the
 * script owner, point at it, and every StartNode adds one received input. Evaluate compares the
 * two counts, and FinishNode resets the received count for the next round.
 */
using UnityEngine;


[System.Serializable]
public class AndCondition : ScriptCondition
{
   protected int inputCount = 0;
   protected int inputsReceived = 0;

   public override int ConnectionSlots
   {
      get
      {
         return 1;
      }
   }


   public override Color GetConnectionColor(int connectionSlot)
   {
      return Color.white;
   }

   public override void StartNode(ScriptImpulse impulse)
   {
      // The count is worked out once and cached; a slot that lists this node twice counts as two
      // inputs.
      if(inputCount == 0)
      {
         foreach(ScriptNode node in impulse.ScriptOwner.Nodes)
         {
            foreach(ConnectionSlot slot in node.Connections)
            {
               foreach(ScriptNode targetNode in slot.Connections)
               {
                  if(targetNode == this)
                  {
                     inputCount++;
                  }
               }
            }
         }
      }
      inputsReceived ++;
   }

   protected override bool EvaluateCondition()
   {
      //Not used
      return true;
   }

   public override bool Evaluate()
   {
      return inputsReceived >= inputCount;
   }

   public override void FinishNode(ScriptImpulse impulse)
   {
      // Passing on starts a new round, so the next pass again waits for every input.
      inputsReceived = 0;
   }

   public override bool IsFinished()
   {
      return true;
   }

   

}
