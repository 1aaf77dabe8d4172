using System.Collections.Generic;
using UnityEngine;

// MainScene's share of the monsters, skills and items: every Referenceable prefab in WorldData (save games find them by ID), the
// journal and test party, the default combat actions, the combat effects Prefabs names, the player's start weapon and start items.
public static partial class Scenes
{
	static partial void BuildMonsters(GameController game)
	{
		game.WorldData.Referenceables.AddRange(Assets.Referenceables);
		game.MonsterJournalList = new List<GameObject>(Assets.Monsters);
		game.PlayerStartMonster = Assets.WolfFamiliar;
		// The test start gives each of the journal's monsters a weapon (which also works out its stats at the test level).
		game.PlayerMonsterTestEquipment = new List<GameObject>();
		for (int i = 0; i < Assets.Monsters.Count; i++)
			game.PlayerMonsterTestEquipment.Add(Assets.Monsters[i].GetComponent<Monster>().baseStats.magic > Assets.Monsters[i].GetComponent<Monster>().baseStats.attack
				? Assets.OakStaff : Assets.WoodenSword);
		game.CheatItems = new List<GameObject>(Assets.Items);
		game.GetComponent<CombatController>().DefaultActions = new List<GameObject>(Assets.DefaultActions);

		game.SaveGameManager.Minitaur = Assets.Minitaur.GetComponent<Monster>();
		game.SaveGameManager.Monk = Assets.Monk.GetComponent<Monster>();

		Prefabs prefabs = game.Prefabs;
		prefabs.DamageNormal = Assets.DamageNormal;
		prefabs.DamageCritical = Assets.DamageCritical;
		prefabs.DamageHeal = Assets.DamageHeal;
		prefabs.DamageHealCritical = Assets.DamageHealCritical;
		prefabs.DamageShield = Assets.DamageShield;
		prefabs.DamageMana = Assets.DamageMana;
		prefabs.PoisonProcEffect = Assets.ParticleEffect;
		prefabs.InfinityBuffEffect = Assets.ParticleEffect;
		prefabs.MonsterDyingEffectNormal = Assets.DyingEffect;
		prefabs.BurnProcEffect = Assets.ProcEffect;
		prefabs.CongealProcEffect = Assets.ProcEffect;
		prefabs.BleedProcEffect = Assets.ProcEffect;
		prefabs.SidekickProcEffect = Assets.ProcEffect;
		prefabs.ShockProcAnimElement = Assets.ProcEffect;
		prefabs.ShieldProc = Assets.ProcEffect;
		prefabs.SmokeBomb = Assets.SmokeBombEffect;
		prefabs.StartCombatEffect = Assets.StartCombatEffect;
		prefabs.MonsterPortraitCollection = Assets.MonsterPortraits;

		// The player (built just before): the weapon every new monster wears, and what a new game starts with.
		foreach (MonsterManager monsters in Object.FindObjectsOfType<MonsterManager>())
			monsters.DefaultWeapon = Assets.TrainingClaws;
		foreach (InventoryManager inventory in Object.FindObjectsOfType<InventoryManager>())
			inventory.StartingItems = Assets.L(Assets.Potion, Assets.Potion, Assets.Potion, Assets.SmokeBomb, Assets.SmokeBomb, Assets.Apple, Assets.LevelBadge);
	}
}
