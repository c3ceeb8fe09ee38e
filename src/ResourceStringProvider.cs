/// <summary>
/// Fronts the string table the code hides from a reader. The table is not decoded here: each id
/// answers with itself in decimal, so the same id always meets the same name.
/// </summary>
public static class ResourceStringProvider
{
	public static string LookupString(int id)
	{
		return id.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}
}
