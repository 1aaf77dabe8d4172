/*
 * Sets up and starts a battle with a group of enemies placed beside this object. Start hides
 * defeated champions and marks solved encounters completed, otherwise SpawnEnemies gets
 * DeterminedEnemies from CombatController on the side away from the player. StartCombat puts
 * player and enemies half of ContrahentsDistance on either side and hands them to
 * CombatController. SetCompleted records a win and clears the enemies, Update keeps champion
 * enemies on the far side, and DetermineEnemy returns a random weighted or predefined config.
 */
using System.Collections.Generic;
using UnityEngine;

public class MonsterEncounter : Interactable
{
	[System.Serializable]
	public class EncounterConfig
	{
		/// <summary>
		/// Minimum level; variable-level encounters raise it to the area's level.
		/// </summary>
		public int level;

		/// <summary>
		/// Relative chance used by MonsterEncounterDefine.GetRandomConfig.
		/// </summary>
		public float weight;

		public GameObject[] Monster;

		/// <summary>
		/// Given to entries newly added in the editor: level 1, weight 1, three empty monster
		/// slots.
		/// </summary>
		public void SetDefaults()
		{
			level = 1;
			weight = 1f;
			Monster = new GameObject[3];
		}
	}

	public delegate void EncounterCompletedDelegate(bool wonCombat);

	public MonsterEncounter.EncounterConfig PredefinedMonsters;

	/// <summary>
	/// Nonzero forces the side the enemies stand on; 0 lets positions and movement decide.
	/// </summary>
	public int overrideDirection;

	/// <summary>
	/// Controls spawning in Start, starting champions on contact and recording the encounter as
	/// solved.
	/// </summary>
	public bool AutoStart = true;

	public GameObject RandomMonsters;

	public EncounterCompletedDelegate OnEncounterCompleted;

	/// <summary>
	/// Gap between player and enemies; each stands half of it from this object.
	/// </summary>
	public float ContrahentsDistance = 160f;

	/// <summary>
	/// Used only to draw the debug bounds in Update.
	/// </summary>
	public float MonsterBoundsRange = 200f;

	public bool VariableLevel = true;

	public NPC Trainer;

	public EEncounterType EncounterType;

	/// <summary>
	/// Side the enemies were last placed on, compared in Update to reposition champions.
	/// </summary>
	protected int spawnedDirection;

	public List<Monster> DeterminedEnemies { get; set; }

	public bool IsCompleted { get; set; }

	public override bool CanInteract()
	{
		return false;
	}

	public bool IsChampion
	{
		get
		{
			return EncounterType == EEncounterType.Champion || EncounterType == EEncounterType.ChampionChallenge;
		}
	}

	public bool IsNormalEncounter
	{
		get
		{
			return EncounterType == EEncounterType.Normal || EncounterType == EEncounterType.GuaranteedEggDrop;
		}
	}

	public bool IsChampionChallenge
	{
		get
		{
			return EncounterType == EEncounterType.ChampionChallenge;
		}
	}

	public bool IsInfinityArena
	{
		get
		{
			return EncounterType == EEncounterType.InfinityArena;
		}
	}

	public bool IsKeeperBattle
	{
		get
		{
			return EncounterType == EEncounterType.KeeperBattle;
		}
	}

	public bool IsVariableLevelEncounter
	{
		get
		{
			return VariableLevel && (IsNormalEncounter || IsChampion);
		}
	}

	public int Level
	{
		get
		{
			if (IsVariableLevelEncounter)
			{
				// A zero area level falls back to CurrentSpawnLevel; with a predefined level of 3,
				// an area level of 7 gives 7 and of 2 gives 3.
				int level = ((PlayerController.Instance.Minimap.CurrentEntry.EncounterLevel != 0) ? PlayerController.Instance.Minimap.CurrentEntry.EncounterLevel : PlayerController.Instance.CurrentSpawnLevel);
				return Mathf.Max(PredefinedMonsters.level, level);
			}
			return PredefinedMonsters.level;
		}
	}

	public override void PlayerContact()
	{
		// Only uncompleted champions start on contact.
		if (AutoStart && IsChampion && !IsCompleted)
		{
			StartCombat(isNormalEncounter: false);
		}
	}

