/*
 * Shifts any ColorTween on the same object relative to the sprite or text color captured here,
 * instead of using the tween's absolute colors. It can also force the end color to TargetColor.
 * ColorTween reads OriginColor, TargetColor, OverwriteTargetColor and IsEnabled every frame.
 */
using UnityEngine;

[System.Serializable]
public class ColorTweenOverwriter : MonoBehaviour {

	public bool OverwriteTargetColor;
	public Color TargetColor;

	tk2dBaseSprite sprite;
	tk2dTextMesh text;

	public Color OriginColor { get; set; }
	/// <summary>
	/// Flag checked by ColorTween in place of the component's enabled state; Disable clears it and
	/// Add sets it.
	/// </summary>
	public bool IsEnabled { get; set; } 

	// Use this for initialization
	void Awake () {
		sprite = this.GetComponent<tk2dBaseSprite>();
		text = this.gameObject.GetComponent<tk2dTextMesh>();
		UpdateOriginColor();
		IsEnabled = true;
	}

	/// <summary>
	/// The sprite's color wins when both a sprite and a text mesh are present; with neither,
	/// OriginColor keeps its previous value.
	/// </summary>
	public void UpdateOriginColor() {
		if (sprite != null) {
			OriginColor = sprite.color;
		}
		else if (text != null) {
			OriginColor = text.color;
		}
	}

	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// A newly added component captures its origin in Awake; an existing one re-captures the
	/// current color and is re-enabled.
	/// </summary>
	public static void Add(GameObject obj, bool recursive = false) {
		ColorTweenOverwriter component = obj.GetComponent<ColorTweenOverwriter>();
		if (component == null) {
			component = obj.AddComponent<ColorTweenOverwriter>();
		}
		else {
			component.UpdateOriginColor();
			component.IsEnabled = true;
		}
		if (recursive) {
			foreach (Transform childTransform in obj.transform) {
				ColorTweenOverwriter.Add(childTransform.gameObject, true);
			}
		}
	}

	public static void Disable(GameObject obj, bool recursive = false) {
		ColorTweenOverwriter component = obj.GetComponent<ColorTweenOverwriter>();
		if (component != null) {
			component.IsEnabled = false;
		}
		if (recursive) {
			foreach (Transform childTransform in obj.transform) {
				ColorTweenOverwriter.Disable(childTransform.gameObject, true);
			}
		}
	}
}
