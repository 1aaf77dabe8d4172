/*
 * Moves the GameObject's local position between two points over time, with optional delay, queuing
 * and an upward arc. Static StartTween and QueueTween find or add the single PositionTween
 * component and call Init; both return it so callers can set JumpOffset on the current tween.
 * Update advances along one of six curves and calls CheckEnd. CheckEnd calls EndTween, which snaps
 * to the final position and starts the next queued tween or disables the component.
 */
using UnityEngine;
using System.Collections.Generic;

public class PositionTween : MonoBehaviour
{

	public enum Type
	{
		Linear,
		PulseOnce,
		PulseEndless,
		/// <summary>
		/// Jump goes out to endPosition and back to startPosition along a parabola in t, not a
		/// vertical hop.
		/// </summary>
		Jump,
		Accelerated,
		Decelerated,
	}

	[System.Serializable]
	public class PositionTweenData
	{
		public Vector3 startPosition;
		public Vector3 endPosition;
		public float duration;
		public Type type;
		public float delay;
		/// <summary>
		/// Height of the extra upward arc added for Linear, Accelerated and Decelerated; new tweens
		/// from Init leave it at 0.
		/// </summary>
		public float jumpOffset;
	}

	public PositionTweenData TweenData;
	public List<PositionTweenData> QueuedTweens;

	private PositionTweenData currentTween;
	/// <summary>
	/// Set to Vector3.zero in Awake, so resetting returns to the parent's local origin.
	/// </summary>
	private Vector3 originPosition;
	private float dTimeAcc;
	private float currentDelay;

	/// <summary>
	/// Reads and writes the current tween's data, so a value set after StartTween applies only to
	/// that tween, not to queued ones.
	/// </summary>
	public float JumpOffset {
		get {
			return currentTween.jumpOffset; 
		}
		set {
			currentTween.jumpOffset = value;
		}
	}

	public PositionTweenData CurrentTween {
		get {
			return currentTween; 
		}
	}

	public void Init(Vector3 startPosition, Vector3 endPosition, float duration, Type type = Type.Linear, float delay = 0, bool queued = false)
	{
		PositionTweenData newTween = new PositionTweenData();
		newTween.endPosition = endPosition;
		newTween.startPosition = startPosition;
		newTween.duration = duration;
		newTween.type = type;
		newTween.delay = delay;
		if (queued) {
			if (QueuedTweens == null) {
				QueuedTweens = new List<PositionTweenData>();
			}
			QueuedTweens.Add(newTween);
		} else {
			SetCurrentTween(newTween);
		}
		this.enabled = true;
	}

	protected void SetCurrentTween(PositionTweenData tween)
	{
		currentTween = tween;
		dTimeAcc = 0;
		if (tween.delay == 0) {
			this.transform.localPosition = tween.startPosition;
			currentDelay = 0;
		} else {
			currentDelay = tween.delay;
		}
	}

	// resetPosition = reset position to origin position
	public void EndTween(bool resetPosition = false)
	{
		if (resetPosition) {
			this.transform.localPosition = originPosition;
		} else if (currentTween.type == Type.Linear || currentTween.type == Type.Accelerated || currentTween.type == Type.Decelerated) {
			this.transform.localPosition = currentTween.endPosition;
		} else {
			this.transform.localPosition = currentTween.startPosition;
		}
		if (QueuedTweens != null && QueuedTweens.Count > 0) {
			SetCurrentTween(QueuedTweens[0]);
			QueuedTweens.RemoveAt(0);
		} else {
			this.enabled = false;
		}
	}

	// Use this for initialization
	void Awake ()
	{
		originPosition = Vector3.zero;
		if (TweenData != null) {
			SetCurrentTween(TweenData);
			this.transform.localPosition = TweenData.startPosition;
		}
	}

	// Use this for initialization
	void Start ()
	{
	}

	void OnDisable()
	{
		// PulseEndless is left where it is when the component is disabled.
		if (currentTween != null && currentTween.type != Type.PulseEndless) {
			EndTween(this.gameObject);
		}
	}

