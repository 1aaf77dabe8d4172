/*
 * A key item whose tooltip names the area of the door it opens.
 */
using UnityEngine;

public class KeyItem : BaseItem
{
    public GameObject Area;

    public override string GetIcon()
    {
        return "icon_key";
    }

    public override string GetItemType()
    {
        return Utils.LOCA("Key", ELoca.UI);
    }

    public override string GetTooltip(int variation)
    {
        // Area must carry a MapArea component, since its name is read here.
        return string.Format(Utils.LOCA("Opens a door in the {0} area", ELoca.ItemDescription), Area.GetComponent<MapArea>().GetName());
    }
}
