/*
 * A unique item whose icon name and description are set in the editor and whose tooltip is the
 * localized description.
 */
using UnityEngine;

public class UniqueItem : BaseItem
{
    public string Icon;
    public EUniqueItemId ItemID;

    /// <summary>
    /// Shows the description as a text box of 2 to 5 lines in the editor.
    /// </summary>
    [TextArea(2, 5)]
    public string Description;

    public override string GetIcon()
    {
        return Icon;
    }

    public override string GetItemType()
    {
        return Utils.LOCA("Unique", ELoca.UI);
    }

    public override string GetTooltip(int variation)
    {
        return Utils.LocalizeString(Description);
    }
}
