// Stand-in for the game engine's LayerMask (UnityEngine): a bit set of layers (bit 1 << layer).
using System;

namespace UnityEngine
{
	[Serializable]
	public struct LayerMask
	{
		int mask;

		public static implicit operator int(LayerMask mask) { return mask.mask; }
		public static implicit operator LayerMask(int intVal) { LayerMask m; m.mask = intVal; return m; }
	}
}
