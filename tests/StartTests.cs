/*
 * Tests for the boot sequence and the title menu: each fact starts a fresh Harness, drives input
 * with scripted press and wait commands, and checks menu state and screen text. The first fact
 * times the boot by hand; the others reach the title menu through ToMainMenu first.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests
{
	[Fact]
	public void BootLoadsMainSceneThenTheMenuWithContinueDisabledWithoutASave()
	{
		using (Harness game = new Harness())
		{
			game.Run("wait 0.1");
			// Indexing the result fails the test outright if no GameController has been created
			// yet.
			Assert.NotNull(Object.FindObjectsOfType<GameController>()[0]);
			// The active Unity scene stays MainScene while GameController reports the title menu
			// as its current scene.
			Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
			Assert.Equal("MainMenu", GameController.Instance.CurrentSceneName);
			MainMenu menu = Object.FindObjectsOfType<MainMenu>()[0];
			Assert.False(menu.MenuList.IsOpen);
			game.Run("wait 2.4");
			// 1.9 s later the one-time notice shows; a continue key closes it and the menu opens.
			Assert.False(menu.MenuList.IsOpen);
			game.Run("press Confirm\nwait 0.5");
			Assert.True(menu.MenuList.IsOpen);
			Assert.True(menu.ButtonContinue.IsDisabled);
			string screen = game.Screen();
			foreach (string entry in new[] { "New Game", "Continue", "Options", "Credits", "Exit" })
				Assert.Contains(entry, screen);
			Assert.Equal(GameStateManager.GameStates.MainMenu, GameStateManager.Instance.State.CurrentState.ID);
		}
	}

	[Fact]
	public void CreditsTurnPagesOnConfirmAndCancelGoesBack()
	{
		using (Harness game = new Harness())
		{
			game.ToMainMenu();
			MainMenu menu = Object.FindObjectsOfType<MainMenu>()[0];
			// The title entries run New Game, Continue, Options, Credits, Exit, so three Downs
			// from New Game land on Credits.
			game.Run("press Down 3\npress Confirm\nwait 1");
			Assert.True(menu.Credits.gameObject.activeSelf);
			string first = game.Screen();
			Assert.Contains("A monster-taming adventure", first);
			game.Run("press Confirm\nwait 1");
			Assert.Contains("To everyone who played it", game.Screen());
			game.Run("press Cancel\nwait 1");
			// An unlocked title list shows that Cancel closed the credits and handed input back to
			// the menu.
			Assert.False(menu.MenuList.IsLocked);
		}
	}

	[Fact]
	public void ExitQuits()
	{
		using (Harness game = new Harness())
		{
			game.ToMainMenu();
			// Four Downs reach Exit; no wait follows, so the quit is checked right after the
			// confirm.
			game.Run("press Down 4\npress Confirm");
			Assert.True(EnginePlayer.Quit);
		}
	}

	[Fact]
	public void OptionsOpenFromTheMenuAndCloseBackToIt()
	{
		using (Harness game = new Harness())
		{
			game.ToMainMenu();
			MainMenu menu = Object.FindObjectsOfType<MainMenu>()[0];
			game.Run("press Down 2\npress Confirm\nwait 1");
			Assert.True(UIController.Instance.OptionsMenu.gameObject.activeSelf);
			Assert.Contains("Combat Speed", game.Screen());
			game.Run("press Cancel\nwait 1");
			Assert.False(UIController.Instance.OptionsMenu.CategoryMenu.IsOpen);
			Assert.False(menu.MenuList.IsLocked);
		}
	}
}
