/*
 * Converts server result sets into the provider's metadata objects and translates type codes
 * between the server and the provider. Each Read method walks the rows once, reads columns at
 * fixed positions and collects one object per row into an array, in row order. The type helpers
 * serve both directions. BatchEntry uses IsQuotedType and ToTypeCode when sending parameters,
 * while ResultSet and the Read methods use FromServerDataType on incoming types.
 */
using System.Collections.Generic;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class ResultReader
	{
		/// <summary>
		/// Column 0 holds the catalog name; each row becomes one CatalogInfo.
		/// </summary>
		public static CatalogInfo[] ReadCatalogs(IResultSet resultSet)
		{
			CatalogList catalogs = new CatalogList();
			while (resultSet.Next())
			{
				string catalogName = (string)resultSet.GetValue(0, 16);
				catalogs.Q(new CatalogInfo(catalogName, null));
			}
			return catalogs.ToArray();
		}

		/// <summary>
		/// Columns 0 and 1 hold the catalog and schema names of each schema row.
		/// </summary>
		public static SchemaInfo[] ReadSchemas(IResultSet resultSet)
		{
			SchemaInfoCollection schemas = new SchemaInfoCollection();
			while (resultSet.Next())
			{
				string catalogName = (string)resultSet.GetValue(0, 16);
				string schemaName = (string)resultSet.GetValue(1, 16);
				schemas.Q(new SchemaInfo(catalogName, schemaName, null));
			}
			return schemas.GetAllSchemas();
		}

		/// <summary>
		/// Columns 0 to 4 hold the catalog, schema, table, table type and description.
		/// </summary>
		public static TableInfo[] ReadTables(IResultSet resultSet)
		{
			TableInfoCollection tables = new TableInfoCollection();
			while (resultSet.Next())
			{
				string catalogName = (string)resultSet.GetValue(0, 16);
				string schemaName = (string)resultSet.GetValue(1, 16);
				string tableName = (string)resultSet.GetValue(2, 16);
				string tableType = (string)resultSet.GetValue(3, 16);
				string description = (string)resultSet.GetValue(4, 16);
				tables.Q(new TableInfo(catalogName, schemaName, tableName, tableType, null, description, false, null));
			}
			return tables.GetAll();
		}

		/// <summary>
		/// Ordinals are assigned from 0 in row order. The server type at column 4 is mapped with
		/// FromServerDataType. Length, precision and scale at columns 6 to 8 are read with their
		/// own column types, and the adapter turns them into the size, precision and scale stored
		/// on the column. Columns 5 and 10 are not read.
		/// </summary>
		public static ColumnInfo[] ReadColumns(IResultSet resultSet, DataTypeDescriptor dataTypes)
		{
			ColumnInfoCollection columns = new ColumnInfoCollection();
			int ordinal = 0;
			while (resultSet.Next())
			{
				string catalogName = (string)resultSet.GetValue(0, 16);
				string schemaName = (string)resultSet.GetValue(1, 16);
				string tableName = (string)resultSet.GetValue(2, 16);
				string columnName = (string)resultSet.GetValue(3, 16);
				int dataType = ResultReader.FromServerDataType((int)resultSet.GetValue(4, 11));
				object length = (object)resultSet.GetValue(6);
				object precision = (object)resultSet.GetValue(7);
				object scale = (object)resultSet.GetValue(8);
				string description = (string)resultSet.GetValue(9, 16);
				bool column11Flag = (bool)resultSet.GetValue(11, 3);
				bool isFixedLength = (bool)resultSet.GetValue(12, 3);
				bool column13Flag = (bool)resultSet.GetValue(13, 3);
				bool isNullable = (bool)resultSet.GetValue(14, 3);
				ResultDataType resultDataType = dataTypes.GetResultType(dataType, length, precision, scale);
				columns.Q(new ColumnInfo(ordinal, catalogName, schemaName, tableName, columnName, dataType, 0, resultDataType.ColumnSize, resultDataType.Precision, resultDataType.Scale, isNullable, false, false, isFixedLength, false, column11Flag, column13Flag, description, (string)null, (IList<string>)null));
				ordinal++;
			}
			return columns.ToArray();
		}

		public static PrimaryKeyInfo[] ReadPrimaryKeys(IResultSet resultSet)
		{
            ItemList<PrimaryKeyInfo> keys = new ItemList<PrimaryKeyInfo>();
			while (resultSet.Next())
			{
				string catalogName = (string)resultSet.GetValue(0, 16);
				string schemaName = (string)resultSet.GetValue(1, 16);
				string tableName = (string)resultSet.GetValue(2, 16);
				string columnName = (string)resultSet.GetValue(3, 16);
				string keyName = (string)resultSet.GetValue(4, 16);
				short keySeq = (short)resultSet.GetValue(5, 10);
				// A missing key name is built from the non-null parts: catalog db, a null schema
				// and table orders give db_orders_PRIMARYKEY.
				if (StringUtil2.ge(keyName))
				{
					TextBuilder builder = new TextBuilder();
					if (catalogName != null)
					{
						builder.oS(catalogName).oS("_");
					}
					if (schemaName != null)
					{
						builder.oS(schemaName).oS("_");
					}
					builder.oS(tableName).oS("_PRIMARYKEY");
					keyName = builder.ToString();
				}
				keys.Add(new PrimaryKeyInfo(keySeq, keyName, catalogName, schemaName, tableName, columnName, null));
			}
			return keys.n();
		}

		/// <summary>
		/// Each row holds the foreign-key side at columns 0 to 4, the primary-key side at columns 5
		/// to 9 and the key sequence at column 10.
		/// </summary>
		public static ForeignKeyInfo[] ReadForeignKeys(IResultSet r)
		{
            ItemList<ForeignKeyInfo> keys = new ItemList<ForeignKeyInfo>();
			while (r.Next())
			{
				string fkCatalogName = (string)r.GetValue(0, 16);
				string fkSchemaName = (string)r.GetValue(1, 16);
				string fkTableName = (string)r.GetValue(2, 16);
				string fkColumnName = (string)r.GetValue(3, 16);
				string fkName = (string)r.GetValue(4, 16);
				string pkCatalogName = (string)r.GetValue(5, 16);
				string pkSchemaName = (string)r.GetValue(6, 16);
				string pkTableName = (string)r.GetValue(7, 16);
				string pkColumnName = (string)r.GetValue(8, 16);
				string pkName = (string)r.GetValue(9, 16);
				short keySeq = (short)r.GetValue(10, 11);
				// Missing names are generated by SqlMetadataHelpers from the names read in this
				// same row.
				if (StringUtil2.ge(fkName))
				{
					fkName = SqlMetadataHelpers.BuildPrimaryKeyName(fkCatalogName, fkSchemaName, fkTableName, fkColumnName);
				}
				if (StringUtil2.ge(pkName))
				{
					pkName = SqlMetadataHelpers.BuildForeignKeyNameFull(pkCatalogName, pkSchemaName, pkTableName, pkColumnName, fkCatalogName, fkSchemaName, fkTableName, fkColumnName);
				}
				keys.Add(new ForeignKeyInfo(keySeq, fkCatalogName, fkSchemaName, fkTableName, fkColumnName, pkCatalogName, pkSchemaName, pkTableName, pkColumnName, fkName, pkName, 7, null));
			}
			return keys.n();
		}

		public static SpInfo[] ReadProcedures(IResultSet proceduresSet)
		{
            ProcedureInfoCollection procedures = new ProcedureInfoCollection();
			while (proceduresSet.Next())
			{
				string catalog = (string)proceduresSet.GetValue(0, 16);
				string schema = (string)proceduresSet.GetValue(1, 16);
				string name = (string)proceduresSet.GetValue(2, 16);
				// Column 3 fills SpInfo's overload argument and column 4 fills its remarks.
				string overload = (string)proceduresSet.GetValue(3, 16);
				string remarks = (string)proceduresSet.GetValue(4, 16);
				procedures.Q(new SpInfo(catalog, schema, name, remarks, false, overload, (IList<string>)null));
			}
			return procedures.GetAllProcedures();
		}

		public static SpParameterInfo[] ReadProcedureParameters(IResultSet proceduresParametersSet)
		{
            ProcedureParameterCollection parameters = new ProcedureParameterCollection();
			int ordinal = 0;
			while (proceduresParametersSet.Next())
			{
				string catalog = (string)proceduresParametersSet.GetValue(0, 16);
				string schema = (string)proceduresParametersSet.GetValue(1, 16);
				string procedure = (string)proceduresParametersSet.GetValue(2, 16);
				string parameterName = (string)proceduresParametersSet.GetValue(3, 16);
				int opMode = (int)proceduresParametersSet.GetValue(4, 11);
				int dataType = ResultReader.FromServerDataType((int)proceduresParametersSet.GetValue(5, 11));
				string typeName = (string)proceduresParametersSet.GetValue(6, 16);
				// Length, precision and scale are unboxed to int, so a null from the server throws
				// NullReferenceException and a boxed value of another type throws
				// InvalidCastException.
				int length = (int)proceduresParametersSet.GetValue(7);
				int precision = (int)proceduresParametersSet.GetValue(8);
				int scale = (int)proceduresParametersSet.GetValue(9);
				string description = (string)proceduresParametersSet.GetValue(10, 16);
				bool isNullable = (bool)proceduresParametersSet.GetValue(11, 3);
				// The unique name wraps each part in brackets, so db, dbo, p and x give
				// [db][dbo][p][@x]. A null part becomes empty because string concatenation treats
				// null as empty.
				parameters.Q(new SpParameterInfo(ordinal, "[" + catalog + "][" + schema + "][" + procedure + "][@" + parameterName + "]", catalog, schema, procedure, parameterName, opMode, dataType, length, precision, scale, isNullable, false, DataTypeSizing.gp(dataType), description, null));
				ordinal++;
			}
			return parameters.GetAllParameters();
		}

		/// <summary>
		/// Lists the provider type codes whose values BatchEntry writes without surrounding quotes.
		/// </summary>
		public static bool IsQuotedType(int type)
		{
			switch (type)
			{
			case 2:
			case 3:
			case 8:
			case 10:
			case 11:
			case 12:
			case 15:
				return true;
			default:
				return false;
			}
		}

		/// <summary>
		/// Reverses FromServerDataType for every code that method produces: FromServerDataType(6)
		/// yields 2, and ToTypeCode(2) yields "6". Unlisted codes fall back to "5", the server code
		/// that FromServerDataType maps to 16.
		/// </summary>
		public static string ToTypeCode(int ctype)
		{
			switch (ctype)
			{
			case 1:
				return "1";
			case 16:
				return "5";
			case 2:
				return "6";
			case 10:
				return "7";
			case 11:
				return "8";
			case 12:
				return "9";
			case 15:
				return "10";
			case 8:
				return "11";
			case 7:
				return "12";
			case 21:
				return "13";
			case 3:
				return "14";
			case 5:
				return "15";
			case 17:
				return "16";
			case 6:
				return "17";
			case 9:
				return "18";
			default:
				return "5";
			}
		}

		/// <summary>
		/// Server codes other than 1 and 5 to 18 fall back to 16, the same result as server code 5.
		/// For example, 11 becomes 8, and 2 becomes 16.
		/// </summary>
		public static int FromServerDataType(int serverDataType)
		{
			switch (serverDataType)
			{
			case 1:
				return 1;
			case 5:
				return 16;
			case 6:
				return 2;
			case 7:
				return 10;
			case 8:
				return 11;
			case 9:
				return 12;
			case 10:
				return 15;
			case 11:
				return 8;
			case 12:
				return 7;
			case 13:
				return 21;
			case 14:
				return 3;
			case 15:
				return 5;
			case 16:
				return 17;
			case 17:
				return 6;
			case 18:
				return 9;
			default:
				return 16;
			}
		}

		/// <summary>
		/// Maps level 0 to "1", level 2 to "2" and level 1 to "4"; any other level, including
		/// negative ones, gives "5".
		/// </summary>
		public static string ToNullabilityCode(int level)
		{
			if (level == 0)
			{
				return "1";
			}
			if (level == 2)
			{
				return "2";
			}
			if (level == 1)
			{
				return "4";
			}
			return "5";
		}

		public ResultReader()
		{
		}
	}
}
