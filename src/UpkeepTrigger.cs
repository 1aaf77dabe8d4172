/*
 * Wraps a per-monster callback behind an overridable Execute. The base class does nothing; the
 * subclass invokes the delegate it was built with.
 */
using UnityEngine;

public class AbstractUpkeepTrigger
{
    public virtual void Execute(Monster monster)
    {

    }
}

public class UpkeepTrigger : AbstractUpkeepTrigger
{
    public delegate void UpkeepTriggerFunction(Monster monster);

    UpkeepTriggerFunction function;


    public UpkeepTrigger(UpkeepTriggerFunction function)
    {
        this.function = function;
    }

    public override void Execute(Monster monster)
    {
        function.Invoke(monster);
    }
}
