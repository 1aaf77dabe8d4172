/*
 * Drives the player character each frame. While exploring it reads input; during transitions and
 * cinematics it replays a forced direction instead. It feeds that input into PlayerPhysics in
 * small steps, then picks landing effects and walk, idle or falling animations. After moving, it
 * scans overlapping colliders on the interact mask for transitions, interactables and monsters,
 * starts encounters, and passes any unused interact press to the follower. A single instance is
 * published through Instance in Awake and kept across scene loads, and PlayerPhysics reaches back
 * through it; the class also holds gold, name and spawn progress, and hands saving and loading to
 * inventory, monsters, minimap and physics.
 */
using System;
using UnityEngine;

public class PlayerController : MonoBehaviour
{
  public InventoryManager Inventory;
  public MinimapManager Minimap;
  public GameObject InteractHint;
  public ButtonView InteractButtonView;
  public tk2dTextMesh InteractButtonText;
  public GameObject BuffInfo;
  public PlayerPhysics Physics;
  public GameObject FollowerClass;
  public KeeperRank Rank;
  public GameObject LandingParticleEffect;
  public GameObject LandingHeavyParticleEffect;
  [SerializeField]
  private LayerMask interactMask = default(LayerMask);
  /// <summary>
  /// Which input the on-screen button hint currently shows; Update refreshes the interact hint only
  /// while this is Interact.
  /// </summary>
  private EInputType currentButtonTooltip = EInputType.Interact;
  /// <summary>
  /// Thresholds on the downward velocity just before touching ground, all negative, so a landing
  /// must be faster than each one to trigger it: -50 spawns light dust, -100 plays a sound, -150
  /// plays the landing animation with heavy dust and a short freeze.
  /// </summary>
  public float MinVelocityForLandingEffects = -50f;
  public float MinVelocityForLandingAnimation = -150f;
  public float MinVelocityForLandingSFX = -100f;
  /// <summary>
  /// Last resolved horizontal and vertical input, reused when both opposite keys are held so the
  /// earlier direction wins.
  /// </summary>
  private int lastHorizontalInput;
  private int lastVerticalInput;
  /// <summary>
  /// Seconds left during which movement and jump input are ignored; a heavy landing sets it to
  /// HitLandingDelay, and it counts down only while input is allowed.
  /// </summary>
  private float MovementDelayed;
  public float HitLandingDelay = 0.05f;
  public float JumpBufferTime = 0.2f;
  /// <summary>
  /// Seconds left in the jump buffer; it goes negative once it expires.
  /// </summary>
  private float JumpBuffered;
  /// <summary>
  /// Jump hold state captured at StartTransition and replayed as jumpHeld while movement is forced.
  /// </summary>
  private bool jumpDownBeforeTransition;
  /// <summary>
  /// Time since ground was last seen below; it resets on each frame the physics reports contact and
  /// backs OldCollisionBelow.
  /// </summary>
  private float timeSinceCollisionBelow;

  public static PlayerController Instance { get; protected set; }

  public MonsterManager Monsters { get; private set; }

  public int Direction { get; protected set; }

  public PlayerStateManager StateController { get; private set; }

  public Vector3 CombatPosition { get; set; }

  public Vector3 PreCombatPosition { get; set; }

  public tk2dSprite Sprite { get; private set; }

  public tk2dSpriteAnimator Animator { get; private set; }

  public float RelativeTransitionPosition { get; set; }

  public EDirection TransitionDirection { get; set; }

  public bool IsChangingScenesAnimation { get; set; }

  public int ForceMovementDirection { get; set; }

  public bool IsForceMovement { get; set; }

  public Water CurrentWater { get; set; }

  public PlayerFollower Follower { get; protected set; }

  public int Gold { get; set; }

  public string PlayerName { get; set; }

  public LayerMask InteractMask
  {
    get
    {
      return this.interactMask;
    }
  }

  public bool HitDamageArea { get; set; }

  public GameObject RegisteredPlayerRespawner { get; set; }

  public int CurrentSpawnLevel { get; set; }

  public int CurrentSpawnExp { get; set; }

