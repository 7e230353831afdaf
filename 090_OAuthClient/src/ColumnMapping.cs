/*
 * Pairs source-row columns with target table columns for an INSERT, UPSERT, UPDATE or DELETE
 * parsed by SqlParser. The parser-based constructor takes the source columns from the statement's
 * embedded SELECT, plus its target columns and table, then hands them to the main constructor. The
 * main constructor fills the per-position arrays and ends by choosing key columns. Subclasses can
 * hook in after the arrays are allocated (OnInitialize), after each column is bound
 * (OnColumnBound), and when deciding what counts as a key (IsKeyColumn).
 */
using System;
using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient
{
    internal class ColumnMapping
	{
		public string[] ColumnNames;
		public int[] KeyIndexes;
		public readonly string[] SourceColumnNames;
		public readonly ColumnInfo[] Columns;
		public readonly string[] LowerColumnNames;
		public readonly int[] Ordinals;

		/// <summary>
		/// Makes one SqlGeneralColumn for each column info entry, in order, all bound to the given
		/// table.
		/// </summary>
		private static SqlCollection<SqlColumn> BuildColumns(SqlTable table, ColumnInfoCollection columnInfos) {
			SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
			for (int i = 0; i < columnInfos.D(); i++) {
				columns.Add(new SqlGeneralColumn(table, columnInfos.GetColumnNameAt(i)));
			}
			return columns;
		}

		public ColumnMapping(RowSource source, SqlParser parser, ColumnInfoCollection columnInfos, IDataConnection connection) : this(source, parser, connection, columnInfos, false) {
		}

		public ColumnMapping(RowSource source, SqlParser parser, IDataConnection connection, ColumnInfoCollection columnInfos, bool lookupByIndex) : this(source, GetSourceColumns(parser), GetTargetColumns(parser), GetTargetTable(parser), columnInfos, connection, lookupByIndex) {
		}

		/// <summary>
		/// Column infos are loaded from the connection when a table is known and none are given. An
		/// empty target list is replaced by every column of the table. The loop runs over the
		/// source columns and uses the same index for the targets, so source i pairs with target i.
		/// </summary>
		public ColumnMapping(RowSource source, SqlCollection<SqlColumn> sourceColumns, SqlCollection<SqlColumn> targetColumns, SqlTable table, ColumnInfoCollection columnInfos, IDataConnection connection, bool lookupByIndex) {
			if (table != null && columnInfos == null) {
				columnInfos = ProviderUtilities.BuildColumnSet(connection, table.GetCatalog(), table.GetSchema(), table.GetName());
			}
			if (targetColumns.Size() == 0 && columnInfos != null) {
				targetColumns = BuildColumns(table, columnInfos);
			}
			SourceColumnNames = new string[sourceColumns.Size()];
			Columns = new ColumnInfo[targetColumns.Size()];
			LowerColumnNames = new string[targetColumns.Size()];
			Ordinals = new int[targetColumns.Size()];
			OnInitialize();
			for (int i = 0; i < sourceColumns.Size(); i++) {
				SourceColumnNames[i] = sourceColumns.Get(i).GetColumnName();
				// The source ordinal is looked up by the lower-cased source name.
				Ordinals[i] = source.GetOrdinal(SourceColumnNames[i].ToLower());
				LowerColumnNames[i] = targetColumns.Get(i).GetColumnName().ToLower();
				if (columnInfos != null) {
					// With lookupByIndex, a target name not found among the column infos leaves a
					// null entry in Columns.
					if (lookupByIndex) {
						int index = columnInfos.IndexOfColumn(targetColumns.Get(i).GetColumnName(), null);
						Columns[i] = index == -1 ? null : columnInfos.GetColumnAt(index);
					}
					else if (((IConnection)connection).bJ(DbOptions.FlexibleSchema, false)) {
						if (((IndexedList<ColumnInfo>)columnInfos).x(targetColumns.Get(i).GetColumnName())) {
							Columns[i] = columnInfos.GetColumnByName(targetColumns.Get(i).GetColumnName());
						}
						else {
							Columns[i] = new ColumnInfo(targetColumns.Get(i).GetColumnName(), targetColumns.Get(i).GetAlias());
						}
					}
					else {
						Columns[i] = columnInfos.GetColumnByName(targetColumns.Get(i).GetColumnName());
					}
				}
				OnColumnBound(i);
			}
			// Runs last so that every Columns entry is set before key positions are chosen.
			ApplyKeyColumns(source);
		}

		public virtual void OnInitialize() {
		}

		public virtual void OnColumnBound(int index) {
		}

		/// <summary>
		/// Each index must be a valid position in Columns with a non-null entry. ColumnNames then
		/// holds those columns' names in the same order.
		/// </summary>
		public void SetColumnIndexes(int[] indexes) {
			KeyIndexes = indexes;
			ColumnNames = new string[KeyIndexes.Length];
			for (int i = 0; i < KeyIndexes.Length; i++) {
				ColumnNames[i] = Columns[KeyIndexes[i]].GetColumnName();
			}
		}

		/// <summary>
		/// Key names from the source are turned into source ordinals and used as positions in
		/// Columns. A source with no key names, such as ResultSetRowSource, falls back to the key
		/// flags on the column infos.
		/// </summary>
		protected internal virtual void ApplyKeyColumns(RowSource source) {
			if (Columns == null) {
				return;
			}
			string[] keyNames = source.GetKeyColumnNames();
			if (keyNames == null) {
				SetColumnIndexes(FindKeyIndexes());
				return;
			}
			KeyIndexes = new int[keyNames.Length];
			for (int i = 0; i < keyNames.Length; i++) {
				KeyIndexes[i] = source.GetOrdinal(keyNames[i]);
			}
			SetColumnIndexes(KeyIndexes);
		}

		/// <summary>
		/// Collects, in ascending order, the positions whose column is set and passes IsKeyColumn.
		/// For example, [Id (key), Name, null] gives [0].
		/// </summary>
		private int[] FindKeyIndexes() {
			ItemList<int> keys = new ItemList<int>();
			int[] result;
			for (int i = 0; i < Columns.Length; i++) {
				if (Columns[i] != null && IsKeyColumn(Columns[i])) {
					keys.Add(i);
				}
			}
			result = new int[keys.yC()];
			for (int i = 0; i < keys.yC(); i++) {
				result[i] = keys.bf(i);
			}
			return result;
		}

		protected internal virtual bool IsKeyColumn(ColumnInfo column) {
			return column.GetIsKey();
		}

		/// <summary>
		/// Takes the select list of the statement's embedded SELECT. Statement types other than the
		/// four listed give null.
		/// </summary>
		private static SqlCollection<SqlColumn> GetSourceColumns(SqlParser parser) {
			SqlCollection<SqlColumn> columns = null;
			if (parser.GetStatementType() == StatementType.INSERT) {
				columns = parser.GetInsert().GetSelect().GetColumns();
			}
			else if (parser.GetStatementType() == StatementType.UPSERT) {
				columns = parser.GetUpsert().GetSelect().GetColumns();
			}
			else if (parser.GetStatementType() == StatementType.UPDATE) {
				columns = parser.GetUpdate().GetSelect().GetColumns();
			}
			else if (parser.GetStatementType() == StatementType.DELETE) {
				columns = parser.GetDelete().GetSelect().GetColumns();
			}
			return columns;
		}

		/// <summary>
		/// For DELETE, the target columns are the same select list as the source columns, so each
		/// column maps to itself.
		/// </summary>
		private static SqlCollection<SqlColumn> GetTargetColumns(SqlParser parser) {
			SqlCollection<SqlColumn> columns = null;
			if (parser.GetStatementType() == StatementType.INSERT) {
				columns = parser.GetInsert().GetColumns();
			}
			else if (parser.GetStatementType() == StatementType.UPSERT) {
				columns = parser.GetUpsert().GetColumns();
			}
			else if (parser.GetStatementType() == StatementType.UPDATE) {
				columns = parser.GetUpdate().GetColumns();
			}
			else if (parser.GetStatementType() == StatementType.DELETE) {
				columns = parser.GetDelete().GetSelect().GetColumns();
			}
			return columns;
		}

		private static SqlTable GetTargetTable(SqlParser parser) {
			SqlTable table = null;
			if (parser.GetStatementType() == StatementType.INSERT) {
				table = parser.GetInsert().GetTable();
			}
			else if (parser.GetStatementType() == StatementType.UPSERT) {
				table = parser.GetUpsert().GetTable();
			}
			else if (parser.GetStatementType() == StatementType.UPDATE) {
				table = parser.GetUpdate().GetTable();
			}
			else if (parser.GetStatementType() == StatementType.DELETE) {
				table = parser.GetDelete().GetTable();
			}
			return table;
		}
	}
}
