/*
 * Base for monster movement components; holds the physics object they move.
 */
using UnityEngine;

public class MonsterBehavior : MonoBehaviour
{
    public PhysicalObject PhysObject { get; set; }
}
