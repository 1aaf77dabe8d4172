/*
 * Dims the area behind a stack of shown objects. The layer is placed 0.1 above the newest target's
 * z, fades in to the set transparency when the first target is shown, and fades out when the last
 * one is hidden. Hide moves the layer back to the z of the newest remaining entry.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShadeLayer : MonoBehaviour {

    public tk2dTiledSprite layer;
    public float transparency = 0.5f;

    protected List<GameObject> stack = new List<GameObject>();

    public void Show(GameObject target)
    {
        transform.position = Utils.VectorChangeZ(transform.position, target.transform.position.z + 0.1f);

        if (stack.Count == 0)
        {
            ColorTween.StartTween(gameObject, new Color(0, 0, 0, 0), new Color(0, 0, 0, transparency), 0.1f, ColorTween.Type.Linear, 0.0f);
        }
        // The same object may be added more than once; each Hide removes only its first
        // occurrence.
        stack.Add(target);
    }

    public void Hide(GameObject target)
    {
        stack.Remove(target);

        if (stack.Count > 0)
        {
            transform.position = Utils.VectorChangeZ(transform.position, stack[stack.Count - 1].transform.position.z + 0.1f);
        }
        else
        {
            ColorTween.StartTween(gameObject, new Color(0, 0, 0, transparency), new Color(0, 0, 0, 0), 0.1f, ColorTween.Type.Linear, 0.0f);
        }
    }

	// Use this for initialization
	void Start () {
        layer.color = new Color(0, 0, 0, 0);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
