/*
 * Shows one monster in a selector slot. ShowMonster deactivates the whole object when given null;
 * otherwise it copies the monster's sprite, animation library and visuals onto its own sprite and
 * plays "idle". Awake must run first, because it creates the MonsterVisuals that ShowMonster
 * initialises or disables.
 */
using UnityEngine;


public class MonsterSelectorView : MonoBehaviour
{
    public Monster Monster
    {
        get; protected set; }

    // visual
    public tk2dSprite MonsterSprite;
    public tk2dSpriteAnimator Animator;
    public tk2dSprite Shadow;
    public GameObject DisabledLayer;
    // protected
    protected MonsterVisuals MonsterVisual;

    void Awake()
    {
        MonsterVisual = MonsterSprite.gameObject.AddComponent<MonsterVisuals>();
    }

    public void ShowMonster(Monster monster)
    {
        gameObject.SetActive(monster != null);
        Monster = monster;

        if (monster != null)
        {
            MonsterSprite.SetSprite(monster.GetComponent<tk2dBaseSprite>().Collection, monster.GetComponent<tk2dBaseSprite>().spriteId);
            Animator.Library = monster.GetComponent<tk2dSpriteAnimator>().Library;
            Animator.Play("idle");
            // Raises the sprite by half its untrimmed height minus 16, plus a third of
            // FlyingOffset, rounded. For example, a 64-high sprite with FlyingOffset 0 gives
            // round(32 - 16) = 16.
            MonsterSprite.transform.localPosition = Utils.VectorChangeY(MonsterSprite.transform.localPosition, Mathf.Round(MonsterSprite.GetUntrimmedBounds().size.y / 2.0f - 16f + (monster.FlyingOffset / 3f)));
            MonsterVisual.Init(monster, Animator);
        }
        else
        {
            MonsterVisual.Disable();
        }
    }
    public void SetDisabled(bool isDisabled)
    {
        DisabledLayer.SetActive(isDisabled);
    }
}
