/*
 * Adapts the shared data-access base to DB2. Catalog, schema, key and procedure metadata come from
 * the connection's GetSchema collections; column lists come from a parameterized query on
 * SYSCAT.COLUMNS. DB2 type names and provider types are mapped to the numeric type codes used in
 * CreateTypeMappings, and values are converted in both directions around those codes. Table
 * renames, temporary-table copies, merges and drop-if-exists are emitted as DB2-specific SQL text.
 * A nested rewriter turns INDEXOF calls into LOCATE expressions. catalogName is captured when a
 * default connection opens and is stamped on every catalog-level result.
 */
using System;
using System.Data;
using System.Reflection;
using System.Text;
using EvdeFen.Sql;
using StatementType = EvdeFen.Sql.StatementType;

namespace SqlFunctions {
    internal partial class Db2MetadataAdapter : RealDbDataAccessBase {
        /// <summary>
        /// Static cache for the provider's DB2Blob.Null value, so every adapter instance shares it;
        /// filled on first need by GetDb2BlobNull and never reset.
        /// </summary>
        private static Object blobNullValue;

        /// <summary>
        /// Set only by OpenConnection for the default connection; it stays null until then, and
        /// GetCatalogs, schemas, columns and key rows all report this value as their catalog.
        /// </summary>
        private String catalogName;

        public Db2MetadataAdapter(IDataConnection aa)
           : base(aa) {
        }

        /// <summary>
        /// Starts from the base options, then sets both identifier-case flags from connection
        /// properties; each property value is passed through StringUtil2.cS with false as the
        /// second argument.
        /// </summary>
        protected internal override RebuildOptions CreateRebuildOptions() {
            RebuildOptions aa = base.CreateRebuildOptions();
            aa.SetStoresLowercaseIdentifiers(StringUtil2.cS(GetConnectionProperty("storeslowercaseidentifiers"), false));
            aa.SetStoresUpperCaseIdentifiers(StringUtil2.cS(GetConnectionProperty("storesuppercaseidentifiers"), false));

            return aa;
        }

        /// <summary>
        /// Builds the capabilities once and caches them in Capabilities, so later calls return the
        /// same object, marked read-only and listing "database" and "server" as its supported
        /// types.
        /// </summary>
        public override ProviderOptions ConfigureSettings() {
            if (Capabilities == null) {
                Capabilities = base.ConfigureSettings();
                Capabilities.SupportedTypes = new String[] { "database", "server" };
                Capabilities.IsReadOnly = true;
            }
            return Capabilities;
        }

        /// <summary>
        /// DB2 is exposed as a single catalog named after the connected database, so no server
        /// query is made; the name is null if no default connection has opened.
        /// </summary>
        public override CatalogInfo[] GetCatalogs() {
            EnsureConnected();
            LogQuery("Invoking getCatalogs()", RealDbDataAccessBase.DebugLogLevel);
            LogQuery("Single Catalog:" + catalogName, RealDbDataAccessBase.DebugLogLevel);
            return new CatalogInfo[] { new CatalogInfo(catalogName, null) };
        }

        public override SchemaInfo[] GetSchemas(String aa) {
            EnsureConnected();
            // When the server stores uppercase identifiers, the catalog argument is passed through
            // StringUtil2.gs before it is logged and compared.
            aa = RebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil2.gs(aa) : aa;
            LogQuery(StringUtil2.QG("Invoking getSchemas({0})", new String[] { aa }), RealDbDataAccessBase.DebugLogLevel);
            // A catalog other than the single known one cannot hold schemas, so the method returns
            // an empty array rather than querying; a null catalog means no filter.
            if (aa != null && !StringUtil2.ch(aa, catalogName)) {
                return new SchemaInfo[0];
            }
            // Every row of the Schemas collection becomes one SchemaInfo labelled with
            // catalogName, keeping row order and count.
            DataTable ab = this.Connection.GetSchema("Schemas");
            SchemaInfo[] ac = new SchemaInfo[ab.Rows.Count];
            for (int ad = 0; ad < ab.Rows.Count; ad++) {
                DataRow ae = ab.Rows[ad];
                ac[ad] = new SchemaInfo(catalogName, ae["TABLE_SCHEMA"] as String, null);
                LogQuery(StringUtil2.QG("SchemaInfo Catalog:{0}, Schema:{1}",
                   new String[] {
                ac[ad].GetCatalogName(),
                ac[ad].GetSchemaName()
                }), RealDbDataAccessBase.DebugLogLevel);
            }
            LogQuery("Success getSchemas. SchemaCount:" + ac.Length, RealDbDataAccessBase.DebugLogLevel);
            return ac;
        }

        internal override ItemList<String> GetPrimaryKeyNames(String aa, String ab, String ac) {
            // The table name goes through QuoteIfMixedCase before it reaches the PrimaryKeys
            // restrictions, while the unquoted names are passed on to ReadPrimaryKeyNames.
            return ReadPrimaryKeyNames(new DataRowCursor(this.Connection.GetSchema("PrimaryKeys", new String[] { aa, ab, QuoteIfMixedCase(ac) })), aa, ab, ac);
        }

        protected internal override TableInfo[] ReadTableInfos(String aa, String ab, bool ac) {
            // Restrictions are positional: catalog, schema, any table name, then the type "TABLE"
            // when ac is true or "VIEW" when false, so one call never returns both kinds.
            DataRowCursor ad = new DataRowCursor(this.Connection.GetSchema("Tables", new String[] { aa, ab, null, ac ? "TABLE" : "VIEW" }));
            return ReadTables(ad, aa, ab, ac);
        }

