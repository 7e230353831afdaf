// 087's RealDbDataAccessBase (SqlFunctions/RealDbDataAccessBase.cs), the statement part that the change trackers call:
// the statement's run (ExecuteQuery with the query text, its parameters and the result sets; its stored-procedure calls
// are in DataAccessBase.Procedures.cs), the column metadata (GetColumns over 087's DataRowCursor) and the log of a query.
// 087's answer of sys_datatypes from the type mappings and its "FROM LAST" identity are here too.
using System;
using System.Data;
using System.Data.Common;
using System.Reflection;
using EvdeFen.Sql;

namespace EvdeFen.Sql
{
	// ReplicationCT's QueryType: the query kinds SQLQuery takes (087's ChangeTrackingBase passes 1 for a select).
	internal static partial class QueryType
	{
		public const int SELECT = 1;
	}
}

namespace OAuthClient
{
	// 087's IReplicator as PostgreSqlProvider.GetChangeTracker returns it: the base of ReplicationCT's and ReplicationCDC's trackers.
	internal class ChangeTracker { }

	// 087's IReplicator as MySqlDataAccess.GetSyncHandler returns it (SyncChangeResultFactory implements it).
	internal interface ISyncHandler { }

	internal abstract partial class DataAccessBase
	{
		// 087's RealDbDataAccessBase.akl, akk and akm: a tracker's check value is the latest, inside the range, or the current version.
		public const int LATEST = 0, BEFORE_AFTER = 1, EQUAL = 2;

		// 087's RealDbDataAccessBase.EnsureConnected.
		public void Us()
		{
			if (amo == null)
			{
				throw hL("The '" + GetProviderName() + "' connection is not opened");
			}
			if (anr == null)
			{
				Initialize(false);
			}
		}

		// 087's RealDbDataAccessBase.LogQuery.
		public void Y(string message, int level)
		{
			a(level, LogCategory.SqlCache.WithLabel(UA()), "[RealDB:" + GetProviderName() + "] " + message);
		}

		// 087's RealDbDataAccessBase.LogQuery, under ReplicationCT's name.
		public void Log(string message, int level) => Y(message, level);

		// 087's RealDbDataAccessBase.CreateStatement.
		public IDataStatement CreateStatement(SQLQuery query) => new DataStatement(amo, query);

