/*
 * Replaces the text of a sibling tk2dTextMesh with its localized form. The first non-empty text it
 * reads is kept as the key, so later Localize calls translate from that source and not from an
 * earlier translation.
 */
using UnityEngine;
using tk2dRuntime.TileMap;

public class Localizer : MonoBehaviour {

    public int MaxChars;
    protected string originalString = string.Empty;

	// Use this for initialization
	void Start () {
        // With no GameController the text is left untouched until Localize is called directly.
        if (GameController.Instance == null)
        {
            return;
        }

        Localize();
	}

    private void Init()
    {
        // While the captured text is still empty, it is re-read on every call.
        if (originalString == string.Empty)
        {
            tk2dTextMesh text = GetComponent<tk2dTextMesh>();

            if (text != null)
            {
                originalString = text.text;
            }
            
        }
    }

    public void Localize()
    {
        Init();
        tk2dTextMesh text = GetComponent<tk2dTextMesh>();

        if (text != null)
        {
            text.text = Utils.LocalizeString(originalString);
        }
        else
        {
            Debug.LogWarning("Localizer without tk2dTextMesh! " + name);
        }
    }
}