        public override ColumnInfo[] GetColumns(String aa, String ab, String ac) {
            EnsureConnected();
            // All three names get the same StringUtil2.gs treatment when uppercase identifiers are
            // stored, so the query compares against names as the catalog stores them.
            aa = RebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil2.gs(aa) : aa;
            ab = RebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil2.gs(ab) : ab;
            ac = RebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil2.gs(ac) : ac;
            LogQuery(StringUtil2.QG("Invoking getColumns({0}, {1}, {2})", new String[] { aa, ab, ac }), RealDbDataAccessBase.DebugLogLevel);
            QueryParameterCollection ad = new QueryParameterCollection();
            // Aliasing TABSCHEMA as TABLE_SCHEMA and selecting lowercase-readable column names
            // lets ReadColumnInfo read this result through its "tabschema", "tabname" and related
            // keys.
            TextBuilder ae = new TextBuilder("SELECT TABSCHEMA AS ").Append("TABLE_SCHEMA");
            ae.Append(", TABNAME, COLNAME, TYPENAME, KEYSEQ, LENGTH, COLNO, SCALE, NULLS, IDENTITY FROM SYSCAT.COLUMNS WHERE ");
            // The schema condition and parameter are added only when StringUtil2.ge rejects ab;
            // otherwise every schema's table with that name matches. With schema S and table T the
            // text ends in "WHERE TABSCHEMA=@TABLE_SCHEMA AND TABNAME=@TABLE_NAME ORDER BY COLNO".
            if (!StringUtil2.ge(ab)) {
                ad.Add(new QueryParameter("TABLE_SCHEMA", ab));
                ae.Append("TABSCHEMA=").Append("@TABLE_SCHEMA").Append(" AND ");
            }
            ad.Add(new QueryParameter("TABLE_NAME", ac));
            // Ordering by COLNO hands the rows to ReadColumns in column-position order; the
            // catalog argument is not part of the query and is only passed through.
            ae.Append("TABNAME=").Append("@TABLE_NAME").Append(" ORDER BY COLNO");
            DataRowCursor af = ExecuteSimpleQuery(ae.ToString(), ad);
            return ReadColumns(af, null, aa, ab, ac);
        }

        public override ForeignKeyInfo[] GetForeignKeys(String aa, String ab, String ac, int ad) {
            EnsureConnected();
            aa = RebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil2.gs(aa) : aa;
            ab = RebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil2.gs(ab) : ab;
            ac = RebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil2.gs(ac) : ac;
            LogQuery(StringUtil2.QG("Invoking getForeignKeys({0}, {1}, {2}, {3})", new String[] { aa, ab, ac, "" + ad }), RealDbDataAccessBase.DebugLogLevel);
            DataRowCursor ae;
            // When ad is 1 the names fill the last three of the six ForeignKeys restriction slots;
            // any other value puts them in the first three, so ad picks which side of the key the
            // table is matched on.
            if (ad == 1) {
                ae = new DataRowCursor(this.Connection.GetSchema("ForeignKeys", new String[] { null, null, null, aa, ab, ac }));
            }
            else {
                ae = new DataRowCursor(this.Connection.GetSchema("ForeignKeys", new String[] { aa, ab, ac, null, null, null }));
            }
            return ReadForeignKeys(ae, ab, ac);
        }

        public override PrimaryKeyInfo[] GetPrimaryKeys(String aa, String ab, String ac) {
            // Names are case-adjusted exactly as in GetColumns before being used as PrimaryKeys
            // restrictions.
            aa = RebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil2.gs(aa) : aa;
            ab = RebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil2.gs(ab) : ab;
            ac = RebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil2.gs(ac) : ac;
            LogQuery(StringUtil2.QG("Invoking getPrimaryKeys({0}, {1}, {2})", new String[] { aa, ab, ac }), RealDbDataAccessBase.DebugLogLevel);
            DataRowCursor ad = new DataRowCursor(this.Connection.GetSchema("PrimaryKeys", new String[] { aa, ab, ac }));
            return ReadPrimaryKeys(ad, ab, ac);
        }

        public override String BuildStatementText(SqlStatement aa) {
            // Only an ALTER TABLE whose action is a rename is handled here, producing "RENAME
            // TABLE old TO new" with both names built by BuildTableName; every other statement,
            // including null, goes to the base builder.
            if (aa != null && aa is SqlAlterTableStatement) {
                SqlAlterTableStatement ab = (SqlAlterTableStatement)aa;
                if (ab.GetAlterTableAction() is ReNameTableAction) {
                    ReNameTableAction ac = (ReNameTableAction)ab.GetAlterTableAction();
                    return StringUtil2.QG("RENAME TABLE {0} TO {1}",
                       new String[] {
                    this.BuildTableName
                    (ab.GetTable()),
                    this.BuildTableName(ac.GetNameToTable())
                       });
                }
            }
            return base.BuildStatementText(aa);
        }

        public override ValidationResult ApplyColumnTypeChanges(IResultSet aa, SqlTable ab, ParseOptions ac) {
            // The options are cloned so clearing a flag below never changes the caller's
            // ParseOptions.
            ParseOptions ad = ac.Clone();
            // With parse flag 1 and validation flag 32 both set, flag 32 is cleared and an info
            // entry records that column data type alteration is disabled; the base method then
            // runs with the reduced flags.
            if (ad.HasParseFlag(1) && ad.HasValidationFlag(32)) {
                ad.validationFlags &= ~32;
                WriteLog(RealDbDataAccessBase.InfoLogLevel, "[" + Mt() + "|Q-Id]\t[SQL |Cache ] ", "The column data type alteration is disabled.",
                   (string[])null);
            }
            return base.ApplyColumnTypeChanges(aa, ab, ad);
        }

