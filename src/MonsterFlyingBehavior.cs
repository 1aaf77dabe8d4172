/*
 * Moves a living monster that the player does not own and that is not a champion around its
 * encounter point while exploring. It alternates Idle and Moving states of random length. The
 * state functions choose a direction and target speed. Update eases the real velocity toward that
 * target plus a sine bob, moves through PhysicalObject and snaps the transform to whole units.
 * DetermineDirection keeps the monster within MonsterBoundsRange of the encounter horizontally and
 * within 0.3 of that range vertically.
 */
using UnityEngine;

public class MonsterFlyingBehavior : MonsterBehavior
{
    /// <summary>
    /// Chance that a finished move leads straight into another move instead of idling.
    /// </summary>
    public float NoIdleChance = 0.6f;

    public FloatRange IdleTime = new FloatRange(0.5f, 3f);
    public FloatRange MovingTime = new FloatRange(0.5f, 2f);

    public FloatRange HorizontalMovementSpeed = new FloatRange(30f, 80f);
    public FloatRange VerticalMovementSpeed = new FloatRange(0f, 50f);

    private StateMachine<BehaviorState> state = new StateMachine<BehaviorState>();
    private Vector2 velocity = new Vector2();
    private Vector2 targetVelocity = new Vector2();

    private Monster monster;

    private float dTimeAcc = 0;
    private int verticalDirection = 0;

    public enum BehaviorState
    {
        Idle,
        Moving
    }

    private void Awake()
    {
        monster = GetComponent<Monster>();
        state.GetState(BehaviorState.Idle).UpdateFunction = UpdateIdle;
        state.GetState(BehaviorState.Moving).UpdateFunction = UpdateMoving;

        PhysObject = gameObject.AddComponent<PhysicalObject>();

        // Random.Range with int arguments gives 0 to 4, so monsters start their bob at different
        // phases.
        dTimeAcc = Random.Range(0, 5);
    }

    private void Update()
    {
        if (GameController.Instance == null)
            return;
        if (monster.BelongsToPlayer || monster.IsDead() || !GameStateManager.Instance.State.IsState(GameStateManager.GameStates.Exploring) || monster.Encounter.IsChampion)
            return;

        dTimeAcc += Time.deltaTime;

        state.Update();

        // Frame time is capped at 0.1 s, so one long frame cannot move the monster too far.
        float dTime = Mathf.Min(Time.deltaTime, 0.1f);

        Vector2 flyingVelocity = targetVelocity + GetFlyingOffsetVelocity();

        // Speed approaches the target by at most 1000 × dTime per frame, about 16.7 at 60 frames
        // per second.
        velocity.x += Mathf.Sign(flyingVelocity.x - velocity.x) * Mathf.Min(Mathf.Abs(flyingVelocity.x - velocity.x), 1000f * dTime);
        // Vertical speed is accumulated each frame, so it eases toward the bobbing
        // target like the horizontal speed.
        velocity.y += Mathf.Sign(flyingVelocity.y - velocity.y) * Mathf.Min(Mathf.Abs(flyingVelocity.y - velocity.y), 1000f * dTime);

        if (velocity != Vector2.zero)
        {
            PhysObject.HandleInsideWalls();

            PhysObject.UpdateRaycastOrigins();
            PhysObject.ResetCollisions();

            PhysObject.Move(ref velocity, dTime);

            // Keeps x between 0 and a limit taken from the current map's width.
            PhysObject.RealPosition = Utils.VectorChangeX(PhysObject.RealPosition, Mathf.Clamp(PhysObject.RealPosition.x, 0, PlayerController.Instance.Minimap.CurrentEntry.MapData.Size.x * 30 * 16 - 16));

            transform.position = new Vector3(Mathf.RoundToInt(PhysObject.RealPosition.x), Mathf.RoundToInt(PhysObject.RealPosition.y), PhysObject.RealPosition.z);
        }
    }

    /// <summary>
    /// Vertical bob with amplitude 20 and a period of π seconds.
    /// </summary>
    private Vector2 GetFlyingOffsetVelocity()
    {
        return new Vector2(0, Mathf.Sin(dTimeAcc * 2) * 20);
    }

    private void StartIdle()
    {
        targetVelocity = Vector2.zero;
        state.SetState(BehaviorState.Idle, IdleTime.Random());
    }

    private void StartMoving()
    {
        targetVelocity = new Vector2(HorizontalMovementSpeed.Random() * monster.Direction, VerticalMovementSpeed.Random() * verticalDirection);
        state.SetState(BehaviorState.Moving, MovingTime.Random());
    }

    /// <summary>
    /// Keeps the current facing with a 70% chance but turns back toward the encounter when outside
    /// its range. Vertical direction is a coin flip with the same override at 0.3 of the range.
    /// </summary>
    private void DetermineDirection()
    {
        int direction = monster.Direction;
        if (Random.Range(0f, 1f) > 0.7f)
            direction *= -1;

        if (transform.position.x < monster.Encounter.transform.position.x - monster.Encounter.MonsterBoundsRange)
            direction = 1;
        else if (transform.position.x > monster.Encounter.transform.position.x + monster.Encounter.MonsterBoundsRange)
            direction = -1;

        monster.SetDirection(direction);

        verticalDirection = Random.Range(0f, 1f) > 0.5f ? -1 : 1;
        if (transform.position.y < monster.Encounter.transform.position.y - monster.Encounter.MonsterBoundsRange * 0.3f)
            verticalDirection = 1;
        else if (transform.position.y > monster.Encounter.transform.position.y + monster.Encounter.MonsterBoundsRange * 0.3f)
            verticalDirection = -1;
    }

    private void UpdateIdle()
    {
        if (state.GetTimePassedInPercent() >= 1f)
        {
            DetermineDirection();

            StartMoving();
        }
    }

    /// <summary>
    /// Ends a move early when the monster is out of bounds and still heading further out, or when
    /// the move's time has run out.
    /// </summary>
    private void UpdateMoving()
    {
        if ((transform.position.x < monster.Encounter.transform.position.x - monster.Encounter.MonsterBoundsRange && monster.Direction == -1) ||
           (transform.position.x > monster.Encounter.transform.position.x + monster.Encounter.MonsterBoundsRange && monster.Direction == 1) ||
           (transform.position.y < monster.Encounter.transform.position.y - monster.Encounter.MonsterBoundsRange * 0.3f && verticalDirection == -1) ||
           (transform.position.y > monster.Encounter.transform.position.y + monster.Encounter.MonsterBoundsRange * 0.3f && verticalDirection == 1) ||
            state.GetTimePassedInPercent() >= 1f)
        {
            if (Random.Range(0f, 1f) < NoIdleChance)
            {
                DetermineDirection();

                StartMoving();
            }
            else
            {
                StartIdle();
            }
        }
    }
}
