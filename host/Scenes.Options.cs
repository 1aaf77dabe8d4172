using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// Options, languages, cheats, the platform object and the audio: their share of MainScene, and the title screen's animations and
// localized items in MainMenu.
public static partial class Scenes
{
	static partial void BuildOptions(UIController ui)
	{
		GameController game = Game;
		// The engine's serializer gives a serializable field its object before anything wakes; Localizers may read the language
		// before OptionsManager.Start loads the saved one.
		game.OptionsManager.OptionsData = new OptionsSaveGameData();
		game.WorldData.LocaData.AddRange(LocaEntries());
		Build.Add<Platform>("Platform");
		BuildAudio(game);

		OptionsMenu options = ui.OptionsMenu;
		// The categories are tabs and the footer a row: one item per column, Up and Down pass focus between the three lists.
		options.CategoryMenu = Build.List("CategoryMenu", options.transform, 1);
		options.CategoryMenu.SpecialBehaviorOnVerticalBounds = true;
		options.GameplayCategory = Localized(Build.Item("Gameplay", options.CategoryMenu.transform, "Gameplay"));
		options.InputCategory = Localized(Build.Item("Input", options.CategoryMenu.transform, "Input"));
		options.AudioCategory = Localized(Build.Item("Audio", options.CategoryMenu.transform, "Audio"));
		options.VideoCategory = Localized(Build.Item("Video", options.CategoryMenu.transform, "Video"));
		options.FooterMenu = Build.List("FooterMenu", options.transform, 1);
		options.FooterMenu.SpecialBehaviorOnVerticalBounds = true;
		options.BackButton = Localized(Build.Item("Back", options.FooterMenu.transform, "Back"));
		options.UndoButton = Localized(Build.Item("Undo", options.FooterMenu.transform, "Undo"));
		options.DefaultsButton = Localized(Build.Item("Defaults", options.FooterMenu.transform, "Defaults"));
		options.BaseOptions.SpecialBehaviorOnVerticalBounds = true;
		options.ValueSlider = Build.Obj("ValueSlider", options.transform);
		Build.Add<tk2dTextMesh>("Arrows", options.ValueSlider.transform).text = "<  >";
		options.InputPopup = Build.Obj("InputPopup", options.transform);
		Localized(Build.Add<tk2dTextMesh>("Text", options.InputPopup.transform)).text = "Press a key";
		options.OptionPopup = Build.Add<OptionPopup>("OptionPopup", options.transform);
		options.OptionPopup.MenuList = Build.List("MenuList", options.OptionPopup.transform, 8);
		// Confirm and Cancel serve the menus, Jump and Menu the exploring player: one key may serve both of a pair.
		options.AssignableInputPairs = new List<OptionsMenu.AssignableInputPair>
		{
			new OptionsMenu.AssignableInputPair { Input1 = EInputType.Confirm, Input2 = EInputType.Jump },
			new OptionsMenu.AssignableInputPair { Input1 = EInputType.Cancel, Input2 = EInputType.Menu }
		};
		options.InputButtonRoot = Build.Obj("InputButtons", options.transform);
		options.InputButtonRoot.SetActive(false);
		// The Input tab's key hints: assign, clear, back.
		options.InputButtons = new List<ButtonView>();
		EInputType[] hints = { EInputType.Confirm, EInputType.Interact, EInputType.Cancel };
		string[] labels = { "Assign key", "Clear key", "Back" };
		for (int i = 0; i < hints.Length; i++)
		{
			ButtonView button = Build.Add<ButtonView>(hints[i] + "Button", options.InputButtonRoot.transform);
			button.InputType = hints[i];
			Localized(Build.Add<tk2dTextMesh>("Label", button.transform)).text = labels[i];
			options.InputButtons.Add(button);
		}

		// The popups' opening animation sits on the popup object (PopupController looks it up there).
		Build.Add<UIOpeningAnim>(ui.PopupController).RootElement = ui.PopupController.gameObject;

		// The choice popup lays its options out in one column (it sizes and reports rows of the first list only).
		if (ui.MultiChoicePopup.MenuList == null)
			ui.MultiChoicePopup.MenuList = Build.List("MenuList", ui.MultiChoicePopup.transform, 10);

		CheatMenu cheats = Build.Add<CheatMenu>("CheatMenu", ui.transform);
		cheats.MenuList = MenuOn(cheats.gameObject, 10);
		cheats.BoolsMenu = Build.Add<BoolsMenu>("BoolsMenu", ui.transform);
		cheats.BoolsMenu.MenuList = MenuOn(cheats.BoolsMenu.gameObject, 10);
		cheats.BoolsMenu.CheatMenu = cheats;
	}

