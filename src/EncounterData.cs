/*
 * Serializable pair of a map name and an encounter id on that map.
 */
using System;

[Serializable]
public struct EncounterData
{
  public string MapName;
  public int EncounterId;

  public EncounterData(string mapName, int encounterId)
  {
    this.MapName = mapName;
    this.EncounterId = encounterId;
  }
}
