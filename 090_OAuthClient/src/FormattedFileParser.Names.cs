using System;

namespace OAuthClient
{
	/// <summary>The readable names that JsonBodyEditor uses for the JSON document's members, one line each.</summary>
	internal partial class FormattedFileParser
	{
		public void SetOption(string setting) { this.B(setting); }

		public void Load(string text) { this.E(text); }

		public int GetNodeType() { return this.g(); }

		public int GetChildCount() { return this.S(); }

		/// <summary>The name of the selected node's child at the index (from 0): a member's name, an item's "[n]".</summary>
		public string GetChildName(int index)
		{
			string path = this.W(index);
			return path.Substring(path.LastIndexOf('/') + 1);
		}

		/// <summary>The selected node as JSON text.</summary>
		public string GetRawValue() { return this.dp(); }
	}

	/// <summary>JsonBodyEditor's list and element-name helpers.</summary>
	public static partial class StringUtil2
	{
		/// <summary>Whether a comma-separated list holds an item, without regard to case.</summary>
		public static bool ListContains(string list, string item) { return ListContains(list, item, true); }

		/// <summary>Whether a comma-separated list holds an item (its entries trimmed), with or without regard to case.</summary>
		public static bool ListContains(string list, string item, bool ignoreCase)
		{
			if (list == null || item == null)
			{
				return false;
			}
			foreach (string entry in list.Split(','))
			{
				if (string.Equals(entry.Trim(), item, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>A column name as an element name (Ed's rule).</summary>
		public static string ToElementName(string name) { return Ed(name); }
	}
}
