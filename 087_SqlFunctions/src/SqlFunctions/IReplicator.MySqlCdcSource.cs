using EvdeFen.Sql;

namespace SqlFunctions
{
	// IReplicator's yK and Mx (src/SqlFunctions/ShortNames.QueryPlan.cs) under MySqlCdcSource's own names
	// (one file for each implementer).
	internal partial class MySqlCdcSource
	{
		public IResultSet yK(IDataStatement statement, QueryParameterCollection parameters) { return this.OpenCdcResultSet(statement, parameters); }

		public void Mx() { this.Reset(); }
	}
}
