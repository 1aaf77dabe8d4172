/*
 * Models a combat monster as a Unity component: it caches its sibling components in Awake, builds
 * its combat stats from level, shift and modifiers, and resolves damage, healing, shields, mana,
 * experience and rewards. Stats are rebuilt by CalculateCurrentStats, which layers level formulas,
 * equipment, skills, buffs, meals and the skills of allies and opponents, then applies
 * multipliers. StartAction, AddShield, Hit and Feed call it again so CurrentStats stays current.
 * Upkeep effects are queued in UpkeepTriggers and drained in Update, at most one per frame, spaced
 * by UpkeepTriggerDelay. Saving and loading copy identity, level, experience, meals and shift, and
 * hand equipment and skills to their managers.
 */
using System.Collections.Generic;
using UnityEngine;

public class Monster : Referenceable, ITargetable, ISelectionViewSelectable, IMenuListDisplayable
{
	public bool CustomName
	{
		get;
		set;
	}

	/// <summary>
	/// Wraps currentStats. MaxHealth, MaxMana and ManaRegeneration read from it, so they change
	/// only after CalculateCurrentStats runs or this setter is used.
	/// </summary>
	public MonsterStats CurrentStats
	{
		get
		{
			return currentStats;
		}
		set
		{
			currentStats = value;
		}
	}

	public MonsterBaseStats BaseStats
	{
		get
		{
			return baseStats;
		}
	}

	/// <summary>
	/// Set by CalculateBaseStats to the shift stats plus BaseStats. It is the input to the level
	/// formulas in CalculateCurrentStats.
	/// </summary>
	public MonsterBaseStats CalculatedBaseStats
	{
		get;
		set;
	}

	public int CurrentHealth
	{
		get;
		set;
	}

	/// <summary>
	/// Absorbs damage in Hit before health does. AddShield caps each addition at MaxHealth minus
	/// the current Shield, and both methods recalculate stats when Shield moves to or from zero.
	/// </summary>
	public int Shield
	{
		get;
		set;
	}

	public int MaxHealth
	{
		get
		{
			return currentStats.health;
		}
	}

	/// <summary>
	/// May reach twice MaxMana, because ModifyMana and CalculateCurrentStats clamp to MaxMana * 2
	/// rather than MaxMana.
	/// </summary>
	public int CurrentMana
	{
		get;
		set;
	}

	public int MaxMana
	{
		get
		{
			return currentStats.mana;
		}
	}

	public int ManaRegeneration
	{
		get
		{
			return currentStats.manaRegeneration;
		}
	}

	public Vector3 CombatPos
	{
		get;
		set;
	}

	public MonsterStateManager StateManager
	{
		get;
		protected set;
	}

	public SkillManager SkillManager
	{
		get;
		protected set;
	}

	public EquipmentManager Equipment
	{
		get;
		protected set;
	}

	/// <summary>
	/// Cleared by StartCombatRound. StartAction sets it once ActionCount reaches
	/// currentStats.actionCount.
	/// </summary>
	public bool FinishedTurn
	{
		get;
		set;
	}

	public int ActionCount
	{
		get;
		set;
	}

	public bool BelongsToPlayer
	{
		get;
		set;
	}

	public bool IsKeeperMonster
	{
		get;
		set;
	}

	public int Direction
	{
		get;
		set;
	}

	public BaseAction CurrentActionClass
	{
		get;
		set;
	}

	public BaseAction CurrentAction
	{
		get;
		set;
	}

	public ITargetable ActionTarget
	{
		get;
		protected set;
	}

	public tk2dClippedSprite Sprite
	{
		get;
		protected set;
	}

	public HealthBar HealthBar
	{
		get;
		set;
	}

	public int Level
	{
		get;
		set;
	}

	public int CurrentExp
	{
		get;
		set;
	}

	public int ExpNeeded
	{
		get;
		set;
	}

	public tk2dSpriteAnimator Animator
	{
		get;
		protected set;
	}

	public MonsterSelectedView SelectedView
	{
		get;
		protected set;
	}

	public BuffManager BuffManager
	{
		get;
		protected set;
	}

	public MonsterAI AI
	{
		get;
		set;
	}

	public KeeperMonsterAI KeeperAI
	{
		get;
		set;
	}

	/// <summary>
	/// Counts down every frame in Update. The head of UpkeepTriggers runs only when this is at or
	/// below zero, and triggers such as UpkeepRegenerateMana set it to 0.5 to space out the next
	/// one.
	/// </summary>
	public float UpkeepTriggerDelay
	{
		get;
		set;
	}

	public List<ParticleSystem> ParticleEffects
	{
		get;
		set;
	}

	public List<Food> RecentMeals
	{
		get;
		set;
	}

	public bool TriggeredPhoenixAffinity
	{
		get;
		set;
	}

	public List<BaseAction> UsedActions
	{
		get;
		set;
	}

	public MonsterEncounter Encounter
	{
		get;
		set;
	}

	public bool TriggeredStartCombatEffects
	{
		get;
		set;
	}

	public bool EnteredFromBackup
	{
		get;
		set;
	}

	/// <summary>
	/// Reads CombatController.Instance.CurrentEncounter without a null check, so it needs an active
	/// encounter.
	/// </summary>
	public bool IsChampion
	{
		get
		{
			return CombatController.Instance.CurrentEncounter.IsChampion && SkillManager.GetChampionPassive() != null && !BelongsToPlayer;
		}
	}

	public EElement LastUsedActionElement
	{
		get;
		set;
	}

	public List<AbstractUpkeepTrigger> UpkeepTriggers
	{
		get;
		set;
	}

	public EShift Shift
	{
		get;
		set;
	}

	public int ManaConfluxCounter
	{
		get;
		set;
	}

	/// <summary>
	/// Divided by GameDefines.DifficultyRatingCount to get the Lerp weight for the gold and
	/// experience rewards.
	/// </summary>
	public int DifficultyRating = 1;

	public float ArmyRating = 1f;

	public int StartLevel = 1;

	public string Name;

	public MonsterBaseStats baseStats;

	public MonsterBaseStats lightShift;

	public MonsterBaseStats darkShift;

	public Vector2 PortraitOffset;

	public List<GameObject> RewardsCommon;

