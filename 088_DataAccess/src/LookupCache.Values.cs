/*
 * Looks up string values in named sections held in a shared static map. Section names and value
 * keys are upper-cased before each lookup.
 */
namespace DataAccess
{

internal partial class LookupCache
{

	private static KeyValueMap<string, KeyValueMap<string, string>> sections;
	private KeyValueMap<string, string> values;

	public string GetValue(string a)
	{
		string b = null;
		if (string.IsNullOrEmpty(a))
		{
			return b;
		}
		string d = a.ToUpper();
		if (values != null && values.ContainsKey(d))
		{
			b = values.Get(d);
		}
		return b;
	}

	public bool HasValue(string a)
	{
		return GetValue(a) != null;
	}

	public string[] GetKeys()
	{
		// When the section was not found, values is null and this throws NullReferenceException.
		DictionaryEnumerator a = values.GetCursor();
		string[] b = new string[values.GetCount()];
		int d = 0;
		while (a.HasValue())
		{
			b[d++] = (string)a.GetValue();
		}
		return b;
	}


	public static LookupCache GetAnalyticsSection()
	{
		return GetSection("GoogleAnalytics");
	}

	public static bool ContainsSection(string a)
	{
		string b = a.ToUpper();
		return sections.ContainsKey(b);
	}

	public static LookupCache GetSection(string a)
	{
		string b = a.ToUpper();
		// A missing section still yields an instance, and every lookup on it returns null.
		LookupCache d = new LookupCache();
		if (sections.ContainsKey(b))
		{
			d.values = sections.Get(b);
		}
		return d;
	}
}

}
