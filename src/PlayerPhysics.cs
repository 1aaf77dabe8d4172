/*
 * Integrates the player's velocity one step at a time; PlayerController calls it with steps of up
 * to 0.02 seconds. Each step applies horizontal acceleration and deceleration with caps, then
 * swimming or gravity on the vertical axis. A jump is an instant kick plus sustained thrust while
 * held, with an optional double jump. PhysicalObject then moves with that velocity and resolves
 * collisions, and its Collisions are read back through this class. The real position is clamped to
 * the current map's width and written to the transform rounded to whole units, while the unrounded
 * position stays in PhysicalObject.
 */
using System;
using UnityEngine;

public class PlayerPhysics : MonoBehaviour
{
  public LayerMask CollisionMask;
  public Vector2 SafeTreshhold;
  public PhysicalObject PhysObject;
  protected Vector2 velocity;
  public float HorizontalAcceleration = 1000f;
  public float HorizontalAirAcceleration = 500f;
  public float SwimmingAcceleration = 1000f;
  public float HorizontalDeceleration = 2000f;
  public float SwimDeceleration = 500f;
  public float SwimWaveVelocity = 10f;
  public float HorizontalAirDeceleration = 800f;
  public float MaxHorizontalVelocity = 120f;
  public float MaxSwimmingVelocity = 150f;
  public float Gravity = 500f;
  public float JumpAcceleration = 1000f;
  public float DoubleJumpAcceleration = 700f;
  public float JumpKickAcceleration = 250f;
  public float MaxFallingSpeed = 250f;
  public float JumpApplyTime = 0.1f;
  /// <summary>
  /// Accumulated time driving the swim bob wave.
  /// </summary>
  protected float dTimeAcc;

  public Vector2 Velocity
  {
    get
    {
      return this.velocity;
    }
    set
    {
      this.velocity = value;
    }
  }

  public PlayerPhysics.CollisionInfo Collisions
  {
    get
    {
      return this.PhysObject.Collisions;
    }
  }

  public bool IsLifted { get; set; }

  public bool IsSwimming { get; set; }

  /// <summary>
  /// Zero when no sustained jump is active; otherwise the seconds of thrust applied so far,
  /// starting at 0.001 so a fresh jump reads as nonzero.
  /// </summary>
  public float StartedJumpingTimer { get; protected set; }

  public bool DidDoubleJump { get; set; }

  public float VerticalSwimVelocity { get; set; }

