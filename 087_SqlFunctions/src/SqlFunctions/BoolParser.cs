namespace SqlFunctions
{
	/// <summary>The parsing of a setting's text, as the Google Analytics driver's twin (088's ValueParser) does it: n an
	/// integer (0 for none), m a boolean (1/yes/true, 0/no/false, without case); any other text is refused.</summary>
	internal class BoolParser
	{
		public static int n(string s)
		{
			if (s == null)
			{
				return 0;
			}
			try
			{
				return int.Parse(s.Trim());
			}
			catch (System.Exception)
			{
				throw new ProviderException("mirorel:StrFormat", "Error parsing integer value [" + s + "]");
			}
		}

		public static bool m(string s)
		{
			if (s == null)
			{
				return false;
			}
			s = s.Trim();
			if (s.Equals("1") || s.ToLower().Equals("yes") || s.ToLower().Equals("true"))
			{
				return true;
			}
			if (s.Equals("0") || s.ToLower().Equals("no") || s.ToLower().Equals("false"))
			{
				return false;
			}
			throw new ProviderException("mirorel:StrFormat", "Error parsing boolean value [" + s + "]");
		}
	}
}
