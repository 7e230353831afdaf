using EvdeFen.Sql;

namespace SqlFunctions
{
	// IReplicator's yK and Mx (added/knot/Knot.connect8.cs) under MySqlCdcSource's own names (connect8; in the build since
	// bringin11; one file for each implementer).
	internal partial class MySqlCdcSource
	{
		public IResultSet yK(IDataStatement statement, QueryParameterCollection parameters) { return this.OpenCdcResultSet(statement, parameters); }

		public void Mx() { this.Reset(); }
	}
}
