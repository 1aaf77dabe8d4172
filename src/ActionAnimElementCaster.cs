/*
 * Places anim elements relative to the caster's sprite bounds instead of the target, sets the
 * caster as each element's Target, and can tilt each element toward the target.
 */
using UnityEngine;

/// <summary>
/// Special case of <see cref="ActionAnimElement"/> that uses the caster as reference point. Has rotation based on angle between positions.
/// </summary>
public class ActionAnimElementCaster : ActionAnimElement
{
    public bool RotateTowardsEnemy;

    protected override Vector3 GetTargetPosition(Monster monster)
    {
        // The point lies on the edge of the caster's untrimmed sprite bounds that Orientation
        // picks, with x mirrored by the caster's Direction. The monster argument is ignored.
        Bounds casterBounds = action.Caster.Sprite.GetUntrimmedBounds();
        Vector3 casterDim = casterBounds.extents;

        Vector2 orientation = GameDefines.OrientationToVector(Orientation);
        orientation.x *= action.Caster.Direction;

        return action.Caster.transform.position + new Vector3(casterDim.x * orientation.x, casterDim.y * orientation.y, 0);
    }

    protected override void PlayAnimElement(Monster monster)
    {
        base.PlayAnimElement(monster);

        // target the caster
        GOs[GOs.Count - 1].GetComponent<AnimElement>().Target = action.Caster;

        // rotate
        if (RotateTowardsEnemy)
        {
            AnimElement animElement = GOs[GOs.Count - 1].GetComponent<AnimElement>();
            Vector3 start = GetTargetPosition(monster);
            Vector3 end = base.GetTargetPosition(action.Target as Monster);

            // The tilt is one third of the angle between the two positions taken as vectors from
            // the world origin. Its sign comes from the caster Direction and from whether the
            // target lies above or below, so a 30 degree angle gives 10 degrees.
            float rotation = Vector3.Angle(start, end) * action.Caster.Direction / 3;
            animElement.transform.Rotate(new Vector3(0, 0, rotation * Mathf.Sign(end.y - start.y)));
        }
    }
}
