/*
 * Runs a turn-based battle between the player's monsters and a group of enemies, from the opening
 * setup to rewards and teardown. StartCombat and the Setup methods place both rows and prepare the
 * enemy lists, and SetupPlayerMonsters schedules the first player turn. A StateMachine of
 * CombatStates then drives the loop: each side's turn opens with upkeep in UpkeepUpdate, which
 * also swaps in keeper-battle backups, then control passes either to menu-driven selection or to
 * the AI manager. Player choices flow from OnMenuItemSelect through SelectAction, the
 * TargetSelector and SelectTarget into StartAction. MonsterActionFinished routes through the delay
 * states to StartNextTurn, and CheckEndCombat leads to the victory, result and exp screens,
 * GrantReward and OnEndCombatFinished. The methods share Enemies, PlayerMonsters, their backup and
 * dead lists, CurrentMonster, playerTurn and CurrentEncounter, which is set to null once a fight
 * is over.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CombatController : MonoBehaviour
{
	/// <summary>
	/// States of the controller's StateMachine; Start attaches callbacks to Upkeep, VictoryScreen,
	/// EndCombat, MonsterDyingDelay and ActionFinishedDelay, while the other states are only
	/// entered through SetState calls in the methods below.
	/// </summary>
	public enum CombatStates
	{
		Inactive,
		Intro,
		Upkeep,
		MonsterTurn,
		MonsterDyingDelay,
		ActionFinishedDelay,
		VictoryScreen,
		ResultScreen,
		ExpScreen,
		EndCombat,
	}

	/// <summary>
	/// Each value is an index into DefaultActions: OnMenuItemSelect compares the chosen action with
	/// DefaultActions[(int)Items] and DefaultActions[(int)EnemyInfo], so the list order in the
	/// inspector must follow this enum.
	/// </summary>
	public enum DefaultActionIDs
	{
		Attack,
		Items,
		EnemyInfo,
		Switch,
	}

	[SerializeField] private GameObject HealthBarPrefab;
	[SerializeField] private GameObject ChampionHealthBarPrefab;

	public List<GameObject> DefaultActions;

	public ComboMeter ComboMeter;

	/// <summary>
	/// Serves as the EndCombat state's default duration and also as the fade length for player
	/// monsters in ExpScreenClosed, so the fade and the state timer run for the same time.
	/// </summary>
	[SerializeField] private float EndCombatDuration = 0.5f;
	[SerializeField] private float VictoryDuration = 1.0f;
	/// <summary>
	/// Horizontal spacing between neighbouring monsters, used to place the player's row, the enemy
	/// row, the player character and the trainer.
	/// </summary>
	[SerializeField] private float MonsterDistance = 1.5f;

	private PlayerController player;
	private CombatUIController combatUi;

	/// <summary>
	/// Seconds of upkeep still left. TriggerUpkeepEffects sets it to 0.5 or 0.75, and UpkeepUpdate
	/// counts it down only once no upkeep trigger is unresolved and no backup swap is pending.
	/// </summary>
	private float remainingUpkeepDuration;
	private EKeeperRank BeforeCombatRank; // for Rank Up display

	/// <summary>
	/// Both reward lists are kept as fields so that ShowNewRecordReward, which runs later as a
	/// popup callback, can still reach them; each display path clears them afterwards.
	/// </summary>
	private List<InventoryItem> rareRewards = new List<InventoryItem>();
	private List<InventoryItem> commonRewards = new List<InventoryItem>();



	public static CombatController Instance { get { return GameController.Instance.Combat; } }

	public List<Monster> Enemies { get; protected set; } // Keeper's currently active monsters
	public List<Monster> BackupEnemies { get; protected set; } // Keeper's backup monsters
	public List<Monster> DeadEnemies { get; protected set; }
	public TargetSelector TargetSelector { get; protected set; }

	public Monster CurrentMonster { get; protected set; } // Monster that is choosing action currently

	public List<Monster> PlayerMonsters { get; protected set; }
	public List<Monster> BackupPlayerMonsters { get; protected set; } // stored player monsters before taking on keeper battle
	public List<Monster> DeadPlayerMonsters { get; protected set; }
	/// <summary>
	/// Wrappers handed to StartAction as the target of all-enemy and all-ally actions. StartCombat
	/// points TargetEnemies.Monsters at the new enemy list at the start of each fight.
	/// </summary>
	public MonsterList TargetEnemies { get; protected set; }
	public MonsterList TargetPlayerMonsters { get; protected set; }

	public CombatResult CombatResult { get; protected set; }
	public Vector3 EnemyPos { get; protected set; }
	public Vector3 PlayerPos { get; protected set; }

	public StateMachine<CombatStates> State { get; protected set; }
	/// <summary>
	/// Sign applied to every x offset when placing monsters, the player character and the trainer;
	/// enemies are turned to -Direction, and the LeftMonster/RightMonster keys step through the row
	/// by +Direction and -Direction.
	/// </summary>
	public int Direction { get; set; }
	public MonsterAIManager MonsterAI { get; protected set; }
	public KeeperMonsterAIManager KeeperMonsterAI { get; protected set; }
	/// <summary>
	/// Stays 0 for the whole first round. StartNextTurn raises it only when the enemy AI has no
	/// action left; TriggerUpkeepEffects passes TurnCount == 0 on, and AutoSelectMonster limits
	/// keeper battles in round 0.
	/// </summary>
	public int TurnCount { get; set; }

	// Changed in StartPlayerTurn & StartEnemyTurn
	public bool IsPlayerTurn { get { return playerTurn; } }

	private bool playerTurn = true;

	public MonsterEncounter CurrentEncounter { get; protected set; }

	public InfinityArenaNPC InfinityArenaNPC { get; set; }

	public bool WonCombat { get; set; }
	public bool RetreatedCombat { get; set; }

	public List<HealthBar> PlayerHealthBars { get; set; }

	/// <summary>
	/// Chooses the keeper AI or the wild-monster AI from the encounter type, so CurrentEncounter
	/// must be set whenever this is read.
	/// </summary>
	public AbstractMonsterAIManager CurrentMonsterAI
	{
		get { return CurrentEncounter.IsKeeperBattle ? KeeperMonsterAI : MonsterAI; }
	}

	public List<HealthBar> EnemyHealthBars { get; protected set; }

	public HealthBar ChampionHealthBar { get; protected set; }


	void Awake()
	{
		TargetSelector = GetComponent<TargetSelector>();
		// These objects persist from one fight to the next; BackupPlayerMonsters is emptied by
		// CleanUp and never replaced.
		CombatResult = new CombatResult();
		BackupPlayerMonsters = new List<Monster>();
	}

	void Start()
	{
		PlayerMonsters = new List<Monster>();
		DeadPlayerMonsters = new List<Monster>();
		DeadEnemies = new List<Monster>();
		// Enemies has no value yet at this point; StartCombat sets TargetEnemies.Monsters once a
		// fight supplies the enemy list.
		TargetEnemies = new MonsterList(Enemies);
		TargetPlayerMonsters = new MonsterList(PlayerMonsters);
		player = PlayerController.Instance;
		combatUi = UIController.Instance.CombatUI;
		combatUi.Menu.MenuList.OnItemSelected += OnMenuItemSelect;
		MonsterAI = gameObject.AddComponent<MonsterAIManager>();
		KeeperMonsterAI = gameObject.AddComponent<KeeperMonsterAIManager>();

		PlayerHealthBars = new List<HealthBar>();
		EnemyHealthBars = new List<HealthBar>();
		// One health bar per active slot is made for each side, plus a single champion bar. These
		// pooled bars are addressed by slot index in CleanUp, UpkeepUpdate and
		// OnEndCombatFinished.
		for (int i = 0; i < Constants.ACTIVE_MONSTER_COUNT; i++)
		{
			PlayerHealthBars.Add(CreateHealthBar(false));
			EnemyHealthBars.Add(CreateHealthBar(false));
		}
		ChampionHealthBar = CreateHealthBar(true);

		// Wiring: Upkeep calls UpkeepUpdate each frame; VictoryScreen gets VictoryDuration with
		// StartResultScreen as its timeout; EndCombat gets EndCombatDuration with
		// OnEndCombatFinished and Inactive as its follow-up; ActionFinishedDelay lasts 0.3 and is
		// polled by UpdateStartTurnDelay.
		State = new StateMachine<CombatStates>();
		State.GetState(CombatStates.Upkeep).UpdateFunction = UpkeepUpdate;
		State.GetState(CombatStates.VictoryScreen).StateDefaultDuration = VictoryDuration;
		State.GetState(CombatStates.VictoryScreen).TimeoutFunction = StartResultScreen;
		State.GetState(CombatStates.EndCombat).StateDefaultDuration = EndCombatDuration;
		State.GetState(CombatStates.EndCombat).TimeoutFunction = OnEndCombatFinished;
		State.GetState(CombatStates.EndCombat).FollowUpState = CombatStates.Inactive;
		State.GetState(CombatStates.MonsterDyingDelay).UpdateFunction = UpdateMonsterDyingDelay;
		State.GetState(CombatStates.ActionFinishedDelay).StateDefaultDuration = .3f;
		State.GetState(CombatStates.ActionFinishedDelay).UpdateFunction = UpdateStartTurnDelay;
	}

	private HealthBar CreateHealthBar(bool champion)
	{
		// Bars are created inactive and marked DontDestroyOnLoad, so the same instances serve
		// every fight across scene loads.
		GameObject go = champion ? Instantiate(ChampionHealthBarPrefab) : Instantiate(HealthBarPrefab);
		HealthBar hb = go.GetComponent<HealthBar>();
		go.SetActive(false);
		DontDestroyOnLoad(go);
		return hb;
	}

	/// <summary>
	/// The side is decided by BelongsToPlayer alone. The live list is returned, so callers see
	/// later slot swaps made by UpkeepUpdate.
	/// </summary>
	public List<Monster> GetAlliedMonsters(Monster monster)
	{
		if (monster.BelongsToPlayer)
			return PlayerMonsters;
		return Enemies;
	}

	public List<Monster> GetOppositeMonsters(Monster monster)
	{
		if (monster.BelongsToPlayer)
			return Enemies;
		return PlayerMonsters;
	}

	void Update()
	{
		State.Update();
		// Keyboard handling runs only while the player's current monster is idle in MonsterTurn.
		// Interact opens level selection for actions that have several levels; the monster keys
		// unlock both menus and jump to another monster that is alive and has not acted.
		if (State.IsState(CombatStates.MonsterTurn) && IsPlayerTurn && CurrentMonster.StateManager.State.IsState(MonsterStateManager.States.Idle))
		{
			// Item Levels?
			if (InputController.Instance.GetKeyDown(EInputType.Interact))
			{
				if (combatUi.Menu.ActionHasMultipleLevels((BaseAction)combatUi.Menu.MenuList.CurrentSelected.Displayable))
				{
					if (TargetSelector.IsSelecting)
						TargetSelector.EndSelection();
					StartLevelSelection();
				}
			}
			else if (InputController.Instance.GetKeyDown(EInputType.LeftMonster))
			{
				combatUi.Menu.MenuList.SetLocked(false);
				combatUi.ItemMenu.MenuList.SetLocked(false);
				// Worked example for Direction 1: a higher index sits further left, since x =
				// firstMonsterX - index * MonsterDistance, so LeftMonster (index + 1) moves left.
				// With Direction -1, LeftMonster steps to index - 1, which then lies to the left.
				SelectMonster(GetNextViableMonster(PlayerMonsters, PlayerMonsters.IndexOf(CurrentMonster), Direction));
			}
			else if (InputController.Instance.GetKeyDown(EInputType.RightMonster))
			{
				combatUi.Menu.MenuList.SetLocked(false);
				combatUi.ItemMenu.MenuList.SetLocked(false);
				SelectMonster(GetNextViableMonster(PlayerMonsters, PlayerMonsters.IndexOf(CurrentMonster), -Direction));
			}
		}
	}

	/// <summary>
	/// Starts a fight. It sets the layout anchors and encounter, switches the global game state to
	/// Combat, schedules the combat music after 0.5 s and the start menu after 1 s, and resets
	/// TurnCount and the upkeep timer. The entry rank is stored so CleanupCombat can detect a
	/// rank-up.
	/// </summary>
	public void StartCombat(Vector3 playerPos, Vector3 enemyPos, List<Monster> enemies, MonsterEncounter encounter = null, bool isNormalEncounter = true)
	{
		PlayerPos = playerPos;
		EnemyPos = enemyPos;
		CurrentEncounter = encounter;
		PlayerController.Instance.Follower.StartCombat();

		GameController.Instance.GameState.SetState(GameStateManager.GameStates.Combat);
		Timer.StartTimer(gameObject, 0.5f, GameController.Instance.Audio.StartCombat);
		CameraController.Instance.StartCombat();
		UIController.Instance.Overlay.StartFlash(new Color(0.5f, 0.5f, 0.5f, 0.5f), 1.5f);
		UIController.Instance.AreaTitle.Hide();
		TurnCount = 0;
		remainingUpkeepDuration = 0f;

		BeforeCombatRank = PlayerController.Instance.Rank.GetKeeperRank();

		// Show Start Combat Effect
		SFXController.Instance.PlaySFX(SFXController.Instance.SFXStartCombat, 1f, 1f);
		Timer.StartTimer(gameObject, 1f, CombatUIController.Instance.StartMenu.Open);

		player.StateController.StartCombat();

		// Enemies is the caller's own list; in keeper battles the following lines remove entries
		// from it.
		Enemies = enemies;
		TargetEnemies.Monsters = enemies;
		CombatResult.Reset();

		// Keeper Battles
		if (encounter.IsKeeperBattle)
		{
			// A keeper's list is split into three active monsters and three backups. Example: six
			// monsters give Enemies entries 0–2 and BackupEnemies entries 3–5. GetRange(3, 3)
			// throws ArgumentException if the list has fewer than six entries.
			BackupEnemies = enemies.GetRange(3, 3);
			enemies.RemoveRange(3, 3);
		}
		// Keeper Battle End

		State.SetState(CombatStates.Intro);

		combatUi.StartCombat();
		UIController.Instance.Minimap.Hide(true);


		// Only non-keeper fights record the enemies as encountered in ProgressManager.
		if (!encounter.IsKeeperBattle)
		{
			for (int i = 0; i < Enemies.Count; i++)
				ProgressManager.Instance.EncounteredMonster(Enemies[i]);
		}

		for (int i = 0; i < Enemies.Count; i++)
		{
			Monster enemy = Enemies[i];
			enemy.StartCombat();

			// Only trigger effect on champions for initial "boss-on-go"
			enemy.MonsterEntersCombat(i, isNormalEncounter);

			if (enemy.IsChampion)
				enemy.BuffManager.AddSpecialBuff(BuffManager.ESpecialBuff.Champion, 1);
		}
		// After a keeper battle, CleanupCombat empties BackupEnemies but leaves it non-null, so in
		// later fights this loop runs over an empty list.
		if (BackupEnemies != null)
		{
			foreach (var enemy in BackupEnemies)
			{
				enemy.StartCombat();
			}
		}

		int playerMonsterCount = Mathf.Min(Constants.ACTIVE_MONSTER_COUNT, player.Monsters.Active.Count);
		// The player character stands one step behind its row. Example: 3 monsters, spacing 1.5,
		// Direction 1 gives x = playerPos.x - 4 * 1.5 / 2 * 1 = playerPos.x - 3. It is raised by
		// half its sprite height and given a z 0.5 below its current z.
		float x = playerPos.x - (playerMonsterCount + 1) * MonsterDistance / 2 * Direction;
		player.CombatPosition = new Vector3(x, playerPos.y + player.Sprite.GetUntrimmedBounds().size.y / 2, player.transform.position.z - 0.5f);

		if (encounter.Trainer != null)
		{
			// The trainer mirrors the player character on the enemy side with the same
			// player-based count; enemy rows are capped to the player's active count as well.
			float x2 = enemyPos.x + (playerMonsterCount + 1) * MonsterDistance / 2 * Direction;
			encounter.Trainer.StartCombat(new Vector3(x2, enemyPos.y + encounter.Trainer.GetComponent<tk2dBaseSprite>().GetUntrimmedBounds().size.y / 2, enemyPos.z - 0.5f));
		}
		GameObject effectGo = Instantiate(Prefabs.Instance.StartCombatEffect);
		effectGo.transform.position = PlayerController.Instance.transform.position + new Vector3(0, 0, -3);
	}

	/// <summary>
	/// Places every entry of PlayerMonsters and schedules StartPlayerTurn after 0.5 s. It shows the
	/// enemy health bars and, in keeper battles, fills the backup panels with the backup and dead
	/// lists of both sides.
	/// </summary>
	public void SetupPlayerMonsters()
	{
		for (int i = 0; i < PlayerMonsters.Count; i++)
			SetupPlayerMonster(i);
		Timer.StartTimer(gameObject, 0.5f, StartPlayerTurn);

		for (int i = 0; i < Enemies.Count; i++)
			Enemies[i].StateManager.ShowHealthbar();

		if (CurrentEncounter.IsKeeperBattle)
		{
			CombatUIController.Instance.PlayerBackupMonsters.Init(BackupPlayerMonsters, DeadPlayerMonsters, true);
			CombatUIController.Instance.EnemyBackupMonsters.Init(BackupEnemies, DeadEnemies, false);
		}
	}

	public void SetupPlayerMonster(int index)
	{
		// firstMonsterX is the x of the first monster; each later index steps back by MonsterDistance
		// against Direction, centring the row on PlayerPos. Example: 3 monsters at spacing 1.5
		// gives firstMonsterX = PlayerPos.x + 1.5, with the others at +0 and -1.5.
		float firstMonsterX = Mathf.RoundToInt(PlayerPos.x + (PlayerMonsters.Count - 1) * MonsterDistance / 2 * Direction);
		Monster mon = PlayerMonsters[index];
		// The y offset is half the sprite height rounded up to an even height, plus the flying
		// offset: a height of 31 gives (31 + 1) / 2 = 16, a height of 30 gives 15. Each later
		// index gets a z 0.1 lower.
		var pos = new Vector3(firstMonsterX - index * MonsterDistance * Direction, PlayerPos.y + (mon.Sprite.GetUntrimmedBounds().size.y + mon.Sprite.GetUntrimmedBounds().size.y % 2) / 2 + mon.FlyingOffset, index * -0.1f);
		mon.CombatPos = pos;
		mon.transform.position = pos;
		foreach (var particle in mon.ParticleEffects)
			particle.Play();

		mon.gameObject.SetActive(true);
		mon.MonsterEntersCombat(index);
	}

	public List<Monster> SetupEnemies(MonsterEncounter encounter, Vector3 enemyPos, bool isChampion = false)
	{
		// Keeper battles take their monsters from NPCKeeperMonster components; other encounters
		// use the encounter's config. Only the first ACTIVE_MONSTER_COUNT are prepared here, and
		// keeper backups get SetupEnemy later when UpkeepUpdate swaps them in.
		var enemies = encounter.IsKeeperBattle ? SetupKeeperBattleEnemies(encounter) : SetupEncounterConfigEnemies(encounter, isChampion);

		int enemyCount = Mathf.Min(enemies.Count, Constants.ACTIVE_MONSTER_COUNT);
		for (int i = 0; i < enemyCount; i++)
		{
			SetupEnemy(encounter, enemies[i], enemyPos, i);
		}
		return enemies;
	}

	/// <summary>
	/// Activates the enemy, attaches its AI, staggers its idle animation by 0.2 per slot,
	/// recalculates stats and sets its position. Keeper enemies always get a new KeeperMonsterAI;
	/// wild enemies reuse an existing MonsterAI component if one is present.
	/// </summary>
	protected void SetupEnemy(MonsterEncounter encounter, Monster enemy, Vector3 enemyPos, int index)
	{
		enemy.gameObject.SetActive(true);

		// AI
		if (encounter.IsKeeperBattle)
		{
			var ai = enemy.gameObject.AddComponent<KeeperMonsterAI>();
			enemy.KeeperAI = ai;
		}
		else
		{
			// Dirty Hack
			var ai = enemy.GetComponent<MonsterAI>();
			if (ai == null)
				ai = enemy.gameObject.AddComponent<MonsterAI>();
			enemy.AI = ai;
		}

		enemy.Animator.PlayFrom("idle", 0.2f * index);
		enemy.CalculateCurrentStats();
		SetupEnemyPosition(enemy, enemyPos, index);
	}

	protected List<Monster> SetupEncounterConfigEnemies(MonsterEncounter encounter, bool isChampion)
	{
		var enemies = new List<Monster>();
		// Every spawned enemy is registered in EnemiesSpawned, which OnEndCombatFinished removes
		// it from, and gets the encounter level, AI skills, a facing of -Direction and, for
		// champions, champion skills.
		MonsterEncounter.EncounterConfig eConfig = encounter.DetermineEnemy();
		// The enemy count follows the player's active team size. Example: a player with 2 active
		// monsters meets at most 2 enemies, even if the config lists 3.
		int count = Mathf.Min(Constants.ACTIVE_MONSTER_COUNT, PlayerController.Instance.Monsters.Active.Count);
		// Create New Enemies
		int j = 0;
		foreach (var monsterGo in eConfig.Monster)
		{
			if (j >= count) // HACK to prevent 4v3
				break;
			GameObject go = Instantiate(monsterGo);
			Monster enemy = go.GetComponent<Monster>();
			GameController.Instance.EnemiesSpawned.Add(enemy);
			enemies.Add(enemy);
			enemy.Level = encounter.Level;
			enemy.SkillManager.LearnAISkills();
			enemy.SetDirection(-Direction);

			if (isChampion)
				enemy.SkillManager.LearnChampionSkills();
			j++;
		}

		// The shift code indexes enemies[0..2] directly, so it only runs when the encounter
		// produced three enemies.
		if (ProgressManager.Instance.GetBool("SanctuaryShifted"))
		{
			if (!isChampion && encounter.IsNormalEncounter && enemies.Count >= 3)
			{
				EncounterShiftData shiftData;
				// If this scene holds a recent encounter with the same ID, its stored shifts are
				// applied again. Otherwise there is a 25% chance that one of the three enemies
				// gets a random shift, and the outcome, shifted or not, is stored.
				bool hasRecentEncounter = ProgressManager.Instance.GetRecentEncounter(GameController.Instance.CurrentSceneName,
					encounter.ID, out shiftData);
				if (hasRecentEncounter)
				{
					enemies[0].SetShift((EShift)shiftData.Monster1Shift);
					enemies[1].SetShift((EShift)shiftData.Monster2Shift);
					enemies[2].SetShift((EShift)shiftData.Monster3Shift);
					enemies[0].SkillManager.UpdateShiftPassive();
					enemies[1].SkillManager.UpdateShiftPassive();
					enemies[2].SkillManager.UpdateShiftPassive();
				}
				else
				{
					bool hasShiftedMonster = UnityEngine.Random.Range(0f, 1f) < 0.25f;
					if (hasShiftedMonster)
					{
						int recentShiftedMonster = UnityEngine.Random.Range(0, 3);
						// Random.Range with int bounds excludes the upper bound, so the slot is 0,
						// 1 or 2 and the cast receives 1 or 2.
						EShift shiftType = (EShift) UnityEngine.Random.Range(1, 3);
						enemies[recentShiftedMonster].SetShift(shiftType);
						enemies[recentShiftedMonster].SkillManager.UpdateShiftPassive();
					}
					ProgressManager.Instance.AddRecentEncounter(GameController.Instance.CurrentSceneName,
						encounter.ID,
						enemies[0].Shift, enemies[1].Shift, enemies[2].Shift);
				}
			}
		}

		return enemies;
	}

	protected List<Monster> SetupKeeperBattleEnemies(MonsterEncounter encounter)
	{
		var enemies = new List<Monster>();
		// Monsters follow the component order on the encounter. Those whose component index
		// reaches ACTIVE_MONSTER_COUNT are deactivated as backups, and each one is configured with
		// the encounter's VariableLevel.
		NPCKeeperMonster[] keeperMonsters = encounter.GetComponents<NPCKeeperMonster>();

		bool usedFamiliar = false;
		for (int i = 0; i < keeperMonsters.Length; i++)
		{
			NPCKeeperMonster npcMonster = keeperMonsters[i];
			var familiar = npcMonster.MonsterPrefab.GetComponent<MonsterFamiliar>();
			if (familiar != null) // Special familiar case
			{
				// At most one familiar is used, and never one of the player's own familiar type. A
				// skipped familiar shifts later monsters down, so the "i >= Constants.ACTIVE_MONSTER_COUNT" check below uses
				// the component index, not the list index.
				if (usedFamiliar || familiar.FamiliarType == PlayerController.Instance.Monsters.Familiar.GetComponent<MonsterFamiliar>().FamiliarType)
					continue; // Don't use additional familiars or the player's familiar here

				usedFamiliar = true;
			}

			GameObject go = Instantiate(npcMonster.MonsterPrefab);
			Monster enemy = go.GetComponent<Monster>();
			GameController.Instance.EnemiesSpawned.Add(enemy);
			enemies.Add(enemy);
			if (i >= Constants.ACTIVE_MONSTER_COUNT)
				enemy.gameObject.SetActive(false);

			if (encounter.IsKeeperBattle)
				npcMonster.SetupMonster(enemy, encounter.VariableLevel);
		}

		return enemies;
	}

	/// <summary>
	/// Positions every given enemy by its list index; reposition is passed straight to
	/// SetupEnemyPosition.
	/// </summary>
	public void SetupEnemyPositions(List<Monster> enemies, Vector3 enemyPos, bool reposition = true)
	{
		for (int i = 0; i < enemies.Count; i++)
		{
			SetupEnemyPosition(enemies[i], enemyPos, i, reposition);
		}
	}

	public void SetupEnemyPosition(Monster enemy, Vector3 enemyPos, int index, bool reposition = true)
	{
		int playerMonsterCount = Mathf.Min(Constants.ACTIVE_MONSTER_COUNT, PlayerController.Instance.Monsters.Active.Count);
		// Uses the same playerMonsterCount-based centring as the player side but steps the other way, so the
		// enemy row fans out in the direction of Direction.
		float x = Mathf.RoundToInt(enemyPos.x - (playerMonsterCount - 1) * MonsterDistance / 2 * Direction);
		var pos = new Vector3(x + index * MonsterDistance * Direction, enemyPos.y + (enemy.Sprite.GetUntrimmedBounds().size.y + enemy.Sprite.GetUntrimmedBounds().size.y % 2) /2 + enemy.FlyingOffset, enemy.transform.position.z - index * .1f);
		// CombatPos is always stored; the physics object is moved only when reposition is true.
		enemy.CombatPos = pos;

		// Hack to reset monsters to correct position (before it got fixed :( - dunno about the y thing...)
		if (reposition)
			enemy.GetComponent<MonsterBehavior>().PhysObject.SetPosition(pos);
	}

	/// <summary>
	/// playerTurn is set first because HasUnresolvedUpkeepTrigger reads GetCurrentTurnMonsters. The
	/// combat speed option is applied to Time.timeScale during upkeep, and UpkeepUpdate sets it
	/// back to 1. Start-combat effects fire once per monster; enemies end their round before the
	/// player's monsters start theirs.
	/// </summary>
	public void StartPlayerTurn()
	{
		playerTurn = true;
		State.SetState(CombatStates.Upkeep);
		Time.timeScale = OptionsManager.Instance.GetCombatSpeedMultiplicator();

		CombatUIController.Instance.TurnTitle.Show(Utils.LOCA("Player Turn", ELoca.UI));

		// Post Actions -> Execute Actions -> Upkeep effect (NEW!!!) -> Current Player
		TriggerStartCombatEffects(PlayerMonsters);
        TriggerStartCombatEffects(Enemies);

        foreach (var enemy in Enemies)
			enemy.EndCombatRound();
		foreach (Monster monster in PlayerMonsters)
			monster.StartCombatRound();

		TriggerUpkeepEffects(PlayerMonsters);

		ComboMeter.StartCombatRound(true);
	}
	
	protected void TriggerStartCombatEffects(List<Monster> monsters)
	{
		// Both sides are passed every turn; the TriggeredStartCombatEffects flag checked in the
		// Monster overload makes each monster's effects fire only once while the flag stays set.
		foreach (var monster in monsters)
		{
			TriggerStartCombatEffects(monster);
		}
	}

	public void TriggerStartCombatEffects(Monster monster)
	{
		if (!monster.TriggeredStartCombatEffects)
		{
			monster.StartCombatEffects();
			monster.TriggeredStartCombatEffects = true;
		}
	}

    /// <summary>
    /// Returns the lowest slot holding a dead monster, or -1 when none is dead or the list is
    /// empty.
    /// </summary>
    public int GetFirstDeadMonster(List<Monster> monsters)
    {
        for (int i = 0; i < monsters.Count; i++)
        {
            if (monsters[i].IsDead())
                return i;
        }
        return -1;
    }

	/// <summary>
	/// Dead monsters are skipped and do not count toward the delay. Example: with slot 1 dead,
	/// slots 0 and 2 get delays 0 and 0.2. The second argument is true only in round 0. The upkeep
	/// wait is then 0.5 if some trigger is still open, else 0.75.
	/// </summary>
	public void TriggerUpkeepEffects(List<Monster> monsters)
	{
		int pos = 0;

		foreach (var monster in monsters)
		{
			if (monster.IsDead())
				continue;
			monster.TriggerUpkeepEffects(pos * .2f, TurnCount == 0);
			pos++;
		}

		if (HasUnresolvedUpkeepTrigger())
			remainingUpkeepDuration = 0.5f;
		else
			remainingUpkeepDuration = 0.75f;
	}

	private bool HasUnresolvedUpkeepTrigger()
	{
		foreach (var monster in GetCurrentTurnMonsters())
			if (monster.HasUnresolvedUpkeepTrigger())
				return true;
		return false;
	}

	private void UpkeepUpdate()
	{
		// Waits while any upkeep trigger of the current side is unresolved or the backup selection
		// menu is open. Keeper battles resolve replacements first, and each early return delays
		// the countdown to a later frame. When the countdown ends, it checks for the end of combat
		// and then hands control to monster selection or to the AI.
		if (!HasUnresolvedUpkeepTrigger() && !UIController.Instance.CombatUI.StartMenu.IsBackupSelect)
		{
			if (CurrentEncounter.IsKeeperBattle)
			{
				if (IsPlayerTurn)
				{
					// Trigger the enterCombatEffect, etc. of the backup monsters
					int deadMon = GetFirstDeadMonster(PlayerMonsters);
					// A dead player slot with backups left opens the backup choice and leaves
					// upkeep paused until that menu is closed.
					if (deadMon >= 0 && BackupPlayerMonsters.Count > 0)
					{
						UIController.Instance.CombatUI.StartMenu.OpenBackupSelect();
						return;
					}
					else
					{
						if (TriggerBackupmonsterEntersCombatEffects(PlayerMonsters))
							return;
					}
				}
				else
				{
					// Fills every dead enemy slot from the front of BackupEnemies. Example:
					// Enemies [A dead, B, C dead] and backups [D, E, F] become [D, B, E] with [F]
					// left. The loop stops when no slot is dead or no backup remains.
					while (CurrentEncounter.IsKeeperBattle && GetFirstDeadMonster(Enemies) >= 0 && BackupEnemies.Count > 0)
					{
						// Remove dead
						int deadMon = GetFirstDeadMonster(Enemies);

						// The dead monster's slot bar is cleaned before the new monster is placed
						// into the same slot.
						EnemyHealthBars[deadMon].Cleanup();
						DeadEnemies.Add(Enemies[deadMon]);
						// Set new Mon active
						Enemies[deadMon] = BackupEnemies[0];
						BackupEnemies.RemoveAt(0);

						SetupEnemy(CurrentEncounter, Enemies[deadMon], EnemyPos, deadMon);
						Enemies[deadMon].MonsterEntersCombat(deadMon);
						Enemies[deadMon].StateManager.ShowHealthbar();

						// TriggerBackupmonsterEntersCombatEffects reads this flag in the next
						// statement and clears it again.
						Enemies[deadMon].EnteredFromBackup = true;
					}

					if (TriggerBackupmonsterEntersCombatEffects(Enemies))
						return;
				}
			}

			remainingUpkeepDuration -= Time.deltaTime;

			if (remainingUpkeepDuration <= 0)
			{
				CombatUIController.Instance.TurnTitle.Hide();
				Time.timeScale = 1.0f;
				// CheckEndCombat may itself move to victory, defeat or the other side's upkeep, so
				// MonsterTurn is entered only when it returns false.
				if (!CheckEndCombat())
				{
					if (playerTurn)
						AutoSelectMonster(PlayerMonsters);
					else
					{
						CurrentMonsterAI.StartTurn();
						CurrentMonsterAI.StartMonsterAction();
					}
					State.SetState(CombatStates.MonsterTurn);
				}
			}
		}
	}

	/// <summary>
	/// For each monster flagged as coming from backup, it fires start-combat effects, starts its
	/// round and runs its upkeep with a 0.2 s delay per flagged monster, then clears the flag. It
	/// returns true if any was handled, and UpkeepUpdate then returns early for that frame.
	/// </summary>
	private bool TriggerBackupmonsterEntersCombatEffects(List<Monster> monsters)
	{
		int index = 0;
		bool triggered = false;
		foreach (var monster in monsters)
		{
			if (monster.EnteredFromBackup)
			{
				TriggerStartCombatEffects(monster);
				monster.StartCombatRound();
				monster.TriggerUpkeepEffects(index * .2f, !monster.TriggeredStartCombatEffects);
				monster.EnteredFromBackup = false;
				index++;
				triggered = true;
			}
		}
		return triggered;
	}

	public List<Monster> GetCurrentTurnMonsters()
	{
		if (playerTurn)
			return PlayerMonsters;
		return Enemies;
	}

	/// <summary>
	/// Mirror of StartPlayerTurn for the enemy side. It also closes the player's turn in
	/// CombatResult and passes IsKeeperBattle to the combo meter where the player turn passes true.
	/// It is called from StartNextTurn and from CheckEndCombat when keeper backups must enter.
	/// </summary>
	private void StartEnemyTurn()
	{
		playerTurn = false;

		CombatUIController.Instance.TurnTitle.Show(Utils.LOCA("Enemy Turn", ELoca.UI));

		TriggerStartCombatEffects(PlayerMonsters);
        TriggerStartCombatEffects(Enemies);

        foreach (var monster in PlayerMonsters)
			monster.EndCombatRound();
		foreach (var monster in Enemies)
			monster.StartCombatRound();

		TriggerUpkeepEffects(Enemies);

		// SP
		CombatResult.OnEndPlayerTurn();
		ComboMeter.StartCombatRound(Instance.CurrentEncounter.IsKeeperBattle);

		State.SetState(CombatStates.Upkeep);
		Time.timeScale = OptionsManager.Instance.GetCombatSpeedMultiplicator();
	}

	// Set current monster and show menu
	public void SelectMonster(Monster monster)
	{
		if (CurrentMonster != null && CurrentMonster.BelongsToPlayer)
			CurrentMonster.SelectedView.Select(false);

		CurrentMonster = monster;
		if (TargetSelector.IsSelecting)
			TargetSelector.EndSelection();
		if (combatUi.ItemMenu.IsOpen)
			combatUi.ItemMenu.Close();
		if (combatUi.LevelSelect.IsOpen)
			combatUi.LevelSelect.Close();

		if (monster.BelongsToPlayer)
		{
			monster.CalculateCurrentStats(); // due to item effects
			CurrentMonster.SelectedView.Select(true);

			// SFX
			GameController.Instance.SFX.PlaySFX(GameController.Instance.SFX.SFXMonsterTurn);

			combatUi.Menu.ShowActions(monster);
			combatUi.Tooltip.Hide();
		}
	}

	/// <summary>
	/// Subscribed to the main menu in Start. Items and EnemyInfo open their own modes, checked by
	/// object identity with DefaultActions; every other action goes to target selection.
	/// </summary>
	private void OnMenuItemSelect(MenuListItem item)
	{
		BaseAction action = (BaseAction)item.Displayable;
		combatUi.Menu.SetSelectingAction(false);

		if (action == DefaultActions[(int)DefaultActionIDs.Items].GetComponent<BaseAction>())
		{
			StartItemSelection();
			return;
		}
		if (action == DefaultActions[(int)DefaultActionIDs.EnemyInfo].GetComponent<BaseAction>())
		{
			StartEnemyInfo();
			return;
		}
		SelectAction(action);
	}

	/// <summary>
	/// The menu stays locked until SelectTarget or a cancel unlocks it. Health-bar previews are
	/// cleared only for non-area actions, so the preview of an all-enemy or all-ally action stays
	/// visible while targeting.
	/// </summary>
	public void SelectAction(BaseAction action)
	{
		combatUi.Menu.MenuList.SetLocked(true);
		if (action.TargetType != ETargetType.AllEnemies && action.TargetType != ETargetType.AllAllies)
		{
			foreach (var enemy in Enemies)
				enemy.HealthBar.ClearPreview();
			foreach (var monster in PlayerMonsters)
				monster.HealthBar.ClearPreview();
		}

		TargetSelector.StartSelection(action);
	}

	public void RequestRetreat()
	{
		// Confirming runs ConfirmedRetreat and declining runs DeclinedRetreat, which unlocks
		// whichever menu opened the request.
		PopupController.Instance.ShowRequest(Utils.LOCA("Retreat?", ELoca.UI), Utils.LOCA("Use Smoke Bomb to retreat out of combat?", ELoca.UI), ConfirmedRetreat, DeclinedRetreat);
	}

	protected void ConfirmedRetreat()
	{
		// One smoke bomb is used up at once, and the retreat itself completes 0.9 s later in
		// CompleteRetreat after the smoke animation.
		PlayerController.Instance.Inventory.RemoveItem(PlayerController.Instance.Inventory.GetSmokeBombs().Item, 1);

		if (CombatUIController.Instance.ItemMenu.IsOpen)
		{
			CombatUIController.Instance.ItemMenu.Close();
			CombatUIController.Instance.Menu.Close();
		}
		else
			CombatUIController.Instance.StartMenu.Close();

		AnimElement.PlayAnimElement(Prefabs.Instance.SmokeBomb, PlayerPos + Vector3.up * 16f);

		Timer.StartTimer(gameObject, 0.9f, CompleteRetreat);
	}

	private void CompleteRetreat()
	{
		// Enters the timed EndCombat state. RetreatedCombat makes CleanupCombat skip the gold
		// penalty for a lost fight, and CleanupCombat resets it afterwards.
		OnEndCombatStarted();
		WonCombat = false;
		RetreatedCombat = true;
		combatUi.ComboView.Hide();
		CleanUp();

	}

	protected void DeclinedRetreat()
	{
		if (CombatUIController.Instance.ItemMenu.IsOpen)
			CombatUIController.Instance.ItemMenu.MenuList.SetLocked(false);
		else
			CombatUIController.Instance.StartMenu.Menu.SetLocked(false);
	}

	public void SelectTarget(Monster target)
	{
		// Area actions get the MonsterList wrappers and ignore the picked monster. Single-target
		// damage actions may have their target changed by TryToTarget(CurrentMonster).
		TargetSelector.EndSelection();
		combatUi.ItemMenu.MenuList.SetLocked(false);
		combatUi.Menu.MenuList.SetLocked(false);

		if (TargetSelector.Action.TargetType == ETargetType.AllEnemies)
		{
			StartAction(TargetSelector.Action, TargetEnemies);
		}
		else if (TargetSelector.Action.TargetType == ETargetType.AllAllies)
		{
			StartAction(TargetSelector.Action, TargetPlayerMonsters);
		}
		else
		{
			if (TargetSelector.Action.GetComponent<ActionDamage>() != null)
				target = target.TryToTarget(CurrentMonster);

			StartAction(TargetSelector.Action, target);
		}
	}

	protected void StartAction(BaseAction action, ITargetable target)
	{
		if (CurrentMonster.BelongsToPlayer)
		{
			// Reduce storage amount when using combat consumables
			foreach (var item in PlayerController.Instance.Inventory.CombatConsumables)
			{
				if (item.CombatConsumable.EffectAction == action.gameObject)
				{
					PlayerController.Instance.Inventory.RemoveItem(item.Item, 1);
					break;
				}
			}

			PlayerController.Instance.PlayOrderAnimation();
		}
		CurrentMonster.StartAction(action, target);
		if (combatUi.ItemMenu.IsOpen)
			combatUi.ItemMenu.Close();
		if (combatUi.LevelSelect.IsOpen)
			combatUi.LevelSelect.Close();
		combatUi.Menu.Close();
	}

	/// <summary>
	/// Goes back to whichever menu was active: the item menu, the level select (preview restored),
	/// or the main menu with action selection and preview restored.
	/// </summary>
	public void CancelTargetSelection()
	{
		TargetSelector.EndSelection();
		if (combatUi.ItemMenu.IsOpen)
			combatUi.ItemMenu.MenuList.SetLocked(false);
		else if (combatUi.LevelSelect.IsOpen)
		{
			combatUi.LevelSelect.MenuList.SetLocked(false);
			PreviewAction((BaseAction)combatUi.Menu.MenuList.CurrentSelected.Displayable);
		}
		else
		{
			combatUi.Menu.MenuList.SetLocked(false);
			combatUi.Menu.SetSelectingAction(true);
			PreviewAction((BaseAction)combatUi.Menu.MenuList.CurrentSelected.Displayable);
		}
	}

	public void StartEnemyInfo()
	{
		Instance.TargetSelector.StartEnemyInfo();
		combatUi.Menu.MenuList.SetLocked(true);
	}

	public void EndEnemyInfo()
	{
		Instance.TargetSelector.EndSelection();
		combatUi.Menu.MenuList.SetLocked(false);
	}

	public void StartLevelSelection()
	{
		combatUi.Menu.MenuList.SetLocked(true);
		combatUi.LevelSelect.Open((BaseAction) combatUi.Menu.MenuList.CurrentSelected.Displayable);
		combatUi.Menu.LevelSelectButton.gameObject.SetActive(false);
	}

	public void StartItemSelection()
	{
		combatUi.Tooltip.Hide();
		combatUi.Menu.MenuList.SetLocked(true);
		combatUi.ItemMenu.Open();
	}

	/// <summary>
	/// Unlocks the main menu and runs the hover handler again for its current entry;
	/// CancelActionLevelSelection below does the same steps.
	/// </summary>
	public void CancelItemSelection()
	{
		combatUi.Menu.MenuList.SetLocked(false);
		combatUi.Menu.SetSelectingAction(true);
		combatUi.Menu.OnItemHovered(combatUi.Menu.MenuList.CurrentSelected);
	}

	public void CancelActionLevelSelection()
	{
		combatUi.Menu.MenuList.SetLocked(false);
		combatUi.Menu.SetSelectingAction(true);
		combatUi.Menu.OnItemHovered(combatUi.Menu.MenuList.CurrentSelected);
	}

	public void MonsterActionFinished()
	{
		// During the player's turn, any enemy still playing its dying animation sends control to
		// MonsterDyingDelay and returns at once, before the trainer's ScriptOwner hook below.
		if (IsPlayerTurn)
		{
			// Check for dying animations?!
			foreach (var enemy in Instance.Enemies)
				if (enemy.StateManager.IsDyingAnimation())
				{
					State.SetState(CombatStates.MonsterDyingDelay);
					return;
				}
		}

		if (CurrentEncounter.Trainer != null)
		{
			ScriptOwner so = CurrentEncounter.Trainer.GetComponent<ScriptOwner>();
			if (so != null)
				so.MonsterEndCombatTurn();
		}

		Time.timeScale = 1.0f;
		State.SetState(CombatStates.ActionFinishedDelay);
	}

// Trigger next TurnStart Actions -> Actiontrigger PostAction -> Execute Actions -> Trigger ActionFinished Actions -> PostActions...?
	protected void StartNextTurn()
	{
		// MonsterTurn is set first; StartEnemyTurn and StartPlayerTurn then replace it with
		// Upkeep. When the AI has no action left, the round counter rises and the player's turn
		// starts directly.
		State.SetState(CombatStates.MonsterTurn);
		if (playerTurn)
		{
			if (!AutoSelectMonster(PlayerMonsters))
				StartEnemyTurn();
		}
		else
			if (!CurrentMonsterAI.StartMonsterAction())
			{
				// immediately start player turn without state change to upkeep
				TurnCount++;
				StartPlayerTurn();
			}
    }

	protected void UpdateMonsterDyingDelay()
	{
		// Polled each frame until no enemy is dying. It does nothing while the global game state
		// is not Combat, and it checks for the end of combat before starting the next turn.
		foreach (var enemy in Instance.Enemies)
			if (enemy.StateManager.IsDyingAnimation())
				return;

		Time.timeScale = 1.0f;
		if (!GameStateManager.Instance.State.IsState(GameStateManager.GameStates.Combat))
			return;
		if (!CheckEndCombat())
		{
			StartNextTurn();
		}
	}

	protected void UpdateStartTurnDelay()
	{
		if (!GameStateManager.Instance.State.IsState(GameStateManager.GameStates.Combat))
			return;
		// Waits the full 0.3 s of ActionFinishedDelay. Because of the ||, the player's turn goes
		// on without calling CheckEndCombat here, while the enemy turn checks first.
		if (State.GetTimePassedInPercent() >= 1f)
		{
			if (IsPlayerTurn || !CheckEndCombat())
				StartNextTurn();
		}
	}

	// Player starts the battle by default unless it is a failed ambush
	public bool IsStartingPlayer()
	{
		// Returns true for every encounter.
		return true;
	}

	public bool AutoSelectMonster(List<Monster> monsters)
	{
		// In round 0 of a keeper battle, at most two monsters may act. Example: 3 monsters with 2
		// finished returns false, ending the player's turn although the third has not acted.
		if (CurrentEncounter.IsKeeperBattle && TurnCount == 0)
		{
			int counter = 0;
			foreach (var m in monsters)
			{
				if (m.FinishedTurn)
					counter++;
			}
			if (counter >= 2)
				return false;
		}

		// Otherwise the first monster in list order that is alive and has not acted is selected;
		// false means the side has no one left to act.
		foreach (var m in monsters)
		{
			if (!m.FinishedTurn && !m.IsDead())
			{
				SelectMonster(m);
				return true;
			}
		}
		return false;
	}

	// direction = 1 or -1
	public Monster GetNextViableMonster(List<Monster> monsters, int currentIndex, int dir)
	{
		// Wraps at both ends and skips dead or finished monsters recursively. Example: 3 monsters,
		// index 2, dir +1 tries 0, then 1 if 0 is dead. If the starting monster is the only one
		// still able to act, the search wraps back to it.
		currentIndex = currentIndex + dir;
		if (currentIndex < 0)
			currentIndex = monsters.Count - 1;
		if (currentIndex >= monsters.Count)
			currentIndex = 0;
		if (monsters[currentIndex].IsDead() || monsters[currentIndex].FinishedTurn)
			return GetNextViableMonster(monsters, currentIndex, dir);
		return monsters[currentIndex];
	}

	public bool CheckEndCombat()
	{
        // Enemies are checked first, so if both sides are wiped out at once the fight counts as a
        // win. An empty list counts as all dead.
        bool allEnemiesDead = true;
		foreach (var monster in Enemies)
		{
			if (!monster.IsDead())
			{
				allEnemiesDead = false;
				break;
			}
		}
		if (allEnemiesDead)
		{
			if (CurrentEncounter.IsKeeperBattle && BackupEnemies.Count > 0)
			{
				// Keeper enemies with backups left go to StartEnemyTurn, where UpkeepUpdate swaps
				// the backups into the dead slots.
				StartEnemyTurn();
			}
			else
			{
				if (IsPlayerTurn)
					CombatResult.OnEndPlayerTurn();
				State.SetState(CombatStates.VictoryScreen);

				combatUi.VictoryScreen.StartVictoryScreen();
				GameController.Instance.Audio.CombatVictory();
				CleanUp();
			}

			return true;
		}
		bool allPlayerMonstersDead = true;
		foreach (var monster in PlayerMonsters)
		{
			if (!monster.IsDead())
			{
				allPlayerMonstersDead = false;
				break;
			}
		}
		if (allPlayerMonstersDead)
		{
			if (CurrentEncounter.IsKeeperBattle && BackupPlayerMonsters.Count > 0)
            {
                // With player backups left, StartPlayerTurn lets UpkeepUpdate open the backup
                // choice.
                StartPlayerTurn();
            }
			else
			{
				OnEndCombatStarted();
				WonCombat = false;
				combatUi.ComboView.Hide();
				CleanUp();
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Resets time scale, clears the keeper backup panels and the player health bars for the
	/// current team size, and empties the player's backup and dead lists. Enemy bars are cleaned
	/// later in OnEndCombatFinished.
	/// </summary>
	private void CleanUp()
	{
		Time.timeScale = 1.0f;
		if (CurrentEncounter.IsKeeperBattle)
		{
			CombatUIController.Instance.PlayerBackupMonsters.Clear();
			CombatUIController.Instance.EnemyBackupMonsters.Clear();
		}

        for (int i = 0; i < PlayerMonsters.Count; i++)
			PlayerHealthBars[i].Cleanup();
		BackupPlayerMonsters.Clear();
		DeadPlayerMonsters.Clear();
		combatUi.TurnTitle.Hide();
	}

	private void StartResultScreen()
	{
		// Keeper battles skip the result screen and its CalculateResult, going straight to the exp
		// screen.
		if (CurrentEncounter.IsKeeperBattle)
		{
			State.SetState(CombatStates.ExpScreen);
			combatUi.ExpScreen.StartExpScreen();
			
		}
		else
		{
			State.SetState(CombatStates.ResultScreen);
			CombatResult.CalculateResult();
			combatUi.ResultScreen.StartResultScreen();
		}
			
		combatUi.ComboView.Hide();
	}

	public void ResultScreenClosed()
	{
		// Infinity Arena and champion challenges skip the exp screen and end the fight directly.
		if (CurrentEncounter.EncounterType == EEncounterType.InfinityArena ||
			CurrentEncounter.EncounterType == EEncounterType.ChampionChallenge)
			ExpScreenClosed();
		else
		{
			State.SetState(CombatStates.ExpScreen);
			combatUi.ExpScreen.StartExpScreen();
		}
	}

	public Monster GetChampion()
	{
		// Returns the first enemy with a champion passive, or null when there is none.
		foreach (var enemy in Enemies)
		{
            if (enemy.SkillManager.GetChampionPassive() != null)
				return enemy;
		}
		return null;
	}

	/// <summary>
	/// Infinity Arena closes the result screen with no loot or gold. Champion challenges grant only
	/// items above the previous best and return before the gold step. Champions and ordinary fights
	/// grant loot, then gold.
	/// </summary>
	public void GrantReward()
	{
		if (CurrentEncounter.EncounterType == EEncounterType.InfinityArena)
		{
			combatUi.ResultScreen.Close();
			return;
		}
		else if (CurrentEncounter.IsChampionChallenge)
		{
			Monster champ = GetChampion();
			int currentBestScore = ProgressManager.Instance.GetChampionScore(champ);
			ProgressManager.Instance.ChampionKilled(champ, CombatResult.StarsGained);

			// Stars decide the reward count. Example: 3 stars gives up to 2 common items and 1
			// rare. Rare items need more than 2 stars.
			int commonCount = Mathf.Min(Mathf.Min(2, CombatResult.StarsGained), champ.RewardsCommon.Count);
			int rareCount = Mathf.Max(0, Mathf.Min(CombatResult.StarsGained - 2, champ.RewardsRare.Count));

			for (int i = 0; i < commonCount; i++)
			{
				// Only items beyond the previous best score are given. Example: best 1 and 3 stars
				// now gives the common item at index 1 and the rare one at index 0. The best is read
				// before ChampionKilled updates it.
				if (i >= currentBestScore)
				{
					AddRewardItem(commonRewards, champ.RewardsCommon[i].GetComponent<BaseItem>());
					ProgressManager.Instance.ReceiveItemFromMonster(champ, champ.RewardsCommon[i].GetComponent<BaseItem>());
				}
			}
			for (int i = 0; i < rareCount; i++)
			{
				if (i >= currentBestScore - 2)
				{
					AddRewardItem(rareRewards, champ.RewardsRare[i].GetComponent<BaseItem>());
					ProgressManager.Instance.ReceiveItemFromMonster(champ, champ.RewardsRare[i].GetComponent<BaseItem>());
				}
			}
			if (commonRewards.Count > 0 || rareRewards.Count > 0)
				PopupController.Instance.ShowMessage(Utils.LOCA("New Record", ELoca.UI), Utils.LOCA("New Record score!", ELoca.UI), ShowNewRecordReward);
			else
				combatUi.ResultScreen.Close();
			return;
		}
		else if (CurrentEncounter.IsChampion)
		{
			Monster champ = GetChampion();
			ProgressManager.Instance.ChampionKilled(champ, CombatResult.StarsGained);

			// Same counts as the challenge branch but without the previous-best filter, so every
			// champion win grants them again. Example: 1 star gives one common and no rare, since
			// max(0, 1 - 2) is 0.
			int commonCount = Mathf.Min(Mathf.Min(2, CombatResult.StarsGained), champ.RewardsCommon.Count);
			int rareCount = Mathf.Max(0, Mathf.Min(CombatResult.StarsGained - 2, champ.RewardsRare.Count));

			for (int i = 0; i < commonCount; i++)
			{
				AddRewardItem(commonRewards, champ.RewardsCommon[i].GetComponent<BaseItem>());
				ProgressManager.Instance.ReceiveItemFromMonster(champ, champ.RewardsCommon[i].GetComponent<BaseItem>());
			}
			for (int i = 0; i < rareCount; i++)
			{
				AddRewardItem(rareRewards, champ.RewardsRare[i].GetComponent<BaseItem>());
				ProgressManager.Instance.ReceiveItemFromMonster(champ, champ.RewardsRare[i].GetComponent<BaseItem>());
			}
		}
		else
		{
			// Check for loot
			bool rore = UnityEngine.Random.value <= CombatResult.RareLootChance || CurrentEncounter.EncounterType == EEncounterType.GuaranteedEggDrop;
			if (rore)
			{
				bool eggFound = false;
				foreach (var enemy in Enemies)
				{
					if (enemy.Shift != EShift.None)
					{
						// The first shifted enemy gives its RewardsRare[2] with the shift as
						// variation, so shifted enemies need at least three rare rewards;
						// otherwise a random rare is rolled.
						AddRewardItem(rareRewards, enemy.RewardsRare[2].GetComponent<BaseItem>(), 1, (int)enemy.Shift);
						eggFound = true;
						break;
					}
				}
				if (!eggFound)
					AddRewardItem(rareRewards, GetRandomReward(true));

				// Increase chance to get a second item
				if (UnityEngine.Random.Range(0f, 1f) < 0.33f && PlayerController.Instance.Monsters.Active.Count > 2)
					AddRewardItem(rareRewards, GetRandomReward(true, rareRewards[0].Item));
			}

			// One common reward with probability 0.66, otherwise two.
			int rewardCount = UnityEngine.Random.Range(0f, 1f) < .66f ? 1 : 2;
			for (int i = 0; i < rewardCount; i++)
			{
				AddRewardItem(commonRewards, GetRandomReward(false));
			}
		}

		int gold = 0;
		foreach (var monster in Enemies)
			gold += monster.GetGoldReward();
		// The gold bonus the result screen shows; a champion's screen shows loot amounts instead.
		if (!CurrentEncounter.IsChampion)
			gold = Mathf.RoundToInt(gold * CombatResult.GoldBonus);
		// Each living player monster's gold multiplier compounds, with rounding after each step.
		// Example: 100 gold at bonus 1.5 gives 150, and two living monsters at 1.2 give 180, then
		// 216.
		foreach (var monster in PlayerMonsters)
        {
            if(!monster.IsDead())
            {
                gold = Mathf.RoundToInt(gold * monster.SkillManager.GetGoldMultiplicator());
            }
        }

		PlayerController.Instance.Gold += gold;
		PopupController.Instance.ShowRewards(commonRewards, rareRewards, gold, combatUi.ResultScreen.Close);
		rareRewards.Clear();
		commonRewards.Clear();
	}

	/// <summary>
	/// Callback for the champion challenge's record popup; it shows the collected items with no
	/// gold.
	/// </summary>
	private void ShowNewRecordReward()
	{
		PopupController.Instance.ShowRewards(commonRewards, rareRewards, 0, combatUi.ResultScreen.Close);
		rareRewards.Clear();
		commonRewards.Clear();
	}

	/// <summary>
	/// Items are merged by identity: adding the same item twice leaves one entry with quantity 2.
	/// The inventory receives the item at once in both cases, so the list is only a record for
	/// display.
	/// </summary>
	public void AddRewardItem(List<InventoryItem> items, BaseItem item, int quantity = 1, int variation = 0)
	{
		foreach (var i in items)
		{
			if (i.Item == item)
			{
				i.Quantity += quantity;
				PlayerController.Instance.Inventory.AddItem(item, quantity);
				return;
			}
		}
		InventoryItem rewardItem = new InventoryItem();
		rewardItem.Item = item;
		rewardItem.Quantity = quantity;
		rewardItem.Variation = variation;
		PlayerController.Instance.Inventory.AddItem(item, quantity, variation);
		items.Add(rewardItem);
	}

	/// <summary>
	/// Two steps of scaled-roll maximums: first an enemy is picked, then one item from its reward
	/// list. Rare rolls give uncaught species double weight, and the chosen item is recorded in
	/// ProgressManager as received from that enemy.
	/// </summary>
	private BaseItem GetRandomReward(bool rare, BaseItem excludeReward = null)
	{
		BaseItem randItem = null;

		// Select one random enemy
		Monster chosen = null;
		// Each enemy's roll is scaled by its chance; a chance of 0 still wins at roll = 0 if nothing
		// scores higher, since the check uses >= against -1.
		float highestChance = -1f;
		foreach (var m in Enemies)
		{
			float chance = 1; // Blobs shouldn't get ticked in rare rewards
			// Rare rolls give "Blob" enemies a weight of 0 when the team has exactly two monsters.
			if (rare && PlayerController.Instance.Monsters.Active.Count == 2 && m.Name == "Blob")
				chance = 0;
			if (rare && !PlayerController.Instance.HasCatchedMonster(m))
				chance *= 2;

			float roll = UnityEngine.Random.Range(0f, 1f) * chance;
			if (roll >= highestChance)
			{
				chosen = m;
				highestChance = roll;
			}
		}

		if (rare)
		{
			float highestRareChance = -1f;
			foreach (var item in chosen.RewardsRare)
			{
				float chance = 1;
				var bi = item.GetComponent<BaseItem>();
				var egg = bi as Egg;
				// Don't give out a Blob Monster if the TeamSize is 2
				if (PlayerController.Instance.Monsters.Active.Count == 2 && egg != null &&
				    chosen.Name == "Blob")
					chance = 0;
				// Goal is to allow one extra free slot, and only give it out once (see backendtable, "Loot" row)
				else if (PlayerController.Instance.Monsters.Active.Count < Constants.ACTIVE_MONSTER_COUNT)
				{
					// Can't reward the blob egg to player here!
					if (chosen.Name != "Blob" || PlayerController.Instance.Monsters.Active.Count == 1)
						chance = egg != null ? 1 : 0;
				}
				if (bi == excludeReward) // Don't use same excludeReward
					chance = 0;

				if (egg != null && !PlayerController.Instance.HasCatchedMonster(egg.Monster.GetComponent<Monster>()))
					chance *= 2.5f;

				float roll = UnityEngine.Random.Range(0f, 1f)*chance;
				if (roll >= highestRareChance)
				{
					highestRareChance = roll;
					randItem = bi;
				}
			}
		}
		else
		{
			float highestRareChance = -1f;
			foreach (var item in chosen.RewardsCommon)
			{
				var bi = item.GetComponent<BaseItem>();
				// An excluded common item rolls -0.001, which still beats the starting -1, so it
				// is picked only when it is the enemy's only common reward.
				float roll = UnityEngine.Random.Range(0f, 1f);
				if (bi == excludeReward) // Don't use same excludeReward
					roll = -.001f;
				if (roll > highestRareChance)
				{
					randItem = bi;
					highestRareChance = roll;
				}
			}
		}

		ProgressManager.Instance.ReceiveItemFromMonster(chosen, randItem);
		return randItem;
	}

	public void ExpScreenClosed()
	{
		// Enters EndCombat, whose timeout runs OnEndCombatFinished. The player monsters fade from
		// gray to transparent over EndCombatDuration, so the fade ends with the state.
		OnEndCombatStarted();
		WonCombat = true;

		combatUi.VictoryScreen.StopVictoryScreen();
		for (int i = 0; i < PlayerMonsters.Count; i++)
		{
			ColorTween.StartTween(PlayerMonsters[i].gameObject, Color.gray, new Color(0.5f, 0.5f, 0.5f, 0.0f), EndCombatDuration, ColorTween.Type.Linear);
		}
	}

	/// <summary>
	/// Shared by retreat, defeat and victory: it releases the trainer and starts the timed
	/// EndCombat state.
	/// </summary>
	private void OnEndCombatStarted()
	{
		if (CurrentEncounter.Trainer != null)
			CurrentEncounter.Trainer.EndCombat();
		State.SetState(CombatStates.EndCombat);
	}

	public void OnEndCombatFinished()
	{
		// Destroy temporary enemies
		if (CurrentEncounter != null)
		{
			// Marks the encounter completed on a win and failed otherwise.
			if (WonCombat)
				CurrentEncounter.SetCompleted();
			else
				CurrentEncounter.FailedCombat();
		}

		// Buffs are removed from active, dead and backup player monsters; only the active ones are
		// deactivated.
		foreach (var monster in PlayerMonsters)
		{
			monster.BuffManager.RemoveAllBuffs();
			monster.gameObject.SetActive(false);
		}
		foreach (var monster in DeadPlayerMonsters)
		{
			monster.BuffManager.RemoveAllBuffs();
		}

		if (BackupPlayerMonsters != null)
		{
			foreach (var monster in BackupPlayerMonsters)
			{
				monster.BuffManager.RemoveAllBuffs();
			}
		}

		for (int i = 0; i < Enemies.Count; i++)
			EnemyHealthBars[i].Cleanup();
		ChampionHealthBar.Cleanup();
		foreach (var monster in Enemies)
		{
			// Enemies are destroyed after a win or when the encounter does not start
			// automatically. Otherwise they stay in the world, and dead ones are revived.
			if (WonCombat || !CurrentEncounter.AutoStart)
			{
				GameController.Instance.EnemiesSpawned.Remove(monster);
				GameObject.Destroy(monster.gameObject);
			}
			else if (monster.IsDead())
				monster.StateManager.Revive();
		}
		Enemies = null;

		// An arena win raises the level by the stars gained and starts a new round; this path
		// skips CleanupCombat, so the game state is not switched back to Exploring here.
		if (CurrentEncounter.EncounterType == EEncounterType.InfinityArena)
		{
			if (WonCombat)
			{
				InfinityArenaNPC.CurrentLevel += CombatResult.StarsGained;
				InfinityArenaNPC.StartNewRound();
			}
			else
				InfinityArenaNPC.FinishInfinityArena();
		}
		else
			CleanupCombat();
	}

	/// <summary>
	/// Returns to exploration. The player is re-placed at its current position, and a duel NPC is
	/// told the outcome. A win may show the rank-up dialog before the post-combat script, which
	/// clears CurrentEncounter.
	/// </summary>
	public void CleanupCombat()
	{
		UIController.Instance.Minimap.Show();
		GameController.Instance.Audio.EndCombat();
		GameController.Instance.GameState.SetState(GameStateManager.GameStates.Exploring);

		DeadEnemies.Clear();
		if (BackupEnemies != null)
		{
			BackupEnemies.Clear();
		}

		PlayerController.Instance.Physics.SetPlayerPosition(PlayerController.Instance.transform.position, true, 0f);
		if (CurrentEncounter.Trainer != null && CurrentEncounter.Trainer.GetComponent<DuelChallengeNPC>() != null)
			CurrentEncounter.Trainer.GetComponent<DuelChallengeNPC>().OnEncounterCompleted(WonCombat);

		if (WonCombat)
		{
			if (PlayerController.Instance.Rank.GetKeeperRank() != BeforeCombatRank)
			{
				string featureName = PlayerController.Instance.Rank.GetNewAvailableRankFeature();
				string text = Utils.Format(Utils.LOCA("You ascended to {0} rank!", ELoca.UI), PlayerController.Instance.Rank.GetKeeperRankName(PlayerController.Instance.Rank.GetKeeperRank()));
				text += "\n- " + Utils.LOCA("New items available at Traders", ELoca.UI);
				// The extra line naming the unlocked feature is added only when
				// GetNewAvailableRankFeature returns a non-empty name.
				if (featureName != String.Empty)
				{
					text += "\n- " + Utils.Format(Utils.LOCA("{0} now available in the Keepers' Tower", ELoca.UI), featureName);
				}
				DialogueView.Instance.Open(null, text, Utils.LOCA("Rank increased!", ELoca.UI), TriggerPostCombatScript);
			}
			else
				TriggerPostCombatScript();
		}
		else
		{
			// Losing a normal fight without retreating costs up to three times the gold value of
			// the determined enemies, capped at current gold. Example: enemies worth 20 and 30
			// cost 150, or all 90 if that is all the player has.
			if (CurrentEncounter.IsNormalEncounter && !RetreatedCombat)
			{
				int gold = 0;
				foreach (var monster in CurrentEncounter.DeterminedEnemies)
					gold += monster.GetGoldReward();
				int goldLost = Mathf.Min(PlayerController.Instance.Gold, gold * 3);
				PlayerController.Instance.Gold -= goldLost;
				PopupController.Instance.ShowMessage(Utils.LOCA("Lost Battle!", ELoca.UI),
				                                     String.Format(Utils.LOCA("Lost {0}", ELoca.UI),
				                                                   goldLost + GameDefines.FormatTextAsGold("G")));
			}
			CurrentEncounter = null;
		}

		PlayerMonsters.Clear();
		RetreatedCombat = false;
	}

	/// <summary>
	/// Runs the global post-combat script, then the encounter's own script if it has one. It runs
	/// either at once or as the dialog callback, so CurrentEncounter stays set until then.
	/// </summary>
	private void TriggerPostCombatScript()
	{
        GameController.Instance.GlobalScript.FinishCombat();
		ScriptOwner so = CurrentEncounter.GetComponent<ScriptOwner>();
		if (so != null)
			so.FinishCombat();
		CurrentEncounter = null;
	}

	// action == null -> clears the preview
	public void PreviewAction(BaseAction action)
	{
		// Enemies show a preview for AllEnemies or SingleRandomEnemy actions and allies for
		// AllAllies or SingleAlly; every other target type and a null action clear the bars.
		foreach (var enemy in Instance.Enemies)
		{
			if (action != null && (action.TargetType == ETargetType.AllEnemies || action.TargetType == ETargetType.SingleRandomEnemy))
				enemy.PreviewAction(action);
			else
				enemy.HealthBar.ClearPreview();
		}
		foreach (var enemy in Instance.PlayerMonsters)
		{
			if (action != null && (action.TargetType == ETargetType.AllAllies || action.TargetType == ETargetType.SingleAlly))
				enemy.PreviewAction(action);
			else
				enemy.HealthBar.ClearPreview();
		}
	}
}
