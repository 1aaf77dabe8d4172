/*
 * Tints the box by whether it is highlighted or picked, and numbers picked monsters in their pick
 * colour. SetMonster also starts an endless grey pulse on the glow border, which UpdateVisuals
 * shows only while the monster is picked.
 */
using UnityEngine;
using System.Collections.Generic;
/*
* This class represents a summary of a monsters stats in a small box. This is used for e.g. during the start combat menu. 
*/
public class MonsterSummarySmall : MonoBehaviour {

	public tk2dTextMesh Level;
	public tk2dTextMesh Name;
	public MonsterPortrait Monster;
	public GameObject Root;
	public MenuListItem MenuItem;
	public tk2dSlicedSprite Background;
	public tk2dSlicedSprite GlowBorder;
	public tk2dSlicedSprite ConfirmOverlay;
	public List<Color> SelectedMonsterColors;
	public int SelectedMonsterIndex
	{
		get;
		protected set;
	}

	public bool IsHighlighted
	{
		get;
		protected set;
	}

	protected Monster monster;

	public Monster GetMonster ()
	{
		return monster;
	}

	public void SetMonster (Monster monster)
	{
		this.monster = monster;
		// An empty slot hides Root, and UpdateVisuals still dims its background to 0.4 grey.
		Root.gameObject.SetActive(monster != null);
		if (monster != null)
		{
			Level.text = "Lvl " + monster.Level;
			Monster.SetSelected(true);
			Monster.SetMonster(monster);
		}

		ColorTween.StartTween(GlowBorder.gameObject,
		                      GameDefines.Gray,
		                      GameDefines.GrayAlpha(0.3f),
		                      0.75f,
		                      ColorTween.Type.PulseEndless,
		                      0);
	}

	public void SetHighlighted (bool isHighlighted)
	{
		IsHighlighted = isHighlighted;
		UpdateVisuals();
	}

	public void SetSelected (int index)
	{
		SelectedMonsterIndex = index;
		UpdateVisuals();
	}

	protected void UpdateVisuals ()
	{
		if (monster == null)
		{
			Background.color = new Color(0.4f, 0.4f, 0.4f);
		}
		else
		{
			// Highlighted or picked boxes use the normal grey. Other boxes darken to 0.25 for text
			// and 0.4 for the background.
			Color textColor = SelectedMonsterIndex >= 0 || IsHighlighted ? GameDefines.Gray : new Color(0.25f, 0.25f, 0.25f);
			Monster.SetSelected(SelectedMonsterIndex >= 0 || IsHighlighted);
			Level.color = textColor;
			Name.color = textColor;
			Background.color = SelectedMonsterIndex >= 0 || IsHighlighted ? GameDefines.Gray : new Color(0.4f, 0.4f, 0.4f);

			if (IsHighlighted)
			{
				Monster.UpdateAnimation(true);
			}

			GlowBorder.gameObject.SetActive((SelectedMonsterIndex >= 0));
			if (SelectedMonsterIndex >= 0)
			{
				// SelectedMonsterIndex indexes SelectedMonsterColors directly, so the list needs
				// an entry for every possible pick. Index 0 shows as "1." in that colour, followed
				// by the name.
				Name.text = GameDefines.RGBToHex(SelectedMonsterColors[SelectedMonsterIndex]) + (SelectedMonsterIndex + 1) + GameDefines.ColorCodeNormal + ". " + monster.GetName();
			}
			else
			{
				Name.text = monster.GetName();
			}
		}

	}
}
