using System;
using System.Globalization;
using System.IO;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;

// The engine player's part: registers the scenes and prefabs, loads the first scene, runs frames at a fixed step and turns input
// commands into key presses.
public static class Session
{
	public const float Step = 1f / 60f;

	// The player starts at the first scene, MainMenu; a developer may play another scene directly (MainScene then starts the game's
	// own test setup in its test map, a map scene boots MainScene and comes back to it), as the code provides for.
	public static void Boot(string firstScene = "MainMenu")
	{
		// The game keeps its saves and settings in the user's documents folder.
		System.IO.Directory.CreateDirectory(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile, Environment.SpecialFolderOption.DoNotVerify), "Documents"));
		EnginePlayer.Reset();
		Assets.Create();
		Scenes.Register();
		SceneManager.LoadScene(firstScene);
		EnginePlayer.Frame(Step);
	}

	public static void Wait(float seconds)
	{
		for (int i = Mathf.Max(1, Mathf.RoundToInt(seconds / Step)); i > 0 && !EnginePlayer.Quit; i--)
			EnginePlayer.Frame(Step);
	}

	// An action name (Confirm, Cancel, Jump, Interact, Menu, LeftMonster, RightMonster, BuffInfo, Map), a direction (Left, Right,
	// Up, Down) or a key name (Return, Tab, A...) gives the key bound to it now.
	public static KeyCode Key(string name)
	{
		string action = name;
		Pole pole = Pole.Positive;
		if (name == "Left" || name == "Right")
		{
			action = "Horizontal";
			pole = name == "Left" ? Pole.Negative : Pole.Positive;
		}
		else if (name == "Up" || name == "Down")
		{
			action = "Vertical";
			pole = name == "Down" ? Pole.Negative : Pole.Positive;
		}
		ControllerMap map = ReInput.players.GetPlayer(0).controllers.maps.GetMap(ControllerType.Keyboard, 0, "Default", "Default");
		foreach (ActionElementMap element in map.ElementMapsWithAction(action))
			if (element.axisContribution == pole)
				return element.keyCode;
		return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
	}

	public static void Press(string name)
	{
		KeyCode key = Key(name);
		Input.SetKey(key, true);
		EnginePlayer.Frame(Step);
		Input.SetKey(key, false);
		EnginePlayer.Frame(Step);
	}

	public static void Hold(string name, float seconds)
	{
		KeyCode key = Key(name);
		Input.SetKey(key, true);
		Wait(seconds);
		Input.SetKey(key, false);
		EnginePlayer.Frame(Step);
	}

	// One command: press NAME [times], hold NAME SECONDS, down NAME, up NAME, wait SECONDS, quit. False once the game has quit.
	public static bool Command(string line)
	{
		string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || words[0].StartsWith("#"))
			return !EnginePlayer.Quit;
		float number = words.Length > 2 ? float.Parse(words[2], CultureInfo.InvariantCulture) : 1f;
		switch (words[0])
		{
			case "press":
				for (int i = 0; i < (int)number; i++)
					Press(words[1]);
				break;
			case "hold":
				Hold(words[1], number);
				break;
			case "down":
				Input.SetKey(Key(words[1]), true);
				EnginePlayer.Frame(Step);
				break;
			case "up":
				Input.SetKey(Key(words[1]), false);
				EnginePlayer.Frame(Step);
				break;
			case "wait":
				Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
				break;
			case "quit":
				return false;
			default:
				Console.Error.WriteLine("unknown command: " + line);
				break;
		}
		return !EnginePlayer.Quit;
	}

	public static void Run(TextReader input)
	{
		string line;
		while ((line = input.ReadLine()) != null)
		{
			bool going = Command(line);
			ShowCursor();
			if (!going)
				break;
		}
	}

	static MenuListItem cursor;

	// An item's own text, or else the first text shown on it (a save slot shows its hero's name), as the screen shows it; a monster
	// button, which has no text, names the monster it shows (a black one, not yet met, as the journal does).
	static string Label(MenuListItem item)
	{
		MonsterButton button = item.GetComponent<MonsterButton>();
		if (button != null && button.Monster != null)
			return button.Sprite.color == Color.black ? "???" : button.Monster.GetName();
		if (item.Text != null && item.Text.text.Length > 0)
			return tk2dTextMesh.AsShown(item.Text.text);
		foreach (tk2dTextMesh text in item.GetComponentsInChildren<tk2dTextMesh>())
			if (text.text.Length > 0)
				return tk2dTextMesh.AsShown(text.text);
		return string.Empty;
	}

	// The selection arrows are drawn, not written: the item they point at is printed as "> text" when it changes.
	public static void ShowCursor()
	{
		MenuListItem selected = null;
		foreach (MenuList list in UnityEngine.Object.FindObjectsOfType<MenuList>())
			if (list.IsSelecting && !list.IsLocked && list.CurrentSelected != null)
				selected = list.CurrentSelected;
		if (selected != null && selected != cursor)
			Console.WriteLine("> " + Label(selected));
		cursor = selected;
	}
}
