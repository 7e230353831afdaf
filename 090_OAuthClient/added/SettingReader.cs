using System;
using System.Globalization;

namespace OAuthClient
{
	/// <summary>
	/// A configuration setting given to a component as text: "Name" or "Name[index]" asks for its value, and
	/// "Name=value" or "Name[index]=value" sets it. The components test the name (a, Is, NameIs), whether it is a
	/// query (P, IsGet, IsQuery), and read the value as text, number or flag and the text between the brackets.
	/// </summary>
	internal sealed class SettingReader
	{
		private readonly string name;
		private readonly string index;
		private readonly string value;

		public SettingReader(string setting)
		{
			string text = setting ?? "";
			int equals = text.IndexOf('=');
			string left = equals < 0 ? text : text.Substring(0, equals);
			this.value = equals < 0 ? null : text.Substring(equals + 1);
			int open = left.IndexOf('[');
			int close = left.LastIndexOf(']');
			if (open >= 0 && close > open)
			{
				this.index = left.Substring(open + 1, close - open - 1).Trim();
				left = left.Substring(0, open);
			}
			this.name = left.Trim();
		}

		/// <summary>True when the setting has the name (without regard to case).</summary>
		public bool a(string settingName) { return string.Equals(this.name, settingName, StringComparison.OrdinalIgnoreCase); }
		public bool Is(string settingName) { return this.a(settingName); }
		public bool NameIs(string settingName) { return this.a(settingName); }

		/// <summary>True when the setting asks for the value (no "=").</summary>
		public bool P() { return this.value == null; }
		public bool IsGet() { return this.P(); }
		public bool IsQuery() { return this.P(); }

		/// <summary>The value as given (empty for a query).</summary>
		public string H() { return this.value ?? ""; }
		public string x() { return this.H(); }
		public string Value() { return this.H(); }
		public string GetValue() { return this.H(); }
		public string GetString() { return this.H(); }

		/// <summary>The value as a number; a value that is no number is an error.</summary>
		public int E() { return (int)this.g(); }
		public int GetInt() { return this.E(); }

		public long g()
		{
			long number;
			if (!long.TryParse(this.H().Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
			{
				throw new MelmeTro.MIRORELException("", "The value of the setting " + this.name + " is not a number: '" + this.H() + "'.");
			}
			return number;
		}

		/// <summary>The value as a flag: true, yes, on or 1 (without regard to case).</summary>
		public bool l()
		{
			string text = this.H().Trim();
			return text.Equals("true", StringComparison.OrdinalIgnoreCase) || text.Equals("yes", StringComparison.OrdinalIgnoreCase) || text.Equals("on", StringComparison.OrdinalIgnoreCase) || text.Equals("1");
		}
		public bool GetBool() { return this.l(); }

		/// <summary>The number between the brackets, -1 without one.</summary>
		public int r()
		{
			int number;
			return this.index != null && int.TryParse(this.index, NumberStyles.Integer, CultureInfo.InvariantCulture, out number) ? number : -1;
		}
		public int GetIndex() { return this.r(); }

		/// <summary>The text between the brackets (a connection id), null without one.</summary>
		public string ConnectionId() { return this.index; }
	}
}
