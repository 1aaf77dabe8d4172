/*
 * Runs the opening familiar choice and keeper reveal, driven by progress flags read every frame.
 * Start hides the keepers, familiars and info panel, and also the overlay, large protagonist and
 * buttons once the choice is recorded. When "StartFamiliarChoice" is set, Update opens the menu:
 * hovering shows a familiar's name, base stats and damage elements, and selecting asks for
 * confirmation in a popup. Confirming adds the familiar and sets "FamiliarChoiceCompleted"; 2 s
 * later the keepers fade in, and 22 s after that they fade out, the first encounter spawns and
 * naming starts 14 s later. Pressing Cancel twice in between skips this.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;


public class KeepersIntro : MonoBehaviour
{
	/// <summary>
	/// Keepers and Familiars fade in together in ShowKeepers and out together in HideOtherKeepers;
	/// every entry needs a tk2dBaseSprite, and every Familiars entry also a FamiliarNPC.
	/// </summary>
	public List<GameObject> Keepers;

	public List<GameObject> Familiars;

	/// <summary>
	/// Start adds each button's MenuItem to SelectFamiliarMenu; the button's FamiliarPrefab gives
	/// the Monster shown on hover and added on confirm.
	/// </summary>
	public List<SelectFamiliarButton> FamiliarButtons;

	public GameObject BlackLayer;

	public GameObject ProtagonistBig;

	public GameObject FamiliarBig;

	public MenuList SelectFamiliarMenu;

	public MonsterEncounter FirstEncounter;

	public ScriptOwner IntroScript;

	public GameObject FamiliarInfoRoot;

	public tk2dTextMesh FamiliarName;

	public BaseStatsView FamiliarBaseStats;

	public List<tk2dSprite> ElementSprites;

	public List<tk2dTextMesh> ElementNames;

	/// <summary>
	/// Elements already listed in the hover panel, cleared and rebuilt on every hover.
	/// </summary>
	protected List<EElement> DisplayedElements = new List<EElement>();

	/// <summary>
	/// Set by the first Cancel press after the choice, which only shows the SkipIntro prompt; the
	/// second press performs the skip.
	/// </summary>
	protected bool escapePressed;

	/// <summary>
	/// Once true, Cancel no longer shows or performs a skip; set by NamingStarted or by the skip
	/// itself.
	/// </summary>
	protected bool namindStarted;

	/// <summary>
	/// Tells the skip whether HideOtherKeepers has already run, so it does not fade the keepers and
	/// call FirstEncounter.SpawnEnemies a second time.
	/// </summary>
	protected bool keepersHidden;

	private void Start()
	{
		if (GameController.Instance == null)
		{
			return;
		}
		foreach (SelectFamiliarButton familiarButton in FamiliarButtons)
		{
			SelectFamiliarMenu.AddMenuItem(familiarButton.MenuItem);
		}
		SelectFamiliarMenu.OnItemHovered = OnFamiliarButtonHovered;
		SelectFamiliarMenu.OnItemSelected = OnFamiliarButtonSelected;
		FamiliarInfoRoot.SetActive(false);
		FamiliarBig.SetActive(false);
		foreach (GameObject keeper in Keepers)
		{
			keeper.SetActive(false);
		}
		foreach (GameObject familiar in Familiars)
		{
			familiar.SetActive(false);
		}
		UIController.Instance.SkipIntro.gameObject.SetActive(false);
		// With the choice already recorded, the intro overlay, large protagonist and familiar
		// buttons stay hidden.
		if (ProgressManager.Instance.GetBool("FamiliarChoiceCompleted"))
		{
			BlackLayer.SetActive(false);
			ProtagonistBig.SetActive(false);
			foreach (SelectFamiliarButton familiarButton2 in FamiliarButtons)
			{
				familiarButton2.gameObject.SetActive(false);
			}
		}
		else
		{
			PlayerController.Instance.Physics.SetPlayerPosition(PlayerController.Instance.transform.position, false, -2f);
		}
	}

	private void Update()
	{
		if (GameController.Instance == null)
		{
			return;
		}
		// The IsOpen check makes this open the menu once; ConfirmSelectFamiliar sets the completed
		// flag before closing it, so the menu does not reopen.
		if (ProgressManager.Instance.GetBool("StartFamiliarChoice") && !ProgressManager.Instance.GetBool("FamiliarChoiceCompleted") && !SelectFamiliarMenu.IsOpen)
		{
			SelectFamiliarMenu.Open();
			FamiliarInfoRoot.SetActive(true);
			// The panel grows from zero height and slides in from 30 units to the right over 0.1
			// s.
			ScaleTween.StartTween(FamiliarInfoRoot, new Vector2(1f, 0f), Vector2.one, 0.1f, ScaleTween.Type.Linear, 0f);
			PositionTween.StartTween(FamiliarInfoRoot, FamiliarInfoRoot.transform.localPosition + Vector3.right * 30f, FamiliarInfoRoot.transform.localPosition, 0.1f);
		}
		// A skip is possible only after the choice, before "FinishedIntro" and before naming
		// starts.
		if (ProgressManager.Instance.GetBool("FamiliarChoiceCompleted") && !ProgressManager.Instance.GetBool("FinishedIntro") && !namindStarted && InputController.Instance.GetKeyDown(EInputType.Cancel))
		{
			if (!escapePressed)
			{
				escapePressed = true;
				UIController.Instance.SkipIntro.gameObject.SetActive(true);
			}
			else
			{
				// Setting "FinishedIntro" also closes this branch on all later frames.
				ProgressManager.Instance.SetBool("SecondIntroSkipped", value: true);
				ProgressManager.Instance.SetBool("FinishedIntro", value: true);
				if (DialogueView.Instance.IsOpen)
				{
					DialogueView.Instance.Close();
				}
				UIController.Instance.SkipIntro.gameObject.SetActive(false);
				IntroScript.ClearImpulses();
				foreach (SelectFamiliarButton familiarButton in FamiliarButtons)
				{
					SelectFamiliarMenu.AddMenuItem(familiarButton.MenuItem);
				}
				SelectFamiliarMenu.OnItemHovered = OnFamiliarButtonHovered;
				SelectFamiliarMenu.OnItemSelected = OnFamiliarButtonSelected;
				FamiliarInfoRoot.SetActive(false);
				FamiliarBig.SetActive(false);
				// If the 22 s timer already hid the keepers the enemies exist; otherwise hide now
				// without the slides and delayed fades, which still spawns the first encounter.
				if (!keepersHidden)
				{
					HideOtherKeepers(triggerTweens: false);
				}
				// The large art and overlay fade at once here instead of with the delayed fades of
				// HideOtherKeepers.
				ColorTween.StartTween(ProtagonistBig, GameDefines.Gray, GameDefines.GrayZeroA);
				if (PlayerController.Instance.Monsters.Familiar.GetComponent<MonsterFamiliar>().FamiliarType == EFamiliar.Fae)
				{
					ColorTween.StartTween(FamiliarBig, GameDefines.Gray, GameDefines.GrayZeroA);
				}
				ColorTween.StartTween(BlackLayer, GameDefines.Black, GameDefines.BlackZeroA);
				// Every timer in this file is started on this object, so this targets the pending
				// ShowKeepers, HideOtherKeepers or NamingStarted calls.
				Timer.EndTimers(base.gameObject);
				// When the skip comes before ShowKeepers has activated the player, the player is
				// shown here.
				if (!PlayerController.Instance.gameObject.activeSelf)
				{
					ShowPlayer();
				}
				namindStarted = true;
			}
		}
	}
    
	/// <summary>
	/// Sprites are set to GrayZeroA before being faded to Gray so they fade in; familiars refresh
	/// their visuals first. HideOtherKeepers follows 22 s later.
	/// </summary>
	private void ShowKeepers()
	{
		foreach (GameObject keeper in Keepers)
		{
			keeper.gameObject.SetActive(true);
			keeper.GetComponent<tk2dBaseSprite>().color = GameDefines.GrayZeroA;
			ColorTween.StartTween(keeper, GameDefines.GrayZeroA, GameDefines.Gray);
		}
		foreach (GameObject familiar in Familiars)
		{
			FamiliarNPC familiarComp = familiar.GetComponent<FamiliarNPC>();
			familiarComp.UpdateFamiliarVisuals();
			familiar.GetComponent<tk2dBaseSprite>().color = GameDefines.GrayZeroA;
			ColorTween.StartTween(familiar, GameDefines.GrayZeroA, GameDefines.Gray);
			familiar.gameObject.SetActive(true);
		}
		ShowPlayer();
		Timer.StartTimer(base.gameObject, 22f, HideOtherKeepers);
	}

	/// <summary>
	/// Activates and fades in the player and places the follower beside it, offset by Direction
	/// times 48 units to the right; Monsters.Active must hold at least one monster.
	/// </summary>
	private void ShowPlayer()
	{
		PlayerController.Instance.gameObject.SetActive(true);
		ColorTween.StartTween(PlayerController.Instance.gameObject, GameDefines.GrayZeroA, GameDefines.Gray);
		PlayerController.Instance.Follower.SetVisuals(PlayerController.Instance.Monsters.Active[0]);
		PlayerController.Instance.Follower.ForcePosition(PlayerController.Instance.transform.position + PlayerController.Instance.Direction * (Vector3.right * 48f), 1);
	}

	/// <summary>
	/// Parameterless form used as the Timer callback.
	/// </summary>
	private void HideOtherKeepers()
	{
		HideOtherKeepers(triggerTweens: true);
	}

	/// <summary>
	/// Fades out keepers and familiars and stops their particles. With triggerTweens the large art
	/// slides 200 units left and fades, staggered by the tweens' last arguments, and naming starts
	/// after 14 s. The first encounter spawns in both cases.
	/// </summary>
	private void HideOtherKeepers(bool triggerTweens)
	{
		keepersHidden = true;
		ProgressManager.Instance.SetBool("IntroPlayed", value: true);
		foreach (GameObject keeper in Keepers)
		{
			ColorTween.StartTween(keeper, GameDefines.Gray, GameDefines.GrayZeroA);
		}
		foreach (GameObject familiar in Familiars)
		{
			ColorTween.StartTween(familiar, GameDefines.Gray, GameDefines.GrayZeroA);
			ParticleSystem[] componentsInChildren = familiar.transform.GetComponentsInChildren<ParticleSystem>();
			foreach (ParticleSystem particleSystem in componentsInChildren)
			{
				particleSystem.Stop();
			}
		}
		if (triggerTweens)
		{
			PositionTween.StartTween(ProtagonistBig, ProtagonistBig.transform.localPosition, ProtagonistBig.transform.localPosition + Vector3.left * 200f, 0.5f, PositionTween.Type.Decelerated, 1f);
			// Only a Fae familiar gets the large FamiliarBig art.
			if (PlayerController.Instance.Monsters.Familiar.GetComponent<MonsterFamiliar>().FamiliarType == EFamiliar.Fae)
			{
				FamiliarBig.SetActive(true);
				PositionTween.StartTween(FamiliarBig, FamiliarBig.transform.localPosition, FamiliarBig.transform.localPosition + Vector3.left * 200f, 0.5f, PositionTween.Type.Decelerated, 1.2f);
				ColorTween.StartTween(FamiliarBig, GameDefines.Gray, GameDefines.GrayZeroA, 1f, ColorTween.Type.Linear, 14f);
			}
			ColorTween.StartTween(ProtagonistBig, GameDefines.Gray, GameDefines.GrayZeroA, 1f, ColorTween.Type.Linear, 14.5f);
			ColorTween.StartTween(BlackLayer, GameDefines.Black, GameDefines.BlackZeroA, 1f, ColorTween.Type.Linear, 15f);
			// NamingStarted closes the skip window and hides the prompt.
			Timer.StartTimer(base.gameObject, 14f, NamingStarted);
		}
		FirstEncounter.SpawnEnemies();
	}

	private void NamingStarted()
	{
		namindStarted = true;
		UIController.Instance.SkipIntro.gameObject.SetActive(false);
	}

	/// <summary>
	/// Reads the Monster from the button's prefab. Each base skill with an ActionDamage whose
	/// element is not yet listed fills the next slot; for two skills of one element and one of
	/// another, slots 0 and 1 are filled and the rest hidden.
	/// </summary>
	public void OnFamiliarButtonHovered(MenuListItem menuItem)
	{
		Monster monster = menuItem.GetComponent<SelectFamiliarButton>().FamiliarPrefab.GetComponent<Monster>();
		FamiliarName.text = monster.GetName();
		FamiliarBaseStats.DisplayBaseStats(monster);
		int shownElementCount = 0;
		DisplayedElements.Clear();
		// Neutral is pre-added so it is never listed; slots are filled from index 0 and slots
		// beyond the new count are hidden.
		DisplayedElements.Add(EElement.Neutral);
		foreach (GameObject baseSkill in monster.GetComponent<SkillManager>().BaseSkills)
		{
			ActionDamage actionDamage = baseSkill.GetComponent<ActionDamage>();
			if (actionDamage != null && !DisplayedElements.Contains(actionDamage.Element))
			{
				ElementSprites[shownElementCount].gameObject.SetActive(true);
				ElementNames[shownElementCount].gameObject.SetActive(true);
				ElementSprites[shownElementCount].SetSprite(GameDefines.GetElementIconString(actionDamage.Element));
				ElementNames[shownElementCount].text = GameDefines.GetElementAsString(actionDamage.Element);
				shownElementCount++;
				DisplayedElements.Add(actionDamage.Element);
			}
		}
		// Hides slots left from an earlier hover, bounded by the shorter of the two lists.
		for (int i = shownElementCount; i < ElementSprites.Count && i < ElementNames.Count; i++)
		{
			ElementSprites[i].gameObject.SetActive(false);
			ElementNames[i].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The menu stays locked while the popup is up; ConfirmSelectFamiliar or CancelSelectFamiliar
	/// resolves it.
	/// </summary>
	public void OnFamiliarButtonSelected(MenuListItem menuItem)
	{
		Monster monster = menuItem.GetComponent<SelectFamiliarButton>().FamiliarPrefab.GetComponent<Monster>();
		SelectFamiliarMenu.SetLocked(locked: true);
		string title = Utils.LOCA("Selected Familiar");
		string question = string.Format(Utils.LOCA("Choose {0} as your Familiar?"), GameDefines.FormatTextAsInfo(Utils.LOCA(monster.GetName())));
		PopupController.Instance.ShowRequest(title, question, ConfirmSelectFamiliar, CancelSelectFamiliar);
	}

	/// <summary>
	/// Reads the menu's current selection, not the item passed to OnFamiliarButtonSelected, and
	/// makes Monsters.Active[0] the follower's monster.
	/// </summary>
	public void ConfirmSelectFamiliar()
	{
		PlayerController.Instance.Monsters.AddMonsterByPrefab(SelectFamiliarMenu.CurrentSelected.GetComponent<SelectFamiliarButton>().FamiliarPrefab);
		PlayerController.Instance.Follower.Monster = PlayerController.Instance.Monsters.Active[0];
		ProgressManager.Instance.SetBool("FamiliarChoiceCompleted", value: true);
		foreach (SelectFamiliarButton familiarButton in FamiliarButtons)
		{
			ColorTween.StartTween(familiarButton.FamiliarSprite, GameDefines.Gray, GameDefines.GrayZeroA);
			ParticleSystem[] componentsInChildren = familiarButton.FamiliarSprite.transform.GetComponentsInChildren<ParticleSystem>();
			foreach (ParticleSystem particleSystem in componentsInChildren)
			{
				particleSystem.Stop();
			}
		}
		// The keepers appear 2 s after confirming, while the info panel shrinks and slides 30
		// units left over 0.1 s.
		Timer.StartTimer(base.gameObject, 2f, ShowKeepers);
		SelectFamiliarMenu.Close(true, false);
		ScaleTween.StartTween(FamiliarInfoRoot, Vector2.one, new Vector2(1f, 0f), 0.1f);
		PositionTween.StartTween(FamiliarInfoRoot, FamiliarInfoRoot.transform.localPosition, FamiliarInfoRoot.transform.localPosition + Vector3.left * 30f, 0.1f);
	}

	public void CancelSelectFamiliar()
	{
		SelectFamiliarMenu.SetLocked(locked: false);
	}
}
