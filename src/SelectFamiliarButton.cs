using UnityEngine;

/// <summary>
/// One familiar to choose from in the intro: its menu entry, the monster prefab it grants and the
/// sprite shown for it. SelectionView leaves this entry's colours alone.
/// </summary>
public class SelectFamiliarButton : MonoBehaviour
{
	public MenuListItem MenuItem;
	public GameObject FamiliarPrefab;
	public GameObject FamiliarSprite;
}
