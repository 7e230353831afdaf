namespace DataAccess
{
	/// <summary>
	/// An attribute name of an item as the script code writes it, "namespace:name#index": x the namespace
	/// (null when there is none; a colon after an '@' belongs to the name), K the name, H whether the name is
	/// a wildcard pattern, X whether an index follows '#', o the index (from 1; -1 when '#' has no number,
	/// which asks for the value count), u what follows the index digits (null when nothing does) and D the
	/// name without the index.
	/// </summary>
	internal sealed class AttributeFilter
	{
		public string x;
		public string K;
		public bool H;
		public bool X;
		public int o;
		public string u;
		public string D;
	}

	/// <summary>The helpers of attribute names that the items call (AttributeKeys is partial for the others).</summary>
	internal static partial class AttributeKeys
	{
		/// <summary>The attribute names of an item's name map, one after the other.</summary>
		public static DictionaryEnumerator @or(ColumnIndex names)
		{
			return names.GetCursor();
		}

		/// <summary>The name as a case-insensitive item keeps it: lower case.</summary>
		public static string b(string name)
		{
			return StringUtil.aw(name);
		}

		/// <summary>Whether an attribute name matches the pattern of '*' and '?' (AttributeAdapter lists the names so; case is ignored, as item names are).</summary>
		public static bool Cm(string name, string pattern)
		{
			return StringUtil.WildcardMatch(pattern, name, true);
		}

		/// <summary>Whether a text is null or empty.</summary>
		public static bool o(string text)
		{
			return StringUtil.IsNullOrEmpty(text);
		}

		/// <summary>The parts of an attribute name; null when the name is empty or has no name before '#'.</summary>
		public static AttributeFilter oY(string attribute)
		{
			if (string.IsNullOrEmpty(attribute))
				return null;
			AttributeFilter spec = new AttributeFilter();
			string name = attribute;
			int hash = name.IndexOf('#');
			if (hash >= 0)
			{
				spec.X = true;
				string index = name.Substring(hash + 1);
				int digits = 0;
				while (digits < index.Length && char.IsDigit(index[digits]))
					digits++;
				spec.o = digits == 0 ? -1 : int.Parse(index.Substring(0, digits));
				spec.u = digits < index.Length ? index.Substring(digits) : null;
				name = name.Substring(0, hash);
			}
			spec.D = name;
			int colon = name.IndexOf(':');
			int at = name.IndexOf('@');
			if (colon >= 0 && !(at >= 0 && colon > at))
			{
				spec.x = name.Substring(0, colon);
				name = name.Substring(colon + 1);
			}
			if (name.Length == 0)
				return null;
			spec.K = name;
			spec.H = name.IndexOf('*') >= 0 || name.IndexOf('?') >= 0;
			return spec;
		}
	}
}
