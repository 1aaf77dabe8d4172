/*
 * Runs the player's side of the combat start as a timed state chain: fade out for 0.5 seconds,
 * pause for 1.1 seconds, then fade in for 0.3 seconds into Combat. On entering the pause, the
 * player is moved to the combat position and turned to face the combat direction. Start wires the
 * states, StartCombat enters the chain and Update advances it every frame. StartCombat needs
 * State, which exists only after Start.
 */
using System;
using UnityEngine;

public class PlayerStateManager : MonoBehaviour
{
  private PlayerController player;
  private tk2dSprite sprite;
  private const float CombatStartFadeoutTime = 0.5f;
  private const float CombatStartPauseTime = 1.1f;
  private const float CombatStartFadeinTime = 0.3f;

  public StateMachine<PlayerStateManager.States> State { get; private set; }

  private void Awake()
  {
    this.player = this.GetComponent<PlayerController>();
    this.sprite = this.GetComponent<tk2dSprite>();
  }

  private void Start()
  {
    this.State = new StateMachine<PlayerStateManager.States>();
    this.State.GetState(PlayerStateManager.States.CombatStartFadeout).FollowUpState = PlayerStateManager.States.CombatStartPause;
    this.State.GetState(PlayerStateManager.States.CombatStartFadeout).StateDefaultDuration = CombatStartFadeoutTime;
    this.State.GetState(PlayerStateManager.States.CombatStartPause).StateEnterFunction = new StateFunction(this.TransitionToCombatPos);
    this.State.GetState(PlayerStateManager.States.CombatStartPause).FollowUpState = PlayerStateManager.States.CombatStartFadein;
    this.State.GetState(PlayerStateManager.States.CombatStartPause).StateDefaultDuration = CombatStartPauseTime;
    this.State.GetState(PlayerStateManager.States.CombatStartFadein).UpdateFunction = new StateFunction(this.StateCombatFadeIn);
    this.State.GetState(PlayerStateManager.States.CombatStartFadein).FollowUpState = PlayerStateManager.States.Combat;
    this.State.GetState(PlayerStateManager.States.CombatStartFadein).StateDefaultDuration = CombatStartFadeinTime;
  }

  public void StartCombat()
  {
    this.State.SetState(PlayerStateManager.States.CombatStartFadeout, CombatStartFadeoutTime);
    // The animation stays paused until TransitionToCombatPos resumes it.
    this.player.Animator.Pause();
    // The sprite flashes from gray to white in 0.2 seconds, then fades to transparent in 0.3,
    // together matching the 0.5 second fadeout.
    ColorTween.StartTween(this.gameObject, GameDefines.Gray, GameDefines.White, 0.2f, ColorTween.Type.Linear, 0.0f, false, 0, false);
    ColorTween.QueueTween(this.gameObject, GameDefines.White, GameDefines.WhiteZeroA, 0.3f, ColorTween.Type.Linear, 0.0f, false, 0);
  }

  private void Update()
  {
    this.State.Update();
  }

  private void StateCombatFadeIn()
  {
    // Alpha rises with the elapsed fraction of the fadein while the tint stays half gray.
    this.sprite.color = new Color(0.5f, 0.5f, 0.5f, this.State.GetTimePassedInPercent());
  }

  private void TransitionToCombatPos()
  {
    this.player.Animator.Play("idle");
    this.player.Animator.Resume();
    // Stored before the move, so PreCombatPosition holds the exploration spot.
    this.player.PreCombatPosition = this.transform.position;
    this.player.Physics.SetPlayerPosition(this.player.CombatPosition);
    this.player.SetDirection(CombatController.Instance.Direction);
  }

  public enum States
  {
    Exploring,
    CombatStartFadeout,
    CombatStartPause,
    CombatStartFadein,
    CombatStartFadeinColor,
    Combat,
  }
}
