/*
 * After Delay seconds, calls Revive once on the targets given by ExecuteOnTargets. wasExecuted
 * blocks any repeat while the timer keeps running.
 */
using UnityEngine;

public class ActionRevive : ActionModifier
{
    public float Delay;
    private float dTimeAcc;
    private bool wasExecuted;

    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
        dTimeAcc += Time.deltaTime;

        if (dTimeAcc >= Delay && wasExecuted == false)
        {
            ExecuteOnTargets(ReviveMonster);
            wasExecuted = true;
        }
    }

    private void ReviveMonster(Monster monster)
    {
        monster.Revive();
    }

    public string GetTooltip(BaseAction action)
    {
        // Single or dead-ally targeting gets the single-target wording; every other type says all
        // allies.
        if (action.TargetType == ETargetType.SingleAlly || action.TargetType == ETargetType.DeadAlly)
        {
            return Utils.LOCA("Revives target", ELoca.UI) + "\n";
        }
        return Utils.LOCA("Revives all allies", ELoca.UI) + "\n";
    }
}
