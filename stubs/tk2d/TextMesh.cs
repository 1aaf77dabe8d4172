// Stand-in for 2D Toolkit's text (tk2dTextMesh, tk2dFontData). The text mesh is the screen: when its text changes while it is shown
// (enabled, its object active in the hierarchy) it prints the text as one console line, and it prints its text when it is shown;
// a frame draws it once, after the frame's updates, so what a frame hides again before it is drawn is not printed.
// Sizes are estimated from the font's fixed character advance and line height; inline colour codes (^CRRGGBBAA) take no room.
using System;
using UnityEngine;

// A font as data (an asset): every character advances charWidth, every line takes lineHeight.
public class tk2dFontData : ScriptableObject
{
	public float lineHeight = 12f;
	public float charWidth = 6f;
}

public class tk2dTextMesh : MonoBehaviour
{
	[SerializeField] string _text = string.Empty;
	[SerializeField] Color _color = Color.white;
	[SerializeField] TextAnchor _anchor = TextAnchor.LowerLeft;
	[SerializeField] tk2dFontData _font;
	[SerializeField] float lineSpacing;
	// Between OnEnable and OnDisable: while a scene is still being built, its objects are not shown yet.
	[NonSerialized] bool shown;

	public string text
	{
		get { return _text; }
		set
		{
			if (value == null) value = string.Empty;
			if (_text == value) return;
			_text = value;
			if (shown && gameObject.activeInHierarchy) changed.Add(this);
		}
	}

	void OnEnable()
	{
		shown = true;
		if (!string.IsNullOrEmpty(_text)) changed.Add(this);
	}

	static readonly System.Collections.Generic.List<tk2dTextMesh> changed = new System.Collections.Generic.List<tk2dTextMesh>();

	// Drawing the frame: each text that changed or came into view during the frame and is still shown is printed once.
	internal static void Render()
	{
		System.Collections.Generic.HashSet<tk2dTextMesh> done = new System.Collections.Generic.HashSet<tk2dTextMesh>();
		foreach (tk2dTextMesh mesh in changed)
			if (mesh != null && done.Add(mesh) && mesh.shown && mesh.gameObject.activeInHierarchy && mesh._text.Length > 0) mesh.Print();
		changed.Clear();
	}

	void Print()
	{
		Console.WriteLine(AsShown(_text));
	}

	// The screen shows a text with its colour codes applied, so the printed line leaves them out.
	public static string AsShown(string text)
	{
		return System.Text.RegularExpressions.Regex.Replace(text, "\\^C[0-9A-Fa-f]{8}", "").Replace("^^", "^");
	}

	void OnDisable()
	{
		shown = false;
	}

	public Color color
	{
		get { return _color; }
		set { _color = value; }
	}

	public TextAnchor anchor
	{
		get { return _anchor; }
		set { _anchor = value; }
	}

	public tk2dFontData font
	{
		get { return _font; }
		set { _font = value; }
	}

	// Extra room between lines (negative brings them closer).
	public float LineSpacing
	{
		get { return lineSpacing; }
		set { lineSpacing = value; }
	}

	float CharWidth { get { return _font != null ? _font.charWidth : 6f; } }

	float LineHeight { get { return _font != null ? _font.lineHeight : 12f; } }

	// The text as the mesh lays it out (no wrapping: the text breaks where its line breaks are).
	public string FormatText(string source)
	{
		return source ?? string.Empty;
	}

	// Local bounds the string would take in this mesh (font, line spacing and anchor as set).
	public Bounds GetEstimatedMeshBoundsForString(string str)
	{
		string[] lines = FormatText(str).Split('\n');
		int longest = 0;
		foreach (string line in lines) longest = Math.Max(longest, VisibleLength(line));
		float w = longest * CharWidth;
		float h = lines.Length * LineHeight + (lines.Length - 1) * lineSpacing;
		if (h < 0f) h = 0f;
		int column = (int)_anchor % 3, row = (int)_anchor / 3;
		float x = column == 0 ? w / 2f : column == 1 ? 0f : -w / 2f;
		float y = row == 0 ? -h / 2f : row == 1 ? 0f : h / 2f;
		return new Bounds(new Vector3(x, y, 0f), new Vector3(w, h, 0f));
	}

	// Characters that take room: inline colour codes ^CRRGGBBAA don't, and neither do line breaks.
	static int VisibleLength(string s)
	{
		int count = 0;
		for (int i = 0; i < s.Length; i++)
		{
			if (s[i] == '^' && i + 1 < s.Length && s[i + 1] == 'C' && i + 9 < s.Length) { i += 9; continue; }
			if (s[i] == '\r') continue;
			count++;
		}
		return count;
	}
}
