/*
 * Wraps a DateTime and parses text into it by trying pattern sources in a fixed order: an explicit
 * format, then patterns cached in a DateFormats instance, then the caller's list, then that
 * instance's built-in list. A pattern from either list that matches is added to the cache, so
 * later calls try it first. Comparison and the year, month and day accessors look only at the date
 * part.
 */
using System;

namespace DataAccess
{

internal class DateValue {

	private DateTime value;

	private DateValue(DateTime value)
	{
		this.value = value;
	}
	
	public static DateValue Parse(String text)
		
	{
		// Uses the current culture and the process-wide defaultFormats, so patterns learned here
		// are shared by every call to Parse.
		return ParseWithFormats(text,null,null,null, defaultFormats);
	}
	
	public static DateValue FromDateTime(DateTime dateTime)
    {
		return new DateValue(dateTime);
    }


	internal static DateValue ParseWithFormats(String s, String format, 
		String[] formats, System.Globalization.CultureInfo culture, DateFormats cache)
		
	{
		if (culture == null) {
			culture = System.Globalization.CultureInfo.CurrentCulture;
		}
		DateValue d1;
		if (!StringUtil.IsNullOrEmpty(format)) {
			// ParseExact throws on failure instead of returning null, so the other sources are
			// tried only when no format is given.
			if ((d1 = ParseExact(s,format,culture)) != null) {
				return d1;
			}
		}
		
		if ((d1 = ParseWithCachedFormats(s,cache,culture)) != null) {
			return d1;
		}
		
		if (formats != null && formats.Length != 0) {
			if ((d1 = ParseWithFormatList(s,formats,cache,culture)) != null) {
				return d1;
			}
		}
		
		String[] array = cache.GetFormats();
		if (array != null && array.Length != 0) {
			if ((d1 = ParseWithFormatList(s,array,cache,culture)) != null) {
				return d1;
			}
		}

		throw new ProviderException("","Error parsing Date value [" + s + "].");
	}

	private static DateValue ParseExact(String text, String format,
		System.Globalization.CultureInfo culture)
	
	{
		DateTime d;
		if (!TryParseDate(text,format,culture,out d)) {
			throw new ProviderException("","Error parsing Date value [" + text + "].");
		}

		return new DateValue(d);
	}

	private static DateValue ParseWithCachedFormats(String text, DateFormats cache,
		System.Globalization.CultureInfo culture)
		
	{
		for (DateFormats.FormatNode node = cache.GetHeadNode(); node != null; node = node.Next) {
			String format = node.Format;
			DateTime d;
			if (TryParseDate(text,format,culture,out d)) {
				return new DateValue(d);
			}
		}
		return null;
	}

	private static DateValue ParseWithFormatList(String text, String[] formats,
		DateFormats cache, System.Globalization.CultureInfo culture)
		
	{
		String format = null;
		DateTime d;
		int i=0;
		while (formats != null && i < formats.Length) {
			format = formats[i];
			if (TryParseDate(text,format,culture,out d)) {
				cache.AddFormat(format);
				return new DateValue(d);
			}
			i++;
		}
		return null;
	}

	private static bool TryParseDate(String text, String format,
		System.Globalization.CultureInfo culture, out DateTime result)
	
	{
		// AssumeLocal treats text without zone information as local time, and the culture supplies
		// month and day names.
		if(!System.DateTime.TryParseExact(text, format, culture, System.Globalization.DateTimeStyles.AssumeLocal, out result))
		{
			return false;
		}
		return true;
	}

	public int GetYear() {
    return value.Year;
	}

    public int GetMonth() {
    return value.Month;
    }

    public int GetDay() {
    return value.Day;
    }

    public virtual DateTime ToDateTime() {
    return value;
    }

	/// <summary>
	/// Time of day is ignored: two values on the same date but at different hours compare as 0.
	/// </summary>
	public int CompareTo(DateValue other) {
		if (GetYear() != other.GetYear()) {
			if (GetYear() < other.GetYear()) {
				return -1;
			}else
				return 1;
		}else {
			if (GetMonth() != other.GetMonth()) {
				if (GetMonth() < other.GetMonth()) {
					return -1;
				}else {
					return 1;
				}
			}else {
				if (GetDay() < other.GetDay()) {
					return -1;
				}else if (GetDay() > other.GetDay()) {
					return 1;
				}
				return 0;
			}
		}
	}

	
	
	public String Format(String format) {
		return value.ToString(format);
	}
	
	
	private static DateFormats defaultFormats = new DateFormats();
}

}
