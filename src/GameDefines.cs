using UnityEngine;

/// <summary>
/// Shared colours, text colour codes and text helpers. Sprites are tinted with Gray for their
/// normal look, White brightens them. Colour codes are the text mesh's inline form "^C" followed
/// by the colour as RRGGBBAA; the FormatTextAs helpers colour a text and switch back to normal.
/// </summary>
public static class GameDefines
{
	public static readonly Color Gray = new Color(0.5f, 0.5f, 0.5f, 1f);
	public static readonly Color GrayZeroA = new Color(0.5f, 0.5f, 0.5f, 0f);
	public static readonly Color White = new Color(1f, 1f, 1f, 1f);
	public static readonly Color WhiteZeroA = new Color(1f, 1f, 1f, 0f);
	public static readonly Color Black = new Color(0f, 0f, 0f, 1f);
	public static readonly Color BlackZeroA = new Color(0f, 0f, 0f, 0f);

	public static readonly Color ColorBonusStats = new Color(0.35f, 0.8f, 0.35f, 1f);
	public static readonly Color ColorDarkShift = new Color(0.6f, 0.35f, 0.85f, 1f);
	public static readonly Color ColorLightShift = new Color(1f, 0.9f, 0.45f, 1f);

	// The learned skill colour pulses between these two.
	public static readonly Color ColorLearnedSkill = new Color(0.85f, 0.65f, 0.2f, 1f);
	public static readonly Color ColorLearnedSkillPulse = new Color(1f, 0.9f, 0.5f, 1f);

	public const string ColorCodeNormal = "^CFFFFFFFF";
	public const string ColorCodeTextHighlight = "^CFFD75AFF";
	public const string ColorCodeInfo = "^CFFD75AFF";
	public const string ColorCodeGold = "^CFFC832FF";
	public const string ColorCodeGray = "^C969696FF";
	public const string ColorCodeGreen = "^C64DC64FF";
	public const string ColorCodeRed = "^CF05050FF";
	public const string ColorCodeMana = "^C50A0FFFF";
	public const string ColorCodeAura = "^C78DCDCFF";

	/// <summary>
	/// Monster difficulty ratings go from 1 to this value.
	/// </summary>
	public const int DifficultyRatingCount = 3;

	public static Color ColorAlpha(Color color, float alpha)
	{
		color.a = alpha;
		return color;
	}

	public static Color GrayAlpha(float alpha)
	{
		return ColorAlpha(Gray, alpha);
	}

	public static Color BlackAlpha(float alpha)
	{
		return ColorAlpha(Black, alpha);
	}

	public static Color GetLearnedSkillColor()
	{
		return Color.Lerp(ColorLearnedSkill, ColorLearnedSkillPulse, (Mathf.Sin(Time.time * 4f) + 1f) / 2f);
	}

	/// <summary>
	/// The colour code of a colour, e.g. "^CFF0000FF" for red.
	/// </summary>
	public static string RGBToHex(Color color)
	{
		return "^C" + ToHexByte(color.r) + ToHexByte(color.g) + ToHexByte(color.b) + ToHexByte(color.a);
	}

	private static string ToHexByte(float value)
	{
		return Mathf.RoundToInt(Mathf.Clamp01(value) * 255f).ToString("X2");
	}

	public static string FormatTextAsInfo(this string text)
	{
		return ColorCodeInfo + text + ColorCodeNormal;
	}

	public static string FormatTextAsGold(this string text)
	{
		return ColorCodeGold + text + ColorCodeNormal;
	}

	public static string FormatTextAsGray(this string text)
	{
		return ColorCodeGray + text + ColorCodeNormal;
	}

	public static string FormatTextAsGreen(this string text)
	{
		return ColorCodeGreen + text + ColorCodeNormal;
	}

	public static string FormatTextAsRed(this string text)
	{
		return ColorCodeRed + text + ColorCodeNormal;
	}

	public static string FormatTextAsMana(this string text)
	{
		return ColorCodeMana + text + ColorCodeNormal;
	}

	/// <summary>
	/// Text in braces is highlighted: "{3} stacks" shows the 3 in the highlight colour.
	/// </summary>
	public static string ReplaceTextHighlights(string text)
	{
		return text.Replace("{", ColorCodeTextHighlight).Replace("}", ColorCodeNormal);
	}

	public static string GetElementAsString(EElement element)
	{
		if (element == EElement.Pyhsical)
		{
			return Utils.LOCA("Physical", ELoca.UI);
		}
		return Utils.LOCA(element.ToString(), ELoca.UI);
	}

	public static string GetElementIconString(EElement element)
	{
		if (element == EElement.Pyhsical)
		{
			return "ElementPhysical";
		}
		return "Element" + element.ToString();
	}

	/// <summary>
	/// The anchor of an orientation on a sprite, from -1 to 1 on each axis. Front is the side the
	/// monster faces, so x is +1 for front before the caller mirrors it by the facing.
	/// </summary>
	public static Vector2 OrientationToVector(EOrientation orientation)
	{
		switch (orientation)
		{
			case EOrientation.Top:
				return new Vector2(0, 1);
			case EOrientation.Bottom:
				return new Vector2(0, -1);
			case EOrientation.Front:
				return new Vector2(1, 0);
			case EOrientation.Back:
				return new Vector2(-1, 0);
			case EOrientation.TopFront:
				return new Vector2(1, 1);
			case EOrientation.TopBack:
				return new Vector2(-1, 1);
			case EOrientation.BottomFront:
				return new Vector2(1, -1);
			case EOrientation.BottomBack:
				return new Vector2(-1, -1);
		}
		return Vector2.zero;
	}
}
