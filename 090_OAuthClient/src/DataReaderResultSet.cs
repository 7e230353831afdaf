// 087's DataReaderResultSet (SqlFunctions/zendesk...SqlFunctions.cs): the forward-only result of a statement over the
// ADO.NET reader of the cache database, its values in the driver's types; the text of a value converted by 090's
// ColumnValueConverter in the place of 087's ConnectionTypeConverter (the two convert a text by the same type codes), a
// value's text the invariant one (087's FormatObject writes it in the connection's formats, not here).
using System;
using System.Data;
using System.Data.Common;
using EvdeFen.Sql;

namespace OAuthClient
{
	internal class DataReaderResultSet : IResultSet, IMultipleResultSet
	{
		private IDataReader reader;
		private ColumnInfo[] metadata;
		private readonly DataAccessBase access;
		private readonly ColumnValueConverter converter = new ColumnValueConverter(null);
		private int[] ignoredTypes;
		private readonly int rowsAffected;
		private readonly SqlStatement statement;
		private DbCommand command;

		// 087's DataReaderResultSet(command, reader, statement, affected rows, access): the command and reader are the result's to close.
		public DataReaderResultSet(DbCommand command, IDataReader reader, SqlStatement statement, int rowsAffected, DataAccessBase access)
		{
			this.command = command;
			this.reader = reader;
			this.statement = statement;
			this.rowsAffected = rowsAffected;
			this.access = access;
			string types = access == null ? null : access.hh("ignoretypeerrors");
			if (!StringUtil2.Tk(types))
			{
				string[] names = types.Split(',');
				ignoredTypes = new int[names.Length];
				for (int i = 0; i < names.Length; i++)
				{
					if (names[i].Equals("*"))
					{
						ignoredTypes = new int[0];
						break;
					}
					ignoredTypes[i] = SqlTypeTable.TypeNameToCode(names[i], true);
				}
			}
		}

		public bool Previous() => false;

		public bool Next()
		{
			try
			{
				return reader != null && reader.Read();
			}
			catch (Exception e)
			{
				throw new MelmeTro.MIRORELException("RealDbQueryResultSet", StringUtil2.wZ(e), e);
			}
		}

		public bool Absolute(int row) => throw new MelmeTro.MIRORELException("RealDbQueryResultSet", "Moving absolute is not supported by current cursor.");

		public void Close()
		{
			if (reader != null)
			{
				try { reader.Close(); }
				finally { reader = null; }
			}
			try { command?.Dispose(); }
			catch (Exception) { }
			command = null;
		}

		// 087's DataReaderResultSet.NextResult: the reader's next result, its columns read again.
		public bool NextResult()
		{
			metadata = null;
			return reader != null && reader.NextResult();
		}

		public bool IsSPResult() => false;

		public ColumnInfo[] GetMetadata()
		{
			if (metadata == null)
			{
				metadata = reader == null ? new ColumnInfo[0] : access.GetMetaInfos(reader, statement).ToArray();
			}
			return metadata;
		}

		public object GetValue(int column) => GetConvertedValue(column, -99, 0);

		// The scale of a decimal, double or numeric request is the column's.
		public object GetValue(int column, int type)
		{
			ColumnInfo[] columns = GetMetadata();
			int scale = column > -1 && column < columns.Length && (type == 7 || type == 8 || type == 15) ? columns[column].GetScale() : 0;
			return GetConvertedValue(column, type, scale);
		}

		public int GetColumnCount()
		{
			try { return GetMetadata().Length; }
			catch (Exception) { return 0; }
		}

		public int GetRowsAffected() => rowsAffected;

		public void AddNextPageWatcher(INextPageWatcher watcher) { }

