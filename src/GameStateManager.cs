using UnityEngine;
using System.Collections.Generic;

//Central manager for ALL States in the game. This MUST be used, because 
//all other code checks their IsActive() relying on this state machine!
public class GameStateManager : MonoBehaviour
{
    public enum GameStates
    {
        MainMenu,
        Exploring,
        Combat,
        IngameMenu,
        PreparingChangeScene,
        ChangingScene,
        Cinematic,
        NavigateCamera
    }

    /// <summary>
    /// Only valid after GameController.Awake has run.
    /// </summary>
    public static GameStateManager Instance { get { return GameController.Instance.GameState; } }

    public StateMachine<GameStates> State { get; private set; }
    public bool UpdateCameraInCinematic { get; private set; } = false; //Should the camera be updated while in a cinematic

    protected GameStates lastState;
    protected bool stateChanged;
    protected List<object> cinematicSources;

    private void Awake()
    {
        State = new StateMachine<GameStates>();

        // SetState runs before OnStateChanged is hooked up, so this first state never raises
        // stateChanged.
        SetState(GameStates.Exploring);

        State.OnStateChanged = OnStateChanged;

        cinematicSources = new List<object>();

        // If SetState is given a duration of 0, this default of 0.2 seconds is presumably used,
        // after which ChangeScene runs.
        State.GetState(GameStates.PreparingChangeScene).StateDefaultDuration = 0.2f;
        State.GetState(GameStates.PreparingChangeScene).TimeoutFunction = OnPreparingChangeSceneFinished;
    }

    public bool IsCombat()
    {
        // A cinematic that interrupted combat still counts as combat.
        return State.IsState(GameStates.Combat) || ( State.IsState(GameStates.Cinematic) && lastState == GameStates.Combat );
    }

    public bool IsExploring()
    {
        return State.IsState(GameStates.Exploring);
    }

    public void ClearCinematicSources()
    {
        cinematicSources.Clear();
    }

    public void SetState(GameStates state, float duration = 0f)
    {
        State.SetState(state, duration);
    }

    /// <summary>
    /// Most of the time this should not be used but this simple bool only solution sometimes ( like inventory pause->unpause->close ) is more handy
    /// </summary>
    public bool IsInputAllowed(GameStates state)
    {
        // Returns false in the frame the state changed, so a single key press can't act in both
        // the old and the new state.
        return State.IsState(state) && !stateChanged;
    }

    /*
    * While inside a Cinematic the player and combat controller should not be able to process any logic 
    * (since they might be initated from scripted sequences!). Any number of cinematics can be registered
    * and all of them need to have finished, before the player may act again. 
    * ! This must ALWAYS be called, when a scripted sequence ends, independent from any other condition !
    */
    public void StartCinematic(object source, bool updateCamera = false)
    {
        // The camera flag always takes the value from the latest call, even when the source is
        // already registered.
        UpdateCameraInCinematic = updateCamera;

        if (!cinematicSources.Contains(source))
        {
            cinematicSources.Add(source);

            // Only the first cinematic records lastState, so nested cinematics return to the state
            // from before any of them began.
            if (State.CurrentState.ID != GameStates.Cinematic)
            {
                lastState = State.CurrentState.ID;

                SetState(GameStates.Cinematic);
            }
        }
    }

    public void EndCinematic(object source)
    {
        UpdateCameraInCinematic = false;
        // Removing a source that was never registered does nothing. The state is only restored
        // once the list is empty.
        cinematicSources.Remove(source);

        if (cinematicSources.Count == 0)
        {
            if (State.IsState(GameStates.Cinematic))
            {
                SetState(lastState);
            }
        }
    }

    public bool IsCombatPopupOpen()
    {
        return State.IsState(GameStates.Cinematic) && lastState == GameStates.Combat;
    }

    protected void OnStateChanged(GameStates prevState, GameStates newState)
    {
        stateChanged = true;
    }

    private void Update()
    {
        // The flag is cleared before State.Update, so a change made by a timeout this frame stays
        // set until next frame.
        stateChanged = false;

        State.Update();
    }

    private void OnPreparingChangeSceneFinished()
    {
        GameController.Instance.ChangeScene();
        PlayerController.Instance.Follower.LeaveMap();
    }
}
