using EvdeFen.Sql;

namespace SqlFunctions
{
	// IReplicator's yK and Mx (src/SqlFunctions/ShortNames.QueryPlan.cs) under FlashbackReaderBase's own names
	// (one file for each implementer).
	internal abstract partial class FlashbackReaderBase
	{
		public IResultSet yK(IDataStatement statement, QueryParameterCollection parameters) { return this.QueryFlashback(statement, parameters); }

		public void Mx() { this.Reset(); }
	}
}
