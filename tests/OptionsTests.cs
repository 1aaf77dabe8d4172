using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Rewired;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

public class OptionsTests
{
	// Presses each named key or action once, with a pause after it so that menus settle.
	static string Steps(params string[] names)
	{
		StringBuilder commands = new StringBuilder();
		foreach (string name in names)
			commands.Append("press " + name + "\nwait 0.2\n");
		return commands.ToString();
	}

	// From the title to the options menu, its first tab (Gameplay) hovered.
	static OptionsMenu OpenOptions(Harness game)
	{
		game.ToMainMenu();
		game.Run("press Down 2\npress Confirm\nwait 1");
		return UIController.Instance.OptionsMenu;
	}

	static List<KeyCode> Keys(string action)
	{
		ControllerMap map = ReInput.players.GetPlayer(0).controllers.maps.GetMap(ControllerType.Keyboard, 0, "Default", "Default");
		return map.ElementMapsWithAction(action).Select(m => m.keyCode).ToList();
	}

	static float MixerVolume(string parameter)
	{
		AudioMixer mixer = (AudioMixer)typeof(AudioController).GetField("mixer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(AudioController.Instance);
		float value;
		Assert.True(mixer.GetFloat(parameter, out value));
		return value;
	}

	// Runs the body in a development build, where Tab opens the cheats (GameController.EnableCheats would go back to false with
	// the harness's fresh start; the build flag is the player's and stays, so it is set back afterwards).
	static void WithCheats(Action body)
	{
		EnginePlayer.DevelopmentBuild = true;
		try
		{
			body();
		}
		finally
		{
			EnginePlayer.DevelopmentBuild = false;
		}
	}

	// Repeats the commands until the condition holds (at most the given number of times).
	static void RunUntil(Harness game, string commands, Func<bool> done, int times)
	{
		for (int i = 0; i < times && !done(); i++)
			game.Run(commands);
		Assert.True(done());
	}

	static bool InCombat()
	{
		return GameStateManager.Instance.IsCombat();
	}

	[Fact]
	public void OptionsChangedFromTheMainMenuAreSavedAndThereAgainAfterARestart()
	{
		string home;
		string settings;
		using (Harness game = new Harness())
		{
			home = game.Home;
			settings = SaveGameManager.Instance.GetSavegamePath("Settings.xml");
			MainMenu menu = UnityEngine.Object.FindObjectsOfType<MainMenu>()[0];
			OpenOptions(game);
			// Gameplay: combat speed two steps up.
			game.Run(Steps("Down", "Down", "Right", "Right", "Cancel"));
			Assert.Contains("x 1.5", game.Screen());
			Assert.Equal(1.5f, OptionsManager.Instance.GetCombatSpeedMultiplicator());
			// Audio: effects five steps down, music ten up; the sources follow at once.
			game.Run(Steps("Right", "Right", "Down") + "press Left 5\n" + Steps("Up") + "press Right 10\n" + Steps("Cancel"));
			Assert.Contains("70%", game.Screen());
			Assert.Equal(0.7f, SFXController.Instance.Source.volume, 3);
			Assert.Equal(0.5f, AudioController.Instance.GetAudioSource(true).volume, 3);
			Assert.Equal(0.5f, AudioController.Instance.GetAudioSource(false).volume, 3);
			// Video: the resolution popup, two up from 1920 x 1080; the screen mode popup, two up to Windowed.
			game.Run(Steps("Right", "Down", "Confirm", "Up", "Up", "Confirm", "Down", "Confirm", "Up", "Up", "Confirm", "Cancel"));
			Assert.Equal(1280, Screen.width);
			Assert.Equal(720, Screen.height);
			Assert.Equal(FullScreenMode.Windowed, Screen.fullScreenMode);
			Assert.Contains("1280 x 720", game.Screen());
			// Input: Jump's free slot, then the new key.
			game.Run(Steps("Left", "Left", "Down", "Right", "Confirm"));
			Assert.Contains("Press a key", game.Screen());
			game.Run("press A\nwait 0.3");
			Assert.Equal(new[] { KeyCode.Space, KeyCode.A }, Keys("Jump"));
			game.Run(Steps("Cancel", "Cancel"));
			Assert.False(menu.MenuList.IsLocked);
			Assert.Contains("<ResolutionWidth>1280</ResolutionWidth>", File.ReadAllText(settings));
		}
		using (Harness game = new Harness(home: home))
		{
			game.Run("wait 0.1");
			OptionsSaveGameData data = OptionsManager.Instance.OptionsData;
			Assert.Equal(2, data.CombatSpeed);
			Assert.Equal(0.5f, data.VolumeBGM, 3);
			Assert.Equal(0.7f, data.VolumeSFX, 3);
			Assert.Equal((int)EScreenMode.Windowed, data.ScreenMode);
			Assert.Equal(1280, Screen.width);
			Assert.Equal(0.5f, AudioController.Instance.GetAudioSource(true).volume, 3);
			Assert.Equal(0.7f, SFXController.Instance.Source.volume, 3);
			Assert.Equal(new[] { KeyCode.Space, KeyCode.A }, Keys("Jump"));
		}
	}

	[Fact]
	public void KeyConflictsAreResolvedAsTheCodeSaysAndClosingNeedsAKeyForEveryAction()
	{
		using (Harness game = new Harness())
		{
			OptionsMenu options = OpenOptions(game);
			// The Input tab; Jump's free slot takes Return, which Confirm keeps too (the two may share a key).
			game.Run(Steps("Right", "Down", "Down", "Right", "Confirm", "Return"));
			Assert.Equal(new[] { KeyCode.Space, KeyCode.Return }, Keys("Jump"));
			Assert.Equal(new[] { KeyCode.Return }, Keys("Confirm"));
			// Map's slot asks for Return: Confirm would lose its last key, so nothing changes.
			game.Run(Steps("Left", "Down", "Down", "Down", "Down", "Down", "Confirm", "Return"));
			Assert.Contains("Cannot unassign last input entry for Confirm", game.Screen());
			Assert.Equal(new[] { KeyCode.M }, Keys("Map"));
			Assert.Equal(new[] { KeyCode.Return }, Keys("Confirm"));
			// Map's slot takes Q from Left Monster, which may lose it.
			game.Run(Steps("Confirm", "Confirm", "Q"));
			Assert.Equal(new[] { KeyCode.Q }, Keys("Map"));
			Assert.Empty(Keys("LeftMonster"));
			// Leaving is refused while Left Monster has no key.
			game.Run(Steps("Cancel", "Cancel"));
			Assert.Contains("No key assigned to one of the input types.", game.Screen());
			Assert.True(options.CategoryMenu.IsSelecting);
			// Interact clears Map's key; on Confirm's only key it is refused.
			game.Run(Steps("Confirm", "Down", "Interact"));
			Assert.Empty(Keys("Map"));
			game.Run(Steps("Up", "Up", "Up", "Up", "Up", "Up", "Interact"));
			Assert.Contains("Cannot unassign last input entry for Confirm", game.Screen());
			Assert.Equal(new[] { KeyCode.Return }, Keys("Confirm"));
			// Keys for both, then leaving saves the bindings.
			game.Run(Steps("Confirm", "Down", "Down", "Down", "Down", "Confirm", "A", "Down", "Down", "Confirm", "M", "Cancel", "Cancel"));
			Assert.Equal(new[] { KeyCode.A }, Keys("LeftMonster"));
			Assert.Equal(new[] { KeyCode.M }, Keys("Map"));
			Assert.False(options.CategoryMenu.IsSelecting);
			string input = File.ReadAllText(SaveGameManager.Instance.GetSavegamePath("Input1.xml"));
			Assert.Contains("<ActionElementMap actionName=\"LeftMonster\" keyCode=\"A\"", input);
		}
	}

	[Fact]
	public void UndoGoesBackToTheSavedSettingsAndDefaultsToTheDefaults()
	{
		using (Harness game = new Harness())
		{
			OpenOptions(game);
			// Combat speed up and a second Jump key, then Undo in the footer (below the last row).
			game.Run(Steps("Down", "Down", "Right", "Cancel", "Right", "Down", "Right", "Confirm", "A"));
			Assert.Equal(1, OptionsManager.Instance.OptionsData.CombatSpeed);
			Assert.Equal(new[] { KeyCode.Space, KeyCode.A }, Keys("Jump"));
			game.Run(Steps("Down", "Down", "Down", "Down", "Down", "Down", "Right", "Confirm"));
			Assert.Equal(0, OptionsManager.Instance.OptionsData.CombatSpeed);
			Assert.Equal(new[] { KeyCode.Space }, Keys("Jump"));
			// The same changes saved by leaving; then Defaults (the footer is above the tabs) puts back the defaults.
			game.Run(Steps("Down", "Left", "Down", "Right", "Cancel", "Right", "Down", "Right", "Confirm", "A", "Cancel", "Cancel"));
			Assert.Contains("<CombatSpeed>1</CombatSpeed>", File.ReadAllText(SaveGameManager.Instance.GetSavegamePath("Settings.xml")));
			Assert.Contains("<ActionElementMap actionName=\"Jump\" keyCode=\"A\"", File.ReadAllText(SaveGameManager.Instance.GetSavegamePath("Input1.xml")));
			game.Run(Steps("Confirm") + "wait 1\n" + Steps("Up", "Right", "Right", "Confirm"));
			Assert.Equal(0, OptionsManager.Instance.OptionsData.CombatSpeed);
			Assert.Equal(0.4f, OptionsManager.Instance.OptionsData.VolumeBGM, 3);
			Assert.Equal(new[] { KeyCode.Space }, Keys("Jump"));
		}
	}

	[Fact]
	public void SwitchingTheLanguageTranslatesTheTextsThatHaveAnEntryAndLeavesTheRest()
	{
		using (Harness game = new Harness())
		{
			OptionsMenu options = OpenOptions(game);
			game.Run(Steps("Down", "Confirm", "Down", "Confirm"));
			Assert.Equal(ELanguage.De, OptionsManager.Instance.GetLanguage());
			string screen = game.Screen();
			foreach (string text in new[] { "Spiel", "Steuerung", "Zurück", "Sprache", "Deutsch", "Kampftempo" })
				Assert.Contains(text, screen);
			Assert.Equal("Spiel", options.GameplayCategory.Text.text);
			// The Input tab's captions have no translation.
			game.Run(Steps("Cancel", "Right"));
			Assert.Contains("Confirm", game.Screen());
			game.Run(Steps("Cancel"));
			MainMenu menu = UnityEngine.Object.FindObjectsOfType<MainMenu>()[0];
			Assert.Equal("Neues Spiel", menu.ButtonNewGame.Text.text);
			Assert.Equal("Mitwirkende", menu.ButtonCredits.Text.text);
		}
	}

	[Fact]
	public void ThePlatformGivesTheDeviceIdWithoutASteamClient()
	{
		using (Harness game = new Harness())
		{
			game.Run("wait 0.1");
			game.Screen();
			Assert.IsType<PCSteamPlatform>(AbstractPlatform.Instance);
			string id = AbstractPlatform.Instance.GetUniqueID();
			Assert.Equal(SystemInfo.deviceUniqueIdentifier, Encoding.ASCII.GetString(Convert.FromBase64String(id)));
			Assert.Equal(id, AbstractPlatform.Instance.GetUniqueID());
			Assert.Contains("Steam is not initialised.", game.Screen());
		}
	}

	[Fact]
	public void TheTitleThemeFadesInAndSoundsFollowTheirVolumes()
	{
		using (Harness game = new Harness())
		{
			game.Run("wait 0.5");
			AudioController audio = AudioController.Instance;
			AudioSource music = audio.GetAudioSource(true);
			Assert.Same(audio.MainTheme, music.clip);
			Assert.True(music.isPlaying);
			Assert.Equal(0f, MixerVolume("Volume1"));
			Assert.Equal(-80f, MixerVolume("Volume2"));
			Assert.Equal(0.4f, music.volume, 3);
			Assert.Equal(0.75f, SFXController.Instance.Source.volume, 3);
		}
	}

	[Fact]
	public void TheTitleGlowsAndTheMenuSquashesIn()
	{
		using (Harness game = new Harness())
		{
			game.Run("wait 0.1");
			TitleAnimation title = UnityEngine.Object.FindObjectsOfType<TitleAnimation>()[0];
			game.Run("wait 0.9");
			// Halfway: each instance stretched by its index, fading in.
			Vector3 stretched = title.TitleInstances[2].transform.localScale;
			Assert.Equal(1.1f, stretched.x, 2);
			Assert.Equal(1.4f, stretched.y, 2);
			game.Run("wait 1.2");
			Assert.Equal(1f, title.TitleInstances[2].transform.localScale.y, 2);
			Color before = title.TitleInstances[0].color;
			game.Run("wait 0.5");
			Assert.NotEqual(before, title.TitleInstances[0].color);
			// The menu's items squash in from a wider, flat scale, one after the other.
			MainMenu menu = UnityEngine.Object.FindObjectsOfType<MainMenu>()[0];
			Assert.IsType<UIOpeningAnimMainMenu>(menu.MenuList.OpeningAnim);
			game.Run("press Confirm\nwait 0.3");
			Vector3 first = menu.ButtonNewGame.transform.localScale;
			Assert.True(first.x > 1f && first.y < 1f, "first item squashing in: " + first);
			Assert.Equal(0f, menu.ButtonExit.transform.localScale.y);
			game.Run("wait 0.5");
			Assert.Equal(new Vector2(1f, 1f), (Vector2)menu.ButtonNewGame.transform.localScale);
			Assert.Equal(new Vector2(1f, 1f), (Vector2)menu.ButtonExit.transform.localScale);
		}
	}

	[Fact]
	public void TabOpensTheCheatMenuWhoseEntriesAddItemsSetTheRankAndToggleStoryFlags()
	{
		WithCheats(() =>
		{
			using (Harness game = new Harness(firstScene: "Lakeside_Village"))
			{
				game.Run("wait 3");
				game.Screen();
				game.Run("press Tab\nwait 0.5");
				Assert.Contains("Add Items", game.Screen());
				Assert.Equal(GameStateManager.GameStates.Cinematic, GameStateManager.Instance.State.CurrentState.ID);
				InventoryManager inventory = PlayerController.Instance.Inventory;
				List<BaseItem> items = GameController.Instance.CheatItems.Select(i => i.GetComponent<BaseItem>()).Where(i => i != null).ToList();
				Assert.NotEmpty(items);
				List<int> before = items.Select(i => inventory.GetItemQuantity(i)).ToList();
				game.Run(Steps("Down", "Confirm"));
				for (int i = 0; i < items.Count; i++)
					Assert.Equal(before[i] + items.Count(x => x == items[i]), inventory.GetItemQuantity(items[i]));
				Assert.Equal(GameStateManager.GameStates.Exploring, GameStateManager.Instance.State.CurrentState.ID);
				// SetKeeperRank, second from the bottom: a popup of the ranks.
				game.Run("press Tab\nwait 0.5\n" + Steps("Up", "Up", "Confirm", "Down", "Confirm"));
				Assert.Contains("KeeperMaster", game.Screen());
				Assert.Equal(EKeeperRank.KeeperNovice, PlayerController.Instance.Rank.GetKeeperRank());
				// Set Bools lists the map's story flags; Confirm toggles one.
				game.Run("press Tab\nwait 0.5\n" + Steps("Up", "Confirm") + "wait 0.3\n");
				// The cursor line reads as the screen does (without the colour codes).
				Session.ShowCursor();
				Assert.Contains("> BellRung:false\n", game.Screen());
				Assert.False(ProgressManager.Instance.GetBool("BellRung"));
				game.Run(Steps("Confirm"));
				Assert.True(ProgressManager.Instance.GetBool("BellRung"));
				Assert.Contains("BellRung:true", game.Screen());
				game.Run(Steps("Cancel", "Tab"));
				Assert.Equal(GameStateManager.GameStates.Exploring, GameStateManager.Instance.State.CurrentState.ID);
			}
		});
	}

	[Fact]
	public void LevelMusicGivesWayToCombatAndBossMusicAndFadesBackAfterTheFight()
	{
		WithCheats(() =>
		{
			using (Harness game = new Harness(firstScene: "Test_Arena"))
			{
				game.Run("wait 3");
				AudioController audio = AudioController.Instance;
				AudioSource level = audio.GetAudioSource(true);
				AudioSource fight = audio.GetAudioSource(false);
				Assert.Same(audio.CurrentLevelBGM, level.clip);
				Assert.True(level.isPlaying);
				Assert.Equal(0f, MixerVolume("Volume1"));
				Assert.Equal(-80f, MixerVolume("Volume2"));
				// The weak pack to the right: the level music pauses and the combat track takes over.
				RunUntil(game, "hold Right 0.5", InCombat, 12);
				game.Run("wait 1");
				Assert.Equal("Combat", fight.clip.name);
				Assert.True(fight.isPlaying);
				Assert.False(level.isPlaying);
				Assert.Equal(-80f, MixerVolume("Volume1"));
				Assert.Equal(0f, MixerVolume("Volume2"));
				int paused = level.timeSamples;
				// More than ten seconds in, the track has gone back from the end of its loop (2 s intro, 8 s loop).
				game.Run("wait 2\npress Confirm\nwait 11");
				Assert.InRange(fight.timeSamples, 2 * 44100, 10 * 44100);
				Assert.Equal(paused, level.timeSamples);
				// Won by the cheat: after the result screen the level music goes on from where it paused, fading in over a second.
				game.Run("press Tab\nwait 0.5\npress Confirm\nwait 5");
				Assert.All(CombatController.Instance.Enemies, enemy => Assert.True(enemy.IsDead()));
				Assert.Contains("Victory!", game.Screen());
				RunUntil(game, "press Confirm\nwait 0.2", () => !InCombat(), 60);
				Assert.True(level.isPlaying);
				Assert.InRange(MixerVolume("Volume1"), -79f, -1f);
				game.Run("wait 1");
				Assert.Equal(0f, MixerVolume("Volume1"));
				Assert.Equal(-80f, MixerVolume("Volume2"));
				// The champion at the far end brings the boss track.
				RunUntil(game, "hold Right 0.5", InCombat, 12);
				game.Run("wait 1");
				Assert.Equal("Boss", fight.clip.name);
				Assert.True(fight.isPlaying);
				Assert.False(level.isPlaying);
			}
		});
	}

	[Fact]
	public void TheCombatCheatLosesTheFight()
	{
		WithCheats(() =>
		{
			using (Harness game = new Harness(firstScene: "Test_Arena"))
			{
				game.Run("wait 3");
				RunUntil(game, "hold Left 0.5", InCombat, 12);
				game.Run("wait 3\npress Confirm\nwait 2");
				game.Screen();
				game.Run("press Tab\nwait 0.5");
				Assert.Contains("Lose Combat", game.Screen());
				game.Run(Steps("Down", "Confirm"));
				Assert.All(CombatController.Instance.PlayerMonsters, monster => Assert.True(monster.IsDead()));
				game.Run("wait 5");
				Assert.Contains("Lost Battle!", game.Screen());

				// Used while the pre-battle menu is still open, the cheat closes that menu too: Confirm then closes the message.
				game.Run("press Confirm\nwait 2");
				RunUntil(game, "hold Left 0.5", InCombat, 12);
				game.Run("wait 1.5\npress Tab\nwait 0.5\n" + Steps("Down", "Confirm") + "wait 5\npress Confirm\nwait 2");
				Assert.False(CombatUIController.Instance.StartMenu.Menu.IsOpen);
				Assert.Equal(GameStateManager.GameStates.Exploring, GameStateManager.Instance.State.CurrentState.ID);
			}
		});
	}
}
