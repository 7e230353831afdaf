/*
 * Adapts a generic driver data-access layer to a Snowflake backend. It adjusts the reported
 * capabilities, qualifies the target of table renames, and supplies a fixed type map plus an
 * optional UUID entry. Column metadata flows from GetColumns through ExecuteColumnQuery into
 * ReadColumns, and that same lookup feeds temp-table creation and the column lists of
 * BuildSyncQuery. The temp-table methods and ReplaceTable build SQL text and run it through m one
 * statement at a time. When ReplaceTable writes both, the UPDATE that closes rows always runs
 * before the INSERT that adds rows.
 */
using System;
using System.Data;
using EvdeFen.Sql;

namespace ODataProvider
{
    /// <summary>
    /// Driver-specific subclass whose overrides fall back to the base class for anything they do
    /// not change, such as the final statement text in RewriteStatement.
    /// </summary>
    class SnowflakeDataAccess : DriverDataAccess
    {
        public SnowflakeDataAccess(IDataConnection connection) : base(connection) { }

        /// <summary>
        /// Takes the base options, switches on the flags p and T, and returns that same object. The
        /// object is also left in the inherited member any.
        /// </summary>
        public override ConnectionOptions GetCapabilities()
        {
            any = base.GetCapabilities();
            any.p = true;
            any.T = true;
            return any;
        }

        /// <summary>
        /// Only ALTER TABLE statements whose action is RENAME_TABLE are altered; every other
        /// statement goes to the base rewrite unchanged.
        /// </summary>
        public override string RewriteStatement(SqlStatement statement)
        {
            if (statement is SqlAlterTableStatement)
            {
                SqlAlterTableStatement alterStatement = (SqlAlterTableStatement)statement;
                // The cast to ReNameTableAction below depends on this option check having passed.
                if (alterStatement.GetAlterTableAction().GetAlterOption() == SqlAlterOptions.RENAME_TABLE)
                {
                    SqlTable table = alterStatement.GetTable();
                    SqlTable newTable = ((ReNameTableAction)alterStatement.GetAlterTableAction()).GetNameToTable();
                    // When StringUtil.Nm holds for both the catalog and the schema of the new
                    // name, the rename target is rebuilt from the source table's catalog and
                    // schema plus the new name, so the renamed table stays where the source table
                    // was.
                    if (StringUtil.Nm(newTable.GetCatalog()) && StringUtil.Nm(newTable.GetSchema()))
                    {
                        string name = newTable.GetName();
                        alterStatement.SetAlterTableAction(new ReNameTableAction(SqlTable.CreateBuilder(table.GetCatalog(), table.GetSchema(), name).Build()));
                    }
                }
                // The action is replaced on the caller's statement object itself, so the caller's
                // statement is changed as well as rewritten.
                return base.RewriteStatement(alterStatement);
            }

            return base.RewriteStatement(statement);
        }

        public override string GetDataAccessName()
        {
            return "EVDEFENSnowflakeDataAccess";
        }

