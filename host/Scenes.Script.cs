using System.Collections.Generic;
using UnityEngine;

// The scripted sequences' share: the dialogue box and the screen overlay in MainScene (the choice and button popups need nothing
// beyond what Build.Finish gives them), and the lakeside maps, whose villagers, zones and graphs run the node graph's jobs
// (dialogue and choice, story flags and tests, items, a staged scene, a touch event, map-loaded triggers, a scripted scene change).
public static partial class Scenes
{
	public const string Village = "Lakeside_Village";
	public const string Shrine = "Lakeside_Shrine";

	static partial void BuildScriptUI(UIController ui)
	{
		// The dialogue box: the sprites whose renderers it switches between the normal and the narration look, and the portrait
		// with its animator.
		DialogueView dialogue = ui.Dialogue;
		dialogue.Title = Build.Add<tk2dTextMesh>("Title", dialogue.transform);
		dialogue.Text = Build.Add<tk2dTextMesh>("Text", dialogue.transform);
		dialogue.Background = Build.Add<tk2dSlicedSprite>("Background", dialogue.transform);
		Build.Add<MeshRenderer>(dialogue.Background);
		dialogue.Background.dimensions = new Vector2(200f, 40f);
		dialogue.TextBackground = Build.Add<tk2dSlicedSprite>("TextBackground", dialogue.transform);
		Build.Add<MeshRenderer>(dialogue.TextBackground);
		dialogue.Portrait = Build.Add<MonsterPortrait>("Portrait", dialogue.transform).gameObject;
		dialogue.BaseHeight = 16f;
		dialogue.BaseTextboxHeight = 8f;
		dialogue.HeaderOffset = 6f;
		dialogue.transform.localPosition = new Vector3(0f, -100f, -1f);

		// The screen overlay is a full-screen sprite whose colour the fades tween.
		ui.Overlay.gameObject.AddComponent<tk2dSprite>().color = new Color(0f, 0f, 0f, 0f);
		Build.Add<MeshRenderer>(ui.Overlay);
	}

	static partial void RegisterScriptMaps()
	{
		Maps.Area("Lakeside", 4f, 0f);

		// The village by the lake: a ferryman, a scholar, an elder with his bell, a gardener, a bard and his lantern; a gust of
		// wind at the western end. Tiles are 16 units; the floor is 2 tiles high.
		Maps.Register(Village, "Lakeside", 0, 0, 2, 1, false, () =>
		{
			Assets.NextNodeId = 5000;
			Maps.Start(10, 2);
			Maps.Floor();
			Maps.Ground(0, 2, 1, 18);
			Maps.Ground(59, 2, 1, 18);
			Mark("FerryLanding", 12);
			MapLoaded();
			LakeWind();
			Ferryman();
			Scholar();
			Interactable bell = Bell();
			Elder(bell);
			Gardener();
			Bard();
		});

		// The shrine across the lake, reached by the ferry: a quiet welcome on every arrival and the boat back.
		Maps.Register(Shrine, "Lakeside", 2, 0, 1, 1, true, () =>
		{
			Assets.NextNodeId = 5200;
			Maps.Start(4, 2);
			Maps.Floor();
			Maps.Ground(0, 2, 1, 18);
			Maps.Ground(29, 2, 1, 18);
			Mark("ShrineEntrance", 8);
			ScriptOwner spirit = Build.Obj("ShrineSpirit").AddComponent<ScriptOwner>();
			ScriptNode node = Assets.Link(Assets.Node<MapLoadedTrigger>(spirit), Add(spirit, "ShrineVisits", 1));
			DialogueAction welcome = Assets.Link(node, Say(spirit, null, "The shrine is silent. Candles flicker."));
			welcome.IsNarration = true;
			welcome.AutoCloseTime = 3f;

			ScriptOwner boat = Maps.Thing<Interactable>("Boat", 14, 2, 2, 1).gameObject.AddComponent<ScriptOwner>();
			ChoiceAction back = Assets.Link(Assets.Node<InteractTrigger>(boat), Choice(boat, "Return to the village?", "Yes", "No"));
			Assets.Link(back, Teleport(boat, Village, "FerryLanding"));
		});
	}

	// An empty object tagged for a scripted scene change to place the player at.
	static void Mark(string tag, int x)
	{
		GameObject mark = Build.Obj(tag);
		mark.tag = tag;
		mark.transform.position = Maps.At(x, 2);
	}

