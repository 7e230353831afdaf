/*
 * Manages bulk-row tables for a provider connection: it creates, drops and checks tables, and it
 * inserts, clears, updates and reads their rows. Table operations first pass the table through
 * ResolveTable, which strips a TEMP or CACHE suffix and picks the data access to use. When that
 * access is a PseudoTableMetadataAccess, rows live in a ColumnMap reached through RouteTable and
 * are changed in memory. Otherwise SQL text is built, parsed with SqlParser and run on the access,
 * and the result set and statement are closed in finally blocks. The results table LastResultInfo
 * gets five fixed status columns followed by optional extras from the connection.
 */
using System;
using System.Collections;
using System.Text;

using EvdeFen.Sql;

namespace DataAccess {
	internal class BulkRowsTable {
		/// <summary>
		/// Shared by every instance. CreateResultsTable passes this table to CreateTable, and
		/// CreateResultsTableWith passes only its name, so both reach the same table.
		/// </summary>
		public static SqlTable ResultsTable = new SqlTable("LastResultInfo");
		/// <summary>
		/// Filled on the first GetResultColumns call and reused after that; because it is public, a
		/// list assigned from outside is returned as it stands.
		/// </summary>
		public ItemList2<EvdeFen.Sql.ColumnInfo> ResultColumns;
		private ProviderConnection connection;

		public BulkRowsTable(ProviderConnection providerConnection) {
			this.connection = providerConnection;
		}

		/// <summary>
		/// Builds the list once: ordinals 0 to 4 hold the fixed status columns, then extras follow.
		/// Extras come from the connection's bulk-info column source when there is one, and only
		/// otherwise from the ExternalBulkInfoColumns option. A source whose GetColumns returns
		/// null adds nothing, and the option is then not consulted.
		/// </summary>
		public ItemList2<EvdeFen.Sql.ColumnInfo> GetResultColumns() {
			if (this.ResultColumns == null) {
				this.ResultColumns = new ItemList2<EvdeFen.Sql.ColumnInfo>();
				this.ResultColumns.Add(new EvdeFen.Sql.ColumnInfo(0, null, null, "LastResultInfo", "Success", 3, 1, 1, 0, false, false, false, true, false, false, false, null, null, null));
				this.ResultColumns.Add(new EvdeFen.Sql.ColumnInfo(1, null, null, "LastResultInfo", "ErrorStatusCode", 16, 10, 10, 0, false, false, false, true, false, false, false, null, null, null));
				this.ResultColumns.Add(new EvdeFen.Sql.ColumnInfo(2, null, null, "LastResultInfo", "ErrorMessage", 16, 2000, 2000, 0, false, false, false, true, false, false, false, null, null, null));
				this.ResultColumns.Add(new EvdeFen.Sql.ColumnInfo(3, null, null, "LastResultInfo", "ErrorDescription", 16, 2000, 2000, 0, false, false, false, true, false, false, false, null, null, null));
				this.ResultColumns.Add(new EvdeFen.Sql.ColumnInfo(4, null, null, "LastResultInfo", "AffectedRows", 11, 10, 11, 0, false, false, false, true, false, false, false, null, null, null));
				IColumnSource columnSource = this.connection.GetBulkInfoColumns();
				if (columnSource != null) {
					EvdeFen.Sql.ColumnInfo[] sourceColumns = columnSource.GetColumns();
					if (sourceColumns != null) {
						for (int i = 0; i < sourceColumns.Length; i++) {
							this.ResultColumns.Add(sourceColumns[i]);
						}
					}
				} else {
					Object obj = this.connection.GetOption(EvdeFen.Sql.DbOptions.ExternalBulkInfoColumns);
					// The option may hold a ColumnInfo array, which is added as given, or a string
					// array; a value of any other type adds no extra columns.
					if (obj is EvdeFen.Sql.ColumnInfo[]) {
						EvdeFen.Sql.ColumnInfo[] externalColumns = (EvdeFen.Sql.ColumnInfo[])((Object)obj);
						for (int i = 0; i < externalColumns.Length; i++) {
							this.ResultColumns.Add(externalColumns[i]);
						}
					} else if (obj is String[]) {
						String[] strs = (String[])((Object)obj);
						for (int i = 0; i < strs.Length; i++) {
							// Each plain name gets the same fixed type and size arguments, so a
							// string array only chooses the column names.
							this.ResultColumns.Add(new EvdeFen.Sql.ColumnInfo(strs[i], 16, 255));
						}
					}
				}
			}
			return this.ResultColumns;
		}

