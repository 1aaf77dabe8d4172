/*
 * Configures a monster as a keeper's monster: it sets the level, replaces the learned actions with
 * the listed skills, equips the listed items, records the foods as recent meals and applies the
 * shift.
 */
using System.Collections.Generic;
using UnityEngine;

public class NPCKeeperMonster : MonoBehaviour
{
	public int Level = 10;
	public GameObject MonsterPrefab;
	public List<GameObject> Equipment;
	public List<GameObject> Skills;
	public List<GameObject> Foods;
	public EShift Shift;

	public void SetupMonster(Monster monster, bool variableLevel)
	{
		monster.IsKeeperMonster = true;
		// variableLevel can raise the level to the player's spawn level, but never below Level.
		monster.Level = ((!variableLevel) ? Level : Mathf.Max(Level, PlayerController.Instance.CurrentSpawnLevel));
		monster.SkillManager.Actions.Clear();
		for (int i = 0; i < Equipment.Count; i++)
		{
			if (i == 0)
			{
				monster.Equipment.Equip(Equipment[i].GetComponent<Equipment>(), EquipmentManager.EquipmentSlot.Weapon);
			}
			else
			{
				// Entry i goes to the slot whose enum value is i + 1, so the enum numbering
				// decides the slots after the weapon.
				monster.Equipment.Equip(Equipment[i].GetComponent<Equipment>(), (EquipmentManager.EquipmentSlot)(i + 1));
			}
		}
		foreach (GameObject skill in Skills)
		{
			monster.SkillManager.LearnSkill(skill);
		}
		foreach (GameObject food in Foods)
		{
			monster.RecentMeals.Add(food.GetComponent<Food>());
		}
		monster.SetShift(Shift);
	}
}
