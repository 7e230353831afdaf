/*
 * Adapts the generic data-access layer to an ODBC data source. Table metadata comes from the
 * connection's "Tables" and "Views" schema collections and from ODBC catalog column names.
 * Procedure calls are rewritten into the {CALL ...} escape form with ? placeholders. SELECT paging
 * is appended as OFFSET/FETCH text, because CreateRebuildOptions turns off the builder's own limit
 * and offset. The type map depends on the server version, and MapTypeNameToCode feeds the column
 * and parameter readers.
 */
using DataAccess;
using System;
using EvdeFen.Sql;

namespace DataAccess
{
	internal class OdbcProvider : RealDbDataAccess
	{
		public OdbcProvider(IDataConnection aa) : base(aa)
		{
		}

		/// <summary>
		/// Built on the first call; later calls return the same object.
		/// </summary>
		public override ProviderCapabilities GetCache()
		{
			if (capabilities == null)
			{
				capabilities = new ProviderCapabilities();
				capabilities.f = new string[] {"Database", "Server"};
				capabilities.o = true;
			}
			return capabilities;
		}

		/// <summary>
		/// No catalogs are reported, and GetSchemas likewise returns an empty array.
		/// </summary>
		public override CatalogInfo[] GetCatalogs()
		{
			return new CatalogInfo[0];
		}

		public override SchemaInfo[] GetSchemas(string aa)
		{
			return new SchemaInfo[0];
		}

		/// <summary>
		/// ac picks tables (true) or views (false). The restriction array fixes catalog and schema
		/// and leaves the name null, so every table or view in that scope is read.
		/// </summary>
		protected internal override TableInfo[] GetTableInfos(string aa, string ab, bool ac)
		{
			if (ac)
			{
				TableReader reader = new TableReader(dbConnection.GetSchema("Tables", new string[] {aa, ab, null}));
				return this.ReadTables(reader, aa, ab, ac);
			}
			else
			{
				TableReader reader = new TableReader(dbConnection.GetSchema("Views", new string[] {aa, ab, null}));
				return this.ReadTables(reader, aa, ab, ac);
			}
		}

		/// <summary>
		/// For example, a select with limit 10 and offset 20 becomes "&lt;built sql&gt; OFFSET 20
		/// ROWS FETCH FIRST 10 ROWS ONLY". An offset alone gives "OFFSET n ROWS", and a limit alone
		/// gives "FETCH FIRST n ROWS ONLY". Other statement kinds go to the base builder.
		/// </summary>
		public override string BuildSqlText(SqlStatement aa)
		{
			if (aa is SqlSelectStatement)
			{
				SqlSelectStatement ab = (SqlSelectStatement) aa;
				SqlBuilder ae = SqlBuilder.CreateBuilder(dialect.rQ());
				// rebuildOptions come from CreateRebuildOptions, which disables limit and offset,
				// so paging appears only through the text added below.
				ae.SetBuildOptions(rebuildOptions);
				ae.SetStatement(ab);
				string ac = ae.Build();
				if (ab.GetLimitExpr() != null && ab.GetOffsetExpr() != null)
				{
					return StringUtil.YR("{0} OFFSET {1} ROWS FETCH FIRST {2} ROWS ONLY", new string[] {ac, ab.GetOffset().ToString(), ab.GetLimit().ToString()});
				}
				else if (ab.GetLimitExpr() != null)
				{
					return StringUtil.YR("{0} FETCH FIRST {1} ROWS ONLY", new string[] {ac, ab.GetLimit().ToString()});
				}
				else if (ab.GetOffsetExpr() != null)
				{
					return StringUtil.YR("{0} OFFSET {1} ROWS", new string[] {ac, ab.GetOffset().ToString()});
				}
				else
				{
					return ac;
				}
			}
			return base.BuildSqlText(aa);
		}

		protected internal override string GetProcedureCatalog(TableReader aa)
		{
			return aa.GetString("PROCEDURE_CAT");
		}

		protected internal override string GetCatalogName2(TableReader aa)
		{
			return aa.GetString("TABLE_CAT");
		}

		protected internal override string GetSchemaName2(TableReader aa)
		{
			return aa.GetString("TABLE_SCHEM");
		}

