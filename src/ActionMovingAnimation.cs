/*
 * Moves each spawned animation object from the target or caster, plus MoveFromOffset, to its
 * target point, optionally along an arc. Each copy starts moveDelay plus MultipleEnemiesDelay per
 * index later than the one before. Update repositions all copies every frame until the last one
 * should have arrived. CheckAnimationDeath keeps looping clips visible while movement lasts.
 */
using UnityEngine;

public class ActionMovingAnimation : ActionAnimation
{
    public float moveDelay;
    public float moveDuration;
    public float moveCurve;
    public bool moveFromCaster;
    public Vector3 MoveFromOffset = new Vector3(0, 0, -1);

    protected bool isMoving;
    public EMovementType MovementType;

    protected override void Start()
    {
        if (IsFlippedHorizontally())
        {
            // The start offset is mirrored before the base Start runs, so the first positioning
            // already uses the flipped side.
            MoveFromOffset = new Vector3(-MoveFromOffset.x, MoveFromOffset.y, MoveFromOffset.z);
        }

        base.Start();
    }

    protected override void Update()
    {
        base.Update();
        if (isMoving)
        {
            for (int i = 0; i < GOs.Count; i++)
            {
                GameObject go = GOs[i];
                UpdatePosition(go);
                // Example: moveDuration 0.5, three targets with 0.1 delay and moveDelay 0.2 stop
                // movement after 0.9 s.
                float timeNeeded = moveDuration + (targetCount - 1) * MultipleEnemiesDelay + moveDelay;
                if (timer > timeNeeded)
                {
                    isMoving = false;
                }
            }
        }
    }

    protected override void CheckAnimationDeath()
    {
        for (int i = GOs.Count - 1; i >= 0; i--)
        {
            tk2dSpriteAnimator sa = GOs[i].GetComponent<tk2dSpriteAnimator>();
            // Walks backward and hides copies whose clip ended, or whose looping clip has nothing
            // left to move.
            if (!sa.Playing || (sa.CurrentClip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Loop && !isMoving))
            {
                GOs[i].SetActive(false);
            }
        }
    }

    protected override void PlayAnimation(Monster monster)
    {
        if (moveDuration > 0)
        {
            isMoving = true;
        }
        base.PlayAnimation(monster);
    }

    protected override void UpdatePosition(GameObject go)
    {
        Vector3 newPos;
        if (isMoving)
        {
            // Copy at index 2 with MultipleEnemiesDelay 0.1 and moveDelay 0.2 begins moving once
            // timer passes 0.4. Before that, the clamp holds it at the start.
            float curMoveDuration = timer - GOs.IndexOf(go) * MultipleEnemiesDelay - moveDelay;
            float normalizedProgress = (Mathf.Clamp01(curMoveDuration / moveDuration));
            float ret = normalizedProgress;
            normalizedProgress = Utils.InterpolateMovement(normalizedProgress, MovementType);


            Vector3 startPos = (!moveFromCaster) ? GetTargetPosition(go) : action.Caster.transform.position;
            startPos += MoveFromOffset;
            Vector3 endPos = GetTargetPosition(go) + Offset;
            newPos = Vector3.Lerp(startPos, endPos, normalizedProgress);
            if (moveCurve != 0)
            {
                // The arc uses the raw, un-eased progress. It is 0 at both ends and adds the full
                // moveCurve at the halfway point.
                newPos.y += moveCurve * (1 - Mathf.Pow(ret * 2 - 1, 2));
            }
        }
        else
        {
            newPos = GetTargetPosition(go) + Offset;
        }

        go.transform.position = newPos;
    }
}
