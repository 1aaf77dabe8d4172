using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moves its object by Offset for each progress bool in BoolSwitchNames that is set, e.g. a
/// platform that rises one step per pulled lever. It snaps into place at Start and slides on later
/// changes.
/// </summary>
public class OffsetByBoolSwitch : MonoBehaviour
{
	public List<string> BoolSwitchNames = new List<string>();
	public Vector3 Offset = new Vector3(0f, 48f, 0f);
	public float MoveDuration = 0.6f;
	public AudioClip SFX;

	protected Vector3 OriginalPos;
	protected int setCount;

	protected int SetBoolCount
	{
		get
		{
			int count = 0;
			foreach (string name in BoolSwitchNames)
			{
				if (ProgressManager.Instance.GetBool(name))
				{
					count++;
				}
			}
			return count;
		}
	}

	void Start()
	{
		if (GameController.Instance == null)
		{
			return;
		}
		OriginalPos = transform.localPosition;
		setCount = SetBoolCount;
		transform.localPosition = OriginalPos + Offset * setCount;
	}

	void Update()
	{
		if (GameController.Instance == null)
		{
			return;
		}
		int count = SetBoolCount;
		if (count != setCount)
		{
			setCount = count;
			if (SFX != null)
			{
				SFXController.Instance.PlaySFX(SFX, 1f, 1f);
			}
			PositionTween.StartTween(gameObject, transform.localPosition, OriginalPos + Offset * setCount, MoveDuration, PositionTween.Type.Decelerated, 0f);
		}
	}
}
