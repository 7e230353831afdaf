/*
 * Manages the tables that hold bulk rows and last-result info for one connection. Every operation
 * first passes the table through ResolveTable, which picks a data access object and strips any "#"
 * suffix from the name. When that access object is a BulkRowsStore, the work happens directly on
 * its in-memory ColumnSet. Otherwise the method builds SQL text (SELECT, INSERT with numbered
 * parameters, CREATE TABLE, DROP TABLE) and runs it through the access object, closing the result
 * set and the statement in finally blocks. The result-info layout is five fixed columns plus
 * extras supplied by the connection.
 */
using System;
using System.Collections;
using OAuthClient;
using MelmeTro;
using EvdeFen.Sql;

namespace OAuthClient {
	internal class BulkRowsManager {
		/// <summary>
		/// Shared by every instance and named "LastResultInfo" with no catalog or schema. It has no
		/// "#" suffix, so ResolveTable always gives it the default access object.
		/// </summary>
		public static SqlTable ResultInfoTable = SqlTable.CreateBuilder("LastResultInfo").Build();
		private IConnection connection = null;
		/// <summary>
		/// Stays null until GetResultColumns first runs. After that the same list is returned, so
		/// later changes to the connection's extra-column settings are not picked up.
		/// </summary>
		public ItemList<ColumnInfo> Columns = null;

		/// <summary>
		/// Pairs the chosen access object with the table after its "#" suffix is removed. FullName
		/// is computed once, when the target is built.
		/// </summary>
		private sealed class TableTarget {
			public readonly IDataAccess Access;
			public readonly SqlTable Table;
			public readonly String FullName;
			public TableTarget (IDataAccess access, SqlTable table, String fullName) {
				Access = access;
				Table = table;
				FullName = fullName;
			}
		}

		public BulkRowsManager (IConnection connection) {
			this.connection = connection;
		}

		/// <summary>
		/// Fills the cache in a fixed order: Success, ErrorStatusCode, ErrorMessage,
		/// ErrorDescription and AffectedRows at positions 0 to 4, then the extra columns.
		/// ConvertValue turns values for Success, which is type 3, into true or false.
		/// </summary>
		public ItemList<ColumnInfo> GetResultColumns() {
			if (Columns == null) {
				Columns = new ItemList<ColumnInfo>();
				Columns.Add(new ColumnInfo(0, null, null, "LastResultInfo", "Success", 3, 1, 1, 0, false, false, false, true, false, false, false, null, null, null));
				Columns.Add(new ColumnInfo(1, null, null, "LastResultInfo", "ErrorStatusCode", 16, 10, 10, 0, false, false, false, true, false, false, false, null, null, null));
				Columns.Add(new ColumnInfo(2, null, null, "LastResultInfo", "ErrorMessage", 16, 2000, 2000, 0, false, false, false, true, false, false, false, null, null, null));
				Columns.Add(new ColumnInfo(3, null, null, "LastResultInfo", "ErrorDescription", 16, 2000, 2000, 0, false, false, false, true, false, false, false, null, null, null));
				Columns.Add(new ColumnInfo(4, null, null, "LastResultInfo", "AffectedRows", 11, 10, 11, 0, false, false, false, true, false, false, false, null, null, null));
				
				// When connection.gq() returns a list, the DbOptions.ExternalBulkInfoColumns
				// option is never read, even if that list's GetColumns returns null.
				IColumnList columnList = connection.gq();
				if (columnList != null) {
					ColumnInfo[] extraColumns = columnList.GetColumns();
					if (extraColumns != null)
						for (int i = 0; i < extraColumns.Length; i++)
							Columns.Add(extraColumns[i]);
				} else {
					// The option may hold ColumnInfo objects, which are added as they are, or
					// plain names. Any other value, including null, adds no extra columns.
					Object option = connection.LL(DbOptions.ExternalBulkInfoColumns);
					if (option is ColumnInfo[])
						{
							ColumnInfo[] varCols = (ColumnInfo[])option;
							for (int i = 0; i < varCols.Length; i++)
								Columns.Add(varCols[i]);
						}
					else if (option is String[])
						{							
							String[] varCols = (String[])option;
							for (int i = 0; i < varCols.Length; i++)
								Columns.Add(new ColumnInfo(varCols[i], 16, 255));
						}
				}
			}
			return Columns;
		}

		public IDataAccess GetDataAccessByName(String tableName) {
			return GetTableAccess(SqlTable.CreateBuilder(tableName).Build());
		}

