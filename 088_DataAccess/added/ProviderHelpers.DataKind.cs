namespace DataAccess
{
	internal partial class ProviderHelpers
	{
		/// <summary>
		/// The kind of value a filter column or binding holds; UNSUPPORTED_IN_COND marks a column
		/// that a condition cannot use.
		/// </summary>
		public enum DataKind
		{
			Unknown,
			String,
			Number,
			Boolean,
			DateTime,
			Null,
			List,
			Column,
			UNSUPPORTED_IN_COND
		}
	}
}
