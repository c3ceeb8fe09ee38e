/// <summary>
/// Looks up text by key with a default value; the Try form also reports whether the lookup
/// succeeded.
/// </summary>
public interface ILocalizer
{
	string Localize(string key, string defaultValue);

	bool TryLocalize(string key, string defaultValue, out string value);
}
