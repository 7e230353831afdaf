using EvdeFen.Sql;

namespace OAuthClient
{
	/// <summary>
	/// StatementBatch's names (src/MultipleResultSet.cs) for what a statement holds, as 087's MultiStatement reads its
	/// statements (GetExecutionMode, the parameters n): c/u the execution mode (the reader behaviour that RESTCommand sets
	/// with r), D the parameters the statement runs with.
	/// </summary>
	internal abstract partial class AdoStatement
	{
		protected internal int c { get { return this.behavior; } set { this.behavior = value; } }

		public int u() { return this.behavior; }

		public QueryParameterCollection D() { return this.O; }
	}
}
