/*
 * Offers a trade popup with Buy, Sell and Cancel, plus an extra question option in one specific
 * scene. Buy or Sell opens the trade menu for the script owner, with Sell passing true; in that
 * scene the extra option answers with a dialogue line instead. The node finishes as soon as any
 * option is chosen.
 */
using UnityEngine;

[System.Serializable]
public class TradeAction : ScriptAction
{
   public override void StartNode(ScriptImpulse impulse)
   {
		if (GameController.Instance.CurrentSceneName == "MountainPath_Center3")
		{
			MultiChoicePopup.Instance.Open(true, OnPopupConfirmed, Utils.LOCA("Trade", ELoca.UI), new string[] {  Utils.LOCA("Buy", ELoca.UI), 
               Utils.LOCA("Sell", ELoca.UI), Utils.LOCA("Old Buran?", ELoca.Dialogue), Utils.LOCA("Cancel", ELoca.UI) });
		}
		else
		{
			MultiChoicePopup.Instance.Open(true, OnPopupConfirmed, Utils.LOCA("Trade", ELoca.UI), new string[] {  Utils.LOCA("Buy", ELoca.UI), 
               Utils.LOCA("Sell", ELoca.UI), Utils.LOCA("Cancel", ELoca.UI) });
		}
   }

   protected void OnPopupConfirmed(int selection)
   {
		Finish ();

      // Index 0 is Buy and 1 is Sell in both menus; Cancel is index 2 or 3 depending on the scene,
      // and leads to no branch.
      if (selection == 0 || selection == 1)
      {
         UIController.Instance.TradeMenu.Open(ScriptOwner.gameObject, selection == 1);         
      }
		
		// The scene check stops index 2 from being read as the extra option in the menu where
		// index 2 is Cancel.
		if (selection == 2 && GameController.Instance.CurrentSceneName == "MountainPath_Center3")
		{
			DialogueView.Instance.Open(ScriptOwner.GetComponent<NPC>(), Utils.LOCA("Old Buran? You can find him heading further west.", ELoca.Dialogue), 
               string.Empty, null, false, 0f, true, Vector3.zero);
		}
	}
}
