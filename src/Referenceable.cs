/*
 * Gives a component an ID for WorldData lookup, plus an Initialize hook.
 */
using UnityEngine;

public class Referenceable : MonoBehaviour {

	[ReadOnly] public int ID = -1;

	public virtual void Initialize() {}
}