	// A villager: a person with clips, a talk box the player can interact with, and the owner of its graph.
	static ScriptOwner Villager(string name, int x)
	{
		NPC npc = Person(name, x);
		npc.gameObject.layer = Maps.InteractLayer;
		BoxCollider2D box = npc.gameObject.AddComponent<BoxCollider2D>();
		box.size = new Vector2(2 * Maps.Tile, 2 * Maps.Tile);
		box.isTrigger = true;
		npc.gameObject.AddComponent<tk2dSpriteAnimator>().Library = Assets.VillagerClips.GetComponent<tk2dSpriteAnimation>();
		npc.gameObject.AddComponent<Interactable>();
		return npc.gameObject.AddComponent<ScriptOwner>();
	}

	// A person standing on the floor at tile x, with a name and a portrait. Made as a plain object, not through Build: Build.Finish
	// would give the NPC's optional FollowerPrefab a blank object, and NPC.Start would then make a follower of it.
	static NPC Person(string name, int x)
	{
		GameObject go = new GameObject(name);
		go.transform.position = Maps.At(x, 2, 1, 2);
		NPC npc = go.AddComponent<NPC>();
		npc.Name = name;
		go.AddComponent<tk2dSprite>().SetSprite(Assets.VillagerArt, 0);
		return npc;
	}

	static DialogueAction Say(ScriptOwner owner, GameObject narrator, string text)
	{
		DialogueAction say = Assets.Node<DialogueAction>(owner);
		say.Narrator = narrator;
		say.Text = text;
		return say;
	}

	static ChoiceAction Choice(ScriptOwner owner, string title, params string[] options)
	{
		ChoiceAction choice = Assets.Node<ChoiceAction>(owner);
		choice.Title = title;
		choice.Options = new List<string>(options);
		return choice;
	}

	static SetVariableAction Add(ScriptOwner owner, string variable, int value)
	{
		SetVariableAction add = Assets.Node<SetVariableAction>(owner);
		add.Action = SetVariableAction.VariableAction.Add;
		add.VariableName = variable;
		add.Value = value;
		return add;
	}

	static TeleportAction Teleport(ScriptOwner owner, string map, string tag)
	{
		TeleportAction teleport = Assets.Node<TeleportAction>(owner);
		teleport.TargetMap = map;
		teleport.TaggedObject = tag;
		return teleport;
	}

	// Counts the loads of the village.
	static void MapLoaded()
	{
		ScriptOwner owner = Build.Obj("VillageScript").AddComponent<ScriptOwner>();
		Assets.Link(Assets.Node<MapLoadedTrigger>(owner), Add(owner, "VillageLoads", 1));
	}

	// A zone at the western end: the first time the player walks in, a wisp speaks and fades away; once the event has happened it
	// stays away on later visits.
	static void LakeWind()
	{
		NPC wisp = Person("Wisp", 2);

		GameEvent wind = Maps.Thing<GameEvent>("LakeWind", 4, 2, 2, 3);
		wind.EventName = "LakeWindBlew";
		wind.Participants = new List<GameObject> { wisp.gameObject };
		ScriptOwner owner = wind.gameObject.AddComponent<ScriptOwner>();
		ScriptNode node = Assets.Link(Assets.Node<TouchTrigger>(owner), Say(owner, wisp.gameObject, "Who disturbs the lake?"));
		SetVisibleAction vanish = Assets.Link(node, Assets.Node<SetVisibleAction>(owner));
		vanish.Target = wisp.gameObject;
		vanish.SetVisible = false;
		vanish.FadeTime = 0.5f;
	}

	// Greets, then offers a ride: the answer picks the way, across to the shrine or a farewell.
	static void Ferryman()
	{
		ScriptOwner owner = Villager("Ferryman", 14);
		DialogueAction hello = Say(owner, null, "Hello, {PlayerName}. My boat crosses the lake to the old shrine.");
		ScriptNode node = Assets.Link(Assets.Node<InteractTrigger>(owner), hello);
		ChoiceAction ride = Assets.Link(node, Choice(owner, "Shall I take you there?", "Yes, please", "Not now"));
		Assets.Link(Assets.Link(ride, Say(owner, null, "Hold on tight!"), 0), Teleport(owner, Shrine, "ShrineEntrance"));
		Assets.Link(ride, Say(owner, null, "Come back any time."), 1);
	}

