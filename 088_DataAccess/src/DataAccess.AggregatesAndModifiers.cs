/*
 * Works out result types for the SQL engine's aggregate functions, and inspects, rewrites and
 * routes parsed SQL statements. The aggregate classes share AggregateFunctionBase, whose Prepare
 * sets the result column type before evaluation, while each Evaluate returns a simple value from
 * its arguments. SqlQueryItem answers named keys by rebuilding parts of a parser's statement as
 * text. SqlPseudoColumnModifier and SqlParameterizer are SqlModifier visitors: the first flags
 * configured pseudo columns and functions inside criteria, and the second normalizes table names
 * and replaces literal values in the column list with generated named parameters. StatementFactory
 * parses command text and picks a QueryExecutor for each statement, letting a configured factory
 * answer first.
 */
using EvdeFen.Sql;
using StatementType = EvdeFen.Sql.StatementType;
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.IO;

namespace DataAccess
{
	/// <summary>
	/// Base for single-argument aggregates. It stores whether the function runs server side and
	/// resolves the result type in Prepare.
	/// </summary>
	internal abstract class AggregateFunctionBase : FunctionBase
	{
		/// <summary>
		/// The name, declared return type code and serverSide flag come from each subclass. A
		/// declared code of -99 makes Prepare derive the type from the argument.
		/// </summary>
		public AggregateFunctionBase(string name, int returnType, bool serverSide) : base(name, returnType, 1, 1)
		{
			this.serverSide = serverSide;
		}

		/// <summary>
		/// Builds the result column description before evaluation. The argument's type is consulted
		/// only when the declared type is -99; otherwise the declared code is used as is.
		/// </summary>
		public override IFunctionArg Prepare(IFunctionArg[] args)
		{
			int num = base.GetReturnDataType();
			if (num == -99 && base.IsAggregateFunction())
			{
				// Aggregates with a derived type accept exactly one argument. Zero or two
				// arguments raise an error naming the function.
				if (args.Length != 1)
				{
					throw ErrorFactory3.Create("Function", ErrorFactory3.Format("Wrong list of parameters in the aggregate function {0}", new object[]
					{
						base.GetName()
					}), new string[0]);
				}
				// The static binding wins over the dynamic one. If the argument has neither, the
				// type stays -99 and only the name rules below can change it.
				if (args[0].GetStaticBinding() != null)
				{
					num = args[0].GetStaticBinding().GetDataType();
				}
				else if (args[0].GetDynamicBinding() != null)
				{
					num = args[0].GetDynamicBinding().GetDataType();
				}
				// SUM widens its input type code: 2 becomes 11, and 10 or 11 become 12. So SUM
				// over a code 11 column reports 12, and any other code passes through unchanged.
				if (StringUtil.EqualsIgnoreCase("SUM", base.GetName()))
				{
					if (num == 2)
					{
						num = 11;
					}
					else if (num == 10 || num == 11)
					{
						num = 12;
					}
				}
				else if (StringUtil.EqualsIgnoreCase("AVG", base.GetName()) || StringUtil.EqualsIgnoreCase("MEDIAN", base.GetName()))
				{
					// AVG and MEDIAN keep codes 5, 6, 7 and 17 and map every other code to 8. For
					// example, an argument of code 2 gives 8, and an unbound argument (-99) also
					// gives 8.
					if (num != 5 && num != 6 && num != 7 && num != 17)
					{
						num = 8;
					}
				}
				else if (StringUtil.EqualsIgnoreCase("COUNT", base.GetName()))
				{
					num = 11;
				}
			}
			// The function name serves as both column name and alias. Ordinal -1 and empty
			// catalog, schema and table names mark the value as not read from a table column.
			return new CastFunctionArg(new MetaInfo(-1, "", "", "", "", base.GetName(), base.GetName(), num, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null), null);
		}

		public override bool IsAggregateFunction()
		{
			return true;
		}

		public override bool IsServerSideFunction()
		{
			return this.serverSide;
		}

		public override bool IsDeterministic()
		{
			return true;
		}

		/// <summary>
		/// Each subclass returns a value from the given arguments only; none of the shown
		/// implementations reads the context.
		/// </summary>
		public abstract override object Evaluate(FunctionEvaluationContext context, object[] args);

		private bool serverSide;
	}
	internal sealed class CountFunction : AggregateFunctionBase
	{
		public CountFunction(bool serverSide) : base("COUNT", 11, serverSide)
		{
		}

		/// <summary>
		/// Returns 1 whatever the arguments are, including null or empty arrays.
		/// </summary>
		public override object Evaluate(FunctionEvaluationContext context, object[] args)
		{
			return 1;
		}
	}
	internal sealed class CountBigFunction : AggregateFunctionBase
	{
		public CountBigFunction(bool serverSide) : base("COUNT_BIG", 12, serverSide)
		{
		}

		/// <summary>
		/// Same constant 1 as COUNT; only the name and the declared type code 12 differ.
		/// </summary>
		public override object Evaluate(FunctionEvaluationContext context, object[] args)
		{
			return 1;
		}
	}
	internal sealed class SumFunction : AggregateFunctionBase
	{
		public SumFunction(bool serverSide) : base("SUM", -99, serverSide)
		{
		}

		/// <summary>
		/// Passes the first argument through unchanged. A null or empty argument array yields null.
		/// </summary>
		public override object Evaluate(FunctionEvaluationContext context, object[] args)
		{
			if (args != null && args.Length != 0)
			{
				return args[0];
			}
			return null;
		}
	}
	internal sealed class AverageFunction : AggregateFunctionBase
	{
		public AverageFunction(bool serverSide) : base("AVG", -99, serverSide)
		{
		}

