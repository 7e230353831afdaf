// A copy of ValueParser as it stands in src/DataAccess.5.cs (out with the knot), for the file operations in the build
// (WriteFileAction, FileCreateOperation); a copy to delete when DataAccess.5.cs builds, as added/ProviderException.cs.
using System;

namespace DataAccess
{
internal class ValueParser {
	public static int ParseInt(string s) {
		if (s == null)
			return 0;
		try {
			return  int.Parse (s.Trim());
		} catch (Exception) {
			throw new ProviderException("mirorel:StrFormat", "Error parsing integer value [" + s + "]");
		}
	}

	public static bool ParseBool(string s) {
		if (s == null)
			return false;
		s = s.Trim();
		if (s.Equals("1") || s.ToLower().Equals("yes") || s.ToLower().Equals("true"))
			return true;
		if (s.Equals("0") || s.ToLower().Equals("no") || s.ToLower().Equals("false"))
			return false;
		throw new ProviderException("mirorel:StrFormat", "Error parsing boolean value [" + s + "]");
	}
}
}
