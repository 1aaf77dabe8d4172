/*
 * Runs the pre-battle screen where the player picks which monsters fight and in what order, or
 * retreats. Open fills the enemy and player summary slots, gives the first filled player slots
 * default orders, and sets up the three buttons; Update opens the button menu once the game state
 * reaches combat. Picking goes through MonsterSelected and MonsterSelectionCancelled, which raise
 * and lower selectedMonsterCount as orders are given and taken back; StartCombat then hands the
 * ordered monsters to CombatController. OpenBackupSelect reuses the same summaries during battle
 * to swap a backup monster into the first dead player slot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StartCombatMenu : MonoBehaviour
{
	/// <summary>
	/// True from OpenBackupSelect until a backup is picked; while set, MonsterSelected swaps in a
	/// backup and cancelling the monster menu does nothing.
	/// </summary>
	public bool IsBackupSelect
	{
		get;
		protected set;
	}

	public void Open()
	{
		// Remembered so Close saves options only when the combat speed changed while the screen
		// was open.
		this.combatSpeedOnOpen = OptionsManager.Instance.OptionsData.CombatSpeed;
		// The trainer and the encounter each get a chance to run their script before the screen
		// appears; either may lack a ScriptOwner, and then it is skipped.
		if (CombatController.Instance.CurrentEncounter.Trainer != null)
		{
			ScriptOwner trainerScriptOwner = CombatController.Instance.CurrentEncounter.Trainer.GetComponent<ScriptOwner>();
			if (trainerScriptOwner != null)
			{
				trainerScriptOwner.StartCombatScreen();
			}
		}
		ScriptOwner encounterScriptOwner = CombatController.Instance.CurrentEncounter.GetComponent<ScriptOwner>();
		if (encounterScriptOwner != null)
		{
			encounterScriptOwner.StartCombatScreen();
		}
		base.gameObject.SetActive(true);
		// Mirrors the menu to the side given by the sign of Direction, starting from the position
		// captured in Awake: with an origin x of -50, Direction 1 gives 50 and Direction -1 gives
		// -50. The opening animation's root is refreshed afterwards so it animates from the new
		// spot.
		this.Menu.transform.localPosition = Utils.VectorChangeX(this.MenuOriginPos, Mathf.Abs(this.MenuOriginPos.x) * CombatController.Instance.Direction);
		this.Menu.OpeningAnim.UpdateOriginalRootPos();
		// Outside the combat state the menu stays hidden; because isOpen is set below, Update
		// opens it once the state switches.
		if (GameStateManager.Instance.State.IsState(GameStateManager.GameStates.Combat))
		{
			this.Menu.Open(true, 0.2f);
		}
		else
		{
			this.Menu.gameObject.SetActive(false);
		}
		// Reset before SetDefaultMonsters so the default orders start at 0.
		this.selectedMonsterCount = 0;
		GameController.Instance.SFX.PlaySFX(GameController.Instance.SFX.SFXMonsterTurn, 1f, 1f);
		// Enemy slots face the opposite way (-Direction) and are staggered by 0.05 s each; enemy i
		// shows order i, and unused slots are emptied with order -1.
		for (int i = 0; i < Constants.ACTIVE_MONSTER_COUNT; i++)
		{
			if (i < CombatController.Instance.Enemies.Count)
			{
				this.Enemies[i].SetMonster(CombatController.Instance.Enemies[i], i * 0.05f, -CombatController.Instance.Direction);
				this.Enemies[i].SetSelected(i);
			}
			else
			{
				this.Enemies[i].SetMonster(null, i * 0.05f, -CombatController.Instance.Direction);
				this.Enemies[i].SetSelected(-1);
			}
		}
		// Only the first six summaries are filled from the active party, matching the six entries
		// added to MonsterMenu in Start; empty slots cannot be picked.
		for (int j = 0; j < 6; j++)
		{
			Monster activeMonster = PlayerController.Instance.Monsters.GetActiveMonster(j);
			this.Monsters[j].SetMonster(activeMonster, j * 0.05f, CombatController.Instance.Direction);
			this.Monsters[j].MenuItem.IsSelectable = (activeMonster != null);
		}
		this.SetDefaultMonsters();
		this.VSSprite.transform.localPosition = Utils.VectorChangeX(this.VSSprite.transform.localPosition, Mathf.Abs(this.VSSprite.transform.localPosition.x) * CombatController.Instance.Direction);
		// The VS sprite starts flattened to zero height and grows to normal size after a 0.2 s
		// delay.
		this.VSSprite.transform.localScale = new Vector2(4f, 0f);
		ScaleTween.StartTween(this.VSSprite.gameObject, new Vector2(4f, 0f), Vector2.one, 0.1f, ScaleTween.Type.Linear, 0.2f);
		this.isOpen = true;
		// In the Infinity Arena the button ends the run instead of retreating and is disabled at
		// level 10; elsewhere it shows the smoke bomb count and works only in a normal encounter
		// with at least one bomb.
		if (CombatController.Instance.CurrentEncounter.EncounterType == EEncounterType.InfinityArena)
		{
			this.BtnRetreat.Text.text = Utils.LOCA("End Infinity Arena", ELoca.UI);
			this.BtnRetreat.SetDisabled(CombatController.Instance.InfinityArenaNPC.CurrentLevel == 10);
		}
		else
		{
			int smokeBombCount = 0;
			InventoryItem smokeBombs = PlayerController.Instance.Inventory.GetSmokeBombs();
			if (smokeBombs != null)
			{
				smokeBombCount = smokeBombs.Quantity;
			}
			this.BtnRetreat.Text.text = Utils.LOCA("Retreat", ELoca.UI) + " (x" + smokeBombCount + ")";
			this.BtnRetreat.SetDisabled(!CombatController.Instance.CurrentEncounter.IsNormalEncounter || smokeBombCount == 0);
		}
	}

	/// <summary>
	/// Fills the summaries after the first ACTIVE_MONSTER_COUNT with the backup monsters and makes
	/// the first ones unpickable, so only backups can be chosen from the monster menu.
	/// </summary>
	public void OpenBackupSelect()
	{
		this.IsBackupSelect = true;
		CombatUIController.Instance.PlayerBackupMonsters.SetVisible(false);
		for (int i = 0; i < Constants.ACTIVE_MONSTER_COUNT; i++)
		{
			if (i < CombatController.Instance.BackupPlayerMonsters.Count)
			{
				Monster activeMonster = CombatController.Instance.BackupPlayerMonsters[i];
				this.Monsters[i + Constants.ACTIVE_MONSTER_COUNT].SetMonster(activeMonster, i * 0.05f, CombatController.Instance.Direction);
				this.Monsters[i + Constants.ACTIVE_MONSTER_COUNT].MenuItem.IsSelectable = true;
			}
			else
			{
				this.Monsters[i + Constants.ACTIVE_MONSTER_COUNT].SetMonster(null, i * 0.05f, CombatController.Instance.Direction);
				this.Monsters[i + Constants.ACTIVE_MONSTER_COUNT].MenuItem.IsSelectable = false;
			}
			this.Monsters[i + Constants.ACTIVE_MONSTER_COUNT].SetSelected(-1);
			this.Monsters[i].MenuItem.IsSelectable = false;
			this.Monsters[i].SetSelected(-1);
		}
		this.MonsterMenu.Open(true, 0f);
		CombatUIController.Instance.TurnTitle.Show(Utils.LOCA("Select Monster", ELoca.UI));
	}

	/// <summary>
	/// Undoes OpenBackupSelect: closes the monster menu, shows the backup bar again, closes the
	/// backup slots and hides the title.
	/// </summary>
	private void CloseBackupSelect()
	{
		this.IsBackupSelect = false;
		this.MonsterMenu.Close(true, false);
		CombatUIController.Instance.PlayerBackupMonsters.SetVisible(true);
		for (int i = 0; i < Constants.ACTIVE_MONSTER_COUNT; i++)
		{
			this.Monsters[i + Constants.ACTIVE_MONSTER_COUNT].Close();
		}
		CombatUIController.Instance.TurnTitle.Hide();
	}

	private void Update()
	{
		if (this.isOpen && !this.Menu.IsOpen && GameStateManager.Instance.State.IsState(GameStateManager.GameStates.Combat))
		{
			this.Menu.Open(true, 0f);
		}
	}

	/// <summary>
	/// Gives the filled slots below ACTIVE_MONSTER_COUNT the orders 0, 1, ... in slot order and
	/// clears every other slot; with slot 1 empty, slot 0 gets order 0 and slot 2 order 1. Callers
	/// reach it with selectedMonsterCount at 0.
	/// </summary>
	protected void SetDefaultMonsters()
	{
		for (int i = 0; i < this.Monsters.Count; i++)
		{
			if (i < Constants.ACTIVE_MONSTER_COUNT && this.Monsters[i].Monster != null)
			{
				this.SelectMonster(this.Monsters[i]);
			}
			else
			{
				this.Monsters[i].SetSelected(-1);
			}
		}
	}

	/// <summary>
	/// The new order is the current count, so orders are handed out as 0, 1, 2 in pick order.
	/// </summary>
	private void SelectMonster(MonsterStartCombatSummary monster)
	{
		monster.SetSelected(this.selectedMonsterCount);
		this.selectedMonsterCount++;
	}

	/// <summary>
	/// Only lowers the count; the orders of the other slots stay as they are.
	/// </summary>
	private void UnselectMonster(MonsterStartCombatSummary monster)
	{
		monster.SetSelected(-1);
		this.selectedMonsterCount--;
	}

	private void Awake()
	{
		// Captured once, before Open first mirrors the menu, so repeated opens do not compound the
		// flip.
		this.MenuOriginPos = this.Menu.transform.localPosition;
	}

	private void Start()
	{
		// Buttons are registered once; MenuItemSelected compares the chosen item against these
		// same references.
		this.Menu.AddMenuItem(this.BtnStart, -1);
		this.Menu.AddMenuItem(this.BtnSelectMonster, -1);
		this.Menu.AddMenuItem(this.BtnRetreat, -1);
		this.Menu.OnItemSelected = new MenuList.ItemSelectedFunction(this.MenuItemSelected);
		for (int i = 0; i < 6; i++)
		{
			this.MonsterMenu.AddMenuItem(this.Monsters[i].MenuItem, -1);
		}
		this.MonsterMenu.OnItemSelected = new MenuList.ItemSelectedFunction(this.MonsterSelected);
		this.MonsterMenu.OnSelectionCancelled = new MenuList.SelectionCancelledFunction(this.MonsterSelectionCancelled);
		this.MonsterMenu.OnItemHovered = new MenuList.ItemHoveredFunction(this.MonsterHovered);
		this.MonsterMenu.SelectionView.UseRecursiveColorTween = false;
		// Hidden right after setup; Open activates it.
		base.gameObject.SetActive(false);
	}

	private void MenuItemSelected(MenuListItem item)
	{
		if (item == this.BtnStart)
		{
			this.StartCombat();
		}
		else if (item == this.BtnSelectMonster)
		{
			this.StartMonsterSelection();
		}
		else if (item == this.BtnRetreat)
		{
			// Leaving the Infinity Arena ends combat as a loss at once and closes the screen; any
			// other retreat locks the menu and leaves the outcome to RequestRetreat.
			if (CombatController.Instance.CurrentEncounter.EncounterType == EEncounterType.InfinityArena)
			{
				CombatController.Instance.WonCombat = false;
				CombatController.Instance.OnEndCombatFinished();
				this.Close();
			}
			else
			{
				this.Menu.SetLocked(true);
				CombatController.Instance.RequestRetreat();
			}
		}
	}

	private void StartCombat()
	{
		// Builds the lineup by finding, for each order from 0 to fighterCount-1, the summary that
		// holds it; an order no summary holds adds nothing. With slot 3 at order 0 and slot 1 at
		// order 1, PlayerMonsters becomes slot 3's monster, then slot 1's.
		CombatController.Instance.PlayerMonsters.Clear();
		int fighterCount = Mathf.Min(Constants.ACTIVE_MONSTER_COUNT, PlayerController.Instance.Monsters.Active.Count);
		for (int i = 0; i < fighterCount; i++)
		{
			foreach (MonsterStartCombatSummary current in this.Monsters)
			{
				if (current.SelectedMonsterIndex == i)
				{
					CombatController.Instance.PlayerMonsters.Add(current.Monster);
					current.Monster.StartCombat();
					break;
				}
			}
		}
		// In keeper battles every filled summary without an order becomes a backup, which
		// OpenBackupSelect later offers.
		using (List<MonsterStartCombatSummary>.Enumerator enumerator = this.Monsters.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				MonsterStartCombatSummary summary = enumerator.Current;
				if (summary.SelectedMonsterIndex < 0 && summary.Monster != null && CombatController.Instance.CurrentEncounter.IsKeeperBattle)
				{
					CombatController.Instance.BackupPlayerMonsters.Add(summary.Monster);
					summary.Monster.StartCombat();
				}
			}
		}
		// Setup runs only after both lists are filled.
		CombatController.Instance.SetupPlayerMonsters();
		this.Close();
	}

	public void Close()
	{
		// Cleared first so Update stops reopening the menu.
		this.isOpen = false;
		this.Menu.Close(true, false);
		if (this.combatSpeedOnOpen != OptionsManager.Instance.OptionsData.CombatSpeed)
		{
			SaveGameManager.Instance.SaveOptions();
		}
		foreach (MonsterStartCombatSummary current in this.Monsters)
		{
			current.Close();
		}
		foreach (MonsterStartCombatSummary current2 in this.Enemies)
		{
			current2.Close();
		}
		// The VS sprite collapses back to zero height with no delay.
		ScaleTween.StartTween(this.VSSprite.gameObject, Vector2.one, new Vector2(4f, 0f), 0.1f, ScaleTween.Type.Linear, 0f);
	}

	/// <summary>
	/// Clears every current order so the player picks from scratch, then locks the button menu
	/// while the monster menu is active.
	/// </summary>
	private void StartMonsterSelection()
	{
		for (int i = 0; i < this.Monsters.Count; i++)
		{
			if (this.Monsters[i].Monster != null && this.Monsters[i].SelectedMonsterIndex >= 0)
			{
				this.UnselectMonster(this.Monsters[i]);
			}
		}
		this.MonsterMenu.Open(true, 0f);
		this.Menu.SetLocked(true);
	}

	private void PlaySelectMonsterAnimation(MonsterStartCombatSummary monster)
	{
		// The overlay fades from half-transparent gray to clear while shrinking from 1.5x, over
		// 0.3 s.
		ColorTween.StartTween(monster.ConfirmOverlay.gameObject, GameDefines.GrayAlpha(0.5f), GameDefines.GrayZeroA, 0.3f, ColorTween.Type.Linear, 0f, false, 0, false);
		ScaleTween.StartTween(monster.ConfirmOverlay.gameObject, new Vector2(1.5f, 1.5f), Vector2.one, 0.3f, ScaleTween.Type.Decelerated, 0f);
	}

	private void MonsterSelected(MenuListItem menuItem)
	{
		MonsterStartCombatSummary component = menuItem.GetComponent<MonsterStartCombatSummary>();
		if (this.IsBackupSelect)
		{
			// The backup takes the first dead player slot: the dead monster moves to
			// DeadPlayerMonsters, its health bar is cleaned up, and the backup is set up at that
			// index.
			CombatController.Instance.BackupPlayerMonsters.Remove(component.Monster);
			int firstDeadMonster = CombatController.Instance.GetFirstDeadMonster(CombatController.Instance.PlayerMonsters);
			CombatController.Instance.DeadPlayerMonsters.Add(CombatController.Instance.PlayerMonsters[firstDeadMonster]);
			CombatController.Instance.PlayerHealthBars[firstDeadMonster].Cleanup();
			CombatController.Instance.PlayerMonsters[firstDeadMonster] = component.Monster;
			CombatController.Instance.SetupPlayerMonster(firstDeadMonster);
			component.Monster.MonsterEntersCombat(firstDeadMonster, true);
			component.Monster.EnteredFromBackup = true;
			this.CloseBackupSelect();
		}
		else if (component.SelectedMonsterIndex >= 0)
		{
			// Picking an already ordered monster takes it back; only when it held order 0 do the
			// others shift down one, so orders 0 and 1 become none and 0, with the count at 1.
			int selectedMonsterIndex = component.SelectedMonsterIndex;
			this.UnselectMonster(component);
			if (selectedMonsterIndex == 0)
			{
				foreach (MonsterStartCombatSummary current in this.Monsters)
				{
					if (current.SelectedMonsterIndex >= 0)
					{
						current.SetSelected(current.SelectedMonsterIndex - 1);
					}
				}
			}
		}
		else
		{
			this.SelectMonster(component);
			this.PlaySelectMonsterAnimation(component);
			// Once as many monsters are ordered as can fight, combat starts after 0.3 s, the
			// length of the confirm animation.
			if (this.selectedMonsterCount == Constants.ACTIVE_MONSTER_COUNT || this.selectedMonsterCount == PlayerController.Instance.Monsters.Active.Count)
			{
				this.MonsterMenu.Close(true, false);
				Timer.StartTimer(base.gameObject, 0.3f, new Timer.TimeoutFunction(this.StartCombat), false);
			}
		}
	}

	/// <summary>
	/// Cancel steps back one pick by unselecting the monster with the highest order; with nothing
	/// ordered, the defaults are restored and control returns to the button menu.
	/// </summary>
	private void MonsterSelectionCancelled()
	{
		if (this.IsBackupSelect)
		{
			return;
		}
		if (this.selectedMonsterCount > 0)
		{
			foreach (MonsterStartCombatSummary current in this.Monsters)
			{
				if (current.SelectedMonsterIndex == this.selectedMonsterCount - 1)
				{
					this.UnselectMonster(current);
					break;
				}
			}
		}
		else
		{
			this.SetDefaultMonsters();
			this.MonsterMenu.Close(true, false);
			this.Menu.SetLocked(false);
		}
	}

	private void MonsterHovered(MenuListItem menuItem)
	{
	}

	/// <summary>
	/// Holds the Start, Select Monster and Retreat buttons registered in Start.
	/// </summary>
	public MenuList Menu;

	public MenuList MonsterMenu;

	public MenuListItem BtnStart;

	public MenuListItem BtnSelectMonster;

	public MenuListItem BtnRetreat;

	/// <summary>
	/// Player summaries; the first six are entries of MonsterMenu, and those after the first
	/// ACTIVE_MONSTER_COUNT serve as backup slots in OpenBackupSelect.
	/// </summary>
	public List<MonsterStartCombatSummary> Monsters;

	public List<MonsterStartCombatSummary> Enemies;

	public tk2dSprite VSSprite;

	/// <summary>
	/// Number of monsters that currently have an order, and also the order the next pick receives.
	/// </summary>
	protected int selectedMonsterCount;

	private Vector3 MenuOriginPos;

	private bool isOpen;

	private int combatSpeedOnOpen;
}