		// 087's RealDbDataAccessBase.ExecuteQuery.
		public virtual IResultSet ExecuteQuery(IDataStatement statement, QueryParameterCollection parameters, int behavior)
		{
			Us();
			SQLQuery query = statement.GetQuery();
			string text;
			if (StringUtil2.kd(hh("QueryPassthrough"), false))
			{
				if (StringUtil2.Tk(query.GetQuery().GetOriginal()))
				{
					throw hL("The query string is empty.");
				}
				text = query.GetQuery().GetOriginal();
			}
			else
			{
				text = BuildQueryText(query);
				if (query.GetCommandType() == 4)
				{
					if (StringUtil2.kd(hh("validatestoredprocedureparameters"), true))
					{
						parameters = ValidateStoredProcedureParameters(text, parameters);
					}
					text = FormatQuery(text, parameters);
				}
			}
			if (query.GetQuery().GetSelect() != null && string.Equals(query.GetQuery().GetSelect().GetTableName(), "sys_datatypes", StringComparison.OrdinalIgnoreCase))
			{
				return ExecuteMetadataQuery(query.GetQuery());
			}
			if (query.GetQuery().GetSelect() != null && query.GetQuery().GetSelect().GetFromLast())
			{
				return GetLastIdentityResult(lastModifiedTable);
			}
			DbCommand command = anr.CreateCommand();
			command.Transaction = transaction;
			command.CommandText = text;
			SetCommandTimeout(command, statement.GetTimeout() > 0 ? statement.GetTimeout() : commandTimeout);
			if (parameters != null && parameters.Size() > 0)
			{
				PropertyInfo bindByName = command.GetType().GetProperty("BindByName", BindingFlags.Instance | BindingFlags.Public);
				if (bindByName != null)
				{
					bindByName.SetValue(command, true, new object[0]);
				}
				for (int i = 0; i < parameters.Size() && query.GetCommandType() != 4 && !query.GetQuery().IsStoredProcedure(); i++)
				{
					AddQueryParameter(command, parameters.Get(i), i + 1);
				}
			}
			// 087 sends a parsed EXEC the plain way when its ProviderOptions.IncludeSystemTables is set; no field of
			// ConnectionSettings7 holds that option, so its default (false) stands.
			if (query.GetCommandType() == 4 || query.GetQuery().IsStoredProcedure())
			{
				return ExecuteProcedure(command, query, parameters);
			}
			EvdeFen.Sql.StatementType kind = query.GetQuery().GetStatementType();
			if (kind == EvdeFen.Sql.StatementType.INSERT || kind == EvdeFen.Sql.StatementType.UPDATE || kind == EvdeFen.Sql.StatementType.UPSERT || kind == EvdeFen.Sql.StatementType.DELETE || kind == EvdeFen.Sql.StatementType.CREATE || kind == EvdeFen.Sql.StatementType.ALTERTABLE || kind == EvdeFen.Sql.StatementType.DROP || kind == EvdeFen.Sql.StatementType.REPLICATE || kind == EvdeFen.Sql.StatementType.CACHE || kind == EvdeFen.Sql.StatementType.CHECKCACHE)
			{
				int affected;
				try
				{
					affected = command.ExecuteNonQuery();
				}
				catch (Exception ex)
				{
					Y(string.Format("Failed to execute {0}, {1}.", text, StringUtil2.wZ(ex)), ame);
					throw;
				}
				finally
				{
					try { command.Dispose(); }
					catch (Exception ex) { Y(string.Format("Failed to close statement {0}, {1}.", text, StringUtil2.wZ(ex)), ame); }
				}
				if (query.GetQuery().GetStatement() != null && AutoCommit)
				{
					lastModifiedTable = query.GetQuery().GetStatement().GetTable();
				}
				Y(string.Format("Succeed to execute {0}, RowsAffected: {1}.", text, affected), amf);
				return new ValueResultSet(null, affected);
			}
			try
			{
				DbDataReader reader = command.ExecuteReader((CommandBehavior)behavior);
				if (reader == null)
				{
					return new ValueResultSet(null, -1);
				}
				Y(string.Format("Succeed to execute {0}.", text), amf);
				return new DataReaderResultSet(command, reader, query.GetQuery().GetStatement(), -1, this);
			}
			catch (Exception ex)
			{
				Y(string.Format("Failed to execute {0}, {1}.", text, StringUtil2.wZ(ex)), ame);
				try { command.Dispose(); }
				catch (Exception) { }
				throw;
			}
		}

		// 087's RealDbDataAccessBase.lastModifiedTable: the table of the last write (no transaction is begun here).
		private SqlTable lastModifiedTable;

		// 087's RealDbDataAccessBase.GetLastIdentityResult: the identity of the last written table by the dialect's query
		// (no rows when nothing was written; null when the table has no auto-increment column, no query or a failure).
		protected internal IResultSet GetLastIdentityResult(SqlTable table)
		{
			if (table == null)
			{
				return new ValueResultSet(null, new ColumnInfo[0], new ItemQueue<ItemList2>());
			}
			try
			{
				ColumnInfo[] columns = GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName(), null);
				ColumnInfo identity = columns == null ? null : Array.Find(columns, c => c.GetIsAutoIncrement());
				string sql = identity == null ? null : GetLastInsertIdQuery(identity.GetColumnName(), table.GetCatalog(), table.GetSchema(), table.GetName());
				if (!StringUtil2.Tk(sql))
				{
					Y("getIdentityValueSql: " + sql, amf);
					return ExecuteQuery(CreateStatement(new SQLQuery(SqlParser.Parse(sql), 1)), null, 0);
				}
			}
			catch (Exception ex)
			{
				Y(string.Format("Getting \"{0}\" LastResultSet failed. Error:{1}", table.GetFullName(), StringUtil2.wZ(ex)), 4);
			}
			return null;
		}

		// 087's RealDbDataAccessBase.GetIdentityValueSql, under the names its subclasses override (none here).
		protected internal virtual string GetLastInsertIdQuery(string column, string catalog, string schema, string table) => BuildMaxQuery(column, catalog, schema, table);
		protected internal virtual string BuildMaxQuery(string column, string catalog, string schema, string table) => BuildMaxValueQuery(column, catalog, schema, table);
		protected internal virtual string BuildMaxValueQuery(string column, string catalog, string schema, string table) => null;

