/// <summary>
/// Anything a MenuList entry can show: a name, an icon sprite name, and the small texts beside them.
/// </summary>
public interface IMenuListDisplayable
{
	string GetName();

	string GetIcon();

	string GetInfoText();

	string GetIconInfo();
}