		// 087's DataReaderResultSet.GetConvertedValue: dates and times as 090's DateParser (087's DateValue), then the requested type.
		private object GetConvertedValue(int column, int type, int scale)
		{
			object value = GetObjectInternal(column, type);
			if (value is DateTime)
			{
				DateParser date = new DateParser((DateTime)value);
				int declared = GetMetadata()[column].GetDataType();
				if (declared == 17) date.LS(2);
				else if (declared == 5) date.LS(1);
				value = date;
			}
			else if (value is TimeSpan)
			{
				DateParser time = new DateParser(((TimeSpan)value).Ticks + 621355968000000000L, false, false);
				time.LS(2);
				value = time;
			}
			if (value is DateTimeOffset)
			{
				value = new DateParser(((DateTimeOffset)value).UtcDateTime);
			}
			try
			{
				if (type == 16) return value == null ? null : value is DateParser || value is TimeValue ? value.ToString() : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
				if (type == 1 || type == -99 || type == 1002) return value;
				if ((type == 17 || type == 5 || type == 6) && value is DateParser) return value;
				if ((type == 17 && value is TimeValue) || value is Guid || (type == 7 && value is decimal)) return value;
				return converter.ConvertValue(value == null ? null : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture), type, scale);
			}
			catch (Exception e)
			{
				if (ignoredTypes != null && (ignoredTypes.Length == 0 || Array.IndexOf(ignoredTypes, type) >= 0))
				{
					access.Y(StringUtil2.wZ(e), 0);
					return null;
				}
				throw;
			}
		}

