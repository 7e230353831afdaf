/*
 * Turns the CROSS APPLY chains of a SELECT's table tree into nested inner joins, one per applied
 * function. BuildStatement clones the statement and calls RewriteTable, which walks the join chain
 * recursively. At each level, NormalizeCrossApplies first binds unqualified column arguments to
 * the sole visible table and rebuilds applies that lack an alias or column list. Each apply then
 * becomes a nested one-column SELECT over a function call, named with TABLE_ALIAS_PREFIX and a
 * counter and joined around the joins built so far. tableNames and columnNames carry visible names
 * down the recursion, and a null result means nothing was rewritten.
 */
using System;
using System.Collections.Generic;


using EvdeFen.Sql;

namespace DataAccess
{

	/**
	 * 		CROSS APPLYで展開している関数テーブルをJOIN構成に展開する。
	 */
	internal sealed class CrossApplyRewriter : TableFunctionResolver
	{
		private const string TABLE_ALIAS_PREFIX = "_ca1234567890";
		private const int INTEGER_TYPE = 11;

		/// <summary>
		/// True for the nested tables RewriteTable creates, whose names are TABLE_ALIAS_PREFIX
		/// followed by a counter, such as "_ca12345678901". Null tables and nameless tables give
		/// false.
		/// </summary>
		public static bool HasSyntheticCrossApplyName(SqlTable aTable)
		{
			return (aTable != null && aTable.GetName() != null && aTable
					.GetName().StartsWith(TABLE_ALIAS_PREFIX));
		}

		/**
		 * カラムの展開（クロス展開後）
		 */
		private static SqlTable NormalizeCrossApplies(SqlTable table, ElementStack<string> tableNames, ElementStack<string[]> columnNames)
		{

			// Kept so the chain can be walked again after the forward pass that qualifies
			// arguments.
			ElementStack<SqlCrossApply> crossApplies = new ElementStack<SqlCrossApply>();

			{
				SqlCrossApply crossApply = table.GetCrossApply() ;
				while (crossApply != null)
				{
					crossApplies.o(crossApply);
					// Arguments are qualified before this apply's own name is added, so they
					// resolve only against the table and earlier applies.
					QualifyParameters(crossApply.GetTableValuedFunction(), tableNames, columnNames);
					// An apply without an alias is named after its function.
					tableNames.o(
							SqlNames.IsNullOrEmpty(crossApply
									.GetAlias()) ? crossApply.GetTableValuedFunction()
									.GetColumnName() : crossApply.GetAlias());
					string[] definedColumns = new string[crossApply.GetColumnDefinitions()
							.Size()];
					for (int i = 0; i < crossApply.GetColumnDefinitions().Size(); i++)
					{
						SqlColumnDefinition columnDef = crossApply.GetColumnDefinitions()
								.Get(i);
						definedColumns[i] = columnDef.ColumnName;
					}
					columnNames.o(definedColumns);

					crossApply = crossApply.GetCrossApply();
				}
			}
			// Once one node has to be rebuilt, every node handled after it is rebuilt too, because
			// each new SqlCrossApply takes the chain built so far as its next link. Nodes handled
			// before that point are kept as they are, together with their original tail.
			bool replaced = false;
			SqlCrossApply rebuilt = null;
			while (crossApplies.w() > 0)
			{
				SqlCrossApply crossApply = crossApplies.J()	;
				SqlCollection<SqlColumnDefinition> columnDefs = crossApply
						.GetColumnDefinitions();
				if (replaced || SqlNames.IsNullOrEmpty(crossApply.GetAlias())
						|| columnDefs.Size() == 0)
				{
					if (columnDefs.Size() == 0)
					{
						// STRING_SPLIT without a column list gets a single value column of
						// varchar(2000), added to the apply's own collection so the rebuilt node
						// carries it. Other functions with no columns stay empty.
						if (SqlNames.NamesEqual(crossApply.GetTableValuedFunction().GetColumnName(),
								"STRING_SPLIT"))
						{
							SqlColumnDefinition valueColumn = new SqlColumnDefinition();
							valueColumn.ColumnName = "value";
							valueColumn.DataType = "varchar";
							valueColumn.ColumnSize = "2000";

							columnDefs.Add(valueColumn);
						}
					}

					rebuilt = new SqlCrossApply(
							crossApply.GetTableValuedFunction(), crossApply.GetAlias(),
							columnDefs, rebuilt);
					replaced = true;
				}
				else if (!replaced)
				{
					rebuilt = crossApply;
				}
				tableNames.J();
				columnNames.J();
			}
			// Without any rebuilt node, the caller's table object is returned as is.
			if (!replaced)
			{
				return table;
			}
			// The copy keeps everything but the apply chain, which is replaced by the rebuilt one.
			return new SqlTable(table.GetCatalog(), table.GetSchema(),
					table.GetName(), table.GetAlias(), table.GetJoin(),
					table.GetNestedJoin(), table.GetQuery(), table
							.GetTableValueFunction(), rebuilt , null);
		}

