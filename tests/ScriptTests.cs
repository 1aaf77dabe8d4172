using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The node graph's jobs, played in the lakeside village (started directly: the map boots MainScene, which sets up the test party
// and comes back to it). The player stands at x 168; walking right from there for t seconds stops near x 164 + 120 t.
public class ScriptTests : IDisposable
{
	static Harness Village()
	{
		Harness game = new Harness(firstScene: Scenes.Village);
		game.Run("wait 1");
		return game;
	}

	// The game remembers the scene it was started in across boots in one process; later boots of MainScene must not come here.
	public void Dispose()
	{
		GameController.CameFromScene = null;
	}

	static void Walk(Harness game, string direction, float seconds)
	{
		game.Run("hold " + direction + " " + seconds.ToString(System.Globalization.CultureInfo.InvariantCulture) + "\nwait 0.3");
	}

	// Presses Interact, waits until the line is typed out and closes it with Confirm.
	static void Talk(Harness game)
	{
		game.Run("press Interact\nwait 2\npress Confirm\nwait 0.5");
	}

	static GameStateManager.GameStates State
	{
		get { return GameStateManager.Instance.State.CurrentState.ID; }
	}

	static GameObject Find(string name)
	{
		return UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(go => go.name == name);
	}

	static int Count(string screen, string line)
	{
		return Regex.Matches(screen, "^" + Regex.Escape(line) + "$", RegexOptions.Multiline).Count;
	}

	[Fact]
	public void TheFerrymansWordsTypeOutAndTheAnswerPicksTheWay()
	{
		using (Harness game = Village())
		{
			DialogueView dialogue = UIController.Instance.Dialogue;
			const string hello = "Hello, Hero. My boat crosses the lake to the old shrine.";
			Walk(game, "Right", 0.6f);
			game.Run("press Interact\nwait 0.3");
			Assert.True(dialogue.IsOpen);
			Assert.Equal(GameStateManager.GameStates.Cinematic, State);
			Assert.StartsWith("Hello", dialogue.Text.text);
			Assert.True(dialogue.Text.text.Length < hello.Length);

			// The first continue shows the whole line, the second closes it and the choice opens.
			game.Run("press Confirm\nwait 0.1");
			Assert.True(dialogue.IsOpen);
			Assert.Equal(hello, dialogue.Text.text);
			game.Run("press Confirm\nwait 0.5");
			Assert.False(dialogue.IsOpen);
			MultiChoicePopup choice = UIController.Instance.MultiChoicePopup;
			Assert.True(choice.MenuList.IsOpen);
			string screen = game.Screen();
			Assert.Contains("Shall I take you there?", screen);
			Assert.Contains("Yes, please", screen);
			Assert.Contains("Not now", screen);
			Assert.Equal(0, choice.MenuList.CurrentIndex);

			// A choice must be answered: Cancel leaves it open.
			game.Run("press Cancel\nwait 0.2");
			Assert.True(choice.MenuList.IsOpen);

			game.Run("press Down\npress Confirm\nwait 1");
			Assert.False(choice.MenuList.IsOpen);
			Assert.Equal("Come back any time.", dialogue.Text.text);
			game.Run("press Confirm\nwait 0.5");
			Assert.DoesNotContain("Hold on tight!", game.Screen());
			Assert.Equal(GameStateManager.GameStates.Exploring, State);
			Assert.Equal(Scenes.Village, GameController.Instance.CurrentSceneName);
		}
	}

	[Fact]
	public void TalksAreCountedAndFlagsPickTheWords()
	{
		using (Harness game = Village())
		{
			// The scholar greets once, remarks on the third talk and otherwise takes turns between two small talks.
			Walk(game, "Right", 1.5f);
			for (int i = 0; i < 5; i++)
				Talk(game);
			string screen = game.Screen();
			Assert.Equal(1, Count(screen, "Nice to meet you, Hero. I study the lake."));
			Assert.Equal(1, Count(screen, "Three visits! You must like books."));
			Assert.Equal(2, Count(screen, "Back so soon?"));
			Assert.Equal(1, Count(screen, "Lovely weather today."));
			Assert.True(screen.IndexOf("Lovely weather today.") > screen.IndexOf("Three visits!"));
			Assert.Equal(5, ProgressManager.Instance.GetInt("ScholarTalks"));

			// The elder has not blessed the player and wants a herb first.
			Walk(game, "Right", 0.95f);
			Talk(game);
			Assert.Contains("Bring me a moon herb from the gardener.", game.Screen());
			Assert.False(ProgressManager.Instance.GetBool("ElderBlessing"));
			Assert.Equal(GameStateManager.GameStates.Exploring, State);
		}
	}

