/*
 * Adapts the shared data-access base to Redshift in two directions. For reading, it reports
 * catalogs, schemas, procedures, parameters and columns by normalizing identifier case and then
 * querying pg_catalog and information_schema views or deferring to base helpers. For writing, it
 * builds SQL text for temp tables, MERGE statements and the _cdatasync change-tracking
 * update/insert pairs, and hands each one to the inherited i call wrapped in a SQLQuery.
 * Initialize fills the state the other members read: databaseName (only when ane is set), the
 * options in ano that choose between StringUtil2.nq and nY, and bytesPerCharacter.
 * BuildTypeMappings and GetDataTypeCode use the same numeric type codes that the value-conversion
 * and parameter methods branch on.
 */
using System;
using System.Data.Common;
using System.Data;
using StatementType = EvdeFen.Sql.StatementType;

using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient {
  /// <summary>
  /// Most overrides follow one pattern: normalize the incoming names with the casing rule from ano,
  /// log the call, then pass to a base helper or a hand-written catalog query.
  /// </summary>
  internal class RedshiftMetadataConnector : DataAccessBase {
    /// <summary>
    /// Set from anr.Database in Initialize when ane is true. It is the only catalog GetCatalogs
    /// reports, and it is the value GetDefaultCatalog and GetDefaultSchema return.
    /// </summary>
    private string databaseName;
    /// <summary>
    /// Read from the bytespercharacter property in Initialize, with 1 as the default.
    /// CreateProcedureParameter divides sizes for type code 16 by it, so the value must not be
    /// zero.
    /// </summary>
    private int bytesPerCharacter = 1;
    public RedshiftMetadataConnector(IDataConnection connection) : base(connection)
    {
    }

    /// <summary>
    /// Starts from the base capabilities, stores them in the inherited field d, sets this
    /// connector's flags on that same object and returns it. The caller and d therefore share one
    /// instance.
    /// </summary>
    public override ConnectionSettings7 ConfigureCapabilities()
    {
        d = base.ConfigureCapabilities();
        d.t = true;
        d.X = new string[]{ "database", "server" };
        d.P = true;
        d.B = true;
        d.R = true;
        d.apt = true;
        d.app = true;
        return d;
    }

    public override string GetDriverName()
    {
        return "RedShiftDataAccess";
    }

    /// <summary>
    /// Always reports exactly one catalog, named by databaseName. If Initialize skipped the
    /// assignment, that name is null.
    /// </summary>
    public override CatalogInfo[] GetCatalogs()
    {
        Us();
        Y("Invoking getCatalogs()", amf);
        Y("Single Catalog:" + databaseName, amf);
        return new CatalogInfo[]{ new CatalogInfo(databaseName, null) };
    }

    /// <summary>
    /// Normalizes the catalog argument, then lists every pg_namespace row and hands the reader plus
    /// the normalized catalog to r.
    /// </summary>
    public override SchemaInfo[] GetSchemas(string catalog)
    {
        Us();
        if (ano.GetStoresUpperCaseIdentifiers())
        {
            catalog = StringUtil2.nq(catalog);
        }
        else
        {
            catalog = StringUtil2.nY(catalog);
        }

        Y(StringUtil2.ut("Invoking getSchemas({0})", new[]{catalog}), amf);
        // databaseName is spliced into the SQL as a string literal, so single quotes are doubled
        // first and null becomes an empty literal. For example, a database named o'x yields 'o''x'
        // as TABLE_CATALOG.
        return r(H("select '" + (databaseName ?? "").Replace("'", "''") + "' as TABLE_CATALOG, nspname as TABLE_SCHEMA from pg_namespace", null), catalog);
    }

    /// <summary>
    /// Only normalizes catalog and schema casing before delegating. Unlike its neighbours, it
    /// neither calls Us nor logs.
    /// </summary>
    protected internal override TableInfo[] GetTables(string catalog, string schema, bool includeViews)
    {
        if (ano.GetStoresUpperCaseIdentifiers())
        {
            catalog = StringUtil2.nq(catalog);
            schema = StringUtil2.nq(schema);
        }
        else
        {
            catalog = StringUtil2.nY(catalog);
            schema = StringUtil2.nY(schema);
        }

        return base.GetTables(catalog, schema, includeViews);
    }

    /// <summary>
    /// Only schema reaches the SQL filter. Catalog, schema and procedure all go to f along with the
    /// reader, so any procedure-name filtering happens there.
    /// </summary>
    public override SpInfo[] GetProcedures(string catalog, string schema, string procedure)
    {
        Us();
        if (ano.GetStoresUpperCaseIdentifiers())
        {
            catalog = StringUtil2.nq(catalog);
            schema = StringUtil2.nq(schema);
        }
        else
        {
            catalog = StringUtil2.nY(catalog);
            schema = StringUtil2.nY(schema);
        }

        Y(StringUtil2.ut("Invoking getProcedures({0}, {1})", new[]{catalog, schema}), amf);
        // Every function in pg_proc is listed as a 'Function' row with a NULL catalog. The LEFT
        // JOINs attach a pg_description comment as REMARKS when one exists, without dropping
        // functions that have none.
        string query = "SELECT NULL AS specific_catalog, n.nspname AS specific_schema, p.proname AS specific_name, d.description AS REMARKS, 'Function' AS routine_type " + 
        " FROM pg_catalog.pg_namespace n, pg_catalog.pg_proc p " + 
        " LEFT JOIN pg_catalog.pg_description d ON (p.oid=d.objoid) " + 
        " LEFT JOIN pg_catalog.pg_class c ON (d.classoid=c.oid AND c.relname='pg_proc') " + 
        " LEFT JOIN pg_catalog.pg_namespace pn ON (c.relnamespace=pn.oid AND pn.nspname='pg_catalog') " + 
        " WHERE p.pronamespace=n.oid ";
        QueryParameterCollection parameters = new QueryParameterCollection();
        // The schema is bound as a parameter and compared with LIKE, so % and _ inside it act as
        // wildcards. An empty or null schema adds no filter.
        if (!string.IsNullOrEmpty(schema))
        {
            query = query + " AND n.nspname LIKE @schema ";
            parameters.Add(new QueryParameter("schema", (object)schema));
        }

        // Sorting by schema and then name gives f rows in a stable order.
        query += " ORDER BY specific_schema, specific_name ";
        DataReaderWrapper reader = H(query, parameters);
        return f(reader, catalog, schema, procedure);
    }

    /// <summary>
    /// Normalizes all three names, then builds one information_schema query. It joins PARAMETERS to
    /// routines so that each row carries the routine_name used for the procedure filter and for
    /// specific_name.
    /// </summary>
    public override SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
    {
        Us();
        if (ano.GetStoresUpperCaseIdentifiers())
        {
            catalog = StringUtil2.nq(catalog);
            schema = StringUtil2.nq(schema);
            procedure = StringUtil2.nq(procedure);
        }
        else
        {
            catalog = StringUtil2.nY(catalog);
            schema = StringUtil2.nY(schema);
            procedure = StringUtil2.nY(procedure);
        }

        Y(StringUtil2.ut("Invoking getProcedureParameters({0}, {1}, {2})", new[]{catalog, schema, procedure}), amf);
        string query = "select information_schema.PARAMETERS.ordinal_position as ordinal_position, information_schema.PARAMETERS.specific_catalog as specific_catalog, information_schema.PARAMETERS.specific_schema as specific_schema, information_schema.PARAMETERS.parameter_mode as parameter_mode, information_schema.PARAMETERS.parameter_name as parameter_name, information_schema.PARAMETERS.data_type as data_type, information_schema.PARAMETERS.numeric_scale as numeric_scale, information_schema.routines.routine_name as specific_name from information_schema.PARAMETERS LEFT OUTER JOIN information_schema.routines ON information_schema.PARAMETERS.specific_name = information_schema.routines.specific_name Where information_schema.PARAMETERS.specific_catalog = @catalog";
        QueryParameterCollection parameters = new QueryParameterCollection();
        // The catalog filter is bound to databaseName, not to the catalog argument. The argument
        // only travels on to S.
        parameters.Add(new QueryParameter("catalog", (object)databaseName));
        // Schema and procedure filters are added only when StringUtil2.Tk rejects the value. Both
        // use LIKE, so wildcard characters in them match patterns.
        if (!StringUtil2.Tk(schema))
        {
            query += " AND information_schema.PARAMETERS.specific_schema LIKE @schema ";
            parameters.Add(new QueryParameter("schema", (object)schema));
        }

        if (!StringUtil2.Tk(procedure))
        {
            query += " AND information_schema.routines.routine_name LIKE @procedure ";
            parameters.Add(new QueryParameter("procedure", (object)procedure));
        }

        DataReaderWrapper reader = H(query, parameters);
        return S(reader, catalog, schema, procedure);
    }

    /// <summary>
    /// Functions are not enumerated. Both function lookups return empty arrays regardless of their
    /// arguments.
    /// </summary>
    public override SpInfo[] GetFunctions(string catalog, string schema, string function)
    {
        return new SpInfo[0];
    }

    public override SpParameterInfo[] GetFunctionParameters(string catalog, string schema, string function)
    {
        return new SpParameterInfo[0];
    }

    /// <summary>
    /// The column argument is neither normalized nor passed on. x receives only catalog, schema and
    /// table, and this log call goes to T rather than amf.
    /// </summary>
    public override ColumnInfo[] GetColumns(string catalog, string schema, string table, string column)
    {
        Us();
        if (ano.GetStoresUpperCaseIdentifiers())
        {
            catalog = StringUtil2.nq(catalog);
            schema = StringUtil2.nq(schema);
            table = StringUtil2.nq(table);
        }
        else
        {
            catalog = StringUtil2.nY(catalog);
            schema = StringUtil2.nY(schema);
            table = StringUtil2.nY(table);
        }

        Y(StringUtil2.ut("Invoking getColumns({0}, {1}, {2})", new[]{catalog, schema, table}), T);
        return x(catalog, schema, table);
    }

    /// <summary>
    /// Same casing step as the other lookups, but with no Us call and no log before delegating to
    /// the base.
    /// </summary>
    public override IndexInfo[] GetIndexes(string catalog, string schema, string table)
    {
        if (ano.GetStoresUpperCaseIdentifiers())
        {
            catalog = StringUtil2.nq(catalog);
            schema = StringUtil2.nq(schema);
            table = StringUtil2.nq(table);
        }
        else
        {
            catalog = StringUtil2.nY(catalog);
            schema = StringUtil2.nY(schema);
            table = StringUtil2.nY(table);
        }

        return base.GetIndexes(catalog, schema, table);
    }

    /// <summary>
    /// Normalizes the names, logs, and lets P build the primary-key list.
    /// </summary>
    public override PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table)
    {
        Us();
        if (ano.GetStoresUpperCaseIdentifiers())
        {
            catalog = StringUtil2.nq(catalog);
            schema = StringUtil2.nq(schema);
            table = StringUtil2.nq(table);
        }
        else
        {
            catalog = StringUtil2.nY(catalog);
            schema = StringUtil2.nY(schema);
            table = StringUtil2.nY(table);
        }

        Y(StringUtil2.ut("Invoking getPrimaryKeys({0}, {1}, {2})", new[]{catalog, schema, table}), amf);
        return P(catalog, schema, table);
    }

    /// <summary>
    /// foreignKeyType is appended to the log text as a string and passed unchanged to o.
    /// </summary>
    public override ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int foreignKeyType)
    {
        Us();
        if (ano.GetStoresUpperCaseIdentifiers())
        {
            catalog = StringUtil2.nq(catalog);
            schema = StringUtil2.nq(schema);
            table = StringUtil2.nq(table);
        }
        else
        {
            catalog = StringUtil2.nY(catalog);
            schema = StringUtil2.nY(schema);
            table = StringUtil2.nY(table);
        }

        Y(StringUtil2.ut("Invoking getForeignKeys({0}, {1}, {2}, {3})", new[]{catalog, schema, table, foreignKeyType + ""}), amf);
        return o(catalog, schema, table, foreignKeyType);
    }

    /// <summary>
    /// When dropQualifiers is set, the base result is rebuilt with null catalog and schema, keeping
    /// only the name and any alias. Otherwise the base result is returned as is.
    /// </summary>
    public override SqlTable ResetTableAlias(SqlTable table, bool dropQualifiers)
    {
        SqlTable result = base.ResetTableAlias(table, dropQualifiers);
        if (dropQualifiers)
        {
            if (result.HasAlias())
            {
                return SqlTable.CreateBuilder(null, null, result.GetName()).SetAlias(result.GetAlias()).Build();
            }

            return SqlTable.CreateBuilder(null, null, result.GetName()).SetAlias(null).Build();
        }

        return result;
    }

    public override string GetProductName()
    {
        return "Redshift";
    }

    /// <summary>
    /// Ignores type, version and properties and always names the same provider.
    /// </summary>
    protected internal override ConnectionTarget GetProviderType(string type, string version, VariableDictionary<string, string> properties)
    {
        return ConnectionTarget.B("System.Data.CData.Redshift");
    }

    /// <summary>
    /// Only insert statements take the Redshift path. Other statements are rendered by the base.
    /// </summary>
    public override string RenderStatement(SqlStatement statement)
    {
        if (statement is SqlInsertStatement)
        {
            SqlParser parser = new SqlParser(statement);
            // amr, when present, gets a chance to modify the parser built from the statement.
            if (amr != null)
            {
                amr.Modify(parser);
            }

            // The builder uses RedshiftDialect together with the rebuild options in ano, so
            // Initialize must have set ano before this runs.
            SqlBuilder builder = SqlBuilder.CreateBuilder(new RedshiftDialect());
            builder.SetBuildOptions(ano);
            return builder.Build(statement);
        }

        return base.RenderStatement(statement);
    }

    /// <summary>
    /// Calls the base first, then sets the fields the other overrides read. Later calls to
    /// GetStoresUpperCaseIdentifiers on ano depend on this method having run.
    /// </summary>
    protected internal override void Initialize(bool isConnecting)
    {
        base.Initialize(isConnecting);
        // databaseName is read and checked only when ane is true. An empty name stops
        // initialization with the exception from hL.
        if (ane)
        {
            databaseName = anr.Database;
            if (StringUtil2.Tk(databaseName))
            {
                throw this.hL("The database name is empty.");
            }
        }

        ano = CreateRebuildOptions();
        // A missing or unparsable property falls back to the 1 passed to StringUtil2.kW.
        bytesPerCharacter = StringUtil2.kW(this.hh("bytespercharacter"), 1);
    }

    /// <summary>
    /// Creates a table from the query with CREATE ... TABLE name AS (query), inserting the keyword
    /// from Js(true) only when isTemporary is set. The name is used as GetName returns it, with no
    /// qualifiers.
    /// </summary>
    public override void CreateTempCopy(SqlTable table, string query, string options, bool isTemporary)
    {
        string tableName = table.GetName();
        string tempKeyword = isTemporary ? Js(true) : "";
        string sql = "CREATE " + tempKeyword + " TABLE " + tableName + " AS (" + query + ")";
        try
        {
            i(new SQLQuery(new SqlParser(sql, null, StatementType.UNKNOWN), 1), null, 0);
        }
        catch (Exception ex)
        {
            // Any failure is rethrown as MIRORELException with the table name and the original
            // exception attached.
            throw new MelmeTro.MIRORELException("[CDC Destination]", "Failed to create the temp table, table: '" + tableName + "', error: " + StringUtil2.wZ(ex), ex);
        }
    }

    /// <summary>
    /// Works on effective, the value returned by options.k(), and passes that value to the base, so
    /// the options argument itself is not modified here.
    /// </summary>
    public override ColumnChangeResult ApplyColumnAlterationRules(IResultSet resultSet, SqlTable table, CastContext options)
    {
        CastContext effective = options.k();
        // When effective.Y(1) holds, bits 32 and 16 of effective.w are cleared and each clear is
        // logged. For example, w = 48 becomes 0 with two log lines, and w = 16 becomes 0 with only
        // the size message.
        if (effective.Y(1))
        {
            if (effective.x(32))
            {
                effective.w &= ~32;
                a(DataAccessBase.T, LogCategory.SqlCache.WithLabel(UA()), "The column data type alteration is disabled.");
            }

            if (effective.x(16))
            {
                effective.w &= ~16;
                a(DataAccessBase.T, LogCategory.SqlCache.WithLabel(UA()), "The column size alteration is disabled.");
            }
        }

        return base.ApplyColumnAlterationRules(resultSet, table, effective);
    }

    /// <summary>
    /// Builds and runs a single MERGE INTO target USING source AS S statement. Only target columns
    /// that also exist in the source take part.
    /// </summary>
    public override void MergeTableData(SqlTable source, SqlTable target, CastContext options)
    {
        string targetName = this.hy(target.GetName());
        SqlTable targetTable = SqlTable.CreateBuilder(this.hy(target.GetCatalog()), this.hy(target.GetSchema()), targetName).Build();
        string sourceFullName = JO(source);
        string targetFullName = JO(targetTable);
        // The ON clause refers to the target by its quoted bare name (targetAlias), while MERGE
        // INTO uses the full name from JO.
        string targetAlias = targetTable.GetName();
        string sourceAlias = "S";
        if (ano.GetStoresUpperCaseIdentifiers())
        {
            targetAlias = ano.QuoteIdentifier(StringUtil2.nq(targetAlias));
        }
        else
        {
            targetAlias = ano.QuoteIdentifier(StringUtil2.nY(targetAlias));
        }

        TextBuilder2 onClause = new TextBuilder2();
        TextBuilder2 updateClause = new TextBuilder2();
        TextBuilder2 insertColumns = new TextBuilder2();
        TextBuilder2 insertValues = new TextBuilder2();
        // GetColumns normalizes the names itself, so the source and target column lists come back
        // through the same casing rules.
        ColumnInfo[] sourceColumns = GetColumns(source.GetCatalog(), source.GetSchema(), source.GetName(), null);
        ColumnInfo[] targetColumns = GetColumns(targetTable.GetCatalog(), targetTable.GetSchema(), targetTable.GetName(), null);
        foreach (ColumnInfo column in targetColumns)
        {
            // ColumnMatcher.M returns -1 when the target column has no counterpart in the source.
            // Such columns are left out of every clause.
            if (ColumnMatcher.M(sourceColumns, column.GetColumnName(), true) != -1)
            {
                string quotedName = ano.QuoteIdentifierWithDot(ano.GetStoresUpperCaseIdentifiers() ? StringUtil2.nq(column.GetColumnName()) : StringUtil2.nY(column.GetColumnName()));
                if (insertColumns.t() > 0)
                {
                    insertColumns.nwd(",");
                }

                if (insertValues.t() > 0)
                {
                    insertValues.nwd(",");
                }

                insertColumns.nwd(quotedName);
                insertValues.nwd(sourceAlias).nwd(".").nwd(quotedName);
                // Columns for which ColumnMatcher.H returns true go into the ON clause, joined
                // with AND; the rest go into UPDATE SET. For example, with id selected by H and
                // name not, this yields ON "t"."id"=S."id" and UPDATE SET "name"=S."name".
                if (ColumnMatcher.H(column, options))
                {
                    if (onClause.t() > 0)
                    {
                        onClause.nwd(" AND ");
                    }

                    onClause.nwd(targetAlias).nwd(".").nwd(quotedName);
                    onClause.nwd("=");
                    onClause.nwd(sourceAlias).nwd(".").nwd(quotedName);
                }
                else
                {
                    if (updateClause.t() > 0)
                    {
                        updateClause.nwd(", ");
                    }

                    updateClause.nwd(quotedName).nwd("=").nwd(sourceAlias).nwd(".").nwd(quotedName);
                }
            }
        }

        // The WHEN MATCHED branch is emitted only when at least one column landed in the update
        // list. Every matched column appears in the INSERT lists whichever way H sorted it.
        string sql = "MERGE INTO " + targetFullName + " USING " + sourceFullName + " AS " + sourceAlias + " ON " + onClause + (updateClause.t() > 0 ? " WHEN MATCHED THEN UPDATE SET " + updateClause : "") + " WHEN NOT MATCHED THEN INSERT (" + insertColumns + ") VALUES (" + insertValues + ");";
        i(new SQLQuery(new SqlParser(sql, null, StatementType.UNKNOWN), 1), null, 0);
    }

    /// <summary>
    /// Both table references are rebuilt through hy before use. options.y and options.U together
    /// pick BuildSyncMerge; otherwise the update path runs, inserting rows unless options.Y(4)
    /// holds.
    /// </summary>
    public override void ApplySyncChanges(SqlTable source, SqlTable target, CastContext options)
    {
        string targetName = this.hy(target.GetName());
        SqlTable targetTable = SqlTable.CreateBuilder(this.hy(target.GetCatalog()), this.hy(target.GetSchema()), targetName).Build();
        string sourceName = this.hy(source.GetName());
        SqlTable sourceTable = SqlTable.CreateBuilder(this.hy(source.GetCatalog()), this.hy(source.GetSchema()), sourceName).Build();
        string[] keyColumns = options.api;
        string targetFullName = JO(Id(targetTable, L));
        string sourceFullName = JO(Id(sourceTable, L));
        string sql = "";
        if (options.y && options.U)
        {
            sql = BuildSyncMerge(targetTable, sourceTable, keyColumns);
        }
        else
        {
            // BuildSyncUpdate takes already-rendered full names, whereas BuildSyncMerge takes
            // SqlTable values and resolves its own columns.
            sql = BuildSyncUpdate(targetFullName, sourceFullName, keyColumns, !options.Y(4));
        }

        i(new SQLQuery(new SqlParser(sql, null, StatementType.UNKNOWN), 1), null, 0);
    }

    /// <summary>
    /// Produces one string holding two statements separated by ';'. The first closes currently
    /// active target rows that match a source row on every key column. The second, when insertRows
    /// is set, copies all source rows into the target.
    /// </summary>
    protected internal string BuildSyncUpdate(string targetTable, string sourceTable, string[] keyColumns, bool insertRows)
    {
        TextBuilder2 builder = new TextBuilder2();
        // Closed rows get _cdatasync_active = 0 and take the source row's _cdatasync_start as
        // their _cdatasync_end.
        builder.nwd("UPDATE ").nwd(targetTable).nwd(" SET _cdatasync_active = 0, _cdatasync_end = ").nwd(sourceTable).nwd("._cdatasync_start FROM ").nwd(sourceTable).nwd(" WHERE ");
        for (int index = 0; index < keyColumns.Length; index++)
        {
            if (index != 0)
            {
                builder.nwd(" AND ");
            }

            builder.nwd(targetTable).nwd(".").nwd(keyColumns[index]).nwd(" = ").nwd(sourceTable).nwd(".").nwd(keyColumns[index]);
        }

        // Only rows still active are closed. For keys [id], the output is UPDATE t SET ... FROM s
        // WHERE t.id = s.id AND t._cdatasync_active = 1; followed by the INSERT.
        builder.nwd(" AND ").nwd(targetTable).nwd("._cdatasync_active = 1;");
        if (insertRows)
        {
            builder.nwd("INSERT INTO ").nwd(targetTable).nwd(" SELECT * FROM ").nwd(sourceTable);
        }

        return builder.ToString();
    }

    /// <summary>
    /// Closes matching active rows just as BuildSyncUpdate does, quoting every name through hQ. It
    /// then inserts source rows under an explicit column list taken from the target's current
    /// columns.
    /// </summary>
    protected internal string BuildSyncMerge(SqlTable target, SqlTable source, string[] keyColumns)
    {
        // The column list comes from the target table, so the source needs columns with the same
        // names for the INSERT ... SELECT to line up.
        ColumnInfo[] columns = GetColumns(target.GetCatalog(), target.GetSchema(), target.GetName(), null);
        string targetName = JO(Id(target, L));
        string sourceName = JO(Id(source, L));
        TextBuilder2 builder = new TextBuilder2();
        builder.nwd("UPDATE ").nwd(targetName).nwd(" SET ").nwd(hQ("_cdatasync_active")).nwd(" = 0, ").nwd(hQ("_cdatasync_end")).nwd(" = ").nwd(sourceName).nwd(".").nwd(hQ("_cdatasync_start")).nwd(" FROM ").nwd(sourceName).nwd(" WHERE ");
        int index;
        for (index = 0; index < keyColumns.Length; index++)
        {
            if (index != 0)
            {
                builder.nwd(" AND ");
            }

            builder.nwd(targetName).nwd(".").nwd(this.hQ(keyColumns[index])).nwd(" = ").nwd(sourceName).nwd(".").nwd(this.hQ(keyColumns[index]));
        }

        builder.nwd(" AND ").nwd(targetName).nwd(".").nwd(hQ("_cdatasync_active")).nwd(" = 1;");
        // For columns [a, b], this loop writes ("a", "b"), closing the parenthesis after the last
        // name.
        builder.nwd("INSERT INTO ").nwd(targetName).nwd(" (");
        for (index = 0; index < columns.Length; index++)
        {
            builder.nwd(hQ(columns[index].GetColumnName()));
            if (index != columns.Length - 1)
            {
                builder.nwd(", ");
            }
            else
            {
                builder.nwd(")");
            }
        }

        // The SELECT list qualifies each target column with alias A, which stands for the source
        // table.
        builder.nwd(" SELECT ");
        for (index = 0; index < columns.Length; index++)
        {
            builder.nwd("\"A\".");
            builder.nwd(hQ(columns[index].GetColumnName()));
            if (index != columns.Length - 1)
            {
                builder.nwd(", ");
            }
        }

        builder.nwd(" FROM ").nwd(sourceName).nwd(" AS \"A\" ");
        // Subquery B groups the source by the key columns and keeps max(_cdatasync_start) per key
        // as T.
        builder.nwd("INNER JOIN (SELECT ");
        for (index = 0; index < keyColumns.Length; index++)
        {
            if (index != 0)
            {
                builder.nwd(", ");
            }

            builder.nwd(hQ(keyColumns[index]));
        }

        builder.nwd(", max(").nwd(hQ("_cdatasync_start")).nwd(") AS \"T\" FROM ").nwd(sourceName).nwd(" GROUP BY ");
        for (index = 0; index < keyColumns.Length; index++)
        {
            if (index != 0)
            {
                builder.nwd(", ");
            }

            builder.nwd(hQ(keyColumns[index]));
        }

        builder.nwd(") AS \"B\" ");
        builder.nwd("ON ");
        for (index = 0; index < keyColumns.Length; index++)
        {
            if (index != 0)
            {
                builder.nwd(" AND ");
            }

            builder.nwd("\"A\".").nwd(hQ(keyColumns[index])).nwd("").nwd(hQ(keyColumns[index]));
        }

        // Only source rows whose _cdatasync_start equals the per-key maximum T and whose
        // _cdatasync_active is 1 are inserted.
        builder.nwd(" WHERE \"A\".").nwd(hQ("_cdatasync_start")).nwd(" = \"B\".\"T\" AND \"A\".").nwd(hQ("_cdatasync_active")).nwd(" = 1;");
        return builder.ToString();
    }

    /// <summary>
    /// Creates an empty local temp table shaped like source and returns a SqlTable that carries
    /// only the temp table's name.
    /// </summary>
    public override SqlTable CreateLocalTempTable(SqlTable source, SqlTable temp, bool dropExisting, CastContext options)
    {
        SqlTable tempTable = SqlTable.CreateBuilder(this.hy(temp.GetName())).Build();
        string tempName = JO(tempTable);
        string sourceName = JO(source);
        // A failed DROP is only logged, so creation is still attempted and reports its own error
        // if the old table remains.
        if (dropExisting)
        {
            string dropSql = StringUtil2.ut("DROP TABLE IF EXISTS {0};\n", new[]{tempName});
            try
            {
                i(new SQLQuery(new SqlParser(dropSql, null, StatementType.UNKNOWN), 1), null, 0);
            }
            catch (Exception ex)
            {
                N(DataAccessBase.T, "Unable to drop the temp table[{0}], error: {1}", new object[]{tempName, StringUtil2.wZ(ex)});
            }
        }

        try
        {
            // WHERE 1=0 copies the source's column layout without copying any rows.
            string createSql = "CREATE LOCAL TEMP TABLE {0} AS SELECT * FROM {1} WHERE 1=0";
            i(new SQLQuery(new SqlParser(StringUtil2.ut(createSql, new[]{tempName, sourceName}), null, StatementType.UNKNOWN), 1), null, 0);
            return tempTable;
        }
        catch (Exception ex)
        {
            throw ErrorFactory2.a(this.GetProductName(), "Failed to create the temp table \'{0}\'. Error message: [{1}].", new object[]{tempTable == null ? "" : tempTable.GetFullName(), StringUtil2.wZ(ex)});
        }
    }

    /// <summary>
    /// Runs two queries on the raw connection. sys_options names the connection properties that
    /// hold the catalog and schema, with defaults catalog and schema. sys_connection_properties
    /// then supplies their values.
    /// </summary>
    protected internal override string[] GetDefaultCatalogAndSchema()
    {
        DbConnection connection = this.j();
        string catalogProperty = "catalog";
        string schemaProperty = "schema";
        string query = "select * from sys_options";
        DbCommand command = null;
        DbDataReader reader = null;
        try
        {
            command = connection.CreateCommand();
            command.CommandText = query;
            reader = command.ExecuteReader();
            // Each matching Name row overwrites the property name. The second argument to
            // StringUtil2.kq keeps the default when kq falls back to it.
            while (reader.Read())
            {
                if (StringUtil2.kC(reader["Name"].ToString(), "CatalogProperty"))
                {
                    catalogProperty = StringUtil2.kq(reader["Value"].ToString(), catalogProperty);
                }

                if (StringUtil2.kC(reader["Name"].ToString(), "SchemaProperty"))
                {
                    schemaProperty = StringUtil2.kq(reader["Value"].ToString(), schemaProperty);
                }
            }
        }
        catch (Exception ex)
        {
            Y("Failed to get the sys_options info, error message: " + StringUtil2.wZ(ex), 3);
            throw;
        }
        finally
        {
            try
            {
                if (reader != null)
                {
                    reader.Close();
                }

                if (command != null)
                {
                    command.Dispose();
                }
            }
            catch (Exception closeEx)
            {
                Y("Failed to close the result set after getting the sys_options info, error message: " + StringUtil2.wZ(closeEx), 3);
            }
        }

        // command and reader are reused. The first finally block has already closed the first pair
        // before they are reassigned here.
        query = "select * from sys_connection_properties";
        try
        {
            command = connection.CreateCommand();
            command.CommandText = query;
            reader = command.ExecuteReader();
            // If no row matches, both entries of the returned array stay null.
            string catalog = null;
            string schema = null;
            while (reader.Read())
            {
                if (StringUtil2.kC(reader["Name"].ToString(), catalogProperty))
                {
                    catalog = StringUtil2.kq(reader["Value"].ToString(), null);
                }
                else if (StringUtil2.kC(reader["Name"].ToString(), schemaProperty))
                {
                    // The schema value goes through kq with public as its fallback, while the
                    // catalog value gets null.
                    schema = StringUtil2.kq(reader["Value"].ToString(), "public");
                }
            }

            return new[]{catalog, schema};
        }
        catch (Exception ex)
        {
            Y("Failed to get the sys_connection_properties info, error message: " + StringUtil2.wZ(ex), 3);
            throw;
        }
        finally
        {
            try
            {
                if (reader != null)
                {
                    reader.Close();
                }

                if (command != null)
                {
                    command.Dispose();
                }
            }
            catch (Exception closeEx)
            {
                Y("Failed to close the result set after getting the sys_connection_properties info, error message: " + StringUtil2.wZ(closeEx), 3);
            }
        }
    }

    protected internal override ConnectionOptions2 CreateSqlOptions()
    {
        return new ConnectionOptions2(this, true, true);
    }

    /// <summary>
    /// Both defaults ignore the reader and return databaseName.
    /// </summary>
    protected internal override string GetDefaultCatalog(DataReaderWrapper reader)
    {
        return databaseName;
    }

    protected internal override string GetDefaultSchema(DataReaderWrapper reader)
    {
        return databaseName;
    }

    public override void SetCommandTimeout(DbCommand command, int timeout)
    {
        command.CommandTimeout = timeout;
    }

    /// <summary>
    /// Builds a semicolon-separated connection string. Host and port are required and throw when
    /// missing or empty; database, user and password are added only when non-empty. For example,
    /// host h, port 1234 and database dev give Host=h;Port=1234;Database=dev;.
    /// </summary>
    protected internal override string BuildConnectionString(VariableDictionary<string, string> properties)
    {
        TextBuilder2 builder = new TextBuilder2();
        string host = properties.N("host");
        if (host == null || host.Length <= 0)
        {
            throw new MelmeTro.MIRORELException("PostgreSQL", "You must provide a server to connect.");
        }

        builder.nwd("Host=").nwd(host).nwd(";");
        string port = properties.N("port");
        if (port == null || port.Length <= 0)
        {
            throw new MelmeTro.MIRORELException("PostgreSQL", "To connect please provide a value for port.");
        }

        builder.nwd("Port=").nwd(port).nwd(";");
        string database = properties.N("database");
        if (database != null && database.Length > 0)
        {
            builder.nwd("Database=").nwd(database).nwd(";");
        }

        string user = properties.N("userid");
        if (user != null && user.Length > 0)
        {
            // The user name and password pass through DbConnectionStringBuilder so that values
            // containing ';', '=' or quotes are escaped before being appended.
            builder.nwd(new DbConnectionStringBuilder { { "UserName", user } }.ConnectionString).nwd(";");
        }

        string password = properties.N("password");
        if (password != null && password.Length > 0)
        {
            builder.nwd(new DbConnectionStringBuilder { { "Password", password } }.ConnectionString).nwd(";");
        }

        return builder.ToString();
    }

    protected internal override SpParameterInfo CreateProcedureParameter(DataReaderWrapper reader, string catalog, string schema, string procedure)
    {
        string procedureName = reader.q("specific_name");
        string schemaName = reader.c("specific_schema", schema);
        string parameterName = reader.q("parameter_name");
        int dataType = GetDataTypeCode(reader.q("data_type"));
        // Nested D calls: each inner call's result is the second argument of the outer one, ending
        // at 2000 when none of the three columns supplies a value.
        int size = reader.D("datetime_precision", reader.D("numeric_precision", reader.D("character_maximum_length", 2000)));
        // Type code 3, the boolean code in BuildTypeMappings, always gets size 1. Code 16 is
        // divided by bytesPerCharacter, so 2000 with 4 bytes per character becomes 500.
        if (dataType == 3)
        {
            size = 1;
        }
        else if (dataType == 16)
        {
            size /= bytesPerCharacter;
        }

        int direction = D(reader.q("parameter_mode"));
        return new SpParameterInfo(reader.W("ordinal_position"), StringUtil2.ut("[{0}].[{1}].[{2}].[@{3}]", new[]{catalog, schemaName, procedureName, parameterName}), catalog, schemaName, procedureName, parameterName, direction, dataType, size, SchemaBuilder.GetAdjustedScale(dataType, size), reader.W("numeric_scale", 0), false, false, hj(dataType), null, null);
    }

    /// <summary>
    /// For code 3, a non-bool value becomes true only when value.Equals(1) holds. Code 9, which the
    /// UUID entry uses, is returned as its string form.
    /// </summary>
    public override object ConvertReaderValue(object value, int dataType, int providerType)
    {
        if (value != null && dataType == 3 && !(value is bool))
        {
            return value.Equals(1);
        }

        if (dataType == 9)
        {
            return value.ToString();
        }

        return base.ConvertReaderValue(value, dataType, providerType);
    }

    /// <summary>
    /// Code 6, the timestamp code in BuildTypeMappings, is read through a with amp. Every other
    /// code goes to the base.
    /// </summary>
    protected internal override object ReadCustomValue(IDataReader reader, int ordinal, int dataType)
    {
        if (dataType == 6)
        {
            return a(reader, ordinal, amp);
        }

        return base.ReadCustomValue(reader, ordinal, dataType);
    }

    /// <summary>
    /// The column text serves as both the aggregate argument and its alias, without quoting. For
    /// example, updated gives SELECT MAX(updated) AS updated FROM the JO-rendered table.
    /// </summary>
    protected internal override string BuildMaxQuery(string column, string catalog, string schema, string table)
    {
        return StringUtil2.ut("SELECT MAX({0}) AS {1} FROM {2}", new[]{column, column, JO(SqlTable.CreateBuilder(catalog, schema, table).Build())});
    }

    protected internal override SqlDialect GetDialect()
    {
        return (TableReplicator)base.GetDialect();
    }

    /// <summary>
    /// Starts from anp.TK() and reads two flags from properties. The defaults are lower-case
    /// storage on and upper-case storage off, so the metadata methods take the nY branch unless
    /// storesuppercaseidentifiers is set.
    /// </summary>
    public override RebuildOptions CreateRebuildOptions()
    {
        RebuildOptions options = anp.TK();
        options.SetStoresLowercaseIdentifiers(StringUtil2.kd(this.hh("storeslowercaseidentifiers"), true));
        options.SetStoresUpperCaseIdentifiers(StringUtil2.kd(this.hh("storesuppercaseidentifiers"), false));
        return options;
    }

    /// <summary>
    /// Returns the longest prefix of value whose UTF-8 encoding fits in maxBytes without splitting
    /// a character, and sets truncated[0] when any bytes were cut. truncated needs at least one
    /// element.
    /// </summary>
    public override string TruncateUtf8(string value, int maxBytes, bool[] truncated)
    {
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(value);
        int limit = Math.Min(maxBytes, bytes.Length);
        int end = limit;
        truncated[0] = limit < bytes.Length;
        // A last kept byte with its high bit clear is plain ASCII and needs no adjustment. A byte
        // with the high bit set belongs to a multi-byte character.
        if (end > 0 && (bytes[end - 1] & 128) != 0)
        {
            // Steps back over bytes whose bit 64 is clear, which are UTF-8 continuation bytes,
            // until end - 1 is the lead byte. The end-- that follows makes end the lead byte's
            // index.
            while ((bytes[end - 1] & 64) == 0)
            {
                end--;
            }

            end--;
            // The lead byte decides the character's length: 1110xxxx means 3 bytes, 11110xxx means
            // 4, and anything else is treated as 2.
            int charLength = 2;
            if ((bytes[end] & 240) == 224)
            {
                charLength = 3;
            }
            else if ((bytes[end] & 248) == 240)
            {
                charLength = 4;
            }

            // If the character ends exactly at limit, it is complete and kept; otherwise it is
            // cut. For "aé" (61 C3 A9), maxBytes 3 keeps all three bytes, while maxBytes 2 finds
            // lead C3 at index 1 with 1+2≠2 and returns "a".
            if (end + charLength == limit)
            {
                end = limit;
            }
        }

        return System.Text.Encoding.UTF8.GetString(bytes, 0, end);
    }

    /// <summary>
    /// Builds the list of type entries. Each entry sets a Redshift type name and template, a
    /// numeric code that GetDataTypeCode and the value converters also use, and a set of fixed
    /// flags.
    /// </summary>
    protected internal override ItemList2 BuildTypeMappings()
    {
        ItemList2 mappings = new ItemList2();
        TypeMapping varcharType = new TypeMapping();
        varcharType.a = "varchar";
        varcharType.A = 16;
        varcharType.V = 65535;
        varcharType.w = "varchar({0})";
        varcharType.T = "length";
        varcharType.o = "VARCHAR";
        varcharType.apm = false;
        varcharType.G = true;
        varcharType.apn = null;
        varcharType.u = null;
        varcharType.I = 1;
        mappings.Add(varcharType);
        TypeMapping charType = new TypeMapping();
        charType.a = "char";
        charType.A = 23;
        charType.V = 4096;
        charType.w = "char({0})";
        charType.T = "length";
        charType.o = "CHAR";
        charType.apm = false;
        charType.G = true;
        charType.apn = null;
        charType.u = null;
        charType.I = 2;
        mappings.Add(charType);
        // A second varchar entry carries code 23, the same code as the char entry, with n set to
        // 16 and a 65535 limit.
        TypeMapping varcharCharType = new TypeMapping();
        varcharCharType.a = "varchar";
        varcharCharType.n = 16;
        varcharCharType.A = 23;
        varcharCharType.V = 65535;
        varcharCharType.w = "varchar({0})";
        varcharCharType.T = "length";
        varcharCharType.o = "CHAR";
        varcharCharType.apm = false;
        varcharCharType.G = true;
        varcharCharType.apn = null;
        varcharCharType.u = null;
        varcharCharType.I = 1;
        mappings.Add(varcharCharType);
        TypeMapping booleanType = new TypeMapping();
        booleanType.a = "boolean";
        booleanType.A = 3;
        booleanType.V = 5;
        booleanType.w = "boolean";
        booleanType.T = null;
        booleanType.o = "BIT";
        booleanType.apm = true;
        booleanType.G = true;
        booleanType.apn = null;
        booleanType.u = null;
        booleanType.I = 2;
        mappings.Add(booleanType);
        // The BINARY and VARBINARY entries both emit VARBYTE({0}) and differ only in their o
        // label.
        TypeMapping binaryType = new TypeMapping();
        binaryType.a = "VARBYTE";
        binaryType.A = 1;
        binaryType.V = int.MaxValue;
        binaryType.w = "VARBYTE({0})";
        binaryType.T = "length";
        binaryType.o = "BINARY";
        binaryType.apm = false;
        binaryType.G = true;
        binaryType.apn = null;
        binaryType.u = null;
        binaryType.I = 2;
        mappings.Add(binaryType);
        TypeMapping varbinaryType = new TypeMapping();
        varbinaryType.a = "VARBYTE";
        varbinaryType.A = 1;
        varbinaryType.V = int.MaxValue;
        varbinaryType.w = "VARBYTE({0})";
        varbinaryType.T = "length";
        varbinaryType.o = "VARBINARY";
        varbinaryType.apm = false;
        varbinaryType.G = true;
        varbinaryType.apn = null;
        varbinaryType.u = null;
        varbinaryType.I = 2;
        mappings.Add(varbinaryType);
        TypeMapping bigintType = new TypeMapping();
        bigintType.a = "bigint";
        bigintType.A = 12;
        bigintType.V = 19;
        bigintType.w = "bigint";
        bigintType.T = null;
        bigintType.o = "BIGINT";
        bigintType.apm = true;
        bigintType.G = true;
        bigintType.apn = null;
        bigintType.u = null;
        bigintType.I = 2;
        mappings.Add(bigintType);
        TypeMapping integerType = new TypeMapping();
        integerType.a = "integer";
        integerType.A = 11;
        integerType.V = 10;
        integerType.w = "integer";
        integerType.T = null;
        integerType.o = "INTEGER";
        integerType.apm = true;
        integerType.G = true;
        integerType.apn = null;
        integerType.u = null;
        integerType.I = 2;
        mappings.Add(integerType);
        TypeMapping smallintType = new TypeMapping();
        smallintType.a = "smallint";
        smallintType.A = 10;
        smallintType.V = 5;
        smallintType.w = "smallint";
        smallintType.T = null;
        smallintType.o = "SMALLINT";
        smallintType.apm = true;
        smallintType.G = true;
        smallintType.apn = null;
        smallintType.u = null;
        smallintType.I = 2;
        mappings.Add(smallintType);
        TypeMapping floatType = new TypeMapping();
        floatType.a = "float";
        floatType.A = 15;
        floatType.V = 24;
        floatType.w = "float({0})";
        floatType.T = "precision";
        floatType.o = "FLOAT";
        floatType.apm = true;
        floatType.G = true;
        floatType.apn = null;
        floatType.u = null;
        floatType.I = 2;
        mappings.Add(floatType);
        TypeMapping doubleType = new TypeMapping();
        doubleType.a = "float";
        doubleType.A = 8;
        doubleType.V = 53;
        doubleType.w = "float";
        doubleType.T = null;
        doubleType.o = "DOUBLE";
        doubleType.apm = true;
        doubleType.G = true;
        doubleType.apn = null;
        doubleType.u = null;
        doubleType.I = 2;
        mappings.Add(doubleType);
        // The decimal entry is the only one with a two-placeholder template, decimal({0}, {1}),
        // and it sets apn to 37 and u to 0.
        TypeMapping decimalType = new TypeMapping();
        decimalType.a = "decimal";
        decimalType.A = 7;
        decimalType.V = 38;
        decimalType.w = "decimal({0}, {1})";
        decimalType.T = "precision, scale";
        decimalType.o = "DECIMAL";
        decimalType.apm = true;
        decimalType.G = false;
        decimalType.apn = "37";
        decimalType.u = "0";
        decimalType.I = 2;
        mappings.Add(decimalType);
        TypeMapping dateType = new TypeMapping();
        dateType.a = "date";
        dateType.A = 5;
        dateType.V = 3;
        dateType.w = "date";
        dateType.T = null;
        dateType.o = "DATE";
        dateType.apm = true;
        dateType.G = true;
        dateType.apn = null;
        dateType.u = null;
        dateType.I = 2;
        mappings.Add(dateType);
        TypeMapping timeType = new TypeMapping();
        timeType.a = "time";
        timeType.A = 17;
        timeType.V = 6;
        timeType.w = "time";
        timeType.T = null;
        timeType.o = "TIME";
        timeType.apm = true;
        timeType.G = true;
        timeType.apn = null;
        timeType.u = null;
        timeType.I = 2;
        mappings.Add(timeType);
        TypeMapping timestampType = new TypeMapping();
        timestampType.a = "timestamp";
        timestampType.A = 6;
        timestampType.V = 8;
        timestampType.w = "timestamp";
        timestampType.T = null;
        timestampType.o = "TIMESTAMP";
        timestampType.apm = true;
        timestampType.G = true;
        timestampType.apn = null;
        timestampType.u = null;
        timestampType.I = 2;
        mappings.Add(timestampType);
        // The UUID entry uses code 9 and is written as a fixed varchar(36) with no placeholders.
        TypeMapping uuidType = new TypeMapping();
        uuidType.a = "varchar(36)";
        uuidType.A = 9;
        uuidType.V = 36;
        uuidType.w = "varchar(36)";
        uuidType.T = null;
        uuidType.o = "UUID";
        uuidType.apm = false;
        uuidType.G = false;
        uuidType.apn = null;
        uuidType.u = null;
        uuidType.I = 2;
        mappings.Add(uuidType);
        return mappings;
    }

    /// <summary>
    /// Maps PostgreSQL internal type names to the codes used in BuildTypeMappings: int2 to 10
    /// (smallint), int4 to 11 (integer), int8 to 12 (bigint), float4 to 15 (float) and float8 to 8
    /// (double). Anything else goes to the base.
    /// </summary>
    protected internal override int GetDataTypeCode(string typeName)
    {
        if (StringUtil2.ky(typeName, "int2"))
        {
            return 10;
        }

        if (StringUtil2.ky(typeName, "int4"))
        {
            return 11;
        }

        if (StringUtil2.ky(typeName, "int8"))
        {
            return 12;
        }

        if (StringUtil2.ky(typeName, "float4"))
        {
            return 15;
        }

        if (StringUtil2.ky(typeName, "float8"))
        {
            return 8;
        }

        return base.GetDataTypeCode(typeName);
    }

    /// <summary>
    /// Returns false when StringUtil2.Tk rejects the provider. Otherwise it returns true when ky
    /// matches either redshift or the provider name that GetProviderType returns.
    /// </summary>
    public static bool IsRedshiftProvider(string provider)
    {
        return !StringUtil2.Tk(provider) && (StringUtil2.ky(provider, "redshift") || StringUtil2.ky(provider, "System.Data.CData.Redshift"));
    }
  }
}
