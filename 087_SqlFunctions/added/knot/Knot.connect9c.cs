namespace SqlFunctions
{
	/// <summary>k: ProviderConnection2.Disconnect2 resets the first retrying layer of the access chain, as 089's twin
	/// ODataConnection2.CloseSession does at the same place with RetryingDataAccess.X (its Reset).</summary>
	internal sealed partial class RetryingDataAccess2
	{
		public void k() { Reset(); }
	}

	/// <summary>L: the errors of the rows that a batch update failed on, which BulkTransferBase puts in front of its message
	/// when a row cannot be cached, as 088's twin RowWriterBase does at the same place with RealDbDataAccess.GetErrorMessages
	/// (the same body as GetUpdateErrors, the only member without parameters that gives them).</summary>
	internal abstract partial class RealDbDataAccessBase
	{
		internal string L() { return this.GetUpdateErrors(); }
	}

	/// <summary>qt: whether ViewAwareDataAccess writes the catalog, schema and view names of its views in upper case
	/// (StringUtil2.gs), the connection's UpperCaseIdentifiers, the only one of its flags that says so.</summary>
	internal partial class ConnectionSettings
	{
		public bool qt() { return this.UpperCaseIdentifiers(); }
	}

	/// <summary>GetTypeConverter: the converter with which UnionSelectReader turns a bottom row's values into the top
	/// columns' types, as 088's twin UnionResultReader takes the query context's GetEvaluator(false) at the same place;
	/// 087's QueryContext.GetFormatter(false) gives the connection's GetNamingRules.</summary>
	internal static class DataContextKnotCalls
	{
		public static ConnectionTypeConverter GetTypeConverter(this IDataContext context) { return context.GetNamingRules(); }

		/// <summary>QueryPlan.D: a pushed-down statement run through the plan (PushdownReader's vertically sliced query), Execute,
		/// the plan's only member with those five parameters and a result set; the session is passed as the data access it is.</summary>
		public static EvdeFen.Sql.IResultSet D(this QueryPlan plan, EvdeFen.Sql.IDataStatement statement, EvdeFen.Sql.QueryParameterCollection parameters, int option, EvdeFen.Sql.IDataAccess session, IDataContext context)
		{
			return plan.Execute(statement, parameters, option, (IDataSession)session, context);
		}
	}
}
