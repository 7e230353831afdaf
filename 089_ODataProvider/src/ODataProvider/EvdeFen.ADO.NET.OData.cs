/*
 * Runs parts of a SQL query over a connection. A CROSS APPLY table function rebuilds and runs its
 * own SELECT. A builder checks recursive common table expressions and then inlines CTE references
 * as sub-queries. A join executor decides, table by table, whether to run a pivot, a nested join,
 * a sub-query, a table-valued function or a rewritten pushed query. CteAwareQueryBuilder checks
 * and inlines the same statement object, so later execution sees CTE bodies as sub-query tables,
 * which PushedJoinResultSet reads through SqlTable.GetQuery. Behavior value 2 is handled as a
 * metadata-only request, as the log texts label it, and several branches answer it with catalog
 * columns in a result set that has no rows.
 */
using EvdeFen.Sql;
using System;
using System.Collections.Generic;

namespace ODataProvider
{
    /// <summary>
    /// Runs the function of a CROSS APPLY. It builds a SELECT from its leaf children, puts the
    /// current argument values in as constant parameters of the table-valued function, and executes
    /// the result through a ConnectionDataAccess over the context's connection. GetColumnInfo and
    /// OpenResultSet both read the queryText, counts and parameters that ReadParameters stores.
    /// </summary>
    internal class CrossApplyTableFunction: TableFunctionBase
	{
		public static string ProviderTag = "CA_TABLEVALUE";
		public static string CrossApplyErrorMessage = "Cross apply function error";
		/// <summary>
		/// SELECT text built once by ReadParameters and parsed again on every BuildStatement call,
		/// so each execution starts from a fresh parse tree before its parameters are replaced.
		/// </summary>
		private string queryText = null;
		private IDataAccess dataAccess;
		private IQueryContext queryContext;
		private QueryParameterCollection parameters;
		/// <summary>
		/// Number of function arguments and number of output columns, both read from the leading
		/// leaf children; together they fix where each part sits in the child list.
		/// </summary>
		private int argumentCount;
		private int columnCount = 0;
        private IDataConnection2 connection;

		public CrossApplyTableFunction(string name, IRowNode parent, IQueryContext context) : base(name, parent)
		{
			// The connection from the context serves both the data access below and the
			// normalization step in BuildStatement.
			this.connection = context.GetFromClause();
			this.queryContext = context;
			// NullDataAccess is passed as the second data access; each of its members returns an
			// empty array, null, false or zero, or does nothing.
			this.dataAccess = new ConnectionDataAccess(this.connection, new NullDataAccess());
		}

		/// <summary>
		/// Returns the child at index as a leaf value. An index past the child count and a non-leaf
		/// child both raise the same generic cross apply error, so a malformed argument list fails
		/// before any query is built.
		/// </summary>
		private IRowValue GetArgument(int index)
		{
			if (this.GetChildCount() <= index)
			{
				throw new Exception(CrossApplyTableFunction.CrossApplyErrorMessage);
			}
			IRowNode node = (IRowNode)this.GetChild(index);
			if (!node.IsLeaf())
			{
				throw new Exception(CrossApplyTableFunction.CrossApplyErrorMessage);
			}
			IRowValue value = (IRowValue)node;
			return value;
		}

		private IDataStatement BuildStatement()
		{
			// Argument values come from the base class, not from GetArgument, at the positions
			// laid out by ReadParameters; with 2 columns the first function argument sits at 0 + 2
			// + 2 = 4.
			IRecordList values = base.GetArgumentValues(null);
			IRowValue[] arguments = new IRowValue[this.argumentCount];
			for (int i = 0; i < this.argumentCount; i++)
			{
				int position = i + this.columnCount + 2;
				arguments[i] = values.GetRowAt(position);
			}
			SqlParser parser = SqlParser.Parse(this.queryText);
			if (arguments != null)
			{
				// The parameters already in the parsed function call are cleared and replaced by
				// one constant column per argument, in argument order, each built from the
				// argument's sort index and value.
				SqlCollection<SqlExpression> functionParameters = parser.GetStatement().GetTable().GetCrossApply().GetTableValuedFunction().GetParameters();
				functionParameters.Clear();
				for (int j = 0; j < arguments.Length; j++)
				{
					IRowValue argument = arguments[j];
					object value = argument.GetValue();
					SqlValue sqlValue = new SqlValue(argument.GetSortIndex(), value, (SourceDataTimeFormats)null);
					SqlValueExpression valueExpression = new SqlValueExpression(sqlValue);
					SqlConstantColumn constantColumn = new SqlConstantColumn(valueExpression);
					functionParameters.Add(constantColumn);
				}
			}
			// Normalization runs after the substitution, so the constants are part of the
			// normalized tree that SQLQuery wraps.
			NormalizationOption options = NormalizationOption.BuildNormalizationOption(NormalizationOption.DEFAULT_NORMALIZATIONS);
			SqlParser.Normalize(parser, this.connection, options);
			SQLQuery query = new SQLQuery(parser, 1);
			IDataStatement statement = this.dataAccess.CreateStatement(query);
			return statement;
		}

		protected override void ReadParameters(IQueryContext context)
		{
			// Children are laid out as: column count, that many column names, argument count, that
			// many arguments, then the function text. With 2 columns and 3 arguments, index 0
			// holds 2, indices 1-2 the names, index 3 holds 3, indices 4-6 the arguments and index
			// 7 the text; position moves 0, then 0+2+1=3, then 3+3+1=7.
			this.parameters = context.GetParameters();
			int position = 0;
			IRowValue columnCountValue = this.GetArgument(position);
			// The counts are unboxed with an int cast, so a leaf holding any other type throws
			// InvalidCastException here.
			this.columnCount = (int)columnCountValue.GetValue();
			position += this.columnCount + 1;
			IRowValue argumentCountValue = this.GetArgument(position);
			this.argumentCount = (int)argumentCountValue.GetValue();
			position += this.argumentCount + 1;
			IRowValue functionValue = this.GetArgument(position);
			string functionText = (string)functionValue.GetValue();
			// Produces "SELECT a,b FROM #dummy" and appends the function text with no separator,
			// so the text supplies its own spacing and clause. BuildStatement expects the parse to
			// contain a cross apply with a table-valued function. With zero columns the select
			// list is empty.
			SqlStringBuilder builder = new SqlStringBuilder("SELECT ");
			for (int i = 0; i < this.columnCount; i++)
			{
				if (i > 0)
				{
					builder.Append(",");
				}
				string column = (string)this.GetArgument(i + 1).GetValue();
				builder.Append(column);
			}
			builder.Append(" FROM ").Append("#dummy");
			builder.Append(functionText);
			this.queryText = builder.ToString();
		}