		/// <summary>
		/// Changes the function's parameter collection in place, putting each altered argument back
		/// at its original index so argument order is kept.
		/// </summary>
		private static void QualifyParameters(SqlFormulaColumn aFunction, ElementStack<string> tableNames, ElementStack<string[]> columnNames)
		{
			SqlCollection<SqlExpression> parameters = aFunction.GetParameters();
			for (int i = 0; i < parameters.Size(); i++)
			{
				SqlExpression org = parameters.Get(i);
				SqlExpression altered = QualifyExpression(org, tableNames, columnNames);
				if (org != altered)
				{
					parameters.RemoveAt(i);
					parameters.Add(i, altered);
				}
			}
		}

		/// <summary>
		/// Nested function calls are qualified in place and returned as the same object, so
		/// QualifyParameters keeps them. Wildcards and columns that already name a table pass
		/// through unchanged.
		/// </summary>
		private static SqlExpression QualifyExpression(SqlExpression aExpression, ElementStack<string> tableNames, ElementStack<string[]> columnNames)
		{
			if (aExpression is SqlFormulaColumn)
			{
				SqlFormulaColumn f = (SqlFormulaColumn)aExpression;
				QualifyParameters(f, tableNames, columnNames);
			}
			else
			{
				if (aExpression is SqlWildcardColumn)
				{

				}
				else
				{
					if (aExpression is SqlGeneralColumn)
					{
						SqlGeneralColumn gcol = (SqlGeneralColumn)aExpression;
						SqlTable table = gcol.GetTable();
						if (table == null)
						{
							// When tableNames.w() exceeds 1, an unqualified column cannot be
							// placed and an ambiguous-column error is raised. Otherwise the column
							// gets a table reference named after tableNames.q(0), keeping its
							// name, alias, value expression and alias flag.
							if (tableNames.w() > 1)
							{
								SelectBinder.ThrowAmbiguousColumn(gcol.GetColumnName(), null);
							}
							SqlTable tableNew = new SqlTable(tableNames.q(0));
							gcol = new SqlGeneralColumn(tableNew, gcol
									.GetColumnName(), gcol.GetAlias(), gcol
									.GetValueExpr(), gcol.HasAlias());
							aExpression = gcol;
						}
					}
				}
			}
			return aExpression;
		}

		public CrossApplyRewriter(FormulaQuery store, IFunctionResolver c) : base(store, c)
		{
		}

