/// <summary>
/// Adds a mana modifier of ManaIncrease (0.1 by default) only to actions that have an ActionDamage
/// component. On each stat calculation it multiplies damageMultiplicator by 1 + DamageIncrease,
/// which is 1.15 by default.
/// </summary>
public class PassiveOvercast : PassiveSkill
{
    public float DamageIncrease = 0.15f;
    public float ManaIncrease = 0.1f;

    public override float GetManaModifier(BaseAction action)
    {
        var actionDamage = action.GetComponent<ActionDamage>();
        if (actionDamage != null) return ManaIncrease;
        return 0f;
    }

    public override void OnCalculateStats(Monster monster)
    {
        var stats = monster.CurrentStats;
        stats.damageMultiplicator *= 1f + DamageIncrease;
        monster.CurrentStats = stats;
    }
}