        /// <summary>
        /// Merges the rows of table aa into table ab with one MERGE statement; target column names
        /// and key positions come from the live column metadata.
        /// </summary>
        public override void MergeRows(SqlTable aa, SqlTable ab, ParseOptions ac) {
            // Servers that fail IsServerVersionCompatible get a KeyFormatException naming the
            // provider before any metadata is read.
            if (!IsServerVersionCompatible()) {
                throw new KeyFormatException(ProviderMessages.GetMessage("The merge operation is not supported in {0} data base.", new object[] { GetProviderName()
                }));
            }
            // The target name is normalized part by part so GetColumns receives the same
            // identifiers that the MERGE text uses.
            SqlTable ad = new SqlTable(NormalizeIdentifier(ab.GetCatalog()), NormalizeIdentifier(ab.GetSchema()), NormalizeIdentifier(ab.GetName()));
            ColumnInfo[] ae = GetColumns(ad.GetCatalog(), ad.GetSchema(), ad.GetName());
            ItemList<String> af = new ItemList<String>();
            ItemList<int> ag = new ItemList<int>();
            // Collects every column name in COLNO order and records the index of each column
            // TableOperations.IsKeyColumn accepts under the given options; these indexes later
            // select the ON clause columns.
            for (int aj = 0, ak = ae.Length; aj < ak; aj++) {
                ColumnInfo al = ae[aj];
                af.Add(al.GetColumnName());
                if (TableOperations.IsKeyColumn(al, ac)) {
                    ag.Add(aj);
                }
            }
            // Copies the key indexes into a plain array because BuildMergeStatement matches them
            // against column positions.
            int[] ah = new int[ag.ItemCount()];
            for (int am = 0; am < ah.Length; am++) {
                ah[am] = ag.GetAt(am);
            }
            string ai = BuildMergeStatement(BuildTableName(ad), BuildTableName(aa), af, ah);
            ExecuteNonQuery(new SQLQuery(new SqlParser(ai, null, StatementType.UNKNOWN), 1), null, 0);
        }

        /// <summary>
        /// Creates table ab as a structural copy of table aa, identity attributes included, and
        /// returns the normalized name it created.
        /// </summary>
        public override SqlTable CreateTempTable(SqlTable aa, SqlTable ab, bool ac, ParseOptions ad) {
            SqlTable ae = new SqlTable(NormalizeIdentifier(ab.GetCatalog()), NormalizeIdentifier(ab.GetSchema()), NormalizeIdentifier(ab.GetName()));
            // Both names get the StringUtil2.gs treatment when uppercase identifiers are stored,
            // so the CREATE statement matches how the server stores names.
            String af = RebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil2.gs(BuildTableName(ae)) : BuildTableName(ae);
            String ag = RebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil2.gs(BuildTableName(aa)) : BuildTableName(aa);
            // When ac is true an existing table with the new name is dropped first; without that,
            // an existing table makes the CREATE fail.
            if (ac) {
                DropTableIfExists(ae);
            }
            string ah = "CREATE TABLE {0} " +
               "LIKE {1} " +
               "INCLUDING IDENTITY COLUMN ATTRIBUTES";
            ExecuteNonQuery(new SQLQuery(new SqlParser(StringUtil2.QG(ah, new string[] { af, ag }), null, StatementType.UNKNOWN),
               1), null, 0);
            return ae;
        }

        /// <summary>
        /// The base opens the connection first, so Connection.Database is valid when read;
        /// non-default connections leave catalogName unchanged.
        /// </summary>
        protected internal override void OpenConnection(bool aa) {
            base.OpenConnection(aa);
            if (IsDefaultConnection) {
                catalogName = Connection.Database;
            }
        }

        protected internal override String GetProviderName() {
            return "DB2";
        }

        protected internal override DataProvider CreateDialect(String aa, String ab, TypedHashtable<String, String> ac) {
            // The arguments are ignored; every instance uses the provider registered as
            // "IBM.Data.DB2".
            return DataProvider.GetProvider("IBM.Data.DB2");
        }

        protected internal override CatalogSchemaModifier CreateQueryModifier() {
            // Query rewriting goes through the nested Db2IndexOfRewriter, so INDEXOF calls in
            // parsed SQL become LOCATE expressions.
            return new Db2IndexOfRewriter(this, true, true);
        }

        /// <summary>
        /// Server and port are required and throw ProviderException when null or empty; database,
        /// user and password are appended only when present. Server "dbhost" with port "50000" and
        /// database "D" gives "Server=dbhost:50000;Database=D;".
        /// </summary>
        protected internal override String BuildConnectionString(TypedHashtable<String, String> aa) {
            TextBuilder ab = new TextBuilder();
            String ac = aa.Get("server");
            if (ac == null || ac.Length <= 0) {
                throw new ProviderException("DB2", "You must provide a server to connect.");
            }
            ab.Append("Server=").Append(ac).Append(":");
            String ad = aa.Get("port");
            if (ad == null || ad.Length <= 0) {
                throw new ProviderException("DB2", "To connect please provide a value for port.");
            }
            ab.Append(ad).Append(";");
            String ae = aa.Get("database");
            if (ae != null && ae.Length > 0) {
                ab.Append("Database=").Append(ae).Append(";");
            }
            String af = aa.Get("user");
            if (af != null && af.Length > 0) {
                ab.Append("UID=").Append(af).Append(";");
            }
            String ag = aa.Get("password");
            if (ag != null && ag.Length > 0) {
                ab.Append("PWD=").Append(ag).Append(";");
            }
            return ab.ToString();
        }

        /// <summary>
        /// Reads one row from the SYSCAT.COLUMNS query in GetColumns, falling back to the requested
        /// schema and table names when the row lacks them.
        /// </summary>
        protected internal override ColumnInfo ReadColumnInfo(DataRowCursor aa, ItemList<String> ab, String ac, String ad, String ae) {
            String af = aa.GetStringOrDefault("tabschema", ad);
            String ag = aa.GetStringOrDefault("tabname", ae);
            String ah = aa.GetString("colname");
            String ai = aa.GetString("typename");
            String aj = GetIsSearchable(-99, ai);
            // Extra properties are stored as a flat name/value list: "isSearchable" then its
            // value, "SystemDataType" then the raw DB2 type name.
            ItemList<String> ak = new ItemList<String>();
            ak.Add("isSearchable");
            ak.Add(aj);
            ak.Add("SystemDataType");
            ak.Add(ai);
            // The type name is turned into the numeric type code here; the length defaults to 2000
            // when the row has none.
            int al = ParseParameterDirection(ai);
            bool am = StringUtil2.cS(aa.GetString("identity"), false);
            // A KEYSEQ above zero marks the column as part of the key; zero or missing means it is
            // not.
            bool an = aa.GetIntOrDefault("keyseq", 0) > 0;
            int ao = aa.GetIntOrDefault("length", 2000);
            // COLNO becomes the ordinal and catalogName the catalog; the nullability flag comes
            // from the NULLS column through StringUtil2.cS.
            return new ColumnInfo(aa.GetInt("COLNO"), catalogName, af, ag, ah, al, 0, ao, DataTypeSizing.w(al, ao),
               aa.GetInt("scale"), false, true, false, StringUtil2.cS(aa.GetString("nulls"), false), false, an, am, null,
               null, ak);
        }