		/// <summary>
		/// Procedures in the sys schema are skipped by returning null. Other names lose their final
		/// two characters before SpInfo is built.
		/// </summary>
		protected internal override SpInfo CreateProcedureInfo(TableReader aa, string ab, string ac)
		{
			string ad = aa.GetString("PROCEDURE_SCHEM", ac);
			if (StringUtil.Iq("sys", ad))
			{
				return null;
			}
			string ae = aa.GetString("PROCEDURE_NAME");
			return new SpInfo(ab, ad, ae.Trim().Substring(0, ae.Length - 2), null, null, null);
		}

		protected internal override SpParameterInfo CreateProcedureParameterInfo(TableReader aa, string ab, string ac, string ad)
		{
			string ae = aa.GetString("PROCEDURE_NAME");
			ae = ae.Trim().Substring(0, ae.Length - 2);
			string af = aa.GetString("PROCEDURE_SCHEM", ac);
			if (StringUtil.Iq("sys", af))
			{
				return null;
			}
			string ag = aa.GetString("COLUMN_NAME");
			int ah = MapTypeNameToCode(aa.GetString("TYPE_NAME"));
			int ai = aa.GetInt("COLUMN_SIZE");
			// Code 3, which MapTypeNameToCode gives for "bit", is reported with size 1.
			if (ah == 3)
			{
				ai = 1;
			}
			int aj = aa.GetInt("COLUMN_TYPE");
			// COLUMN_TYPE 5 becomes direction 3, which ProcessProcedureText turns into the "? = "
			// return slot, and the first character of the parameter name is dropped.
			if (aj == 5)
			{
				aj = 3;
				ag = ag.Substring(1);
			}
			// The qualified name takes the form [catalog].[schema].[procedure].[@parameter].
			return new SpParameterInfo(aa.GetInt("ORDINAL_POSITION"), StringUtil.YR("[{0}].[{1}].[{2}].[@{3}]", new string[] {ab, af, ae, ag}), ab, af, ae, ag, aj, ah, ai, ColumnSizing.q(ah, ai), aa.GetInt("NUM_PREC_RADIX"), false, false, RealDbDataAccess.GetTypeNameForCode(ah), null, null);
		}

		/// <summary>
		/// Builds one column from a columns row. Identity is set when SS_IS_IDENTITY is positive,
		/// and COLUMN_SIZE is read with 2000 passed as the default. The key flag is set when the
		/// name is in the passed list. Extra info holds alternating key/value entries for the type
		/// name and the isSearchable value.
		/// </summary>
		protected internal override ColumnInfo CreateColumnInfo(TableReader aa, ItemList2<string> ab, string ac, string ad, string ae)
		{
			string af = aa.GetString("TABLE_CAT", ac);
			string ag = aa.GetString("TABLE_SCHEM", ad);
			string ah = aa.GetString("TABLE_NAME", ae);
			string ai = aa.GetString("COLUMN_NAME");
			string aj = aa.GetString("TYPE_NAME");
			int ak = MapTypeNameToCode(aj);
			bool al = aa.GetInt("SS_IS_IDENTITY", 0) > 0;
			int am = aa.GetInt("COLUMN_SIZE", 2000);
			string an = GetIsSearchable(-99, aa.GetString("data_type"));
			ItemList2<string> ao = new ItemList2<string>();
			ao.Add("SystemDataType");
			ao.Add(aj);
			ao.Add("isSearchable");
			ao.Add(an);
			// Bit-coded columns are forced to size 1, as in CreateProcedureParameterInfo.
			if (ak == 3)
			{
				am = 1;
			}
			return new ColumnInfo(aa.GetInt("ORDINAL_POSITION"), af, ag, ah, ai, ak, 0, am, ColumnSizing.q(ak, am), aa.GetInt("NUM_PREC_RADIX"), false, true, false, StringUtil.Id(aa.GetString("IS_NULLABLE"), false), aa.GetBool("ISREADONLY"), ab.Contains(ai), al, null, null, ao);
		}

