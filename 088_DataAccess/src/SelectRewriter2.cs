/*
 * Turns bound query nodes into SQL SELECT text that can be pushed to a data source, one statement
 * per table or nested join. GetRootNodes walks the rows from the registered sources and splits
 * their top nodes into sorted root nodes, a primary chain, an optional secondary chain and node
 * groups, then caches them and resolves the selected expressions. ExpandFromRoot binds those nodes
 * to column metadata, replacing "*" with one spec per column. InitializeJoinPlanner must run
 * before BuildSelectStatement, CanSkipTable, GetJoinInfo or AddTable, because those use the
 * planner it creates. BuildSelectStatement groups the unique columns by source table, writes the
 * SELECT and FROM prefix, and parses each statement the planner completes; RewritePivot rewrites
 * PIVOT and UNPIVOT tables into nested grouping selects.
 */
using System;

namespace DataAccess
{
	using IDataConnection = EvdeFen.Sql.IDataConnection;
	using ColumnInfo = EvdeFen.Sql.ColumnInfo;
	using Dialect = EvdeFen.Sql.Dialect;
	using MetaInfo = EvdeFen.Sql.MetaInfo;
	using PIVOTType = EvdeFen.Sql.PIVOTType;
	using SqlBuilder = EvdeFen.Sql.SqlBuilder;
	using SqlColumn = EvdeFen.Sql.SqlColumn;
	using SqlCrossApply = EvdeFen.Sql.SqlCrossApply;
	using SqlExpression = EvdeFen.Sql.SqlExpression;
	using SqlFormulaColumn = EvdeFen.Sql.SqlFormulaColumn;
	using SqlGeneralColumn = EvdeFen.Sql.SqlGeneralColumn;
	using SqlParser = EvdeFen.Sql.SqlParser;
	using SqlPassThroughStatement = EvdeFen.Sql.SqlPassThroughStatement;
	using SqlPIVOT = EvdeFen.Sql.SqlPIVOT;
	using SqlQueryStatement = EvdeFen.Sql.SqlQueryStatement;
	using SqlSelectStatement = EvdeFen.Sql.SqlSelectStatement;
	using SqlStatement = EvdeFen.Sql.SqlStatement;
	using SqlTable = EvdeFen.Sql.SqlTable;
	using SqlTokenizer = EvdeFen.Sql.SqlTokenizer;
	using SqlValue = EvdeFen.Sql.SqlValue;
	using StatementType = EvdeFen.Sql.StatementType;
	using SqlUtilities = EvdeFen.Sql.SqlUtilities;
	using SqlValueType = EvdeFen.Sql.SqlValueType;

	internal class SelectRewriter2 : JoinExecutionContext
	{
		private bool enabled;
		/// <summary>
		/// Row sources keyed by name; GetRootNodes reads every value's GetRows() to find the top
		/// nodes, so this must be set through SetSources first.
		/// </summary>
		private GroupedDictionary<string, IRowCounter> sources;
		/// <summary>
		/// Cache for GetRootNodes; null until the first call, which also fills the chains,
		/// nodeGroups, visibleColumnCount and selectedExpressions.
		/// </summary>
		private ItemList2<BoundaryEvaluator> rootNodes;
		private ItemList2<BoundaryEvaluator> primaryChain = new ItemList2<BoundaryEvaluator>();
		private ItemList2<BoundaryEvaluator> secondaryChain = new ItemList2<BoundaryEvaluator>();
		private ItemList2<ItemList2<BoundaryEvaluator>> nodeGroups = new ItemList2<ItemList2<BoundaryEvaluator>>();
		/// <summary>
		/// Number of sorted root nodes for which Xm(), XF() and XX() are all false; ExpandNodes
		/// raises it when one node expands into several columns.
		/// </summary>
		private int visibleColumnCount;
		/// <summary>
		/// When true, GetRootNodes may send a top node with XF() true and Xm() false to
		/// secondaryChain instead of rootNodes.
		/// </summary>
		private bool splitSecondaryChain;
		private IQueryContext context;
		private QueryPlanner planner;
		/// <summary>
		/// Specs gathered by ResolveSelectedExpressions from the roots and from the first node of
		/// each chain; GetUniqueColumns and NormalizeAliases read it.
		/// </summary>
		private ItemList2<BoundarySpec> selectedExpressions;
		private KeyValueMap<int, ItemList2<EvdeFen.Sql.SqlTable>> tableGroups = new KeyValueMap<int, ItemList2<EvdeFen.Sql.SqlTable>>();
		/// <summary>
		/// Renamed aliases found by NormalizeAliases for the latest parsed statement; MapColumns
		/// looks a spec up here before it falls back to tF().
		/// </summary>
		private KeyValueMap<BoundarySpec, string> columnAliases = new KeyValueMap<BoundarySpec, string>();
		private EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> selectColumns;
		/// <summary>
		/// ConditionBatch per pivot statement, filled by RegisterPivot; ExpandNodes binds each
		/// batch's nodes to every table as well.
		/// </summary>
		private KeyValueMap<EvdeFen.Sql.SqlQueryStatement, ConditionBatch> pivots = new KeyValueMap<EvdeFen.Sql.SqlQueryStatement, ConditionBatch>();
		private int columnOffset;
		private int nestingLevel;
		/// <summary>
		/// Alias per table for BuildSelectStatement; SetTableAlias ignores a null alias, so no null
		/// value is ever stored.
		/// </summary>
		private KeyValueMap<EvdeFen.Sql.SqlTable, string> tableAliases = new KeyValueMap<EvdeFen.Sql.SqlTable, string>();
		private ItemList2<IJoinCondition> extraSources;

		public SelectRewriter2(IQueryContext a)
		{
			context = a;
		}