	/// <summary>
	/// Spawns enemies with animation if none exist yet. Combat starts only when ground is found
	/// under both positions. With distance 160 and direction 1, the player stands 80 units left and
	/// the enemies 80 units right.
	/// </summary>
	public void StartCombat(bool isNormalEncounter = false, Monster contactedMonster = null)
	{
		PlayerController.Instance.Follower.CancelExploreAction();
		CombatController.Instance.Direction = GetDirection(contactedMonster);
		if (DeterminedEnemies == null)
		{
			Vector3 enemyPos = GetEnemyPos();
			spawnedDirection = GetDirection();
			SetupEnemies(enemyPos, animate: true);
		}
		else
		{
			CombatController.Instance.SetupEnemyPositions(DeterminedEnemies, GetEnemyPos(contactedMonster), false);
		}
		Vector3 playerPosition = base.transform.position + Vector3.left * ContrahentsDistance / 2f * CombatController.Instance.Direction;
		RaycastHit2D playerGroundHit = Utils.CheckForGround(playerPosition, 0f, 256f);
		RaycastHit2D enemyGroundHit = Utils.CheckForGround(GetEnemyPos(contactedMonster), 0f, 256f);
		if (playerGroundHit.collider != null && enemyGroundHit.collider != null)
		{
			playerPosition.y = playerGroundHit.point.y;
			CombatController.Instance.StartCombat(playerPosition, GetEnemyPos(contactedMonster), DeterminedEnemies, this, isNormalEncounter);
		}
	}

	protected override void Update()
	{
		base.Update();
		if (GameController.Instance == null)
		{
			return;
		}
		// Moves champion enemies to the far side when the player crosses over.
		if (DeterminedEnemies != null && IsChampion)
		{
			int direction = GetDirection();
			if (spawnedDirection != direction)
			{
				spawnedDirection = direction;
				CombatController.Instance.Direction = spawnedDirection;
				CombatController.Instance.SetupEnemyPositions(DeterminedEnemies, GetEnemyPos(), true);
			}
		}
		// The first variable-level encounter in an area fixes that area's level from its first
		// enemy; a solved encounter has none and leaves the level to the others.
		if (AutoStart && IsVariableLevelEncounter && DeterminedEnemies != null && PlayerController.Instance.Minimap.CurrentEntry.EncounterLevel == 0)
		{
			PlayerController.Instance.Minimap.CurrentEntry.EncounterLevel = DeterminedEnemies[0].Level;
		}
		// Draws the bounds: vertical marks at ±MonsterBoundsRange and horizontal marks at ±0.3 of
		// it, so 200 gives x ±200 and y ±60.
		Debug.DrawRay(base.transform.position + new Vector3(0f - MonsterBoundsRange, -40f, -10f), Vector3.up * 80f, Color.cyan);
		Debug.DrawRay(base.transform.position + new Vector3(MonsterBoundsRange, -40f, -10f), Vector3.up * 80f, Color.cyan);
		Debug.DrawRay(base.transform.position + new Vector3(-40f, MonsterBoundsRange * 0.3f, -10f), Vector3.right * 80f, Color.cyan);
		Debug.DrawRay(base.transform.position + new Vector3(-40f, (0f - MonsterBoundsRange) * 0.3f, -10f), Vector3.right * 80f, Color.cyan);
	}

	private void SetupEnemies(Vector3 enemyPos, bool animate)
	{
		DeterminedEnemies = CombatController.Instance.SetupEnemies(this, enemyPos, IsChampion);
		foreach (Monster determinedEnemy in DeterminedEnemies)
		{
			determinedEnemy.Encounter = this;
			determinedEnemy.InitEnemy();
		}
	}

	/// <summary>
	/// A recorded solve makes Start mark the encounter completed on later loads; the enemies are
	/// cleared either way.
	/// </summary>
	public void SetCompleted()
	{
		if (AutoStart)
		{
			IsCompleted = true;
			ProgressManager.Instance.AddSolvedEncounter(GameController.Instance.CurrentSceneName, ID);
		}
		CompleteEncounter(wonCombat: true);
		DeterminedEnemies = null;
	}

	/// <summary>
	/// Auto-started encounters keep their enemies after a loss; others clear them, so the next
	/// StartCombat spawns new ones.
	/// </summary>
	public void FailedCombat()
	{
		CompleteEncounter(wonCombat: false);
		if (!AutoStart)
		{
			DeterminedEnemies = null;
		}
	}