	public List<GameObject> RewardsRare;

	public bool FlyingWaveMovement = true;

	public float FlyingOffset;

	public float JumpOffset;

	public float JumpFrequence = 0.3f;

	public GameObject ExploreAction;

	public Vector2 CenterOffset;

	public GameObject PortraitAnimation;

	public Vector3 TargetArrowOffest;

	public EMonsterType MonsterType;

	public bool ShowParticlesInMenus = true;

	public List<ParticleSystem> NormalParticles;

	public List<ParticleSystem> LightParticles;

	public List<ParticleSystem> DarkParticles;

	private MonsterStats currentStats;

	/// <summary>
	/// Set to 0.5 by Hit. Update counts it down and returns to the idle clip when it runs out.
	/// </summary>
	private float hitTime;

	/// <summary>
	/// Every component except BuffManager is fetched from this GameObject; BuffManager is added new
	/// each time. Animator is used right away to subscribe to AnimationCompleted, so a
	/// tk2dSpriteAnimator must already be present.
	/// </summary>
	private void Awake()
	{
		StateManager = GetComponent<MonsterStateManager>();
		SkillManager = GetComponent<SkillManager>();
		Sprite = GetComponent<tk2dClippedSprite>();
		Animator = GetComponent<tk2dSpriteAnimator>();
		Equipment = GetComponent<EquipmentManager>();
		BuffManager = base.gameObject.AddComponent<BuffManager>();
		UpkeepTriggers = new List<AbstractUpkeepTrigger>();
		RecentMeals = new List<Food>();
		UsedActions = new List<BaseAction>();
		Direction = 1;
		ParticleEffects = NormalParticles;
		Animator.AnimationCompleted += OnAnimationCompleted;
	}

	/// <summary>
	/// Keeps the sprite, the skill passive and the particle set in line with the new shift.
	/// </summary>
	public void SetShift(EShift shift)
	{
		Shift = shift;
		Sprite.Shift = shift;
		SkillManager.UpdateShiftPassive();
		UpdateParticles();
	}

	/// <summary>
	/// A null NormalParticles leaves an empty ParticleEffects and touches no particle objects.
	/// Otherwise all three lists are deactivated and only the list that matches Shift is
	/// reactivated, so LightParticles and DarkParticles must then be non-null.
	/// </summary>
	public void UpdateParticles()
	{
		if (NormalParticles == null)
		{
			ParticleEffects = new List<ParticleSystem>();
			return;
		}
		DisableParticles(NormalParticles);
		DisableParticles(LightParticles);
		DisableParticles(DarkParticles);
		if (Shift == EShift.Light)
		{
			ParticleEffects = LightParticles;
		}
		else if (Shift == EShift.Dark)
		{
			ParticleEffects = DarkParticles;
		}
		else
		{
			ParticleEffects = NormalParticles;
		}
		foreach (ParticleSystem particleEffect in ParticleEffects)
		{
			particleEffect.gameObject.SetActive(true);
		}
	}