		/// <summary>
		/// Converts the first argument to double, with 0.0 as the fallback. With no arguments it
		/// returns a boxed int 0 rather than a double.
		/// </summary>
		public override object Evaluate(FunctionEvaluationContext context, object[] args)
		{
			if (args != null && args.Length != 0)
			{
				return FunctionBase.ValueHelper.GetValueAsDouble(args[0], 0.0);
			}
			return 0;
		}
	}
	internal sealed class MinFunction : AggregateFunctionBase
	{
		public MinFunction(bool serverSide) : base("MIN", -99, serverSide)
		{
		}

		/// <summary>
		/// Like SUM, returns the first argument unchanged, or null when there is none.
		/// </summary>
		public override object Evaluate(FunctionEvaluationContext context, object[] args)
		{
			if (args != null && args.Length != 0)
			{
				return args[0];
			}
			return null;
		}
	}
	internal sealed class MaxFunction : AggregateFunctionBase
	{
		public MaxFunction(bool serverSide) : base("MAX", -99, serverSide)
		{
		}

		public override object Evaluate(FunctionEvaluationContext context, object[] args)
		{
			if (args != null && args.Length != 0)
			{
				return args[0];
			}
			return null;
		}
	}
	internal sealed class StringAggFunction : AggregateFunctionBase
	{
		public StringAggFunction(bool serverSide) : base("STRING_AGG", 16, serverSide)
		{
		}

		/// <summary>
		/// Returns null for any input; the declared type code is 16.
		/// </summary>
		public override object Evaluate(FunctionEvaluationContext context, object[] args)
		{
			return null;
		}
	}
	/// <summary>
	/// Answers named query keys about one parsed statement, returning text rebuilt from the
	/// parser's statement tree.
	/// </summary>
	internal class SqlQueryItem : IAttributeStore
	{
		/// <summary>
		/// cmdtype is kept for the Isschemaonly key.
		/// </summary>
		public SqlQueryItem(SqlParser s, QueryParameterCollection p, int cmdtype)
		{
			this.parser = s;
			this.parameters = p;
			this.commandType = cmdtype;
		}

		/// <summary>
		/// Wraps the text for the given key in a one-element list, or returns null when BuildItem
		/// yields null. Any exception is rethrown as a ProviderException that carries the original
		/// as its inner exception.
		/// </summary>
		public ArrayList GetItemValue(string data)
		{
			try
			{
				string text = this.BuildItem(data);
				if (text == null)
				{
					return null;
				}
				return new ObjectList
				{
					text
				};
			}
			catch (Exception e)
			{
				throw new ProviderException("ADOQueryItem", ExceptionMessages.GetMessage(e), e);
			}
		}

		public string GetItemAttribute(string source, string cxn_string)
		{
			return "";
		}

		/// <summary>
		/// Lists the keys callers may ask for. BuildItem also answers ResolvedCriteria, which is
		/// not in this list.
		/// </summary>
		public string[] GetItemNames()
		{
			return new string[]
			{
				SqlQueryItem.QueryKey,
				SqlQueryItem.SelectColumnsKey,
				SqlQueryItem.TableKey,
				SqlQueryItem.IsJoinKey,
				SqlQueryItem.JoinTableKey,
				SqlQueryItem.CriteriaKey,
				SqlQueryItem.OrderByKey,
				SqlQueryItem.GroupByKey,
				SqlQueryItem.LimitKey,
				SqlQueryItem.OffsetKey,
				SqlQueryItem.InsertSelectKey,
				SqlQueryItem.UpdateSelectKey,
				SqlQueryItem.UpsertSelectKey,
				SqlQueryItem.DeleteSelectKey,
				SqlQueryItem.BulkOperationColumnsKey,
				SqlQueryItem.TempTableColumnsKey,
				SqlQueryItem.NullUpdatesKey,
				SqlQueryItem.IsSchemaOnlyKey
			};
		}

		/// <summary>
		/// Prefix under which these keys are exposed.
		/// </summary>
		public string GetItemKeyPrefix()
		{
			return "_query";
		}