		public IDataAccess GetTableAccess(SqlTable table) {
			TableTarget target = ResolveTable(table);
			if (target != null) {
				return target.Access;
			}
			return null;
		}

		/// <summary>
		/// Produces "SELECT * FROM " plus the bracket-quoted resolved name. For example,
		/// "Orders#TEMP" is read from table Orders on the default access object.
		/// </summary>
		public IDataStatement CreateSelectStatement(SqlTable table) {
			connection.bU("Query data from BulkRows table:" + table.GetFullName(), 3);
			TableTarget target = ResolveTable(table);

			TextBuilder2 builder = new TextBuilder2();
			builder.nwd("SELECT * FROM ").nwd(QuoteTableName(target));
			SQLQuery query = new SQLQuery(SqlParser.Parse(builder.ToString()), 1);

			return target.Access.CreateStatement(query);
		}

		public MIRORELItem[] GetBulkRows(String tableName) {
			return GetTableRows(SqlTable.CreateBuilder(tableName).Build());
		}

		public MIRORELItem[] GetTableRows(SqlTable table) {
			TableTarget target = ResolveTable(table);
			connection.bU("Query data from BulkRows table:" + table.GetFullName(), 3);

			// The cast throws InvalidCastException if the resolved access is not a BulkRowsStore.
			// Only store-backed tables can be read this way.
			BulkRowsStore store = (BulkRowsStore)target.Access;
			return store.H(target.Table);
		}

		/// <summary>
		/// Store-backed tables are read from memory through MemoryRowSource. Any other access gets
		/// a SELECT * whose statement and result set are handed to ResultSetRowSource, which closes
		/// them when the caller closes the source.
		/// </summary>
		public RowSource GetRowSource(SqlTable table) {
			TableTarget target = ResolveTable(table);
			if (target.Access is BulkRowsStore) {
				connection.bU("Query data from BulkRows table:" + table.GetFullName(), 3);
				BulkRowsStore store = (BulkRowsStore)target.Access;
				ColumnSet columnSet = store.H(target.Table, false);
				return new MemoryRowSource(columnSet);
			}
			IDataStatement dstmt = CreateSelectStatement(table);
			IResultSet rset = GetTableAccess(table).ExecuteQuery(dstmt, null, 0);
			return new ResultSetRowSource(dstmt, rset);
		}

		/// <summary>
		/// The values go to the table's ColumnSet.AddDefaultItem. A missing table throws a "does
		/// not exist" error, and an access object that is not an ITableLookup throws "Feature is
		/// not supported."
		/// </summary>
		public void ApplyUpdate(SqlTable table, ItemList2 values) {
			TableTarget target = ResolveTable(table);
			if (target.Access is ITableLookup) {
				ColumnSet columnSet = ((ITableLookup)target.Access).LookupTable(target.Table);
				if (columnSet == null) {
					throw new MIRORELException("", ErrorFactory.c("The table [{0}] does not exist.", table.GetName()));
				}
				columnSet.AddDefaultItem(values);
				return;
			}
			throw new MIRORELException("", ErrorFactory.c("Feature is not supported."));
		}

		public void InsertRow(String tableName, MIRORELItem item) {
			InsertRowInto(SqlTable.CreateBuilder(tableName).Build(), item);
		}

