/*
 * Runs one monster's combat sequence on a StateMachine whose timed states chain through
 * FollowUpState. Awake creates the machine and Start sets the durations and callbacks, so the
 * timings hold from Start on. An action goes StartAction, MovingForAttack, where
 * OnMovingForAttackFinished plays the attack animation, then StartAttackEffect, where
 * OnStartAttackEffectFinished creates and starts the action; ActionFinished then moves the monster
 * back through MovingAfterAttack to Idle. Dying goes StartDying, IsDyingIntro, IsDyingParticle,
 * IsDyingOutro and finally Dead, and taunt redirects use a separate forward and back tween.
 */
using UnityEngine;

public class MonsterStateManager : MonoBehaviour
{
	public enum States
	{
		CombatStartDelay,
		Idle,
		MovingForAttackDelay,
		MovingForAttack,
		StartAttackEffect,
		Attacking,
		MovingAfterAttack,
		IsDyingIntro,
		IsDyingParticle,
		IsDyingOutro,
		PhoenixAffinityAnimation,
		Dead,
	}

	private const float MovingForAttackDelayTime = 0.3f;
	private const float MovingForAttackTime = 0.3f;
	private const float StartAttackEffectTime = 0.8f;

	private const float MovingAfterAttackTime = 0.3f;

	private const float DyingIntroTime = 0.25f;
	private const float DyingParticleTime = 1f;
	private const float DyingOutroTime = 0.25f;

	/// <summary>
	/// World units the monster moves forward, multiplied by Direction so it always steps toward the
	/// opposing side.
	/// </summary>
	private const float AttackMovingDistance = 8f;

	public StateMachine<States> State
	{
		get;
		private set;
	}

	private tk2dClippedSprite sprite;
	private Monster monster;

	private GameObject dyingParticle;

	/// <summary>
	/// Set by StartTauntRedirect and cleared by JumpBackAfterRedirect, which tweens the monster
	/// back only while this is set.
	/// </summary>
	private bool isRedirectingDamage;

	private void Awake()
	{
		sprite = GetComponent<tk2dClippedSprite>();
		State = new StateMachine<States>();
		monster = GetComponent<Monster>();
	}
	
	private void Start()
	{
		State.GetState(States.CombatStartDelay).FollowUpState = States.Idle;

		State.GetState(States.MovingForAttackDelay).FollowUpState = States.MovingForAttack;
		State.GetState(States.MovingForAttackDelay).StateDefaultDuration = MovingForAttackDelayTime;

		State.GetState(States.MovingForAttack).FollowUpState = States.StartAttackEffect;
		State.GetState(States.MovingForAttack).StateDefaultDuration = MovingForAttackTime;
		State.GetState(States.MovingForAttack).TimeoutFunction = OnMovingForAttackFinished;

		State.GetState(States.StartAttackEffect).FollowUpState = States.Attacking;
		State.GetState(States.StartAttackEffect).StateDefaultDuration = StartAttackEffectTime;
		State.GetState(States.StartAttackEffect).TimeoutFunction = OnStartAttackEffectFinished;

		State.GetState(States.MovingAfterAttack).StateDefaultDuration = MovingAfterAttackTime;
		State.GetState(States.MovingAfterAttack).FollowUpState = States.Idle;

		State.GetState(States.IsDyingIntro).StateDefaultDuration = DyingIntroTime;
		State.GetState(States.IsDyingIntro).FollowUpState = States.IsDyingParticle;

		// IsDyingParticle has no follow-up state; UpdateDyingParticle switches to IsDyingOutro
		// itself once progress reaches 100 percent.
		State.GetState(States.IsDyingParticle).StateDefaultDuration = DyingParticleTime;
		State.GetState(States.IsDyingParticle).UpdateFunction = UpdateDyingParticle;

		State.GetState(States.IsDyingOutro).StateDefaultDuration = DyingOutroTime;
		State.GetState(States.IsDyingOutro).FollowUpState = States.Dead;

		State.GetState(States.PhoenixAffinityAnimation).StateDefaultDuration = DyingParticleTime;
		State.GetState(States.PhoenixAffinityAnimation).FollowUpState = States.Idle;
	}
	