  /// <summary>
  /// True for 0.1 seconds after leaving ground. PlayerPhysics uses this as a grace window for
  /// grounded acceleration and jumping, and Update uses it to tell a fresh landing from staying on
  /// ground.
  /// </summary>
  public bool OldCollisionBelow
  {
    get
    {
      return this.timeSinceCollisionBelow < 0.1f;
    }
  }

  /// <summary>
  /// Adds experience one level at a time: it fills the current level, levels up at exactly the
  /// needed amount, and recurses with the remainder against the next level's need. Example: needing
  /// 100 and holding 80, adding 50 puts in 20 to reach 100, the level rises and exp resets to 0,
  /// then the remaining 30 is added at the new level.
  /// </summary>
  public void AddSpawnExp(int exp)
  {
    int neededExperience = Monster.CalculateNeededExperience(this.CurrentSpawnLevel);
    int exp1 = 0;
    // Strictly greater: an exact fill leaves no remainder and is levelled by the check below.
    if (this.CurrentSpawnExp + exp > neededExperience)
    {
      exp1 = exp - (neededExperience - this.CurrentSpawnExp);
      exp = neededExperience - this.CurrentSpawnExp;
    }
    this.CurrentSpawnExp += exp;
    if (this.CurrentSpawnExp == neededExperience)
    {
      ++this.CurrentSpawnLevel;
      this.CurrentSpawnExp = 0;
    }
    if (exp1 <= 0)
      return;
    this.AddSpawnExp(exp1);
  }

  private void Awake()
  {
    // Set in Awake so other components can use Instance from their own Start.
    PlayerController.Instance = this;
    this.Sprite = this.GetComponent<tk2dSprite>();
    this.Animator = this.GetComponent<tk2dSpriteAnimator>();
    // Chains startFalling into the falling clip when it finishes.
    this.Animator.AnimationCompleted += new Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip>(this.OnAnimationCompleted);
    this.Monsters = this.GetComponent<MonsterManager>();
    this.StateController = this.GetComponent<PlayerStateManager>();
    this.PlayerName = "Hero";
  }

  private void Start()
  {
    this.Direction = 1;
    // The player object survives scene loads.
    UnityEngine.Object.DontDestroyOnLoad(this.gameObject);
    // Follower is created here, so it is null until Start has run; StartTransition, Update and
    // LoadGame all dereference it.
    this.Follower = UnityEngine.Object.Instantiate<GameObject>(this.FollowerClass).GetComponent<PlayerFollower>();
    this.BuffInfo.SetActive(false);
  }

  public void StartTransition(float relativeToTransition)
  {
    this.RelativeTransitionPosition = relativeToTransition;
    this.IsChangingScenesAnimation = true;
    // Remembers whether jump was held, so a jump in progress keeps its variable height through
    // forced transition movement.
    this.jumpDownBeforeTransition = InputController.Instance.GetKey(EInputType.Jump);
    this.Follower.CancelExploreAction();
  }

  public void EndTransition()
  {
    this.IsChangingScenesAnimation = false;
    this.ForceMovementDirection = 0;
    this.IsForceMovement = false;
    this.jumpDownBeforeTransition = false;
  }