		/**
		 *  CROSS APPLYの関数テーブルを副問い合わせのJOINに展開する
		 */
		private static SqlTable RewriteTable(SqlTable table, Dialect dialect, SqlCollection<SqlValueExpression> parameterList, HashSet<string> aliases, ElementStack<string> tableNames, ElementStack<string[]> columnNames)
		{
			// Uses the alias when the table has one, otherwise its name; columnNames gets a "*"
			// entry for this table.
			tableNames.o(table.HasAlias() ? table.GetAlias() : table.GetName());
			columnNames.o(new string[]{"*"});
			try
			{
				SqlJoin join = table.GetJoin();
				if (join != null)
				{
					// The joined table is rewritten first. If it changed, a new SqlJoin around it
					// replaces the old one, and a table with no applies of its own is returned
					// with just that join.
					SqlTable joinedTable = RewriteTable(join.GetTable(), dialect, parameterList, aliases,
							tableNames, columnNames);
					if (joinedTable != null)
					{
						join = new SqlJoin(join.GetJoinType(), joinedTable, join
								.GetCondition(), join.IsEach(), join
								.HasOuter());
						if (!table.HasCrossApply())
						{
							return new SqlTable(table.GetCatalog(), table
									.GetSchema(), table.GetName(),
									table.GetAlias(), join, table.GetNestedJoin(),
									table.GetQuery(), table.GetTableValueFunction(), null, null);
						}
					}
				}
				// Null tells the caller that this table and its joins had nothing to rewrite.
				if (!table.HasCrossApply())
				{
					return null;
				}
				// Normalizing a clone leaves the apply chain of the original statement untouched.
				table = NormalizeCrossApplies((SqlTable) table.Clone(), tableNames, columnNames);

				{
					// Suffix for the synthetic nested-table names, starting at 1 within each call.
					int count = 1;
					ElementStack<SqlCrossApply> crossApplies = new ElementStack<SqlCrossApply>();
					{
						SqlCrossApply crossApply = table.GetCrossApply() ;
						while (crossApply != null)
						{
							crossApplies.o(crossApply);
							crossApply = crossApply.GetCrossApply();
						}
					}
					int totalCrossApplies = crossApplies.w() ;
					while (crossApplies.w() > 0)
					{
						SqlCrossApply crossApply = crossApplies.J();
						SqlCollection<SqlExpression> parameters = new SqlCollection<SqlExpression>();
						SqlFormulaColumn tableFunction = (SqlFormulaColumn) crossApply
								.GetTableValuedFunction().Clone();
						string functionName ;
						string alias = crossApply.GetAlias();
						if (SqlNames.IsNullOrEmpty(alias))
						{
							// A missing alias is allowed only when the table has a single apply,
							// since the generated parameters then use bare column names.
							if (totalCrossApplies > 1)
							{
								throw new System.Exception("Table-valued function '"
										+ tableFunction.GetColumnName()
										+ "' in CROSS APPLY clause requires an alias");
							}
						}
						else
						{
							// Aliases are recorded in lower case.
							aliases.Add(alias.ToLower());
						}
						SqlCollection<SqlColumnDefinition> columnDefs = crossApply
								.GetColumnDefinitions();

						// With a column list, the call is encoded as named constants: OUTPARNUM
						// holds the column count and P1..Pn the alias-prefixed column names.
						// INPARNUM holds the argument count, followed by copies of the arguments
						// and CA with the SQL text of this apply alone. Example: f(x) AS a (c1,
						// c2) gives OUTPARNUM 2, P1 'a.c1', P2 'a.c2', INPARNUM 1, then x and the
						// CA text.
						if (columnDefs.Size() > 0)
						{
							parameters
									.Add(new SqlConstantColumn(
											"OUTPARNUM", new SqlValueExpression(new SqlValue(INTEGER_TYPE, columnDefs.Size(), null))));
							for (int i = 0; i < columnDefs.Size(); i++)
							{
								SqlColumnDefinition columnDef = columnDefs.Get(i);
								string columnName = SqlNames.IsNullOrEmpty(alias) ? columnDef.ColumnName : alias + "."
										+ columnDef.ColumnName;
								parameters.Add(new SqlConstantColumn("P" + (i + 1),
										new SqlValueExpression(new SqlValue(SqlValueType.STRING, columnName))));
							}
							parameters.Add(new SqlConstantColumn("INPARNUM",
									new SqlValueExpression(new SqlValue(INTEGER_TYPE, tableFunction.GetParameters()
											.Size(), null))));

							foreach(SqlExpression param in tableFunction.GetParameters())
							{
								parameters.Add((SqlExpression)param.Clone());
							}
							SqlCrossApply singleApply = new SqlCrossApply(
									crossApply.GetTableValuedFunction(), crossApply
											.GetAlias(), crossApply
											.GetColumnDefinitions(), null);
							string sql = SqlBuilder.CreateBuilder()
									.BuildCrossApply(singleApply);
							// No SQL text for the apply stops the rewrite with
							// CrossApplyFunction's error message.
							if (sql == null)
							{
								throw new System.Exception(CrossApplyFunction.ErrorMessage);
							}
							parameters.Add(new SqlConstantColumn("CA", new SqlValueExpression(new SqlValue(SqlValueType.STRING, sql))));

							functionName = CrossApplyFunction.ProviderName;

						}
						else
						{
							// Without a column list, a function known as table-valued is rejected.
							// Any other function is passed whole as the single argument of a
							// RowValue.TypeTag call.
							if (TableFunctionAccess.IsTableValuedFunction(tableFunction.GetColumnName()))
							{
								throw new System.Exception(
										"Cross apply table valued function '"
												+ tableFunction.GetColumnName()
												+ "' should be used with WITH clause.");
							}
							parameters.Add(tableFunction);

							functionName = RowValue.TypeTag;
						}

						SqlFormulaColumn aFunction = new SqlFormulaColumn(
								functionName, tableFunction.GetAlias(), parameters);

						SqlCollection<SqlColumn> cols = new SqlCollection<SqlColumn>();
						cols.Add(aFunction);

						// The nested SELECT has one column, the wrapping function call, over a
						// "#dummy" table carrying the apply's alias. It shares the outer
						// statement's parameter list.
						SqlSelectStatement select = new TrackedSelectStatement(new SqlSelectStatement(
								dialect), false, default(TrackedSelectStatement.SubqueryMode));
						select.SetParameterList(parameterList);
						select.SetColumns(cols);
						select.SetTable(new SqlTable(
								"#dummy", alias));

						// The nested table takes the join built so far as its own join, and a new
						// conditionless inner join wraps it. After the loop, join holds every
						// apply nested in turn, with the original join innermost.
						SqlTable nestedTable = new SqlTable(
							null, null, TABLE_ALIAS_PREFIX + count++, alias, join,
							null, select, null, null, null);
						join = new SqlJoin(JoinType.INNER, nestedTable, null);
					}

				}
				// The result keeps the table's own name, alias and nested join but carries the
				// built join chain and no cross apply.
				return new SqlTable(table.GetCatalog(), table.GetSchema(),
						table.GetName(), table.GetAlias(), join,
						table.GetNestedJoin(), table.GetQuery(), table
								.GetTableValueFunction(), null, null);
			}
			finally
			{
				// Runs on every exit, early returns and thrown errors included, balancing the
				// calls made on tableNames and columnNames at the top.
				tableNames.J();
				columnNames.J();
			}
		}


		/**
		 *  最適化の起動
		 */
		override protected SqlQueryStatement BuildStatement(FormulaQuery store)
		{
			SqlQueryStatement query = store.GetQuery().GetQuery().GetSelect();

			if (!(query is SqlSelectStatement))
			{
				return null;
			}
			SqlTable table = query.GetTable();
			HashSet<string> aliases = new HashSet<string>();
			ElementStack<string> tableNames = new ElementStack<string>();
			ElementStack<string[]> columnNames = new ElementStack<string[]>();
			// The statement is cloned before the rewrite, while RewriteTable receives the table
			// read before cloning; the new table is then set on the clone.
			query = (SqlQueryStatement) query.Clone();
			table = RewriteTable(table, query.GetDialectProcessor(),
					query.GetParameterList(), aliases, tableNames, columnNames);
			if (table == null)
			{
				return null;
			}
			query.SetTable(table);
			return query;
		}
		/// <summary>
		/// The third argument is always false here, whatever the caller passes.
		/// </summary>
		override protected QueryExecutor2 CreateCall(QueryContext server, FormulaQuery store, bool b)
		{
			return base.CreateCall(server, store, false);
		}
	}

}
