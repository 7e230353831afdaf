namespace DataAccess
{
	internal abstract partial class ValueConverter
	{
		// 087's ValueConverter2.p, the source converter that parses a column's raw text, the first field (here Formatter, which
		// Initialize's third argument sets, as 087's source).
		public CoreTypeConverter o { get { return Formatter; } }
	}
}
