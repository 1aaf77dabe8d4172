/*
 * Throws each target upward by Strength units and lets it fall back, with later targets starting
 * later. All shares of the motion are fractions of Duration.
 */
using UnityEngine;

public class ActionKnockUp : ActionModifier
{
    public float Delay;
    public float Strength = 20f;
    public float Duration = 1f;
    public float PerEnemyDelay = 0.2f;

    private int counter;

    private void LaunchMonster(Monster monster)
    {
        // The rise takes 0.3·Duration after Delay plus the per-target stagger. The queued fall
        // takes 0.5·Duration and is given 0.2·Duration as its last argument. With Duration 1 the
        // parts are 0.3, 0.2 and 0.5 s.
        PositionTween.StartTween(monster.gameObject, monster.transform.position, monster.transform.position + Vector3.up * Strength, Duration * 0.3f, PositionTween.Type.Decelerated, Delay + counter * PerEnemyDelay);
        PositionTween.QueueTween(monster.gameObject, monster.transform.position + Vector3.up * Strength, monster.transform.position, Duration * 0.5f, PositionTween.Type.Accelerated, Duration * 0.2f);
        // counter follows the order in which targets are launched, so the stagger counts living
        // targets only.
        counter++;
    }

    // Use this for initialization
    private void Start()
    {

        ExecuteOnTargets(LaunchMonster);
    }

    // Update is called once per frame
    private void Update()
    {
    }
}