  public void Move(float deltaTime, int horizontalInput, int verticalInput, bool jumpDown, bool jumpContinuous)
  {
    // Screen and wall corrections run only in the Exploring state.
    if (GameStateManager.Instance.IsExploring())
    {
      this.PhysObject.HandleOutsideScreen();
      this.PhysObject.HandleInsideWalls();
    }
    // Grounded acceleration also applies within the 0.1 second grace window after leaving ground.
    float horizontalAcceleration = this.PhysObject.Collisions.below || PlayerController.Instance.OldCollisionBelow ? this.HorizontalAcceleration : this.HorizontalAirAcceleration;
    float verticalSwimAcceleration = 0.0f;
    float maxVelocity = this.MaxHorizontalVelocity;
    // While preparing a scene change, horizontal velocity is left untouched unless the transition
    // goes left or right.
    if (!GameStateManager.Instance.State.IsState(GameStateManager.GameStates.PreparingChangeScene) || PlayerController.Instance.TransitionDirection == EDirection.Right || PlayerController.Instance.TransitionDirection == EDirection.Left)
    {
      if (this.IsSwimming)
      {
        horizontalAcceleration = this.SwimmingAcceleration;
        verticalSwimAcceleration = this.SwimmingAcceleration;
        maxVelocity = this.MaxSwimmingVelocity;
      }
      // On ground, pushing against the current motion zeroes horizontal speed for an instant turn;
      // the velocity.x != 0 guard matters because Mathf.Sign returns 1 for zero.
      if (this.velocity.x != 0f && horizontalInput != Mathf.Sign(this.velocity.x) && (horizontalInput != 0 && this.PhysObject.Collisions.below))
        this.velocity.x = 0.0f;
      float deceleration = this.PhysObject.Collisions.below ? this.HorizontalDeceleration : this.HorizontalAirDeceleration;
      // Example: acceleration 1000 over a 0.02 step adds 20, reaching the 120 cap after six steps;
      // deceleration below clamps at zero so it never overshoots.
      if (horizontalInput == -1)
      {
        this.velocity.x = Mathf.Max(this.velocity.x - horizontalAcceleration * deltaTime, -maxVelocity);
      }
      else if (horizontalInput == 1)
      {
        this.velocity.x = Mathf.Min(this.velocity.x + horizontalAcceleration * deltaTime, maxVelocity);
      }
      else
      {
        if (this.velocity.x > 0f)
          this.velocity.x = Mathf.Max(0.0f, this.velocity.x - deceleration * deltaTime);
        if (this.velocity.x < 0f)
          this.velocity.x = Mathf.Min(0.0f, this.velocity.x + deceleration * deltaTime);
      }
    }
    if (this.IsSwimming)
    {
      if (jumpDown)
      {
        PlayerController.Instance.Follower.CancelExploreAction();
        this.velocity.y = this.JumpKickAcceleration;
        this.StartedJumpingTimer = 0.001f;
        PlayerController.Instance.Animator.Play("jump");
      }
      else
      {
        // Up or down accelerates toward the cap. With no input at all the player sinks at a third
        // of the rate, down to half the cap (-75 with the default 150). With only horizontal input
        // the swim velocity decays toward zero, with the direction chosen by the sign of
        // velocity.y.
        if (verticalInput == -1)
          this.VerticalSwimVelocity = Mathf.Max(this.VerticalSwimVelocity - verticalSwimAcceleration * deltaTime, -maxVelocity);
        else if (verticalInput == 1)
          this.VerticalSwimVelocity = Mathf.Min(this.VerticalSwimVelocity + verticalSwimAcceleration * deltaTime, maxVelocity);
        else if (horizontalInput == 0)
          this.VerticalSwimVelocity = Mathf.Max(this.VerticalSwimVelocity - verticalSwimAcceleration / 3f * deltaTime, -maxVelocity / 2f);
        else if (this.velocity.y > 0f)
          this.VerticalSwimVelocity = Mathf.Max(0.0f, this.VerticalSwimVelocity - this.SwimDeceleration * deltaTime);
        else if (this.velocity.y < 0f)
          this.VerticalSwimVelocity = Mathf.Min(0.0f, this.VerticalSwimVelocity + this.SwimDeceleration * deltaTime);
        // Adds a sine bob of SwimWaveVelocity amplitude; its phase advances by frame time, one
        // cycle per about 1.57 seconds of accumulated time.
        this.dTimeAcc += Time.deltaTime;
        float swimWave = Mathf.Sin(this.dTimeAcc * 4f) * this.SwimWaveVelocity;
        this.velocity.y = this.VerticalSwimVelocity + swimWave;
        // Upward movement is blocked unless the player is at least half in water.
        if (PlayerController.Instance.CurrentWater == null || !PlayerController.Instance.CurrentWater.IsPlayerHalfInWater())
          this.velocity.y = Mathf.Min(this.velocity.y, 0.0f);
      }
    }
    else
    {
      // Gravity, capped at MaxFallingSpeed, skipped while lifted.
      if (!this.IsLifted)
        this.velocity.y = Mathf.Max(this.velocity.y - this.Gravity * deltaTime, -this.MaxFallingSpeed);
      // A jump starts on ground, or in the grace window while not moving up; the kick sets
      // velocity.y outright.
      if (jumpDown && (PhysObject.Collisions.below || PlayerController.Instance.OldCollisionBelow && velocity.y <= 0f))
      {
          this.velocity.y = this.JumpKickAcceleration;
          this.StartedJumpingTimer = 0.001f;
          PlayerController.Instance.Animator.Play("jump");
      }
      else if (jumpContinuous && this.StartedJumpingTimer > 0f)
      {
        // Holding adds JumpAcceleration for at most JumpApplyTime in total, with the last step
        // trimmed to fit; with the defaults a full hold adds about 1000 * 0.1 = 100 on top of the
        // 250 kick, before gravity. Releasing jump falls to the last branch, which ends the
        // sustained phase.
        float jumpAcceleration = this.JumpAcceleration;
        float jumpStep = Mathf.Min(deltaTime, this.JumpApplyTime - this.StartedJumpingTimer);
        this.velocity.y += jumpAcceleration * jumpStep;
        this.StartedJumpingTimer += jumpStep;
        if (this.StartedJumpingTimer >= this.JumpApplyTime)
          this.StartedJumpingTimer = 0.0f;
      }
      else if (jumpDown && PlayerController.Instance.Inventory.HasUniqueItem(EUniqueItemId.DoubleJumpBoots) && !this.DidDoubleJump)
      {
        if (this.IsLifted)
          PlayerController.Instance.Follower.CancelExploreAction();
        // Keeps a quarter of any upward speed: rising at 100 gives 25 + 700 = 725, falling gives
        // 700.
        this.velocity.y = Mathf.Max(0.0f, this.velocity.y / 4f) + this.DoubleJumpAcceleration;
        PlayerController.Instance.Animator.Play("jump");
        this.DidDoubleJump = true;
      }
      else
        this.StartedJumpingTimer = 0.0f;
    }
    // Ground contact from before this step's move re-arms the double jump.
    if (this.PhysObject.Collisions.below)
      this.DidDoubleJump = false;
    this.PhysObject.UpdateRaycastOrigins();
    // Flags are cleared before the move, so those read afterwards reflect only this step.
    this.PhysObject.ResetCollisions();
    this.PhysObject.Move(ref this.velocity, deltaTime);
    // Touching ground or ceiling stops vertical swim speed; a ceiling also ends jump thrust.
    if (this.Collisions.below || this.Collisions.above)
      this.VerticalSwimVelocity = 0.0f;
    if (this.PhysObject.Collisions.above)
      this.StartedJumpingTimer = 0.0f;
    // Clamps x to Size.x * 30 * 16 - 16, so Size.x 2 allows 0 to 944; skipped while the
    // scene-change animation runs.
    if (PlayerController.Instance.Minimap.CurrentEntry != null && !PlayerController.Instance.IsChangingScenesAnimation)
      this.PhysObject.RealPosition = Utils.VectorChangeX(this.PhysObject.RealPosition, Mathf.Clamp(this.PhysObject.RealPosition.x, 0.0f, PlayerController.Instance.Minimap.CurrentEntry.MapData.Size.x * 30f * 16f - 16f));
    // The transform gets whole-unit coordinates; the fractional position stays in RealPosition for
    // the next step.
    Vector3 roundedPosition = new Vector3((float) Mathf.RoundToInt(this.PhysObject.RealPosition.x), (float) Mathf.RoundToInt(this.PhysObject.RealPosition.y), this.PhysObject.RealPosition.z);
    this.transform.position = roundedPosition;
  }

