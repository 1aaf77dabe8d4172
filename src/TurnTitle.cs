/*
 * Shows a banner with the given text, animating a dark background, the main text and ghost copies
 * that slide in from both sides. Show activates the object and starts fade, scale and slide
 * tweens; Hide reverses them without deactivating, and does nothing unless Show ran since the last
 * Hide. The Copies list is split in half: the first half comes from the left, the second from the
 * right.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TurnTitle : MonoBehaviour
{
	public void Show(string text)
	{
		base.gameObject.SetActive(true);
		this.isVisible = true;
		this.TextName.text = text;
		// Scale is reset because Hide leaves the text collapsed to zero height.
		this.TextName.transform.localScale = Vector3.one;
		ColorTween.StartTween(this.Background.gameObject, GameDefines.BlackZeroA, GameDefines.BlackAlpha(0.85f), 0.3f, ColorTween.Type.Linear, 0f, false, 0, false);
		ScaleTween.StartTween(this.Background.gameObject, new Vector2(1.2f, 2f), Vector2.one, 0.3f, ScaleTween.Type.Linear, 0f);
		ColorTween.StartTween(this.TextName.gameObject, GameDefines.GrayZeroA, GameDefines.Gray, 0.4f, ColorTween.Type.Linear, 0f, false, 0, false);
		// Copy i pairs with copy i + Count/2, and each pair starts i+1 steps of 8 units out on
		// opposite sides: with four copies, copies 0 and 2 start at x -8 and 8, copies 1 and 3 at
		// -16 and 16. With an odd count the last copy is left untouched.
		for (int i = 0; i < this.Copies.Count / 2; i++)
		{
			this.Copies[i].gameObject.SetActive(true);
			this.Copies[i + this.Copies.Count / 2].gameObject.SetActive(true);
			this.Copies[i].text = text;
			this.Copies[i + this.Copies.Count / 2].text = text;
			// The copies are semi-transparent gray ghosts of the title.
			this.Copies[i].color = new Color(0.5f, 0.5f, 0.5f, 0.25f);
			this.Copies[i + this.Copies.Count / 2].color = new Color(0.5f, 0.5f, 0.5f, 0.25f);
			ColorTween.StartTween(this.Copies[i].gameObject, GameDefines.GrayZeroA, GameDefines.Gray, 0.3f, ColorTween.Type.Linear, 0f, false, 0, false);
			ColorTween.StartTween(this.Copies[i + this.Copies.Count / 2].gameObject, GameDefines.GrayZeroA, GameDefines.Gray, 0.3f, ColorTween.Type.Linear, 0f, false, 0, false);
			// The left copy's z is used for both copies of the pair, so each copy keeps only the
			// depth of the left copy.
			float z = this.Copies[i].transform.localPosition.z;
			PositionTween.StartTween(this.Copies[i].gameObject, new Vector3((float)(-(float)(i + 1)) * 8f, 0f, z), new Vector3(0f, 0f, z), 0.3f, PositionTween.Type.Accelerated, 0f);
			PositionTween.StartTween(this.Copies[i + this.Copies.Count / 2].gameObject, new Vector3((i + 1) * 8f, 0f, z), new Vector3(0f, 0f, z), 0.3f, PositionTween.Type.Accelerated, 0f);
			ScaleTween.StartTween(this.Copies[i].gameObject, new Vector2(1.2f, 2f), Vector2.one, 0.3f, ScaleTween.Type.Accelerated, 0f);
			ScaleTween.StartTween(this.Copies[i + this.Copies.Count / 2].gameObject, new Vector2(1.2f, 2f), Vector2.one, 0.3f, ScaleTween.Type.Accelerated, 0f);
		}
	}

	public void Hide()
	{
		// Keeps a second Hide from restarting the fade-out tweens.
		if (!this.isVisible)
		{
			return;
		}
		for (int i = 0; i < this.Copies.Count / 2; i++)
		{
			float z = this.Copies[i].transform.localPosition.z;
			// Each pair slides back out to its starting offset while collapsing flat; the
			// right-hand copy takes 0.5 s, the left 0.2 s.
			PositionTween.StartTween(this.Copies[i].gameObject, new Vector3(0f, 0f, z), new Vector3((float)(-(float)(i + 1)) * 8f, 0f, z), 0.2f, PositionTween.Type.Accelerated, 0f);
			PositionTween.StartTween(this.Copies[i + this.Copies.Count / 2].gameObject, new Vector3(0f, 0f, z), new Vector3((i + 1) * 8f, 0f, z), 0.5f, PositionTween.Type.Accelerated, 0f);
			ScaleTween.StartTween(this.Copies[i].gameObject, Vector2.one, new Vector2(2f, 0f), 0.2f, ScaleTween.Type.Accelerated, 0f);
			ScaleTween.StartTween(this.Copies[i + this.Copies.Count / 2].gameObject, Vector2.one, new Vector2(2f, 0f), 0.2f, ScaleTween.Type.Accelerated, 0f);
		}
		// The title collapses vertically and is not deactivated; Show restores its scale and resets
		// its tweens.
		ScaleTween.StartTween(this.TextName.gameObject, Vector2.one, new Vector2(1f, 0f), 0.2f, ScaleTween.Type.Accelerated, 0f);
		ColorTween.StartTween(this.Background.gameObject, GameDefines.BlackAlpha(0.85f), GameDefines.BlackZeroA, 0.2f, ColorTween.Type.Linear, 0f, false, 0, false);
		ColorTween.StartTween(this.TextName.gameObject, GameDefines.Gray, GameDefines.GrayZeroA, 0.2f, ColorTween.Type.Linear, 0f, false, 0, false);
		this.isVisible = false;
	}

	private void Start()
	{
		// Starts hidden until the first Show.
		base.gameObject.SetActive(false);
	}

	private void Update()
	{
	}

	public tk2dTextMesh TextName;

	public tk2dSlicedSprite Background;

	public List<tk2dTextMesh> Copies;

	protected bool isVisible;
}
