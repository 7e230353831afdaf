using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// A class that holds the value conversions per column and data type.
	/// </summary>
	internal sealed class ConverterMatrix
	{
		/// <summary>
		/// The conversion information of the column value.
		/// </summary>
		private IValueMapper[] table;
		
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="allColumnCount">The number of columns.</param>
		public ConverterMatrix(int allColumnCount)
		{
			// The table has one slot per column and supported type; with 20 slots per column,
			// indexes 0 to 19 stay within the column.
			table = new IValueMapper[allColumnCount * supportedTypeCount];
		}
		
		/// <summary>
		/// Acquires a conversion information of the column value.
		/// </summary>
		/// <param name="ordinal">The column number.</param>
		/// <param name="type">The data type.</param>
		/// <returns>The conversion information of the column value.</returns>
		public IValueMapper GetConverter(int ordinal, int type)
		{
			// Example: ordinal 2 with type 16 gives 2*20+14 = 54.
			return table[ordinal * supportedTypeCount + GetTypeIndex(type)];
		}

		/// <summary>
		/// Sets a conversion information of the column value.
		/// </summary>
		/// <param name="ordinal">The column number.</param>
		/// <param name="type">The changing target data type.</param>
		/// <param name="convert">The conversion information.</param>
		public void SetConverter(int ordinal, int type, IValueMapper convert)
		{
			table[ordinal * supportedTypeCount + GetTypeIndex(type)] = convert;
		}

		/// <summary>
		/// Converts into the index corresponding to the supported datatype.
		/// </summary>
		/// <param name="type">The data type.</param>
		/// <returns>The index corresponding to the supported datatype.</returns>
		private int GetTypeIndex(int type)
		{
			switch (type)
			{
				case 1:
					return 0;
				case 3:
					return 4;
				case 5:
					return 5;
				case 6:
					return 6;
				case 7:
					return 7;
				case 8:
					return 8;
				case 2:
					return 9;
				case 10:
					return 10;
				case 11:
					return 11;
				case 12:
					return 12;
				case 15:
					return 13;
				case 16:
					return 14;
				case 17:
					return 15;
				case 13:
					return 16;
				case 21:
					return 17;
				case 9:
					return 18;
				case -99:
					return 19;
			}
			// Unknown types share index 0 with type 1.
			return 0;
		}
		
		/// <summary>
		/// It is a numerical value that means the number of supported data types.
		/// </summary>
		private static int supportedTypeCount = 20;
	}
}
