// Stand-in for the game engine's Component, Behaviour and MonoBehaviour (UnityEngine): a part of a GameObject; lifecycle state.
namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;
		internal bool awoken, started, on;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }

		internal virtual bool IsEnabled { get { return true; } }

		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
	}

	public class Behaviour : Component
	{
		internal bool enabledFlag = true;

		// The flag changes first, so OnDisable reads enabled == false.
		public bool enabled
		{
			get { return enabledFlag; }
			set
			{
				if (enabledFlag == value) return;
				enabledFlag = value;
				// On a destroyed behaviour this stub only stores the new flag and calls nothing,
				// whereas the engine throws a MissingReferenceException.
				if (destroyed || go == null) return;
				if (value) { if (go.activeInHierarchy) EnginePlayer.Wake(this); }
				else EnginePlayer.Sleep(this);
			}
		}

		public bool isActiveAndEnabled { get { return enabledFlag && go.activeInHierarchy; } }

		internal override bool IsEnabled { get { return enabledFlag; } }
	}

	public class MonoBehaviour : Behaviour
	{
	}
}