	private void DisableParticles(List<ParticleSystem> particles)
	{
		foreach (ParticleSystem particle in particles)
		{
			particle.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// ChampionVisual is added only when the encounter is a champion one and the skill manager has
	/// a champion passive, which are the same conditions IsChampion tests.
	/// </summary>
	public void InitEnemy()
	{
		if (Encounter != null && Encounter.IsChampion && SkillManager.GetChampionPassive() != null)
		{
			base.gameObject.AddComponent<ChampionVisual>();
		}
	}

	private void Start()
	{
		Animator.Play("idle");
	}

	/// <summary>
	/// At most one queued trigger runs per frame. The trigger itself may raise UpkeepTriggerDelay
	/// to hold back the next one.
	/// </summary>
	private void Update()
	{
		UpkeepTriggerDelay -= Time.deltaTime;
		if (UpkeepTriggers.Count > 0 && UpkeepTriggerDelay <= 0f)
		{
			UpkeepTriggers[0].Execute(this);
			UpkeepTriggers.RemoveAt(0);
		}
		// hitTime counts down only while it is positive. Idle is restored once, on the frame it
		// crosses zero, and is skipped while CurrentHealth is zero or below.
		if (!(hitTime > 0f))
		{
			return;
		}
		hitTime -= Time.deltaTime;
		if (hitTime <= 0f && CurrentHealth > 0)
		{
			Animator.Play("idle");
		}
	}

	/// <summary>
	/// The x scale is overwritten with the direction itself, so 1 keeps the default facing and -1
	/// mirrors it. Any other x scale magnitude is lost.
	/// </summary>
	public void SetDirection(int direction)
	{
		Direction = direction;
		Vector3 localScale = base.transform.localScale;
		localScale.x = Direction;
		base.transform.localScale = localScale;
	}

	/// <summary>
	/// Missing clips fall back along a chain: startFalling goes to falling, startWalk goes to walk,
	/// and walk goes to idle. Any other missing clip, or a missing falling clip, plays nothing.
	/// </summary>
	public void PlayAnimation(string animation)
	{
		if (Animator.GetClipByName(animation) != null)
		{
			Animator.Play(animation);
		}
		else if (animation == "startFalling")
		{
			PlayAnimation("falling");
		}
		else if (animation == "startWalk")
		{
			PlayAnimation("walk");
		}
		else if (animation == "walk")
		{
			PlayAnimation("idle");
		}
	}

	public float GetStat(EStat stat)
	{
		return currentStats.GetStat(stat);
	}

	/// <summary>
	/// Clears per-combat state and then calls Recover, which restores full health and mana. Player
	/// monsters face CombatController's direction and enemies face the opposite one. The
	/// MonsterSelectedView is created only once, on the first combat of a player monster.
	/// </summary>
	public void StartCombat()
	{
		TriggeredPhoenixAffinity = false;
		LastUsedActionElement = EElement.Neutral;
		UsedActions.Clear();
		SkillManager.RedirectNextAttackToTarget = null;
		StateManager.StartCombat();
		Recover();
		SetDirection(BelongsToPlayer ? CombatController.Instance.Direction : (-CombatController.Instance.Direction));
		if (SelectedView == null && BelongsToPlayer)
		{
			SelectedView = base.gameObject.AddComponent<MonsterSelectedView>();
			SelectedView.Init(this);
		}
	}

	/// <summary>
	/// index staggers the entrance and selects the health bar slot, so it must be in range for the
	/// matching bar array. Example: an enemy at index 2 in a normal encounter pauses, flashes gray
	/// to white and then fades out over 0.5 s, and is positioned at 0.5 + 0.4 = 0.9 s. A player
	/// monster at index 2 starts idle 0.4 s into the clip and is positioned after 0.1 s.
	/// </summary>
	public void MonsterEntersCombat(int index, bool isNormalEncounter = true)
	{
		if (BelongsToPlayer)
		{
			Animator.PlayFrom("idle", index * 0.2f);
			Sprite.color = GameDefines.WhiteZeroA;
			Timer.StartTimer(base.gameObject, 0.1f, PositionForCombat);
			CombatController.Instance.PlayerHealthBars[index].Init(this);
			return;
		}
		if (IsChampion)
		{
			CombatController.Instance.ChampionHealthBar.Init(this);
		}
		else
		{
			CombatController.Instance.EnemyHealthBars[index].Init(this);
		}
		if (CombatController.Instance.CurrentEncounter.IsKeeperBattle)
		{
			Sprite.color = GameDefines.WhiteZeroA;
			PositionForCombat();
		}
		else if (isNormalEncounter)
		{
			Animator.Pause();
			ColorTween.StartTween(base.gameObject, GameDefines.Gray, GameDefines.White, 0.2f);
			ColorTween.QueueTween(base.gameObject, GameDefines.White, GameDefines.WhiteZeroA, 0.3f, ColorTween.Type.Linear);
			Timer.StartTimer(base.gameObject, 0.5f + 0.2f * index, PositionForCombat);
		}
		else
		{
			Sprite.color = GameDefines.WhiteZeroA;
			Timer.StartTimer(base.gameObject, 2f + 0.2f * index, PositionForCombat);
		}
	}

	/// <summary>
	/// Teleports to CombatPos through the MonsterBehavior's PhysObject, so that component must
	/// exist. It then fades in over 0.3 s and tints gray over another 0.3 s. Enemies resume the
	/// animator paused in MonsterEntersCombat.
	/// </summary>
	public void PositionForCombat()
	{
		GetComponent<MonsterBehavior>().PhysObject.SetPosition(CombatPos);
		ColorTween.StartTween(base.gameObject, GameDefines.WhiteZeroA, GameDefines.White, 0.3f);
		ColorTween.QueueTween(base.gameObject, GameDefines.White, GameDefines.Gray, 0.3f, ColorTween.Type.Linear);
		if (!BelongsToPlayer)
		{
			Animator.Resume();
			Animator.Play("idle");
		}
	}

	public void StartCombatEffects()
	{
		SkillManager.OnCombatStart();
		Equipment.OnCombatStart();
	}

	public void EndCombatRound()
	{
		BuffManager.EndCombatRound();
	}

	public void StartCombatRound()
	{
		FinishedTurn = false;
		ActionCount = 0;
	}

	/// <summary>
	/// Mana regeneration is put at the front of the queue, except on the first turn. The Infinity
	/// Arena buff goes at the back. The count is checked after the skill and buff calls, so
	/// triggers they queue also start the delay. An empty queue leaves the delay alone.
	/// </summary>
	public void TriggerUpkeepEffects(float delay, bool firstTurn)
	{
		if (!firstTurn)
		{
			AddUpkeepTrigger(UpkeepRegenerateMana, 0);
		}
		SkillManager.OnMonsterUpkeep();
		if (CombatController.Instance.CurrentEncounter.EncounterType == EEncounterType.InfinityArena)
		{
			AddUpkeepTrigger(AddInfinityBuff);
		}
		BuffManager.TriggerUpkeepEffects();
		if (UpkeepTriggers.Count > 0)
		{
			UpkeepTriggerDelay = delay;
		}
	}

	/// <summary>
	/// The monster parameter is unused. It regenerates this monster's mana with a visible number
	/// and waits 0.5 s before the next trigger.
	/// </summary>
	public void UpkeepRegenerateMana(Monster monster)
	{
		ModifyMana(ManaRegeneration, true);
		UpkeepTriggerDelay = 0.5f;
	}

	/// <summary>
	/// Spawns the effect 3 units lower on z than the monster, and ParticleAutoDestroyer removes it
	/// afterwards.
	/// </summary>
	protected void AddInfinityBuff(Monster monster)
	{
		BuffManager.AddSpecialBuff(BuffManager.ESpecialBuff.Infinity, 1, true);
		GameObject infinityEffect = Object.Instantiate(Prefabs.Instance.InfinityBuffEffect);
		infinityEffect.transform.position = monster.transform.position + new Vector3(0f, 0f, -3f);
		infinityEffect.AddComponent<ParticleAutoDestroyer>();
		UpkeepTriggerDelay = 0.5f;
	}

	/// <summary>
	/// -1, or any priority above the current count, appends. Otherwise the trigger is inserted at
	/// that index. Example: with two queued, priority 0 runs next and priority 5 runs last. Other
	/// negative values reach List.Insert, which throws ArgumentOutOfRangeException.
	/// </summary>
	public void AddUpkeepTrigger(UpkeepTrigger.UpkeepTriggerFunction trigger, int priority = -1)
	{
		if (priority == -1 || priority > UpkeepTriggers.Count)
		{
			UpkeepTriggers.Add(new UpkeepTrigger(trigger));
		}
		else
		{
			UpkeepTriggers.Insert(priority, new UpkeepTrigger(trigger));
		}
	}

	/// <summary>
	/// Same placement rules as the delegate overload, for a trigger object built by the caller.
	/// </summary>
	public void AddUpkeepTrigger(AbstractUpkeepTrigger trigger, int priority = -1)
	{
		if (priority == -1 || priority > UpkeepTriggers.Count)
		{
			UpkeepTriggers.Add(trigger);
		}
		else
		{
			UpkeepTriggers.Insert(priority, trigger);
		}
	}

	/// <summary>
	/// Still unresolved while triggers are queued, or while the delay set by the last executed
	/// trigger is still counting down.
	/// </summary>
	public bool HasUnresolvedUpkeepTrigger()
	{
		if (UpkeepTriggers.Count <= 0)
		{
			return UpkeepTriggerDelay > 0f;
		}
		return true;
	}

	/// <summary>
	/// Stats are recalculated before the mana cost is read, so the cost sees current modifiers.
	/// With the default actionCount of 1, the first action finishes the turn. The cost is deducted
	/// silently and passed only to living allies. For player monsters, SelectedView must exist,
	/// which StartCombat ensures.
	/// </summary>
	public void StartAction(BaseAction action, ITargetable target)
	{
		CurrentActionClass = action;
		CalculateCurrentStats();
		ActionTarget = target;
		StateManager.StartAction();
		ActionCount++;
		if (ActionCount >= currentStats.actionCount)
		{
			FinishedTurn = true;
		}
		int manaCost = CurrentActionClass.GetManaCost(this);
		ModifyMana(-manaCost, false);
		foreach (Monster alliedMonster in CombatController.Instance.GetAlliedMonsters(this))
		{
			if (!alliedMonster.IsDead())
			{
				alliedMonster.SkillManager.OnAllyManaSpent(manaCost);
			}
		}
		if (BelongsToPlayer)
		{
			SelectedView.Select(false);
		}
		if (BelongsToPlayer)
		{
			GameController.Instance.Combat.CombatResult.ActionStarted(this);
		}
	}

	/// <summary>
	/// Returns defense / (7 * (Level + 12) + defense), which lies between 0 and 1 for non-negative
	/// defense. Example: at Level 10, defense 154 gives 154 / 308 = 0.5.
	/// </summary>
	public float GetDamageReduction()
	{
		return CurrentStats.defense / (float)((Level + 12) * 7 + CurrentStats.defense);
	}

	/// <summary>
	/// A shift other than Dark or Light gets a freshly constructed MonsterBaseStats. Dark and Light
	/// return their serialized field.
	/// </summary>
	public MonsterBaseStats GetShiftStats()
	{
		MonsterBaseStats result = new MonsterBaseStats();
		if (Shift == EShift.Dark)
		{
			result = darkShift;
		}
		else if (Shift == EShift.Light)
		{
			result = lightShift;
		}
		return result;
	}

	/// <summary>
	/// Only attack, magic, health, defense and mana from BaseStats are added. Any other field keeps
	/// its shift value. SkillManager adjusts the result afterwards.
	/// </summary>
	public void CalculateBaseStats()
	{
		MonsterBaseStats monsterBaseStats = GetShiftStats();
		monsterBaseStats.attack += BaseStats.attack;
		monsterBaseStats.magic += BaseStats.magic;
		monsterBaseStats.health += BaseStats.health;
		monsterBaseStats.defense += BaseStats.defense;
		monsterBaseStats.mana += BaseStats.mana;
		CalculatedBaseStats = monsterBaseStats;
		SkillManager.CalculateBaseStats();
	}

	/// <summary>
	/// The order matters. Old maxima are saved, all multipliers are reset to 1, and additive
	/// sources (level, equipment, skills, buffs, meals, other monsters' skills) accumulate.
	/// Multipliers are applied next, then post-multiplication skills, the level health factor and
	/// the keeper-battle halving, and finally current health and mana are adjusted.
	/// </summary>
	public void CalculateCurrentStats()
	{
		int maxHealth = MaxHealth;
		int maxMana = MaxMana;
		CalculateBaseStats();
		// Level factor used by the base formulas. Example: Level 10 and calculated base health 4
		// give levelFactor = 20, so health = round((6 + 4) * 20 * 1.5 * 1.1) = 330 before multipliers.
		int levelFactor = 10 + Level;
		currentStats.health = Mathf.RoundToInt((6f + CalculatedBaseStats.health) * levelFactor * 1.5f * (1f + Level / 100f));
		// Integer division truncates. Base attack 5 at levelFactor 20 gives 50.
		currentStats.attack = CalculatedBaseStats.attack * levelFactor / 2;
		currentStats.magic = CalculatedBaseStats.magic * levelFactor / 2;
		currentStats.defense = CalculatedBaseStats.defense * levelFactor * 6 / 10;
		currentStats.critChance = 0.1f;
		currentStats.critDamage = 0.5f;
		// Example: base mana 5 at Level 10 gives (8 + 6.5) * 60 / 8 = 108.75, which rounds to 109
		// mana. The regeneration line below halves this to 54.375, which rounds to 54.
		currentStats.mana = Mathf.RoundToInt((8f + CalculatedBaseStats.mana * 1.3f) * (40 + Level * 2) / 8f);
		currentStats.manaRegeneration = Mathf.RoundToInt((8f + CalculatedBaseStats.mana * 1.3f) * (40 + Level * 2) / 16f);
		currentStats.damageMultiplicator = 1f;
		currentStats.damageReduction = 1f;
		currentStats.healthMulti = 1f;
		currentStats.manaMulti = 1f;
		currentStats.attackMulti = 1f;
		currentStats.magicMulti = 1f;
		currentStats.defenseMulti = 1f;
		currentStats.critChanceMulti = 1f;
		currentStats.critDamageMulti = 1f;
		currentStats.healMultiplicator = 1f;
		currentStats.receiveHealMultiplicator = 1f;
		currentStats.shieldMultiplicator = 1f;
		currentStats.manaRegenerationMulti = 1f;
		currentStats.actionCount = 1;
		currentStats.poisonMultiplicator = 1f;
		currentStats.regenMultiplicator = 1f;
		currentStats.burnMultiplicator = 1f;
		currentStats.ExpMultiplicator = 1f;
		currentStats.GoldMultiplicator = 1f;
		currentStats.DifficultyRatingBonus = 0f;
		currentStats.dodgeChance = 0f;
		currentStats.DefenseBypass = 0f;
		currentStats.ChargeMultiplicator = 1f;
		// Example for a non-keeper monster at Level 10: the tier is 2 and levelFactor is 20, so
		// attack and magic each gain 40 and defense gains 30.
		if (!IsKeeperMonster)
		{
			int tierMultiplier = 1;
			if (Level > 25)
			{
				tierMultiplier = 4;
			}
			else if (Level > 14)
			{
				tierMultiplier = 3;
			}
			else if (Level > 5)
			{
				tierMultiplier = 2;
			}
			currentStats.attack += levelFactor * tierMultiplier;
			currentStats.magic += levelFactor * tierMultiplier;
			currentStats.defense += Level * 3;
		}
		Equipment.CalculateMonsterStats();
		SkillManager.CalculateCurrentStats();
		BuffManager.CalculateCurrentStats();
		foreach (Food recentMeal in RecentMeals)
		{
			recentMeal.CalculateMonsterStats(this);
		}
		// Outside the combat state, allies and opponents do not touch these stats. In combat,
		// living allies apply team effects through CalculateTeamMonsterStats and living opponents
		// apply CalculateEnemyStats.
		if (GameController.Instance.GameState.State.IsState(GameStateManager.GameStates.Combat))
		{
			if (GameController.Instance.Combat.GetAlliedMonsters(this) != null)
			{
				foreach (Monster alliedMonster in GameController.Instance.Combat.GetAlliedMonsters(this))
				{
					if (!alliedMonster.IsDead())
					{
						alliedMonster.SkillManager.CalculateTeamMonsterStats(this);
					}
				}
			}
			if (GameController.Instance.Combat.GetOppositeMonsters(this) != null)
			{
				foreach (Monster oppositeMonster in GameController.Instance.Combat.GetOppositeMonsters(this))
				{
					if (!oppositeMonster.IsDead())
					{
						oppositeMonster.SkillManager.CalculateEnemyStats(this);
					}
				}
			}
		}
		// Multipliers are applied only after all additive contributions, so they scale the totals.
		currentStats.health = Mathf.RoundToInt(currentStats.health * currentStats.healthMulti);
		currentStats.mana = Mathf.RoundToInt(currentStats.mana * currentStats.manaMulti);
		currentStats.attack = Mathf.RoundToInt(currentStats.attack * currentStats.attackMulti);
		currentStats.magic = Mathf.RoundToInt(currentStats.magic * currentStats.magicMulti);
		currentStats.defense = Mathf.RoundToInt(currentStats.defense * currentStats.defenseMulti);
		currentStats.critChance *= currentStats.critChanceMulti;
		currentStats.critDamage *= currentStats.critDamageMulti;
		currentStats.manaRegeneration = Mathf.RoundToInt(currentStats.manaRegeneration * currentStats.manaRegenerationMulti);
		SkillManager.CalculateCurrentStatsPostMultiplication();
		if (!IsKeeperMonster)
		{
			// Example: Level 10 gives 1 + 2 + 0.35 + 0.15 = 3.5, and Level 20 gives 1 + 4 + 0.85 +
			// 1.65 + 0.3 = 7.8. This runs after the multipliers.
			float healthFactor = 1f + Level * 0.2f + Mathf.Max(0, Level - 3) * 0.05f + Mathf.Max(0, Level - 9) * 0.15f + Mathf.Max(0, Level - 17) * 0.1f;
			currentStats.health = Mathf.RoundToInt(currentStats.health * healthFactor);
		}
		// In keeper battles, damage, heal and shield output of every monster are halved.
		if (CombatController.Instance.CurrentEncounter != null && CombatController.Instance.CurrentEncounter.IsKeeperBattle)
		{
			currentStats.damageMultiplicator *= 0.5f;
			currentStats.healMultiplicator *= 0.5f;
			currentStats.shieldMultiplicator *= 0.5f;
		}
		// A rise in a maximum raises the current value by the same amount, while a drop only
		// clamps it. Example: max health going from 300 to 330 moves current health from 200 to
		// 230. Mana is clamped to twice its maximum.
		if (MaxHealth > maxHealth)
		{
			CurrentHealth += MaxHealth - maxHealth;
		}
		CurrentHealth = Mathf.Min(CurrentHealth, MaxHealth);
		if (MaxMana > maxMana)
		{
			CurrentMana += MaxMana - maxMana;
		}
		CurrentMana = Mathf.Min(CurrentMana, MaxMana * 2);
	}

	/// <summary>
	/// Removes buffs before health and mana are refilled.
	/// </summary>
	public void Recover()
	{
		BuffManager.RemoveAllBuffs();
		CurrentHealth = MaxHealth;
		CurrentMana = MaxMana;
		ManaConfluxCounter = 0;
		TriggeredStartCombatEffects = false;
	}

	/// <summary>
	/// Does nothing at or above GameController.LevelCap. Exp past the threshold is split off and
	/// re-added after LevelUp. Example: ExpNeeded 50, CurrentExp 40 and a gain of 25 reach 50 and
	/// level up, then AddExp(15) runs at the new level. The recursion ends at the cap, and any
	/// remainder is dropped.
	/// </summary>
	public void AddExp(int expAmount)
	{
		if (Level >= GameController.LevelCap)
		{
			return;
		}
		int overflowExp = 0;
		if (CurrentExp + expAmount > ExpNeeded)
		{
			overflowExp = expAmount - (ExpNeeded - CurrentExp);
			expAmount = ExpNeeded - CurrentExp;
		}
		CurrentExp += expAmount;
		if (CurrentExp == ExpNeeded)
		{
			LevelUp();
		}
		if (overflowExp > 0)
		{
			AddExp(overflowExp);
		}
	}

	/// <summary>
	/// Skill points are reset to Level - 1. CurrentExp and the stats are left untouched.
	/// </summary>
	public void SetLevel(int level)
	{
		Level = level;
		SkillManager.SkillPoints = Level - 1;
		ExpNeeded = CalculateNeededExperience(Level);
	}

	private void LevelUp()
	{
		Level++;
		SkillManager.SkillPoints++;
		CurrentExp = 0;
		ExpNeeded = CalculateNeededExperience(Level);
	}

	/// <summary>
	/// 40 * 1.25^level is truncated, and levels below 5 are scaled by 0.75. Example: level 4 gives
	/// 97, then 72.75, which rounds to 73. Level 5 gives 122.
	/// </summary>
	public static int CalculateNeededExperience(int level)
	{
		int neededExp = (int)(40f * Mathf.Pow(1.25f, level));
		if (level < 5)
		{
			neededExp = Mathf.RoundToInt(neededExp * 0.75f);
		}
		return neededExp;
	}

	/// <summary>
	/// Mathf.Lerp clamps its weight to 0..1. Example: Level 5, a gold multiplicator of 1 and
	/// DifficultyRating equal to the rating count give 10 * 2 = 20.
	/// </summary>
	public int GetGoldReward()
	{
		float goldReward = (5 + Level) * CurrentStats.GoldMultiplicator;
		goldReward *= Mathf.Lerp(1.5f, 2f, DifficultyRating / (float)GameDefines.DifficultyRatingCount);
		return Mathf.RoundToInt(goldReward);
	}

	/// <summary>
	/// The level used for the reward is capped at the higher of 10 and the player's top monster
	/// level. Example: a Level 15 enemy against a top player level of 12 scores as 12. Low-level
	/// enemies and a partly filled active party add bonuses, and the result is truncated.
	/// </summary>
	public int GetExpReward()
	{
		int rewardLevel = Mathf.Min(Level, Mathf.Max(10, PlayerController.Instance.Monsters.GetHighestLevel()));
		float expReward = 3.5f * Mathf.Pow(1.22f, rewardLevel);
		if (Level == 1)
		{
			expReward *= 1.5f;
		}
		else if (Level < 10)
		{
			expReward *= 1.2f;
		}
		if (PlayerController.Instance.Monsters.Active.Count < Constants.ACTIVE_MONSTER_COUNT)
		{
			expReward *= 1.5f;
		}
		expReward *= Mathf.Lerp(0.8f, 1.2f, DifficultyRating / (float)GameDefines.DifficultyRatingCount);
		expReward *= CurrentStats.ExpMultiplicator;
		return (int)expReward;
	}

	/// <summary>
	/// Keeps CurrentHealth within 0..MaxHealth, whatever the sign of the delta.
	/// </summary>
	public void ModifyHealth(int healthDelta)
	{
		CurrentHealth += healthDelta;
		if (CurrentHealth > MaxHealth)
		{
			CurrentHealth = MaxHealth;
		}
		if (CurrentHealth < 0)
		{
			CurrentHealth = 0;
		}
	}

	/// <summary>
	/// OnReceiveShield gets the unclamped amount, while the number shown and the amount added are
	/// clamped. Stats are recalculated only when Shield rises from zero, mirroring Hit, which
	/// recalculates when it falls back to zero.
	/// </summary>
	public void AddShield(Monster source, int shield)
	{
		int previousShield = Shield;
		SkillManager.OnReceiveShield(source, shield);
		shield = Mathf.Min(shield, MaxHealth - Shield);
		GameObject damageNumberObject = Object.Instantiate(Prefabs.Instance.DamageShield);
		DamageNumber damageNumber = damageNumberObject.GetComponent<DamageNumber>();
		damageNumber.InitDamage(shield, -Direction, 1f, false);
		Vector3 position = base.transform.position;
		position.z -= 50f;
		damageNumberObject.transform.position = position;
		GameController.Instance.SFX.PlaySFX(GameController.Instance.SFX.SFXHealApply, 0.8f);
		Shield += shield;
		AnimElement.PlayAnimElement(Prefabs.Instance.ShieldProc, base.transform.position);
		if (previousShield == 0)
		{
			CalculateCurrentStats();
		}
	}

	/// <summary>
	/// The receive multiplicator is applied first, and the scaled value goes to the source's hook
	/// and to every ally, with no death check. The number shown is the full value, even when
	/// ModifyHealth clamps at MaxHealth.
	/// </summary>
	public void Heal(Monster source, int healValue, bool playSFX = true, bool isCritical = false, bool isHealingLink = false)
	{
		healValue = Mathf.RoundToInt(healValue * currentStats.receiveHealMultiplicator);
		if (source != null)
		{
			source.SkillManager.OnHealTarget(this, healValue, isCritical);
		}
		foreach (Monster alliedMonster in CombatController.Instance.GetAlliedMonsters(this))
		{
			alliedMonster.SkillManager.OnAllyHeal(this, healValue, isHealingLink);
		}
		ModifyHealth(healValue);
		SkillManager.OnHeal(this);
		GameObject damageNumberObject = Object.Instantiate(isCritical ? Prefabs.Instance.DamageHealCritical : Prefabs.Instance.DamageHeal);
		DamageNumber damageNumber = damageNumberObject.GetComponent<DamageNumber>();
		damageNumber.InitDamage(healValue, -Direction, 1f, true);
		Vector3 position = base.transform.position;
		position.z -= 50f;
		damageNumberObject.transform.position = position;
		BuffManager.OnHeal();
		if (playSFX)
		{
			GameController.Instance.SFX.PlaySFX(GameController.Instance.SFX.SFXHealApply, 0.8f);
		}
	}

	/// <summary>
	/// This monster's own dodgeChance is rolled first. BuffManager gets a chance only when that
	/// roll fails.
	/// </summary>
	public bool TryDodging(EDamageType damageType)
	{
		if (!(Random.Range(0f, 1f) < CurrentStats.dodgeChance))
		{
			return BuffManager.TryDodging(damageType);
		}
		return true;
	}

	/// <summary>
	/// Negative deltas still show a number, but only gains notify skills. The result is clamped to
	/// 0..MaxMana * 2, while the number shows the unclamped delta.
	/// </summary>
	public void ModifyMana(int manaDelta, bool showNumber, bool triggerSkills = true)
	{
		if (showNumber)
		{
			if (manaDelta > 0)
			{
				SFXController.Instance.PlaySFX(SFXController.Instance.SFXRecoverMana, 0.7f);
			}
			GameObject damageNumberObject = Object.Instantiate(Prefabs.Instance.DamageMana);
			DamageNumber damageNumber = damageNumberObject.GetComponent<DamageNumber>();
			damageNumber.InitDamage(manaDelta, -Direction, 1f, true);
			Vector3 position = base.transform.position;
			position.z -= 50f;
			damageNumberObject.transform.position = position;
		}
		if (manaDelta > 0 && triggerSkills)
		{
			SkillManager.OnManaRegenerated(manaDelta);
		}
		CurrentMana = Mathf.Clamp(CurrentMana + manaDelta, 0, MaxMana * 2);
	}

	/// <summary>
	/// The critical prefab is chosen from the incoming damage, and the element multiplier is
	/// applied afterwards. Damage of zero or less plays the dodge sound instead. The returned value
	/// includes any part the shield absorbed.
	/// </summary>
	public int Hit(int damage, bool isCritical, EElement element, EElement type, float flashDuration, bool triggerCombo = true, bool playHitAnim = true, bool isDoubleStrike = false)
	{
		GameObject damageNumberObject;
		if (isCritical && damage > 0)
		{
			damageNumberObject = Object.Instantiate(Prefabs.Instance.DamageCritical);
		}
		else
		{
			damageNumberObject = Object.Instantiate(Prefabs.Instance.DamageNormal);
		}
		float damageMultiplier = SkillManager.GetDamageMultiplier(element, type);
		damage = Mathf.RoundToInt(damage * damageMultiplier);
		DamageNumber damageNumber = damageNumberObject.GetComponent<DamageNumber>();
		damageNumber.InitDamage(damage, -Direction, damageMultiplier, true);
		Vector3 position = base.transform.position;
		position.z -= 50f;
		if (isDoubleStrike)
		{
			position.x += 14 * Direction;
			damageNumber.CurrentSpeed = new Vector2(damageNumber.CurrentSpeed.x, damageNumber.CurrentSpeed.y * 1.2f);
		}
		damageNumberObject.transform.position = position;
		if (damage > 0)
		{
			Color endColor = Color.white;
			switch (element)
			{
			case EElement.Neutral:
				endColor = new Color(0.85f, 0.85f, 0.85f, 1f);
				break;
			case EElement.Fire:
				endColor = new Color(1f, 0.75f, 0.5f, 1f);
				break;
			case EElement.Water:
				endColor = new Color(0.5f, 0.75f, 1f, 1f);
				break;
			case EElement.Wind:
				endColor = new Color(0.75f, 1f, 0.5f, 1f);
				break;
			case EElement.Earth:
				endColor = new Color(0.9f, 0.9f, 0.6f, 1f);
				break;
			}
			if (flashDuration > 0f && playHitAnim)
			{
				ColorTween.StartTween(base.gameObject, Color.gray, endColor, flashDuration, ColorTween.Type.PulseOnce);
			}
			if (isCritical)
			{
				SFXController.Instance.PlaySFX(SFXController.Instance.SFXMonsterHitCritical, 1f);
			}
			else
			{
				SFXController.Instance.PlaySFX(SFXController.Instance.SFXMonsterHit);
			}
		}
		else
		{
			SFXController.Instance.PlaySFX(SFXController.Instance.SFXDodge);
		}
		if (!BelongsToPlayer)
		{
			// Overkill is measured against health before this hit is subtracted. Example:
			// MaxHealth 300, CurrentHealth 60 and damage 150 give 90 / 300 / 3 = 0.1, and a
			// champion triples that to 0.3.
			float overkillPercent = 0f;
			if (CurrentHealth < 0)
			{
				overkillPercent = damage / (float)MaxHealth / 3f;
			}
			if (CurrentHealth - damage < 0)
			{
				overkillPercent += (damage - CurrentHealth) / (float)MaxHealth / 3f;
			}
			if (IsChampion)
			{
				overkillPercent *= 3f;
			}
			CombatController.Instance.CombatResult.OverkillDamagePercent += overkillPercent;
		}
		int healthDamage = damage;
		// Example: with Shield 40, damage 100 deals 60 to health and breaks the shield, which
		// triggers a recalculation. Damage 30 deals 0 to health and leaves a shield of 10.
		if (Shield > 0)
		{
			healthDamage = Mathf.Max(0, damage - Shield);
			Shield = Mathf.Max(0, Shield - damage);
			if (Shield == 0)
			{
				CalculateCurrentStats();
			}
		}
		ModifyHealth(-healthDamage);
		if (playHitAnim && Animator.GetClipByName("hit") != null)
		{
			Animator.Play("hit");
		}
		hitTime = 0.5f;
		return damage;
	}

	/// <summary>
	/// PreventDeath is evaluated last, so it runs only when the monster would otherwise die. Dying
	/// clears the queued upkeep triggers. JumpBackAfterRedirect runs in every case.
	/// </summary>
	public void CheckDeath()
	{
		if (CurrentHealth <= 0 && !IsDead() && !SkillManager.PreventDeath())
		{
			StateManager.StartDying();
			UpkeepTriggers.Clear();
			if (BelongsToPlayer || !CombatController.Instance.IsPlayerTurn)
			{
				GameController.Instance.Combat.CheckEndCombat();
			}
		}
		StateManager.JumpBackAfterRedirect();
	}

	/// <summary>
	/// Only a dead or dying monster is revived, and it regains one regeneration's worth of mana
	/// without a number.
	/// </summary>
	public void Revive()
	{
		if (IsDead())
		{
			StateManager.Revive();
			ModifyMana(ManaRegeneration, false);
		}
	}

	/// <summary>
	/// Damage previews appear only on enemies, and heal previews only on player monsters. Crit
	/// chance adds PassivePrecision's bonus from the acting monster. The strong and weak flags come
	/// from this monster's element multiplier being above 1 or below 0.7.
	/// </summary>
	public void PreviewAction(BaseAction action)
	{
		ActionDamage actionDamage = action.GetComponent<ActionDamage>();
		ActionHeal actionHeal = action.GetComponent<ActionHeal>();
		if (actionDamage != null && !BelongsToPlayer)
		{
			ITargetable target = this;
			if (action.TargetType == ETargetType.AllEnemies)
			{
				target = CombatController.Instance.TargetEnemies;
			}
			int minValue = actionDamage.PrecalculateDamage(action, false, CombatController.Instance.CurrentMonster, target, this);
			int maxValue = actionDamage.PrecalculateDamage(action, true, CombatController.Instance.CurrentMonster, target, this);
			float critChance = CombatController.Instance.CurrentMonster.currentStats.critChance;
			SkillManager skillManager = CombatController.Instance.CurrentMonster.SkillManager;
			critChance += (skillManager.HasPassiveSkill(typeof(PassivePrecision)) ? ((PassivePrecision)skillManager.GetPassiveSkill(typeof(PassivePrecision))).critChance : 0f);
			float damageMultiplier = SkillManager.GetDamageMultiplier(actionDamage.Element, actionDamage.TypeElement);
			HealthBar.ShowDamagePreview(minValue, maxValue, critChance, damageMultiplier > 1f, damageMultiplier < 0.7f);
		}
		else if (actionHeal != null && BelongsToPlayer)
		{
			ITargetable healTarget = this;
			if (action.TargetType == ETargetType.AllAllies)
			{
				healTarget = CombatController.Instance.TargetPlayerMonsters;
			}
			int healAmount = actionHeal.PrecalculateHeal(action, CombatController.Instance.CurrentMonster, healTarget, this);
			HealthBar.ShowHealPreview(healAmount);
		}
		else
		{
			HealthBar.ClearPreview();
		}
	}

	/// <summary>
	/// Every living ally other than this monster rolls once for each living candidate, which can
	/// include this monster and the ally itself. The highest roll below its chance wins. Example:
	/// rolls of 0.3 against 0.5 and 0.6 against 0.7 pick the second candidate. Without a winner,
	/// this monster stays the target.
	/// </summary>
	public Monster TryToTarget(Monster attacker)
	{
		float bestRoll = -1f;
		Monster redirectTarget = this;
		foreach (Monster alliedMonster in GameController.Instance.Combat.GetAlliedMonsters(this))
		{
			if (alliedMonster == this || alliedMonster.IsDead())
			{
				continue;
			}
			foreach (Monster candidate in GameController.Instance.Combat.GetAlliedMonsters(this))
			{
				if (!candidate.IsDead())
				{
					float redirectAttackChance = alliedMonster.SkillManager.GetRedirectAttackChance(this, candidate, attacker);
					float roll = Random.Range(0f, 1f);
					if (roll < redirectAttackChance && roll > bestRoll)
					{
						bestRoll = roll;
						redirectTarget = candidate;
					}
				}
			}
		}
		if (redirectTarget != this)
		{
			redirectTarget.StateManager.StartTauntRedirect(this);
		}
		return redirectTarget;
	}

	/// <summary>
	/// A monster still in its dying animation already counts as dead.
	/// </summary>
	public bool IsDead()
	{
		if (!StateManager.IsDyingAnimation())
		{
			return StateManager.State.IsState(MonsterStateManager.States.Dead);
		}
		return true;
	}

	public tk2dBaseSprite GetBoundingSprite()
	{
		return Sprite;
	}

	/// <summary>
	/// Offset one unit lower on z than the monster's position.
	/// </summary>
	public Vector3 GetTargetPosition()
	{
		return base.transform.position - Vector3.forward;
	}

	public virtual Vector3 GetArrowOffset()
	{
		return TargetArrowOffest;
	}

	/// <summary>
	/// The newest meal goes first and at most three are kept, so the oldest is dropped.
	/// </summary>
	public void Feed(Food food)
	{
		RecentMeals.Insert(0, food);
		if (RecentMeals.Count > 3)
		{
			RecentMeals.RemoveAt(RecentMeals.Count - 1);
		}
		CalculateCurrentStats();
	}

	/// <summary>
	/// Chains the one-shot intro clips into their looping counterparts.
	/// </summary>
	private void OnAnimationCompleted(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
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

	/// <summary>
	/// The entered name is compared with the localized name of the world-data prototype that has
	/// the same ID. A match stores the unlocalized key and clears CustomName, so GetName localizes
	/// it again.
	/// </summary>
	public void NameMonster(string name)
	{
		if (name != Utils.LocalizeString(GameController.Instance.WorldData.GetReferenceable(ID).GetComponent<Monster>().Name))
		{
			CustomName = true;
			Name = name;
		}
		else
		{
			CustomName = false;
			Name = GameController.Instance.WorldData.GetReferenceable(ID).GetComponent<Monster>().Name;
		}
	}

	/// <summary>
	/// Meals are appended to whatever the save data's list already holds, and the shift is stored
	/// as an int.
	/// </summary>
	public void SaveGame(MonsterSaveGameData saveGameData)
	{
		saveGameData.Name = Name;
		saveGameData.CustomName = CustomName;
		saveGameData.ID = ID;
		saveGameData.Level = Level;
		saveGameData.CurrentExp = CurrentExp;
		saveGameData.RecentMeals.AddRange(RecentMeals);
		saveGameData.Shift = (int)Shift;
		Equipment.SaveGame(saveGameData);
		SkillManager.SaveGame(saveGameData);
	}

	/// <summary>
	/// Equipment and skills are loaded before SetShift, whose UpdateShiftPassive call follows the
	/// skill load, and equipment is validated last. Meals are appended to the current list. Stats
	/// are not recalculated here.
	/// </summary>
	public void LoadGame(MonsterSaveGameData saveGameData)
	{
		Name = saveGameData.Name;
		CustomName = saveGameData.CustomName;
		ID = saveGameData.ID;
		Level = saveGameData.Level;
		CurrentExp = saveGameData.CurrentExp;
		ExpNeeded = CalculateNeededExperience(Level);
		if (saveGameData.RecentMeals != null)
		{
			RecentMeals.AddRange(saveGameData.RecentMeals);
		}
		Equipment.LoadGame(saveGameData);
		SkillManager.LoadGame(saveGameData);
		SetShift((EShift)saveGameData.Shift);
		Equipment.ValidateEquipment();
	}

	/// <summary>
	/// Example: attack 80 and magic 40 give 2 for physical damage and 0.5 otherwise. A zero
	/// denominator yields infinity or NaN, because this is float division.
	/// </summary>
	public float GetTypeStatRelativeToOpposite(EDamageType damageType)
	{
		if (damageType == EDamageType.Physical)
		{
			return CurrentStats.attack / (float)CurrentStats.magic;
		}
		return CurrentStats.magic / (float)CurrentStats.attack;
	}

	/// <summary>
	/// A custom name is shown as typed. Otherwise Name is a key that is localized.
	/// </summary>
	public string GetName()
	{
		if (CustomName)
		{
			return Name;
		}
		return Utils.LocalizeString(Name);
	}

	public string GetInfoText()
	{
		return string.Empty;
	}

	public string GetIcon()
	{
		return string.Empty;
	}

	public string GetIconInfo()
	{
		return string.Empty;
	}
}