	// Counts the talks: a greeting the first time only, a remark on the third talk, and two small talks in turn otherwise.
	static void Scholar()
	{
		ScriptOwner owner = Villager("Scholar", 21);
		ScriptNode node = Assets.Link(Assets.Node<InteractTrigger>(owner), Add(owner, "ScholarTalks", 1));
		TriggerOnceCondition once = Assets.Link(node, Assets.Node<TriggerOnceCondition>(owner));
		Assets.Link(once, Say(owner, null, "Nice to meet you, {PlayerName}. I study the lake."), 0);
		VariableCondition third = Assets.Link(once, Assets.Node<VariableCondition>(owner), 1);
		third.VariableName = "ScholarTalks";
		third.Operation = ArithmeticCondition.ArithmeticOperation.Equal;
		third.CompareValue = 3;
		Assets.Link(third, Say(owner, null, "Three visits! You must like books."), 0);
		ScriptSwitch smallTalk = Assets.Link(third, Assets.Node<ScriptSwitch>(owner), 1);
		Assets.Link(smallTalk, Say(owner, null, "Back so soon?"), 0);
		Assets.Link(smallTalk, Say(owner, null, "Lovely weather today."), 1);
	}

	// Rung by the player or by the elder: it sways for half a second and is marked rung.
	static Interactable Bell()
	{
		Interactable bell = Maps.Thing<Interactable>("Bell", 31, 2, 1, 2);
		ScriptOwner owner = bell.gameObject.AddComponent<ScriptOwner>();
		WaitAction sway = Assets.Link(Assets.Node<InteractTrigger>(owner), Assets.Node<WaitAction>(owner));
		sway.Duration = 0.5f;
		SetBoolAction rung = Assets.Link(sway, Assets.Node<SetBoolAction>(owner));
		rung.VariableName = "BellRung";
		return bell;
	}

	// Blesses a keeper who brings a moon herb: remarks on the familiar and the rank, takes the herb, rings the bell and remembers.
	static void Elder(Interactable bell)
	{
		ScriptOwner owner = Villager("Elder", 28);
		BoolCondition blessed = Assets.Link(Assets.Node<InteractTrigger>(owner), Assets.Node<BoolCondition>(owner));
		blessed.VariableName = "ElderBlessing";
		Assets.Link(blessed, Say(owner, null, "The lake spirits watch over you."), 0);
		ItemCondition herb = Assets.Link(blessed, Assets.Node<ItemCondition>(owner), 1);
		herb.Item = Assets.Herb;
		herb.Operation = ArithmeticCondition.ArithmeticOperation.GreaterEqual;
		herb.CompareValue = 1;
		Assets.Link(herb, Say(owner, null, "Bring me a moon herb from the gardener."), 1);
		ScriptNode look = Assets.Link(herb, Say(owner, null, "A moon herb! Let me look at you."), 0);
		FamiliarCondition wolf = Assets.Link(look, Assets.Node<FamiliarCondition>(owner));
		wolf.Familiar = EFamiliar.Wolf;
		RankCondition rank = Assets.Node<RankCondition>(owner);
		rank.RequiredRank = EKeeperRank.KeeperNovice;
		Assets.Link(Assets.Link(wolf, Say(owner, null, "Your wolf looks strong."), 0), rank);
		Assets.Link(Assets.Link(wolf, Say(owner, null, "Your familiar looks strong."), 1), rank);
		RemoveItemAction take = Assets.Node<RemoveItemAction>(owner);
		take.Item = Assets.Herb;
		Assets.Link(Assets.Link(rank, Say(owner, null, "And a ranked keeper, too."), 0), take);
		Assets.Link(Assets.Link(rank, Say(owner, null, "Still an aspirant, but you will grow."), 1), take);
		TriggerInteractableAction ring = Assets.Link(take, Assets.Node<TriggerInteractableAction>(owner));
		ring.interactable = bell;
		SetBoolAction remember = Assets.Link(ring, Assets.Node<SetBoolAction>(owner));
		remember.VariableName = "ElderBlessing";
		Assets.Link(remember, Say(owner, null, "The bell has rung. Go in peace."));
	}

	// Gives a moon herb to a keeper who has none.
	static void Gardener()
	{
		ScriptOwner owner = Villager("Gardener", 35);
		ItemCondition none = Assets.Link(Assets.Node<InteractTrigger>(owner), Assets.Node<ItemCondition>(owner));
		none.Item = Assets.Herb;
		none.Operation = ArithmeticCondition.ArithmeticOperation.Equal;
		none.CompareValue = 0;
		ScriptNode offer = Assets.Link(none, Say(owner, null, "Take a moon herb, fresh from my garden."), 0);
		GrantItemsAction give = Assets.Link(offer, Assets.Node<GrantItemsAction>(owner));
		give.Item = Assets.Herb;
		Assets.Link(none, Say(owner, null, "You already have one of my herbs."), 1);
	}

