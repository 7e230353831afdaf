/*
 * Turns textual metadata into provider objects: type names map to DbType codes and back, size,
 * display and precision triples are derived from a type plus connection or config defaults, and
 * columns, stored-procedure parameters and key names are built from these. ParseColumnInfos is the
 * widest path, taking each layout row through TypeNameToCode and ComputeColumnSizes into a
 * ColumnInfo that carries its attributes as name/value overrides. Other helpers classify table
 * names, parse the pseudo-column option into PseudoColumn entries for PseudoColumnsFor and
 * MatchesPseudoColumn, and pick the script a table is read through. Key-name builders read catalog
 * and schema flags from ConfigHost.ConfigSource on every call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

using EvdeFen.Sql;

namespace SqlFunctions {
	internal class SqlMetadataHelpers {

		public static long UnixEpochTicks = 621355968000000000L;

		/// <summary>
		/// One shared zero-length array, so callers get the same instance rather than a new array
		/// each time.
		/// </summary>
		public static ForeignKeyInfo[] EmptyForeignKeys = new ForeignKeyInfo[0];

		/// <summary>
		/// ParsePseudoColumnSpec passes this to StringUtil2.ox as the string ';'.
		/// </summary>
		public static char[] ConnectionOptionSeparators = new char[] {';'};
		
		/// <summary>
		/// Shorthand for CreateColumnWithOptions with isFilterOnly false and no udt or property
		/// overrides.
		/// </summary>
		public static ColumnInfo CreateColumn(string catalog, string schema, string table, string name, string columnsize, int ordinal, string datatype, bool key, bool nonnullable, string precision, string scale, string typename, string desc, bool isReadonly, string references, bool version) {

			return CreateColumnWithOptions(catalog, schema, table, name, columnsize, ordinal, datatype, key, nonnullable, precision, scale, typename, desc, isReadonly, references, version, false, null, null);
		}

		/// <summary>
		/// Maps datatype to a DbType code, then takes the size, display and precision triple (num,
		/// num2, num3) from DataTypeSizing.i for that code, columnsize and desc. The keyable and
		/// updateable flags come from the precision and references strings when they are given, and
		/// from key and nonnullable otherwise.
		/// </summary>
		public static ColumnInfo CreateColumnWithOptions(string catalog, string schema, string table, string name, string columnsize, int ordinal, string datatype, bool key, bool nonnullable, string precision, string scale, string typename, string desc, bool isReadonly, string references, bool version, bool isFilterOnly, string udt, SynchronizedHashtable connectionPropertyOverrides) {

			int typeid = TypeNameToCode(datatype);
			int binarychartype = GetBinaryTypeCode(datatype);
			
			int[] went = DataTypeSizing.i(typeid, columnsize, desc);
			
			int num = went[0];
			int num2 = went[1];
			int num3 = went[2];

			// When StringUtil2.ge does not hold for udt, the column is treated like a key for the
			// string size cap below.
			bool hasReferences = !StringUtil2.ge(udt);

			// Key-like string columns are capped: a positive MaxKeyColumnSize config value wins,
			// otherwise 255. With num 4000, num2 4000 and a config value of 0 or below, both end
			// as 255; in the config branch num2 is left as it was.
			if ((key || hasReferences) && (int) DbType.String == typeid) {
				
				int num4 = ConfigHost.ConfigSource.GetConfigAsInteger(DbOptions.MaxKeyColumnSize);
				
				if (num4 > 0) {
					num = Math.Min(num4, num);

				} else {
					num = Math.Min(255, num);
					
					if (num2 > num) {
						num2 = num;
					}
				}
			}

			// Without a precision string a key column is not keyable and a non-key column is; with
			// one, BoolParser.m decides.
			bool booleanIsKeyable = precision != null ? BoolParser.m(precision) : !key;
			bool booleanIsUpdateable;

			// When references is given, StringUtil2.cS reads it with false as the second argument;
			// otherwise only a non-nullable key column counts as updateable.
			if (references != null) {
				booleanIsUpdateable = StringUtil2.cS(references, false);

			} else {
				booleanIsUpdateable = key && nonnullable;
			}

			// table is passed twice, as table name and table alias, and name twice, as column name
			// and alias, so ColumnQualifiedName gets the same pair whichever value it picks.
			return new ColumnInfo(ordinal, catalog, schema, table, table, name, name, typeid, binarychartype, num, num2, num3, isReadonly, booleanIsUpdateable, version, booleanIsKeyable, nonnullable, key, isFilterOnly, scale, udt, (Hashtable) connectionPropertyOverrides);
		}
		
		public static string ColumnQualifiedName(ColumnInfo column) {
			return QualifiedName(column.GetTableName(), column.GetTableAlias(), column.GetColumnName(), column.GetColumnAlias());
		}
		
		/// <summary>
		/// Prefers the alias over the plain name for both table and column, falling back to the
		/// name when StringUtil2.ge holds for the alias, then hands the pair and the pattern
		/// '[{0}][{1}]' to StringUtil2.QG.
		/// </summary>
		public static string QualifiedName(string tablename, string tablealias, string columnname, string aliasname) {
			string table = StringUtil2.ge(tablealias) ? tablename : tablealias;
			string column = StringUtil2.ge(aliasname) ? columnname : aliasname;
			return StringUtil2.QG("[{0}][{1}]", new string[] {table, column});
		}

		////////////////////////////////////////////////////////////////////////////
		// Stored procedures and SP parameters

		public static SpParameterInfo CreateProcedureParameter(string spcatalog, string spschema, string spname, string parameterName, string direction, bool isNullable, bool isLong, string parameterDataType, string parameterColumnSize, string parameterPrecisionScale, string parameterUdt, int parameterOrdinal, ItemList<string> flags) {
			
			// Direction code: IN or INPUT give 1, OUT or OUTPUT 4, INOUT 2, RESULT_COLUMN 6; a
			// null direction or any other value leaves 0. Each candidate is tested through
			// StringHelper.n in that order.
			int typeid = 0;

			if (direction != null) {

				if (StringHelper.n(direction, "IN") ||
				    StringHelper.n(direction, "INPUT")) {
				
					typeid = 1;
				
				} else if (StringHelper.n(direction, "OUT") ||
				           StringHelper.n(direction, "OUTPUT")) {
				
					typeid = 4;
				
				} else if (StringHelper.n(direction, "INOUT")) {
				
					typeid = 2;
				
				} else if (StringHelper.n(direction, "RESULT_COLUMN")) {

					typeid = 6;
				
				} else {
					typeid = 0;
				}
			}

			// A data type for which StringUtil2.ge holds is treated as 'string' before mapping.
			if (StringUtil2.ge(parameterDataType)) {
				parameterDataType = "string";
			}

			int parameterOdbcType = TypeNameToCode(parameterDataType);

			int[] normalized = DataTypeSizing.i(parameterOdbcType, parameterColumnSize, parameterPrecisionScale);

			int num = normalized[0];
			int num2 = normalized[1];
			int num3 = normalized[2];

			// The qualified name is plain concatenation: catalog 'C', schema 'S', procedure 'P'
			// and parameter 'x' give '[C][S][P][@x]'.
			return new SpParameterInfo(parameterOrdinal, "[" + spcatalog + "][" + spschema + "][" + spname + "][@" + parameterName + "]", spcatalog, spschema, spname, parameterName, typeid, parameterOdbcType, num, num2, num3, isNullable, isLong, DataTypeSizing.gp(parameterOdbcType), parameterUdt, flags);
		}
		
		/// <summary>
		/// Returns 0 unless literal is longer than six characters and StringUtil2.P accepts its
		/// first six positions against 'binary'. A 7-character match then gives 1, while longer
		/// ones give 2 for a RAW suffix, 3 for STREAM and 1 for BASE64 or anything else, where the
		/// suffix is StringHelper.Y(literal, 7) uppercased, so 'raw' and 'RAW' are treated alike.
		/// literal must not be null, since its Length is read first.
		/// </summary>
		public static int GetBinaryTypeCode(string literal) {
			
			int literalLength = literal.Length;

			if (literalLength > 6 && StringUtil2.P("binary", 0, literal, 0, 6)) {
			
				if (literalLength > 7) {
			
					string quotedString = StringHelper.Y(literal, 7).ToUpper();
			
					if (quotedString.Equals("RAW")) {
						return 2;

					} else if (quotedString.Equals("STREAM")) {
						return 3;

					} else if (quotedString.Equals("BASE64")) {
						return 1;

					} else {
						return 1;
					}

				} else {
					return 1;
				}
			}

			return 0;
		}

		/// <summary>
		/// A null name gives the fixed code 13 and 'DATA_TYPE_NOT_SPECIFIED' gives -99. Any other
		/// name goes through the checks in order, and a name that none of them accepts ends as
		/// DbType.String.
		/// </summary>
		public static int TypeNameToCode(string typename) {

			if (typename == null) {
				return 13;
			}

			// Passes 3, the length of 'xs:', or 7, the length of 'System.', to StringHelper.Y;
			// only the 'System.' branch lowercases the result.
			if (typename.StartsWith("xs:")) {
				typename = StringHelper.Y(typename, 3);

			} else if (typename.StartsWith("System.")) {
				typename = StringHelper.Y(typename, 7).ToLower();
			}

			if (StringHelper.n(typename, "string") || StringHelper.n(typename, "longvarchar")) {
				return (int) DbType.String;

			} else if (StringHelper.n(typename, "int") || StringHelper.n(typename, "integer") || StringHelper.n(typename, "int32")) {
				return (int) DbType.Int32;

			} else if (StringHelper.n(typename, "long") || StringHelper.n(typename, "int64") || StringHelper.n(typename, "bigint")) {
				return (int) DbType.Int64;

			} else if (StringHelper.n(typename, "short") || StringHelper.n(typename, "int16") || StringHelper.n(typename, "smallint")) {
				return (int) DbType.Int16;

			} else if (StringHelper.n(typename, "tinyint")) {
				return (int) DbType.Byte;
			
			} else if (StringHelper.n(typename, "bool") || StringHelper.n(typename, "boolean")) {
				return (int) DbType.Boolean;

			} else if (StringHelper.n(typename, "float") || StringHelper.n(typename, "real")) {
				return (int) DbType.Single;

			} else if (StringHelper.n(typename, "double")) {
				return (int) DbType.Double;

			} else if (StringHelper.n(typename, "decimal") || StringHelper.n(typename, "numeric")) {
				return (int) DbType.Decimal;

			} else if (StringHelper.n(typename, "datetime") || StringHelper.n(typename, "timestamp")) {
				return (int) DbType.DateTime;

			} else if (StringHelper.n(typename, "date")) {
				return (int) DbType.Date;

			} else if (StringHelper.n(typename, "time") || StringHelper.n(typename, "timespan")) {
				return (int) DbType.Time;

			} else if (StringHelper.n(typename, "binary")) {
				return (int) DbType.Binary;

			} else if (StringHelper.n(typename, "varbinary")) {
				return (int) DbType.Binary;

			} else if (StringHelper.n(typename, "longvarbinary")) {
				return (int) DbType.Binary;

			} else if (StringHelper.n(typename, "uuid")) {
				return (int) DbType.Guid;
			
			} else if (StringHelper.n(typename, "DATA_TYPE_NOT_SPECIFIED")) {
				return -99;
			} else if (GetBinaryTypeCode(typename) > 0) {
				return (int) DbType.Binary;
			}

			return (int) DbType.String;
		}

		/// <summary>
		/// Works as the inverse of TypeNameToCode, with one canonical name per code: 'integer' maps
		/// to Int32 and back to 'int', and 'varbinary' maps to Binary and back to 'binary'. Codes
		/// not listed come back as 'string'.
		/// </summary>
		public static string CodeToTypeName(int typeid) {

			switch (typeid) {
				case (int) DbType.String:				return "string";
				case (int) DbType.Byte:					return "tinyint";
				case (int) DbType.Int32:				return "int";
				case (int) DbType.Int64:				return "long";
				case (int) DbType.Int16:				return "short";
				case (int) DbType.Boolean:				return "bool";
				case (int) DbType.Single:				return "float";
				case (int) DbType.Double:				return "double";
				case (int) DbType.Decimal:				return "decimal";
				case (int) DbType.DateTime:				return "datetime";
				case (int) DbType.Date:					return "date";
				case (int) DbType.Time:					return "time";
				case (int) DbType.Binary:				return "binary";
				case (int) DbType.Guid:					return "uuid";
			}

			return "string";
		}

		/// <summary>
		/// Compares dataType through StringUtil2.ch against the fixed list. 'longvarchar', which
		/// TypeNameToCode accepts, is not in that list, and no 'xs:' or 'System.' prefix is
		/// stripped here.
		/// </summary>
		public static bool IsKnownTypeName(string dataType) {

			if (StringUtil2.ge(dataType)) {
				return false;
			}
			
			TypeNameToTypeId_Init();
			
			foreach (string knownDataType in TypeNameToTypeId_Types) {
			
				if (StringUtil2.ch(knownDataType, dataType)) {
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Fills the list on the first call only; later calls reuse the same array.
		/// </summary>
		private static void TypeNameToTypeId_Init() {

			if (TypeNameToTypeId_Types == null) {
				TypeNameToTypeId_Types = new string[] {"string", "tinyint", "int", "integer", "int32", "long", "int64", "bigint", "short", "int16", "bool", "boolean", "float", "real", "double", "decimal", "numeric", "datetime", "timestamp", "date", "time", "timespan", "binary", "varbinary", "longvarbinary", "uuid"};
			}
		}

		public static int NormalizeNumericTypeCode(int type) {

			if (type == (int) DbType.Decimal || type == (int) DbType.Double) {
				return (int) DbType.DateTime;
			}

			return 0;
		}

		////////////////////////////////////////////////////////////////////////////////
		// Metadata
		
		public static string GetBaseTableName(string tablename) {
			
			// Suffixes are tried in the order #Cache, #Deleted, #Temp, and the kept length is the
			// name length minus the suffix length: 'Orders#Cache' has 12 characters, so
			// StringHelper.e gets 0 and 6. A name that none of the SqlUtilities checks accepts
			// comes back unchanged.
			if (SqlUtilities.IsCacheTable(tablename)) {
				return StringHelper.e(tablename, 0, tablename.Length - "#Cache".Length);
			
			} else if (SqlUtilities.IsDeletedTable(tablename)) {
				return StringHelper.e(tablename, 0, tablename.Length - "#Deleted".Length);
			
			} else if (SqlUtilities.IsTempTable(tablename)) {
				return StringHelper.e(tablename, 0, tablename.Length - "#Temp".Length);
			}

			return tablename;
		}

		/// <summary>
		/// Parses the whole spec again on each call, then keeps the entries whose TableName matches
		/// tablename through StringUtil2.ch or is '*'.
		/// </summary>
		public static ItemList<PseudoColumn> PseudoColumnsFor(string spec, string tablename) {
			
			ItemList<PseudoColumn> opts = ParsePseudoColumnSpec(spec);
			ItemList<PseudoColumn> results = new ItemList<PseudoColumn>();

			using (ItemEnumerator2<PseudoColumn> enumerator = opts.i()) {
				while (enumerator.MoveNext()) {		
					PseudoColumn pseudoColumn;
					pseudoColumn = enumerator.Current;
			
					if (StringUtil2.ch(tablename, pseudoColumn.TableName) || pseudoColumn.TableName.Equals("*")) {
						results.Add(pseudoColumn);
					}
				}
			}

			return results;
		}

		/// <summary>
		/// Returns an empty list when StringUtil2.ge holds for the option. Otherwise it adds one
		/// entry for each item that StringUtil2.Sc yields from the right-hand part of each
		/// assignment, in the order met.
		/// </summary>
		public static ItemList<PseudoColumn> ParsePseudoColumnSpec(string psuedoColumns) {
			ItemList<PseudoColumn> results = new ItemList<PseudoColumn>();
		
			if (StringUtil2.ge(psuedoColumns)) {
				return results;
			}
			
			foreach (string et in StringUtil2.ox(psuedoColumns, true, new string(ConnectionOptionSeparators))) {
				
				string[] parsedAssignment = StringHelper.j(et, "=");
				
				// Any piece that StringHelper.j does not split into exactly two parts aborts the
				// whole parse, throwing what ErrorFactory2.d builds from
				// 'ConnectionStringException' and the full option value.
				if (parsedAssignment.Length != 2) {
					throw ErrorFactory2.d("ConnectionStringException", "Invalid value for Pseudo Columns connection option [{0}]. Expected 'name=value' pairs.", new object[] { psuedoColumns });
				}
				
				// A '*' table part returns at once with a single All entry, dropping the entries
				// gathered so far and ignoring both this piece's value and all later pieces.
				if (parsedAssignment[0].Equals("*")) {
					PseudoColumn result1 = new PseudoColumn();
					result1.Name = "*";
					result1.Kind = PseudoColumnKind.All;
					result1.TableName = "*";
					results.Add(result1);
					return results;
				}
				
				foreach (string et2 in StringUtil2.Sc(parsedAssignment[1], ',')) {
					
					PseudoColumnKind kind;
					
					// '*' gives All; any hyphen gives Range and is stripped from the name, so
					// 'A-Z' is stored as Range 'AZ'; anything else is Specific and keeps its name
					// as is.
					if (et2.Equals("*")) {
						kind = PseudoColumnKind.All;
					} else if (et2.Contains("-")) {
						kind = PseudoColumnKind.Range;
					} else {
						kind = PseudoColumnKind.Specific;
					}
				
					PseudoColumn result2 = new PseudoColumn();
					result2.Name = et2.IndexOf('-') > - 1 ? et2.Replace("-","") : et2;
					result2.Kind = kind;
					result2.TableName = parsedAssignment[0];
					results.Add(result2);
				}
			}

			return results;
		}

		/// <summary>
		/// Deleted tables get DataScript before any lookup. Otherwise a table-specific
		/// '&lt;table&gt;.rsd' wins, then 'sys_tablecolumns.rsd' gives ColumnsScript and
		/// 'sys_data.rsd' gives DataScript, each found through StringUtil2.e on its combined path
		/// or through scripts.HasScript; TableScript is the fallback.
		/// </summary>
		public static ProbeResult ResolveTableAccess(string location, ScriptRegistry scripts, string tableName) {

			if (tableName != null && tableName.Length > 0 && SqlUtilities.IsDeletedTable(tableName)) {
				return ProbeResult.DataScript;
			}

			string columnsScript = "sys_tablecolumns.rsd";
			string columnsPath = StringUtil2.k(location, columnsScript);

			if (tableName != null && tableName.Length > 0) {

				string tableScript = tableName + ".rsd";
				string tablePath = "";

				// A failure while combining location and the table script leaves tablePath empty,
				// so only the registry can then report the table script.
				try {
					tablePath = StringUtil2.k(location, tableScript);
				} catch (Exception) {}

				// && binds tighter than ||: either the path must be non-empty and pass
				// StringUtil2.e, or the registry alone is enough.
				if (tablePath.Length > 0 && StringUtil2.e(tablePath) || scripts.HasScript(tableScript)) {
					return ProbeResult.TableScript;
				}
			}

			// When location is set, both the file check and the registry check are tried for the
			// columns script; when it is not, only the registry is asked. Either way TableScript
			// is returned when nothing else is found.
			if (!StringUtil2.ge(location)) {

				if (StringUtil2.e(columnsPath) || scripts.HasScript(columnsScript)) {
					return ProbeResult.ColumnsScript;
				}

				if (HasSysDataFile(location, scripts)) {
					return ProbeResult.DataScript;
				}

				return ProbeResult.TableScript;
			}

			if (scripts.HasScript(columnsScript)) {
				return ProbeResult.ColumnsScript;
			}

			if (HasSysDataFile(location, scripts)) {
				return ProbeResult.DataScript;
			}

			return ProbeResult.TableScript;
		}

		/// <summary>
		/// The path check runs only when StringUtil2.ge does not hold for location; whenever it
		/// does not return true, the registry decides.
		/// </summary>
		public static bool HasSysDataFile(string location, ScriptRegistry scripts) {

			string dataScript = "sys_data.rsd";
			string dataPath = StringUtil2.k(location, dataScript);

			if (!StringUtil2.ge(location) && StringUtil2.e(dataPath)) {
				return true;
			}

			return scripts.HasScript(dataScript);
		}

		/// <summary>
		/// True when any entry's Name matches columnName through StringUtil2.ch, or when any entry
		/// is of kind All, whatever its name; an empty list gives false. Range entries are compared
		/// by their hyphen-stripped Name, the same way as Specific ones.
		/// </summary>
		public static bool MatchesPseudoColumn(ItemList<PseudoColumn> pseudoColumns, string columnName) {

			using (ItemEnumerator2<PseudoColumn> enumerator = pseudoColumns.i()) {
				while (enumerator.MoveNext()) {
					PseudoColumn pseudoColumn = enumerator.Current;

					if (StringUtil2.ch(pseudoColumn.Name, columnName) || pseudoColumn.Kind == PseudoColumnKind.All) {
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Names up to preferredSize stay unchanged; longer ones keep a head and gain '_' plus
		/// their original length. A 20-character name with preferredSize 12 gets the postfix '_20',
		/// so StringHelper.e receives 0 and 9.
		/// </summary>
		private static string MakeShorter(string longName, int preferredSize) {
		
			if (longName.Length <= preferredSize) {
				return longName;
			}

			string postFix = "_" + longName.Length.ToString();

			return StringHelper.e(longName, 0, preferredSize - postFix.Length) + postFix;
		}

		/// <summary>
		/// Folds each character into hash * 31 + char and casts back to Int16 at every step, so in
		/// an unchecked context only the low 16 bits survive: 'AB' gives 65, then 65 * 31 + 66 =
		/// 2081. The final value, 2 and true then go to StringUtil2.oE.
		/// </summary>
		private static string ShortHash(string objectName) {
		
			Int16 hash = 0;

			for (int i = 0; i < objectName.Length; ++i) {
				hash = (Int16) ((hash * 31) + objectName[i]) ;
			}

			return StringUtil2.oE(hash, 2, true);
		}

		/// <summary>
		/// The column's table and name fill the reftable and refcolumn parameters, while refTable
		/// and refColumn fill foreigntable and foreigncolumn.
		/// </summary>
		public static string BuildForeignKeyName(ColumnInfo column, string refTable, string refColumn, string targetCatalog, string targetSchema) {

			return BuildForeignKeyNameFull(column.GetCatalogName(), column.GetSchemaName(), column.GetTableName(), column.GetColumnName(), targetCatalog, targetSchema, refTable, refColumn);
		}

		/// <summary>
		/// Builds 'FK', the optional catalog and schema, reftable, refcolumn, '_REF', the optional
		/// foreign catalog and schema, foreigntable and foreigncolumn, all joined by '_'. With no
		/// optional parts this gives, for example, 'FK_Orders_CustId_REF_Customers_Id'. Each
		/// optional part depends on a config flag read with a false default and on StringUtil2.ge
		/// not holding for its value.
		/// </summary>
		public static string BuildForeignKeyNameFull(string catalog, string schema, string reftable, string refcolumn, string internalforeigncatalog, string internalforeignschema, string foreigntable, string foreigncolumn) {

			TextBuilder foreignKeyName = new TextBuilder();
			
			foreignKeyName.oS("FK");
	
			if (ConfigHost.ConfigSource.GetConfigAsBoolean(DbOptions.SupportsMultipleCatalogs, false) && !StringUtil2.ge(catalog)) {
				foreignKeyName.oS("_").oS(catalog);
			}
	
			if (ConfigHost.ConfigSource.GetConfigAsBoolean(DbOptions.SupportsMultipleSchemas, false) && !StringUtil2.ge(schema)) {
				foreignKeyName.oS("_").oS(schema);
			}
	
			foreignKeyName.oS("_").oS(reftable);
			foreignKeyName.oS("_").oS(refcolumn);
	
			foreignKeyName.oS("_REF");

			if (ConfigHost.ConfigSource.GetConfigAsBoolean(DbOptions.SupportsMultipleCatalogs, false) && !StringUtil2.ge(internalforeigncatalog)) {
				foreignKeyName.oS("_").oS(internalforeigncatalog);
			}
	
			if (ConfigHost.ConfigSource.GetConfigAsBoolean(DbOptions.SupportsMultipleCatalogs, false) && !StringUtil2.ge(internalforeignschema)) {
				foreignKeyName.oS("_").oS(internalforeignschema);
			}
	
			foreignKeyName.oS("_").oS(foreigntable);
			foreignKeyName.oS("_").oS(foreigncolumn);
			
			// Once foreignKeyName.P() reaches 128, the name is rebuilt with every part put through
			// MakeShorter with size 12, and ShortHash of the full name is appended. Two long names
			// whose shortened parts coincide therefore still differ, unless their hashes also
			// coincide.
			if (foreignKeyName.P() < 128) {
				return foreignKeyName.ToString();
			}
			
			TextBuilder shortForeignKeyName = new TextBuilder();
			
			shortForeignKeyName.oS("FK");
	
			if (ConfigHost.ConfigSource.GetConfigAsBoolean(DbOptions.SupportsMultipleCatalogs, false) && !StringUtil2.ge(catalog)) {
				shortForeignKeyName.oS("_").oS(MakeShorter(catalog, 12));
			}
	
			if (ConfigHost.ConfigSource.GetConfigAsBoolean(DbOptions.SupportsMultipleSchemas, false) && !StringUtil2.ge(schema)) {
				shortForeignKeyName.oS("_").oS(MakeShorter(schema, 12));
			}
	
			shortForeignKeyName.oS("_").oS(MakeShorter(reftable, 12));
			shortForeignKeyName.oS("_").oS(MakeShorter(refcolumn, 12));
	
			shortForeignKeyName.oS("_REF");
	
			if (ConfigHost.ConfigSource.GetConfigAsBoolean(DbOptions.SupportsMultipleCatalogs, false) && !StringUtil2.ge(internalforeigncatalog)) {
				shortForeignKeyName.oS("_").oS(MakeShorter(internalforeigncatalog, 12));
			}
	
			if (ConfigHost.ConfigSource.GetConfigAsBoolean(DbOptions.SupportsMultipleCatalogs, false) && !StringUtil2.ge(internalforeignschema)) {
				shortForeignKeyName.oS("_").oS(MakeShorter(internalforeignschema, 12));
			}
	
			shortForeignKeyName.oS("_").oS(MakeShorter(foreigntable, 12));
			shortForeignKeyName.oS("_").oS(MakeShorter(foreigncolumn, 12));
			shortForeignKeyName.oS("_").oS(ShortHash(foreignKeyName.ToString()));
			
			return shortForeignKeyName.ToString();
		}

		/// <summary>
		/// Builds 'PK', the optional catalog and schema, table and column joined by '_', for
		/// example 'PK_Orders_Id'. Once P() reaches 128, the parts go through MakeShorter with size
		/// 27 and ShortHash of the full name is appended, as in BuildForeignKeyNameFull.
		/// </summary>
		public static string BuildPrimaryKeyName(string catalog, string schema, string table, string column) {
			
			TextBuilder primaryKeyName = new TextBuilder();
			
			primaryKeyName.oS("PK");
	
			if (ConfigHost.ConfigSource.GetConfigAsBoolean(DbOptions.SupportsMultipleCatalogs, false) && !StringUtil2.ge(catalog)) {
				primaryKeyName.oS("_").oS(catalog);
			}
	
			if (ConfigHost.ConfigSource.GetConfigAsBoolean(DbOptions.SupportsMultipleCatalogs, false) && !StringUtil2.ge(schema)) {
				primaryKeyName.oS("_").oS(schema);
			}
	
			primaryKeyName.oS("_").oS(table);
			primaryKeyName.oS("_").oS(column);
			
			if (primaryKeyName.P() < 128) {
				return primaryKeyName.ToString();
			}
			
			TextBuilder shortPrimaryKeyName = new TextBuilder();
			
			shortPrimaryKeyName.oS("PK");
	
			if (ConfigHost.ConfigSource.GetConfigAsBoolean(DbOptions.SupportsMultipleCatalogs, false) && !StringUtil2.ge(catalog)) {
				shortPrimaryKeyName.oS("_").oS(MakeShorter(catalog, 27));
			}
	
			if (ConfigHost.ConfigSource.GetConfigAsBoolean(DbOptions.SupportsMultipleCatalogs, false) && !StringUtil2.ge(schema)) {
				shortPrimaryKeyName.oS("_").oS(MakeShorter(schema, 27));
			}
	
			shortPrimaryKeyName.oS("_").oS(MakeShorter(table, 27));
			shortPrimaryKeyName.oS("_").oS(MakeShorter(column, 27));
			shortPrimaryKeyName.oS("_").oS(ShortHash(primaryKeyName.ToString()));
			
			return shortPrimaryKeyName.ToString();
		}

		////////////////////////////////////////////////////////////////////////////////
		// Catalog queries
		
		internal static ColumnInfo[] CreateDummyColumns(string catalog, string schema, string tablename) {
			
			// One placeholder column named 'DUMMY': string type, size '255', ordinal 0,
			// non-nullable and not a key.
			return new ColumnInfo[] { CreateColumn(catalog, schema, tablename, "DUMMY", "255", 0, "string", false, true, null, "", "", "", false, null, false) };
		}

		/// <summary>
		/// True only for a known sys_ table whose catalog is empty or "EvdeFen" and whose schema
		/// is empty or "Connect".
		/// </summary>
		internal static bool IsConnectionSystemTable(string catalog, string schema, string tablename) {
			
			if (StringUtil2.w(tablename, "sys_", true) && IsKnownSystemTable(tablename)) {
				
				if (StringUtil2.ge(catalog) || StringUtil2.ch(catalog, "EvdeFen")) {
					
					if (StringUtil2.ge(schema) || StringUtil2.ch(schema, "Connect")) {
						
						return true;

					}

				}

			}

			return false;
		}

		/// <summary>
		/// Only tablename is compared, through StringUtil2.ch against 'dual'; catalog and schema
		/// play no part.
		/// </summary>
		internal static bool IsDualTable(string catalog, string schema, string tablename) {
			
			return StringUtil2.ch(tablename, "dual");
		}

		/// <summary>
		/// Returns null when StringUtil2.ge holds for the property or when StringUtil2.z throws, so
		/// ComputeColumnSizes then falls back to its own defaults.
		/// </summary>
		private static int? GetConnectionPropertyAsInt(IDataConnection connection, string name) {
			
			string val = connection.GetConnectionProperty(name);
		
			if (!StringUtil2.ge(val)) {
		
				try {
		
					return StringUtil2.z(val, 0);
		
				} catch (Exception) {}
			}

			return null;
		}

		/// <summary>
		/// Returns {size, display, precision} for a DbType code. Defaults come from GetSettings2()
		/// when the connection is a ProviderConnection2 and from named connection properties
		/// otherwise, each one null when unset. Each branch passes its values through
		/// DataTypeSizing.v and .Y, and through .k for the display unless a display was already
		/// set.
		/// </summary>
		public static int[] ComputeColumnSizes(IDataConnection connection, int datatype, string columnsize, string precision, string scale, bool isPrimaryKey) {

			int? defaultcolumnsize, defaultdecimalprecision, defaultdecimalscale, defaulttimestampscale, maxprecision, datetimecolumnsize, datecolumnsize, timecolumnsize, booleancolumnsize, maxkeycolumnsize;
			
			if (connection is ProviderConnection2) {
				defaultcolumnsize = ((ProviderConnection2) connection).GetSettings2().o;
				booleancolumnsize = ((ProviderConnection2) connection).GetSettings2().p;
				datetimecolumnsize = ((ProviderConnection2) connection).GetSettings2().A;
				datecolumnsize = ((ProviderConnection2) connection).GetSettings2().b;
				timecolumnsize = ((ProviderConnection2) connection).GetSettings2().diq;
				defaultdecimalprecision = ((ProviderConnection2) connection).GetSettings2().dip;
				defaultdecimalscale = ((ProviderConnection2) connection).GetSettings2().D;
				defaulttimestampscale = ((ProviderConnection2) connection).GetSettings2().l;
				maxprecision = ((ProviderConnection2) connection).GetSettings2().N;
				maxkeycolumnsize = ((ProviderConnection2) connection).GetSettings2().I;
			} else {
				// For other connections each default is looked up by name; a missing or
				// non-numeric property leaves it null.
				defaultcolumnsize = GetConnectionPropertyAsInt(connection, "defaultcolumnsize");
				booleancolumnsize = GetConnectionPropertyAsInt(connection, "booleancolumnsize");
				datetimecolumnsize = GetConnectionPropertyAsInt(connection, "datetimecolumnsize");
				datecolumnsize = GetConnectionPropertyAsInt(connection, "datecolumnsize");
				timecolumnsize = GetConnectionPropertyAsInt(connection, "timecolumnsize");
				defaultdecimalprecision = GetConnectionPropertyAsInt(connection, "defaultdecimalprecision");
				defaultdecimalscale = GetConnectionPropertyAsInt(connection, "defaultdecimalscale");
				defaulttimestampscale = GetConnectionPropertyAsInt(connection, "defaulttimestampscale");
				maxprecision = GetConnectionPropertyAsInt(connection, "maxprecision");
				maxkeycolumnsize = GetConnectionPropertyAsInt(connection, "MaxKeyColumnSize");
			}
		
			// -1 marks a value that was not given; an unparsable columnsize keeps -1, because the
			// parse failure is swallowed.
			int cs_asint = -1;
			int cs_display = -1;
			int cs_precision = -1;
		
			if (!StringUtil2.ge(columnsize)) {
		
				try {
					cs_asint = Int32.Parse(columnsize);
				} catch (Exception) {}
			}
		
			switch (datatype) {
		
				case (int) DbType.String: {
					
					// A missing or non-positive size takes defaultcolumnsize when that is set.
					if (cs_asint <= 0 && defaultcolumnsize != null) {
						cs_asint = (int) defaultcolumnsize;
					}
					
					cs_precision = DataTypeSizing.v(datatype, cs_precision);
					cs_asint = DataTypeSizing.Y(datatype, cs_asint, cs_precision);
					cs_display = DataTypeSizing.k(datatype, cs_asint);
					
					// Key columns are capped by maxkeycolumnsize from the connection, or else by
					// the MaxKeyColumnSize config read with 255 as its fallback: a size of 4000
					// from DataTypeSizing.Y becomes 255 when neither is set. cs_display was
					// computed before this cap, but the final clamp brings it down too.
					if (isPrimaryKey) {
						int maxkeysize;
					
						if (maxkeycolumnsize != null) {
							maxkeysize = (int) maxkeycolumnsize;
						
						} else {
							maxkeysize = ConfigHost.ConfigSource.GetConfigAsInteger(DbOptions.MaxKeyColumnSize, 255);
						}

						cs_asint = Math.Min(maxkeysize, cs_asint);
					}
		
					break;
				}
		
				case (int) DbType.Boolean: {
					
					// A boolean size setting replaces any parsed columnsize outright.
					if (booleancolumnsize != null) {
						cs_asint = (int) booleancolumnsize;
					}
					
					cs_precision = DataTypeSizing.v(datatype, cs_precision);
					cs_asint = DataTypeSizing.Y(datatype, cs_asint, cs_precision);
					cs_display = DataTypeSizing.k(datatype, cs_asint);
		
					break;
				}
		
				case (int) DbType.Byte:
				case (int) DbType.Int16:
				case (int) DbType.Int32:
				case (int) DbType.Int64: {
					cs_precision = DataTypeSizing.v(datatype, cs_precision);
					cs_asint = DataTypeSizing.Y(datatype, cs_asint, cs_precision);
					cs_display = DataTypeSizing.k(datatype, cs_asint);
		
					break;
				}
				
				case (int) DbType.Decimal:
				case (int) DbType.Double:
				case (int) DbType.Single: {
					
					// For Decimal, defaultdecimalprecision seeds the display and, when no positive
					// size was given, the size as well; an explicit precision string then
					// overrides the display.
					if ((int) DbType.Decimal == datatype && defaultdecimalprecision != null) {
						cs_display = (int) defaultdecimalprecision;
		
						if (cs_asint <= 0) {
							cs_asint = (int) defaultdecimalprecision;
						}
					}
					
					if (!StringUtil2.ge(precision)) {
						
						try {
							cs_display = Int32.Parse(precision);
						} catch (Exception) {}
					}
					
					// cs_precision carries the parsed scale here; for Decimal with no valid scale,
					// defaultdecimalscale fills it.
					if (!StringUtil2.ge(scale)) {
						
						try {
							cs_precision = Int32.Parse(scale);
						} catch (Exception) {}
					}
					
					if ((int) DbType.Decimal == datatype && cs_precision < 0 && defaultdecimalscale != null) {
						cs_precision = (int) defaultdecimalscale;
					}
					
					cs_precision = DataTypeSizing.v(datatype, cs_precision);
					cs_asint = DataTypeSizing.Y(datatype, cs_asint, cs_precision);
					
					if (cs_display < 0) {
						cs_display = DataTypeSizing.k(datatype, cs_asint);
					}
					
					// maxprecision caps size and display together when the display exceeds it.
					if (maxprecision != null && cs_display > (int) maxprecision) {
						cs_asint = cs_display = (int) maxprecision;
					}
		
					// A scale above the size is pulled down to size - 1, and the final clamps
					// follow. If DataTypeSizing leaves size 10, display 18 and scale 12 as they
					// are, the result is {10, 10, 9}.
					if (cs_precision > cs_asint) {
						cs_precision = cs_asint - 1;
					}
		
					break;
				}
		
				case (int) DbType.Date:
				case (int) DbType.DateTime:
				case (int) DbType.Time: {
					
					// Only the setting that matches the exact type applies, and it replaces any
					// parsed columnsize.
					if (timecolumnsize != null && (int) DbType.Time == datatype) {
						cs_asint = (int) timecolumnsize;
			
					} else if (datetimecolumnsize != null && (int) DbType.DateTime == datatype) {
						cs_asint = (int) datetimecolumnsize;
			
					} else if (datecolumnsize != null && (int) DbType.Date == datatype) {
						cs_asint = (int) datecolumnsize;
					}
					
					if (!StringUtil2.ge(scale)) {
						
						try {
							cs_precision = Int32.Parse(scale);
						} catch (Exception) {}
					}
					
					// DateTime and Time without a positive scale take defaulttimestampscale; Date
					// never does.
					if ((int) DbType.DateTime == datatype || (int) DbType.Time == datatype) {
						
						if (cs_precision <= 0 && defaulttimestampscale != null) {
						
							cs_precision = (int) defaulttimestampscale;
						}
					}
					
					cs_precision = DataTypeSizing.v(datatype, cs_precision);
					cs_asint = DataTypeSizing.Y(datatype, cs_asint, cs_precision);
					cs_display = DataTypeSizing.k(datatype, cs_asint);
					
					if (cs_precision > cs_asint) {
						cs_precision = cs_asint - 1;
					}
					
					break;
				}
		
				case (int) DbType.Binary: {
					cs_precision = DataTypeSizing.v(datatype, cs_precision);
					cs_asint = DataTypeSizing.Y(datatype, cs_asint, cs_precision);
					cs_display = DataTypeSizing.k(datatype, cs_asint);
					break;
				}
		
				default: {
					cs_precision = DataTypeSizing.v(datatype, cs_precision);
					cs_asint = DataTypeSizing.Y(datatype, cs_asint, cs_precision);
					cs_display = DataTypeSizing.k(datatype, cs_asint);
					break;
				}
			}
	
			// Final clamps for every type: display never exceeds size, and precision never exceeds
			// display.
			if (cs_display > cs_asint) {
				cs_display = cs_asint;
			}
			
			if (cs_precision > cs_display) {
				cs_precision = cs_display;
			}
		
			return new int[] { cs_asint, cs_display, cs_precision };
		}

		/// <summary>
		/// Null until TypeNameToTypeId_Init first runs from IsKnownTypeName.
		/// </summary>
		private static string[] TypeNameToTypeId_Types;
		
		/// <summary>
		/// Requires the 'sys_' prefix check and then one of the listed name checks, made through
		/// StringUtil2.w with true or through StringUtil2.cl depending on the entry. The list holds
		/// the names of IsKnownSystemTable plus sys_installtriallicense and sys_activatelicense.
		/// </summary>
		public static bool IsSystemTable(string tableName) {
			
			return StringUtil2.w(tableName, "sys_", true) && (
				StringUtil2.w(tableName, "sys_catalogs", true) ||
				StringUtil2.w(tableName, "sys_schemas", true) ||
				StringUtil2.w(tableName, "sys_tables", true) ||
				StringUtil2.w(tableName, "sys_tablecolumns", true) ||
				StringUtil2.w(tableName, "sys_procedures", true) ||
				StringUtil2.w(tableName, "sys_procedureparameters", true) ||
				StringUtil2.w(tableName, "sys_keycolumns", true) ||
				StringUtil2.cl(tableName, "sys_primarykeys") ||
				StringUtil2.cl(tableName, "sys_foreignkeys") ||
				StringUtil2.cl(tableName, "sys_connection_props") ||
				StringUtil2.cl(tableName, "sys_connection_properties") ||
				StringUtil2.cl(tableName, "sys_sqlinfo") ||
				StringUtil2.w(tableName, "sys_querystats", true) ||
				StringUtil2.w(tableName, "sys_syncstatus", true) ||
				StringUtil2.cl(tableName, "sys_options") ||
				StringUtil2.cl(tableName, "sys_identity") ||
				StringUtil2.cl(tableName, "sys_indexes") ||
				StringUtil2.cl(tableName, "sys_schema_files") ||
				StringUtil2.cl(tableName, "sys_connection_hierarchy") ||
				StringUtil2.w(tableName, "sys_call", true) ||
				StringUtil2.w(tableName, "sys_sps", true) ||
				StringUtil2.w(tableName, "sys_spparams", true) ||
				StringUtil2.w(tableName, "sys_data", true) ||
				StringUtil2.w(tableName, "sys_transaction", true) ||
				StringUtil2.w(tableName, "sys_connect", true) ||
				StringUtil2.cl(tableName, "sys_disconnect") ||
				StringUtil2.cl(tableName, "sys_information") ||
				StringUtil2.w(tableName, "sys_tableTypes", true) ||
				StringUtil2.w(tableName, "sys_resultset_close", true) ||
				StringUtil2.cl(tableName, "sys_extensionColumns") ||
				StringUtil2.cl(tableName, "sys_installtriallicense") ||
				StringUtil2.cl(tableName, "sys_activatelicense"));
		}

		/// <summary>
		/// Compares name through StringUtil2.ch against a fixed list. The two license entries that
		/// IsSystemTable also accepts are not in it, so IsConnectionSystemTable rejects them.
		/// </summary>
		public static bool IsKnownSystemTable(string name) {
			
			return StringUtil2.ch("sys_catalogs", name) ||
			StringUtil2.ch("sys_schemas", name) ||
			StringUtil2.ch("sys_tables", name) ||
			StringUtil2.ch("sys_tablecolumns", name) ||
			StringUtil2.ch("sys_procedures", name) ||
			StringUtil2.ch("sys_procedureparameters", name) ||
			StringUtil2.ch("sys_keycolumns", name) ||
			StringUtil2.ch("sys_primarykeys", name) ||
			StringUtil2.ch("sys_foreignkeys", name) ||
			StringUtil2.ch("sys_connection_props", name) ||
			StringUtil2.ch("sys_connection_properties", name) ||
			StringUtil2.ch("sys_sqlinfo", name) ||
			StringUtil2.ch("sys_querystats", name) ||
			StringUtil2.ch("sys_syncstatus", name) ||
			StringUtil2.ch("sys_options", name) ||
			StringUtil2.ch("sys_identity", name) ||
			StringUtil2.ch("sys_indexes", name) ||
			StringUtil2.ch("sys_schema_files", name) ||
			StringUtil2.ch("sys_connection_hierarchy", name) ||
			StringUtil2.ch("sys_call", name) ||
			StringUtil2.ch("sys_sps", name) ||
			StringUtil2.ch("sys_spparams", name) ||
			StringUtil2.ch("sys_data", name) ||
			StringUtil2.ch("sys_transaction", name) ||
			StringUtil2.ch("sys_connect", name) ||
			StringUtil2.ch("sys_disconnect", name) ||
			StringUtil2.ch("sys_information", name) ||
			StringUtil2.ch("sys_tableTypes", name) ||
			StringUtil2.ch("sys_resultset_close", name) ||
			StringUtil2.ch("sys_extensionColumns", name);
		}

		/// <summary>
		/// Builds one ColumnInfo per usable layout row. Rows whose 'info:type' is SUMMARY or
		/// unrecognised are skipped; OUTPUT and DATA give ordinary columns and INPUT gives pseudo
		/// columns. Ordinals count only the kept rows, so they run 0, 1, 2 and so on without gaps.
		/// </summary>
		public static ColumnInfoCollection ParseColumnInfos(ItemList<DataRow2> layout, ProviderConnection2 connection) {
			
			int ordinal = 0;
			
			ColumnInfoCollection inputs = new ColumnInfoCollection();
	
			for (int i = 0; i < layout.CM(); i++) {
				
				DataRow2 entry = layout.hx(i);
	
				bool isPseudoColumn = false;
				// The value entry.UM gives for 'info:type' must not be null, because it is
				// uppercased before any check.
				string infoType = entry.UM("info:type").ToUpper();
				
				if (infoType.Equals("SUMMARY")) {
					continue;
	
				} else if ((infoType.Equals("OUTPUT")) || (infoType.Equals("DATA"))) {
					
				} else if (infoType.Equals("INPUT")) {
					isPseudoColumn = true;
	
				} else {
					continue;
				}
	
				string infoName = entry.UM("info:name");
				string infoDataType = entry.UM("info:datatype");
		
				if (infoDataType == null || infoDataType.Equals("")) {
					infoDataType = "string";
				}
				
				string infoReferences = entry.UM("info:references");
				bool hasReferences = !StringUtil2.ge(infoReferences);
				// Each flag is read through StringUtil2.cS with a fallback: false for key and
				// readonly, and the opposite of the key flag for nullable, so a key column
				// defaults to non-nullable.
				bool infoIsKey = StringUtil2.cS(entry.UM("info:iskey"), false);
				bool infoIsUpdateable = StringUtil2.cS(entry.UM("info:isreadonly"), false);
				bool infoIsNullable = StringUtil2.cS(entry.UM("info:isnullable"), !infoIsKey);
				string infoDesc = entry.UM("info:description");
		
				// A missing description falls back to the column name.
				if (infoDesc == null || infoDesc.Length == 0) {
					infoDesc = infoName;
				}
				
				int typeId = TypeNameToCode(infoDataType);

				// Key columns and columns with references are both sized as primary keys, so both
				// get the key size cap in ComputeColumnSizes.
				int[] went = ComputeColumnSizes(connection, typeId, entry.UM("info:columnsize"), entry.UM("info:precision"), entry.UM("info:scale"), infoIsKey || hasReferences);
				
				int infoColType = went[0];
				int infoColDisplay = went[1];
				int infoColPrecision = went[2];

		
				// Uppercasing happens after sizing and changes only the column name.
				if (connection.IsUpperCaseIdentifiers()) {
					infoName = infoName.ToUpper();
				}
				
				// A flat list of alternating name and value entries: IsPseudoColumn/true first for
				// INPUT rows, then every 'info:*' attribute, then every 'other:*' attribute.
				ItemList<string> connectionPropertyOverrides = new ItemList<string>();
				
				if (isPseudoColumn) {
					connectionPropertyOverrides.Add("IsPseudoColumn");
					connectionPropertyOverrides.Add("true");
				}
				
				string[] attributes = entry.GetNames("info:*");
				
				for (int attrIter = 0; attrIter < attributes.Length; attrIter++) {
				
					int nvalues = entry.Ux(attributes[attrIter]);
					
					string value;
				
					// When entry.Ux gives more than 1, the entry.pN values for indexes 0 to
					// nvalues - 1 are appended one after another, with ',' added before a value
					// whenever valueBuf.P() is above 0.
					if (nvalues > 1) {
						TextBuilder valueBuf = new TextBuilder();
				
						for (int n = 0; n < nvalues; n++) {
				
							if (valueBuf.P() > 0) {
								valueBuf.oS(",");
							}
							valueBuf.oS(entry.pN(attributes[attrIter], n));
						}
				
						value = valueBuf.ToString();
				
					} else {
						value = entry.UM(attributes[attrIter]);
					}
				
					connectionPropertyOverrides.Add(attributes[attrIter]);
					connectionPropertyOverrides.Add(value);
				}
				
				string[] otherAttributes = entry.GetNames("other:*");
				
				for (int otherAttrIter = 0; otherAttrIter < otherAttributes.Length; otherAttrIter++) {
					connectionPropertyOverrides.Add(otherAttributes[otherAttrIter]);
					connectionPropertyOverrides.Add(entry.UM(otherAttributes[otherAttrIter]));
				}
				
				string tableName = entry.UM("other:table");
				
				// When StringUtil2.ge holds for the table name or it is '*', the table name is
				// stored as ''.
				if (StringUtil2.ge(tableName) || StringUtil2.ch("*", tableName)) {
					tableName = "";
				}
				
				int boundDataType = GetBinaryTypeCode(infoDataType);
				// IsPrimaryKey needs both the key flag and the flag read from 'info:isreadonly'.
				bool IsPrimaryKey = infoIsKey && infoIsUpdateable;
				
				inputs.Q(new ColumnInfo(ordinal++, "", "", tableName, infoName, typeId, boundDataType, infoColType, infoColDisplay, infoColPrecision, false, IsPrimaryKey, false, infoIsNullable, infoIsUpdateable, infoIsKey, false, infoDesc, infoReferences, (IList<string>) connectionPropertyOverrides));
			}
			
			return inputs;
		}
	}
}
