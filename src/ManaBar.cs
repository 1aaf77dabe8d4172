/*
 * Draws a monster's mana as four horizontally scaled sprites. The main and dispensable bars show
 * mana after a previewed cost, and the pulsing preview bars show current mana. Mana above the
 * maximum spills into the dispensable pair, which fills completely at twice the maximum.
 * SetMonster must run first because UpdateMana reads Monster.
 */
using UnityEngine;
using RewiredConsts;

public class ManaBar : MonoBehaviour 
{    
    [SerializeField]
    private tk2dSlicedSprite Mana;
    [SerializeField]
    private tk2dSlicedSprite Preview;
    [SerializeField]
    private tk2dSlicedSprite DispensableMana;
    [SerializeField]
    private tk2dSlicedSprite DispensablePreview;
    [SerializeField]
    private tk2dTextMesh Text;

    void Start() 
    {            
    }

    public void SetMonster(Monster monster) 
    {
        Monster = monster;

        UpdateMana(null);

        // The preview bars pulse endlessly between two colours over 0.75 seconds, which sets them
        // apart from the bars drawn over them.
        ColorTween.StartTween(Preview.gameObject, new Color(0.2f, 0.25f, 0.5f), new Color(0.5f, 0.4f, 0.2f), 0.75f, ColorTween.Type.PulseEndless);
        ColorTween.StartTween(DispensablePreview.gameObject, new Color(0.2f, 0.25f, 0.5f), new Color(0.5f, 0.4f, 0.2f), 0.75f, ColorTween.Type.PulseEndless);
    }

    public void SetSelected(bool isSelected)
    {
        if (isSelected)
        {
            Text.color = Color.gray;
            Mana.color = new Color(0.125f, 0.19f, 0.5f);
        }
        else
        {
            Text.color = new Color(0.125f, 0.125f, 0.125f);
            Mana.color = new Color(0.0625f, 0.125f, 0.3f);
        }
    }

    public void UpdateMana(BaseAction previewAction)
    {
        float currentManaValue = Monster.CurrentMana / (float)Monster.MaxMana;
        // Example: 150 mana with a maximum of 100 gives 1.5 - 1 = 0.5 of the dispensable bar.
        float dispensableMana = Mathf.Clamp(Monster.CurrentMana / (float)Monster.MaxMana-1, 0, 1);
        float manaValue = currentManaValue;
        if (previewAction != null)
            manaValue = (Monster.CurrentMana - previewAction.GetManaCost(Monster)) / (float)Monster.MaxMana;

        ScaleBar(Mathf.Clamp(manaValue, 0, 1), Mana);
        ScaleBar(Mathf.Clamp(manaValue-1, 0, 1), DispensableMana);

        ScaleBar(Mathf.Clamp(currentManaValue, 0, 1), Preview);
        ScaleBar(dispensableMana, DispensablePreview);

        Text.text = Monster.CurrentMana.ToString();
    }

    private void ScaleBar(float percent, tk2dSlicedSprite bar)
    {
        Vector3 scale = bar.scale;
        scale.x = percent;

        if (percent > 0)
        {
            // A nonzero fill narrower than one unit of Mana's width is raised to one unit, and a
            // fill of 0 stays hidden. Example: width 200 turns 0.002 into 0.005.
            if (percent < 1f / Mana.dimensions.x)
                scale.x = 1f / Mana.dimensions.x;
        }

        bar.scale = scale;
    }
    
    public Monster Monster { get; protected set; }
}
