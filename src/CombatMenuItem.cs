/*
 * Decorates one combat menu entry with icons for its action: a level marker when the action shown
 * is not the highest castable one, and type and element icons for damaging actions, placed just
 * right of the item's text. Update bobs the level marker between the resting position saved in
 * Awake and one unit above it.
 */
using UnityEngine;

public class CombatMenuItem : MonoBehaviour
{

	public tk2dSprite LevelIcon = null;
	public tk2dSprite ElementIcon = null;

	public tk2dSprite TypeIcon = null;
	public tk2dSprite TypeDownArrow = null;

	protected Vector3 originalPosition = Vector3.zero;

    public void SetAction(BaseAction action, bool isHighestCastable)
    {
		LevelIcon.gameObject.SetActive(!isHighestCastable);
		ActionDamage damage = action.GetComponent<ActionDamage>();
		if (damage != null)
		{
			var menuItem = GetComponent<MenuListItem>();
			ElementIcon.gameObject.SetActive(damage.Element != EElement.Neutral);
			if (damage.Element != EElement.Neutral)
				ElementIcon.SetSprite(GameDefines.GetElementIconString(damage.Element));

			TypeIcon.gameObject.SetActive(true);
			TypeIcon.SetSprite(damage.Type == EDamageType.Physical ? "ElementPhysical" : "ElementMagical");

			// place the icons correctly
			menuItem.Text.GetComponent<TextFontAdjuster>().UpdateFont();
			// Both icons are placed from the text's position plus its estimated rendered width,
			// the type icon 6 units past that point and the element icon 15 units past it.
			TypeIcon.transform.localPosition = menuItem.Text.transform.localPosition + Vector3.right * (menuItem.Text.GetEstimatedMeshBoundsForString(menuItem.Text.text).size.x + 6);
			ElementIcon.transform.localPosition = menuItem.Text.transform.localPosition + Vector3.right * (menuItem.Text.GetEstimatedMeshBoundsForString(menuItem.Text.text).size.x + 15);

			// For shield bursts the down arrow shows only when the current monster's shield is
			// zero; for other damage it shows when GetTypeStatRelativeToOpposite for this damage
			// type returns less than 0.7.
			if (damage.GetComponent<ActionShieldBurst>() != null)
				TypeDownArrow.gameObject.SetActive(CombatController.Instance.CurrentMonster.Shield == 0); // hide for shield bursts with full shield defense
			else
				TypeDownArrow.gameObject.SetActive(CombatController.Instance.CurrentMonster.GetTypeStatRelativeToOpposite(damage.Type) < 0.7f);
		}
		else
		{
			ElementIcon.gameObject.SetActive(false);
			TypeIcon.gameObject.SetActive(false);
		}
	}

	protected void Update()
	{
		// Time.time * 4, truncated and taken mod 2, flips between 0 and 1 every quarter second; at
		// 1.3 s, 5 % 2 = 1 raises the icon one unit.
		int frame = (int)(Time.time * 4) % 2;
		LevelIcon.transform.localPosition = originalPosition + Vector3.up * frame;
	}

    protected void Awake()
    {
		originalPosition = LevelIcon.transform.localPosition;
	}

}