        /// <summary>
        /// Prepares values for parameters by target type code, matching the codes in
        /// CreateTypeMappings: 3 is the SMALLINT stored as BIT, 9 is the VARCHAR(36) UUID, 1 is
        /// BLOB.
        /// </summary>
        protected internal override Object ConvertValue(Object aa, int ab, int ac) {
            // Date values are converted before any type check, honouring StoreGmtDateTime,
            // whatever the target code.
            if (aa is DateValue) {
                return RealDbDataAccessBase.ReadTimeValue((DateValue)aa, StoreGmtDateTime);
            }
            if (ab == 3) {
                // Booleans bound to code 3 become 1 or 0 so they fit the SMALLINT column; other
                // values for code 3 go to the base conversion.
                if (aa is bool) {
                    return ((bool)aa) ? 1 : 0;
                }
            }
            else if (ab == 9) {
                // UUID values are written as their string form; a null for code 9 falls through to
                // the base conversion.
                if (aa != null) {
                    return aa.ToString();
                }
            }
            else if (aa == null) {
                // A null for a binary column is replaced by the provider's own DB2Blob.Null object
                // instead of being handed to the base.
                if (ab == 1) {
                    return GetDb2BlobNull();
                }
            }
            return base.ConvertValue(aa, ab, ac);
        }

        /// <summary>
        /// Reading is the reverse of ConvertValue for two codes: 6 is read as a timestamp honouring
        /// StoreGmtDateTime, 1 as a byte array; all others use the base reader.
        /// </summary>
        protected internal override Object ReadDataValue(IDataReader aa, int ab, int ac) {
            if (ac == 6) {
                return ReadDateTimeValue(aa, ab, StoreGmtDateTime);
            }
            if (ac == 1) {
                return ReadBytes(aa, ab);
            }
            return base.ReadDataValue(aa, ab, ac);
        }

        /// <summary>
        /// Maps a DB2 type name to the type codes that CreateTypeMappings uses. Tests run in order
        /// and the first that passes decides the result, so "SMALLINT" is tested before "INT"; a
        /// name matching none falls to 16, the same code as the character types.
        /// </summary>
        protected internal int ParseParameterDirection(String aa) {
            if (StringUtil2.cF(aa, "SMALLINT")) {
                return 10;
            }
            if (StringUtil2.cF(aa, "INT") || StringUtil2.cF(aa, "INTEGER")) {
                return 11;
            }
            if (StringUtil2.cF(aa, "BIGINT")) {
                return 12;
            }
            if (StringUtil2.cF(aa, "DECIMAL") || StringUtil2.cF(aa, "NUMERIC")) {
                return 7;
            }
            if (StringUtil2.cF(aa, "DOUBLE")) {
                return 8;
            }
            // REAL, FLOAT and DECFLOAT all share code 15, which the mappings list as REAL.
            if (StringUtil2.cF(aa, "REAL") || StringUtil2.cF(aa, "FLOAT") || StringUtil2.cF(aa, "DECFLOAT")) {
                return 15;
            }
            if (StringUtil2.cF(aa, "DATE")) {
                return 5;
            }
            if (StringUtil2.cF(aa, "TIME")) {
                return 17;
            }
            if (StringUtil2.cF(aa, "TIMESTAMP")) {
                return 6;
            }
            // Every character and CLOB name maps to 16, the VARCHAR and CLOB code.
            if (StringUtil2.cF(aa, "CHARACTER") ||
               StringUtil2.cF(aa, "VARCHAR") ||
               StringUtil2.cF(aa, "LONG VARCHAR") ||
               StringUtil2.cF(aa, "CLOB")) {
                return 16;
            }
            if (StringUtil2.cF(aa, "BLOB")) {
                return 1;
            }
            return 16;
        }

        protected internal override SpInfo ReadProcedureInfo(DataRowCursor aa, String ab, String ac) {
            // Procedure catalog and schema fall back to the requested values when the row lacks
            // them; name and type come straight from the row.
            return new SpInfo(aa.GetStringOrDefault("procedure_catalog", ab), aa.GetStringOrDefault("procedure_schema", ac),
               aa.GetString("procedure_name"), aa.GetString("procedure_type_name"), null,
               null);
        }

        /// <summary>
        /// Builds parameter metadata from a procedure-column row, filling missing catalog, schema
        /// and procedure names from the arguments.
        /// </summary>
        protected internal override SpParameterInfo ReadProcedureParameterInfo(DataRowCursor aa, String ab, String ac, String ad) {
            String ae = aa.GetStringOrDefault("procedure_catalog", ab);
            String af = aa.GetStringOrDefault("procedure_schema", ac);
            String ag = aa.GetStringOrDefault("procedure_name", ad);
            String ah = aa.GetString("column_name");
            String ai = aa.GetString("sql_type_name");
            // The type code is looked up by name through GetTypeCodeByName rather than
            // ParseParameterDirection; size defaults to 2000 and column_type to 0 when absent.
            int aj = GetTypeCodeByName(ai);
            int ak = aa.GetIntOrDefault("column_size", 2000);
            int al = aa.GetIntOrDefault("column_type", 0);
            // The parameter's full name is bracketed in four parts, so catalog C, schema S,
            // procedure P and column X give "[C].[S].[P].[@X]".
            return new SpParameterInfo(aa.GetInt("ordinal_position"),
               StringUtil2.QG(
                  "[{0}].[{1}].[{2}].[@{3}]", new String[] { ae, af, ag, ah }),
               ae, af, ag, ah, al, aj, ak, DataTypeSizing.w(aj, ak), aa.GetInt("numeric_scale"), false,
               false, RealDbDataAccessBase.GetTypeNameByCode(aj), null, null);
        }

