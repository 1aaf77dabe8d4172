using UnityEngine;
using System;

/*
 * A door on a map's edge, as shown on the minimap. Position is the map cell it sits in.
 */
[Serializable]
public class DoorEntry
{
    public Vector2 Position;
    public EDirection Direction;
    public bool Invisible;
}
