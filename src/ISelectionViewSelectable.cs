using UnityEngine;

/// <summary>
/// A target the SelectionView can frame with its corner arrows. Implementers must be MonoBehaviours.
/// </summary>
public interface ISelectionViewSelectable
{
	tk2dBaseSprite GetBoundingSprite();

	Vector3 GetTargetPosition();

	Vector3 GetArrowOffset();
}
