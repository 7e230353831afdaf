/*
 * Replaces * and table.* items in a SELECT list with explicit columns, after SubQueryTraverser has
 * handled subqueries. An unqualified star is expanded once for each table that
 * SqlUtilities.GetTables returns with the shared NestedTableMatcher. A qualified star is expanded
 * only for its own table. A star over a nested query with an explicit select list becomes one
 * column per inner alias. A star over a source table uses metadata columns only when useMetadata
 * is set and metadata is given. In any other case the star is kept.
 */
using EvdeFen.Sql;
using System;
using System.Collections.Generic;

namespace ODataProvider {
	internal sealed class WildcardExpander : SqlRewriterBase {
		/// <summary>
		/// The matcher is static and built with false, so aliased nested joins are never unwound
		/// when tables are collected here.
		/// </summary>
		private static ITableMatch tableMatch = new NestedTableMatcher(false);
		private readonly bool useMetadata;

		public WildcardExpander(SqlRewriterBase parent, IList<Exception> errors) : this(parent, errors, false) {
		}

		public WildcardExpander(SqlRewriterBase parent, IList<Exception> errors, bool useMetadata) : base(parent, errors) {
			this.useMetadata = useMetadata;
		}

		private void ExpandWildcard(SqlWildcardColumn star, SqlCollection<SqlColumn> columns, 
			EvdeFen.Sql.IDataMetadata metadata, SqlCollection<SqlTable> tables) {
			// A star without a table adds nothing here; NormalizeStatement handles unqualified
			// stars itself.
			if (star.GetTable() != null) {
				if (star.GetTable().IsNestedQueryTable() && !star.GetTable().GetQuery().IsAsteriskQuery()) {
					SqlCollection<SqlColumn> columns2 = star.GetTable().GetQuery().GetColumns();
					SqlCollection<SqlColumn> dups = new SqlCollection<SqlColumn>();
					SqlUtilities.FetchElement(
						columns2, dups, new DistinctAliasComparer<SqlColumn> ());
					
					if (dups.Size() > 0) {
						throw ErrorFactory3.A("Column Ambiguous Exception", "Column '{0}' is ambiguous.", 
							new object[] {dups.Get(0).GetAlias()});
					}

					// For example, x.* over (SELECT a AS p, b AS q FROM t) x adds x.p and x.q in
					// inner order.
					for (int i = 0; i < columns2.Size(); i++) {
						SqlColumn sqlColumn = columns2.Get(i);
						columns.Add(new SqlGeneralColumn(star.GetTable(), sqlColumn.GetAlias()));
					}
				} else if (star.GetTable().IsSourceTable() && metadata != null && useMetadata) {
					SqlTable sqlTable = star.GetTable();

					// The star's table is swapped for the collected table with the same alias, so
					// the metadata lookup uses that table's catalog, schema and name. With no list
					// or no match, the star's own table is used.
					for (int i = 0; tables != null && i < tables.Size(); i++) {
						SqlTable item = tables.Get(i);

						if (StringUtil.TL(sqlTable.GetAlias(), item.GetAlias())) {
							sqlTable = item;
							break;
						}
					}

					ColumnInfo[] columnMetadata = metadata.GetColumnMetadata(
						sqlTable.GetCatalog(), sqlTable.GetSchema(), sqlTable.GetName());
					for (int i = 0; i < columnMetadata.Length; i++) {
						if (!StringUtil.Tx(
							columnMetadata[i].GetExtraInfo("IsPseudoColumn"), false)) {
							columns.Add(new SqlGeneralColumn(star.GetTable(), columnMetadata[i].GetColumnName()));
						}
					}
				} else {
					columns.Add(star);
				}
			}
		}

		public override void Rewrite(EvdeFen.Sql.SqlStatement s, EvdeFen.Sql.IDataMetadata m) { NormalizeStatement(s, m); }
public override void NormalizeStatement(SqlStatement sql, EvdeFen.Sql.IDataMetadata metadata) {
			if (sql is SqlSelectUnionStatement) {
				NormalizeStatement(
					((SqlSelectUnionStatement)sql).GetLeft(), metadata);
				NormalizeStatement(((SqlSelectUnionStatement)sql).GetRight(), metadata);
			} else {
				sql.Accept(new SubQueryTraverser(this, jiw, metadata));
				SqlSelectStatement selectStatement = (SqlSelectStatement)sql;

				// Statements whose table has a pivot are left as they are.
				if (sql.GetTable() == null || sql.GetTable().GetPivot() == null) {
					if (selectStatement.IsAsteriskQuery()) {
						SqlCollection<SqlTable> sqlCollection = null;

						// With metadata in use, tables are collected up front so qualified stars
						// can resolve their aliases. Otherwise collection waits for the first
						// unqualified star.
						if (useMetadata) {
							sqlCollection = SqlUtilities.GetTables(sql, tableMatch);
						}

						SqlCollection<SqlColumn> columns = sql.GetColumns();
						int size = columns.Size();
						SqlCollection<SqlColumn> columns2 = new SqlCollection<SqlColumn>();
						int i = 0;

						while (i < size) {
							SqlColumn sqlColumn = columns.Get(i);

							if (sqlColumn is SqlWildcardColumn) {
								if (sqlColumn.GetTable() == null) {
									if (sqlCollection == null) {
										sqlCollection = SqlUtilities.GetTables(sql, tableMatch);
									}

									// With no tables, the unqualified star is kept unexpanded.
									if (sqlCollection.Size() == 0) {
										columns2.Add(sqlColumn);
									}

									for (int j = 0; j < sqlCollection.Size(); j++) {
										SqlTable sqlTable = sqlCollection.Get(j);
										ExpandWildcard(
											new SqlWildcardColumn(sqlTable), columns2, metadata, null);
									}

									i++;
								} else {
									ExpandWildcard(
										(SqlWildcardColumn) sqlColumn, columns2, 
											metadata, sqlCollection);
									i++;
								}
							} else {
								i++;
								columns2.Add(sqlColumn);
							}
						}

						selectStatement.SetColumns(columns2);
					}
				}
			}
		}

		/// <summary>
		/// Stateful comparer. CompareTo returns 0 for an alias this instance has already seen, and
		/// -1 for a first sighting, a null column or a null alias. Since it keeps state, a new one
		/// is made for each expansion.
		/// </summary>
		internal sealed class DistinctAliasComparer<TColumn> : ISqlElementComparable<TColumn> where TColumn : SqlColumn
		{
			private KeyValueMap<string, string> seenAliases = new KeyValueMap<string, string>();

			public int CompareTo(TColumn column) {
				if (column == null) {
					return -1;
				}

				if (column.GetAlias() == null) {
					return -1;
				}

				if (seenAliases.ContainsKey(column.GetAlias())) {
					return 0;
				}

				seenAliases.N(column.GetAlias(), column.GetAlias());
				return -1;
			}
		}
	}
}
