/*
 * Moves a living monster that the player does not own and that is not a champion, on foot around
 * its encounter point while exploring. A state machine cycles through Idle, Walking and Jumping.
 * The state functions set the target horizontal speed or launch a jump. Update then applies
 * acceleration and gravity, moves through PhysicalObject and snaps the transform to whole units.
 * While walking, an optional hop sized by the monster's JumpOffset is added only to the drawn
 * position, not the physics position.
 */
using UnityEngine;

public class MonsterGroundBehavior : MonsterBehavior
{
    public float JumpChance = 0.25f;
    public float NoIdleChance = 0.2f;

    public FloatRange IdleTime = new FloatRange(0.5f, 3f);
    public FloatRange WalkingTime = new FloatRange(0.5f, 2f);

    public FloatRange MovementSpeed = new FloatRange(60f, 80f);
    public FloatRange JumpHorizontalSpeed = new FloatRange(0f, 80f);
    public FloatRange JumpVerticalSpeed = new FloatRange(240f, 300f);

    private StateMachine<BehaviorState> state = new StateMachine<BehaviorState>();
    private Vector2 velocity = new Vector2();
    private float horizontalTargetVelocity = 0;

    private float jumpOffsetTimer = 0;
    private float jumpOffset = 0;

    private Monster monster;

    public enum BehaviorState
    {
        Idle,
        Walking,
        Jumping
    }

    private void Awake()
    {
        monster = GetComponent<Monster>();
        state.GetState(BehaviorState.Idle).UpdateFunction = UpdateIdle;
        state.GetState(BehaviorState.Walking).UpdateFunction = UpdateWalking;
        state.GetState(BehaviorState.Jumping).UpdateFunction = UpdateJumping;

        PhysObject = gameObject.AddComponent<PhysicalObject>();
    }

    private void Update()
    {
        if (GameController.Instance == null)
            return;
        if (monster.BelongsToPlayer || monster.IsDead() || !GameStateManager.Instance.State.IsState(GameStateManager.GameStates.Exploring) || monster.Encounter.IsChampion)
            return;

        state.Update();

        float dTime = Mathf.Min(Time.deltaTime, 0.1f);

        velocity.x += Mathf.Sign(horizontalTargetVelocity - velocity.x) * Mathf.Min(Mathf.Abs(horizontalTargetVelocity - velocity.x), 1000f * dTime);
        // Gravity pulls every frame, and falling speed is capped at MaxFallingSpeed from the
        // player's physics settings.
        velocity.y = Mathf.Max(velocity.y - PlayerController.Instance.Physics.Gravity * dTime, -PlayerController.Instance.Physics.MaxFallingSpeed);

        if (velocity != Vector2.zero)
        {
            PhysObject.UpdateRaycastOrigins();
            PhysObject.ResetCollisions();

            PhysObject.Move(ref velocity, dTime);

            PhysObject.RealPosition = Utils.VectorChangeX(PhysObject.RealPosition, Mathf.Clamp(PhysObject.RealPosition.x, 0, PlayerController.Instance.Minimap.CurrentEntry.MapData.Size.x * 30 * 16 - 16));

            Vector3 newPosition = new Vector3(Mathf.RoundToInt(PhysObject.RealPosition.x), Mathf.RoundToInt(PhysObject.RealPosition.y), PhysObject.RealPosition.z);
            // jumpOffset lifts only the rendered position; movement still works from RealPosition.
            transform.position = newPosition + Vector3.up * Mathf.RoundToInt(jumpOffset);
        }
    }

    private void StartIdle()
    {
        monster.PlayAnimation("idle");

        horizontalTargetVelocity = 0;
        state.SetState(BehaviorState.Idle, IdleTime.Random());
    }

    private void StartWalking()
    {
        monster.PlayAnimation("startWalk");

        horizontalTargetVelocity = MovementSpeed.Random() * monster.Direction;
        state.SetState(BehaviorState.Walking, WalkingTime.Random());
    }