        /// <summary>
        /// Builds fourteen fixed entries in a set order, then asks the schema provider for
        /// "DATATYPES". If that call throws, the fixed list is returned as is. If the call succeeds
        /// and one of the listed type names upper-cases to UUID, a fifteenth entry is appended.
        /// </summary>
        protected internal override ObjectList CreateDataTypeMap()
        {
            ObjectList typeMap = new ObjectList();
            // Entries whose W text has placeholders name them in J ("length" here, "precision,
            // scale" for DECIMAL); entries without placeholders leave J null.
            TypeMapping varcharType = new TypeMapping
            {
                D = "VARCHAR",
                V = 16,
                U = int.MaxValue,
                W = "VARCHAR({0})",
                J = "length",
                H = "VARCHAR",
                A = false,
                Q = true,
                C = null,
                l = null
            };
            typeMap.Add(varcharType);
            TypeMapping charType = new TypeMapping
            {
                D = "CHAR",
                V = 23,
                U = int.MaxValue,
                W = "CHAR({0})",
                J = "length",
                H = "CHAR",
                A = false,
                Q = true,
                C = null,
                l = null
            };
            typeMap.Add(charType);
            TypeMapping bitType = new TypeMapping
            {
                D = "BIT",
                V = 3,
                U = 1,
                W = "BIT",
                J = null,
                H = "BIT",
                A = true,
                Q = true,
                C = null,
                l = null
            };
            typeMap.Add(bitType);
            TypeMapping binaryType = new TypeMapping
            {
                D = "BINARY",
                V = 1,
                U = 8388608,
                W = "BINARY({0})",
                J = "length",
                H = "BINARY",
                A = false,
                Q = true,
                C = null,
                l = null
            };
            typeMap.Add(binaryType);
            TypeMapping varbinaryType = new TypeMapping
            {
                D = "VARBINARY",
                V = 1,
                U = 8388608,
                W = "VARBINARY({0})",
                J = "length",
                H = "VARBINARY",
                A = false,
                Q = true,
                C = null,
                l = null
            };
            typeMap.Add(varbinaryType);

            TypeMapping bigintType = new TypeMapping
            {
                D = "BIGINT",
                V = 12,
                U = 19,
                W = "BIGINT",
                J = null,
                H = "BIGINT",
                A = true,
                Q = true,
                C = null,
                l = null
            };
            typeMap.Add(bigintType);
            TypeMapping integerType = new TypeMapping
            {
                D = "INTEGER",
                V = 11,
                U = 10,
                W = "INTEGER",
                J = null,
                H = "INTEGER",
                A = true,
                Q = true,
                C = null,
                l = null
            };
            typeMap.Add(integerType);
            TypeMapping smallintType = new TypeMapping
            {
                D = "SMALLINT",
                V = 10,
                U = 5,
                W = "SMALLINT",
                J = null,
                H = "SMALLINT",
                A = true,
                Q = true,
                C = null,
                l = null
            };
            typeMap.Add(smallintType);
            TypeMapping floatType = new TypeMapping
            {
                D = "FLOAT",
                V = 15,
                U = 24,
                W = "FLOAT",
                J = null,
                H = "FLOAT",
                A = true,
                Q = true,
                C = null,
                l = null
            };
            typeMap.Add(floatType);
            TypeMapping doubleType = new TypeMapping
            {
                D = "DOUBLE",
                V = 8,
                U = 53,
                W = "DOUBLE",
                J = null,
                H = "DOUBLE",
                A = true,
                Q = true,
                C = null,
                l = null
            };
            typeMap.Add(doubleType);
            // DECIMAL is the only fixed entry with Q false and with C and l filled in ("38" and
            // "0"); its W takes two placeholders, in the order J lists them.
            TypeMapping decimalType = new TypeMapping
            {
                D = "DECIMAL",
                V = 7,
                U = 38,
                W = "DECIMAL({0},{1})",
                J = "precision, scale",
                H = "DECIMAL",
                A = true,
                Q = false,
                C = "38",
                l = "0"
            };
            typeMap.Add(decimalType);
            TypeMapping dateType = new TypeMapping
            {
                D = "DATE",
                V = 5,
                U = 3,
                W = "DATE",
                J = null,
                H = "DATE",
                A = true,
                Q = true,
                C = null,
                l = null
            };
            typeMap.Add(dateType);
            TypeMapping timeType = new TypeMapping
            {
                D = "TIME",
                V = 17,
                U = 5,
                W = "TIME",
                J = null,
                H = "TIME",
                A = true,
                Q = true,
                C = null,
                l = null
            };
            typeMap.Add(timeType);
            TypeMapping timestampType = new TypeMapping
            {
                D = "TIMESTAMP",
                V = 6,
                U = 8,
                W = "TIMESTAMP",
                J = null,
                H = "TIMESTAMP",
                A = true,
                Q = true,
                C = null,
                l = null
            };
            typeMap.Add(timestampType);
            System.Data.DataTable dataTypes;
            try
            {
                // Any failure of this lookup is swallowed, and the caller simply gets the map
                // without the UUID entry.
                dataTypes = SchemaProvider.GetSchema("DATATYPES");
            }
            catch (Exception)
            {
                return typeMap;
            }
            ItemList2<string> typeNames = new ItemList2<string>();
            // A null table skips the loop, which leaves typeNames empty so no UUID entry is added.
            // Column 0 of each row is cast straight to string, so a non-string value there throws
            // InvalidCastException.
            if (dataTypes != null)
                for (int i = 0; i < dataTypes.Rows.Count; i++)
                    typeNames.Add(((string)dataTypes.Rows[i].ItemArray[0]).ToUpper());
            // Because of the ToUpper above, a row reading "uuid" or "Uuid" matches here too.
            if (typeNames.Contains("UUID"))
            {
                TypeMapping uuidType = new TypeMapping
                {
                    D = "UUID",
                    V = 9,
                    U = 16,
                    W = "UUID",
                    J = null,
                    H = "UUID",
                    A = false,
                    Q = false,
                    C = null,
                    l = null
                };
                typeMap.Add(uuidType);
            }
            return typeMap;
        }

