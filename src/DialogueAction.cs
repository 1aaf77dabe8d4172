/*
 * Shows a dialogue box for the narrator's NPC with localized text and title, and finishes only
 * when the dialogue view calls back OnDialogueFinished.
 */
using UnityEngine;

[System.Serializable]
public class DialogueAction : ScriptAction
{
   public GameObject Narrator = null;
   public string Title;

   [TextAreaAttribute]
   public string Text = "Dialogue text";

   public bool IsNarration = false;
   public float AutoCloseTime = 0f;

   public Vector2 Offset = Vector2.zero;

   public override void StartNode(ScriptImpulse impulse)
   {
      

      NPC npc = GetTarget(Narrator).GetComponent<NPC>();

      // IsNarration, AutoCloseTime and Offset are passed to the view unchanged.
      DialogueView.Instance.Open(npc, Utils.LocalizeString(Text), Utils.LocalizeString(Title), OnDialogueFinished, IsNarration, AutoCloseTime, true, Offset);
   }

   protected void OnDialogueFinished()
   {
      Finish();
   }
}