		/// <summary>
		/// A BulkRowsStore target takes the row in memory. Any other target gets a parameterised
		/// INSERT that covers every column the access object reports for the table.
		/// </summary>
		public void InsertRowInto(SqlTable table, MIRORELItem item) {
			connection.bU("Insert data to BulkRows table:" + table.GetFullName(), 3);
			TableTarget target = ResolveTable(table);

			if (target.Access is BulkRowsStore) {
				InsertIntoStore(target, item);
				return;
			}

			ColumnInfo[] cis;
			try {
				// Any failure while reading column metadata is rethrown as a MIRORELException
				// carrying the original exception.
				cis = target.Access.GetColumns(target.Table.GetCatalog(), target.Table.GetSchema(), target.Table.GetName(), null);
			}
			catch (System.Exception e) {
				throw new MIRORELException("", ErrorText.H(e), e);
			}
			if (cis != null && cis.Length > 0) {
				TextBuilder2 colNameBuilder = new TextBuilder2();
				TextBuilder2 colValBuilder = new TextBuilder2();
				QueryParameterCollection dps = new QueryParameterCollection();

				// The row's attribute is looked up by the column's name. For columns Id and Active
				// the statement becomes INSERT INTO [T] ([Id], [Active]) VALUES (@0, @1), and
				// Active passes through ConvertValue when its type is 3.
				foreach (ColumnInfo ci in cis) {
					if (colNameBuilder.t() > 0) {
						colNameBuilder.nwd(", ");
						colValBuilder.nwd(", ");
					}
					String colName = ci.GetColumnName();
					colNameBuilder.nwd("[" + colName + "]");
					// The parameter name is the number of parameters added so far, so the names
					// run "0", "1", "2" in column order and match the "@" placeholders.
					String dpName = "" + dps.Size();
					colValBuilder.nwd("@" + dpName);
					int dpType = ci.GetDataType();
					Object dpVal = ConvertValue(item.GetAttr(colName), dpType, 0);

					dps.Add(new QueryParameter(dpName, ci.GetDataType(), dpVal));
				}

				SqlParser parser = SqlParser.Parse("INSERT INTO " + QuoteTableName(target) + " (" + colNameBuilder.ToString() + ") VALUES (" + colValBuilder.ToString() + ")");

				IDataStatement dstmt = null;
				IResultSet rset = null;
				try {
					// Parameters are bound into the parsed statement before the statement is
					// created from it.
					ProviderUtilities.BindParameters(parser, dps, connection.TL());
					dstmt = target.Access.CreateStatement(new SQLQuery(parser, 1));
					rset = target.Access.ExecuteQuery(dstmt, dps, -100);
				}
				catch (System.Exception ex) {
					connection.bU(ErrorText.H(ex), 3);
					throw;
				}
				finally {
					if (rset != null)
						rset.Close();
					if (dstmt != null)
						dstmt.Close();
				}
				return;
			}
			// Reached when the access object returns no columns or null, so a table with no known
			// columns cannot take inserts.
			throw ErrorFactory.Y("", "Unable to retrieve columns for table [{0}].", target.Table.GetFullName());
		}

		public void CreateTable(String tableName, ColumnInfo[] columns) {
			CreateTableIfMissing(SqlTable.CreateBuilder(tableName).Build(), columns);
		}

		/// <summary>
		/// Builds and runs CREATE TABLE only when ColumnDefinitionFactory.g(access, table) returns
		/// false. Otherwise nothing is done.
		/// </summary>
		public void CreateTableIfMissing(SqlTable table, ColumnInfo[] columns) {
			connection.bU("Create BulkRows table:" + table.GetFullName(), 3);
			TableTarget target = ResolveTable(table);
			
			if (!ColumnDefinitionFactory.g(target.Access, target.Table)) {
				// Create table
				SqlCreateTableStatement createStatement = new SqlCreateTableStatement(null);
				createStatement.SetTable(target.Table);
				SqlCollection<SqlColumnDefinition> definitions = new SqlCollection<SqlColumnDefinition>();
				// Each column keeps its name and gets its SQL type from SqlUtilities.GetSqlType.
				// Size and scale are written as strings, so ErrorMessage becomes size "2000" and
				// scale "0".
				foreach (ColumnInfo ci in columns) {
					SqlColumnDefinition colDef = new SqlColumnDefinition();
					colDef.ColumnName = ci.GetColumnName();
					colDef.DataType = SqlUtilities.GetSqlType(ci.GetDataType());
					colDef.ColumnSize = "" + ci.GetColumnSize();
					colDef.Scale = "" + ci.GetScale();
					definitions.Add(colDef);
				}
				createStatement.SetColumnDefinition(definitions);
				SqlParser parser = SqlParser.Parse(SqlBuilder.CreateBuilder().Build(createStatement));
				
				IDataStatement dstmt = null;
				IResultSet rset = null;
				try {
					dstmt = target.Access.CreateStatement(new SQLQuery(parser, 1));
					rset = target.Access.ExecuteQuery(dstmt, null, 0);
				}
				catch (System.Exception ex) {
					connection.bU(ErrorText.H(ex), 3);
					throw;
				}
				finally {
					if (rset != null)
						rset.Close();
					if (dstmt != null)
						dstmt.Close();
				}
			}
		}

		/// <summary>
		/// Uses the cached list from GetResultColumns, so the extra columns come from the
		/// connection as they were on the first call.
		/// </summary>
		public void CreateResultsTable() {
			connection.bU("Create BulkRows Results table.", 3);
			ItemList<ColumnInfo> columns = GetResultColumns();
			CreateTableIfMissing(ResultInfoTable, (ColumnInfo[])columns.l(typeof(ColumnInfo)));
		}

