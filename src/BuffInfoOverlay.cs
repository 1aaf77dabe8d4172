/*
 * Builds a panel that lists buffs, special buffs and debuffs, opened while the buff info input is
 * held and closed on release. Entries come from two sources. SetMonsterInfoAvailable collects
 * everything active in combat, and the SetInfoAvailable overloads add a skill's entries. In
 * monster mode, skill entries are also recorded in the skill lists so ClearSkillInfo can remove
 * just those. UpdateBuffInfo lays all entries out through a growing pool of BuffInfo views.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuffInfoOverlay : MonoBehaviour {

    public GameObject BuffViewPrefab;
    public GameObject ButtonInfo;
    public tk2dTextMesh ButtonInfoText;
    public Vector2 BuffViewSize = new Vector2(224, 42);
    /// <summary>
    /// Pool of entry views, created on demand by GetBuffInfo and reused by index.
    /// </summary>
    protected List<BuffInfo> buffs = new List<BuffInfo>();
    protected List<BuffManager.BuffType> presentBuffs = new List<BuffManager.BuffType>();
    protected List<SpecialBuff> presentSpecialBuffs = new List<SpecialBuff>();
    protected List<BuffManager.DebuffType> presentDebuffs = new List<BuffManager.DebuffType>();
    /// <summary>
    /// Skill-added entries, recorded only in monster mode so they can be removed without touching
    /// the combat-wide ones.
    /// </summary>
    protected List<BuffManager.BuffType> skillBuffs = new List<BuffManager.BuffType>();
    protected List<BuffManager.DebuffType> skillDebuffs = new List<BuffManager.DebuffType>();
    protected List<SpecialBuff> skillSpecialBuffs = new List<SpecialBuff>();
    /// <summary>
    /// Gates input handling in Update; either source of entries sets it.
    /// </summary>
    protected bool IsAvailable = false;
    /// <summary>
    /// True while the combat-wide entries are loaded. It changes how adding, clearing and hiding
    /// behave.
    /// </summary>
    protected bool IsMonsterInfoAvailable = false;
    protected bool IsOpen = false;

    protected enum InfoType {
        Buff, Debuff, PresentOnMonsters
    }

    void Start() {
        ButtonInfo.SetActive(false);
    }

    public void SetInfoAvailable(List<BuffManager.BuffType> buffs) {
        // In monster mode, the previous skill's entries are dropped first and only types not
        // already present are added. An entry already listed from combat is therefore neither
        // duplicated nor removed later along with the skill.
        if (IsMonsterInfoAvailable) {
            ClearSkillInfo();
            foreach (BuffManager.BuffType b in buffs) {
                if (!presentBuffs.Contains(b)) {
                    presentBuffs.Add(b);
                    skillBuffs.Add(b);
                }
            }
        }else{
            // Outside monster mode, the list is appended as given, duplicates included.
            presentBuffs.AddRange(buffs);
            IsAvailable = true;
            SetAvailable();
        }
        ButtonInfo.SetActive(true);
        ButtonInfoText.text = Utils.LOCA("Buff info", ELoca.UI);
        // An open panel is rebuilt at once, without fading.
        if (IsOpen) {
            UpdateBuffInfo(false);
        }
    }

    public void SetInfoAvailable(SpecialBuff specialBuff) {
        if (IsMonsterInfoAvailable) {
            ClearSkillInfo();
            if (!presentSpecialBuffs.Contains(specialBuff)) {
                presentSpecialBuffs.Add(specialBuff);
                skillSpecialBuffs.Add(specialBuff);
            }
        }else{
            presentSpecialBuffs.Add(specialBuff);
            IsAvailable = true;
            SetAvailable();
        }
        ButtonInfo.SetActive(true);
        ButtonInfoText.text = Utils.LOCA("Buff info", ELoca.UI);
        if (IsOpen) {
            UpdateBuffInfo(false);
        }
    }

    public void SetInfoAvailable(List<BuffManager.DebuffType> debuffs) {
        if (IsMonsterInfoAvailable) {
            ClearSkillInfo();
            foreach (BuffManager.DebuffType b in debuffs) {
                if (!presentDebuffs.Contains(b)) {
                    presentDebuffs.Add(b);
                    skillDebuffs.Add(b);
                }
            }
        }else{
            presentDebuffs.AddRange(debuffs);
            IsAvailable = true;
            SetAvailable();
        }
        ButtonInfo.SetActive(true);
        // Same flow as the buff overload, but the button label names debuffs.
        ButtonInfoText.text = Utils.LOCA("Debuff info", ELoca.UI);
        if (IsOpen) {
            UpdateBuffInfo(false);
        }
    }

    /// <summary>
    /// ClearSkills empties the lists only when monster mode is off, so calling this again while in
    /// monster mode appends to the existing entries.
    /// </summary>
    public void SetMonsterInfoAvailable() {
        ClearSkills();
        // Buff types are walked as ints from 0 to BuffTypeCount - 1. Each type is added at most
        // once: the first living player monster holding it adds it and breaks, and enemies are
        // checked only when no player monster did.
        for (int i = 0; i < BuffManager.BuffTypeCount; i++) {
            foreach (Monster monster in CombatController.Instance.PlayerMonsters) {
                if (monster.IsDead() == false && monster.BuffManager.HasBuff((BuffManager.BuffType) i)) {
                    presentBuffs.Add((BuffManager.BuffType) i);
                    break;
                }
            }
            if (!presentBuffs.Contains((BuffManager.BuffType) i)) {
                foreach (Monster monster in CombatController.Instance.Enemies) {
                    if (monster.IsDead() == false && monster.BuffManager.HasBuff((BuffManager.BuffType) i)) {
                        presentBuffs.Add((BuffManager.BuffType) i);
                        break;
                    }
                }
            }
        }

        // Special buffs are taken from every monster without a death check and are deduplicated by
        // BuffType, not by instance.
        foreach (Monster monster in CombatController.Instance.PlayerMonsters) {
            foreach(SpecialBuff specialBuff in monster.BuffManager.SpecialBuffs) {
                if (!IsSpecialBuffPresent(specialBuff)) {
                    presentSpecialBuffs.Add(specialBuff);
                }
            }
        }

        foreach (Monster monster in CombatController.Instance.Enemies) {
            foreach(SpecialBuff specialBuff in monster.BuffManager.SpecialBuffs) {
                if (!IsSpecialBuffPresent(specialBuff)) {
                    presentSpecialBuffs.Add(specialBuff);
                }
            }
        }

        for (int i = 0; i < BuffManager.DebuffTypeCount; i++) {
            foreach (Monster monster in CombatController.Instance.PlayerMonsters) {
                if (monster.IsDead() == false && monster.BuffManager.HasDebuff((BuffManager.DebuffType) i)) {
                    presentDebuffs.Add((BuffManager.DebuffType) i);
                    break;
                }
            }
            if (!presentDebuffs.Contains((BuffManager.DebuffType) i)) {
                foreach (Monster monster in CombatController.Instance.Enemies) {
                    if (monster.IsDead() == false && monster.BuffManager.HasDebuff((BuffManager.DebuffType) i)) {
                        presentDebuffs.Add((BuffManager.DebuffType) i);
                        break;
                    }
                }
            }
        }

        // Monster mode is entered only if something was found. The player's BuffInfo object is
        // then shown and moved to x = -20 times the player's direction.
        if (presentBuffs.Count > 0 || presentDebuffs.Count > 0 || presentSpecialBuffs.Count > 0) {
            IsMonsterInfoAvailable = true;
            SetAvailable();
            PlayerController.Instance.BuffInfo.SetActive(true);
            PlayerController.Instance.BuffInfo.transform.localPosition = 
                Utils.VectorChangeX(PlayerController.Instance.BuffInfo.transform.localPosition, -20 * PlayerController.Instance.Direction);
        }
    }

    protected bool IsSpecialBuffPresent(SpecialBuff buff) {
        foreach(SpecialBuff sb in presentSpecialBuffs) {
            if (sb.BuffType == buff.BuffType) {
                return true;
            }
        }
        return false;
    }

    protected void SetAvailable() {
        IsAvailable = true;
    }

    /// <summary>
    /// Does nothing in monster mode, so combat-wide entries survive.
    /// </summary>
    public void ClearSkills() {
        if (!IsMonsterInfoAvailable) {
            presentSpecialBuffs.Clear();
            presentDebuffs.Clear();
            presentBuffs.Clear();
        }
    }

    /// <summary>
    /// Removes each skill-added entry and hides the button; callers that add new entries show the
    /// button again.
    /// </summary>
    void ClearSkillInfo() {
        foreach (BuffManager.BuffType b in skillBuffs) {
            presentBuffs.Remove(b);
        }
        foreach (BuffManager.DebuffType b in skillDebuffs) {
            presentDebuffs.Remove(b);
        }
        foreach (SpecialBuff b in skillSpecialBuffs) {
            presentSpecialBuffs.Remove(b);
        }
        ButtonInfo.SetActive(false);
        skillBuffs.Clear();
        skillSpecialBuffs.Clear();
        skillDebuffs.Clear();
    }

    /// <summary>
    /// In monster mode, only the skill entries go and the panel stays usable. Otherwise input is
    /// disabled, the button and the player's BuffInfo are hidden, and an open panel closes.
    /// </summary>
    public void SetUnavailable() {
        if (IsMonsterInfoAvailable) {
            ClearSkillInfo();
            if (IsOpen) {
                UpdateBuffInfo(false);
            }
        }else{
            IsAvailable = false;
            ButtonInfo.SetActive(false);
            PlayerController.Instance.BuffInfo.SetActive(false);
            if (IsOpen) {
                Close();
            }
        }
    }

    /// <summary>
    /// The mode is cleared first so that SetUnavailable takes the full-hide branch. The entry lists
    /// stay as they are until ClearSkills runs.
    /// </summary>
    public void SetMonsterInfoUnavailable() {
        IsMonsterInfoAvailable = false;
        SetUnavailable();
    }

    void Open() {
        UpdateBuffInfo(true);      
        UIController.Instance.ShadeLayer.Show(gameObject);
        IsOpen = true;
    }

    /// <summary>
    /// Every open view is closed without fading before reuse, so views beyond the new count stay
    /// hidden. Entries fill in a fixed order: buffs, then special buffs, then debuffs, with
    /// consecutive indexes across all three.
    /// </summary>
    public void UpdateBuffInfo(bool animate) {
        int totalCount = presentBuffs.Count + presentDebuffs.Count + presentSpecialBuffs.Count;
        int index = 0;
        foreach(BuffInfo info in buffs) {
            if (info.IsOpen) {
                info.Close(false);
            }
        }
        for (int i = 0; i < presentBuffs.Count; i++) {
            GetBuffInfo(index).ShowBuff(presentBuffs[i], animate);
            PositionBuffInfo(index, totalCount);
            index++;
        }
        for (int i = 0; i < presentSpecialBuffs.Count; i++) {
            GetBuffInfo(index).ShowSpecialBuff(presentSpecialBuffs[i], animate);
            PositionBuffInfo(index, totalCount);
            index++;
        }
        for (int i = 0; i < presentDebuffs.Count; i++) {
            GetBuffInfo(index).ShowDebuff(presentDebuffs[i], animate);
            PositionBuffInfo(index, totalCount);
            index++;
        }
    }

    void Close() {
        foreach(BuffInfo info in buffs) {
            if (info.IsOpen) {
                info.Close(true);
            }
        }
        UIController.Instance.ShadeLayer.Hide(gameObject);
        IsOpen = false;
    }

    void PositionBuffInfo(int index, int totalCount) {
        // Up to three entries stack in one centered column. With 3 entries and a height of 42,
        // indexes 0, 1 and 2 land at y = 42, 0 and -42.
        if (totalCount < 4) {
            GetBuffInfo(index).transform.localPosition = new Vector3(
                0,
                (-index + ((float) (totalCount - 1) / 2)) * BuffViewSize.y,
                -0.1f
                );
        }else{
            // Four or more entries use two columns at x = -width/2 and +width/2, with rows
            // centered on zero; more than 12 entries shrink the row step by 5. With 5 entries,
            // rowCount is 3 and index 4 sits at row 2, column 0, giving x = -112 and y = ceil((2 -
            // 1) * 42) = 42.
            float multiplier = (totalCount <= 12) ? BuffViewSize.y : BuffViewSize.y - 5f;
            int row = index / 2;
            int rowCount = Mathf.CeilToInt(totalCount / 2f);
            int col = index % 2;
            GetBuffInfo(index).transform.localPosition = new Vector3(
                (-BuffViewSize.x / 2) + (BuffViewSize.x * col),
                Mathf.Ceil((row - (rowCount - 1) / 2f) * multiplier),
               -0.1f
                );
        }
    }

    /// <summary>
    /// UpdateBuffInfo counts up from zero, so index is at most buffs.Count here and one new view
    /// fills the gap.
    /// </summary>
    BuffInfo GetBuffInfo(int index) {
        if (index >= buffs.Count) {
            BuffInfo buffInfo = Instantiate(BuffViewPrefab).GetComponent<BuffInfo>();
            buffInfo.transform.SetParent(transform);
            buffs.Add(buffInfo);
        }
        return buffs[index];
    }

    /// <summary>
    /// Holding the input opens the panel, and releasing it closes the panel.
    /// </summary>
    void Update() {
        if (IsAvailable) {
            if (IsOpen) {
                if (InputController.Instance.GetKeyUp(EInputType.BuffInfo)) {
                    Close();
                }
            }else{
                if (!IsOpen) {
                    if (InputController.Instance.GetKey(EInputType.BuffInfo)) {
                        Open();
                    }
                }
            }            
        }
    }
}
