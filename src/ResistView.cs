/*
 * Shows one elemental passive. A positive Modifier is displayed as a weakness, and zero or
 * negative as a resistance, each with its matching sign sprite and localized title.
 */
using UnityEngine;

public class ResistView : MonoBehaviour {

    public tk2dSprite ElementIcon;
    public tk2dSprite ResistIcon;
    public tk2dTextMesh Title;

    public void SetElement(PassiveElementModifier elementPassive)
    {
        ElementIcon.SetSprite(GameDefines.GetElementIconString(elementPassive.Element));
        ResistIcon.SetSprite(elementPassive.Modifier > 0 ? "WeaknessSign" : "ResistanceSign");
        Title.text = elementPassive.Modifier > 0 ? Utils.LOCA("Weak", ELoca.UI) : Utils.LOCA("Resist", ELoca.UI);
    }
}
