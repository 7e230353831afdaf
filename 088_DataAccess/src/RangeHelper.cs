namespace DataAccess
{
	/// <summary>
	/// SegmentDefinition.GetExpandedElementNames and SegmentUsage.AppendElements (the callers settle it): a name that is a range
	/// of element names, "first-last" with one prefix and numbered ends ("N101-N104"), and its members in order, each number
	/// written as wide as the first one's.
	/// </summary>
	internal static class RangeHelper
	{
		public static bool a(string name)
		{
			string prefix;
			int first, last, width;
			return Split(name, out prefix, out first, out last, out width);
		}

		public static void a(string name, ObjectList3 target)
		{
			string prefix;
			int first, last, width;
			if (!Split(name, out prefix, out first, out last, out width))
			{
				target.Add(name);
				return;
			}
			for (int k = first; k <= last; k++)
			{
				target.Add(prefix + k.ToString(System.Globalization.CultureInfo.InvariantCulture).PadLeft(width, '0'));
			}
		}

		private static bool Split(string name, out string prefix, out int first, out int last, out int width)
		{
			prefix = "";
			first = last = width = 0;
			int dash = name == null ? -1 : name.IndexOf('-');
			if (dash <= 0 || dash != name.LastIndexOf('-'))
			{
				return false;
			}
			string from = name.Substring(0, dash), to = name.Substring(dash + 1);
			int digits = from.Length;
			while (digits > 0 && char.IsDigit(from[digits - 1]))
			{
				digits--;
			}
			if (digits == from.Length || !to.StartsWith(from.Substring(0, digits), System.StringComparison.Ordinal))
			{
				return false;
			}
			prefix = from.Substring(0, digits);
			width = from.Length - digits;
			return int.TryParse(from.Substring(digits), out first) && int.TryParse(to.Substring(digits), out last) && to.Length > digits && first <= last;
		}
	}
}
