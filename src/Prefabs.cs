/*
 * Holds the effect prefabs, damage popups, fonts and portrait sprite collection assigned in the
 * inspector, and other code reaches them through a static Instance.
 */
using UnityEngine;

// This class handles Prefabs assigned by the inspector.
// No need to sort these alphabetically I think. Just keep them organized.
public class Prefabs : MonoBehaviour
{
    public GameObject PoisonProcEffect;
    public GameObject BurnProcEffect;
    public GameObject CongealProcEffect;
    public GameObject BleedProcEffect;
    public GameObject SidekickProcEffect;
    public GameObject ShieldProc;
    public GameObject MonsterDyingEffectNormal;
    public GameObject InfinityBuffEffect;
    public GameObject ShockProcAnimElement;
    public GameObject StartCombatEffect;
    public GameObject SmokeBomb;
    public GameObject SelectionArrow;
    public GameObject DamageNormal;
    public GameObject DamageHeal;
    public GameObject DamageHealCritical;
    public GameObject DamageShield;
    public GameObject DamageMana;
    public GameObject DamageCritical;
    public tk2dFontData NormalFont;
    public tk2dFontData SmallFont;

    public tk2dSpriteCollectionData MonsterPortraitCollection;

    /// <summary>
    /// Returns the component referenced by GameController.Prefabs rather than this object, so only
    /// that assigned instance is ever read.
    /// </summary>
    public static Prefabs Instance { get { return GameController.Instance.Prefabs; } }
}
