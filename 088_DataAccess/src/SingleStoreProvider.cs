/*
 * Adapts the MySQL data access layer for SingleStore. It turns on the upsert capability flag and
 * fixes up primary-key columns after the base column lookup by reading SHOW KEYS. It also supplies
 * its own fixed list of type entries and writes upserts as INSERT ... SELECT ... ON DUPLICATE KEY
 * UPDATE from a source table. The provider string "System.Data.CData.SingleStore" is shared by
 * IsSingleStoreName and CreateDialect. Building a connection string from properties is refused
 * with an exception.
 */
using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// Inherits all MySQL behavior from MySqlDataAccess and overrides only the members below.
	/// </summary>
	internal class SingleStoreProvider : MySqlDataAccess {

		public SingleStoreProvider(IDataConnection connection) : base(connection) {}
		public override ProviderCapabilities GetCache(){
			ProviderCapabilities capabilities = base.GetCache();
			capabilities.I = true; //Support upsert by connection.
			return capabilities; 
		}
		public override void Connect() 
		{
			base.Connect();
		}
		/// <summary>
		/// The base result does not mark key columns, so each PRIMARY column named by SHOW KEYS is rebuilt
		/// with its key flag set to true.
		/// </summary>
		public override ColumnInfo[] GetColumns(string catalog, string schema, string table, string column)
		{
			ColumnInfo[] result = base.GetColumns(catalog, schema, table, column);
			// SHOW KEYS lists every index, not only the primary key, so only columns of the
			// PRIMARY index get flagged.
			string query = "SHOW KEYS FROM " + GetQuotedTableName(new SqlTable(catalog, schema, table));
			// The query takes no parameters; the table name is quoted by GetQuotedTableName from
			// all three name parts.
			TableReader reader = ExecuteSimpleQuery(query, (QueryParameterCollection)null);
			// Each SHOW KEYS row is one column of one index. A composite primary key on (a, b)
			// therefore yields two PRIMARY rows, and the loop flags a and b in turn.
			while (reader.Advance())
			{
				if (!StringUtil.Iq(reader.GetString("KEY_NAME"), "PRIMARY"))
				{
					continue;
				}
				string keyColumn = reader.GetString("COLUMN_NAME");
				// The scan does not stop at the first hit. Every slot whose name matches keyColumn
				// under StringUtil.Iq is replaced. Columns matched by no PRIMARY row keep their
				// original object from the base result.
				for(int i=0; i<result.Length; i++){
					ColumnInfo ci = result[i];
					if(StringUtil.Iq(keyColumn, ci.GetColumnName())){
						// ColumnInfo is rebuilt through CreateFrom rather than changed in place.
						// Every value is copied from ci except the argument after GetIsReadonly,
						// which is passed as true, and the new object takes ci's slot in the same
						// array that is returned.
						result[i] = ColumnInfo.CreateFrom(ci, ci.GetOrdinal(), ci.GetCatalogName(), ci.GetSchemaName(), ci.GetTableName(), ci.GetTableAlias(), ci.GetColumnName(), ci.GetColumnAlias(), ci.GetDataType(), ci.GetBinaryDataType(), ci.GetColumnSize(), ci.GetPrecision(), ci.GetScale(), ci.GetIsDbGenerated(), ci.GetIsOwnedByDB(), ci.GetIsHidden(), ci.GetIsNullable(), ci.GetIsReadonly(), true, ci.GetIsAutoIncrement(), ci.GetDescription(), ci.GetReference());
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Null or empty names return false before StringUtil.IL is consulted; otherwise the result
		/// is what IL gives against the provider string used in CreateDialect.
		/// </summary>
		public static bool IsSingleStoreName(string name)
		{
			return !StringUtil.IsNullOrEmpty(name) && StringUtil.IL(name, "System.Data.CData.SingleStore");
		}

		public override string ProviderName()
		{
			return "SingleStore";
		}

		public override string GetServerName()
		{
			return "SingleStoreDataAccess";
		}

		/// <summary>
		/// Catalog, schema and properties are not consulted; the result depends only on the fixed
		/// provider string.
		/// </summary>
		protected internal override AssemblyLoader CreateDialect(string catalog, string schema, KeyValueMap<string, string> properties)
		{
			return AssemblyLoader.Y("System.Data.CData.SingleStore");
		}

		/// <summary>
		/// Always throws, so any path that asks this provider to build a connection string from
		/// properties fails here instead of reaching the MySQL base implementation.
		/// </summary>
		protected internal override string BuildConnectionString(KeyValueMap<string, string> properties)
		{
			throw new ProviderException("SingleStore", "The SingleStore could not invoked this method.");
		}

		/// <summary>
		/// A new list is built on every call, with entries in a fixed order. Each entry sets the
		/// same group of fields, and the entries differ in a few values: p is false only for
		/// DECIMAL and VARCHAR(36), m and T are set only for DECIMAL, O only on the second LONGTEXT
		/// entry, and K only on DATETIME.
		/// </summary>
		protected internal override ObjectList CreateTypeMap() {
			ObjectList typeMap = new ObjectList();

			DataTypeInfo2 varcharType = new DataTypeInfo2();
			varcharType.G = "VARCHAR";
			varcharType.X = 0x10;
			varcharType.N = 0xff;
			varcharType.y = "VARCHAR({0})";
			varcharType.i = "length";
			varcharType.C = "VARCHAR";
			varcharType.Y = false;
			varcharType.p = true;
			varcharType.m = null;
			varcharType.T = null;
			typeMap.Add(varcharType);

			// LONGTEXT appears twice: here with C "VARCHAR" and again below with C "CHAR", each
			// following the VARCHAR or CHAR entry it pairs with.
			DataTypeInfo2 longTextType = new DataTypeInfo2();
			longTextType.G = "LONGTEXT";
			longTextType.X = 0x10;
			longTextType.N = int.MaxValue;
			longTextType.y = "LONGTEXT";
			longTextType.i = null;
			longTextType.C = "VARCHAR";
			longTextType.Y = true;
			longTextType.p = true;
			longTextType.m = null;
			longTextType.T = null;
			typeMap.Add(longTextType);
			
			DataTypeInfo2 charType = new DataTypeInfo2();
			charType.G = "CHAR";
			charType.X = 0x17;
			charType.N = 0xff;
			charType.y = "CHAR({0})";
			charType.i = "length";
			charType.C = "CHAR";
			charType.Y = false;
			charType.p = true;
			charType.m = null;
			charType.T = null;
			typeMap.Add(charType);
			
			// Shares X 0x17 with the CHAR entry but also sets O to 0x10, the X value the VARCHAR
			// and first LONGTEXT entries carry.
			DataTypeInfo2 longCharType = new DataTypeInfo2();
			longCharType.G = "LONGTEXT";
			longCharType.O = 0x10;
			longCharType.X = 0x17;
			longCharType.N = int.MaxValue;
			longCharType.y = "LONGTEXT";
			longCharType.i = null;
			longCharType.C = "CHAR";
			longCharType.Y = true;
			longCharType.p = true;
			longCharType.m = null;
			longCharType.T = null;
			typeMap.Add(longCharType);
			
			DataTypeInfo2 bitType = new DataTypeInfo2();
			bitType.G = "BIT";
			bitType.X = 0x3;
			bitType.N = 0x5;
			bitType.y = "BIT";
			bitType.i = null;
			bitType.C = "BIT";
			bitType.Y = true;
			bitType.p = true;
			bitType.m = null;
			bitType.T = null;
			typeMap.Add(bitType);
			
			// Binary and varbinary entries are identical except for C; both produce LONGBLOB.
			DataTypeInfo2 binaryType = new DataTypeInfo2();
			binaryType.G = "LONGBLOB";
			binaryType.X = 0x1;
			binaryType.N = int.MaxValue;
			binaryType.y = "LONGBLOB";
			binaryType.i = null;
			binaryType.C = "BINARY";
			binaryType.Y = true;
			binaryType.p = true;
			binaryType.m = null;
			binaryType.T = null;
			typeMap.Add(binaryType);
			
			DataTypeInfo2 varbinaryType = new DataTypeInfo2();
			varbinaryType.G = "LONGBLOB";
			varbinaryType.X = 0x1;
			varbinaryType.N = int.MaxValue;
			varbinaryType.y = "LONGBLOB";
			varbinaryType.i = null;
			varbinaryType.C = "VARBINARY";
			varbinaryType.Y = true;
			varbinaryType.p = true;
			varbinaryType.m = null;
			varbinaryType.T = null;
			typeMap.Add(varbinaryType);
			
			DataTypeInfo2 bigintType = new DataTypeInfo2();
			bigintType.G = "BIGINT";
			bigintType.X = 0xc;
			bigintType.N = 0x13;
			bigintType.y = "BIGINT";
			bigintType.i = null;
			bigintType.C = "BIGINT";
			bigintType.Y = true;
			bigintType.p = true;
			bigintType.m = null;
			bigintType.T = null;
			typeMap.Add(bigintType);
			
			DataTypeInfo2 intType = new DataTypeInfo2();
			intType.G = "INT";
			intType.X = 0xb;
			intType.N = 0xa;
			intType.y = "INT";
			intType.i = null;
			intType.C = "INTEGER";
			intType.Y = true;
			intType.p = true;
			intType.m = null;
			intType.T = null;
			typeMap.Add(intType);
			
			DataTypeInfo2 smallintType = new DataTypeInfo2();
			smallintType.G = "SMALLINT";
			smallintType.X = 0xa;
			smallintType.N = 0x5;
			smallintType.y = "SMALLINT";
			smallintType.i = null;
			smallintType.C = "SMALLINT";
			smallintType.Y = true;
			smallintType.p = true;
			smallintType.m = null;
			smallintType.T = null;
			typeMap.Add(smallintType);
			
			DataTypeInfo2 floatType = new DataTypeInfo2();
			floatType.G = "FLOAT";
			floatType.X = 0xf;
			floatType.N = 0x18;
			floatType.y = "FLOAT";
			floatType.i = null;
			floatType.C = "FLOAT";
			floatType.Y = true;
			floatType.p = true;
			floatType.m = null;
			floatType.T = null;
			typeMap.Add(floatType);
			
			DataTypeInfo2 doubleType = new DataTypeInfo2();
			doubleType.G = "DOUBLE";
			doubleType.X = 0x8;
			doubleType.N = 0x35;
			doubleType.y = "DOUBLE";
			doubleType.i = null;
			doubleType.C = "DOUBLE";
			doubleType.Y = true;
			doubleType.p = true;
			doubleType.m = null;
			doubleType.T = null;
			
			typeMap.Add(doubleType);
			
			// The y text holds two placeholders, and i lists their names in the same order,
			// precision then scale.
			DataTypeInfo2 decimalType = new DataTypeInfo2();
			decimalType.G = "DECIMAL";
			decimalType.X = 0x7;
			decimalType.N = 0x41;
			decimalType.y = "DECIMAL({0}, {1})";
			decimalType.i = "precision, scale";
			decimalType.C = "DECIMAL";
			decimalType.Y = true;
			decimalType.p = false;
			decimalType.m = "30";
			decimalType.T = "0";
			
			typeMap.Add(decimalType);
			
			DataTypeInfo2 dateType = new DataTypeInfo2();
			dateType.G = "DATE";
			dateType.X = 0x5;
			dateType.N = 0x3;
			dateType.y = "DATE";
			dateType.i = null;
			dateType.C = "DATE";
			dateType.Y = true;
			dateType.p = true;
			dateType.m = null;
			dateType.T = null;
			typeMap.Add(dateType);
			
			DataTypeInfo2 timeType = new DataTypeInfo2();
			timeType.G = "TIME";
			timeType.X = 0x11;
			timeType.N = 0x5;
			timeType.y = "TIME";
			timeType.i = null;
			timeType.C = "TIME";
			timeType.Y = true;
			timeType.p = true;
			timeType.m = null;
			timeType.T = null;
			typeMap.Add(timeType);
			
			DataTypeInfo2 datetimeType = new DataTypeInfo2();
			datetimeType.G = "DATETIME";
			datetimeType.X = 0x6;
			datetimeType.N = 0x6;
			datetimeType.y = "DATETIME({0})";
			datetimeType.i = "precision";
			datetimeType.C = "TIMESTAMP";
			datetimeType.Y = true;
			datetimeType.p = true;
			datetimeType.m = null;
			datetimeType.T = null;
			datetimeType.K = new string[] { "DATETIME" };
			typeMap.Add(datetimeType);
			
			DataTypeInfo2 unsignedTinyintType = new DataTypeInfo2();
			unsignedTinyintType.G = "UNSIGNED TINYINT";
			unsignedTinyintType.X = 0x3ea;
			unsignedTinyintType.N = 0x3;
			unsignedTinyintType.y = "UNSIGNED TINYINT";
			unsignedTinyintType.i = null;
			unsignedTinyintType.C = "UNSIGNED TINYINT";
			unsignedTinyintType.Y = true;
			unsignedTinyintType.p = true;
			unsignedTinyintType.m = null;
			unsignedTinyintType.T = null;
			typeMap.Add(unsignedTinyintType);
			
			DataTypeInfo2 unsignedSmallintType = new DataTypeInfo2();
			unsignedSmallintType.G = "UNSIGNED SMALLINT";
			unsignedSmallintType.X = 0x3f2;
			unsignedSmallintType.N = 0x5;
			unsignedSmallintType.y = "UNSIGNED SMALLINT";
			unsignedSmallintType.i = null;
			unsignedSmallintType.C = "UNSIGNED SMALLINT";
			unsignedSmallintType.Y = true;
			unsignedSmallintType.p = true;
			unsignedSmallintType.m = null;
			unsignedSmallintType.T = null;
			typeMap.Add(unsignedSmallintType);
			
			DataTypeInfo2 unsignedIntType = new DataTypeInfo2();
			unsignedIntType.G = "UNSIGNED INT";
			unsignedIntType.X = 0x3f3;
			unsignedIntType.N = 0xa;
			unsignedIntType.y = "UNSIGNED INT";
			unsignedIntType.i = null;
			unsignedIntType.C = "UNSIGNED INTEGER";
			unsignedIntType.Y = true;
			unsignedIntType.p = true;
			unsignedIntType.m = null;
			unsignedIntType.T = null;
			typeMap.Add(unsignedIntType);
			
			DataTypeInfo2 unsignedBigintType = new DataTypeInfo2();
			unsignedBigintType.G = "UNSIGNED BIGINT";
			unsignedBigintType.X = 0x3f4;
			unsignedBigintType.N = 0x13;
			unsignedBigintType.y = "UNSIGNED BIGINT";
			unsignedBigintType.i = null;
			unsignedBigintType.C = "UNSIGNED BIGINT";
			unsignedBigintType.Y = true;
			unsignedBigintType.p = true;
			unsignedBigintType.m = null;
			unsignedBigintType.T = null;
			typeMap.Add(unsignedBigintType);

			// The 36 is written into the type text itself, so y has no placeholder and i stays
			// null; N carries 0x24, which is 36.
			DataTypeInfo2 uuidType = new DataTypeInfo2();
			uuidType.G = "VARCHAR(36)";
			uuidType.X = 0x9;
			uuidType.N = 0x24;
			uuidType.y = "VARCHAR(36)";
			uuidType.i = null;
			uuidType.C = "UUID";
			uuidType.Y = false;
			uuidType.p = false;
			uuidType.m = null;
			uuidType.T = null;
			typeMap.Add(uuidType);

			
			return typeMap;
		}

		/// <summary>
		/// Example, writing [x] for QuoteIdentifier(x): columns id and name, target t and source s
		/// give INSERT INTO t SELECT [id],[name] FROM s AS B ON DUPLICATE KEY UPDATE
		/// [id]=VALUES([id]),[name]=VALUES([name]).
		/// </summary>
		protected internal override string BuildUpsertSql(string targetTable, string sourceTable, ItemList2<string> columns, int[] keyIndexes)
		{
			TextBuffer selectList = new TextBuffer();
			TextBuffer updateList = new TextBuffer();
			for (int i = 0; i < columns.tG(); i++)
			{
				string column = columns.yG(i);
				// updateList is empty only before the first column, so this one check puts a comma
				// before every later column in both lists at once.
				if (updateList.GetLength() > 0)
				{
					selectList.Append(",");
					updateList.Append(",");
				}
				selectList.Append(QuoteIdentifier(column));
				// Each column is assigned from VALUES(column), the value the SELECT tried to
				// insert. On a duplicate key, every listed column, key columns included, takes the
				// incoming value.
				updateList.Append(QuoteIdentifier(column)).Append("=").Append("VALUES(").Append(QuoteIdentifier(column)).Append(")");
			}
			// targetTable and sourceTable are inserted as given, with no quoting here. The INSERT
			// names no target columns, so the SELECT order of columns has to line up with the
			// target table's column order. With no columns both lists stay empty and nothing
			// stands between SELECT and FROM.
			return "INSERT INTO " + targetTable + " SELECT " + selectList.ToString() + " FROM " + sourceTable + " AS B ON DUPLICATE KEY UPDATE " + updateList.ToString();
		}
	}
}
