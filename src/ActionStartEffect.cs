/*
 * Plays a burst of growing, fading afterimages of the object's sprite: StartAction resets the
 * counter and spawns one clone at once, then five more on timers 0.125 s apart, so six clones
 * appear over 0.625 s and each lasts 0.5 s.
 */
using UnityEngine;

public class ActionStartEffect : MonoBehaviour {
    int cloneCount;

    public void StartAction() {
        cloneCount = 0;
        StartClone();
        for (int i = 0; i < 5; i++)
            Timer.StartTimer(gameObject, 0.125f * (i + 1), StartClone, false);
    }

    void StartClone() {
        GameObject clone = new GameObject();
        Monster monster = GetComponent<Monster>();

        tk2dSprite cloneSprite = clone.AddComponent<tk2dSprite>();
        tk2dBaseSprite originSprite = GetComponent<tk2dBaseSprite>();
        cloneSprite.SetSprite(originSprite.Collection, originSprite.spriteId);
        cloneSprite.FlipX = transform.localScale.x == -1; 
        
        Color fromColor = Color.white;
        // The first three clones start opaque and later ones fainter, e.g. clone 3 starts at alpha
        // 0.8 and clone 5 at 0.4.
        if (cloneCount > 2)
            fromColor.a = 1 - (cloneCount - 2) * 0.2f;
        ColorTween.StartTween(clone, fromColor, new Color(fromColor.r, fromColor.g, fromColor.b, 0), 0.5f, ColorTween.Type.Linear);
        ScaleTween.StartTween(clone, Vector2.one, Vector2.one * 4, 0.5f, ScaleTween.Type.Linear, 0);
        // Each later clone sits 0.01 lower in z, from 0.09 down to 0.04.
        clone.transform.position = transform.position + new Vector3(0, 0, 0.09f - 0.01f * cloneCount);

        if (monster != null && monster.CenterOffset != Vector2.zero) {
            Vector2 originalSize = monster.Sprite.GetUntrimmedBounds().size;
            // Moves the clone against the monster's center offset, scaled by the sprite size and
            // by the same factor of 4 as the scale tween.
            PositionTween.StartTween(clone, clone.transform.position, clone.transform.position - new Vector3(monster.Direction * monster.CenterOffset.x * originalSize.x, monster.CenterOffset.y * originalSize.y, 0) * 4, 0.5f, PositionTween.Type.Linear);
        }

        clone.AddComponent<AutoDestroyer>().DestroyTimer = 0.5f;
        ++cloneCount;
    }

    // Use this for initialization
    void Start() {
    }

    // Update is called once per frame
    void Update() {

    }

    void DestroyClone() { Destroy(gameObject); }
}
