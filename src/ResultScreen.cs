/*
 * Shows the post-combat result panel. StartResultScreen resets the rows and fills them from the
 * combat result, then a StateMachine runs a start delay, four counting phases and a total phase,
 * each rolling a number up from zero, before lighting stars one by one. Update drives the machine
 * and makes lit stars shimmer. On the continue input it either skips to the finished Idle view or,
 * once Idle, moves to Reward and asks the combat controller to grant the reward. Close folds the
 * panel, and when the short Closing state times out the object is deactivated and the combat flow
 * is told the screen is done.
 */
using UnityEngine;
using Rewired;

public class ResultScreen : MonoBehaviour {

	[SerializeField]
	private tk2dBaseSprite UpperBG;
	[SerializeField]
	private tk2dBaseSprite MiddleBG;
	[SerializeField]
	private tk2dTextMesh TextDifficulty;
	[SerializeField]
	private tk2dTextMesh TextDifficultyValue;
	[SerializeField]
	private tk2dTextMesh TextTurnsCaption;
	[SerializeField]
	private tk2dTextMesh TextTurns;
	[SerializeField]
	private tk2dTextMesh TextTurnsValue;
	[SerializeField]
	private tk2dTextMesh TextHealth;
	[SerializeField]
	private tk2dTextMesh TextHealthPercent;
	[SerializeField]
	private tk2dTextMesh TextHealthValue;
	[SerializeField]
	private tk2dTextMesh TextOverkill;
	[SerializeField]
	private tk2dTextMesh TextOverkillPercent;
	[SerializeField]
	private tk2dTextMesh TextOverkillValue;
	[SerializeField]
	private tk2dTextMesh TextTotal;
	[SerializeField]
	private tk2dTextMesh TextTotalValue;
	[SerializeField]
	private tk2dTextMesh TextRareLoot;
	[SerializeField]
	private tk2dTextMesh TextRareLootValue;
	[SerializeField]
	private tk2dTextMesh TextGoldBonus;
	[SerializeField]
	private tk2dTextMesh TextGoldBonusValue;
	[SerializeField]
	private tk2dBaseSprite[] Stars;
	[SerializeField]
	private AudioClip SFXAddPoints;
	[SerializeField]
	private AudioClip SFXAddStar;

	/// <summary>
	/// Sprite on this same object; it is the panel that unfolds on open and folds on close.
	/// </summary>
	private tk2dBaseSprite mainBG;
	private StateMachine<States> state;
	/// <summary>
	/// Seconds since the screen opened, used for the star shimmer in Update; StartResultScreen
	/// resets it.
	/// </summary>
	private float dTimeAccumulated = 0;
	/// <summary>
	/// Number of stars lit so far. AddingStars raises it one at a time, the skip sets it straight
	/// to StarsGained, and Update only shimmers stars below it.
	/// </summary>
	private int starsAdded = 0;

	enum States
	{
		Hidden,
		StartDelay,
		IncrementDifficulty,
		IncrementTurns,
		IncrementHealth,
		IncrementOverkill,
		IncrementTotal,
		AddingStars,
		Idle,
		Reward,
		Closing
	}