        /// <summary>
        /// Builds a parameterised filter over sys_tablecolumns. Each non-null argument among
        /// catalog, schema and table adds one condition and one named parameter, while a null
        /// argument adds neither. With all three null, the query has no WHERE clause and returns
        /// every row.
        /// </summary>
        public override ColumnInfo[] GetColumns(string catalog, string schema, string table, string column)
        {
            this.MY();
            this.v(StringUtil.rd("Invoking getColumns({0}, {1}, {2})", new string[] { catalog, schema, table }), ChangeCaptureAccess.ann);
            SqlStringBuilder whereClause = new SqlStringBuilder();
            QueryParameterCollection parameters = new QueryParameterCollection();
            if (catalog != null)
            {
                if (whereClause.W() == 0)
                {
                    whereClause.OGI(" WHERE ");
                }
                // The catalog branch has no AND case, because it is the first condition that can
                // be written.
                whereClause.OGI(" CatalogName = @catalog");
                parameters.Add(new QueryParameter("catalog", catalog));
            }
            if (schema != null)
            {
                if (whereClause.W() == 0)
                {
                    whereClause.OGI(" WHERE ");
                }
                else
                {
                    whereClause.OGI(" AND ");
                }
                whereClause.OGI(" SchemaName = @schema");
                parameters.Add(new QueryParameter("schema", schema));
            }
            if (table != null)
            {
                if (whereClause.W() == 0)
                {
                    whereClause.OGI(" WHERE ");
                }
                else
                {
                    whereClause.OGI(" AND ");
                }
                whereClause.OGI(" TableName = @table");
                parameters.Add(new QueryParameter("table", table));
            }

            // Filter values reach the server only as @catalog, @schema and @table parameters; the
            // only text joined into the SQL string is the fixed condition fragments.
            return this.ExecuteColumnQuery("SELECT * FROM sys_tablecolumns" + whereClause.ToString(), parameters);
        }

