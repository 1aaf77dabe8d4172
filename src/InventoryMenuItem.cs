/*
 * A menu entry bound to one InventoryItem, showing its icon, name and "*quantity". Passing null
 * hides the icon and the name.
 */
using UnityEngine;

public class InventoryMenuItem : MenuListItem
{

	public InventoryItem Item { get; protected set; }

	public void SetItem(InventoryItem item)
	{
		Item = item;
		if (item != null)
		{
			icon.SetSprite(item.Item.GetIcon());
			text.text = item.Item.GetName();
			infoText.text = "*" + item.Quantity;
		}
		text.gameObject.SetActive(item != null);
		icon.gameObject.SetActive(item != null);
	}
    /// <summary>
    /// Takes the parent's x with this entry's own y and z, so every entry targets the same
    /// horizontal position.
    /// </summary>
    public override UnityEngine.Vector3 GetTargetPosition()
    {
        var pos = transform.position;
        pos.x = transform.parent.transform.position.x;
        return pos;
    }
}
