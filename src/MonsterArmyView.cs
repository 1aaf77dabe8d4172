/*
 * Shows one army entry in the grid by borrowing the sprite, animation library and offsets from the
 * referenced monster, or hides itself when given null.
 */
using UnityEngine;

public class MonsterArmyView : MonoBehaviour
{
    public tk2dSprite Monster;
    public tk2dTextMesh Level;
    public tk2dSpriteAnimator Animator;
    public tk2dSprite Shadow;

    protected MonsterVisuals MonsterVisual;

    public void ShowMonster(Monster monster, int level, EShift shift)
    {
        gameObject.SetActive(monster != null);
        if (monster != null)
        {
            Monster.Shift = shift;
            Monster.SetSprite(monster.GetComponent<tk2dBaseSprite>().Collection, monster.GetComponent<tk2dBaseSprite>().spriteId);

            // Lifts the sprite by half its untrimmed height minus 16, plus a third of the
            // monster's flying offset, rounded to whole units.
            Monster.transform.localPosition = Utils.VectorChangeY(Monster.transform.localPosition,
                    Mathf.Round(Monster.GetUntrimmedBounds().size.y / 2 - 16 + monster.FlyingOffset / 3f));

            Animator.Library = monster.GetComponent<tk2dSpriteAnimator>().Library;
            Animator.Play("idle");

            MonsterVisual.ShiftOverride = shift;
            MonsterVisual.Init(monster, Animator, true);

            Level.text = "Lvl " + GameDefines.FormatTextAsInfo(level.ToString());
            // Puts the level label above the sprite using the sprite height, the target-arrow
            // offset and the same flying term.
            Level.transform.localPosition = Utils.VectorChangeY(Level.transform.localPosition,
                    Mathf.Round(Monster.GetUntrimmedBounds().size.y - 14 + monster.TargetArrowOffest.y + monster.FlyingOffset / 3f));
        }
        else
        {
            MonsterVisual.Disable();
        }
    }

    void Awake()
    {
        // ShowMonster depends on this component, so it must not be called before Awake has run.
        MonsterVisual = Monster.gameObject.AddComponent<MonsterVisuals>();
    }
}
