namespace DataAccess {
	internal partial class BigNumber {
		/// <summary>
		/// The value the numeric formatters (isequal, isgreater, isless, isbetween) fall back
		/// to when a side does not parse. 087's twins (SqlFunctions.IsEqual and company) parse
		/// with a default of 0, so the default is zero.
		/// </summary>
		public static BigNumber Default { get { return Zero; } }
	}
}