		/// <summary>
		/// Compares the key case-insensitively against each known key and rebuilds the matching
		/// part of the statement. Unknown keys return an empty string, and so do known keys that do
		/// not apply to the statement kind.
		/// </summary>
		private string BuildItem(string q)
		{
			SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder();
			// The clone differs only in resolving parameter values and is used just for
			// ResolvedCriteria. Every other key, Criteria included, uses the default build
			// options.
			SqlBuilder sqlBuilder2 = sqlBuilder.Clone();
			RebuildOptions buildOptions = sqlBuilder2.GetBuildOptions();
			buildOptions.SetResolveParameterValues(true);
			sqlBuilder2.SetBuildOptions(buildOptions);
			SqlStatement statement = this.parser.GetStatement();
			// With no parsed statement, every key, Query included, yields an empty string.
			if (statement == null)
			{
				return "";
			}
			if (StringUtil.EqualsIgnoreCase(QueryKey, q))
			{
				if (this.parser != null)
				{
					return this.parser.GetOriginal();
				}
			}
			else if (StringUtil.EqualsIgnoreCase(SelectColumnsKey, q))
			{
				return sqlBuilder.BuildColumns(statement.GetColumns());
			}
			else if (StringUtil.EqualsIgnoreCase(TableKey, q))
			{
				return sqlBuilder.BuildTable(statement.GetTable());
			}
			else if (StringUtil.EqualsIgnoreCase(IsJoinKey, q))
			{
				// Join answers are the literal strings True or False, not booleans.
				if (!statement.GetTable().HasJoin())
				{
					return "False";
				}
				return "True";
			}
			else
			{
				if (StringUtil.EqualsIgnoreCase(JoinTableKey, q))
				{
					SqlTable table = statement.GetTable();
					// An empty string is returned unless the table reports a join and GetJoin is
					// non-null.
					if (table.HasJoin() && table.GetJoin() != null)
					{
						return sqlBuilder.BuildTable(table.GetJoin().GetTable());
					}
					return "";
				}
				else if (StringUtil.EqualsIgnoreCase(CriteriaKey, q))
				{
					return sqlBuilder.BuildCriteria(statement.GetCriteria());
				}
				else if (StringUtil.EqualsIgnoreCase(ResolvedCriteriaKey, q))
				{
					return sqlBuilder2.BuildCriteria(statement.GetCriteria());
				}
				else if (StringUtil.EqualsIgnoreCase(OrderByKey, q))
				{
					// Order by and group by are read only from select statements. For other kinds
					// the key falls through to the empty string.
					if (statement is SqlSelectStatement)
					{
						return sqlBuilder.BuildOrderBy(((SqlSelectStatement)statement).GetOrderBy());
					}
				}
				else if (StringUtil.EqualsIgnoreCase(GroupByKey, q))
				{
					if (statement is SqlSelectStatement)
					{
						return sqlBuilder.BuildGroupBy(((SqlSelectStatement)statement).GetGroupBy());
					}
				}
				else if (StringUtil.EqualsIgnoreCase(LimitKey, q))
				{
					// Limit and offset apply to any SqlQueryStatement.
					if (statement is SqlQueryStatement)
					{
						return sqlBuilder.BuildExpr(((SqlQueryStatement)statement).GetLimitExpr());
					}
				}
				else if (StringUtil.EqualsIgnoreCase(OffsetKey, q))
				{
					if (statement is SqlQueryStatement)
					{
						return sqlBuilder.BuildExpr(((SqlQueryStatement)statement).GetOffsetExpr());
					}
				}
				else if (StringUtil.EqualsIgnoreCase(InsertSelectKey, q))
				{
					// Each of these select keys returns the whole statement rebuilt. It does so
					// only when the statement is that kind and carries a nested select.
					if (statement is SqlInsertStatement && ((SqlInsertStatement)statement).GetSelect() != null)
					{
						return sqlBuilder.Build(statement);
					}
				}
				else if (StringUtil.EqualsIgnoreCase(UpdateSelectKey, q))
				{
					if (statement is SqlUpdateStatement && ((SqlUpdateStatement)statement).GetSelect() != null)
					{
						return sqlBuilder.Build(statement);
					}
				}
				else if (StringUtil.EqualsIgnoreCase(UpsertSelectKey, q))
				{
					if (statement is SqlUpsertStatement && ((SqlUpsertStatement)statement).GetSelect() != null)
					{
						return sqlBuilder.Build(statement);
					}
				}
				else if (StringUtil.EqualsIgnoreCase(DeleteSelectKey, q))
				{
					if (statement is SqlDeleteStatement && ((SqlDeleteStatement)statement).GetSelect() != null)
					{
						return sqlBuilder.Build(statement);
					}
				}
				else if (StringUtil.EqualsIgnoreCase(BulkOperationColumnsKey, q))
				{
					// For insert, update and upsert, the statement's own column list is returned.
					// For delete, the columns come from its nested select.
					if (statement is SqlInsertStatement && ((SqlInsertStatement)statement).GetSelect() != null)
					{
						return sqlBuilder.BuildColumns(statement.GetColumns());
					}
					if (statement is SqlUpdateStatement && ((SqlUpdateStatement)statement).GetSelect() != null)
					{
						return sqlBuilder.BuildColumns(statement.GetColumns());
					}
					if (statement is SqlUpsertStatement && ((SqlUpsertStatement)statement).GetSelect() != null)
					{
						return sqlBuilder.BuildColumns(statement.GetColumns());
					}
					if (statement is SqlDeleteStatement && ((SqlDeleteStatement)statement).GetSelect() != null)
					{
						SqlStatement select4 = ((SqlDeleteStatement)statement).GetSelect();
						return sqlBuilder.BuildColumns(select4.GetColumns());
					}
				}
				else if (StringUtil.EqualsIgnoreCase(TempTableColumnsKey, q))
				{
					// Unlike Bulkoperationcolumns, every statement kind here takes its columns
					// from the nested select.
					if (statement is SqlInsertStatement && ((SqlInsertStatement)statement).GetSelect() != null)
					{
						SqlStatement select5 = ((SqlInsertStatement)statement).GetSelect();
						return sqlBuilder.BuildColumns(select5.GetColumns());
					}
					if (statement is SqlDeleteStatement && ((SqlDeleteStatement)statement).GetSelect() != null)
					{
						SqlStatement select6 = ((SqlDeleteStatement)statement).GetSelect();
						return sqlBuilder.BuildColumns(select6.GetColumns());
					}
					if (statement is SqlUpdateStatement && ((SqlUpdateStatement)statement).GetSelect() != null)
					{
						SqlStatement select7 = ((SqlUpdateStatement)statement).GetSelect();
						return sqlBuilder.BuildColumns(select7.GetColumns());
					}
					if (statement is SqlUpsertStatement && ((SqlUpsertStatement)statement).GetSelect() != null)
					{
						SqlStatement select8 = ((SqlUpsertStatement)statement).GetSelect();
						return sqlBuilder.BuildColumns(select8.GetColumns());
					}
				}
				else if (StringUtil.EqualsIgnoreCase(NullUpdatesKey, q))
				{
					return new NullUpdateColumnLister().BuildNullColumnList(statement);
				}
				else if (StringUtil.EqualsIgnoreCase(IsSchemaOnlyKey, q))
				{
					// Only command type 2 reports True.
					if (this.commandType != 2)
					{
						return "False";
					}
					return "True";
				}
			}
			return "";
		}

