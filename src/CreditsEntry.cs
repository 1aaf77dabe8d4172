/*
 * Fades a group of text meshes in or out together. The first entry in Contents is treated as a
 * title with its own tinted color, and the rest fade between GameDefines.Gray and
 * GameDefines.GrayZeroA. Show activates the object before fading, while Hide only fades and leaves
 * the object active.
 */
using UnityEngine;
using System.Collections.Generic;

public class CreditsEntry : MonoBehaviour
{
	public List<tk2dTextMesh> Contents;
	public float Duration = 5;
	
	public void Show()
	{
		gameObject.SetActive(true);
		foreach (tk2dTextMesh content in Contents)
		{
			ShowText(content);
		}
	}
	
	public void Hide()
	{
		foreach (tk2dTextMesh content in Contents)
		{
			HideText(content);
		}
	}
	
	private void ShowText(tk2dTextMesh text)
	{
		// The title colors are chosen by position in Contents, not by a setting on the mesh; each
		// call searches the list.
		if (Contents.IndexOf(text) == 0) // title
		{
			ColorTween.StartTween(text.gameObject, new Color(0.5f, 0.4f, 0, 0), new Color(0.5f, 0.4f, 0, 1), 0.5f, ColorTween.Type.Linear);
		}
		else
		{
			ColorTween.StartTween(text.gameObject, GameDefines.GrayZeroA, GameDefines.Gray, 0.5f, ColorTween.Type.Linear);
		}
	}
	
	private void HideText(tk2dTextMesh text)
	{
		if (Contents.IndexOf(text) == 0) // title
		{
			ColorTween.StartTween(text.gameObject, new Color(0.5f, 0.4f, 0, 1), new Color(0.5f, 0.4f, 0, 0), 0.5f, ColorTween.Type.Linear);
		}
		else
		{
			ColorTween.StartTween(text.gameObject, GameDefines.Gray, GameDefines.GrayZeroA, 0.5f, ColorTween.Type.Linear);
		}
	}
}
