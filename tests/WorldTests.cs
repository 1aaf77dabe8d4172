/*
 * Runs the game through a harness started on a chosen map, drives it with scripted input and
 * checks positions, scene names, flags and objects through the game's singletons. Reads of live
 * state (the hero, its position, the scene, flags, objects found by name) go through small static
 * helpers that look the value up again on each call. Peak steps the engine frame by frame outside
 * the script so it can sample a value on every frame, and it also records the follower's highest
 * point in a static field. Each test waits a second after booting before giving input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Exploration from the test start (MainScene) or a map played directly: moving, crossing maps, the things in a map, the explore
// abilities, the crystal shard and the monster bell, the wild monsters.
public class WorldTests
{
	/// <summary>
	/// A getter rather than a cached field, so it returns whatever instance is current after a map
	/// change.
	/// </summary>
	static PlayerController Player { get { return PlayerController.Instance; } }

	static Harness Boot(string scene)
	{
		return new Harness(firstScene: scene);
	}

	static Vector3 Pos { get { return Player.transform.position; } }

	static string Scene { get { return GameController.Instance.CurrentSceneName; } }

	/// <summary>
	/// The switches, levers and orbs tested below report through these progress flags.
	/// </summary>
	static bool Flag(string name)
	{
		return ProgressManager.Instance.GetBool(name);
	}

	/// <summary>
	/// Unity's FindObjectsOfType returns only active objects, so a destroyed or inactive door gives
	/// null here. When several objects share a name, this gives the first one found, so use FindAll
	/// for gates and orbs.
	/// </summary>
	static GameObject Find(string name)
	{
		return UnityEngine.Object.FindObjectsOfType<GameObject>().FirstOrDefault(go => go.name == name);
	}

	static IEnumerable<GameObject> FindAll(string name)
	{
		return UnityEngine.Object.FindObjectsOfType<GameObject>().Where(go => go.name == name);
	}

	/// <summary>
	/// Shared by every test and written by every Peak call, so a test must reset it to zero before
	/// the frames it wants to measure.
	/// </summary>
	static float followerPeak;

	// Runs frames for the given time and gives the highest value seen (and keeps the follower's highest point).
	static float Peak(Func<float> value, float seconds)
	{
		// Seeded with the value before any frame, so a value that only falls gives its starting
		// value.
		float peak = value();
		// The frame count is the time divided by the step, rounded; with a step of 0.02, one
		// second is 50 frames.
		for (int i = 0; i < Mathf.RoundToInt(seconds / Session.Step); i++)
		{
			EnginePlayer.Frame(Session.Step);
			peak = Mathf.Max(peak, value());
			// Sampled on every Peak call, whatever value is measured, so the hero's follower must
			// exist.
			followerPeak = Mathf.Max(followerPeak, Player.Follower.transform.position.y);
		}
		return peak;
	}

	// Opens the pause menu's inventory and uses the consumable of that kind (confirming its question).
	static void Use<T>(Harness game) where T : Consumable
	{
		game.Run("press Menu\nwait 0.5\npress Confirm\nwait 0.5");
		MenuList items = UIController.Instance.IngameMenu.Inventory.MenuList;
		// At most 12 Down presses, stopping once the highlighted entry's item is a T. If none
		// matches, the assert below fails and shows the type found.
		for (int i = 0; i < 12 && !(((InventoryItem)items.CurrentSelected.Displayable).Item is T); i++)
			game.Run("press Down\nwait 0.1");
		Assert.IsType<T>(((InventoryItem)items.CurrentSelected.Displayable).Item);
		// The first Confirm picks the item and the second answers its question. The wait gives the
		// effect (a teleport, a respawn) time to finish.
		game.Run("press Confirm\nwait 0.5\npress Confirm\nwait 1.5");
	}

	// Picks as follower the first monster of the active team whose explore ability is a T, with the monster keys' selector (a
	// list of the active team, top to bottom).
	static void PickFollower<T>(Harness game) where T : ExploreAbility
	{
		// Only active monsters with an explore action count. GetComponent<T> also matches
		// subclasses of T.
		int index = Player.Monsters.Active.FindIndex(m => m.ExploreAction != null && m.ExploreAction.GetComponent<T>() != null);
		Assert.True(index >= 0, "no monster of the active team has a " + typeof(T).Name);
		// The selector opens on the first monster, so index 0 needs no Down press and index 2
		// gives "press Down 2".
		game.Run("press RightMonster\nwait 0.5\n" + (index > 0 ? "press Down " + index + "\n" : "") + "press Confirm\nwait 1");
		Assert.Equal(Player.Monsters.Active[index], Player.Follower.Monster);
	}

	[Fact]
	public void TheHeroWalksJumpsHigherWhileJumpIsHeldAndDoubleJumpsOnceTheBootsAreOwned()
	{
		using (Harness game = Boot("MainScene"))
		{
			// MainScene hands over to the stronghold map within this second, as the next line
			// checks.
			game.Run("wait 1");
			Assert.Equal("KeeperStronghold_Smith", Scene);
			Assert.True(Player.Physics.Collisions.below);
			float ground = Pos.y, start = Pos.x, followerStart = Player.Follower.transform.position.x;
			game.Run("hold Right 1\nwait 0.5");
			// One second of walking moves the hero 90 to 130 units; the water test compares its
			// slower pace with this.
			Assert.InRange(Pos.x - start, 90f, 130f);
			Assert.True(Player.Follower.transform.position.x > followerStart + 60f);

			// Cleared here so that only these jumps count toward the follower's height.
			followerPeak = 0f;
			// Pressing and releasing in the same script gives the shortest jump.
			game.Run("down Jump\nup Jump");
			float tap = Peak(() => Pos.y, 1f) - ground;
			game.Run("down Jump");
			float held = Peak(() => Pos.y, 0.4f);
			game.Run("up Jump");
			// The highest point may come during the hold or after the release, so the larger of
			// the two peaks is used.
			held = Mathf.Max(held, Peak(() => Pos.y, 1.5f)) - ground;
			Assert.InRange(tap, 40f, 90f);
			Assert.InRange(held, tap + 30f, 140f);
			// Exactly back at the ground height means it landed on the same floor.
			Assert.Equal(ground, Pos.y);
			// The follower repeats the jumps.
			Assert.True(followerPeak > ground + 30f);

			// The chest beside the shelf holds the boots; with them a second press in the air lifts the hero onto the shelf.
			game.Run("hold Right 1\npress Interact\nwait 1\npress Confirm\nwait 0.5");
			Assert.True(Player.Inventory.HasUniqueItem(EUniqueItemId.DoubleJumpBoots));
			game.Run("down Right\ndown Jump\nwait 0.2\nup Jump\ndown Jump\nwait 0.2\nup Jump\nwait 0.6\nup Right\nwait 4");
			Assert.True(Player.Physics.Collisions.below);
			// 11 * 16 + 12 = 188, the shelf's height in the same form as the floor's 44 (2 * 16 +
			// 12).
			Assert.Equal(11 * 16 + 12f, Pos.y);
			Assert.InRange(Pos.x, 24 * 16f, 34 * 16f);
		}
	}

	[Fact]
	public void WaterSlowsTheHeroAndASwimmingFollowerLetsTheHeroSwimUpUntilAJumpLeavesTheWater()
	{
		using (Harness game = Boot("KeeperStronghold_House"))
		{
			game.Run("wait 1");
			// Picked before entering the pool, because only a swimming follower lets Interact
			// start swimming.
			PickFollower<SwimAbility>(game);
			// Into the pool (tiles 10-15): the hero sinks to its floor and walks slower there.
			game.Run("hold Right 1\nwait 1");
			Assert.NotNull(Player.CurrentWater);
			Assert.Equal(12f, Pos.y);
			float x = Pos.x;
			game.Run("hold Right 0.5\nwait 0.3");
			// Half a second moves only 20 to 45 units, below the 45 to 65 that half of the land
			// range (90 to 130 per second) would give.
			Assert.InRange(Pos.x - x, 20f, 45f);
			game.Run("press Interact\nwait 0.5");
			Assert.True(Player.Physics.IsSwimming);
			game.Run("hold Up 1");
			Assert.InRange(Pos.y, 20f, 32f);
			// Right is held through the jump so the hero clears the pool's edge and lands on the
			// floor at 44.
			game.Run("down Right\npress Jump\nwait 1\nup Right\nwait 0.5");
			Assert.False(Player.Physics.IsSwimming);
			Assert.Null(Player.CurrentWater);
			Assert.Equal(44f, Pos.y);
		}
	}

	[Fact]
	public void WalkingOffAnEdgeLoadsTheNeighbourAtTheMatchingEdgeADoorLeadsInsideAndBackAndTheMinimapKeepsTheCells()
	{
		using (Harness game = Boot("MainScene"))
		{
			game.Run("wait 1");
			game.Screen();
			game.Run("hold Left 1\nwait 0.5");
			Assert.Equal("KeeperStronghold_Yard", Scene);
			// Leaving by the west edge lands near the neighbour's east edge (400 to 464), and
			// leaving east lands at 0 to 64.
			Assert.InRange(Pos.x, 400f, 464f);
			Assert.Contains("Keeper Stronghold", game.Screen());
			game.Run("hold Right 0.6\nwait 0.5");
			Assert.Equal("KeeperStronghold_Smith", Scene);
			Assert.InRange(Pos.x, 0f, 64f);

			// The house door (tiles 36-37): Interact enters, and inside it leaves again at the same door.
			game.Run("hold Right 4.9\npress Interact\nwait 1");
			Assert.Equal("KeeperStronghold_House", Scene);
			Assert.Equal(GameStateManager.GameStates.Exploring, GameStateManager.Instance.State.CurrentState.ID);
			game.Run("press Interact\nwait 1");
			Assert.Equal("KeeperStronghold_Smith", Scene);
			// Tiles 36 to 38 span 576 to 608 units, which is where the door stands.
			Assert.InRange(Pos.x, 36 * 16f, 38 * 16f);

			// Over the well's shaft to the east edge: the meadow is another area, whose title shows.
			game.Run("hold Right 0.8\ndown Right\ndown Jump\nwait 0.3\nup Jump\nhold Right 2.5\nwait 0.5");
			Assert.Equal("Meadow_Field", Scene);
			Assert.InRange(Pos.x, 0f, 64f);
			Assert.Contains("Sunny Meadow", game.Screen());

			MinimapManager minimap = Player.Minimap;
			// Explored holds one entry per minimap cell of the map. The meadow has two cells, and
			// only the first has been reached.
			Assert.Equal(new[] { true, true }, minimap.GetMapEntry("KeeperStronghold_Smith").Explored);
			Assert.Equal(new[] { true }, minimap.GetMapEntry("KeeperStronghold_Yard").Explored);
			Assert.Equal(new[] { true, false }, minimap.GetMapEntry("Meadow_Field").Explored);
			Assert.Equal(new Vector2(2f, 0f), minimap.CurrentEntry.Position);
		}
	}

	[Fact]
	public void UpTheWellTheHeroClimbsOutOfTheShaftAndStandsAndJumpsOnTheStrongholdFloor()
	{
		using (Harness game = Boot("MainScene"))
		{
			// Down the shaft (tiles 44-46) into the ruins, then up their steps, from one side to the other.
			game.Run("wait 1\nhold Right 5.5\nwait 2");
			Assert.Equal("OldRuins_Hall", Scene);
			// A jump to the right with Right released after landing. The left jump is the same
			// script with the direction swapped.
			string jumpRight = "down Right\ndown Jump\nwait 0.4\nup Jump\nwait 0.1\nup Right\nwait 0.8\n";
			string jumpLeft = jumpRight.Replace("Right", "Left");
			// The first jump keeps Right held 0.3 s instead of 0.1 s.
			game.Run(jumpRight.Replace("wait 0.1", "wait 0.3") + jumpRight + jumpLeft + "hold Right 0.2\nwait 0.3\n" + jumpRight + jumpLeft);
			// 17 * 16 + 12 = 284, the top step.
			Assert.Equal(17 * 16f + 12f, Pos.y);
			// Over the shaft's wall into the top edge; in the stronghold the hero rises out of the shaft and steps onto its floor.
			game.Run("down Jump\nwait 0.3\ndown Left\nwait 0.3\nup Jump\nwait 0.3\nup Left\nwait 0.6\nhold Right 0.8\nwait 1");
			Assert.Equal("KeeperStronghold_Smith", Scene);
			Assert.True(Player.Physics.Collisions.below);
			Assert.Equal(44f, Pos.y);
			Assert.True(Pos.x > 47 * 16f);
			game.Run("down Jump\nup Jump");
			// 84 to 134 is 40 to 90 above the floor at 44, the same range as a tapped jump in the
			// first test.
			Assert.InRange(Peak(() => Pos.y, 1f), 84f, 134f);
			Assert.Equal(44f, Pos.y);
		}
	}

	[Fact]
	public void AChestGivesItsGoldOnceAndStaysOpenAfterTheMapIsLeft()
	{
		using (Harness game = Boot("KeeperStronghold_Yard"))
		{
			game.Run("wait 1");
			int gold = Player.Gold;
			game.Run("hold Left 0.1\npress Interact\nwait 1");
			Assert.Contains("Obtained 100 G", game.Screen());
			// A second Interact on the emptied chest must not add gold, so the total rises by 100
			// only once.
			game.Run("press Confirm\nwait 0.5\npress Interact\nwait 1\npress Confirm\nwait 0.5");
			Assert.Equal(gold + 100, Player.Gold);
			game.Run("hold Right 1\nwait 0.5\nhold Left 1.2\nwait 0.5");
			Assert.Equal("KeeperStronghold_Yard", Scene);
			Interactable chest = Find("Chest").GetComponent<Interactable>();
			// The chest reloaded with the map refuses interaction, so its opened state outlived
			// the map change.
			Assert.False(chest.CanInteract());
			game.Run("press Interact\nwait 1\npress Confirm\nwait 0.5");
			Assert.Equal(gold + 100, Player.Gold);
		}
	}

	[Fact]
	public void ALockedDoorAsksForAKeyOfItsAreaThenTakesOneAndStaysOpen()
	{
		using (Harness game = Boot("KeeperStronghold_Yard"))
		{
			game.Run("wait 1");
			// Past the key chest straight to the door: it needs a key.
			game.Run("hold Left 1\npress Interact\nwait 0.5");
			Assert.Contains("Keeper Stronghold key required", game.Screen());
			Assert.NotNull(Find("LockedDoor"));
			// Steps back east 0.2 s, leaving the hero 0.8 s west of the start, where the key chest
			// is.
			game.Run("press Confirm\nwait 0.5\nhold Right 0.2\npress Interact\nwait 1\npress Confirm\nwait 0.5");
			Assert.Single(Player.Inventory.Keys);
			game.Run("hold Left 0.5\npress Interact\nwait 1");
			// The door object is gone and its key is spent.
			Assert.Null(Find("LockedDoor"));
			Assert.Empty(Player.Inventory.Keys);
			game.Run("hold Left 0.5");
			// 21 * 16 = 336, west of the door's place.
			Assert.True(Pos.x < 21 * 16f);
			// Back from the stronghold the door is still open.
			game.Run("hold Right 1.5\nwait 0.5\nhold Left 1.5\nwait 0.5");
			Assert.Equal("KeeperStronghold_Yard", Scene);
			Assert.Null(Find("LockedDoor"));
		}
	}

	[Fact]
	public void ALeverOpensItsGateAGroundSwitchIsHeldByTheHeroAndTheHeroRidesTheLiftUpAndDown()
	{
		using (Harness game = Boot("KeeperStronghold_Yard"))
		{
			// Key chest at 0.5 s west, then the door 0.3 s further, matching the 0.8 s at which
			// the locked door test opens them.
			game.Run("wait 1\nhold Left 0.5\npress Interact\nwait 1\npress Confirm\nwait 0.5\nhold Left 0.3\npress Interact\nwait 1");
			// The lever (tile 21) sets its flag; the gate west of it slides up and lets the hero through.
			game.Run("hold Left 0.3\npress Interact\nwait 1");
			Assert.True(Flag("YardLever"));
			BoolSwitchDoor leverGate = FindAll("Gate").Select(g => g.GetComponent<BoolSwitchDoor>()).First(g => g.BoolSwitchName == "YardLever");
			Assert.False(leverGate.Collider.enabled);
			// Steps west in 0.05 s pieces, at most 100 of them, until x is at most 14 * 16 + 12 =
			// 236, where the ground switch is.
			for (int i = 0; i < 100 && Pos.x > 14 * 16f + 12f; i++)
				game.Run("hold Left 0.05");
			game.Run("wait 0.3");
			Assert.True(Flag("YardSwitch"));
			Assert.False(FindAll("Gate").Select(g => g.GetComponent<BoolSwitchDoor>()).First(g => g.BoolSwitchName == "YardSwitch").Collider.enabled);
			game.Run("hold Left 0.3\nwait 0.2");
			// The flag clears once the hero steps off, so the switch is held only while stood on.
			Assert.False(Flag("YardSwitch"));

			// The lift's switch (tile 12) stands on the lift: Up raises the count, the lift one step and the hero on it; Down takes
			// them back.
			GameObject lift = Find("Lift");
			float bottom = lift.transform.position.y;
			game.Run("press Interact\nwait 0.5\npress Confirm\nwait 1.5");
			Assert.Equal(1, ProgressManager.Instance.GetInt("YardLift"));
			// One count raises the lift by 72 units.
			Assert.Equal(bottom + 72f, lift.transform.position.y);
			// The hero stands 8 + 12 = 20 units above the lift's position.
			Assert.Equal(lift.transform.position.y + 8f + 12f, Pos.y);
			game.Run("press Interact\nwait 0.5\npress Down\npress Confirm\nwait 1.5");
			Assert.Equal(0, ProgressManager.Instance.GetInt("YardLift"));
			Assert.Equal(bottom, lift.transform.position.y);
			Assert.Equal(44f, Pos.y);
		}
	}

	[Fact]
	public void SpikesSendTheHeroBackToTheMapStartAndABreakablePlatformGivesWayAndReturns()
	{
		using (Harness game = Boot("KeeperStronghold_Yard"))
		{
			// The same way in as the lever test, through the key chest, the door and the lever.
			game.Run("wait 1\nhold Left 0.5\npress Interact\nwait 1\npress Confirm\nwait 0.5\nhold Left 0.3\npress Interact\nwait 1\nhold Left 0.3\npress Interact\nwait 1");
			// On the breakable platform (tiles 4-6, 4 up) the hero stands a moment, then falls through.
			game.Run("hold Left 1.5");
			// Walks on in small steps, at most 100, until x is at most 152.
			for (int i = 0; i < 100 && Pos.x > 152f; i++)
				game.Run("hold Left 0.05");
			game.Run("down Left\ndown Jump\nwait 0.25\nup Jump\nwait 0.2\nup Left");
			BoxCollider2D solid = Find("BreakablePlatform").transform.Find("Solid").GetComponent<BoxCollider2D>();
			// Counts the height only while standing, so in the air it is 0. The peak is the
			// standing height on the platform, 5 * 16 + 12 = 92.
			Assert.Equal(5 * 16f + 12f, Peak(() => Player.Physics.Collisions.below ? Pos.y : 0f, 1f));
			game.Run("wait 0.3");
			Assert.False(solid.enabled);
			Assert.Equal(44f, Pos.y);
			game.Run("wait 5");
			// Within five seconds the platform's solid part comes back.
			Assert.True(solid.enabled);

			// The spikes at the west end: the hero is set down at the map's start.
			game.Run("hold Left 1\nwait 1.5");
			// 28 * 16 + 8 = 456, the x where the map starts the hero.
			Assert.Equal(28 * 16f + 8f, Pos.x);
			Assert.Equal(GameStateManager.GameStates.Exploring, GameStateManager.Instance.State.CurrentState.ID);
		}
	}

	[Fact]
	public void TheFollowersStrikeLightsTheTorchThatOpensTheGatePushesTheBlockAndLightsTheOrbsInTime()
	{
		using (Harness game = Boot("OldRuins_Hall"))
		{
			game.Run("wait 1");
			// The map's default follower has the attack ability, so no follower has to be picked.
			Assert.IsType<AttackAbility>(Player.Follower.Monster.ExploreAction.GetComponent<ExploreAbility>());
			game.Run("hold Left 1.6\npress Interact\nwait 1.5");
			Assert.True(Find("Torch").GetComponent<Torch>().IsEnkindled);
			Assert.True(Flag("RuinsTorch"));
			Assert.False(Find("Gate").GetComponent<BoxCollider2D>().enabled);

			// The three orbs (tiles 18, 14, 10) within the puzzle's 6 s: their flags stay set.
			game.Run("hold Left 1.4\npress Interact\nwait 0.5");
			Assert.True(Flag("RuinsOrb3"));
			game.Run("hold Left 0.5\npress Interact\nwait 0.5\nhold Left 0.5\npress Interact\nwait 0.5");
			// Past the 6 s limit. All three flags stay set because all three were lit in time.
			game.Run("wait 6");
			Assert.True(Flag("RuinsOrb1") && Flag("RuinsOrb2") && Flag("RuinsOrb3"));

			// The block (tiles 4-5) slides 32 units away from the strike.
			GameObject block = Find("Block");
			float x = block.transform.position.x;
			game.Run("hold Left 1.5\npress Interact\nwait 1");
			// 32 units is two tiles.
			Assert.Equal(x - 32f, block.transform.position.x);
		}
	}

	[Fact]
	public void OrbsNotAllLitInTimeGoOutAndRestAWhile()
	{
		using (Harness game = Boot("OldRuins_Hall"))
		{
			game.Run("wait 1\nhold Left 1.6\npress Interact\nwait 1.5\nhold Left 1.4\npress Interact\nwait 0.5");
			Assert.True(Flag("RuinsOrb3"));
			game.Run("wait 6");
			// With only one orb lit, the timer clears its flag.
			Assert.False(Flag("RuinsOrb3"));
			Orb orb = FindAll("Orb").Select(o => o.GetComponent<Orb>()).First(o => o.BoolActivatedOnInteraction == "RuinsOrb3");
			Assert.True(orb.IsDisabled);
			game.Run("press Interact\nwait 0.5");
			// A disabled orb ignores Interact. Two seconds later it can be lit again.
			Assert.False(Flag("RuinsOrb3"));
			game.Run("wait 2\npress Interact\nwait 0.5");
			Assert.True(Flag("RuinsOrb3"));
		}
	}

	[Fact]
	public void AGlowingFollowerLightsTheDarkCaveAroundIt()
	{
		using (Harness game = Boot("OldRuins_Cave"))
		{
			game.Run("wait 1");
			tk2dTileMap map = CameraController.Instance.Map;
			Vector3 at = Player.Follower.transform.position;
			// Positions divided by 16 give the tile under the follower. Before the light follower
			// is picked, that tile is black.
			Assert.Equal(Color.black, map.ColorChannel.GetColor((int)(at.x / 16), (int)(at.y / 16)));
			PickFollower<LightAbility>(game);
			game.Run("wait 0.5");
			at = Player.Follower.transform.position;
			Color near = map.ColorChannel.GetColor((int)(at.x / 16), (int)(at.y / 16));
			Assert.True(near.r > 0.9f);
			// Ten tiles east stays black, so the light reaches only the area near the follower.
			Assert.Equal(Color.black, map.ColorChannel.GetColor((int)(at.x / 16) + 10, (int)(at.y / 16)));
		}
	}

	[Fact]
	public void ACrystalShardTeleportsTheHeroToTheStrongholdsTeleporter()
	{
		using (Harness game = Boot("OldRuins_Hall"))
		{
			// The chest just west of the start gives the shard.
			game.Run("wait 1\nhold Left 0.25\npress Interact\nwait 1\npress Confirm\nwait 0.5");
			Assert.Contains(Player.Inventory.Consumables, i => i.Item is CrystalShard);
			Use<CrystalShard>(game);
			Assert.Equal("KeeperStronghold_Smith", Scene);
			Assert.Equal(GameStateManager.GameStates.Exploring, GameStateManager.Instance.State.CurrentState.ID);
			// The hero is set at the teleporter's x.
			Assert.Equal(GameObject.FindWithTag("Teleporter").transform.position.x, Pos.x);
			Assert.DoesNotContain(Player.Inventory.Consumables, i => i.Item is CrystalShard);
		}
	}

	[Fact]
	public void WildMonstersWanderAboutTheirSpotAndTouchingOneStartsItsFight()
	{
		using (Harness game = Boot("OldRuins_Wilds"))
		{
			// Seeds Unity's random so the wandering and the encounter met are the same on each
			// run.
			UnityEngine.Random.InitState(7);
			game.Run("wait 1");
			List<Monster> wild = GameController.Instance.EnemiesSpawned.ToList();
			Assert.Equal(3, wild.Count);
			Dictionary<Monster, Vector3> from = wild.ToDictionary(m => m, m => m.transform.position);
			Monster flyer = wild.Single(m => m.FlyingOffset > 0);
			float low = flyer.transform.position.y;
			// The lambda also tracks the lowest y as a side effect, so low and high together give
			// the flyer's whole range over six seconds.
			float high = Peak(() => { low = Mathf.Min(low, flyer.transform.position.y); return flyer.transform.position.y; }, 6f);
			Assert.InRange(high - low, 4f, 120f);
			// At least one ground monster has moved from its starting x.
			Assert.Contains(wild, m => m.FlyingOffset == 0 && m.transform.position.x != from[m].x);
			foreach (Monster monster in wild)
				Assert.InRange(monster.transform.position.x, monster.Encounter.transform.position.x - 200f, monster.Encounter.transform.position.x + 200f);
			// Walks east in 0.1 s steps until a fight starts, at most 100 steps.
			for (int i = 0; i < 100 && !GameStateManager.Instance.IsCombat(); i++)
				game.Run("hold Right 0.1");
			Assert.Equal(GameStateManager.GameStates.Combat, GameStateManager.Instance.State.CurrentState.ID);
			Assert.Contains(wild, m => m.Encounter == GameController.Instance.Combat.CurrentEncounter);
		}
	}

	[Fact]
	public void AMonsterBellBringsBackTheBeatenEncounter()
	{
		using (Harness game = Boot("OldRuins_Wilds"))
		{
			UnityEngine.Random.InitState(7);
			game.Run("wait 1");
			for (int i = 0; i < 100 && !GameStateManager.Instance.IsCombat(); i++)
				game.Run("hold Right 0.1");
			MonsterEncounter blob = GameController.Instance.Combat.CurrentEncounter;
			Assert.Equal(1, blob.ID);
			// Confirms through the fight until exploring resumes, at most 300 presses.
			for (int i = 0; i < 300 && !GameStateManager.Instance.IsExploring(); i++)
				game.Run("press Confirm\nwait 0.3");
			Assert.True(blob.IsCompleted);
			// A beaten encounter leaves no spawned monster behind.
			Assert.DoesNotContain(GameController.Instance.EnemiesSpawned, m => m.Encounter == blob);
			// Walks west until x is at most 6 * 16 + 16 = 112, near the chest that gives the bell.
			for (int i = 0; i < 100 && Pos.x > 6 * 16f + 16f; i++)
				game.Run("hold Left 0.1");
			game.Run("press Interact\nwait 1\npress Confirm\nwait 0.5");
			Use<MonsterBell>(game);
			Assert.False(blob.IsCompleted);
			Assert.Contains(GameController.Instance.EnemiesSpawned, m => m.Encounter == blob);
		}
	}
}
