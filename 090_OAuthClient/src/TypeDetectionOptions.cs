using System;

namespace OAuthClient
{
	/// <summary>
	/// A small class to hold configuration options for a data type guesser.
	/// </summary>
	internal class TypeDetectionOptions
	{
		// Boolean Options
		public bool AllowDecimal = false;
		/// <summary>
		/// When set, a trailing '%' does not rule out currency.
		/// </summary>
		public bool AllowPercent = false;
		/// <summary>
		/// When set, detectors record the longest value, which GetMaxLength then uses.
		/// </summary>
		public bool TrackLength = false;

		/// <summary>
		/// Creates options with length tracking enabled.
		/// </summary>
		public static TypeDetectionOptions WithLengthTracking()
		{
			return new TypeDetectionOptions() { TrackLength = true };
		}

		/// <summary>
		/// Disables the guesses named in a comma-separated list.
		/// </summary>
		/// <param name="types"></param>
		public void DisableTypes(string types)
		{
			// A null or empty list leaves every guess enabled. Names are compared with kC, and
			// unknown names are ignored.
			if (!StringUtil2.Tk(types))
			{
				string[] names = StringUtil2.LP(types, ',');
				foreach (string typeName in names)
				{
					if (StringUtil2.kC("bool", typeName) || StringUtil2.kC("boolean", typeName))
						AllowBoolean = false;
					else if (StringUtil2.kC("currency", typeName))
						this.AllowCurrency = false;
					else if (StringUtil2.kC("date", typeName))
						this.AllowDate = false;
					else if (StringUtil2.kC("datetime", typeName) || StringUtil2.kC("timestamp", typeName))
						AllowDateTime = false;
					else if (StringUtil2.kC("time", typeName))
						AllowTime = false;
					else if (StringUtil2.kC("double", typeName))
						AllowDouble = false;
					else if (StringUtil2.kC("int", typeName) || StringUtil2.kC("integer", typeName) || StringUtil2.kC("int32", typeName))
						AllowInteger = false;
					else if (StringUtil2.kC("long", typeName) || StringUtil2.kC("bigint", typeName) || StringUtil2.kC("int64", typeName))
						AllowLong = false;
					else if (StringUtil2.kC("other", typeName))
						AllowOther = false;
				}
			}
		}

		/// <summary>
		/// The Allow flags become the detector's starting candidates. A type turned off here can
		/// never be guessed.
		/// </summary>
		public bool AllowBoolean = true;
		/// <summary>
		/// Our support for parsing Currency values.
		/// </summary>
		public bool AllowCurrency = true;
		public bool AllowDate = true;
		public bool AllowDateTime = true;
		public bool AllowTime = true;
		public bool AllowDouble = true;
		public bool AllowInteger = true;
		public bool AllowLong = true;
		public bool AllowOther = true;

		//end options

		public string CultureName = "";

		/// <summary>
		/// Formats are passed on to the date parser. A UNIX, TICKS or similar entry lets purely
		/// numeric values count as dates.
		/// </summary>
		public string[] DateFormats = new string[0];

		/// <summary>
		/// With no time formats, a non-numeric value counts as a time only if it contains ':', ' '
		/// or '.' after its first character.
		/// </summary>
		public string[] TimeFormats = new string[0];

		public bool StrictParsing = true;
	}
}
