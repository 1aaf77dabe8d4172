/*
 * Animates the color of a tk2d sprite and/or text mesh on the same GameObject, frame by frame,
 * from a start to an end color using one of four curves. Callers normally use the static
 * StartTween, QueueTween, FadeOut or Fadein helpers. These find or add a ColorTween component and
 * call Init. Init either makes the new tween current or appends it to QueuedTweens. Update
 * advances the current tween and calls EndTween when its duration is reached, and EndTween pulls
 * the next queued tween or disables the component. Several ColorTween components can live on one
 * object, and SetColor lets only the highest priority among the enabled ones write the color.
 */
using UnityEngine;
using System.Collections.Generic;

public class ColorTween : MonoBehaviour
{

	/// <summary>
	/// Curve shapes used by Update; PulseEndless never finishes by itself and must be stopped with
	/// EndTween.
	/// </summary>
	public enum Type
	{
		Linear,
		PulseOnce,
		PulseEndless,
		Accelerate,
	}

	/// <summary>
	/// Serializable so a tween can be set in the inspector through TweenData and started in Awake.
	/// </summary>
	[System.Serializable]
	public class ColorTweenData
	{
		public Color startColor = Color.gray;
		public Color endColor = Color.gray;
		public float duration;
		public Type type;
		public float delay;
		/// <summary>
		/// Compared by SetColor across all ColorTween components on the object, and used by
		/// StartTween to pick which component to reuse.
		/// </summary>
		public int priority;
	}

	public ColorTweenData TweenData;
	/// <summary>
	/// Tweens waiting to run in FIFO order; EndTween takes index 0 each time the current one
	/// finishes.
	/// </summary>
	public List<ColorTweenData> QueuedTweens;

	private ColorTweenData currentTween;
	/// <summary>
	/// Color restored by EndTween(resetColor: true) when no enabled ColorTweenOverwriter exists;
	/// Awake sets it to gray.
	/// </summary>
	private Color originColor;
	private tk2dBaseSprite sprite;
	private tk2dTextMesh text;
	private float currentDelay;

	public ColorTweenData CurrentTween {
		get {
			return currentTween;
		}
	}

	/// <summary>
	/// Seconds elapsed since the current tween's delay ran out; reset to 0 by SetCurrentTween.
	/// </summary>
	public float DTimeAcc { get; set; }

	/// <summary>
	/// Setting enabled to true at the end makes Unity start calling Update, which plays the current
	/// tween.
	/// </summary>
	public void Init(Color startColor, Color endColor, float duration, Type type = Type.Linear, float delay = 0, int priority = 0, bool queued = false)
	{
		ColorTweenData newTween = new ColorTweenData();
		newTween.endColor = endColor;
		newTween.startColor = startColor;
		newTween.duration = duration;
		newTween.type = type;
		newTween.delay = delay;
		newTween.priority = priority;

		if (queued) {
			if (QueuedTweens == null) {
				QueuedTweens = new List<ColorTweenData>();
			}
			QueuedTweens.Add(newTween);
		} else {
			SetCurrentTween(newTween);
		}

		this.enabled = true;
	}

	/// <summary>
	/// With no delay the start color is applied at once. Otherwise Update counts the delay down
	/// before anything changes.
	/// </summary>
	protected void SetCurrentTween(ColorTweenData tween)
	{
		currentTween = tween;
		DTimeAcc = 0;
		if (tween.delay == 0) {
			SetColor(GetStartColor());
			currentDelay = 0;
		} else {
			currentDelay = tween.delay;
		}
	}

	// resetColor = reset color to origin color
	// clearQueuedTweens = remove all queued tweens
	public void EndTween(bool resetColor = false, bool clearQueuedTweens = false) 
	{
		if (resetColor) {
			ColorTweenOverwriter overwriter = this.gameObject.GetComponent<ColorTweenOverwriter>();
			if (overwriter != null && overwriter.IsEnabled) {
				SetColor(overwriter.OriginColor);
			} else {
				SetColor(originColor);
			}
		} else if (currentTween.type == Type.PulseEndless || currentTween.type == Type.PulseOnce) {
			SetColor(currentTween.startColor);
		} else {
			SetColor(currentTween.endColor);
		}
		if (QueuedTweens != null && clearQueuedTweens) {
			QueuedTweens.Clear();
		}
		// Starting the next queued tween keeps the component enabled. An empty queue disables it,
		// so Update stops and SetColor no longer treats it as a competitor.
		if (QueuedTweens != null && QueuedTweens.Count > 0) {
			SetCurrentTween(QueuedTweens[0]);
			QueuedTweens.RemoveAt(0);
		} else {
			this.enabled = false;
		}
	}

	// Use this for initialization
	void Awake () {
		sprite = this.GetComponent<tk2dBaseSprite>();
		text = this.gameObject.GetComponent<tk2dTextMesh>();
		// Gray is the neutral color that GetStartColor and GetEndColor subtract when an overwriter
		// shifts colors.
		originColor = Color.gray;
		if (TweenData != null) {
			SetCurrentTween(TweenData);
			SetColor(GetStartColor());
		}
	}

