/*
 * Holds an integer range whose Random draws a value with both Min and Max included.
 */
using UnityEngine;
using System;

[Serializable]
public class IntRange
{
	public int Min;
	public int Max;

	public IntRange(int min, int max)
	{
		Min = min;
		Max = max;
	}

	public int Random()
	{
		// Includes both ends, like FloatRange.
		return UnityEngine.Random.Range(Min, Max + 1);
	}
}
