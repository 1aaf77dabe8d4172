/*
 * Lists the champions that have been beaten so the player can fight one again. Open fills the menu
 * from ProgressManager's champion scores, last stored first, and starts a cinematic. Selecting an
 * entry locks the list and asks for confirmation. Confirming builds a predefined encounter from
 * that champion and starts combat on the stored MonsterEncounter. Close hides the list, turns off
 * each summary's monster visuals and ends the cinematic.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ChampionChallengeMenu : MonoBehaviour
{
	public MenuList MenuList;
	public tk2dSlicedSprite Background;
	public tk2dTiledSprite Header;

	protected MonsterEncounter encounter;
	/// <summary>
	/// Summaries added on each Open, so that Close can turn off their monster visuals.
	/// </summary>
	protected List<ChampionSummary> championSummaries = new List<ChampionSummary>();

	private void Start()
	{
		this.MenuList.OnItemSelected = this.OnMenuItemSelect;
		this.MenuList.OnSelectionCancelled = this.OnSelectionCancelled;
		this.MenuList.OnItemHovered = this.OnMenuItemHovered;
		this.gameObject.SetActive(false);
	}

	public void Open(MonsterEncounter encounter)
	{
		this.encounter = encounter;
		this.MenuList.Clear();
		// Walks the scores from the last index down to the first, so the most recently stored
		// champion is listed first.
		for(int i = ProgressManager.Instance.ChampionScores.Count - 1; i >= 0; i--)
		{
			ChampionScore score = ProgressManager.Instance.ChampionScores[i];
			Monster monster = GameController.Instance.WorldData.GetReferenceable(score.ChampionId).GetComponent<Monster>();
			MenuListItem item = this.MenuList.AddDisplayable(monster, -1, -1);
			ChampionSummary summary = item.GetComponent<ChampionSummary>();
			summary.SetMonster(monster);
			championSummaries.Add(summary);
		}
		
		Utils.AdjustSizeToMenu(this.MenuList, this.Background, this.Header);
		this.MenuList.Open(true, 0f);
		GameStateManager.Instance.StartCinematic(this, false);
	}

	private void Close()
	{
		this.MenuList.Close(true, false);
		foreach(ChampionSummary summary in championSummaries)
		{
			summary.MonsterVisuals.Disable();
		}
		GameStateManager.Instance.EndCinematic(this);
	}

	protected void OnMenuItemSelect(MenuListItem menuItem)
	{
		// The list stays locked while the popup is open; the confirm and cancel callbacks both
		// unlock it.
		this.MenuList.SetLocked(true);

		string text = menuItem.GetComponent<ChampionSummary>().Monster.GetName();
		PopupController.Instance.ShowRequest(Utils.LOCA("Challenge", ELoca.UI), string.Format(Utils.LOCA("Challenge {0}?", ELoca.UI), text.FormatTextAsInfo()), this.ChallengeConfirm, this.ChallengeCancel);
	}

	protected void ChallengeConfirm()
	{
		this.MenuList.SetLocked(false);

		ChampionSummary summary = this.MenuList.CurrentSelected.GetComponent<ChampionSummary>();
		MonsterEncounter.EncounterConfig champion = new MonsterEncounter.EncounterConfig();
		// If the champion passive names encounter monsters, that whole group is fought; otherwise
		// the champion is fought alone.
		if(summary.Monster.GetComponent<SkillManager>().GetChampionPassive().EncounterMonsters != null && summary.Monster.GetComponent<SkillManager>().GetChampionPassive().EncounterMonsters.Count > 0)
		{
			champion.Monster = summary.Monster.GetComponent<SkillManager>().GetChampionPassive().EncounterMonsters.ToArray();
		}
		else
		{
			champion.Monster = new GameObject[] { summary.Monster.gameObject };
		}
		// The level is taken from the summary: the larger of the passive's encounter level and the
		// player's current spawn level.
		champion.level = summary.LevelValue;
		this.encounter.PredefinedMonsters = champion;
		// Close runs before StartCombat, so the menu's cinematic ends before combat begins.
		Close();
		this.encounter.StartCombat(false, null);
	}

	protected void ChallengeCancel()
	{
		this.MenuList.SetLocked(false);
	}

	protected void OnSelectionCancelled()
	{
		Close();
	}

	protected void OnMenuItemHovered(MenuListItem item)
	{
		// Only summaries in the list currently shown display their monster; the others have their
		// visuals turned off.
		for(int i = 0; i < this.MenuList.ActiveListCount; i++)
		{
			for(int j = 0; j < this.MenuList.CurrentList.Count; j++)
			{
				ChampionSummary summary = this.MenuList.Lists[i][j].gameObject.GetComponent<ChampionSummary>();
				if(i == this.MenuList.CurrentListIndex)
				{
					summary.SetMonster(summary.Monster);
				}
				else
				{
					summary.MonsterVisuals.Disable();
				}
			}
		}
	}
}
