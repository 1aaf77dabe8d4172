/*
 * Lists an NPC's duel challenges in order, enabling each one up to and including the first that is
 * not yet completed and disabling the rest. Finished challenges show a completion icon. Open
 * builds the list and starts a cinematic. Picking an item passes its index to the NPC and then
 * closes; cancelling only closes.
 */
using UnityEngine;
using System.Collections.Generic;

public class DuelChallengeMenu : MonoBehaviour
{
	public MenuList MenuList;
	public tk2dTiledSprite Header;
	public tk2dSlicedSprite Background;

	public bool IsOpen
	{ get; protected set; }

	protected DuelChallengeNPC npc;
	protected List<string> boolsList = new List<string>();
	/// <summary>
	/// Stays true while every challenge added so far has its progress bool set; AddMenuItem reads
	/// and updates it.
	/// </summary>
	protected bool completedPreviousChallgenge = true;

	void Start()
	{
		gameObject.SetActive(false);

		MenuList.OnItemSelected += OnItemSelected;
		MenuList.OnSelectionCancelled += OnSelectionCancelled;
	}

	public void Open(DuelChallengeNPC npc, List<DuelChallengeNPC.Challenge> challenges)
	{
		if (IsOpen)
			return;
		
		MenuList.Clear();

		// Reset before building so the first challenge is always enabled.
		completedPreviousChallgenge = true;

		// build the menu
		for (int i = 0; i < challenges.Count; i++)
			AddMenuItem(challenges[i].Title, challenges[i].VariableName);

		this.npc = npc;
		GameStateManager.Instance.StartCinematic(this);
		gameObject.SetActive(true);
		IsOpen = true;

		Utils.AdjustSizeToMenu(MenuList, Background, Header);

		MenuList.Open();
	}

	void AddMenuItem(string title, string variable)
	{
		MenuListItem item = MenuList.AddTextItem(title);
		// With progress bools true, false, true: the first item is enabled with its icon, the
		// second is enabled without an icon and clears the flag, and the third is disabled.
		if (completedPreviousChallgenge)
        {
			item.SetDisabled(false);
			if (ProgressManager.Instance.GetBool(variable))
				item.GetComponent<DuelChallengeMenuItem>().CompleteIcon.gameObject.SetActive(true);
			else
            {
                item.GetComponent<DuelChallengeMenuItem>().CompleteIcon.gameObject.SetActive(false);
                completedPreviousChallgenge = false;
            }
		}
		else
        {
            item.GetComponent<DuelChallengeMenuItem>().CompleteIcon.gameObject.SetActive(false);
            item.SetDisabled(true);
        }
	}

	public void Close()
	{
		MenuList.Close();

		IsOpen = false;
		npc = null;
		GameStateManager.Instance.EndCinematic(this);
	}

	protected void OnItemSelected(MenuListItem menuItem)
	{
        // Items were added in challenge order, so the list index is the challenge index. The npc
        // is used before Close sets it to null.
        npc.ChallengeSelected(MenuList.CurrentIndex);
		Close();
	}

    // MENU STUFF
    protected void OnSelectionCancelled()
    {
        Close();
    }
}