		// 087's DataReaderResultSet.GetObjectInternal: NULL as null, the boolean markers as booleans, the text of a column
		// read in its declared type.
		private object GetObjectInternal(int column, int type)
		{
			try
			{
				if (reader.IsDBNull(column))
				{
					return null;
				}
				object value = access.ReadValue(reader, column, type);
				string text = value as string;
				if (text == "__0_false__") return false;
				if (text == "__1_true__") return true;
				if (value != null && metadata != null)
				{
					ColumnInfo info = metadata[column];
					if (info.GetDataType() == 3)
					{
						return text != null ? text == "true" || text == "1" : Convert.ToBoolean(value);
					}
					if (text != null && type != 16)
					{
						return converter.ConvertValue(text, info.GetDataType(), info.GetScale());
					}
				}
				return value;
			}
			catch (Exception e)
			{
				access.Y("RealDbQueryResultSet.getObjectInternal is failed.. Error: " + StringUtil2.wZ(e), DataAccessBase.ame);
				throw new MelmeTro.MIRORELException("RealDbQueryResultSet", StringUtil2.wZ(e) + " ColumnIndex: " + column + ".", e);
			}
		}
	}

	// 087's DataRowCursor: the rows of a metadata table read by column name (without case) or by 1-based position.
	internal class RecordReader
	{
		private readonly DataTable table;
		private int row = -1;

		// 087's DataRowCursor(DataTable).
		public RecordReader(DataTable table)
		{
			this.table = table;
		}

		// 087's DataRowCursor(DbDataReader): its rows loaded, the reader closed.
		public RecordReader(DbDataReader reader)
		{
			table = new DataTable();
			try { table.Load(reader); }
			catch (ConstraintException) { }
			reader.Close();
			reader.Dispose();
		}

		// 087's DataRowCursor.ReadNext.
		public bool E() => ++row < table.Rows.Count;

		// 087's DataRowCursor.GetString and GetStringOrDefault.
		public string q(string name) => q(name, null);
		public string q(string name, string fallback)
		{
			object value = Get(name);
			return value == null || value == DBNull.Value ? fallback : Convert.ToString(value);
		}

		// 087's DataRowCursor.GetInt and GetIntOrDefault.
		public int W(string name) => W(name, -1);
		public int W(string name, int fallback) => DataAccessBase.V(Get(name), fallback);

		// 087's DataRowCursor.GetBool and GetBoolOrDefault.
		public bool B(string name) => B(name, false);
		public bool B(string name, bool fallback) => DataAccessBase.M(Get(name), fallback);

		// The same readers under the names SnowflakeDataProvider and MySqlDataAccess call: c GetStringOrDefault, D GetIntOrDefault,
		// E GetBoolOrDefault, D() 087's ResetCursor (nothing to release: the rows are loaded).
		public string c(string name, string fallback) => q(name, fallback);
		public int D(string name, int fallback) => W(name, fallback);
		public bool E(string name, bool fallback) => B(name, fallback);
		public void D() { }

		// 087's DataRowCursor.GetStringAt: the text of a column by its 1-based position (null when out of range).
		public string GetStringAt(int position)
		{
			if (position < 1 || position > table.Columns.Count) return null;
			object value = table.Rows[row][position - 1];
			return value == null || value == DBNull.Value ? null : Convert.ToString(value);
		}

		private object Get(string name)
		{
			if (StringUtil2.Tk(name))
			{
				return null;
			}
			int index = table.Columns.IndexOf(name);
			return index < 0 ? null : table.Rows[row][index];
		}
	}

	internal partial class ConnectionTarget
	{
		// 087's DataProvider.BuildSql: a statement in the provider's SQL (087's named providers have no dialect and build it as SQLite).
		public virtual string BuildSql(SqlParser parser)
		{
			SqlBuilder builder = SqlBuilder.CreateBuilder("Sqlite");
			builder.SetBuildOptions(TK());
			return builder.Build(parser.GetStatement());
		}
	}

	internal abstract partial class DataAccessBase
	{
		// 087's RealDbDataAccessBase.GetColumns (with the column restriction of the schema collection).
		public virtual ColumnInfo[] GetColumns(string catalog, string schema, string table, string column)
		{
			Us();
			Y(string.Format("Invoking getColumns({0}, {1}, {2})", catalog, schema, table), amf);
			ItemList<string> keys = GetPrimaryKeyNames(catalog, schema, table);
			return ReadColumns(new RecordReader(anr.GetSchema("Columns", new string[] { catalog, schema, table, column })), keys, catalog, schema, table);
		}

		// 087's RealDbDataAccessBase.GetPrimaryKeyNames (none here).
		protected internal virtual ItemList<string> GetPrimaryKeyNames(string catalog, string schema, string table) => new ItemList<string>();

		// 087's RealDbDataAccessBase.ReadColumns.
		protected internal ColumnInfo[] ReadColumns(RecordReader reader, ItemList<string> keys, string catalog, string schema, string table)
		{
			ItemList<ColumnInfo> columns = new ItemList<ColumnInfo>();
			while (reader.E())
			{
				ColumnInfo info = ReadColumnInfo(reader, keys, GetCatalogName(reader), GetSchemaName(reader), table);
				if (info != null)
				{
					Y(string.Format("ColumnInfo Catalog:{0}, Schema:{1}, Name:{2}, TypeName:{3}, TypeCode:{4}, Size:{5}, Precision:{6}, Scale:{7}, IsKey:{8}", info.GetCatalogName(), info.GetSchemaName(), info.GetColumnName(), info.GetDataTypeName(), info.GetDataType(), info.GetColumnSize(), info.GetPrecision(), info.GetScale(), info.GetIsKey()), amf);
					columns.Add(info);
				}
			}
			Y("Success getColumns. columnCount:" + columns.Count, amf);
			return columns.ToArray();
		}

		// 087's RealDbDataAccessBase.ReadColumnInfo: a row of the information schema's columns (the size the first precision
		// given, else 2000; a bit of size 1; the precision the size).
		protected internal virtual ColumnInfo ReadColumnInfo(RecordReader reader, ItemList<string> keys, string catalog, string schema, string table)
		{
			string name = reader.q("column_name");
			int type = GetNativeTypeCode(reader.q("data_type"));
			int size = type == 3 ? 1 : reader.W("datetime_precision", reader.W("numeric_precision", reader.W("character_maximum_length", 2000)));
			ItemList<string> extra = new ItemList<string>();
			extra.Add("SystemDataType");
			extra.Add(SqlTypeTable.CodeToTypeName(type));
			extra.Add("isSearchable");
			extra.Add("true");
			return new ColumnInfo(reader.W("ordinal_position"), reader.q("table_catalog", catalog), reader.q("table_schema", schema), reader.q("table_name", table), name, type, 0, size, size, reader.W("numeric_scale"), false, true, false, StringUtil2.kd(reader.q("is_nullable"), false), reader.B("ISREADONLY"), keys.Contains(name), reader.W("is_identity", 0) > 0, null, null, extra);
		}

		// 087's RealDbDataAccessBase.GetCatalogName2 and GetSchemaName2, under the names the subclasses override.
		protected internal virtual string GetCatalogName(RecordReader reader) => reader.q("TABLE_CATALOG");
		protected internal virtual string GetSchemaName(RecordReader reader) => reader.q("TABLE_SCHEMA");
	}
}
