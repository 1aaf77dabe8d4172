/*
 * Stands in for a group of monsters as one selectable target: SetupProxy centers it on their
 * average position and stretches its sliced sprite over all their sprite bounds, and GetTargets
 * returns that same list.
 */
using System.Collections.Generic;
using UnityEngine;

public class AllSelectionProxy : MonoBehaviour, ISelectionViewSelectable {
    public tk2dSlicedSprite Sprite;

    protected List<Monster> targets;

    public tk2dBaseSprite GetBoundingSprite() { return Sprite; }

    public Vector3 GetTargetPosition() { return transform.position; }

    public virtual Vector3 GetArrowOffset() { return Vector3.zero; }

    public void SetupProxy(List<Monster> monsters) {
        targets = monsters;
        Vector3 center = Vector3.zero;
        Vector2 min = new Vector2(float.MaxValue, float.MaxValue);
        Vector2 max = new Vector2(float.MinValue, float.MinValue);
        foreach (Monster monster in monsters) {
            center += monster.transform.position;
            Vector3 monsterMin = monster.transform.position + monster.GetBoundingSprite().GetUntrimmedBounds().min;
            Vector3 monsterMax = monster.transform.position + monster.GetBoundingSprite().GetUntrimmedBounds().max;
            min.x = Mathf.Min(min.x, monsterMin.x);
            min.y = Mathf.Min(min.y, monsterMin.y);
            max.x = Mathf.Max(max.x, monsterMax.x);
            max.y = Mathf.Max(max.y, monsterMax.y);
        }
        // Needs at least one monster, since the sum is divided by the count. Example: monsters at
        // x 0 and 10 with bounds -2..2 give center x 5 and a span of -2..12, so the width is 14
        // plus 4 padding, which is 18.
        transform.position = center / monsters.Count;
        Sprite.dimensions = max - min + new Vector2(4, 6);
    }

    public List<Monster> GetTargets() { return targets; }
}
