using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// One state per value of the enum T. A state may time out after a duration; its timeout function
/// runs first, then the follow-up state is entered, unless the timeout function already changed
/// the state. A state without a follow-up stays after its timeout and keeps being updated.
/// </summary>
public class StateMachine<T> where T : struct, Enum
{
	public delegate void StateChangedFunction(T prevState, T newState);

	public class State
	{
		public T ID;
		// 0 means the state never times out.
		public float StateDefaultDuration;
		public T? FollowUpState;
		public StateFunction StateEnterFunction;
		public StateFunction UpdateFunction;
		public StateFunction TimeoutFunction;

		public State(T id)
		{
			ID = id;
		}
	}

	public State CurrentState { get; private set; }
	public StateChangedFunction OnStateChanged;

	protected Dictionary<T, State> states = new Dictionary<T, State>();
	protected float timePassed;
	protected float duration;
	protected bool timedOut;
	// Counts state changes, so Update can tell whether a callback switched the state.
	protected int changeCount;

	public StateMachine()
	{
		foreach (T id in Enum.GetValues(typeof(T)))
		{
			if (!states.ContainsKey(id))
			{
				states.Add(id, new State(id));
			}
		}
		// The machine starts in the enum's default value, without a timeout and without calling
		// any enter function.
		CurrentState = GetState(default(T));
	}

	public State GetState(T id)
	{
		State state;
		if (!states.TryGetValue(id, out state))
		{
			state = new State(id);
			states.Add(id, state);
		}
		return state;
	}

	public bool IsState(T id)
	{
		return EqualityComparer<T>.Default.Equals(CurrentState.ID, id);
	}

	/// <summary>
	/// Always restarts the state, even if it is the current one. A duration of 0 uses the state's
	/// StateDefaultDuration.
	/// </summary>
	public void SetState(T id, float duration = 0f)
	{
		T prevState = CurrentState.ID;
		CurrentState = GetState(id);
		this.duration = duration > 0f ? duration : CurrentState.StateDefaultDuration;
		timePassed = 0f;
		timedOut = false;
		changeCount++;
		int change = changeCount;

		if (OnStateChanged != null)
		{
			OnStateChanged(prevState, id);
		}
		if (change == changeCount && CurrentState.StateEnterFunction != null)
		{
			CurrentState.StateEnterFunction();
		}
	}

	public void Update()
	{
		timePassed += Time.deltaTime;
		int change = changeCount;

		State state = CurrentState;
		if (state.UpdateFunction != null)
		{
			state.UpdateFunction();
			if (change != changeCount)
			{
				return;
			}
		}

		if (duration > 0f && !timedOut && timePassed >= duration)
		{
			timedOut = true;
			if (state.TimeoutFunction != null)
			{
				state.TimeoutFunction();
			}
			if (change == changeCount && state.FollowUpState.HasValue)
			{
				SetState(state.FollowUpState.Value);
			}
		}
	}

	public float GetTimePassed()
	{
		return timePassed;
	}

	/// <summary>
	/// From 0 to 1 over the state's duration; 1 for a state without a duration.
	/// </summary>
	public float GetTimePassedInPercent()
	{
		if (duration <= 0f)
		{
			return 1f;
		}
		return Mathf.Clamp01(timePassed / duration);
	}
}
