/*
 * Keeps a skill's name and icon for menu lists; the name is localized when read, and the other
 * texts default to empty.
 */
using UnityEngine;

/// <summary>
/// Base of active skills (BaseAction) and passive skills (PassiveSkill).
/// </summary>
public class BaseSkill : Referenceable, IMenuListDisplayable
{
	public string Name = string.Empty;

	public string Icon = string.Empty;

	public virtual string GetName()
	{
		return Utils.LocalizeString(Name);
	}

	/// <summary>
	/// Calls the virtual GetName, so a subclass overriding GetName changes the full name too.
	/// </summary>
	public virtual string GetFullName()
	{
		return GetName();
	}

	public virtual string GetIcon()
	{
		return Icon;
	}

	public virtual string GetIconInfo()
	{
		return string.Empty;
	}

	public virtual string GetInfoText()
	{
		return string.Empty;
	}

	public virtual string GetTooltip(Monster monster)
	{
		return string.Empty;
	}
}
