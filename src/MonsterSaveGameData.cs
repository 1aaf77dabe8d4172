/*
 * Serializable snapshot of one monster's progress. When written with the formatter from
 * CreateBinaryFormatter, its Equipment and Food fields are stored as referenceable IDs and
 * resolved back to world definitions on load.
 */
using System.Collections.Generic;

[System.Serializable]
public class MonsterSaveGameData
{
    public int ID;
    public string Name;
    public bool CustomName;
    public int Level;
    public int CurrentExp;
    public int Shift;
    public Equipment Weapon;
    public Equipment Weapon2;
    public Equipment Accessorie1;
    public Equipment Accessorie2;
    public Equipment Accessorie3;
    public Equipment Accessorie4;
    public int SkillPoints;
    public bool UsedSkillPotion;
    public List<int> Actions = new List<int>();
    public List<int> ParentActions = new List<int>();
    public List<int> Passives = new List<int>();
    public List<PassiveSkillEntry> PassivesEntries = new List<PassiveSkillEntry>();
    public List<Food> RecentMeals = new List<Food>();
}