		/// <summary>
		/// Above 8, the server version's P value adds varchar max, sized and max binary and
		/// varbinary, and separate date and time types. Otherwise image stands in for the binary
		/// types and datetime for date and time.
		/// </summary>
		protected internal override ObjectList CreateTypeMap()
		{
			ObjectList ka = new ObjectList();
			int a = 0;
			try
			{
				a = this.GetServerVersion().P;
			}
			catch (Exception aa)
			{
				int level = RealDbDataAccess.columnLogLevel;
				string format = "[ODBC] Retrieveing server version is failed. Error:{0}";
				object[] args = new string[] {StringUtil.sw(aa)};
				l(level, format, args);
			}
			//varchar
			DataTypeInfo2 varcharType = new DataTypeInfo2();
			varcharType.G = "varchar";
			varcharType.X = 16;
			varcharType.N = 4000;
			varcharType.y = "varchar({0})";
			varcharType.i = "length";
			varcharType.C = "VARCHAR";
			varcharType.Y = false;
			varcharType.p = true;
			varcharType.m = null;
			varcharType.T = null;
			ka.Add(varcharType);
			if (a > 8)
			{
				DataTypeInfo2 varcharMaxType = new DataTypeInfo2();
				varcharMaxType.G = "varchar";
				varcharMaxType.X = 16;
				varcharMaxType.N = int.MaxValue;
				varcharMaxType.y = "varchar";
				varcharMaxType.i = "max length";
				varcharMaxType.C = "VARCHAR";
				varcharMaxType.Y = true;
				varcharMaxType.p = true;
				varcharMaxType.m = null;
				varcharMaxType.T = null;
				ka.Add(varcharMaxType);
			}
			//bit
			DataTypeInfo2 bitType = new DataTypeInfo2();
			bitType.G = "bit";
			bitType.X = 3;
			bitType.N = 1;
			bitType.y = "bit";
			bitType.i = null;
			bitType.C = "BIT";
			bitType.Y = true;
			bitType.p = true;
			bitType.m = null;
			bitType.T = null;
			ka.Add(bitType);
			if (a > 8)
			{
				DataTypeInfo2 binaryType = new DataTypeInfo2();
				binaryType.G = "binary";
				binaryType.X = 1;
				binaryType.N = 8000;
				binaryType.y = "binary({0})";
				binaryType.i = "length";
				binaryType.C = "BINARY";
				binaryType.Y = false;
				binaryType.p = true;
				binaryType.m = null;
				binaryType.T = null;
				binaryType.K = new string[] {"binary"};
				ka.Add(binaryType);
				DataTypeInfo2 binaryMaxType = new DataTypeInfo2();
				binaryMaxType.G = "varbinary";
				binaryMaxType.X = 1;
				binaryMaxType.N = int.MaxValue;
				binaryMaxType.y = "varbinary";
				binaryMaxType.i = "max length";
				binaryMaxType.C = "BINARY";
				binaryMaxType.Y = true;
				binaryMaxType.p = true;
				binaryMaxType.m = null;
				binaryMaxType.T = null;
				ka.Add(binaryMaxType);
				DataTypeInfo2 varbinaryType = new DataTypeInfo2();
				varbinaryType.G = "varbinary";
				varbinaryType.X = 1;
				varbinaryType.N = 8000;
				varbinaryType.y = "varbinary({0})";
				varbinaryType.i = "length";
				varbinaryType.C = "VARBINARY";
				varbinaryType.Y = false;
				varbinaryType.p = true;
				varbinaryType.m = null;
				varbinaryType.T = null;
				varbinaryType.K = new string[] {"image", "varbinary"};
				ka.Add(varbinaryType);
				DataTypeInfo2 varbinaryMaxType = new DataTypeInfo2();
				varbinaryMaxType.G = "varbinary";
				varbinaryMaxType.X = 1;
				varbinaryMaxType.N = int.MaxValue;
				varbinaryMaxType.y = "varbinary";
				varbinaryMaxType.i = "max length";
				varbinaryMaxType.C = "VARBINARY";
				varbinaryMaxType.Y = true;
				varbinaryMaxType.p = true;
				varbinaryMaxType.m = null;
				varbinaryMaxType.T = null;
				varbinaryMaxType.K = new string[] {"image", "varbinary"};
				ka.Add(varbinaryMaxType);
			}
			else
			{
				//image
				DataTypeInfo2 imageBinaryType = new DataTypeInfo2();
				imageBinaryType.G = "image";
				imageBinaryType.X = 1;
				imageBinaryType.N = int.MaxValue;
				imageBinaryType.y = "image";
				imageBinaryType.i = null;
				imageBinaryType.C = "BINARY";
				imageBinaryType.Y = true;
				imageBinaryType.p = true;
				imageBinaryType.m = null;
				imageBinaryType.T = null;
				imageBinaryType.K = new string[] {"image"};
				ka.Add(imageBinaryType);
				DataTypeInfo2 imageVarbinaryType = new DataTypeInfo2();
				imageVarbinaryType.G = "image";
				imageVarbinaryType.X = 1;
				imageVarbinaryType.N = int.MaxValue;
				imageVarbinaryType.y = "image";
				imageVarbinaryType.i = null;
				imageVarbinaryType.C = "VARBINARY";
				imageVarbinaryType.Y = true;
				imageVarbinaryType.p = true;
				imageVarbinaryType.m = null;
				imageVarbinaryType.T = null;
				imageVarbinaryType.K = new string[] {"image"};
				ka.Add(imageVarbinaryType);
			}
			//bigint
			DataTypeInfo2 aq = new DataTypeInfo2();
			aq.G = "bigint";
			aq.X = 12;
			aq.N = 19;
			aq.y = "bigint";
			aq.i = null;
			aq.C = "BIGINT";
			aq.Y = true;
			aq.p = true;
			aq.m = null;
			aq.T = null;
			ka.Add(aq);
			//int
			DataTypeInfo2 ar = new DataTypeInfo2();
			ar.G = "int";
			ar.X = 11;
			ar.N = 10;
			ar.y = "int";
			ar.i = null;
			ar.C = "INTEGER";
			ar.Y = true;
			ar.p = true;
			ar.m = null;
			ar.T = null;
			ka.Add(ar);
			//smallint
			DataTypeInfo2 @as = new DataTypeInfo2();
			@as.G = "smallint";
			@as.X = 10;
			@as.N = 5;
			@as.y = "smallint";
			@as.i = null;
			@as.C = "SMALLINT";
			@as.Y = true;
			@as.p = true;
			@as.m = null;
			@as.T = null;
			ka.Add(@as);
			//float
			DataTypeInfo2 at = new DataTypeInfo2();
			at.G = "float";
			at.X = 15;
			at.N = 24;
			at.y = "float({0})";
			at.i = "precision";
			at.C = "FLOAT";
			at.Y = true;
			at.p = true;
			at.m = null;
			at.T = null;
			ka.Add(at);
			//double precision
			DataTypeInfo2 au = new DataTypeInfo2();
			au.G = "float";
			au.X = 8;
			au.N = 53;
			au.y = "float({0})";
			au.i = "precision";
			au.C = "DOUBLE";
			au.Y = true;
			au.p = true;
			au.m = null;
			au.T = null;
			ka.Add(au);
			//decimal
			DataTypeInfo2 av = new DataTypeInfo2();
			av.G = "decimal";
			av.X = 7;
			av.N = 38;
			av.y = "decimal({0},{1})";
			av.i = "precision, scale";
			av.C = "DECIMAL";
			av.Y = true;
			av.p = false;
			av.m = "38";
			av.T = "0";
			ka.Add(av);
			if (a > 8)
			{
				//date
				DataTypeInfo2 aw = new DataTypeInfo2();
				aw.G = "date";
				aw.X = 5;
				aw.N = 3;
				aw.y = "date";
				aw.i = null;
				aw.C = "DATE";
				aw.Y = true;
				aw.p = true;
				aw.m = null;
				aw.T = null;
				ka.Add(aw);
				//time
				DataTypeInfo2 ax = new DataTypeInfo2();
				ax.G = "time";
				ax.X = 17;
				ax.N = 5;
				ax.y = "time";
				ax.i = null;
				ax.C = "TIME";
				ax.Y = true;
				ax.p = true;
				ax.m = null;
				ax.T = null;
				ka.Add(ax);
			}
			else
			{
				DataTypeInfo2 aw = new DataTypeInfo2();
				aw.G = "datetime";
				aw.X = 5;
				aw.N = 3;
				aw.y = "datetime";
				aw.i = null;
				aw.C = "DATE";
				aw.Y = true;
				aw.p = true;
				aw.m = null;
				aw.T = null;
				ka.Add(aw);
				DataTypeInfo2 ax = new DataTypeInfo2();
				ax.G = "datetime";
				ax.X = 17;
				ax.N = 5;
				ax.y = "datetime";
				ax.i = null;
				ax.C = "TIME";
				ax.Y = true;
				ax.p = true;
				ax.m = null;
				ax.T = null;
				ka.Add(ax);
			}
			//timestamp
			DataTypeInfo2 ay = new DataTypeInfo2();
			ay.G = "timestamp";
			ay.X = 6;
			ay.N = 8;
			ay.y = "timestamp";
			ay.i = null;
			ay.C = "TIMESTAMP";
			ay.Y = true;
			ay.p = true;
			ay.m = null;
			ay.T = null;
			ka.Add(ay);
			return ka;
		}

