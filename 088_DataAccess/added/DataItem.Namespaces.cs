using System.Collections;

namespace DataAccess
{
	// The item's namespace declarations (a prefix and its URI) and a value set by attribute index and position, as
	// MirorelItemView, SetElement2 and ScriptElement call them; like 087's AttributeItem (GetNamespaceUri, AddNamespace,
	// SetValueByIndexAt), the readable twin of this item.
	internal partial class DataItem
	{
		private Hashtable namespaces;

		/// <summary>The URI declared for the prefix, or null (none declared, or a prefix not made of letters and digits).</summary>
		public string Xtc(string prefix)
		{
			string key = ToPrefixKey(prefix);
			return key == null || namespaces == null ? null : (string)namespaces[key];
		}

		/// <summary>Declares the prefix (in lower case) for the URI; a blank prefix or URI, or a prefix not made of letters and digits, is ignored.</summary>
		public void jt(string prefix, string uri)
		{
			if (StringUtil.IsNullOrEmpty(prefix) || StringUtil.IsNullOrEmpty(uri) || prefix.Trim().Length == 0 || uri.Trim().Length == 0)
				return;
			string key = ToPrefixKey(prefix);
			if (key == null)
				return;
			if (namespaces == null)
				namespaces = new Hashtable();
			namespaces[key] = uri;
		}

		/// <summary>Sets the value at a position (from 0) of the attribute at the index.</summary>
		public void rm(int index, string value, int valueIndex) { item.AppendValue(value, index, valueIndex); }

		/// <summary>The prefix in lower case, or null when it holds a character other than an ASCII letter or digit (087's MirorelUtils.ToSafeLowerName).</summary>
		private static string ToPrefixKey(string prefix)
		{
			if (prefix == null)
				return null;
			char[] key = new char[prefix.Length];
			for (int i = 0; i < prefix.Length; i++)
			{
				char c = prefix[i];
				if (c >= 'A' && c <= 'Z')
					key[i] = (char)(c + 32);
				else if ((c >= 'a' && c <= 'z') || (c >= '0' && c <= '9'))
					key[i] = c;
				else
					return null;
			}
			return new string(key);
		}
	}
}
