/*
 * Spawns a row of ground effects that travels from the caster past its target. Start fixes the
 * start point and a run-out end point. Each Update then advances a timer and spawns at most one
 * AnimElement at the next Distance step where the ground check hits a collider. The component
 * disables itself once the whole path is covered.
 */
using UnityEngine;

public class ActionAvalanche : ActionModifier
{
    public float TimeToTarget = 1;
    public float Distance = 16;
    public float AfterTargetRunOut = 80;
    public GameObject AnimElement;
    public Vector3 Offset;

    protected int spawnCounter;
    protected float timer;

    Vector3 start;
    Vector3 target;
    float totalDistance;

    void Start()
    {
        start = Action.Caster.transform.position;
        if (Action.Target is Monster)
        {
            target = ((Monster)Action.Target).transform.position;
        }
        else
        {
            MonsterList monsters = (MonsterList)Action.Target;
            // The list is walked backward and each living monster overwrites target, so the
            // lowest-index living monster wins.
            for (int i = monsters.Monsters.Count - 1; i >= 0; i--)
            {
                if (!monsters.Monsters[i].IsDead())
                {
                    target = monsters.Monsters[i].transform.position;
                }
            }
        }
        target.x += Action.Caster.Direction * AfterTargetRunOut;
        totalDistance = Mathf.Abs(start.x - target.x);
    }

    void Update()
    {
        timer += Time.deltaTime;
        // Travelled distance grows linearly with time. With TimeToTarget 1 and totalDistance 96,
        // timer 0.25 gives 24, which is 1.5 steps of 16.
        float distance = timer / TimeToTarget * totalDistance;
        if (distance / Distance >= spawnCounter)
        {
            Vector3 hitPosition = start;
            hitPosition += Vector3.right * Action.Caster.Direction * spawnCounter * Distance;
            RaycastHit2D hit = Utils.CheckForGround(hitPosition, 32f - Action.Caster.Sprite.GetUntrimmedBounds().size.y / 2, 64f);
            if (hit.collider != null)
            {
                Vector3 spawnOffset = (Vector3)hit.point;

                spawnOffset += Offset;
                spawnOffset.z -= spawnCounter * 0.001f;
                global::AnimElement.PlayAnimElement(AnimElement, spawnOffset, false);
            }
            spawnCounter++;
        }
        if (distance > totalDistance)
        {
            enabled = false;
        }
    }
}