		/// <summary>
		/// Goes through ResolveTable, so a name ending in #CACHE returns a newly created session
		/// rather than the shared one.
		/// </summary>
		public EvdeFen.Sql.IDataAccess GetAccessByName(String str) {
			ResolvedTable resolved = ResolveTable(new EvdeFen.Sql.SqlTable(str));
			if (resolved != null) {
				return resolved.Access;
			}
			return null;
		}

		public EvdeFen.Sql.IDataAccess GetAccess(EvdeFen.Sql.SqlTable sqlTable) {
			ResolvedTable resolved = ResolveTable(sqlTable);
			if (resolved != null) {
				return resolved.Access;
			}
			return null;
		}

		public EvdeFen.Sql.IDataStatement CreateSelectStatement(EvdeFen.Sql.SqlTable sqlTable) {
			connection.ReportMessage("Query data from BulkRows table:" + sqlTable.GetFullName(), 3);
			ResolvedTable resolved = ResolveTable(sqlTable);
			return CreateSelectStatement(resolved);
		}

		private EvdeFen.Sql.IDataStatement CreateSelectStatement(ResolvedTable resolved) {
			TextBuffer buffer = new TextBuffer();
			// Only builds the statement on the resolved access, as SELECT * FROM followed by the
			// bracket-quoted full name; nothing is executed here.
			buffer.Append("SELECT * FROM ").Append(GetQuotedName(resolved));
			EvdeFen.Sql.SQLQuery sQLQuery = new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(buffer.ToString()), 1);
			return resolved.Access.CreateStatement(sQLQuery);
		}

		public ConnectionProperties2[] ReadRowsByName(String str) {
			return ReadRows(new EvdeFen.Sql.SqlTable(str));
		}

		public ConnectionProperties2[] ReadRows(EvdeFen.Sql.SqlTable sqlTable) {
			ResolvedTable resolved = ResolveTable(sqlTable);
			connection.ReportMessage("Query data from BulkRows table:" + sqlTable.GetFullName(), 3);
			// Expects the resolved access to be a PseudoTableMetadataAccess; any other access
			// makes this cast throw InvalidCastException.
			return ((PseudoTableMetadataAccess)resolved.Access).f(resolved.Table);
		}

		public ResultReader OpenReader(EvdeFen.Sql.SqlTable sqlTable) {
			ResolvedTable resolved = ResolveTable(sqlTable);
			connection.ReportMessage("Query data from BulkRows table:" + sqlTable.GetFullName(), 3);
			// Local pseudo tables are read in memory through a RowSetReader. Every other access
			// runs SELECT * and hands the statement and its result set to ResultSetReader, whose
			// Close closes both.
			if (resolved.Access is PseudoTableMetadataAccess) {
				return new RowSetReader(((PseudoTableMetadataAccess)resolved.Access).D(resolved.Table, false));
			}
			// Non-local tables build and run the query on the access resolved above, so a "#CACHE"
			// suffix uses one session for both.
			EvdeFen.Sql.IDataStatement statement = CreateSelectStatement(resolved);
			return new ResultSetReader(statement, resolved.Access.ExecuteQuery(statement, null, 0));
		}

		public void UpdateRows(EvdeFen.Sql.SqlTable sqlTable, ObjectList rows) {
			ResolvedTable resolved = ResolveTable(sqlTable);
			// Only accesses that implement ITableRouter take updates, and the rows are appended to
			// the routed ColumnMap through AddView. A missing table raises a does-not-exist error,
			// and any other access raises Feature is not supported.
			if (resolved.Access is ITableRouter) {
				ColumnMap map = ((ITableRouter)resolved.Access).RouteTable(resolved.Table);
				if (map == null) {
					throw new ProviderException("", ErrorFactory.a("The table [{0}] does not exist.", sqlTable.GetName()));
				} else {
					map.AddView(rows);
					return;
				}
			}
			throw new ProviderException("", ErrorFactory.a("Feature is not supported."));
		}