  public void SaveGame(SaveGameData saveGameData)
  {
    saveGameData.Velocity = this.velocity;
    // Collisions are saved with velocity, so a loaded game resumes with the same contact state.
    saveGameData.CollisionInfo = this.PhysObject.Collisions;
  }

  public void LoadGame(SaveGameData saveGameData)
  {
    this.velocity = saveGameData.Velocity;
    this.PhysObject.Collisions = saveGameData.CollisionInfo;
  }

  public void SetPlayerOnGround(Vector3 position)
  {
    // When Utils.CheckForGround hits a collider, the collider's bottom is placed on the hit point,
    // with y = point.y + size.y / 2 - offset.y; otherwise the position is used as given.
    RaycastHit2D underPosition = Utils.CheckForGround(position, 0.0f, 256f);
    if (null != underPosition.collider)
      position = new Vector3(underPosition.point.x, underPosition.point.y + PlayerController.Instance.Physics.PhysObject.Collider.size.y / 2f - PlayerController.Instance.Physics.PhysObject.Collider.offset.y, 0.0f);
    this.SetPlayerPosition(position);
  }

  public void SetPlayerPosition(Vector3 position, bool resetVelocity = true, float zOffset = 0.0f)
  {
    // Depth is fixed at -0.08 plus zOffset, overriding the given z.
    position.z = -0.08f + zOffset;
    this.PhysObject.SetPosition(position);
    if (!resetVelocity)
      return;
    this.Velocity = Vector2.zero;
  }

  [Serializable]
  public struct CollisionInfo
  {
    public bool above;
    public bool below;
    public bool left;
    public bool right;
    public bool climbingSlope;
    public bool descendingSlope;
    public float slopeAngle;
    public float slopeAngleOld;
    public Vector3 velocityOld;

    /// <summary>
    /// Keeps the previous slope angle in slopeAngleOld before clearing; velocityOld is not touched,
    /// so the landing check in PlayerController can still read it.
    /// </summary>
    public void Reset()
    {
      this.above = this.below = false;
      this.left = this.right = false;
      this.climbingSlope = false;
      this.descendingSlope = false;
      this.slopeAngleOld = this.slopeAngle;
      this.slopeAngle = 0.0f;
    }
  }
}