  private void Update()
  {
    bool interactActive = false;
    string interactTitle = string.Empty;
    // Cinematics move the player only when no menu is open and no damage area was hit.
    bool cinematicMovement = GameStateManager.Instance.State.IsState(GameStateManager.GameStates.Cinematic) && MenuList.MenuStack.Count == 0 && !this.HitDamageArea;
    // Movement runs in one of three modes: free input while exploring, a forced direction during
    // transitions, or cinematic; outside exploring, input comes only from ForceMovementDirection.
    if (this.InputAllowed() || this.IsForceMovement || cinematicMovement)
    {
      int input = 0;
      int verticalInput = 0;
      // The buffer decays every frame; a fresh press refreshes it below.
      this.JumpBuffered -= Time.deltaTime;
      bool jump = false;
      bool jumpHeld = false;
      this.timeSinceCollisionBelow += Time.deltaTime;
      if (this.InputAllowed())
      {
        if (this.MovementDelayed <= 0f)
        {
          // Holding both keys keeps last frame's direction instead of cancelling out.
          if (InputController.Instance.GetKey(EInputType.Left) && InputController.Instance.GetKey(EInputType.Right))
            input = this.lastHorizontalInput;
          else if (InputController.Instance.GetKey(EInputType.Left))
            input = -1;
          else if (InputController.Instance.GetKey(EInputType.Right))
            input = 1;

          if (InputController.Instance.GetKey(EInputType.Up) && InputController.Instance.GetKey(EInputType.Down))
            verticalInput = this.lastVerticalInput;
          else if (InputController.Instance.GetKey(EInputType.Down))
            verticalInput = -1;
          else if (InputController.Instance.GetKey(EInputType.Up))
            verticalInput = 1;
        }
        else
          this.MovementDelayed -= Time.deltaTime;
        // jump is the press this frame; jumpHeld is whether the button is held, used for the
        // variable-height jump and the buffer.
        jump = InputController.Instance.GetKeyDown(EInputType.Jump);
        jumpHeld = InputController.Instance.GetKey(EInputType.Jump);
      }
      else
      {
        // Not exploring: walk in the forced direction with no vertical input and no fresh jump
        // press.
        input = this.ForceMovementDirection;
        jumpHeld = this.jumpDownBeforeTransition;
      }
      // Turns the sprite only when the input is nonzero and differs from the current facing.
      if (input != 0 && input != this.Direction)
        this.Flip();
      // Uses the contact left by the previous frame's last physics step.
      if (this.Physics.Collisions.below)
        this.timeSinceCollisionBelow = 0.0f;
      // A press arms the buffer for JumpBufferTime seconds. While the button stays held and no
      // jump is in progress, the press is resent each frame until the buffer expires, so pressing
      // up to 0.2 seconds before landing still jumps on touchdown. Once a jump is under way the
      // buffer is cleared.
      if (jump)
        this.JumpBuffered = this.JumpBufferTime;
      else if (jumpHeld)
      {
        if (this.Physics.StartedJumpingTimer == 0f)
          jump = this.JumpBuffered >= 0f;
        else
          this.JumpBuffered = 0.0f;
      }
      // During a landing freeze neither the press nor the hold reaches physics.
      jump &= this.MovementDelayed <= 0f;
      jumpHeld &= this.MovementDelayed <= 0f;
      float deltaTime = Time.deltaTime;
      // Splits the frame into physics steps of at most 0.02 seconds, so each Move call integrates
      // a bounded step; 0.05 becomes 0.02, 0.02 and 0.01.
      while (deltaTime > 0f)
      {
        float stepTime = Math.Min(deltaTime, 0.02f);
        this.Physics.Move(stepTime, input, verticalInput, jump, jumpHeld);
        // A landing means ground contact while not moving up, with no ground seen in the last 0.1
        // seconds.
        if (this.Physics.Collisions.below && this.Physics.Velocity.y <= 0f && (this.Physics.Collisions.below && !this.OldCollisionBelow))
        {
          PlayerPhysics.CollisionInfo collisions;
          // Landing tiers by impact speed. Below -150 the player gets the heavy effect, the
          // landing animation, a movement freeze and a full stop; otherwise, below -50, light
          // dust. The sound is checked separately, so a landing at -120 gets dust and sound but no
          // animation.
          if (this.Physics.Collisions.velocityOld.y < this.MinVelocityForLandingAnimation)
          {
            this.PlayAnimation("landing");
            this.MovementDelayed = this.HitLandingDelay;
            UnityEngine.Object.Instantiate<GameObject>(this.LandingHeavyParticleEffect).transform.position = this.transform.position + new Vector3(0.0f, -Mathf.RoundToInt(this.Sprite.GetUntrimmedBounds().size.x / 2f)) + new Vector3(0.0f, 0.0f, -0.01f);
            this.Physics.Velocity = (Vector2) Vector3.zero;
          }
          else
          {
            collisions = this.Physics.Collisions;
            if (collisions.velocityOld.y < this.MinVelocityForLandingEffects)
              UnityEngine.Object.Instantiate<GameObject>(this.LandingParticleEffect).transform.position = this.transform.position + new Vector3(0.0f, -Mathf.RoundToInt(this.Sprite.GetUntrimmedBounds().size.y / 2f - 3f)) + new Vector3(0.0f, 0.0f, -0.01f);
          }
          collisions = this.Physics.Collisions;
          if (collisions.velocityOld.y < this.MinVelocityForLandingSFX)
            GameController.Instance.SFX.PlaySFX(GameController.Instance.SFX.SFXLanding, 1f, 1f);
        }
        deltaTime -= stepTime;
        // The jump press counts only for the first step; later steps see only the hold.
        jump = false;
      }
      this.lastHorizontalInput = input;
      this.lastVerticalInput = verticalInput;
      // Ground animations wait for the landing clip to finish; in the air, a Jump tooltip falls
      // back to Interact.
      if (this.Physics.Collisions.below)
      {
        if (!this.Animator.IsPlaying("landing"))
        {
          if (input != 0)
            this.PlayAnimation("walk");
          else
            this.PlayAnimation("idle");
        }
      }
      else if (this.currentButtonTooltip == EInputType.Jump)
        this.SetButtonTooltip(EInputType.Interact);
      // Airborne beyond the grace window and moving down starts the falling sequence once, unless
      // something is lifting the player.
      if (this.Animator.CurrentClip != null && !this.Physics.Collisions.below && !this.OldCollisionBelow)
      {
        bool isFalling = this.Animator.CurrentClip.name == "startFalling" || this.Animator.CurrentClip.name == "falling";
        if (this.Physics.Velocity.y < 0f && !isFalling && !this.Physics.IsLifted)
          this.PlayAnimation("startFalling");
      }
    }
    if (this.InputAllowed() || cinematicMovement || this.IsForceMovement)
    {
      // Outside combat, the follower records the point under the sprite's feet each frame, along
      // with ground contact.
      if (!GameStateManager.Instance.IsCombat() && this.Animator.CurrentClip != null)
        this.Follower.RecordFrame(this.transform.position + UnityEngine.Vector3.down * this.Sprite.GetUntrimmedBounds().size.y / 2f, this.Physics.Collisions.below);
    }
    if (this.InputAllowed())
    {
      // Two passes over the overlaps. The first only finds whether any transition is touched; if
      // one is, encounters, transition reset and follower actions are blocked in what follows.
      Collider2D[] colliders = this.PlayerCollisionCheck();
      bool isTransitioning = false;
      bool interactPressed = InputController.Instance.GetKeyDown(EInputType.Interact);
      for (int i = 0; i < colliders.Length; i++)
      {
        Collider2D transitionCollider = colliders[i];
        if (transitionCollider != null)
        {
          Transition transition = transitionCollider.gameObject.GetComponent<Transition>();
          if (transition != null)
            isTransitioning = true;
        }
      }
      for (int i = 0; i < colliders.Length; i++)
      {
        Collider2D collider = colliders[i];
        if (collider != null)
        {
          Interactable interactable = collider.gameObject.GetComponent<Interactable>();
          if (interactable != null)
          {
            // Overwritten for each interactable, so with several overlaps the hint reflects the
            // last one in the array.
            interactActive = interactable.CanInteract();
            interactable.PlayerContact();
            if (interactActive)
            {
              interactTitle = interactable.GetInteractTitle();
              if (interactPressed)
              {
                this.PlayAnimation("idle");
                interactable.Interact();
                ScriptOwner scriptOwner = interactable.GetComponent<ScriptOwner>();
                // A consuming interactable, or one whose ScriptOwner can interact, swallows the
                // press so later overlaps and the follower do not also get it.
                if (interactable.ConsumesInteraction() || scriptOwner != null && scriptOwner.CanInteract())
                  interactPressed = false;
              }
            }
          }
          if (!isTransitioning)
          {
            Monster monster = collider.gameObject.GetComponent<Monster>();
            if (monster != null && monster.Encounter != null && monster.Encounter.IsNormalEncounter)
              monster.Encounter.StartCombat(true, monster);
          }
        }
      }
      if (!isTransitioning)
      {
        // Away from any transition, all transitions are re-enabled.
        this.ResetTransitions();
        // An unconsumed interact press goes to the follower: it starts the follower's attack
        // action, or passes the press to its running explore ability.
        if (interactPressed)
        {
          if (this.Follower.CanUseAction())
            this.Follower.StartAttackAction();
          else if (this.Follower.State == PlayerFollower.FollowerState.UsingExploreAction)
            this.Follower.Monster.ExploreAction.GetComponent<ExploreAbility>().PressInteract();
        }
      }
    }
    if (this.InputAllowed())
    {
      // Menu, map and follower selector are mutually exclusive per frame; the selector opens only
      // when no NextMonster is pending.
      if (InputController.Instance.GetKeyDown(EInputType.Menu))
      {
        SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuConfirm);
        UIController.Instance.IngameMenu.OpenMenu();
        if (this.currentButtonTooltip == EInputType.Menu)
          this.SetButtonTooltip(EInputType.Interact);
      }
      else if (InputController.Instance.GetKeyDown(EInputType.Map))
      {
        SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuConfirm);
        UIController.Instance.IngameMenu.Map.Open(MapMenu.EOpenType.Standalone);
      }
      else if (this.Follower.NextMonster == null && (InputController.Instance.GetKeyDown(EInputType.RightMonster) || InputController.Instance.GetKeyDown(EInputType.LeftMonster)))
      {
        SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuConfirm);
        UIController.Instance.IngameMenu.MonsterSelector.Open(MonsterSelector.MonsterSelectType.SelectFollower);
      }
    }
    // A Jump or Menu tooltip is not overwritten by the interact hint.
    if (this.currentButtonTooltip != EInputType.Interact)
      return;
    this.SetInteractHintActive(interactActive, interactTitle);
  }

  public Collider2D[] PlayerCollisionCheck()
  {
    BoxCollider2D box = this.GetComponent<BoxCollider2D>();
    // Box overlap at the collider's offset and size, unrotated, filtered by the interact mask.
    return Physics2D.OverlapBoxAll((Vector2) (this.transform.position + new Vector3(box.offset.x, box.offset.y, 0.0f)), box.size, 0.0f, (int) this.interactMask);
  }

  private void ResetTransitions()
  {
    // Re-enables every transition registered on GameController.
    foreach (Transition transion in GameController.Instance.Transions)
      transion.Disabled = false;
  }

  /// <summary>
  /// Input counts as allowed only in the Exploring game state.
  /// </summary>
  private bool InputAllowed()
  {
    return GameController.Instance.GameState.State.IsState(GameStateManager.GameStates.Exploring);
  }

  private void OnAnimationCompleted(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
  {
    if (!(clip.name == "startFalling"))
      return;
    animator.Play("falling");
  }

  private void PlayAnimation(string animation)
  {
    // While swimming, every request plays swim, so landing, walk and idle clips are replaced.
    if (this.Physics.IsSwimming)
      this.Animator.Play("swim");
    else
      this.Animator.Play(animation);
  }

  public void Flip()
  {
    this.SetDirection(-this.Direction);
  }

  public void SetDirection(int direction)
  {
    this.Direction = direction;
    // Direction 1 shows the flipped sprite; any other value shows the unflipped one.
    this.Sprite.FlipX = this.Direction == 1;
  }

  /// <summary>
  /// Matches by ID across active monsters, inactive monsters and monsters inside inventory eggs;
  /// the first match returns true.
  /// </summary>
  public bool HasCatchedMonster(Monster monster)
  {
    foreach (Monster ownedMonster in this.Monsters.Active)
    {
      if (ownedMonster.ID == monster.ID)
        return true;
    }
    foreach (Monster ownedMonster in this.Monsters.Inactive)
    {
      if (ownedMonster.ID == monster.ID)
        return true;
    }
    foreach (InventoryItem inventoryItem in this.Inventory.Eggs)
    {
      if (inventoryItem.Egg.Monster.GetComponent<Monster>().ID == monster.ID)
        return true;
    }
    return false;
  }

  public void PlayOrderAnimation()
  {
    this.PlayAnimation("order");
    // Reverts to idle after one second via Timer.
    Timer.StartTimer(this.gameObject, 1f, new Timer.TimeoutFunction(this.EndOrderAnimation), false);
  }

  protected void EndOrderAnimation()
  {
    this.PlayAnimation("idle");
  }

  public void SaveGame(SaveGameData saveGameData)
  {
    Vector3 position = this.transform.position;
    RopeBridge closestBridge = null;
    float closestDistance = 100f;
    // Looks for rope bridges within radius 30 and keeps the closest; the starting distance of 100
    // exceeds any hit in that radius.
    foreach (Collider2D nearbyCollider in Physics2D.OverlapCircleAll((Vector2) this.transform.position, 30f, (int) PlayerController.Instance.InteractMask))
    {
      RopeBridge bridge = nearbyCollider.gameObject.GetComponent<RopeBridge>();
      if (bridge != null)
      {
        float distance = Vector3.Distance(this.transform.position, bridge.transform.position);
        if (distance < closestDistance)
        {
          closestBridge = bridge;
          closestDistance = distance;
        }
      }
    }
    if (closestBridge != null)
      position = Utils.VectorChangeY(this.transform.position, closestBridge.OriginalPosition.y + 3f);
    saveGameData.Position = position;
    saveGameData.Direction = this.Direction;
    saveGameData.Gold = this.Gold;
    saveGameData.PlayerName = this.PlayerName;
    saveGameData.CurrentSpawnLevel = this.CurrentSpawnLevel;
    saveGameData.CurrentSpawnExp = this.CurrentSpawnExp;
    // Sub-systems write into the same data object after the player's own fields.
    this.Inventory.SaveGame(saveGameData);
    this.Monsters.SaveGame(saveGameData);
    this.Minimap.SaveGame(saveGameData);
    this.Physics.SaveGame(saveGameData);
  }

  public void LoadGame(SaveGameData saveGameData)
  {
    this.Physics.SetPlayerPosition(saveGameData.Position);
    this.Gold = saveGameData.Gold;
    this.PlayerName = saveGameData.PlayerName;
    this.Inventory.LoadGame(saveGameData);
    this.Monsters.LoadGame(saveGameData);
    this.Minimap.LoadGame(saveGameData);
    this.Physics.LoadGame(saveGameData);
    // Needs Monsters loaded first, since the familiar's name comes from there.
    this.Follower.GetComponent<NPC>().NameOverride = this.Monsters.Familiar.GetName();
    this.SetDirection(saveGameData.Direction);
    // A saved spawn level of 0 leaves the current spawn level and experience untouched.
    if (saveGameData.CurrentSpawnLevel == 0)
      return;
    this.CurrentSpawnLevel = saveGameData.CurrentSpawnLevel;
    this.CurrentSpawnExp = saveGameData.CurrentSpawnExp;
  }

  public string GetFamiliarName()
  {
    // Returns an empty name when there is no familiar.
    if (this.Monsters.Familiar == null)
      return string.Empty;
    return this.Monsters.Familiar.GetName();
  }

  public void SetButtonTooltip(EInputType inputType)
  {
    // Any type other than Jump or Menu gets the Interact label.
    string title = Utils.LOCA("Interact", ELoca.UI);
    if (inputType == EInputType.Jump)
      title = Utils.LOCA("Jump", ELoca.UI);
    else if (inputType == EInputType.Menu)
      title = Utils.LOCA("Menu", ELoca.UI);
    this.InteractButtonView.SetKeyType(inputType);
    this.currentButtonTooltip = inputType;
    // Non-Interact tooltips are always shown; Update drives Interact visibility.
    this.SetInteractHintActive(inputType != EInputType.Interact, title);
  }

  private void SetInteractHintActive(bool active, string title)
  {
    if (active)
      this.InteractButtonText.transform.localPosition = Utils.VectorChangeX(this.InteractButtonText.transform.localPosition, Mathf.RoundToInt((float) ((double) this.InteractButtonView.transform.localPosition.x + (double) this.InteractButtonView.GetSize().x / 2.0 + 3.0)));
    this.InteractButtonText.text = title;
    this.InteractHint.SetActive(active);
  }

  public void Clear()
  {
    // Resets to a fresh state: sub-systems cleared, follower hidden, direction 1, tooltip back to
    // Interact, lifting off and spawn progress zeroed.
    this.Monsters.Clear();
    this.Inventory.Clear();
    this.Follower.Clear(true);
    this.Follower.SetVisible(false);
    this.Minimap.Clear();
    this.PlayAnimation("idle");
    this.SetDirection(1);
    this.currentButtonTooltip = EInputType.Interact;
    this.Physics.IsLifted = false;
    this.CurrentSpawnLevel = 0;
    this.CurrentSpawnExp = 0;
  }
}