	void Awake()
	{
		mainBG = GetComponent<tk2dBaseSprite>();

		// Sets up the flow: StartDelay 0.8 s, then difficulty, turns, health and overkill at 0.3 s
		// each, then total at 0.5 s, for 2.5 s before stars. IncrementTotal gets a timeout
		// function instead of a follow-up state, because the star phase length depends on the star
		// count.
		state = new StateMachine<States>();
		state.GetState(States.StartDelay).StateDefaultDuration = 0.8f;
		state.GetState(States.StartDelay).FollowUpState = States.IncrementDifficulty;
		state.GetState(States.IncrementDifficulty).StateDefaultDuration = 0.3f;
		state.GetState(States.IncrementDifficulty).UpdateFunction = IncrementDifficulty;
		state.GetState(States.IncrementDifficulty).FollowUpState = States.IncrementTurns;
		state.GetState(States.IncrementTurns).StateDefaultDuration = 0.3f;
		state.GetState(States.IncrementTurns).UpdateFunction = IncrementTurns;
		state.GetState(States.IncrementTurns).FollowUpState = States.IncrementHealth;
		state.GetState(States.IncrementHealth).StateDefaultDuration = 0.3f;
		state.GetState(States.IncrementHealth).UpdateFunction = IncrementHealth;
		state.GetState(States.IncrementHealth).FollowUpState = States.IncrementOverkill;
		state.GetState(States.IncrementOverkill).StateDefaultDuration = 0.3f;
		state.GetState(States.IncrementOverkill).UpdateFunction = IncrementOverkill;
		state.GetState(States.IncrementOverkill).FollowUpState = States.IncrementTotal;
		state.GetState(States.IncrementTotal).StateDefaultDuration = 0.5f;
		state.GetState(States.IncrementTotal).UpdateFunction = IncrementTotal;
		state.GetState(States.IncrementTotal).TimeoutFunction = IncrementTotalFinished;
		// AddingStars has no default duration here; IncrementTotalFinished passes one when it
		// enters the state.
		state.GetState(States.AddingStars).UpdateFunction = AddingStars;
		state.GetState(States.AddingStars).FollowUpState = States.Idle;
		// Closing lasts 0.1 s, the same length as the fold tween started in Close.
		state.GetState(States.Closing).StateDefaultDuration = 0.1f;
		state.GetState(States.Closing).TimeoutFunction = ClosingStateTimeout;
	}

	void Start()
	{
		// Starts hidden. Awake has already run, so the state machine exists when StartResultScreen
		// later activates the object.
		gameObject.SetActive(false);
	}

	public void Close()
	{
		UIController.Instance.ShadeLayer.Hide(gameObject);
		state.SetState(States.Closing);
		// Folds the panel's height from 1 to 0 over 0.1 s.
		ScaleTween.StartTween(mainBG.gameObject, Vector2.one, new Vector2(1f, 0f), 0.1f, ScaleTween.Type.Linear);
		
	}

