/*
 * Tints a sprite by the light that reaches it. Awake stores the sprite's original color and
 * registers the object with GameController, and OnDestroy removes it. UpdateColor keeps the
 * brightest light per channel and multiplies it with the original color.
 */
using UnityEngine;

public class LightAffectedObject : MonoBehaviour
{
	public bool ApplyToChildren;

	protected Color originalColor;

	public Color AffectedColor { get; set; }

	private void Awake()
	{
		if (GameController.Instance == null)
		{
			return;
		}
		tk2dBaseSprite component = GetComponent<tk2dBaseSprite>();
		if (component != null)
		{
			originalColor = component.color;
		}
		GameController.Instance.LightAffectedObjects.Add(this);
		// Added components keep ApplyToChildren false, so only direct children get one.
		if (ApplyToChildren)
		{
			foreach (Transform item in base.transform)
			{
				item.gameObject.AddComponent<LightAffectedObject>();
			}
		}
	}

	public void UpdateColor(Color color)
	{
		tk2dBaseSprite component = GetComponent<tk2dBaseSprite>();
		// Channels only grow: (0.2, 0.5, 0) with light (0.4, 0.1, 0) gives (0.4, 0.5, 0); alpha
		// becomes 1.
		AffectedColor = new Color(Mathf.Max(AffectedColor.r, color.r), Mathf.Max(AffectedColor.g, color.g), Mathf.Max(AffectedColor.b, color.b));
		if (component != null)
		{
			component.color = new Color(AffectedColor.r * originalColor.r, AffectedColor.g * originalColor.g, AffectedColor.b * originalColor.b);
		}
	}

	private void OnDestroy()
	{
		if (GameController.Instance != null)
		{
			GameController.Instance.LightAffectedObjects.Remove(this);
		}
	}
}
