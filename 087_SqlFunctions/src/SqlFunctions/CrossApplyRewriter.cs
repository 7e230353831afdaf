/*
 * Rewrites the FROM table of a SELECT so that each CROSS APPLY table-valued function becomes a
 * derived table that is inner-joined into the chain: a one-column select over #DUMMY whose table
 * name is the "_ca1234567890" prefix plus a counter. BuildQuery clones the statement and passes
 * its table to RewriteTable. RewriteTable recurses down the join chain and, for a table with CROSS
 * APPLY, first calls NormalizeCrossApply, which qualifies bare column parameters and rebuilds the
 * chain where needed. The refName and colNames stacks are shared across that recursion.
 * RewriteTable calls f on both when it starts and m on both in its finally block, so every return
 * path balances the two calls.
 */
using EvdeFen.Sql;
using System;
using System.Collections.Generic;

namespace SqlFunctions {
	/**
	 * This class rewrites the FROM clause for CROSS APPLY table-valued function.
	 */
	sealed class CrossApplyRewriter : TableStatementResolver {

		/// <summary>
		/// True only for a non-null table whose name is non-null and starts with the prefix that
		/// RewriteTable gives to the derived tables it builds.
		/// </summary>
		public static bool IsCrossApplyTable(SqlTable a) {
			return a != null && a.GetName() != null && a.GetName().StartsWith("_ca1234567890");
		}

		/// <summary>
		/// Walks the CROSS APPLY chain in two loops. The first loop follows the chain in order. For
		/// each apply it qualifies the function's bare column parameters against the names gathered
		/// so far, then records the apply's reference name and its declared output column names.
		/// The second loop rebuilds the chain through top. Once an apply has a blank alias or no
		/// declared columns, that apply and every one handled after it in this loop are recreated
		/// as new SqlCrossApply nodes. Applies handled before that are kept as they are.
		/// </summary>
		private static SqlTable NormalizeCrossApply(SqlTable table, ItemStack<String> refName, ItemStack<String[]> outColNames) {
			ItemStack<SqlCrossApply> stack = new ItemStack<SqlCrossApply>();
			SqlCrossApply crossApply = table.GetCrossApply();
			while(crossApply != null) {
				stack.f(crossApply);
				QualifyParameters(crossApply.GetTableValuedFunction(), refName, outColNames);
				// Later parameters are qualified with the alias, or with the function's name when
				// the alias is blank.
				refName.f(StringUtil.IsBlank(crossApply.GetAlias()) ? crossApply.GetTableValuedFunction().GetColumnName() : crossApply.GetAlias());
				String[] colNames = new String[crossApply.GetColumnDefinitions().Size()];
				for(int i = 0; i < crossApply.GetColumnDefinitions().Size(); i++) {
					SqlColumnDefinition col = crossApply.GetColumnDefinitions().Get(i);
					colNames[i] = col.ColumnName;
				}
				outColNames.f(colNames);
				crossApply = crossApply.GetCrossApply();
			}
			bool transformed = false;
			SqlCrossApply top = null;
			while(stack.i() > 0) {
				crossApply = stack.m();
				SqlCollection<SqlColumnDefinition> outCols = crossApply.GetColumnDefinitions();
				if(transformed || StringUtil.IsBlank(crossApply.GetAlias()) || outCols.Size() == 0) {
					String aliasVal = crossApply.GetAlias();
					// A STRING_SPLIT with no column list is given a single "value" varchar(2000)
					// column. This makes RewriteTable take the CrossApplyFunction path with one
					// output column for it.
					if(outCols.Size() == 0 && StringUtil.NamesEqual(crossApply.GetTableValuedFunction().GetColumnName(), "STRING_SPLIT")) {
						SqlColumnDefinition cd = new SqlColumnDefinition();
						cd.ColumnName = "value";
						cd.DataType = "varchar";
						cd.ColumnSize = "2000";
						outCols.Add(cd);
					}
					top = new SqlCrossApply(crossApply.GetTableValuedFunction(), aliasVal, outCols, top);
					transformed = true;
				} else {
					top = crossApply;
				}
				refName.m();
				outColNames.m();
			}
			// When no apply needed rebuilding, the same table object comes back unchanged.
			if(!transformed) {
				return table;
			}
			return new SqlTable(table.GetCatalog(), table.GetSchema(),
					table.GetName(), table.GetAlias(), table.GetJoin(), table.GetNestedJoin(),
					table.GetQuery(), table.GetTableValueFunction(), top, null);
		}

