/*
 * Animates the dimensions of a tk2dSlicedSprite on the same GameObject from a start to an end
 * size, using one of five curves. Static StartTween and QueueTween find or add the single
 * DimensionTween component and call Init. Init makes the tween current or appends it to
 * QueuedTweens, and EndTween snaps to the final size and moves on to the next queued tween. Unlike
 * ColorTween there is no priority, so one component per object holds all tweens.
 */
using UnityEngine;
using System.Collections.Generic;

public class DimensionTween : MonoBehaviour
{

	public enum Type
	{
		Linear,
		PulseOnce,
		PulseEndless,
		Accelerated,
		/// <summary>
		/// Decelerated uses a cubic ease-out, unlike PositionTween's quadratic one.
		/// </summary>
		Decelerated,
	}

	[System.Serializable]
	public class DimensionTweenData
	{
		public Vector2 startDimension;
		public Vector2 endDimension;
		public float duration;
		public Type type;
		public float delay;
	}

	public DimensionTweenData TweenData;
	/// <summary>
	/// FIFO queue consumed by EndTween one entry at a time.
	/// </summary>
	public List<DimensionTween.DimensionTweenData> QueuedTweens;

	private DimensionTweenData currentTween;
	/// <summary>
	/// Size captured in Awake from the sliced sprite, or (1,1) without one; used by
	/// EndTween(resetDimension: true).
	/// </summary>
	private Vector3 originDimension;
	private float dTimeAcc;
	private float currentDelay;

	public DimensionTweenData CurrentTween {
		get {
			return currentTween;
		}
	}

	public void Init(Vector2 startDimension, Vector2 endDimension, float duration, Type type = Type.Linear, float delay = 0, bool queued = false)
	{
		DimensionTweenData newTween = new DimensionTweenData();
		newTween.endDimension = endDimension;
		newTween.startDimension = startDimension;
		newTween.duration = duration;
		newTween.type = type;
		newTween.delay = delay;
		this.enabled = true;
		if (queued) {
			if (QueuedTweens == null) {
				QueuedTweens = new List<DimensionTweenData>();
			}
			QueuedTweens.Add(newTween);
		} else {
			SetCurrentTween(newTween);
		}
	}

	/// <summary>
	/// Looks the sprite up on each call; without a tk2dSlicedSprite the tween runs but changes
	/// nothing.
	/// </summary>
	protected void SetDimension(Vector2 dimension)
	{
		tk2dSlicedSprite sprite = this.GetComponent<tk2dSlicedSprite>();
		if (sprite != null) {
			sprite.dimensions = dimension;
		}
	}

	protected void SetCurrentTween(DimensionTweenData tween)
	{
		currentTween = tween;
		dTimeAcc = 0;
		if (tween.delay == 0) {
			SetDimension(tween.startDimension);
		} else {
			currentDelay = tween.delay;
		}
	}

	// resetDimension = reset dimension to origin dimension
	public void EndTween(bool resetDimension = false)
	{
		if (resetDimension) {
			SetDimension((Vector2)originDimension);
		} else if (currentTween.type == Type.PulseEndless || currentTween.type == Type.PulseOnce) {
			SetDimension(currentTween.startDimension);
		} else {
			SetDimension(currentTween.endDimension);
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
		originDimension = (Vector3)Vector2.one;
		tk2dSlicedSprite sprite = this.GetComponent<tk2dSlicedSprite>();
		if (sprite != null) {
			originDimension = sprite.dimensions;
		}
		if (TweenData != null) {
			SetCurrentTween(TweenData);
		}
	}

	// Use this for initialization
	void Start ()
	{
	}

	void OnDisable()
	{
		EndTween(this.gameObject, false);
	}

	// Update is called once per frame
	void Update ()
	{
		if (currentDelay > 0) {
			currentDelay -= Time.deltaTime;
			if (currentDelay <= 0) {
				SetDimension(currentTween.startDimension);
			}
			return;
		}

		dTimeAcc += Time.deltaTime;
		switch (currentTween.type) {
		case Type.Linear:
			SetDimension(Vector2.Lerp(currentTween.startDimension, currentTween.endDimension, dTimeAcc / currentTween.duration));
			if (dTimeAcc >= currentTween.duration) {
				EndTween();
			}
			break;
		case Type.PulseOnce:
			// Same triangle shape as ColorTween's PulseOnce: the end size at t = 0.5, back to the
			// start at t = 1.
			float t = dTimeAcc / currentTween.duration;
			if (t < 0.5f) {
				SetDimension(Vector2.Lerp(currentTween.startDimension, currentTween.endDimension, t * 2));
			} else {
				SetDimension(Vector2.Lerp(currentTween.endDimension, currentTween.startDimension, (t - 0.5f) * 2));
			}
			if (dTimeAcc >= currentTween.duration) {
				EndTween();
			}
			break;
		case Type.PulseEndless:
			// One full cosine cycle per duration, repeating forever; no end check in this branch.
			t = 0.5f - 0.5f * Mathf.Cos(dTimeAcc / currentTween.duration * Mathf.PI * 2);
			SetDimension(Vector2.Lerp(currentTween.startDimension, currentTween.endDimension, t));
			break;
		case Type.Accelerated:
			t = Mathf.Pow(dTimeAcc / currentTween.duration, 2);
			SetDimension(Vector2.Lerp(currentTween.startDimension, currentTween.endDimension, t));
			if (dTimeAcc >= currentTween.duration) {
				EndTween();
			}
			break;
		case Type.Decelerated:
			// Cubic ease-out: halfway through the time, t = 1 − 0.5³ = 0.875, so most of the
			// change happens early.
			t = 1 - Mathf.Pow(1 - (dTimeAcc / currentTween.duration), 3);
			SetDimension(Vector2.Lerp(currentTween.startDimension, currentTween.endDimension, t));
			if (dTimeAcc >= currentTween.duration) {
				EndTween();
			}
			break;
		}
	}

	public static void QueueTween(GameObject gameObject, Vector2 startDimension, Vector2 endDimension, float duration, Type type = Type.Linear, float delay = 0)
	{
		DimensionTween tween = gameObject.GetComponent<DimensionTween>();
		if (tween == null) {
			tween = gameObject.AddComponent<DimensionTween>();
		}
		tween.Init(startDimension, endDimension, duration, type, delay, true);
	}

	public static void StartTween(GameObject gameObject, Vector2 startDimension, Vector2 endDimension, float duration, Type type = Type.Linear, float delay = 0)
	{
		DimensionTween tween = gameObject.GetComponent<DimensionTween>();
		if (tween == null) {
			tween = gameObject.AddComponent<DimensionTween>();
		}
		tween.Init(startDimension, endDimension, duration, type, delay);
	}

	/// <summary>
	/// Does nothing unless a DimensionTween exists and is enabled; the queue is kept, so EndTween
	/// may start the next queued tween.
	/// </summary>
	public static void EndTween(GameObject gameObject, bool resetDimension = false)
	{
		DimensionTween tween = gameObject.GetComponent<DimensionTween>();
		if (tween != null && tween.enabled) {
			tween.EndTween(resetDimension);
		}
	}
}