		public void InsertRows(EvdeFen.Sql.SqlTable sqlTable, ConnectionProperties2 row) {
			connection.ReportMessage("Insert data to BulkRows table:" + sqlTable.GetFullName(), 3);
			ResolvedTable resolved = ResolveTable(sqlTable);
			if (resolved.Access is PseudoTableMetadataAccess) {
				InsertIntoLocalTable(resolved, row);
				return;
			}
			// The target's columns are read first, so the INSERT names every column of the table
			// and not only the ones the row holds.
			EvdeFen.Sql.ColumnInfo[] columns;
			try {
				columns = resolved.Access.GetColumns(resolved.Table.GetCatalog(), resolved.Table.GetSchema(), resolved.Table.GetName(), null);
			}
			catch (Exception e2) {
				// Column lookup failures are rethrown as a ProviderException that keeps the
				// original as its inner exception.
				throw new ProviderException("", ExceptionMessages.J(e2), e2);
			}
			if (columns != null && columns.Length != 0) {
				TextBuffer columnList = new TextBuffer();
				TextBuffer valueList = new TextBuffer();
				EvdeFen.Sql.QueryParameterCollection queryParameterCollection = new EvdeFen.Sql.QueryParameterCollection();
				int length = columns.Length;
				for (int i = 0; i < length; i++) {
					EvdeFen.Sql.ColumnInfo columnInfo = columns[i];
					// Separators depend on the column list alone. Both buffers grow in step, so
					// the first column gets no separator in either one.
					if (columnList.GetLength() > 0) {
						columnList.Append(", ");
						valueList.Append(", ");
					}
					String columnName = columnInfo.GetColumnName();
					columnList.Append(new StringBuilder().Append("[").Append(columnName).Append("]").ToString());
					// The parameter name is the collection size before this column is added, so
					// names run 0, 1, 2 in column order. For columns A, B and C the text becomes
					// ([A], [B], [C]) VALUES (@0, @1, @2).
					String str = new StringBuilder().Append("").Append(queryParameterCollection.Size()).ToString();
					valueList.Append(new StringBuilder().Append("@").Append(str).ToString());
					int dataType = columnInfo.GetDataType();
					// The value is whatever row.dL gives for the column name, passed through
					// getParameterValue with the column's type.
					Object parameterValue = getParameterValue(row.dL(columnName), dataType, 0);
					queryParameterCollection.Add(new EvdeFen.Sql.QueryParameter(str, columnInfo.GetDataType(), parameterValue));
				}
				EvdeFen.Sql.SqlParser insertParser = EvdeFen.Sql.SqlParser.Parse(new StringBuilder().Append("INSERT INTO ").Append(GetQuotedName(resolved)).Append(" (").Append(columnList.ToString()).Append(") VALUES (").Append(valueList.ToString()).Append(")").ToString());
				EvdeFen.Sql.IDataStatement statement = null;
				EvdeFen.Sql.IResultSet resultSet = null;
				try {
					// Parameters are bound into the parsed INSERT with the connection's time
					// formats before the statement is created from it.
					ProviderHelpers.BindParameters(insertParser, queryParameterCollection, connection.GetTimeFormats());
					statement = resolved.Access.CreateStatement(new EvdeFen.Sql.SQLQuery(insertParser, 1));
					resultSet = resolved.Access.ExecuteQuery(statement, queryParameterCollection, -100);
				}
				catch (Exception e3) {
					connection.ReportMessage(ExceptionMessages.J(e3), 3);
					throw;
				}
				finally {
					if (resultSet != null) {
						resultSet.Close();
					}
					if (statement != null) {
						statement.Close();
					}
				}
				return;
			}
			// Reached when the table yields no columns, which also covers a table that does not
			// exist.
			throw ErrorFactory.Y("", "Unable to retrieve columns for table [{0}].", resolved.Table.GetFullName());
		}

		public void ClearRows(EvdeFen.Sql.SqlTable sqlTable) {
			connection.ReportMessage("Clear data from BulkRows table:" + sqlTable.GetFullName(), 3);
			ResolvedTable resolved = ResolveTable(sqlTable);
			// An unknown local table is left as it is. For other accesses, DELETE FROM failures
			// are reported but not rethrown, so the caller sees no exception.
			if (resolved.Access is PseudoTableMetadataAccess) {
				ColumnMap map = ((PseudoTableMetadataAccess)resolved.Access).RouteTable(resolved.Table);
				if (map != null) {
					map.ClearRows();
					return;
				}
			} else {
				EvdeFen.Sql.SqlParser deleteParser = EvdeFen.Sql.SqlParser.Parse(new StringBuilder().Append("DELETE FROM ").Append(GetQuotedName(resolved)).ToString());
				EvdeFen.Sql.IDataStatement statement = null;
				EvdeFen.Sql.IResultSet resultSet = null;
				try {
					EvdeFen.Sql.SQLQuery sQLQuery = new EvdeFen.Sql.SQLQuery(deleteParser, 1);
					statement = resolved.Access.CreateStatement(sQLQuery);
					resultSet = resolved.Access.ExecuteQuery(statement, null, 0);
				}
				catch (Exception e2) {
					connection.ReportMessage(ExceptionMessages.J(e2), 3);
				}
				finally {
					if (resultSet != null) {
						resultSet.Close();
					}
					if (statement != null) {
						statement.Close();
					}
				}
			}
		}