		/// <summary>
		/// Key names for BuildItem. Matching is case-insensitive, so QUERY and query both hit this
		/// key.
		/// </summary>
		private static string QueryKey = "Query";

		private static string SelectColumnsKey = "SelectColumns";

		private static string TableKey = "Table";

		private static string IsJoinKey = "Isjoin";

		private static string JoinTableKey = "Jointable";

		private static string CriteriaKey = "Criteria";

		private static string ResolvedCriteriaKey = "ResolvedCriteria";

		private static string OrderByKey = "Orderby";

		private static string GroupByKey = "Groupby";

		private static string LimitKey = "Limit";

		private static string OffsetKey = "Offset";

		private static string InsertSelectKey = "Insertselect";

		private static string UpdateSelectKey = "Updateselect";

		private static string UpsertSelectKey = "Upsertselect";

		private static string DeleteSelectKey = "Deleteselect";

		private static string BulkOperationColumnsKey = "Bulkoperationcolumns";

		private static string TempTableColumnsKey = "Temptablecolumns";

		private static string NullUpdatesKey = "Nullupdates";

		private static string IsSchemaOnlyKey = "Isschemaonly";

		private SqlParser parser;

		private QueryParameterCollection parameters;

		private int commandType;
	}
	/// <summary>
	/// Visitor that flags columns and functions in criteria as pseudo entries by writing
	/// IsPseudoColumn=true into their metadata extra info.
	/// </summary>
	internal class SqlPseudoColumnModifier : SqlModifier
	{
		/// <summary>
		/// Pseudo columns and functions come from connection list options. ta maps table names to
		/// known column metadata and is the fallback source.
		/// </summary>
		public SqlPseudoColumnModifier(IConnectionHost options, KeyValueMap<string, ColumnInfoCollection> ta)
		{
			this.pseudoColumns = options.GetListOption(DbOptions.PseudoColumns, null);
			this.pseudoFunctions = options.GetListOption(DbOptions.PseudoFunctions, null);
			this.tableColumns = ta;
		}

		/// <summary>
		/// Only SqlCriteria nodes are inspected. Column and function references on the left, and
		/// column references on the right, are marked, including those inside expression lists. A
		/// subquery on the right is rewritten recursively through Modify so its criteria get the
		/// same treatment. The base visit then continues into child nodes.
		/// </summary>
		protected override SqlConditionNode Visit(SqlConditionNode node)
		{
			if (node is SqlCriteria)
			{
				SqlCriteria sqlCriteria = (SqlCriteria)node;
				if (sqlCriteria.GetLeft() is SqlGeneralColumn)
				{
					this.MarkPseudoColumn((SqlGeneralColumn)sqlCriteria.GetLeft());
				}
				else if (sqlCriteria.GetLeft() is SqlFormulaColumn)
				{
					this.MarkPseudoFunction((SqlFormulaColumn)sqlCriteria.GetLeft());
				}
				else if (sqlCriteria.GetLeft() is SqlExpressionList)
				{
					foreach (SqlExpression sqlExpression in ((SqlExpressionList)sqlCriteria.GetLeft()).GetExprList())
					{
						if (sqlExpression is SqlGeneralColumn)
						{
							this.MarkPseudoColumn((SqlGeneralColumn)sqlExpression);
						}
						else if (sqlExpression is SqlFormulaColumn)
						{
							this.MarkPseudoFunction((SqlFormulaColumn)sqlExpression);
						}
					}
				}
				if (sqlCriteria.GetRight() is SqlGeneralColumn)
				{
					this.MarkPseudoColumn((SqlGeneralColumn)sqlCriteria.GetRight());
				}
				else if (sqlCriteria.GetRight() is SqlSubQueryExpression)
				{
					base.Modify(((SqlSubQueryExpression)sqlCriteria.GetRight()).GetQuery());
				}
				else if (sqlCriteria.GetRight() is SqlExpressionList)
				{
					foreach (SqlExpression sqlExpression2 in ((SqlExpressionList)sqlCriteria.GetRight()).GetExprList())
					{
						if (sqlExpression2 is SqlGeneralColumn)
						{
							this.MarkPseudoColumn((SqlGeneralColumn)sqlExpression2);
						}
						else if (sqlExpression2 is SqlFormulaColumn)
						{
							this.MarkPseudoFunction((SqlFormulaColumn)sqlExpression2);
						}
					}
				}
			}
			return base.Visit(node);
		}

		/// <summary>
		/// Functions not configured as pseudo functions are left untouched.
		/// </summary>
		private void MarkPseudoFunction(SqlFormulaColumn column)
		{
			if (!this.IsPseudoFunction(column.GetColumnName()))
			{
				return;
			}
			// With no metadata yet, a stub with type -99 is attached first so the flag has
			// somewhere to live.
			SqlColumnMeta sqlColumnMeta = column.GetMetadata();
			if (sqlColumnMeta == null)
			{
				sqlColumnMeta = new SqlColumnMeta(new MetaInfo(-1, "", "", "", "", column.GetColumnName(), column.GetAlias(), -99, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null));
				column.SetMetadata(sqlColumnMeta);
			}
			ColumnInfo info = sqlColumnMeta.GetInfo();
			ItemList2<string> extraInfo = new ItemList2<string>();
			extraInfo.Add("IsPseudoColumn");
			extraInfo.Add("true");
			// Builds a new MetaInfo that copies every field of the old info except extra info.
			// That is replaced by the single pair IsPseudoColumn/true, so any earlier extra info
			// is dropped.
			sqlColumnMeta.SetInfo(new MetaInfo(info.GetOrdinal(), info.GetCatalogName(), info.GetSchemaName(), info.GetTableName(), info.GetTableAlias(), info.GetColumnName(), info.GetColumnAlias(), info.GetDataType(), info.GetBinaryDataType(), info.GetColumnSize(), info.GetPrecision(), info.GetScale(), info.GetIsDbGenerated(), info.GetIsOwnedByDB(), info.GetIsHidden(), info.GetIsNullable(), info.GetIsReadonly(), info.GetIsKey(), info.GetIsAutoIncrement(), info.GetDescription(), info.GetReference(), extraInfo));
		}

