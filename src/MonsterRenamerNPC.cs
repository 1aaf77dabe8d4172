/*
 * Renames a monster through a chain of callbacks: two dialogue lines, a confirmation popup, then
 * the monster selector in SelectRenameTarget mode. SelectMonster stores the monster, starts a
 * cinematic and opens the name menu, and ConfirmName ends the cinematic before applying the name.
 */
using UnityEngine;

public class MonsterRenamerNPC : Interactable
{
	protected Monster monster;

	public override bool ConsumesInteraction()
	{
		return true;
	}

	public override void Interact()
	{
		DialogueView.Instance.Open(GetComponent<NPC>(), "An individual Monster's name is important for a successful bond between Keeper and Monster.", string.Empty, ConfirmedFirstDialogue);
	}

	private void ConfirmedFirstDialogue()
	{
		DialogueView.Instance.Open(GetComponent<NPC>(), "If you like, I can change one of your Monsters' nicknames. It will still obey when you call it by its new name.", string.Empty, ConfirmSecondDialogue);
	}

	private void ConfirmSecondDialogue()
	{
		PopupController.Instance.ShowRequest("Renaming", "Rename a monster?", ChooseMonster);
	}

	private void ChooseMonster()
	{
		IngameMenuController.Instance.MonsterSelector.Open(MonsterSelector.MonsterSelectType.SelectRenameTarget, base.gameObject);
	}

	public void SelectMonster(Monster monster)
	{
		this.monster = monster;
		GameStateManager.Instance.StartCinematic(this);
		UIController.Instance.NameMenu.Open("Rename Monster", monster.GetName(), ConfirmName);
	}

	private void ConfirmName(string name)
	{
		GameStateManager.Instance.EndCinematic(this);
		monster.NameMonster(name);
	}
}
