/*
 * Builds tk2d sprite animation objects at run time for an action's target or targets. Playback
 * starts in Start when Delay is zero, or later from Update. Each object gets the Animation
 * prefab's library, a flip scale, a position from GetTargetPosition plus Offset, and an optional
 * alpha fade staggered by its index in GOs. Update switches objects to their "end" clip once
 * TriggerEndAnimation plus a per-index delay has passed, and it deactivates objects whose animator
 * has stopped. OnDestroy destroys every object that was created.
 */
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Plays an animation
/// IMPORTANT: <see cref="Action"/> component must not be loaded after this action, since it overrides the <see cref="Start"/> function.
/// </summary>
public class ActionAnimation : ActionModifier
{
    public GameObject Animation;
    public Vector3 Offset = new Vector3(0, 0, -1);
    public Color Color = Color.gray;
    public EOrientation Orientation;
    public float Delay;
    public bool FlipDependingOnEnemies = true;
    public bool FlipHorizontally;
    public bool FlipVertically;
    public bool TriggerOnEverySingleTarget = true;
    public float MultipleEnemiesDelay;
    public float TriggerEndAnimation;
    public float FadeInTime;
    public int FrameOffset;

    protected List<GameObject> GOs = new List<GameObject>();
    protected int targetCount = 1;
    protected float timer;

    /// <summary>
    /// Offset is mirrored before any animation is placed, because UpdatePosition adds it unchanged.
    /// </summary>
    protected virtual void Start()
    {
        if (IsFlippedHorizontally())
        {
            Offset = new Vector3(-Offset.x, Offset.y, Offset.z);
        }

        // A zero Delay starts playback at once; any other value leaves playback to Update.
        if (Delay == 0.0f)
        {
            PlayAnimations();
        }
    }

    protected bool IsFlippedHorizontally()
    {
        bool flipHorizontally = false;
        if (FlipDependingOnEnemies)
        {
            if (GameController.Instance.Combat.Direction == -1)
            {
                flipHorizontally = !flipHorizontally;
            }
            if (!Action.Caster.BelongsToPlayer)
            {
                flipHorizontally = !flipHorizontally;
            }
        }
        return flipHorizontally;
    }

    protected virtual void Update()
    {
        timer += Time.deltaTime;

        foreach (GameObject go in GOs)
        {
            // Each object switches to its end clip at its own time, TriggerEndAnimation plus its
            // index times MultipleEnemiesDelay. For example, 1.0 and 0.2 give 1.0, 1.2 and 1.4 for
            // three objects. A TriggerEndAnimation of zero turns this off, and the clip-name check
            // stops the end clip from restarting every frame.
            if (TriggerEndAnimation != 0.0f && timer > TriggerEndAnimation + GOs.IndexOf(go) * MultipleEnemiesDelay)
            {
                tk2dSpriteAnimator anim = go.GetComponent<tk2dSpriteAnimator>();
                if (anim.CurrentClip.name != "end")
                {
                    anim.Play("end");
                }
            }
        }

        // Zeroing Delay makes playback happen once, and resetting timer makes the end-clip times
        // count from playback.
        if (Delay != 0.0f && timer >= Delay)
        {
            Delay = 0.0f;

            PlayAnimations();

            timer = 0.0f;
        }

        CheckAnimationDeath();
    }

    protected virtual void CheckAnimationDeath()
    {
        // Stopped objects are only deactivated, not removed, so their indices in GOs stay the same
        // for the end timing and the position lookups.
        for (int i = GOs.Count - 1; i >= 0; i--)
        {
            tk2dSpriteAnimator anim = GOs[i].GetComponent<tk2dSpriteAnimator>();
            if (!anim.Playing)
            {
                GOs[i].SetActive(false);
            }
        }
    }

    void OnDestroy()
    {
        // The spawned objects are created without a parent, so they are destroyed here along with
        // this component.
        for (int i = GOs.Count - 1; i >= 0; i--)
        {
            Destroy(GOs[i]);
        }
    }

    protected virtual void PlayAnimations()
    {
        targetCount = 0;

        if (action.Target is Monster || !TriggerOnEverySingleTarget)
        {
            PlayAnimation(action.Target as Monster);
        }
        else
        {
            ExecuteOnTargets(PlayAnimation, MultipleEnemiesDelay);
        }
    }

    protected virtual void PlayAnimation(Monster monster)
    {
        GameObject go = new GameObject();
        tk2dSprite sprite = go.AddComponent<tk2dSprite>();
        sprite.color = Color;

        // play the animation
        tk2dSpriteAnimator anim = go.AddComponent<tk2dSpriteAnimator>();
        // Only the tk2dSpriteAnimation library is taken from the Animation prefab, and playback
        // begins at frame FrameOffset.
        anim.Library = Animation.GetComponent<tk2dSpriteAnimation>();
        anim.PlayFromFrame(FrameOffset);
        targetCount++;

        // flip animation if needed
        Vector3 anim_Flip = Vector3.one;
        if (IsFlippedHorizontally() ^ FlipHorizontally)
        {
            anim_Flip.x = -1;
        }
        if (FlipVertically)
        {
            anim_Flip.y = -1;
        }
        go.transform.localScale = anim_Flip;

        // attach the animation
        GOs.Add(go);
        // The object must already be in GOs at this point, because GetTargetPosition uses its
        // index there to pick a target.
        UpdatePosition(go);

        // fade in animation
        if (FadeInTime > 0.0f)
        {
            int index = GOs.IndexOf(go);
            // The fade from transparent to Color begins after index times MultipleEnemiesDelay,
            // matching the staggered end-clip timing.
            ColorTween.StartTween(go, GameDefines.ColorAlpha(Color, 0.0f), Color, FadeInTime, ColorTween.Type.Linear, index * MultipleEnemiesDelay);
        }
    }

    protected virtual void UpdatePosition(GameObject go)
    {
        go.transform.position = GetTargetPosition(go) + Offset;
    }

    protected virtual Vector3 GetTargetPosition(GameObject go)
    {
        // play the effect on the target's position
        if (action.Target is Monster)
        {
            Monster m = (Monster)action.Target;
            return Utils.GetOrientationPosition(m, Orientation);
        }
        else if (TriggerOnEverySingleTarget)
        {
            // Spawn order maps onto living monsters, skipping dead ones; with two dead at the
            // front, the first effect lands on index 2.
            int timerNumber = GOs.IndexOf(go);
            MonsterList mc = (MonsterList)action.Target;

            // The loop stops at the living monster whose rank among living monsters equals the
            // index, so number_of_dead counts only the dead monsters before it.
            int number_of_dead = 0;
            for (int i = 0; i < mc.Monsters.Count; i++)
            {
                if (mc.Monsters[i].IsDead())
                {
                    number_of_dead++;
                }
                else if (i - number_of_dead == timerNumber)
                {
                    break;
                }
            }

            Monster target = mc.Monsters[timerNumber + number_of_dead];
            return Utils.GetOrientationPosition(target, Orientation);
        }
        else
        {
            // Single-effect mode averages the transform positions of living monsters and ignores
            // Orientation.
            MonsterList mc = (MonsterList)action.Target;
            Vector3 aPos = Vector3.zero;
            int number_of_alive = 0;

            foreach (Monster target in mc.Monsters)
            {
                if (!target.IsDead())
                {
                    aPos += target.transform.position;
                    number_of_alive++;
                }
            }

            aPos /= number_of_alive;
            return aPos;
        }
    }
}
