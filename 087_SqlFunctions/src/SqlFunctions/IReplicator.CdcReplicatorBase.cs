using EvdeFen.Sql;

namespace SqlFunctions
{
	// IReplicator's yK and Mx (added/knot/Knot.connect8.cs) under CdcReplicatorBase's own names
	// (one file for each implementer).
	internal abstract partial class CdcReplicatorBase
	{
		public IResultSet yK(IDataStatement statement, QueryParameterCollection parameters) { return this.ExecuteCdcQuery(statement, parameters); }

		public void Mx() { this.OnReplicationStopped(); }
	}
}
