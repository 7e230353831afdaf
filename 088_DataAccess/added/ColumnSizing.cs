namespace DataAccess
{
	/// <summary>
	/// Sizes of the engine's data types by type code (ColumnInfo.DATA_TYPE_*: 2 tinyint, 3 boolean, 5 date,
	/// 6 timestamp, 7 decimal, 8 double, 10 smallint, 11 int, 12 bigint, 15 float, 16 varchar, 17 time), as the
	/// metadata readers ask for them; the same tables as the REST driver's OdbcProviderServices (090) holds.
	/// a gives {length, size, scale} from the length and scale texts (blank for the type's default);
	/// q the precision-style size of a length; GetDefaultColumnSize the display
	/// length of the type; GetDefaultScale its default scale.
	/// </summary>
	internal static partial class ColumnSizing
	{
		public static int[] a(int dataType, string lengthText, string scaleText)
		{
			int length;
			int size;
			if (lengthText == null || lengthText.Length <= 0)
			{
				length = GetDefaultColumnSize(dataType);
				size = q(dataType, length);
			}
			else
			{
				length = int.Parse(lengthText, System.Globalization.CultureInfo.InvariantCulture);
				// The integer types count a sign place in their length, not in their size.
				size = dataType == 10 || dataType == 11 || dataType == 12 ? length - 1 : length;
			}
			int scale = scaleText == null || scaleText.Length <= 0 ? GetDefaultScale(dataType) : int.Parse(scaleText, System.Globalization.CultureInfo.InvariantCulture);
			return new int[] { length, size, System.Math.Min(size, scale) };
		}

		/// <summary>The precision-style size of a length: an in-range length is kept, else the type's maximum (the integer types drop their sign place first).</summary>
		public static int q(int dataType, int length)
		{
			int size = length;
			switch (dataType)
			{
				case 3: return size > 0 && size <= 5 ? size : 1;
				case 2: return size > 0 && size <= 3 ? size : 3;
				case 10: size--; return size > 0 && size <= 5 ? size : 5;
				case 17: return size > 0 && size <= 16 ? size : 16;
				case 5: return size > 0 && size <= 10 ? size : 10;
				case 6: return size > 0 && size <= 33 ? size : 33;
				case 11: size--; return size > 0 && size <= 10 ? size : 10;
				case 12: size--; return size > 0 && size <= 19 ? size : 19;
				case 7: return size > 0 && size <= 30 ? size : length;
				case 15: return size > 0 && size <= 7 ? size : 7;
				case 8: return size > 0 && size <= 15 ? size : 15;
				case 16: return size > 0 ? size : 255;
				default: return size >= 0 ? size : 255;
			}
		}

		/// <summary>The display length of the type (varchar 2000, timestamp 25, int 11, ...).</summary>
		public static int GetDefaultColumnSize(int dataType)
		{
			switch (dataType)
			{
				case 3: return 1;
				case 2: return 4;
				case 10: return 6;
				case 17: return 8;
				case 5: return 10;
				case 6: return 25;
				case 11: return 11;
				case 12: return 20;
				case 7: return 30;
				case 15: return 13;
				case 8: return 22;
				default: return 2000;
			}
		}

		/// <summary>Integer, boolean and date types have scale 0, decimal 6, time and timestamp 3.</summary>
		public static int GetDefaultScale(int dataType)
		{
			switch (dataType)
			{
				case 7: return 6;
				case 6:
				case 17: return 3;
				default: return 0;
			}
		}
	}
}
