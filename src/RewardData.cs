using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A Monster Army milestone: once the army strength reaches PointsRequired, each item prefab in
/// Rewards is given Quantity times.
/// </summary>
[Serializable]
public class RewardData
{
	public int PointsRequired;
	public List<GameObject> Rewards = new List<GameObject>();
	public int Quantity = 1;
}
