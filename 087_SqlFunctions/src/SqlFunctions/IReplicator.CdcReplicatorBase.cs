using EvdeFen.Sql;

namespace SqlFunctions
{
	// IReplicator's yK and Mx (src/SqlFunctions/ShortNames.QueryPlan.cs) under CdcReplicatorBase's own names
	// (one file for each implementer).
	internal abstract partial class CdcReplicatorBase
	{
		public IResultSet yK(IDataStatement statement, QueryParameterCollection parameters) { return this.ExecuteCdcQuery(statement, parameters); }

		public void Mx() { this.OnReplicationStopped(); }
	}
}