	// A show: the bard steps aside while the camera rises, turns, bows and flourishes with a sparkle, plays his tune and blows
	// out the lantern; the screen fades out and in, the camera comes back, the follower is released, a control prompt shows.
	static void Bard()
	{
		GameObject lantern = Build.Obj("Lantern");
		lantern.transform.position = Maps.At(47, 2);
		lantern.AddComponent<tk2dSprite>().SetSprite(Assets.VillagerArt, 0);

		ScriptOwner owner = Villager("Bard", 42);
		ScriptNode node = Assets.Link(Assets.Node<InteractTrigger>(owner), Say(owner, null, "Gather round for a song!"));
		PositionFollowerAction behind = Assets.Link(node, Assets.Node<PositionFollowerAction>(owner));
		behind.Type = PositionFollowerAction.PositioningType.BehindPlayer;
		MovePlayerAction back = Assets.Link(behind, Assets.Node<MovePlayerAction>(owner));
		back.Translate = -24f;
		MoveAction walk = Assets.Link(back, Assets.Node<MoveAction>(owner));
		walk.Translate = new Vector3(32f, 0f, 0f);
		walk.Speed = 64f;
		MoveCameraAction up = Assets.Link(back, Assets.Node<MoveCameraAction>(owner));
		up.Translate = new Vector3(0f, 24f, 0f);
		up.Duration = 0.5f;
		AndCondition both = Assets.Node<AndCondition>(owner);
		Assets.Link(walk, both);
		Assets.Link(up, both);
		SetDirectionAction turn = Assets.Link(both, Assets.Node<SetDirectionAction>(owner));
		turn.Direction = SetDirectionAction.EHorizontalDirection.Left;
		PlayAnimationAction bow = Assets.Link(turn, Assets.Node<PlayAnimationAction>(owner));
		bow.AnimName = "bow";
		AnimElementAction sparkle = Assets.Link(bow, Assets.Node<AnimElementAction>(owner));
		sparkle.Anim = Assets.Sparkle;
		AttackAnimationAction flourish = Assets.Link(sparkle, Assets.Node<AttackAnimationAction>(owner));
		PlayAudioAction tune = Assets.Link(flourish, Assets.Node<PlayAudioAction>(owner));
		tune.Audio = Assets.Tune;
		WaitAction listen = Assets.Link(tune, Assets.Node<WaitAction>(owner));
		listen.Duration = 0.5f;
		SetVisibleAction blowOut = Assets.Link(listen, Assets.Node<SetVisibleAction>(owner));
		blowOut.Target = lantern;
		blowOut.SetVisible = false;
		blowOut.FadeTime = 0.5f;
		FadeScreenAction dark = Assets.Link(blowOut, Assets.Node<FadeScreenAction>(owner));
		dark.Type = FadeScreenAction.FadeType.FadeOut;
		FadeScreenAction light = Assets.Link(dark, Assets.Node<FadeScreenAction>(owner));
		light.Type = FadeScreenAction.FadeType.FadeIn;
		MoveCameraAction down = Assets.Link(light, Assets.Node<MoveCameraAction>(owner));
		down.Translate = new Vector3(0f, -24f, 0f);
		down.Duration = 0.5f;
		PositionFollowerAction free = Assets.Link(down, Assets.Node<PositionFollowerAction>(owner));
		free.Type = PositionFollowerAction.PositioningType.Clear;
		ShowControlsAction prompt = Assets.Link(free, Assets.Node<ShowControlsAction>(owner));
		prompt.type = ButtonPopup.PopupType.SwitchMonsters;
		ButtonTooltipAction hint = Assets.Link(prompt, Assets.Node<ButtonTooltipAction>(owner));
		hint.InputType = EInputType.Menu;
		SetBoolAction heard = Assets.Link(hint, Assets.Node<SetBoolAction>(owner));
		heard.VariableName = "HeardTheBard";
		Assets.Link(Assets.Link(heard, Assets.Node<DisableInteractableAction>(owner)), Say(owner, null, "Thank you, thank you!"));
	}
}