		protected override ColumnInfo[] GetColumnInfo()
		{
			// Runs the statement with behavior 2 to get metadata only. Each column is then wrapped
			// again, with the cross-apply alias as both table name and table alias, while ordinal,
			// name and column alias are kept. A null result set or null metadata gives an empty
			// array, and the finally block closes the result set even if the conversion throws.
			IDataStatement statement = this.BuildStatement();
			// The alias is read from the statement's parsed query before execution, from the same
			// cross apply node that BuildStatement filled.
			string alias = statement.GetQuery().GetQuery().GetStatement().GetTable().GetCrossApply().GetAlias();
			IResultSet resultSet = this.dataAccess.ExecuteQuery(statement, this.parameters, 2);
			if (resultSet == null)
			{
				return new ColumnInfo[0];
			}
			ColumnInfo[] result;
			try
			{
				ColumnInfo[] metadata = resultSet.GetMetadata();
				if (metadata == null)
				{
					result = new ColumnInfo[0];
					return result;
				}
				ColumnInfo[] columns = new ColumnInfo[metadata.Length];
				for (int i = 0; i < metadata.Length; i++)
				{
					ColumnInfo source = metadata[i];
					ColumnInfo column = MetaInfo.CreateFrom(source.GetOrdinal(), alias, alias, source.GetColumnName(), source.GetColumnAlias(), source);
					columns[i] = column;
				}
				result = columns;
			}
			finally
			{
				resultSet.Close();
			}
			return result;
		}

		protected override IResultSet OpenResultSet(IRowCollection row)
		{
			// Reparses the text and rebinds the argument values on every call; behavior 0 requests
			// a full execution, unlike the 2 used in GetColumnInfo.
			IDataStatement statement = this.BuildStatement();
			IResultSet resultSet = this.dataAccess.ExecuteQuery(statement, this.parameters, 0);
			return resultSet;
		}

		protected override IRowValue CreateValue(IResultSet resultSet, int index)
		{
			// The data type is read from the result set's metadata at the same index, so each
			// value is fetched with its declared type; the holder's flag comes from whether the
			// query has aggregates.
			int dataType = resultSet.GetMetadata()[index].GetDataType();
			object value = resultSet.GetValue(index, dataType);
			ValueHolder holder = new ValueHolder(value, dataType, this.queryContext.HasAggregates());
			return holder;
		}
	}

    internal sealed partial class NullDataAccess: IDataAccess
    {
        public NullDataAccess()
        {
        }

        /// <summary>
        /// NullDataAccess answers metadata calls with empty arrays, statement and query calls with
        /// null, state queries with 0 or false, and ignores connection, transaction and cancel
        /// calls.
        /// </summary>
        public IDataAccess GetNext()
        {
            return null;
        }

        public int GetIsolationLevel()
        {
            return 0;
        }

        public bool GetAutoCommit()
        {
            return false;
        }

        public CatalogInfo[] GetCatalogs()
        {
            return new CatalogInfo[0];
        }

        public SchemaInfo[] GetSchemas(string catalog)
        {
            return new SchemaInfo[0];
        }

        public TableInfo[] GetTables(string catalog, string schema, string table, string[] tableTypes)
        {
            return new TableInfo[0];
        }

        public ColumnInfo[] GetColumns(string catalog, string schema, string table, string column)
        {
            return new ColumnInfo[0];
        }

        public PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table)
        {
            return new PrimaryKeyInfo[0];
        }

