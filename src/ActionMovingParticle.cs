/*
 * Moves spawned particle objects from the target or a caster point, plus MoveFromOffset, to the
 * target point over moveDuration, optionally eased or arched. All particles share one timer.
 * Movement ends once that timer passes moveDuration, and afterwards particles stay pinned to their
 * targets.
 */
using UnityEngine;

public class ActionMovingParticle : ActionParticle
{
    public float moveDuration;
    public float moveCurve;
    public bool moveFromCaster;
    public bool moveAccelerated;
    public Vector3 MoveFromOffset;

    public EOrientation CasterOrientation;

    protected bool isMoving;

    protected override void Start()
    {
        if (FlipDependingOnEnemies)
        {
            // This mirroring depends on combat direction alone, before the base Start applies its
            // own flip to Offset.
            if (GameController.Instance.Combat.Direction == -1)
            {
                MoveFromOffset = new Vector3(-MoveFromOffset.x, MoveFromOffset.y, MoveFromOffset.z);
            }
        }

        base.Start();
    }

    protected override void Update()
    {
        base.Update();
        if (isMoving)
        {
            for (int i = 0; i < particleGOs.Count; i++)
            {
                GameObject go = particleGOs[i];
                UpdatePosition(go);
                if (timer > moveDuration)
                {
                    isMoving = false;
                }
            }
        }
    }

    protected override void PlayParticleEffect()
    {
        if (moveDuration > 0)
        {
            isMoving = true;
        }
        base.PlayParticleEffect();
    }

    protected override void UpdatePosition(GameObject particleGO)
    {
        Vector3 newPos;
        if (isMoving)
        {
            // timer is reset when a delayed effect starts, so progress is measured from the spawn.
            float normalizedProgress = Mathf.Clamp01(timer / moveDuration);
            float ret = normalizedProgress;
            if (moveAccelerated)
            {
                // Squaring gives an accelerating start: halfway in time covers a quarter of the
                // distance.
                normalizedProgress = normalizedProgress * normalizedProgress;
            }

            Vector3 startPos = (!moveFromCaster) ? GetTargetPosition(particleGO) : GetCasterPosition();
            startPos += MoveFromOffset;
            Vector3 endPos = GetTargetPosition(particleGO) + Offset;
            newPos = Vector3.Lerp(startPos, endPos, normalizedProgress);
            if (moveCurve != 0)
            {
                // The arc peaks at moveCurve halfway through and is 0 at the start and end.
                newPos.y += moveCurve * (1 - Mathf.Pow(ret * 2 - 1, 2));
            }
        }
        else
        {
            newPos = GetTargetPosition(particleGO) + Offset;
        }

        particleGO.transform.position = newPos;
    }

    protected Vector3 GetCasterPosition()
    {
        return Utils.GetOrientationPosition(action.Caster, CasterOrientation);
    }
}