		// 087's RealDbDataAccessBase.ExecuteMetadataQuery with CreateDataTypesResultSet and MetaInfoBuilder.MetaDataColumns:
		// "SELECT * FROM sys_datatypes" (no join, no subquery) answered from the type mappings.
		protected internal virtual IResultSet ExecuteMetadataQuery(SqlParser parser)
		{
			SqlQueryStatement select = parser.GetSelect();
			SqlTable table = select.GetTable();
			if (table.IsNestedQueryTable() || table.GetJoin() != null || select.GetColumns().Size() != 1 || !(select.GetColumns().Get(0) is SqlWildcardColumn))
			{
				throw hL("The '" + parser.GetOriginal() + "' metadata query does not support. Such as SELECT * FROM sys_datatypes.");
			}
			string[] names = { "TypeName", "ProviderDbType", "ColumnSize", "CreateFormat", "CreateParameters", "DataType", "IsFixedLength", "IsFixedPrecisionScale", "MaximumScale", "MinimumScale" };
			int[] types = { 16, 11, 11, 16, 16, 16, 3, 3, 11, 11 };
			ColumnInfo[] columns = new ColumnInfo[names.Length];
			for (int i = 0; i < names.Length; i++)
			{
				ItemList<string> extra = new ItemList<string>();
				extra.Add("SystemDataType");
				extra.Add(SqlTypeTable.CodeToTypeName(types[i]));
				columns[i] = new MetaInfo(-1, "", "", "", "", names[i], names[i], types[i], 0, 2000, 0, 0, false, false, false, true, true, false, false, null, null, extra);
			}
			ItemQueue<ItemList2> rows = new ItemQueue<ItemList2>();
			foreach (TypeMapping mapping in typeMappings)
			{
				ItemList2 row = new ItemList2();
				row.Add(mapping.a);
				row.Add(mapping.A);
				row.Add(mapping.V);
				row.Add(mapping.w);
				row.Add(mapping.T);
				row.Add(mapping.o);
				row.Add(mapping.apm);
				row.Add(mapping.G);
				row.Add(mapping.apn);
				row.Add(mapping.u);
				rows.Add(row);
			}
			return new ValueResultSet(null, columns, rows);
		}

		// 087's RealDbDataAccessBase.BuildQueryText: each statement of the query built in the dialect (a procedure call as the
		// procedure's name), joined by ";".
		protected internal string BuildQueryText(SQLQuery query)
		{
			SqlParser parser = query.GetQuery();
			SqlParser[] parsers = parser.GetStatement() != null ? new SqlParser[] { parser } : SqlParser.ParseAll(parser.GetOriginal());
			Y("Invoking resolveSQLText. SQL: " + parser.GetOriginal(), amf);
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			for (int i = 0; i < parsers.Length; i++)
			{
				string text;
				if (query.GetCommandType() == 4)
				{
					SqlTable procedure = SqlTableParser.ParseTable(new SqlTokenizer(parsers[i].GetOriginal()));
					text = BuildTableName(new SqlTable(procedure.GetCatalog(), procedure.GetSchema(), procedure.GetName(), procedure.GetName()));
				}
				else
				{
					text = parsers[i].GetFailedParseException() == null && parsers[i].GetStatement() != null ? RenderStatement(parsers[i].GetStatement()) : parsers[i].GetOriginal();
				}
				if (i != 0)
				{
					builder.Append(";");
				}
				builder.Append(text);
			}
			Y("Success build query string. SQL:" + builder, amf);
			return builder.ToString();
		}

