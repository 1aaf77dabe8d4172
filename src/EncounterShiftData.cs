/*
 * Serializable record that pairs a map name and encounter id with three integer shift values, one
 * for each of three monster slots, all set together by the constructor.
 */
using System;

[Serializable]
public struct EncounterShiftData
{
  public string MapName;
  public int EncounterId;
  public int Monster1Shift;
  public int Monster2Shift;
  public int Monster3Shift;

  public EncounterShiftData(string mapName, int encounterId, int monster1Shift, int monster2Shift, int monster3Shift)
  {
    MapName = mapName;
    EncounterId = encounterId;
    Monster1Shift = monster1Shift;
    Monster2Shift = monster2Shift;
    Monster3Shift = monster3Shift;
  }
}