		/// <summary>
		/// Any parameter for which QualifyColumn returns a different object is replaced at the same
		/// index. Nested function calls are handled in place by the recursion through
		/// QualifyColumn.
		/// </summary>
		private static void QualifyParameters(SqlFormulaColumn function, ItemStack<String> refName, ItemStack<String[]> colNames) {
			SqlCollection<SqlExpression> parameters = function.GetParameters();
			for(int i = 0; i < parameters.Size(); i++) {
				SqlExpression original = parameters.Get(i);
				SqlExpression qualified = QualifyColumn(original, refName, colNames);
				if(original != qualified) {
					parameters.RemoveAt(i);
					parameters.Add(i, qualified);
				}
			}
		}

		/// <summary>
		/// A nested function is qualified in place and returned as the same object. A bare,
		/// non-wildcard SqlGeneralColumn with no table is returned as a new column whose table is
		/// named by refName.Q(0). Every other expression is returned untouched.
		/// </summary>
		private static SqlExpression QualifyColumn(SqlExpression expr, ItemStack<String> refName, ItemStack<String[]> colNames) {
			if(expr is SqlFormulaColumn) {
				QualifyParameters((SqlFormulaColumn)expr, refName, colNames);
			} else if(!(expr is SqlWildcardColumn) && expr is SqlGeneralColumn) {
				SqlGeneralColumn col = (SqlGeneralColumn)expr;
				if(col.GetTable() == null) {
					// When refName.i() is above 1, a bare column is reported as ambiguous rather
					// than bound to a table.
					if(refName.i() > 1) {
						SelectPlanner.ThrowAmbiguousColumn(col.GetColumnName(), null);
					}
					col = new SqlGeneralColumn(new SqlTable(refName.Q(0)), col.GetColumnName(), col.GetAlias(), col.GetValueExpr(), col.HasAlias());
					expr = col;
				}
			}
			return expr;
		}

		public CrossApplyRewriter(IDataStatement rtst, IFunctionResolver res) : base(rtst, res) {
		}

