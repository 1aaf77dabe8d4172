/*
 * One shift preview panel. SetMonster shows base stats, the monster's sprite with its idle
 * animation, and its shift passive skill, while SetVisible fades the panel and can leave the
 * monster sprite visible. Awake creates the MonsterVisuals and records the sprite's start
 * position, which SetMonster uses as the base for every placement.
 */
using UnityEngine;


public class MonsterShiftView : MonoBehaviour
{
    public MonsterVisuals MonsterVisuals
    {
        get; set; }

    public tk2dSprite MonsterSprite;
    public tk2dSpriteAnimator Animator;
    public BaseStatsView BaseStats;

    public tk2dSprite SkillIcon;
    public GameObject SkillCaption;
    public tk2dTextMesh SkillName;
    public MenuListItem MenuItem;

    private Vector3 originalMonsterPos;
    void Awake()
    {
        MonsterVisuals = MonsterSprite.gameObject.AddComponent<MonsterVisuals>();
        originalMonsterPos = MonsterSprite.transform.localPosition;
    }

    public void SetMonster(Monster monster)
    {
        BaseStats.DisplayBaseStats(monster);

        MonsterSprite.SetSprite(monster.Sprite.Collection, monster.Sprite.spriteId);
        Animator.Library = monster.Animator.Library;
        Animator.Play("idle");
        Vector3 monsterPos = originalMonsterPos;
        // Offsets from the stored base rather than the current position, so repeated calls don't
        // accumulate. For example, a 48-high sprite lands round(24 - 16) = 8 above the base.
        monsterPos.y = originalMonsterPos.y + Mathf.RoundToInt(MonsterSprite.GetUntrimmedBounds().size.y / 2f - 16f);
        MonsterSprite.transform.localPosition = monsterPos;
        MonsterVisuals.Init(monster, Animator);

        PassiveSkill skill = monster.SkillManager.GetShiftPassive();
        // When there is no shift passive, the icon and name from an earlier SetMonster stay in
        // place.
        if (skill != null)
        {
            SkillIcon.SetSprite(skill.GetIcon()); 
            SkillName.text = skill.GetName();
        }

    }

    public void SetVisible(bool visible, bool includeMonster)
    {
        if (visible)
        {
            ColorTween.Fadein(gameObject, 0f);
        }
        else
        {
            ColorTween.FadeOut(gameObject, 0.5f);

            if (includeMonster)
            {
                MonsterVisuals.Stop();
            }

        }
        if (!includeMonster)
        {
            ColorTween.EndTween(MonsterSprite.gameObject); //visibility state is set to whatever was assigned throughout the original FadeOut, so we need to reset the color assignment
        }
    }
}
