/*
 * Layers copies of the title sprite. Each copy grows and shrinks back once over two seconds, with
 * later copies stretching more, while its color fades in and then settles into an endless gray
 * pulse. Copy 0 fades to full alpha and the others to half.
 */
using UnityEngine;
using System.Collections.Generic;

public class TitleAnimation : MonoBehaviour
{
	public List<tk2dSprite> TitleInstances;
	
	//
	// MonoBehaviour implementation
	//
	private void Start()
	{
		for (int i = 0; i < TitleInstances.Count; ++i)
		{
			// Copy i scales to (1 + 0.05i, 1 + 0.2i); copy 2, for example, reaches 1.1 by 1.4
			// before returning.
			Vector2 scale = new Vector2(1 + i * 0.05f, 1 + i * 0.2f);
			ScaleTween.StartTween(TitleInstances[i].gameObject, Vector2.one, scale, 1, ScaleTween.Type.Decelerated);
			ScaleTween.QueueTween(TitleInstances[i].gameObject, scale, Vector2.one, 1, ScaleTween.Type.Accelerated);
			
			float multiplier = (i == 0 ? 1 : 0.5f);
			Color midColor =  new Color(0.85f, 0.85f, 0.85f, multiplier * 0.5f);
			Color endColor = (i == 0 ? new Color(0.56f, 0.56f, 0.56f, multiplier) : new Color(0.75f, 0.75f, 0.75f, multiplier));
			ColorTween.StartTween(TitleInstances[i].gameObject, GameDefines.WhiteZeroA, midColor, 1, ColorTween.Type.Linear);
			ColorTween.QueueTween(TitleInstances[i].gameObject, midColor, endColor, 1, ColorTween.Type.Linear);
			// This tween is queued after both fades, and its colors have full alpha whatever the
			// multiplier is.
			ColorTween.QueueTween(TitleInstances[i].gameObject, new Color(0.56f, 0.56f, 0.56f, 1), new Color(0.46f, 0.46f, 0.46f, 1), 2, ColorTween.Type.PulseEndless);
		}
	}
	
	private void Update()
	{
	}
}
