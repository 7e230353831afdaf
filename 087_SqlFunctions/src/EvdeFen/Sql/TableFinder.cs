/*
 * Walks the table references of a parsed SQL statement and gathers entries into a shared
 * collection, letting an ITableMatch steer each step: Accept says whether a table part of a given
 * kind is recorded, Create builds the stored entry, and Unwind says whether to descend into a
 * nested query or join. Nested queries and joins inside a FROM are walked by a child finder with
 * its own collection. EXISTS and IN subqueries in conditions are walked by this same finder.
 */
using System;

namespace EvdeFen.Sql {
					/// <summary> 
					/// Traverses the whole SQL statement to detect and collect table information.
					/// </summary>
					internal sealed class TableFinder : ISqlQueryVisitor {

									private readonly SqlCollection<SqlTable> _collector;

									/// <summary>
									/// checks whether a table need to be collected
									/// </summary>
									private readonly ITableMatch _matcher;

									public TableFinder(SqlCollection<SqlTable> collector, ITableMatch matcher) {
													_collector = collector;
													_matcher = matcher;
									}

									public void Visit(SqlTable table) {
													if (table.IsNestedQueryTable()) {
																	if (_matcher.Accept(table, TablePartType.NestedQuery)) {
																					// A nested query can be recorded as a whole here
																					// and, independently, have its own tables gathered
																					// below when Unwind allows it.
																					_collector.Add(_matcher.Create(table, TablePartType.NestedQuery));
																	}
														// get nested query and check its from
														if (_matcher.Unwind(table, TablePartType.NestedQuery)) {
																		SqlQueryStatement subQuery = table.GetQuery();
																		SqlCollection<SqlTable> collector = new SqlCollection<SqlTable>();
																		TableFinder locator = new TableFinder(collector, _matcher);
																		try {
																						// The child finder's results are merged only after
																						// the walk succeeds; a failure is rethrown as a
																						// ProviderException, and nothing from this subquery
																						// reaches _collector.
																						subQuery.Accept(locator);
																		} catch (Exception e) {
																						throw new SqlFunctions.ProviderException("TableCollector", SqlFunctions.StringUtil2.ToString(e));
																		}
																		_collector.AddAll(collector);
														}
													} else if (table.IsNestedJoinTable()) {
																	if (_matcher.Accept(table, TablePartType.NestedJoin)) {
																					_collector.Add(_matcher.Create(table, TablePartType.NestedJoin));
																	}
														// get nested join and check its from
														if (_matcher.Unwind(table, TablePartType.NestedJoin)) {
																		SqlTable nestedJoin = table.GetNestedJoin();
																		SqlCollection<SqlTable> collector = new SqlCollection<SqlTable>();
																		TableFinder locator = new TableFinder(collector, _matcher);
																		try {
																						// Same scheme as the nested query: a separate
																						// collection, merged only when the nested join is
																						// walked without error.
																						nestedJoin.Accept(locator);
																		} catch (Exception e) {
																						throw new SqlFunctions.ProviderException("TableCollector", SqlFunctions.StringUtil2.ToString(e));
																		}
																		_collector.AddAll(collector);
														}
													} else {
																	// Function-valued tables are offered only as TVF and
																	// ordinary tables only as SimpleTable, so no table
																	// reaches Accept under both kinds.
																	if (!table.IsFunctionValueTable() && _matcher.Accept(table, TablePartType.SimpleTable)) {
																					_collector.Add(_matcher.Create(table, TablePartType.SimpleTable));
																	}
														if (table.IsFunctionValueTable() && _matcher.Accept(table, TablePartType.TVF)) {
																		_collector.Add(_matcher.Create(table, TablePartType.TVF));
														}
														// Each pseudo table along the cross-apply chain is
														// offered as a SimpleTable; two chained cross
														// applies give two Accept calls.
														for (SqlCrossApply crossApply = table.GetCrossApply(); crossApply != null; crossApply = crossApply.GetCrossApply()) {
																		SqlTable pseudo = crossApply.GetPseudoTable();
																		if (_matcher.Accept(pseudo, TablePartType.SimpleTable)) {
																						_collector.Add(_matcher.Create(pseudo, TablePartType.SimpleTable));
																		}
														}
													}

													// deal with join
													if (table.HasJoin()) {
																	SqlTable joinTable = table.GetJoin().GetTable();
																	// Recursion follows the join chain: for A JOIN B
																	// JOIN C, Visit(A) calls Visit(B), which calls
																	// Visit(C), and each also gets its own pivot check.
																	Visit(joinTable);
													}

													// deal with pivot
													SqlPIVOT pivot = table.GetPivot();
													// A pivot is recorded only when it has a non-empty
													// alias, as a pseudo table named by that alias.
													if (pivot != null && !SqlFunctions.StringUtil2.IsNullOrEmpty(pivot.GetAlias())) {
																	SqlTable pseudoTable = SqlTable.CreatePseudoTable(pivot.GetAlias());
																	if (_matcher.Accept(pseudoTable, TablePartType.Pivot)) {
																					_collector.Add(_matcher.Create(pseudoTable, TablePartType.Pivot));
																	}
													}
													}

									public void Visit(SqlStatement stmt) {
													// DoNothing
									}


									public void Visit(SqlColumn column) {
													// DoNothing
									}

									public void Visit(SqlConditionNode criteria) {
													if (criteria is SqlConditionExists) {
																	SqlQueryStatement query = ((SqlConditionExists)criteria).GetSubQuery();
																	// Unwind takes a table, so the subquery is wrapped
																	// in a temporary SqlTable; if Unwind refuses, the
																	// subquery is skipped, and otherwise its tables go
																	// straight into _collector.
																	if (!_matcher.Unwind(new SqlTable(query, null), TablePartType.NestedQuery)) return;
																	try {
																					query.Accept(this);
																	} catch (Exception e) {
																					throw new SqlFunctions.ProviderException("TableCollector", SqlFunctions.StringUtil2.ToString(e));
																	}
													}

													else if (criteria is SqlConditionInSelect) {
																	// IN (SELECT ...) subqueries follow the same path as
																	// EXISTS, and other condition kinds add nothing.
																	SqlQueryStatement query = ((SqlConditionInSelect)criteria).GetRightQuery();
																	if (!_matcher.Unwind(new SqlTable(query, null), TablePartType.NestedQuery)) return;
																	try {
																					query.Accept(this);
																	} catch (Exception e) {
																					throw new SqlFunctions.ProviderException("TableCollector", SqlFunctions.StringUtil2.ToString(e));
																	}
													}
									}
					}
}
