using System;

/// <summary>
/// One localized text: the key is the untranslated text, with one translation per language.
/// </summary>
[Serializable]
public class LocaDataEntry
{
	public string Key;
	public string En;
	public string De;
	public string Fr;
	public string Es;
	public string It;
	public string Ru;
	public string Cht;

	/// <summary>
	/// Returns an empty string when the language has no translation.
	/// </summary>
	public string GetStringByLanguage(ELanguage language)
	{
		string text = null;
		switch (language)
		{
			case ELanguage.En: text = En; break;
			case ELanguage.De: text = De; break;
			case ELanguage.Fr: text = Fr; break;
			case ELanguage.Es: text = Es; break;
			case ELanguage.It: text = It; break;
			case ELanguage.Ru: text = Ru; break;
			case ELanguage.Cht: text = Cht; break;
		}
		return text ?? string.Empty;
	}
}
