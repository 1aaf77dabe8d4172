/*
 * Keeps the player's monsters in two ordered lists, Active and Inactive, whose GameObjects sit
 * under a root object that Awake creates and keeps across scene loads. AddMonsterByPrefab is the
 * one path that instantiates monsters. For an evolution it swaps the new form into the old form's
 * slot and copies its progress; otherwise it caps the level and places the monster by party and
 * story-mode rules. SaveGame and LoadGame store the familiar and the follower's monster as one
 * combined index: 0 to 5 mean Active, and 6 onward mean Inactive offset by 6.
 */
using System.Collections.Generic;
using UnityEngine;

public class MonsterManager : MonoBehaviour
{
    public GameObject DefaultWeapon;
    /// <summary>
    /// Parent of every instantiated monster; the DontDestroyOnLoad call in Awake keeps it, and so
    /// all monsters, alive across scene changes.
    /// </summary>
    protected GameObject MonsterRoot;

    private void Awake()
    {
        Active = new List<Monster>();
        Inactive = new List<Monster>();

        MonsterRoot = new GameObject("PlayerMonsters");
        DontDestroyOnLoad(MonsterRoot);
    }

    public List<Monster> Active
    {
        get; private set;
    }

    public List<Monster> Inactive
    {
        get; private set;
    }

    /// <summary>
    /// Set to the first monster added while Active is empty outside a load, restored from the saved
    /// index by LoadGame and cleared by Clear.
    /// </summary>
    public Monster Familiar
    {
        get; set;
    }

    public int TotalCount
    {
        get
        {
            return Active.Count + Inactive.Count;
        }
    }

    public Monster RecentlyAddedMonster
    {
        get; protected set;
    }

    /// <summary>
    /// Starting at 1 means an empty collection reports level 1, not 0; both lists are scanned, so
    /// benched monsters count too.
    /// </summary>
    public int GetHighestLevel()
    {
        int highestLevel = 1;

        foreach (Monster monster in Active)
        {
            if (monster.Level > highestLevel)
            {
                highestLevel = monster.Level;
            }
        }

        foreach (Monster monster in Inactive)
        {
            if (monster.Level > highestLevel)
            {
                highestLevel = monster.Level;
            }
        }

        return highestLevel;
    }

    /// <summary>
    /// Caps the level a new monster may start at: above 11 it is two below the highest, from 4 to
    /// 11 one below, otherwise unchanged. For example 15 gives 13, 8 gives 7 and 3 stays 3.
    /// </summary>
    public int GetHighestHatchableLevel()
    {
        int highestLevel = GetHighestLevel();

        if (highestLevel > 11)
        {
            highestLevel -= 2;
        }
        else if (highestLevel > 3)
        {
            highestLevel--;
        }

        return highestLevel;
    }

