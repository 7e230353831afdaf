using System;
using System.Data;
using System.IO;
using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// FileMaker over ODBC, which ConnectionFactory makes when MS.f(providerName) holds: 087's FileMakerDialect at
	/// the same place of 087's DataAccessFactory, member for member, over 088's ODBC back end (OdbcProvider, 087's
	/// OdbcDialect): column metadata comes from the FileMaker_Fields table instead of the ODBC catalog calls.
	/// </summary>
	internal class MS : OdbcProvider
	{
		public MS(EvdeFen.Sql.IDataConnection connection) : base(connection)
		{
		}

		public override ColumnInfo[] GetColumns(string catalog, string schema, string table, string column)
		{
			// Summary and Calculated fields are reported as read-only (1), every other field class as 0.
			string sql = "SELECT ROWID, TableName as TABLE_NAME, FieldName as COLUMN_NAME, FieldType as DATA_TYPE, CASE FieldClass WHEN 'Summary' THEN 1 WHEN 'Calculated' THEN 1 ELSE 0 END AS ISREADONLY FROM FileMaker_Fields";
			// With no table filter, the fields of every table are returned.
			if (table != null)
			{
				sql = sql + " WHERE TableName = '" + table.Replace("'", "''") + "'";
			}
			TableReader reader = ExecuteSimpleQuery(sql, new QueryParameterCollection());
			return ReadColumns(reader, new ItemList2<string>(), catalog, schema, table);
		}

		protected internal override ColumnInfo CreateColumnInfo(TableReader reader, ItemList2<string> keyColumns, string catalog, string schema, string table)
		{
			string tableName = reader.GetString("TABLE_NAME", table);
			string columnName = reader.GetString("COLUMN_NAME");
			string dataType = reader.GetString("DATA_TYPE");
			int typeCode = this.MapTypeNameToCode(dataType);
			// COLUMN_SIZE is not in the select list above, so 2000 is the fallback here.
			int columnSize = reader.GetInt("COLUMN_SIZE", 2000);
			ItemList2<string> extraInfo = new ItemList2<string>();
			extraInfo.Add("SystemDataType");
			extraInfo.Add(dataType);
			extraInfo.Add("isSearchable");
			extraInfo.Add("true");
			// Columns of type code 3 are always given a size of 1.
			if (typeCode == 3)
			{
				columnSize = 1;
			}
			return new ColumnInfo(reader.GetInt("ROWID"), null, null, tableName, columnName, typeCode, 0, columnSize, ColumnSizing.q(typeCode, columnSize), reader.GetInt("NUM_PREC_RADIX"), false, true, false, StringUtil.Id(reader.GetString("IS_NULLABLE"), false), reader.GetBool("ISREADONLY"), keyColumns.Contains(columnName), false, null, null, extraInfo);
		}

		protected internal override ItemList2<MetaInfo> ReadMetaInfos(IDataReader reader, SqlStatement statement)
		{
			int fieldCount = reader.FieldCount;
			ItemList2<MetaInfo> metaInfos = new ItemList2<MetaInfo>();
			for (int index = 0; index < fieldCount; index++)
			{
				string tableName = null;
				string tableAlias = null;
				int typeCode;
				// A source table is resolved only when the parsed statement has exactly as many columns as the reader.
				if (statement != null && statement.GetColumns() != null && statement.GetColumns().Size() == fieldCount)
				{
					SqlTable sourceTable = GetResolvedColumnTable(statement, index);
					if (sourceTable != null)
					{
						tableName = sourceTable.GetName();
						tableAlias = tableName;
					}
				}
				string columnName = reader.GetName(index);
				// A field type that cannot be mapped falls back to type code 1 rather than failing the whole schema read.
				try
				{
					typeCode = MapTypeToCode(reader.GetFieldType(index));
				}
				catch (Exception)
				{
					typeCode = 1;
				}
				// Every column gets ordinal -1 and size 2000, whatever the reader reports.
				metaInfos.Add(new MetaInfo(-1, "", "", tableName, tableAlias, columnName, columnName, typeCode, 0, 2000, 0, 0, false, false, false, true, true, false, false, null, null, null));
			}
			return metaInfos;
		}

		public static bool f(string providerName)
		{
			return !StringUtil.IsNullOrEmpty(providerName) && (StringUtil.IL(providerName, "System.Data.Odbc:FileMaker") || StringUtil.IL(providerName, "FileMaker"));
		}

		public override string ProviderName()
		{
			return "FileMaker";
		}

		protected internal override object ReadColumnValue(IDataReader reader, int ordinal, int typeCode)
		{
			// Type code 1 is read in 4096-byte chunks until GetBytes returns 0, the offset advanced by each read.
			if (typeCode == 1)
			{
				try
				{
					MemoryStream stream = new MemoryStream();
					byte[] buffer = new byte[4096];
					long offset = 0L;
					long bytesRead = reader.GetBytes(ordinal, offset, buffer, 0, 4096);
					while (bytesRead > 0L)
					{
						stream.Write(buffer, 0, (int)bytesRead);
						offset += bytesRead;
						bytesRead = reader.GetBytes(ordinal, offset, buffer, 0, 4096);
					}
					return stream.ToArray();
				}
				catch (Exception)
				{
					if (reader.IsDBNull(ordinal))
					{
						return null;
					}
				}
			}
			return base.ReadColumnValue(reader, ordinal, typeCode);
		}

		// 087's OdbcLegacyProvider, the ConfiguredNamedDialect of "System.Data.Odbc" (as OdbcProvider makes it).
		protected internal override AssemblyLoader CreateDialect(string providerName, string connectionString, KeyValueMap<string, string> properties)
		{
			return new ConfiguredNamedDialect("System.Data.Odbc");
		}

		/// <summary>Parameters are written as positional ?, and rebuilt SQL never uses LIMIT or OFFSET.</summary>
		public override RebuildOptions CreateRebuildOptions()
		{
			RebuildOptions options = base.CreateRebuildOptions();
			options.SetParaNamePattern("?");
			options.SetUseLimit(false);
			options.SetUseOffset(false);
			return options;
		}
	}
}