	[Fact]
	public void TheGardenerGivesAHerbAndTheElderTakesIt()
	{
		using (Harness game = Village())
		{
			BaseItem herb = Assets.Herb.GetComponent<BaseItem>();
			InventoryManager inventory = PlayerController.Instance.Inventory;
			Walk(game, "Right", 3.4f);
			game.Run("press Interact\nwait 2\npress Confirm\nwait 0.5");
			Assert.Equal(1, inventory.GetItemQuantity(herb));
			Assert.Contains("Obtained Moon Herb", game.Screen());
			Assert.Equal(GameStateManager.GameStates.Cinematic, State);
			game.Run("press Confirm\nwait 0.5");
			Assert.Equal(GameStateManager.GameStates.Exploring, State);
			Talk(game);
			Assert.Contains("You already have one of my herbs.", game.Screen());
			Assert.Equal(1, inventory.GetItemQuantity(herb));

			// The elder looks at the wolf familiar and the aspirant rank, takes the herb and has the bell rung before he speaks on.
			Walk(game, "Left", 1f);
			game.Run("press Interact\nwait 2\npress Confirm\nwait 2\npress Confirm\nwait 2\npress Confirm\nwait 0.2");
			Assert.Equal(0, inventory.GetItemQuantity(herb));
			Assert.False(ProgressManager.Instance.GetBool("BellRung"));
			Assert.False(UIController.Instance.Dialogue.IsOpen);
			game.Run("wait 0.5");
			Assert.True(ProgressManager.Instance.GetBool("BellRung"));
			game.Run("wait 1.5\npress Confirm\nwait 0.5");
			string screen = game.Screen();
			Assert.Contains("Your wolf looks strong.", screen);
			Assert.Contains("Still an aspirant, but you will grow.", screen);
			Assert.Contains("The bell has rung. Go in peace.", screen);
			Assert.True(ProgressManager.Instance.GetBool("ElderBlessing"));
			Talk(game);
			Assert.Contains("The lake spirits watch over you.", game.Screen());
			Assert.Equal(GameStateManager.GameStates.Exploring, State);
		}
	}

	[Fact]
	public void TheBardsShowHoldsTheGameInACinematicAndReleasesIt()
	{
		using (Harness game = Village())
		{
			Walk(game, "Right", 4.3f);
			GameObject bard = Find("Bard");
			GameObject lantern = Find("Lantern");
			float bardX = bard.transform.position.x;
			float cameraY = CameraController.Instance.transform.position.y;
			float playerX = PlayerController.Instance.transform.position.x;
			game.Run("press Interact\nwait 1\npress Confirm\nwait 1.3");

			// The follower waits behind the player, who stepped back; the bard walked on while the camera rose; both done, he
			// turned to face the player.
			Assert.Equal(GameStateManager.GameStates.Cinematic, State);
			Assert.True(PlayerController.Instance.transform.position.x < playerX - 20f);
			Assert.True(PlayerController.Instance.Follower.transform.position.x < PlayerController.Instance.transform.position.x);
			Assert.True(bard.transform.position.x > bardX + 20f);
			Assert.Equal(cameraY + 24f, CameraController.Instance.transform.position.y);
			Assert.Equal(-1f, bard.transform.localScale.x);

			// Then the tune, the lantern blown out, and the screen going dark.
			game.Run("wait 3");
			Assert.Equal(GameStateManager.GameStates.Cinematic, State);
			Assert.Same(Assets.Tune, AudioController.Instance.CurrentLevelBGM);
			Assert.False(lantern.activeSelf);
			Assert.True(UIController.Instance.Overlay.GetComponent<tk2dSprite>().color.a > 0.5f);

			// The screen comes back, the camera returns, the follower is let go and the control prompt waits for a continue.
			game.Run("wait 2.5");
			Assert.Equal(cameraY, CameraController.Instance.transform.position.y);
			Assert.True(UIController.Instance.Overlay.GetComponent<tk2dSprite>().color.a < 0.1f);
			Assert.Contains("Change following monster", game.Screen());
			Assert.Equal(GameStateManager.GameStates.Cinematic, State);
			game.Run("wait 1");
			Assert.Equal(GameStateManager.GameStates.Cinematic, State);
			game.Run("press Confirm\nwait 1.5\npress Confirm\nwait 0.5");
			Assert.Contains("Thank you, thank you!", game.Screen());
			Assert.True(ProgressManager.Instance.GetBool("HeardTheBard"));
			Assert.True(bard.GetComponent<Interactable>().Disabled);

			// The game is released: the player walks again.
			Assert.Equal(GameStateManager.GameStates.Exploring, State);
			float x = PlayerController.Instance.transform.position.x;
			Walk(game, "Left", 0.5f);
			Assert.True(PlayerController.Instance.transform.position.x < x - 30f);
		}
	}