		private void MarkPseudoColumn(SqlGeneralColumn column)
		{
			// An unqualified column is checked against the statement's main table. So in SELECT
			// ... FROM orders WHERE rowid = 1, the lookup uses orders.
			string text = column.GetTableName();
			if (StringUtil.IsNullOrEmpty(text))
			{
				text = this._statement.GetTableName();
			}
			if (this.IsPseudoColumn(text, column.GetColumnName()))
			{
				SqlColumnMeta sqlColumnMeta = column.GetMetadata();
				if (sqlColumnMeta == null)
				{
					sqlColumnMeta = new SqlColumnMeta(new MetaInfo(-1, "", "", "", "", column.GetColumnName(), column.GetAlias(), -99, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null));
					column.SetMetadata(sqlColumnMeta);
				}
				ColumnInfo info = sqlColumnMeta.GetInfo();
				ItemList2<string> extraInfo = new ItemList2<string>();
				extraInfo.Add("IsPseudoColumn");
				extraInfo.Add("true");
				// Same copy-and-replace as MarkPseudoFunction: all fields are kept except extra
				// info, which becomes only IsPseudoColumn/true.
				sqlColumnMeta.SetInfo(new MetaInfo(info.GetOrdinal(), info.GetCatalogName(), info.GetSchemaName(), info.GetTableName(), info.GetTableAlias(), info.GetColumnName(), info.GetColumnAlias(), info.GetDataType(), info.GetBinaryDataType(), info.GetColumnSize(), info.GetPrecision(), info.GetScale(), info.GetIsDbGenerated(), info.GetIsOwnedByDB(), info.GetIsHidden(), info.GetIsNullable(), info.GetIsReadonly(), info.GetIsKey(), info.GetIsAutoIncrement(), info.GetDescription(), info.GetReference(), extraInfo));
			}
		}