	/// <summary>
	/// With an enabled overwriter, gray is treated as neutral and the tween's offset from gray is
	/// added to the overwriter's OriginColor. Example: start white (1,1,1,1), end gray, origin
	/// (0.2,0.4,0.6,1). Start is brighter than end, so the result is (1,1,1,1) − (0.5,0.5,0.5,1) +
	/// (0.2,0.4,0.6,1) = (0.7,0.9,1.1,1). Unity's Color arithmetic is per component and unclamped.
	/// </summary>
	Color GetStartColor()
	{
		ColorTweenOverwriter overwriter = this.gameObject.GetComponent<ColorTweenOverwriter>();
		if (overwriter != null && overwriter.IsEnabled) {
			if (!overwriter.OverwriteTargetColor && GetColorBrightness(currentTween.startColor) > GetColorBrightness(currentTween.endColor)) {
				return currentTween.startColor - Color.gray + overwriter.OriginColor;
			} else { 
				return overwriter.OriginColor;
			}
		} else {
			return currentTween.startColor;
		}
	}

	/// <summary>
	/// Mirror of GetStartColor: whichever of the two colors is brighter is the one shifted by the
	/// origin, and the dimmer side collapses to OriginColor. If OverwriteTargetColor is set,
	/// TargetColor replaces the end color.
	/// </summary>
	Color GetEndColor()
	{
		ColorTweenOverwriter overwriter = this.gameObject.GetComponent<ColorTweenOverwriter>();
		if (overwriter != null && overwriter.IsEnabled) {
			if (overwriter.OverwriteTargetColor) {
				return overwriter.TargetColor;
			} else if (GetColorBrightness(currentTween.startColor) <= GetColorBrightness(currentTween.endColor)) {
				return currentTween.endColor - Color.gray + overwriter.OriginColor;
			} else {
				return overwriter.OriginColor;
			}
		} else {
			return currentTween.endColor;
		}
	}

	/// <summary>
	/// Plain average of r, g and b, ignoring alpha; used only to decide which color to shift.
	/// </summary>
	float GetColorBrightness (Color color)
	{
		return (color.r + color.g + color.b) / 3f;
	}

	// Update is called once per frame
	void Update () {
		// While waiting, only the countdown runs; DTimeAcc starts advancing on the frame after the
		// delay ends.
		if (currentDelay > 0) {
			currentDelay -= Time.deltaTime;
			if (currentDelay <= 0) {
				SetColor(currentTween.startColor);
			}
			return;
		}
		DTimeAcc += Time.deltaTime;
		float t;
		// Recomputed every frame, so enabling or changing an overwriter mid-tween takes effect
		// immediately.
		Color startColor = GetStartColor();
		Color endColor = GetEndColor();
		switch(currentTween.type) {
		case Type.Linear:
			SetColor(Color.Lerp(startColor, endColor, DTimeAcc / currentTween.duration));
			CheckEndTween();
			break;
		case Type.PulseOnce:
			// Example for PulseOnce: t = 0.25 gives Lerp(start, end, 0.5); t = 0.75 gives
			// Lerp(end, start, 0.5), halfway back.
			t = DTimeAcc / currentTween.duration;
			if (t < 0.5f) {
				SetColor(Color.Lerp(startColor, endColor, t*2));
			} else {
				SetColor(Color.Lerp(endColor, startColor, (t-0.5f)*2));
			}
			CheckEndTween();
			break;
		case Type.PulseEndless:
			// Cosine wave with one full cycle per duration: t is 0 at DTimeAcc = 0, 1 at
			// duration/2, and 0 again at duration.
			t = 0.5f - 0.5f * Mathf.Cos(DTimeAcc / currentTween.duration *Mathf.PI*2);
			SetColor(Color.Lerp(startColor, endColor, t));
			break;
		case Type.Accelerate:
			// Quadratic ease-in: halfway through the time the color is only 25% of the way to the
			// end.
			t = Mathf.Pow(DTimeAcc / currentTween.duration, 2);
			SetColor(Color.Lerp(startColor, endColor, t));
			CheckEndTween();
			break;
		}
	}

	void CheckEndTween()
	{
		if (DTimeAcc >= currentTween.duration) {
			EndTween();
		}
	}

	/// <summary>
	/// Yields to any other enabled ColorTween on the object whose current tween has a strictly
	/// higher priority. Equal priorities do not block each other.
	/// </summary>
	void SetColor(Color color)
	{
		ColorTween[] components = gameObject.GetComponents<ColorTween>();
		foreach (ColorTween component in components) {
			if (component != this && component.enabled && component.CurrentTween.priority > CurrentTween.priority) {
				return;
			}
		}

		if (sprite != null) {
			sprite.color = color;
		}
		if (text != null) {
			text.color = color;
		}
	}

