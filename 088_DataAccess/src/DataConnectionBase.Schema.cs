using System;
using System.Data;
using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// GoogleAnalyticsConnection.GetSchema (087's AdoConnectionBase.GetSchema2, in the form 090's ConnectionBase2 reads its
	/// collections in): each collection is read from the engine connection's metadata (GetCatalogs, GetTables, GetViews,
	/// GetColumns, GetProcedures, GetProcedureParameters, GetIndexes2, GetForeignKeyInfos), one row per item; fewer than three
	/// restrictions give the name alone (GoogleAnalyticsCommand asks ProcedureParameters with the procedure's name; of
	/// ForeignKeys the key's name), three to five catalog, schema, name and then the column, index or type. Written are the collections the metadata holds, with
	/// 087's names and restriction counts; another name, or more restrictions than the collection takes, is refused with
	/// 087's messages.
	/// </summary>
	public abstract partial class DataConnectionBase
	{
		private static readonly string[][] schemaCollections =
		{
			new[] { "MetaDataCollections", "0" },
			new[] { "Catalogs", "1" },
			new[] { "Tables", "4" },
			new[] { "Views", "4" },
			new[] { "Columns", "4" },
			new[] { "ViewColumns", "4" },
			new[] { "Procedures", "4" },
			new[] { "ProcedureParameters", "4" },
			new[] { "Indexes", "4" },
			new[] { "IndexColumns", "5" },
			new[] { "ForeignKeys", "4" },
		};

		internal DataTable GetSchemaInternal(string collection, string[] restrictions)
		{
			string[] found = Array.Find(schemaCollections, c => string.Equals(c[0], collection, StringComparison.OrdinalIgnoreCase));
			if (found == null)
			{
				throw ExceptionFactory.Create(500, string.Format("The requested collection ({0}) is not defined.", collection));
			}
			restrictions = restrictions ?? new string[0];
			if (restrictions.Length > int.Parse(found[1]))
			{
				throw ExceptionFactory.Create(500, string.Format("More restrictions were provided than the requested schema ('{0}') supports.", collection));
			}
			string[] r = new string[5];
			if (restrictions.Length < 3)
			{
				// One restriction is the name; of ForeignKeys, the key's name (087's GetForeignKeys).
				r[found[0] == "ForeignKeys" ? 3 : 2] = restrictions.Length == 0 ? null : restrictions[0];
			}
			else
			{
				Array.Copy(restrictions, r, restrictions.Length);
			}
			ProviderConnection connection = this.DataConnection;
			DataTable table = new DataTable(found[0]);
			switch (found[0])
			{
			case "MetaDataCollections":
				SchemaColumns(table, "CollectionName", "NumberOfRestrictions");
				foreach (string[] c in schemaCollections)
				{
					table.Rows.Add(c[0], int.Parse(c[1]));
				}
				break;
			case "Catalogs":
				SchemaColumns(table, "CATALOG_NAME");
				foreach (CatalogInfo c in connection.GetCatalogs() ?? new CatalogInfo[0])
				{
					if (SchemaMatches(restrictions.Length == 0 ? null : restrictions[0], c.GetCatalogName()))
					{
						table.Rows.Add(c.GetCatalogName());
					}
				}
				break;
			case "Tables":
			case "Views":
				SchemaColumns(table, "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME", "TABLE_TYPE", "DESCRIPTION");
				TableInfo[] tables = found[0] == "Views" ? connection.GetViews(r[0], r[1], r[2]) : connection.GetTables(r[0], r[1], r[2]);
				foreach (TableInfo t in tables ?? new TableInfo[0])
				{
					if (SchemaMatches(r[2], t.GetTableName()) && SchemaMatches(r[3], t.GetTableType()))
					{
						table.Rows.Add(t.GetCatalogName(), t.GetSchemaName(), t.GetTableName(), t.GetTableType(), t.GetRemark());
					}
				}
				break;
			case "Columns":
			case "ViewColumns":
				SchemaColumns(table, "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME", "COLUMN_NAME", "DATA_TYPE", "ORDINAL_POSITION", "COLUMN_SIZE", "NUMERIC_PRECISION", "NUMERIC_SCALE", "IS_NULLABLE", "IS_KEY", "IS_READONLY", "IS_AUTOINCREMENT", "DESCRIPTION");
				foreach (ColumnInfo c in connection.GetColumns(r[0], r[1], r[2]) ?? new ColumnInfo[0])
				{
					if (SchemaMatches(r[2], c.GetTableName()) && SchemaMatches(r[3], c.GetColumnName()))
					{
						table.Rows.Add(c.GetCatalogName(), c.GetSchemaName(), c.GetTableName(), c.GetColumnName(), ColumnSizing.M(c.GetDataType(), false).Name, c.GetOrdinal(), c.GetColumnSize(), c.GetPrecision(), c.GetScale(), c.GetIsNullable(), c.GetIsKey(), c.GetIsReadonly(), c.GetIsAutoIncrement(), c.GetDescription());
					}
				}
				break;
			case "Procedures":
				SchemaColumns(table, "SPECIFIC_CATALOG", "SPECIFIC_SCHEMA", "SPECIFIC_NAME", "ROUTINE_TYPE", "DESCRIPTION");
				foreach (SpInfo p in connection.GetProcedures(r[0], r[1], r[2]) ?? new SpInfo[0])
				{
					if (SchemaMatches(r[2], p.GetProcedureName()) && SchemaMatches(r[3], p.GetProcedureType()))
					{
						table.Rows.Add(p.GetCatalogName(), p.GetSchemaName(), p.GetProcedureName(), p.GetProcedureType(), p.GetDescription());
					}
				}
				break;
			case "ProcedureParameters":
				SchemaColumns(table, "SPECIFIC_CATALOG", "SPECIFIC_SCHEMA", "SPECIFIC_NAME", "PARAMETER_NAME", "ORDINAL_POSITION", "PARAMETER_MODE", "DATA_TYPE", "PROVIDER_TYPE", "IS_NULLABLE", "DESCRIPTION");
				foreach (SpParameterInfo p in connection.GetProcedureParameters(r[0], r[1], r[2]) ?? new SpParameterInfo[0])
				{
					// A procedure's return value is no parameter (087's GetProcedureParameters drops RETURN rows).
					if (SchemaMatches(r[2], p.GetProcedureName()) && SchemaMatches(r[3], p.GetParameterName()) && p.GetParamType() != SpParameterInfo.PROC_PARAM_TYPE_RETURN)
					{
						Type type = ColumnSizing.M(p.GetDataType(), false);
						table.Rows.Add(p.GetCatalogName(), p.GetSchemaName(), p.GetProcedureName(), p.GetParameterName(), p.GetOrdinal(), ParameterMode(p.GetParamType()), type.Name, type, p.GetIsNullable(), p.GetDescription());
					}
				}
				break;
			case "Indexes":
			case "IndexColumns":
				SchemaColumns(table, "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME", "INDEX_NAME", "COLUMN_NAME", "ORDINAL_POSITION", "SORT_ORDER", "IS_UNIQUE", "PRIMARY_KEY");
				foreach (IndexInfo i in connection.GetIndexes2(r[0], r[1], r[2]) ?? new IndexInfo[0])
				{
					if (SchemaMatches(r[2], i.GetTableName()) && SchemaMatches(r[3], i.GetIndexName()) && (found[0] == "Indexes" || SchemaMatches(r[4], i.GetColumnName())))
					{
						table.Rows.Add(i.GetCatalogName(), i.GetSchemaName(), i.GetTableName(), i.GetIndexName(), i.GetColumnName(), i.GetOrdinal(), i.GetSortOrder(), i.GetIsUnique(), i.GetIsprimary());
					}
				}
				break;
			case "ForeignKeys":
				SchemaColumns(table, "FK_CATALOG", "FK_SCHEMA", "FK_TABLE", "FK_COLUMN", "PK_CATALOG", "PK_SCHEMA", "PK_TABLE", "PK_COLUMN", "KEY_SEQ", "FK_NAME", "PK_NAME");
				// The keys the table imports (087 asks FOREIGNKEY_TYPE_IMPORT, ForeignKeyTable's direction 1).
				foreach (ForeignKeyInfo k in connection.GetForeignKeyInfos(r[0], r[1], r[2], 1) ?? new ForeignKeyInfo[0])
				{
					if (SchemaMatches(r[2], k.GetFkTableName()) && SchemaMatches(r[3], k.GetFkName()))
					{
						table.Rows.Add(k.GetFkCatalogName(), k.GetFkSchemaName(), k.GetFkTableName(), k.GetFkColumnName(), k.GetPkCatalogName(), k.GetPkSchemaName(), k.GetPkTableName(), k.GetPkColumnName(), k.GetKeySeq(), k.GetFkName(), k.GetPkName());
					}
				}
				break;
			}
			return table;
		}

		private static void SchemaColumns(DataTable table, params string[] names)
		{
			foreach (string name in names)
			{
				table.Columns.Add(name, typeof(object));
			}
		}

		/// <summary>A restriction matches a name when it is not given, or equals it in any case.</summary>
		private static bool SchemaMatches(string restriction, string value)
		{
			return restriction == null || string.Equals(restriction, value, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>The mode of a procedure parameter, as GoogleAnalyticsCommand reads it (OUT, INOUT, else input).</summary>
		private static string ParameterMode(int paramType)
		{
			switch (paramType)
			{
			case SpParameterInfo.PROC_PARAM_TYPE_INOUT: return "INOUT";
			case SpParameterInfo.PROC_PARAM_TYPE_OUT: return "OUT";
			case SpParameterInfo.PROC_PARAM_TYPE_RESULT:
			case SpParameterInfo.PROC_PARAM_TYPE_RESULT_COLUMN: return "RESULT";
			default: return "IN";
			}
		}
	}
}