	[Fact]
	public void TheBardsSecondShowEndsOnce()
	{
		using (Harness game = Village())
		{
			Walk(game, "Right", 4.3f);
			string show = "press Interact\nwait 1\npress Confirm\nwait 8\npress Confirm\nwait 1.5\npress Confirm\nwait 0.5";
			game.Run(show);
			Walk(game, "Right", 0.3f);
			game.Screen();
			// The bard's walk and the camera's rise join before he turns: on the second show too, the rest runs once.
			game.Run(show + "\nwait 2");
			Assert.Equal(1, Count(game.Screen(), "InteractableAction Disable: True"));
			Assert.Equal(GameStateManager.GameStates.Exploring, State);
		}
	}

	[Fact]
	public void WalkingIntoTheLakeWindWakesTheWispOnce()
	{
		using (Harness game = Village())
		{
			// The village counts its loads as it is loaded.
			Assert.Equal(1, ProgressManager.Instance.GetInt("VillageLoads"));
			GameObject wisp = Find("Wisp");
			Walk(game, "Left", 0.8f);
			Assert.True(ProgressManager.Instance.GetBool("LakeWindBlew"));
			Assert.Equal(GameStateManager.GameStates.Cinematic, State);
			game.Run("wait 1.5\npress Confirm\nwait 1");
			Assert.Contains("Who disturbs the lake?", game.Screen());
			Assert.False(wisp.activeSelf);
			Assert.Equal(GameStateManager.GameStates.Exploring, State);

			// Walking out and back in again wakes nothing.
			Walk(game, "Right", 0.5f);
			Walk(game, "Left", 0.5f);
			Assert.Equal(GameStateManager.GameStates.Exploring, State);
			Assert.DoesNotContain("Who disturbs", game.Screen());

			// Once the event has happened, the wisp is gone on later visits too.
			Walk(game, "Right", 1.1f);
			game.Run("press Interact\nwait 0.5\npress Confirm\nwait 0.1\npress Confirm\nwait 0.5\npress Confirm\nwait 1\npress Confirm\nwait 5");
			Walk(game, "Right", 0.9f);
			game.Run("press Interact\nwait 0.5\npress Confirm\nwait 1");
			Assert.Equal(Scenes.Village, GameController.Instance.CurrentSceneName);
			Assert.Equal(2, ProgressManager.Instance.GetInt("VillageLoads"));
			Assert.Null(Find("Wisp"));
		}
	}

	[Fact]
	public void TheFerryTakesThePlayerToTheTaggedSpotInTheShrineAndTheBoatBringsHimBack()
	{
		using (Harness game = Village())
		{
			Walk(game, "Right", 0.6f);
			game.Run("press Interact\nwait 0.5\npress Confirm\nwait 0.1\npress Confirm\nwait 0.5\npress Confirm\nwait 1\npress Confirm\nwait 1");
			Assert.Equal(Scenes.Shrine, GameController.Instance.CurrentSceneName);
			Assert.Equal(Maps.At(8, 2).x, PlayerController.Instance.transform.position.x);
			Assert.Null(Find("Ferryman"));

			// The shrine greets each arrival with a narration that closes by itself.
			Assert.Equal(1, ProgressManager.Instance.GetInt("ShrineVisits"));
			Assert.Equal(GameStateManager.GameStates.Cinematic, State);
			game.Run("wait 4");
			Assert.Contains("The shrine is silent. Candles flicker.", game.Screen());
			Assert.Equal(GameStateManager.GameStates.Exploring, State);

			Walk(game, "Right", 0.9f);
			game.Run("press Interact\nwait 0.5\npress Confirm\nwait 1");
			Assert.Equal(Scenes.Village, GameController.Instance.CurrentSceneName);
			Assert.Equal(Maps.At(12, 2).x, PlayerController.Instance.transform.position.x);
			Assert.Equal(GameStateManager.GameStates.Exploring, State);
		}
	}
}