        /// <summary>
        /// Wraps a name in double quotes when it is not already quoted and is not all uppercase, so
        /// "Orders" becomes "\"Orders\"" while "ORDERS" and an already quoted name come back
        /// unchanged.
        /// </summary>
        private String QuoteIfMixedCase(String aa) {
            if (!StringUtil2.ge(aa) && !aa.StartsWith("\"") && !aa.ToUpper().Equals(aa)) {
                aa = "\"" + aa + "\"";
            }
            return aa;
        }

        /// <summary>
        /// Produces a query for the largest value in the identity column. Column ID in table T
        /// gives "SELECT MAX(ID) AS ID FROM T", with table and column passed through StringUtil2.gs
        /// first when uppercase identifiers are stored.
        /// </summary>
        protected internal override String GetIdentityValueSql(String aa, String ab, String ac, String ad) {
            String ae = BuildTableName(new SqlTable(ab, ac, ad));
            ae = RebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil2.gs(ae) : ae;
            aa = RebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil2.gs(aa) : aa;
            return StringUtil2.QG("SELECT MAX({0}) AS {1} FROM {2}",
               new String[] { aa, aa, ae });
        }

        /// <summary>
        /// Builds the type table that links DB2 type names to the numeric codes used throughout
        /// this adapter; codes repeat where DB2 offers more than one form.
        /// </summary>
        protected internal override ObjectList CreateTypeMappings() {
            ObjectList aq = new ObjectList();
            ColumnTypeInfo aa = new ColumnTypeInfo();
            aa.TypeName = "VARCHAR";
            aa.ProviderDbType = 16;
            aa.ColumnSize = 4000;
            aa.CreateFormat = "VARCHAR({0})";
            aa.CreateParameters = "length";
            aa.DataType = "VARCHAR";
            aa.IsFixedLength = false;
            aa.IsFixedPrecisionScale = true;
            aa.Prefix = null;
            aa.all = null;
            aq.Add(aa);
            // This CLOB entry takes no length in its create format; the next CLOB entry shares
            // code 16 but takes a length.
            ColumnTypeInfo ab = new ColumnTypeInfo();
            ab.TypeName = "CLOB";
            ab.ProviderDbType = 16;
            ab.ColumnSize = 1048576;
            ab.CreateFormat = "CLOB";
            ab.CreateParameters = null;
            ab.DataType = "VARCHAR";
            ab.IsFixedLength = true;
            ab.IsFixedPrecisionScale = true;
            ab.Prefix = null;
            ab.all = null;
            aq.Add(ab);
            ColumnTypeInfo ac = new ColumnTypeInfo();
            ac.TypeName = "CLOB";
            ac.ProviderDbType = 16;
            ac.ColumnSize = 2147483647;
            ac.CreateFormat = "CLOB({0})";
            ac.CreateParameters = "length";
            ac.DataType = "VARCHAR";
            ac.IsFixedLength = false;
            ac.IsFixedPrecisionScale = true;
            ac.Prefix = null;
            ac.all = null;
            aq.Add(ac);
            // This SMALLINT is listed under code 3 with data type BIT, the form ConvertValue
            // writes booleans into as 1 or 0; a second SMALLINT entry below carries code 10.
            ColumnTypeInfo ad = new ColumnTypeInfo();
            ad.TypeName = "SMALLINT";
            ad.ProviderDbType = 3;
            ad.ColumnSize = 5;
            ad.CreateFormat = "SMALLINT";
            ad.CreateParameters = null;
            ad.DataType = "BIT";
            ad.IsFixedLength = true;
            ad.IsFixedPrecisionScale = true;
            ad.Prefix = null;
            ad.all = null;
            aq.Add(ad);
            // BLOB is listed twice under code 1, the same pattern as CLOB: first without a length,
            // then with one.
            ColumnTypeInfo ae = new ColumnTypeInfo();
            ae.TypeName = "BLOB";
            ae.ProviderDbType = 1;
            ae.ColumnSize = 1048576;
            ae.CreateFormat = "BLOB";
            ae.CreateParameters = null;
            ae.DataType = "BINARY";
            ae.IsFixedLength = true;
            ae.IsFixedPrecisionScale = true;
            ae.Prefix = null;
            ae.all = null;
            aq.Add(ae);
            ColumnTypeInfo af = new ColumnTypeInfo();
            af.TypeName = "BLOB";
            af.ProviderDbType = 1;
            af.ColumnSize = 2147483647;
            af.CreateFormat = "BLOB({0})";
            af.CreateParameters = "length";
            af.DataType = "BINARY";
            af.IsFixedLength = false;
            af.IsFixedPrecisionScale = true;
            af.Prefix = null;
            af.all = null;
            aq.Add(af);
            ColumnTypeInfo ag = new ColumnTypeInfo();
            ag.TypeName = "BIGINT";
            ag.ProviderDbType = 12;
            ag.ColumnSize = 20;
            ag.CreateFormat = "BIGINT";
            ag.CreateParameters = null;
            ag.DataType = "BIGINT";
            ag.IsFixedLength = true;
            ag.IsFixedPrecisionScale = true;
            ag.Prefix = null;
            ag.all = null;
            aq.Add(ag);
            ColumnTypeInfo ah = new ColumnTypeInfo();
            ah.TypeName = "INT";
            ah.ProviderDbType = 11;
            ah.ColumnSize = 10;
            ah.CreateFormat = "INT";
            ah.CreateParameters = null;
            ah.DataType = "INTEGER";
            ah.IsFixedLength = true;
            ah.IsFixedPrecisionScale = true;
            ah.Prefix = null;
            ah.all = null;
            aq.Add(ah);
            ColumnTypeInfo ai = new ColumnTypeInfo();
            ai.TypeName = "SMALLINT";
            ai.ProviderDbType = 10;
            ai.ColumnSize = 5;
            ai.CreateFormat = "SMALLINT";
            ai.CreateParameters = null;
            ai.DataType = "SMALLINT";
            ai.IsFixedLength = true;
            ai.IsFixedPrecisionScale = true;
            ai.Prefix = null;
            ai.all = null;
            aq.Add(ai);
            ColumnTypeInfo aj = new ColumnTypeInfo();
            aj.TypeName = "REAL";
            aj.ProviderDbType = 15;
            aj.ColumnSize = 24;
            aj.CreateFormat = "REAL";
            aj.CreateParameters = null;
            aj.DataType = "FLOAT";
            aj.IsFixedLength = true;
            aj.IsFixedPrecisionScale = true;
            aj.Prefix = null;
            aj.all = null;
            aq.Add(aj);
            ColumnTypeInfo ak = new ColumnTypeInfo();
            ak.TypeName = "DOUBLE";
            ak.ProviderDbType = 8;
            ak.ColumnSize = 53;
            ak.CreateFormat = "DOUBLE";
            ak.CreateParameters = null;
            ak.DataType = "DOUBLE";
            ak.IsFixedLength = true;
            ak.IsFixedPrecisionScale = true;
            ak.Prefix = null;
            ak.all = null;
            aq.Add(ak);
            // DECIMAL is the only entry with two create parameters, precision and scale, and with
            // Prefix and all set, to "31" and "0".
            ColumnTypeInfo al = new ColumnTypeInfo();
            al.TypeName = "DECIMAL";
            al.ProviderDbType = 7;
            al.ColumnSize = 31;
            al.CreateFormat = "DECIMAL({0}, {1})";
            al.CreateParameters = "precision, scale";
            al.DataType = "DECIMAL";
            al.IsFixedLength = true;
            al.IsFixedPrecisionScale = false;
            al.Prefix = "31";
            al.all = "0";
            aq.Add(al);
            ColumnTypeInfo am = new ColumnTypeInfo();
            am.TypeName = "DATE";
            am.ProviderDbType = 5;
            am.ColumnSize = 10;
            am.CreateFormat = "DATE";
            am.CreateParameters = null;
            am.DataType = "DATE";
            am.IsFixedLength = true;
            am.IsFixedPrecisionScale = true;
            am.Prefix = null;
            am.all = null;
            aq.Add(am);
            ColumnTypeInfo an = new ColumnTypeInfo();
            an.TypeName = "TIME";
            an.ProviderDbType = 17;
            an.ColumnSize = 8;
            an.CreateFormat = "TIME";
            an.CreateParameters = null;
            an.DataType = "TIME";
            an.IsFixedLength = true;
            an.IsFixedPrecisionScale = true;
            an.Prefix = null;
            an.all = null;
            aq.Add(an);
            ColumnTypeInfo ao = new ColumnTypeInfo();
            ao.TypeName = "TIMESTAMP";
            ao.ProviderDbType = 6;
            ao.ColumnSize = 32;
            ao.CreateFormat = "TIMESTAMP";
            ao.CreateParameters = null;
            ao.DataType = "TIMESTAMP";
            ao.IsFixedLength = true;
            ao.IsFixedPrecisionScale = true;
            ao.Prefix = null;
            ao.all = null;
            aq.Add(ao);
            // UUIDs are stored as VARCHAR(36) text under code 9; ConvertValue writes them with
            // ToString to match.
            ColumnTypeInfo ap = new ColumnTypeInfo();
            ap.TypeName = "VARCHAR(36)";
            ap.ProviderDbType = 9;
            ap.ColumnSize = 36;
            ap.CreateFormat = "VARCHAR(36)";
            ap.CreateParameters = null;
            ap.DataType = "UUID";
            ap.IsFixedLength = false;
            ap.IsFixedPrecisionScale = false;
            ap.Prefix = null;
            ap.all = null;
            aq.Add(ap);
            return aq;
        }

