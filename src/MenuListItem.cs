using UnityEngine;

/// <summary>
/// One entry of a MenuList: shows a displayable (name, icon, info texts) or a plain text, and
/// keeps the selectable, selected, disabled, locked and expanded states the list drives.
/// </summary>
public class MenuListItem : MonoBehaviour, ISelectionViewSelectable
{
	public tk2dTextMesh Text;
	public tk2dTextMesh InfoText;
	public tk2dTextMesh IconInfoText;
	public GameObject IconGO;
	public tk2dSlicedSprite Background;
	public tk2dBaseSprite boundingSprite;

	public Vector2 ExpandedItemSize = new Vector2(100, 18);
	public Vector2 ShrinkedItemSize = new Vector2(18, 18);
	public Vector3 ArrowOffset;

	// An empty item stays visible and selectable, e.g. an empty equipment slot.
	public bool DisplayWhenEmpty;

	public Color NormalColor = Color.gray;
	public Color DimmedColor = new Color(0.25f, 0.25f, 0.25f, 1f);

	protected bool textHidden;
	protected bool infoTextHidden;
	protected bool hasTextOrigin;
	protected float textOriginX;

	public IMenuListDisplayable Displayable { get; protected set; }

	// Items placed in the scene start selectable; pooled items are emptied by the list first.
	public bool IsSelectable { get; set; } = true;

	public bool IsSelected { get; set; }

	public bool IsDisabled { get; protected set; }

	public bool IsLocked { get; protected set; }

	public bool IsExpanded { get; protected set; } = true;

	protected tk2dTextMesh text
	{
		get { return Text; }
	}

	protected tk2dTextMesh infoText
	{
		get { return InfoText; }
	}

	protected tk2dSprite icon
	{
		get { return IconGO != null ? IconGO.GetComponent<tk2dSprite>() : null; }
	}

	/// <summary>
	/// Null empties the item: it is hidden and skipped by the list unless DisplayWhenEmpty is set.
	/// </summary>
	public void SetDisplayable(IMenuListDisplayable displayable)
	{
		Displayable = displayable;
		IsSelectable = displayable != null || DisplayWhenEmpty;
		gameObject.SetActive(IsSelectable);

		if (displayable == null)
		{
			SetTextContent(Text, string.Empty, ref textHidden);
			SetTextContent(InfoText, string.Empty, ref infoTextHidden);
			SetTextContent(IconInfoText, string.Empty);
			SetIcon(null);
			return;
		}

		SetTextContent(Text, displayable.GetName(), ref textHidden);
		SetTextContent(InfoText, displayable.GetInfoText(), ref infoTextHidden);
		SetTextContent(IconInfoText, displayable.GetIconInfo());
		SetIcon(displayable.GetIcon());
	}

	/// <summary>
	/// Makes a plain, selectable text entry without displayable or icon.
	/// </summary>
	public void SetText(string text)
	{
		Displayable = null;
		IsSelectable = true;
		gameObject.SetActive(true);

		SetTextContent(Text, text, ref textHidden);
		SetTextContent(InfoText, string.Empty, ref infoTextHidden);
		SetTextContent(IconInfoText, string.Empty);
		if (IconGO != null)
		{
			IconGO.SetActive(false);
		}
	}

	/// <summary>
	/// Centred anchors centre the text on the item; the others put it back where it was placed.
	/// </summary>
	public void SetTextAnchor(TextAnchor anchor)
	{
		if (Text == null)
		{
			return;
		}
		if (!hasTextOrigin)
		{
			textOriginX = Text.transform.localPosition.x;
			hasTextOrigin = true;
		}
		Text.anchor = anchor;
		bool centered = anchor == TextAnchor.UpperCenter || anchor == TextAnchor.MiddleCenter || anchor == TextAnchor.LowerCenter;
		Text.transform.localPosition = Utils.VectorChangeX(Text.transform.localPosition, centered ? 0f : textOriginX);
	}

	public void SetDisabled(bool disabled)
	{
		IsDisabled = disabled;
		UpdateColor();
	}

	/// <summary>
	/// A locked list dims all of its items except the current one.
	/// </summary>
	public void SetLocked(bool locked)
	{
		IsLocked = locked;
		UpdateColor();
	}

	/// <summary>
	/// Items of a shrunk column only show their icon; the texts come back as they were on
	/// expanding.
	/// </summary>
	public void SetExpanded(bool expanded, bool animate)
	{
		if (expanded == IsExpanded)
		{
			return;
		}
		IsExpanded = expanded;
		ApplyTextVisibility(Text, textHidden);
		ApplyTextVisibility(InfoText, infoTextHidden);
	}

	public tk2dBaseSprite GetBoundingSprite()
	{
		if (boundingSprite != null)
		{
			return boundingSprite;
		}
		if (Background != null)
		{
			return Background;
		}
		return GetComponentInChildren<tk2dBaseSprite>();
	}

	public virtual Vector3 GetTargetPosition()
	{
		return GetBoundingSprite().transform.position;
	}

	public virtual Vector3 GetArrowOffset()
	{
		return ArrowOffset;
	}

	protected void SetTextContent(tk2dTextMesh mesh, string content, ref bool hidden)
	{
		if (mesh == null)
		{
			return;
		}
		mesh.text = content;
		hidden = string.IsNullOrEmpty(content);
		ApplyTextVisibility(mesh, hidden);
	}

	protected void SetTextContent(tk2dTextMesh mesh, string content)
	{
		if (mesh == null)
		{
			return;
		}
		mesh.text = content;
		mesh.gameObject.SetActive(!string.IsNullOrEmpty(content));
	}

	protected void ApplyTextVisibility(tk2dTextMesh mesh, bool hidden)
	{
		if (mesh != null)
		{
			mesh.gameObject.SetActive(!hidden && IsExpanded);
		}
	}

	protected void SetIcon(string iconName)
	{
		if (IconGO == null)
		{
			return;
		}
		tk2dSprite iconSprite = icon;
		if (iconName == null || iconSprite == null)
		{
			// An icon object without a sprite (e.g. a monster portrait) is left to the caller to
			// fill.
			IconGO.SetActive(iconName != null);
			return;
		}
		IconGO.SetActive(iconName != string.Empty);
		if (iconName != string.Empty)
		{
			iconSprite.SetSprite(iconName);
		}
	}

	protected void UpdateColor()
	{
		Color color = IsDisabled || IsLocked ? DimmedColor : NormalColor;
		ApplyColor(Text, color);
		ApplyColor(InfoText, color);
		ApplyColor(IconInfoText, color);
		if (icon != null)
		{
			icon.color = color;
			// The overwriter keeps the selection glow from resetting the colour just set.
			ColorTweenOverwriter.Add(icon.gameObject);
		}
	}

	protected void ApplyColor(tk2dTextMesh mesh, Color color)
	{
		if (mesh != null)
		{
			mesh.color = color;
			ColorTweenOverwriter.Add(mesh.gameObject);
		}
	}
}
