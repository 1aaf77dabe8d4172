/*
 * Lets a selection view target this object by its bounding sprite and world position, with no
 * arrow offset, and carries a MinimapEntry that is set from outside.
 */
using UnityEngine;

public class TeleportSelectable : MonoBehaviour, ISelectionViewSelectable
{
	public tk2dBaseSprite BoundingSprite;
	
	public MinimapEntry MinimapEntry { get; set; }
	
	public tk2dBaseSprite GetBoundingSprite()
	{
		return BoundingSprite;
	}
	
	public Vector3 GetTargetPosition()
	{
		return transform.position;
	}
	
	public virtual Vector3 GetArrowOffset()
	{
		return Vector3.zero;
	}
}