	void Update()
	{
		state.Update();
		dTimeAccumulated += Time.deltaTime;
		// Stars must hold at least StarsGained sprites. Only lit stars are recoloured, with green
		// swinging between 0.2 and 0.4. Each star n has its own rate 3+n and phase n, so the stars
		// shimmer out of step; star 0 at t=0 has sin 0 and colour (0.5, 0.3, 0).
		for(int n = 0; n < GameController.Instance.Combat.CombatResult.StarsGained; n++)
		{
			if (n < starsAdded)
			{
				float sin = Mathf.Sin(dTimeAccumulated * (3f + n) + n);
				Stars[n].color = new Color(0.5f, 0.3f + 0.1f * sin, 0f);
			}
			
		}

		//always listen to continue for skip
		if (GameController.Instance.GameState.IsInputAllowed(GameStateManager.GameStates.Combat) && InputController.Instance.GetContinueDown())
		{
			// A press while Idle, with everything shown, moves on to the reward.
			if (state.IsState(States.Idle))
			{
				state.SetState(States.Reward);
				CombatController.Instance.GrantReward();
			}
			else if(!state.IsState(States.Closing))
			{
				// Skip: jump to Idle and bypass the star phase. Every row snaps to full scale, its
				// tweens stop, and each counter gets the final value it would have reached.
				state.SetState(States.Idle);
				UpperBG.transform.localScale = Vector3.one;
				MiddleBG.transform.localScale = Vector3.one;
				TextDifficulty.transform.localScale = Vector3.one;
				TextDifficultyValue.transform.localScale = Vector3.one;
				TextTurnsCaption.transform.localScale = Vector3.one;
				TextTurns.transform.localScale = Vector3.one;
				TextTurnsValue.transform.localScale = Vector3.one;
				TextHealth.transform.localScale = Vector3.one;
				TextHealthPercent.transform.localScale = Vector3.one;
				TextHealthValue.transform.localScale = Vector3.one;
				TextOverkill.transform.localScale = Vector3.one;
				TextOverkillValue.transform.localScale = Vector3.one;
				TextOverkillPercent.transform.localScale = Vector3.one;
				TextTotal.transform.localScale = Vector3.one;
				TextTotalValue.transform.localScale = Vector3.one;
				TextRareLoot.transform.localScale = Vector3.one;
				TextRareLootValue.transform.localScale = Vector3.one;
				TextGoldBonus.transform.localScale = Vector3.one;
				TextGoldBonusValue.transform.localScale = Vector3.one;
				ScaleTween.EndTween(mainBG.gameObject, false);
				ScaleTween.EndTween(UpperBG.gameObject, false);
				ScaleTween.EndTween(MiddleBG.gameObject, false);
				ScaleTween.EndTween(TextDifficulty.gameObject, false);
				ScaleTween.EndTween(TextDifficultyValue.gameObject, false);
				ScaleTween.EndTween(TextTurns.gameObject, false);
				ScaleTween.EndTween(TextTurnsCaption.gameObject, false);
				ScaleTween.EndTween(TextTurnsValue.gameObject, false);
				ScaleTween.EndTween(TextHealth.gameObject, false);
				ScaleTween.EndTween(TextHealthPercent.gameObject, false);
				ScaleTween.EndTween(TextHealthValue.gameObject, false);
				ScaleTween.EndTween(TextOverkill.gameObject, false);
				ScaleTween.EndTween(TextOverkillValue.gameObject, false);
				ScaleTween.EndTween(TextOverkillPercent.gameObject, false);
				ScaleTween.EndTween(TextTotal.gameObject, false);
				ScaleTween.EndTween(TextTotalValue.gameObject, false);
				ScaleTween.EndTween(TextRareLoot.gameObject, false);
				ScaleTween.EndTween(TextRareLootValue.gameObject, false);
				ScaleTween.EndTween(TextGoldBonus.gameObject, false);
				ScaleTween.EndTween(TextGoldBonusValue.gameObject, false);
				
				for (int n = 0; n < GameController.Instance.Combat.CombatResult.StarsGained; n++)
				{
					ScaleTween.EndTween(Stars[n].gameObject, false);
				}
				
				TextDifficultyValue.text = GameController.Instance.Combat.CombatResult.EnemyDifficulty.ToString();
				TextTurnsValue.text = GameController.Instance.Combat.CombatResult.TurnPoints.ToString();
				TextHealthValue.text = GameController.Instance.Combat.CombatResult.MonsterHealthiness.ToString();
				TextOverkillValue.text = GameController.Instance.Combat.CombatResult.OverkillDamagePoints.ToString();
				TextTotalValue.text = GameController.Instance.Combat.CombatResult.TotalPoints.ToString();
				// Lights all stars; the shimmer loop already ran this frame, so they change colour
				// from the next frame.
				starsAdded = GameController.Instance.Combat.CombatResult.StarsGained;
				SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuConfirm);
			}
			
		}
	}

	public void StartResultScreen()
	{
		CombatResult cr = GameController.Instance.Combat.CombatResult;

		

		UIController.Instance.ShadeLayer.Show(gameObject);

		gameObject.SetActive(true);

		// Cleared on each opening so shimmer time and star count from an earlier result do not
		// carry over.
		dTimeAccumulated = 0;
		starsAdded = 0;
		state.SetState(States.StartDelay);

		// Full width and zero height: rows start collapsed and unfold vertically to (1,1).
		Vector2 zeroScaleXsX = new Vector2(1f, 0f);

		UpperBG.transform.localScale = zeroScaleXsX;
		MiddleBG.transform.localScale = zeroScaleXsX;
		TextDifficulty.transform.localScale = zeroScaleXsX;
		TextDifficultyValue.transform.localScale = zeroScaleXsX;
		TextTurnsCaption.transform.localScale = zeroScaleXsX;
		TextTurns.transform.localScale = zeroScaleXsX;
		TextTurnsValue.transform.localScale = zeroScaleXsX;
		TextHealth.transform.localScale = zeroScaleXsX;
		TextHealthPercent.transform.localScale = zeroScaleXsX;
		TextHealthValue.transform.localScale = zeroScaleXsX;
		TextOverkill.transform.localScale = zeroScaleXsX;
		TextOverkillValue.transform.localScale = zeroScaleXsX;
		TextOverkillPercent.transform.localScale = zeroScaleXsX;
		TextTotal.transform.localScale = zeroScaleXsX;
		TextTotalValue.transform.localScale = zeroScaleXsX;
		TextRareLoot.transform.localScale = zeroScaleXsX;
		TextRareLootValue.transform.localScale = zeroScaleXsX;
		TextGoldBonus.transform.localScale = zeroScaleXsX;
		TextGoldBonusValue.transform.localScale = zeroScaleXsX;

		//monster acted string
		string actedText = string.Empty;
		// Adds a fraction for a partial turn. One acting monster adds .5 with exactly two player
		// monsters, otherwise .33; two acting monsters add .66. For example, TurnsPlayed 4 with
		// MonsterActed 2 shows "4.66 turns". Any other MonsterActed adds nothing.
		if (cr.MonsterActed == 1)
		{
			if (GameController.Instance.Combat.PlayerMonsters.Count == 2)
			{
				actedText = ".5";
			}
			else
			{
				actedText = ".33";
			}
		}
		else if (cr.MonsterActed == 2)
		{
			actedText = ".66";
		}

		//set texts
		TextDifficultyValue.text = "0";
		// Counters start at "0" and the Increment methods roll them up.
		TextTurnsValue.text = "0";
		TextOverkillValue.text = "0";

		// Fractions become rounded percentages, e.g. 0.256 shows as "26%".
		TextOverkillPercent.text = Mathf.RoundToInt(cr.OverkillDamagePercent * 100f) + "%";
		TextTurns.text = GameDefines.FormatTextAsInfo(cr.TurnsPlayed + actedText) + " turns";
		TextHealthValue.text = "0";

		TextHealthPercent.text = Mathf.RoundToInt(cr.MonsterHealthinessPercent * 100f) + "%";

		
		TextTotalValue.text = "0";

		// The infinity arena hides the gold bonus row, and its rare loot row shows the enemy level
		// increase, equal to StarsGained.
		TextGoldBonus.gameObject.SetActive(CombatController.Instance.CurrentEncounter.EncounterType != EEncounterType.InfinityArena);
		TextGoldBonusValue.gameObject.SetActive(CombatController.Instance.CurrentEncounter.EncounterType != EEncounterType.InfinityArena);
		if (CombatController.Instance.CurrentEncounter.EncounterType == EEncounterType.InfinityArena)
		{
			TextRareLoot.text = Utils.LOCA("Enemy level increase:", ELoca.UI);
			TextRareLootValue.text = cr.StarsGained.ToString();
		}
		else if (CombatController.Instance.CurrentEncounter.IsChampion)
		{
			// Champion split: the first two stars count as common loot and any beyond two as rare.
			// So 3 stars give rare 1 and common 2, and 1 star gives rare 0 and common 1.
			TextRareLoot.text = Utils.LOCA("Rare Loot Amount:", ELoca.UI);
			TextGoldBonus.text = Utils.LOCA("Common Loot Amount:", ELoca.UI);
			
			TextRareLootValue.text = Mathf.Max(0, cr.StarsGained - 2).ToString();
			TextGoldBonusValue.text = Mathf.Min(2, cr.StarsGained).ToString();
		}
		else
		{
			TextRareLoot.text = Utils.LOCA("Rare Loot Chance:", ELoca.UI);
			TextGoldBonus.text = Utils.LOCA("Gold Bonus:", ELoca.UI);
			
			// Other encounters show chances as percentages, e.g. RareLootChance 0.15 shows "15%".
			TextRareLootValue.text = Mathf.RoundToInt(cr.RareLootChance * 100f) + "%";
			TextGoldBonusValue.text = Mathf.RoundToInt(cr.GoldBonus * 100f) + "%";
		}

		for(int n = 0; n < Stars.Length; n++)
		{
			// Dims every star sprite to grey, not only the gained ones, so unearned stars stay
			// grey.
			Stars[n].color = new Color(0.25f, 0.25f, 0.25f);
		}

		ScaleTween.StartTween(mainBG.gameObject, zeroScaleXsX, Vector2.one, 0.1f, ScaleTween.Type.Linear);
		// The last argument steps by 0.1 per row, so the backgrounds and rows unfold in sequence.
		// The loot rows' values grow by 0.2 per star, the same step AddingStars uses; with 3 stars
		// they are 3.4 and 3.6.
		ScaleTween.StartTween(UpperBG.gameObject, zeroScaleXsX, Vector2.one, 0.1f, ScaleTween.Type.Linear, 0.1f);
		ScaleTween.StartTween(MiddleBG.gameObject, zeroScaleXsX, Vector2.one, 0.1f, ScaleTween.Type.Linear, 0.2f);
		ScaleTween.StartTween(TextDifficulty.gameObject, zeroScaleXsX, Vector2.one, 0.1f, ScaleTween.Type.Linear, 0.3f);
		ScaleTween.StartTween(TextDifficultyValue.gameObject, zeroScaleXsX, Vector2.one, 0.1f, ScaleTween.Type.Linear, 0.3f);
		ScaleTween.StartTween(TextTurns.gameObject, zeroScaleXsX, Vector2.one, 0.1f, ScaleTween.Type.Linear, 0.4f);
		ScaleTween.StartTween(TextTurnsCaption.gameObject, zeroScaleXsX, Vector2.one, 0.1f, ScaleTween.Type.Linear, 0.4f);
		ScaleTween.StartTween(TextTurnsValue.gameObject, zeroScaleXsX, Vector2.one, 0.1f, ScaleTween.Type.Linear, 0.4f);
		ScaleTween.StartTween(TextHealth.gameObject, zeroScaleXsX, Vector2.one, 0.1f, ScaleTween.Type.Linear, 0.5f);
		ScaleTween.StartTween(TextHealthPercent.gameObject, zeroScaleXsX, Vector2.one, 0.1f, ScaleTween.Type.Linear, 0.5f);
		ScaleTween.StartTween(TextHealthValue.gameObject, zeroScaleXsX, Vector2.one, 0.1f, ScaleTween.Type.Linear, 0.5f);
		ScaleTween.StartTween(TextOverkill.gameObject, zeroScaleXsX, Vector2.one, 0.1f, ScaleTween.Type.Linear, 0.6f);
		ScaleTween.StartTween(TextOverkillValue.gameObject, zeroScaleXsX, Vector2.one, 0.1f, ScaleTween.Type.Linear, 0.6f);
		ScaleTween.StartTween(TextOverkillPercent.gameObject, zeroScaleXsX, Vector2.one, 0.1f, ScaleTween.Type.Linear, 0.6f);
		ScaleTween.StartTween(TextTotal.gameObject, zeroScaleXsX, Vector2.one, 0.1f, ScaleTween.Type.Linear, 0.7f);
		ScaleTween.StartTween(TextTotalValue.gameObject, zeroScaleXsX, Vector2.one, 0.1f, ScaleTween.Type.Linear, 0.7f);
		ScaleTween.StartTween(TextRareLoot.gameObject, zeroScaleXsX, Vector2.one, 0.1f, ScaleTween.Type.Linear, 2.8f + cr.StarsGained * 0.2f);
		ScaleTween.StartTween(TextRareLootValue.gameObject, zeroScaleXsX, Vector2.one, 0.1f, ScaleTween.Type.Linear, 2.8f + cr.StarsGained * 0.2f);
		ScaleTween.StartTween(TextGoldBonus.gameObject, zeroScaleXsX, Vector2.one, 0.1f, ScaleTween.Type.Linear, 3f + cr.StarsGained * 0.2f);
		ScaleTween.StartTween(TextGoldBonusValue.gameObject, zeroScaleXsX, Vector2.one, 0.1f, ScaleTween.Type.Linear, 3f + cr.StarsGained * 0.2f);
	}

	void IncrementDifficulty()
	{
		// Shows EnemyDifficulty times the fraction of the state's time passed, truncated to int,
		// so 50 at 0.5 shows 25. Turns, health, overkill and total follow the same pattern. The
		// tick sound is played on every update of the state.
		TextDifficultyValue.text = ((int)(GameController.Instance.Combat.CombatResult.EnemyDifficulty * state.GetTimePassedInPercent())).ToString();
		SFXController.Instance.PlaySFX(SFXAddPoints);
	}

	void IncrementTurns()
	{
		TextTurnsValue.text = ((int)(GameController.Instance.Combat.CombatResult.TurnPoints * state.GetTimePassedInPercent())).ToString();
		SFXController.Instance.PlaySFX(SFXAddPoints);
	}

	void IncrementHealth()
	{
		TextHealthValue.text = ((int)(GameController.Instance.Combat.CombatResult.MonsterHealthiness * state.GetTimePassedInPercent())).ToString();
		SFXController.Instance.PlaySFX(SFXAddPoints);
	}

	void IncrementOverkill()
	{
		TextOverkillValue.text = ((int)(GameController.Instance.Combat.CombatResult.OverkillDamagePoints * state.GetTimePassedInPercent())).ToString();
		SFXController.Instance.PlaySFX(SFXAddPoints);
	}

	void IncrementTotal()
	{
		// Total has 0.5 s instead of 0.3 s, so its count rolls up more slowly.
		TextTotalValue.text = ((int)(GameController.Instance.Combat.CombatResult.TotalPoints * state.GetTimePassedInPercent())).ToString();
		SFXController.Instance.PlaySFX(SFXAddPoints);
	}

	void IncrementTotalFinished()
	{
		// Star phase length is 0.2 s per star plus 0.5 s, so 3 stars give 1.1 s before AddingStars
		// hands over to Idle.
		state.SetState(States.AddingStars, GameController.Instance.Combat.CombatResult.StarsGained * 0.2f + 0.5f);
	}

	void AddingStars()
	{
		// Lights star n once more than n*0.2+0.1 s have passed, so 3 stars light at 0.1, 0.3 and
		// 0.5 s. At most one star lights per update, and the count never passes StarsGained.
		if (starsAdded < GameController.Instance.Combat.CombatResult.StarsGained && state.GetTimePassed() > starsAdded * 0.2f + 0.1f)
		{
			SFXController.Instance.PlaySFX(SFXAddStar);
			// Pulses the star to double size once over 0.3 s. Its colour comes from the shimmer
			// loop in Update, since starsAdded now covers it.
			ScaleTween.StartTween(Stars[starsAdded].gameObject, Vector2.one, Vector2.one * 2f, 0.3f, ScaleTween.Type.PulseOnce);
			starsAdded++;
		}
	}

	void ClosingStateTimeout()
	{
		// Deactivating stops Update, and Hidden keeps the machine at rest until StartResultScreen
		// sets StartDelay again. The combat controller is notified last.
		gameObject.SetActive(false);
		state.SetState(States.Hidden);
		GameController.Instance.Combat.ResultScreenClosed();
	}
}