		/// <summary>
		/// Repeats the five fixed result columns in a new list on each call and appends
		/// extraColumns in their given order. The cached Columns field is neither read nor changed.
		/// </summary>
		public ColumnInfo[] BuildResultColumns(ColumnInfo[] extraColumns) {
			ItemList<ColumnInfo> columns = new ItemList<ColumnInfo>();
			columns.Add(new ColumnInfo(0, null, null, "LastResultInfo", "Success", 3, 1, 1, 0, false, false, false, true, false, false, false, null, null, null));
			columns.Add(new ColumnInfo(1, null, null, "LastResultInfo", "ErrorStatusCode", 16, 10, 10, 0, false, false, false, true, false, false, false, null, null, null));
			columns.Add(new ColumnInfo(2, null, null, "LastResultInfo", "ErrorMessage", 16, 2000, 2000, 0, false, false, false, true, false, false, false, null, null, null));
			columns.Add(new ColumnInfo(3, null, null, "LastResultInfo", "ErrorDescription", 16, 2000, 2000, 0, false, false, false, true, false, false, false, null, null, null));
			columns.Add(new ColumnInfo(4, null, null, "LastResultInfo", "AffectedRows", 11, 10, 11, 0, false, false, false, true, false, false, false, null, null, null));
			if (extraColumns != null) {
				foreach (ColumnInfo ci in extraColumns)
				{
					columns.Add(ci);
				}
			}
			return (ColumnInfo[])columns.l(typeof(ColumnInfo));
		}

		/// <summary>
		/// Goes through CreateTable and so through the same existence check in
		/// CreateTableIfMissing. An existing table is not dropped first.
		/// </summary>
		public void RecreateResultsTable(ColumnInfo[] extraColumns) {
			CreateTable("LastResultInfo", BuildResultColumns(extraColumns));
		}

		public bool TableExists(String tableName) {
			return HasTable(SqlTable.CreateBuilder(tableName).Build());
		}

		/// <summary>
		/// True only when the access object reports at least one column. Any exception, such as a
		/// missing table, gives false.
		/// </summary>
		public bool HasTable(SqlTable table) {
			TableTarget target = ResolveTable(table);
			try {
				ColumnInfo[] cis = target.Access.GetColumns(target.Table.GetCatalog(), target.Table.GetSchema(), target.Table.GetName(), null);
				if (cis != null && cis.Length > 0)
					return true;
			}
			catch (System.Exception e) {}
			return false;
		}

		public void DropTableByName(String tableName) {
			DropTable(SqlTable.CreateBuilder(tableName).Build());
		}

		/// <summary>
		/// For a BulkRowsStore, the table's ColumnSet is removed through store.g if it is found,
		/// and a missing table is ignored. Other accesses run DROP TABLE on the bracket-quoted
		/// name.
		/// </summary>
		public void DropTable(SqlTable table) {
			connection.bU("Drop BulkRows table:" + table.GetFullName(), 3);
			TableTarget target = ResolveTable(table);

			if (target.Access is BulkRowsStore) {
				BulkRowsStore store = (BulkRowsStore)target.Access;
				ColumnSet columnSet = store.LookupTable(target.Table);
				if (columnSet != null) {
					store.g(columnSet);
				}
				return;
			}

			String sql = "DROP TABLE " + QuoteTableName(target);

			IResultSet rset = null;
			IDataStatement dstmt = null;
			try {
				dstmt = target.Access.CreateStatement(new SQLQuery(SqlParser.Parse(sql), 1));
				rset = target.Access.ExecuteQuery(dstmt, null, 0);
			}
			catch (System.Exception ex) {
				connection.bU(ErrorText.H(ex), 3);
				throw;
			}
			finally {
				if (rset != null)
					rset.Close();
				if (dstmt != null)
					dstmt.Close();
			}
		}
		/// <summary>
		/// Does nothing, so it holds no state to clear.
		/// </summary>
		public void ClearState() {}

		/// <summary>
		/// Only an ITableLookup access gives a writer, and that access is then cast to
		/// BulkRowsStore. Other accesses give null, and any exception is wrapped in a
		/// MIRORELException.
		/// </summary>
		public ColumnInfoWriter GetCacheTable() {
			try {
				TableTarget target = ResolveTable(ResultInfoTable);
				if (target.Access is ITableLookup) {
					ColumnSet columnSet = ((BulkRowsStore)target.Access).H(ResultInfoTable, true);
					// When the result table's column set has no index yet, it is filled with the
					// columns from connection.Tb().GetResultColumns(), in their list order.
					if (columnSet.GetIndex() == null) {
						ItemList<ColumnInfo> columns = connection.Tb().GetResultColumns();
						int cnt = columns.yC();
						for (int i = 0; i < cnt; i++) {
							columnSet.AddColumnInfo(columns.bf(i));
						}
					}
					return new ColumnInfoWriter(columnSet);
				}
			}
			catch (System.Exception e) {
				throw new MIRORELException("", StringUtil2.wZ(e), e);
			}
			return null;
		}