		/// <summary>
		/// Returns a replacement table, or null when neither this table nor anything down its join
		/// chain has CROSS APPLY. The joined table is rewritten first, so a rewritten right side is
		/// rebuilt into a new join even when this table has no CROSS APPLY of its own. Each
		/// non-blank apply alias is added to localTableNames in lower case.
		/// </summary>
		private static SqlTable RewriteTable(SqlTable table, Dialect dialect, SqlCollection<SqlValueExpression> paramList,
						HashSet<String> localTableNames, ItemStack<String> refName, ItemStack<String[]> colNames) {
			// The table's alias, or its name when it has no alias, is the reference name for bare
			// parameters of this table's applies. It is paired with a "*" column list.
			refName.f(table.HasAlias() ? table.GetAlias() : table.GetName());
			colNames.f(new String[]{ "*" });
			try {
				SqlJoin join = table.GetJoin();
				if(join != null) {
					SqlTable newTable = RewriteTable(join.GetTable(), dialect, paramList, localTableNames, refName, colNames);
					if(newTable != null) {
						join = new SqlJoin(join.GetJoinType(), newTable, join.GetCondition(), join.IsEach(), join.HasOuter());
						if(!table.HasCrossApply()) {
							return new SqlTable(table.GetCatalog(), table.GetSchema(),
									table.GetName(), table.GetAlias(), join);
						}
					}
				}
				if(!table.HasCrossApply()) {
					return null;
				}
				// NormalizeCrossApply runs on a clone of the table. The join captured above is
				// still the one read before this call.
				table = NormalizeCrossApply((SqlTable)table.Clone(), refName, colNames);
				int localTableNameCounter = 1;
				ItemStack<SqlCrossApply> stack = new ItemStack<SqlCrossApply>();
				SqlCrossApply crossApply = table.GetCrossApply();
				while(crossApply != null) {
					stack.f(crossApply);
					crossApply = crossApply.GetCrossApply();
				}
				// localTableCnt is the number of applies in the chain. A blank alias is accepted
				// only when there is exactly one.
				int localTableCnt = stack.i();
				while(stack.i() > 0) {
					crossApply = stack.m();
					SqlCollection<SqlExpression> inputParamList = new SqlCollection<SqlExpression>();
					SqlFormulaColumn valueFunc = (SqlFormulaColumn)crossApply.GetTableValuedFunction().Clone();
					String funcCol;
					String alias = crossApply.GetAlias();
					if(StringUtil.IsBlank(alias)) {
						if(localTableCnt > 1) {
							throw new Exception("Table-valued function '" + valueFunc.GetColumnName() + "' in CROSS APPLY clause requires an alias");
						}
					} else {
						localTableNames.Add(alias.ToLower());
					}
					SqlCollection<SqlColumnDefinition> outCols = crossApply.GetColumnDefinitions();
					// A function with declared output columns becomes a call to
					// CrossApplyFunction.FunctionName with one flat argument list. Example: alias
					// t with columns a and b and function f(x) gives OUTPARNUM=2, P1='t.a',
					// P2='t.b', INPARNUM=1, then x, then CA holding the SQL text of the apply.
					if(outCols.Size() > 0) {
						inputParamList.Add(new SqlConstantColumn("OUTPARNUM", new SqlValueExpression(new SqlValue(SqlValueType.NUMBER, outCols.Size(), null))));
						for(int i = 0; i < outCols.Size(); i++) {
							SqlColumnDefinition colDef = outCols.Get(i);
							String fullName = StringUtil.IsBlank(alias) ? colDef.ColumnName : (alias + "." + colDef.ColumnName);
							inputParamList.Add(new SqlConstantColumn("P" + (i + 1), new SqlValueExpression(new SqlValue(SqlValueType.STRING, fullName))));
						}
						inputParamList.Add(new SqlConstantColumn("INPARNUM", new SqlValueExpression(new SqlValue(SqlValueType.NUMBER, valueFunc.GetParameters().Size(), null))));
						foreach(var expr in valueFunc.GetParameters()) {
							inputParamList.Add((SqlExpression)expr.Clone());
						}
						// The copy is built with a null next link, so the CA text covers only this
						// one apply and not the rest of the chain.
						SqlCrossApply sca = new SqlCrossApply(crossApply.GetTableValuedFunction(), crossApply.GetAlias(), crossApply.GetColumnDefinitions(), null);
						String builtStmt = SqlBuilder.CreateBuilder().BuildCrossApply(sca);
						if(builtStmt == null) {
							throw new Exception(CrossApplyFunction.ErrorMessage);
						}
						inputParamList.Add(new SqlConstantColumn("CA", new SqlValueExpression(new SqlValue(SqlValueType.STRING, builtStmt))));
						funcCol = CrossApplyFunction.FunctionName;
					} else {
						// Without a column list, the cloned function is the only argument, wrapped
						// under RowValue.RowValueTag.
						inputParamList.Add(valueFunc);
						funcCol = RowValue.RowValueTag;
					}
					SqlFormulaColumn funcColObj = new SqlFormulaColumn(funcCol, valueFunc.GetAlias(), inputParamList);
					SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
					columns.Add(funcColObj);
					// Each apply becomes a select of one column over #DUMMY under the apply's
					// alias, sharing the outer statement's parameter list.
					SqlSelectStatement stmt = new SelectSnapshot(new SqlSelectStatement(dialect), false, false);
					stmt.SetParameterList(paramList);
					stmt.SetColumns(columns);
					stmt.SetTable(new SqlTable("#DUMMY", alias));
					// Each derived table carries the join built so far and becomes the target of a
					// new INNER join with no condition. The first one built therefore holds the
					// table's original or rewritten join. Names are numbered 1, 2, … in loop
					// order.
					SqlTable localTable = new SqlTable(null, null, "_ca1234567890" + (localTableNameCounter++), alias,
					                             join, null, stmt, null, null, null);
					join = new SqlJoin(JoinType.INNER, localTable, null);
				}
				// The result keeps the table's catalog, schema, name and alias, but its join is
				// now the chain of derived tables.
				return new SqlTable(table.GetCatalog(), table.GetSchema(),
				table.GetName(), table.GetAlias(), join);
			}finally {
				refName.m();
				colNames.m();
			}
		}

		/// <summary>
		/// Non-SELECT statements return null. The table is read from the statement before it is
		/// cloned, and the rewritten table is set on the clone.
		/// </summary>
		protected override SqlQueryStatement BuildQuery(IDataStatement rtst) {
			SqlQueryStatement statement = rtst.GetQuery().GetQuery().GetSelect();
			if(!(statement is SqlSelectStatement)) {
				return null;
			}
			SqlTable table = statement.GetTable();
			HashSet<String> localTableNames = new HashSet<String>();
			ItemStack<String> refName = new ItemStack<String>();
			ItemStack<String[]> colNames = new ItemStack<String[]>();
			statement = (SqlQueryStatement)statement.Clone();
			SqlTable newTable = RewriteTable(table, statement.GetDialectProcessor(), statement.GetParameterList(), localTableNames, refName, colNames);
			if(newTable == null) {
				return null;
			}
			statement.SetTable(newTable);
			return statement;
		}

		/// <summary>
		/// The deferred argument is ignored, and false is always passed on.
		/// </summary>
		protected override QueryExecutor CreateExecution(IDataSession session, IStatementContext context, bool deferred) {
			return base.CreateExecution(session, context, false);
		}
	}
}