		/// <summary>
		/// Tries each configured pseudo column entry first, then the per-table column metadata, and
		/// returns true on the first match.
		/// </summary>
		private bool IsPseudoColumn(string tableName, string columnName)
		{
			if (this.pseudoColumns != null)
			{
				foreach (string input in this.pseudoColumns)
				{
					try
					{
						// Each entry is parsed as a possibly qualified column reference. Entries
						// that fail to parse are skipped silently.
						SqlGeneralColumn sqlGeneralColumn = TableNameParser.ParseColumn(new SqlTokenizer(input));
						if (sqlGeneralColumn != null)
						{
							string tableName2 = sqlGeneralColumn.GetTableName();
							// An empty table on either side matches any table. So an entry rowid
							// matches every table, while orders.rowid matches only orders,
							// case-insensitively. Column names must always match.
							if ((StringUtil.IsNullOrEmpty(tableName2) || StringUtil.IsNullOrEmpty(tableName) || StringUtil.EqualsIgnoreCase(tableName, tableName2)) && StringUtil.EqualsIgnoreCase(columnName, sqlGeneralColumn.GetColumnName()))
							{
								return true;
							}
						}
					}
					catch (Exception)
					{
					}
				}
			}
			if (this.tableColumns != null)
			{
				ColumnInfoCollection columns = this.tableColumns.Get(tableName);
				if (columns != null)
				{
					try
					{
						// Fallback: the column must exist in the table's metadata, and its
						// IsPseudoColumn extra info must parse as true, defaulting to false. A
						// ProviderException from the lookup counts as no match.
						if (columns.HasColumn(columnName) && StringUtil.ToBoolean(columns.GetExtraInfo2(columnName, "IsPseudoColumn"), false))
						{
							return true;
						}
					}
					catch (ProviderException)
					{
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Case-insensitive membership test against the configured function names. With no option
		/// set, nothing is a pseudo function.
		/// </summary>
		private bool IsPseudoFunction(string functionName)
		{
			if (this.pseudoFunctions != null)
			{
				foreach (string value in this.pseudoFunctions)
				{
					if (StringUtil.EqualsIgnoreCase(value, functionName))
					{
						return true;
					}
				}
			}
			return false;
		}

		private string[] pseudoColumns;

		private string[] pseudoFunctions;

		private KeyValueMap<string, ColumnInfoCollection> tableColumns;
	}
	/// <summary>
	/// Visitor that normalizes table names and turns literal values in the column list into named
	/// parameters added to the supplied collection.
	/// </summary>
	internal sealed class SqlParameterizer : SqlModifier
	{
		public SqlParameterizer(ProviderConnection tableMetadataInfo, QueryParameterCollection qpc_values)
		{
			this.connection = tableMetadataInfo;
			this.parameters = qpc_values;
			// Existing parameter names are recorded so that generated names never collide with
			// them.
			this.parameterNames = new ItemList2<string>();
			if (this.parameters != null)
			{
				for (int i = 0; i < qpc_values.Size(); i++)
				{
					this.parameterNames.Add(qpc_values.Get(i).GetName());
				}
			}
		}

		protected override SqlTable Visit(SqlTable t)
		{
			// When normalization changes the name, a new table node is returned. The alias is
			// renamed too if it equalled the old name, so references through it still match, and
			// the other parts are carried over.
			string text = t.GetName();
			if (!StringUtil.IsNullOrEmpty(text))
			{
				string text2 = TypeNames.NormalizeTableName(text);
				if (!StringUtil.EqualsIgnoreCase(text, text2))
				{
					string text3 = t.GetAlias();
					if (StringUtil.EqualsIgnoreCase(text, text3))
					{
						text3 = text2;
					}
					return new SqlTable(t.GetCatalog(), t.GetSchema(), text2, text3, t.GetJoin(), t.GetNestedJoin(), t.GetQuery(), t.GetTableValueFunction());
				}
			}
			return base.Visit(t);
		}

		protected override SqlColumn Visit(SqlColumn c)
		{
			ColumnInfoCollection columns = null;
			// Only general columns in the COLUMNS clause that are not already value parameters are
			// rewritten.
			if (this._clause == CLAUSE_TYPE.COLUMNS && c is SqlGeneralColumn && !((SqlGeneralColumn)c).IsValueParameter())
			{
				SqlValue sqlValue = ((SqlGeneralColumn)c).EvaluateValue();
				SqlValueType valueType = sqlValue.GetValueType();
				// NULL literals stay inline, and no parameter is created for them.
				if (valueType == SqlValueType.NULL)
				{
					return c;
				}
				string text = SqlParameterizer.GetUniqueName("param", this.parameterNames, 0);
				SqlGeneralColumn sqlGeneralColumn;
				// The column keeps its table, name and alias, but its value becomes a reference to
				// the new @-prefixed parameter.
				if (c.HasAlias())
				{
					sqlGeneralColumn = new SqlGeneralColumn(c.GetTable(), c.GetColumnName(), c.GetAlias(), new SqlValueExpression("@" + text));
				}
				else
				{
					sqlGeneralColumn = new SqlGeneralColumn(c.GetTable(), c.GetColumnName(), new SqlValueExpression("@" + text));
				}
				this.parameterNames.Add(text);
				QueryParameter parameter;
				// The parameter type follows the literal. Booleans use code 3, numbers use code 8
				// as double, and strings take the target column's type code, defaulting to 16 when
				// the column is unknown.
				if (valueType == SqlValueType.BOOLEAN)
				{
					parameter = new QueryParameter(text, 3, sqlValue.GetValueAsBool(false));
				}
				else if (valueType == SqlValueType.NUMBER)
				{
					parameter = new QueryParameter(text, 8, sqlValue.GetValueAsDouble(0.0));
				}
				else if (valueType == SqlValueType.STRING)
				{
					int data_type = 16;
					// Because columns starts null inside each call, the connection lists the
					// statement table's columns for every string value rewritten.
					if (columns == null)
					{
						string tableName = TypeNames.NormalizeTableName(this._statement.GetTableName());
						columns = this.connection.ListColumns(null, null, tableName);
					}
					string columnName = c.GetColumnName();
					if (columns.HasColumn(columnName))
					{
						data_type = columns.GetDataType(columnName);
					}
					// For column type codes 5 and 6, the string is converted to a date, with the
					// current time as the fallback.
					if (data_type == 5 || data_type == 6)
					{
						parameter = new QueryParameter(text, data_type, sqlValue.GetValueAsDate(DateTimeValue.Now()));
					}
					else
					{
						parameter = new QueryParameter(text, data_type, sqlValue.GetValueAsString(""));
					}
				}
				else
				{
					// Any other value type keeps its original value and lets QueryParameter pick
					// the type.
					parameter = new QueryParameter(text, sqlValue.GetOriginalValue());
				}
				this.parameters.Add(parameter);
				return sqlGeneralColumn;
			}
			return base.Visit(c);
		}

		/// <summary>
		/// Counts up from index until the name is free. With param0 and param1 taken and a start of
		/// 0, it returns param2.
		/// </summary>
		private static string GetUniqueName(string prefix, ItemList2<string> existing, int index)
		{
			while (existing.Contains(prefix + index.ToString()))
			{
				index++;
			}
			return prefix + index.ToString();
		}

		private ProviderConnection connection;

		private QueryParameterCollection parameters;

		private ItemList2<string> parameterNames;
	}
	/// <summary>
	/// Turns command text into a ready QueryExecutor and selects the executor class for each parsed
	/// statement.
	/// </summary>
	internal class StatementFactory : IRowLocator
	{
		public QueryExecutor LocateRow(ProviderConnection manager, int cmdtype, string text)
		{
			QueryExecutor result = null;
			// A factory configured under the StatementFactory option is asked first. Only a null
			// answer falls back to the logic below.
			IRowLocator config_as_extended_factory = (IRowLocator)AppConfig.Current.GetConfigAsObject(DbOptions.StatementFactory, null);
			if (config_as_extended_factory != null)
			{
				result = config_as_extended_factory.LocateRow(manager, cmdtype, text);
				if (result != null)
				{
					return result;
				}
			}
			bool offline = manager.IsOffline();
			// When EscapedSQL is off, every backslash is doubled before parsing, so a\b becomes
			// a\\b.
			if (!manager.GetBoolSetting("EscapedSQL", true) && text != null)
			{
				TextBuffer escaped = new TextBuffer();
				for (int i = 0; i < text.Length; i++)
				{
					char c = text[i];
					if (c == '\\')
					{
						escaped.Append('\\');
					}
					escaped.Append(c);
				}
				text = escaped.ToString();
			}
			SqlParser sqlParser = null;
			Dialect dialect = manager.GetDialect();
			// Command type 1 is parsed into all its statements, unless passthrough is on with
			// ParseSql off; then the text stays one unparsed statement.
			if (cmdtype == 1)
			{
				SqlParser[] array;
				if (manager.IsQueryPassthrough() && !manager.GetBoolOption(DbOptions.ParseSql, true))
				{
					array = new SqlParser[]
					{
						new SqlParser(text, null, StatementType.UNPARSED)
					};
				}
				else
				{
					array = SqlParser.ParseAll(text, dialect);
				}
				// Zero parsed statements leave result null, which triggers the error below.
				if (array.Length == 1)
				{
					sqlParser = array[0];
					result = this.LocateByParser(manager, array[0]);
				}
				else if (array.Length > 1)
				{
					// With the multistatements feature and passthrough both on, the whole text is
					// sent as one unparsed statement. Otherwise each statement gets its own
					// executor inside a MultiStatement, and the first parser is recorded.
					if (manager.IsFeatureEnabled("multistatements") && manager.IsQueryPassthrough())
					{
						sqlParser = new SqlParser(text, null, StatementType.UNPARSED);
						result = this.LocateByParser(manager, sqlParser);
					}
					else
					{
						sqlParser = array[0];
						QueryExecutor[] array2 = new QueryExecutor[array.Length];
						for (int j = 0; j < array2.Length; j++)
						{
							array2[j] = this.LocateByParser(manager, array[j]);
						}
						result = new MultiStatement(manager, array2);
					}
				}
			}
			else if (cmdtype == 4)
			{
				// Command type 4 always uses a stored procedure executor. Text wrapped in braces
				// is parsed as SQL from inside the braces; any other text is kept as a stored
				// procedure statement.
				result = new StoredProcedureStatement();
				string trimmed = (text != null) ? text.Trim() : null;
				if (text != null && text.Length > 2 && trimmed.StartsWith("{") && text.EndsWith("}"))
				{
					sqlParser = SqlParser.Parse(StringSlicer.Slice(trimmed, 1, trimmed.Length - 1).Trim(), dialect);
				}
				else
				{
					sqlParser = new SqlParser(text, null, StatementType.SP);
				}
			}
			if (result == null)
			{
				throw ErrorFactory.Create("EvdeFenStatement", "Invalid statement for the command type specified. " + text, new string[0]);
			}
			// A stored parse failure is rethrown only when online, not in passthrough, not a
			// passthrough statement and not a stored procedure.
			if (!offline && !manager.IsQueryPassthrough() && !(sqlParser.GetStatement() is SqlPassThroughStatement) && sqlParser != null && sqlParser.GetFailedParseException() != null && sqlParser.GetStatementType() != StatementType.SP)
			{
				throw sqlParser.GetFailedParseException();
			}
			// Attaching and parser assignment happen only after the error checks have passed.
			result.Attach(manager);
			result.Parser = sqlParser;
			result.MaxRows = cmdtype;
			return result;
		}

		public QueryExecutor LocateByParser(ProviderConnection manager, SqlParser sql)
		{
			return this.CreateStatementCore(manager, sql, false);
		}

		/// <summary>
		/// Each test runs in order and the first match wins. Offline mode sends anything the
		/// earlier tests did not match to the cache query executor. The autocache setting catches
		/// every remaining statement before stored procedures, views, passthrough and USE are
		/// considered.
		/// </summary>
		public QueryExecutor CreateStatementCore(ProviderConnection manager, SqlParser sql, bool serverStatementDialect)
		{
			bool offline = manager.IsOffline();
			bool allowUpdategrams = manager.GetBoolSetting("allowupdategrams", false);
			QueryExecutor result = null;
			IRowLocator config_as_extended_factory = (IRowLocator)AppConfig.Current.GetConfigAsObject(DbOptions.StatementFactory, null);
			if (config_as_extended_factory != null)
			{
				result = config_as_extended_factory.LocateByParser(manager, sql);
				if (result != null)
				{
					result.SetMaxRows(1);
					// ResolveTable runs when the connection asks for resolution on creation, or
					// when bit value 2 of GetDefaultTimeout is clear.
					if (manager.ResolveOnCreate() || (result.GetDefaultTimeout() & 2) == 0)
					{
						result.ResolveTable();
					}
					return result;
				}
			}
			if (allowUpdategrams && sql.GetXml() != null)
			{
				result = new UpdategramExecutor();
			}
			else if (sql.GetCommit() != null && !manager.GetBoolOption(DbOptions.SupportTransaction, false))
			{
				result = new EmptyResultExecutor();
			}
			else if (sql.GetReplicate() != null)
			{
				result = new CacheReplicator();
			}
			else if (sql.GetKill() != null)
			{
				result = new KillQueryExecutor();
			}
			else if (sql.GetReset() != null)
			{
				result = new ResetExecutor();
			}
			else if (StatementFactory.IsDataSourceQuery(manager, sql))
			{
				result = new DataSourceQuery();
			}
			else if (offline)
			{
				result = new CacheQueryStatement();
			}
			else if (StatementFactory.IsCacheTable(sql))
			{
				result = new CacheTableStatement();
			}
			else if (StatementFactory.IsTempTable(sql) || serverStatementDialect)
			{
				// Temp-table statements and calls with serverStatementDialect set go to
				// InsertStatementHandler, whatever their kind.
				result = new InsertStatementHandler();
			}
			else if (sql.GetCache() != null)
			{
				result = new CacheStatementExecutor();
			}
			else if (sql.GetCheckCache() != null)
			{
				result = new CheckCacheStatement();
			}
			else if (sql.GetSelect() != null)
			{
				// Among selects, FROM LAST, a lone SCOPE_IDENTITY call and the dual table (when
				// IncludeDualTable is on) each get their own executor. All other selects use
				// QueryExecutor3.
				if (sql.GetSelect().GetFromLast())
				{
					result = new LastResultQueryHandler();
				}
				else if (StatementFactory.IsScopeIdentity(sql, sql.GetSelect().GetTableName()))
				{
					result = new ScopeIdentityHandler();
				}
				else if (manager.GetBoolSetting("IncludeDualTable", false) && TypeNames.IsDualTable(null, null, sql.GetSelect().GetTableName()))
				{
					result = new DualTableQuery();
				}
				else
				{
					result = new QueryExecutor3();
				}
			}
			else if (sql.GetUpdate() != null)
			{
				result = new UpdateCommand2();
			}
			else if (sql.GetInsert() != null)
			{
				result = new InsertCommand2();
			}
			else if (sql.GetDelete() != null)
			{
				result = new DeleteStatementHandler();
			}
			else if (sql.GetUpsert() != null)
			{
				result = new UpsertStatementHandler();
			}
			else if (sql.GetMerge() != null)
			{
				result = new SchemaLoadHandler();
			}
			else if (sql.GetExec() != null)
			{
				result = new ExecStoredProcedureStatement();
			}
			else if (sql.GetGetDeleted() != null)
			{
				result = new SelectQueryHandler();
			}
			else if (sql.GetCreateSchema() != null)
			{
				result = new CreateSchemaHandler();
			}
			else if (sql.GetDropSchema() != null)
			{
				result = new DropSchemaHandler();
			}
			else if (sql.GetCreateTable() != null)
			{
				result = new CreateTableHandler();
			}
			else if (sql.GetDrop() != null)
			{
				// DROP of a LOCAL VIEW goes to the view handler, and every other drop goes to the
				// table handler.
				if (StringUtil.EqualsIgnoreCase(sql.GetDrop().DropTargetType(), "LOCAL VIEW"))
				{
					result = new UpdateViewHandler();
				}
				else
				{
					result = new DropTableHandler();
				}
			}
			else if (sql.GetAlterTable() != null)
			{
				result = new AlterTableHandler();
			}
			else if (manager.GetBoolSetting("autocache", false))
			{
				result = new CacheStatementExecutor();
			}
			else if (sql.IsStoredProcedure())
			{
				result = new StoredProcedureStatement();
			}
			else if (sql.GetCreateView() != null || sql.GetAlterView() != null)
			{
				result = new UpdateViewHandler();
			}
			else if (manager.IsQueryPassthrough() || sql.GetStatement() is SqlPassThroughStatement)
			{
				result = new PassThroughQueryHandler();
			}
			else if (sql.GetUseStatement() != null)
			{
				result = new UseDatabaseExecutor();
			}
			if (result == null)
			{
				// With no match, a stored parse failure is thrown in preference to the generic
				// error, so the caller sees why parsing failed.
				if (sql.failedParseException != null)
				{
					throw sql.failedParseException;
				}
				throw ErrorFactory.Create("EvdeFenStatement", "Invalid statement for the command type specified. " + sql.GetOriginal(), new string[0]);
			}
			else
			{
				result.Attach(manager);
				result.SetParser(sql);
				result.SetMaxRows(1);
				if (manager.ResolveOnCreate() || (result.GetDefaultTimeout() & 2) == 0)
				{
					result.ResolveTable();
				}
				return result;
			}
		}

		/// <summary>
		/// True for a select whose resolved table name TypeNames recognizes as a data source table.
		/// </summary>
		private static bool IsDataSourceQuery(ProviderConnection manager, SqlParser sql)
		{
			if (sql.GetSelect() != null)
			{
				SqlTable sqlTable = sql.GetSelect().GetTable();
				if (sqlTable != null)
				{
					sqlTable = sqlTable.Resolve();
					string name = sqlTable.GetName();
					if (!StringUtil.IsNullOrEmpty(name) && TypeNames.IsDataSourceTable(sqlTable.GetCatalog(), sqlTable.GetSchema(), name))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Matches a select with an empty table name and exactly one formula column named
		/// SCOPE_IDENTITY in any case, such as SELECT SCOPE_IDENTITY().
		/// </summary>
		private static bool IsScopeIdentity(SqlParser sql, string tableName)
		{
			return tableName != null && tableName.Equals("") && sql.GetSelect() != null && sql.GetSelect().GetColumns().Size() == 1 && sql.GetSelect().GetColumns().Get(0) is SqlFormulaColumn && sql.GetSelect().GetColumns().Get(0).GetColumnName().ToUpper().Equals("SCOPE_IDENTITY");
		}

		/// <summary>
		/// Checks the statement's main table name against SqlUtilities. No statement or no table
		/// name gives false.
		/// </summary>
		private static bool IsCacheTable(SqlParser sql)
		{
			if (sql.GetStatement() == null)
			{
				return false;
			}
			string tableName = sql.GetStatement().GetTableName();
			return tableName != null && SqlUtilities.IsCacheTable(tableName);
		}

		/// <summary>
		/// Same check as IsCacheTable, but against the temp table test.
		/// </summary>
		private static bool IsTempTable(SqlParser sql)
		{
			if (sql.GetStatement() == null)
			{
				return false;
			}
			string tableName = sql.GetStatement().GetTableName();
			return tableName != null && SqlUtilities.IsTempTable(tableName);
		}

		public StatementFactory()
		{
		}
	}
}