        /// <summary>
        /// Both ends of the foreign key are stamped with catalogName rather than read from the row;
        /// the other fields map directly from the ForeignKeys columns.
        /// </summary>
        protected internal override ForeignKeyInfo ReadForeignKeyInfo(DataRowCursor aa, String ab, String ac) {
            return new ForeignKeyInfo(aa.GetShort("KEY_SEQ"), catalogName,
               aa.GetString("PKTABLE_SCHEMA"), aa.GetString("PKTABLE_NAME"),
               aa.GetString("PKCOLUMN_NAME"), catalogName, aa.GetString("FKTABLE_SCHEMA"),
               aa.GetString("FKTABLE_NAME"), aa.GetString("FKCOLUMN_NAME"), aa.GetString("PK_NAME"),
               aa.GetString("FK_NAME"), aa.GetInt("DEFERRABILITY"), null);
        }

        /// <summary>
        /// Builds one primary-key column entry with catalogName as its catalog and the row's key
        /// sequence, constraint, schema, table and column names.
        /// </summary>
        protected internal override PrimaryKeyInfo ReadPrimaryKeyInfo(DataRowCursor aa, String ab, String ac) {
            return new PrimaryKeyInfo(aa.GetShort("KEY_SEQ"), aa.GetString("PK_NAME"), catalogName,
               aa.GetString("TABLE_SCHEMA"), aa.GetString("TABLE_NAME"), aa.GetString("COLUMN_NAME"),
               null);
        }

