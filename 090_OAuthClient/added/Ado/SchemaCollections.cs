// The schema collections of the ADO connection (RESTConnection.GetSchema, the base's x(collection, restrictions)) and
// its statements (l), like 089's AdoConnection.GetSchema2: each collection is read from the metadata of the
// data access the connection runs on, filtered by the restrictions catalog, schema, name (and column), one row per
// item. Written are the collections that the connection's metadata holds: MetaDataCollections, Databases, Tables,
// Views, Columns, ViewColumns, Procedures, ProcedureParameters, Indexes, IndexColumns and ForeignKeys; the others of
// SchemaCollectionNames (DataSourceInformation, DataTypes, ReservedWords, Restrictions, ConnectionProperties, Users)
// are refused as not supported, like an unknown name.
using System;
using System.Data;
using EvdeFen.Sql;

namespace OAuthClient
{
	public abstract partial class ConnectionBase2
	{
		/// <summary>A statement of the command's type and text on the data connection.</summary>
		internal AdoStatement l(int commandType, string text)
		{
			return this.D().Tm(this.B(), commandType, text);
		}

		private static readonly string[][] collections =
		{
			new[] { "MetaDataCollections", "0" },
			new[] { "Databases", "1" },
			new[] { "Tables", "4" },
			new[] { "Views", "3" },
			new[] { "Columns", "4" },
			new[] { "ViewColumns", "4" },
			new[] { "Procedures", "3" },
			new[] { "ProcedureParameters", "4" },
			new[] { "Indexes", "4" },
			new[] { "IndexColumns", "5" },
			new[] { "ForeignKeys", "4" },
		};