    public Monster AddMonsterByPrefab(GameObject monsterPrefab, EShift shift = EShift.Normal, bool loadingSaveGame = false, Monster evolveFromMonster = null)
    {
        GameObject monsterGo = Instantiate(monsterPrefab);
        Monster monster = monsterGo.GetComponent<Monster>();
        monster.BelongsToPlayer = true;
        monster.IsKeeperMonster = true;
        monster.transform.SetParent(MonsterRoot.transform, false);

        // Outside loading, the first monster added to an empty party becomes the familiar;
        // LoadGame sets the familiar itself from the saved index.
        if (!loadingSaveGame && Active.Count == 0)
        {
            Familiar = monster;
        }

        if (evolveFromMonster != null)
        {
            // Add to active or inactive list
            int activeIndex = Active.IndexOf(evolveFromMonster);
            // The name is read from the world-data entry for the ID rather than from the instance,
            // so a custom name on the old form does not affect the check.
            if (GameController.Instance.WorldData.GetReferenceable(evolveFromMonster.ID).GetComponent<Monster>().Name == "Ninki")
            {
                ProgressManager.Instance.SetBool("EvolvedNinkiNanka", true);
            }

            // The new form takes the exact slot of the old one, so party order is unchanged;
            // evolveFromMonster must be in one of the lists, since an index of -1 would make
            // RemoveAt throw.
            if (activeIndex >= 0)
            {
                Active.RemoveAt(activeIndex);
                Active.Insert(activeIndex, monster);
            }
            else
            {
                int inactiveIndex = Inactive.IndexOf(evolveFromMonster);
                Inactive.RemoveAt(inactiveIndex);
                Inactive.Insert(inactiveIndex, monster);
            }

            monster.SetLevel(evolveFromMonster.Level);
            monster.CurrentExp = evolveFromMonster.CurrentExp;

            if (evolveFromMonster.CustomName)
            {
                monster.Name = evolveFromMonster.Name;
                monster.CustomName = true;
            }

            // The used-potion flag carries over, and the new form also gets one extra skill point.
            if (evolveFromMonster.SkillManager.UsedSkillPotion)
            {
                monster.SkillManager.UsedSkillPotion = true;
                monster.SkillManager.SkillPoints++;
            }

            monster.Equipment.Equip(evolveFromMonster.Equipment.GetEquipment(EquipmentManager.EquipmentSlot.Weapon), EquipmentManager.EquipmentSlot.Weapon);
            monster.Equipment.Equip(evolveFromMonster.Equipment.GetEquipment(EquipmentManager.EquipmentSlot.Weapon2), EquipmentManager.EquipmentSlot.Weapon2);
            monster.Equipment.Equip(evolveFromMonster.Equipment.GetEquipment(EquipmentManager.EquipmentSlot.Accessorie1), EquipmentManager.EquipmentSlot.Accessorie1);
            monster.Equipment.Equip(evolveFromMonster.Equipment.GetEquipment(EquipmentManager.EquipmentSlot.Accessorie2), EquipmentManager.EquipmentSlot.Accessorie2);
            monster.Equipment.Equip(evolveFromMonster.Equipment.GetEquipment(EquipmentManager.EquipmentSlot.Accessorie3), EquipmentManager.EquipmentSlot.Accessorie3);
            monster.Equipment.Equip(evolveFromMonster.Equipment.GetEquipment(EquipmentManager.EquipmentSlot.Accessorie4), EquipmentManager.EquipmentSlot.Accessorie4);

            // Meals are fed from last to first (Feed puts each in front), so RecentMeals ends up in
            // the same order as on the old form.
            for (int i = evolveFromMonster.RecentMeals.Count - 1; i >= 0; i--)
            {
                monster.Feed(evolveFromMonster.RecentMeals[i]);
            }

            // Hands the follower over so it does not keep showing the replaced form.
            if (PlayerController.Instance.Follower.Monster == evolveFromMonster)
            {
                PlayerController.Instance.Follower.SwitchMonster(monster);
            }

            monster.SetShift(evolveFromMonster.Shift);
        }
        else
        {
            // Set level of new monster
            int monsterLevel = shift != EShift.Normal ? monster.StartLevel + 20 : monster.StartLevel;
            monster.SetLevel(Mathf.Min(GetHighestHatchableLevel(), monsterLevel));

            // Equip default start weapon
            monster.Equipment.Equip(DefaultWeapon.GetComponent<Equipment>(), EquipmentManager.EquipmentSlot.Weapon);

            // In story mode a second monster goes to the front and a third to index 1: from [F],
            // adding A gives [A, F], then B gives [A, B, F]. Loading skips this so saved order is
            // kept.
            if (Active.Count == 1 && GameController.Instance.IsStoryMode && !loadingSaveGame)
            {
                Active.Insert(0, monster);
            }
            else if (Active.Count == 2 && GameController.Instance.IsStoryMode && !loadingSaveGame)
            {
                Active.Insert(1, monster);
            }
            else if (Active.Count < 6)
            {
                Active.Add(monster);
            }
            else
            {
                Inactive.Add(monster);
            }
        }

        // Runs on every path, including evolution and loading, once the monster is already placed
        // in a list.
        monster.SkillManager.InitSkills(!loadingSaveGame);
        monster.SetShift(shift);

        monsterGo.SetActive(false);
        RecentlyAddedMonster = monster;
        ProgressManager.Instance.HatchMonster(monster);

        return monster;
    }

    /// <summary>
    /// Removing from the party pulls the first benched monster into the last party slot, so the
    /// party stays full while Inactive has entries.
    /// </summary>
    public void Remove(Monster monster)
    {
        if (Active.Contains(monster))
        {
            Active.Remove(monster);
            if (Inactive.Count > 0)
            {
                Active.Add(Inactive[0]);
                Inactive.RemoveAt(0);
            }
        }
        else
        {
            Inactive.Remove(monster);
        }
    }

