/*
 * Manages bulk-row tables, cache settings and cached query execution for a provider connection.
 * BulkRowsTable sends every table operation through Locate, which uses a "#" suffix on the table
 * name to choose an IDataAccess. Each operation then either works in memory on a VirtualDataAccess
 * column map or builds SQL text (SELECT, INSERT, DELETE, DROP, CREATE TABLE) and runs it through
 * that access, closing the result set and then the statement in a finally block. CacheManager
 * works out the cache provider, connection string and file path from connection properties, and
 * releases the connections it holds. CacheQueryExecutor runs a parsed statement against a source
 * access or one it owns. For a SELECT it strips server-side function columns out of the SQL sent
 * to the cache, then rebuilds the result with FormulaBuilder formulas and ColumnMetadataResolver
 * metadata.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using EvdeFen.Sql;
namespace SqlFunctions
{

	internal class BulkRowsTable
	{

		/// <summary>
		/// Static, so every BulkRowsTable instance shares this one "LastResultInfo" table
		/// reference; CreateResultsTable uses it as the target.
		/// </summary>
		public static EvdeFen.Sql.SqlTable ResultsTable = new EvdeFen.Sql.SqlTable("LastResultInfo");

		/// <summary>
		/// Filled on the first GetResultInfoColumns call and then reused. Because it is public and
		/// never reset here, any column list assigned from outside replaces the built one.
		/// </summary>
		public ItemList<EvdeFen.Sql.ColumnInfo> ResultInfoColumns;

		private ProviderConnection2 connection;

		public BulkRowsTable(ProviderConnection2 connection)
		{
			this.connection = connection;
		}

		/// <summary>
		/// Builds the five fixed result columns at ordinals 0 to 4, then appends extra columns. A
		/// bulk-info extension, when present, supplies them; otherwise the ExternalBulkInfoColumns
		/// option does. The list is built once per instance, so extension or option changes made
		/// after the first call are not seen.
		/// </summary>
		public ItemList<EvdeFen.Sql.ColumnInfo> GetResultInfoColumns()
		{
			if (ResultInfoColumns == null)
			{
				ResultInfoColumns = new ItemList<EvdeFen.Sql.ColumnInfo>();
				ResultInfoColumns.Add(new EvdeFen.Sql.ColumnInfo(0, null, null, "LastResultInfo", "Success", 3, 1, 1, 0, false, false, false, true, false, false, false, null, null, null));
				ResultInfoColumns.Add(new EvdeFen.Sql.ColumnInfo(1, null, null, "LastResultInfo", "ErrorStatusCode", 16, 10, 10, 0, false, false, false, true, false, false, false, null, null, null));
				ResultInfoColumns.Add(new EvdeFen.Sql.ColumnInfo(2, null, null, "LastResultInfo", "ErrorMessage", 16, 2000, 2000, 0, false, false, false, true, false, false, false, null, null, null));
				ResultInfoColumns.Add(new EvdeFen.Sql.ColumnInfo(3, null, null, "LastResultInfo", "ErrorDescription", 16, 2000, 2000, 0, false, false, false, true, false, false, false, null, null, null));
				ResultInfoColumns.Add(new EvdeFen.Sql.ColumnInfo(4, null, null, "LastResultInfo", "AffectedRows", 11, 10, 11, 0, false, false, false, true, false, false, false, null, null, null));
				IColumnProvider bulkInfoProvider = connection.GetBulkInfoExtension();
				// A non-null extension takes precedence even when its GetColumns returns null, in
				// which case the option is never consulted and only the five fixed columns remain.
				if (bulkInfoProvider != null)
				{
					EvdeFen.Sql.ColumnInfo[] columnInfoArray = bulkInfoProvider.GetColumns();
					if (columnInfoArray != null)
					{
						for (int i = 0; i < columnInfoArray.Length; i++)
						{
							ResultInfoColumns.Add(columnInfoArray[i]);
						}
					}
				}
				else
				{
					Object option = connection.GetOption(EvdeFen.Sql.DbOptions.ExternalBulkInfoColumns);
					// The option may hold ready ColumnInfo objects or bare names. Any other value,
					// null included, adds no columns.
					if (option is EvdeFen.Sql.ColumnInfo[])
					{
						EvdeFen.Sql.ColumnInfo[] columnInfoArray = (EvdeFen.Sql.ColumnInfo[])option;
						for (int i = 0; i < columnInfoArray.Length; i++)
						{
							ResultInfoColumns.Add(columnInfoArray[i]);
						}
					}
					else if (option is string[])
					{
						string[] columnNames = (string[])option;
						for (int i = 0; i < columnNames.Length; i++)
						{
							// Each bare name becomes a column with type code 16 and size 255, the
							// same type code the ErrorStatusCode and message columns use.
							ResultInfoColumns.Add(new EvdeFen.Sql.ColumnInfo(columnNames[i], 16, 255));
						}
					}
				}
			}
			return ResultInfoColumns;
		}

		/// <summary>
		/// Returns the access that Locate picks for the table, so a "#CACHE" suffix gives a new
		/// transaction access and any other name gives the batch scheduler's access.
		/// </summary>
		public EvdeFen.Sql.IDataAccess GetDataAccess(EvdeFen.Sql.SqlTable table)
		{
			TableLocation location = Locate(table);
			if (location != null)
			{
				return location.Access;
			}
			return null;
		}

		/// <summary>
		/// The log shows the caller's full name, including any "#" suffix, while the query itself
		/// targets the name that Locate returns.
		/// </summary>
		public EvdeFen.Sql.IDataStatement CreateDataStatement(EvdeFen.Sql.SqlTable table)
		{
			connection.WriteMetaLog("Query data from BulkRows table:" + table.GetFullName(), 3);
			return CreateDataStatement(Locate(table));
		}

		/// <summary>
		/// Produces a plain "SELECT * FROM" over the bracket-quoted full name. The statement is
		/// created, not executed, so the caller owns running and closing it.
		/// </summary>
		private EvdeFen.Sql.IDataStatement CreateDataStatement(TableLocation location)
		{
			TextBuilder builder = new TextBuilder();
			builder.oS("SELECT * FROM ").oS(QuoteName(location));
			EvdeFen.Sql.SQLQuery query = new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(builder.ToString()), 1);
			return location.Access.CreateStatement(query);
		}

		public DataRow2[] QueryRowsByName(string table)
		{
			return QueryRows(new EvdeFen.Sql.SqlTable(table));
		}

		/// <summary>
		/// Requires the located access to be a VirtualDataAccess; the cast throws
		/// InvalidCastException for any other access type.
		/// </summary>
		public DataRow2[] QueryRows(EvdeFen.Sql.SqlTable table)
		{
			TableLocation location = Locate(table);
			connection.WriteMetaLog("Query data from BulkRows table:" + table.GetFullName(), 3);
            VirtualDataAccess table2 = (VirtualDataAccess)location.Access;
            return table2.GetTableRows(location.Table);
		}

		/// <summary>
		/// A virtual access is read straight from its in-memory table through CachedRowReader. Any
		/// other access runs SELECT * and hands both the statement and the result set to the
		/// reader, so they are not closed here.
		/// </summary>
		public RowReaderBase OpenCursor(EvdeFen.Sql.SqlTable table)
		{
			TableLocation location = Locate(table);
			connection.WriteMetaLog("Query data from BulkRows table:" + table.GetFullName(), 3);
			if (location.Access is VirtualDataAccess)
			{
                VirtualDataAccess table2 = (VirtualDataAccess)location.Access;
				return new CachedRowReader(table2.GetTable(location.Table, false));
			}
			EvdeFen.Sql.IDataStatement statement = CreateDataStatement(location);
			EvdeFen.Sql.IResultSet resultSet = location.Access.ExecuteQuery(statement, null, 0);
			return new ResultSetRowReader(statement, resultSet);
		}

		/// <summary>
		/// Only a CacheAccess can take a change list: the list is passed to the table's column map
		/// through AddFilter. A missing map raises "does not exist", and any other access raises
		/// "Feature is not supported."
		/// </summary>
		public void ApplyChanges(EvdeFen.Sql.SqlTable table, ObjectList changes)
		{
			TableLocation location = Locate(table);
			if (location.Access is CacheAccess)
			{
                CacheAccess table2 = (CacheAccess)location.Access;
				ColumnMap2 map = table2.FindTable(location.Table);
				if (map == null)
				{
					throw new ProviderException("", ErrorFactory2.b("The table [{0}] does not exist.", new Object[] { table.GetName() }));
				}
				map.AddFilter(changes);
				return;
			}
			throw new ProviderException("", ErrorFactory2.b("Feature is not supported.", Array.Empty<object>()));
		}

		public void InsertRows(EvdeFen.Sql.SqlTable table, DataRow2 row)
		{
			connection.WriteMetaLog("Insert data to BulkRows table:" + table.GetFullName(), 3);
			TableLocation location = Locate(table);
			if (location.Access is VirtualDataAccess)
			{
				InsertIntoVirtualTable(location, row);
				return;
			}
			EvdeFen.Sql.ColumnInfo[] array;
			try
			{
				array = location.Access.GetColumns(location.Table.GetCatalog(), location.Table.GetSchema(), location.Table.GetName());
			}
			catch (Exception ex)
			{
				throw new ProviderException("", ProviderException2.GetExceptionMessage(ex), ex);
			}
			// Without column metadata no INSERT can be built, so an empty or null column list is
			// an error rather than an empty insert.
			if (array == null || array.Length == 0)
			{
				throw ErrorFactory2.d("", "Unable to retrieve columns for table [{0}].", new Object[] { location.Table.GetFullName() });
			}
			TextBuilder columnList = new TextBuilder();
			TextBuilder valueList = new TextBuilder();
			EvdeFen.Sql.QueryParameterCollection parameterCollection = new EvdeFen.Sql.QueryParameterCollection();
			foreach (EvdeFen.Sql.ColumnInfo column in array)
			{
				// The column list and the value list get their ", " separators in the same step,
				// so the two stay aligned by position.
				if (columnList.P() > 0)
				{
					columnList.oS(", ");
					valueList.oS(", ");
				}
				string columnName = column.GetColumnName();
				columnList.oS("[" + columnName + "]");
				// The parameter name is the collection's size before the Add, so parameters are
				// numbered "0", "1", "2" in column order and match the @-placeholders.
				string o = Convert.ToString(parameterCollection.Size());
				valueList.oS("@" + o);
				int dataType = column.GetDataType();
				// The row value is converted according to the column's data type code; see
				// ConvertValue for the one code that is changed.
				Object obj = ConvertValue(row.UM(columnName), dataType, 0);
				parameterCollection.Add(new EvdeFen.Sql.QueryParameter(o, column.GetDataType(), obj));
			}
			EvdeFen.Sql.SqlParser statement = EvdeFen.Sql.SqlParser.Parse("INSERT INTO " + QuoteName(location) + " (" + columnList.ToString() + ") VALUES (" + valueList.ToString() + ")");
			EvdeFen.Sql.IDataStatement statement2 = null;
			EvdeFen.Sql.IResultSet resultSet = null;
			try
			{
				QueryRewriter.s(statement, parameterCollection, connection.GetTimeFormats());
				EvdeFen.Sql.SQLQuery query = new EvdeFen.Sql.SQLQuery(statement, 1);
				statement2 = location.Access.CreateStatement(query);
				resultSet = location.Access.ExecuteQuery(statement2, parameterCollection, -100);
			}
			catch (Exception ex)
			{
				// The failure is logged and rethrown. The finally block still closes the result
				// set and then the statement, whichever of them were created.
				connection.WriteMetaLog(ProviderException2.GetExceptionMessage(ex), 3);
				throw ex;
			}
			finally
			{
				if (resultSet != null)
				{
					resultSet.Close();
				}
				if (statement2 != null)
				{
					statement2.Close();
				}
			}
		}

		/// <summary>
		/// The virtual path clears the map's source tables, and does nothing when the map is
		/// missing. The SQL path runs DELETE FROM and only logs failures without rethrowing, unlike
		/// insert, create and drop.
		/// </summary>
		public void ClearRows(EvdeFen.Sql.SqlTable table)
		{
			connection.WriteMetaLog("Clear data from BulkRows table:" + table.GetFullName(), 3);
			TableLocation location = Locate(table);
			if (location.Access is VirtualDataAccess)
			{
                VirtualDataAccess access = (VirtualDataAccess)location.Access;
				ColumnMap2 map = access.FindTable(location.Table);
				if (map != null)
				{
					map.ClearSourceTables();
					return;
				}
			}
			else
			{
				string query = "DELETE FROM " + QuoteName(location);
				EvdeFen.Sql.IDataStatement statement = null;
				EvdeFen.Sql.IResultSet resultSet = null;
				try
				{
					statement = location.Access.CreateStatement(new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(query), 1));
					resultSet = location.Access.ExecuteQuery(statement, null, 0);
				}
				catch (Exception ex)
				{
					connection.WriteMetaLog(ProviderException2.GetExceptionMessage(ex), 3);
				}
				finally
				{
					if (resultSet != null)
					{
						resultSet.Close();
					}
					if (statement != null)
					{
						statement.Close();
					}
				}
			}
		}

		public void CreateTableByName(string table, EvdeFen.Sql.ColumnInfo[] columns)
		{
			CreateBulkTable(new EvdeFen.Sql.SqlTable(table), columns);
		}

		/// <summary>
		/// Does nothing when TableOperations2 reports the table as existing, so the columns of an
		/// existing table are never compared with or altered to match the given columns. Otherwise
		/// each ColumnInfo becomes a definition holding its name, SQL type, size and scale, and the
		/// built CREATE TABLE text is parsed again before it is executed.
		/// </summary>
		public void CreateBulkTable(EvdeFen.Sql.SqlTable table, EvdeFen.Sql.ColumnInfo[] columns)
		{
			connection.WriteMetaLog("Create BulkRows table:" + table.GetFullName(), 3);
			TableLocation location = Locate(table);
			if (TableOperations2.TableExists(location.Access, location.Table))
			{
				return;
			}
			EvdeFen.Sql.SqlCreateTableStatement sqlCreateTableStatement = new EvdeFen.Sql.SqlCreateTableStatement(null);
			sqlCreateTableStatement.SetTable(location.Table);
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition> definitions = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition>();
			foreach (EvdeFen.Sql.ColumnInfo columnInfo in columns)
			{
				EvdeFen.Sql.SqlColumnDefinition sqlColumnDefinition = new EvdeFen.Sql.SqlColumnDefinition();
				sqlColumnDefinition.ColumnName = columnInfo.GetColumnName();
				sqlColumnDefinition.DataType = EvdeFen.Sql.SqlUtilities.GetSqlType(columnInfo.GetDataType());
				sqlColumnDefinition.ColumnSize = Convert.ToString(columnInfo.GetColumnSize());
				// Size and scale are stored as strings because SqlColumnDefinition holds them as
				// text.
				sqlColumnDefinition.Scale = Convert.ToString(columnInfo.GetScale());
				definitions.Add(sqlColumnDefinition);
			}
			sqlCreateTableStatement.SetColumnDefinition(definitions);
			EvdeFen.Sql.SqlParser sqlParser = EvdeFen.Sql.SqlParser.Parse(EvdeFen.Sql.SqlBuilder.CreateBuilder().Build(sqlCreateTableStatement));
			EvdeFen.Sql.IDataStatement statement = null;
			EvdeFen.Sql.IResultSet resultSet = null;
			try
			{
				statement = location.Access.CreateStatement(new EvdeFen.Sql.SQLQuery(sqlParser, 1));
				resultSet = location.Access.ExecuteQuery(statement, null, 0);
			}
			catch (Exception ex)
			{
				connection.WriteMetaLog(ProviderException2.GetExceptionMessage(ex), 3);
				throw ex;
			}
			finally
			{
				if (resultSet != null)
				{
					resultSet.Close();
				}
				if (statement != null)
				{
					statement.Close();
				}
			}
		}

		/// <summary>
		/// Uses the cached result-info list, so extension or option columns are included, and
		/// creates the table only if it does not exist yet.
		/// </summary>
		public void CreateResultsTable()
		{
			connection.WriteMetaLog("Create BulkRows Results table.", 3);
			ItemList<EvdeFen.Sql.ColumnInfo> columns = GetResultInfoColumns();
			CreateBulkTable(ResultsTable, columns.f(typeof(EvdeFen.Sql.ColumnInfo)));
		}

		/// <summary>
		/// Builds the same five fixed columns as GetResultInfoColumns, but fresh on each call and
		/// followed by the caller's columns instead of extension or option columns;
		/// ResultInfoColumns is left untouched. A null argument yields just the five.
		/// </summary>
		public EvdeFen.Sql.ColumnInfo[] BuildResultColumns(EvdeFen.Sql.ColumnInfo[] columns)
		{
			ItemList<EvdeFen.Sql.ColumnInfo> result = new ItemList<EvdeFen.Sql.ColumnInfo>();
			result.Add(new EvdeFen.Sql.ColumnInfo(0, null, null, "LastResultInfo", "Success", 3, 1, 1, 0, false, false, false, true, false, false, false, null, null, null));
			result.Add(new EvdeFen.Sql.ColumnInfo(1, null, null, "LastResultInfo", "ErrorStatusCode", 16, 10, 10, 0, false, false, false, true, false, false, false, null, null, null));
			result.Add(new EvdeFen.Sql.ColumnInfo(2, null, null, "LastResultInfo", "ErrorMessage", 16, 2000, 2000, 0, false, false, false, true, false, false, false, null, null, null));
			result.Add(new EvdeFen.Sql.ColumnInfo(3, null, null, "LastResultInfo", "ErrorDescription", 16, 2000, 2000, 0, false, false, false, true, false, false, false, null, null, null));
			result.Add(new EvdeFen.Sql.ColumnInfo(4, null, null, "LastResultInfo", "AffectedRows", 11, 10, 11, 0, false, false, false, true, false, false, false, null, null, null));
			if (columns != null)
			{
				EvdeFen.Sql.ColumnInfo[] array = columns;
				foreach (EvdeFen.Sql.ColumnInfo item in array)
				{
					result.Add(item);
				}
			}
			return result.f(typeof(EvdeFen.Sql.ColumnInfo));
		}

		/// <summary>
		/// Because CreateBulkTable skips existing tables, a "LastResultInfo" table that already
		/// exists keeps its old columns whatever is passed here.
		/// </summary>
		public void WriteResultInfo(EvdeFen.Sql.ColumnInfo[] columns)
		{
			CreateTableByName("LastResultInfo", BuildResultColumns(columns));
		}

		public bool TableExistsByName(string tableName)
		{
			return TableExists(new EvdeFen.Sql.SqlTable(tableName));
		}

		/// <summary>
		/// Existence is judged by column metadata: any exception, a null result or zero columns all
		/// count as "does not exist".
		/// </summary>
		public bool TableExists(EvdeFen.Sql.SqlTable table)
		{
			TableLocation location = Locate(table);
			EvdeFen.Sql.ColumnInfo[] array;
			try
			{
				array = location.Access.GetColumns(location.Table.GetCatalog(), location.Table.GetSchema(), location.Table.GetName());
			}
			catch (Exception)
			{
				return false;
			}
			if (array == null || array.Length == 0)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// The virtual path removes the map from its access and does nothing when no map is found.
		/// The SQL path runs DROP TABLE, and a failure is logged and rethrown.
		/// </summary>
		public void DropTable(EvdeFen.Sql.SqlTable table)
		{
			connection.WriteMetaLog("Drop BulkRows table:" + table.GetFullName(), 3);
			TableLocation location = Locate(table);
			if (location.Access is VirtualDataAccess)
			{
                VirtualDataAccess access = (VirtualDataAccess)location.Access;
				ColumnMap2 map = access.FindTable(location.Table);
				if (map != null)
				{
					access.RemoveTable(map);
					return;
				}
			}
			else
			{
				String query = "DROP TABLE " + QuoteName(location);
				EvdeFen.Sql.IResultSet resultSet = null;
				EvdeFen.Sql.IDataStatement statement = null;
				try
				{
					statement = location.Access.CreateStatement(new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(query), 1));
					resultSet = location.Access.ExecuteQuery(statement, null, 0);
				}
				catch (Exception ex)
				{
					connection.WriteMetaLog(ProviderException2.GetExceptionMessage(ex), 3);
					throw ex;
				}
				finally
				{
					if (resultSet != null)
					{
						resultSet.Close();
					}
					if (statement != null)
					{
						statement.Close();
					}
				}
			}
		}

		public void Reset()
		{
		}

		/// <summary>
		/// The text after the last "#" picks the access. A CACHE match uses a new transaction from
		/// CreateTransaction(false). A TEMP match, a name without "#" or any other suffix uses the
		/// batch scheduler's access. The name is rewritten only on a TEMP or CACHE match; otherwise
		/// the "#" part stays in the table name.
		/// </summary>
		private TableLocation Locate(EvdeFen.Sql.SqlTable table)
		{
			String name = table.GetName();
			int length = name.LastIndexOf("#");
			EvdeFen.Sql.IDataAccess iDataAccess = null;
			if (length > -1)
			{
				String connectionReference = StringHelper.Y(name, length + 1);
				if (StringUtil2.cF(connectionReference, "TEMP"))
				{
					name = StringHelper.e(name, 0, length);
				}
				else if (StringUtil2.ch(connectionReference, "CACHE"))
				{
					iDataAccess = connection.CreateTransaction(false);
					name = StringHelper.e(name, 0, length);
				}
			}
			if (iDataAccess == null)
			{
				iDataAccess = connection.GetBatchScheduler().k();
			}
			// Catalog and schema come unchanged from the caller's table; only the name part is
			// replaced.
			EvdeFen.Sql.SqlTable table2 = new EvdeFen.Sql.SqlTable(table.GetCatalog(), table.GetSchema(), name, name);
			string fullName = table2.GetFullName();
			return new TableLocation(iDataAccess, table2, fullName);
		}

		/// <summary>
		/// Appends one row to an in-memory table by filling a value list indexed by the map's
		/// column positions. Every name in the row is registered with AddName before the list is
		/// sized, so names the map did not know yet still get a slot inside the list. Slots for map
		/// columns absent from the row keep whatever Resize leaves there.
		/// </summary>
		private void InsertIntoVirtualTable(TableLocation location, DataRow2 row)
		{
            CacheAccess table = (CacheAccess)location.Access;
			ColumnMap2 map = table.FindTable(location.Table);
			if (map == null)
			{
				throw new ProviderException("", ErrorFactory2.b("The table [{0}] does not exist.", new Object[] { location.Table.GetName() }));
			}
			if (row.BA())
			{
				// In this branch the row exposes a name-to-index hashtable: each key is a column
				// name and its value is the position used to read that value from the row.
				Hashtable hashtable = row.BZ();
				IEnumerator enumerator = hashtable.Keys.GetEnumerator();
				while (enumerator.MoveNext())
				{
					Object value = enumerator.Current;
					map.AddName((string)value);
				}
                // The list is sized after all AddName calls so that its length matches the column
                // count that now includes the new names.
                ObjectList values = new ObjectList(map.GetColumnCount());
                values.Resize(map.GetColumnCount());
                IEnumerator enumerator2 = hashtable.Keys.GetEnumerator();
				while (enumerator2.MoveNext())
				{
					Object value = enumerator2.Current;
					string text2 = (string)value;
					int num = map.FindIndex(text2);
					string text3 = row.UM((int)hashtable[value]);
					values.ReplaceAt(num, text3);
				}
				map.AddFilter(values);
				return;
			}
			// In this branch the row gives its column names as an array, and each value is read by
			// name.
			string[] array = row.BV();
			int num2 = array.Length;
			for (int j = 0; j < num2; j++)
			{
				map.AddName(array[j]);
			}
            ObjectList values2 = new ObjectList(map.GetColumnCount());
            values2.Resize(map.GetColumnCount());
            for (int k = 0; k < num2; k++)
			{
				int num3 = map.FindIndex(array[k]);
				string text4 = row.UM(array[k]);
				values2.ReplaceAt(num3, text4);
			}
			map.AddFilter(values2);
		}

		/// <summary>
		/// Uses square brackets as the delimiters around each part of the full name.
		/// </summary>
		private static string QuoteName(TableLocation table)
		{
			return table.Table.GetFullName('[', ']');
		}

		private Object ConvertValue(string s, int type, int size)
		{
			// Only type code 3 is converted; every other type code returns the input string
			// unchanged, and the size argument does not affect the result.
			if (type == 3)
			{
				// The strings "1", "y", "yes", "true" and "T" count as true. Every other string,
				// including "0", counts as false. A null s stays null.
				if (s == null)
				{
					return null;
				}
				if (s.Equals("1") || StringHelper.n(s, "y") || StringHelper.n(s, "yes") || StringHelper.n(s, "true") || StringHelper.n(s, "T"))
				{
					return true;
				}
				return false;
			}
			return s;
		}

		/// <summary>
		/// Immutable result of Locate: the chosen access, the rewritten table and that table's full
		/// name as computed when the location was created.
		/// </summary>
		private sealed class TableLocation
		{
			public readonly EvdeFen.Sql.IDataAccess Access;

			public readonly EvdeFen.Sql.SqlTable Table;

			public readonly string FullName;

			public TableLocation(EvdeFen.Sql.IDataAccess access, EvdeFen.Sql.SqlTable table, string fullName)
			{
				Access = access;
				Table = table;
				FullName = fullName;
			}
		}
	}

	internal partial class CacheManager
	{

		/// <summary>
		/// Default file name that ResolveCacheFilePath and GetCacheConnectionString join onto a
		/// location.
		/// </summary>
		public string CacheFileName = "cache.db";

		private ProviderConnection2 connection;

		private DataAccessFactory dataAccessFactory;

		private VirtualDataAccess cacheDatabase;

		private ConnectionHolder connectionHolder;

		private MetadataFile metadataFile;

		private int state = -1;

		/// <summary>
		/// Static and set to ProviderConnection2.SharedLock, so the file probe in
		/// ResolveCacheFilePath is serialized with any other code that locks on that same object.
		/// </summary>
		private static object syncRoot = ProviderConnection2.SharedLock;

		public CacheManager(ProviderConnection2 connection)
		{
			this.connection = connection;
		}

		public void Initialize()
		{
		}

		/// <summary>
		/// Each step except the last is wrapped in its own try, so one failing disconnect or flush
		/// does not stop the later ones. Fetching the metadata connection first runs its 30-minute
		/// expiry check. An exception from DisconnectAll is not caught and reaches the caller.
		/// </summary>
		public void CloseConnections()
		{
			if (connectionHolder != null)
			{
				try
				{
					connectionHolder.GetConnection().Disconnect();
				}
				catch (Exception)
				{
				}
			}
			if (metadataFile != null)
			{
				try
				{
					metadataFile.GetMetadataConnection().Disconnect();
				}
				catch (Exception)
				{
				}
			}
			if (cacheDatabase != null)
			{
				try
				{
					cacheDatabase.FlushTables();
				}
				catch (Exception)
				{
				}
			}
			if (dataAccessFactory != null)
			{
				dataAccessFactory.DisconnectAll();
			}
		}

		/// <summary>
		/// Created lazily on first call with no locking, then the same instance is returned.
		/// </summary>
		public VirtualDataAccess GetCacheDatabase()
		{
			if (cacheDatabase == null)
			{
				cacheDatabase = new VirtualDataAccess(connection, null);
			}
			return cacheDatabase;
		}

		/// <summary>
		/// Returns early with the cache file name joined onto a location derived from the
		/// connection. Otherwise it probes whether a file named after the executing assembly plus
		/// ".db" can be opened for read and write. If that fails, or if the assembly is in the
		/// global assembly cache, the path falls back to a fixed subfolder of the user's
		/// ApplicationData, which is created if missing. Any error there gives an empty string.
		/// </summary>
		public string ResolveCacheFilePath()
		{
			string text = "";
			string location = StringUtil2.gQ(this.connection.GetLocation());
			string fallbackLocation = StringUtil2.QD(this.connection.GetLocation(), false);
			if (!StringUtil2.ge(location))
			{
				return StringUtil2.k(location, this.CacheFileName);
			}
			if (!StringUtil2.ge(fallbackLocation))
			{
				StringUtil2.k(fallbackLocation, this.CacheFileName);
			}
			string name = "cache.db";
			bool flag = false;
			bool flag2 = false;
			FileStream fileStream = null;
			// The success flag is set only after File.Open succeeds. A file that did not exist
			// before the probe is deleted again after closing, so the probe leaves no new file
			// behind.
			lock (syncRoot)
			{
				try
				{
					Assembly executingAssembly = Assembly.GetExecutingAssembly();
					name = executingAssembly.GetName().Name + ".db";
					if (!executingAssembly.GlobalAssemblyCache)
					{
						text = StringUtil2.QD(name, true);
						flag2 = !File.Exists(text);
						fileStream = File.Open(text, FileMode.OpenOrCreate, FileAccess.ReadWrite);
						flag = true;
					}
				}
				catch (Exception)
				{
				}
				finally
				{
					if (fileStream != null)
					{
						fileStream.Close();
						try
						{
							if (flag2)
							{
								File.Delete(text);
							}
						}
						catch
						{
						}
					}
				}
			}
			// Reached when the assembly is in the global assembly cache or the probe threw. The
			// file name still comes from the assembly name when that part succeeded, otherwise it
			// stays "cache.db".
			if (!flag)
			{
				try
				{
					string path = "CData";
					string path2 = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
					string path3 = Path.Combine(path2, path);
					text = Path.Combine(path3, name);
					if (!Directory.Exists(path3))
					{
						Directory.CreateDirectory(path3);
					}
				}
				catch (Exception)
				{
					text = "";
				}
			}
			return text;
		}

		/// <summary>
		/// A null or empty "cacheprovider" property falls back to the platform default provider.
		/// </summary>
		public string GetCacheProvider()
		{
			string text = null;
			text = connection.GetConnectionProperty("cacheprovider");
			if (text == null || text.Length <= 0)
			{
				return GetDefaultProvider();
			}
			return text;
		}

		/// <summary>
		/// An explicit "cacheconnection" value is returned as is. A "data source=file:" string is
		/// built only when the provider equals the default, compared in lower case, and a cache
		/// location is set. A failure while joining CacheFileName onto the location is ignored, and
		/// the location is then used unchanged.
		/// </summary>
		public string GetCacheConnectionString()
		{
			string provider = GetCacheProvider();
			string text = connection.GetConnectionProperty("cacheconnection");
			if (StringUtil2.ge(text))
			{
				string location = GetCacheLocation();
				if (provider.ToLower().Equals(GetDefaultProvider().ToLower()) && !StringUtil2.ge(location))
				{
					try
					{
						location = StringUtil2.m(location, CacheFileName);
					}
					catch (Exception)
					{
					}
					text = "data source=file:" + location;
				}
			}
			return text;
		}

		/// <summary>
		/// When the platform check matches Mac or Unix, the Microsoft.Data.Sqlite provider is
		/// chosen; every other platform gets the other SQLite client type name.
		/// </summary>
		private static string GetDefaultProvider()
		{
			string platform = StringUtil2.P();
			if (StringUtil2.ch("Mac", platform) || StringUtil2.ch("Unix", platform))
			{
				return "Microsoft.Data.Sqlite";
			}
			return "Community.CsharpSqlite.SQLiteClient.SqliteConnection";
		}

		private string GetCacheLocation()
		{
			string text = connection.GetConnectionProperty("cachelocation");
			if (!StringUtil2.ge(text))
			{
				text = StringUtil2.QB(text);
			}
			return text;
		}
	}
	internal class ConnectionHolder
	{
		private CacheConnection connection;

		public CacheConnection GetConnection()
		{
			return connection;
		}
	}
	internal class MetadataFile
	{
		private CacheConnection connection;

		private string fileName;

		/// <summary>
		/// A file last accessed more than 30 minutes ago is deleted, with the connection
		/// disconnected before and reconnected after. For example, a file accessed 45 minutes ago
		/// is removed, while one accessed 10 minutes ago is kept. A failed delete is rethrown as a
		/// CacheException and leaves the connection disconnected.
		/// </summary>
		public void ExpireStaleFile(CacheConnection connection, string fN)
		{
			FileInfo fi = new FileInfo(fN);
			if (fi.Exists)
			{
				if (DateTime.Now.Subtract(fi.LastAccessTime).TotalMinutes > 30.0)
				{
					if (connection != null)
					{
						connection.Disconnect();
					}
					try
					{
						fi.Delete();
					}
					catch (Exception ex)
					{
						throw ErrorFactory2.d("CacheException", "The metadata used for additional design-time integration could not be loaded.", new Object[] { ex.Message });
					}
					if (connection != null)
					{
						connection.Connect();
					}
				}
			}
			// A new FileInfo is created because the first one can still report the state from
			// before the delete. Touching LastAccessTime restarts the 30-minute window on every
			// call, so regular use keeps the file alive.
			fi = new FileInfo(fN);
			if (fi.Exists)
			{
				fi.LastAccessTime = DateTime.Now;
			}
		}

		/// <summary>
		/// Every call runs the expiry check first, so the returned connection may have just been
		/// reconnected against a recreated file.
		/// </summary>
		public CacheConnection GetMetadataConnection()
		{
			ExpireStaleFile(connection, fileName);
			return connection;
		}
	}
	internal sealed class ExpiringValue
	{
		public long CreatedAt;

		public object Payload;

		/// <summary>
		/// CreatedAt is in Unix milliseconds and duration is in seconds. For example, CreatedAt
		/// 1,000,000 with a current time of 1,005,000 and a duration of 5 gives 5000 &gt;= 5000, so
		/// the value counts as expired: the boundary is inclusive.
		/// </summary>
		public bool IsExpired(int duration)
		{
			return SystemHelpers.NowUnixMillis() - CreatedAt >= duration * 1000;
		}
	}

	internal class CacheQueryExecutor : SqlStatementExecutor
	{

		internal static readonly EvdeFen.Sql.IFunctionResolver FunctionResolver = new ServerFunctionResolver();

		/// <summary>
		/// ExpandServerFunctionColumns, FormulaBuilder and ServerFunctionResolver all match against
		/// this one list, so adding or removing a name changes all three together.
		/// </summary>
		public static readonly string[] ServerSideFunctionNames = new string[] { "JSON_EXTRACT", "JSON_AVG", "JSON_COUNT", "JSON_MAX", "JSON_MIN", "JSON_SUM", "XML_EXTRACT", "EXPR" };

		private ReplicationOptions settings;

		/// <summary>
		/// Created in PrepareQuery only when no source access was set, and disconnected and cleared
		/// in CloseStatement. A source access given through SetSourceAccess is never disconnected
		/// here.
		/// </summary>
		private EvdeFen.Sql.IDataAccess ownedAccess;

		private EvdeFen.Sql.IDataAccess sourceAccess;

		private EvdeFen.Sql.SqlParser expandedParser;

		/// <summary>
		/// Built once per executor and keyed by lower-cased table name; later calls reuse it even
		/// if the parser changes.
		/// </summary>
		private TypedHashtable<string, ColumnInfoCollection> schemaCache;

		public CacheQueryExecutor()
		{
		}

		/// <summary>
		/// Must be called before PrepareQuery to stop an owned transaction from being created; once
		/// set, it takes precedence over any owned access.
		/// </summary>
		public void SetSourceAccess(EvdeFen.Sql.IDataAccess connection)
		{
			sourceAccess = connection;
		}

		public override void CloseStatement()
		{
			if (ownedAccess != null)
			{
				ownedAccess.Disconnect();
			}
			ownedAccess = null;
			base.CloseStatement();
		}

		/// <summary>
		/// For each source table of the statement, a null catalog or schema is filled in from the
		/// connection's cache defaults, and the active access is asked for the columns. Tables with
		/// no columns are left out, so the cache can be empty. Needs PrepareQuery to have run first
		/// so that an access exists.
		/// </summary>
		protected internal override TypedHashtable<string, ColumnInfoCollection> GetTableCache()
		{
			if (schemaCache == null)
			{
				TypedHashtable<string, ColumnInfoCollection> tables = new TypedHashtable<string, ColumnInfoCollection>();
				EvdeFen.Sql.SqlTable[] sourceTables = EvdeFen.Sql.SqlUtilities.GetSourceTables(Parser.GetStatement()).ToArray();
				EvdeFen.Sql.SqlTable[] array = sourceTables;
				foreach (EvdeFen.Sql.SqlTable sqlTable in array)
				{
					string catalog = sqlTable.GetCatalog();
					string schema = sqlTable.GetSchema();
					string name = sqlTable.GetName();
					if (catalog == null)
					{
						catalog = Connection.GetCacheCatalog();
					}
					if (schema == null)
					{
						schema = Connection.GetCacheSchema();
					}
					EvdeFen.Sql.ColumnInfo[] array2 = GetActiveAccess().GetColumns(catalog, schema, name);
					if (array2 != null && array2.Length != 0)
					{
						tables.Put(sqlTable.GetName().ToLower(), new ColumnInfoCollection(array2));
					}
				}
				schemaCache = tables;
			}
			return schemaCache;
		}

		/// <summary>
		/// The permission check applies only once IsInitialized is true. A SELECT must also have a
		/// parsed statement.
		/// </summary>
		protected internal override void BeforePrepare()
		{
			base.BeforePrepare();
			if (IsInitialized && !Connection.HasPermission(CacheOperations.CacheFlag))
			{
				throw ErrorFactory2.d("CacheQueryStatement", "The provider does not allow the \"{0}\" operation.", new Object[] { "CACHE QUERY" });
			}
			if (Parser == null)
			{
				throw ErrorFactory2.d("ExecutionException", "Invalid query [{0}].", new Object[] { "<NULL>" });
			}
			if (Parser.GetStatementType() == EvdeFen.Sql.StatementType.SELECT && Parser.GetStatement() == null)
			{
				throw ErrorFactory2.d("ExecutionException", "Invalid query [{0}].", new Object[] { Parser.GetOriginal() });
			}
		}

		/// <summary>
		/// Loads the cache settings that ExecuteSelect needs for name normalization, so
		/// PrepareQuery must run before ExecuteCore. It opens its own transaction only when none
		/// exists yet.
		/// </summary>
		protected internal override void PrepareQuery()
		{
			settings = Connection.GetCacheSettings();
			if (sourceAccess == null && ownedAccess == null)
			{
				ownedAccess = Connection.CreateTransaction(true);
				ownedAccess.Connect();
			}
		}

		protected internal override EvdeFen.Sql.IResultSet ExecuteCore()
		{
			if (Parser.GetSelect() is EvdeFen.Sql.SqlSelectStatement)
			{
				return ExecuteSelect();
			}
			return ExecuteOther();
		}

		/// <summary>
		/// The result is wrapped by the base class first, and that wrapped result set is then
		/// passed to the connection's evaluator together with the statement table and the parser.
		/// </summary>
		protected internal override EvdeFen.Sql.IResultSet WrapResultSet(EvdeFen.Sql.IResultSet resultSetFromCache)
		{
			resultSetFromCache = base.WrapResultSet(resultSetFromCache);
			Connection.GetEvaluator().f(ResolveStatementTable(), Parser, resultSetFromCache);
			return resultSetFromCache;
		}

		/// <summary>
		/// Non-SELECT statements are sent through unchanged, using the executor's own ParseMode and
		/// ExecutionMode.
		/// </summary>
		private EvdeFen.Sql.IResultSet ExecuteOther()
		{
			Statement = GetActiveAccess().CreateStatement(new EvdeFen.Sql.SQLQuery(Parser, ParseMode));
			return GetActiveAccess().ExecuteQuery(Statement, Parameters, ExecutionMode);
		}

		/// <summary>
		/// Steps: require a non-empty schema cache, expand the select list into expandedParser and
		/// normalize it, then drop server-side function columns into sqlParser. A clone of
		/// sqlParser with shortened column names and the cache schema applied is what runs.
		/// Metadata analysis failures are swallowed and leave the array null, in which case
		/// ColumnMetadataResolver falls back to the result set's metadata.
		/// </summary>
		private EvdeFen.Sql.IResultSet ExecuteSelect()
		{
			GetTableCache();
			if (schemaCache == null || schemaCache.GetCount() == 0)
			{
				throw ErrorFactory2.d("ExecutionException", "Unable to get schema.", Array.Empty<object>());
			}
			expandedParser = AsteriskExpander.X(Parser, schemaCache, (SqlStatementExecutor)null);
			NormalizeStatement(expandedParser);
			EvdeFen.Sql.SqlParser sqlParser = ExpandServerFunctionColumns(expandedParser);
			EvdeFen.Sql.ColumnInfo[] array = null;
			// Cloned so that sqlParser keeps the un-normalized column list that is later passed to
			// ColumnMetadataResolver.
			EvdeFen.Sql.SqlParser sqlParser2 = (EvdeFen.Sql.SqlParser)sqlParser.Clone();
			sqlParser2 = NormalizeColumnNames(sqlParser2, settings.ColumnNameMaxSize, settings.ColumnNameIncludeVowels);
			sqlParser2 = NormalizeObjectNames(sqlParser2, Connection.GetCacheSchema());
			Statement = GetActiveAccess().CreateStatement(new EvdeFen.Sql.SQLQuery(sqlParser2, 1));
			EvdeFen.Sql.IResultSet resultSet = GetActiveAccess().ExecuteQuery(Statement, Parameters, ExecutionMode);
			try
			{
				ColumnMetaAnalyzer analyzer = new ColumnMetaAnalyzer((EvdeFen.Sql.IDataConnection)Connection, expandedParser.GetStatement());
				array = analyzer.GetMetaInfos().f(typeof(EvdeFen.Sql.ColumnInfo));
			}
			catch (Exception)
			{
			}
			FormulaBuilder formulaBuilder = new FormulaBuilder();
			ColumnMetadataResolver iSchemaColumns = new ColumnMetadataResolver(expandedParser.GetStatement().GetColumns(), sqlParser.GetStatement().GetColumns(), array, resultSet.GetMetadata());
			return new ResultSetBuilder(Connection, resultSet).ApplyJoinOrder(formulaBuilder, iSchemaColumns, expandedParser.GetStatement(), true).GetResultSet();
		}

		/// <summary>
		/// A source access wins; otherwise the owned access is used, which is null before
		/// PrepareQuery.
		/// </summary>
		private EvdeFen.Sql.IDataAccess GetActiveAccess()
		{
			if (sourceAccess != null)
			{
				return sourceAccess;
			}
			return ownedAccess;
		}

		/// <summary>
		/// Replaces each formula column whose name is in ServerSideFunctionNames with those of its
		/// parameters that are plain columns; constants and nested expressions among them are
		/// dropped. For example, JSON_EXTRACT(doc, '$.a'), id becomes doc, id. Other formulas and
		/// plain columns are kept in order. The input parser is cloned and left unchanged.
		/// </summary>
		private static EvdeFen.Sql.SqlParser ExpandServerFunctionColumns(EvdeFen.Sql.SqlParser parser)
		{
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columnList = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = parser.GetStatement().GetColumns();
			foreach (EvdeFen.Sql.SqlColumn column in columns)
			{
				if (column is EvdeFen.Sql.SqlFormulaColumn)
				{
					EvdeFen.Sql.SqlFormulaColumn sqlFormulaColumn = (EvdeFen.Sql.SqlFormulaColumn)column;
					string columnName = sqlFormulaColumn.GetColumnName();
					EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> parameters = sqlFormulaColumn.GetParameters();
					bool flag = true;
					for (int i = 0; i < ServerSideFunctionNames.Length; i++)
					{
						if (StringUtil2.ch(ServerSideFunctionNames[i], columnName))
						{
							foreach (EvdeFen.Sql.SqlExpression item in parameters)
							{
								if (item is EvdeFen.Sql.SqlColumn)
								{
									columnList.Add((EvdeFen.Sql.SqlColumn)item);
								}
							}
							flag = false;
						}
					}
					if (flag)
					{
						columnList.Add(column);
					}
				}
				else
				{
					columnList.Add(column);
				}
			}
			EvdeFen.Sql.SqlParser sqlParser = (EvdeFen.Sql.SqlParser)parser.Clone();
			sqlParser.GetStatement().SetColumns(columnList);
			return sqlParser;
		}

		/// <summary>
		/// Changes the parser only when a positive maximum length is set or vowels are to be
		/// removed; with maxSize 0 and includeVowels true it returns the same parser. Otherwise it
		/// modifies a clone, never the input.
		/// </summary>
		private static EvdeFen.Sql.SqlParser NormalizeColumnNames(EvdeFen.Sql.SqlParser parser, int maxSize, bool includeVowels)
		{
			if (maxSize > 0 || !includeVowels)
			{
				parser = (EvdeFen.Sql.SqlParser)parser.Clone();
				ColumnNameNormalizer normalizer = new ColumnNameNormalizer();
				normalizer.SetMaxNameLength(maxSize);
				normalizer.SetRemoveVowels(!includeVowels);
				normalizer.Modify(parser);
			}
			return parser;
		}

		/// <summary>
		/// Applies the cache schema as the default schema on a clone, with no default catalog.
		/// </summary>
		private static EvdeFen.Sql.SqlParser NormalizeObjectNames(EvdeFen.Sql.SqlParser parser, string schema)
		{
			if (!StringUtil2.ge(schema))
			{
				parser = (EvdeFen.Sql.SqlParser)parser.Clone();
				ObjectNameNormalizer normalizer = new ObjectNameNormalizer();
				normalizer.SetReplaceMask(7);
				normalizer.SetDefaultCatalog(null);
				normalizer.SetDefaultSchema(schema);
				normalizer.Modify(parser);
			}
			return parser;
		}
	}

	/// <summary>
	/// Turns select columns into formulas for the final result. Constants give no formula. Listed
	/// server-side functions get formulas over their recursively built arguments: JSON_EXTRACT,
	/// JSON_COUNT, JSON_SUM, JSON_MIN and JSON_MAX get a JsonFormula named as the column spells it,
	/// while JSON_AVG, XML_EXTRACT and EXPR get a FunctionFormula named with the list's spelling.
	/// </summary>
	internal sealed class FormulaBuilder : FormulaBuilder2
	{
		protected internal override EvdeFen.Sql.IFormula BuildConstant(EvdeFen.Sql.SqlConstantColumn a)
		{
			return null;
		}

		protected internal override EvdeFen.Sql.IFormula BuildFormulaColumn(EvdeFen.Sql.SqlFormulaColumn a)
		{
			string text = a.GetColumnName();
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> parameters = a.GetParameters();
			for (int i = 0; i < CacheQueryExecutor.ServerSideFunctionNames.Length; i++)
			{
				if (StringUtil2.ch(CacheQueryExecutor.ServerSideFunctionNames[i], text))
				{
					ItemList<EvdeFen.Sql.IFormula> arguments = new ItemList<EvdeFen.Sql.IFormula>(parameters.Size());
					for (int j = 0; j < parameters.Size(); j++)
					{
						arguments.Add(Build(parameters.Get(j)));
					}
					if (StringUtil2.ch("JSON_EXTRACT", text) || StringUtil2.ch("JSON_COUNT", text) || StringUtil2.ch("JSON_SUM", text) || StringUtil2.ch("JSON_MIN", text) || StringUtil2.ch("JSON_MAX", text))
					{
						return new JsonFormula(a, text, arguments);
					}
					return new FunctionFormula(a, CacheQueryExecutor.ServerSideFunctionNames[i], arguments);
				}
			}
			// Formula columns that are not listed get a placeholder formula.
			return new DummyFunctionFormula();
		}

		/// <summary>
		/// Its GetFunction returns a new "Dummy" function with zero arguments on every call.
		/// </summary>
		internal sealed class DummyFunctionFormula : FunctionFormula
		{
			public DummyFunctionFormula()
				: base(null, null, null)
			{
			}

			public override EvdeFen.Sql.IFunction GetFunction(EvdeFen.Sql.FormulaEvaluationContext context)
			{
				return new DummyFunction("Dummy", 0, 0, 0);
			}
		}
	}

	/// <summary>
	/// Maps a select column to result metadata by its position in the expanded select list.
	/// Analyzer metadata is preferred when it exists; the executed result set's metadata is used
	/// otherwise.
	/// </summary>
	internal sealed class ColumnMetadataResolver : ColumnResolver
	{
		private EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> selectColumns;

		private EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> schemaColumns;

		private EvdeFen.Sql.ColumnInfo[] columnsMetadata;

		private EvdeFen.Sql.ColumnInfo[] schemaColumnsMetadata;

		public ColumnMetadataResolver(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> selectColumns, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> schemaColumns, EvdeFen.Sql.ColumnInfo[] schemaColumnsMetadata, EvdeFen.Sql.ColumnInfo[] columnsMetadata)
		{
			this.selectColumns = selectColumns;
			this.schemaColumns = schemaColumns;
			this.columnsMetadata = columnsMetadata;
			this.schemaColumnsMetadata = schemaColumnsMetadata;
		}

		/// <summary>
		/// A column not found in selectColumns gives null. Otherwise the name and alias come from
		/// the select column itself and fall back to the result metadata only when they are null.
		/// For example, a column at index 2 with alias "x" uses "x" and entry 2 of the metadata.
		/// </summary>
		public override EvdeFen.Sql.ColumnInfo ResolveColumn(EvdeFen.Sql.SqlTable tableName, EvdeFen.Sql.SqlColumn column)
		{
			int index = selectColumns.IndexOf(column);
			if (index > -1)
			{
				EvdeFen.Sql.ColumnInfo columnInfo = columnsMetadata[index];
				EvdeFen.Sql.ColumnInfo metadata = (schemaColumnsMetadata == null) ? columnInfo : schemaColumnsMetadata[index];
				EvdeFen.Sql.SqlColumn sqlColumn = selectColumns.Get(index);
				string columnName = ((sqlColumn.GetColumnName() == null) ? columnInfo.GetColumnName() : sqlColumn.GetColumnName());
				string columnAlias = ((sqlColumn.GetAlias() == null) ? columnInfo.GetColumnAlias() : sqlColumn.GetAlias());
				return EvdeFen.Sql.MetaInfo.CreateFrom(index, sqlColumn.GetTableName(), null, columnName, columnAlias, metadata);
			}
			return null;
		}
	}
	/// <summary>
	/// No function is resolved, looked up or registered: the first two methods always return null
	/// and Register keeps nothing.
	/// </summary>
	internal sealed class ServerFunctionResolver : EvdeFen.Sql.IFunctionResolver
	{
		public EvdeFen.Sql.IFunction ResolveFunction(EvdeFen.Sql.SqlFormulaColumn column)
		{
			return null;
		}

		public EvdeFen.Sql.IFunction Lookup(string functionName, int paramCount, string user)
		{
			return null;
		}

		public void Register(EvdeFen.Sql.IFunction function)
		{
		}

		/// <summary>
		/// Returns false when the column name matches any listed name, and true for every other
		/// formula column.
		/// </summary>
		public bool IsServerSideFunction(EvdeFen.Sql.SqlTable table, EvdeFen.Sql.SqlFormulaColumn column)
		{
			for (int i = 0; i < CacheQueryExecutor.ServerSideFunctionNames.Length; i++)
			{
				if (StringUtil2.ch(column.GetColumnName(), CacheQueryExecutor.ServerSideFunctionNames[i]))
				{
					return false;
				}
			}
			return true;
		}
	}
}