        /// <summary>
        /// Turns the reader's schema table into one MetaInfo per result field; a reader with no
        /// schema table gives an empty list.
        /// </summary>
        protected internal override ItemList<MetaInfo> ReadSchemaMetaInfo(IDataReader aa, SqlStatement ab) {
            ItemList<MetaInfo> ac = new ItemList<MetaInfo>();
            DataTable ad = aa.GetSchemaTable();
            if (ad == null) {
                return ac;
            }
            int ae = aa.FieldCount;
            for (int af = 0; af < ae;
                af++) {
                int ag = af;
                DataRow ah = ad.Rows[ag];
                String ai = null;
                // BaseCatalogName is read inside a try and left null on any exception, since a
                // DataRow indexer throws when the column is absent.
                try {
                    ai = ah["BaseCatalogName"] as String;
                }
                catch (System.Exception)
                {
                }
                String aj = ah["BaseSchemaName"]
                   as String;
                String ak = null;
                String al = null;
                // Table name and alias are resolved from the parsed statement only when its column
                // count equals the reader's field count, so index af refers to the same column in
                // both.
                if (ab != null &&
                   ab.GetColumns() != null &&
                   ab.GetColumns().Size() == ae) {
                    SqlTable ar = RealDbDataAccessBase.GetResolvedTable(ab, af);
                    if (ar != null) {
                        ak = ar.GetName();
                        al = ar.GetAlias();
                    }
                }
                // With no resolved table name the alias is cleared as well, so a MetaInfo never
                // carries an alias without a table.
                if (ak == null) {
                    al = ak;
                }
                String am = ah["ColumnName"] as String;
                bool an = false;
                // Optional schema-table columns are checked with IndexOf before reading; missing
                // ones fall back to false or 0, and IsNullable to the opposite of IsKey.
                an = ad.Columns.IndexOf("IsKey") > -1 ? RealDbDataAccessBase.ToBoolOrDefault(ah["IsKey"], false) : false;
                // The provider's native type number is mapped to an adapter type code, and that
                // code's type name is stored as the SystemDataType property.
                int ao = MapProviderType((int)ah["ProviderType"]);
                String ap = SqlMetadataHelpers.CodeToTypeName(ao);
                ItemList<String> aq = new ItemList<String>();
                aq.Add("SystemDataType");
                aq.Add(ap);
                ac.Add(new MetaInfo(ad.Columns.IndexOf("Ordinal") > -1 ? RealDbDataAccessBase.ToInt32OrDefault(ah["Ordinal"], ag) :
                   ag, ai, aj, ak, al, am, am, ao, 0,
                   ad.Columns.IndexOf("ColumnSize") > -1 ? RealDbDataAccessBase.ToInt32OrDefault(ah["ColumnSize"], 0) : 0,
                   ad.Columns.IndexOf("NumericPrecision") > -1 ? RealDbDataAccessBase.ToInt32OrDefault(ah["NumericPrecision"], 0) : 0,
                   ad.Columns.IndexOf("NumericScale") > -1 ? RealDbDataAccessBase.ToInt32OrDefault(ah["NumericScale"], 0)
                   : 0, false, false, false,
                   ad.Columns.IndexOf("IsNullable") > -1 ? RealDbDataAccessBase.ToBoolOrDefault(ah["IsNullable"], !an) : !an,
                   ad.Columns.IndexOf("IsReadOnly") > -1 ? RealDbDataAccessBase.ToBoolOrDefault(ah["IsReadOnly"], false) : false,
                   an,
                   ad.Columns.IndexOf("IsAutoIncrement") > -1 ? RealDbDataAccessBase.ToBoolOrDefault(ah["IsAutoIncrement"], false) : false,
                   null, null, aq));
            }
            return ac;
        }

        /// <summary>
        /// Drops a table so that a single known SQLSTATE is tolerated: the compound statement runs
        /// the DROP through EXECUTE IMMEDIATE and declares a continue handler with an empty body
        /// for SQLSTATE '42704', so that error is absorbed instead of raised.
        /// </summary>
        private void DropTableIfExists(SqlTable aa) {
            String ab = BuildTableName(aa);
            ab = RebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil2.gs(ab) : ab;
            TextBuilder ae = new TextBuilder();
            ae.Append("BEGIN\n");
            ae.Append("  DECLARE CONTINUE HANDLER FOR SQLSTATE '42704'\n");
            ae.Append("  BEGIN END;\n");
            ae.Append("  EXECUTE IMMEDIATE 'DROP TABLE {0}';\n");
            ae.Append("END\n");
            SQLQuery ac = new SQLQuery(new SqlParser(StringUtil2.QG(ae.ToString(), new String[] { ab }), null, StatementType.UNKNOWN), 1);
            ExecuteNonQuery(ac, new QueryParameterCollection(), 0);
        }

        /// <summary>
        /// Builds the MERGE text. Each column goes into the insert list and values list; key
        /// columns, whose indexes are in ad, go into the ON clause, and all other columns into the
        /// UPDATE SET list.
        /// </summary>
        private String BuildMergeStatement(String aa, String ab, ItemList<String> ac, int[] ad) {
            TextBuilder ae = new TextBuilder();
            TextBuilder af = new TextBuilder();
            TextBuilder ag = new TextBuilder();
            TextBuilder ah = new TextBuilder();
            // Table and column names are passed through StringUtil2.gs when uppercase identifiers
            // are stored, then QuoteIdentifier is applied to each column.
            aa = RebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil2.gs(aa) : aa;
            ab = RebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil2.gs(ab) : ab;
            for (int ai = 0; ai < ac.ItemCount(); ai++) {
                string aj = ac.GetAt(ai);
                aj = RebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil2.gs(aj) : aj;
                if (ag.GetLength() > 0) {
                    ag.Append(",");
                }
                ag.Append(QuoteIdentifier(aj));
                bool ak = false;
                // Linear search of the key indexes; a match joins the ON clause with AND and stops
                // the search, leaving ak true so the column stays out of the update list.
                for (int al = 0; al < ad.Length;
                    al++) {
                    if (ad[al] == ai) {
                        ak = true;
                        if (ae.GetLength() > 0) {
                            ae.Append(" AND ");
                        }
                        ae.Append("A.").Append(QuoteIdentifier(aj)).Append("=B.").Append(
                           QuoteIdentifier(aj));
                        break;
                    }
                }
                if (!ak) {
                    if (af.GetLength() > 0) {
                        af.Append(",");
                    }
                    af.Append("A.").Append(QuoteIdentifier(aj)).Append("=B.").Append(QuoteIdentifier(aj));
                }
                if (ah.GetLength() > 0) {
                    ah.Append(",");
                }
                ah.Append("B.").Append(QuoteIdentifier(aj));
            }
            // Target ID,NAME with key index 0 gives "MERGE INTO T A USING S B ON (A.ID=B.ID) WHEN
            // MATCHED THEN UPDATE SET A.NAME=B.NAME WHEN NOT MATCHED THEN INSERT (ID,NAME) VALUES
            // (B.ID,B.NAME)", with quoting applied to each column. When every column is a key, the
            // WHEN MATCHED clause is left out.
            return "MERGE INTO " + aa + " A USING " + ab + " B ON (" + ae.ToString() + ")" +
               (af.GetLength() > 0 ? " WHEN MATCHED THEN UPDATE SET " + af.ToString() :
               "") +
               " WHEN NOT MATCHED THEN INSERT (" + ag.ToString() + ") VALUES (" + ah.ToString() +
               ")";
        }