		public void CreateTable(String str, EvdeFen.Sql.ColumnInfo[] columnInfoArr) {
			CreateTable(new EvdeFen.Sql.SqlTable(str), columnInfoArr);
		}

		public void CreateTable(EvdeFen.Sql.SqlTable sqlTable, EvdeFen.Sql.ColumnInfo[] columnInfoArr) {
			connection.ReportMessage("Create BulkRows table:" + sqlTable.GetFullName(), 3);
			ResolvedTable resolved = ResolveTable(sqlTable);
			// CREATE TABLE is built and run only when ColumnDefinitionFactory.U returns false for
			// the resolved access and table; otherwise the method does nothing.
			if (!ColumnDefinitionFactory.U(resolved.Access, resolved.Table)) {
				EvdeFen.Sql.SqlCreateTableStatement sqlCreateTableStatement = new EvdeFen.Sql.SqlCreateTableStatement(null);
				sqlCreateTableStatement.SetTable(resolved.Table);
				EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition> sqlCollection = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition>();
				// columnInfoArr must not be null. Each entry gives a name, a SQL type from
				// SqlUtilities.GetSqlType, and size and scale as decimal text, so size 2000 and
				// scale 0 become "2000" and "0".
				for (int i = 0; i < columnInfoArr.Length; i++) {
					EvdeFen.Sql.ColumnInfo columnInfo = columnInfoArr[i];
					EvdeFen.Sql.SqlColumnDefinition sqlColumnDefinition = new EvdeFen.Sql.SqlColumnDefinition();
					sqlColumnDefinition.ColumnName = columnInfo.GetColumnName();
					sqlColumnDefinition.DataType = EvdeFen.Sql.SqlUtilities.GetSqlType(columnInfo.GetDataType());
					sqlColumnDefinition.ColumnSize = new StringBuilder().Append("").Append(columnInfo.GetColumnSize()).ToString();
					sqlColumnDefinition.Scale = new StringBuilder().Append("").Append(columnInfo.GetScale()).ToString();
					sqlCollection.Add(sqlColumnDefinition);
				}
				sqlCreateTableStatement.SetColumnDefinition(sqlCollection);
				EvdeFen.Sql.SqlParser createParser = EvdeFen.Sql.SqlParser.Parse(EvdeFen.Sql.SqlBuilder.CreateBuilder().Build(sqlCreateTableStatement));
				EvdeFen.Sql.IDataStatement statement = null;
				EvdeFen.Sql.IResultSet resultSet = null;
				try {
					EvdeFen.Sql.SQLQuery sQLQuery = new EvdeFen.Sql.SQLQuery(createParser, 1);
					statement = resolved.Access.CreateStatement(sQLQuery);
					resultSet = resolved.Access.ExecuteQuery(statement, null, 0);
				}
				catch (Exception e2) {
					connection.ReportMessage(ExceptionMessages.J(e2), 3);
					throw;
				}
				finally {
					if (resultSet != null) {
						resultSet.Close();
					}
					if (statement != null) {
						statement.Close();
					}
				}
			}
		}

		public void CreateResultsTable() {
			connection.ReportMessage("Create BulkRows Results table.", 3);
			// The table gets the five fixed columns plus any extras the connection supplies, as
			// cached by GetResultColumns.
			ItemList2<EvdeFen.Sql.ColumnInfo> columns = GetResultColumns();
			CreateTable(ResultsTable, columns.T(typeof (EvdeFen.Sql.ColumnInfo)));
		}