	private void Update()
	{
		State.Update();

		// A player monster whose health bar is hidden gets it shown again as soon as it is back in
		// Idle.
		if (monster.BelongsToPlayer
			&& State.IsState(States.Idle)
			&& monster.HealthBar != null
			&& !monster.HealthBar.gameObject.activeSelf)
		{
			ShowHealthbar();
		}
	}

	public void ShowHealthbar()
	{
		monster.HealthBar.gameObject.SetActive(true);
	}

	public void StartCombat()
	{
		// Stats are recalculated first, so health and mana are refilled to up-to-date maxima.
		monster.CalculateCurrentStats();
		monster.CurrentHealth = monster.MaxHealth;
		monster.Shield = 0;
		monster.CurrentMana = monster.MaxMana;
		State.SetState(States.Idle);

		// we are greyed by selection, reset it
		sprite.clipTopRight = Vector2.one;
	}

	public void StartAction()
	{
		State.SetState(States.MovingForAttack);
		// Moves from CombatPos to 8 units along Direction in 0.3 s; e.g. Direction -1 at (20, 0,
		// 0) ends at (12, 0, 0). This also sets the global time scale from the combat speed
		// option.
		PositionTween forwardTween = PositionTween.StartTween(gameObject, monster.CombatPos, monster.CombatPos + AttackMovingDistance * monster.Direction * Vector3.right, MovingForAttackTime, PositionTween.Type.Linear);
		forwardTween.JumpOffset = 5f;

		Time.timeScale = OptionsManager.Instance.GetCombatSpeedMultiplicator();
	}

	public void StartTauntRedirect(Monster redirectMonster)
	{
		if (monster.SkillManager.RedirectNextAttackToTarget == redirectMonster)
		{
			monster.SkillManager.RedirectNextAttackToTarget = null;
		}
		// The goal is the redirect monster's position lowered by its flying offset, 10 units along
		// Direction, raised by half the sprite height difference rounded, e.g. heights 20 and 12
		// give +4, and 0.3 nearer on z.
		Vector3 forwardGoal = redirectMonster.CombatPos + Vector3.down * redirectMonster.FlyingOffset;
		forwardGoal += new Vector3(10 * monster.Direction, Mathf.RoundToInt((monster.Sprite.GetUntrimmedBounds().size.y - redirectMonster.Sprite.GetUntrimmedBounds().size.y) / 2f), -0.3f);

		PositionTween forwardTween = PositionTween.StartTween(gameObject, monster.CombatPos, forwardGoal, MovingForAttackTime, PositionTween.Type.Linear);
		forwardTween.JumpOffset = 5f;
		
		isRedirectingDamage = true;
	}

	public void JumpBackAfterRedirect()
	{
		// No jump back while a dying animation runs, but the flag is cleared either way.
		if (isRedirectingDamage && !IsDyingAnimation())
		{
			PositionTween backwardsTween = PositionTween.StartTween(gameObject, transform.position, monster.CombatPos, MovingForAttackTime, PositionTween.Type.Linear);
			backwardsTween.JumpOffset = 5f;
		}

		isRedirectingDamage = false;
	}

	public void StartDying()
	{
		if (monster.IsKeeperMonster)
		{
			monster.BuffManager.RemoveAllBuffs();
		}
		monster.HealthBar.Hide();
		if (monster.Animator.GetClipByName("hit") != null)
		{
			monster.Animator.Play("hit");
		}
		ColorTween.StartTween(gameObject, Color.gray, Color.white, DyingIntroTime);
		State.SetState(States.IsDyingIntro);

		// The monster's particle effects are stopped here and started again by Revive.
		foreach (var effect in monster.ParticleEffects)
		{
			effect.Stop();
		}
		SFXController.Instance.PlaySFX(SFXController.Instance.SFXMonsterDying, 0.75f, 1.0f);

		// champions have their own dying style
		if (GetComponent<ChampionVisual>() != null)
		{
			GetComponent<ChampionVisual>().StartDying();
		}

		foreach (var opponent in CombatController.Instance.GetOppositeMonsters(monster))
		{
			opponent.SkillManager.OnEnemyDeath(monster);
		}
	}

	public void Revive()
	{
		monster.Animator.Play("idle");
		// Two 0.75 s tweens fade in and then go from white to gray, and the 1.5 s timer returns to
		// Idle when both are done.
		ColorTween.StartTween(gameObject, new Color(1, 1, 1, 0), new Color(1, 1, 1, 1), 0.75f);
		ColorTween.QueueTween(gameObject, new Color(1, 1, 1, 1), Color.gray, 0.75f);
		Timer.StartTimer(gameObject, 1.5f, EndRevive);
		foreach (var effect in monster.ParticleEffects)
		{
			effect.Play();
		}
	}