        /// <summary>
        /// Finds the DB2Blob.Null static field by reflection in the assembly that defines the live
        /// connection's type, so the provider library is not referenced directly.
        /// </summary>
        private Object GetDb2BlobNull() {
            // The lookup runs only when nothing is cached and a connection exists; with no
            // connection and no cached value the result is null.
            if (blobNullValue == null && Connection != null) {
                try {
                    blobNullValue = Connection.GetType().Assembly.GetType("IBM.Data.DB2Types.DB2Blob").GetField("Null").GetValue((object)null);
                }
                catch (System.Exception) {
                    // Any reflection failure, such as a missing type or field, is logged at error
                    // level and rethrown as a general exception.
                    LogQuery("Getting the DB2 Binrary Null object is failed.",
                       RealDbDataAccessBase.ErrorLogLevel);
                    throw new System.Exception("Getting the DB2 Binrary Null object is failed.");
                }
            }
            return blobNullValue;
        }

        /// <summary>
        /// Recognises a provider name by passing it to StringUtil2.cF with "db2" and with
        /// "IBM.Data.DB2"; names that StringUtil2.ge rejects give false.
        /// </summary>
        public static bool IsDb2ProviderName(String aa) {
            return !StringUtil2.ge(aa) &&
               (StringUtil2.cF(aa, "db2") || StringUtil2.cF(aa, "IBM.Data.DB2"));
        }

        /// <summary>
        /// Maps the provider's Db2DataType value, taken from a schema-table row, to the same codes
        /// as ParseParameterDirection, so metadata from readers and from catalogs agrees.
        /// </summary>
        private int MapProviderType(int aa) {
            Db2DataType ab = (Db2DataType)aa;
            switch (ab) {
                case Db2DataType.SmallInt: return 10;
                case Db2DataType.Integer: return 11;
                case Db2DataType.BigInt: return 12;
                case Db2DataType.Real:
                case Db2DataType.Real370: return 15;
                case Db2DataType.Double:
                case Db2DataType.Float: return 8;
                case Db2DataType.Decimal:
                case Db2DataType.Numeric:
                case Db2DataType.DecimalFloat: return 7;
                case Db2DataType.Date: return 5;
                case Db2DataType.Time: return 17;
                case Db2DataType.Timestamp: return 6;
                case Db2DataType.Char:
                case Db2DataType.VarChar:
                case Db2DataType.LongVarChar:
                case Db2DataType.Graphic:
                case Db2DataType.VarGraphic:
                case Db2DataType.LongVarGraphic:
                case Db2DataType.Clob:
                case Db2DataType.DbClob: return 16;
                case Db2DataType.Binary:
                case Db2DataType.VarBinary:
                case Db2DataType.LongVarBinary:
                case Db2DataType.Blob:
                case Db2DataType.RowId: return 1;
                // Invalid, Datalink and Xml have no code here and raise an exception naming the
                // type; any enum value not listed falls back to 16.
                case Db2DataType.Invalid:
                case Db2DataType.Datalink:
                case Db2DataType.Xml:
                    throw new System.Exception("Invalid DataType. Type:" + ab);
                default:
                    return 16;
            }
        }

        /// <summary>
        /// Rewrites INDEXOF calls during query modification. The two arguments are swapped and the
        /// call becomes LOCATE, and 1 is subtracted; DB2's LOCATE is 1-based and returns 0 when
        /// nothing is found, so the result becomes 0-based with -1 for no match.
        /// </summary>
        private sealed class Db2IndexOfRewriter : CatalogSchemaModifier {
            public Db2IndexOfRewriter
                  (RealDbDataAccessBase aa, bool ab, bool ac) : base(aa, ab, ac) {
            }

            protected override SqlExpression Visit(SqlExpression aa) {
                if (aa is SqlFormulaColumn) {
                    SqlFormulaColumn ab = (SqlFormulaColumn)aa;
                    // INDEXOF('abc','b') becomes LOCATE('b','abc') - 1, which evaluates to 2 - 1 =
                    // 1. The parameter collection is swapped in place and reused by the new LOCATE
                    // node, which keeps the alias and OVER clause.
                    if (StringUtil2.ch(ab.GetColumnName(), "INDEXOF")) {
                        SqlCollection<SqlExpression> ac = ab.GetParameters();
                        SqlExpression ad = ac.Get(0);
                        SqlExpression ae = ac.Get(1);
                        ac.Set(0,
                           ae);
                        ac.Set(1, ad);
                        SqlFormulaColumn af = new SqlFormulaColumn("LOCATE",
                           ab.GetAlias(), ac, ab.HasAlias(), ab.GetOverClause());
                        // The subtraction wraps the LOCATE node, so the caller gets an operation
                        // expression in place of the original formula.
                        return new SqlOperationExpression(SqlOperationType.MINUS, af,
                           new SqlValueExpression(EvdeFen.Sql.SqlValueType.NUMBER, "1"));
                    }
                }
                return base.Visit(aa);
            }

            /// <summary>
            /// Applies the same rewrite to select-list columns, with the same argument swap and
            /// minus-one arithmetic as the expression overload.
            /// </summary>
            protected override SqlColumn Visit(SqlColumn aa) {
                if (aa is SqlFormulaColumn) {
                    SqlFormulaColumn ab = (SqlFormulaColumn)aa;
                    if (StringUtil2.ch(ab.GetColumnName(), "INDEXOF")) {
                        SqlCollection<SqlExpression> ac = ab.GetParameters();
                        SqlExpression ad = ac.Get(0);
                        SqlExpression ae = ac.Get(1);
                        ac.Set(0,
                           ae);
                        ac.Set(1, ad);
                        SqlFormulaColumn af = new SqlFormulaColumn("LOCATE",
                           ab.GetAlias(), ac, ab.HasAlias(), ab.GetOverClause());
                        // The result is wrapped in SqlOperationColumn so it can stand where a
                        // column is expected.
                        return new SqlOperationColumn(new SqlOperationExpression(SqlOperationType.MINUS, af, new SqlValueExpression(SqlValueType.NUMBER,
                           "1")));
                    }
                }
                return base.Visit(aa);
            }
        }
    }
}