		/// <summary>
		/// Builds selectedExpressions from each root node's specs plus those of the first node of
		/// each chain. With a true, column specs of the first visibleColumnCount roots record a
		/// lowercase key of table name plus tF(); a later root's column spec whose scope lookup
		/// gives SentinelHolder.Empty and whose key is not yet recorded gets tN(true). For example,
		/// with visibleColumnCount 2 and roots over orders.id, orders.qty and orders.id, the third
		/// spec's key "ordersid" is already recorded, so it is left alone.
		/// </summary>
		private void ResolveSelectedExpressions(bool a)
		{
			ItemList2<BoundarySpec> d = new ItemList2<BoundarySpec>();
			System.Collections.Generic.HashSet<string> e = a ? new System.Collections.Generic.HashSet<string>() : null;
			int g = 0;

			using (ItemEnumerator<BoundaryEvaluator> l = rootNodes.i())
			{
				while (l.MoveNext())
				{
					BoundaryEvaluator m = l.Current;
					ItemList2<BoundarySpec> k = CollectBoundSpecs(m);
					d.Y(k);
					if (a)
					{
						using (ItemEnumerator<BoundarySpec> u = k.i())
						{
							while (u.MoveNext())
							{
								BoundarySpec y = u.Current;
								EvdeFen.Sql.SqlExpression z = y.tP();
								if (z is EvdeFen.Sql.SqlColumn)
								{
									string aa = (y.tm().GetName() + y.tF());
									aa = aa.ToLower();
									// g counts root nodes, not specs, so every spec under one
									// visible root is recorded.
									if (g < visibleColumnCount)
									{
										e.Add(aa);
									}
									else if (context.GetScope().w(z) == SentinelHolder.Empty && !e.Contains(aa))
									{
										y.tN(true);
									}
								}
							}
						}
					}
					g++;
				}
			}
			// Only the first node of each chain is visited; each break ends its loop after one
			// pass.
			ItemList2<BoundarySpec> ab = new ItemList2<BoundarySpec>();
			using (ItemEnumerator<BoundaryEvaluator> l2 = primaryChain.i())
			{
				while (l2.MoveNext())
				{
					BoundaryEvaluator ac = l2.Current;
					ab.Y(CollectBoundSpecs(ac));
					break;
				}
			}
			using (ItemEnumerator<BoundaryEvaluator> l3 = secondaryChain.i())
			{
				while (l3.MoveNext())
				{
					BoundaryEvaluator ad = l3.Current;
					ab.Y(CollectBoundSpecs(ad));
					break;
				}
			}
			using (ItemEnumerator<BoundarySpec> u2 = ab.i())
			{
				while (u2.MoveNext())
				{
					BoundarySpec ae = u2.Current;
					d.Add(ae);
				}
			}
			using (ItemEnumerator<BoundarySpec> u3 = d.i())
			{
				while (u3.MoveNext())
				{
					BoundarySpec af = u3.Current;
					// Specs with XO() are passed the context through I(), except
					// SubQueryValueExpression instances.
					if (af.XO() && !(af is SubQueryValueExpression))
					{
						af.I(context);
					}
				}
			}
			selectedExpressions = d;
		}

		/// <summary>
		/// Flattens a node tree into its leaves in depth-first order. An IColumnFlags node is kept
		/// whole without looking at its children, and so is a node whose Z() is null or whose tG()
		/// is 0; any other node is replaced by the leaves of its children.
		/// </summary>
		private ItemList2<BoundaryEvaluator> CollectLeafNodes(ItemList2<CompositeNode> a)
		{
			ItemList2<BoundaryEvaluator> d = new ItemList2<BoundaryEvaluator>();
			using (ItemEnumerator<CompositeNode> e = a.i())
			{
				while (e.MoveNext())
				{
					BoundaryEvaluator g = e.Current;
					if (g is IColumnFlags)
					{
						d.Add(g);
					}
					else
					{
						ItemList2<CompositeNode> k = g.Z();
						if (k == null || k.tG() == 0)
						{
							d.Add(g);
						}
						else
						{
							d.Y(CollectLeafNodes(k));
						}
					}
				}
			}
			return d;
		}

		/// <summary>
		/// Climbs Xj() links to the top of the node chain and checks whether that top node is a
		/// ScalarSubQueryStatement.
		/// </summary>
		private bool IsUnderScalarSubQuery(BoundaryEvaluator a)
		{
			for (; a.Xj() != null; a = a.Xj())
			{
			}
			return a is ScalarSubQueryStatement;
		}