		/// <summary>
		/// Splits the name at its last "#". If StringUtil2.ky accepts the suffix against "TEMP",
		/// the suffix is dropped and the default access connection.Uh().P() is used. If
		/// StringUtil2.kC accepts it against "CACHE", the suffix is dropped and
		/// connection.Lb(false) is used. For example, "A#B#CACHE" becomes "A#B", while "Orders#X"
		/// keeps its whole name. The catalog and schema are copied unchanged.
		/// </summary>
		private TableTarget ResolveTable(SqlTable table) {
			String tableName = table.GetName();
			int separator = tableName.LastIndexOf("#");

			IDataAccess access = null;
			if (separator > -1) {
				String suffix = StringHelper.S(tableName, separator + 1);
				if (StringUtil2.ky(suffix, "TEMP")) {
					tableName = StringHelper.S(tableName, 0, separator);
				}
				else if (StringUtil2.kC(suffix, "CACHE")) {
					access = connection.Lb(false);
					tableName = StringHelper.S(tableName, 0, separator);
				}
			}

			if (access == null) {
				access = connection.Uh().P();
			}

			SqlTable resolved = SqlTable.CreateBuilder(table.GetCatalog(), table.GetSchema(), tableName).Build();
			String fullName = resolved.GetFullName();
			return new TableTarget(access, resolved, fullName);
		}

		/// <summary>
		/// Every attribute name is first registered on the ColumnSet through AddName, and only then
		/// is the row sized. Ordinals of names added for this item then fall inside the row.
		/// </summary>
		private void InsertIntoStore(TableTarget target, MIRORELItem item) {
			ColumnSet columnSet = ((ITableLookup)target.Access).LookupTable(target.Table);
			if (columnSet == null) {
				throw new MIRORELException("", ErrorFactory.c("The table [{0}] does not exist.", target.Table.GetName()));
			}
			// Vector items map names to positions through their key index. Each value is read by
			// that position and stored at the column's ordinal.
			if (item.IsVectorItem()) {
				Hashtable keyIndex = item.GetKeyIndex();
				foreach (Object key in keyIndex.Keys)
				{
					columnSet.AddName((String)key);
				}

				ItemList2 values = new ItemList2(columnSet.GetColumnCount());
				values.H(columnSet.GetColumnCount());
				foreach (Object key in keyIndex.Keys)
				{
					String name = (String)key;
					int ordinal = columnSet.GetOrdinal(name);
					String value = item.GetAttr((int)keyIndex[key]);
					values.S(ordinal, value);
				}
				columnSet.AddDefaultItem(values);
				return;
			}
			// Plain items list their attribute names, and each value is read by name and stored at
			// the ordinal for that name.
			String[] attrNames = item.ListAttrs();
			int cnt = attrNames.Length;
			for (int i = 0; i < cnt; i++) {
				columnSet.AddName(attrNames[i]);
			}
			ItemList2 row = new ItemList2(columnSet.GetColumnCount());
			row.H(columnSet.GetColumnCount());
			for (int i = 0; i < cnt; i++)
			{
				int ordinal =columnSet.GetOrdinal(attrNames[i]);
				String value = item.GetAttr(attrNames[i]);
				row.S(ordinal, value);
			}
			columnSet.AddDefaultItem(row);
		}

		/// <summary>
		/// Quotes each part of the resolved name with square brackets. This is the form used by the
		/// SELECT, INSERT and DROP text above.
		/// </summary>
		private static String QuoteTableName(TableTarget target) {
			return target.Table.GetFullName('[', ']');
		}

		/// <summary>
		/// For type 3, "1", "y", "yes", "true" and "T" give true and anything else gives false. A
		/// null value stays null. Other types pass the string through unchanged.
		/// </summary>
		private Object ConvertValue(String value, int dataType, int flags) {
			if (dataType == 3) {
				if (value == null) {
					return null;
				}
				if (value.Equals("1") || StringHelper.i(value, "y") || StringHelper.i(value, "yes") || StringHelper.i(value, "true") || StringHelper.i(value, "T")) {
					return true;
				}
				return false;
			}
			return value;
		}
	}
}
