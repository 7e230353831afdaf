namespace EvdeFen.Sql
{
	/// <summary>
	/// The later form of IBatchOperationMgr that the OData driver (089) implements and calls: a
	/// statement is batched together with the data statement prepared for it, and the batch takes
	/// context variables. A manager of the first form batches the parsed query alone.
	/// </summary>
	public partial interface IBatchOperationMgr
	{
		void AddBatch(IDataStatement dataStatement, SqlParser query)
		{
			AddBatch(query);
		}

		void AddBatch(IDataStatement dataStatement, SqlParser query, QueryParameterCollection parameters)
		{
			AddBatch(query, parameters);
		}

		/// <summary>A manager that keeps no context variables leaves them aside.</summary>
		void SetContextVariable(string variableName, string variableValue)
		{
		}
	}
}
