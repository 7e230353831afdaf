/*
 * Turns the column and row-source nodes a query refers to into one or more per-table SELECT
 * statements, and rewrites PIVOT/UNPIVOT queries into nested grouped selects. SetSourceEntries
 * supplies the row buffers, and ResolveRootItems builds and caches the root, ancestor, sibling and
 * grouped item lists on first use. It also builds the flat sources list that binding, grouping and
 * alias normalization all read. InitializeResolver must run before any planner-backed call, and it
 * needs the table list stored at index 0. CompileQuery then groups sources by table, writes the
 * SELECT and FROM text, and lets the JoinFilterPlanner append the condition text for each
 * resulting query.
 */
using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace ODataProvider {
	/// <summary>
	/// Holds per-query state (cached items, sources, planner, renamed columns), so one instance
	/// serves the single IQueryContext given to its constructor.
	/// </summary>
	internal class SqlQueryRewriter : JoinContext2 {
		/// <summary>
		/// Only stored and returned by SetNativeEnabled/IsNativeEnabled; nothing else here reads
		/// it.
		/// </summary>
		private bool nativeEnabled;
		/// <summary>
		/// Buffers whose rows ResolveRootItems walks up to their topmost nodes; they must be set
		/// before the first ResolveRootItems call, because the result is cached afterwards.
		/// </summary>
		private FunctionMap<string, IRowBuffer> sourceEntries;
		/// <summary>
		/// The IsEmpty root found by ResolveRootItems, followed by its flattened children; binding
		/// and source collection use only its first entry, whose sources are gathered recursively.
		/// </summary>
		private ItemList2<IRowNode> ancestorItems = new ItemList2<IRowNode>();
		private ItemList2<IRowNode> siblingItems = new ItemList2<IRowNode>();
		/// <summary>
		/// One list per group root, each sorted by level, with the root first and its flattened
		/// children after it; it is filled only on the first ResolveRootItems call.
		/// </summary>
		private ItemList2<ItemList2<IRowNode>> groupedItems = new ItemList2<ItemList2<IRowNode>>();
		/// <summary>
		/// Null until ResolveRootItems runs; afterwards it is the cached, level-sorted root list,
		/// which BindItems edits in place.
		/// </summary>
		private ItemList2<IRowNode> rootItems;
		/// <summary>
		/// Set to the number of root items that are neither selected, expanded nor root.
		/// InitializeSources treats root positions below it as leading items, and BindItems raises
		/// it by the extra entries each wildcard expansion inserts.
		/// </summary>
		private int uniqueItemCount;
		private bool includeSiblings;
		private IQueryContext context;
		/// <summary>
		/// Table lists by index; index 0 feeds the join graph and the nested-join validation.
		/// </summary>
		private KeyValueMap<int, ItemList2<SqlTable>> tableGroups = new KeyValueMap<int, ItemList2<SqlTable>>();
		private JoinFilterPlanner planner;
		/// <summary>
		/// Visitors whose column wrappers BindItems binds alongside the ancestor and sibling
		/// entries.
		/// </summary>
		private KeyValueMap<SqlQueryStatement, ConditionVisitor> subqueryContexts = new KeyValueMap<SqlQueryStatement, ConditionVisitor>();
		/// <summary>
		/// Flat list of every row source, rebuilt by InitializeSources; CollectResultColumns and
		/// NormalizeAliases read it.
		/// </summary>
		private ItemList2<IRowSource2> sources;
		/// <summary>
		/// New column aliases recorded by NormalizeAliases; BindNode looks a source up here before
		/// falling back to its GetTableName.
		/// </summary>
		private KeyValueMap<IRowSource2, String> renamedColumns = new KeyValueMap<IRowSource2, String>();
		private int depth;
		private int maxDepth;
		/// <summary>
		/// Extra join conditions appended after the root items when the join graph is built.
		/// </summary>
		private ItemList2<JoinedTableCondition> extraNodes;
		/// <summary>
		/// Column aliases that wildcard expansion in BindNode skips.
		/// </summary>
		private SqlCollection<SqlColumn> excludedColumns;
		/// <summary>
		/// Set by LoadPreserveCase and ORed into the needsNormalization flag of each compiled
		/// result.
		/// </summary>
		private bool preserveCase;
		public SqlQueryRewriter(IQueryContext context) {
			this.context = context;
		}
		/// <summary>
		/// Builds this.sources: the sources of each root item in order, then those of the first
		/// ancestor and first sibling entry, and binds leaf sources to the context. With
		/// trackColumns, it records column keys from the leading root items and enables a later
		/// column source only when its key was not recorded and the WHERE clause's Q returns
		/// Sentinel.Empty for it.
		/// </summary>
		private void InitializeSources(bool trackColumns) {
			var allSources = new ItemList2<IRowSource2>();
			var seenColumns = trackColumns ? new HashSet<String>() : null;
			int position = 0;
			using (ItemEnumerator<IRowNode> items = this.rootItems.A()) {
				while (items.MoveNext()) {
					IRowNode item = items.Current;
					var itemSources = this.CollectSources(item);
					allSources.W(itemSources);
					if (trackColumns) {
						using (ItemEnumerator<IRowSource2> itemSourceEnumerator = itemSources.A()) {
							while (itemSourceEnumerator.MoveNext()) {
								IRowSource2 source = itemSourceEnumerator.Current;
								SqlExpression expression = source.GetCondition();
								if (expression is SqlColumn) {
									// The key is the table's GetName() joined to the source's
									// GetTableName(), lowercased; for example "Orders" and "Id"
									// give "ordersid", so a later item with the same pair stays
									// disabled.
									var key = source.GetTable().GetName() + source.GetTableName();
									key = key.ToLower();
									// The position counts root items, not sources, so every source
									// of a leading item is recorded before any later item is
									// checked.
									if (position < this.uniqueItemCount) {
										seenColumns.Add(key);
									} else if (this.context.GetWhere().Q(expression) == Sentinel.Empty && !seenColumns.Contains(key)) {
										source.SetEnabled(true);
									}
								}
							}
						}
					}
					position++;
				}
			}
			// Ancestor and sibling sources go after all root sources, so root sources keep the
			// leading positions in the list.
			var extraSources = new ItemList2<IRowSource2>();
			using (ItemEnumerator<IRowNode> ancestors = this.ancestorItems.A()) {
				if (ancestors.MoveNext()) {
					extraSources.W(this.CollectSources(ancestors.Current));
				}
			}
			using (ItemEnumerator<IRowNode> siblings = this.siblingItems.A()) {
				if (siblings.MoveNext()) {
					extraSources.W(this.CollectSources(siblings.Current));
				}
			}
			using (ItemEnumerator<IRowSource2> extraEnumerator = extraSources.A()) {
				while (extraEnumerator.MoveNext()) {
					IRowSource2 extra = extraEnumerator.Current;
					allSources.Add(extra);
				}
			}
			using (ItemEnumerator<IRowSource2> sourceEnumerator = allSources.A()) {
				while (sourceEnumerator.MoveNext()) {
					IRowSource2 source = sourceEnumerator.Current;
					// Only leaf nodes that are not subquery expressions are bound to the context;
					// inner nodes and subqueries are kept in the list unbound.
					if (((IRowNode)source).IsLeaf() && !(source is SubQueryExpressionBase)) {
						source.Bind(this.context);
					}
				}
			}
			// Replaces any earlier list; BindItems calls this again without tracking so that
			// wildcard expansions appear in it.
			this.sources = allSources;
		}
		/// <summary>
		/// Depth-first flattening. IBindableStep children are kept whole without descending,
		/// childless children are kept, and any other child is replaced by its flattened
		/// descendants, so intermediate nodes are dropped. For example, child A with a leaf B and
		/// an IBindableStep C gives [B, C].
		/// </summary>
		private ItemList2<IRowNode> FlattenChildren(ItemList2<IJoinNode> children) {
			ItemList2<IRowNode> result = new ItemList2<IRowNode>();
			using (ItemEnumerator<IJoinNode> childEnumerator = children.A()) {
				while (childEnumerator.MoveNext()) {
					IRowNode child = childEnumerator.Current;
					if (child is IBindableStep) {
						result.Add(child);
					} else {
						ItemList2<IJoinNode> grandChildren = child.GetChildren();
						if (grandChildren == null || grandChildren.Ux() == 0) {
							result.Add(child);
						} else {
							result.W(this.FlattenChildren(grandChildren));
						}
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Climbs to the topmost ancestor; it is true only when that top node is a
		/// ScalarSubQueryStatement, not when one is merely on the path.
		/// </summary>
		private bool IsUnderScalarSubQuery(IRowNode node) {
			while (node.GetParent() != null) {
				node = node.GetParent();
			}
			return node is ScalarSubQueryStatement;
		}
		/// <summary>
		/// A null exclusion list means no column is excluded.
		/// </summary>
		private bool IsExcludedColumn(String alias) {
			if (excludedColumns != null) {
				foreach (SqlColumn col in excludedColumns) {
					if (NameComparer.K(alias, col.GetAlias())) {
						return true;
					}
				}
			}
			return false;
		}
		
		/// <summary>
		/// Binds the children first, then the node itself against one table. A child that expands
		/// is re-joined to its node once for each replacement. A row source whose table does not
		/// match returns null, so the caller can try the next table. Only a "*" source returns a
		/// list of per-column copies; every other outcome returns null, because the child loop
		/// resets the variable.
		/// </summary>
		private ItemList2<IRowSource2> BindNode(bool applyAlias, bool matchTableAlias, KeyValueMap<String, ItemList2<ColumnInfo>> columnsByName, ColumnInfo[] columns, IRowNode node, SqlTable table, int offset) {
			var children = node.GetChildren();
			ItemList2<IRowSource2> expanded = null;
			if (children != null) {
				using (ItemEnumerator<IJoinNode> childEnumerator = children.A()) {
					while (childEnumerator.MoveNext()) {
						IJoinNode child = childEnumerator.Current;
						expanded = this.BindNode(applyAlias, matchTableAlias, columnsByName, columns, child, table, offset);
						if (expanded != null) {
							using (ItemEnumerator<IRowSource2> expandedEnumerator = expanded.A()) {
								while (expandedEnumerator.MoveNext()) {
									IRowSource2 replacement = expandedEnumerator.Current;
									node.SetJoin(child, replacement);
								}
							}
							expanded = null;
						}
					}
				}
			}
			if (node is IRowSource2) {
				IRowSource2 source = (IRowSource2)node;
				// Under a scalar subquery the real table names are compared; elsewhere the aliases
				// are compared.
				var useName = this.IsUnderScalarSubQuery(node);
				var sourceTableName = useName ? source.GetTable().GetName() : source.GetTable().GetAlias();
				var tableName = useName ? table.GetName() : table.GetAlias();
				if (!NameComparer.K(sourceTableName, tableName)) {
					return null;
				}
				var matched = false;
				if (NameComparer.K(source.GetTableName(), "*")) {
					expanded = new ItemList2<IRowSource2>();
					matched = true;
					// When the order-by object's v() is true, columns that repeat an
					// alias-plus-table-alias key are skipped during expansion.
					var distinctColumns = this.GetContext().GetOrderBy().v();
					var seen = distinctColumns ? new HashSet<String>() : null;
					foreach (ColumnInfo column in columns) {
						if (!matchTableAlias || NameComparer.K(column.GetTableAlias(), table.GetAlias())) {
							if (!this.IsExcludedColumn(column.GetColumnAlias())) {
								if (distinctColumns) {
									var key = column.GetColumnAlias() + column.GetTableAlias();
									key = key.ToLower();
									if (seen.Contains(key)) {
										continue;
									} else {
										seen.Add(key);
									}
								}
								// Each kept column gets its own row from GetParentRow, positioned
								// at offset plus the column ordinal; for example, offset 10 and
								// ordinal 2 give 12.
								var copy = source.GetParentRow();
								expanded.Add(copy);
								var ordinal = offset + column.GetOrdinal();
								copy.SetColumn(ordinal, this.WithTableAlias(applyAlias, column, table.GetAlias()));
							}
						}
					}
				} else {
					ColumnInfo found = null;
					// Derived sources are matched first by column alias against their GetName2.
					if (source.IsDerived()) {
						foreach (ColumnInfo column in columns) {
							if (NameComparer.K(column.GetColumnAlias(), ((IRowNode)source).GetName2())) {
								found = column;
								break;
							}
						}
					}
					if (found == null) {
						// The lookup key is the renamed alias if NormalizeAliases recorded one,
						// else GetTableName, suffixed "::" plus the table alias when
						// matchTableAlias is set, then lowercased; "Price" with alias "p" gives
						// "price::p".
						var name = this.renamedColumns.ContainsKey(source) ? this.renamedColumns.N(source) : source.GetTableName();
						var key = matchTableAlias ? name + "::" + source.GetTable().GetAlias() : name;
						key = key.ToLower();
						if (columnsByName.ContainsKey(key)) {
							var matches = columnsByName.N(key);
							// When more than one column shares the key, ColumnResolver.Ox is
							// called with the first alias, and the first match is still used
							// below.
							if (matches.Ux() > 1) {
								ColumnResolver.Ox(matches.VI(0).GetColumnAlias(), null);
							}
							found = matches.VI(0);
						}
					}
					if (found != null) {
						matched = true;
						var ordinal = offset + found.GetOrdinal();
						source.SetColumn(ordinal, this.WithTableAlias(applyAlias, found, table.GetAlias()));
					}
				}
				// External sources may stay unmatched; any other unmatched source throws.
				if (!matched && !source.IsExternal()) {
					var fullName = node.GetAlias2();
					// The error names "alias.text", or just the text when NameComparer.P holds for
					// the alias.
					fullName = NameComparer.P(fullName) ? node.GetText() : fullName + "." + node.GetText();
					throw new System.Exception("Column or function '" + fullName + "' is not recognized");
				}
			}
			return expanded;
		}
		/// <summary>
		/// Returns the column unchanged when applyAlias is false or the table alias starts with the
		/// "mq1234567890" prefix. Otherwise it builds a MetaInfo copy of every field but with
		/// tableAlias as its table alias.
		/// </summary>
		private ColumnInfo WithTableAlias(bool applyAlias, ColumnInfo column, String tableAlias) {
			if (!applyAlias) {
				return column;
			} else if (tableAlias != null && tableAlias.StartsWith("mq1234567890")) {
				return column;
			}
			String internalTable = column.GetExtraInfo("InternalTableName");
			ItemList2<String> extraInfo = null;
			// A non-empty InternalTableName makes the copy carry all extra-info entries as
			// name/value pairs, with one more InternalTableName pair appended last; otherwise the
			// copy gets null extra info.
			if (internalTable != null && internalTable.Length > 0) {
				extraInfo = new ItemList2<String>();
				foreach (String name in column.ListExtraInfoNames()) {
					extraInfo.Add(name);
					extraInfo.Add(column.GetExtraInfo(name));
				}
				extraInfo.Add("InternalTableName");
				extraInfo.Add("");
			}
			return new MetaInfo(column.GetOrdinal(), column.GetCatalogName(), column.GetSchemaName(), column.GetTableName(), tableAlias, column.GetColumnName(), column.GetColumnAlias(), column.GetDataType(), column.GetBinaryDataType(), column.GetColumnSize(), column.GetPrecision(), column.GetScale(), column.GetIsDbGenerated(), column.GetIsOwnedByDB(), column.GetIsHidden(), column.GetIsNullable(), column.GetIsReadonly(), column.GetIsKey(), column.GetIsAutoIncrement(), column.GetDescription(), column.GetReference(), extraInfo);
		}
		/// <summary>
		/// Maps each table the query reads to its result sources and fills tables in the same
		/// order. A plain table gets the sources whose table alias matches. A nested join gets
		/// every result source, and each is handed to the first joined table StringUtil2.f accepts
		/// for it.
		/// </summary>
		private KeyValueMap<SqlTable, ItemList2<IRowSource2>> GroupSourcesByTable(SqlTable table, ItemList2<SqlTable> tables) {
			KeyValueMap<SqlTable, ItemList2<IRowSource2>> result = new KeyValueMap<SqlTable, ItemList2<IRowSource2>>();
			if (!table.IsNestedJoinTable()) {
				var tableSources = this.CollectResultColumns(table.GetAlias());
				result.N(table, tableSources);
				tables.Add(table);
			} else {
				var remaining = this.CollectResultColumns(null);
				using (ItemEnumerator<SqlTable> joined = ColumnResolver.g(table).A()) {
					while (joined.MoveNext()) {
						SqlTable joinedTable = joined.Current;
						var alias = joinedTable.GetAlias();
						var tableSources = new ItemList2<IRowSource2>();
						result.N(joinedTable, tableSources);
						tables.Add(joinedTable);
						var index = 0;
						// A matched source is removed so no later table gets it, and the index
						// advances only on a miss, since RemoveAt shifts the rest down; sources no
						// table accepts are left out of the map.
						while (index < remaining.Ux()) {
							var source = remaining.VI(index);
							if (StringUtil2.f(alias, source.GetAlias2())) {
								remaining.RemoveAt(index);
								tableSources.Add(source);
							} else {
								index++;
							}
						}
					}
				}
			}
			return result;
		}
		public void SetNativeEnabled(bool flag) {
			this.nativeEnabled = flag;
		}
		public bool IsNativeEnabled() {
			return this.nativeEnabled;
		}
		/// <summary>
		/// Has no effect on root items that ResolveRootItems has already cached.
		/// </summary>
		public void SetSourceEntries(FunctionMap<String, IRowBuffer> entries, bool includeSiblings) {
			this.sourceEntries = entries;
			this.includeSiblings = includeSiblings;
		}
		/// <summary>
		/// Binds each item against every table and splices wildcard expansions into the list in
		/// place. It then binds the first ancestor and sibling entries and all subquery wrappers,
		/// ignoring their return values, and finally rebuilds the sources.
		/// </summary>
		private void BindItems(ItemList2<IRowNode> items, bool applyAlias, bool matchTableAlias, ItemList2<SqlTable> tables, KeyValueMap<String, ItemList2<ColumnInfo>> columnsByName, ColumnInfo[] columns, int offset) {
			int index;
			for (index = 0; index < items.Ux(); index++) {
				IRowNode item = items.VI(index);
				using (ItemEnumerator<SqlTable> tableEnumerator = tables.A()) {
					while (tableEnumerator.MoveNext()) {
						SqlTable table = tableEnumerator.Current;
						var expanded = this.BindNode(applyAlias, matchTableAlias, columnsByName, columns, item, table, offset);
						if (expanded != null && expanded.Ux() > 0) {
							// Example: an item at index 3 expanding to 4 sources is removed, the
							// sources fill indexes 3 to 6, and the index moves up by 3 so the loop
							// resumes at 7; uniqueItemCount also grows by 3.
							items.RemoveAt(index);
							var insertAt = index;
							using (ItemEnumerator<IRowSource2> expandedEnumerator = expanded.A()) {
								while (expandedEnumerator.MoveNext()) {
									IRowSource2 source = expandedEnumerator.Current;
									items.N(insertAt++, source);
								}
							}
							var added = -1 + expanded.Ux();
							index += added;
							this.uniqueItemCount += added;
						}
					}
				}
			}
			using (ItemEnumerator<SqlTable> tableEnumerator = tables.A()) {
				while (tableEnumerator.MoveNext()) {
					SqlTable table = tableEnumerator.Current;
					using (ItemEnumerator<IRowNode> ancestors = this.ancestorItems.A()) {
						if (ancestors.MoveNext()) {
							this.BindNode(applyAlias, matchTableAlias, columnsByName, columns, ancestors.Current, table, offset);
						}
					}
					using (ItemEnumerator<IRowNode> siblings = this.siblingItems.A()) {
						if (siblings.MoveNext()) {
							this.BindNode(applyAlias, matchTableAlias, columnsByName, columns, siblings.Current, table, offset);
						}
					}
					foreach (ConditionVisitor visitor in this.subqueryContexts.Values) {
						using (ItemEnumerator<ColumnWrapper> wrappers = visitor.GetWrappers().A()) {
							while (wrappers.MoveNext()) {
								IJoinNode wrapper = wrappers.Current;
								this.BindNode(applyAlias, matchTableAlias, columnsByName, columns, wrapper, table, offset);
							}
						}
					}
				}
			}
			// Rebuilds the sources without column tracking so the rows created by expansion are
			// included.
			this.InitializeSources(false);
		}
		/// <summary>
		/// Detaches each cached item; the lists keep their entries. The rootItems check is needed
		/// because that list exists only after ResolveRootItems.
		/// </summary>
		public void ReleaseAllNodes() {
			if (this.rootItems != null) {
				using (ItemEnumerator<IRowNode> items = this.rootItems.A()) {
					while (items.MoveNext()) {
						items.Current.Detach();
					}
				}
			}
			if (this.ancestorItems != null) {
				using (ItemEnumerator<IRowNode> items = this.ancestorItems.A()) {
					while (items.MoveNext()) {
						items.Current.Detach();
					}
				}
			}
			if (this.siblingItems != null) {
				using (ItemEnumerator<IRowNode> items = this.siblingItems.A()) {
					while (items.MoveNext()) {
						items.Current.Detach();
					}
				}
			}
		}
		/// <summary>
		/// Does nothing when the context has no scope.
		/// </summary>
		private void AttachToScope(ItemList2<IRowNode> items) {
			var scope = this.context.GetScope();
			if (scope != null) {
				scope.Attach(items);
			}
		}
		/// <summary>
		/// A non-null result from PlanNestedJoin is the message of a TablesMissedInFrom
		/// ValidationException.
		/// </summary>
		private void ValidateTables() {
			var error = this.planner.PlanNestedJoin(this.GetTableGroup(0), this.ResolveRootItems());
			if (error != null) {
				throw new ValidationException(ValidationException.ErrorCode.TablesMissedInFrom, error);
			}
		}
		
		/// <summary>
		/// Resolves the root items first if needed, then binds them in place, so the cached
		/// rootItems list itself is changed.
		/// </summary>
		public void BindResolvedItems(bool applyAlias, bool matchTableAlias, ItemList2<SqlTable> tables, KeyValueMap<String, ItemList2<ColumnInfo>> columnsByName, ColumnInfo[] columns, int offset) {
			this.BindItems(this.ResolveRootItems(), applyAlias, matchTableAlias, tables, columnsByName, columns, offset);
		}
		public IQueryContext GetContext() {
			return this.context;
		}
		public void LoadPreserveCase() {
			this.preserveCase = this.GetContext().GetOrderBy().Ys();
		}
		/// <summary>
		/// Post-order: the sources under each child come before the node's own entry.
		/// </summary>
		private ItemList2<IRowSource2> CollectSources(IRowNode node) {
			var result = new ItemList2<IRowSource2>();
			var children = node.GetChildren();
			if (children != null) {
				using (ItemEnumerator<IJoinNode> childEnumerator = children.A()) {
					while (childEnumerator.MoveNext()) {
						IJoinNode child = childEnumerator.Current;
						result.W(this.CollectSources(child));
					}
				}
			}
			if (node is IRowSource2) {
				result.Add((IRowSource2)node);
			}
			return result;
		}
		/// <summary>
		/// Writes catalog, schema and name through AppendBracketed, with a dot only between parts
		/// that are present; for example, schema "dbo", name "T" and alias "t" give dbo.T AS t,
		/// each part bracketed. Any cross-apply text follows directly.
		/// </summary>
		private SqlStringBuilder AppendTableName(SqlStringBuilder qsql, SqlTable st) {
			var qualified = false;
			if (st.GetCatalog() != null) {
				qsql = ColumnReference.AppendBracketed(qsql, st.GetCatalog());
				qualified = true;
			}
			if (st.GetSchema() != null) {
				if (qualified) {
					qsql.OGI(".");
				}
				qsql = ColumnReference.AppendBracketed(qsql, st.GetSchema());
				qualified = true;
			}
			if (st.GetName() != null) {
				if (qualified) {
					qsql.OGI(".");
				}
				qsql = ColumnReference.AppendBracketed(qsql, st.GetName());
			}
			var alias = st.GetAlias();
			if (!NameComparer.P(alias)) {
				qsql.OGI(" AS ");
				qsql = ColumnReference.AppendBracketed(qsql, alias);
			}
			var crossApply = st.GetCrossApply();
			if (crossApply != null) {
				var builder = SqlBuilder.CreateBuilder();
				qsql.OGI(builder.BuildCrossApply(crossApply));
			}
			return qsql;
		}
		/// <summary>
		/// The planner returns one condition text per query. Each is appended after a space to a
		/// copy of the base SELECT and parsed. The plan's row-filter flag ORed with preserveCase
		/// becomes the result flag, and its GetOffset() becomes the row limit.
		/// </summary>
		private RewriteResult BuildResult(SqlStringBuilder qsql, ItemList2<SqlTable> tables, String cond, bool isSort, IDataConnection2 conn) {
			var meta = this.planner.CreateSelectPlan(this.ResolveRootItems(), tables, cond, isSort);
			var condStrArr = meta.GetQueries();
			SqlParser[] querys = new SqlParser[condStrArr.Length];
			var i = 0;
			foreach (String condstr in condStrArr) {
				var cond2 = new SqlStringBuilder(qsql.ToString());
				cond2.OGI(" ").OGI(condstr);
				SqlParser parser = SqlParser.Parse(cond2.ToString());
				// Each NormalizeAliases call clears the renamed map, so after the loop it holds
				// only the renames from the last parsed query that has a table.
				if (parser.GetStatement().GetTable() != null) {
					this.NormalizeAliases(conn, parser);
				}
				querys[i] = parser;
				i++;
			}
			return new RewriteResult(querys, meta.IsRowFiltered() || this.preserveCase, meta.GetOffset());
		}
		/// <summary>
		/// Compares the select columns before and after SqlParser.Normalize. For each position
		/// whose alias changed, it records the new alias for every source whose GetTableName
		/// matches the old alias and whose table alias matches the column's table.
		/// </summary>
		private void NormalizeAliases(IDataConnection2 conn, SqlParser parser) {
			this.renamedColumns.Clear();
			SqlCollection<SqlColumn> before = (SqlCollection<SqlColumn>)parser.GetSelect().GetColumns().Clone();
			SqlParser.Normalize(parser, conn, conn.GetNormalizationOption());
			SqlCollection<SqlColumn> after = (SqlCollection<SqlColumn>)parser.GetSelect().GetColumns().Clone();
			// Columns are paired by index, so this expects Normalize to keep the column count and
			// order.
			for (var i = 0; i < before.Size(); i++) {
				SqlColumn beforeColumn = before.Get(i);
				SqlColumn afterColumn = after.Get(i);
				if (!NameComparer.K(beforeColumn.GetAlias(), afterColumn.GetAlias())) {
					using (ItemEnumerator<IRowSource2> sourceEnumerator = this.sources.A()) {
						while (sourceEnumerator.MoveNext()) {
							IRowSource2 source = sourceEnumerator.Current;
							if (NameComparer.K(source.GetTableName(), beforeColumn.GetAlias()) && beforeColumn.GetTable() != null) {
								// A source without a table is compared using an empty alias.
								if (NameComparer.K(source.GetTable() == null ? "" : source.GetTable().GetAlias(), beforeColumn.GetTable().GetAlias())) {
									this.renamedColumns.N(source, afterColumn.GetAlias());
								}
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Writes SELECT [DISTINCT], then each table's columns in table order, then any pivot
		/// marker column and the FROM clause.
		/// </summary>
		private SqlStringBuilder BuildSelectSql(SqlTable table, ItemList2<SqlTable> tables, KeyValueMap<SqlTable, ItemList2<IRowSource2>> sourcesByTable, bool distinct, IDataConnection2 connection) {
			var sql = new SqlStringBuilder();
			sql.OGI("SELECT ");
			if (distinct) {
				sql.OGI("DISTINCT ");
			}
			// True only when no table has any source; the first table then supplies a wildcard or
			// key columns so the SELECT is not empty.
			var noSources = true;
			using (ItemEnumerator<SqlTable> tableEnumerator = tables.A()) {
				while (tableEnumerator.MoveNext()) {
					SqlTable current = tableEnumerator.Current;
					if (sourcesByTable.N(current).Ux() > 0) {
						noSources = false;
						break;
					}
				}
			}
			// Tells later appends whether a separating comma is needed.
			var hasColumns = false;
			using (ItemEnumerator<SqlTable> tableEnumerator = tables.A()) {
				while (tableEnumerator.MoveNext()) {
					SqlTable current = tableEnumerator.Current;
					var tableSources = sourcesByTable.N(current);
					var isEmpty = tableSources.Ux() == 0;
					var hasSpecial = false;
					var hasWildcard = false;
					using (ItemEnumerator<IRowSource2> sourceEnumerator = tableSources.A()) {
						while (sourceEnumerator.MoveNext()) {
							IRowSource2 source = sourceEnumerator.Current;
							hasWildcard = hasWildcard || (NameComparer.K(((IRowNode)source).GetName2(), "*"));
							hasSpecial = hasSpecial || (source.IsExternal() || source.IsDerived());
						}
					}
					// When v() is true and the table has sources, the wildcard is dropped and
					// columns are listed one by one, matching the distinct expansion in BindNode.
					if (this.GetContext().GetOrderBy().v() && tableSources.Ux() > 0) {
						hasWildcard = false;
					}
					if ((isEmpty || hasWildcard)) {
						var builder = SqlBuilder.CreateBuilder();
						var selected = new SqlCollection<SqlColumn>();
						if (tableSources.Ux() > 0 || noSources) {
							// The wildcard is qualified with the table when sourcesByTable.B() is
							// greater than zero, otherwise it is left unqualified.
							selected.Add(new SqlWildcardColumn(sourcesByTable.B() > 0 ? current : null));
						}
						// With no sources anywhere and the planner not filtering the outer table,
						// the wildcard is replaced by key columns from GetKeyColumns.
						if (noSources && tableSources.Ux() == 0 && !this.ContainsTable(table)) {
							var keyColumns = GetKeyColumns(connection, current);
							if (keyColumns != null) {
								selected.Clear();
								selected.AddAll(keyColumns);
							}
						}
						if (selected.Size() > 0) {
							if (hasColumns) {
								sql.OGI(", ");
							}
							sql.OGI(builder.BuildColumns(selected));
							hasColumns = true;
						}
						// Cleared after the first such table, so later tables without sources add
						// no columns.
						noSources = false;
					}
					// Sources are listed individually unless a wildcard is used; with one, only
					// external and derived sources are still listed.
					if (!hasWildcard || hasSpecial) {
						using (ItemEnumerator<IRowSource2> sourceEnumerator = tableSources.A()) {
							while (sourceEnumerator.MoveNext()) {
								IRowSource2 source = sourceEnumerator.Current;
								if (!hasWildcard || source.IsExternal() || source.IsDerived()) {
									sql = source.Resolve(hasColumns ? sql.OGI(", ") : sql);
									hasColumns = true;
								}
							}
						}
					}
					// The pivot becomes a marker formula column whose arguments are the value
					// column, the pivot column for UNPIVOT only, and the list columns rebound to
					// this table. It carries the table alias when there is one.
					if (current.GetPivot() != null) {
						var pivot = current.GetPivot();
						var arguments = new SqlCollection<SqlExpression>();
						arguments.Add(pivot.GetValueColumn());
						if (pivot.GetType() == PIVOTType.UNPIVOT) {
							arguments.Add(pivot.GetPivotColumn());
						}
						foreach (SqlExpression expression in pivot.GetColumnList()) {
							if (expression is SqlColumn) {
								arguments.Add(this.RebindColumn((SqlColumn)expression, current));
							}
						}
						var functionName = pivot.GetType() == PIVOTType.PIVOT ? "_@@@PIVOT@@@_" : "_@@@UNPIVOT@@@_";
						var alias = current.GetAlias();
						var pivotColumn = NameComparer.P(alias) ? new SqlFormulaColumn(functionName, arguments) : new SqlFormulaColumn(functionName, alias, arguments);
						var pivotColumns = new SqlCollection<SqlColumn>();
						pivotColumns.Add(pivotColumn);
						sql.OGI(", ").OGI(SqlBuilder.CreateBuilder().BuildColumns(pivotColumns));
					}
				}
			}
			// Dummy tables get no FROM clause; otherwise a nested join, a table-valued function or
			// a plain name is written.
			if (!SqlUtilities.IsDummyTable(table.GetName())) {
				sql.OGI(" FROM ");
				if (table.IsNestedJoinTable()) {
					sql.OGI(SqlBuilder.CreateBuilder().BuildTable(table.GetNestedJoin()));
				} else if (table.IsFunctionValueTable()) {
					sql.OGI(SqlBuilder.CreateBuilder().BuildTableValueFunction(table.GetTableValueFunction()));
				} else {
					sql = this.AppendTableName(sql, table);
				}
			}
			return sql;
		}
		/// <summary>
		/// Returns null when there is no metadata. Otherwise it returns all key columns, else the
		/// first column not marked IsPseudoColumn "true", else the first column. For example,
		/// [rowid (pseudo), Name, Age] with no keys gives Name.
		/// </summary>
		public static SqlCollection<SqlColumn> GetKeyColumns(IDataConnection2 connection, SqlTable table) {
			ColumnInfo[] md = (!SqlUtilities.IsDummyTable(table.GetName())) ? connection.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName()) : MetadataProvider.u().GetMetadata();
			if (md.Length == 0) {
				return null;
			}
			var os = new SqlCollection<SqlColumn>();
			foreach (var column in md) {
				if (column.GetIsKey()) {
					os.Add(new SqlGeneralColumn(table, column.GetColumnName()));
				}
			}
			if (os.Size() == 0) {
				foreach (var column in md) {
					if (!NameComparer.K(column.GetExtraInfo("IsPseudoColumn"), "true")) {
						os.Add(new SqlGeneralColumn(table, column.GetColumnName()));
						break;
					}
				}
			}
			if (os.Size() == 0) {
				os.Add(new SqlGeneralColumn(table, md[0].GetColumnName()));
			}
			return os;
		}
		/// <summary>
		/// Asks the planner for one table's filters; the result is not kept here.
		/// </summary>
		public void ResolveSingleTable(SqlTable table) {
			var otl = new ItemList2<SqlTable>();
			otl.Add(table);
			this.planner.GetTableSqlFilters(this.ResolveRootItems(), otl, false);
		}
		/// <summary>
		/// Cached after the first call. Each buffer row is walked up to its topmost node, and that
		/// node is classed as the ancestor root, the sibling root, or a plain root. Roots are
		/// sorted by level and counted for uniqueItemCount, then sources are built with column
		/// tracking and the list is attached to the scope.
		/// </summary>
		public ItemList2<IRowNode> ResolveRootItems() {
			if (this.rootItems != null) {
				return this.rootItems;
			}
			IRowNode ancestorRoot = null;
			IRowNode siblingRoot = null;
			HashSet<IRowNode> groupRoots = null;
			var roots = new HashSet<IRowNode>();
			foreach (IRowBuffer buffer in this.sourceEntries.Values) {
				using (ItemEnumerator<IRowSource2> rows = buffer.GetRows().A()) {
					while (rows.MoveNext()) {
						IRowNode node = rows.Current;
						for (; node.GetParent() != null; node = node.GetParent()) {
							// Along the climb, each node with HasParent whose parent lacks
							// HasParent is recorded as a group root.
							if (node.HasParent() && !(node.GetParent()).HasParent()) {
								if (groupRoots == null) {
									groupRoots = new HashSet<IRowNode>();
								}
								groupRoots.Add(node);
							}
						}
						// If several rows end at an IsEmpty or sibling node, the last one seen
						// wins.
						if (node.IsEmpty()) {
							ancestorRoot = node;
						} else if (this.includeSiblings && node.IsExpanded() && !node.IsSelected()) {
							siblingRoot = node;
						} else {
							if (node.HasParent()) {
								if (groupRoots == null) {
									groupRoots = new HashSet<IRowNode>();
								}
								groupRoots.Add(node);
							}
							if (!roots.Contains(node)) {
								roots.Add(node);
							}
						}
					}
				}
			}
			if (ancestorRoot != null) {
				this.ancestorItems = this.FlattenChildren(ancestorRoot.GetChildren());
				this.ancestorItems.Insert(0, ancestorRoot);
			}
			if (siblingRoot != null) {
				this.siblingItems = this.FlattenChildren(siblingRoot.GetChildren());
				this.siblingItems.Insert(0, siblingRoot);
			}
			if (groupRoots != null) {
				var groupList = new ItemList2<IRowNode>();
				foreach (var root in groupRoots) {
					groupList.Add(root);
				}
				IRowNode[] sortedGroups = groupList.K(typeof(IRowNode));
				// HashSet order is not defined and Array.Sort is not stable, so items at the same
				// level have no fixed relative order.
				System.Array.Sort(sortedGroups, new ColumnOrderComparer());
				foreach (var root in sortedGroups) {
					var group = this.FlattenChildren(root.GetChildren());
					group.Insert(0, root);
					this.groupedItems.Add(group);
				}
			}
			var items = new ItemList2<IRowNode>();
			foreach (var root in roots) {
				items.Add(root);
			}
			IRowNode[] sorted = items.K(typeof(IRowNode));
			System.Array.Sort(sorted, new ColumnOrderComparer());
			// Counts the sorted roots that are neither selected, expanded nor root;
			// InitializeSources compares root positions against this count.
			this.uniqueItemCount = 0;
			foreach (var item in sorted) {
				if (!item.IsSelected() && !item.IsExpanded() && !item.IsRoot()) {
					this.uniqueItemCount++;
				}
			}
			items.Clear();
			items.W(sorted);
			this.rootItems = items;
			this.InitializeSources(true);
			this.AttachToScope(items);
			return items;
		}
		public int GetUniqueItemCount() {
			return this.uniqueItemCount;
		}
		public int GetDepth() {
			return this.depth;
		}
		public void SetDepth(int limit) {
			this.depth = limit;
		}
		public int GetMaxDepth() {
			return this.maxDepth;
		}
		public void SetMaxDepth(int offset) {
			this.maxDepth = offset;
		}
		
		public ItemList2<IRowNode> GetAncestorItems() {
			return this.ancestorItems;
		}
		public ItemList2<IRowNode> GetSiblingItems() {
			return this.siblingItems;
		}
		public ItemList2<ItemList2<IRowNode>> GetGroupedItems() {
			return this.groupedItems;
		}
		public ItemList2<SqlTable> GetTableGroup(int index) {
			return this.tableGroups.N(index);
		}
		public void SetTableGroup(int index, ItemList2<SqlTable> tables) {
			if (this.tableGroups == null) {
				this.tableGroups = new KeyValueMap<int, ItemList2<SqlTable>>();
			}
			this.tableGroups.N(index, tables);
		}
		/// <summary>
		/// Builds the planner only once; later calls do nothing, even with other options. The join
		/// graph gets a copy of the root items plus any extra nodes, so rootItems is not changed,
		/// along with table group 0. Nested-join validation then throws if tables are missing.
		/// </summary>
		public void InitializeResolver(int primaryOption, int secondaryOption) {
			if (this.planner == null) {
				this.planner = new JoinFilterPlanner(primaryOption, secondaryOption, context);
				ItemList2<IRowNode> items;
				if (this.extraNodes != null) {
					items = new ItemList2<IRowNode>();
					using (ItemEnumerator<IRowNode> rootEnumerator = this.ResolveRootItems().A()) {
						while (rootEnumerator.MoveNext()) {
							IRowNode item = rootEnumerator.Current;
							items.Add(item);
						}
					}
					using (ItemEnumerator<JoinedTableCondition> extraEnumerator = this.extraNodes.A()) {
						while (extraEnumerator.MoveNext()) {
							IRowNode item = extraEnumerator.Current;
							items.Add(item);
						}
					}
				} else {
					items = this.ResolveRootItems();
				}
				this.planner.BuildJoinGraph(items, this.tableGroups.N(0), null);
				this.ValidateTables();
			}
		}
		/// <summary>
		/// Delegates to the planner, so InitializeResolver must have run first or the null planner
		/// throws.
		/// </summary>
		public bool ContainsTable(SqlTable table) {
			return this.planner.IsTableFiltered(table);
		}
		public void SetTableAlias(SqlTable table, String source) {
			this.planner.SetTableSql(table, source);
		}
		public bool IsTableMapped(SqlTable table) {
			return this.planner.RemoveTableSql(table);
		}
		public JoinPlan FindTableKey(SqlTable table, int index) {
			return this.planner.GetTableJoinPlan(table, index, null);
		}
		/// <summary>
		/// When ColumnResolver.u(table) and the order-by object's i() hold, the table-valued
		/// function's single value must evaluate to a string. That string is passed through
		/// unparsed with no normalization and a -1 limit. Otherwise sources are grouped, the SELECT
		/// is written, and the planner's SQL for the table is appended.
		/// </summary>
		public IRewriteResult CompileQuery(bool distinct, bool isSort, SqlTable table) {
			if (ColumnResolver.u(table) && this.GetContext().GetOrderBy().i()) {
				var values = table.GetTableValueFunction().GetValues();
				if (values == null || values.Size() != 1) {
					throw new Exception("The native query cannot be spotted from the SELECT statement with table-valued function");
				}
				var builder = new SqlStringBuilder();
				var value = values.Get(0).Evaluate();
				if (value == null || value.GetValueType() != SqlValueType.STRING) {
					throw new Exception("Cannot extract the native query");
				}
				builder.OGI(value.GetValueAsString("Unknown native query"));
				var query = builder.ToString();
				var statement = new SqlPassThroughStatement(new EvdeFen.Sql.SqlTokenizer(query), null);
				return new RewriteResult(new SqlParser[] {
					new SqlParser(query, statement, StatementType.UNPARSED)
				}, false, -1);
			}
			ItemList2<SqlTable> tables = new ItemList2<SqlTable>();
			var sourcesByTable = this.GroupSourcesByTable(table, tables);
			var connection = this.GetContext().GetFromClause();
			var sql = this.BuildSelectSql(table, tables, sourcesByTable, distinct, connection);
			return this.BuildResult(sql, tables, this.planner.GetTableSql(table), isSort, connection);
		}
		/// <summary>
		/// Only general columns are recreated against the given table: a wildcard becomes that
		/// table's wildcard, and others keep their name, alias, value expression and alias flag.
		/// Any other column kind is returned as is.
		/// </summary>
		private SqlExpression RebindColumn(SqlColumn column, SqlTable table) {
			if (column is SqlGeneralColumn) {
				if (column is SqlWildcardColumn) {
					column = new SqlWildcardColumn(table);
				}
				else {
					column = new SqlGeneralColumn(table, column.GetColumnName(), column.GetAlias(), column.GetValueExpr(), column.HasAlias());
				}
			}
			return column;
		}
		/// <summary>
		/// Resolves root items first, then filters sources: with a null alias it keeps those that
		/// are not AliasedTableExpression, and it also keeps those whose table alias NameComparer.K
		/// accepts against alias. Sources are de-duplicated by an uppercased key.
		/// </summary>
		public ItemList2<IRowSource2> CollectResultColumns(String alias) {
			this.ResolveRootItems();
			var seen = new HashSet<String>();
			var result = new ItemList2<IRowSource2>();
			using (ItemEnumerator<IRowSource2> sourceEnumerator = this.sources.A()) {
				while (sourceEnumerator.MoveNext()) {
					IRowSource2 source = sourceEnumerator.Current;
					Assertions.Check(source.GetTable() != null);
					if (alias == null && !(source is AliasedTableExpression) || NameComparer.K(source.GetTable().GetAlias(), alias)) {
						// An external root that is not empty is skipped; any other external source
						// with a visible, enabled, expanded, selected or empty flag makes the
						// query fail.
						if (source.IsExternal()) {
							if (((IRowNode)source).IsRoot() && !source.IsEmpty()) {
								continue;
							}
							if (source.IsVisible() || source.IsEnabled() || source.IsExpanded() || source.IsSelected() || source.IsEmpty()) {
								throw new System.Exception("Query cannot be executed since there are no results for server function or pseudo-column value: " + source.GetText());
							}
						}
						String key = source.GetTableName();
						if (key != null) {
							String tableAlias = source.GetTable().GetAlias();
							if (alias == null && tableAlias != null) {
								// For example, GetTableName "price" with table alias "p" and a
								// null alias gives key "PRICE->P"; a derived source adds "->" and
								// its uppercased name.
								key = key + "->" + tableAlias;
							}
							key = key.ToUpper();
						}
						if (source.IsDerived()) {
							String name = ((IRowNode)source).GetName2();
							if (name != null) {
								name = name.ToUpper();
								if (key != null) {
									key = key + "->" + name;
								} else {
									key = name;
								}
							}
						}
						// A null key is also recorded, so only the first source without a key is
						// kept.
						if (!seen.Contains(key)) {
							seen.Add(key);
							result.Add(source);
						}
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Returns null unless the statement is a select over a pivoted table. PIVOT needs its
		/// value column to be an aggregate formula. Extra requested column names go to the front of
		/// the select list, and the pivot is replaced by nested grouped selects over a copy of the
		/// table without the pivot. The result is wrapped as a PIVOT ColumnSelectStatement.
		/// </summary>
		public SqlQueryStatement RewritePivotQuery(SqlQueryStatement statement, SqlTable table, String[] columnNames) {
			if (table.GetPivot() == null || statement == null) {
				return null;
			}
			if (!(statement is SqlSelectStatement)) {
				return null;
			}
			var pivot = table.GetPivot();
			var alias = NameComparer.P(table.GetAlias()) ? "" : table.GetAlias();
			if (pivot.GetType() == PIVOTType.PIVOT) {
				if (!(pivot.GetValueColumn() is SqlFormulaColumn) || !ColumnResolver.B(pivot.GetValueColumn().GetColumnName())) {
					throw new System.Exception("Wrong pivot column specified.");
				}
			}
			var additionTemp = new SqlCollection<SqlColumn>();
			
			if (columnNames != null) {
				// Requested names already used as aggregate arguments (PIVOT) or list columns
				// (UNPIVOT), and the PIVOT pivot column itself, are not added again.
				var valueExprs = pivot.GetType() == PIVOTType.PIVOT ? this.CollectAggregateArguments(pivot.GetValueColumn(), null) : this.ExtractColumns(pivot.GetColumnList());
				foreach (var name in columnNames) {
					if (pivot.GetType() != PIVOTType.PIVOT || !NameComparer.K(name, pivot.GetPivotColumn().GetColumnName())) {
						var foundExpr = false;
						foreach (var expr in valueExprs) {
							if (NameComparer.K(name, expr.GetColumnName())) {
								foundExpr = true;
								break;
							}
						}
						if (!foundExpr) {
							SqlTable aliasTable = SqlTable.CreateBuilder(alias).Build();
							additionTemp.Add(new SqlGeneralColumn(aliasTable, name, name));
						}
					}
				}
			}
			var groupValues = pivot.GetType() == PIVOTType.PIVOT ? this.ExtractColumns(pivot.GetColumnList()) : null;
			var origSelectValues = new SqlCollection<SqlColumn>();
			// Wildcards are dropped. PIVOT drops list columns and the added columns; UNPIVOT drops
			// the pivot and value columns.
			foreach (var column in statement.GetColumns()) {
				if (!(column is SqlWildcardColumn) && !NameComparer.K(column.GetColumnName(), "*")) {
					if (groupValues != null) {
						var found = false;
						foreach (SqlColumn expr2 in groupValues) {
							if (SameColumnName(column, expr2)) {
								found = true;
								break;
							}
						}
						foreach (SqlColumn expr3 in additionTemp) {
							if (SameColumnName(column, expr3)) {
								found = true;
								break;
							}
						}
						if (!found) {
							origSelectValues.Add(column);
						}
					} else if (!SameColumnName(column, pivot.GetPivotColumn()) && !SameColumnName(column, pivot.GetValueColumn())) {
						origSelectValues.Add(column);
					}
				}
			}
			// Inserting at index 0 in reverse keeps the added columns in their requested order at
			// the front.
			for (int index = additionTemp.Size() - 1; index >= 0; index--) {
				origSelectValues.Add(0, additionTemp.Get(index));
			}
			statement.SetColumns(origSelectValues);
			var simpleselect = SqlTable.CreateBuilder(table.GetCatalog(), table.GetSchema(), table.GetName()).SetAlias(alias).SetJoin(table.GetJoin()).SetNestedJoin(table.GetNestedJoin()).SetQuery(table.GetQuery()).SetTableValueFunction(table.GetTableValueFunction()).SetCrossApply(table.GetCrossApply()).SetPivot(null).Build();
			if (pivot.GetType() == PIVOTType.PIVOT) {
				var additionTemp2 = new SqlCollection<SqlColumn>();
				var exprsList = new SqlCollection<SqlExpression>();
				
				// All but the last select column are prepended to additionTemp2 in original order
				// but appended to exprsList reversed; [a, b, c] gives [a, b] and [b, a], then the
				// pivot column follows in both.
				for (int index = origSelectValues.Size() - 2; index >= 0; index--) {
					var tempCol = origSelectValues.Get(index);
					additionTemp2.Add(0, tempCol);
					exprsList.Add(tempCol);
				}
				exprsList.Add(pivot.GetPivotColumn());
				additionTemp2.Add(pivot.GetPivotColumn());
				additionTemp2.Add(pivot.GetValueColumn());
				var sqlSelectTemp = new SqlSelectStatement(statement.GetDialectProcessor());
				sqlSelectTemp.SetColumns(additionTemp2);
				sqlSelectTemp.SetTable(simpleselect);
				sqlSelectTemp.SetGroupByClause(exprsList, false);
				simpleselect = SqlTable.CreateNestedQueryBuilder(sqlSelectTemp).SetAlias(alias).Build();
				SqlCollection<SqlColumn> selectValues2 = new SqlCollection<SqlColumn>();
				SqlCollection<SqlExpression> groupValues2 = new SqlCollection<SqlExpression>();
				// The outer select groups by clones of the same leading columns and adds a
				// PIVOT_AGGREGATION formula over RowValueTag(pivot column, value alias). The COUNT
				// marker is chosen when the value column name equals ColumnConstants.F.
				for (int index = 0; index < origSelectValues.Size() - 1; index++) {
					SqlColumn tempCol2 = (SqlColumn)origSelectValues.Get(index).Clone();
					selectValues2.Add(tempCol2);
					groupValues2.Add(tempCol2);
				}
				var pctTemp = RowValueTerm.RowValueTag;
				String temp = "_@@@PIVOT_AGGREGATION@@@_";
				var temp2 = NameComparer.K(pivot.GetValueColumn().GetColumnName(), ColumnConstants.F) ? "_@@@PIVOT_COUNT_AGGREGATION@@@_" : "_@@@PIVOT_AGGREGATION@@@_";
				var temp2Args = new SqlCollection<SqlExpression>();
				var valueColumnAlias = pivot.GetValueColumn().GetAlias();
				temp2Args.Add(pivot.GetPivotColumn());
				temp2Args.Add(new SqlGeneralColumn(valueColumnAlias));
				var temp2Exprs = new SqlFormulaColumn(pctTemp, temp2Args);
				var temp2Values = new SqlCollection<SqlExpression>();
				temp2Values.Add(temp2Exprs);
				var temp3 = new SqlFormulaColumn(temp, temp2, temp2Values);
				selectValues2.Add(temp3);
				SqlSelectStatement sqlSelectTemp2 = new SqlSelectStatement(statement.GetDialectProcessor());
				sqlSelectTemp2.SetColumns(selectValues2);
				sqlSelectTemp2.SetTable(simpleselect);
				sqlSelectTemp2.SetGroupByClause(groupValues2, false);
				simpleselect = SqlTable.CreateNestedQueryBuilder(new ColumnSelectStatement(sqlSelectTemp2, false, ColumnSelectStatement.SelectModifier.PIVOT)).SetAlias(alias).Build();
				((SqlFormulaColumn)origSelectValues.Get(origSelectValues.Size() - 1)).GetParameters().Set(0, new SqlGeneralColumn(temp2));
			}
			statement.SetTable(simpleselect);
			return new ColumnSelectStatement((SqlSelectStatement)statement, false, ColumnSelectStatement.SelectModifier.PIVOT);
		}
		/// <summary>
		/// Non-column expressions are skipped.
		/// </summary>
		private SqlCollection<SqlColumn> ExtractColumns(SqlExpression[] expressions) {
			var columns = new SqlCollection<SqlColumn>();
			foreach (var expression in expressions) {
				if (expression is SqlColumn) {
					columns.Add((SqlColumn)expression);
				}
			}
			return columns;
		}
		/// <summary>
		/// Throws unless the column is a formula that ColumnResolver.B accepts. It collects
		/// general-column arguments and recurses into nested formula arguments, which must pass the
		/// same check. Collected columns accumulate in the list passed down.
		/// </summary>
		private SqlCollection<SqlColumn> CollectAggregateArguments(SqlColumn aggrFunction, SqlCollection<SqlColumn> parameters) {

			var functionName = aggrFunction.GetColumnName();
			if (!(aggrFunction is SqlFormulaColumn) || !ColumnResolver.B(functionName)) {
				throw new System.Exception("Incorrect column " + functionName + ". Aggregate function expected.");
			}
			if (parameters == null) {
				parameters = new SqlCollection<SqlColumn>();
			}
			var args = ((SqlFormulaColumn)aggrFunction).GetParameters();
			foreach (var argument in args) {
				if (argument is SqlGeneralColumn) {
					parameters.Add((SqlColumn)argument);
				}
				else if (argument is SqlFormulaColumn) {
					parameters = this.CollectAggregateArguments((SqlFormulaColumn)argument, parameters);
				}
			}
			return parameters;
		}
		/// <summary>
		/// Compares column names only, ignoring tables and aliases.
		/// </summary>
		private bool SameColumnName(SqlColumn first, SqlColumn second) {
			return NameComparer.K(first.GetColumnName(), second.GetColumnName());
		}
		public void SetExcludedColumns(SqlCollection<SqlColumn> columns) {
			this.excludedColumns = columns;
		}
		public void SetExtraNodes(ItemList2<JoinedTableCondition> nodes) {
			this.extraNodes = nodes;
		}
		public void RegisterSubqueryContext(SqlQueryStatement statement, ConditionVisitor visitor) {
			this.subqueryContexts.N(statement, visitor);
		}
		public ConditionVisitor GetSubqueryContext(SqlQueryStatement statement) {
			return this.subqueryContexts.N(statement);
		}
		/// <summary>
		/// Delegates to the planner, so InitializeResolver must have run first.
		/// </summary>
		public int CountJoinsOfType(JoinType type) {
			return this.planner.GetJoinLimit(type);
		}

		/// <summary>
		/// Orders nodes by ascending GetLevel.
		/// </summary>
		public sealed class ColumnOrderComparer : IComparer<IRowNode> {
			public int Compare(IRowNode x, IRowNode y) {
				var num = x.GetLevel() - y.GetLevel();
				return num;
			}
		}
		/// <summary>
		/// Holds the parsed queries, whether results need normalization, and the row limit, which
		/// is -1 for native pass-through queries.
		/// </summary>
		private sealed class RewriteResult : IRewriteResult {
			private SqlParser[] parsers;
			private bool needsNormalization;
			private int rowLimit;
			public RewriteResult(SqlParser[] parsers, bool needsNormalization, int rowLimit) {
				this.parsers = parsers;
				this.needsNormalization = needsNormalization;
				this.rowLimit = rowLimit;
			}
			public SqlParser[] GetParsers() {
				return parsers;
			}
			public bool NeedsNormalization() {
				return this.needsNormalization;
			}
			public int GetRowLimit() {
				return this.rowLimit;
			}
		}
	}
}