		/// <summary>
		/// The collection by name (any case) with at most as many restrictions as it takes: catalog, schema, name, then
		/// the column, index or type (ProcedureParameters with one restriction: the procedure's name); a missing or null
		/// restriction keeps everything.
		/// </summary>
		internal DataTable x(string collection, string[] restrictions)
		{
			string[] found = Array.Find(collections, c => string.Equals(c[0], collection, StringComparison.OrdinalIgnoreCase));
			if (found == null)
			{
				throw RestErrorMessages.CreateRestExceptionWithMessage(500, ErrorFactory.c("The collection {0} is not supported.", new object[] { collection }));
			}
			restrictions = restrictions ?? new string[0];
			if (restrictions.Length > int.Parse(found[1]))
			{
				throw RestErrorMessages.CreateRestExceptionWithMessage(500, ErrorFactory.c("More restrictions were given than the collection {0} takes.", new object[] { found[0] }));
			}
			string[] r = new string[5];
			Array.Copy(restrictions, r, restrictions.Length);
			if (found[0] == "ProcedureParameters" && restrictions.Length == 1)
			{
				// One restriction is the procedure's name (RESTCommand.FillDeriveParameters), as 089's GetProcedureParameters reads it.
				r = new string[] { null, null, restrictions[0], null, null };
			}
			IConnection connection = this.B();
			DataTable table = new DataTable(found[0]);
			switch (found[0])
			{
			case "MetaDataCollections":
				Columns(table, "CollectionName", "NumberOfRestrictions");
				foreach (string[] c in collections)
				{
					table.Rows.Add(c[0], int.Parse(c[1]));
				}
				break;
			case "Databases":
				Columns(table, "CATALOG_NAME");
				foreach (CatalogInfo c in connection.GetCatalogs() ?? new CatalogInfo[0])
				{
					if (Matches(r[0], c.GetCatalogName()))
					{
						table.Rows.Add(c.GetCatalogName());
					}
				}
				break;
			case "Tables":
			case "Views":
				Columns(table, "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME", "TABLE_TYPE", "DESCRIPTION");
				TableInfo[] tables = found[0] == "Views" ? connection.GetViews(r[0], r[1], r[2]) : connection.Uf().GetTables(r[0], r[1], r[2], r[3] == null ? null : new[] { r[3] });
				foreach (TableInfo t in tables ?? new TableInfo[0])
				{
					if (Matches(r[2], t.GetTableName()) && Matches(r[3], t.GetTableType()))
					{
						table.Rows.Add(t.GetCatalogName(), t.GetSchemaName(), t.GetTableName(), t.GetTableType(), t.GetRemark());
					}
				}
				break;
			case "Columns":
			case "ViewColumns":
				Columns(table, "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME", "COLUMN_NAME", "DATA_TYPE", "ORDINAL_POSITION", "COLUMN_SIZE", "NUMERIC_PRECISION", "NUMERIC_SCALE", "IS_NULLABLE", "IS_KEY", "IS_READONLY", "IS_AUTOINCREMENT", "DESCRIPTION");
				table.Columns["ORDINAL_POSITION"].DataType = typeof(int);
				foreach (ColumnInfo c in connection.GetColumns(r[0], r[1], r[2]) ?? new ColumnInfo[0])
				{
					if (Matches(r[2], c.GetTableName()) && Matches(r[3], c.GetColumnName()))
					{
						table.Rows.Add(c.GetCatalogName(), c.GetSchemaName(), c.GetTableName(), c.GetColumnName(), System.Data.CData.REST.RESTDataReader.FieldType(c.GetDataType()).Name, c.GetOrdinal(), c.GetColumnSize(), c.GetPrecision(), c.GetScale(), c.GetIsNullable(), c.GetIsKey(), c.GetIsReadonly(), c.GetIsAutoIncrement(), c.GetDescription());
					}
				}
				break;
			case "Procedures":
				Columns(table, "SPECIFIC_CATALOG", "SPECIFIC_SCHEMA", "SPECIFIC_NAME", "ROUTINE_TYPE", "DESCRIPTION");
				foreach (SpInfo p in connection.GetProcedures(r[0], r[1], r[2]) ?? new SpInfo[0])
				{
					if (Matches(r[2], p.GetProcedureName()))
					{
						table.Rows.Add(p.GetCatalogName(), p.GetSchemaName(), p.GetProcedureName(), p.GetProcedureType(), p.GetDescription());
					}
				}
				break;
			case "ProcedureParameters":
				Columns(table, "SPECIFIC_CATALOG", "SPECIFIC_SCHEMA", "SPECIFIC_NAME", "PARAMETER_NAME", "ORDINAL_POSITION", "PARAMETER_MODE", "DATA_TYPE", "PROVIDER_TYPE", "IS_NULLABLE", "DESCRIPTION");
				table.Columns["PROVIDER_TYPE"].DataType = typeof(Type);
				foreach (SpParameterInfo p in connection.GetProcedureParameters(r[0], r[1], r[2]) ?? new SpParameterInfo[0])
				{
					if (Matches(r[2], p.GetProcedureName()) && Matches(r[3], p.GetParameterName()))
					{
						Type type = System.Data.CData.REST.RESTDataReader.FieldType(p.GetDataType());
						table.Rows.Add(p.GetCatalogName(), p.GetSchemaName(), p.GetProcedureName(), p.GetParameterName(), p.GetOrdinal(), Mode(p.GetParamType()), type.Name, type, p.GetIsNullable(), p.GetDescription());
					}
				}
				break;
			case "Indexes":
			case "IndexColumns":
				Columns(table, "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME", "INDEX_NAME", "COLUMN_NAME", "ORDINAL_POSITION", "SORT_ORDER", "IS_UNIQUE", "PRIMARY_KEY");
				foreach (IndexInfo i in connection.Uf().GetIndexes(r[0], r[1], r[2]) ?? new IndexInfo[0])
				{
					if (Matches(r[2], i.GetTableName()) && Matches(r[3], i.GetIndexName()) && (found[0] == "Indexes" || Matches(r[4], i.GetColumnName())))
					{
						table.Rows.Add(i.GetCatalogName(), i.GetSchemaName(), i.GetTableName(), i.GetIndexName(), i.GetColumnName(), i.GetOrdinal(), i.GetSortOrder(), i.GetIsUnique(), i.GetIsprimary());
					}
				}
				break;
			case "ForeignKeys":
				Columns(table, "FK_CATALOG", "FK_SCHEMA", "FK_TABLE", "FK_COLUMN", "PK_CATALOG", "PK_SCHEMA", "PK_TABLE", "PK_COLUMN", "KEY_SEQ", "FK_NAME", "PK_NAME");
				foreach (ForeignKeyInfo k in connection.Uf().GetForeignKeys(r[0], r[1], r[2], 0) ?? new ForeignKeyInfo[0])
				{
					if (Matches(r[2], k.GetFkTableName()))
					{
						table.Rows.Add(k.GetFkCatalogName(), k.GetFkSchemaName(), k.GetFkTableName(), k.GetFkColumnName(), k.GetPkCatalogName(), k.GetPkSchemaName(), k.GetPkTableName(), k.GetPkColumnName(), k.GetKeySeq(), k.GetFkName(), k.GetPkName());
					}
				}
				break;
			}
			return table;
		}

		private static void Columns(DataTable table, params string[] names)
		{
			foreach (string name in names)
			{
				table.Columns.Add(name, typeof(object));
			}
		}

		/// <summary>A restriction matches a name when it is not given, or equals it in any case.</summary>
		private static bool Matches(string restriction, string value)
		{
			return restriction == null || string.Equals(restriction, value, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>The mode of a procedure parameter (SpParameterInfo.PROC_PARAM_TYPE_*).</summary>
		private static string Mode(int paramType)
		{
			switch (paramType)
			{
			case SpParameterInfo.PROC_PARAM_TYPE_INOUT: return "INOUT";
			case SpParameterInfo.PROC_PARAM_TYPE_OUT: return "OUT";
			case SpParameterInfo.PROC_PARAM_TYPE_RETURN: return "RETURN";
			case SpParameterInfo.PROC_PARAM_TYPE_RESULT:
			case SpParameterInfo.PROC_PARAM_TYPE_RESULT_COLUMN: return "RESULT";
			default: return "IN";
			}
		}
	}
}
