/*
 * Supplies a type map for a driver connection and recognises matching connection strings by
 * substring. CreateTypeMap starts with twelve fixed types. It then reads the connection's
 * DATATYPES schema and adds UUID only when the schema lists that type. If the schema cannot be
 * read, the fixed list is returned as is. GetServerName reports a fixed identifier.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace DataAccess {
	/// <summary>
	/// Provides the data type map and connection detection for Salesforce connections
	/// </summary>
	internal class SalesforceDataProvider: DriverDataAccess {

		public SalesforceDataProvider(EvdeFen.Sql.IDataConnection connection)
			: base(connection) {
		}

		protected internal override ObjectList CreateTypeMap() {
			ObjectList types = new ObjectList();

			// In each entry, CreateFormat carries {0} or {0},{1} placeholders matching the names
			// listed in CreateParameters, e.g. DECIMAL({0},{1}) with "precision, scale"; types
			// without placeholders have null CreateParameters.
			DataTypeInfo2 vct = new DataTypeInfo2();
			vct.TypeName = "VARCHAR";
			vct.ProviderType = 16;
			vct.ColumnSize = 131072;
			vct.CreateFormat = "VARCHAR({0})";
			vct.CreateParameters = "length";
			vct.GenericName = "VARCHAR";
			vct.IsFixedLength = false;
			vct.IsFixedPrecisionScale = true;
			vct.DefaultPrecision = null;
			vct.DefaultScale = null;
			types.Add(vct);

			DataTypeInfo2 str = new DataTypeInfo2();
			str.TypeName = "CHAR";
			str.ProviderType = 23;
			str.ColumnSize = 255;
			str.CreateFormat = "CHAR({0})";
			str.CreateParameters = "length";
			str.GenericName = "CHAR";
			str.IsFixedLength = false;
			str.IsFixedPrecisionScale = true;
			str.DefaultPrecision = null;
			str.DefaultScale = null;
			types.Add(str);

			DataTypeInfo2 blo = new DataTypeInfo2();
			blo.TypeName = "BIT";
			blo.ProviderType = 3;
			blo.ColumnSize = 1;
			blo.CreateFormat = "BIT";
			blo.CreateParameters = null;
			blo.GenericName = "BIT";
			blo.IsFixedLength = true;
			blo.IsFixedPrecisionScale = true;
			blo.DefaultPrecision = null;
			blo.DefaultScale = null;
			types.Add(blo);

			DataTypeInfo2 bil = new DataTypeInfo2();
			bil.TypeName = "BIGINT";
			bil.ProviderType = 12;
			bil.ColumnSize = 19;
			bil.CreateFormat = "BIGINT";
			bil.CreateParameters = null;
			bil.GenericName = "BIGINT";
			bil.IsFixedLength = true;
			bil.IsFixedPrecisionScale = true;
			bil.DefaultPrecision = null;
			bil.DefaultScale = null;
			types.Add(bil);

			DataTypeInfo2 vi = new DataTypeInfo2();
			vi.TypeName = "INTEGER";
			vi.ProviderType = 11;
			vi.ColumnSize = 10;
			vi.CreateFormat = "INTEGER";
			vi.CreateParameters = null;
			vi.GenericName = "INTEGER";
			vi.IsFixedLength = true;
			vi.IsFixedPrecisionScale = true;
			vi.DefaultPrecision = null;
			vi.DefaultScale = null;
			types.Add(vi);

			DataTypeInfo2 sm = new DataTypeInfo2();
			sm.TypeName = "SMALLINT";
			sm.ProviderType = 10;
			sm.ColumnSize = 5;
			sm.CreateFormat = "SMALLINT";
			sm.CreateParameters = null;
			sm.GenericName = "SMALLINT";
			sm.IsFixedLength = true;
			sm.IsFixedPrecisionScale = true;
			sm.DefaultPrecision = null;
			sm.DefaultScale = null;
			types.Add(sm);

			DataTypeInfo2 flo = new DataTypeInfo2();
			flo.TypeName = "FLOAT";
			flo.ProviderType = 15;
			flo.ColumnSize = 24;
			flo.CreateFormat = "FLOAT";
			flo.CreateParameters = null;
			flo.GenericName = "FLOAT";
			flo.IsFixedLength = true;
			flo.IsFixedPrecisionScale = true;
			flo.DefaultPrecision = null;
			flo.DefaultScale = null;
			types.Add(flo);

			DataTypeInfo2 dou = new DataTypeInfo2();
			dou.TypeName = "DOUBLE";
			dou.ProviderType = 8;
			dou.ColumnSize = 53;
			dou.CreateFormat = "DOUBLE";
			dou.CreateParameters = null;
			dou.GenericName = "DOUBLE";
			dou.IsFixedLength = true;
			dou.IsFixedPrecisionScale = true;
			dou.DefaultPrecision = null;
			dou.DefaultScale = null;
			types.Add(dou);

			// Among the fixed types, DECIMAL is the only one whose precision and scale are not
			// fixed. When they are not given, the defaults are 18 and 0, and 18 is also its
			// ColumnSize.
			DataTypeInfo2 bd = new DataTypeInfo2();
			bd.TypeName = "DECIMAL";
			bd.ProviderType = 7;
			bd.ColumnSize = 18;
			bd.CreateFormat = "DECIMAL({0},{1})";
			bd.CreateParameters = "precision, scale";
			bd.GenericName = "DECIMAL";
			bd.IsFixedLength = true;
			bd.IsFixedPrecisionScale = false;
			bd.DefaultPrecision = "18";
			bd.DefaultScale = "0";
			types.Add(bd);

			DataTypeInfo2 date = new DataTypeInfo2();
			date.TypeName = "DATE";
			date.ProviderType = 5;
			date.ColumnSize = 3;
			date.CreateFormat = "DATE";
			date.CreateParameters = null;
			date.GenericName = "DATE";
			date.IsFixedLength = true;
			date.IsFixedPrecisionScale = true;
			date.DefaultPrecision = null;
			date.DefaultScale = null;
			types.Add(date);

			DataTypeInfo2 time = new DataTypeInfo2();
			time.TypeName = "TIME";
			time.ProviderType = 17;
			time.ColumnSize = 5;
			time.CreateFormat = "TIME";
			time.CreateParameters = null;
			time.GenericName = "TIME";
			time.IsFixedLength = true;
			time.IsFixedPrecisionScale = true;
			time.DefaultPrecision = null;
			time.DefaultScale = null;
			types.Add(time);

			DataTypeInfo2 datetime = new DataTypeInfo2();
			datetime.TypeName = "TIMESTAMP";
			datetime.ProviderType = 6;
			datetime.ColumnSize = 8;
			datetime.CreateFormat = "TIMESTAMP";
			datetime.CreateParameters = null;
			datetime.GenericName = "TIMESTAMP";
			datetime.IsFixedLength = true;
			datetime.IsFixedPrecisionScale = true;
			datetime.DefaultPrecision = null;
			datetime.DefaultScale = null;
			types.Add(datetime);

			// The fixed list is complete before the schema is read, so a connection whose
			// DATATYPES collection cannot be read still gets a usable map.
			System.Data.DataTable dataTypes = null;
			try {
				dataTypes = dbConnection.GetSchema("DATATYPES");
			} catch (Exception ex) {
				return types;
			}

			HashSet<string> existing = new HashSet<string>();
			if (dataTypes != null) {
				for (int i = 0; i < dataTypes.Rows.Count; i++) {
					// The first field of each row is cast to string and upper-cased, so the UUID
					// check below ignores the source's letter case.
					existing.Add(((string)dataTypes.Rows[i].ItemArray[0]).ToUpper());
				}
			}

			// UUID is offered only when the data source itself reports a type with that name.
			if (existing.Contains("UUID")) {
				DataTypeInfo2 uuid = new DataTypeInfo2();
				uuid.TypeName = "UUID";
				uuid.ProviderType = 9;
				uuid.ColumnSize = 16;
				uuid.CreateFormat = "UUID";
				uuid.CreateParameters = null;
				uuid.GenericName = "UUID";
				uuid.IsFixedLength = false;
				uuid.IsFixedPrecisionScale = false;
				uuid.DefaultPrecision = null;
				uuid.DefaultScale = null;
				types.Add(uuid);
			}
			return types;
		}

		/// <summary>
		/// Case-insensitive substring test; a null or empty string returns false. Example:
		/// "Provider=salesforce;User=a" returns true, and "" returns false.
		/// </summary>
		public static bool IsSalesforceConnection(string connectionString) {
			return StringUtil.IsNullOrEmpty(connectionString) ?  false: StringUtil.ContainsIgnoreCase(connectionString, "salesforce") || StringUtil.ContainsIgnoreCase(connectionString, "System.Data.CData.Salesforce");
		}

		/// <summary>
		/// A fixed identifier that does not depend on the connection.
		/// </summary>
		public override string GetServerName() {
			return "CDataSalesforceDataAccess";
		}
	}
}