		/// <summary>
		/// Text already starting with "?" or "call" after StringUtil.aw is only wrapped in braces.
		/// Otherwise a direction-3 parameter adds a "? = " prefix and every other parameter adds
		/// one "?". For example, "GetOrders" with a return value and two inputs gives "{? = CALL
		/// GetOrders(?,?)}". With no inputs, no parentheses are added.
		/// </summary>
		protected internal override string ProcessProcedureText(string aa, QueryParameterCollection ab)
		{
			string ac = null;
			string trimmed = aa.Trim();
			string ad = StringUtil.aw(trimmed);
			if (!ad.StartsWith("?") && !ad.StartsWith("call"))
			{
				string ae = "";
				string af = "";
				if (ab != null)
				{
					for (int ag = 0; ag < ab.Size(); ag++)
					{
						if (ab.Get(ag).GetDirection() == 3)
						{
							ae = "? = ";
						}
						else
						{
							af += "?,";
						}
					}
					// Drops the trailing comma before adding the parentheses.
					if (!StringUtil.IsNullOrEmpty(af))
					{
						af = "(" + StringSlicer.T(af, 0, af.Length - 1) + ")";
					}
				}
				// The check above uses the transformed text, but the original text is what gets
				// concatenated.
				ac = ae + "CALL " + aa + af;
			}
			else
			{
				ac = aa;
			}
			return "{" + ac + "}";
		}

