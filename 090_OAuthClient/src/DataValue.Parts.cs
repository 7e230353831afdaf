global using DateTimeValue = OAuthClient.DateParser;

using System;

namespace OAuthClient
{
	// What src/DataValue.cs (the typed values of the driver's own comparisons and arithmetic) calls and no part holds,
	// following its readable twin 087's DataValue.cs with Critaria.cs: its date value DateTimeValue is the driver's
	// DateParser (the same members: N the ticks, Ek the kind, 2 a time, EG/Et/EI/Eq the time of day), named by the alias
	// above.

	/// <summary>
	/// A value given in a statement (087's LiteralValue): its value and its length, the type code it was read as (17 a
	/// time, 9 a UUID; -99, 087's default format, when none is given); with the flag, a date of the time kind is kept as a
	/// time (DataValue's constructor).
	/// </summary>
	internal class LiteralValue : DataValue
	{
		private readonly int length;

		public LiteralValue(object value) : this(value, -99, false)
		{
		}

		public LiteralValue(object value, int length, bool flag) : base(value, flag)
		{
			this.length = length;
		}

		public override int GetItemLength()
		{
			return this.length;
		}
	}

	/// <summary>The empty value that a division gives of an empty value or by zero (087's LiteralValue.NullValue).</summary>
	internal static class EmptyValue
	{
		internal static readonly IItem y = new LiteralValue((object)null);
	}

	/// <summary>
	/// How texts compare (087's StringUtil of System.Data.EvdeFen.Connect.cs): B CompareValues and q CompareNames, both
	/// without case, and W NamesEqual.
	/// </summary>
	internal static class TextCollation
	{
		internal static int B(string first, string second) { return string.Compare(first, second, true); }

		internal static int q(string first, string second) { return B(first, second); }

		internal static bool W(string first, string second) { return q(first, second) == 0; }
	}

	internal partial class SessionSettings
	{
		/// <summary>A date and time written as text, null when it is none (the busy context's parse: no length code).</summary>
		public DateTimeValue Dh(string text) { return this.x(text, 6, 0) as DateTimeValue; }

		/// <summary>A UUID written as text.</summary>
		public Guid DW(string text) { return new Guid(text); }
	}
}
