/*
 * Spawns a particle prefab per living target, or once for the action, after an optional delay.
 * Living targets after the first are staggered by MultipleEnemiesDelay. Each particle is placed at
 * its target's orientation point plus Offset, mirrored when the caster's side calls for it.
 * Particles are matched to targets by their order in particleGOs.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActionParticle : ActionModifier
{
    public Vector3 Offset;
    public EOrientation Orientation;
    public Vector3 Rotation;
    public GameObject ParticleEffect;
    public float Delay;
    public bool FlipDependingOnEnemies;
    public float MultipleEnemiesDelay;
    public bool TriggerOnEverySingleTarget = true;

    protected List<GameObject> particleGOs = new List<GameObject>();
    protected int targetCount = 1;
    protected float timer;

    /// <summary>
    /// Flipped when combat direction is -1 for a player caster, or anything else for an enemy
    /// caster.
    /// </summary>
    protected bool IsFlippedHorizontally()
    {
        if (FlipDependingOnEnemies)
        {
            bool directionRight = GameController.Instance.Combat.Direction == -1;
            if (!Action.Caster.BelongsToPlayer)
            {                
                directionRight = !directionRight;
            }
            return directionRight;
        }
        return false;
    }

    protected virtual void Start()
    {
        if (IsFlippedHorizontally())
        {
            Offset = new Vector3(-Offset.x, Offset.y, Offset.z);
        }


        if (Delay == 0)
        {
            PlayParticleEffects();
        }
    }

    protected virtual void Update()
    {
        timer += Time.deltaTime;
        // Setting Delay to 0 makes the delayed start fire once. Resetting timer makes subclass
        // movement count from the spawn.
        if (Delay != 0 && timer >= Delay)
        {
            Delay = 0;
            PlayParticleEffects();
            timer = 0;
        }

    }

    protected void PlayParticleEffects()
    {
        if (!(action.Target is Monster) && TriggerOnEverySingleTarget)
        {
            MonsterList monsterList = (MonsterList)action.Target;
            targetCount = 0;
            for (int i = 0; i < monsterList.Monsters.Count; i++)
            {
                if (!monsterList.Monsters[i].IsDead())
                {
                    // For [dead, alive, alive] with 0.1 delay, index 1 gets a zero-second timer
                    // and index 2 a 0.1 s one, since targetCount counts living targets only.
                    if (i == 0 || MultipleEnemiesDelay == 0)
                    {
                        PlayParticleEffect();
                    }
                    else
                    {
                        Timer.StartTimer(gameObject, MultipleEnemiesDelay * targetCount, PlayParticleEffect);
                    }
                    targetCount++;
                }
            }
        }
        else
        {
            PlayParticleEffect();
        }
    }

    protected virtual void PlayParticleEffect()
    {
        GameObject go = Instantiate(ParticleEffect);
        go.transform.Rotate(Rotation);
        if (IsFlippedHorizontally())
        {
            go.transform.Rotate(new Vector3(0, 180, 0));
        }
        go.AddComponent<ParticleAutoDestroyer>();
        // The object joins particleGOs before positioning, because GetTargetPosition finds its
        // target by the object's index there.
        particleGOs.Add(go);
        UpdatePosition(go);

        ParticleActionModifier pto = go.GetComponent<ParticleActionModifier>();
        if (pto != null)
        {
            pto.Target = GetTargetPosition(go);
            pto.Initiator = action.Caster;
        }
    }

    protected virtual void UpdatePosition(GameObject particleGO)
    {
        particleGO.transform.position = GetTargetPosition(particleGO) + Offset;
    }

    protected Vector3 GetTargetPosition(GameObject particleGO)
    {
        if (action.Target is Monster)
        {
            Monster monster = (Monster)action.Target;
            return Utils.GetOrientationPosition(monster, Orientation);
        }
        else if (TriggerOnEverySingleTarget)
        {
            MonsterList monsterList = (MonsterList)action.Target;
            // Maps particle index n to the n-th living monster by skipping dead entries. For
            // [alive, dead, alive], particle 1 lands on list index 2. This holds as long as deaths
            // do not change between spawns.
            int index = particleGOs.IndexOf(particleGO);
            int deadCount = 0;
            for (int i = 0; i <= index + deadCount; i++)
            {
                if (monsterList.Monsters[i].IsDead())
                {
                    deadCount++;
                }
            }
            Monster monster = monsterList.Monsters[index + deadCount];
            return Utils.GetOrientationPosition(monster, Orientation);
        }
        else
        {
            MonsterList monsterList = (MonsterList)action.Target;
            Vector3 midPos = Vector3.zero;

            int index = 0;
            foreach(Monster monster in monsterList.Monsters)
            {
                if (!monster.IsDead())
                {
                    midPos += Utils.GetOrientationPosition(monster, Orientation);
                    index++;
                }
            }
            // Without per-target particles, a single effect sits at the average point of all
            // living targets.
            midPos /= index;

            return midPos;
        }
    }
}
