/*
 * Shows one monster as a clipped, animated portrait in a menu, and can write a replacement monster
 * back into the player's inactive list. Monsters with a portrait animation use it at full size.
 * Other monsters reuse their world sprite, cropped to fit the background.
 */
using UnityEngine;

public class MonsterButton : MonsterMenuItem
{
    public tk2dClippedSprite Sprite;
    public tk2dSpriteAnimator animator;
    public tk2dSlicedSprite Background;
    public MenuListItem MenuListItem;
    public tk2dSprite SwitchSign;
    public Monster Monster { get; protected set; }
    protected int monsterIndex;

    void Start()
    {
    }

    public override void SetMonster(Monster monster, int direction, bool switchWithPrevious = false)
    {
        // A switch overwrites the inactive list at the index recorded by the last non-switch call.
        // Otherwise IndexOf records the monster's place, which is −1 if it is absent or null.
        if (switchWithPrevious)
        {
            PlayerController.Instance.Monsters.Inactive.RemoveAt(monsterIndex);
            PlayerController.Instance.Monsters.Inactive.Insert(monsterIndex, monster);
        }
        else
        {
            monsterIndex = PlayerController.Instance.Monsters.Inactive.IndexOf(monster);
        }
        Monster = monster;

        gameObject.SetActive(monster != null);
        // A null monster hides the button and makes it unselectable.
        MenuListItem.IsSelectable = monster != null;
        if (monster == null)
            return;
        Sprite.Shift = monster.Shift;
        if (monster.PortraitAnimation != null)
        {
            Sprite.SetSprite(Prefabs.Instance.MonsterPortraitCollection, monster.PortraitAnimation.GetComponent<tk2dSpriteAnimation>().FirstValidClip.GetFrame(0).spriteId);

            animator.Library = monster.PortraitAnimation.GetComponent<tk2dSpriteAnimation>();
            Sprite.ClipRect = new Rect(0, 0, 1, 1);
            Sprite.transform.localPosition = new Vector3(0, 0, -0.2f);
        }
        else
        {
            Sprite.SetSprite(monster.GetComponent<tk2dBaseSprite>().Collection, monster.GetComponent<tk2dBaseSprite>().spriteId);

            animator.Library = monster.GetComponent<tk2dSpriteAnimator>().Library;

            Bounds monsterBounds = Sprite.GetUntrimmedBounds();
            float height = Background.dimensions.y - 2;
            float width = Background.dimensions.x - 2;
            Rect clipRect = new Rect();
            // The clip rect is normalised to the sprite bounds and centres a window one unit
            // smaller on each side than the background. For a 64-high sprite and a background 34
            // high: height 32, y = (32/2 + offset)/64 = 0.25 with no offset, and clip height 0.5.
            clipRect.y = ((int) (monsterBounds.size.y - height) / 2 + monster.PortraitOffset.y) / monsterBounds.size.y;
            clipRect.height = height / monsterBounds.size.y;

            // Sprites narrower than the window keep their full width.
            if (monsterBounds.size.x > width)
            {
                clipRect.x = ((int) (monsterBounds.size.x - width) / 2 + monster.PortraitOffset.x) / monsterBounds.size.x;
                clipRect.width = width / monsterBounds.size.x;
            }
            else
            {
                clipRect.x = 0;
                clipRect.width = 1;
            }
            Sprite.ClipRect = clipRect;

            // The x offset is mirrored by direction, and odd sprite heights shift the sprite up by
            // one unit.
            Sprite.transform.localPosition = new Vector3(-monster.PortraitOffset.x * direction, -monster.PortraitOffset.y + (monsterBounds.size.y % 2), -0.2f);
        }
        PlayAnimation(true);

        SwitchSign.gameObject.SetActive(false);
    }

    public override Monster GetMonster()
    {
        return Monster;
    }

    public void PlayAnimation(bool play)
    {
        if (play)
            animator.Play("idle");
        else
        {
            animator.Stop();
            animator.SetFrame(0);
        }
    }

    /// <summary>
    /// Records the chosen colour on a ColorTweenOverwriter, adding one if missing; with isBlack it
    /// also overrides the tween's target colour.
    /// </summary>
    public void SetMonsterBlack(bool isBlack)
    {
        if (isBlack)
            Sprite.color = Color.black;
        else
            Sprite.color = Color.gray;

        ColorTweenOverwriter overwriter = Sprite.GetComponent<ColorTweenOverwriter>();
        if (overwriter == null)
            overwriter = Sprite.gameObject.AddComponent<ColorTweenOverwriter>();

        overwriter.OriginColor = Sprite.color;
        overwriter.OverwriteTargetColor = isBlack;
        overwriter.TargetColor = Sprite.color;
    }

    public override void SetPreselected(bool preselected)
    {
        Color color = Color.gray;
        if (preselected)
        {
            // Preselected buttons are darker and show the switch sign.
            color = new Color(0.25f, 0.25f, 0.25f);
        }
        Background.color = color;
        Sprite.color = color;

        SwitchSign.GetComponent<tk2dSprite>().color = GameDefines.Gray;
        SwitchSign.gameObject.SetActive(preselected);

        ColorTweenOverwriter.Add(gameObject, true);
    }
}
