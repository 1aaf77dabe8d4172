/*
 * Holds a monster's bio and history text and the corner where its stats are anchored.
 */
using UnityEngine;

public class MonsterLore : MonoBehaviour
{
    [TextArea(3, 30)]
    public string Bio;
    [TextArea(3, 30)]
    public string History;

    public EMonsterStatsAnchor StatOrientation;

    public enum EMonsterStatsAnchor
    {
        BottomLeft,
        BottomRight,
        TopLeft,
        TopRight
    }
}
