/*
 * Switches a sibling tk2dTextMesh between the small and normal fonts from Prefabs. The small font
 * is used when the current text's estimated width exceeds CurrentMaxWidth, and the normal font
 * otherwise. The check reruns only when the text or CurrentMaxWidth has changed since the last
 * check.
 */
using UnityEngine;

public class TextFontAdjuster : MonoBehaviour {

    public int MaxWidth;
    public int OriginalMaxWidth { get; set; }
    public int CurrentMaxWidth { get; set; }

    private tk2dTextMesh text;

    private string lastCheckedString = string.Empty;

    private int lastCheckedMaxWidth;

    void Awake()
    {
        // Both widths start from the inspector's MaxWidth; only CurrentMaxWidth is read by the
        // check.
        OriginalMaxWidth = MaxWidth;
        CurrentMaxWidth = MaxWidth;
        text = GetComponent<tk2dTextMesh>();
    }

    void Update()
    {
        UpdateFont();
    }

    public void UpdateFont()
    {
        if (lastCheckedString != text.text || lastCheckedMaxWidth != CurrentMaxWidth)
        {
            // Example: CurrentMaxWidth 100 and an estimated width of 120 select the small font,
            // while 100 exactly keeps the normal one.
            if (text.GetEstimatedMeshBoundsForString(text.text).size.x > CurrentMaxWidth)
            {
                if (text.font != Prefabs.Instance.SmallFont)
                {
                    text.font = Prefabs.Instance.SmallFont;
                }
            }
            else
            {
                if (text.font != Prefabs.Instance.NormalFont)
                {
                    text.font = Prefabs.Instance.NormalFont;
                }
            }

            lastCheckedString = text.text;
            lastCheckedMaxWidth = CurrentMaxWidth;
        }
    }
}
