/*
 * Adapts a change-capture data access layer to Redshift. Most metadata calls first bring
 * identifier names to upper or lower case as aow says, then query pg_namespace, pg_proc or
 * information_schema and pass the rows to inherited helpers. OnOpen must run before these calls,
 * because it sets the catalog name J, the options aow that choose the case, and the per-character
 * byte factor apt. The change-capture methods build MERGE, UPDATE/INSERT and temp-table SQL as
 * text and pass each one to m wrapped in a SQLQuery. The class also supplies type mappings, value
 * conversion, connection-string assembly and byte-limited UTF-8 truncation.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text;
using EvdeFen.Sql;

namespace ODataProvider {
/// <summary>
/// Per-connection state lives in J, apt and the inherited aow, and all three are set in OnOpen.
/// </summary>
internal class RedshiftDataAccess : ChangeCaptureAccess {
	/// <summary>
	/// Set from the connection's database in OnOpen when aop is true. It is reported as the only
	/// catalog, used as the catalog qualifier and bound as the catalog filter for parameter
	/// lookups. It stays null until OnOpen sets it.
	/// </summary>
	private string J;
	/// <summary>
	/// Read from the "bytespercharacter" option in OnOpen, with a default of 1.
	/// CreateProcedureParameter divides type-16 sizes by it, so a size of 400 with apt = 4 becomes
	/// 100.
	/// </summary>
	private int apt = 1;

	public RedshiftDataAccess(EvdeFen.Sql.IDataConnection r) : base(r) {
	}

	/// <summary>
	/// Starts from the base capabilities and turns on the flags noted beside each line. The same
	/// object is stored in any and returned.
	/// </summary>
	public override ConnectionOptions GetCapabilities() {
		any = base.GetCapabilities();
		any.R = true		                ; //SupportEmbeddedSql
		any.O = new string[] {"database", "server"}; //availableConnectionParams
		any.w = true        ; //SimulationEnabled
		any.m = true		; //SupportRelations
		any.V = true        ; //NeedTransactionToUpdateBlobs
		any.p = true        ; //SupportDirectCopy
		any.T = true		; //SupportConnectionPooling
		return any;
	}
	
	public override string GetProviderName(){
		  return("RedShiftDataAccess");
	}

	/// <summary>
	/// Always yields exactly one entry, named J. If OnOpen never set J, that entry's name is null.
	/// </summary>
	public override CatalogInfo[] GetCatalogs() {
		MY();
		v("Invoking getCatalogs()", ano);
		// Return single row corresponding to the only catalog available in PostgreSQL
		v("Single Catalog:" + J, ano);
		return new CatalogInfo[] {new CatalogInfo(J, null)};
	}

	/// <summary>
	/// The schema pattern is cased like the stored identifiers. The query returns every namespace,
	/// and the reader and r both go to d.
	/// </summary>
	public override SchemaInfo[] GetSchemas(string r) {
		MY();
		if (aow.GetStoresUpperCaseIdentifiers()) {
			r = StringUtil.Nx(r);
		}
		else {
			r = StringUtil.Nq(r);
		}
		v(StringUtil.rd("Invoking getSchemas({0})", new string[] {r}), ano);

		// J is written into a literal rather than bound as a parameter, so its single quotes are
		// doubled: a'b becomes 'a''b'. A null J gives ''.
		string z = "select '" + (J ?? "").Replace("'", "''") + "' as TABLE_CATALOG, nspname as TABLE_SCHEMA" + " from pg_namespace"; 

        RowReader aa = this.u(z, null);
       
        return this.d(aa, r);
    
	}
	
	/// <summary>
	/// Brings catalog and table patterns to the stored case before the base lookup.
	/// </summary>
	protected internal override TableInfo[] GetTables(string r, string z, bool aa) {
		if (aow.GetStoresUpperCaseIdentifiers()) {
			r = StringUtil.Nx(r);
			z = StringUtil.Nx(z);
		}
		else {
			r = StringUtil.Nq(r);
			z = StringUtil.Nq(z);
		}
		
		return base.GetTables(r, z, aa);
	}
	

	/// <summary>
	/// Lists every function in each namespace with routine type 'Function' and a NULL catalog,
	/// sorted by schema and then name. Only the schema pattern narrows the query.
	/// </summary>
	public override SpInfo[] GetProcedures(string r, string z, string aa) {
		MY();
		if (aow.GetStoresUpperCaseIdentifiers()) {
			r = StringUtil.Nx(r);
			z = StringUtil.Nx(z);
		}
		else {
			r = StringUtil.Nq(r);
			z = StringUtil.Nq(z);
		}
		v(StringUtil.rd("Invoking getProcedures({0}, {1})", new string[] {r, z}), ano);
		
		//Get the sprocs in a user-defined schema
		string @as = "SELECT NULL AS specific_catalog, n.nspname AS specific_schema, p.proname AS specific_name, " + "d.description AS REMARKS, 'Function' AS routine_type " + " FROM pg_catalog.pg_namespace n, pg_catalog.pg_proc p" + " LEFT JOIN pg_catalog.pg_description d ON (p.oid=d.objoid)" + " LEFT JOIN pg_catalog.pg_class c ON (d.classoid=c.oid AND c.relname='pg_proc')" + " LEFT JOIN pg_catalog.pg_namespace pn ON (c.relnamespace=pn.oid AND pn.nspname='pg_catalog')" + " WHERE p.pronamespace=n.oid ";
		// Stays null when no schema pattern is given, so the query then runs without parameters.
		QueryParameterCollection bb = null;
		if (!string.IsNullOrEmpty(z)) {
			@as = @as + " AND n.nspname LIKE @schema ";
			bb = new QueryParameterCollection();
			bb.Add(new QueryParameter("schema", z));
		}
		@as = @as + " ORDER BY specific_schema, specific_name ";
		
		RowReader ba = this.u(@as, bb);
		return this.I(ba, r, z, aa);
	}

	/// <summary>
	/// The query always filters by catalog J, whatever r holds. The normalized r is only logged and
	/// passed on to K together with the reader.
	/// </summary>
	public override SpParameterInfo[] GetProcedureParameters(string r, string z, string aa) {
		MY();
		if (aow.GetStoresUpperCaseIdentifiers()) {
			r = StringUtil.Nx(r);
			z = StringUtil.Nx(z);
			aa = StringUtil.Nx(aa);
		}
		else {
			r = StringUtil.Nq(r);
			z = StringUtil.Nq(z);
			aa = StringUtil.Nq(aa);
		}
		v(StringUtil.rd("Invoking getProcedureParameters({0}, {1}, {2})", new string[] {r, z, aa}), ano);
		
		//Get metadata about sproc parameters in a user-defined schema
		string @as = "select information_schema.PARAMETERS.ordinal_position as ordinal_position, information_schema.PARAMETERS.specific_catalog as specific_catalog, information_schema.PARAMETERS.specific_schema as specific_schema, information_schema.PARAMETERS.parameter_mode as parameter_mode, information_schema.PARAMETERS.parameter_name as parameter_name, information_schema.PARAMETERS.data_type as data_type, information_schema.PARAMETERS.numeric_scale as numeric_scale, information_schema.routines.routine_name as specific_name from information_schema.PARAMETERS LEFT OUTER JOIN information_schema.routines ON information_schema.PARAMETERS.specific_name = information_schema.routines.specific_name Where information_schema.PARAMETERS.specific_catalog = @catalog";
		QueryParameterCollection ba = new QueryParameterCollection();
		ba.Add(new QueryParameter("catalog", J));
		// Schema and procedure filters are added as LIKE conditions only when StringUtil.Nm
		// returns false for them.
		if (!StringUtil.Nm(z)) {
			@as = @as + " AND information_schema.PARAMETERS.specific_schema LIKE @schema ";
			ba.Add(new QueryParameter("schema", z));
		}
		if (!StringUtil.Nm(aa)) {
			@as = @as + " AND information_schema.routines.routine_name LIKE @procedure ";
			ba.Add(new QueryParameter("procedure", aa));
		}
		
		RowReader bb = this.u(@as, ba);
		return this.K(bb, r, z, aa);
	}

	/// <summary>
	/// Functions are not reported separately, so this and GetFunctionParameters both return empty
	/// arrays.
	/// </summary>
	public override SpInfo[] GetFunctions(string r, string z, string aa) {
		return new SpInfo[0];
	}

	public override SpParameterInfo[] GetFunctionParameters(string r, string z, string aa) {
		return new SpParameterInfo[0];
	}

	/// <summary>
	/// Brings the three name arguments to the stored case and hands them to j. The fourth argument
	/// is not passed on.
	/// </summary>
	public override ColumnInfo[] GetColumns(string r, string z, string aa, string @as) {
		MY();
		if (aow.GetStoresUpperCaseIdentifiers()) {
			r = StringUtil.Nx(r);
			z = StringUtil.Nx(z);
			aa = StringUtil.Nx(aa);
		}
		else {
			r = StringUtil.Nq(r);
			z = StringUtil.Nq(z);
			aa = StringUtil.Nq(aa);
		}
		v(StringUtil.rd("Invoking getColumns({0}, {1}, {2})", new string[] {r, z, aa}), ann);
		
        return this.j(r, z, aa);
	}

	/// <summary>
	/// Only brings the names to the stored case; the lookup itself is done by the base class.
	/// </summary>
	public override IndexInfo[] GetIndexes(string r, string z, string aa) {
		if (aow.GetStoresUpperCaseIdentifiers()) {
			r = StringUtil.Nx(r);
			z = StringUtil.Nx(z);
			aa = StringUtil.Nx(aa);
		}
		else {
			r = StringUtil.Nq(r);
			z = StringUtil.Nq(z);
			aa = StringUtil.Nq(aa);
		}
		return (base.GetIndexes(r, z, aa));
	}
	
	/// <summary>
	/// Same normalize-then-log pattern as the other metadata calls; the lookup is done by X.
	/// </summary>
	public override PrimaryKeyInfo[] GetPrimaryKeys(string r, string z, string aa) {
		MY();
		if (aow.GetStoresUpperCaseIdentifiers()) {
			r = StringUtil.Nx(r);
			z = StringUtil.Nx(z);
			aa = StringUtil.Nx(aa);
		}
		else {
			r = StringUtil.Nq(r);
			z = StringUtil.Nq(z);
			aa = StringUtil.Nq(aa);
		}
		v(StringUtil.rd("Invoking getPrimaryKeys({0}, {1}, {2})", new string[] {r, z, aa}), ano);

		return this.X(r, z, aa);
	}
	
	/// <summary>
	/// The int argument is passed through to m unchanged after the names are normalized.
	/// </summary>
	public override ForeignKeyInfo[] GetForeignKeys(string r, string z, string aa, int @as) {
		MY();
		if (aow.GetStoresUpperCaseIdentifiers()) {
			r = StringUtil.Nx(r);
			z = StringUtil.Nx(z);
			aa = StringUtil.Nx(aa);
		}
		else {
			r = StringUtil.Nq(r);
			z = StringUtil.Nq(z);
			aa = StringUtil.Nq(aa);
		}
		// string.Concat turns the int into text so it fits the string array used for the log line.
		v(StringUtil.rd("Invoking getForeignKeys({0}, {1}, {2}, {3})", new string[] {r, z, aa, string.Concat(@as)}), ano);

		return this.m(r, z, aa, @as);
	}
	
	/// <summary>
	/// When z is true, the table is rebuilt with only its name and alias, dropping catalog and
	/// schema, so db.sch.t AS x becomes t AS x. When z is false, the base result is returned as is.
	/// </summary>
	public override SqlTable StripTableAlias(SqlTable r, bool z) {
		SqlTable aa = base.StripTableAlias(r, z);

		if (z) {
			if (aa.HasAlias()) {
				return SqlTable.CreateBuilder(null, null, aa.GetName()).SetAlias(aa.GetAlias()).Build();
			}
			// With no alias, SetAlias(null) leaves the bare table name.
			return SqlTable.CreateBuilder(null, null, aa.GetName()).SetAlias(null).Build();
		}
		
		return aa;
	}

	public override string GetDialectName() {
		return "Redshift";
	}

	/// <summary>
	/// Always names the CData Redshift provider, whatever arguments are passed.
	/// </summary>
	protected internal override ProviderResult GetConnectionFactory(string r, string z, KeyValueMap<string, string> aa) {
		return ProviderResult.o("System.Data.CData.Redshift");
	}
	
	/// <summary>
	/// Only INSERT statements take this path. A parser is built, b modifies it when b is set, and a
	/// fresh SqlDialect builder using aow renders r. Every other statement goes to the base class.
	/// </summary>
	public override string BuildStatement(SqlStatement r) {
		if (r is SqlInsertStatement) {
            SqlParser z = new SqlParser(r);
            if (b != null) {
                b.Modify(z);
            }
            SqlBuilder aa = SqlBuilder.CreateBuilder(new SqlDialect());
            aa.SetBuildOptions(aow);
            return aa.Build(r);
        }
		return base.BuildStatement(r);
	}
	
	/// <summary>
	/// Runs base.OnOpen first, then sets J when aop is true and throws if the database name is
	/// empty. It rebuilds aow and rereads apt on each open. Metadata methods read aow, so they
	/// depend on this having run.
	/// </summary>
	protected internal override void OnOpen(bool r) {
		base.OnOpen(r);
		
		if (aop) {
			J = aoz.Database;
			if (StringUtil.Nm(J)) {
				throw this.OE("The database name is empty.");
			}
		}
		aow = CreateRebuildOptions();
		apt = StringUtil.Tk(OK("bytespercharacter"), 1);
	}
	
	public override void CreateTempTable(SqlTable r, string z, string aa, bool @as) {
		string ba = r.GetName();
        string bb = (@as ? this.bL(true) : "");

		string bg = "CREATE " + bb + " TABLE " + ba + " AS (" + z + ")";

		try {
			m(new SQLQuery(new SqlParser(bg), 1), null, 0);
        }
        catch (Exception bi) {
			throw new ConnectorException("[CDC Destination]", "Failed to create the temp table, table: '" + ba + "', error: " + StringUtil.CJ(bi), bi);
        }  
    }
    
    /// <summary>
    /// Works on the object returned by aa.N(). When its flag 1 is set, bits 32 and 16 are cleared
    /// from n, with one log line per bit cleared: n = 48 becomes 48 &amp; -33 = 16, then 16 &amp;
    /// -17 = 0.
    /// </summary>
    public override ValueBuffer AlterColumn(IResultSet r, SqlTable z, CacheOptions aa) {
		CacheOptions @as = aa.N();
		
		if (@as.N(1)) {
			if (@as.C(32)) {
				@as.n &= -33;
				y(ann, (ILogModule) LogModules.z.H(MI()), "The column data type alteration is disabled.");
			}
			if (@as.C(16)) {
				@as.n &= -17;
				y(ann, (ILogModule) LogModules.z.H(MI()), "The column size alteration is disabled.");
			}
		}
		
		return base.AlterColumn(r, z, @as);
	}
	
    /// <summary>
    /// Builds one MERGE from source r into target z, using only target columns whose names also
    /// appear among r's columns. Key columns, as judged by IsKeyColumn with aa, form the ON clause,
    /// non-key columns form UPDATE SET, and every shared column goes into the INSERT. With key id
    /// and column name, this gives ON t.id=S.id WHEN MATCHED THEN UPDATE SET name=S.name WHEN NOT
    /// MATCHED THEN INSERT (id,name) VALUES (S.id,S.name).
    /// </summary>
    public override void MergeTable(SqlTable r, SqlTable z, CacheOptions aa) {
		string @as = Z(z.GetName());
		SqlTable ba = SqlTable.CreateBuilder(Z(z.GetCatalog()), Z(z.GetSchema()), @as).Build();
        
		string bb = bD(r);
		string bg = bD(ba);
		string bi = ba.GetName();
        // Alias given to the source in USING; it prefixes source columns in ON, SET and VALUES.
        string bo = "S";

		// The bare target name is cased and quoted the way identifiers are stored, then used as
		// the target-side prefix in the ON clause.
		if (aow.GetStoresUpperCaseIdentifiers()) {
			bi = aow.QuoteIdentifier(StringUtil.Nx(bi));
		}
		else {
			bi = aow.QuoteIdentifier(StringUtil.Nq(bi));
		}

		SqlStringBuilder bp = new SqlStringBuilder();
        SqlStringBuilder br = new SqlStringBuilder();
        SqlStringBuilder bt = new SqlStringBuilder();
        SqlStringBuilder by = new SqlStringBuilder();
        // Source columns are looked up once; the loop then walks the target's columns.
        ColumnInfo[] ca = GetColumns(r.GetCatalog(), r.GetSchema(), r.GetName(), null);
        foreach (ColumnInfo cp in GetColumns(ba.GetCatalog(), ba.GetSchema(), ba.GetName(), null)) {
			if (SqlTableHelper2.FindColumnIndex(ca, cp.GetColumnName(), true) != -1) {
                string cq = aow.QuoteIdentifierWithDot(aow.GetStoresUpperCaseIdentifiers() ? StringUtil.Nx(cp.GetColumnName()) : StringUtil.Nq(cp.GetColumnName()));
                if (bt.W() > 0) {
					bt.OGI(",");
				}
                if (by.W() > 0) {
					by.OGI(",");
				}
				bt.OGI(cq);
				by.OGI(bo).OGI(".").OGI(cq);
				if (SqlTableHelper2.IsKeyColumn(cp, aa)) {
					// key
					if (bp.W() > 0) {
						bp.OGI(" AND ");
					}
					bp.OGI(bi).OGI(".").OGI(cq);
					bp.OGI("=");
					bp.OGI(bo).OGI(".").OGI(cq);
				}
				else {
					// non-key
					if (br.W() > 0) {
						br.OGI(", ");
					}
					br.OGI(cq).OGI("=").OGI(bo).OGI(".").OGI(cq);
				}
			}
		}
        // The WHEN MATCHED clause is left out when every shared column is a key, because br is
        // then empty.
        string cb = "MERGE INTO " + bg + " USING " + bb + " AS " + bo + " ON " + bp + ((br.W() > 0) ? (" WHEN MATCHED THEN UPDATE SET " + br) : "") + " WHEN NOT MATCHED THEN INSERT (" + bt + ") VALUES (" + by + ");";

		m(new SQLQuery(new SqlParser(cb), 1), null, 0);
	}

	/// <summary>
	/// Target and source names pass through Z, then are qualified with vd and aof and rendered by
	/// bD. The merge form runs only when aa.e and aa.o are both true. Otherwise the update form
	/// runs, appending an insert when aa.N(4) is false. aa.aqt supplies the key column names.
	/// </summary>
	public override void SyncTable(SqlTable r, SqlTable z, CacheOptions aa) {
        string @as = Z(z.GetName());
        SqlTable ba = SqlTable.CreateBuilder(Z(z.GetCatalog()), Z(z.GetSchema()), @as).Build();
        

        string bb = Z(r.GetName());
        SqlTable bg = SqlTable.CreateBuilder(Z(r.GetCatalog()), Z(r.GetSchema()), bb).Build();


		string[] bi = aa.aqt;
        string bo = bD(ChangeCaptureAccess.vd(ba, aof));
        string bp = bD(ChangeCaptureAccess.vd(bg, aof));
        string br = "";
		
		if (aa.e && aa.o) {
			br = BuildSyncMerge(ba, bg, bi);
		}
		else {
			br = BuildSyncUpdate(bo, bp, bi, !aa.N(4));
		}

		m(new SQLQuery(new SqlParser(br), 1), null, 0);
    }

	protected internal string BuildSyncUpdate(string r, string z, string[] aa, bool @as) {
		SqlStringBuilder ba = new SqlStringBuilder();
		ba.OGI("UPDATE ").OGI(r).OGI(" SET _cdatasync_active = 0, _cdatasync_end = ").OGI(z).OGI("._cdatasync_start FROM ").OGI(z).OGI(" WHERE ");
		for (int bb = 0; bb < aa.Length; bb++) {
			if (bb != 0) {
				ba.OGI(" AND ");
			}
			ba.OGI(r).OGI(".").OGI(aa[bb]).OGI(" = ").OGI(z).OGI(".").OGI(aa[bb]);
		}
		ba.OGI(" AND ").OGI(r).OGI("._cdatasync_active = 1;");
		if (@as) {
			// SELECT * relies on both tables having the same column order.
			ba.OGI("INSERT INTO ").OGI(r).OGI(" SELECT * FROM ").OGI(z);
		}
		return ba.ToString();
	}

	/// <summary>
	/// Runs the same close-out UPDATE with names quoted through Ou. It then inserts, for each key,
	/// only the source row with the latest _cdatasync_start: derived table B groups by the keys
	/// with max start as T, and rows of A are kept where start = T and active = 1. If id 5 has
	/// starts 10 and 20, only the row with start 20 is inserted; equal maxima insert both rows.
	/// </summary>
	protected internal string BuildSyncMerge(SqlTable r, SqlTable z, string[] aa) {
		// The insert column list comes from the target table, so every one of those columns must
		// exist in the source.
		ColumnInfo[] @as = GetColumns(r.GetCatalog(), r.GetSchema(), r.GetName(), null);

		string ba = bD(ChangeCaptureAccess.vd(r, aof));
		string bb = bD(ChangeCaptureAccess.vd(z, aof));

		SqlStringBuilder bg = new SqlStringBuilder();
		bg.OGI("UPDATE ").OGI(ba).OGI(" SET ").OGI(Ou("_cdatasync_active")).OGI(" = 0, ").OGI(Ou("_cdatasync_end")).OGI(" = ").OGI(bb).OGI(".").OGI(Ou("_cdatasync_start")).OGI(" FROM ").OGI(bb).OGI(" WHERE ");
		for (int bi = 0; bi < aa.Length; bi++) {
			if (bi != 0) {
				bg.OGI(" AND ");
			}
			bg.OGI(ba).OGI(".").OGI(Ou(aa[bi])).OGI(" = ").OGI(bb).OGI(".").OGI(Ou(aa[bi]));
		}
		bg.OGI(" AND ").OGI(ba).OGI(".").OGI(Ou("_cdatasync_active")).OGI(" = 1;");

		bg.OGI("INSERT INTO ").OGI(ba).OGI(" (");
		// The closing parenthesis is written after the last column instead of a comma.
		for (int bo = 0; bo < @as.Length; bo++) {
			bg.OGI(Ou(@as[bo].GetColumnName()));
			if (bo != @as.Length - 1) {
				bg.OGI(", ");
			}
            else {
				bg.OGI(")");
			}
		}
		bg.OGI(" SELECT ");
		for (int bp = 0; bp < @as.Length; bp++) {
			bg.OGI("\"A\".");
			bg.OGI(Ou(@as[bp].GetColumnName()));
			if (bp != @as.Length - 1) {
				bg.OGI(", ");
			}
		}
		bg.OGI(" FROM ").OGI(bb).OGI(" AS \"A\" ");
		bg.OGI("INNER JOIN (SELECT ");
		for (int br = 0; br < aa.Length; br++) {
			if (br != 0) {
				bg.OGI(", ");
			}
			bg.OGI(Ou(aa[br]));
		}

		bg.OGI(", max(").OGI(Ou("_cdatasync_start")).OGI(") AS \"T\" FROM ").OGI(bb).OGI(" GROUP BY ");
		for (int bt = 0; bt < aa.Length; bt++) {
			if (bt != 0) {
				bg.OGI(", ");
			}
			bg.OGI(Ou(aa[bt]));
		}
		bg.OGI(") AS \"B\" ");
		bg.OGI("ON ");
		for (int by = 0; by < aa.Length; by++) {
			if (by != 0) {
				bg.OGI(" AND ");
			}
			bg.OGI("\"A\".").OGI(Ou(aa[by])).OGI(" = \"B\".").OGI(Ou(aa[by]));
		}
		bg.OGI(" WHERE \"A\".").OGI(Ou("_cdatasync_start")).OGI(" = \"B\".\"T\"")
			.OGI(" AND \"A\".").OGI(Ou("_cdatasync_active")).OGI(" = 1;");
		
		return bg.ToString();
	}

	/// <summary>
	/// The copy is named from z's name alone, with no catalog or schema. When aa is true, any
	/// existing copy is dropped first, and a drop failure is only logged. WHERE 1=0 copies the
	/// structure of r with no rows. Creation errors are rethrown through ErrorMessages2 with the
	/// dialect name.
	/// </summary>
	public override SqlTable CreateTempCopy(SqlTable r, SqlTable z, bool aa, CacheOptions @as) {
		SqlTable ba = SqlTable.CreateBuilder(Z(z.GetName())).Build();

		string bb = bD(ba);
		string bg = bD(r);

		if (aa) {
			string bi = StringUtil.rd("DROP TABLE IF EXISTS {0};\n", new string[] {
				bb
			});

			try {
				m(new SQLQuery(new SqlParser(bi), 1), null, 0);
            }
            catch (Exception bo) {
				y(ann, "Unable to drop the temp table[{0}], error: {1}", bb, StringUtil.CJ(bo));
			}
		}

		try {
			string bp = "CREATE LOCAL TEMP TABLE {0} AS SELECT * FROM {1} WHERE 1=0";
			
			m(new SQLQuery(new SqlParser(StringUtil.rd(bp, new string[] {
				bb,
				bg
			})), 1), null, 0);
            return ba;
        }
        catch (Exception br) {
			throw ErrorMessages2.CreateError(GetDialectName(), "Failed to create the temp table '{0}'. Error message: [{1}].", ba == null ? "" : ba.GetFullName(), StringUtil.CJ(br));
		}
    }

	/// <summary>
	/// Runs two passes on the connection from B(). First, sys_options gives the names of the
	/// properties holding catalog and schema, with defaults "catalog" and "schema". Then
	/// sys_connection_properties gives their values. It returns [catalog, schema], and either entry
	/// is null if no row matched. Query errors are logged at level 3 and rethrown. Close errors are
	/// only logged. The connection itself is not closed here.
	/// </summary>
	protected internal override string[] GetCatalogAndSchemaNames() {
		DbConnection r = B();
		string z = "catalog";
		string aa = "schema";
		string @as = "select * from sys_options";

        DbCommand ba = null;
        DbDataReader bb = null;
        try {
            ba = r.CreateCommand();
            ba.CommandText = @as;
            bb = ba.ExecuteReader();

            // A later matching row overrides an earlier one, since each match reassigns the name.
            while (bb.Read()) {
				if (StringUtil.TL(bb["Name"].ToString(), "CatalogProperty")) {
					z = StringUtil.Tf(bb["Value"].ToString(), z);
				}
				if (StringUtil.TL(bb["Name"].ToString(), "SchemaProperty")) {
					aa = StringUtil.Tf(bb["Value"].ToString(), aa);
				}
			  }
        }
        catch (Exception bg) {
            v("Failed to get the sys_options info, error message: " + StringUtil.CJ(bg), 3);
            throw;
        }
        finally {
            try {
                bb?.Close();
                ba?.Dispose();
            }
            catch (Exception bi) {
                v("Failed to close the result set after getting the sys_options info, error message: " + StringUtil.CJ(bi), 3);
            }
        }
		
		// Command and reader variables are reused; the first pair was closed in the finally block
		// above.
		@as = "select * from sys_connection_properties";
        try {
            ba = r.CreateCommand();
            ba.CommandText = @as;
            bb = ba.ExecuteReader();

            string bo = null;
            string bp = null;

            while (bb.Read()) {
				// continue makes a row whose name matches both properties count only as the
				// catalog.
				if (StringUtil.TL(bb["Name"].ToString(), z)) {
					bo = StringUtil.Tf(bb["Value"].ToString(), null);
					continue;
				}
				if (StringUtil.TL(bb["Name"].ToString(), aa)) {
					// The schema value goes through StringUtil.Tf with "public" as the second
					// argument.
					bp = StringUtil.Tf(bb["Value"].ToString(), "public");
					continue;
				}
			}
			return (new string[] {
				bo,
				bp
			});
        }
        catch (Exception br) {
            v("Failed to get the sys_connection_properties info, error message: " + StringUtil.CJ(br), 3);
            throw;
        }
        finally {
            try {
                bb?.Close();
                ba?.Dispose();
            }
            catch (Exception bt) {
                v("Failed to close the result set after getting the sys_connection_properties info, error message: " + StringUtil.CJ(bt), 3);
            }
        }
    }

	protected internal override SqlNameNormalizer CreateMetadataReader() {
		return new SqlNameNormalizer(this, true, true);
	}
	/// <summary>
	/// Every row reports J, so catalog name and qualifier are the same for all metadata.
	/// </summary>
	protected internal override string GetCatalogName(RowReader r) {
		return J;
	}
	protected internal override string GetCatalogQualifier(RowReader r) {
		return J;
	}

	public override void SetCommandTimeout(DbCommand r, int z) {
		r.CommandTimeout = z;
	}

	/// <summary>
	/// Host and port are required, and a missing one throws ConnectorException labeled PostgreSQL.
	/// Database, userid and password are added only when non-empty, and userid is written as
	/// UserName. host h and port 5439 give "Host=h;Port=5439;".
	/// </summary>
	protected internal override string BuildConnectionString(KeyValueMap<string, string> r) {
		SqlStringBuilder z = new SqlStringBuilder();

		string aa = r.N("host");
		if (aa == null || aa.Length <= 0) {
			throw new ConnectorException("PostgreSQL", "You must provide a server to connect.");
		}
		z.OGI("Host=").OGI(aa).OGI(";");

		string @as = r.N("port");
		if (@as == null || @as.Length <= 0) {
			throw new ConnectorException("PostgreSQL", "To connect please provide a value for port.");
		}
		z.OGI("Port=").OGI(@as).OGI(";");
		
		string ba = r.N("database");
		if (ba != null && ba.Length > 0) {
			z.OGI("Database=").OGI(ba).OGI(";");
		}

		string bb = r.N("userid");
		if (bb != null && bb.Length > 0) {
			z.OGI("UserName=").OGI(bb).OGI(";");
		}

		string bg = r.N("password");
		if (bg != null && bg.Length > 0) {
			z.OGI("Password=").OGI(bg).OGI(";");
		}
		
		return z.ToString();
	}

	protected internal override SpParameterInfo CreateProcedureParameter(RowReader r, string z, string aa, string @as) {
		string ba = r.GetString("specific_name");
		string bb = r.GetStringOrDefault("specific_schema", aa);
		string bg = r.GetString("parameter_name");
		int bi = GetDataTypeCode(r.GetString("data_type"));
		int bo = r.GetIntOrDefault("datetime_precision", r.GetIntOrDefault("numeric_precision", r.GetIntOrDefault("character_maximum_length", 2000)));
		if (bi == 3) {
			bo = 1;
		} else {
			if (bi == 16) {
				bo /= apt;
			}
		}
		
		int bp = this.K(r.GetString("parameter_mode"));
		
		return new SpParameterInfo(r.GetInt("ordinal_position"), StringUtil.rd("[{0}].[{1}].[{2}].[@{3}]", new string[] {z, bb, ba, bg}), z, bb, ba, bg, bp, bi, bo, TypeNameResolver.K(bi, bo), r.GetIntOrDefault("numeric_scale", 0), false, false, ChangeCaptureAccess.Ks(bi), null, null);
	}

	/// <summary>
	/// For type code 3, a value that is not a bool becomes r.Equals(1), which is true only for a
	/// boxed int equal to 1; a long 1 or the string "1" gives false. Type code 9 becomes its string
	/// form, and null stays null. Everything else goes to the base class.
	/// </summary>
	public override object ConvertValue(object r, int z, int aa) {
		if (r != null && (z == 3) && !(r is bool)) {
			return r.Equals(1);
        }
        else if(z == 9) {
			return r?.ToString();
        }
		
		return base.ConvertValue(r, z, aa);
	}

	/// <summary>
	/// Values of type code 6 are read through i with aoa; all other codes use the base reader.
	/// </summary>
	protected internal override object ReadValue(IDataReader r, int z, int aa) {
		if (aa == 6) {
			return this.i(r, z, aoa);
		}
		
		return base.ReadValue(r, z, aa);
	}
	
	/// <summary>
	/// The column name serves as both the MAX expression and its alias: column u on table t gives
	/// SELECT MAX(u) AS u FROM t, with t rendered by bD.
	/// </summary>
	protected internal override string BuildMaxValueQuery(string r, string z, string aa, string @as) {
		return StringUtil.rd("SELECT MAX({0}) AS {1} FROM {2}", 
				new string[] { r, r, bD(SqlTable.CreateBuilder(z, aa, @as).Build()) }
		);
    }

	/// <summary>
	/// The base options are cast to MergeStrategyBase, so a base result of another type throws
	/// InvalidCastException.
	/// </summary>
	protected internal override IResultMapper GetDialectOptions() {
		return (MergeStrategyBase) base.GetDialectOptions();
	}

	/// <summary>
	/// Lower-case storage defaults to true and upper-case to false, so without options the metadata
	/// methods take the StringUtil.Nq branch.
	/// </summary>
	public override RebuildOptions CreateRebuildOptions() {
		RebuildOptions r = aox.Je();
		r.SetStoresLowercaseIdentifiers(StringUtil.Tx(OK("storeslowercaseidentifiers"), true));
		r.SetStoresUpperCaseIdentifiers(StringUtil.Tx(OK("storesuppercaseidentifiers"), false));
		return r;
    }

	/// <summary>
	/// Cuts r to at most z bytes without splitting a multi-byte character and sets aa[0] when bytes
	/// were dropped, so aa needs at least one slot. From a trailing byte with the high bit set, it
	/// walks back to the lead byte (bit 6 set). The lead byte gives the length: 110 → 2, 1110 → 3,
	/// 11110 → 4. "aé" is 61 C3 A9: z = 3 keeps all three bytes, while z = 2 stops at C3, and since
	/// 1+2 ≠ 2 only "a" is kept.
	/// </summary>
	public override string TruncateUtf8(string r, int z, bool[] aa) {
		byte[] @as = Encoding.UTF8.GetBytes(r);
		int ba = Math.Min(z, @as.Length);
		int bb = ba;
		aa[0] = ba < @as.Length;

		if (bb > 0 && (@as[bb - 1] & 128) != 0) {
			while ((@as[bb - 1] & 64) == 0) {
				bb--;
			}
			bb--;
			
			int bg = 2;
			if ((@as[bb] & 240) == 224) {
				bg = 3;
			}
			else if ((@as[bb] & 248) == 240) {
				bg = 4;
			}

            // The character is kept only when its full length ends exactly at the cut.
            if (bb + bg == ba) {
				bb = ba;
			}
		}
		
		return Encoding.UTF8.GetString(@as, 0, bb);
	}

	/// <summary>
	/// Builds a new list on each call. Two entries use "varchar" with different V values, and the
	/// third also sets i = 16. The two VARBYTE entries differ only in H. In each W template the
	/// placeholder count matches the names listed in J, so decimal's "{0}, {1}" goes with
	/// "precision, scale".
	/// </summary>
	protected internal override ObjectList GetDataTypeMappings() {
		ObjectList cg = new ObjectList();

		TypeMapping r = new TypeMapping();
		r.D = "varchar";
		r.V = 16;
		r.U = 65535;
		r.W = "varchar({0})";
		r.J = "length";
		r.H = "VARCHAR";
		r.A = false;
		r.Q = true;
		r.C = null;
		r.l = null;
		r.t = 1;
		cg.Add(r);

		TypeMapping z = new TypeMapping();
		z.D = "char";
		z.V = 23;
		z.U = 4096;
		z.W = "char({0})";
		z.J = "length";
		z.H = "CHAR";
		z.A = false;
		z.Q = true;
		z.C = null;
		z.l = null;
		z.t = 2;
		cg.Add(z);

		TypeMapping aa = new TypeMapping();
		aa.D = "varchar";
		aa.i = 16;
		aa.V = 23;
		aa.U = 65535;
		aa.W = "varchar({0})";
		aa.J = "length";
		aa.H = "CHAR";
		aa.A = false;
		aa.Q = true;
		aa.C = null;
		aa.l = null;
		aa.t = 1;
		cg.Add(aa);
		
		TypeMapping @as = new TypeMapping();
		@as.D = "boolean";
		@as.V = 3;
		@as.U = 5;
		@as.W = "boolean";
		@as.J = null;
		@as.H = "BIT";
		@as.A = true;
		@as.Q = true;
		@as.C = null;
		@as.l = null;
		@as.t = 2;
		cg.Add(@as);
		
		TypeMapping ba = new TypeMapping();
		ba.D = "VARBYTE";
		ba.V = 1;
		ba.U = int.MaxValue;
		ba.W = "VARBYTE({0})";
		ba.J = "length";
		ba.H = "BINARY";
		ba.A = false;
		ba.Q = true;
		ba.C = null;
		ba.l = null;
		ba.t = 2;
		cg.Add(ba);

		TypeMapping bb = new TypeMapping();
		bb.D = "VARBYTE";
		bb.V = 1;
		bb.U = int.MaxValue;
		bb.W = "VARBYTE({0})";
		bb.J = "length";
		bb.H = "VARBINARY";
		bb.A = false;
		bb.Q = true;
		bb.C = null;
		bb.l = null;
		bb.t = 2;
		cg.Add(bb);

		TypeMapping bg = new TypeMapping();
		bg.D = "bigint";
		bg.V = 12;
		bg.U = 19;
		bg.W = "bigint";
		bg.J = null;
		bg.H = "BIGINT";
		bg.A = true;
		bg.Q = true;
		bg.C = null;
		bg.l = null;
		bg.t = 2;
		cg.Add(bg);

		TypeMapping bi = new TypeMapping();
		bi.D = "integer";
		bi.V = 11;
		bi.U = 10;
		bi.W = "integer";
		bi.J = null;
		bi.H = "INTEGER";
		bi.A = true;
		bi.Q = true;
		bi.C = null;
		bi.l = null;
		bi.t = 2;
		cg.Add(bi);
		
		TypeMapping bo = new TypeMapping();
		bo.D = "smallint";
		bo.V = 10;
		bo.U = 5;
		bo.W = "smallint";
		bo.J = null;
		bo.H = "SMALLINT";
		bo.A = true;
		bo.Q = true;
		bo.C = null;
		bo.l = null;
		bo.t = 2;
		cg.Add(bo);
		
		TypeMapping bp = new TypeMapping();
		bp.D = "float";
		bp.V = 15;
		bp.U = 24;
		bp.W = "float({0})";
		bp.J = "precision";
		bp.H = "FLOAT";
		bp.A = true;
		bp.Q = true;
		bp.C = null;
		bp.l = null;
		bp.t = 2;
		cg.Add(bp);

		TypeMapping br = new TypeMapping();
		br.D = "float";
		br.V = 8;
		br.U = 53;
		br.W = "float";
		br.J = null;
		br.H = "DOUBLE";
		br.A = true;
		br.Q = true;
		br.C = null;
		br.l = null;
		br.t = 2;
		cg.Add(br);

		TypeMapping bt = new TypeMapping();
		bt.D = "decimal";
		bt.V = 7;
		bt.U = 38;
		bt.W = "decimal({0}, {1})";
		bt.J = "precision, scale";
		bt.H = "DECIMAL";
		bt.A = true;
		bt.Q = false;
		bt.C = "37";
		bt.l = "0";
		bt.t = 2;
		cg.Add(bt);
		
		TypeMapping by = new TypeMapping();
		by.D = "date";
		by.V = 5;
		by.U = 3;
		by.W = "date";
		by.J = null;
		by.H = "DATE";
		by.A = true;
		by.Q = true;
		by.C = null;
		by.l = null;
		by.t = 2;
		cg.Add(by);

		TypeMapping ca = new TypeMapping();
		ca.D = "time";
		ca.V = 17;
		ca.U = 6;
		ca.W = "time";
		ca.J = null;
		ca.H = "TIME";
		ca.A = true;
		ca.Q = true;
		ca.C = null;
		ca.l = null;
		ca.t = 2;
		cg.Add(ca);

		TypeMapping cb = new TypeMapping();
		cb.D = "timestamp";
		cb.V = 6;
		cb.U = 8;
		cb.W = "timestamp";
		cb.J = null;
		cb.H = "TIMESTAMP";
		cb.A = true;
		cb.Q = true;
		cb.C = null;
		cb.l = null;
		cb.t = 2;
		cg.Add(cb);
		
		TypeMapping ce = new TypeMapping();
		ce.D = "varchar(36)";
		ce.V = 9;
		ce.U = 36;
		ce.W = "varchar(36)";
		ce.J = null;
		ce.H = "UUID";
		ce.A = false;
		ce.Q = false;
		ce.C = null;
		ce.l = null;
		ce.t = 2;
		cg.Add(ce);

		return cg;
    }

	/// <summary>
	/// Names that StringUtil.Tw matches against int2, int4, int8, float4 and float8 get codes 10,
	/// 11, 12, 15 and 8, the same V values as the smallint, integer, bigint and float mappings.
	/// Other names go to the base class.
	/// </summary>
	protected internal override int GetDataTypeCode(string r) {
		if (StringUtil.Tw(r, "int2")) {
			return 10;
		}
        if (StringUtil.Tw(r, "int4")) {
			return 11;
		}
        if (StringUtil.Tw(r, "int8")) {
			return 12;
		}
        if (StringUtil.Tw(r, "float4")) {
			return 15;
		}
		if (StringUtil.Tw(r, "float8")) {
			return 8;
        }
		
		return base.GetDataTypeCode(r);
	}

	/// <summary>
	/// Returns false whenever StringUtil.Nm(r) is true; otherwise r is matched through
	/// StringUtil.Tw against two names.
	/// </summary>
	public static bool IsRedshiftConnection(string r) {
		return !StringUtil.Nm(r) && (StringUtil.Tw(r, "redshift") || StringUtil.Tw(r, "System.Data.CData.Redshift"));
	}
}

}