		/// <summary>
		/// Builds a fresh list on each call, with the same five fixed columns as GetResultColumns
		/// followed by the given columns; null input yields just the five. Nothing is cached, and
		/// the connection is not consulted.
		/// </summary>
		public EvdeFen.Sql.ColumnInfo[] MergeResultColumns(EvdeFen.Sql.ColumnInfo[] columnInfoArr) {
			ItemList2<EvdeFen.Sql.ColumnInfo> columns = new ItemList2<EvdeFen.Sql.ColumnInfo>();
			columns.Add(new EvdeFen.Sql.ColumnInfo(0, null, null, "LastResultInfo", "Success", 3, 1, 1, 0, false, false, false, true, false, false, false, null, null, null));
			columns.Add(new EvdeFen.Sql.ColumnInfo(1, null, null, "LastResultInfo", "ErrorStatusCode", 16, 10, 10, 0, false, false, false, true, false, false, false, null, null, null));
			columns.Add(new EvdeFen.Sql.ColumnInfo(2, null, null, "LastResultInfo", "ErrorMessage", 16, 2000, 2000, 0, false, false, false, true, false, false, false, null, null, null));
			columns.Add(new EvdeFen.Sql.ColumnInfo(3, null, null, "LastResultInfo", "ErrorDescription", 16, 2000, 2000, 0, false, false, false, true, false, false, false, null, null, null));
			columns.Add(new EvdeFen.Sql.ColumnInfo(4, null, null, "LastResultInfo", "AffectedRows", 11, 10, 11, 0, false, false, false, true, false, false, false, null, null, null));
			if (columnInfoArr != null) {
				for (int i = 0; i < columnInfoArr.Length; i++) {
					columns.Add(columnInfoArr[i]);
				}
			}
			return columns.T(typeof (EvdeFen.Sql.ColumnInfo));
		}

		public void CreateResultsTableWith(EvdeFen.Sql.ColumnInfo[] columnInfoArr) {
			CreateTable(ResultsTable.GetName(), MergeResultColumns(columnInfoArr));
		}

		public bool TableExistsByName(String str) {
			return TableExists(new EvdeFen.Sql.SqlTable(str));
		}

		/// <summary>
		/// A table exists only when column lookup returns at least one column; any exception from
		/// the lookup counts as absent instead of propagating.
		/// </summary>
		public bool TableExists(EvdeFen.Sql.SqlTable sqlTable) {
			ResolvedTable resolved = ResolveTable(sqlTable);
			EvdeFen.Sql.ColumnInfo[] columns;
			try {
				columns = resolved.Access.GetColumns(resolved.Table.GetCatalog(), resolved.Table.GetSchema(), resolved.Table.GetName(), null);
				return columns != null && columns.Length != 0;
			}
			catch (Exception) {
				return false;
			}
		}

		public void DropTable(EvdeFen.Sql.SqlTable sqlTable) {
			connection.ReportMessage("Drop BulkRows table:" + sqlTable.GetFullName(), 3);
			ResolvedTable resolved = ResolveTable(sqlTable);
			// Local tables are handed to V with their routed map, and an unknown local table is
			// ignored. Other accesses run DROP TABLE and rethrow failures after reporting them.
			if (resolved.Access is PseudoTableMetadataAccess) {
				PseudoTableMetadataAccess localAccess = (PseudoTableMetadataAccess)resolved.Access;
				ColumnMap map = localAccess.RouteTable(resolved.Table);
				if (map != null) {
					localAccess.V(map);
				}
			} else {
				EvdeFen.Sql.SqlParser dropParser = EvdeFen.Sql.SqlParser.Parse(new StringBuilder().Append("DROP TABLE ").Append(GetQuotedName(resolved)).ToString());
				EvdeFen.Sql.IResultSet resultSet = null;
				EvdeFen.Sql.IDataStatement statement = null;
				try {
					statement = resolved.Access.CreateStatement(new EvdeFen.Sql.SQLQuery(dropParser, 1));
					resultSet = resolved.Access.ExecuteQuery(statement, null, 0);
				}
				catch (Exception e2) {
					connection.ReportMessage(ExceptionMessages.J(e2), 3);
					throw;
				}
				finally {
					if (resultSet != null) {
						resultSet.Close();
					}
					if (statement != null) {
						statement.Close();
					}
				}
			}
		}

		public void ReleaseResources() {
		}

