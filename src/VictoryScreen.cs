/*
 * Makes the player's fighting monsters hop in turn while the victory screen is active.
 * StartVictoryScreen resets the timer and the cycle and scales the screen in; Update then starts
 * one jump tween every MonsterJumpDelay seconds, and StopVictoryScreen deactivates the object,
 * which halts Update.
 */
using System;
using UnityEngine;

public class VictoryScreen : MonoBehaviour
{
	private void Start()
	{
		base.gameObject.SetActive(false);
	}

	public void StartVictoryScreen()
	{
		// Starting at the full delay makes the first jump fire on the first Update.
		this.dTimeAcc = MonsterJumpDelay;
		this.currentJumpingMonster = 0;
		base.gameObject.SetActive(true);
		ScaleTween.StartTween(base.gameObject, new Vector2(1f, 0f), Vector2.one, 0.2f, ScaleTween.Type.Linear, 0f);
	}

	public void StopVictoryScreen()
	{
		base.gameObject.SetActive(false);
	}

	private void Update()
	{
		this.dTimeAcc += Time.deltaTime;
		if (this.dTimeAcc >= MonsterJumpDelay)
		{
			// Slots past the current PlayerMonsters count produce no jump, only a pause.
			if (this.currentJumpingMonster < GameController.Instance.Combat.PlayerMonsters.Count)
			{
				Monster monster = GameController.Instance.Combat.PlayerMonsters[this.currentJumpingMonster];
				PositionTween.StartTween(monster.gameObject, monster.transform.position, monster.transform.position + Vector3.up * MonsterJumpHeight, MonsterJumpDuration, PositionTween.Type.Jump, 0f);
			}
			// The cycle runs through every slot up to ACTIVE_MONSTER_COUNT; subtracting the delay
			// instead of zeroing keeps the leftover time, so 0.53 s becomes 0.03 s.
			this.currentJumpingMonster = (this.currentJumpingMonster + 1) % Constants.ACTIVE_MONSTER_COUNT;
			this.dTimeAcc -= MonsterJumpDelay;
		}
	}

	private const float MonsterJumpDelay = 0.5f;

	private const float MonsterJumpHeight = 12f;

	/// <summary>
	/// Longer than MonsterJumpDelay, so the jumps of consecutive monsters overlap.
	/// </summary>
	private const float MonsterJumpDuration = 0.75f;

	private float dTimeAcc;

	private int currentJumpingMonster;
}