		// 087's RealDbDataAccessBase.BuildStatementText, under the names its subclasses override (RenderStatement first).
		public virtual string RenderStatement(SqlStatement statement) => RewriteStatement(statement);
		public virtual string RewriteStatement(SqlStatement statement) => ConvertStatementToSql(statement);
		public virtual string ConvertStatementToSql(SqlStatement statement)
		{
			SqlParser sql = new SqlParser(statement);
			if (amr != null)
			{
				amr.Modify(sql);
			}
			SqlBuilder builder = SqlBuilder.CreateBuilder();
			RebuildOptions options = BuildOptions.Clone();
			options.SetUseLimit(true);
			options.SetUseOffset(true);
			builder.SetBuildOptions(options);
			builder.SetStatement(sql.GetStatement());
			string text = builder.Build();
			return anp.BuildSql(SqlParser.Parse(text, builder.GetDialectProcessor()));
		}

		// 087's RealDbDataAccessBase.BuildTableName.
		public virtual string BuildTableName(SqlTable table)
		{
			SqlBuilder builder = SqlBuilder.CreateBuilder();
			builder.SetBuildOptions(BuildOptions);
			return builder.BuildTable(table);
		}

		// 087's RealDbDataAccessBase.SetCommandTimeout.
		public virtual void SetCommandTimeout(DbCommand command, int timeout)
		{
			command.CommandTimeout = timeout;
		}

		// 087's RealDbDataAccessBase.AddQueryParameter: an unnamed parameter is "p" and its position.
		protected internal void AddQueryParameter(DbCommand command, QueryParameter parameter, int index)
		{
			Y(string.Format("Invoking addQueryParam. Name:{0}, Value:{1}", parameter.GetName(), parameter.GetValueAsString()), amf);
			DbType dbType = MapDbType((DbType)parameter.GetDataType());
			object value = ConvertParameterValue(parameter, parameter.GetDataType());
			string name = parameter.GetName();
			if (StringUtil2.Tk(name))
			{
				name = "p" + index;
			}
			AddCommandParameter(command, index, name, (int)dbType, value, parameter.GetDirection());
		}

		// 087's RealDbDataAccessBase.AddParameter.
		protected internal virtual void AddCommandParameter(DbCommand command, int index, string name, int type, object value, int direction)
		{
			DbParameter parameter = command.CreateParameter();
			parameter.ParameterName = GetIdentifierPrefix(name);
			parameter.DbType = (DbType)type;
			command.Parameters.Add(parameter);
			if (direction == 0 || direction == 2)
			{
				parameter.Value = value ?? DBNull.Value;
			}
			if (direction == 1 || direction == 2 || direction == 3)
			{
				if ("RETURN_VALUE".Equals(name) && (direction == 3 || direction == 2))
				{
					parameter.Direction = ParameterDirection.ReturnValue;
					return;
				}
				parameter.Direction = direction == 2 ? ParameterDirection.InputOutput : ParameterDirection.Output;
			}
		}

		// 087's RealDbDataAccessBase.GetParameterName2.
		protected internal virtual string GetIdentifierPrefix(string name) => name;

		// 087's RealDbDataAccessBase.MapDbType.
		protected internal virtual DbType MapDbType(DbType type) => type;

		// 087's RealDbDataAccessBase.ConvertParameterValue: the value in the parameter's type (the type codes are System.Data.DbType's).
		protected internal object ConvertParameterValue(QueryParameter parameter, int dataType)
		{
			if (parameter == null || parameter.GetOriginalValue() == null)
			{
				return null;
			}
			object value = ConvertValue(parameter.GetOriginalValue(), dataType, StringUtil2.kd(hh("replaceinvaliddateswithnull"), false) ? 1 : 0);
			string text;
			switch (dataType)
			{
				case 1:
				case 13:
					if (!(value is byte[]))
					{
						throw hL("The value of parameter '" + parameter.GetName() + "' is not a valid " + (dataType == 1 ? "binary" : "blob") + " data.");
					}
					break;
				case 3:
					if (!(value is bool))
					{
						value = StringUtil2.kd(parameter.GetValueAsString(), false);
					}
					break;
				case 6:
					if (value is long)
					{
						return new DateTime((long)value);
					}
					break;
				case 7:
				case 8:
					if (!(value is double))
					{
						text = parameter.GetValueAsString();
						value = StringUtil2.Tk(text) ? null : (object)ParseOr(text, 0d);
					}
					break;
				case 15:
					if (!(value is float))
					{
						text = parameter.GetValueAsString();
						value = StringUtil2.Tk(text) ? null : (object)(float)ParseOr(text, 0d);
					}
					break;
				case 2:
				case 10:
					if (!(value is short))
					{
						text = parameter.GetValueAsString();
						value = StringUtil2.Tk(text) ? null : (object)(short)StringUtil2.kW(text, 0);
					}
					break;
				case 11:
					if (value is bool)
					{
						value = (bool)value ? 1 : 0;
					}
					else if (!(value is int))
					{
						text = parameter.GetValueAsString();
						value = StringUtil2.Tk(text) ? null : (object)StringUtil2.kW(text, 0);
					}
					break;
				case 12:
					if (!(value is int) && !(value is long))
					{
						text = parameter.GetValueAsString();
						value = StringUtil2.Tk(text) ? null : (object)long.Parse(text);
					}
					break;
				case 16:
					value = parameter.GetValueAsString();
					break;
				case 5:
				case 9:
				case 17:
					break;
				default:
					throw hL("Does not support data type: " + parameter.GetDataType() + ".");
			}
			return value;
		}

