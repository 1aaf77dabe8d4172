using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// The world: the player's body in MainScene (physics, layers, clips, camera target, minimap) and the maps of the exploration jobs.
//
// World cells (minimap): the Keeper's Stronghold is the yard (-1,0), the smithy grounds (0,0)-(1,0) with the house (indoor, 1,0);
// the Sunny Meadow field (2,0)-(3,0) east of it; below the smithy's well the Old Ruins (0,-1)-(1,-1) with the cave (indoor, 1,-1)
// and the wilds (2,-1)-(3,-1).
public static partial class Scenes
{
	public const string Smithy = "KeeperStronghold_Smith";
	public const string House = "KeeperStronghold_House";
	public const string Yard = "KeeperStronghold_Yard";
	public const string Field = "Meadow_Field";
	public const string Ruins = "OldRuins_Hall";
	public const string Cave = "OldRuins_Cave";
	public const string Wilds = "OldRuins_Wilds";

	static partial void BuildWorld(GameController game)
	{
		PlayerController player = Object.FindObjectsOfType<PlayerController>()[0];
		player.gameObject.tag = "Player";
		player.gameObject.layer = Maps.PlayerLayer;
		PhysicalObject body = Build.Add<PhysicalObject>(player);
		body.GetComponent<BoxCollider2D>().size = new Vector2(12f, 24f);
		player.Physics.PhysObject = body;
		player.Physics.CollisionMask = 1 << Maps.GroundLayer;
		typeof(PlayerController).GetField("interactMask", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(player, (LayerMask)(1 << Maps.InteractLayer));
		player.GetComponent<tk2dSprite>().SetSprite(Assets.HeroArt, 0);
		player.GetComponent<tk2dSpriteAnimator>().Library = Assets.HeroClips.GetComponent<tk2dSpriteAnimation>();
		player.LandingParticleEffect = Assets.LandingDust;
		player.LandingHeavyParticleEffect = Assets.LandingDust;
		// The interact hint holds its button and text, so hiding the hint hides them.
		player.InteractHint = Build.Obj("InteractHint", player.transform);
		player.InteractButtonView = Build.Add<ButtonView>("Button", player.InteractHint.transform);
		player.InteractButtonView.Button = Build.Add<tk2dSprite>("Button", player.InteractButtonView.transform);
		player.InteractButtonView.Key = Build.Add<tk2dSlicedSprite>("Key", player.InteractButtonView.transform);
		player.InteractButtonView.KeyName = Build.Add<tk2dTextMesh>("KeyName", player.InteractButtonView.transform);
		player.InteractButtonText = Build.Add<tk2dTextMesh>("Text", player.InteractHint.transform);

		// The follower is a monster, not a character with a follower of its own (the prefabs' finish gave it a blank one).
		Assets.Follower.GetComponent<NPC>().FollowerPrefab = null;
		// Wild monsters are touched by the player's interact check.
		if (Assets.Monsters != null)
			foreach (GameObject monster in Assets.Monsters)
				monster.layer = Maps.InteractLayer;

		game.RespawnerAfterLoadMask = (1 << Maps.GroundLayer) | (1 << Maps.InteractLayer);
		game.WorldData.Maps = new List<MapData>(Maps.All);
		UI.Minimap.TilePrefab = Assets.MinimapTile.GetComponent<MinimapTileView>();
	}

	static partial void RegisterWorldMaps()
	{
		Maps.Area("Keeper Stronghold", 0f, 0f);
		Maps.Area("Sunny Meadow", 2f, 0f);
		Maps.Area("Old Ruins", 0f, -1f);

		// The test start: the teleporter, a chest with the double jump boots below a high shelf, the house door, the old well's shaft
		// down to the ruins; west the yard, east the meadow.
		MapData smithy = Maps.Register(Smithy, "Keeper Stronghold", 0, 0, 2, 1, false, () =>
		{
			Maps.Start(4, 2);
			Maps.Ground(0, 0, 44, 2);
			Maps.Ground(47, 0, 13, 2);
			Maps.Edge(EDirection.Left, 2, 8);
			Maps.Edge(EDirection.Right, 2, 8);
			Maps.Edge(EDirection.Bottom, 44, 3);
			Teleporter(12, 2);
			Chest(18, 2, 1, Assets.DoubleJumpBoots, 1, 0);
			Maps.Ground(24, 10, 10, 1);
			Maps.Door(36, 2);
		});
		smithy.HasTeleporter = true;
		smithy.TeleporterPos = new Vector2(0f, 0f);

		// The house: its door, a pool 6 tiles wide and 2 deep, a chest of gold, a little hopping pet.
		Maps.Register(House, "Keeper Stronghold", 1, 0, 1, 1, true, () =>
		{
			Maps.Start(4, 2);
			Maps.Ground(0, 0, 10, 2);
			Maps.Ground(10, -1, 6, 1);
			Maps.Ground(16, 0, 14, 2);
			Maps.Ground(0, 2, 1, 18);
			Maps.Ground(29, 2, 1, 18);
			Maps.Door(4, 2);
			Water(10, 0, 6, 2);
			Chest(22, 2, 1, null, 0, 50);
			GameObject hopper = Build.Obj("Hopper");
			hopper.transform.position = Maps.At(26, 2);
			hopper.AddComponent<tk2dSprite>().SetSprite(Assets.ThingArt, 0);
			hopper.AddComponent<JumpingMonster>().JumpReach = 8f;
		});

		// The yard, from its east edge westwards: two chests (gold, the stronghold key), the locked door, a lever and the gate it
		// opens, a ground switch and the gate on the shelf above it, the lift's switch and the lift, spikes, a breakable platform.
		Maps.Register(Yard, "Keeper Stronghold", -1, 0, 1, 1, false, () =>
		{
			Maps.Start(28, 2);
			Maps.Floor();
			Maps.Ground(0, 2, 1, 18);
			Maps.Edge(EDirection.Right, 2, 8);
			Chest(27, 2, 1, null, 0, 100);
			Chest(25, 2, 2, Assets.StrongholdKey, 1, 0);
			LockedDoor(23, 2, 3);
			Lever(21, 2, "YardLever");
			Gate(19, 2, "YardLever");
			Maps.Ground(15, 6, 3, 1);
			Gate(16, 7, "YardSwitch");
			GroundSwitch(14, 2, "YardSwitch");
			Lift(12, 2, "YardLift");
			Spikes(1, 2);
			Breakable(4, 4);
		});

		// A plain open map: flat ground over two cells (floor top at tile 2), the west edge back to the stronghold, a wall east.
		Maps.Register(Field, "Sunny Meadow", 0, 0, 2, 1, false, () =>
		{
			Maps.Start(4, 2);
			Maps.Floor();
			Maps.Ground(59, 2, 1, 18);
			Maps.Edge(EDirection.Left, 2, 8);
		});

		// The ruins hall, reached down the well (its shaft column is 44-46), from west to east: a block to push, three orbs to light
		// in time, a gate that the torch opens, the blob monument, a chest with a crystal shard, the cave door, steps up to the well;
		// east the wilds.
		Maps.Register(Ruins, "Old Ruins", 0, 0, 2, 1, false, () =>
		{
			Maps.Start(42, 2);
			Maps.Floor();
			Maps.Ground(0, 2, 1, 18);
			Maps.Edge(EDirection.Top, 44, 3);
			Maps.Edge(EDirection.Right, 2, 8);
			Maps.Ground(48, 4, 4, 1);
			Maps.Ground(53, 7, 4, 1);
			Maps.Ground(48, 10, 4, 1);
			Maps.Ground(53, 13, 4, 1);
			Maps.Ground(48, 16, 4, 1);
			// The well's shaft walls, up past the top edge's box, so the hero reaches the edge inside the shaft.
			Maps.Ground(40, 17, 4, 5);
			Maps.Ground(47, 17, 1, 5);
			Block(4, 2);
			Orb(10, 3, "RuinsOrb1");
			Orb(14, 3, "RuinsOrb2");
			Orb(18, 3, "RuinsOrb3");
			WateringPlantsPuzzle puzzle = Build.Add<WateringPlantsPuzzle>("OrbPuzzle");
			puzzle.transform.position = Maps.At(14, 2);
			puzzle.Duration = 6f;
			puzzle.TickSound = AudioClip.Create("Tick", 2205, 1, 44100, false);
			puzzle.Orbs = new List<Orb>(Object.FindObjectsOfType<Orb>());
			Gate(24, 2, "RuinsTorch");
			Torch(28, 3, "RuinsTorch");
			Maps.Box("BlobMonument", 32, 2, 2, 2, Maps.InteractLayer).AddComponent(typeof(Interactable).Assembly.GetType("BlobMonument"));
			Chest(40, 2, 1, Assets.CrystalShard, 1, 0);
			Maps.Door(36, 2);
		});

		// The cave is dark: only lit torches and a glowing follower light its tiles.
		Maps.Register(Cave, "Old Ruins", 1, 0, 1, 1, true, () =>
		{
			Maps.Start(4, 2);
			Maps.Floor();
			Maps.Ground(0, 2, 1, 18);
			Maps.Ground(29, 2, 1, 18);
			Maps.Door(6, 2);
			DarkRoomLightManager dark = Build.Add<DarkRoomLightManager>("DarkRoom");
			dark.LightColor = Color.white;
		});

		// The wilds: a chest with a monster bell, a weak blob, and further east a flying monster with a companion.
		Maps.Register(Wilds, "Old Ruins", 2, 0, 2, 1, false, () =>
		{
			Maps.Start(4, 2);
			Maps.Floor();
			Maps.Ground(59, 2, 1, 18);
			Maps.Edge(EDirection.Left, 2, 8);
			Chest(6, 2, 1, Assets.MonsterBell, 1, 0);
			if (Assets.Monsters != null)
			{
				Encounter(1, 20, 2, 1, Assets.Blob);
				Encounter(2, 50, 4, 5, Assets.Ninki, Assets.Pebblet);
			}
		});
	}

	static Teleporter Teleporter(int x, int y)
	{
		GameObject go = Build.Obj("Teleporter");
		go.tag = "Teleporter";
		go.transform.position = Maps.At(x, y);
		return go.AddComponent<Teleporter>();
	}

	// Chest is the game's internal class: it is added and filled by name, as a scene file fills it.
	static Interactable Chest(int x, int y, int id, GameObject item, int quantity, int gold)
	{
		GameObject go = Maps.Box("Chest", x, y, 1, 1, Maps.InteractLayer);
		go.GetComponent<BoxCollider2D>().isTrigger = true;
		go.AddComponent<tk2dSprite>().SetSprite(Assets.ThingArt, 0);
		go.AddComponent<tk2dSpriteAnimator>().Library = Assets.ThingClips.GetComponent<tk2dSpriteAnimation>();
		Interactable chest = (Interactable)go.AddComponent(typeof(Interactable).Assembly.GetType("Chest"));
		chest.ID = id;
		chest.GetType().GetField("Item").SetValue(chest, item);
		chest.GetType().GetField("Quantity").SetValue(chest, quantity);
		chest.GetType().GetField("Gold").SetValue(chest, gold);
		if (item == null)
			Maps.Unset(chest, "Item");
		return chest;
	}

	// A door 1 tile wide and 3 high that blocks the way; the player touching it may open it with a key of the map's area.
	static Door LockedDoor(int x, int y, int id)
	{
		Door door = Maps.Thing<Door>("LockedDoor", x - 0.5f, y, 2, 3);
		door.ID = id;
		door.LinkedDoorMap = string.Empty;
		door.gameObject.AddComponent<tk2dSprite>().SetSprite(Assets.ThingArt, 0);
		door.Lock = Build.Add<tk2dSprite>("Lock", door.transform);
		Maps.Box("Solid", x, y, 1, 3, Maps.GroundLayer, door.transform);
		return door;
	}

	static BoolSwitchLever Lever(int x, int y, string flag)
	{
		BoolSwitchLever lever = Maps.Thing<BoolSwitchLever>("Lever", x, y);
		lever.BoolSwitchName = flag;
		lever.gameObject.AddComponent<tk2dSprite>().SetSprite(Assets.ThingArt, 0);
		lever.gameObject.AddComponent<tk2dSpriteAnimator>().Library = Assets.ThingClips.GetComponent<tk2dSpriteAnimation>();
		return lever;
	}

	// A gate 1 tile wide and 4 high that slides up out of the way while its flag is set.
	static BoolSwitchDoor Gate(int x, int y, string flag)
	{
		GameObject go = Maps.Box("Gate", x, y, 1, 4, Maps.GroundLayer);
		go.AddComponent<tk2dSprite>().SetSprite(Assets.ThingArt, 0);
		BoolSwitchDoor gate = go.AddComponent<BoolSwitchDoor>();
		gate.DoorType = BoolSwitchDoor.EDoorType.SlidingGate;
		gate.BoolSwitchName = flag;
		gate.AdditionalBoolSwitchNames = new List<string>();
		gate.Collider = go.GetComponent<BoxCollider2D>();
		gate.SlidingOffset = new Vector3(0f, 64f, 0f);
		return gate;
	}

	static GroundSwitch GroundSwitch(int x, int y, string flag)
	{
		GroundSwitch plate = Maps.Thing<GroundSwitch>("GroundSwitch", x, y, 1, 0.25f);
		plate.BoolSwitchName = flag;
		plate.LayerMask = (1 << Maps.PlayerLayer) | (1 << Maps.GroundLayer) | (1 << Maps.InteractLayer);
		plate.transform.position = new Vector3(plate.transform.position.x, y * Maps.Tile, 0f);
		plate.gameObject.AddComponent<tk2dSprite>().SetSprite(Assets.ThingArt, 0);
		plate.gameObject.AddComponent<tk2dSpriteAnimator>().Library = Assets.ThingClips.GetComponent<tk2dSpriteAnimation>();
		return plate;
	}

	// A platform over tiles x-1..x, level with the ground at row y, that stands 4.5 tiles higher for each step the switch on it (at x)
	// counts up (0..2). The platform's script keeps one flag per step (count >= step) and the platform rises by the flags that are set.
	// A rising platform pushes the hero standing on it out of itself upward (an ExplorationBlocker: PhysicalObject.HandleInsideWalls).
	static void Lift(int x, int y, string count)
	{
		GameObject lift = Maps.Box("Lift", x - 1, y - 1, 2, 1, Maps.GroundLayer);
		lift.AddComponent<ExplorationBlocker>();
		UpDownSwitch lever = Maps.Thing<UpDownSwitch>("LiftSwitch", x, y);
		lever.transform.SetParent(lift.transform);
		lever.VariableName = count;
		lever.MinValue = 0;
		lever.MaxValue = 2;
		lever.gameObject.AddComponent<tk2dSprite>().SetSprite(Assets.ThingArt, 0);
		lever.gameObject.AddComponent<tk2dSpriteAnimator>().Library = Assets.ThingClips.GetComponent<tk2dSpriteAnimation>();

		lift.AddComponent<tk2dSprite>().SetSprite(Assets.ThingArt, 0);
		OffsetByBoolSwitch offset = lift.AddComponent<OffsetByBoolSwitch>();
		offset.Offset = new Vector3(0f, 72f, 0f);
		offset.MoveDuration = 1f;
		ScriptOwner owner = lift.AddComponent<ScriptOwner>();
		Assets.NextNodeId = 9000;
		for (int step = 1; step <= lever.MaxValue; step++)
		{
			string flag = count + step;
			offset.BoolSwitchNames.Add(flag);
			VariableCondition reached = Assets.Node<VariableCondition>(owner);
			reached.VariableName = count;
			reached.Operation = ArithmeticCondition.ArithmeticOperation.GreaterEqual;
			reached.CompareValue = step;
			Assets.Link(reached, Assets.Node<SetBoolAction>(owner), 0).VariableName = flag;
			SetBoolAction below = Assets.Link(reached, Assets.Node<SetBoolAction>(owner), 1);
			below.VariableName = flag;
			below.SetTrue = false;
		}
	}

	static DamageObstacle Spikes(int x, int y)
	{
		DamageObstacle spikes = Maps.Thing<DamageObstacle>("Spikes", x, y, 2, 0.5f);
		spikes.gameObject.AddComponent<tk2dSprite>().SetSprite(Assets.ThingArt, 0);
		return spikes;
	}

	// A platform of 3 tiles whose top (a strip 2 units deep on either side of it) is touched by the player standing on it: it
	// breaks under the player and comes back.
	static BreakablePlatform Breakable(int x, int y)
	{
		BreakablePlatform platform = Maps.Thing<BreakablePlatform>("BreakablePlatform", x, y, 3, 1);
		BoxCollider2D top = platform.GetComponent<BoxCollider2D>();
		top.size = new Vector2(3 * Maps.Tile, 4f);
		top.offset = new Vector2(0f, Maps.Tile / 2f);
		platform.Sprite = platform.gameObject.AddComponent<tk2dSprite>();
		platform.Sprite.SetSprite(Assets.ThingArt, 0);
		platform.Animator = platform.gameObject.AddComponent<tk2dSpriteAnimator>();
		platform.Animator.Library = Assets.ThingClips.GetComponent<tk2dSpriteAnimation>();
		platform.Collider = Maps.Box("Solid", x, y, 3, 1, Maps.GroundLayer, platform.transform).GetComponent<BoxCollider2D>();
		platform.BreakingAnim = Assets.Crumble;
		return platform;
	}

	// Water w tiles wide and h deep whose surface is the top of tile row y + h - 1; a pool floor is below it.
	static Water Water(int x, int y, int w, int h)
	{
		GameObject go = Build.Obj("Water");
		go.transform.position = new Vector3((x + w / 2f) * Maps.Tile, (y + h) * Maps.Tile, 0f);
		tk2dTiledSprite sprite = go.AddComponent<tk2dTiledSprite>();
		sprite.dimensions = new Vector2(w * Maps.Tile, h * Maps.Tile);
		Water water = go.AddComponent<Water>();
		water.ParticleOnEnter = Assets.LandingDust;
		water.ParticleOnLeave = Assets.LandingDust;
		return water;
	}

	static Torch Torch(int x, int y, string flag)
	{
		Torch torch = Maps.Thing<Torch>("Torch", x, y, 1, 2);
		torch.ID = 10 + x;
		torch.IsEnkindled = false;
		torch.ActivatesBoolOnEnkindle = flag;
		torch.BrightTorch = Build.Add<tk2dSprite>("Bright", torch.transform);
		torch.TorchLight = Build.Add<tk2dSprite>("Light", torch.transform);
		torch.Background = Build.Add<tk2dSprite>("Glow", torch.transform);
		torch.Particles = new List<ParticleSystem> { Build.Add<ParticleSystem>("Flames", torch.transform) };
		return torch;
	}

	// A block of 2 x 2 tiles that blocks the way; an attack pushes it.
	static MoveableObstacle Block(int x, int y)
	{
		GameObject go = Maps.Box("Block", x, y, 2, 2, Maps.GroundLayer);
		// Its box is a unit narrower on each side than the block, so that the push's ray, which starts a unit inside the block's edge,
		// starts outside the box.
		go.GetComponent<BoxCollider2D>().size = new Vector2(30f, 32f);
		go.AddComponent<tk2dSprite>().SetSprite(Assets.ThingArt, 0);
		MoveableObstacle block = go.AddComponent<MoveableObstacle>();
		block.BlockWidth = 32f;
		return block;
	}

	static Orb Orb(int x, int y, string flag)
	{
		Orb orb = Maps.Thing<Orb>("Orb", x, y);
		orb.BoolActivatedOnInteraction = flag;
		orb.Sprite = orb.gameObject.AddComponent<tk2dSprite>();
		orb.Sprite.SetSprite(Assets.ThingArt, 0);
		return orb;
	}

	// Wild monsters of a fixed level that wander about tile (x, y).
	static MonsterEncounter Encounter(int id, int x, int y, int level, params GameObject[] monsters)
	{
		MonsterEncounter encounter = Build.Add<MonsterEncounter>("Encounter");
		encounter.transform.position = Maps.At(x, y);
		encounter.ID = id;
		encounter.EncounterType = EEncounterType.Normal;
		encounter.MonsterBoundsRange = 120f;
		encounter.VariableLevel = false;
		encounter.PredefinedMonsters = new MonsterEncounter.EncounterConfig { level = level, weight = 1f, Monster = monsters };
		Maps.Unset(encounter, "RandomMonsters");
		return encounter;
	}
}
