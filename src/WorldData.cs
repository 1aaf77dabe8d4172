/*
 * Holds the world's map list, registered Referenceables and localization entries, and builds
 * dictionaries for fast lookup. BuildReferenceablesCache must run before any ID lookup: it indexes
 * the Referenceables by ID, initializes each one and then builds the localization dictionary.
 * Lookups return null when nothing matches.
 */
using UnityEngine;
using System.Collections.Generic;

public class WorldData : MonoBehaviour {
	public List<MapData> Maps;
	[ReadOnly] public int MapIdCounter;

	public int ReferenceableCounter;
	public List<Referenceable> Referenceables = new List<Referenceable>();
	public List<LocaDataEntry> LocaData = new List<LocaDataEntry>();
	protected Dictionary<int, Referenceable> ReferenceableCache = new Dictionary<int, Referenceable>();
	protected Dictionary<string, LocaDataEntry> LocaDictionary = new Dictionary<string, LocaDataEntry>();

	public T GetReferenceable<T>(int id) where T : Referenceable
	{
		// Null both when the ID is missing and when the object is not of type T.
		return GetReferenceable(id) as T;
	}

	public Referenceable GetReferenceable(int id)
	{
		// Only the cache is searched, so nothing is found before BuildReferenceablesCache has run.
		if (ReferenceableCache.ContainsKey(id))
		{
			return ReferenceableCache[id];
		}

		Debug.LogWarning("Couldn't find referenceable with ID: " + id);
		return null;
	}

	public void BuildReferenceablesCache()
	{
		// Runs only while the cache is empty, so later calls initialize nothing and leave the
		// localization dictionary as it is.
		if (ReferenceableCache.Count == 0)
		{
			foreach (var referenceable in Referenceables)
			{
				// Null list entries are skipped. A duplicate ID makes Dictionary.Add throw, which
				// stops the build partway with earlier items already cached and initialized.
				if (referenceable != null)
				{
					ReferenceableCache.Add(referenceable.ID, referenceable);
					referenceable.Initialize();
				}
			}
			BuildLocaDictionary();
		}
	}
	
	public void BuildLocaDictionary() {
		// Cleared first, so calling it again rebuilds from LocaData. A duplicate key throws and
		// leaves the dictionary partly filled.
		LocaDictionary.Clear();
		foreach (LocaDataEntry data in LocaData) {
			LocaDictionary.Add(data.Key, data);
		}
	}
	
	public LocaDataEntry GetLocaData(string key) {
		// A missing key gives null; a null key throws.
		if (LocaDictionary.ContainsKey(key))
			return LocaDictionary[key];
		return null;
	}

	public MapData GetMapDataBySceneName(string sceneName)
	{
		// Linear search that returns the first map whose SceneName matches, or null.
		foreach (var map in Maps)
		{
			if (map.SceneName == sceneName)
			{
				return map;
			}
		}

		return null;
	}
}
