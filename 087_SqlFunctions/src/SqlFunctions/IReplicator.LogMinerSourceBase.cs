using EvdeFen.Sql;

namespace SqlFunctions
{
	// IReplicator's yK and Mx (src/SqlFunctions/ShortNames.QueryPlan.cs) under LogMinerSourceBase's own names
	// (one file for each implementer).
	internal abstract partial class LogMinerSourceBase
	{
		public IResultSet yK(IDataStatement statement, QueryParameterCollection parameters) { return this.CreateResultSet(statement, parameters); }

		public void Mx() { this.Stop(); }
	}
}