    public void Clear()
    {
        foreach (Monster monster in Active)
        {
            Destroy(monster.gameObject);
        }

        foreach (Monster monster in Inactive)
        {
            Destroy(monster.gameObject);
        }

        Active.Clear();
        Inactive.Clear();
        Familiar = null;
    }

    /// <summary>
    /// Only the upper bound is checked: an index at or past the end returns null.
    /// </summary>
    public Monster GetActiveMonster(int index)
    {
        if (index < Active.Count)
        {
            return Active[index];
        }
        return null;
    }

    void Update()
    {
    }

    /// <summary>
    /// Steps through Active by dir and wraps once at either end; with four monsters and current at
    /// index 3, dir 1 gives 4, which wraps to 0. An empty Active makes the final access throw.
    /// </summary>
    public Monster GetNextMonster(Monster current, int dir)
    {
        int newIndex = Active.IndexOf(current) + dir;
        if (newIndex < 0)
        {
            newIndex = Active.Count - 1;
        }
        if (newIndex >= Active.Count)
        {
            newIndex = 0;
        }

        return Active[newIndex];
    }

    /// <summary>
    /// Reads the combined save index: 6 and above maps to Inactive[index - 6], so 7 is the second
    /// benched monster.
    /// </summary>
    public Monster GetMonsterByIndex(int index)
    {
        if (index >= 6)
        {
            return Inactive[index - 6];
        }
        return Active[index];
    }

    /// <summary>
    /// Inverse of GetMonsterByIndex: Active positions stay as they are, Inactive positions get 6
    /// added.
    /// </summary>
    private int GetMonsterIndex(Monster monster)
    {
        int index = Active.IndexOf(monster);
        if (index == -1)
        {
            index = Inactive.IndexOf(monster) + 6;
        }
        return index;
    }

    public void SaveGame(SaveGameData saveGameData)
    {
        foreach (Monster monster in Active)
        {
            MonsterSaveGameData monsterMemento = new MonsterSaveGameData();
            monster.SaveGame(monsterMemento);
            saveGameData.ActiveMonster.Add(monsterMemento);
        }
        foreach (Monster monster in Inactive)
        {
            MonsterSaveGameData monsterMemento = new MonsterSaveGameData();
            monster.SaveGame(monsterMemento);
            saveGameData.InactiveMonster.Add(monsterMemento);
        }

        saveGameData.FamiliarIndex = GetMonsterIndex(Familiar);
        saveGameData.SelectedIndex = GetMonsterIndex(PlayerController.Instance.Follower.Monster);
    }

    public void LoadGame(SaveGameData saveGameData)
    {
        Active.Clear();
        Inactive.Clear();
        foreach (MonsterSaveGameData monsterMemento in saveGameData.ActiveMonster)
        {
            // Adds with Normal shift and the loading flag, so the familiar is not set and the
            // party is not reordered; the monster's own LoadGame then restores its saved state.
            Monster monster = AddMonsterByPrefab(GameController.Instance.WorldData.GetReferenceable<Monster>(monsterMemento.ID).gameObject, EShift.Normal, true);
            monster.LoadGame(monsterMemento);
        }
        foreach (MonsterSaveGameData monsterMemento in saveGameData.InactiveMonster)
        {
            Monster monster = AddMonsterByPrefab(GameController.Instance.WorldData.GetReferenceable<Monster>(monsterMemento.ID).gameObject, EShift.Normal, true);
            monster.LoadGame(monsterMemento);
        }
        // Resolved only after both lists are rebuilt, because the index may point into Inactive.
        Familiar = GetMonsterByIndex(saveGameData.FamiliarIndex);

        // Load the selected monster or the familiar
        Monster selectedMonster = saveGameData.SelectedIndex >= 0 ? GetMonsterByIndex(saveGameData.SelectedIndex) : GetMonsterByIndex(saveGameData.FamiliarIndex);
        PlayerController.Instance.Follower.Monster = selectedMonster;
        PlayerController.Instance.Follower.SetVisuals(selectedMonster);
    }
}
