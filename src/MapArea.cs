/*
 * Holds per-area minimap offset, colour, depth, foreground layer and music, with the name
 * localized on request.
 */
using UnityEngine;

public class MapArea : MonoBehaviour
{
    public Vector2 MinimapOffset;
    public string Name;
    public Color MinimapColor;

    public float ZOffset;
    public int ForegroundLayer = 3;

    public AudioClip BGM;

    public string GetName()
    {
        return Utils.LocalizeString(Name);
    }
}
