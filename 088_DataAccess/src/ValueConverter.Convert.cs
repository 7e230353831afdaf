namespace DataAccess
{
	internal abstract partial class ValueConverter
	{
		// BaseResultSet/InMemoryResultSet convert a column's text to its type and scale through the column's converter: Convert.
		public object rN(string value, int targetType, int scale) => Convert(value, targetType, scale);
	}
}
