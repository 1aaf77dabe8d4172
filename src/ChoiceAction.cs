/*
 * Opens a multiple-choice popup with a localized title and options, and routes the impulse to the
 * output slot matching the picked option. OnChoiceSelected stores the choice and finishes the
 * node, and GetImpulseConnectionIndex then returns it.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ChoiceAction : ScriptAction
{
   public string Title;
   public List<string> Options;

   protected int selectionOption = 0;

   public override void StartNode(ScriptImpulse impulse)
   {
      // Copies the list to an array first so each entry can be replaced by its localized text
      // without changing the serialized Options.
      var localizedOptions = Options.ToArray();
      for (int i = 0; i < Options.Count; ++i)
      {
         localizedOptions[i] = Utils.LocalizeString(Options[i]);
      }
      UIController.Instance.MultiChoicePopup.Open(false,  OnChoiceSelected, Utils.LocalizeString(Title), localizedOptions);
   }

   public override int ConnectionSlots
   {
      get
      {
         // One output slot per option, with one slot when the list is null or empty.
         return Options != null ? Mathf.Max(1, Options.Count) : 1;
      }
   }

   public override int GetImpulseConnectionIndex()
   {
      return selectionOption;
   }

   protected void OnChoiceSelected(int selectedIndex)
   {
      selectionOption = selectedIndex;
      Finish();
   }
}