	protected void EndRevive()
	{
		State.SetState(States.Idle);
	}

	public bool IsDyingAnimation()
	{
		return State.IsState(States.IsDyingIntro)
			|| State.IsState(States.IsDyingParticle)
			|| State.IsState(States.IsDyingOutro)
			|| State.IsState(States.PhoenixAffinityAnimation);
	}

	/// <summary>
	/// Called every frame of IsDyingParticle. The sprite is clipped from the top as progress p goes
	/// from 0 to 1, and the effect moves from the top extent to the bottom: p = 0 gives +extents.y,
	/// p = 0.5 the center, p = 1 -extents.y. At 1 the state switches to outro and the clip is
	/// restored with a transparent sprite. The reference is dropped so the next death spawns a new
	/// effect, and the monster is put back on CombatPos.
	/// </summary>
	public void UpdateDyingParticle()
	{
		if (dyingParticle == null)
		{
			dyingParticle = Instantiate(Prefabs.Instance.MonsterDyingEffectNormal);
			dyingParticle.AddComponent<ParticleAutoDestroyer>();
		}
		float timePassedInPercent = State.GetTimePassedInPercent();
		sprite.clipTopRight = new Vector2(1, 1f - timePassedInPercent);
		
		Vector3 position = transform.position;
		position.y += (1f - timePassedInPercent * 2) * sprite.GetBounds().extents.y;
		position.z -= 0.1f; // in front of monster sprite
		dyingParticle.transform.position = position;
		if (timePassedInPercent >= 1f)
		{
			State.SetState(States.IsDyingOutro);
			sprite.clipTopRight = Vector2.one;
			sprite.color = new Color(1, 1, 1, 0);
			dyingParticle = null;
			transform.position = monster.CombatPos;
		}
	}

  public void ActionFinished()
	{
		// The managers are notified while CurrentAction is still set, before it is recorded as
		// used and cleared.
		monster.SkillManager.OnActionFinished(monster.CurrentAction);
		monster.BuffManager.OnActionFinished(monster.CurrentAction);

		monster.UsedActions.Add(monster.CurrentActionClass);
		monster.CurrentAction = null;
		monster.CalculateCurrentStats();
		// Skipped while dying so a death begun during the action is not overridden, but the return
		// tween still runs.
		if (!IsDyingAnimation())
		{
			State.SetState(States.MovingAfterAttack);
		}

		PositionTween backwardsTween = PositionTween.StartTween(gameObject, monster.CombatPos + monster.Direction * AttackMovingDistance * Vector3.right, monster.CombatPos, MovingForAttackTime, PositionTween.Type.Linear);
		backwardsTween.JumpOffset = 5f;

		CombatUIController.Instance.ActionTitle.Hide();
		CombatController.Instance.ComboMeter.ActionFinished();
		GameController.Instance.Combat.MonsterActionFinished();

		monster.PlayAnimation("idle");
	}

	private void OnMovingForAttackFinished()
	{
		ActionStartEffect effect = GetComponent<ActionStartEffect>();
		if (effect == null)
		{
			effect = gameObject.AddComponent<ActionStartEffect>();
		}
		effect.StartAction();
		CombatUIController.Instance.ActionTitle.Show(monster.CurrentActionClass);
		ColorTween.StartTween(gameObject, Color.gray, Color.white, 0.6f, ColorTween.Type.PulseOnce, 0.1f);

		if (monster.CurrentActionClass.SpecialAttackAnimation)
		{
			monster.PlayAnimation("attackSpecial");
		}
		else
		{
			monster.PlayAnimation("attack");
		}
	}

	private void OnStartAttackEffectFinished()
	{
		// CurrentAction is a fresh instance of CurrentActionClass, assigned before OnActionStarted
		// and StartAction so both see it.
		monster.CurrentAction = Instantiate(monster.CurrentActionClass);
		monster.SkillManager.OnActionStarted(monster.CurrentAction);
		monster.CurrentAction.StartAction(monster, monster.ActionTarget);
	}

	public void StartPhoenixAffinity()
	{
		State.SetState(States.PhoenixAffinityAnimation);
	}
}
