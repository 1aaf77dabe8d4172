/*
 * Shows the name of the player's current minimap area as a title that fades in and then shrinks
 * away after four seconds. Show does nothing while the area is the same as the last one shown, and
 * Hide does nothing unless the title is marked visible.
 */
using UnityEngine;

public class AreaTitle : MonoBehaviour
{
	public tk2dTextMesh TextName;
	public tk2dBaseSprite Background;

	protected MapArea LastMapArea;
	protected bool isVisible;

	public void Show()
	{
		MapArea mapArea = PlayerController.Instance.Minimap.CurrentEntry.MapArea;
		if(LastMapArea != mapArea)
		{
			this.isVisible = true;
			this.LastMapArea = mapArea;

			this.TextName.text = mapArea.GetName();
			this.Background.color = GameDefines.BlackZeroA;
			this.TextName.color = GameDefines.GrayZeroA;
			ColorTween.StartTween(this.TextName.gameObject, GameDefines.GrayZeroA, GameDefines.Gray, 0.5f, ColorTween.Type.Linear, 0.5f);
			ColorTween.StartTween(gameObject, GameDefines.BlackZeroA, GameDefines.Black, 0.5f, ColorTween.Type.Linear, 0.5f);

			Timer.StartTimer(gameObject, 4.0f, Hide);
			this.transform.localScale = Vector3.one;
			this.gameObject.SetActive(true);
		}
	}

	public void Hide()
	{
		if(this.isVisible)
		{
			this.isVisible = false;
			ColorTween.EndTween(this.gameObject, false);
			ScaleTween.EndTween(this.gameObject, false);
			Timer.EndTimers(this.gameObject);
			// Scales from (1,1) to (2,0) over 0.1 seconds, which flattens the title. Show sets
			// localScale back to one before the title is reused.
			ScaleTween.StartTween(this.gameObject, Vector2.one, new Vector2(2f, 0f), 0.1f);
		}
	}

	private void Start()
	{
		this.gameObject.SetActive(false);
	}

	private void Update()
	{

	}
}
