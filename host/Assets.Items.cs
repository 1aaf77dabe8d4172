/*
 * Builds every item prefab as a bare GameObject with one item component and fills its fields in
 * code. CreateItems creates the Items list first, because Item<T> appends each new item to it and
 * registers it for an ID. The smaller helpers (Consumable, Stone, CombatItem, Material, Weapon,
 * Accessory, Unique) each call Item<T> and then set a few more fields. CreateItems reads Monsters,
 * Ninki and NinkiNanka, so it has to run after the monsters exist. Eggs are made per monster
 * before the reward lists, which name them. Items not kept in a field, such as Forget-Me-Not,
 * Switch Stone, Antidote, Guard Charm, Lucky Charm and Warm Underwear, still end up in Items and
 * Referenceables.
 */
using System.Collections.Generic;
using UnityEngine;

// The items: consumables, combat consumables, equipment with an upgrade and its materials, eggs, a loot box, shift stones, a catalyst,
// a key, unique items and the monsters' rewards (plain values, blank art). Made after the monsters (Assets.Monsters.cs), whose eggs,
// catalyst and rewards they are.
public static partial class Assets
{
	// Every item prefab (the cheat menu's list).
	public static List<GameObject> Items;

	// Consumables used on a monster (Food, LevelBadge, SkillPotion, SkillResetter, ShiftStone) and without one (LootBox, CrystalShard,
	// MonsterBell).
	public static GameObject Apple, Meat, Berry, LevelBadge, SkillPotion, ShiftStone, ClearStone, LootBox, CrystalShard, MonsterBell;

	// Combat consumables (CombatConsumable with its EffectAction); the smoke bomb retreats.
	public static GameObject Potion, SmokeBomb;

	// Equipment: the start weapon every new monster wears (MonsterManager.DefaultWeapon), two weapons (the sword upgrades to
	// WoodenSword2 with IronOre), accessories; and the craft materials.
	public static GameObject TrainingClaws, WoodenSword, WoodenSword2, OakStaff, IronRing;
	public static GameObject IronOre, FaeDust;

	// Eggs by monster (Egg.Monster), the catalyst that evolves Ninki into Ninki Nanka, a key and its area (the world's "Keeper
	// Stronghold" area: the doors of its maps open with it), the unique items.
	public static Dictionary<GameObject, GameObject> EggOf;
	public static GameObject ShadowCatalyst, StrongholdKey, KeyArea, DoubleJumpBoots;

