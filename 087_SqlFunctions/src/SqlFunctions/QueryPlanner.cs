/*
 * Works out how a SQL query over one or more tables is split into per-table SELECT statements, and
 * where each referenced column comes from. GetColumns builds its results once and caches them in
 * the planner's fields. It collects the root conditions from the source nodes supplied by
 * BindOptions, splits off a correlated root and an outer-join root, sorts the rest by ordinal and
 * marks pseudo columns. Configure resolves column references against supplied column metadata and
 * expands wildcards in place. SetLimit creates the JoinPlanner that BuildParsers, HasTable,
 * AddTable and the plan and parameter accessors delegate to, so it must run before them.
 * ApplyJoins rewrites a statement whose table carries PIVOT or UNPIVOT into nested grouped
 * selects.
 */
using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class QueryPlanner : IQueryContext
	{
		/// <summary>
		/// Written by SetFlag and read by IsReady; nothing else in the planner looks at it.
		/// </summary>
		private bool ready;

		/// <summary>
		/// Set by BindOptions and walked by GetColumns, so BindOptions has to run before the first
		/// GetColumns call.
		/// </summary>
		private FunctionTable<string, SourceNode> sources;

		/// <summary>
		/// Cache built by the first GetColumns call: the distinct root conditions sorted by Jh()
		/// ascending. It stays null until then, which is how GetColumns and Clear tell whether it
		/// exists.
		/// </summary>
		private ItemList<ICondition> conditions;

		/// <summary>
		/// Counted in GetColumns as the sorted conditions for which JU(), JB() and E() are all
		/// false. ResolveAll raises it when a wildcard expands into several columns.
		/// CollectColumnNodes treats the first selectCount conditions as the reference set for
		/// pseudo marking.
		/// </summary>
		private int selectCount;

		/// <summary>
		/// When true, GetColumns moves a root with JB() true and JU() false into outerJoinNodes
		/// instead of the main list.
		/// </summary>
		private bool separateOuterJoins;

		private IQuerySettings settings;

		/// <summary>
		/// Null until the first SetLimit call; every method that delegates to it needs SetLimit to
		/// have run first.
		/// </summary>
		private JoinPlanner joinPlanner;

		/// <summary>
		/// Replaced in GetColumns when a root with JF() true is found: the root comes first, then
		/// its flattened descendants. Otherwise it stays empty.
		/// </summary>
		private ItemList<ICondition> correlatedNodes = new ItemList<ICondition>();

		/// <summary>
		/// Same layout as correlatedNodes, for the outer-join root split off in GetColumns.
		/// </summary>
		private ItemList<ICondition> outerJoinNodes = new ItemList<ICondition>();

		/// <summary>
		/// Each ColumnNode reachable from the conditions and the two split-off lists, rebuilt by
		/// CollectColumnNodes; GetAliases filters and de-duplicates it.
		/// </summary>
		private ItemList<ColumnNode> columnNodes;

		/// <summary>
		/// Select-list columns from SetColumns. Wildcard expansion skips metadata columns whose
		/// alias matches one of these; when it is null, no column is skipped.
		/// </summary>
		private SqlCollection<SqlColumn> selectColumns;

		private int count;

		private int position;

		/// <summary>
		/// Table lists keyed by level; SetLimit plans joins with the level 0 list.
		/// </summary>
		private TypedHashtable<int, ItemList<SqlTable>> tablesByLevel = new TypedHashtable<int, ItemList<SqlTable>>();

		/// <summary>
		/// One processor per statement, registered by Emit; ResolveAll also resolves the wrappers
		/// of each processor.
		/// </summary>
		private TypedHashtable<SqlQueryStatement, ConditionProcessor> processors = new TypedHashtable<SqlQueryStatement, ConditionProcessor>();

		/// <summary>
		/// Aliases recorded by AddAlias; BuildParsers passes its table's entry on to the WHERE
		/// clause builder.
		/// </summary>
		private TypedHashtable<SqlTable, string> tableAliases = new TypedHashtable<SqlTable, string>();

		public QueryPlanner(IQuerySettings querySettings)
		{
			settings = querySettings;
		}

		/// <summary>
		/// Rebuilds columnNodes from the condition trees, appending the split-off lists afterwards,
		/// and binds each node that has an expression. With markHidden, it also marks columns that
		/// appear only outside the first selectCount conditions as pseudo, provided their context
		/// value is the default.
		/// </summary>
		private void CollectColumnNodes(bool markHidden)
		{
			ItemList<ColumnNode> nodes = new ItemList<ColumnNode>();
			// The set of select-list keys is only needed for marking, so it stays null otherwise;
			// each use of it is guarded by markHidden.
			HashSet<string> hashSet = (markHidden ? new HashSet<string>() : null);
			int num = 0;
			using (ItemEnumerator2<ICondition> enumerator = conditions.i())
			{
				while (enumerator.MoveNext())
				{
					ICondition current = enumerator.Current;
					ItemList<ColumnNode> list = GetColumnNodes(current);
					nodes.H(list);
					if (markHidden)
					{
						using (ItemEnumerator2<ColumnNode> enumerator2 = list.i())
						{
							while (enumerator2.MoveNext())
							{
								ColumnNode current2 = enumerator2.Current;
								SqlExpression sqlExpression = current2.GetOriginalExpression();
								if (sqlExpression is SqlColumn)
								{
									// Key is table name plus column name with no separator,
									// lower-cased, so table Orders and column Id give "ordersid".
									string text = current2.GetTable2().GetName() + current2.GetColumnName();
									text = text.ToLower();
									// This relies on GetColumns having sorted the conditions and
									// counted selectCount. With selectCount 2, keys from
									// conditions 0 and 1 are recorded first, and a column in
									// condition 2 is marked only if neither recorded it.
									if (num < selectCount)
									{
										hashSet.Add(text);
									}
									else if (settings.GetContext().CW(sqlExpression) == DefaultHolder.Default && !hashSet.Contains(text))
									{
										current2.SetPseudo(true);
									}
								}
							}
						}
					}
					num++;
				}
			}
			// Column nodes from the correlated and outer-join lists are gathered separately and
			// appended after all condition columns, so they never take part in pseudo marking.
			ItemList<ColumnNode> list2 = new ItemList<ColumnNode>();
			using (ItemEnumerator2<ICondition> enumerator = correlatedNodes.i())
			{
				if (enumerator.MoveNext())
				{
					ICondition current3 = enumerator.Current;
					list2.H(GetColumnNodes(current3));
				}
			}
			using (ItemEnumerator2<ICondition> enumerator = outerJoinNodes.i())
			{
				if (enumerator.MoveNext())
				{
					ICondition current4 = enumerator.Current;
					list2.H(GetColumnNodes(current4));
				}
			}
			using (ItemEnumerator2<ColumnNode> enumerator2 = list2.i())
			{
				while (enumerator2.MoveNext())
				{
					ColumnNode current5 = enumerator2.Current;
					nodes.Add(current5);
				}
			}
			using (ItemEnumerator2<ColumnNode> enumerator2 = nodes.i())
			{
				while (enumerator2.MoveNext())
				{
					ColumnNode current6 = enumerator2.Current;
					// Subquery nodes and nodes without an expression are left unbound.
					if (current6.HasExpression() && !(current6 is SubQueryNode))
					{
						current6.BindTo(this);
					}
				}
			}
			columnNodes = nodes;
		}

		/// <summary>
		/// Recursively replaces every node whose o() list is non-empty with that list's flattened
		/// contents. The result therefore holds only leaf nodes and IResultHandler nodes, which are
		/// kept whole without descending. Intermediate nodes are dropped, which is why GetColumns
		/// re-inserts the root itself.
		/// </summary>
		private ItemList<ICondition> FlattenConditions(ItemList<ChildNode> children)
		{
			ItemList<ICondition> list = new ItemList<ICondition>();
			using (ItemEnumerator2<ChildNode> enumerator = children.i())
			{
				while (enumerator.MoveNext())
				{
					ChildNode current = enumerator.Current;
					if (current is IResultHandler)
					{
						list.Add(current);
						continue;
					}
					ItemList<ChildNode> list2 = current.o();
					if (list2 == null || list2.CM() == 0)
					{
						list.Add(current);
					}
					else
					{
						list.H(FlattenConditions(list2));
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Follows Jt() until it returns null and tests whether the node reached is a
		/// ScalarSubQueryNode.
		/// </summary>
		private bool IsInScalarSubQuery(ICondition node)
		{
			while (node.Jt() != null)
			{
				node = node.Jt();
			}
			if (node is ScalarSubQueryNode)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns false when SetColumns has not supplied select columns; otherwise compares names
		/// with StringUtil.NamesEqual.
		/// </summary>
		private bool IsSelectAlias(string alias)
		{
			if (selectColumns != null)
			{
				foreach (SqlColumn item in selectColumns)
				{
					if (StringUtil.NamesEqual(alias, item.GetAlias()))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Resolves column references in the node's tree against one table's metadata, children
		/// first. A child's wildcard expansion is handed back to its parent through C. Only
		/// wildcard expansion makes this return a non-null list; a plain match attaches the
		/// metadata in place and returns null. A non-pseudo column that matches nothing raises an
		/// exception.
		/// </summary>
		private ItemList<ColumnNode> ResolveColumns(bool remap, bool qualified, TypedHashtable<string, ItemList<ColumnInfo>> columnsByName, ColumnInfo[] columns, ICondition node, SqlTable table, int offset)
		{
			ItemList<ChildNode> children = node.o();
			ItemList<ColumnNode> result = null;
			if (children != null)
			{
				using (ItemEnumerator2<ChildNode> enumerator = children.i())
				{
					while (enumerator.MoveNext())
					{
						ChildNode current = enumerator.Current;
						result = ResolveColumns(remap, qualified, columnsByName, columns, current, table, offset);
						if (result != null)
						{
							using (ItemEnumerator2<ColumnNode> enumerator2 = result.i())
							{
								while (enumerator2.MoveNext())
								{
									ColumnNode current2 = enumerator2.Current;
									node.C(current, current2);
								}
							}
							// Reset so the node's own branch below starts from null and cannot
							// return a child's expansion.
							result = null;
						}
					}
				}
			}
			if (node is ColumnNode)
			{
				ColumnNode columnNode = (ColumnNode)node;
				bool flag = IsInScalarSubQuery(node);
				// Inside a scalar subquery, table names are compared instead of aliases, both for
				// the node's table and for the candidate table. A mismatch means this table is not
				// the column's source.
				string strB = ((!flag) ? columnNode.GetTable2().GetAlias() : columnNode.GetTable2().GetName());
				string strB2 = ((!flag) ? table.GetAlias() : table.GetName());
				if (!StringUtil.NamesEqual(strB, strB2))
				{
					return null;
				}
				bool flag2 = false;
				// A wildcard yields one duplicate of the node per eligible metadata column. The
				// result counts as resolved even when no column qualifies, so it never raises the
				// error below.
				if (StringUtil.NamesEqual(columnNode.GetColumnName(), "*"))
				{
					result = new ItemList<ColumnNode>();
					flag2 = true;
					ColumnInfo[] array = columns;
					foreach (ColumnInfo columnInfo in array)
					{
						if ((!qualified || StringUtil.NamesEqual(columnInfo.GetTableAlias(), table.GetAlias())) && !IsSelectAlias(columnInfo.GetColumnAlias()))
						{
							ColumnNode copy = columnNode.Duplicate();
							result.Add(copy);
							// Ordinals are shifted by offset: with offset 3, a metadata ordinal of
							// 2 is attached as 5.
							int ordinal = offset + columnInfo.GetOrdinal();
							copy.AttachColumn(ordinal, CreateColumnInfo(remap, columnInfo, table.GetAlias()));
						}
					}
				}
				else
				{
					ColumnInfo columnInfo2 = null;
					// Formula columns are matched first by the metadata column alias against JJ();
					// the name lookup below runs only if that fails.
					if (columnNode.IsFormulaColumn())
					{
						ColumnInfo[] array = columns;
						foreach (ColumnInfo columnInfo3 in array)
						{
							if (StringUtil.NamesEqual(columnInfo3.GetColumnAlias(), ((ICondition)columnNode).JJ()))
							{
								columnInfo2 = columnInfo3;
								break;
							}
						}
					}
					if (columnInfo2 == null)
					{
						// Lookups only succeed if columnsByName uses the same lower-cased keys.
						// Qualified column Name on alias c gives "name::c"; unqualified it is just
						// "name".
						string text = (qualified ? (columnNode.GetColumnName() + "::" + columnNode.GetTable2().GetAlias()) : columnNode.GetColumnName());
						text = text.ToLower();
						if (columnsByName.ContainsKey(text))
						{
							ItemList<ColumnInfo> matches = columnsByName.Get(text);
							// More than one metadata entry under the same key is reported as an
							// ambiguous column; otherwise the single entry is used.
							if (matches.CM() > 1)
							{
								SelectPlanner.ThrowAmbiguousColumn(matches.hx(0).GetColumnAlias(), null);
							}
							columnInfo2 = matches.hx(0);
						}
					}
					if (columnInfo2 != null)
					{
						flag2 = true;
						int num = offset + columnInfo2.GetOrdinal();
						columnNode.AttachColumn(num, CreateColumnInfo(remap, columnInfo2, table.GetAlias()));
					}
				}
				// The message is built from A() and JD(), joined with a dot when A() is not blank.
				if (!flag2 && !columnNode.IsPseudo())
				{
					string text2 = node.A();
					text2 = ((!StringUtil.IsBlank(text2)) ? (text2 + "." + node.JD()) : node.JD());
					throw new Exception("Column or function '" + text2 + "' is not recognized");
				}
			}
			return result;
		}

		/// <summary>
		/// Without remap, the metadata object is returned as is. With remap, a MetaInfo copy is
		/// built that keeps every field but takes tableAlias as its table alias.
		/// </summary>
		private ColumnInfo CreateColumnInfo(bool remap, ColumnInfo column, string tableAlias)
		{
			if (!remap)
			{
				return column;
			}
			// Aliases starting with this prefix keep the original metadata even when remapping.
			if (tableAlias != null && tableAlias.StartsWith("mq1234567890"))
			{
				return column;
			}
			string extraInfo = column.GetExtraInfo("InternalTableName");
			ItemList<string> extras = null;
			// Extra info is copied only when an InternalTableName entry is present and non-empty.
			// All pairs are copied as alternating name and value strings, and one more
			// InternalTableName pair is appended. When the entry is absent or empty, extras stays
			// null.
			if (extraInfo != null && extraInfo.Length > 0)
			{
				extras = new ItemList<string>();
				string[] array = column.ListExtraInfoNames();
				foreach (string text in array)
				{
					extras.Add(text);
					extras.Add(column.GetExtraInfo(text));
				}
				extras.Add("InternalTableName");
				extras.Add("");
			}
			return new MetaInfo(column.GetOrdinal(), column.GetCatalogName(), column.GetSchemaName(), column.GetTableName(), tableAlias, column.GetColumnName(), column.GetColumnAlias(), column.GetDataType(), column.GetBinaryDataType(), column.GetColumnSize(), column.GetPrecision(), column.GetScale(), column.GetIsDbGenerated(), column.GetIsOwnedByDB(), column.GetIsHidden(), column.GetIsNullable(), column.GetIsReadonly(), column.GetIsKey(), column.GetIsAutoIncrement(), column.GetDescription(), column.GetReference(), extras);
		}

		/// <summary>
		/// Maps each concrete source table to the distinct column nodes that belong to it and adds
		/// those tables to the list in order. A plain table gets the nodes filtered by its alias. A
		/// nested join gets the unfiltered list split among its source tables.
		/// </summary>
		private TypedHashtable<SqlTable, ItemList<ColumnNode>> GroupColumnsByTable(SqlTable table, ItemList<SqlTable> tables)
		{
			TypedHashtable<SqlTable, ItemList<ColumnNode>> map = new TypedHashtable<SqlTable, ItemList<ColumnNode>>();
			if (!table.IsNestedJoinTable())
			{
				ItemList<ColumnNode> list = GetAliases(table.GetAlias());
				map.Put(table, list);
				tables.Add(table);
				return map;
			}
			ItemList<ColumnNode> list2 = GetAliases(null);
			ItemList<SqlTable> list3 = SelectPlanner.GetTableSources(table);
			using (ItemEnumerator2<SqlTable> enumerator = list3.i())
			{
				while (enumerator.MoveNext())
				{
					SqlTable current = enumerator.Current;
					string alias = current.GetAlias();
					ItemList<ColumnNode> list4 = new ItemList<ColumnNode>();
					map.Put(current, list4);
					tables.Add(current);
					int num = 0;
					// Matched nodes are removed in place without advancing num, so each node goes
					// to the first source table whose alias matches. Nodes that match no table are
					// left out of the map.
					while (num < list2.CM())
					{
						ColumnNode columnNode = list2.hx(num);
						if (StringHelper.n(alias, columnNode.GetAlias4()))
						{
							list2.RemoveAt(num);
							list4.Add(columnNode);
						}
						else
						{
							num++;
						}
					}
				}
			}
			return map;
		}

		public void SetFlag(bool value)
		{
			ready = value;
		}

		public bool IsReady()
		{
			return ready;
		}

		/// <summary>
		/// Must be called before anything that reaches GetColumns, which iterates sourceTable's
		/// values.
		/// </summary>
		public void BindOptions(FunctionTable<string, SourceNode> sourceTable, bool separate)
		{
			sources = sourceTable;
			separateOuterJoins = separate;
		}

		/// <summary>
		/// Resolves each node against every table and splices wildcard expansions into nodes in
		/// place. Then it resolves the correlated list, the outer-join list and the processor
		/// wrappers, and rebuilds columnNodes.
		/// </summary>
		private void ResolveAll(ItemList<ICondition> nodes, bool remap, bool qualified, ItemList<SqlTable> tables, TypedHashtable<string, ItemList<ColumnInfo>> columnsByName, ColumnInfo[] columns, int offset)
		{
			for (int i = 0; i < nodes.CM(); i++)
			{
				ICondition condition = nodes.hx(i);
				using (ItemEnumerator2<SqlTable> enumerator = tables.i())
				{
					while (enumerator.MoveNext())
					{
						SqlTable current = enumerator.Current;
						ItemList<ColumnNode> list = ResolveColumns(remap, qualified, columnsByName, columns, condition, current, offset);
						if (list == null || list.CM() <= 0)
						{
							continue;
						}
						// The node at i is replaced by its expansion, and i skips past the
						// inserted copies. A wildcard that expands into 4 columns moves i forward
						// by 3 and raises selectCount by 3.
						nodes.RemoveAt(i);
						int num = i;
						using (ItemEnumerator2<ColumnNode> enumerator2 = list.i())
						{
							while (enumerator2.MoveNext())
							{
								ColumnNode current2 = enumerator2.Current;
								nodes.f(num++, current2);
							}
						}
						int num2 = list.CM() - 1;
						i += num2;
						selectCount += num2;
					}
				}
			}
			using (ItemEnumerator2<SqlTable> enumerator = tables.i())
			{
				while (enumerator.MoveNext())
				{
					SqlTable current3 = enumerator.Current;
					using (ItemEnumerator2<ICondition> enumerator2 = correlatedNodes.i())
					{
						if (enumerator2.MoveNext())
						{
							ICondition current4 = enumerator2.Current;
							ResolveColumns(remap, qualified, columnsByName, columns, current4, current3, offset);
						}
					}
					using (ItemEnumerator2<ICondition> enumerator2 = outerJoinNodes.i())
					{
						if (enumerator2.MoveNext())
						{
							ICondition current5 = enumerator2.Current;
							ResolveColumns(remap, qualified, columnsByName, columns, current5, current3, offset);
						}
					}
					foreach (ConditionProcessor value in processors.Values)
					{
						using (ItemEnumerator2<ColumnWrapper> enumerator2 = value.GetWrappers().i())
						{
							while (enumerator2.MoveNext())
							{
								ChildNode current6 = enumerator2.Current;
								ResolveColumns(remap, qualified, columnsByName, columns, current6, current3, offset);
							}
						}
					}
				}
			}
			// Rebuilt with markHidden false, so pseudo marks set during GetColumns are kept and no
			// new ones are added.
			CollectColumnNodes(false);
		}

		/// <summary>
		/// Calls JI() on every node in the three condition lists; each list is skipped when null.
		/// </summary>
		public void Clear()
		{
			if (conditions != null)
			{
				using (ItemEnumerator2<ICondition> enumerator = conditions.i())
				{
					while (enumerator.MoveNext())
					{
						ICondition current = enumerator.Current;
						current.JI();
					}
				}
			}
			if (correlatedNodes != null)
			{
				using (ItemEnumerator2<ICondition> enumerator = correlatedNodes.i())
				{
					while (enumerator.MoveNext())
					{
						ICondition current2 = enumerator.Current;
						current2.JI();
					}
				}
			}
			if (outerJoinNodes == null)
			{
				return;
			}
			using (ItemEnumerator2<ICondition> enumerator = outerJoinNodes.i())
			{
				while (enumerator.MoveNext())
				{
					ICondition current3 = enumerator.Current;
					current3.JI();
				}
			}
		}

		/// <summary>
		/// Does nothing when the settings return no processor.
		/// </summary>
		private void ProcessConditions(ItemList<ICondition> nodes)
		{
			ConditionProcessor processor = settings.GetOptions();
			if (processor != null)
			{
				processor.VisitAll(nodes);
			}
		}

		/// <summary>
		/// Calls GetColumns first, so the condition cache is built before resolution begins.
		/// </summary>
		public void Configure(bool remap, bool qualified, ItemList<SqlTable> tables, TypedHashtable<string, ItemList<ColumnInfo>> columnsByName, ColumnInfo[] columns, int offset)
		{
			ResolveAll(GetColumns(), remap, qualified, tables, columnsByName, columns, offset);
		}

		public IQuerySettings GetOptions()
		{
			return settings;
		}

		/// <summary>
		/// Collects ColumnNodes depth-first, children before the node itself, so the node appears
		/// after its descendants.
		/// </summary>
		private ItemList<ColumnNode> GetColumnNodes(ICondition node)
		{
			ItemList<ColumnNode> list = new ItemList<ColumnNode>();
			ItemList<ChildNode> children = node.o();
			if (children != null)
			{
				using (ItemEnumerator2<ChildNode> enumerator = children.i())
				{
					while (enumerator.MoveNext())
					{
						ChildNode current = enumerator.Current;
						list.H(GetColumnNodes(current));
					}
				}
			}
			if (node is ColumnNode)
			{
				list.Add((ColumnNode)node);
			}
			return list;
		}

		/// <summary>
		/// Writes catalog, schema and name, each through AppendBracketed, with dots only between
		/// the parts that are present. With no catalog, schema dbo, name T and alias t, it writes
		/// the bracketed dbo, a dot, the bracketed T, then " AS " and the bracketed t. Cross apply
		/// text goes last.
		/// </summary>
		private TextBuilder AppendTableName(TextBuilder builder, SqlTable table)
		{
			bool flag = false;
			if (table.GetCatalog() != null)
			{
				builder = ColumnNode2.AppendBracketed(builder, table.GetCatalog());
				flag = true;
			}
			if (table.GetSchema() != null)
			{
				if (flag)
				{
					builder.oS(".");
				}
				builder = ColumnNode2.AppendBracketed(builder, table.GetSchema());
				flag = true;
			}
			if (table.GetName() != null)
			{
				if (flag)
				{
					builder.oS(".");
				}
				builder = ColumnNode2.AppendBracketed(builder, table.GetName());
			}
			string alias = table.GetAlias();
			if (!StringUtil.IsBlank(alias))
			{
				builder.oS(" AS ");
				builder = ColumnNode2.AppendBracketed(builder, alias);
			}
			SqlCrossApply crossApply = table.GetCrossApply();
			if (crossApply != null)
			{
				SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder();
				builder.oS(sqlBuilder.BuildCrossApply(crossApply));
			}
			return builder;
		}

		private string[] GetWhereClauses(ItemList<SqlTable> tables, string alias)
		{
			return joinPlanner.BuildWhereClauses(GetColumns(), tables, alias);
		}

		/// <summary>
		/// Needs SetLimit to have created joinPlanner.
		/// </summary>
		public void AddTable(SqlTable table)
		{
			ItemList<SqlTable> list = new ItemList<SqlTable>();
			list.Add(table);
			joinPlanner.BuildJoinClauses(GetColumns(), list);
		}

		/// <summary>
		/// Builds the condition cache on the first call and returns it unchanged afterwards. Each
		/// source column is traced to its root by following Jt(). Roots with JF() go to the
		/// correlated list, and so do outer-join roots when separation is on. The remaining roots
		/// are de-duplicated with a HashSet.
		/// </summary>
		public ItemList<ICondition> GetColumns()
		{
			if (conditions != null)
			{
				return conditions;
			}
			ICondition correlated = null;
			ICondition outerJoin = null;
			HashSet<ICondition> hashSet = new HashSet<ICondition>();
			foreach (SourceNode value in sources.Values)
			{
				using (ItemEnumerator2<ColumnNode> enumerator = value.Sg().i())
				{
					while (enumerator.MoveNext())
					{
						ICondition root = enumerator.Current;
						while (root.Jt() != null)
						{
							root = root.Jt();
						}
						// Only one correlated root and one outer-join root are kept; when several
						// are met, the last one seen replaces the earlier ones.
						if (root.JF())
						{
							correlated = root;
						}
						else if (separateOuterJoins && root.JB() && !root.JU())
						{
							outerJoin = root;
						}
						else if (!hashSet.Contains(root))
						{
							hashSet.Add(root);
						}
					}
				}
			}
			if (correlated != null)
			{
				// FlattenConditions drops the root because it has a non-empty o() list, so the
				// root is inserted at index 0 explicitly.
				correlatedNodes = FlattenConditions(correlated.o());
				correlatedNodes.Insert(0, correlated);
			}
			if (outerJoin != null)
			{
				outerJoinNodes = FlattenConditions(outerJoin.o());
				outerJoinNodes.Insert(0, outerJoin);
			}
			ItemList<ICondition> list = new ItemList<ICondition>();
			foreach (ICondition item in hashSet)
			{
				list.Add(item);
			}
			// HashSet order is undefined, so sorting by ordinal makes the condition order, and
			// with it the meaning of selectCount, repeatable.
			ICondition[] array = list.f(typeof(ICondition));
			Array.Sort(array, new QueryPlanner.OrdinalComparer());
			selectCount = 0;
			ICondition[] array2 = array;
			foreach (ICondition condition in array2)
			{
				if (!condition.JU() && !condition.JB() && !condition.E())
				{
					selectCount++;
				}
			}
			list.Clear();
			list.H(array);
			conditions = list;
			// conditions is assigned before CollectColumnNodes runs because that method iterates
			// the field.
			CollectColumnNodes(true);
			ProcessConditions(list);
			return list;
		}

		/// <summary>
		/// Returns selectCount, not position.
		/// </summary>
		public int GetDepth()
		{
			return selectCount;
		}

		public int GetCount()
		{
			return count;
		}

		public void Skip(int value)
		{
			count = value;
		}

		public int GetPosition()
		{
			return position;
		}

		/// <summary>
		/// Writes position, which GetPosition returns.
		/// </summary>
		public void SetDepth(int value)
		{
			position = value;
		}

		public ItemList<ICondition> GetIndexes()
		{
			return correlatedNodes;
		}

		public ItemList<ICondition> GetKeys()
		{
			return outerJoinNodes;
		}

		public ItemList<SqlTable> GetTables(int level)
		{
			return tablesByLevel.Get(level);
		}

		public void SetTables(int level, ItemList<SqlTable> tables)
		{
			if (tablesByLevel == null)
			{
				tablesByLevel = new TypedHashtable<int, ItemList<SqlTable>>();
			}
			tablesByLevel.Put(level, tables);
		}

		/// <summary>
		/// Only the first call builds and plans the joiner. Later calls are ignored even when the
		/// limit or offset differs. It plans against the level 0 tables from SetTables.
		/// </summary>
		public void SetLimit(int limit, int offset)
		{
			if (joinPlanner == null)
			{
				joinPlanner = new JoinPlanner(limit, offset, settings);
				joinPlanner.PlanJoins(GetColumns(), tablesByLevel.Get(0), null);
			}
		}

		public bool HasTable(SqlTable table)
		{
			return joinPlanner.IsPlanReady(table);
		}

		public void AddAlias(SqlTable table, string alias)
		{
			if (alias != null)
			{
				tableAliases.Put(table, alias);
			}
		}

		/// <summary>
		/// Returns true only for a table given a non-null alias through AddAlias, and calls Take on
		/// that entry first.
		/// </summary>
		public bool IsJoined(SqlTable table)
		{
			if (!tableAliases.ContainsKey(table))
			{
				return false;
			}
			tableAliases.Take(table);
			return true;
		}

		public QueryParameterCollection GetParameters2(SqlTable table)
		{
			return joinPlanner.GetParameters(table);
		}

		public JoinPlan CreateNode(SqlTable table, int index)
		{
			return joinPlanner.GetPlan(table, index, null);
		}

		/// <summary>
		/// Builds a SELECT over the table's needed columns and returns one parser per WHERE clause
		/// from the join planner. A native-query table instead yields a single pass-through parser
		/// taken from its table-valued function argument. When context is null, parsers are
		/// returned without normalization.
		/// </summary>
		public SqlParser[] BuildParsers(bool distinct, SqlTable table, IDataContext context)
		{
			if (SelectPlanner.IsNativeQueryTable(table) && GetOptions().Sx().O())
			{
				SqlCollection<SqlExpression> values = table.GetTableValueFunction().GetValues();
				// The native query must be exactly one argument that evaluates to a string;
				// anything else raises an exception.
				if (values == null || values.Size() != 1)
				{
					throw new Exception("The native query cannot be spotted from the SELECT statement with table-valued function");
				}
				TextBuilder nativeBuilder = new TextBuilder();
				SqlValue sqlValue = values.Get(0).Evaluate();
				if (sqlValue == null || sqlValue.GetValueType() != SqlValueType.STRING)
				{
					throw new Exception("Cannot extract the native query");
				}
				nativeBuilder.oS(sqlValue.GetValueAsString("Unknown native query"));
				string text = nativeBuilder.ToString();
				SqlPassThroughStatement sqlPassThroughStatement = new SqlPassThroughStatement(new SqlTokenizer(text), null);
				return new SqlParser[1] { new SqlParser(text, sqlPassThroughStatement, StatementType.UNPARSED) };
			}
			ItemList<SqlTable> tables = new ItemList<SqlTable>();
			TypedHashtable<SqlTable, ItemList<ColumnNode>> columnsByTable = GroupColumnsByTable(table, tables);
			TextBuilder builder = new TextBuilder();
			builder.oS("SELECT ");
			if (distinct)
			{
				builder.oS("DISTINCT ");
			}
			// True when no table in the group has any column node; only the first table then gets
			// the fallback column choice below.
			bool noColumns = true;
			using (ItemEnumerator2<SqlTable> enumerator = tables.i())
			{
				while (enumerator.MoveNext())
				{
					SqlTable current = enumerator.Current;
					if (columnsByTable.Get(current).CM() > 0)
					{
						noColumns = false;
						break;
					}
				}
			}
			bool flag = false;
			using (ItemEnumerator2<SqlTable> enumerator = tables.i())
			{
				while (enumerator.MoveNext())
				{
					SqlTable current2 = enumerator.Current;
					ItemList<ColumnNode> list = columnsByTable.Get(current2);
					// A table is written as a wildcard when it has no column nodes or one of them
					// has JJ() equal to "*".
					bool flag2 = list.CM() == 0;
					bool flag3 = false;
					using (ItemEnumerator2<ColumnNode> enumerator2 = list.i())
					{
						while (enumerator2.MoveNext())
						{
							ColumnNode current3 = enumerator2.Current;
							flag2 = flag2 || StringUtil.NamesEqual(((ICondition)current3).JJ(), "*");
							flag3 = flag3 || current3.IsPseudo() || current3.IsFormulaColumn();
						}
					}
					if (flag2)
					{
						SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder();
						SqlCollection<SqlColumn> sqlCollection = new SqlCollection<SqlColumn>();
						if (list.CM() > 0 || noColumns)
						{
							sqlCollection.Add(new SqlWildcardColumn((columnsByTable.GetCount() > 0) ? current2 : null));
						}
						// With no columns requested anywhere and no ready plan, the wildcard is
						// replaced by the table's key columns. If there are none, the first column
						// not flagged IsPseudoColumn is used, and failing that the first column.
						if (noColumns && list.CM() == 0 && !HasTable(table))
						{
							ColumnInfo[] columns = context.GetColumns(current2.GetCatalog(), current2.GetSchema(), current2.GetName());
							if (columns.Length != 0)
							{
								SqlCollection<SqlColumn> sqlCollection2 = new SqlCollection<SqlColumn>();
								ColumnInfo[] array = columns;
								foreach (ColumnInfo columnInfo in array)
								{
									if (columnInfo.GetIsKey())
									{
										sqlCollection2.Add(new SqlGeneralColumn(current2, columnInfo.GetColumnName()));
									}
								}
								if (sqlCollection2.Size() == 0)
								{
									ColumnInfo[] array2 = columns;
									foreach (ColumnInfo columnInfo2 in array2)
									{
										if (!StringUtil.NamesEqual(columnInfo2.GetExtraInfo("IsPseudoColumn"), "true"))
										{
											sqlCollection2.Add(new SqlGeneralColumn(current2, columnInfo2.GetColumnName()));
											break;
										}
									}
								}
								if (sqlCollection2.Size() == 0)
								{
									sqlCollection2.Add(new SqlGeneralColumn(current2, columns[0].GetColumnName()));
								}
								sqlCollection.Clear();
								sqlCollection.AddAll(sqlCollection2);
							}
						}
						if (sqlCollection.Size() > 0)
						{
							if (flag)
							{
								builder.oS(", ");
							}
							builder.oS(sqlBuilder.BuildColumns(sqlCollection));
							flag = true;
						}
						// Cleared after the first wildcard table. A later table with no column
						// nodes then adds nothing to the select list.
						noColumns = false;
					}
					// With a wildcard, only pseudo and formula columns are written explicitly,
					// since the wildcard covers the rest; without one, every column node is
					// written.
					if (!flag2 || flag3)
					{
						using (ItemEnumerator2<ColumnNode> enumerator2 = list.i())
						{
							while (enumerator2.MoveNext())
							{
								ColumnNode current4 = enumerator2.Current;
								if (!flag2 || current4.IsPseudo() || current4.IsFormulaColumn())
								{
									builder = current4.WriteSql(flag ? builder.oS(", ") : builder);
									flag = true;
								}
							}
						}
					}
					// A pivoted table adds one formula column under a marker name. Its arguments
					// are the value column, the pivot column for UNPIVOT, and the list columns
					// rebound to this table.
					if (current2.GetPivot() != null)
					{
						SqlPIVOT pivot = current2.GetPivot();
						SqlCollection<SqlExpression> sqlCollection3 = new SqlCollection<SqlExpression>();
						sqlCollection3.Add(pivot.GetValueColumn());
						if (pivot.GetType() == PIVOTType.UNPIVOT)
						{
							sqlCollection3.Add(pivot.GetPivotColumn());
						}
						foreach (SqlExpression column in pivot.GetColumnList())
						{
							if (column is SqlColumn)
							{
								sqlCollection3.Add(RebindColumn((SqlColumn)column, current2));
							}
						}
						string columnName = ((pivot.GetType() != PIVOTType.PIVOT) ? "_@@@UNPIVOT@@@_" : "_@@@PIVOT@@@_");
						string alias = current2.GetAlias();
						SqlFormulaColumn sqlFormulaColumn = ((!StringUtil.IsBlank(alias)) ? new SqlFormulaColumn(columnName, alias, sqlCollection3) : new SqlFormulaColumn(columnName, sqlCollection3));
						SqlCollection<SqlColumn> sqlCollection4 = new SqlCollection<SqlColumn>();
						sqlCollection4.Add(sqlFormulaColumn);
						builder.oS(", ").oS(SqlBuilder.CreateBuilder().BuildColumns(sqlCollection4));
					}
				}
			}
			builder.oS(" FROM ");
			// The FROM source is the nested join, the table-valued function, or the qualified name
			// with alias, in that order of preference.
			if (table.IsNestedJoinTable())
			{
				builder.oS(SqlBuilder.CreateBuilder().BuildTable(table.GetNestedJoin()));
			}
			else if (table.IsFunctionValueTable())
			{
				builder.oS(SqlBuilder.CreateBuilder().BuildTableValueFunction(table.GetTableValueFunction()));
			}
			else
			{
				builder = AppendTableName(builder, table);
			}
			// Every parser shares the same SELECT and FROM text and differs only in the appended
			// clause; if there are no clauses, the array is empty.
			string[] array3 = GetWhereClauses(tables, tableAliases.Get(table));
			SqlParser[] array4 = new SqlParser[array3.Length];
			int num = 0;
			string[] array5 = array3;
			foreach (string cond in array5)
			{
				TextBuilder queryBuilder = new TextBuilder(builder.ToString());
				queryBuilder.oS(" ").oS(cond);
				SqlParser sqlParser = SqlParser.Parse(queryBuilder.ToString());
				if (context != null)
				{
					SqlParser.Normalize(sqlParser, context, new MetadataProvider(context.GetEngineMode()), context.GetNormalization());
				}
				array4[num] = sqlParser;
				num++;
			}
			return array4;
		}

		/// <summary>
		/// Rebuilds general and wildcard columns against the given table and returns any other
		/// column unchanged. Wildcards are checked first so they are not rebuilt as plain general
		/// columns.
		/// </summary>
		private SqlExpression RebindColumn(SqlColumn column, SqlTable table)
		{
			if (column is SqlGeneralColumn)
			{
				if (column is SqlWildcardColumn)
				{
					column = new SqlWildcardColumn(table);
				}
				else
				{
					SqlGeneralColumn sqlGeneralColumn = (SqlGeneralColumn)column;
					column = new SqlGeneralColumn(table, sqlGeneralColumn.GetColumnName(), sqlGeneralColumn.GetAlias(), sqlGeneralColumn.GetValueExpr(), sqlGeneralColumn.HasAlias());
				}
			}
			return column;
		}

		/// <summary>
		/// Returns the distinct column nodes for one table alias, or for all tables when alias is
		/// null. It builds the condition cache first if needed. Pseudo columns that cannot produce
		/// values raise an exception, and uncorrelated pseudo aggregates are skipped.
		/// </summary>
		public ItemList<ColumnNode> GetAliases(string alias)
		{
			GetColumns();
			object obj = new object();
			TypedHashtable<string, object> seen = new TypedHashtable<string, object>();
			ItemList<ColumnNode> list = new ItemList<ColumnNode>();
			using (ItemEnumerator2<ColumnNode> enumerator = columnNodes.i())
			{
				while (enumerator.MoveNext())
				{
					ColumnNode current = enumerator.Current;
					Assertions.Assert(current.GetTable2() != null);
					// With a null alias, ValueColumnNodes are still compared against the alias,
					// while other nodes all pass.
					if ((alias != null || current is ValueColumnNode) && !StringUtil.NamesEqual(current.GetTable2().GetAlias(), alias))
					{
						continue;
					}
					if (current.IsPseudo())
					{
						if (current.IsAggregate() && !current.HasCorrelation())
						{
							continue;
						}
						if (current.IsNested() || current.HasWhere() || current.HasOuterJoin() || current.IsJoined() || current.HasCorrelation())
						{
							throw new Exception("Query cannot be executed since there are no results for server function or pseudo-column value: " + ((ICondition)current).JD());
						}
					}
					// The de-duplication key is upper-cased. Without a filter it includes the
					// table alias, so column Id in alias o gives "ID->O" and the same column in
					// another table stays distinct; with alias "o" the key is just "ID". Formula
					// columns also append their JJ() value.
					string text = current.GetColumnName();
					if (text != null)
					{
						string tableAlias = current.GetTable2().GetAlias();
						if (alias == null && tableAlias != null)
						{
							text = text + "->" + tableAlias;
						}
						text = text.ToUpper();
					}
					if (current.IsFormulaColumn())
					{
						string text2 = ((ICondition)current).JJ();
						if (text2 != null)
						{
							text2 = text2.ToUpper();
							text = ((text != null) ? (text + "->" + text2) : text2);
						}
					}
					if (!seen.ContainsKey(text))
					{
						seen.Put(text, obj);
						list.Add(current);
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Returns null unless the table has a pivot and the statement is a SqlSelectStatement.
		/// Otherwise it rewrites the statement's columns and table so the pivot is computed by
		/// nested grouped selects, then wraps the statement in a SelectSnapshot.
		/// </summary>
		public SqlQueryStatement ApplyJoins(SqlQueryStatement statement, SqlTable table, string[] columnNames)
		{
			if (table.GetPivot() == null || statement == null)
			{
				return null;
			}
			if (!(statement is SqlSelectStatement))
			{
				return null;
			}
			SqlPIVOT pivot = table.GetPivot();
			string text = (StringUtil.IsBlank(table.GetAlias()) ? "" : table.GetAlias());
			// PIVOT requires its value column to be an aggregate formula; otherwise an exception
			// is raised.
			if (pivot.GetType() == PIVOTType.PIVOT && (!(pivot.GetValueColumn() is SqlFormulaColumn) || !SelectPlanner.IsAggregateName(pivot.GetValueColumn().GetColumnName())))
			{
				throw new Exception("Wrong pivot column specified.");
			}
			SqlCollection<SqlColumn> sqlCollection = new SqlCollection<SqlColumn>();
			// Names from columnNames that are neither the PIVOT column nor a source column of the
			// pivot become extra columns. Each is qualified by an alias-only table and aliased to
			// its own name.
			if (columnNames != null)
			{
				SqlCollection<SqlColumn> sqlCollection2 = ((pivot.GetType() == PIVOTType.UNPIVOT) ? GetColumnsOf(pivot.GetColumnList()) : GetAggregateColumns(pivot.GetValueColumn(), null));
				string[] array = columnNames;
				foreach (string text2 in array)
				{
					if (pivot.GetType() == PIVOTType.PIVOT && StringUtil.NamesEqual(text2, pivot.GetPivotColumn().GetColumnName()))
					{
						continue;
					}
					bool flag = false;
					foreach (SqlColumn item in sqlCollection2)
					{
						if (StringUtil.NamesEqual(text2, item.GetColumnName()))
						{
							flag = true;
							break;
						}
					}
					if (!flag)
					{
						SqlTable aliasTable = new SqlTable(text);
						sqlCollection.Add(new SqlGeneralColumn(aliasTable, text2, text2));
					}
				}
			}
			// For PIVOT, statement columns matching the IN-list or the extra columns are dropped.
			// For UNPIVOT, those matching the pivot or value column are dropped. Wildcards are
			// dropped either way.
			SqlCollection<SqlColumn> sqlCollection3 = ((pivot.GetType() == PIVOTType.PIVOT) ? GetColumnsOf(pivot.GetColumnList()) : null);
			SqlCollection<SqlColumn> sqlCollection4 = new SqlCollection<SqlColumn>();
			foreach (SqlColumn column in statement.GetColumns())
			{
				if (column is SqlWildcardColumn || StringUtil.NamesEqual(column.GetColumnName(), "*"))
				{
					continue;
				}
				if (sqlCollection3 != null)
				{
					bool flag2 = false;
					foreach (SqlColumn item2 in sqlCollection3)
					{
						if (SameColumnName(column, item2))
						{
							flag2 = true;
							break;
						}
					}
					foreach (SqlColumn item3 in sqlCollection)
					{
						if (SameColumnName(column, item3))
						{
							flag2 = true;
							break;
						}
					}
					if (!flag2)
					{
						sqlCollection4.Add(column);
					}
				}
				else if (!SameColumnName(column, pivot.GetPivotColumn()) && !SameColumnName(column, pivot.GetValueColumn()))
				{
					sqlCollection4.Add(column);
				}
			}
			// Inserting at 0 while walking backwards keeps the extra columns in their original
			// order at the front.
			for (int num = sqlCollection.Size() - 1; num >= 0; num--)
			{
				sqlCollection4.Add(0, sqlCollection.Get(num));
			}
			statement.SetColumns(sqlCollection4);
			// Same source as the table, minus its pivot, so the rewritten query does not pivot
			// again.
			SqlTable sqlTable = new SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName(), text, table.GetJoin(), table.GetNestedJoin(), table.GetQuery(), table.GetTableValueFunction(), table.GetCrossApply(), null);
			// For PIVOT, the last remaining column is expected to be a SqlFormulaColumn, and every
			// column before it is used as a grouping column. An inner select groups by these plus
			// the pivot column. An outer select groups by clones of them and aggregates pivot and
			// value pairs under a marker name.
			if (pivot.GetType() == PIVOTType.PIVOT)
			{
				SqlCollection<SqlColumn> sqlCollection5 = new SqlCollection<SqlColumn>();
				SqlCollection<SqlExpression> sqlCollection6 = new SqlCollection<SqlExpression>();
				for (int num2 = sqlCollection4.Size() - 2; num2 >= 0; num2--)
				{
					SqlColumn sqlColumn = sqlCollection4.Get(num2);
					sqlCollection5.Add(0, sqlColumn);
					sqlCollection6.Add(sqlColumn);
				}
				sqlCollection6.Add(pivot.GetPivotColumn());
				sqlCollection5.Add(pivot.GetPivotColumn());
				sqlCollection5.Add(pivot.GetValueColumn());
				SqlSelectStatement sqlSelectStatement = new SqlSelectStatement(statement.GetDialectProcessor());
				sqlSelectStatement.SetColumns(sqlCollection5);
				sqlSelectStatement.SetTable(sqlTable);
				sqlSelectStatement.SetGroupByClause(sqlCollection6, false);
				sqlTable = new SqlTable(sqlSelectStatement, text);
				SqlCollection<SqlColumn> sqlCollection7 = new SqlCollection<SqlColumn>();
				SqlCollection<SqlExpression> sqlCollection8 = new SqlCollection<SqlExpression>();
				for (int num3 = 0; num3 < sqlCollection4.Size() - 1; num3++)
				{
					SqlColumn sqlColumn2 = ((SqlColumn)sqlCollection4.Get(num3).Clone());
					sqlCollection7.Add(sqlColumn2);
					sqlCollection8.Add(sqlColumn2);
				}
				string text3 = "_@@@PIVOT_AGGREGATION@@@_";
				// The marker name depends on whether the value column's name equals CountMarker.S;
				// it is also written into the first parameter of the last column.
				string columnName = ((!StringUtil.NamesEqual(pivot.GetValueColumn().GetColumnName(), CountMarker.S)) ? "_@@@PIVOT_AGGREGATION@@@_" : "_@@@PIVOT_COUNT_AGGREGATION@@@_");
				SqlCollection<SqlExpression> sqlCollection9 = new SqlCollection<SqlExpression>();
				string alias = pivot.GetValueColumn().GetAlias();
				sqlCollection9.Add(pivot.GetPivotColumn());
				sqlCollection9.Add(new SqlGeneralColumn(alias));
				SqlFormulaColumn sqlFormulaColumn = new SqlFormulaColumn(RowValue.RowValueTag, sqlCollection9);
				SqlCollection<SqlExpression> sqlCollection10 = new SqlCollection<SqlExpression>();
				sqlCollection10.Add(sqlFormulaColumn);
				SqlFormulaColumn sqlColumn3 = new SqlFormulaColumn(text3, columnName, sqlCollection10);
				sqlCollection7.Add(sqlColumn3);
				SqlSelectStatement sqlSelectStatement2 = new SqlSelectStatement(statement.GetDialectProcessor());
				sqlSelectStatement2.SetColumns(sqlCollection7);
				sqlSelectStatement2.SetTable(sqlTable);
				sqlSelectStatement2.SetGroupByClause(sqlCollection8, false);
				sqlTable = new SqlTable(new SelectSnapshot(sqlSelectStatement2, false, true), text);
				((SqlFormulaColumn)sqlCollection4.Get(sqlCollection4.Size() - 1)).GetParameters().Set(0, new SqlGeneralColumn(columnName));
			}
			statement.SetTable(sqlTable);
			return new SelectSnapshot((SqlSelectStatement)statement, false, true);
		}

		/// <summary>
		/// Keeps only the expressions that are SqlColumn instances, in their original order.
		/// </summary>
		private SqlCollection<SqlColumn> GetColumnsOf(SqlExpression[] expressions)
		{
			SqlCollection<SqlColumn> sqlCollection = new SqlCollection<SqlColumn>();
			SqlExpression[] array = expressions;
			foreach (SqlExpression sqlExpression in array)
			{
				if (sqlExpression is SqlColumn)
				{
					sqlCollection.Add((SqlColumn)sqlExpression);
				}
			}
			return sqlCollection;
		}

		/// <summary>
		/// Collects the general-column arguments of an aggregate, descending into nested formula
		/// arguments, each of which must also be an aggregate or an exception is raised. SUM(x)
		/// gives [x]. Other argument types are ignored.
		/// </summary>
		private SqlCollection<SqlColumn> GetAggregateColumns(SqlColumn column, SqlCollection<SqlColumn> result)
		{
			string columnName = column.GetColumnName();
			if (!(column is SqlFormulaColumn) || !SelectPlanner.IsAggregateName(columnName))
			{
				throw new Exception("Incorrect column " + columnName + ". Aggregate function expected.");
			}
			if (result == null)
			{
				result = new SqlCollection<SqlColumn>();
			}
			foreach (SqlExpression parameter in ((SqlFormulaColumn)column).GetParameters())
			{
				if (parameter is SqlGeneralColumn)
				{
					result.Add((SqlColumn)parameter);
				}
				else if (parameter is SqlFormulaColumn)
				{
					result = GetAggregateColumns((SqlColumn)parameter, result);
				}
			}
			return result;
		}

		private bool SameColumnName(SqlColumn first, SqlColumn second)
		{
			return StringUtil.NamesEqual(first.GetColumnName(), second.GetColumnName());
		}

		public void SetColumns(SqlCollection<SqlColumn> columns)
		{
			selectColumns = columns;
		}

		/// <summary>
		/// A second call for the same statement replaces the earlier processor.
		/// </summary>
		public void Emit(SqlQueryStatement statement, ConditionProcessor processor)
		{
			processors.Put(statement, processor);
		}

		public ConditionProcessor CreateWriter(SqlQueryStatement statement)
		{
			return processors.Get(statement);
		}

		/// <summary>
		/// Orders conditions by ascending Jh(), the order GetColumns relies on to count
		/// selectCount.
		/// </summary>
		public sealed class OrdinalComparer : IComparer<ICondition>
		{
			public int Compare(ICondition first, ICondition second)
			{
				return first.Jh() - second.Jh();
			}
		}
	}
}
