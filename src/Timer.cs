using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Delayed calls owned by a GameObject. The timers live in a Timer component on the owner, so they
/// count scaled time only while the owner is active and are gone when it is destroyed.
/// </summary>
public class Timer : MonoBehaviour
{
	public delegate void TimeoutFunction();
	public delegate void TimeoutFunctionMonster(Monster monster);

	protected class TimerEntry
	{
		public float TimeLeft;
		public TimeoutFunction Function;
		public TimeoutFunctionMonster MonsterFunction;
		public Monster Monster;

		public void Execute()
		{
			if (Function != null)
			{
				Function();
			}
			else if (MonsterFunction != null)
			{
				MonsterFunction(Monster);
			}
		}
	}

	[System.NonSerialized]
	protected List<TimerEntry> timers = new List<TimerEntry>();

	protected List<TimerEntry> Timers
	{
		get
		{
			if (timers == null)
			{
				timers = new List<TimerEntry>();
			}
			return timers;
		}
	}

	/// <summary>
	/// Only BreakablePlatform passes the flag, and nothing reads it, so it is not kept.
	/// </summary>
	public static void StartTimer(GameObject owner, float delay, TimeoutFunction function, bool flag = false)
	{
		AddTimer(owner, new TimerEntry { TimeLeft = delay, Function = function });
	}

	public static void StartTimer(GameObject owner, float delay, TimeoutFunctionMonster function, Monster monster, bool flag = false)
	{
		AddTimer(owner, new TimerEntry { TimeLeft = delay, MonsterFunction = function, Monster = monster });
	}

	/// <summary>
	/// Drops every pending timer of the owner without calling it.
	/// </summary>
	public static void EndTimers(GameObject owner)
	{
		Timer timer = owner.GetComponent<Timer>();
		if (timer != null)
		{
			timer.Timers.Clear();
		}
	}

	/// <summary>
	/// Calls every pending timer of the owner now, in the order they were started, and drops them.
	/// </summary>
	public static void ExecuteTimers(GameObject owner)
	{
		Timer timer = owner.GetComponent<Timer>();
		if (timer == null)
		{
			return;
		}
		List<TimerEntry> pending = new List<TimerEntry>(timer.Timers);
		timer.Timers.Clear();
		foreach (TimerEntry entry in pending)
		{
			entry.Execute();
		}
	}

	protected static void AddTimer(GameObject owner, TimerEntry entry)
	{
		Timer timer = owner.GetComponent<Timer>();
		if (timer == null)
		{
			timer = owner.AddComponent<Timer>();
		}
		timer.Timers.Add(entry);
	}

	private void Update()
	{
		// Timers started by a callback wait for the next frame; timers ended by a callback are
		// not called.
		List<TimerEntry> current = new List<TimerEntry>(Timers);
		foreach (TimerEntry entry in current)
		{
			if (!Timers.Contains(entry))
			{
				continue;
			}
			entry.TimeLeft -= Time.deltaTime;
			if (entry.TimeLeft <= 0f)
			{
				Timers.Remove(entry);
				entry.Execute();
			}
		}
	}
}
