/*
 * Holds four aggregate function classes and two SqlModifier visitors that rewrite parsed SQL
 * statements. The SUM, MIN and MAX classes return their first argument unchanged, and AVG converts
 * it to a double. PseudoColumnModifier looks at the criteria in condition nodes and adds an
 * "IsPseudoColumn" = "true" entry to the metadata of the columns and function calls it matches. It
 * matches against option lists from the data context and a per-table column map.
 * ParameterizeValueModifier swaps table names for their base names and moves values in the COLUMNS
 * clause into generated "@paramN" query parameters. Both rely on the SqlModifier base to walk the
 * tree through the Visit overrides and to supply _statement and _clause.
 */
using System;

namespace SqlFunctions
{
	/// <summary>
	/// Evaluate hands back the first argument as it is, and null when args is null or empty.
	/// </summary>
	internal sealed class SumFunction : AggregateFunction
	{
		public SumFunction(bool flag) : base("SUM", -99, flag)
		{
		}
		public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object[] args)
		{
			if (args != null && args.Length != 0)
			{
				return args[0];
			}
			return null;
		}
	}
	internal sealed class AverageFunction : AggregateFunction
	{
		public AverageFunction(bool flag) : base("AVG", -99, flag)
		{
		}
		public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object[] args)
		{
			if (args != null && args.Length != 0)
			{
				// The first argument is converted to a double, with 0d as the fallback value; with
				// no arguments the result is 0.
				return SqlFunctionBase.Converter.GetValueAsDouble(args[0], 0d);
			}
			return 0;
		}
	}
	internal sealed class MinFunction : AggregateFunction
	{
		public MinFunction(bool flag) : base("MIN", -99, flag)
		{
		}
		public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object[] args)
		{
			if (args != null && args.Length != 0)
			{
				return args[0];
			}
			return null;
		}
	}
	internal sealed class MaxFunction : AggregateFunction
	{
		public MaxFunction(bool flag) : base("MAX", -99, flag)
		{
		}
		public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object[] args)
		{
			if (args != null && args.Length != 0)
			{
				return args[0];
			}
			return null;
		}
	}

	/// <summary>
	/// Marks the columns and function calls that the configured options or the table metadata treat
	/// as pseudo columns, so later stages can read the marker from the column metadata.
	/// </summary>
	internal class PseudoColumnModifier : EvdeFen.Sql.SqlModifier
	{
		/// <summary>
		/// Column definitions such as "table.column" or "column" taken from the PseudoColumns
		/// option; null when the option is not set.
		/// </summary>
		private string[] pseudoColumns;

		private string[] pseudoFunctions;

		/// <summary>
		/// Column info keyed by table name, checked after the option list as a second source.
		/// </summary>
		private TypedHashtable<string, ColumnInfoCollection> tableColumns;

		public PseudoColumnModifier(IDataContext context, TypedHashtable<string, ColumnInfoCollection> columns)
		{
			pseudoColumns = context.GetStringArrayOption(EvdeFen.Sql.DbOptions.PseudoColumns, null);
			pseudoFunctions = context.GetStringArrayOption(EvdeFen.Sql.DbOptions.PseudoFunctions, null);
			tableColumns = columns;
		}

		protected override EvdeFen.Sql.SqlConditionNode Visit(EvdeFen.Sql.SqlConditionNode node)
		{
			// Only SqlCriteria nodes are inspected; every node, marked or not, still goes on to
			// base.Visit.
			if (node is EvdeFen.Sql.SqlCriteria)
			{
				EvdeFen.Sql.SqlCriteria criteria = (EvdeFen.Sql.SqlCriteria)node;
				if (criteria.GetLeft() is EvdeFen.Sql.SqlGeneralColumn)
				{
					MarkPseudoColumn((EvdeFen.Sql.SqlGeneralColumn)criteria.GetLeft());
				}
				else if (criteria.GetLeft() is EvdeFen.Sql.SqlFormulaColumn)
				{
					MarkPseudoFunction((EvdeFen.Sql.SqlFormulaColumn)criteria.GetLeft());
				}
				else if (criteria.GetLeft() is EvdeFen.Sql.SqlExpressionList)
				{
					foreach (EvdeFen.Sql.SqlExpression expr in ((EvdeFen.Sql.SqlExpressionList)criteria.GetLeft()).GetExprList())
					{
						if (expr is EvdeFen.Sql.SqlGeneralColumn)
						{
							MarkPseudoColumn((EvdeFen.Sql.SqlGeneralColumn)expr);
						}
						else if (expr is EvdeFen.Sql.SqlFormulaColumn)
						{
							MarkPseudoFunction((EvdeFen.Sql.SqlFormulaColumn)expr);
						}
					}
				}
				if (criteria.GetRight() is EvdeFen.Sql.SqlGeneralColumn)
				{
					MarkPseudoColumn((EvdeFen.Sql.SqlGeneralColumn)criteria.GetRight());
				}
				else if (criteria.GetRight() is EvdeFen.Sql.SqlSubQueryExpression)
				{
					// A subquery on the right side is handled by running Modify on the inner
					// statement.
					Modify((EvdeFen.Sql.SqlStatement)((EvdeFen.Sql.SqlSubQueryExpression)criteria.GetRight()).GetQuery());
				}
				else if (criteria.GetRight() is EvdeFen.Sql.SqlExpressionList)
				{
					foreach (EvdeFen.Sql.SqlExpression expr in ((EvdeFen.Sql.SqlExpressionList)criteria.GetRight()).GetExprList())
					{
						if (expr is EvdeFen.Sql.SqlGeneralColumn)
						{
							MarkPseudoColumn((EvdeFen.Sql.SqlGeneralColumn)expr);
						}
						else if (expr is EvdeFen.Sql.SqlFormulaColumn)
						{
							MarkPseudoFunction((EvdeFen.Sql.SqlFormulaColumn)expr);
						}
					}
				}
			}
            return base.Visit(node);
		}

		private void MarkPseudoFunction(EvdeFen.Sql.SqlFormulaColumn column)
		{
			// The name must equal an entry of the PseudoFunctions option, ignoring case.
			if (!IsPseudoFunction(column.GetColumnName()))
			{
				return;
			}
			EvdeFen.Sql.SqlColumnMeta meta = column.GetMetadata();
			if (meta == null)
			{
				// With no metadata yet, a placeholder is built and attached: ordinal -1, empty
				// catalog, schema, table and table-alias names, plus the column's own name and
				// alias.
				meta = new EvdeFen.Sql.SqlColumnMeta(new EvdeFen.Sql.MetaInfo(-1, "", "", "", "", column.GetColumnName(), column.GetAlias(), -99, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null));
				column.SetMetadata(meta);
			}
			EvdeFen.Sql.ColumnInfo info = meta.GetInfo();
			ItemList<string> extra = new ItemList<string>();
			extra.Add("IsPseudoColumn");
			extra.Add("true");
			// MetaInfo is rebuilt with every field copied from the current info, except the extra
			// list, which is replaced by the single IsPseudoColumn pair.
			meta.SetInfo(new EvdeFen.Sql.MetaInfo(info.GetOrdinal(), info.GetCatalogName(), info.GetSchemaName(), info.GetTableName(), info.GetTableAlias(), info.GetColumnName(), info.GetColumnAlias(), info.GetDataType(), info.GetBinaryDataType(), info.GetColumnSize(), info.GetPrecision(), info.GetScale(), info.GetIsDbGenerated(), info.GetIsOwnedByDB(), info.GetIsHidden(), info.GetIsNullable(), info.GetIsReadonly(), info.GetIsKey(), info.GetIsAutoIncrement(), info.GetDescription(), info.GetReference(), extra));
		}

		private void MarkPseudoColumn(EvdeFen.Sql.SqlGeneralColumn column)
		{
			string tableName = column.GetTableName();
			if (StringUtil2.IsNullOrEmpty(tableName))
			{
				// An unqualified column is checked against the table of the statement being
				// modified.
				tableName = _statement.GetTableName();
			}
			if (IsPseudoColumn(tableName, column.GetColumnName()))
			{
				EvdeFen.Sql.SqlColumnMeta meta = column.GetMetadata();
				if (meta == null)
				{
					meta = new EvdeFen.Sql.SqlColumnMeta(new EvdeFen.Sql.MetaInfo(-1, "", "", "", "", column.GetColumnName(), column.GetAlias(), -99, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null));
					column.SetMetadata(meta);
				}
				EvdeFen.Sql.ColumnInfo info = meta.GetInfo();
				ItemList<string> extra = new ItemList<string>();
				extra.Add("IsPseudoColumn");
				extra.Add("true");
				meta.SetInfo(new EvdeFen.Sql.MetaInfo(info.GetOrdinal(), info.GetCatalogName(), info.GetSchemaName(), info.GetTableName(), info.GetTableAlias(), info.GetColumnName(), info.GetColumnAlias(), info.GetDataType(), info.GetBinaryDataType(), info.GetColumnSize(), info.GetPrecision(), info.GetScale(), info.GetIsDbGenerated(), info.GetIsOwnedByDB(), info.GetIsHidden(), info.GetIsNullable(), info.GetIsReadonly(), info.GetIsKey(), info.GetIsAutoIncrement(), info.GetDescription(), info.GetReference(), extra));
			}
		}

		/// <summary>
		/// The option definitions are checked first, then the column map, and the first match
		/// returns true. For example, the definition "orders.rowid" matches column ROWID of table
		/// Orders. A definition with no table, or a lookup with an empty table name, matches on the
		/// column name alone.
		/// </summary>
		private bool IsPseudoColumn(string tableName, string columnName)
		{
			if (pseudoColumns != null)
			{
				// This throwaway statement with a null dialect exists only as the parse context
				// for each definition.
				EvdeFen.Sql.SqlStatement statement = new EvdeFen.Sql.SqlSelectStatement((EvdeFen.Sql.Dialect)null);
				foreach (string definition in pseudoColumns)
				{
					try
					{
						// Every definition is parsed again on each call; one that fails to parse
						// is skipped, and so is one that parses to something other than a general
						// column.
						EvdeFen.Sql.SqlExpression expr = AliasHelper.ParseExpression(new EvdeFen.Sql.SqlTokenizer(definition), statement);
						if (expr is EvdeFen.Sql.SqlGeneralColumn)
						{
							EvdeFen.Sql.SqlGeneralColumn pseudo = (EvdeFen.Sql.SqlGeneralColumn)expr;
							string pseudoTable = pseudo.GetTableName();
							if (StringUtil2.IsNullOrEmpty(pseudoTable) || StringUtil2.IsNullOrEmpty(tableName) || StringUtil2.EqualsIgnoreCase(tableName, pseudoTable))
							{
								if (StringUtil2.EqualsIgnoreCase(columnName, pseudo.GetColumnName()))
								{
									return true;
								}
							}
						}
					}
					catch (Exception)
					{
					}
				}
			}
			if (tableColumns != null)
			{
				ColumnInfoCollection columns = tableColumns.Get(tableName);
				if (columns != null)
				{
					try
					{
						// The column must exist in the table's collection and its IsPseudoColumn
						// extra info must convert to true; a ProviderException from the lookup
						// counts as no match.
						if (columns.ContainsColumn(columnName) && StringUtil2.ToBoolean(columns.ExtraInfoByName(columnName, "IsPseudoColumn"), false))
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

		private bool IsPseudoFunction(string name)
		{
			if (pseudoFunctions != null)
			{
				foreach (string function in pseudoFunctions)
				{
					if (StringUtil2.EqualsIgnoreCase(function, name))
					{
						return true;
					}
				}
			}
			return false;
		}
	}
	/// <summary>
	/// Rewrites table references to their base names and replaces values in the column list with
	/// named query parameters, which it adds to the collection it was given.
	/// </summary>
	internal sealed class ParameterizeValueModifier : EvdeFen.Sql.SqlModifier
	{
		private ProviderConnection2 connection;

		private EvdeFen.Sql.QueryParameterCollection parameters;

		/// <summary>
		/// Seeded with the names already in the collection, so generated names never repeat an
		/// existing one.
		/// </summary>
		private ItemList<string> parameterNames;

		public ParameterizeValueModifier(ProviderConnection2 conn, EvdeFen.Sql.QueryParameterCollection queryParameters)
		{
			connection = conn;
			parameters = queryParameters;
			parameterNames = new ItemList<string>();
			if (parameters != null)
			{
				for (int i = 0; i < queryParameters.Size(); i++)
				{
					parameterNames.Add(queryParameters.Get(i).GetName());
				}
			}
		}

		protected override EvdeFen.Sql.SqlTable Visit(EvdeFen.Sql.SqlTable table)
		{
			string name = table.GetName();
			if (!StringUtil2.IsNullOrEmpty(name))
			{
				string baseName = SqlMetadataHelpers.GetBaseTableName(name);
				// The table is replaced only when its base name differs from its name. An alias
				// equal to the old name is changed to the base name. The replacement is returned
				// without going through base.Visit.
				if (!StringUtil2.EqualsIgnoreCase(name, baseName))
				{
					string alias = table.GetAlias();
					if (StringUtil2.EqualsIgnoreCase(name, alias))
					{
						alias = baseName;
					}
					return new EvdeFen.Sql.SqlTable(table.GetCatalog(), table.GetSchema(), baseName, alias, table.GetJoin(), table.GetNestedJoin(), table.GetQuery(), table.GetTableValueFunction());
				}
			}
            return base.Visit(table);
		}

		protected override EvdeFen.Sql.SqlColumn Visit(EvdeFen.Sql.SqlColumn column)
		{
			ColumnInfoCollection columns = null;
			// The rewrite needs a parameter collection and applies only to general columns in the
			// COLUMNS clause that are not already value parameters.
			if (parameters != null && _clause == EvdeFen.Sql.CLAUSE_TYPE.COLUMNS && column is EvdeFen.Sql.SqlGeneralColumn && !column.IsValueParameter())
			{
				EvdeFen.Sql.SqlValue value = column.EvaluateValue();
				EvdeFen.Sql.SqlValueType valueType = value.GetValueType();
				if (valueType == EvdeFen.Sql.SqlValueType.NULL)
				{
					// A NULL value stays inline and no parameter name is used up for it.
					return column;
				}
				EvdeFen.Sql.SqlGeneralColumn result;
				string paramName = GetUniqueName("param", parameterNames, 0);
				if (column.HasAlias())
				{
					result = new EvdeFen.Sql.SqlGeneralColumn(column.GetTable(), column.GetColumnName(), column.GetAlias(), (EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlValueExpression("@" + paramName));
				}
				else
				{
					result = new EvdeFen.Sql.SqlGeneralColumn(column.GetTable(), column.GetColumnName(), (EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlValueExpression("@" + paramName));
				}
				// The name is recorded right away, so the next column gets the next free index.
				parameterNames.Add(paramName);
				EvdeFen.Sql.QueryParameter parameter;
				if (valueType == EvdeFen.Sql.SqlValueType.BOOLEAN)
				{
					// Booleans and numbers get fixed type codes, and their values are converted
					// with false and 0d as defaults.
					parameter = new EvdeFen.Sql.QueryParameter(paramName, 3, value.GetValueAsBool(false));
				}
				else if (valueType == EvdeFen.Sql.SqlValueType.NUMBER)
				{
					parameter = new EvdeFen.Sql.QueryParameter(paramName, 8, value.GetValueAsDouble(0d));
				}
				else if (valueType == EvdeFen.Sql.SqlValueType.STRING)
				{
					int dataType = 16;
					// columns is local to this call, so the column info of the statement's base
					// table is fetched again for each string value.
					if (columns == null)
					{
						string tableName = SqlMetadataHelpers.GetBaseTableName(_statement.GetTableName());
						columns = connection.GetColumnInfoList(null, null, tableName);
					}
					string columnName = column.GetColumnName();
					if (columns.ContainsColumn(columnName))
					{
						dataType = columns.GetDataTypeByName(columnName);
					}
					// A string bound for a column whose type code is 5 or 6 is converted to a
					// date, with DateValue.Now() as the default. Any other string uses the
					// column's type code, or 16 when the column is not found.
					if (dataType == 5 || dataType == 6)
					{
						parameter = new EvdeFen.Sql.QueryParameter(paramName, dataType, value.GetValueAsDate(DateValue.Now()));
					}
					else
					{
						parameter = new EvdeFen.Sql.QueryParameter(paramName, dataType, value.GetValueAsString(""));
					}
				}
				else
				{
					// Other value types pass their original value and give no type code.
					parameter = new EvdeFen.Sql.QueryParameter(paramName, value.GetOriginalValue());
				}
				// This adds to the collection given to the constructor. With a null collection
				// no literal is rewritten, so values stay inline.
				parameters.Add(parameter);
				return result;
			}
			return base.Visit(column);
		}
		private static string GetUniqueName(string prefix, ItemList<string> names, int index)
		{
			for (; names.Contains(prefix + index); index++)
			{
			}
			return prefix + index;
		}
	}
}