		private static double ParseOr(string text, double fallback)
		{
			double value;
			return double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value) ? value : fallback;
		}

		// 087's RealDbDataAccessBase.ConvertValue, under the names its subclasses override: a time (090's TimeValue, or the time
		// of a DateParser) as a TimeSpan.
		public virtual object ConvertValue(object value, int type, int scale) => ConvertReaderValue(value, type, scale);
		public virtual object ConvertReaderValue(object value, int type, int scale)
		{
			if (value is TimeValue)
			{
				TimeValue time = (TimeValue)value;
				return new TimeSpan(time.GetDays(), time.GetHours(), time.GetMinutes(), time.GetSeconds(), time.GetMilliseconds());
			}
			if (type == 17 && value is DateParser)
			{
				DateParser date = (DateParser)value;
				return new TimeSpan(date.GetHour(), date.GetMinute(), date.GetSecond());
			}
			return value;
		}

		// 087's RealDbDataAccessBase.ReadDataValue, under the names its subclasses override: a time column read as text.
		protected internal virtual object ReadValue(IDataReader reader, int ordinal, int type) => ReadCustomValue(reader, ordinal, type);
		protected internal virtual object ReadCustomValue(IDataReader reader, int ordinal, int type)
		{
			return type == 17 ? (object)TimeValue.Parse(reader.GetString(ordinal)) : reader.GetValue(ordinal);
		}

		// 087's RealDbDataAccessBase.ReadSchemaMetaInfo, under the names its subclasses override: the columns of a reader's
		// schema table, their tables from the statement when it names as many columns.
		protected internal virtual ItemList<MetaInfo> GetMetaInfos(IDataReader reader, SqlStatement statement) => ReadMetaInfos(reader, statement);
		protected internal virtual ItemList<MetaInfo> ReadMetaInfos(IDataReader reader, SqlStatement statement) => ReadColumnMetadata(reader, statement);
		protected internal virtual ItemList<MetaInfo> ReadColumnMetadata(IDataReader reader, SqlStatement statement)
		{
			ItemList<MetaInfo> result = new ItemList<MetaInfo>();
			DataTable schema = reader.GetSchemaTable();
			if (schema == null)
			{
				return result;
			}
			int count = reader.FieldCount;
			bool hasTypeName = schema.Columns.Contains("DataTypeName");
			for (int i = 0; i < count; i++)
			{
				DataRow row = schema.Rows[i];
				string catalog = schema.Columns.Contains("BaseCatalogName") ? row["BaseCatalogName"] as string : null;
				string schemaName = schema.Columns.Contains("BaseSchemaName") ? row["BaseSchemaName"] as string : null;
				string table = null;
				string alias = null;
				if (statement != null && statement.GetColumns() != null && statement.GetColumns().Size() == count)
				{
					SqlTable resolved = GetResolvedTable(statement, i);
					if (resolved != null)
					{
						table = resolved.GetName();
						alias = resolved.GetAlias();
					}
				}
				if (table == null)
				{
					table = schema.Columns.Contains("BaseTableName") ? row["BaseTableName"] as string : schema.Columns.Contains("TableName") ? row["TableName"] as string : null;
					alias = table;
				}
				string column = row["ColumnName"] as string;
				bool isKey = schema.Columns.Contains("IsKey") && M(row["IsKey"], false);
				int type;
				if (DBNull.Value.Equals(row["DataType"]))
				{
					type = !hasTypeName || DBNull.Value.Equals(row["DataTypeName"]) ? 16 : GetNativeTypeCode((string)row["DataTypeName"]);
				}
				else
				{
					type = GetTypeCodeByClrType((Type)row["DataType"]);
					if (type == 6 && hasTypeName && !DBNull.Value.Equals(row["DataTypeName"]))
					{
						type = GetNativeTypeCode((string)row["DataTypeName"]);
					}
				}
				ItemList<string> extra = new ItemList<string>();
				extra.Add("SystemDataType");
				extra.Add(type == 9 ? "UUID" : SqlTypeTable.CodeToTypeName(type));
				result.Add(new MetaInfo(schema.Columns.Contains("Ordinal") ? V(row["Ordinal"], i) : i, catalog, schemaName, table, alias, column, column, type, 0, schema.Columns.Contains("ColumnSize") ? V(row["ColumnSize"], 0) : 0, schema.Columns.Contains("NumericPrecision") ? V(row["NumericPrecision"], 0) : 0, schema.Columns.Contains("NumericScale") ? V(row["NumericScale"], 0) : 0, false, false, false, schema.Columns.Contains("IsNullable") ? M(row["IsNullable"], !isKey) : !isKey, schema.Columns.Contains("IsReadOnly") && M(row["IsReadOnly"], false), isKey, schema.Columns.Contains("IsAutoIncrement") && M(row["IsAutoIncrement"], false), null, null, extra));
			}
			return result;
		}

		// 087's RealDbDataAccessBase.GetResolvedTable: the table of a statement's column (a table's wildcard, a column's table).
		protected internal static SqlTable GetResolvedTable(SqlStatement statement, int index)
		{
			SqlColumn column = statement.GetColumns().Get(index);
			return column is SqlGeneralColumn ? ((SqlGeneralColumn)column).GetTable() : null;
		}

		// 087's RealDbDataAccessBase.GetTypeCodeByClrType: unsigned types as the signed code of their width.
		protected internal virtual int GetTypeCodeByClrType(Type type)
		{
			if (type == typeof(string)) return 16;
			if (type == typeof(TimeSpan)) return 17;
			if (type == typeof(bool)) return 3;
			if (type == typeof(byte) || type == typeof(sbyte)) return 2;
			if (type == typeof(short) || type == typeof(ushort)) return 10;
			if (type == typeof(int) || type == typeof(uint)) return 11;
			if (type == typeof(long) || type == typeof(ulong)) return 12;
			if (type == typeof(float)) return 15;
			if (type == typeof(double)) return 8;
			if (type == typeof(decimal)) return 7;
			if (type == typeof(DateTime) || type == typeof(DateTimeOffset)) return 6;
			if (type == typeof(Guid)) return 9;
			if (type == typeof(byte[])) return 1;
			return 13;
		}

		// 087's RealDbDataAccessBase.GetTypeCodeByName, under the names its subclasses override.
		protected internal virtual int GetNativeTypeCode(string typeName) => MapNativeTypeCode(typeName);
		protected internal virtual int MapNativeTypeCode(string typeName) => GetDataTypeCode(typeName);
		protected internal virtual int GetDataTypeCode(string typeName)
		{
			switch ((typeName ?? "").ToLowerInvariant())
			{
				case "bigint": return 12;
				case "smallint": return 10;
				case "tinyint": return 2;
				case "number":
				case "numeric": return 7;
			}
			return SqlTypeTable.TypeNameToCode(typeName, true);
		}

		// 087's RealDbDataAccessBase.ToInt32OrDefault and ToBoolOrDefault.
		public static int V(object value, int fallback) => value == null || value == DBNull.Value ? fallback : Convert.ToInt32(value);
		public static bool M(object value, bool fallback) => value == null || value == DBNull.Value ? fallback : Convert.ToBoolean(value);
	}
}

namespace OAuthClient
{
	internal static partial class LogLevel
	{
		// ReplicationCT's level of a failed version lookup (087's ChangeTrackingBase logs it at 2).
		public const int DEBUG = 2;
	}
}
