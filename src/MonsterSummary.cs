/*
 * A party-slot summary. SetMonster fills stat texts, level, name, skill points and the animated
 * sprite from a monster, or hides Root when given null. It also tracks where the slot's monster
 * sits in the player's active monster list. With switchWithPrevious it writes the given monster
 * into the stored index, replacing whatever was there, so an earlier call must have recorded that
 * index. SetPreselected and SetDisabled change only the slot's appearance and menu state.
 */
using UnityEngine;

public class MonsterSummary : MonsterMenuItem
{
    public Monster Monster
    {
        get; protected set; }

    public tk2dTextMesh AttackValue;
    public tk2dTextMesh MagicValue;
    public tk2dTextMesh DefenseValue;
    public tk2dTextMesh HealthValue;
    public tk2dTextMesh ManaValue;
    public tk2dTextMesh Level;
    public tk2dTextMesh Name;
    public tk2dSprite MonsterSprite;
    public tk2dSpriteAnimator MonsterAnimator;
    public GameObject Root;
    public MenuListItem MenuItem;
    public tk2dSlicedSprite Background;
    public tk2dSprite SwitchSign;
    public tk2dTextMesh SkillPoints;
    public tk2dSlicedSprite DisabledLayer;

    /// <summary>
    /// Position of the slot's monster in PlayerController.Instance.Monsters.Active, taken from
    /// IndexOf, which gives -1 when the monster is not in the list.
    /// </summary>
    protected int monsterIndex;

    public MonsterVisuals MonsterVisuals
    {
        get; protected set;
    }

    void Awake()
    {
        MonsterVisuals = MonsterSprite.gameObject.AddComponent<MonsterVisuals>();
        DisabledLayer.gameObject.SetActive(false);
    }

    void Update()
    {
        
    }

    public override void SetMonster(Monster monster, int direction, bool switchWithPrevious = false)
    {
        // update monster position
        if (switchWithPrevious)
        {
            // RemoveAt followed by Insert at the same index replaces the entry in place, so the
            // list length does not change.
            PlayerController.Instance.Monsters.Active.RemoveAt(monsterIndex);
            PlayerController.Instance.Monsters.Active.Insert(monsterIndex, monster);
        }
        else
        {
            monsterIndex = PlayerController.Instance.Monsters.Active.IndexOf(monster);
        }

        Root.gameObject.SetActive(monster != null);

        Monster = monster;

        if (monster != null)
        {
            monster.CalculateCurrentStats();
            AttackValue.text = monster.CurrentStats.attack.ToString();
            MagicValue.text = monster.CurrentStats.magic.ToString();
            DefenseValue.text = monster.CurrentStats.defense.ToString();
            HealthValue.text = monster.CurrentStats.health.ToString();
            ManaValue.text = monster.CurrentStats.mana.ToString();
            Level.text = "Lvl " + monster.Level;

            Name.text = monster.GetName();

            // The label is hidden at zero and uses the singular only for exactly one: 1 gives "1
            // Skillpoint", 3 gives "3 Skillpoints".
            SkillPoints.gameObject.SetActive(monster.SkillManager.SkillPoints > 0);
            SkillPoints.text = monster.SkillManager.SkillPoints + " " + (monster.SkillManager.SkillPoints > 1 ? Utils.LOCA("Skillpoints", ELoca.UI) : Utils.LOCA("Skillpoint", ELoca.UI)); ;

            MonsterSprite.Shift = monster.Shift;
            MonsterSprite.SetSprite(monster.Sprite.Collection, monster.Sprite.spriteId);
            MonsterAnimator.Library = monster.Animator.Library;
            MonsterAnimator.Play("idle");
            Vector3 pos = MonsterSprite.transform.localPosition;
            // Sets y absolutely, keeping x and z. For example, a 64-high sprite sits at y =
            // round(32 - 16) = 16.
            pos.y = Mathf.RoundToInt(MonsterSprite.GetUntrimmedBounds().size.y / 2f - 16f);
            MonsterSprite.transform.localPosition = pos;
            MonsterVisuals.Init(monster, MonsterAnimator);
        }

        // The switch marker is cleared on every call, whether or not a monster was given;
        // SetPreselected turns it back on.
        SwitchSign.gameObject.SetActive(false);
    }

    public void SetDisabled(bool disabled)
    {
        DisabledLayer.gameObject.SetActive(disabled);

        MenuItem.SetDisabled(disabled);
    }

    public override Monster GetMonster()
    {
        return Monster;
    }
    public override void SetPreselected(bool preselected)
    {
        // The background is Color.gray (0.5 per channel) normally and the darker 0.25 when
        // preselected.
        Color color = Color.gray;
        if (preselected)
        {
            color = new Color(0.25f, 0.25f, 0.25f);
        }

        Background.color = color;

        ColorTweenOverwriter.Add(gameObject);

        SwitchSign.gameObject.SetActive(preselected);
        SwitchSign.GetComponent<tk2dSprite>().color = GameDefines.Gray;

    }
    public void Close()
    {
        Root.gameObject.SetActive(false);

    }
}
