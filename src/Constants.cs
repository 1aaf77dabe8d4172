/*
 * Holds the active monster count that combat scoring compares against and divides by.
 */
using UnityEngine;

public class Constants
{
	public const int ACTIVE_MONSTER_COUNT = 3;
}
