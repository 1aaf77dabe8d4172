/*
 * Runs the title screen. After a delay or a continue input, it either shows the EAIntro notice
 * once or opens the menu list, then sends menu choices to the save-game menu, options, credits or
 * quit. The state field decides which input Update reacts to, and Timer callbacks move it from
 * TitleIntro through the EA states to MainMenu. Opening a submenu locks the list, and
 * ReturnFromSubMenu unlocks it.
 */
using UnityEngine;

public class MainMenu : MonoBehaviour
{
	protected enum EState
	{
		TitleIntro,
		EAOpeningAnimation,
		EADisplay,
		EAClosingAnimation,
		MainMenu
	}
	protected EState state;
	
	public MenuList MenuList;
	public MenuListItem ButtonNewGame;
	public MenuListItem ButtonContinue;
	public MenuListItem ButtonOptions;
	public MenuListItem ButtonCredits;
	public MenuListItem ButtonExit;
	public Vector3 CameraOffset;
	public SaveGameMenu SaveGameMenu;
	public Credits Credits;
	
	public GameObject EAIntro;
	
	//
	// MonoBehaviour implementation
	//
	private void Awake()
	{
		// SaveGameMenu is activated here, before Start calls InitSavegames on it.
		SaveGameMenu.gameObject.SetActive(true);
	}
	
	private void Start()
	{
		// Without a GameController, this scene's name is recorded in CameFromScene, MainScene is
		// loaded, and the rest of Start is skipped.
		if (GameController.Instance == null)
		{
			GameController.CameFromScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
			UnityEngine.SceneManagement.SceneManager.LoadScene("MainScene");
			return;
		}
		
		state = EState.TitleIntro;
		MenuList.AddMenuItem(ButtonNewGame);
		MenuList.AddMenuItem(ButtonContinue);
		MenuList.AddMenuItem(ButtonOptions);
		MenuList.AddMenuItem(ButtonCredits);
		MenuList.AddMenuItem(ButtonExit);
		MenuList.OnItemSelected = OnItemSelected;
		MenuList.gameObject.SetActive(false);
		
		EAIntro.SetActive(false);
		
		SaveGameMenu.InitSavegames();
		// Continue is disabled when there are no savegames.
		ButtonContinue.SetDisabled(!SaveGameMenu.HasSavegames);
		
		// The menu opens by itself after 1.9 s, unless a continue input in Update opens it
		// earlier.
		Timer.StartTimer(gameObject, 1.9f, new Timer.TimeoutFunction(OpenMenu));
		OverlayController.Instance.StartFadeIn(Color.black, 0.2f);
		GameStateManager.Instance.SetState(GameStateManager.GameStates.MainMenu);

		CameraController cameraController = GameController.Instance.Camera.GetComponent<CameraController>();
		cameraController.ClearMap();
		cameraController.SetPosition(CameraOffset);
		
		UIController.Instance.Minimap.Hide(false);
		AudioController.Instance.PlayLevelBGM(AudioController.Instance.MainTheme, 0.02f);
		
		UIController.Instance.VersionString.gameObject.SetActive(true);
	}
	
	private void Update()
	{
		if (GameController.Instance != null)
		{
			// for the "press any key to continue" shtick
			if (state == EState.TitleIntro)
			{
				if (InputController.Instance.GetContinueDown())
				{
					// Ends this object's timers, including the pending OpenMenu one, so the menu
					// is not opened a second time.
					Timer.EndTimers(gameObject);
					OpenMenu();
				}
			}
			else if (state == EState.EADisplay)
			{
				if (InputController.Instance.GetContinueDown())
				{
					state = EState.EAClosingAnimation;
					// The flag makes the notice appear only once; the OpenMenu call timed below
					// then takes the MainMenu branch.
					GameController.Instance.ShowedEAIntro = true;
					EAIntro.GetComponent<UIOpeningAnim>().Close(false);
					Timer.StartTimer(gameObject, 0.2f, new Timer.TimeoutFunction(OpenMenu));
					SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuConfirm, 1, 1);
				}
			}
		}
	}
	
	private void OpenMenu()
	{
		if (!GameController.Instance.ShowedEAIntro)
		{
			state = EState.EAOpeningAnimation;
			EAIntro.GetComponent<UIOpeningAnim>().Open(true);
			// Input on the notice is ignored until this 0.2 s timer sets the state to EADisplay.
			Timer.StartTimer(gameObject, 0.2f, new Timer.TimeoutFunction(FinishedEAOpeningAnimation));
		}
		else
		{
			state = EState.MainMenu;
			MenuList.Open(true);
			// Index 1 is Continue, given the AddMenuItem order in Start, so it is preselected
			// whenever it is enabled.
			if (!ButtonContinue.IsDisabled)
				MenuList.SelectByIndex(1, false);
		}
	}

	private void FinishedEAOpeningAnimation()
	{
		state = EState.EADisplay;
	}
	
	private void OnItemSelected(MenuListItem item)
	{
		if (item == ButtonNewGame)
		{
			SaveGameMenu.Open(true);
			MenuList.SetLocked(true);
		}
		if (item == ButtonContinue)
		{
			SaveGameMenu.Open(false);
			MenuList.SetLocked(true);
		}
		else if (item == ButtonOptions)
		{
			MenuList.SetLocked(true);
			UIController.Instance.OptionsMenu.MainMenu = this;
			UIController.Instance.OptionsMenu.Open(false);
		}
		else if (item == ButtonCredits)
		{
			MenuList.SetLocked(true);
			Credits.Open();
		}
		else if (item == ButtonExit)
		{
			Application.Quit();
		}
	}
	
	public void ReturnFromSubMenu()
	{
		// Credits.Close calls this to unlock the list after the credits end.
		MenuList.SetLocked(false);
	}
}
