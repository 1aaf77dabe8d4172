/*
 * Moves a companion sprite that trails the player. Each RecordFrame call passes in the player's
 * position and grounded flag. Airborne stretches are stored as jumps, each a list of positions
 * with frame durations. The follower then moves by state: walkers head for the first queued jump's
 * takeoff point and replay that jump frame by frame, while flyers fly straight at the player.
 * Attack and explore actions first dash to an offset from the player and then hand control to the
 * monster's ExploreAbility. Showing, hiding, monster swaps and forced positions run through 0.2 s
 * fades and timers, with NextMonster applied when the follower reappears.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PlayerFollower : MonoBehaviour {

    public tk2dBaseSprite Sprite;
    public tk2dSpriteAnimator Animator;

    public Monster Monster { get; set; }

    public int Direction { get; protected set; }
    public bool UsedActionInAir { get; protected set; }

    /// <summary>
    /// Distance band around the player. Below Min the follower stops. Above Max, or after idling
    /// more than 0.5 s beyond Min + 10, it starts following. The band also maps distance onto
    /// speed.
    /// </summary>
    public FloatRange PlayerDistanceRange = new FloatRange(32, 80);

    /// <summary>
    /// Target speed is read off linearly from distance. With the defaults, distance 32 gives 100,
    /// 56 gives 135, 80 gives 170, and 104 extrapolates to 205. Max also caps how fast ground
    /// movement adjusts height, per second.
    /// </summary>
    public FloatRange SpeedDistanceScaling = new FloatRange(100, 170);

    /// <summary>
    /// Largest change of currentSpeed per second.
    /// </summary>
    public float Acceleration = 750.0f;
    /// <summary>
    /// Seconds the dash from beforeAttackPosition to attackPosition lasts.
    /// </summary>
    public float DashingForAttackTime = 0.1f;

    /// <summary>
    /// Jump being recorded while the player is airborne; null while the player is grounded.
    /// </summary>
    protected JumpRecord currentJumpRecord;
    /// <summary>
    /// Jump being replayed; while it is non-null, the Following state replays it instead of
    /// walking.
    /// </summary>
    protected JumpRecord currentFollowerJump;
    /// <summary>
    /// Recorded jumps waiting to be replayed, oldest first. The first one's takeoff point is the
    /// walking target.
    /// </summary>
    protected List< JumpRecord > jumpRecords = new List<JumpRecord>();

    /// <summary>
    /// Time already spent inside the replay frame at currentJumpFrame.
    /// </summary>
    protected float currentDelta;
    protected int currentJumpFrame = 0;

    protected struct JumpFrameData
    {
        public Vector3 Position;
        /// <summary>
        /// Time from this frame to the next one. It stays 0 on the newest frame until the following
        /// frame is recorded.
        /// </summary>
        public float dTime;
    }

    protected class JumpRecord
    {
        public List< JumpFrameData > Frames = new List<JumpFrameData>();
    }

    /// <summary>
    /// While true, RecordFrame skips all movement.
    /// </summary>
    protected bool forcePosition = false;
    /// <summary>
    /// Stops ClearForcedPosition from starting again during its 0.2 s fade.
    /// </summary>
    protected bool isClearingForcePosition = false;

    protected Monster beforeForcePositionMonster;

    protected MonsterVisuals visuals;

    /// <summary>
    /// Seconds spent idle while more than PlayerDistanceRange.Min + 10 from the player.
    /// </summary>
    protected float notFollowingTime = 0.0f;

    /// <summary>
    /// Unrounded ground-level position, used as the base for movement. transform.position is the
    /// rounded, raised copy.
    /// </summary>
    protected Vector3 lastPosition;
    protected Vector3 lastRecordPosition;

    protected float lastDTime;
    protected float currentSpeed = 0.0f;
    protected float targetSpeed;

    /// <summary>
    /// Accumulates time for the hop cycle in ProgressGroundMovement.
    /// </summary>
    protected float jumpTimer = 0.0f;

    public enum FollowerState
    {
        Idle = 0,

        Following = 1,

        DashingForAttack = 2,

        UsingExploreAction = 3,
    }

    public FollowerState State { get; protected set; }

    protected Vector3 beforeAttackPosition;
    protected Vector3 attackPosition;

    /// <summary>
    /// True during a fade-out; StartAttackAction treats it like being hidden.
    /// </summary>
    protected bool isFadingOut;

    /// <summary>
    /// Monster whose visuals are applied when the follower is next shown, either by a grounded
    /// RecordFrame or by StartAttackAction.
    /// </summary>
    public Monster NextMonster { get; protected set; }

    /// <summary>
    /// Accumulated frame time. It drives dash progress and the flying bob, and is reset when a dash
    /// starts, an action starts, or the follower hides.
    /// </summary>
    public float DTimeAcc { get; set; }

    public bool CanUseAction()
    {
        ExploreAbility action = Monster.ExploreAction.GetComponent<ExploreAbility>();
        // The player must be grounded unless the ability works in the air. UsedActionInAir is only
        // cleared by a grounded RecordFrame.
        bool canBeUsed = (PlayerController.Instance.Physics.Collisions.below || action.CanUseInAir());
        return !IsAttacking() && !UsedActionInAir && canBeUsed && action.CanBeUsed();
    }

    public bool IsAttacking()
    {
        return State == FollowerState.DashingForAttack ||
               State == FollowerState.UsingExploreAction;
    }


	void Awake()
	{
        // MonsterVisuals sits on the sprite's object and owns the particle effects that Pause,
        // Unpause and SetVisible toggle.
        visuals = Sprite.gameObject.AddComponent< MonsterVisuals >();
        Animator.AnimationCompleted += OnAnimationCompleted;
    }

    /// <summary>
    /// Intro clips roll into their looping clips once they finish.
    /// </summary>
    void OnAnimationCompleted(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
    {
        if (clip.name == "startFalling")
        {
            PlayAnimation("falling");
        }
        else if (clip.name == "startWalk")
        {
            PlayAnimation("walk");
        }
    }

    public void RecordFrame(Vector3 position, bool isGrounded)
    {
        // The player has just left the ground, so a new record starts with the takeoff position.
        if (currentJumpRecord == null && !isGrounded)
        {
            currentJumpRecord = new JumpRecord();
            currentJumpRecord.Frames.Add(new JumpFrameData() { Position = position, dTime = 0.0f });
            jumpRecords.Add(currentJumpRecord);
        }

        // On the player's landing, a hidden follower is shown again, taking on any pending monster
        // first.
        if (isGrounded && !isVisible)
        {
            if (NextMonster != null)
            {
                SetVisuals(NextMonster);
                NextMonster = null;
            }

            SetVisible(true);
        }

        lastRecordPosition = position;

        if (currentJumpRecord != null)
        {
            // The previous frame's duration is only known now. The struct is a copy, so it must be
            // written back into the list.
            JumpFrameData frame = currentJumpRecord.Frames[currentJumpRecord.Frames.Count - 1];
            frame.dTime = Time.deltaTime;
            currentJumpRecord.Frames[currentJumpRecord.Frames.Count - 1] = frame;

            currentJumpRecord.Frames.Add(new JumpFrameData() { Position = position, dTime = 0.0f });
            // Landing closes the record, and short hops are thrown away.
            if (isGrounded)
            {
                CheckIfJumpIsRedundant(currentJumpRecord);
                currentJumpRecord = null;
            }
        }

        DTimeAcc += Time.deltaTime;
      
        if (isGrounded)
        {
            // Landing allows another action to be used.
            UsedActionInAir = false;

            if (State == FollowerState.UsingExploreAction && Monster.ExploreAction.GetComponent< ExploreAbility >().EndActionOnGrounded)
            {
                Monster.ExploreAction.GetComponent<ExploreAbility>().FinishAction();
                State = FollowerState.Idle;
            }
        }

        if (!forcePosition)
        {
            // Gap between the follower's ground position and the player's reported position.
            float playerDistance = Vector3.Distance(lastPosition, position);

            if (State == FollowerState.UsingExploreAction )
            {
                UpdateExploreAction();
            }
            else if (State == FollowerState.DashingForAttack)
            {
                ProgressDashMovement();
            }
            else if (State == FollowerState.Following)
            {
                // Linear map from distance to speed, worked through on SpeedDistanceScaling.
                targetSpeed = Mathf.Max(0, SpeedDistanceScaling.Min +
                    (SpeedDistanceScaling.Max - SpeedDistanceScaling.Min) * 
                    (playerDistance - PlayerDistanceRange.Min) / 
                    (PlayerDistanceRange.Max - PlayerDistanceRange.Min));

                // currentSpeed moves toward targetSpeed by at most Acceleration * deltaTime. From
                // 0 toward 170 at 0.02 s frames, it rises by 15 a frame.
                currentSpeed += Mathf.Sign(targetSpeed - currentSpeed) *
                    Mathf.Min(Mathf.Abs(targetSpeed - currentSpeed),
                    Acceleration * Time.deltaTime);

                // A walker fully inside a wall is hidden and shown again. Showing clears its state
                // and respawns it near the player.
                if (IsInsideWall())
                {
                    SetVisible(false);
                    SetVisible(true);
                }
                else if (Monster.FlyingOffset > 0 || currentFollowerJump == null)
                {
                    if (Monster.FlyingOffset > 0)
                    {
                        ProgressFlyingMovement();
                    }
                    else
                    {
                        ProgressGroundMovement();
                    }

                    if (playerDistance < PlayerDistanceRange.Min)
                    {
                        State = FollowerState.Idle;
                        PlayAnimation("idle");
                    }
                }
                else
                {
                    // A jump is being replayed, so replay time advances.
                    currentDelta += Time.deltaTime;                    
                    ProgressJumpMovement();
                }
            }
            else
            {
                // Idle: re-applying the position refreshes the flying bob and the rounding.
                SetPosition(lastPosition);

                float direction = Mathf.Sign(PlayerController.Instance.transform.position.x - transform.position.x);
                float deltaX = Mathf.Abs(PlayerController.Instance.transform.position.x - transform.position.x);

                // The one-unit threshold keeps the follower from flipping when it stands almost
                // level with the player.
                if (direction != 0.0f && deltaX >= 1.0f)
                {
                    SetDirection(direction);
                }

                if (playerDistance > PlayerDistanceRange.Min + 10.0f)
                {
                    notFollowingTime += Time.deltaTime;
                }
                else
                {
                    notFollowingTime = 0.0f;
                }

                // With the defaults, the follower starts at over 80 units, or after idling more
                // than 0.5 s beyond 42.
                if (playerDistance > PlayerDistanceRange.Max || notFollowingTime > 0.5f)
                {
                    StartFollowing();
                    currentSpeed = 0.0f;
                    notFollowingTime = 0.0f;
                }
            }
        }
        else if (GameStateManager.Instance.IsExploring())
        {
            ClearForcedPosition();
        }
    }

    void StartFollowing()
    {
        State = FollowerState.Following;
        PlayAnimation("startWalk");
    }
    

    /// <summary>
    /// Returns the first queued jump's takeoff point. With no jumps queued, it returns the player's
    /// feet: the position lowered by half the sprite height, rounded.
    /// </summary>
    protected Vector3 GetFollowerTarget()
    {
        if (jumpRecords.Count > 0)
        {
            return jumpRecords[0].Frames[0].Position;
        }


        return PlayerController.Instance.transform.position + Vector3.down * 
            Mathf.RoundToInt(PlayerController.Instance.Sprite.GetUntrimmedBounds().size.y / 2.0f);
    }

    /// <summary>
    /// Drops a finished jump whose endpoints differ by under 20 horizontally and under 8
    /// vertically, since walking covers it. The jump currently being replayed is kept.
    /// </summary>
    void CheckIfJumpIsRedundant(JumpRecord jumpRecord)
    {
        if (jumpRecord == currentFollowerJump)
        {
            return;
        }

        Vector3 startPosition = jumpRecord.Frames[0].Position;
        Vector3 endPosition = jumpRecord.Frames[jumpRecord.Frames.Count - 1].Position;

        if (Mathf.Abs(startPosition.x - endPosition.x) < 20 &&
            Mathf.Abs(startPosition.y - endPosition.y) < 8)
        {
            jumpRecords.Remove(jumpRecord);
        }
    }

    void ProgressJumpMovement()
    {
        // Spends currentDelta across frame durations to find the current segment. With durations
        // 0.016 and 0.016 and currentDelta 0.02, it lands in frame 1 with 0.004 left, a quarter of
        // the way through. The last frame's duration of 0 always lets the loop step past it.
        while (currentJumpFrame < currentFollowerJump.Frames.Count && 
                currentDelta > currentFollowerJump.Frames[currentJumpFrame].dTime)
        {
            currentDelta -= currentFollowerJump.Frames[currentJumpFrame].dTime;
            ++currentJumpFrame;
        }

        // Replay done: the follower snaps to the landing point, plays the landing sound and dust,
        // and either idles or walks on. Clearing currentFollowerJump returns the Following state
        // to walking.
        if (currentJumpFrame >= currentFollowerJump.Frames.Count - 1)
        {
            float playerDistance = Vector3.Distance(transform.position, PlayerController.Instance.transform.position);

            if (playerDistance < PlayerDistanceRange.Min)
            {
                State = FollowerState.Idle;
                PlayAnimation("idle");
            }
            else
            {
                PlayAnimation("startWalk");
            }
            
            SetPosition(currentFollowerJump.Frames[currentFollowerJump.Frames.Count - 1].Position);

            GameController.Instance.SFX.PlaySFX(GameController.Instance.SFX.SFXLanding);

            GameObject particleEffect = GameObject.Instantiate(PlayerController.Instance.LandingParticleEffect);
            // Dust goes near the bottom of the sprite, raised by 3 units, at a slightly lower z.
            particleEffect.transform.position = transform.position + Vector3.down * 
                Mathf.RoundToInt(Sprite.GetUntrimmedBounds().size.y / 2.0f - 3.0f) + Vector3.back * 0.06f;

            currentFollowerJump = null;
            jumpTimer = 0.0f;
        }
        else
        {
            Vector3 currentFrameMovement = currentFollowerJump.Frames[currentJumpFrame].Position;
            Vector3 nextFrameMovement = currentFollowerJump.Frames[currentJumpFrame + 1].Position;

            SetPosition(currentFrameMovement + (nextFrameMovement - currentFrameMovement) * currentDelta / currentFollowerJump.Frames[currentJumpFrame].dTime);

            float horizontalMovement = nextFrameMovement.x - currentFrameMovement.x;
            float direction = Mathf.Sign(horizontalMovement);

            // Facing only follows segments moving faster than 10 units per second horizontally, so
            // near-vertical motion keeps the current facing.
            if (Mathf.Abs(horizontalMovement) / currentFollowerJump.Frames[currentJumpFrame].dTime > 10.0f)
            {
                SetDirection(direction);
            }

            float verticalMovement = nextFrameMovement.y - currentFrameMovement.y;

            // Switches between rising and falling clips by the sign of the segment's vertical
            // movement.
            if (Animator.CurrentClip.name == "jump" && verticalMovement < 0.0f)
            {
                PlayAnimation("startFalling");
            }
            else if (Animator.CurrentClip.name == "startFalling" || Animator.CurrentClip.name == "falling")
            {
                if (verticalMovement > 0.0f)
                {
                    PlayAnimation("jump");
                }
            }
        }
    }

    /// <summary>
    /// Advances the ability each frame. When it finishes, the follower resumes following if a
    /// replay is pending, otherwise it idles.
    /// </summary>
    void UpdateExploreAction()
    {
        Monster.ExploreAction.GetComponent< ExploreAbility >().UpdateAction();
        if (Monster.ExploreAction.GetComponent< ExploreAbility >().IsFinished())
        {
            Monster.ExploreAction.GetComponent<ExploreAbility>().FinishAction();

            if (currentFollowerJump != null)
            {
                StartFollowing();
            }
            else
            {
                State = FollowerState.Idle;
                PlayAnimation("idle");
            }
        }
    }

    /// <summary>
    /// Ends any running action and removes its leftovers. A dashing or acting follower goes back to
    /// following. Does nothing when there is no Monster.
    /// </summary>
    public void CancelExploreAction()
    {
        if (Monster == null)
        {
            return;
        }

        if (State == FollowerState.UsingExploreAction)
        {
            Monster.ExploreAction.GetComponent<ExploreAbility>().FinishAction();
        }

        Monster.ExploreAction.GetComponent<ExploreAbility>().RemoveRemainings();
        if (State != FollowerState.Idle && State != FollowerState.Following)
        {
            StartFollowing();
        }
    }

    void ProgressDashMovement()
    {
        // Linear dash. With the default 0.1 s, at DTimeAcc 0.05 the follower is halfway.
        float timer = Mathf.Clamp01(DTimeAcc / DashingForAttackTime);

        SetPosition(beforeAttackPosition + (attackPosition - beforeAttackPosition) * timer);

        if (timer >= 1.0f)
        {
            ExploreAbility action = Monster.ExploreAction.GetComponent< ExploreAbility >();

            // When the player is fully in water the ability must allow water use; otherwise it
            // must allow use outside water. If not, the action is cancelled.
            bool isInWater = PlayerController.Instance.CurrentWater != null && PlayerController.Instance.CurrentWater.IsPlayerFullInWater();
            bool canPerform = (isInWater && action.CanUseInWater()) || (!isInWater && action.CanUseOutsideWater());

            if (canPerform)
            {
                State = FollowerState.UsingExploreAction;
                action.StartAction();
                // Stays set even if the player is on the ground, until the next grounded
                // RecordFrame clears it.
                UsedActionInAir = true;
                DTimeAcc = 0.0f;
            }
            else
            {
                CancelExploreAction();
            }
        }
    }
    
    /// <summary>
    /// Heads straight from lastPosition toward the player at currentSpeed, facing along the x step.
    /// </summary>
    void ProgressFlyingMovement()
    {
        Vector3 direction = PlayerController.Instance.transform.position - lastPosition;
        direction.Normalize();

        Vector3 newPosition = lastPosition + direction * Time.deltaTime * currentSpeed;
        float newDirection = Mathf.Sign(newPosition.x - lastPosition.x);

        SetPosition(newPosition);
        SetDirection(newDirection);
    }

    /// <summary>
    /// Walks along x toward GetFollowerTarget, keeping to the ground, with an optional hop.
    /// </summary>
    void ProgressGroundMovement()
    {
        Vector3 followerTarget = GetFollowerTarget();

        float direction = Mathf.Sign(followerTarget.x - transform.position.x);
        float deltaX = Mathf.Abs(transform.position.x - followerTarget.x);

        float currentMovement = currentSpeed * Time.deltaTime;

        float jumpOffset = 0.0f;

        // If this frame's step would overshoot the target while a jump is queued, the jump is
        // dequeued. The follower snaps to its takeoff point and replay starts next frame.
        if (currentMovement > deltaX && jumpRecords.Count > 0)
        {
            currentFollowerJump = jumpRecords[0];
            jumpRecords.RemoveAt(0);
            currentJumpFrame = 0;
            currentDelta = 0.0f;
            PlayAnimation("jump");
            SetPosition(currentFollowerJump.Frames[0].Position);

            return;
        }

        Vector3 newPosition = lastPosition + Vector3.right * currentMovement * direction;

        if (Monster.FlyingOffset == 0.0f)
        {
            // Looks for ground up to 16 units below both edges, spaced by the player's collider
            // width, and takes the higher hit. y then eases toward it at no more than
            // SpeedDistanceScaling.Max per second. With no hit, the height stays as it is.
            RaycastHit2D raycast = Utils.CheckForGround(newPosition + Vector3.right * PlayerController.Instance.Physics.PhysObject.Collider.size.x / 2.0f, 16.0f);
            RaycastHit2D secondaryRaycast = Utils.CheckForGround(newPosition - Vector3.right * PlayerController.Instance.Physics.PhysObject.Collider.size.x / 2.0f, 16.0f);

            float height = newPosition.y;

            if (raycast && secondaryRaycast)
            {
                height = Mathf.Max(raycast.point.y, secondaryRaycast.point.y);
            }
            else if (raycast)
            {
                height = raycast.point.y;
            }
            else if (secondaryRaycast)
            {
                height = secondaryRaycast.point.y;
            }

            float deltaY = height - newPosition.y;

            newPosition.y += Mathf.Sign(deltaY) * Mathf.Min(Mathf.Abs(deltaY), SpeedDistanceScaling.Max * Time.deltaTime);
        }

        // Hop cycle of length JumpFrequence: a parabola for the first 80%, then 20% on the ground.
        // Timer 0.4 maps to 0.5 and gives the full JumpOffset; timer 0.2 maps to 0.25 and gives
        // 0.75 of it.
        if (Monster.JumpOffset > 0.0f)
        {
            jumpTimer += Time.deltaTime;

            float timer = jumpTimer / Monster.JumpFrequence;

            if (timer > 1.0f)
            {
                timer -= 1;
                jumpTimer -= Monster.JumpFrequence;
            }

            if (timer < 0.8f)
            {
                timer /= 0.8f;

                jumpOffset = Monster.JumpOffset * (1.0f - Mathf.Pow(timer * 2 - 1.0f, 2));
            }
        }

        float newDirection = Mathf.Sign(newPosition.x - lastPosition.x);

        SetDirection(newDirection);
        SetPosition(newPosition, jumpOffset);
    }

    /// <summary>
    /// lastPosition keeps the raw ground position. The transform gets rounded coordinates, raised
    /// by half the sprite height plus the flying and hop offsets, and a z 0.05 beyond the player's
    /// local z.
    /// </summary>
    public void SetPosition(Vector3 position, float jumpOffset = 0.0f)
    {
        lastPosition = position;

        position.x = Mathf.RoundToInt(position.x);
        position.y = Mathf.RoundToInt(position.y + GetFlyingOffset() + Sprite.GetUntrimmedBounds().size.y / 2.0f + jumpOffset);

        position.z = PlayerController.Instance.transform.localPosition.z + 0.05f;

        transform.position = position;
    }

    public void SetDirection(float direction)
    {
        // Zero is ignored, so the current facing is kept; otherwise the x scale mirrors the
        // sprite.
        if (direction != 0.0f)
        {
            Direction = (int)direction;
            transform.localScale = new Vector3(direction, 1.0f, 1.0f);
        }
    }

    /// <summary>
    /// A clip missing from the library falls back in a chain: startFalling to falling, attackFast
    /// to attack, startWalk to walk to idle. Any other missing name plays nothing.
    /// </summary>
    public void PlayAnimation(string animationName)
    {
        if (Animator.GetClipByName(animationName) != null)
        {
            Animator.Play(animationName);
        }
        else
        {
            if (animationName == "startFalling")
            {
                PlayAnimation("falling");
            }
            else if (animationName == "attackFast")
            {
                PlayAnimation("attack");
            }
            else if (animationName == "startWalk")
            {
                PlayAnimation("walk");
            }
            else if (animationName == "walk")
            {
                PlayAnimation("idle");
            }
        }
    }

    public int GetFlyingOffset()
    {
        if (Monster.FlyingOffset > 0.0f)
        {
            // Optional sine bob between 0 and 14 units on top of FlyingOffset, with a period of π
            // seconds of DTimeAcc.
            float waveOffset = Monster.FlyingWaveMovement ? Mathf.Sin(DTimeAcc * 2.0f) * 7.0f + 7.0f : 0.0f;
            return Mathf.RoundToInt(Monster.FlyingOffset + waveOffset);
        }

        return 0;
    }

    public void Pause()
    {
        Animator.Pause();

        foreach (ParticleSystem particleEffect in visuals.ParticleEffects)
        {
            particleEffect.Pause();
        }
    }

    public void Unpause()
    {
        Animator.Resume();

        foreach (ParticleSystem particleEffect in visuals.ParticleEffects)
        {
            particleEffect.Play();
        }
    }


    /// <summary>
    /// A hidden or fading follower is first shown with any pending monster. Then jump state is
    /// dropped and a dash starts from the current ground position toward a point below the player
    /// plus the ability's offset.
    /// </summary>
    public void StartAttackAction()
    {
        if (!isVisible || isFadingOut)
        {
            if (NextMonster != null)
            {
                Timer.ExecuteTimers(gameObject);
                SetVisuals(NextMonster);
                NextMonster = null;
            }

            SetVisible(true);
        }
        
        State = FollowerState.DashingForAttack;
        DTimeAcc = 0.0f;

        beforeAttackPosition = lastPosition;

        SetDirection(PlayerController.Instance.Direction);

        PlayAnimation("jump");

        currentFollowerJump = null;
        jumpRecords.Clear();
        currentJumpFrame = 0;
        currentDelta = 0.0f;

        // Vertical offset made from the player's sprite bounds and collider offset, rounded.
        Vector3 playerOffset = Vector3.down * Mathf.RoundToInt(PlayerController.Instance.Sprite.GetUntrimmedBounds().size.x / 2.0f -
            PlayerController.Instance.GetComponent<BoxCollider2D>().offset.y);

        attackPosition = PlayerController.Instance.transform.position + playerOffset + Monster.ExploreAction.GetComponent< ExploreAbility >().GetPlayerOffset();
    }

    /// <summary>
    /// Pins the follower in Familiar visuals and remembers the current monster for later. It snaps
    /// to ground found within 32 units below the given point.
    /// </summary>
    public void ForcePosition(Vector3 forcedPosition, int forceDirection)
    {
        forcePosition = true;
      
        SetVisible(false);
        beforeForcePositionMonster = Monster;
        SetVisuals(PlayerController.Instance.Monsters.Familiar);
        SetVisible(true);
        SetDirection(forceDirection);

        PlayAnimation("idle");

        RaycastHit2D raycast = Utils.CheckForGround(forcedPosition, 32.0f);
        if (raycast)
        {
            SetPosition(new Vector3(raycast.point.x, raycast.point.y, forcedPosition.z + 0.05f));
        }
        else
        {
            SetPosition(forcedPosition);
        }
    }

    /// <summary>
    /// Fades out and queues the remembered monster as NextMonster. After 0.2 s the pin is lifted,
    /// and the next grounded RecordFrame shows the follower again.
    /// </summary>
    public void ClearForcedPosition()
    {
        if (forcePosition && !isClearingForcePosition)
        {
            isClearingForcePosition = true;
            SetVisible(false, true);
            NextMonster = beforeForcePositionMonster;
            beforeForcePositionMonster = null;
            Timer.StartTimer(gameObject, 0.2f, UnsetForcedPosition);
        }
    }

    /// <summary>
    /// Resets movement, replay and state. The forced-position flags are only dropped on request;
    /// isClearingForcePosition is left as it is.
    /// </summary>
    public void Clear( bool clearForcePosition = false)
    {
        jumpRecords.Clear();
        currentJumpRecord = null;
        currentFollowerJump = null;
        currentJumpFrame = 0;
        currentDelta = 0.0f;
        NextMonster = null;
        DTimeAcc = 0.0f;

        notFollowingTime = 0.0f;
        State = FollowerState.Idle;
        currentSpeed = 0.0f;

        jumpTimer = 0.0f;

        SetDirection(1.0f);

        if (clearForcePosition)
        {
            forcePosition = false;
            beforeForcePositionMonster = null;
        }
    }

    void UnsetForcedPosition()
    {
        forcePosition = false;
        isClearingForcePosition = false;
    }

    public void LeaveMap()
    {
        Clear();
        SetVisible(false);
    }

    public void StartCombat()
    {
        Clear(true);
        // Clears the player's lifted flag before the follower hides.
        PlayerController.Instance.Physics.IsLifted = false;
        SetVisible(false);
    }

    /// <summary>
    /// Acts only on a change of visibility. Showing clears state and places the follower 32 units
    /// behind the player's facing. It uses ground found within 16 units below if that ground is
    /// within 10 of the player's feet, otherwise the feet themselves. It then fades in over 0.2 s.
    /// Hiding either fades out, with isVisible turning false only when the timer ends, or turns
    /// transparent at once.
    /// </summary>
    public void SetVisible(bool isVisible, bool fadeout = false)
    {
        if (this.isVisible != isVisible)
        {
            if (isVisible)
            {
                Clear();

                Vector3 playerPosition = PlayerController.Instance.transform.position +
                    Vector3.down * Mathf.RoundToInt(PlayerController.Instance.Sprite.GetUntrimmedBounds().size.y / 2.0f);

                Vector3 targetPosition = playerPosition + Vector3.left * PlayerController.Instance.Direction * 32.0f;

                RaycastHit2D raycast = Utils.CheckForGround(targetPosition, 16.0f);
                if (raycast)
                {
                    if (Mathf.Abs(raycast.point.y - playerPosition.y) < 10.0f)
                    {
                        SetPosition(new Vector3(raycast.point.x, raycast.point.y, targetPosition.z));
                    }
                    else
                    {
                        SetPosition(playerPosition);
                    }
                }
                else
                {
                    SetPosition(playerPosition);
                }

                PlayAnimation("idle");

                ColorTween.StartTween(gameObject, GameDefines.GrayZeroA, GameDefines.Gray, 0.2f);
                foreach (ParticleSystem particleEffect in visuals.ParticleEffects)
                {
                    particleEffect.Play();
                }

                this.isVisible = true;
            }
            else
            {
                if (fadeout)
                {
                   ColorTween.StartTween(gameObject, GameDefines.Gray, GameDefines.GrayZeroA, 0.2f);
                   Timer.StartTimer(gameObject, 0.2f, FinishFadeout);
                   isFadingOut = true;
                }
                else
                {
                    ColorTween.EndTween(gameObject);
                    Sprite.color = GameDefines.GrayZeroA;
                    this.isVisible = false;
                }
                
                foreach (ParticleSystem particleEffect in visuals.ParticleEffects)
                {
                    particleEffect.Stop();

                    // Particles are only wiped on an instant hide, so a fade lets existing
                    // particles die out.
                    if (!fadeout)
                    {
                        particleEffect.Clear();
                    }
                }

                DTimeAcc = 0.0f;
            }
        }
    }

    void FinishFadeout()
    {
        isVisible = false;
        isFadingOut = false;
    }

    /// <summary>
    /// Starts true so that the SetVisible(false) call in Start actually hides the follower.
    /// </summary>
    protected bool isVisible = true;
    void Start ()
    {
        // Keeps the follower across scene loads; it begins hidden.
        DontDestroyOnLoad(gameObject);
        SetVisible(false);
	}

    /// <summary>
    /// Rebuilds MonsterVisuals and copies the monster's sprite and animation library. The current
    /// clip carries over if the new library has a clip of the same name, otherwise idle plays.
    /// </summary>
    public void SetVisuals(Monster monster)
    {
        visuals.Cleanup();
        visuals.Init(monster, Animator, false);

        Monster = monster;
        Sprite.SetSprite(monster.Sprite.Collection, monster.Sprite.spriteId);

        Animator.Library = monster.Animator.Library;
        if (Animator.CurrentClip != null && Animator.GetClipByName(Animator.CurrentClip.name) != null)
        {
            PlayAnimation(Animator.CurrentClip.name);
        }
        else
        {
            PlayAnimation("idle");
        }
    }

    /// <summary>
    /// Ends the old monster's action and leftovers, then fades out. The new monster is applied when
    /// the follower is next shown.
    /// </summary>
    public void SwitchMonster(Monster monster)
    {
        if (State == FollowerState.UsingExploreAction)
        {
            Monster.ExploreAction.GetComponent<ExploreAbility>().FinishAction();
        }

        Monster.ExploreAction.GetComponent<ExploreAbility>().RemoveRemainings();
        State = FollowerState.Idle;
        SetVisible(false, true);
        NextMonster = monster;
    }

    /// <summary>
    /// True only when the centre and four points 0.1 inside each sprite edge are all in walls.
    /// False with no map or for flyers.
    /// </summary>
    private bool IsInsideWall()
    {
        if (CameraController.Instance.Map == null)
        {
            return false;
        }

        if (Monster.FlyingOffset > 0.0f)
        {
            return false;
        }

        Vector3 position = transform.position;
        Vector3 up = position + Vector3.up * (Sprite.GetUntrimmedBounds().size.y / 2.0f - 0.1f);
        Vector3 down = position + Vector3.down * (Sprite.GetUntrimmedBounds().size.y / 2.0f - 0.1f);

        Vector3 right = position + Vector3.right * (Sprite.GetUntrimmedBounds().size.x / 2.0f - 0.1f);
        Vector3 left = position + Vector3.left * (Sprite.GetUntrimmedBounds().size.x / 2.0f - 0.1f);

        if ( Utils.IsInsideWall(position) &&
            Utils.IsInsideWall(up) &&
            Utils.IsInsideWall(down) &&
            Utils.IsInsideWall(right) &&
            Utils.IsInsideWall(left) )
        {
            return true;
        }

        return false;
    }
}