	// The title screen: the glowing title and the menu's squash-in opening, and the menu items' translations.
	static partial void BuildTitle(MainMenu menu)
	{
		menu.MenuList.gameObject.AddComponent<UIOpeningAnimMainMenu>();
		foreach (MenuListItem item in new[] { menu.ButtonNewGame, menu.ButtonContinue, menu.ButtonOptions, menu.ButtonCredits, menu.ButtonExit })
			Localized(item);
		TitleAnimation title = Build.Add<TitleAnimation>("Title", menu.transform);
		title.TitleInstances = Build.Many<tk2dSprite>(3, "TitleInstance", title.transform);
		foreach (tk2dSprite sprite in title.TitleInstances)
			sprite.SetSprite("Title");
	}

	// Music on two looping sources crossfaded through the mixer; the combat track loops its part after the intro.
	static void BuildAudio(GameController game)
	{
		AudioController audio = game.Audio;
		audio.Intro = Music("Intro", 60f);
		audio.MainTheme = Music("MainTheme", 60f);
		SetField(audio, "combat", Music("Combat", 20f));
		SetField(audio, "boss", Music("Boss", 30f));
		SetField(audio, "combatIntroDuration", 2f);
		SetField(audio, "combatLoopDuration", 8f);
		foreach (string source in new[] { "audioSourcePrimary", "audioSourceSecondary" })
		{
			AudioSource music = Build.Add<AudioSource>(source, audio.transform);
			music.loop = true;
			SetField(audio, source, music);
		}
		audio.ConnectedAudios = new List<AudioController.ConnectedAudioClips>();
		SetField(game.SFX, "source", Build.Add<AudioSource>("Source", game.SFX.transform));
	}

	static AudioClip Music(string name, float seconds)
	{
		return AudioClip.Create(name, (int)(seconds * 44100), 2, 44100, false);
	}

	static void SetField(object target, string name, object value)
	{
		target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
	}

	// A menu list on the object itself, so that its opening animation shows the whole menu.
	static MenuList MenuOn(GameObject go, int maxItemsPerList)
	{
		MenuList list = go.AddComponent<MenuList>();
		list.MenuItemPrefab = Assets.MenuItem;
		list.MaxItemsPerList = maxItemsPerList;
		return list;
	}

	static MenuListItem Localized(MenuListItem item)
	{
		Localized(item.Text);
		return item;
	}

	static tk2dTextMesh Localized(tk2dTextMesh text)
	{
		Build.Add<Localizer>(text);
		return text;
	}

	// A few translations: the title menu, the options' tabs, footer, captions and values, the languages' own names.
	static IEnumerable<LocaDataEntry> LocaEntries()
	{
		string[][] rows =
		{
			new[] { "New Game", "Neues Spiel", "Nouvelle partie" },
			new[] { "Continue", "Fortsetzen", "Continuer" },
			new[] { "Options", "Optionen", "Options" },
			new[] { "Credits", "Mitwirkende", "Crédits" },
			new[] { "Exit", "Beenden", "Quitter" },
			new[] { "Gameplay", "Spiel", "Jeu" },
			new[] { "Input", "Steuerung", "Commandes" },
			new[] { "Audio", "Ton", "Son" },
			new[] { "Video", "Grafik", "Vidéo" },
			new[] { "Back", "Zurück", "Retour" },
			new[] { "Undo", "Rückgängig", "Annuler" },
			new[] { "Defaults", "Standard", "Par défaut" },
			new[] { "Language", "Sprache", "Langue" },
			new[] { "Combat Speed", "Kampftempo", "Vitesse de combat" },
			new[] { "Music Volume", "Musiklautstärke", "Volume de la musique" },
			new[] { "SFX Volume", "Effektlautstärke", "Volume des effets" },
			new[] { "Resolution", "Auflösung", "Résolution" },
			new[] { "Screen Mode", "Bildschirmmodus", "Mode d'affichage" },
			new[] { "Windowed", "Fenster", "Fenêtré" },
			new[] { "Full Screen", "Vollbild", "Plein écran" },
			new[] { "Borderless", "Rahmenlos", "Sans bordure" },
			new[] { "Press a key", "Taste drücken", "Appuyez sur une touche" },
			new[] { "Input Issue", "Steuerungsproblem", "Problème de commandes" }
		};
		foreach (string[] row in rows)
			yield return new LocaDataEntry { Key = row[0], En = row[0], De = row[1], Fr = row[2] };
		string[][] languages =
		{
			new[] { "En", "English" }, new[] { "De", "Deutsch" }, new[] { "Fr", "Français" }, new[] { "Es", "Español" },
			new[] { "It", "Italiano" }, new[] { "Ru", "Русский" }, new[] { "Cht", "繁體中文" }
		};
		foreach (string[] language in languages)
			yield return new LocaDataEntry { Key = language[0], En = language[1], De = language[1], Fr = language[1], Es = language[1], It = language[1], Ru = language[1], Cht = language[1] };
	}
}
