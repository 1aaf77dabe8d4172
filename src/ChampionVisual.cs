/*
 * Adds a pulsing, tinted copy of the monster's sprite at double scale. Start builds a child object
 * that shares the monster's animation library. Update copies the monster's current clip and frame
 * each frame so the copy stays in step. StartDying fades the tint out over one second.
 */
using UnityEngine;

public class ChampionVisual : MonoBehaviour {
    tk2dSprite backgroundSprite;
    tk2dSpriteAnimator animator;
    Monster monster;

    public void Start() {
        this.monster = GetComponent<Monster>();

        GameObject visualGO = new GameObject("ChampionVisual");

        backgroundSprite = visualGO.AddComponent<tk2dSprite>();
        // Lifted by half the monster's untrimmed sprite height, rounded to a whole unit.
        backgroundSprite.transform.localPosition = new Vector3(
            0,
            Mathf.RoundToInt(monster.Sprite.GetUntrimmedBounds().size.y / 2f),
            0.5f);

        animator = visualGO.AddComponent<tk2dSpriteAnimator>();
        animator.Library = monster.Animator.Library;

        visualGO.transform.SetParent(monster.transform, false);
        visualGO.transform.localScale = new Vector3(2, 2, 1);

        ColorTween.StartTween(
            visualGO,
            new Color(0.8f, 0, 0.3f, 0.2f),
            new Color(1f, 0.1f, 0.4f, 0.3f),
            2.0f,
            ColorTween.Type.PulseEndless);
    }

    void Update() {
        animator.PlayFromFrame(monster.Animator.CurrentClip, monster.Animator.CurrentFrame);
    }

    public void StartDying() {
        Color c = backgroundSprite.color;
        ColorTween.StartTween(backgroundSprite.gameObject, c, Utils.ColorChangeAlpha(c, 0f), 1f, ColorTween.Type.Linear);
    }
}