        /// <summary>
        /// Runs the query and converts the rows. The finally block closes the reader whether
        /// conversion succeeds or throws. If u itself throws, reader is still null and nothing is
        /// closed.
        /// </summary>
        private ColumnInfo[] ExecuteColumnQuery(string query, QueryParameterCollection parameters)
        {
            RowReader reader = null;
            try
            {
                reader = this.u(query, parameters);
                ColumnInfo[] columns = this.ReadColumns(reader);
                this.v("Success getColumns. columnCount:" + columns.Length, ChangeCaptureAccess.ano);
                return columns;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }
        /// <summary>
        /// Reads each row by column name, not by position, so any column order in sys_tablecolumns
        /// works. A row with no matching rows at all yields an empty array.
        /// </summary>
        private ColumnInfo[] ReadColumns(RowReader reader)
        {
            ItemList2<ColumnInfo> columns = new ItemList2<ColumnInfo>();
            if (columns != null)
            {
                while (reader.Read())
                {
                    string catalog = reader.GetStringOrDefault("CatalogName", "");
                    string schema = reader.GetStringOrDefault("SchemaName", "");
                    string tableName = reader.GetStringOrDefault("TableName", "");
                    string columnName = reader.GetStringOrDefault("ColumnName", "");
                    // Defaults apply when a value is absent: DataType becomes -99, Ordinal -1 and
                    // IsNullable true, while text fields become empty strings and the other flags
                    // false.
                    int dataType = reader.GetIntOrDefault("DataType", -99);
                    int length = reader.GetIntOrDefault("Length", 0);
                    int scale = reader.GetIntOrDefault("NumericScale", 0);
                    bool isNullable = reader.GetBoolOrDefault("IsNullable", true);
                    string description = reader.GetStringOrDefault("Description", "");
                    int ordinal = reader.GetIntOrDefault("Ordinal", -1);
                    bool isAutoIncrement = reader.GetBoolOrDefault("IsAutoIncrement", false);
                    bool isGenerated = reader.GetBoolOrDefault("IsGeneratedColumn", false);
                    bool isReadOnly = reader.GetBoolOrDefault("IsReadOnly", false);
                    bool isKey = reader.GetBoolOrDefault("IsKey", false);
                    int precision = reader.GetIntOrDefault("NumericPrecision", 0);
                    bool isHidden = reader.GetBoolOrDefault("IsHidden", false);
                    string internalType = reader.GetStringOrDefault("InternalType", "");
                    // Two-item list holding the literal "SystemDataType" followed by the row's
                    // InternalType text, which is empty when that value is missing.
                    ItemList2<string> properties = new ItemList2<string>();
                    properties.Add("SystemDataType");
                    properties.Add(internalType);
                    ColumnInfo column = new ColumnInfo(ordinal, catalog, schema, tableName, columnName, dataType, 0, length, precision, scale, isGenerated, true, isHidden, isNullable, isReadOnly, isKey, isAutoIncrement, description, null, properties);
                    this.v(StringUtil.rd("ColumnInfo Catalog:{0}, Schema:{1}, Name:{2}, TypeName:{3}, TypeCode:{4}, Size:{5}, Precision:{6}, Scale:{7}, IsKey:{8}", new string[]
                    {
                        column.GetCatalogName(),
                        column.GetSchemaName(),
                        column.GetColumnName(),
                        column.GetDataTypeName(),
                        column.GetDataType() + "",
                        column.GetColumnSize() + "",
                        column.GetPrecision() + "",
                        column.GetScale() + "",
                        column.GetIsKey() + ""
                    }), ChangeCaptureAccess.ann);
                    columns.Add(column);
                }
            }
            return columns.K(typeof(ColumnInfo));
        }
        /// <summary>
        /// get temp table string of snowflake.
        /// </summary>
        /// <param name="temporary">is a temporary table (optional).</param>
        /// <returns>CREATE {string}  TABLE</returns>
        public override string GetTempTableKeyword(bool temporary)
        {
            // The threshold is on o().a alone. For example, 20 gives "TEMP" and 21 or higher gives
            // "LOCAL TEMP".
            if (o().a < 21)
                return "TEMP";
            else
                return "LOCAL TEMP";
        }

        /// <summary>
        /// Creates the table from selectQuery, then adds a primary key over keyColumns as a second
        /// statement. If the CREATE fails, the ALTER is never attempted. Each failure is rethrown
        /// as a ConnectorException tagged "[CDC Destination]" that carries the quoted table name.
        /// </summary>
        public override void CreateTempTable(SqlTable sqlTable, string selectQuery, string keyColumns, bool temporary)
        {
            string text = base.Z(sqlTable.GetName());
            // Every name part is passed through base.Z before the table is built, and GetFullName
            // then quotes the parts with double quotes.
            SqlTable sqlTable2 = SqlTable.CreateBuilder(base.Z(sqlTable.GetCatalog()), base.Z(sqlTable.GetSchema()), text).Build();
            string text2 = sqlTable2.GetFullName('"');
            string tableKeyword;
            if (temporary)
            {
                tableKeyword = this.GetTempTableKeyword(true);  //temp view.
            }
            else
            {
                // With no keyword, the statement reads "CREATE  TABLE" with two spaces, which
                // still forms the same statement.
                tableKeyword = "";
            }
            string text3 = "CREATE " + tableKeyword + " TABLE " + text2 + " AS (" + selectQuery + ")";
            try
            {
                this.m(new SQLQuery(new SqlParser(text3), 1), null, 0);
            }
            catch (Exception ex)
            {
                throw new ConnectorException("[CDC Destination]", "Failed to create the temp table, table: '" + text2 + "', error: " + StringUtil.CJ(ex), ex);
            }
            // keyColumns is joined into the text as given, so the caller must supply a ready
            // column list such as a, b.
            string text4 = "ALTER TABLE " + text2 + " ADD PRIMARY KEY(" + keyColumns + ")";
            try
            {
                this.m(new SQLQuery(new SqlParser(text4), 1), null, 0);
            }
            catch (Exception ex2)
            {
                throw new ConnectorException("[CDC Destination]", string.Concat(new string[]
                {
                    "Failed to add primary key for the temp table, table: '",
                    text2,
                    "', error: ",
                    StringUtil.CJ(ex2)
                }), ex2);
            }
        }

        /// <summary>
        /// Optionally drops any table with the temp name, then creates the temp table from the
        /// original table's column metadata via SqlTableHelper2.CreateTableFromColumns, and returns
        /// the normalised temp table.
        /// </summary>
        public override SqlTable CreateTempTable(SqlTable originalTable, SqlTable tempTable, bool dropExisting, CacheOptions options)
        {
            string tempName = base.Z(tempTable.GetName());
            SqlTable newTempTable = SqlTable.CreateBuilder(base.Z(tempTable.GetCatalog()), base.Z(tempTable.GetSchema()), tempName).Build();
            if (dropExisting)
            {
                string fullName = newTempTable.GetFullName();
                string text = StringUtil.rf("DROP TABLE IF EXISTS {0}", new object[]
                {
                    this.Ou(fullName)
                });
                SqlParser parser = new SqlParser(text);
                try
                {
                    this.m(new SQLQuery(parser, 1), null, 0);
                }
                catch (Exception ex)
                {
                    // A failed drop is only logged, so the method goes on to attempt the creation
                    // anyway.
                    this.y(ChangeCaptureAccess.ann, "Unable to drop the temp table[{0}], error: {1}", new object[]
                    {
                        fullName,
                        StringUtil.CJ(ex)
                    });
                }
            }
            try
            {
                // Exceptions thrown inside this try, including the two explicit checks, are caught
                // below. They reach the caller rewrapped through ErrorMessages2.CreateError with
                // the provider name and the message text.
                if (originalTable == null || StringUtil.Nm(originalTable.GetName()) || newTempTable == null || StringUtil.Nm(newTempTable.GetName()))
                {
                    throw new Exception("Lack of the original table name or temp table name.");
                }
                ColumnInfo[] columns = this.GetColumns(originalTable.GetCatalog(), originalTable.GetSchema(), originalTable.GetName(), null);
                // The check fails both when the original table has no columns and when GetColumns
                // finds no matching rows.
                if (columns == null || columns.Length < 1)
                {
                    throw new Exception("Lack of the column information.");
                }
                string tableKeyword;
                // Uses the same threshold of 21 as GetTempTableKeyword. Below it, this method
                // passes null rather than "TEMP".
                if (this.o().a >= 21)
                {
                    tableKeyword = "LOCAL TEMP";
                }
                else
                {
                    tableKeyword = null;
                }
                SqlTableHelper2.CreateTableFromColumns(this, newTempTable, columns, tableKeyword, null, options);
            }
            catch (Exception ex2)
            {
                throw ErrorMessages2.CreateError(this.GetProviderName(), "Failed to create the temp table '{0}'. Error message: [{1}].",
                    new object[]
                    {
                        (newTempTable == null) ? "" : newTempTable.GetFullName(),
                        StringUtil.CJ(ex2)
                    });
            }
            return newTempTable;
        }

        /// <summary>
        /// Merges the source table into the target in one of three ways. When options.e and
        /// options.o both hold, it runs the column-explicit statements from BuildSyncQuery, update
        /// then insert. Otherwise, when options.N(4) holds, it runs only the simple update. In all
        /// remaining cases it runs the simple update followed by the simple insert.
        /// </summary>
        public override void ReplaceTable(SqlTable sourceTable, SqlTable targetTable, CacheOptions options)
        {
            string name = base.Z(targetTable.GetName());
            SqlTable sqlTable = SqlTable.CreateBuilder(base.Z(targetTable.GetCatalog()), base.Z(targetTable.GetSchema()), name).Build();
            string name2 = base.Z(sourceTable.GetName());
            SqlTable sqlTable2 = SqlTable.CreateBuilder(base.Z(sourceTable.GetCatalog()), base.Z(sourceTable.GetSchema()), name2).Build();
            string[] keyColumns = options.aqt;
            string text = this.bD(ChangeCaptureAccess.vd(sqlTable, this.aof));
            string text2 = this.bD(ChangeCaptureAccess.vd(sqlTable2, this.aof));
            string text3 = "";
            // The UPDATE must run first. If the INSERT ran first, the new rows would share key
            // values with the source and, when they carry _cdatasync_active = 1, would be closed
            // by the UPDATE as well.
            if (options.e && options.o)
            {
                text3 = this.BuildSyncQuery(sqlTable, sqlTable2, keyColumns, false);
                this.m(new SQLQuery(new SqlParser(text3), 1), null, 0);
                text3 = this.BuildSyncQuery(sqlTable, sqlTable2, keyColumns, true);
                this.m(new SQLQuery(new SqlParser(text3), 1), null, 0);
                return;
            }
            if (options.N(4))
            {
                text3 = this.BuildSimpleSyncQuery(text, text2, keyColumns, false);
                this.m(new SQLQuery(new SqlParser(text3), 1), null, 0);
                return;
            }
            text3 = this.BuildSimpleSyncQuery(text, text2, keyColumns, false);
            this.m(new SQLQuery(new SqlParser(text3), 1), null, 0);
            text3 = this.BuildSimpleSyncQuery(text, text2, keyColumns, true);
            this.m(new SQLQuery(new SqlParser(text3), 1), null, 0);
        }

        /// <summary>
        /// Answers with StringUtil.TL applied to the given type name and the literal
        /// "timestamp_ntz".
        /// </summary>
        protected internal override bool IsTimestampNtzType(string typeName)
        {
            return StringUtil.TL(typeName, "timestamp_ntz");
        }

        /// <summary>
        /// The insert form copies the source with SELECT *, so the two tables must match column for
        /// column, in position. The update form closes active target rows that share every key
        /// value with some source row. For keys Id and Region, target T and source S, it yields:
        /// UPDATE T SET _cdatasync_active = 0, _cdatasync_end = S._cdatasync_start FROM S WHERE
        /// T.Id = S.Id AND T.Region = S.Region AND T._cdatasync_active = 1;
        /// </summary>
        protected internal string BuildSimpleSyncQuery(string targetTable, string sourceTable, string[] keyColumns, bool insert)
        {
            if (insert)
            {
                return "INSERT INTO " + targetTable + " SELECT * FROM " + sourceTable;
            }

            SqlStringBuilder builder = new SqlStringBuilder();
            builder.OGI("UPDATE ").OGI(targetTable).OGI(" SET _cdatasync_active = 0, _cdatasync_end = ").OGI(sourceTable).OGI("._cdatasync_start FROM ").OGI(sourceTable).OGI(" WHERE ");
            for (int k = 0; k < keyColumns.Length; k++)
            {
                if (k != 0)
                {
                    builder.OGI(" AND ");
                }
                // Key names are written exactly as given, with no quoting applied.
                builder.OGI(targetTable).OGI(".").OGI(keyColumns[k]).OGI(" = ").OGI(sourceTable).OGI(".").OGI(keyColumns[k]);
            }
            builder.OGI(" AND ").OGI(targetTable).OGI("._cdatasync_active = 1;");
            return builder.ToString();
        }

        /// <summary>
        /// Column-explicit version of the sync. The insert takes, for each key, only the source
        /// rows carrying that key's largest _cdatasync_start, and only if those rows are active.
        /// For example, source rows for Id 7 with starts 10 and 12 insert only the start-12 row,
        /// and nothing at all if that row has _cdatasync_active 0. Two rows tied on the largest
        /// start are both inserted.
        /// </summary>
        protected internal string BuildSyncQuery(SqlTable targetTable, SqlTable sourceTable, string[] keyColumns, bool insert)
        {
            // The target's column names drive both the INSERT list and the SELECT list, so the
            // source must have columns with the same names. ReplaceTable calls this method twice,
            // so the metadata is queried twice, and the update form builds nothing from it.
            ColumnInfo[] columns = this.GetColumns(targetTable.GetCatalog(), targetTable.GetSchema(), targetTable.GetName(), null);
            string text = this.bD(ChangeCaptureAccess.vd(targetTable, this.aof));
            string text2 = this.bD(ChangeCaptureAccess.vd(sourceTable, this.aof));
            SqlStringBuilder builder = new SqlStringBuilder();
            if (insert)
            {
                builder.OGI("INSERT INTO " + text + " (");
                // Separators go between names, and the closing parenthesis is written only after
                // the last name.
                for (int k = 0; k < columns.Length; k++)
                {
                    builder.OGI(this.Ou(columns[k].GetColumnName()));
                    if (k != columns.Length - 1)
                    {
                        builder.OGI(", ");
                    }
                    else
                    {
                        builder.OGI(")");
                    }
                }
                builder.OGI(" SELECT ");
                for (int l = 0; l < columns.Length; l++)
                {
                    builder.OGI("[A].");
                    builder.OGI(this.Ou(columns[l].GetColumnName()));
                    if (l != columns.Length - 1)
                    {
                        builder.OGI(", ");
                    }
                }
                // [A] is the source rows. [B] is a per-key aggregate of the same source table that
                // exposes the latest _cdatasync_start as [T].
                builder.OGI(" FROM ").OGI(text2).OGI(" AS [A] ");
                builder.OGI("INNER JOIN (SELECT ");
                for (int m = 0; m < keyColumns.Length; m++)
                {
                    if (m != 0)
                    {
                        builder.OGI(", ");
                    }
                    builder.OGI(this.Ou(keyColumns[m]));
                }
                builder.OGI(", max(").OGI(this.Ou("_cdatasync_start")).OGI(") AS [T] FROM ").OGI(text2).OGI(" GROUP BY ");
                for (int n = 0; n < keyColumns.Length; n++)
                {
                    if (n != 0)
                    {
                        builder.OGI(", ");
                    }
                    builder.OGI(this.Ou(keyColumns[n]));
                }
                builder.OGI(") AS [B] ");
                builder.OGI("ON ");
                for (int num2 = 0; num2 < keyColumns.Length; num2++)
                {
                    if (num2 != 0)
                    {
                        builder.OGI(" AND ");
                    }
                    builder.OGI("[A].").OGI(this.Ou(keyColumns[num2])).OGI(" = ").OGI("[B].").OGI(this.Ou(keyColumns[num2]));
                }
                // Matching on [B].[T] keeps only the latest row per key, and the active check then
                // drops keys whose latest row is already closed.
                builder.OGI(" WHERE [A].").OGI(this.Ou("_cdatasync_start")).OGI(" = [B].[T] AND [A].").OGI(this.Ou("_cdatasync_active")).OGI(" = 1;");
                return builder.ToString();
            }
            // Same closing logic as BuildSimpleSyncQuery. Here the table names come from bD over
            // ChangeCaptureAccess.vd, and the column names pass through Ou instead of being
            // written as given.
            builder.OGI("UPDATE ").OGI(text).OGI(" SET ").OGI(this.Ou("_cdatasync_active")).OGI(" = 0, ").OGI(this.Ou("_cdatasync_end")).OGI(" = ").OGI(text2).OGI(".").OGI(this.Ou("_cdatasync_start")).OGI(" FROM ").OGI(text2).OGI(" WHERE ");
            for (int num3 = 0; num3 < keyColumns.Length; num3++)
            {
                if (num3 != 0)
                {
                    builder.OGI(" AND ");
                }
                builder.OGI(text).OGI(".").OGI(this.Ou(keyColumns[num3])).OGI(" = ").OGI(text2).OGI(".").OGI(this.Ou(keyColumns[num3]));
            }
            builder.OGI(" AND ").OGI(text).OGI(".").OGI(this.Ou("_cdatasync_active")).OGI(" = 1;");
            return builder.ToString();
        }

    }
}