		/// <summary>
		/// Compares by alias only, so a column whose alias matches any entry in selectColumns
		/// counts; with no select columns set the result is false.
		/// </summary>
		private bool IsSelectColumn(string a)
		{
			if (selectColumns != null)
			{
				foreach (SqlColumn d in selectColumns)
				{
					if (SqlNames.NamesEqual(a, d.GetAlias()))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Binds node k and its subtree to the metadata of table l, offsetting every ordinal by m.
		/// Children go first, and each spec returned for a child is passed to k.t with that child.
		/// A spec for another table returns null; a "*" spec returns one new spec per matching
		/// column; other specs are bound in place and return null. With d true, a column's lookup
		/// key also carries the table alias.
		/// </summary>
		private ItemList2<BoundarySpec> MapColumns(bool a, bool d, KeyValueMap<string, ItemList2<EvdeFen.Sql.ColumnInfo>> e, ColumnInfo[] g, BoundaryEvaluator k, SqlTable l, int m)
		{
			ItemList2<CompositeNode> t = k.Z();
			ItemList2<BoundarySpec> u = null;
			if (t != null)
			{
				using (ItemEnumerator<CompositeNode> y = t.i())
				{
					while (y.MoveNext())
					{
						CompositeNode z = y.Current;
						u = MapColumns(a, d, e, g, (BoundaryEvaluator)z, l, m);
						if (u != null)
						{
							using (ItemEnumerator<BoundarySpec> aa = u.i())
							{
								while (aa.MoveNext())
								{
									BoundarySpec ab = aa.Current;
									k.t(z, ab);
								}
							}
							u = null;
						}
					}
				}
			}
			if (k is BoundarySpec)
			{
				BoundarySpec ac = (BoundarySpec)k;
				// Under a scalar subquery, table names are compared; elsewhere, table aliases are
				// compared.
				bool av = IsUnderScalarSubQuery(k);
				string ad = av ? ac.tm().GetName() : ac.tm().GetAlias();
				string ae = av ? l.GetName() : l.GetAlias();
				if (!SqlNames.NamesEqual(ad, ae))
				{
					return null;
				}
				bool af = false;
				if (SqlNames.NamesEqual(ac.tF(), "*"))
				{
					u = new ItemList2<BoundarySpec>();
					af = true;
					// When the join state's nn() holds, duplicate column and table alias pairs are
					// skipped, so a column reached twice through metadata expands only once.
					bool ag = this.GetQueryContext().GetJoinState().nn();
					System.Collections.Generic.HashSet<string> ah = ag ? new System.Collections.Generic.HashSet<string>() : null;

					foreach (ColumnInfo ak in g)
					{
						// With d false, every column in g counts; with d true, only columns whose
						// table alias equals l's alias.
						if (!d || SqlNames.NamesEqual(ak.GetTableAlias(), l.GetAlias()))
						{
							if (!this.IsSelectColumn(ak.GetColumnAlias()))
							{
								if (ag)
								{
									string an = (ak.GetColumnAlias() + ak.GetTableAlias());
									an = an.ToLower();
									if (ah.Contains(an))
									{
										continue;
									}
									ah.Add(an);
								}
								BoundarySpec al = ac.BO();
								u.Add(al);
								// The ordinal is relative to the table, so the offset m places it
								// in the combined row; for example m 5 and column ordinal 2 give
								// 7.
								int am = m + ak.GetOrdinal();
								al.XK(am, ToMetaColumnInfo(a, ak, l.GetAlias()));
							}
						}
					}
				}
				else
				{
					ColumnInfo ao = null;
					// A spec with Xc() is first matched by XK() against the column aliases in g.
					if (ac.Xc())
					{
						foreach (ColumnInfo ap in g)
						{
							if (SqlNames.NamesEqual(ap.GetColumnAlias(), ((BoundaryEvaluator)ac).XK()))
							{
								ao = ap;
								break;
							}
						}
					}
					if (ao == null)
					{
						string aq = columnAliases.ContainsKey(ac) ? columnAliases.J(ac) : ac.tF();
						// The key is lowercase and qualified when d is true; for example column
						// "Price" on alias "o" becomes "price::o".
						string ar = (d ? (aq + "::" + ac.tm().GetAlias()) : aq);
						ar = ar.ToLower();
						if (e.ContainsKey(ar))
						{
							ItemList2<ColumnInfo> @as = e.J(ar);
							// More than one metadata entry under the same key means the name is
							// ambiguous, and the call throws instead of choosing one.
							if (@as.tG() > 1)
							{
								SelectBinder.ThrowAmbiguousColumn(@as.yG(0).GetColumnAlias(), (SqlTable)null);
							}
							ao = @as.yG(0);
						}
					}
					if (ao != null)
					{
						af = true;
						int at = m + ao.GetOrdinal();
						ac.XK(at, ToMetaColumnInfo(a, ao, l.GetAlias()));
					}
				}
				// An unbound spec is an error unless XW() holds; the message names the column with
				// its Xy() qualifier when one exists.
				if (!af && !((CompositeNode)ac).XW())
				{
					string au = k.Xy();
					au = (SqlNames.IsNullOrEmpty(au) ? k.Xs() : (au + "." + k.Xs()));
					throw new System.Exception("Column or function '" + au + "' is not recognized");
				}
			}
			return u;
		}

		/// <summary>
		/// With a false the metadata is returned as it is, and so is metadata for a table alias
		/// starting with the fixed "mq1234567890" prefix. Otherwise a MetaInfo copy is made with e
		/// as its table alias.
		/// </summary>
		private ColumnInfo ToMetaColumnInfo(bool a, ColumnInfo d, string e)
		{
			if (!a)
			{
				return d;
			}
			if (e != null && e.StartsWith("mq1234567890"))
			{
				return d;
			}
			string g = d.GetExtraInfo("InternalTableName");
			ItemList2<string> k = null;
			// A non-empty InternalTableName causes every extra-info entry to be copied as name,
			// value pairs, and then an InternalTableName pair with an empty value is appended
			// after them.
			if (g != null && g.Length > 0)
			{
				k = new ItemList2<string>();
				foreach (string t in d.ListExtraInfoNames())
				{
					k.Add(t);
					k.Add(d.GetExtraInfo(t));
				}
				k.Add("InternalTableName");
				k.Add("");
			}
			return new MetaInfo(d.GetOrdinal(), d.GetCatalogName(), d.GetSchemaName(), d.GetTableName(), e, d.GetColumnName(), d.GetColumnAlias(), d.GetDataType(), d.GetBinaryDataType(), d.GetColumnSize(), d.GetPrecision(), d.GetScale(), d.GetIsDbGenerated(), d.GetIsOwnedByDB(), d.GetIsHidden(), d.GetIsNullable(), d.GetIsReadonly(), d.GetIsKey(), d.GetIsAutoIncrement(), d.GetDescription(), d.GetReference(), k);
		}

		/// <summary>
		/// Maps each source table to its unique selected specs and appends the tables in order to
		/// d. A plain table takes every unique spec for its alias. A nested join takes the unique
		/// specs of all tables and moves each spec to the first source table whose alias passes
		/// StringSlicer.o with the spec's Xy(); a spec that matches no table is left out of the
		/// map.
		/// </summary>
		private KeyValueMap<SqlTable, ItemList2<BoundarySpec>> GroupColumnsByTable(SqlTable a, ItemList2<SqlTable> d)
		{
			KeyValueMap<SqlTable, ItemList2<BoundarySpec>> e = new KeyValueMap<SqlTable, ItemList2<BoundarySpec>>();
			if (!a.IsNestedJoinTable())
			{
				ItemList2<BoundarySpec> k = GetUniqueColumns(a.GetAlias());
				e.x(a, k);
				d.Add(a);
				return e;
			}
			ItemList2<BoundarySpec> g = GetUniqueColumns(null);
			using (ItemEnumerator<SqlTable> l = SelectBinder.GetSourceTables(a).i())
			{
				while (l.MoveNext())
				{
					SqlTable m = l.Current;
					string t = m.GetAlias();
					ItemList2<BoundarySpec> u = new ItemList2<BoundarySpec>();
					e.x(m, u);
					d.Add(m);
					int y = 0;
					// y advances only when nothing is removed, because RemoveAt shifts the next
					// spec into position y.
					while (y < g.tG())
					{
						BoundarySpec z = g.yG(y);
						if (StringSlicer.o(t, ((BoundaryEvaluator)z).Xy()))
						{
							g.RemoveAt(y);
							u.Add(z);
						}
						else
						{
							y++;
						}
					}
				}
			}
			return e;
		}

		public void SetEnabled(bool a)
		{
			enabled = a;
		}

		public bool GetEnabled()
		{
			return enabled;
		}

		/// <summary>
		/// Also resets nothing cached: rootNodes built from earlier sources stays in use.
		/// </summary>
		public void SetSources(GroupedDictionary<string, IRowCounter> a, bool d)
		{
			sources = a;
			splitSecondaryChain = d;
		}

		/// <summary>
		/// Expands each node in a against every table in g. When MapColumns returns specs, the node
		/// at t is removed, the specs are passed to l at consecutive positions from t, and t and
		/// visibleColumnCount both rise by one less than the number of specs. For example, a "*"
		/// giving 3 columns adds 2 to both, so the loop resumes after the inserted specs.
		/// </summary>
		private void ExpandNodes(ItemList2<BoundaryEvaluator> a, bool d, bool e, ItemList2<SqlTable> g, KeyValueMap<string, ItemList2<ColumnInfo>> k, ColumnInfo[] l, int m)
		{
			for (int t = 0; t < a.tG(); t++)
			{
				BoundaryEvaluator u = a.yG(t);
				using (ItemEnumerator<SqlTable> y = g.i())
				{
					while (y.MoveNext())
					{
						SqlTable z = y.Current;
						ItemList2<BoundarySpec> aa = MapColumns(d, e, k, l, u, z, m);
						if (aa != null && aa.tG() > 0)
						{
							a.RemoveAt(t);
							int ab = t;
							using (ItemEnumerator<BoundarySpec> ad = aa.i())
							{
								while (ad.MoveNext())
								{
									BoundarySpec ae = ad.Current;
									a.l(ab++, (BoundaryEvaluator)ae);
								}
							}
							int ac = -1 + aa.tG();
							t += ac;
							visibleColumnCount += ac;
						}
					}
				}
			}
			// The first node of each chain and every registered pivot node are bound too, so they
			// receive ordinals from the same tables; selectedExpressions is then rebuilt without
			// the hidden-column marking.
			using (ItemEnumerator<SqlTable> y2 = g.i())
			{
				while (y2.MoveNext())
				{
					SqlTable af = y2.Current;
					using (ItemEnumerator<BoundaryEvaluator> ag = primaryChain.i())
					{
						while (ag.MoveNext())
						{
							BoundaryEvaluator ah = ag.Current;
							MapColumns(d, e, k, l, ah, af, m);
							break;
						}
					}
					using (ItemEnumerator<BoundaryEvaluator> ai = secondaryChain.i())
					{
						while (ai.MoveNext())
						{
							BoundaryEvaluator aj = ai.Current;
							MapColumns(d, e, k, l, aj, af, m);
							break;
						}
					}
					foreach (object ao in pivots.Values)
					{
						using (ItemEnumerator<BoundColumn> al = ((ConditionBatch)ao).GetNodes().i())
						{
							while (al.MoveNext())
							{
								CompositeNode am = al.Current;
								MapColumns(d, e, k, l, (BoundaryEvaluator)am, af, m);
							}
						}
					}
				}
			}
			ResolveSelectedExpressions(false);
		}

		/// <summary>
		/// Calls Xd() on every root node and on every node of both chains; nodeGroups and the extra
		/// sources are not visited.
		/// </summary>
		public void ReleaseNodes()
		{
			if (rootNodes != null)
			{
				using (ItemEnumerator<BoundaryEvaluator> l = rootNodes.i())
				{
					while (l.MoveNext())
					{
						l.Current.Xd();
					}
				}
			}
			if (primaryChain != null)
			{
				using (ItemEnumerator<BoundaryEvaluator> l2 = primaryChain.i())
				{
					while (l2.MoveNext())
					{
						l2.Current.Xd();
					}
				}
			}
			if (secondaryChain != null)
			{
				using (ItemEnumerator<BoundaryEvaluator> l3 = secondaryChain.i())
				{
					while (l3.MoveNext())
					{
						l3.Current.Xd();
					}
				}
			}
		}

		/// <summary>
		/// Does nothing when the context has no alias map.
		/// </summary>
		private void LinkConditions(ItemList2<BoundaryEvaluator> a)
		{
			ConditionBatch d = context.GetAliasMap();
			if (d != null)
			{
				d.LinkAll(a);
			}
		}

		public void ExpandFromRoot(bool a, bool d, ItemList2<SqlTable> e, KeyValueMap<string, ItemList2<ColumnInfo>> g, ColumnInfo[] k, int l)
		{
			ExpandNodes(GetRootNodes(), a, d, e, g, k, l);
		}

		public IQueryContext GetQueryContext()
		{
			return context;
		}

		/// <summary>
		/// Gathers the BoundarySpec nodes of a subtree in post-order, children before their parent;
		/// nodes that are not specs still have their children searched.
		/// </summary>
		private ItemList2<BoundarySpec> CollectBoundSpecs(BoundaryEvaluator a)
		{
			ItemList2<BoundarySpec> d = new ItemList2<BoundarySpec>();
			ItemList2<CompositeNode> e = a.Z();
			if (e != null)
			{
				using (ItemEnumerator<CompositeNode> g = e.i())
				{
					while (g.MoveNext())
					{
						CompositeNode k = g.Current;
						d.Y(CollectBoundSpecs(k));
					}
				}
			}
			if (a is BoundarySpec)
			{
				d.Add((BoundarySpec)a);
			}
			return d;
		}

		/// <summary>
		/// Writes catalog, schema and name, each quoted, with a dot only between parts that are
		/// present, then " AS " and the alias when it is not empty, then the cross apply built by
		/// SqlBuilder.
		/// </summary>
		private TextBuffer AppendTableSource(TextBuffer a, SqlTable d)
		{
			bool e = false;
			if (d.GetCatalog() != null)
			{
				a = ColumnExpression.AppendQuoted(a, d.GetCatalog());
				e = true;
			}
			if (d.GetSchema() != null)
			{
				if (e)
				{
					a.Append(".");
				}
				a = ColumnExpression.AppendQuoted(a, d.GetSchema());
				e = true;
			}
			if (d.GetName() != null)
			{
				if (e)
				{
					a.Append(".");
				}
				a = ColumnExpression.AppendQuoted(a, d.GetName());
			}
			string g = d.GetAlias();
			if (!SqlNames.IsNullOrEmpty(g))
			{
				a.Append(" AS ");
				a = ColumnExpression.AppendQuoted(a, g);
			}
			SqlCrossApply k = d.GetCrossApply();
			if (k != null)
			{
				SqlBuilder l = EvdeFen.Sql.SqlBuilder.CreateBuilder();
				a.Append(l.BuildCrossApply(k));
			}
			return a;
		}

		/// <summary>
		/// Result of BuildSelectStatement: the parsed statements and a flag set from the compiled
		/// query's IsEmpty(), or false on the native-query path.
		/// </summary>
		private sealed class ParsedStatements : IPushedSelectStatements
		{
			private SqlParser[] parsers;
			private bool complete;

			public ParsedStatements(SqlParser[] a, bool d)
			{
				parsers = a;
				this.complete = d;
			}

			public SqlParser[] GetParsers()
			{
				return parsers;
			}

			public bool GetComplete()
			{
				return this.complete;
			}
		}

		/// <summary>
		/// Each SQL fragment from the compiled query is appended to the same prefix after a space
		/// and parsed on its own. Statements with a table have their aliases normalized, so
		/// columnAliases ends up reflecting the last such statement.
		/// </summary>
		private ParsedStatements BuildParsedStatements(TextBuffer a, ItemList2<SqlTable> d, string e, bool g, IConnectionHost k)
		{
			QueryPlanner.CompiledQuery l = planner.BuildCompiledQuery(GetRootNodes(), d, e, g);
			string[] m = l.GetSql();
			SqlParser[] t = new SqlParser[m.Length];
			int u = 0;
			foreach (string y in m)
			{
				TextBuffer aa = new TextBuffer(a.ToString());
				aa.Append(" ").Append(y);
				EvdeFen.Sql.SqlParser z = EvdeFen.Sql.SqlParser.Parse(aa.ToString());
				if (z.GetStatement().GetTable() != null)
				{
					this.NormalizeAliases(k, z);
				}
				t[u] = z;
				u++;
			}
			return new ParsedStatements(t, l.IsEmpty());
		}

		/// <summary>
		/// Normalizes the parsed statement and records, for each selected spec, the alias the
		/// normalized column received. The columns are cloned before and after normalization and
		/// compared by position, so the code relies on Normalize keeping the column count and
		/// order. A spec is updated only when its tF() equals the old alias and its table alias
		/// equals that column's table alias, with a missing table on the spec treated as an empty
		/// alias.
		/// </summary>
		private void NormalizeAliases(IConnectionHost a, SqlParser d)
		{
			// Cleared first so that renames from an earlier statement are not applied to this one.
			columnAliases.Clear();
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> e = (EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>)d.GetSelect().GetColumns().Clone();
			EvdeFen.Sql.SqlParser.Normalize(d, (IDataConnection)a, a.GetNormalization());
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> g = (EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>)d.GetSelect().GetColumns().Clone();
			for (int k = 0; k < e.Size(); k++)
			{
				EvdeFen.Sql.SqlColumn l = e.Get(k);
				EvdeFen.Sql.SqlColumn m = g.Get(k);
				if (!SqlNames.NamesEqual(l.GetAlias(), m.GetAlias()))
				{
					using (ItemEnumerator<BoundarySpec> t = selectedExpressions.i())
					{
						while (t.MoveNext())
						{
							BoundarySpec u = t.Current;
							if (SqlNames.NamesEqual(u.tF(), l.GetAlias()) && l.GetTable() != null)
							{
								if (SqlNames.NamesEqual(u.tm() == null ? "" : u.tm().GetAlias(), l.GetTable().GetAlias()))
								{
									columnAliases.x(u, m.GetAlias());
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Writes "SELECT", optional "DISTINCT", the column list per table and the FROM source. A
		/// table with no specs, or with a "*" spec, gets a wildcard; specs are then written unless
		/// a "*" already covers them, in which case only those with XW() or Xc() are added. The
		/// FROM clause is left out for a dummy table.
		/// </summary>
		private TextBuffer BuildSelectPrefix(SqlTable a, ItemList2<SqlTable> d, KeyValueMap<SqlTable, ItemList2<BoundarySpec>> e, bool g, IConnectionHost k)
		{
			TextBuffer l = new TextBuffer();
			l.Append("SELECT ");
			if (g)
			{
				l.Append("DISTINCT ");
			}
			// m stays true only when no table has any specs; it is cleared after the first table
			// written, so only that table can fall back to key columns.
			bool m = true;
			using (ItemEnumerator<SqlTable> u = d.i())
			{
				while (u.MoveNext())
				{
					SqlTable y = u.Current;
					if (e.J(y).tG() > 0)
					{
						m = false;
						break;
					}
				}
			}
			bool t = false;
			using (ItemEnumerator<SqlTable> u2 = d.i())
			{
				while (u2.MoveNext())
				{
					SqlTable z = u2.Current;
					ItemList2<BoundarySpec> aa = e.J(z);
					bool ab = aa.tG() == 0;
					bool ac = false;
					bool ad = false;
					using (ItemEnumerator<BoundarySpec> ae = aa.i())
					{
						while (ae.MoveNext())
						{
							BoundarySpec af = ae.Current;
							ad = ad || (SqlNames.NamesEqual(((BoundaryEvaluator)af).XK(), "*"));
							ac = ac || ((CompositeNode)af).XW() || af.Xc();
						}
					}
					if (this.GetQueryContext().GetJoinState().nn() && aa.tG() > 0)
					{
						ad = false;
					}
					if (ab | ad)
					{
						EvdeFen.Sql.SqlBuilder ag = EvdeFen.Sql.SqlBuilder.CreateBuilder();
						EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> ah = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
						if (aa.tG() > 0 | m)
						{
							// The wildcard is qualified with the table only when e.f() is greater
							// than 0.
							ah.Add(new EvdeFen.Sql.SqlWildcardColumn(e.f() > 0 ? z : null));
						}
						// When nothing is selected from a table that the planner cannot skip, its
						// key columns replace the wildcard so that the statement still returns
						// row-identifying data.
						if (m && aa.tG() == 0 && !CanSkipTable(a))
						{
							EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> ai = GetKeyColumns(k, z);
							if (ai != null)
							{
								ah.Clear();
								ah.AddAll(ai);
							}
						}
						if (ah.Size() > 0)
						{
							if (t)
							{
								l.Append(", ");
							}
							l.Append(ag.BuildColumns(ah));
							t = true;
						}
						m = false;
					}
					if (!ad | ac)
					{
						using (ItemEnumerator<BoundarySpec> ae = aa.i())
						{
							while (ae.MoveNext())
							{
								BoundarySpec aj = ae.Current;
								if (!ad || ((CompositeNode)aj).XW() || aj.Xc())
								{
									l = aj.ty(t ? l.Append(", ") : l);
									t = true;
								}
							}
						}
					}
					// A pivoted table adds one marker formula column that holds the value column,
					// the pivot column for UNPIVOT only, and the IN-list columns rebound to this
					// table.
					if (z.GetPivot() != null)
					{
						SqlPIVOT ak = z.GetPivot();
						EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> al = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression>();
						al.Add(ak.GetValueColumn());
						if (ak.GetType() == PIVOTType.UNPIVOT)
						{
							al.Add(ak.GetPivotColumn());
						}
						foreach (EvdeFen.Sql.SqlExpression an in ak.GetColumnList())
						{
							if (an is EvdeFen.Sql.SqlColumn)
							{
								al.Add(this.RebindColumn((EvdeFen.Sql.SqlColumn)an, z));
							}
						}
						string ao = ak.GetType() == PIVOTType.PIVOT ? "_@@@PIVOT@@@_" : "_@@@UNPIVOT@@@_";
						string ap = z.GetAlias();
						EvdeFen.Sql.SqlFormulaColumn aq = SqlNames.IsNullOrEmpty(ap) ? new EvdeFen.Sql.SqlFormulaColumn(ao, al) : new EvdeFen.Sql.SqlFormulaColumn(ao, ap, al);
						EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> ar = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
						ar.Add(aq);
						l.Append(", ").Append(EvdeFen.Sql.SqlBuilder.CreateBuilder().BuildColumns(ar));
					}
				}
			}
			if (!EvdeFen.Sql.SqlUtilities.IsDummyTable(a.GetName()))
			{
				l.Append(" FROM ");
				if (a.IsNestedJoinTable())
				{
					l.Append(EvdeFen.Sql.SqlBuilder.CreateBuilder().BuildTable(a.GetNestedJoin()));
				}
				else if (a.IsFunctionValueTable())
				{
					l.Append(EvdeFen.Sql.SqlBuilder.CreateBuilder().BuildTableValueFunction(a.GetTableValueFunction()));
				}
				else
				{
					l = this.AppendTableSource(l, a);
				}
			}
			return l;
		}

		/// <summary>
		/// Chooses columns that identify rows of a table: every column with GetIsKey(); if there
		/// are none, the first column whose "IsPseudoColumn" extra info is not "true"; if there is
		/// still none, the first column. Returns null when there is no metadata at all. A dummy
		/// table reads metadata from DummyResultSet rather than from the connection host.
		/// </summary>
		public static EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> GetKeyColumns(IConnectionHost a, SqlTable d)
		{
			EvdeFen.Sql.ColumnInfo[] e = EvdeFen.Sql.SqlUtilities.IsDummyTable(d.GetName()) ? DummyResultSet.CreateResultSet().GetMetadata() : a.GetColumns(d.GetCatalog(), d.GetSchema(), d.GetName());
			if (e.Length == 0)
			{
				return null;
			}
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> g = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
			foreach (EvdeFen.Sql.ColumnInfo m in e)
			{
				if (m.GetIsKey())
				{
					g.Add(new EvdeFen.Sql.SqlGeneralColumn(d, m.GetColumnName()));
				}
			}
			if (g.Size() == 0)
			{
				foreach (EvdeFen.Sql.ColumnInfo t in e)
				{
					if (!SqlNames.NamesEqual(t.GetExtraInfo("IsPseudoColumn"), "true"))
					{
						g.Add(new EvdeFen.Sql.SqlGeneralColumn(d, t.GetColumnName()));
						break;
					}
				}
			}
			if (g.Size() == 0)
			{
				g.Add(new EvdeFen.Sql.SqlGeneralColumn(d, e[0].GetColumnName()));
			}
			return g;
		}

		/// <summary>
		/// Lets the planner match the root nodes against one more table; this requires
		/// InitializeJoinPlanner to have run first.
		/// </summary>
		public void AddTable(SqlTable a)
		{
			ItemList2<SqlTable> d = new ItemList2<SqlTable>();
			d.Add(a);
			planner.CollectTableMatches(GetRootNodes(), d, false);
		}

		/// <summary>
		/// Runs the full split on the first call only; later calls return the cached list even if
		/// the sources have changed. Each row node is followed up its Xj() links to a top node. A
		/// top node with XG() goes to the primary chain, and when more than one qualifies the last
		/// one seen wins. A top node that passes the split test goes to the secondary chain. Every
		/// other top node becomes a root, once.
		/// </summary>
		public ItemList2<BoundaryEvaluator> GetRootNodes()
		{
			if (rootNodes != null)
			{
				return rootNodes;
			}
			BoundaryEvaluator a = null;
			BoundaryEvaluator d = null;
			System.Collections.Generic.HashSet<BoundaryEvaluator> e = null;
			System.Collections.Generic.HashSet<BoundaryEvaluator> g = new System.Collections.Generic.HashSet<BoundaryEvaluator>();
			foreach (IRowCounter ai in this.sources.Values)
			{
				using (ItemEnumerator<BoundarySpec> t = ai.GetRows().i())
				{
					while (t.MoveNext())
					{
						BoundaryEvaluator u = t.Current;
						while (u.Xj() != null)
						{
							// A node with XP() whose parent lacks XP() starts its own node group,
							// as does a top root node with XP().
							if (u.XP() && !u.Xj().XP())
							{
								if (e == null)
								{
									e = new System.Collections.Generic.HashSet<BoundaryEvaluator>();
								}
								e.Add(u);
							}
							u = u.Xj();
						}
						if (u.XG())
						{
							a = u;
						}
						else if (splitSecondaryChain && u.XF() && !u.Xm())
						{
							d = u;
						}
						else
						{
							if (u.XP())
							{
								if (e == null)
								{
									e = new System.Collections.Generic.HashSet<BoundaryEvaluator>();
								}
								e.Add(u);
							}
							if (!g.Contains(u))
							{
								g.Add(u);
							}
						}
					}
				}
			}
			// Each chain is the top node followed by its leaf nodes as found by CollectLeafNodes.
			if (a != null)
			{
				primaryChain = CollectLeafNodes(a.Z());
				primaryChain.Insert(0, a);
			}
			if (d != null)
			{
				secondaryChain = CollectLeafNodes(d.Z());
				secondaryChain.Insert(0, d);
			}
			if (e != null)
			{
				ItemList2<BoundaryEvaluator> y = new ItemList2<BoundaryEvaluator>();
				foreach (BoundaryEvaluator aa in e)
				{
					y.Add(aa);
				}
				BoundaryEvaluator[] ah = y.T(typeof(BoundaryEvaluator));
				System.Array.Sort(ah, new OrdinalComparer());
				foreach (BoundaryEvaluator ad in ah)
				{
					ItemList2<BoundaryEvaluator> ae = CollectLeafNodes(ad.Z());
					ae.Insert(0, ad);
					nodeGroups.Add(ae);
				}
			}
			ItemList2<BoundaryEvaluator> k = new ItemList2<BoundaryEvaluator>();
			foreach (BoundaryEvaluator af in g)
			{
				k.Add(af);
			}
			BoundaryEvaluator[] l = k.T(typeof(BoundaryEvaluator));
			System.Array.Sort(l, new OrdinalComparer());
			visibleColumnCount = 0;
			foreach (BoundaryEvaluator ag in l)
			{
				if (!ag.Xm() && !ag.XF() && !ag.XX())
				{
					visibleColumnCount++;
				}
			}
			k.Clear();
			k.Y(l);
			// rootNodes is assigned before ResolveSelectedExpressions runs, since that method
			// reads it.
			rootNodes = k;
			ResolveSelectedExpressions(true);
			LinkConditions(k);
			return k;
		}

		public int GetVisibleColumnCount()
		{
			return visibleColumnCount;
		}

		public int GetColumnOffset()
		{
			return columnOffset;
		}

		public void SetColumnOffset(int a)
		{
			columnOffset = a;
		}

		public int GetNestingLevel()
		{
			return nestingLevel;
		}

		public void SetNestingLevel(int a)
		{
			nestingLevel = a;
		}

		public ItemList2<BoundaryEvaluator> GetPrimaryChain()
		{
			return primaryChain;
		}

		public ItemList2<BoundaryEvaluator> GetSecondaryChain()
		{
			return secondaryChain;
		}

		public ItemList2<ItemList2<BoundaryEvaluator>> GetNodeGroups()
		{
			return nodeGroups;
		}

		public ItemList2<SqlTable> GetTableGroup(int a)
		{
			return tableGroups.J(a);
		}

		/// <summary>
		/// The field is created at construction, so the null check only matters if tableGroups has
		/// been set to null elsewhere.
		/// </summary>
		public void AddTableGroup(int a, ItemList2<SqlTable> d)
		{
			if (tableGroups == null)
			{
				tableGroups = new KeyValueMap<int, ItemList2<EvdeFen.Sql.SqlTable>>();
			}
			tableGroups.x(a, d);
		}

		/// <summary>
		/// Runs once: later calls are ignored even with other arguments. The planner receives the
		/// root nodes followed by the extra sources, and table group 0, which must already have
		/// been added through AddTableGroup.
		/// </summary>
		public void InitializeJoinPlanner(int a, int d)
		{
			if (planner == null)
			{
				planner = new QueryPlanner(a, d, context);
				ItemList2<BoundaryEvaluator> e;
				if (extraSources != null)
				{
					e = new ItemList2<BoundaryEvaluator>();
					using (ItemEnumerator<BoundaryEvaluator> g = GetRootNodes().i())
					{
						while (g.MoveNext())
						{
							BoundaryEvaluator k = g.Current;
							e.Add(k);
						}
					}
					using (ItemEnumerator<IJoinCondition> l = extraSources.i())
					{
						while (l.MoveNext())
						{
							BoundaryEvaluator m = l.Current;
							e.Add(m);
						}
					}
				}
				else
				{
					e = GetRootNodes();
				}
				planner.PlanJoins(e, tableGroups.J(0), (ColumnMetaCache)null);
			}
		}

		/// <summary>
		/// True when the planner reports the table as fully matched; BuildSelectPrefix then keeps a
		/// wildcard instead of fetching key columns.
		/// </summary>
		public bool CanSkipTable(SqlTable a)
		{
			return planner.IsFullyMatched(a);
		}

		public void SetTableAlias(SqlTable a, string d)
		{
			if (d != null)
			{
				tableAliases.x(a, d);
			}
		}

		/// <summary>
		/// Returns whether an alias was present, and removes it if it was.
		/// </summary>
		public bool RemoveTableAlias(SqlTable a)
		{
			if (!tableAliases.ContainsKey(a))
			{
				return false;
			}
			tableAliases.k(a);
			return true;
		}

		public PredicateMap GetJoinInfo(SqlTable a, int d)
		{
			return planner.GetTableFilter(a, d, null);
		}

		/// <summary>
		/// A native-query table under the join state's C() is sent as written: its table-valued
		/// function must have exactly one argument, and that argument must evaluate to a string.
		/// The text is wrapped as an unparsed pass-through statement. Any other table gets its
		/// columns grouped, a SELECT prefix built, and the planner's SQL parsed.
		/// </summary>
		public IPushedSelectStatements BuildSelectStatement(bool a, bool d, SqlTable e)
		{
			if (SelectBinder.IsNativeQueryTable(e) && GetQueryContext().GetJoinState().C())
			{
				EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> t = e.GetTableValueFunction().GetValues();
				if (t == null || t.Size() != 1)
				{
					throw new System.Exception("The native query cannot be spotted from the SELECT statement with table-valued function");
				}
				TextBuffer aa = new TextBuffer();
				EvdeFen.Sql.SqlValue u = t.Get(0).Evaluate();
				if (u == null || u.GetValueType() != SqlValueType.STRING)
				{
					throw new System.Exception("Cannot extract the native query");
				}
				aa.Append(u.GetValueAsString("Unknown native query"));
				string y = aa.ToString();
				SqlPassThroughStatement z = new SqlPassThroughStatement(new SqlTokenizer(y), (Dialect)null);
				SqlParser[] parsers = new SqlParser[1];
				parsers[0] = new SqlParser(y, z, StatementType.UNPARSED);
				return new ParsedStatements(parsers, false);
			}
			ItemList2<SqlTable> g = new ItemList2<SqlTable>();
			KeyValueMap<SqlTable, ItemList2<BoundarySpec>> k = GroupColumnsByTable(e, g);
			IConnectionHost l = GetQueryContext().GetConnectionHost();
			TextBuffer m = BuildSelectPrefix(e, g, k, a, l);
			return BuildParsedStatements(m, g, tableAliases.J(e), d, l);
		}

		/// <summary>
		/// Moves a column onto table d: a wildcard becomes a wildcard of d, and a general column
		/// keeps its name, alias and value expression. Other column kinds are returned unchanged.
		/// </summary>
		private SqlExpression RebindColumn(SqlColumn a, SqlTable d)
		{
			if (a is SqlGeneralColumn)
			{
				if (a is EvdeFen.Sql.SqlWildcardColumn)
				{
					a = new EvdeFen.Sql.SqlWildcardColumn(d);
				}
				else
				{
					a = new SqlGeneralColumn(d, a.GetColumnName(), a.GetAlias(), a.GetValueExpr(), a.HasAlias());
				}
			}
			return a;
		}

		/// <summary>
		/// Returns the selected specs for table alias a, or for all tables except AliasedColumn
		/// when a is null, with one spec per key. The key is tF() in upper case, with "-&gt;" and
		/// the table alias appended when a is null, and then "-&gt;" and XK() for Xc() specs. For
		/// example, Price on alias o with XK() p gives "PRICE-&gt;O-&gt;P". The first spec with a
		/// given key wins.
		/// </summary>
		public ItemList2<BoundarySpec> GetUniqueColumns(string a)
		{
			// Called for its side effect, which fills selectedExpressions when that has not
			// happened yet.
			GetRootNodes();
			System.Collections.Generic.HashSet<string> d = new System.Collections.Generic.HashSet<string>();
			ItemList2<BoundarySpec> e = new ItemList2<BoundarySpec>();
			using (ItemEnumerator<BoundarySpec> g = selectedExpressions.i())
			{
				while (g.MoveNext())
				{
					BoundarySpec k = g.Current;
					AssertHelper.Assert(k.tm() != null);
					if ((a == null && !(k is AliasedColumn)) || SqlNames.NamesEqual(k.tm().GetAlias(), a))
					{
						// XW() specs with XX() but not XG() are skipped; any other XW() spec
						// showing XI(), XN(), XF(), Xm() or XG() makes the query fail, since there
						// is no value to return for it.
						if (((CompositeNode)k).XW())
						{
							if (k.XX() && !k.XG())
							{
								continue;
							}
							if (k.XI() || k.XN() || k.XF() || k.Xm() || k.XG())
							{
								throw new System.Exception("Query cannot be executed since there are no results for server function or pseudo-column value: " + k.Xs());
							}
						}
						string l = k.tF();
						if (l != null)
						{
							string m = k.tm().GetAlias();
							if (a == null && m != null)
							{
								l += "->" + m;
							}
							l = l.ToUpper();
						}
						if (k.Xc())
						{
							string t = ((BoundaryEvaluator)k).XK();
							if (t != null)
							{
								t = t.ToUpper();
								if (l != null)
								{
									l += "->" + t;
								}
								else
								{
									l = t;
								}
							}
						}
						if (!d.Contains(l))
						{
							d.Add(l);
							e.Add(k);
						}
					}
				}
			}
			return e;
		}

		/// <summary>
		/// Returns null unless d has a pivot and a is a SqlSelectStatement. The statement keeps its
		/// ordinary columns and names from e that are not pivot inputs, which are moved to the
		/// front, and is then set over a new source. For PIVOT that source is two nested grouping
		/// selects; for UNPIVOT it is d without its pivot. The result is wrapped in a
		/// TrackedSelectStatement.
		/// </summary>
		public SqlQueryStatement RewritePivot(SqlQueryStatement a, SqlTable d, string[] e)
		{
			if (d.GetPivot() == null || a == null)
			{
				return null;
			}
			if (!(a is SqlSelectStatement))
			{
				return null;
			}
			SqlPIVOT g = d.GetPivot();
			string k = SqlNames.IsNullOrEmpty(d.GetAlias()) ? "" : d.GetAlias();
			if (g.GetType() == PIVOTType.PIVOT)
			{
				if (!(g.GetValueColumn() is SqlFormulaColumn) || !SelectBinder.IsAggregateFunction(g.GetValueColumn().GetColumnName()))
				{
					throw new System.Exception("Wrong pivot column specified.");
				}
			}
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> l = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
			if (e != null)
			{
				// Names in e that belong to the pivot's inputs are excluded: the UNPIVOT column
				// list, or the columns inside the PIVOT aggregate, and for PIVOT also the pivot
				// column itself.
				EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> y = g.GetType() == PIVOTType.UNPIVOT ? ExtractColumns(g.GetColumnList()) : CollectAggregateColumns(g.GetValueColumn(), null);
				foreach (string ab in e)
				{
					if (g.GetType() != PIVOTType.PIVOT || !SqlNames.NamesEqual(ab, g.GetPivotColumn().GetColumnName()))
					{
						bool ac = false;
						foreach (EvdeFen.Sql.SqlColumn ae in y)
						{
							if (SqlNames.NamesEqual(ab, ae.GetColumnName()))
							{
								ac = true;
								break;
							}
						}
						if (!ac)
						{
							EvdeFen.Sql.SqlTable af = new EvdeFen.Sql.SqlTable(k);
							l.Add(new EvdeFen.Sql.SqlGeneralColumn(af, ab, ab));
						}
					}
				}
			}
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> m = g.GetType() == PIVOTType.PIVOT ? ExtractColumns(g.GetColumnList()) : null;
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> t = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> ao = a.GetColumns();
			for (int aj = 0; aj < ao.Size(); aj++)
			{
				EvdeFen.Sql.SqlColumn ag = ao.Get(aj);
				// Wildcards are dropped. For PIVOT, IN-list columns and the explicit columns
				// already in l are dropped too; for UNPIVOT, the pivot and value columns are
				// dropped.
				if (!((object)ag is EvdeFen.Sql.SqlWildcardColumn) && !SqlNames.NamesEqual(ag.GetColumnName(), "*"))
				{
					if (m != null)
					{
						bool ah = false;
						foreach (EvdeFen.Sql.SqlColumn aj2 in m)
						{
							if (SameColumnName(ag, aj2))
							{
								ah = true;
								break;
							}
						}
						foreach (EvdeFen.Sql.SqlColumn ak in l)
						{
							if (SameColumnName(ag, ak))
							{
								ah = true;
								break;
							}
						}
						if (!ah)
						{
							t.Add(ag);
						}
					}
					else if (!SameColumnName(ag, g.GetPivotColumn()) && !SameColumnName(ag, g.GetValueColumn()))
					{
						t.Add(ag);
					}
				}
			}
			// Iterating backwards and inserting at 0 puts l's columns at the front of t in their
			// original order.
			for (int al = l.Size() - 1; al >= 0; al--)
			{
				t.Add(0, l.Get(al));
			}
			(a as SqlSelectStatement).SetColumns(t);
			// The copy of d keeps every part except the pivot, so the new source is no longer
			// pivoted.
			SqlTable u = new SqlTable(d.GetCatalog(), d.GetSchema(), d.GetName(), k, d.GetJoin(), d.GetNestedJoin(), d.GetQuery(), d.GetTableValueFunction(), d.GetCrossApply(), (SqlPIVOT)null);
			if (g.GetType() == PIVOTType.PIVOT)
			{
				EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> am = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
				EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> an = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression>();
				// Every column of t except the last forms the inner grouping; for example, with t
				// = [a, b, f], am becomes [a, b, pivot, value] and the GROUP BY list becomes [b,
				// a, pivot].
				for (int ai = t.Size() - 2; ai >= 0; ai--)
				{
					EvdeFen.Sql.SqlColumn aj = t.Get(ai);
					am.Add(0, aj);
					an.Add(aj);
				}
				an.Add(g.GetPivotColumn());
				am.Add(g.GetPivotColumn());
				am.Add(g.GetValueColumn());
				SqlSelectStatement ax = new SqlSelectStatement((a as SqlSelectStatement).GetDialectProcessor());
				ax.SetColumns(am);
				ax.SetTable(u);
				ax.SetGroupByClause(an, false);
				u = new SqlTable(ax, k);
				EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> ao2 = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
				EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> ay = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression>();
				// The outer select groups by clones of the same leading columns and adds one
				// aggregation formula over a RowValue.TypeTag formula of the pivot column and the
				// value alias.
				for (int az = 0; az < t.Size() - 1; az++)
				{
					EvdeFen.Sql.SqlColumn aj = (EvdeFen.Sql.SqlColumn)t.Get(az).Clone();
					ao2.Add(aj);
					ay.Add(aj);
				}
				string bi = "_@@@PIVOT_AGGREGATION@@@_";
				string aq;
				// A value column whose name equals FunctionNames.n gets the count variant of the
				// aggregation alias.
				if (SqlNames.NamesEqual(g.GetValueColumn().GetColumnName(), FunctionNames.n))
				{
					aq = "_@@@PIVOT_COUNT_AGGREGATION@@@_";
				}
				else
				{
					aq = "_@@@PIVOT_AGGREGATION@@@_";
				}
				EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> @as = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression>();
				string ap = g.GetValueColumn().GetAlias();
				@as.Add(g.GetPivotColumn());
				@as.Add(new SqlGeneralColumn(ap));
				EvdeFen.Sql.SqlFormulaColumn at = new EvdeFen.Sql.SqlFormulaColumn(RowValue.TypeTag, @as);
				EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> au = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression>();
				au.Add(at);
				EvdeFen.Sql.SqlFormulaColumn av = new EvdeFen.Sql.SqlFormulaColumn(bi, aq, au);
				ao2.Add(av);
				SqlSelectStatement bk = new SqlSelectStatement((a as SqlSelectStatement).GetDialectProcessor());
				bk.SetColumns(ao2);
				bk.SetTable(u);
				bk.SetGroupByClause(ay, false);
				u = new SqlTable(new TrackedSelectStatement(bk, false, TrackedSelectStatement.SubqueryMode.B), k);
				(t.Get(t.Size() - 1) as SqlFormulaColumn).GetParameters().Set(0, new SqlGeneralColumn(aq));
			}
			// For PIVOT, the last column of t is taken to be a formula column, and its first
			// parameter was pointed at the aggregation alias aq just before this.
			a.SetTable(u);
			return new TrackedSelectStatement(a as SqlSelectStatement, false, TrackedSelectStatement.SubqueryMode.B);
		}

		/// <summary>
		/// Keeps only the entries that are SqlColumn instances, in order; other expressions in the
		/// list are ignored.
		/// </summary>
		private EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> ExtractColumns(EvdeFen.Sql.SqlExpression[] a)
		{
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> d = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
			foreach (EvdeFen.Sql.SqlExpression k in a)
			{
				if (k is EvdeFen.Sql.SqlColumn)
				{
					d.Add((EvdeFen.Sql.SqlColumn)k);
				}
			}
			return d;
		}

		/// <summary>
		/// Gathers the general columns in an aggregate's parameters, descending into nested formula
		/// parameters with the same check. Any formula on that path that is not an aggregate
		/// throws, so a pivot such as SUM(ROUND(x)) fails at ROUND.
		/// </summary>
		private EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> CollectAggregateColumns(SqlColumn a, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> d)
		{
			string e = a.GetColumnName();
			if (!((object)a is SqlFormulaColumn) || !SelectBinder.IsAggregateFunction(e))
			{
				throw new System.Exception("Incorrect column " + e + ". Aggregate function expected.");
			}
			if (d == null)
			{
				d = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
			}
			foreach (EvdeFen.Sql.SqlExpression k in ((SqlFormulaColumn)(object)a).GetParameters())
			{
				if (k is SqlGeneralColumn)
				{
					d.Add((SqlGeneralColumn)k);
				}
				else if (k is SqlFormulaColumn)
				{
					d = CollectAggregateColumns((SqlFormulaColumn)k, d);
				}
			}
			return d;
		}

		/// <summary>
		/// Compares column names only; table and alias are ignored.
		/// </summary>
		private bool SameColumnName(SqlColumn a, SqlColumn d)
		{
			return SqlNames.NamesEqual(a.GetColumnName(), d.GetColumnName());
		}

		public void SetSelectColumns(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> a)
		{
			selectColumns = a;
		}

		public void SetExtraSources(ItemList2<IJoinCondition> a)
		{
			extraSources = a;
		}

		public void RegisterPivot(SqlQueryStatement a, ConditionBatch d)
		{
			pivots.x(a, d);
		}

		public ConditionBatch GetPivot(SqlQueryStatement a)
		{
			return pivots.J(a);
		}

		/// <summary>
		/// Orders nodes by ascending XH(), the order GetRootNodes uses for roots and node groups.
		/// </summary>
		public sealed class OrdinalComparer : System.Collections.Generic.IComparer<BoundaryEvaluator>
		{
			public int Compare(BoundaryEvaluator a, BoundaryEvaluator d)
			{
				return a.XH() - d.XH();
			}
		}
	}
}
