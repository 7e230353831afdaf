using EvdeFen.Sql;

namespace SqlFunctions
{
	// Members as the callers named on each member call them.

	internal partial interface IQuerySettings
	{
		/// <summary>The plan's execution settings (GetProvider), under a short S-name like SK and SR, as 088's
		/// twin SelectRewriter2 asks GetJoinState() (a QueryOptionsBase) and 089's SqlQueryRewriter GetOrderBy() (a
		/// QueryOptions) at the same places (Critaria.BuildColumnGroup, QueryPlanner.BuildParsers): ExecSettings' twins.</summary>
		ExecSettings Sx() { return this.GetProvider(); }

		/// <summary>The same settings under QueryPlan's name for them (GetSettings), as UnionSelectReader reads their lazy flag
		/// where 088's twin UnionResultReader asks GetJoinState().IsPending().</summary>
		ExecSettings GetSettings() { return this.GetProvider(); }
	}

	/// <summary>ExecSettings' flags under their callers' names, each one of the flags no other caller reads, matched with the
	/// twins' QueryOptions (089) in its field and getter order.</summary>
	internal static class ExecSettingsNames
	{
		/// <summary>m: OR groups of a column compared with a constant allowed (Critaria.BuildColumnGroup): flagT, the one flag
		/// set by default and by its own setter, as 088's twin asks GetJoinState().IsEnabled() there and 089's QueryOptions
		/// IsEnabled is its default-true flag with SetEnabled.</summary>
		public static bool m(this ExecSettings settings) { return settings.GetFlagT(); }

		/// <summary>O: a native query passed through unparsed (QueryPlanner.BuildParsers): useCache, the other flag with a setter
		/// of its own (088's C() on QueryOptionsBase, 089's i() on QueryOptions at the same place).</summary>
		public static bool O(this ExecSettings settings) { return settings.GetUseCache(); }

		/// <summary>IsLazyExecution: a union's bottom leg run later (UnionSelectReader): flagP, at the place of 089's IsLazy in
		/// QueryOptions' getters (after the join depth, before the batch flag), 088's IsPending at the same place.</summary>
		public static bool IsLazyExecution(this ExecSettings settings) { return settings.GetFlagP(); }
	}

	internal static partial class QueryRewriter
	{
		/// <summary>The name of a formula column without an alias (AggregateNode.GetDisplayName), as 088's twin FunctionColumn
		/// takes ProviderHelpers.GetFormulaColumnName at the same place: the function names and argument values joined by
		/// '_', nested formulas in place; a name over 15 characters is "rsbexpr" and the sum of its character codes.</summary>
		public static string f(SqlFormulaColumn column)
		{
			TextBuilder buffer = new TextBuilder();
			AppendFormulaName(column, buffer);
			string name = buffer.ToString();
			if (name.Length > 15)
			{
				long sum = 0;
				foreach (char c in name)
				{
					sum += c;
				}
				name = "rsbexpr" + sum;
			}
			return name;
		}

		private static void AppendFormulaName(SqlFormulaColumn column, TextBuilder buffer)
		{
			if (buffer.GetLength() > 0)
			{
				buffer.oS("_");
			}
			buffer.oS(column.GetColumnName());
			foreach (SqlExpression parameter in column.GetParameters())
			{
				if (parameter is SqlFormulaColumn)
				{
					AppendFormulaName((SqlFormulaColumn)parameter, buffer);
				}
				else if (!(parameter is SqlWildcardColumn))
				{
					string value = "";
					if (parameter is SqlColumn)
					{
						value = ((SqlColumn)parameter).GetColumnName();
					}
					else
					{
						try
						{
							value = parameter.Evaluate().GetValueAsString("");
						}
						catch (System.Exception)
						{
						}
					}
					// The value as a simple name (the twin's StringUtil.aO, its CreateSchema's "simple names"): letters, digits and '_'.
					System.Text.StringBuilder simple = new System.Text.StringBuilder();
					foreach (char c in value ?? "")
					{
						simple.Append(char.IsLetterOrDigit(c) ? c : '_');
					}
					buffer.oS("_" + simple);
				}
			}
		}
	}

	/// <summary>lS: the dialect checks the length of the text it is given against the target column (BulkTransferBase.
	/// TransferRows): SupportsNamedParameters, the bool of the dialect that no caller reads and whose values fit (true
	/// by default, false for SQLite, whose TEXT has no length; SQLite does take @named parameters, its ParameterFormat).</summary>
	internal static class DataProviderNames
	{
		public static bool lS(this DataProvider dialect) { return dialect.SupportsNamedParameters(); }
	}

	internal partial class ProviderConnection2
	{
		/// <summary>The settings that say where metadata comes from (MetadataConnection.GetTables/GetColumns): GetSession.</summary>
		public global::SqlFunctions.ConnectionSettings GetMetadataOptions() { return this.GetSession(); }

		/// <summary>vD: the column script's query skipped (SchemaConnection.GetColumnsFromScript, 088's twin asks ia() there): the
		/// connection's Offline setting, which IsTelemetryDisabled reads.</summary>
		public bool vD() { return this.IsTelemetryDisabled(); }
	}

	internal partial class ConnectionSettings
	{
		/// <summary>The source's own metadata, not the scripts' (MetadataConnection.GetTables/GetColumns), and its procedures
		/// only (GetProcedures): a driver of a real database (RealDB), as 090's twin ScriptDataAccess.GetProcedures reads
		/// IsRealDb at the same place (ConnectionOptions.c).</summary>
		public bool UseApiMetadata() { return this.IsRealDb(); }

		public bool IsDirSource() { return this.IsRealDb(); }
	}

	internal static partial class ConfigHost
	{
		/// <summary>The data access of a connection whose provider options name no access type (ProviderConnection2.
		/// CreateAccess), as 090's twin DataAccessFactory.CreateDataAccess layers it: the scripts (MetadataConnection, with
		/// no source under it), the query engine for enhanced SQL (ExecModel, as CrossApplyDataAccess layers it), and the
		/// wrapper outside (DataAccessWrapper).</summary>
		public static IDataAccess O(IDataConnection connection, DataAccessOptions options)
		{
			IDataAccess access = new MetadataConnection(connection, null);
			if (options == DataAccessOptions.EnhancedQuery)
			{
				access = new ExecModel(connection, access);
			}
			return new DataAccessWrapper(connection, access);
		}
	}
}
