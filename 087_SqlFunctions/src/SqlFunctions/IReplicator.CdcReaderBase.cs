using EvdeFen.Sql;

namespace SqlFunctions
{
	// IReplicator's yK and Mx (src/SqlFunctions/ShortNames.QueryPlan.cs) under CdcReaderBase's own names
	// (one file for each implementer).
	internal abstract partial class CdcReaderBase
	{
		public IResultSet yK(IDataStatement statement, QueryParameterCollection parameters) { return this.ExecuteChanges(statement, parameters); }

		public void Mx() { this.ResetState(); }
	}
}
