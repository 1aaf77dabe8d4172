/*
 * Fades and slides a text mesh up into view after Delay, tints it from white to Color, then moves
 * it further up and fades it out, and destroys the object when a timer of Delay plus 1.5 seconds
 * fires.
 */
using UnityEngine;

public class LevelUpAnim : MonoBehaviour {

	public float Delay;
	public Color Color = Color.gray;

	// Use this for initialization
	void Start () {

		Timer.StartTimer(gameObject, Delay + 1.5f, OnAnimationFinished);
		gameObject.GetComponent<tk2dTextMesh>().color = new Color(0.5f, 0.5f, 0.5f, 0);

		// The z is one less than the starting spot, and the text rises 10 units into this point
		// before later moving 10 units past it.
		Vector3 originalPosition = transform.localPosition + new Vector3(0, 0, -1);
		PositionTween.StartTween(gameObject, originalPosition + new Vector3(0, -10, 0), originalPosition, 0.4f, PositionTween.Type.Linear, Delay);
		ColorTween.StartTween(gameObject, new Color(1, 1, 1, 0), new Color(1, 1, 1, 1), 0.2f, ColorTween.Type.Linear, Delay);

		ColorTween.QueueTween(gameObject, new Color(1, 1, 1, 1), Color, 0.2f, ColorTween.Type.Linear, 0);
		PositionTween.QueueTween(gameObject, originalPosition, originalPosition + new Vector3(0, 10, 0), 0.2f, PositionTween.Type.Linear, 0.9f);
		ColorTween.QueueTween(gameObject, Color, new Color(Color.r, Color.g, Color.b, 0), 0.2f, ColorTween.Type.Linear, 0.9f);
	}

	void OnAnimationFinished () {
		Destroy(gameObject);
	}
}