	static partial void CreateItems()
	{
		// This has to come before the first Item<T> call, which appends to this list; each run of
		// CreateItems starts a fresh list.
		Items = new List<GameObject>();

		// The float is the stat raise and the last argument the level: the apple gives 30 Health,
		// meat 4 Attack and the berry 4 Magic, all at level 1.
		Apple = MakeFood("Apple", 10, EStat.Health, 30f, 1);
		Meat = MakeFood("Meat", 15, EStat.Attack, 4f, 1);
		Berry = MakeFood("Berry", 15, EStat.Magic, 4f, 1);

		global::LevelBadge badge = Consumable<global::LevelBadge>("Level Badge", 100, "Raises a monster below level 15 by one level");
		badge.MaxLevel = 15;
		LevelBadge = badge.gameObject;
		SkillPotion = Consumable<global::SkillPotion>("Skill Potion", 200, "Gives a monster one more skill point (once per monster)").gameObject;
		Consumable<global::SkillResetter>("Forget-Me-Not", 150, "Gives back all the skill points a monster spent");
		ShiftStone = Stone("Shift Stone", global::ShiftStone.EStoneType.ShiftStone, "Shifts a monster to light or dark");
		Stone("Switch Stone", global::ShiftStone.EStoneType.SwitchStone, "Switches a shifted monster to the other shift");
		ClearStone = Stone("Clear Stone", global::ShiftStone.EStoneType.ClearStone, "Takes the shift from a shifted monster");
		// The loot box is made before the potion, ore, ring and skill potion it holds exist, so
		// its Loot list is only filled near the end of this method.
		global::LootBox loot = Consumable<global::LootBox>("Loot Box", 50, "Holds a random item");
		// The clip is 22050 samples at 44100 Hz, which is half a second, mono and not streamed;
		// nothing writes samples into it here, and the teleport and bell clips below are built the
		// same way.
		loot.SFXGetReward = AudioClip.Create("GetReward", 22050, 1, 44100, false);
		LootBox = loot.gameObject;
		global::CrystalShard shard = Consumable<global::CrystalShard>("Crystal Shard", 80, "Teleports the keeper back to the Keeper's Stronghold");
		shard.TeleportSceneName = "KeeperStronghold_Smith";
		shard.SFXTeleport = AudioClip.Create("Teleport", 22050, 1, 44100, false);
		CrystalShard = shard.gameObject;
		global::MonsterBell bell = Consumable<global::MonsterBell>("Monster Bell", 60, "Brings back the monsters of every beaten encounter around");
		bell.SFXBell = AudioClip.Create("Bell", 22050, 1, 44100, false);
		MonsterBell = bell.gameObject;

		// The potion's effect is a combat action made and registered like a skill: one ally as
		// target, no mana, one second long.
		GameObject potionEffect = Action("Potion", "icon_potion", ETargetType.SingleAlly, 0, 1f);
		// Heals a flat 150 with no Magic scaling, at one timing 0.3 seconds into the action.
		Heal(potionEffect, 150f, 0f, 0.3f).IsPotion = true;
		Potion = CombatItem("Potion", 25, potionEffect, string.Empty, false);
		GameObject antidoteEffect = Action("Antidote", "icon_antidote", ETargetType.SingleAlly, 0, 1f);
		// The antidote's action carries no heal, only this debuff removal with a count of 3 and a
		// delay of 0.2.
		ActionRemoveDebuff cleanse = antidoteEffect.AddComponent<ActionRemoveDebuff>();
		cleanse.Count = 3;
		cleanse.Delay = 0.2f;
		CombatItem("Antidote", 20, antidoteEffect, string.Empty, false);
		// The smoke bomb has no effect action; the true flag for RetreatItem is what sets it
		// apart.
		SmokeBomb = CombatItem("Smoke Bomb", 30, null, "Retreat from a fight with wild monsters", true);

		IronOre = Material("Iron Ore", 20, "Smiths use it to upgrade equipment");
		FaeDust = Material("Fae Dust", 40, "Glittering dust, used to upgrade equipment");

		TrainingClaws = Weapon<Equipment>("Training Claws", 0, "icon_weapon", e => e.Attack = 2);
		// The upgraded sword is built first because the WoodenSword lambda below stores it in
		// UpgradesTo. Both are named "Wooden Sword" and differ in price (80 and 160) and stats.
		WoodenSword2 = Weapon<Equipment>("Wooden Sword", 160, "icon_sword", e => { e.Attack = 10; e.CritChance = 0.05f; });
		WoodenSword = Weapon<Equipment>("Wooden Sword", 80, "icon_sword", e =>
		{
			e.Attack = 6;
			e.UpgradesTo = WoodenSword2;
			// The upgrade costs two Iron Ore and one Fae Dust, so both materials are made above
			// this line.
			e.UpgradeMaterials = new List<ItemQuantity> { new ItemQuantity { Item = IronOre, Quantity = 2 }, new ItemQuantity { Item = FaeDust, Quantity = 1 } };
		});
		OakStaff = Weapon<Equipment>("Oak Staff", 80, "icon_staff", e => { e.Magic = 6; e.HealBonus = 0.1f; });
		// Accessory derives the icon from the slot type, so the ring gets "icon_ring", the Guard
		// Charm "icon_necklace" and the Lucky Charm "icon_misc".
		IronRing = Accessory<Equipment>("Iron Ring", 60, Equipment.EquipmentType.Ring, e => { e.Defense = 4; e.Health = 20; });
		Accessory<EquipmentShield>("Guard Charm", 90, Equipment.EquipmentType.Necklace, e =>
		{
			e.ShieldAmount = 30;
			e.ShieldType = EquipmentShield.EShieldType.OnStartCombat;
		});
		Accessory<EquipmentAddBuff>("Lucky Charm", 90, Equipment.EquipmentType.Misc, e => e.CritChance = 0.03f);

		EggOf = new Dictionary<GameObject, GameObject>();
		foreach (GameObject monster in Monsters)
		{
			// An egg costs 100 plus 50 per point of difficulty: a monster rated 2 gives a 200 egg,
			// one rated 3 a 250 egg.
			Egg egg = Item<Egg>(monster.GetComponent<Monster>().Name + " Egg", 100 + 50 * monster.GetComponent<Monster>().DifficultyRating);
			egg.Monster = monster;
			EggOf[monster] = egg.gameObject;
		}

		Catalyst catalyst = Item<Catalyst>("Shadow Catalyst", 300);
		catalyst.Icon = "icon_catalyst";
		// Both monsters are fields filled by CreateMonsters; they would still be null if this ran
		// first.
		catalyst.BaseMonster = Ninki;
		catalyst.EvolveMonster = NinkiNanka;
		ShadowCatalyst = catalyst.gameObject;

		KeyArea = Maps.Area("Keeper Stronghold");
		// The key costs nothing; its Area is the object Maps.Area returned for "Keeper
		// Stronghold".
		KeyItem key = Item<KeyItem>("Stronghold Key", 0);
		key.Area = KeyArea;
		StrongholdKey = key.gameObject;

		// Unique items all cost 0 and are told apart by their EUniqueItemId.
		DoubleJumpBoots = Unique("Double Jump Boots", EUniqueItemId.DoubleJumpBoots, "icon_boots", "Jump once more in the air");
		Unique("Warm Underwear", EUniqueItemId.WarmUnderwear, "icon_underwear", "Keeps the cold water from hurting");

		loot.Loot = L(Apple, Potion, IronOre, IronRing, SkillPotion);

		// What each monster drops: a common item, and rare ones whose third is its egg (shifted enemies drop that one).
		foreach (GameObject go in Monsters)
		{
			Monster monster = go.GetComponent<Monster>();
			// A rating above 1 swaps the berry for meat: rating 2 gives Apple, Potion, Meat, Iron
			// Ore, and rating 1 gives Apple, Potion, Berry, Iron Ore.
			monster.RewardsCommon = L(Apple, Potion, monster.DifficultyRating > 1 ? Meat : Berry, IronOre);
			// Rating 3 gives Skill Potion, Fae Dust and the egg; rating 2 gives Level Badge, Fae
			// Dust and the egg; rating 1 gives Level Badge, Iron Ring and the egg. The egg is
			// always in third place.
			monster.RewardsRare = L(monster.DifficultyRating > 2 ? SkillPotion : LevelBadge, monster.DifficultyRating > 1 ? FaeDust : IronRing, EggOf[go]);
		}
	}