    /// <summary>
    /// Near a bound (within half the jump's horizontal speed) the jump is turned inward. Example:
    /// encounter x 100, range 50 and speed 40 make it face right when below x 70. The horizontal
    /// target is set to the jump speed, so air speed holds.
    /// </summary>
    private void StartJump()
    {
        float horizontalJumpSpeed = JumpHorizontalSpeed.Random();

        if (transform.position.x < monster.Encounter.transform.position.x - monster.Encounter.MonsterBoundsRange + horizontalJumpSpeed / 2)
            monster.SetDirection(1);
        else if (transform.position.x > monster.Encounter.transform.position.x + monster.Encounter.MonsterBoundsRange - horizontalJumpSpeed / 2)
            monster.SetDirection(-1);

        velocity.x = horizontalJumpSpeed * monster.Direction;
        horizontalTargetVelocity = velocity.x;
        monster.PlayAnimation("jump");

        velocity.y = JumpVerticalSpeed.Random();
        // A duration of 0 means the jump ends only when UpdateJumping finds ground below.
        state.SetState(BehaviorState.Jumping, 0);
    }

    /// <summary>
    /// Picks left or right at random, but faces toward the encounter when outside its horizontal
    /// range.
    /// </summary>
    private void DetermineDirection()
    {
        int direction = Random.Range(0f, 1f) > 0.5f ? -1 : 1;
        if (transform.position.x < monster.Encounter.transform.position.x - monster.Encounter.MonsterBoundsRange)
            direction = 1;
        else if (transform.position.x > monster.Encounter.transform.position.x + monster.Encounter.MonsterBoundsRange)
            direction = -1;

        monster.SetDirection(direction);
    }

    private void UpdateIdle()
    {
        if (state.GetTimePassedInPercent() >= 1f)
        {
            DetermineDirection();

            if (Random.Range(0f, 1f) < JumpChance)
            {
                StartJump();
            }
            else
            {
                StartWalking();
            }
        }
    }

    private void UpdateWalking()
    {
        // A hop cycle lasts JumpFrequence seconds. The first 80% traces 1 − (2t − 1)² scaled by
        // JumpOffset, and the last 20% stays at 0. Example with JumpOffset 4: at 40% of the cycle
        // t is 0.5 and the offset peaks at 4; at 20% t is 0.25 and the offset is 3.
        if (monster.JumpOffset > 0)
        {
            jumpOffsetTimer += Mathf.Min(0.1f, Time.deltaTime);
            float timePercent = jumpOffsetTimer / monster.JumpFrequence;
            if (timePercent > 1)
            {
                timePercent--;
                jumpOffsetTimer -= monster.JumpFrequence;
            }
            if (timePercent < 0.8f)
            {
                timePercent /= 0.8f;
                jumpOffset = monster.JumpOffset * (1f - Mathf.Pow(timePercent * 2 - 1, 2));
            }
            else
            {
                jumpOffset = 0f;
            }
        }

        if ((transform.position.x < monster.Encounter.transform.position.x - monster.Encounter.MonsterBoundsRange && monster.Direction == -1) ||
           (transform.position.x > monster.Encounter.transform.position.x + monster.Encounter.MonsterBoundsRange && monster.Direction == 1) ||
            state.GetTimePassedInPercent() >= 1f)
        {
            // State changes wait until the hop is back at 0.
            if (jumpOffset == 0f)
            {
                if (Random.Range(0f, 1f) < NoIdleChance)
                {
                    int oldDirection = monster.Direction;
                    DetermineDirection();

                    // A jump can follow a walk only when the direction is unchanged.
                    if (oldDirection == monster.Direction && Random.Range(0f, 1f) < JumpChance)
                    {
                        StartJump();
                    }
                    else
                    {
                        StartWalking();
                    }
                }
                else
                {
                    StartIdle();
                }
            }
        }
    }

    private void UpdateJumping()
    {
        // Switches to the falling animation once, when the monster descends while the jump clip is
        // still playing.
        if (velocity.y < 0 && monster.Animator.CurrentClip.name == "jump")
        {
            monster.PlayAnimation("startFalling");
        }

        if (PhysObject.Collisions.below)
        {
            StartIdle();
        }
    }
}
