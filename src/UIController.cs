using UnityEngine;

/// <summary>
/// Root of the screen UI: holds every menu and view, follows the camera, and shows the version
/// string and the saving sign.
/// </summary>
public class UIController : MonoBehaviour
{
	public static UIController Instance { get; protected set; }

	// menus
	public IngameMenuController IngameMenu;
	public OptionsMenu OptionsMenu;
	public NameMenu NameMenu;
	public EvolveMenu EvolveMenu;
	public TradeMenu TradeMenu;
	public UpgradeMenu UpgradeMenu;
	public MonsterArmyMenu MonsterArmy;
	public DuelChallengeMenu DuelChallenge;
	public ChampionChallengeMenu ChampionChallenge;

	// popups and dialogue
	public PopupController PopupController;
	public MultiChoicePopup MultiChoicePopup;
	public ButtonPopup ButtonPopup;
	public DialogueView Dialogue;

	// views
	public CombatUIController CombatUI;
	public BuffInfoOverlay BuffInfoOverlay;
	public MinimapView Minimap;
	public AreaTitle AreaTitle;
	public ShadeLayer ShadeLayer;
	public OverlayController Overlay;

	public tk2dTextMesh VersionString;
	public GameObject SkipIntro;
	public GameObject SavingSign;
	public float SavingSignDuration = 1.5f;

	protected void Awake()
	{
		Instance = this;

		// Every menu is switched on so its Awake and Start run; each Start then hides it again.
		Activate(IngameMenu);
		Activate(OptionsMenu);
		Activate(NameMenu);
		Activate(EvolveMenu);
		Activate(TradeMenu);
		Activate(UpgradeMenu);
		Activate(MonsterArmy);
		Activate(DuelChallenge);
		Activate(ChampionChallenge);
		Activate(PopupController);
		Activate(MultiChoicePopup);
		Activate(ButtonPopup);
		Activate(Dialogue);
		Activate(CombatUI);
		Activate(BuffInfoOverlay);
		Activate(Minimap);
		Activate(AreaTitle);
		Activate(ShadeLayer);

		if (VersionString != null)
		{
			VersionString.text = GetVersionString();
		}
		if (SkipIntro != null)
		{
			SkipIntro.SetActive(false);
		}
		if (SavingSign != null)
		{
			SavingSign.SetActive(false);
		}
	}

	protected void Activate(Component menu)
	{
		if (menu != null)
		{
			menu.gameObject.SetActive(true);
		}
	}

	protected void LateUpdate()
	{
		if (GameController.Instance == null)
		{
			return;
		}
		UpdatePosition();
	}

	/// <summary>
	/// Keeps the UI centred on the camera; called again right after the camera jumps, so the UI
	/// does not lag a frame behind.
	/// </summary>
	public void UpdatePosition()
	{
		Vector3 cameraPos = CameraController.Instance.transform.position;
		transform.position = new Vector3(cameraPos.x, cameraPos.y, transform.position.z);
	}

	public static string GetVersionString()
	{
		string version = "v" + GameController.GameVersionMajor + "." + GameController.GameVersionMinor + "." + GameController.GameVersionPatch + "." + GameController.GameVersionBuild;
		if (GameController.IsTestVersion)
		{
			version += " (test version)";
		}
		return version;
	}

	/// <summary>
	/// Shows the saving sign for SavingSignDuration seconds; a new save restarts the time.
	/// </summary>
	public void ShowSavingSign()
	{
		if (SavingSign == null)
		{
			return;
		}
		Timer.EndTimers(SavingSign);
		SavingSign.SetActive(true);
		ColorTween.StartTween(SavingSign, GameDefines.GrayZeroA, GameDefines.Gray, 0.2f, ColorTween.Type.Linear, 0f, true);
		Timer.StartTimer(SavingSign, SavingSignDuration, HideSavingSign);
	}

	protected void HideSavingSign()
	{
		SavingSign.SetActive(false);
	}
}
