/*
 * Runs the post-battle experience screen as a state machine: OpeningAnim for 0.75 s, then AddExp
 * for 1.5 s, granting the reward to each summary in step with elapsed time, then Idle until
 * continue is pressed, then Closing for 0.2 s before hiding. StartExpScreen totals the reward from
 * living and dead enemies, binds the active monsters to the summaries and passes the whole reward
 * to ProgressManager at once; the on-screen granting is paced separately. Continue during the
 * animation jumps to Idle and grants the remainder; continue in Idle closes.
 */
using UnityEngine;
using System.Collections.Generic;
public class ExpScreen : MonoBehaviour
{
    // region header {{{
    public List<ExpSummary> ExpSummaries = null;
	public tk2dTextMesh HeaderText;
	public UIOpeningAnim OpeningAnim;
	public AudioClip SFXAddExp;
	// }}}

	private enum States
	{
		Hidden,
		OpeningAnim,
		AddExp,
		Idle,
		Closing,
	}

	private StateMachine<States> state;
	private int expReward;
	private int expAlreadyGranted;

	protected void Awake()
	{
		// Hidden and Idle get no duration or follow-up here, so they hold until SetState is
		// called.
		state = new StateMachine<States>();

		// initialize states
		state.GetState(States.OpeningAnim).StateDefaultDuration = 0.75f;
		state.GetState(States.OpeningAnim).FollowUpState = States.AddExp;

		state.GetState(States.AddExp).StateDefaultDuration = 1.5f;
		state.GetState(States.AddExp).UpdateFunction = AddExp;
		state.GetState(States.AddExp).FollowUpState = States.Idle;

		state.GetState(States.Closing).StateDefaultDuration = 0.2f;
		state.GetState(States.Closing).TimeoutFunction = ClosingStateTimeout;

	}

	protected void Start()
	{
		gameObject.SetActive(false);
	}

	protected void Update()
	{
		state.Update();

		// skip the animation when continue has been pressed
		if (GameStateManager.Instance.IsInputAllowed(GameStateManager.GameStates.Combat) &&
			CombatController.Instance.State.IsState(CombatController.CombatStates.ExpScreen) &&
			InputController.Instance.GetContinueDown())
        {
			if (state.IsState(States.Idle))
				Close();
			else if (!state.IsState(States.Closing))
            {
				// Idle is set before AddExp so AddExp takes its else branch and grants everything
				// still outstanding in one step.
				state.SetState(States.Idle);
				AddExp();
            }
        }
	}

	void Close()
	{
		state.SetState(States.Closing);
		UIController.Instance.ShadeLayer.Hide(gameObject);
		GameController.Instance.Combat.ExpScreenClosed();

		OpeningAnim.Close(false);

		// close expsummaries
		foreach (ExpSummary summary in ExpSummaries)
			summary.Close();
	}

	protected void AddExp()
    {
		int expToGrant = 0;
		// Granting follows a running total: with a reward of 100 at 40% elapsed and 25 already
		// granted, this call grants 40 - 25 = 15.
		if (state.IsState(States.AddExp))
			expToGrant = (int)(state.GetTimePassedInPercent() * expReward) - expAlreadyGranted;
		else
			expToGrant = expReward - expAlreadyGranted;

		for (int i=0; i<ExpSummaries.Count; ++i)
        {
			ExpSummaries[i].AddExp(expToGrant);
			ExpSummaries[i].UpdateExpValues();
		}

		// The sound plays on each AddExp call, not once per screen.
		SFXController.Instance.PlaySFX(SFXAddExp, 1.0f, 1.0f);

		expAlreadyGranted += expToGrant;
	}

	public void StartExpScreen()
	{
		// get the exp
		gameObject.SetActive(true);
		UIController.Instance.ShadeLayer.Show(gameObject);
		state.SetState(States.OpeningAnim);
		OpeningAnim.Open(true);

		// Both counters start from zero, so a previous battle's totals don't carry over.
		expReward = 0;
		expAlreadyGranted = 0;
		foreach (Monster monster in GameController.Instance.Combat.Enemies)
			expReward += monster.GetExpReward();

		foreach (Monster monster in GameController.Instance.Combat.DeadEnemies)
			expReward += monster.GetExpReward();

		// update the sub views
		for (int i=0; i<ExpSummaries.Count; i++)
        {
			ExpSummaries[i].SetMonster(PlayerController.Instance.Monsters.GetActiveMonster(i));
        }

		// add exp count
		ProgressManager.Instance.AddExpMonsterArmy(expReward);

		HeaderText.text = Utils.LOCA("Exp reward", ELoca.UI) + ": " + expReward;
	}

	private void ClosingStateTimeout()
	{
		gameObject.SetActive(false);
		state.SetState(States.Hidden);
	}

}
