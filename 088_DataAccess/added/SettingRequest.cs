using System;
using System.Globalization;

namespace DataAccess
{
	/// <summary>
	/// A configuration setting of a component, as the text "Name", "Name[arg]", "Name=value" or "Name[arg]=value":
	/// without "=" it asks for the setting's value (S()), with it it sets the value. The name is matched ignoring
	/// case (a() and its other names), the bracketed argument (Y(), GetIndex()) names a connection, channel or index.
	/// </summary>
	internal sealed partial class SettingRequest
	{
		private readonly string name;
		private readonly string argument;
		private readonly string value;

		/// <summary>The component wrappers hand a setting's text (QueryValue) to the component's setting handler as it is.</summary>
		public static implicit operator SettingRequest(string text) { return new SettingRequest(text); }

		public SettingRequest(string text)
		{
			text = text ?? "";
			int eq = text.IndexOf('=');
			string left = eq < 0 ? text : text.Substring(0, eq);
			value = eq < 0 ? null : text.Substring(eq + 1);
			int open = left.IndexOf('[');
			int close = left.LastIndexOf(']');
			if (open >= 0 && close > open)
			{
				argument = left.Substring(open + 1, close - open - 1);
				left = left.Substring(0, open);
			}
			else
			{
				argument = "";
			}
			name = left.Trim();
		}

		/// <summary>Whether the setting has this name (ignoring case).</summary>
		public bool a(string n) { return string.Equals(name, n, StringComparison.OrdinalIgnoreCase); }
		public bool Matches(string n) { return a(n); }
		public bool Is(string n) { return a(n); }
		public bool IsOption(string n) { return a(n); }
		public bool IsNamed(string n) { return a(n); }
		public bool IsName(string n) { return a(n); }
		public bool D(string n) { return a(n); }

		/// <summary>The setting's name.</summary>
		public string D() { return name; }

		/// <summary>Whether the value is asked for (no "=" in the text).</summary>
		public bool S() { return value == null; }
		public bool IsGet() { return S(); }
		public bool IsQuery() { return S(); }

		/// <summary>The text between the brackets ("" when there are none).</summary>
		public string Y() { return argument; }

		/// <summary>The bracketed argument as an index (-1 when there is none).</summary>
		public int GetIndex()
		{
			int i;
			return int.TryParse(argument.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out i) ? i : -1;
		}
		public int Index() { return GetIndex(); }
		public int a() { return GetIndex(); }

		/// <summary>The value given after "=" ("" when none).</summary>
		public string p() { return value ?? ""; }
		public string T() { return p(); }
		public string GetValue() { return p(); }
		public string GetString() { return p(); }
		public string GetText() { return p(); }
		public string StringValue() { return p(); }
		public string GetRawValue() { return p(); }
		public string GetRaw() { return p(); }
		public string GetRawString() { return p(); }

		/// <summary>The value as a boolean: "true", "yes", "on" or a non-zero number.</summary>
		public bool b()
		{
			string v = p().Trim();
			long n;
			if (long.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out n))
			{
				return n != 0;
			}
			return v.Equals("true", StringComparison.OrdinalIgnoreCase) || v.Equals("yes", StringComparison.OrdinalIgnoreCase) || v.Equals("on", StringComparison.OrdinalIgnoreCase);
		}
		public bool GetBool() { return b(); }
		public bool GetBoolean() { return b(); }
		public bool BoolValue() { return b(); }

		/// <summary>The value as an integer; FormatException when it is none.</summary>
		public int J() { return int.Parse(p().Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture); }
		public int GetInt() { return J(); }
		public int GetIntValue() { return J(); }
		public int GetInt32() { return J(); }
		public int IntValue() { return J(); }

		public long R() { return long.Parse(p().Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture); }
		public long GetLong() { return R(); }
		public bool containsKey(string n) { return a(n); }
		public bool fetchValue() { return S(); }
		public int fetchInt() { return J(); }

		public override string ToString()
		{
			return name + (argument.Length > 0 ? "[" + argument + "]" : "") + (value == null ? "" : "=" + value);
		}
	}
}
