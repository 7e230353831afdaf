/*
 * Time element that holds its value as text in TimeString. ExpectedTag is 23 for the
 * two-digit-year form and 24 for the four-digit-year form. Tag validation is off so either form
 * decodes, and OnDecoded keeps the tag that was read so re-encoding uses it.
 */
using System;
using System.Globalization;

namespace DataAccess
{
	internal sealed class Asn1Time : Asn1Element
	{
		public Asn1Time()
		{
			ExpectedTag = 23;
			SetValidateTag(false);
		}

		public Asn1Time(string time)
		{
			ExpectedTag = 23;
			TimeString = time;
			SetValidateTag(false);
		}

		/// <summary>
		/// The string length decides the tag: 13 characters (yyMMddHHmmssZ) gives 23, and anything
		/// else gives 24.
		/// </summary>
		public void UpdateToUtcNow()
		{
			TimeString = Asn1Time.CreateUtcTimeString();
			if (TimeString.Length == 13)
			{
				ExpectedTag = 23;
				return;
			}
			ExpectedTag = 24;
		}

		private static string CreateUtcTimeString()
		{
			string shortTime = DateTime.UtcNow.ToString("yyMMddHHmmss", DateTimeFormatInfo.InvariantInfo) + "Z";
			string longTime = DateTime.UtcNow.ToString("yyyyMMddHHmmss", DateTimeFormatInfo.InvariantInfo) + "Z";
			// Two-digit years are produced only before 2050.
			if (DateTime.UtcNow.Year < 2050)
			{
				return shortTime;
			}
			return longTime;
		}

		public string GetFullDate()
		{
			string text = "";
			if (ExpectedTag == 23 && TimeString.Length == 13)
			{
				// Two-digit years below 50 get the prefix 20 and all others 19; for example,
				// 490101120000Z becomes 20490101120000Z before the trailing Z is handled.
				if (int.Parse(StringUtil2.o(TimeString, 0, 2)) < 50)
				{
					text = "20" + TimeString;
				}
				else
				{
					text = "19" + TimeString;
				}
			}
			else
			{
				if (ExpectedTag != 24)
				{
					throw new EdiException("Could not parse the ASN.1 Date.");
				}
				text = TimeString;
			}
			if (!text.EndsWith("Z", StringComparison.Ordinal))
			{
				return text;
			}
			return StringUtil2.GF(text, new char[]
			{
				'Z'
			});
		}

		public override void Encode(Asn1Reader writer)
		{
			writer.S(StringUtil2.xu(TimeString), ExpectedTag);
		}

		protected internal override void OnDecoded()
		{
			TimeString = StringUtil2.xh(base.Content);
			ExpectedTag = TagByte;
		}

		internal string TimeString = "";
	}
}
