/*
 * Shortens the text of a sibling tk2dTextMesh whose estimated width exceeds LengthPixels, cutting
 * one character at a time and then appending two dots.
 */
using UnityEngine;

public class TextLengthLimiter : MonoBehaviour {
    
    public int LengthPixels = 100;
    protected string lastCheckedString;
    void Update () {
        tk2dTextMesh text = GetComponent<tk2dTextMesh>();
        if (text != null)
        {
            if (lastCheckedString != text.text)
            {
                string textString = text.text;

                Bounds bounds = text.GetEstimatedMeshBoundsForString(textString);
                if (bounds.size.x > LengthPixels)
                {
                    // Trimming continues until the text fits within 8 units below the limit,
                    // leaving room for the dots.
                    while (bounds.size.x > LengthPixels - 8)
                    {
                        textString = textString.Substring(0, textString.Length - 1);
                        bounds = text.GetEstimatedMeshBoundsForString(textString);
                    }
                    text.text = textString + "..";
                }

                // The stored value is the shortened text, so the next frame does not shorten it
                // again.
                lastCheckedString = text.text;
            }
        }
    }
}
