using UnityEngine;

/// <summary>
/// Banner with the name and icon of the action being performed; shown when the attacker has moved
/// forward and hidden when the action has finished.
/// </summary>
public class ActionTitle : MonoBehaviour
{
	public tk2dTextMesh TextName;
	public tk2dSprite Icon;
	public tk2dSlicedSprite Background;

	protected bool isVisible;

	public void Show(BaseAction action)
	{
		gameObject.SetActive(true);
		isVisible = true;
		TextName.text = action.GetFullName();
		if (Icon != null)
		{
			Icon.gameObject.SetActive(action.GetIcon() != string.Empty);
			if (action.GetIcon() != string.Empty)
			{
				Icon.SetSprite(action.GetIcon());
			}
		}
		if (Background != null)
		{
			ColorTween.StartTween(Background.gameObject, GameDefines.BlackZeroA, GameDefines.BlackAlpha(0.85f), 0.2f, ColorTween.Type.Linear, 0f);
		}
		ColorTween.StartTween(TextName.gameObject, GameDefines.GrayZeroA, GameDefines.Gray, 0.2f, ColorTween.Type.Linear, 0f);
		ScaleTween.StartTween(gameObject, new Vector2(1f, 0f), Vector2.one, 0.1f, ScaleTween.Type.Linear, 0f);
	}

	public void Hide()
	{
		// Hiding twice would replay the squash-out.
		if (!isVisible)
		{
			return;
		}
		isVisible = false;
		if (Background != null)
		{
			ColorTween.StartTween(Background.gameObject, GameDefines.BlackAlpha(0.85f), GameDefines.BlackZeroA, 0.2f, ColorTween.Type.Linear, 0f);
		}
		ColorTween.StartTween(TextName.gameObject, GameDefines.Gray, GameDefines.GrayZeroA, 0.2f, ColorTween.Type.Linear, 0f);
		ScaleTween.StartTween(gameObject, Vector2.one, new Vector2(1f, 0f), 0.2f, ScaleTween.Type.Linear, 0f);
	}

	private void Start()
	{
		gameObject.SetActive(false);
	}
}