		/// <summary>
		/// Splits the name at the last '#'. For example, Orders#CACHE becomes Orders on a new
		/// session from CreateSession(false), and Orders#TEMP becomes Orders on the session state's
		/// access. Orders#X keeps its full name, suffix included.
		/// </summary>
		private ResolvedTable ResolveTable(EvdeFen.Sql.SqlTable sqlTable) {
			String name = sqlTable.GetName();
			int lastIndexOf = name.LastIndexOf("#");
			EvdeFen.Sql.IDataAccess iDataAccess = null;
			if (lastIndexOf > -1) {
				String suffix = StringSlicer.T(name, lastIndexOf + 1);
				if (StringUtil.IL(suffix, "TEMP")) {
					name = StringSlicer.T(name, 0, lastIndexOf);
				} else if (StringUtil.Iq(suffix, "CACHE")) {
					iDataAccess = connection.CreateSession(false);
					name = StringSlicer.T(name, 0, lastIndexOf);
				}
			}
			if (iDataAccess == null) {
				iDataAccess = connection.GetSessionState().i();
			}
			// Catalog and schema are carried over from the input, and the stripped name fills both
			// name arguments.
			EvdeFen.Sql.SqlTable sqlTable2 = new EvdeFen.Sql.SqlTable(sqlTable.GetCatalog(), sqlTable.GetSchema(), name, name);
			String fullName = sqlTable2.GetFullName();
			return new ResolvedTable(iDataAccess, sqlTable2, fullName);
		}

		private void InsertIntoLocalTable(ResolvedTable resolved, ConnectionProperties2 row) {
			// A null map means no in-memory table exists under this name.
			ColumnMap map = ((ITableRouter)resolved.Access).RouteTable(resolved.Table);
			if (map == null) {
				throw new ProviderException("", ErrorFactory.a("The table [{0}] does not exist.", resolved.Table.GetName()));
			} else if (row.Pj()) {
				// Both branches first register every name from the row with AddName, so the map's
				// column count covers any new columns before the value list is sized from it.
				Hashtable indexes = row.PG();
				foreach (String str in indexes.Keys) {
					map.AddName(str);
				}
				ObjectList values = new ObjectList(map.GetCount());
				values.D(map.GetCount());
				foreach (String text in indexes.Keys) {
					int index = map.IndexOf(text);
					// Each value goes to the map's index for its name, so values follow the map's
					// column order whatever order the row holds them in. Here the hashtable's int
					// values choose the item dL reads.
					values.S(index, row.dL((int)indexes[text]));
				}
				map.AddView(values);
			} else {
				// In this branch the row supplies its names through Ps, and values are read by
				// name.
				String[] names = row.Ps();
				int length = names.Length;
				for (int i = 0; i < length; i++) {
					map.AddName(names[i]);
				}
				ObjectList values2 = new ObjectList(map.GetCount());
				values2.D(map.GetCount());
				for (int j = 0; j < length; j++) {
					int index2 = map.IndexOf(names[j]);
					values2.S(index2, row.dL(names[j]));
				}
				map.AddView(values2);
			}
		}

		/// <summary>
		/// Passes '[' and ']' to GetFullName as the quoting characters, the same brackets the
		/// INSERT uses around column names.
		/// </summary>
		private static String GetQuotedName(ResolvedTable resolved) {
			return resolved.Table.GetFullName('[', ']');
		}

		/// <summary>
		/// Only boolean columns (type 3) are converted: "1" or the words y, yes, true and T map to
		/// true, anything else to false, and a null text stays null. All other types pass the text
		/// through.
		/// </summary>
		private Object getParameterValue(String text, int dataType, int options) {
			int type = dataType;
			if (type == 3) {
				String value = text;
				if (value == null) {
					return null;
				}
				if (value.Equals("1") || StringSlicer.o(text, "y") || StringSlicer.o(text, "yes") || StringSlicer.o(text, "true") || StringSlicer.o(text, "T")) {
					return true;
				}
				return false;
			}
			return text;
		}
		/// <summary>
		/// Pairs the access ResolveTable picked with the table rebuilt from the stripped name.
		/// </summary>
		private sealed class ResolvedTable {
			public readonly EvdeFen.Sql.IDataAccess Access;
			public readonly EvdeFen.Sql.SqlTable Table;
			public readonly String FullName;

			public ResolvedTable(EvdeFen.Sql.IDataAccess iDataAccess, EvdeFen.Sql.SqlTable sqlTable, String str) {
				this.Access = iDataAccess;
				this.Table = sqlTable;
				this.FullName = str;
			}
		}
	}
}
