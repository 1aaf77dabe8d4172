/*
 * Builds the monster prefabs, their skills and passives, the default combat actions, the shared
 * sprite collections and clips, and the damage-number and effect prefabs, all as bare GameObjects
 * filled in code. CreateMonsters runs these steps in the order they need. Art comes first, because
 * MakeMonster reads MonsterSprites, MonsterAnimations and ExploreStrike. Effects, skills and
 * passives come next, because MakeMonster reads LightAffinity and DarkAffinity and the trees name
 * skills. Each monster is then made, followed by its familiar, base skills, two trees, AI lists
 * and explore ability. The Monsters list and the champions' encounter lists come last. Every
 * skill, passive and monster goes through Register, so the order of creation decides the IDs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// The monsters with their skill trees, the skills and passives, the default combat actions and the blank combat effects that Prefabs
// names (plain values, blank art). The items are in Assets.Items.cs; Scenes.BuildMonsters puts all of it into MainScene.
//
// These prefabs are made with Blank, not Build.Prefab: Build.Finish would give their empty GameObject fields blank objects, and here an
// empty field means "none" (Equipment.UpgradesTo, ActionHeal.HealAnimElement, a base action's ParentAction...).
public static partial class Assets
{
	// Every Referenceable prefab (monsters, skills, items) in the order registered, its ID its place in the list + 1. BuildMonsters puts
	// them in WorldData.Referenceables, where save games find them by ID. Other parts register theirs with Register too.
	public static readonly List<Referenceable> Referenceables = new List<Referenceable>();

	// The monsters in journal order (GameController.MonsterJournalList): the first four are hatched at a new game, the test start hatches
	// them all (it needs at least nine).
	public static List<GameObject> Monsters;
	public static GameObject WolfFamiliar, FaeFamiliar, Blob, Koi, Ninki, Emberling, Galecat, Pebblet, Minitaur, Monk, NinkiNanka;

	// The default combat actions, in the order of CombatController.DefaultActionIDs (Attack, Items, EnemyInfo).
	public static List<GameObject> DefaultActions;
	public static GameObject AttackAction, ItemsAction, EnemyInfoAction;

	// Active skills. Slash2/Slash3, Fireball2, WaterJet2, Mend2 are the unnamed upper levels (ParentAction) of the one before.
	public static GameObject Slash, Slash2, Slash3, DoubleStrike, Rend, RockThrow, Fireball, Fireball2, WaterJet, WaterJet2, Gust, ToxicSpit,
		Ember, Cripple, Mend, Mend2, GroupMend, Guard, WarCry, Hex, Charge;

	// Passive skills.
	public static GameObject Strength, Focus, Toughness, Vitality, KeenEye, Taunt, Recuperate, Relentless, StartShield, ExtraAccessory,
		LightAffinity, DarkAffinity, MinitaurChampion, MonkChampion;
	public static GameObject FireWeakness, WaterWeakness, WindWeakness, EarthWeakness, FireResistance, WaterResistance, WindResistance,
		EarthResistance;

	// Shared art: the sprite of each monster (its size), the portraits, the animation clips, the explore abilities' effect.
	public static tk2dSpriteCollectionData MonsterSprites, MonsterPortraits;
	public static tk2dSpriteAnimation MonsterAnimations;
	public static GameObject ExploreStrike;

	// The combat effects that Prefabs names: damage numbers (DamageNumber with a text mesh), anim elements (AnimElement) and particle
	// effects (a ParticleSystem that stops by itself).
	public static GameObject DamageNormal, DamageCritical, DamageHeal, DamageHealCritical, DamageShield, DamageMana;
	public static GameObject ProcEffect, SmokeBombEffect, StartCombatEffect, ParticleEffect, DyingEffect;

	// A prefab: an object of no scene, with these components and nothing filled in.
	public static GameObject Blank(string name, params Type[] components)
	{
		GameObject go = new GameObject(name);
		foreach (Type type in components)
			go.AddComponent(type);
		return go;
	}

	// Gives the object its ID and puts it among the Referenceables. A new boot (EnginePlayer.Reset destroyed the last boot's prefabs)
	// starts the list again.
	public static T Register<T>(T referenceable) where T : Referenceable
	{
		// Unity's == reports a destroyed object as null, so a null first entry means these are the
		// prefabs of an earlier boot. The list then starts over and IDs begin at 1 again. Only the
		// first entry is checked.
		if (Referenceables.Count > 0 && Referenceables[0] == null)
			Referenceables.Clear();
		Referenceables.Add(referenceable);
		// The ID is the count after the add: the first object registered gets 1 and the tenth gets
		// 10, so ID minus 1 is its index.
		referenceable.ID = Referenceables.Count;
		return referenceable;
	}

	static partial void CreateMonsters()
	{
		// Art first: MakeMonster takes the two sprite collections, the shared clips and
		// ExploreStrike.
		CreateMonsterArt();
		CreateCombatEffects();
		// Skills and passives precede every monster, because MakeMonster sets LightAffinity and
		// DarkAffinity and the Skills, Tree and AI calls name skill fields directly.
		CreateSkills();
		CreatePassives();

		// After the name come size 24, not flying, then attack 5, magic 3, defense 4, health 4,
		// mana 3, start level 1 and difficulty 2. MakeMonster turns that difficulty into an
		// ArmyRating of 1.0.
		WolfFamiliar = MakeMonster("Spirit Wolf", 24, false, 5, 3, 4, 4, 3, 1, 2, "A wolf of the keepers' spirit world. It follows its keeper everywhere.");
		// Familiar copies the monster's Name into PredefinedName, so it has to follow MakeMonster.
		Familiar(WolfFamiliar, EFamiliar.Wolf, "Wolf");
		// The base skills are the starting active skill plus one element weakness and one
		// resistance passive.
		Skills(WolfFamiliar, Slash, FireWeakness, WindResistance);
		// Each Tree call adds a separate SkillTree component, so every monster here gets two
		// trees; the four lists are tiers 1 to 4.
		Tree(WolfFamiliar, L(Slash), L(Slash2, Strength), L(Slash3, Rend), L(KeenEye));
		Tree(WolfFamiliar, L(WarCry), L(Guard, Toughness), L(Cripple), L(Taunt));
		AI(WolfFamiliar, L(Rend), L(WarCry));

		FaeFamiliar = MakeMonster("Spirit Fae", 20, true, 2, 6, 3, 3, 5, 1, 2, "A small fae that lights the way and mends wounds.");
		Familiar(FaeFamiliar, EFamiliar.Fae, "Fae");
		Skills(FaeFamiliar, Gust, EarthWeakness, WindResistance);
		Tree(FaeFamiliar, L(Gust), L(Mend, Focus), L(Mend2, GroupMend), L(Recuperate));
		Tree(FaeFamiliar, L(Guard), L(Hex, Vitality), L(Charge), L(StartShield));
		AI(FaeFamiliar, L(Mend), L(Hex));
		// This replaces the Strike ability MakeMonster gave; only the Fae, Koi and Emberling get
		// another explore ability.
		Explore(FaeFamiliar, LightExplore("Glow", "Lights up dark places around the keeper."));

		Blob = MakeMonster("Blob", 22, false, 4, 4, 5, 6, 3, 2, 1, "A wobbling lump that swallows whatever it finds.");
		Skills(Blob, ToxicSpit, FireWeakness, WaterResistance);
		Tree(Blob, L(ToxicSpit), L(Slash, Vitality), L(Slash2, Hex), L(Taunt));
		Tree(Blob, L(Guard), L(Mend, Toughness), L(GroupMend), L(ExtraAccessory));
		AI(Blob, L(Slash), L(Guard));

		Koi = MakeMonster("Koi", 20, false, 3, 5, 3, 4, 4, 2, 1, "A fish that learned to hop on land. It prefers the water.");
		Skills(Koi, WaterJet, WindWeakness, FireResistance);
		Tree(Koi, L(WaterJet), L(WaterJet2, Focus), L(Gust, Relentless), L(KeenEye));
		Tree(Koi, L(Mend), L(Mend2, Vitality), L(Hex), L(Recuperate));
		AI(Koi, L(Mend), L(Hex));
		Explore(Koi, SwimExplore());

		// Flying is true, so MakeMonster gives Ninki the flying behaviour, a FlyingOffset of 10
		// and a JumpOffset of 0.
		Ninki = MakeMonster("Ninki", 22, true, 4, 4, 3, 3, 4, 3, 2, "A shadowy flyer. A catalyst can make it grow.");
		Skills(Ninki, DoubleStrike, WaterWeakness, EarthResistance);
		Tree(Ninki, L(DoubleStrike), L(Rend, Strength), L(Cripple), L(KeenEye));
		Tree(Ninki, L(Hex), L(Charge, Focus), L(Fireball), L(Relentless));
		AI(Ninki, L(Hex), L(Rend));

		Emberling = MakeMonster("Emberling", 20, false, 4, 6, 3, 3, 4, 3, 2, "A spark that never went out.");
		Skills(Emberling, Ember, WaterWeakness, FireResistance);
		Tree(Emberling, L(Ember), L(Fireball, Focus), L(Fireball2, Relentless), L(KeenEye));
		Tree(Emberling, L(WarCry), L(Charge, Vitality), L(Hex), L(Recuperate));
		AI(Emberling, L(Fireball), L(WarCry));
		Explore(Emberling, LightExplore("Glow", "Lights up dark places around the keeper."));

		Galecat = MakeMonster("Galecat", 24, false, 6, 3, 3, 4, 3, 4, 2, "A cat that runs with the wind.");
		Skills(Galecat, Slash, EarthWeakness, WindResistance);
		Tree(Galecat, L(Slash), L(Slash2, Strength), L(Slash3, DoubleStrike), L(KeenEye));
		Tree(Galecat, L(Gust), L(WarCry, Toughness), L(Rend), L(Taunt));
		AI(Galecat, L(Gust), L(Rend));

		Pebblet = MakeMonster("Pebblet", 22, false, 5, 2, 7, 5, 2, 4, 2, "A rolling stone with a stubborn mind.");
		Skills(Pebblet, RockThrow, WindWeakness, EarthResistance);
		Tree(Pebblet, L(RockThrow), L(Slash, Toughness), L(Slash2, Cripple), L(Taunt));
		Tree(Pebblet, L(Guard), L(StartShield, Vitality), L(WarCry), L(ExtraAccessory));
		AI(Pebblet, L(Guard), L(Cripple));

		// Size 40 gives a 30 by 40 collider and puts the target arrow 26 above the centre.
		Minitaur = MakeMonster("Minitaur", 40, false, 7, 3, 6, 7, 3, 8, 3, "A small bull of great strength. It guards its ground as a champion.");
		Skills(Minitaur, RockThrow, WaterWeakness, EarthResistance);
		Tree(Minitaur, L(RockThrow), L(Slash, Strength), L(Slash2, Rend), L(Taunt));
		Tree(Minitaur, L(WarCry), L(Guard, Toughness), L(Cripple), L(KeenEye));
		AI(Minitaur, L(Slash, WarCry), L(Rend));
		// Only the Minitaur and the Monk get champion skills.
		Minitaur.GetComponent<SkillManager>().ChampionSkills = L(MinitaurChampion);

		Monk = MakeMonster("Monk", 32, false, 5, 6, 5, 6, 5, 8, 3, "A calm fighter who meditates between blows. A champion.");
		Skills(Monk, DoubleStrike, FireWeakness, WindResistance);
		Tree(Monk, L(DoubleStrike), L(Mend, Focus), L(Mend2, Hex), L(Recuperate));
		Tree(Monk, L(Guard), L(Charge, Vitality), L(GroupMend), L(StartShield));
		AI(Monk, L(Mend, Hex), L(Charge));
		Monk.GetComponent<SkillManager>().ChampionSkills = L(MonkChampion);

		NinkiNanka = MakeMonster("Ninki Nanka", 36, true, 6, 6, 5, 5, 5, 12, 3, "Ninki grown by a catalyst: a dragon of the shadows.");
		Skills(NinkiNanka, DoubleStrike, WaterWeakness, EarthResistance);
		Tree(NinkiNanka, L(DoubleStrike), L(Rend, Strength), L(Cripple, Gust), L(KeenEye));
		Tree(NinkiNanka, L(Hex), L(Fireball, Focus), L(Fireball2, Charge), L(Relentless));
		AI(NinkiNanka, L(Fireball, Hex), L(Rend));

		// This order differs from the field declarations: Pebblet is fourth, so the four hatched
		// at a new game are the wolf, the fae, Blob and Pebblet. There are eleven entries, more
		// than the nine the test start needs.
		Monsters = L(WolfFamiliar, FaeFamiliar, Blob, Pebblet, Ninki, Emberling, Galecat, Koi, Minitaur, Monk, NinkiNanka);
		// These lists name monster prefabs, so they can only be filled once every monster exists.
		MinitaurChampion.GetComponent<PassiveChampion>().EncounterMonsters = L(Minitaur, Pebblet);
		MonkChampion.GetComponent<PassiveChampion>().EncounterMonsters = L(Monk);
	}

	/// <summary>
	/// Copies the arguments into a new list, so every call gives its own list; with no arguments it
	/// is empty.
	/// </summary>
	public static List<GameObject> L(params GameObject[] items)
	{
		return new List<GameObject>(items);
	}

	// Sprite sizes (one definition per monster, centred), portraits, and one set of clips for all: idle and walk loop, the rest play once.
	static void CreateMonsterArt()
	{
		// Created in memory with CreateInstance; AddSprite fills the collections as each monster
		// is made.
		MonsterSprites = ScriptableObject.CreateInstance<tk2dSpriteCollectionData>();
		MonsterSprites.name = "Monsters";
		MonsterPortraits = ScriptableObject.CreateInstance<tk2dSpriteCollectionData>();
		MonsterPortraits.name = "MonsterPortraits";
		MonsterAnimations = Blank("MonsterAnimations", typeof(tk2dSpriteAnimation)).GetComponent<tk2dSpriteAnimation>();
		// Eight shared clips, of which idle, walk and falling loop. For example, attack has 4
		// frames at 10 fps, so it plays once over 0.4 seconds.
		MonsterAnimations.clips = new tk2dSpriteAnimationClip[]
		{
			Clip("idle", 4, 6f, tk2dSpriteAnimationClip.WrapMode.Loop),
			Clip("walk", 4, 8f, tk2dSpriteAnimationClip.WrapMode.Loop),
			Clip("jump", 2, 8f, tk2dSpriteAnimationClip.WrapMode.Once),
			Clip("falling", 2, 8f, tk2dSpriteAnimationClip.WrapMode.Loop),
			Clip("attack", 4, 10f, tk2dSpriteAnimationClip.WrapMode.Once),
			Clip("attackSpecial", 6, 10f, tk2dSpriteAnimationClip.WrapMode.Once),
			Clip("attackFast", 3, 15f, tk2dSpriteAnimationClip.WrapMode.Once),
			Clip("hit", 3, 10f, tk2dSpriteAnimationClip.WrapMode.Once),
		};
		// One 0.3-second anim element, shared by every monster's Strike ability.
		ExploreStrike = Blank("ExploreStrike", typeof(AnimElement));
		ExploreStrike.GetComponent<AnimElement>().Duration = 0.3f;
	}

	// Frames without a collection keep the sprite the monster shows (blank art has nothing else to show).
	static tk2dSpriteAnimationClip Clip(string name, int frames, float fps, tk2dSpriteAnimationClip.WrapMode wrap, int spriteId = 0)
	{
		tk2dSpriteAnimationClip clip = new tk2dSpriteAnimationClip { name = name, fps = fps, wrapMode = wrap };
		clip.frames = new tk2dSpriteAnimationFrame[frames];
		// Every frame points at the same sprite id, by default 0. For example, idle has 4 frames
		// at 6 fps, so one loop takes about 0.67 seconds.
		for (int i = 0; i < frames; i++)
			clip.frames[i] = new tk2dSpriteAnimationFrame { spriteId = spriteId };
		return clip;
	}

	static int AddSprite(tk2dSpriteCollectionData collection, string name, float size)
	{
		// Rebuilds the definitions array one longer on each call and returns the new index. The
		// first monster's sprite gets 0 and the second 1, and the portraits collection counts the
		// same way on its own.
		List<tk2dSpriteDefinition> definitions = new List<tk2dSpriteDefinition>(collection.spriteDefinitions);
		// The bounds pair is a centre at the origin and a square size, for example 24 by 24 for
		// the wolf. Trimmed and untrimmed bounds are the same.
		Vector3[] bounds = new Vector3[] { Vector3.zero, new Vector3(size, size, 0f) };
		definitions.Add(new tk2dSpriteDefinition { name = name, boundsData = bounds, untrimmedBoundsData = bounds });
		collection.spriteDefinitions = definitions.ToArray();
		return definitions.Count - 1;
	}

	static void CreateCombatEffects()
	{
		DamageNormal = DamageNumberPrefab("DamageNormal", Color.white);
		// The damage numbers differ only in tint: white for normal, a yellow-orange (1, 0.85, 0.2)
		// for critical, greens for heals and blues for shield and mana.
		DamageCritical = DamageNumberPrefab("DamageCritical", new Color(1f, 0.85f, 0.2f, 1f));
		DamageHeal = DamageNumberPrefab("DamageHeal", new Color(0.4f, 1f, 0.4f, 1f));
		DamageHealCritical = DamageNumberPrefab("DamageHealCritical", new Color(0.6f, 1f, 0.3f, 1f));
		DamageShield = DamageNumberPrefab("DamageShield", new Color(0.6f, 0.8f, 1f, 1f));
		DamageMana = DamageNumberPrefab("DamageMana", new Color(0.4f, 0.6f, 1f, 1f));
		// These anim elements differ only in Duration: 0.5 for the proc, 0.8 for the smoke bomb
		// and 1 second for the combat start.
		ProcEffect = Blank("ProcEffect", typeof(AnimElement));
		ProcEffect.GetComponent<AnimElement>().Duration = 0.5f;
		SmokeBombEffect = Blank("SmokeBomb", typeof(AnimElement));
		SmokeBombEffect.GetComponent<AnimElement>().Duration = 0.8f;
		StartCombatEffect = Blank("StartCombatEffect", typeof(AnimElement));
		StartCombatEffect.GetComponent<AnimElement>().Duration = 1f;
		ParticleEffect = ParticlePrefab("ParticleEffect", 0.5f);
		DyingEffect = ParticlePrefab("MonsterDyingEffect", 1f);
	}

	static GameObject DamageNumberPrefab(string name, Color color)
	{
		GameObject go = Blank(name, typeof(tk2dTextMesh), typeof(DamageNumber));
		go.GetComponent<tk2dTextMesh>().color = color;
		return go;
	}

	static GameObject ParticlePrefab(string name, float duration)
	{
		GameObject go = Blank(name, typeof(ParticleSystem));
		// MainModule is a struct that forwards to its particle system, so setting loop and
		// duration through this local copy changes the prefab. With looping off, the system stops
		// after 0.5 or 1 second.
		ParticleSystem.MainModule main = go.GetComponent<ParticleSystem>().main;
		main.loop = false;
		main.duration = duration;
		return go;
	}

	// An active skill: its BaseAction with what the code reads; the modifiers come after. An upper level has no name of its own and
	// its parent as ParentAction (the object is named for the prefab list only).
	static GameObject Action(string name, string icon, ETargetType target, int mana, float duration)
	{
		GameObject go = Blank(name, typeof(BaseAction));
		// Every action is registered here, including skill upper levels and the potion and
		// antidote effects, so all of them get IDs.
		BaseAction action = Register(go.GetComponent<BaseAction>());
		action.Name = name;
		action.Icon = icon;
		action.TargetType = target;
		action.Mana = mana;
		action.Duration = duration;
		return go;
	}

	static GameObject Upgrade(GameObject parent, int level, int mana)
	{
		BaseAction parentAction = parent.GetComponent<BaseAction>();
		// An upper level gets an empty name and icon, copies the parent's target type and
		// duration, and takes its own mana cost.
		GameObject go = Action(string.Empty, string.Empty, parentAction.TargetType, mana, parentAction.Duration);
		// Slash gives "Slash Lvl 2". For Slash3 the parent "Slash Lvl 2" splits back to "Slash",
		// giving "Slash Lvl 3", so the suffixes never pile up.
		go.name = parent.name.Split(" Lvl ")[0] + " Lvl " + level;
		// ParentAction points at the level just below, not the root: Slash3 points to Slash2, and
		// Slash2 to Slash.
		go.GetComponent<BaseAction>().ParentAction = parentAction;
		return go;
	}

	static ActionDamage Damage(GameObject skill, EDamageType type, EElement element, float multiplier, params float[] hits)
	{
		ActionDamage damage = skill.AddComponent<ActionDamage>();
		damage.Type = type;
		damage.Element = element;
		damage.DamageMultiplicator = multiplier;
		// One entry per hit, in seconds into the action; Double Strike passes two (0.2 and 0.5).
		damage.HitTimings = new List<float>(hits);
		return damage;
	}

	static ActionHeal Heal(GameObject skill, float amount, float scaleMagic, params float[] timings)
	{
		ActionHeal heal = skill.AddComponent<ActionHeal>();
		heal.HealAmount = amount;
		heal.ScaleMagic = scaleMagic;
		// Like hit timings, one entry per heal; every heal here passes the single timing 0.3.
		heal.HealTimings = new List<float>(timings);
		return heal;
	}

	static void CreateSkills()
	{
		// The plain attack costs no mana, uses multiplier 1 and hits at 0.2 seconds.
		AttackAction = Action("Attack", "icon_attack", ETargetType.SingleEnemy, 0, 1f);
		Damage(AttackAction, EDamageType.Physical, EElement.Neutral, 1f, 0.2f);
		ItemsAction = Action("Items", "icon_items", ETargetType.SingleAlly, 0, 1f);
		EnemyInfoAction = Action("Enemy Info", "icon_info", ETargetType.SingleEnemy, 0, 1f);
		DefaultActions = L(AttackAction, ItemsAction, EnemyInfoAction);
		foreach (GameObject action in DefaultActions)
			action.GetComponent<BaseAction>().IsDefaultAction = true;

		Slash = Action("Slash", "icon_slash", ETargetType.SingleEnemy, 8, 1f);
		Damage(Slash, EDamageType.Physical, EElement.Neutral, 1.3f, 0.2f);
		// The three Slash levels cost 8, 12 and 16 mana with multipliers 1.3, 1.7 and 2.1.
		Slash2 = Upgrade(Slash, 2, 12);
		Damage(Slash2, EDamageType.Physical, EElement.Neutral, 1.7f, 0.2f);
		Slash3 = Upgrade(Slash2, 3, 16);
		Damage(Slash3, EDamageType.Physical, EElement.Neutral, 2.1f, 0.2f);
		DoubleStrike = Action("Double Strike", "icon_doublestrike", ETargetType.SingleEnemy, 10, 1.2f);
		Damage(DoubleStrike, EDamageType.Physical, EElement.Neutral, 0.8f, 0.2f, 0.5f);
		Rend = Action("Rend", "icon_rend", ETargetType.SingleEnemy, 12, 1f);
		ActionDamage rend = Damage(Rend, EDamageType.Physical, EElement.Neutral, 1.2f, 0.2f);
		// Beyond its damage, Rend triggers bleed and adds 0.25 to critical damage.
		rend.TriggersBleed = true;
		rend.CritDamageBonus = 0.25f;
		RockThrow = Action("Rock Throw", "icon_rock", ETargetType.SingleEnemy, 12, 1.2f);
		Damage(RockThrow, EDamageType.Physical, EElement.Earth, 1.5f, 0.4f);

		Fireball = Action("Fireball", "icon_fire", ETargetType.SingleEnemy, 14, 1.2f);
		Damage(Fireball, EDamageType.Magical, EElement.Fire, 1.5f, 0.4f);
		Fireball2 = Upgrade(Fireball, 2, 20);
		Damage(Fireball2, EDamageType.Magical, EElement.Fire, 2f, 0.4f);
		WaterJet = Action("Water Jet", "icon_water", ETargetType.SingleEnemy, 14, 1.2f);
		Damage(WaterJet, EDamageType.Magical, EElement.Water, 1.5f, 0.4f);
		WaterJet2 = Upgrade(WaterJet, 2, 20);
		Damage(WaterJet2, EDamageType.Magical, EElement.Water, 2f, 0.4f);
		// Gust hits all enemies, which is why it costs more (18) for a lower multiplier (0.8).
		Gust = Action("Gust", "icon_wind", ETargetType.AllEnemies, 18, 1.2f);
		Damage(Gust, EDamageType.Magical, EElement.Wind, 0.8f, 0.3f);

		ToxicSpit = Action("Toxic Spit", "icon_poison", ETargetType.SingleEnemy, 10, 1.2f);
		Damage(ToxicSpit, EDamageType.Magical, EElement.Neutral, 0.6f, 0.3f);
		// The poison comes from a separate ActionDebuff on the same object, next to the damage
		// component; Ember below adds burn the same way.
		ToxicSpit.AddComponent<ActionDebuff>().Debuffs = new List<BuffManager.DebuffType> { BuffManager.DebuffType.Poison };
		Ember = Action("Ember", "icon_burn", ETargetType.SingleEnemy, 12, 1.2f);
		Damage(Ember, EDamageType.Magical, EElement.Fire, 0.7f, 0.3f);
		Ember.AddComponent<ActionDebuff>().Debuffs = new List<BuffManager.DebuffType> { BuffManager.DebuffType.Burn };
		Cripple = Action("Cripple", "icon_wound", ETargetType.SingleEnemy, 10, 1.2f);
		Damage(Cripple, EDamageType.Physical, EElement.Neutral, 0.8f, 0.2f);
		// Cripple applies the Wound special buff 0.3 seconds in, after its hit at 0.2.
		ActionSpecialBuff wound = Cripple.AddComponent<ActionSpecialBuff>();
		wound.Buff = BuffManager.ESpecialBuff.Wound;
		wound.ApplyDelay = 0.3f;

		Mend = Action("Mend", "icon_heal", ETargetType.SingleAlly, 14, 1f);
		// Mend heals 20 plus a Magic scaling of 1; Mend2 raises these to 30 and 1.4. Group Mend
		// trades them down to 10 and 0.6 for hitting all allies.
		Heal(Mend, 20f, 1f, 0.3f);
		Mend2 = Upgrade(Mend, 2, 20);
		Heal(Mend2, 30f, 1.4f, 0.3f);
		GroupMend = Action("Group Mend", "icon_groupheal", ETargetType.AllAllies, 22, 1.2f);
		Heal(GroupMend, 10f, 0.6f, 0.3f);
		Guard = Action("Guard", "icon_shield", ETargetType.SingleAlly, 12, 1f);
		ActionShield shield = Guard.AddComponent<ActionShield>();
		// The shield is 20 plus Defense scaled by 1 and Magic by 0.5, applied at 0.3 seconds.
		shield.ShieldAmount = 20f;
		shield.ScaleDefense = 1f;
		shield.ScaleMagic = 0.5f;
		shield.ShieldTimings = new List<float> { 0.3f };
		WarCry = Action("War Cry", "icon_buff", ETargetType.AllAllies, 12, 1.2f);
		WarCry.AddComponent<ActionBuff>().Buffs = new List<BuffManager.BuffType> { BuffManager.BuffType.Might };
		Hex = Action("Hex", "icon_debuff", ETargetType.SingleEnemy, 10, 1.2f);
		ActionDebuff hex = Hex.AddComponent<ActionDebuff>();
		hex.Debuffs = new List<BuffManager.DebuffType> { BuffManager.DebuffType.Weakness };
		hex.ApplyDelay = 0.3f;
		Charge = Action("Charge", "icon_charge", ETargetType.SingleAlly, 10, 1f);
		ActionSpecialBuff charge = Charge.AddComponent<ActionSpecialBuff>();
		charge.Buff = BuffManager.ESpecialBuff.Charge;
		// Charge applies its special buff with a stack count of 3.
		charge.StackCount = 3;
		charge.ApplyDelay = 0.3f;
	}

	static GameObject Passive<T>(string name, string icon, string description, Action<T> setup = null) where T : PassiveSkill
	{
		GameObject go = Blank(name, typeof(T));
		T passive = Register(go.GetComponent<T>());
		passive.Name = name;
		passive.Icon = icon;
		passive.Description = description;
		// setup runs last, so it can overwrite the name, icon or description set above.
		if (setup != null)
			setup(passive);
		return go;
	}

	static GameObject StatPassive(string name, EStat stat, float amount, string description)
	{
		// All stat passives share "icon_stat"; only Stat and Amount tell them apart.
		return Passive<PassiveImproveStat>(name, "icon_stat", description, p => { p.Stat = stat; p.Amount = amount; });
	}

	static GameObject ElementPassive(EElement element, float modifier)
	{
		// The sign of the modifier picks the name: 0.5 gives "Fire Weakness" with icon
		// "icon_fireweakness", and -0.5 gives "Fire Resistance". A modifier of 0 would take the
		// resistance branch.
		string name = element + (modifier > 0f ? " Weakness" : " Resistance");
		string description = modifier > 0f ? "Takes {0%} more damage from " + element : "Takes {0%} damage less from " + element;
		return Passive<PassiveElementModifier>(name, "icon_" + name.Replace(" ", string.Empty).ToLowerInvariant(), description,
			p => { p.Element = element; p.Modifier = modifier; });
	}

	static void CreatePassives()
	{
		Strength = StatPassive("Strength", EStat.Attack, 1f, "Base Attack +{0}");
		Focus = StatPassive("Focus", EStat.Magic, 1f, "Base Magic +{0}");
		Toughness = StatPassive("Toughness", EStat.Defense, 1f, "Base Defense +{0}");
		Vitality = StatPassive("Vitality", EStat.Health, 1f, "Base Health +{0}");
		KeenEye = StatPassive("Keen Eye", EStat.CritChance, 0.05f, "Critical Chance +{0%}");
		// The affinities appear in no tree; MakeMonster hands them to every monster as LightSkill
		// and DarkSkill.
		LightAffinity = StatPassive("Light Affinity", EStat.Magic, 2f, "Light-shifted: base Magic +{0}");
		DarkAffinity = StatPassive("Dark Affinity", EStat.Attack, 2f, "Dark-shifted: base Attack +{0}");
		Taunt = Passive<PassiveTaunt>("Taunt", "icon_taunt", "{0%} chance to draw an attack aimed at an ally");
		Recuperate = Passive<PassiveRecuperate>("Recuperate", "icon_mana", "Critical hits restore {0} mana");
		Relentless = Passive<PassiveRelentless>("Relentless", "icon_mana", "Skills cost {0%} less mana");
		StartShield = Passive<PassiveStartCombatShield>("Bulwark", "icon_shield", "At the start of combat, shields itself for {0%} of its Defense",
			p => p.Stat = EStat.Defense);
		ExtraAccessory = Passive<PassiveEquipmentSlot>("Extra Pouch", "icon_equipment", "Can wear a fourth accessory");
		// EncounterLevel is 8 for the Minitaur and 10 for the Monk. Their EncounterMonsters are
		// filled at the end of CreateMonsters.
		MinitaurChampion = Passive<PassiveChampion>("Minitaur Champion", "icon_champion", "Champion: {0%} more Health, {1%} more Attack, acts {3} times a turn",
			p => p.EncounterLevel = 8);
		MonkChampion = Passive<PassiveChampion>("Monk Champion", "icon_champion", "Champion: {0%} more Health, {1%} more Attack, acts {3} times a turn",
			p => p.EncounterLevel = 10);

		// Each element gets a weakness at +0.5 and a resistance at -0.5; every monster takes one
		// of each through Skills.
		FireWeakness = ElementPassive(EElement.Fire, 0.5f);
		WaterWeakness = ElementPassive(EElement.Water, 0.5f);
		WindWeakness = ElementPassive(EElement.Wind, 0.5f);
		EarthWeakness = ElementPassive(EElement.Earth, 0.5f);
		FireResistance = ElementPassive(EElement.Fire, -0.5f);
		WaterResistance = ElementPassive(EElement.Water, -0.5f);
		WindResistance = ElementPassive(EElement.Wind, -0.5f);
		EarthResistance = ElementPassive(EElement.Earth, -0.5f);
	}

	static MonsterBaseStats Stats(int attack, int magic, int defense, int health, int mana)
	{
		return new MonsterBaseStats { attack = attack, magic = magic, defense = defense, health = health, mana = mana };
	}

	// A monster as the code reads it: sprite and clips, state, skills, equipment, lore, wandering behaviour, stats and its shifted
	// variants (stats and passive), an explore ability. Skills, trees and rewards are set after.
	static GameObject MakeMonster(string name, float size, bool flying, int attack, int magic, int defense, int health, int mana, int startLevel,
		int difficulty, string bio)
	{
		// The flying flag picks the wandering behaviour, and Monster is added last of all.
		GameObject go = Blank(name, typeof(tk2dClippedSprite), typeof(tk2dSpriteAnimator), typeof(BoxCollider2D), typeof(MonsterStateManager),
			typeof(SkillManager), typeof(EquipmentManager), typeof(MonsterLore), flying ? typeof(MonsterFlyingBehavior) : typeof(MonsterGroundBehavior),
			typeof(Monster));
		Monster monster = Register(go.GetComponent<Monster>());
		monster.Name = name;
		monster.baseStats = Stats(attack, magic, defense, health, mana);
		// Every monster gets the same shift bonuses. Light adds 1 each to magic, defense, health
		// and mana; dark adds 1 each to attack, magic and health.
		monster.lightShift = Stats(0, 1, 1, 1, 1);
		monster.darkShift = Stats(1, 1, 0, 1, 0);
		monster.StartLevel = startLevel;
		monster.DifficultyRating = difficulty;
		// Difficulty 2 gives 1.0 and difficulty 3 gives 1.25.
		monster.ArmyRating = 0.5f + 0.25f * difficulty;
		monster.FlyingOffset = flying ? 10f : 0f;
		monster.JumpOffset = flying ? 0f : 3f;
		// The arrow sits half the size plus 6 above the centre: size 24 puts it at 18.
		monster.TargetArrowOffest = new Vector3(0f, size / 2f + 6f, 0f);
		monster.MonsterType = EMonsterType.Any;

		// The sprite definition is added first, then the sprite is set to the index AddSprite
		// returns.
		go.GetComponent<tk2dClippedSprite>().SetSprite(MonsterSprites, AddSprite(MonsterSprites, name, size));
		go.GetComponent<tk2dSpriteAnimator>().Library = MonsterAnimations;
		// The collider is three quarters as wide as it is tall: size 20 gives 15 by 20.
		go.GetComponent<BoxCollider2D>().size = new Vector2(size * 0.75f, size);
		GameObject portrait = Blank(name + " Portrait", typeof(tk2dSpriteAnimation));
		// The portrait is its own object with a single one-frame clip, pointing at a 32 by 32
		// definition in the portraits collection.
		portrait.GetComponent<tk2dSpriteAnimation>().clips = new tk2dSpriteAnimationClip[]
		{
			Clip("portrait", 1, 1f, tk2dSpriteAnimationClip.WrapMode.Loop, AddSprite(MonsterPortraits, name, 32f))
		};
		monster.PortraitAnimation = portrait;
		MonsterLore lore = go.GetComponent<MonsterLore>();
		lore.Bio = bio;
		lore.History = "Keepers first wrote of the " + name + " long ago.";

		SkillManager skills = go.GetComponent<SkillManager>();
		skills.LightSkill = LightAffinity;
		skills.DarkSkill = DarkAffinity;
		// Every monster gets its own Strike object, named after it, sharing ExploreStrike; Explore
		// may replace it later.
		AttackAbility strike = Blank(name + " Strike", typeof(AttackAbility)).GetComponent<AttackAbility>();
		strike.Name = "Strike";
		strike.Description = "Strikes in front of the keeper: lights torches and moves blocks.";
		strike.AnimElementPrefab = ExploreStrike;
		monster.ExploreAction = strike.gameObject;
		return go;
	}

	static GameObject LightExplore(string name, string description)
	{
		LightAbility light = Blank(name, typeof(LightAbility)).GetComponent<LightAbility>();
		light.Name = name;
		light.Description = description;
		return light.gameObject;
	}

	static GameObject SwimExplore()
	{
		SwimAbility swim = Blank("Swim", typeof(SwimAbility)).GetComponent<SwimAbility>();
		swim.Name = "Swim";
		swim.Description = "Lets the keeper swim in deep water.";
		// Together these two flags limit swimming to the water.
		swim.UsableInWater = true;
		swim.UsableOutsideWater = false;
		return swim.gameObject;
	}

	static void Explore(GameObject monster, GameObject ability)
	{
		monster.GetComponent<Monster>().ExploreAction = ability;
	}

	static void Familiar(GameObject monster, EFamiliar type, string typeName)
	{
		MonsterFamiliar familiar = monster.AddComponent<MonsterFamiliar>();
		familiar.FamiliarType = type;
		familiar.FamiliarTypeName = typeName;
		familiar.PredefinedName = monster.GetComponent<Monster>().Name;
	}

	// The base skills: learned from the start (the action also sits in the first tier of the first tree).
	static void Skills(GameObject monster, params GameObject[] baseSkills)
	{
		monster.GetComponent<SkillManager>().BaseSkills = L(baseSkills);
	}

	// One skill tree: the skills of tiers 1 to 4 (tier 5 stays empty, shown as to be done).
	static void Tree(GameObject monster, params List<GameObject>[] tiers)
	{
		// tiers needs at least four lists, or the indexing throws; any lists past the fourth are
		// ignored. Tier 5 gets an empty list rather than null.
		SkillTree tree = monster.AddComponent<SkillTree>();
		tree.Tier1Skills = tiers[0];
		tree.Tier2Skills = tiers[1];
		tree.Tier3Skills = tiers[2];
		tree.Tier4Skills = tiers[3];
		tree.Tier5Skills = new List<GameObject>();
	}

	// What the monster learns as an enemy (the advanced ones from level 10).
	static void AI(GameObject monster, List<GameObject> skills, List<GameObject> advanced)
	{
		SkillManager manager = monster.GetComponent<SkillManager>();
		// The given lists are stored as they are, not copied; every call site builds fresh ones
		// with L.
		manager.AISkills = skills;
		manager.AdvancedAISkills = advanced;
	}
}