	// Update is called once per frame
	void Update ()
	{
		if (currentDelay > 0) {
			currentDelay -= Time.deltaTime;
			if (currentDelay <= 0) {
				this.transform.localPosition = currentTween.startPosition;
			}
			return;
		}

		dTimeAcc += Time.deltaTime;
		switch (currentTween.type) {
		case Type.Linear:
			float t = dTimeAcc / currentTween.duration;
			this.transform.localPosition = Vector3.Lerp(currentTween.startPosition, currentTween.endPosition, t);
			// Parabolic arc 1 − (2t − 1)², which is 0 at both ends and 1 at t = 0.5. Example: with
			// JumpOffset 2, the object is 2 units above the line at the midpoint.
			this.transform.localPosition += Vector3.up * JumpOffset * (1 - Mathf.Pow(t * 2 - 1, 2));
			CheckEnd();
			break;
		case Type.PulseOnce:
			t = dTimeAcc / currentTween.duration;
			if (t < 0.5f) {
				this.transform.localPosition = Vector3.Lerp(currentTween.startPosition, currentTween.endPosition, t * 2);
			} else {
                this.transform.localPosition = Vector3.Lerp(currentTween.endPosition, currentTween.startPosition, (t - 0.5f) * 2);
			}
			CheckEnd();
			break;
		case Type.PulseEndless:
			t = 0.5f - 0.5f * Mathf.Cos(dTimeAcc / currentTween.duration * Mathf.PI * 2);
			this.transform.localPosition = Vector3.Lerp(currentTween.startPosition, currentTween.endPosition, t);
			break;
		case Type.Jump:
			// Example: at a quarter of the duration, t = 1 − (−0.5)² = 0.75; at the midpoint t =
			// 1, so it reaches endPosition, then returns.
			t = 1 - Mathf.Pow(dTimeAcc / currentTween.duration * 2 - 1, 2);
			this.transform.localPosition = Vector3.Lerp(currentTween.startPosition, currentTween.endPosition, t);
			CheckEnd();
			break;
		case Type.Accelerated:
			t = Mathf.Pow(dTimeAcc / currentTween.duration, 2);
			this.transform.localPosition = Vector3.Lerp(currentTween.startPosition, currentTween.endPosition, t);
			this.transform.localPosition += Vector3.up * JumpOffset * (1 - Mathf.Pow(dTimeAcc / currentTween.duration * 2 - 1, 2));
			CheckEnd();
			break;
		case Type.Decelerated:
			// Quadratic ease-out: halfway through the time the object is 75% of the way.
			t = 1 - Mathf.Pow(1 - (dTimeAcc / currentTween.duration), 2);
			this.transform.localPosition = Vector3.Lerp(currentTween.startPosition, currentTween.endPosition, t);
			this.transform.localPosition += Vector3.up * JumpOffset * (1 - Mathf.Pow(dTimeAcc / currentTween.duration * 2 - 1, 2));
			CheckEnd();
			break;
		}
	}

	void CheckEnd()
	{
		if (dTimeAcc >= currentTween.duration) {
			EndTween();
		}
	}

	/// <summary>
	/// Replaces whatever tween was current on the shared component; queued tweens stay queued.
	/// </summary>
	public static PositionTween StartTween(GameObject gameObject, Vector3 startPosition, Vector3 endPosition, float duration = 0.1f, Type type = Type.Linear, float delay = 0)
	{
		PositionTween tween = gameObject.GetComponent<PositionTween>();
		if (tween == null) {
			tween = gameObject.AddComponent<PositionTween>();
		}
		tween.Init(startPosition, endPosition, duration, type, delay);
		return tween;
	}

	public static PositionTween QueueTween(GameObject gameObject, Vector3 startPosition, Vector3 endPosition, float duration, Type type = Type.Linear, float delay = 0)
	{
		PositionTween tween = gameObject.GetComponent<PositionTween>();
		if (tween == null) {
			tween = gameObject.AddComponent<PositionTween>();
		}
		tween.Init(startPosition, endPosition, duration, type, delay, true);
		return tween;
	}

	public static void EndTween(GameObject gameObject, bool resetPosition = false)
	{
		PositionTween tween = gameObject.GetComponent<PositionTween>();
		if (tween != null && tween.enabled) {
			tween.EndTween(resetPosition);
		}
	}
}