		public override string ProviderName()
		{
			return "ODBC";
		}

		protected internal override string BuildConnectionString(KeyValueMap<string, string> aa)
		{
			return null;
		}

		protected internal override AssemblyLoader CreateDialect(string aa, string ab, KeyValueMap<string, string> ac)
		{
			return new ConfiguredNamedDialect(aa);
		}

		protected internal override NameAndTypeNormalizer CreateSqlModifier()
		{
			return new NameAndTypeNormalizer(this, false, false);
		}

		/// <summary>
		/// Values are returned as given, whatever the type codes.
		/// </summary>
		public override object ConvertValue(object aa, int ab, int ac)
		{
			return aa;
		}

		/// <summary>
		/// Tests each fixed name in turn. "binary" and "container" share code 1, and any unmatched
		/// name falls back to 16, the same code as varchar.
		/// </summary>
		protected internal override int MapTypeNameToCode(string aa)
		{
			if (StringUtil.CQ(aa, "varchar", true))
			{
				return 16;
			}
			if (StringUtil.Iq("decimal", aa))
			{
				return 7;
			}
			if (StringUtil.Iq("date", aa))
			{
				return 5;
			}
			if (StringUtil.Iq("time", aa))
			{
				return 17;
			}
			if (StringUtil.Iq("timestamp", aa))
			{
				return 6;
			}
			if (StringUtil.Iq("binary", aa) || StringUtil.Iq("container", aa))
			{
				return 1;
			}
			if (StringUtil.Iq("int", aa))
			{
				return 11;
			}
			if (StringUtil.Iq("bigint", aa))
			{
				return 12;
			}
			if (StringUtil.Iq("bit", aa))
			{
				return 3;
			}
			return 16;
		}

		/// <summary>
		/// False for null or empty text; otherwise StringUtil.IL against "System.Data.Odbc"
		/// decides.
		/// </summary>
		public static bool IsOdbcConnection(string aa)
		{
			return !StringUtil.IsNullOrEmpty(aa) && StringUtil.IL(aa, "System.Data.Odbc");
		}

		/// <summary>
		/// Parameters render as "?" and limit/offset are left out of built SQL, which is why
		/// BuildSqlText appends OFFSET/FETCH itself.
		/// </summary>
		public override RebuildOptions CreateRebuildOptions()
		{
			RebuildOptions aa = base.CreateRebuildOptions();
			aa.SetParaNamePattern("?");
			aa.SetUseLimit(false);
			aa.SetUseOffset(false);
			return aa;
		}
	}
}
