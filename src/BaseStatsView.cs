/*
 * Fills five stat bar icons from a monster and can highlight the last bonus bar of one stat.
 * DisplayBaseStats must run first so that each icon's BonusCount holds the value HighlightLastStat
 * indexes with. GetStatIcon maps the stat enum to its icon for both paths.
 */
using UnityEngine;

public class BaseStatsView : MonoBehaviour {
    public BaseStatIcon IconAttack;
    public BaseStatIcon IconMagic;
    public BaseStatIcon IconDefense;
    public BaseStatIcon IconHealth;
    public BaseStatIcon IconMana;

    public void DisplayBaseStats(Monster monster) {
        if (monster != null) {
            MonsterBaseStats shifts = monster.GetShiftStats();
            // The bonus bound is the calculated stat minus the shift's share, so the bars after it
            // are exactly the shift contribution. For example, base 3, calculated 6 and shift 1
            // give 3 gray, 2 bonus and 1 shift bar.
            IconAttack.SetBars(monster.BaseStats.attack, monster.CalculatedBaseStats.attack - shifts.attack, monster.CalculatedBaseStats.attack, monster.Shift);
            IconMagic.SetBars(monster.BaseStats.magic, monster.CalculatedBaseStats.magic - shifts.magic, monster.CalculatedBaseStats.magic, monster.Shift);
            IconDefense.SetBars(monster.BaseStats.defense, monster.CalculatedBaseStats.defense - shifts.defense, monster.CalculatedBaseStats.defense, monster.Shift);
            IconHealth.SetBars(monster.BaseStats.health, monster.CalculatedBaseStats.health - shifts.health, monster.CalculatedBaseStats.health, monster.Shift);
            IconMana.SetBars(monster.BaseStats.mana, monster.CalculatedBaseStats.mana - shifts.mana, monster.CalculatedBaseStats.mana, monster.Shift);
        } else {
            IconAttack.SetBars(0, 0, 0, EShift.Normal);
            IconMagic.SetBars(0, 0, 0, EShift.Normal);
            IconDefense.SetBars(0, 0, 0, EShift.Normal);
            IconHealth.SetBars(0, 0, 0, EShift.Normal);
            IconMana.SetBars(0, 0, 0, EShift.Normal);
        }
    }

    public void HighlightLastStat(EStat stat) {
        // Index BonusCount - 1 is the last bar before the shift-colored ones.
        tk2dTiledSprite bar = GetStatIcon(stat).Bars[GetStatIcon(stat).BonusCount - 1];
        // The bar shrinks from 25 times its size to normal while fading from transparent to its
        // own color, both over half a second.
        ScaleTween.StartTween(bar.gameObject, Vector2.one * 25, Vector2.one, 0.5f, ScaleTween.Type.Accelerated);
        Color c1 = bar.color;
        Color c2 = c1;
        c2.a = 0;
        ColorTween.StartTween(bar.gameObject, c2, c1, 0.5f, ColorTween.Type.Accelerate, 0, false);
    }

    public BaseStatIcon GetStatIcon(EStat stat) {
        switch (stat) {
            case EStat.Attack: return IconAttack;
            case EStat.Magic: return IconMagic;
            case EStat.Defense: return IconDefense;
            case EStat.Health: return IconHealth;
            case EStat.Mana: return IconMana;
            // Unlisted stat values fall back to the attack icon.
            default: return IconAttack;
        }
    }

    void Start () {
		
	}
	
	void Update () {
		
	}
}
