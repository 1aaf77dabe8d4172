/*
 * Spawns AnimElement prefab instances for an action once a delay has passed. It places either one
 * element at a single monster or at the averaged position of living targets, or hands
 * PlayAnimElement to ExecuteOnTargets. Start mirrors the horizontal Offset when the caster's side
 * and the combat direction call for it. Update counts time up to Delay and then calls
 * PlayAnimElements once. Each spawned element is positioned, flipped, given overrides, rotated,
 * tinted and recorded in GOs, and subclasses override GetTargetPosition and PlayAnimElement to
 * change the reference point.
 */
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Plays an animation
/// IMPORTANT: <see cref="Action"/> component must not be loaded after this action, since it overrides the <see cref="Start"/> function.
/// </summary>
public class ActionAnimElement : ActionModifier
{
    public GameObject AnimElement;
    public Vector3 Offset = new Vector3(0, 0, 0);
    public Color Color = Color.gray;
    public float Rotation;
    public EOrientation Orientation;
    public float Delay;
    public bool FlipDependingOnEnemies = true;
    public bool FlipHorizontally;
    public bool FlipVertically;
    public bool TriggerOnEverySingleTarget = true;
    public float MultipleEnemiesDelay;
    public List<AnimElementOverride> Overrides;

    protected List<GameObject> GOs = new List<GameObject>();
    protected int targetCount = 1;
    protected float timer;
    protected bool triggeredAnimElement;

    /// <summary>
    /// Offset is mirrored here once, so every later position computed in PlayAnimElement already
    /// uses the flipped x.
    /// </summary>
    protected virtual void Start()
    {
        if (IsFlippedHorizontally())
        {
            Offset = new Vector3(-Offset.x, Offset.y, Offset.z);
        }
    }

    /// <summary>
    /// Each of the two checks toggles the result, so they act like an XOR: a combat Direction of -1
    /// flips, and a caster not belonging to the player flips. For example, an enemy caster in a
    /// reversed combat ends up unflipped, and with FlipDependingOnEnemies off the result is always
    /// false.
    /// </summary>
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

        // triggeredAnimElement keeps this from firing again after timer is reset, and zeroing
        // Delay keeps the time test met from then on.
        if (timer >= Delay && !triggeredAnimElement)
        {
            Delay = 0.0f;

            PlayAnimElements();

            timer = 0.0f;
            triggeredAnimElement = true;
        }
    }

    protected virtual void PlayAnimElements()
    {
        // targetCount is reset before spawning and rises by one in PlayAnimElement for each
        // element created.
        targetCount = 0;

        // A single Monster target, or per-target mode being off, plays one element. With a
        // MonsterList target and per-target mode off, the monster passed is null and
        // GetTargetPosition averages the living monsters.
        if (action.Target is Monster || !TriggerOnEverySingleTarget)
        {
            PlayAnimElement(action.Target as Monster);
        }
        else
        {
            ExecuteOnTargets(PlayAnimElement, MultipleEnemiesDelay);
        }
    }

    protected virtual void PlayAnimElement(Monster monster)
    {
        Vector3 targetPos = GetTargetPosition(monster) + Offset;
        // The final horizontal flip is the side-based flip XOR FlipHorizontally, so setting
        // FlipHorizontally inverts whatever IsFlippedHorizontally decides.
        AnimElement animElement = global::AnimElement.PlayAnimElement(AnimElement, targetPos, IsFlippedHorizontally() ^ FlipHorizontally, FlipVertically);
        animElement.Caster = action.Caster;
        animElement.Target = monster;
        // Overrides are applied in list order, after Caster and Target have been assigned.
        foreach (AnimElementOverride _override in Overrides)
        {
            _override.Apply(animElement);
        }
        targetCount++;

        animElement.transform.Rotate(new Vector3(0, 0, Rotation));

        // GOs keeps every spawned element, and ActionAnimElementCaster reads the last entry right
        // after calling this method.
        GOs.Add(animElement.gameObject);

        tk2dBaseSprite aSprite = animElement.gameObject.GetComponent<tk2dBaseSprite>();
        if (aSprite != null)
        {
            // The RGB channels are multiplied by twice the tint, so the default gray (0.5) leaves
            // the sprite colour unchanged and white doubles it. Alpha is multiplied without the
            // factor.
            aSprite.color = new Color(aSprite.color.r * Color.r * 2f, aSprite.color.g * Color.g * 2f, aSprite.color.b * Color.b * 2f, aSprite.color.a * Color.a);
        }
    }

    protected virtual Vector3 GetTargetPosition(Monster monster)
    {
        // play the effect on the target's position
        if (monster != null)
        {
            return Utils.GetOrientationPosition(monster, Orientation);
        }
        else
        {
            // With no single monster, the target is treated as a MonsterList and the element goes
            // to the mean transform position of its living monsters, ignoring Orientation. For
            // example, living monsters at x=2 and x=6 give x=4.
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
