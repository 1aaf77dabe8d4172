/*
 * Surrounds a selected monster with four copies of its sprite that zoom in and fade in, then pulse
 * in color for as long as the selection lasts. Init builds the copies and the state machine once;
 * Select, Cleanup and Update all index the sprite list and state, so Init has to be called first.
 * The Startup state times out after StartupAnimDuration and calls StartupFinished, which switches
 * to Active and starts the endless pulse, while Update keeps every copy showing the monster's
 * current sprite.
 */
using UnityEngine;
using System.Collections.Generic;

public class MonsterSelectedView : MonoBehaviour
{
	private const int SpritesCount = 4;
	private const float StartupAnimDuration = 0.3f;
	private const float ScaleCycleDuration = 1.0f;
	private const float ColorCycleDuration = 2.0f;

	private List<tk2dSprite> sprites = null;
	private Monster monster = null;
	private enum States
	{
		Inactive,
		Startup,
		Active
	}
	private StateMachine<States> state;
	
	public void Init(Monster monster)
	{
		// The null check makes Init run once, so later calls keep the first monster and do not
		// create more copies.
		if (sprites == null)
		{
			this.monster = monster;
			sprites = new List<tk2dSprite>(SpritesCount);
			// Left, above, right and below the monster at 2 units, indexed in the same order the
			// copies are created.
			Vector3[] positions = new Vector3[] {
				new Vector3(-2.0f, 0, 0.08f),
				new Vector3(0, 2.0f, 0.08f),
				new Vector3(2.0f, 0f, 0.08f),
				new Vector3(0, -2.0f, 0.08f)
			};
			for (int i = 0; i < SpritesCount; i++) {
				GameObject go = new GameObject();
				tk2dSprite sprite = go.AddComponent<tk2dSprite>();
				sprite.SetSprite(monster.Sprite.Collection, monster.Sprite.spriteId);
				sprites.Add(sprite);
				sprite.transform.SetParent(transform, false);
				sprite.transform.localPosition = positions[i];
				go.SetActive(false);
			}

			state = new StateMachine<States>();
			state.GetState(States.Startup).StateDefaultDuration = StartupAnimDuration;
			state.GetState(States.Startup).TimeoutFunction = StartupFinished;
		}
	}

	public void Cleanup()
	{
		state.SetState(States.Inactive);
		for (int i = 0; i < SpritesCount; i++) {
			sprites[i].gameObject.SetActive(false);
		}
	}

	public void Select(bool isSelected)
	{
		for (int i = 0; i < SpritesCount; i++) {
			sprites[i].gameObject.SetActive(isSelected);
		}

		if (isSelected)
		{
			state.SetState(States.Startup);
			// The monster itself pulses endlessly between gray and 0.7 gray for as long as it
			// stays selected.
			ColorTween.StartTween(monster.gameObject, Color.gray, new Color(0.7f, 0.7f, 0.7f, 1.0f), 0.5f, ColorTween.Type.PulseEndless, 0.0f, false, 2);
			for (int i = 0; i < SpritesCount; i++) {
				// Copy i shrinks from scale 4 + i to 1 over the startup time, so copy 0 starts at
				// 4 and copy 3 at 7, while fading from transparent to opaque.
				ScaleTween.StartTween(sprites[i].gameObject, Vector2.one * (4 + i), Vector2.one, StartupAnimDuration, ScaleTween.Type.Linear, 0);
				ColorTween.StartTween(sprites[i].gameObject, new Color(1.0f, 0.9f, 0.8f, 0.0f), new Color(1.0f, 0.9f, 0.8f, 1.0f), StartupAnimDuration, ColorTween.Type.Accelerate, 0.0f, false, 2);
			}
		}
		else
		{
			state.SetState(States.Inactive);
			ColorTween.EndTween(monster.gameObject, true, false, 2);
		}
	}

	private void StartupFinished()
	{
		state.SetState(States.Active);
		for (int i = 0; i < SpritesCount; i++) {
			ColorTween.StartTween(sprites[i].gameObject, new Color(1.0f, 0.9f, 0.8f, 1.0f), new Color(0.8f, 0.9f, 1.0f, 1.0f), ColorCycleDuration, ColorTween.Type.PulseEndless, 0.0f, false, 2);
		}
	}
	
	void Update ()
	{
		state.Update();
		// monster may have been reloaded, causing graphics to update
		for (int i = 0; i < SpritesCount; i++) {
			sprites[i].SetSprite(monster.Sprite.Collection, monster.Sprite.spriteId);
		}
	}
}
