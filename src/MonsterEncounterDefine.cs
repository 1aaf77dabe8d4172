/*
 * Holds weighted encounter configs for random encounters. OnValidate gives default values only to
 * entries added since the last validation, and GetRandomConfig picks one with chance proportional
 * to its weight.
 */
using System.Collections.Generic;
using UnityEngine;

public class MonsterEncounterDefine : MonoBehaviour
{
	[HideInInspector]
	[SerializeField]
	private int oldEncounterDefinionsSize;

	[SerializeField]
	private List<MonsterEncounter.EncounterConfig> EncounterDefinitions;

	private void OnValidate()
	{
		if (EncounterDefinitions.Count > oldEncounterDefinionsSize)
		{
			for (int i = oldEncounterDefinionsSize; i < EncounterDefinitions.Count; i++)
			{
				EncounterDefinitions[i].SetDefaults();
			}
		}
		oldEncounterDefinionsSize = EncounterDefinitions.Count;
	}

	public MonsterEncounter.EncounterConfig GetRandomConfig()
	{
		float totalWeight = 0f;
		foreach (MonsterEncounter.EncounterConfig encounterDefinition in EncounterDefinitions)
		{
			totalWeight += encounterDefinition.weight;
		}
		// With weights 1 and 3 the roll lies in 0 to 4: below 1 picks the first, else the second.
		// A roll equal to the total falls back to the first entry; an empty list throws.
		float roll = Random.Range(0f, totalWeight);
		float weightSum = 0f;
		foreach (MonsterEncounter.EncounterConfig encounterDefinition in EncounterDefinitions)
		{
			weightSum += encounterDefinition.weight;
			if (roll < weightSum)
			{
				return encounterDefinition;
			}
		}
		return EncounterDefinitions[0];
	}
}