	/// <summary>
	/// Makes the prefab with T as its only component and registers it for the next ID. It then sets
	/// the name and price and adds it to Items, so Items must already exist.
	/// </summary>
	static T Item<T>(string name, int price) where T : BaseItem
	{
		T item = Register(Blank(name, typeof(T)).GetComponent<T>());
		item.Name = name;
		item.Price = price;
		Items.Add(item.gameObject);
		return item;
	}

	static T Consumable<T>(string name, int price, string description) where T : Consumable
	{
		T item = Item<T>(name, price);
		item.Description = description;
		return item;
	}

	static GameObject MakeFood(string name, int price, EStat stat, float amount, int level)
	{
		global::Food food = Consumable<global::Food>(name, price, string.Empty);
		food.Icon = "icon_food";
		food.Stat = stat;
		food.Amount = amount;
		food.Level = level;
		return food.gameObject;
	}

	static GameObject Stone(string name, global::ShiftStone.EStoneType type, string description)
	{
		// Every stone costs 250 and shares one icon; only StoneType tells them apart.
		global::ShiftStone stone = Consumable<global::ShiftStone>(name, 250, description);
		stone.Icon = "icon_shiftstone";
		stone.StoneType = type;
		return stone.gameObject;
	}

	static GameObject CombatItem(string name, int price, GameObject effect, string description, bool retreat)
	{
		CombatConsumable item = Item<CombatConsumable>(name, price);
		item.EffectAction = effect;
		item.Description = description;
		item.RetreatItem = retreat;
		return item.gameObject;
	}

	static GameObject Material(string name, int price, string description)
	{
		CraftMaterial material = Item<CraftMaterial>(name, price);
		material.Description = description;
		return material.gameObject;
	}

	/// <summary>
	/// Type and Icon are set before setup runs, so a setup lambda sees them and could overwrite
	/// them. Accessory below works the same way.
	/// </summary>
	static GameObject Weapon<T>(string name, int price, string icon, System.Action<T> setup) where T : Equipment
	{
		T weapon = Item<T>(name, price);
		weapon.Type = Equipment.EquipmentType.Weapon;
		weapon.Icon = icon;
		setup(weapon);
		return weapon.gameObject;
	}

	static GameObject Accessory<T>(string name, int price, Equipment.EquipmentType type, System.Action<T> setup) where T : Equipment
	{
		T accessory = Item<T>(name, price);
		accessory.Type = type;
		accessory.Icon = "icon_" + type.ToString().ToLowerInvariant();
		setup(accessory);
		return accessory.gameObject;
	}

	static GameObject Unique(string name, EUniqueItemId id, string icon, string description)
	{
		UniqueItem item = Item<UniqueItem>(name, 0);
		item.ItemID = id;
		item.Icon = icon;
		item.Description = description;
		return item.gameObject;
	}
}