	private void CompleteEncounter(bool wonCombat)
	{
		if (OnEncounterCompleted != null)
		{
			OnEncounterCompleted(wonCombat);
		}
		if (Trainer != null && Trainer.GetComponent<NPC>() != null && Trainer.GetComponent<NPC>().FollowerInstance != null)
		{
			Trainer.GetComponent<NPC>().FollowerInstance.SetVisible(true);
		}
	}

	/// <summary>
	/// The champion is the last predefined monster with a champion passive; every Monster entry
	/// must be set.
	/// </summary>
	protected override void Start()
	{
		base.Start();
		if (GameController.Instance == null)
		{
			return;
		}
		Monster monster = null;
		foreach (GameObject predefinedMonster in PredefinedMonsters.Monster)
		{
			if (predefinedMonster.GetComponent<Monster>().GetComponent<SkillManager>().GetChampionPassive() != null)
			{
				monster = predefinedMonster.GetComponent<Monster>();
			}
		}
		if (EncounterType == EEncounterType.Champion && monster != null && ProgressManager.Instance.WasChampionKilled(monster))
		{
			base.gameObject.SetActive(value: false);
		}
		else
		{
			if (!AutoStart)
			{
				return;
			}
			if (ProgressManager.Instance.ContainsSolvedEncounter(GameController.Instance.CurrentSceneName, ID))
			{
				IsCompleted = true;
				return;
			}
			SpawnEnemies();
			// Only the first encounter in an area with no level yet adds exp: each enemy's reward
			// times 1.1, rounded, so 50 adds 55.
			if (IsVariableLevelEncounter && PlayerController.Instance.Minimap.CurrentEntry.EncounterLevel == 0)
			{
				int spawnExp = 0;
				foreach (Monster determinedEnemy in DeterminedEnemies)
				{
					spawnExp += Mathf.RoundToInt(determinedEnemy.GetExpReward() * 1.1f);
				}
				PlayerController.Instance.AddSpawnExp(spawnExp);
			}
		}
	}

	public void SpawnEnemies()
	{
		IsCompleted = false;
		spawnedDirection = GetDirection();
		CombatController.Instance.Direction = spawnedDirection;
		SetupEnemies(GetEnemyPos(), animate: false);
	}

	/// <summary>
	/// Returns +1 when the enemies go right. With a contacted monster, the player's horizontal
	/// velocity decides first, then the monster's side. Mathf.Sign gives 1 when the x positions are
	/// equal.
	/// </summary>
	private int GetDirection(Monster contactedMonster = null)
	{
		if (overrideDirection != 0)
		{
			return overrideDirection;
		}
		if (contactedMonster != null)
		{
			if (PlayerController.Instance.Physics.Velocity.x != 0f)
			{
				return (int)Mathf.Sign(PlayerController.Instance.Physics.Velocity.x);
			}
			int direction = (int)Mathf.Sign(contactedMonster.transform.position.x - PlayerController.Instance.transform.position.x);
			return (direction != 0) ? direction : 1;
		}
		return (int)Mathf.Sign(base.transform.position.x - PlayerController.Instance.transform.position.x);
	}

	/// <summary>
	/// Half the distance along the direction, snapped to ground found within 256 units; without
	/// ground the height is kept.
	/// </summary>
	private Vector3 GetEnemyPos(Monster contactedMonster = null)
	{
		Vector3 enemyPosition = base.transform.position + Vector3.right * ContrahentsDistance / 2f * GetDirection(contactedMonster);
		RaycastHit2D groundHit = Utils.CheckForGround(enemyPosition, 0f, 256f);
		if (groundHit.collider != null)
		{
			enemyPosition.y = groundHit.point.y;
		}
		return enemyPosition;
	}

	/// <summary>
	/// A RandomMonsters object replaces the predefined config with a weighted pick.
	/// </summary>
	public MonsterEncounter.EncounterConfig DetermineEnemy()
	{
		if (RandomMonsters != null)
		{
			MonsterEncounterDefine component = RandomMonsters.GetComponent<MonsterEncounterDefine>();
			MonsterEncounter.EncounterConfig randomConfig = component.GetRandomConfig();
			return randomConfig;
		}
		return PredefinedMonsters;
	}
}
