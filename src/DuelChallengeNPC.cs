/*
 * An NPC offers its challenge list through the duel UI. Picking a challenge starts that
 * challenge's encounter. The result arrives in OnEncounterCompleted, which shows one or two
 * dialogue lines chained through DialogueFinished. After the last line closes, a first-time win
 * sets the challenge's progress flag and grants its reward.
 */
using UnityEngine;
using System.Collections.Generic;

public class DuelChallengeNPC : Interactable {

	[System.Serializable]
	public struct Challenge
	{
		public string Title;
		public string VariableName;
		public GameObject Encounter;
		public GameObject Reward;
		public int Quantity;
	}

	public List<Challenge> Challenges;

	protected int currentChallengeIndex;
	protected bool wonCombat;
	
	/// <summary>
	/// Holds a second line to show when the first dialogue closes. It is emptied so that the next
	/// close moves on to the reward step.
	/// </summary>
	protected string queuedDialogue = string.Empty;

	public void Open()
	{
		UIController.Instance.DuelChallenge.Open(this, Challenges);
	}

	public void ChallengeSelected(int index)
	{
		currentChallengeIndex = index;
		Challenges[index].Encounter.GetComponent<MonsterEncounter>().StartCombat();
	}

	public void OnEncounterCompleted(bool wonCombat)
	{
		this.wonCombat = wonCombat;
		if (wonCombat) {
			// The last challenge in the list gets a closing message, but its reward is still
			// granted on a first win in DialogueFinished.
			if (currentChallengeIndex == Challenges.Count - 1) {
				ShowDialogue(Utils.LOCA("I used my strongest Monsters and I tried my very best - but still you beat me.", ELoca.Dialogue));
				queuedDialogue = Utils.LOCA("Looks like there's nothing else I can teach you, then. Congratulations.", ELoca.Dialogue);
			} else {
				ShowDialogue(Utils.LOCA("You defeated my Monster team! I can see that you did a good job raising your Monsters. ", ELoca.Dialogue));
				// The flag is already set when this challenge's reward was claimed before, so the
				// reward sentence is left out.
				if (ProgressManager.Instance.GetBool(Challenges[currentChallengeIndex].VariableName)) {
					queuedDialogue = Utils.LOCA("But I also have other Teams prepared if you're ready for another challenge.", ELoca.Dialogue);
				} else {
					queuedDialogue = Utils.LOCA("But I also have other Teams prepared if you're ready for another challenge. For now, take your reward - you've earned it.", ELoca.Dialogue);
				}
			}
		} else {
			ShowDialogue(Utils.LOCA("Looks like you still have more to learn. You can always return to challenge me again when you feel ready for it.", ELoca.Dialogue));
		}
	}

	private void ShowDialogue(string text)
	{
		DialogueView.Instance.Open(GetComponent<NPC>(), text, string.Empty, DialogueFinished);
	}

	private void DialogueFinished()
	{
		if (queuedDialogue != string.Empty) {
			ShowDialogue(queuedDialogue);
			queuedDialogue = string.Empty;
		} else {
			if (wonCombat) {
				// The flag guards the reward, so each challenge pays out once.
				if (!ProgressManager.Instance.GetBool(Challenges[currentChallengeIndex].VariableName)) {
					ProgressManager.Instance.SetBool(Challenges[currentChallengeIndex].VariableName);

					var item = Challenges[currentChallengeIndex].Reward.GetComponent<BaseItem>();
					var quantity = Challenges[currentChallengeIndex].Quantity;

					UIController.Instance.PopupController.ShowReceiveItem(item, quantity);
					PlayerController.Instance.Inventory.AddItem(item, quantity);
				}
			}
		}
	}
}
