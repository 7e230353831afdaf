using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// Selects the value conversion for a change of data type.
	/// </summary>
	internal sealed class ValueConverterFactory
	{
		/// <summary>
		/// Method to get the information of the conversion
		/// </summary>
		/// <param name="fromType">Source DataType</param>
		/// <param name="toType">Conversion target DataType</param>
		/// <returns>The value conversion.</returns>
		public static IValueMapper SelectConverter(int fromType, int toType)
		{
			IValueMapper converter = null;

			// Only type 1 to type 16 needs a real conversion, to hex text; every other pair passes
			// through.
			switch (fromType)
			{
				case 1:
					switch (toType)
					{
						case 16:
							converter = new ByteArrayHexConverter();
							break;
					}
					break;
			}
			if (converter == null) {
				converter = PassThroughConverter;
			}
			return converter;
		}
		
		/// <summary>
		/// Conversion information that does nothing.
		/// </summary>
		public static IValueMapper PassThroughConverter = new PassThroughValueConverter();
	}
}