        public ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int keyType)
        {
            return new ForeignKeyInfo[0];
        }

        public IndexInfo[] GetIndexes(string catalog, string schema, string table)
        {
            return new IndexInfo[0];
        }

        public SpInfo[] GetProcedures(string catalog, string schema, string procedure)
        {
            return new SpInfo[0];
        }

        public SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
        {
            return new SpParameterInfo[0];
        }

        public SpInfo[] GetFunctions(string catalog, string schema, string function)
        {
            return new SpInfo[0];
        }

        public SpParameterInfo[] GetFunctionParameters(string catalog, string schema, string function)
        {
            return new SpParameterInfo[0];
        }

        public IDataStatement CreateStatement(SQLQuery query)
        {
            return null;
        }

        public PreparedResult PrepareQuery(IDataStatement statement)
        {
            return null;
        }

        public IResultSet ExecuteQuery(IDataStatement statement, QueryParameterCollection parameters, int behavior)
        {
            return null;
        }

        public void TestConnection()
        {
        }

        public void Connect()
        {
        }

        public void Disconnect()
        {
        }

        public void Reset()
        {
        }

        public void SetAutoCommit(bool autoCommit)
        {
        }

        public void BeginTransaction()
        {
        }

        public void CommitTransaction()
        {
        }

        public void RollbackTransaction()
        {
        }

        public void SetIsolationLevel(int level)
        {
        }

        public void CancelQuery(IDataStatement statement)
        {
        }
    }

	/// <summary>
	/// Builds a statement only when the request's SELECT or UNION carries a WITH clause. Recursive
	/// CTEs are checked first, then the CTE references are inlined into that same query object,
	/// which is returned. Queries without CTEs and non-select statements give null.
	/// </summary>
	internal sealed class CteAwareQueryBuilder: TableAggregateResolver
	{
		public CteAwareQueryBuilder(ExecutionRequest request, IFunctionResolver resolver) : base(request, resolver)
		{
		}

		protected override QueryResult CreateResult(ExecutionScope scope, ExecutionRequest request, bool flag)
		{
			// Ignores the incoming flag and always passes false to the base implementation.
			return base.CreateResult(scope, request, false);
		}

		protected override SqlQueryStatement BuildStatement(ExecutionRequest request)
		{
			SqlQueryStatement query = request.GetQuery().GetQuery().GetSelect();
			SqlCollection<SqlCommonTableExpression> withClause = query.GetWithClause();
			// A null WITH clause and an empty one are treated the same.
			bool noCtes = withClause == null || withClause.Size() == 0;
			SqlQueryStatement result;
			if (noCtes)
			{
				result = null;
			}
			else
			{
				bool isSelect = query is SqlSelectStatement || query is SqlSelectUnionStatement;
				if (isSelect)
				{
					// Checking runs before inlining because inlining removes the WITH clause and
					// turns references into sub-queries, after which the CTE names can no longer
					// be checked.
					RecursiveCteValidation validation = new RecursiveCteValidation();
					validation.ValidateRecursiveCtes(query.GetWithClause());
					CteInliner inliner = new CteInliner();
					// The parser wraps query itself, so the inliner edits it in place, and query
					// is what gets returned.
					SqlParser parser = new SqlParser(query);
					inliner.Modify(parser);
					result = query;
				}
				else
				{
					result = null;
				}
			}
			return result;
		}
	}

	/// <summary>
	/// Rejects a recursive CTE whose recursive part uses aggregate functions, GROUP BY or HAVING.
	/// </summary>
	internal sealed class RecursiveCteValidation
	{
		private sealed class RecursiveCteValidator: SqlModifier
		{
			private readonly string cteName;
			/// <summary>
			/// One state per select or union passed to Modify; the top entry gathers facts about
			/// the statement currently being visited.
			/// </summary>
			private readonly ItemStack<ValidationState> states = new ItemStack<ValidationState>();

			public RecursiveCteValidator(string name)
			{
				this.cteName = name;
			}

			protected override bool Modify(SqlStatement statement)
			{
				if (!(statement is SqlSelectStatement) && !(statement is SqlSelectUnionStatement))
				{
					return false;
				}
				ValidationState state = new ValidationState();
				if (statement is SqlSelectStatement)
				{
					SqlSelectStatement select = (SqlSelectStatement)statement;
					// For a plain SELECT, a HAVING clause or a non-empty GROUP BY sets the flag up
					// front; for a union only the column visits can set it.
					if (select.GetHavingClause() != null || select.GetGroupBy() != null && select.GetGroupBy().Size() > 0)
					{
						state.HasAggregateOrHaving = true;
					}
				}
				this.states.Push(state);
				// Children are visited while this state is on top, so Visit(SqlTable) and
				// Visit(SqlColumn) update it; it is popped before the check.
				bool modified = base.Modify(statement);
				state = this.states.Pop();
				// Only the combination fails. A statement that names the CTE but has no aggregate
				// passes, and so does one with aggregates that never names it.
				if (state.HasRecursiveReference && state.HasAggregateOrHaving)
				{
					throw new Exception("Aggregate functions, GROUP BY or HAVING are not allowed in the recursive part of a recursive CTE '" + this.cteName + "'.");
				}
				return modified;
			}

			protected override SqlTable Visit(SqlTable table)
			{
				// Any table in the current statement whose name matches the CTE name under
				// NameComparer marks that statement as recursive.
				this.states.Peek().HasRecursiveReference |= NameComparer.AreEqual(table.GetName(), this.cteName);
				return base.Visit(table);
			}

			protected override SqlColumn Visit(SqlColumn column)
			{
				if (column is SqlFormulaColumn)
				{
					SqlFormulaColumn formula = (SqlFormulaColumn)column;
					// Only formula columns are checked, by passing their column name to
					// ColumnResolver's aggregate test.
					this.states.Peek().HasAggregateOrHaving |= ColumnResolver.IsAggregateFunction(formula.GetColumnName());
				}
				return base.Visit(column);
			}

			private sealed class ValidationState
			{
				public bool HasAggregateOrHaving;
				public bool HasRecursiveReference;

				public ValidationState()
				{
				}
			}
		}

		public RecursiveCteValidation()
		{
		}

		/// <summary>
		/// Each CTE is checked with a fresh validator bound to its own name, so only a
		/// self-reference counts as recursion and a reference to another CTE does not. An empty
		/// collection does nothing.
		/// </summary>
		public void ValidateRecursiveCtes(SqlCollection<SqlCommonTableExpression> ctes)
		{
			for (int i = 0; i < ctes.Size(); i++)
			{
				SqlCommonTableExpression cte = ctes.Get(i);
				string name = cte.GetName();
				RecursiveCteValidation.RecursiveCteValidator validator = new RecursiveCteValidation.RecursiveCteValidator(name);
				SqlQueryStatement query = cte.GetQuery();
				SqlParser parser = new SqlParser(query);
				validator.Modify(parser);
			}
		}
	}

	/// <summary>
	/// Replaces each table reference that names a CTE with a table carrying the CTE's query, and
	/// removes the WITH clause from the outer SELECT.
	/// </summary>
	internal sealed class CteInliner: SqlModifier
	{
		/// <summary>
		/// Cache of inlined CTE bodies keyed by lower-cased name, so each CTE is cloned and inlined
		/// once and that query object is reused for every later reference.
		/// </summary>
		private KeyValueMap<string, SqlQueryStatement> inlinedQueries = new KeyValueMap<string, SqlQueryStatement>();
		/// <summary>
		/// Lower-cased names of the CTEs whose bodies are being inlined right now. The value is 0
		/// on entry and becomes 1 when the body refers to the CTE again, which marks it recursive.
		/// </summary>
		private KeyValueMap<string, int> pendingCtes = new KeyValueMap<string, int>();
		/// <summary>
		/// Built once, from the first plain SELECT that Modify sees; later selects, including CTE
		/// bodies being inlined, leave it unchanged.
		/// </summary>
		private KeyValueMap<string, SqlCommonTableExpression> cteMap;
		private SqlCollection<SqlCommonTableExpression> withClause;

		public CteInliner()
		{
		}

		protected override bool Modify(SqlStatement statement)
		{
			if (!(statement is SqlSelectStatement) && !(statement is SqlSelectUnionStatement))
			{
				return false;
			}
			if (statement is SqlSelectStatement)
			{
				// Only the first SELECT supplies the WITH clause and the index. Once cteMap is
				// set, later statements keep whatever WITH clause they have.
				if (this.withClause == null)
				{
					this.withClause = statement.GetWithClause();
				}
				if (this.cteMap == null)
				{
					this.IndexCtes(this.withClause);
					// The outer WITH clause is removed once indexed, since its entries are now
					// reached only through cteMap.
					statement.SetWithClause(null);
				}
			}
			return base.Modify(statement);
		}

		protected override SqlTable Visit(SqlTable table)
		{
			// The base visit runs first, so the table's nested parts are rewritten before the
			// table itself is replaced.
			table = base.Visit(table);
			SqlCommonTableExpression cte = this.FindCte(table.GetName());
			if (cte != null)
			{
				string key = table.GetName().ToLower();
				if (!this.pendingCtes.ContainsKey(key))
				{
					// Trace for WITH r AS (SELECT 1 UNION ALL SELECT n FROM r) SELECT * FROM r.
					// The outer reference marks r pending with 0. Inlining the body visits the
					// inner r, finds it pending and sets 1 without replacing it. So isRecursive is
					// true and the union body is wrapped as a UnionStatement carrying that flag.
					SqlQueryStatement query = this.inlinedQueries.Get(key);
					if (query == null)
					{
						this.pendingCtes.Set(key, 0);
						query = this.InlineQuery(cte.GetQuery());
						bool isRecursive = this.pendingCtes.Get(key) > 0;
						// The pending mark is removed before caching, so a later, separate
						// reference is served from the cache rather than treated as recursive.
						this.pendingCtes.Remove(key);
						if (query is SqlSelectUnionStatement)
						{
							// Only union bodies are wrapped with the CTE name and recursive flag;
							// a plain SELECT body is cached as returned.
							query = new UnionStatement((SqlSelectUnionStatement)query, cte.GetName(), isRecursive);
						}
						this.inlinedQueries.Set(key, query);
					}
					table = this.CreateTable(table, cte.GetName(), query);
				}
				else
				{
					// A reference met while its own CTE is being inlined stays a plain table,
					// which stops inlining from repeating without end.
					this.pendingCtes.Set(key, 1);
				}
			}
			return table;
		}

		protected override SqlColumn Visit(SqlColumn column)
		{
			// Columns are rewritten only when their table's alias matches a CTE name; columns with
			// no table, an empty alias or a non-CTE alias come back unchanged.
			if (column.GetTable() == null)
			{
				return column;
			}
			string alias = column.GetTable().GetAlias();
			if (NameComparer.IsEmpty(alias))
			{
				return column;
			}
			SqlCommonTableExpression cte = this.FindCte(alias);
			if (cte == null)
			{
				return column;
			}
			if (column is SqlWildcardColumn)
			{
				// Wildcard and general columns get a new table built by ReplaceTable from the
				// CTE's original query, not from the cached inlined one; every other column kind
				// goes to the base visitor.
				SqlTable table = this.Visit(column.GetTable());
				column = new SqlWildcardColumn(this.ReplaceTable(table, cte));
			}
			else if (column is SqlGeneralColumn)
			{
				SqlTable table = this.Visit(column.GetTable());
				column = new SqlGeneralColumn(this.ReplaceTable(table, cte), column.GetColumnName(), column.GetAlias(), column.GetValueExpr(), column.HasAlias());
			}
			else
			{
				column = base.Visit(column);
			}
			return column;
		}

		private SqlQueryStatement InlineQuery(SqlQueryStatement query)
		{
			// Works on a clone so the CTE definition is not changed. Running this same modifier
			// over the clone inlines any CTEs the body refers to, sharing the cache and the
			// pending set.
			SqlParser parser = new SqlParser((SqlStatement)query.Clone());
			base.Modify(parser);
			return parser.GetSelect();
		}

		private void IndexCtes(SqlCollection<SqlCommonTableExpression> ctes)
		{
			// Keys are lower-cased here and FindCte lowers its argument the same way, so CTE
			// lookups ignore case.
			this.cteMap = new KeyValueMap<string, SqlCommonTableExpression>();
			foreach (SqlCommonTableExpression current in ctes)
			{
				string key = current.GetName().ToLower();
				this.cteMap.Set(key, current);
			}
		}

		private SqlCommonTableExpression FindCte(string name)
		{
			string key = name.ToLower();
			SqlCommonTableExpression result = this.cteMap.Get(key);
			return result;
		}

		private SqlTable ReplaceTable(SqlTable table, SqlCommonTableExpression cte)
		{
			SqlTable result = this.CreateTable(table, cte.GetName(), cte.GetQuery());
			return result;
		}

		private SqlTable CreateTable(SqlTable table, string name, SqlQueryStatement query)
		{
			// Copies catalog, schema, alias, joins, table-valued function, cross apply and pivot
			// from the reference, and replaces only the name and the query.
			SqlTable result = SqlTable.CreateBuilder(table.GetCatalog(), table.GetSchema(), name).SetAlias(table.GetAlias()).SetJoin(table.GetJoin()).SetNestedJoin(table.GetNestedJoin()).SetQuery(query).SetTableValueFunction(table.GetTableValueFunction()).SetCrossApply(table.GetCrossApply()).SetPivot(table.GetPivot()).Build();
			return result;
		}
	}

	internal class Assertions
	{
		public Assertions()
		{
		}

		/// <summary>
		/// Passes the condition and the fixed label Assertion to ReportFailure.
		/// </summary>
		public static void Check(bool condition)
		{
			Assertions.ReportFailure(condition, "Assertion");
		}

		public static void ReportFailure(bool condition, string message)
		{
		}
	}

	/// <summary>
	/// Join executor that opens one IResultSet per joined table. OpenCursor picks either a query to
	/// run or the pushed path, and the overridden cursor hooks then read the result row by row or
	/// page by page.
	/// </summary>
	internal class PushedJoinResultSet: JoinExecutorBase<IResultSet>
	{
		private IDataAccess dataAccess;
		private ExecutionScope scope;
		/// <summary>
		/// Set by ResetCursor and by a successful ReadTotalCount, and cleared when FetchRow finds
		/// no row; FetchRow returns nothing while it is false.
		/// </summary>
		private bool cursorOpen;
		private bool isSemiJoin;
		private bool useMirorelTime;

		internal PushedJoinResultSet(IDataAccess dataAccess, ExecutionScope scope, SqlTable table, JoinType joinType, ReentryGuard guard, bool flag, IQueryContext context): base(table, joinType, guard, flag, context)   {
			this.dataAccess = dataAccess;
			this.scope = scope;
			// The LEFT_SEMI flag is passed to every rewrite and sends pushed queries to the
			// scope's semi-join access.
			this.isSemiJoin = (joinType == JoinType.LEFT_SEMI);
			// Read once from the connection option, default false, and given to every ValueHolder
			// that FetchRow creates.
			this.useMirorelTime = scope.GetConnection().GetBoolOption(DbOptions.UseMIRORELTime, false);
		}

		protected override ColumnInfo[] ResolveColumns(IResultSet resultSet, JoinContext2 context)
		{
			return resultSet.GetMetadata();
		}

		protected override void CloseCursor(IResultSet resultSet)
		{
			if (resultSet != null)
			{
				resultSet.Close();
			}
		}

		protected override IResultSet OpenCursor(JoinContext2 context, SqlTable table, ColumnInfo[] columns, IRowCollection row, int behavior)
		{
			// Decides what to run, in this order: a pivot builds a pivot query; a nested join is
			// either pushed whole or rewritten; a table-valued function goes to ExecutePushed;
			// otherwise the table's own sub-query is used, if it has one. Log messages are
			// composed only while DebugLog is enabled.
			string message = DebugLog.Enabled ? ("Composing query to push into '" + this.dataAccess + "'") : "";
			bool pushJoin = false;
			SqlQueryStatement query = null;
			if (table.GetPivot() != null)
			{
				// The first rewritten statement is the pivot source, and its columns decide the
				// pivot names. BuildPivotQuery may return null, and execution then goes to
				// ExecutePushed.
				IRewriteResult rewritten = context.Rewrite(this.isSemiJoin, false, table);
				SqlParser[] statements = rewritten.GetStatements();
				query = statements[0].GetSelect();
				string[] names = this.GetPivotColumnNames(query.GetColumns(), table, context, columns, row);
				query = context.BuildPivotQuery(query, table, names);
				if (query != null && DebugLog.Enabled)
				{
					bool isPivot = table.GetPivot().GetType() == PIVOTType.PIVOT;
					message = string.Concat(new object[]
					{
						"*** Construct and execute internal ",
						isPivot ? "pivot" : "unpivot",
						" query ***\n\t",
						query
					});
				}
			}
			else
			{
				if (table.GetNestedJoin() != null)
				{
					string name = table.GetName();
					// A nested join whose table name starts with the fixed prefix is pushed whole;
					// query stays null, so ExecutePushed handles it.
					bool isPushedJoin = !NameComparer.IsEmpty(name) && name.StartsWith("mj1234567890");
					if (isPushedJoin)
					{
						pushJoin = true;
					}
					else
					{
						IRewriteResult rewritten = context.Rewrite(this.isSemiJoin, false, table);
						SqlParser[] statements = rewritten.GetStatements();
						query = statements[0].GetSelect();
					}
					if (DebugLog.Enabled)
					{
						message = (pushJoin ? "*** Pushing join ***" : "*** Executing nested join ***");
					}
				}
				else
				{
					if (table.IsFunctionValueTable())
					{
						if (DebugLog.Enabled)
						{
							message = "*** Executing TVF-query ***";
						}
					}
					else
					{
						// Sub-query tables include CTE bodies inlined by CteInliner, which arrive
						// as UnionStatement when the body was a union.
						query = table.GetQuery();
						if (query != null)
						{
							if (DebugLog.Enabled)
							{
								if (query is UnionStatement)
								{
									bool isRecursive = ((UnionStatement)query).IsAll();
									string cteName = ((UnionStatement)query).GetOperator();
									message = string.Concat(new object[]
									{
										"*** Executing ",
										isRecursive ? "recursive " : "union ",
										"CTE query of name '",
										cteName,
										"' ***\n\t",
										query
									});
								}
								else
								{
									message = "*** Executing sub-query ***\n\t" + query;
								}
							}
							// For a full execution the table is registered with the join context.
							// If its parent only asks for metadata, behavior is lowered to 2 so
							// the sub-query does not fetch rows.
							bool notSchemaOnly = behavior != 2;
							if (notSchemaOnly)
							{
								context.RegisterTable(table);
								bool schemaOnlyParent = context.IsSchemaOnly(table);
								if (schemaOnlyParent)
								{
									behavior = 2;
									if (DebugLog.Enabled)
									{
										message = "*** Executing sub-query (schema-only parent query detected) ***\n\t" + query;
									}
								}
							}
						}
					}
				}
			}
			IResultSet result = null;
			Exception error = null;
			try
			{
				DebugLog.Enter(message);
				// Select, union and composite queries run through ExecuteStatement; everything
				// else, including a null query, goes to ExecutePushed. DebugLog.Leave receives any
				// exception, which is then rethrown unchanged.
				result = ((query != null && (query is SqlSelectStatement || query is SqlSelectUnionStatement || query is CompositeQueryStatement)) ? this.ExecuteStatement(query, row, behavior, context) : this.ExecutePushed(table, context, behavior));
				return result;
			}
			catch (Exception ex)
			{
				error = ex;
				throw;
			}
			finally
			{
				DebugLog.Leave(error, result);
			}
		}

		/// <summary>
		/// PIVOT always needs the source column names. UNPIVOT needs them only when the select list
		/// has a wildcard, and otherwise null is returned.
		/// </summary>
		private string[] GetPivotColumnNames(SqlCollection<SqlColumn> selectColumns, SqlTable table, JoinContext2 context, ColumnInfo[] columns, IRowCollection row)
		{
			bool needsColumns = table.GetPivot().GetType() == PIVOTType.PIVOT;
			if (!needsColumns)
			{
				foreach (SqlColumn column in selectColumns)
				{
					bool isWildcard = column is SqlWildcardColumn || NameComparer.AreEqual(column.GetColumnName(), "*");
					if (isWildcard)
					{
						needsColumns = true;
						break;
					}
				}
			}
			ColumnInfo[] sourceColumns = null;
			if (needsColumns)
			{
				bool isSourceTable = table.IsSourceTable();
				if (isSourceTable)
				{
					// Source tables take their columns from the catalog. Other tables are opened
					// again through OpenCursor, on a copy without the pivot and with behavior 2,
					// and only the metadata is read.
					sourceColumns = this.scope.GetConnection().GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
				}
				else
				{
					SqlTable unpivotedTable = SqlTable.CreateBuilder(table.GetCatalog(), table.GetSchema(), table.GetName()).SetAlias(table.GetAlias()).SetJoin(table.GetJoin()).SetNestedJoin(table.GetNestedJoin()).SetQuery(table.GetQuery()).SetTableValueFunction(table.GetTableValueFunction()).SetCrossApply(table.GetCrossApply()).SetPivot(null).Build();
					sourceColumns = this.OpenCursor(context, unpivotedTable, columns, row, 2).GetMetadata();
				}
			}
			string[] result;
			if (sourceColumns == null)
			{
				result = null;
			}
			else
			{
				string[] names = new string[sourceColumns.Length];
				HashSet<string> seenNames = new HashSet<string>();
				for (int i = 0; i < sourceColumns.Length; i++)
				{
					ColumnInfo columnInfo = sourceColumns[i];
					// A column alias wins over the column name. Duplicates are found ignoring
					// case: Amount and AMOUNT both lower to amount, so the second is reported
					// against a table named by the pivot alias, and the name is still stored at
					// its position.
					string name = NameComparer.IsEmpty(columnInfo.GetColumnAlias()) ? columnInfo.GetColumnName() : columnInfo.GetColumnAlias();
					string lowerName = name.ToLower();
					bool isDuplicate = seenNames.Contains(lowerName);
					if (isDuplicate)
					{
						string alias = table.GetPivot().GetAlias();
						ColumnResolver.ReportDuplicateColumn(name, SqlTable.CreateBuilder(alias).Build());
					}
					seenNames.Add(lowerName);
					names[i] = name;
				}
				result = names;
			}
			return result;
		}

		private IResultSet ExecutePushed(SqlTable table, JoinContext2 context, int behavior)
		{
			// An empty table returns an empty result at once, unless some source under its alias
			// is derived; then normal execution continues.
			bool isEmptyTable = ODataProvider.EmptyResultHelper.IsEmptyTable(table);
			if (isEmptyTable)
			{
				bool hasDerivedSource = false;
				using (ItemEnumerator<IRowSource2> sources = context.GetSources(table.GetAlias()).GetItems())
				{
					while (sources.MoveNext())
					{
						bool isDerived = sources.Current.IsDerived();
						if (isDerived)
						{
							hasDerivedSource = true;
							break;
						}
					}
				}
				if (!hasDerivedSource)
				{
					return ODataProvider.EmptyResultHelper.CreateEmpty();
				}
			}
			// Built-in table functions run in process; this is the only branch that reaches the
			// final return.
			bool isBuiltinFunction = BuiltinTableFunctions.IsBuiltin(table);
			IResultSet result;
			if (isBuiltinFunction)
			{
				SqlTableValues tableValueFunction = table.GetTableValueFunction();
				result = BuiltinTableFunctions.Execute(tableValueFunction);
			}
			else
			{
				IDataStatement selectStatement = context.GetQueryContext().GetSelectList();
				bool isRequest = selectStatement is ExecutionRequest;
				if (isRequest)
				{
					// When the current select list is an ExecutionRequest that already holds a
					// result for this table's name, that result is reused instead of querying
					// again.
					IResultReader cachedResult = ((ExecutionRequest)selectStatement).FindResult(table.GetName());
					if (cachedResult != null)
					{
						return cachedResult;
					}
				}
				IDataConnection2 connection = this.scope.GetConnection();
				IRewriteResult rewritten = context.Rewrite(this.isSemiJoin, false, table);
				// The page size from the rewrite replaces this executor's page size before any
				// result set is opened.
				this.ResetPageSize(rewritten.GetPageSize());
				SqlParser[] statements = rewritten.GetStatements();
				// Metadata-only case: a source table is answered from catalog columns and no query
				// is sent; any other table still sends its query, but with behavior 2.
				bool schemaOnly = context.IsSchemaOnly(table);
				if (schemaOnly)
				{
					bool isSourceTable = table.IsSourceTable();
					if (isSourceTable)
					{
						bool logEnabled = DebugLog.Enabled;
						if (logEnabled)
						{
							DebugLog.Write((statements.Length > 1) ? "!!! Sliced pushed query suppressed because the empty resultset is expected. Metadata request only !!!" : ("!!! Pushed query suppressed because the empty resultset is expected. Metadata request only !!! -> \n\t" + statements[0].GetSelect()));
						}
						ColumnInfo[] columns = connection.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
						ColumnInfo[] metaInfos = EvdeFen.Sql.InfoUtilities.ConvertToMetaInfos(columns);
						return this.CreateMetadataOnlyResult(metaInfos);
					}
					behavior = 2;
					bool logEnabled2 = DebugLog.Enabled;
					if (logEnabled2)
					{
						DebugLog.Write("!!! Pushed query assigned with CCmdBehavior.SCHEMA_ONLY because the empty resultset is expected !!! -> \n\t" + statements[0].GetSelect());
					}
				}
				// Evaluation is needed when the join context or the rewrite asks for it. The flag
				// is handed to the sliced path, and below it sends the request back through the
				// scope instead of straight to the data access.
				bool reenter = context.RequiresEvaluation(table) || rewritten.NeedsEvaluation();
				// More than one rewritten statement, or an OFFSET in the query, makes the result
				// sliced; if the sliced set reports no metadata, the table's catalog columns are
				// returned instead.
				bool isSliced = statements.Length > 1 || context.GetQueryContext().HasOffset();
				if (isSliced)
				{
					IResultSet slicedResult = new SlicedResultSet(context, statements, table, this.isSemiJoin, this.dataAccess, this.scope, behavior, reenter);
					bool noMetadata = slicedResult.GetMetadata() == null;
					if (noMetadata)
					{
						ColumnInfo[] columns2 = connection.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
						ColumnInfo[] metaInfos2 = EvdeFen.Sql.InfoUtilities.ConvertToMetaInfos(columns2);
						return this.CreateMetadataOnlyResult(metaInfos2);
					}
					return slicedResult;
				}
				else
				{
					bool notSchemaOnly = behavior != 2;
					if (notSchemaOnly)
					{
						// For a full execution with a random slicing spec, the first statement is
						// wrapped in a CountedCompositeQuery limited by the spec, and its table is
						// mapped to this table's info. A null result from ExecuteSliced falls
						// through to the ordinary pushed query.
						object slicing = context.GetQueryContext().GetWhere().GetSlicing(table);
						bool isSlicingSpec = slicing is SlicingSpec;
						if (isSlicingSpec)
						{
							SlicingSpec spec = (SlicingSpec)slicing;
							bool isRandom = spec.IsRandom();
							if (isRandom)
							{
								CompositeQueryStatement composite = new CountedCompositeQuery(spec.GetLimit());
								composite.AddQuery(statements[0].GetSelect());
								context.GetQueryContext().GetSelectList().MapTable(statements[0].GetSelect().GetTable(), context.GetQueryContext().GetSelectList().GetTableInfo(table));
								bool logEnabled3 = DebugLog.Enabled;
								if (logEnabled3)
								{
									DebugLog.Write("*** Slicing the pushed query vertically *** -> \n\t" + statements[0].GetSelect());
								}
								IResultSet slicedResult2 = this.ExecuteSliced(composite, behavior, context, reenter);
								bool succeeded = slicedResult2 != null;
								if (succeeded)
								{
									return slicedResult2;
								}
								bool logEnabled4 = DebugLog.Enabled;
								if (logEnabled4)
								{
									DebugLog.Write("*** (Warning!) Slicing the pushed query vertically did not succeed *** -> \n\t" + statements[0].GetSelect());
								}
							}
						}
					}
					// The request is built from the first statement and registered with the scope
					// before any of the branches below run it.
					ExecutionRequest request = this.scope.CreateStatement(context.GetQueryContext().GetSelectList(), statements[0], null, context.GetQueryContext().GetScope());
					bool logEnabled5 = DebugLog.Enabled;
					if (logEnabled5)
					{
						SqlQueryStatement sqlQueryStatement = statements[0].GetSelect();
						string text = (sqlQueryStatement == null) ? statements[0].GetOriginal() : sqlQueryStatement.ToString();
						DebugLog.Write(string.Concat(new string[]
						{
							"*** Pushed query ",
							(reenter ? "(re-entering ExecModel for evaluation) " : ""),
							(behavior == 2) ? "(schema only) " : "",
							"*** -> \n\t",
							text,
							"\n"
						}));
					}
					this.scope.RegisterStatement(request);
					if (reenter)
					{
						return this.scope.ExecuteQuery(request, request.GetQueryParameters(), behavior);
					}
					// Semi joins use the scope's semi-join access; all other joins use the access
					// given to the constructor.
					IDataAccess targetAccess = this.isSemiJoin ? this.scope.GetSemiJoinAccess() : this.dataAccess;
					DebugLog.WriteParameters(request.GetQueryParameters(), "Pushed parameters: ");
					bool isFunctionTable = table.IsFunctionValueTable();
					// A pass-through function marks the request as pass-through and runs on
					// targetAccess. Otherwise, unless the connection property or the request
					// already enables pass-through, the function must either be one
					// ServerFunctionDataAccess supports, which then runs it, or be named in the
					// ServerSideFunctions option. Any other function throws.
					if (isFunctionTable)
					{
						bool passThrough = connection.GetBoolProperty("", false) || request.GetQueryPassThrough();
						bool isPassThroughFunction = ColumnResolver.IsPassThroughFunction(table);
						if (isPassThroughFunction)
						{
							request.SetQueryPassThrough(true);
						}
						else
						{
							if (!passThrough)
							{
								bool isServerFunction = ServerFunctionDataAccess.Supports(table);
								if (isServerFunction)
								{
									return ((IDataAccess)new ServerFunctionDataAccess(connection, connection.GetReadAccess())).ExecuteQuery(request, request.GetQueryParameters(), behavior);
								}
								string[] serverSideFunctions = connection.GetStringOptions(DbOptions.ServerSideFunctions, null);
								bool isServerSide = false;
								// The loop stops at the first matching name; a null option list
								// skips it and leaves isServerSide false.
								for (int i = 0; serverSideFunctions != null && i < serverSideFunctions.Length && !isServerSide; i++)
								{
									string functionName = serverSideFunctions[i];
									isServerSide = NameComparer.AreEqual(table.GetName(), functionName);
								}
								if (!isServerSide)
								{
									throw new Exception("Table value function [" + table.GetName() + "] is not supported");
								}
							}
						}
					}
					return targetAccess.ExecuteQuery(request, request.GetQueryParameters(), behavior);
				}
			}
			return result;
		}

		private IResultSet CreateMetadataOnlyResult(ColumnInfo[] columns)
		{
			return new PushedJoinResultSet.MetadataOnlyResultSet(columns);
		}

		private IResultSet ExecuteSliced(CompositeQueryStatement composite, int behavior, JoinContext2 context, bool reenter)
		{
			// Wraps the composite in a request and lets the WHERE context run it sliced; a null
			// result tells the caller to fall back.
			ExecutionRequest request = this.scope.CreateStatement(context.GetQueryContext().GetSelectList(), new SqlParser(composite), null, null);
			IResultSet result = context.GetQueryContext().GetWhere().ExecuteSliced(request, behavior, this.scope, this.scope.GetConnection());
			return result;
		}

		private ConditionVisitor CreateConditionVisitor(SqlQueryStatement query, JoinContext2 context)
		{
			// This visitor is not bound to a row; it is evaluated once against the whole query
			// context.
			ConditionVisitor visitor = context.GetConditionVisitor(query);
			if (visitor != null)
			{
				visitor.Evaluate(context.GetQueryContext());
			}
			return visitor;
		}

		private ConditionVisitor CreateBoundConditionVisitor(SqlQueryStatement query, JoinContext2 context, IRowCollection row)
		{
			// This visitor is bound to the current outer row, so its conditions use that row's
			// values.
			ConditionVisitor visitor = context.GetConditionVisitor(query);
			if (visitor != null)
			{
				visitor.ApplyContext(row);
			}
			return visitor;
		}

		protected bool GetUseMirorelTime()
		{
			return this.useMirorelTime;
		}

		protected IResultSet ExecuteStatement(SqlQueryStatement query, IRowCollection row, int behavior, JoinContext2 context)
		{
			// A single-table inner join attaches a condition visitor, bound to the outer row when
			// one is given, and always evaluates. Otherwise only a column-select may evaluate.
			// With the default modifier and no dummy-table sub-query column it bypasses the scope
			// and runs on the data access with behavior 0, ignoring the requested behavior;
			// failing that, it evaluates unless its modifier is special. Any other query runs with
			// evaluate false.
			ExecutionRequest request = this.scope.CreateStatement(context.GetQueryContext().GetSelectList(), new SqlParser(query), null, null);
			bool evaluate = false;
			bool singleTableInner = this.IsSingleTableInner();
			if (singleTableInner)
			{
				ConditionVisitor visitor = (row == null) ? this.CreateConditionVisitor(query, context) : this.CreateBoundConditionVisitor(query, context, row);
				if (visitor != null)
				{
					request.SetConditionVisitor(visitor);
				}
				evaluate = true;
			}
			else
			{
				bool isColumnSelect = query is ColumnSelectStatement;
				if (isColumnSelect)
				{
					ColumnSelectStatement columnSelect = (ColumnSelectStatement)query;
					bool isDefault = columnSelect.IsDefaultModifier();
					if (isDefault)
					{
						bool canPush = this.CanPushDirectly(query);
						if (canPush)
						{
							bool logEnabled = DebugLog.Enabled;
							if (logEnabled)
							{
								DebugLog.Write("*** Part of the mocked query pushed directly to provider  -> \n\t" + query);
							}
							DebugLog.WriteParameters(request.GetQueryParameters(), "Pushed parameters: ");
							return this.dataAccess.ExecuteQuery(request, request.GetQueryParameters(), 0);
						}
					}
					evaluate = !columnSelect.IsSpecialModifier();
				}
			}
			return this.scope.Execute(request, behavior, evaluate);
		}

		private bool CanPushDirectly(SqlQueryStatement query)
		{
			// Returns false as soon as a sub-query column reads from a dummy table; a query with
			// no such column, including one with no columns at all, can be pushed.
			foreach (SqlColumn column in query.GetColumns())
			{
				bool isSubQuery = column is SqlSubQueryColumn;
				if (isSubQuery)
				{
					SqlSubQueryExpression subQueryExpression = (SqlSubQueryExpression)column.GetExpr();
					SqlQueryStatement subQuery = subQueryExpression.GetQuery();
					bool isDummy = subQuery.GetTable() != null && SqlUtilities.IsDummyTable(subQuery.GetTable().GetName());
					if (isDummy)
					{
						return false;
					}
				}
			}
			return true;
		}

		protected override void ResetCursor(IResultSet resultSet)
		{
			// Rewinds to before the first row and reopens the cursor, so FetchRow yields rows
			// again.
			resultSet.Absolute(PagedResultSet2.BeforeStart);
			this.cursorOpen = true;
		}

		protected override IRowCollection FetchRow(IResultSet resultSet, IRowCollection row)
		{
			// A missing result set, a closed cursor or no further row ends iteration and closes
			// the cursor. Otherwise each column is appended to the supplied row as a ValueHolder
			// typed from the metadata, so the row grows by the column count on each fetch.
			bool noRow = resultSet == null || !this.cursorOpen || !resultSet.Next();
			IRowCollection result;
			if (noRow)
			{
				this.cursorOpen = false;
				result = null;
			}
			else
			{
				ColumnInfo[] metadata = resultSet.GetMetadata();
				for (int i = 0; i < metadata.Length; i++)
				{
					int dataType = metadata[i].GetDataType();
					object value = resultSet.GetValue(i);
					row.AddValue(new ValueHolder(value, dataType, this.useMirorelTime));
				}
				result = row;
			}
			return result;
		}

		protected override int ReadCachedCount(IResultSet resultSet)
		{
			// Positions at index -1 of the current page to read how many rows it holds; -1 means
			// the page could not be positioned.
			bool positioned = ((IPageResult)resultSet).SetIndexWithinPage(-1);
			int result;
			if (positioned)
			{
				result = ((IPageResult)resultSet).GetRowsInPage();
			}
			else
			{
				result = -1;
			}
			return result;
		}

		protected override int ReadTotalCount(IResultSet resultSet)
		{
			// Moves to the next page before counting. When that page exists, the cursor is
			// reopened so fetching continues there; otherwise the result is -1.
			bool hasNextPage = ((IPageResult)resultSet).NextPage() && ((IPageResult)resultSet).SetIndexWithinPage(-1);
			int result;
			if (hasNextPage)
			{
				this.cursorOpen = true;
				result = ((IPageResult)resultSet).GetRowsInPage();
			}
			else
			{
				result = -1;
			}
			return result;
		}

		protected override void SetPageWatcher(IResultSet resultSet, INextPageWatcher watcher)
		{
			resultSet.AddNextPageWatcher(watcher);
		}

		/// <summary>
		/// Result set with no rows that only exposes column metadata: every move returns false,
		/// values are null, the row count is 0 and Close does nothing.
		/// </summary>
		private sealed class MetadataOnlyResultSet: IResultSet
		{
			private ColumnInfo[] columns;

			public MetadataOnlyResultSet(ColumnInfo[] source)
			{
				this.columns = source;
				// A null source gives zero columns rather than a null array.
				bool isNull = source == null;
				ColumnInfo[] empty;
				if (isNull)
				{
					empty = new ColumnInfo[0];
					this.columns = empty;
				}
				else
				{
					// Columns whose IsPseudoColumn extra info equals true are hidden. The array is
					// replaced only when at least one column was dropped, so GetMetadata and
					// GetColumnCount agree on the visible columns.
					ItemList2<ColumnInfo> visibleColumns = new ItemList2<ColumnInfo>();
					foreach (ColumnInfo columnInfo in source)
					{
						string info = columnInfo.GetExtraInfo("IsPseudoColumn");
						bool isPseudo = NameComparer.AreEqual(info, "true");
						if (!isPseudo)
						{
							visibleColumns.Add(columnInfo);
						}
					}
					bool hasPseudo = visibleColumns.Count() < this.columns.Length;
					if (hasPseudo)
					{
						this.columns = visibleColumns.ToArray(typeof(ColumnInfo));
					}
				}
			}

			public bool Previous()
			{
				return false;
			}

			public bool Next()
			{
				return false;
			}

			public bool Absolute(int position)
			{
				return false;
			}

			public void Close()
			{
			}

			public ColumnInfo[] GetMetadata()
			{
				return this.columns;
			}

			public object GetValue(int index)
			{
				return null;
			}

			public object GetValue(int index, int dataType)
			{
				return null;
			}

			public int GetColumnCount()
			{
				return this.columns.Length;
			}

			public int GetRowsAffected()
			{
				return 0;
			}

			public void AddNextPageWatcher(INextPageWatcher watcher)
			{
			}
		}
	}
}
