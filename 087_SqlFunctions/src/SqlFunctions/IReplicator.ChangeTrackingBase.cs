using EvdeFen.Sql;

namespace SqlFunctions
{
	// IReplicator's yK and Mx (src/SqlFunctions/ShortNames.QueryPlan.cs) under ChangeTrackingBase's own names
	// (one file for each implementer).
	internal abstract partial class ChangeTrackingBase
	{
		public IResultSet yK(IDataStatement statement, QueryParameterCollection parameters) { return this.ExecuteChangeQuery(statement, parameters); }

		public void Mx() { this.ResetState(); }
	}
}