	public static void QueueTween(GameObject gameObject, Color startColor, Color endColor, float duration, Type type = Type.Linear, float delay = 0, bool recursive = false, int priority = 0) 
	{
		StartTween(gameObject, startColor, endColor, duration, type, delay, recursive, priority, true);
	}

	/// <summary>
	/// Children are handled first, each getting its own component. Objects without a sprite or text
	/// mesh are skipped but still recurse.
	/// </summary>
	public static void StartTween(GameObject gameObject, Color startColor, Color endColor, float duration = 0.2f, Type type = Type.Linear, float delay = 0, bool recursive = false, int priority = 0, bool queued = false) 
	{
		if (gameObject == null) {
			return;
		}
		tk2dBaseSprite sprite = gameObject.GetComponent<tk2dBaseSprite>();
		tk2dTextMesh text = gameObject.GetComponent<tk2dTextMesh>();
		
		// recursivly apply on children
		if (recursive) {
			foreach (Transform childTransform in gameObject.transform) {
				StartTween(childTransform.gameObject, startColor, endColor, duration, type, delay, true, priority, queued);
			}
		}
		if (sprite != null || text != null) {
            ColorTween[] components = gameObject.GetComponents<ColorTween>();
            ColorTween tween = null;
            // Reuses the first disabled component or the first one already running at the same
            // priority, so a same-priority call replaces that tween. Example: one component
            // running at priority 0 and a call with priority 1 adds a second component, whose
            // colors then win in SetColor.
            foreach (ColorTween component in components) {
                if (!component.enabled || component.currentTween.priority == priority) {
                    tween = component;
                    break;
                }
            }
            if (tween == null) {
                tween = gameObject.AddComponent<ColorTween>();
            }
            tween.Init(startColor, endColor, duration, type, delay, priority, queued);
		}
	}

	/// <summary>
	/// Ends every enabled component whose priority is at or below the given one and clears its
	/// queue.
	/// </summary>
	public static void EndTween(GameObject gameObject, bool resetColor = false, bool recursive = false, int priority = 0)
	{
		ColorTween[] components = gameObject.GetComponents<ColorTween>();
		foreach (ColorTween component in components) {
            if (component != null && component.enabled) {
                if (priority >= component.currentTween.priority) {
                    component.EndTween(resetColor, true);
                }
            }
        }
		if (recursive) {
			foreach (Transform childTransform in gameObject.transform) {
				ColorTween.EndTween(childTransform.gameObject, resetColor, true);
			}
		}
	}

	/// <summary>
	/// Keeps the current RGB and tweens alpha from 1 to 0 over duration; the sprite's color is used
	/// if the object has both a sprite and a text mesh.
	/// </summary>
	public static void FadeOut(GameObject gameObject, float duration, bool recursive = false)
	{
		Color origColor = new Color();
		Color targColor;
		tk2dBaseSprite sprite = gameObject.GetComponent<tk2dBaseSprite>();
		tk2dTextMesh text = gameObject.GetComponent<tk2dTextMesh>();
		// recursivly apply on children
		if (recursive) {
			foreach (Transform childTransform in gameObject.transform) {
				ColorTween.FadeOut(childTransform.gameObject, duration, recursive);
			}
		}
		if (sprite != null || text != null) {
			if (sprite != null) {
				origColor = sprite.color;
			} else if (text != null) {
				origColor = text.color;
			}
			targColor = origColor;
			targColor.a = 0;
			origColor.a = 1;
			ColorTween.StartTween(gameObject, origColor, targColor, duration);
		}
	}

	/// <summary>
	/// Tweens alpha from 0 up to 1 with the current RGB. A duration of 0 sets alpha to 1 directly
	/// without creating a tween.
	/// </summary>
	public static void Fadein(GameObject gameObject, float duration, bool recursive = false)
	{
		Color origColor = new Color();
		Color targColor;
		tk2dBaseSprite sprite = gameObject.GetComponent<tk2dBaseSprite>();
		tk2dTextMesh text = gameObject.GetComponent<tk2dTextMesh>();
		// recursivly apply on children
		if (recursive) {
			foreach (Transform childTransform in gameObject.transform) {
				ColorTween.Fadein(childTransform.gameObject, duration, recursive);
			}
		}
		if (sprite != null || text != null) {
			if (duration == 0) {
				if (sprite != null) {
					sprite.color = Utils.ColorChangeAlpha(sprite.color, 1f);
				} else if (text != null) {
					text.color = Utils.ColorChangeAlpha(text.color, 1f);
				}
			} else {
				if (sprite != null) {
					origColor = sprite.color;
				} else if (text != null) {
					origColor = text.color;
				}
				targColor = origColor;
				targColor.a = 1;
				origColor.a = 0;
				ColorTween.StartTween(gameObject, origColor, targColor, duration);
			}
		}
	}
}
