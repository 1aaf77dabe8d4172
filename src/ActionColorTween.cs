/*
 * Starts a colour tween once, after a serialized delay, on the single target or on each living
 * monster of a target list. Start handles a zero delay at once, Update counts the delay down, and
 * didStart prevents a second start.
 */
using UnityEngine;

public class ActionColorTween : ActionModifier
{
    [SerializeField]
    private float delay = 0;
    [SerializeField]
    private Color startColor = Color.gray;
    [SerializeField]
    private Color endColor = Color.white;
    [SerializeField]
    private ColorTween.Type type = ColorTween.Type.PulseOnce;
    [SerializeField]
    private float duration = 1f;

    private bool didStart;

    void Start()
    {
        if(delay == 0)
        {
            StartTween();
        }
    }

    void Update()
    {
        // delay keeps falling after the tween has started, so only didStart stops it from starting
        // again.
        delay -= Time.deltaTime;
        if(delay <= 0 && !didStart)
        {
            StartTween();
        }
    }

    private void StartTween()
    {
        if (Action.Target is Monster)
        {
            ColorTween.StartTween(((Monster)Action.Target).gameObject, startColor, endColor, duration, type);
        }
        else
        {
            MonsterList monsters = (MonsterList)Action.Target;

            foreach (Monster m in monsters.Monsters)
            {
                if (!m.IsDead())
                {
                    ColorTween.StartTween(m.gameObject, startColor, endColor, duration, type);
                }
            }
        }

        didStart = true;
    }
}
