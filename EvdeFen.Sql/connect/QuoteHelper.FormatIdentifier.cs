namespace SqlFunctions
{
	// For the caller named on the member.
	public static partial class QuoteHelper
	{
		/// <summary>A name with the close quote of the rebuild options doubled in it, before QuoteIdentifierWithDot quotes
		/// it (RealDbDataAccessBase.QuoteIdentifier): the same call as Db2Dialect's QuoteIdentifierWithDot(QuoteHelper.j(name,
		/// options)), so QuoteHelper.j, its only member of a name and the options giving a text.</summary>
		public static string FormatIdentifier(string name, EvdeFen.Sql.RebuildOptions options) { return j(name, options); }
	}
}
