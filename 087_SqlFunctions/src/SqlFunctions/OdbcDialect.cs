/*
 * Adapts the shared data-access base class to a generic ODBC connection. Catalog and schema lists
 * are reported empty, tables and views come from the connection's schema collections, and the
 * Read* overrides turn cursor rows into table, column, procedure and parameter records. SELECT
 * text is built with the base limit and offset output turned off by CreateRebuildOptions, and
 * BuildStatementText then appends OFFSET and FETCH FIRST clauses itself. Type mappings vary with
 * the server version, GetTypeCodeByName maps reported type names to numeric codes, and procedure
 * calls are rewritten into the ODBC brace call form.
 */
using System;
using System.Collections.Generic;

namespace SqlFunctions
{
    /// <summary>
    /// Each Read* override turns one cursor row into a record, or returns null to skip the row,
    /// reading ODBC result columns such as TABLE_CAT, PROCEDURE_SCHEM and COLUMN_TYPE by name.
    /// </summary>
    internal class OdbcDialect : RealDbDataAccessBase
    {
        public OdbcDialect(EvdeFen.Sql.IDataConnection connection)
            : base(connection)
        {
        }

        /// <summary>
        /// Built lazily and kept in Capabilities, so later calls return the same object, including
        /// any changes made to it.
        /// </summary>
        public override ProviderOptions ConfigureSettings()
        {
            if (this.Capabilities == null)
            {
                this.Capabilities = new ProviderOptions();
                this.Capabilities.SupportedTypes = new string[] {
                    "Database",
                    "Server"
                };
                this.Capabilities.TrimStrings = true;
            }
            return this.Capabilities;
        }

        /// <summary>
        /// Returns empty arrays rather than null, so callers see no catalogs or schemas to browse.
        /// </summary>
        public override EvdeFen.Sql.CatalogInfo[] GetCatalogs()
        {
            return new EvdeFen.Sql.CatalogInfo[0];
        }

        public override EvdeFen.Sql.SchemaInfo[] GetSchemas(string catalog)
        {
            return new EvdeFen.Sql.SchemaInfo[0];
        }

        /// <summary>
        /// Chooses the "Tables" or "Views" schema collection by includeTables and restricts it by
        /// catalog and schema, with the table slot left null. ReadTables then converts the rows.
        /// </summary>
        protected internal override EvdeFen.Sql.TableInfo[] ReadTableInfos(string catalog, string schema, bool includeTables)
        {
            DataRowCursor cursor;
            if (includeTables)
            {
                cursor = new DataRowCursor(this.Connection.GetSchema("Tables", new string[] {
                    catalog,
                    schema,
                    null
                }));
            }
            else
            {
                cursor = new DataRowCursor(this.Connection.GetSchema("Views", new string[] {
                    catalog,
                    schema,
                    null
                }));
            }
            return ReadTables(cursor, catalog, schema, includeTables);
        }

        /// <summary>
        /// Only SELECT statements are rewritten; others go to the base method. Because
        /// CreateRebuildOptions turns off limit and offset in the builder, the paging clause is
        /// appended here. With offset 20 and limit 10 the result is "&lt;sql&gt; OFFSET 20 ROWS
        /// FETCH FIRST 10 ROWS ONLY"; limit 10 alone gives "&lt;sql&gt; FETCH FIRST 10 ROWS ONLY".
        /// </summary>
        public override string BuildStatementText(EvdeFen.Sql.SqlStatement statement)
        {
            if (statement is EvdeFen.Sql.SqlSelectStatement)
            {
                EvdeFen.Sql.SqlSelectStatement select = (EvdeFen.Sql.SqlSelectStatement)statement;
                EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder(this.SqlDialect.GetDialect());
                builder.SetBuildOptions(this.RebuildOptions);
                builder.SetStatement(select);
                string text = builder.Build();
                // Presence is tested on the expressions, but the numbers written come from
                // GetOffset and GetLimit.
                if (select.GetLimitExpr() != null && select.GetOffsetExpr() != null)
                {
                    return StringUtil2.QG("{0} OFFSET {1} ROWS FETCH FIRST {2} ROWS ONLY", new string[] {
                        text,
                        select.GetOffset().ToString(),
                        select.GetLimit().ToString()
                    });
                }
                if (select.GetLimitExpr() != null)
                {
                    return StringUtil2.QG("{0} FETCH FIRST {1} ROWS ONLY", new string[] {
                        text,
                        select.GetLimit().ToString()
                    });
                }
                if (select.GetOffsetExpr() != null)
                {
                    return StringUtil2.QG("{0} OFFSET {1} ROWS", new string[] {
                        text,
                        select.GetOffset().ToString()
                    });
                }
                return text;
            }
            return base.BuildStatementText(statement);
        }

        protected internal override string GetProcedureCatalog(DataRowCursor cursor)
        {
            return cursor.GetString("PROCEDURE_CAT");
        }

        protected internal override string GetCatalogName2(DataRowCursor cursor)
        {
            return cursor.GetString("TABLE_CAT");
        }

        protected internal override string GetSchemaName2(DataRowCursor cursor)
        {
            return cursor.GetString("TABLE_SCHEM");
        }

        /// <summary>
        /// Skips procedures in the sys schema. The name is trimmed and its last two characters are
        /// cut, using the length after trimming.
        /// </summary>
        protected internal override EvdeFen.Sql.SpInfo ReadProcedureInfo(DataRowCursor cursor, string catalog, string schema)
        {
            // A missing PROCEDURE_SCHEM falls back to the requested schema, and the sys check runs
            // on that result.
            string procedureSchema = cursor.GetStringOrDefault("PROCEDURE_SCHEM", schema);
            if (StringUtil2.ch("sys", procedureSchema))
            {
                return null;
            }
            string procedureName = cursor.GetString("PROCEDURE_NAME");
            return new EvdeFen.Sql.SpInfo(catalog, procedureSchema, TrimProcedureSuffix(procedureName), (string)null, (string)null, (System.Collections.Generic.IList<string>)null);
        }

        // Removes the two-character suffix of the trimmed name, so "MyProc;1" becomes "MyProc";
        // the length counts the trimmed name and never goes below zero.
        protected static string TrimProcedureSuffix(string procedureName)
        {
            string trimmed = procedureName.Trim();
            return trimmed.Substring(0, Math.Max(0, trimmed.Length - 2));
        }

        /// <summary>
        /// Produces one parameter record per row and drops rows from the sys schema. The procedure
        /// name gets the same suffix trim as in ReadProcedureInfo, so both records name the
        /// procedure the same way.
        /// </summary>
        protected internal override EvdeFen.Sql.SpParameterInfo ReadProcedureParameterInfo(DataRowCursor cursor, string catalog, string schema, string procedure)
        {
            string procedureName = cursor.GetString("PROCEDURE_NAME");
            procedureName = TrimProcedureSuffix(procedureName);
            string procedureSchema = cursor.GetStringOrDefault("PROCEDURE_SCHEM", schema);
            if (StringUtil2.ch("sys", procedureSchema))
            {
                return null;
            }
            string columnName = cursor.GetString("COLUMN_NAME");
            int dataType = this.GetTypeCodeByName(cursor.GetString("TYPE_NAME"));
            int columnSize = cursor.GetInt("COLUMN_SIZE");
            // Type code 3, which GetTypeCodeByName assigns to bit, always reports size 1.
            if (dataType == 3)
            {
                columnSize = 1;
            }
            int direction = cursor.GetInt("COLUMN_TYPE");
            // A COLUMN_TYPE of 5 is stored as direction 3 and loses the first character of its
            // name, so a row named "@RETURN_VALUE" becomes "RETURN_VALUE". Direction 3 with that
            // name is what RewriteStoredProcedureText turns into "? = ".
            if (direction == 5)
            {
                direction = 3;
                columnName = columnName.Substring(1);
            }
            // The full name takes the form [catalog].[schema].[procedure].[@column], for example
            // "[db].[dbo].[MyProc].[@id]".
            return new EvdeFen.Sql.SpParameterInfo(cursor.GetInt("ORDINAL_POSITION"), StringUtil2.QG("[{0}].[{1}].[{2}].[@{3}]", new string[] {
                catalog,
                procedureSchema,
                procedureName,
                columnName
            }), catalog, procedureSchema, procedureName, columnName, direction, dataType, columnSize, DataTypeSizing.w(dataType, columnSize), cursor.GetInt("NUM_PREC_RADIX"), false, false, RealDbDataAccessBase.GetTypeNameByCode(dataType), null, null);
        }

        /// <summary>
        /// Missing TABLE_CAT, TABLE_SCHEM or TABLE_NAME values fall back to the requested names.
        /// Identity means SS_IS_IDENTITY is above 0, with an absent value counting as 0. Size
        /// defaults to 2000 when COLUMN_SIZE is absent, and bit columns report size 1.
        /// </summary>
        protected internal override EvdeFen.Sql.ColumnInfo ReadColumnInfo(DataRowCursor cursor, ItemList<string> primaryKeys, string catalog, string schema, string table)
        {
            string catalogName = cursor.GetStringOrDefault("TABLE_CAT", catalog);
            string schemaName = cursor.GetStringOrDefault("TABLE_SCHEM", schema);
            string tableName = cursor.GetStringOrDefault("TABLE_NAME", table);
            string columnName = cursor.GetString("COLUMN_NAME");
            string typeName = cursor.GetString("TYPE_NAME");
            int dataType = this.GetTypeCodeByName(typeName);
            bool isIdentity = cursor.GetIntOrDefault("SS_IS_IDENTITY", 0) > 0;
            int columnSize = cursor.GetIntOrDefault("COLUMN_SIZE", 2000);
            string isSearchable = this.GetIsSearchable(-99, cursor.GetString("data_type"));
            // Stored as a flat key, value, key, value list: SystemDataType with the raw type name,
            // then isSearchable with the value from GetIsSearchable.
            ItemList<string> extraInfo = new ItemList<string>();
            extraInfo.Add("SystemDataType");
            extraInfo.Add(typeName);
            extraInfo.Add("isSearchable");
            extraInfo.Add(isSearchable);
            if (dataType == 3)
            {
                columnSize = 1;
            }
            // Primary-key membership is a lookup of the column name in primaryKeys. Nullability is
            // read through StringUtil2.cS with false as the fallback.
            return new EvdeFen.Sql.ColumnInfo(cursor.GetInt("ORDINAL_POSITION"), catalogName, schemaName, tableName, columnName, dataType, 0, columnSize, DataTypeSizing.w(dataType, columnSize), cursor.GetInt("NUM_PREC_RADIX"), false, true, false, StringUtil2.cS(cursor.GetString("IS_NULLABLE"), false), cursor.GetBool("ISREADONLY"), primaryKeys.Contains(columnName), isIdentity, (string)null, (string)null, (System.Collections.Generic.IList<string>)extraInfo);
        }

        /// <summary>
        /// Builds the type list in a fixed order, with some entries chosen by server version. Above
        /// 8, the list gains a varchar entry of size 2147483647, binary and varbinary, and separate
        /// date and time entries. At 8 or below, or when the version cannot be read, it holds image
        /// in place of the binary pair and datetime for both date and time. Version 9 yields 14
        /// entries; version 8 yields 12.
        /// </summary>
        protected internal override ObjectList CreateTypeMappings()
        {
            ObjectList mappings = new ObjectList();
            int serverVersion = 0;
            try
            {
                // A failure is logged at info level and leaves serverVersion at 0, which takes the
                // branches for 8 or below.
                serverVersion = this.GetServerVersion().D;
            }
            catch (Exception ex)
            {
                this.LogMessage(RealDbDataAccessBase.InfoLogLevel, "[ODBC] Retrieveing server version is failed. Error:{0}", new string[] { StringUtil2.QA(ex) });
            }
            ColumnTypeInfo varcharType = new ColumnTypeInfo();
            varcharType.TypeName = "varchar";
            varcharType.ProviderDbType = 16;
            varcharType.ColumnSize = 4000;
            varcharType.CreateFormat = "varchar({0})";
            varcharType.CreateParameters = "length";
            varcharType.DataType = "VARCHAR";
            varcharType.IsFixedLength = false;
            varcharType.IsFixedPrecisionScale = true;
            varcharType.Prefix = null;
            varcharType.all = null;
            mappings.Add(varcharType);
            if (serverVersion > 8)
            {
                ColumnTypeInfo varcharMaxType = new ColumnTypeInfo();
                varcharMaxType.TypeName = "varchar";
                varcharMaxType.ProviderDbType = 16;
                varcharMaxType.ColumnSize = 2147483647;
                varcharMaxType.CreateFormat = "varchar";
                varcharMaxType.CreateParameters = "max length";
                varcharMaxType.DataType = "VARCHAR";
                varcharMaxType.IsFixedLength = true;
                varcharMaxType.IsFixedPrecisionScale = true;
                varcharMaxType.Prefix = null;
                varcharMaxType.all = null;
                mappings.Add(varcharMaxType);
            }
            ColumnTypeInfo bitType = new ColumnTypeInfo();
            bitType.TypeName = "bit";
            bitType.ProviderDbType = 3;
            bitType.ColumnSize = 1;
            bitType.CreateFormat = "bit";
            bitType.CreateParameters = null;
            bitType.DataType = "BIT";
            bitType.IsFixedLength = true;
            bitType.IsFixedPrecisionScale = true;
            bitType.Prefix = null;
            bitType.all = null;
            mappings.Add(bitType);
            if (serverVersion > 8)
            {
                ColumnTypeInfo binaryType = new ColumnTypeInfo();
                binaryType.TypeName = "binary";
                binaryType.ProviderDbType = 1;
                binaryType.ColumnSize = 1000;
                binaryType.CreateFormat = "binary({0})";
                binaryType.CreateParameters = "length";
                binaryType.DataType = "BINARY";
                binaryType.IsFixedLength = false;
                binaryType.IsFixedPrecisionScale = true;
                binaryType.Prefix = null;
                binaryType.all = null;
                mappings.Add(binaryType);
                ColumnTypeInfo varbinaryType = new ColumnTypeInfo();
                varbinaryType.TypeName = "varbinary";
                varbinaryType.ProviderDbType = 1;
                varbinaryType.ColumnSize = 2147483647;
                varbinaryType.CreateFormat = "varbinary";
                varbinaryType.CreateParameters = "length";
                varbinaryType.DataType = "BINARY";
                varbinaryType.IsFixedLength = true;
                varbinaryType.IsFixedPrecisionScale = true;
                varbinaryType.Prefix = null;
                varbinaryType.all = null;
                mappings.Add(varbinaryType);
            }
            else
            {
                ColumnTypeInfo imageType = new ColumnTypeInfo();
                imageType.TypeName = "image";
                imageType.ProviderDbType = 1;
                imageType.ColumnSize = 2147483647;
                imageType.CreateFormat = "image";
                imageType.CreateParameters = null;
                imageType.DataType = "BINARY";
                imageType.IsFixedLength = true;
                imageType.IsFixedPrecisionScale = true;
                imageType.Prefix = null;
                imageType.all = null;
                mappings.Add(imageType);
            }
            ColumnTypeInfo bigintType = new ColumnTypeInfo();
            bigintType.TypeName = "bigint";
            bigintType.ProviderDbType = 12;
            bigintType.ColumnSize = 19;
            bigintType.CreateFormat = "bigint";
            bigintType.CreateParameters = null;
            bigintType.DataType = "BIGINT";
            bigintType.IsFixedLength = true;
            bigintType.IsFixedPrecisionScale = true;
            bigintType.Prefix = null;
            bigintType.all = null;
            mappings.Add(bigintType);
            ColumnTypeInfo intType = new ColumnTypeInfo();
            intType.TypeName = "int";
            intType.ProviderDbType = 11;
            intType.ColumnSize = 10;
            intType.CreateFormat = "int";
            intType.CreateParameters = null;
            intType.DataType = "INTEGER";
            intType.IsFixedLength = true;
            intType.IsFixedPrecisionScale = true;
            intType.Prefix = null;
            intType.all = null;
            mappings.Add(intType);
            ColumnTypeInfo smallintType = new ColumnTypeInfo();
            smallintType.TypeName = "smallint";
            smallintType.ProviderDbType = 10;
            smallintType.ColumnSize = 5;
            smallintType.CreateFormat = "smallint";
            smallintType.CreateParameters = null;
            smallintType.DataType = "SMALLINT";
            smallintType.IsFixedLength = true;
            smallintType.IsFixedPrecisionScale = true;
            smallintType.Prefix = null;
            smallintType.all = null;
            mappings.Add(smallintType);
            ColumnTypeInfo floatType = new ColumnTypeInfo();
            floatType.TypeName = "float";
            floatType.ProviderDbType = 15;
            floatType.ColumnSize = 24;
            floatType.CreateFormat = "float({0})";
            floatType.CreateParameters = "precision";
            floatType.DataType = "FLOAT";
            floatType.IsFixedLength = true;
            floatType.IsFixedPrecisionScale = true;
            floatType.Prefix = null;
            floatType.all = null;
            mappings.Add(floatType);
            // This second float entry has ProviderDbType 8 and size 53, next to the size-24 entry
            // above. Both share TypeName float and differ by DataType.
            ColumnTypeInfo doubleType = new ColumnTypeInfo();
            doubleType.TypeName = "float";
            doubleType.ProviderDbType = 8;
            doubleType.ColumnSize = 53;
            doubleType.CreateFormat = "float({0})";
            doubleType.CreateParameters = "precision";
            doubleType.DataType = "DOUBLE";
            doubleType.IsFixedLength = true;
            doubleType.IsFixedPrecisionScale = true;
            doubleType.Prefix = null;
            doubleType.all = null;
            mappings.Add(doubleType);
            // Decimal is the only entry with IsFixedPrecisionScale set to false, and the only one
            // with Prefix and all set, to "38" and "0".
            ColumnTypeInfo decimalType = new ColumnTypeInfo();
            decimalType.TypeName = "decimal";
            decimalType.ProviderDbType = 7;
            decimalType.ColumnSize = 38;
            decimalType.CreateFormat = "decimal({0},{1})";
            decimalType.CreateParameters = "precision, scale";
            decimalType.DataType = "DECIMAL";
            decimalType.IsFixedLength = true;
            decimalType.IsFixedPrecisionScale = false;
            decimalType.Prefix = "38";
            decimalType.all = "0";
            mappings.Add(decimalType);
            if (serverVersion > 8)
            {
                ColumnTypeInfo dateType = new ColumnTypeInfo();
                dateType.TypeName = "date";
                dateType.ProviderDbType = 5;
                dateType.ColumnSize = 3;
                dateType.CreateFormat = "date";
                dateType.CreateParameters = null;
                dateType.DataType = "DATE";
                dateType.IsFixedLength = true;
                dateType.IsFixedPrecisionScale = true;
                dateType.Prefix = null;
                dateType.all = null;
                mappings.Add(dateType);
                ColumnTypeInfo timeType = new ColumnTypeInfo();
                timeType.TypeName = "time";
                timeType.ProviderDbType = 17;
                timeType.ColumnSize = 5;
                timeType.CreateFormat = "time";
                timeType.CreateParameters = null;
                timeType.DataType = "TIME";
                timeType.IsFixedLength = true;
                timeType.IsFixedPrecisionScale = true;
                timeType.Prefix = null;
                timeType.all = null;
                mappings.Add(timeType);
            }
            else
            {
                ColumnTypeInfo dateType = new ColumnTypeInfo();
                dateType.TypeName = "datetime";
                dateType.ProviderDbType = 5;
                dateType.ColumnSize = 3;
                dateType.CreateFormat = "datetime";
                dateType.CreateParameters = null;
                dateType.DataType = "DATE";
                dateType.IsFixedLength = true;
                dateType.IsFixedPrecisionScale = true;
                dateType.Prefix = null;
                dateType.all = null;
                mappings.Add(dateType);
                ColumnTypeInfo timeType = new ColumnTypeInfo();
                timeType.TypeName = "datetime";
                timeType.ProviderDbType = 17;
                timeType.ColumnSize = 5;
                timeType.CreateFormat = "datetime";
                timeType.CreateParameters = null;
                timeType.DataType = "TIME";
                timeType.IsFixedLength = true;
                timeType.IsFixedPrecisionScale = true;
                timeType.Prefix = null;
                timeType.all = null;
                mappings.Add(timeType);
            }
            ColumnTypeInfo timestampType = new ColumnTypeInfo();
            timestampType.TypeName = "timestamp";
            timestampType.ProviderDbType = 6;
            timestampType.ColumnSize = 8;
            timestampType.CreateFormat = "timestamp";
            timestampType.CreateParameters = null;
            timestampType.DataType = "TIMESTAMP";
            timestampType.IsFixedLength = true;
            timestampType.IsFixedPrecisionScale = true;
            timestampType.Prefix = null;
            timestampType.all = null;
            mappings.Add(timestampType);
            return mappings;
        }

        /// <summary>
        /// Wraps a procedure call in ODBC escape braces. Text that already starts with "?" or
        /// "call" after StringUtil2.gI is only wrapped. Otherwise each parameter adds a "?", except
        /// a direction-3 RETURN_VALUE, which becomes a leading "? = ". For MyProc with
        /// RETURN_VALUE, a and b the result is "{? = CALL MyProc(?,?)}"; with no parameters or null
        /// parameters it is "{CALL MyProc}".
        /// </summary>
        protected internal override string RewriteStoredProcedureText(string procedureText, EvdeFen.Sql.QueryParameterCollection parameters)
        {
            string callText = null;
            string normalized = StringUtil2.gI(procedureText.Trim());
            if (!normalized.StartsWith("?") && !normalized.StartsWith("call"))
            {
                string returnPart = "";
                string argumentPart = "";
                if (parameters != null)
                {
                    for (int index = 0; index < parameters.Size(); index++)
                    {
                        if (parameters.Get(index).GetDirection() == 3 && StringUtil2.ch(parameters.Get(index).GetName(), "RETURN_VALUE"))
                        {
                            returnPart = "? = ";
                        }
                        else
                        {
                            argumentPart += "?,";
                        }
                    }
                    if (!StringUtil2.ge(argumentPart))
                    {
                        // Drops the trailing comma left by the loop before adding the parentheses.
                        argumentPart = "(" + StringHelper.e(argumentPart, 0, argumentPart.Length - 1) + ")";
                    }
                }
                callText = returnPart + "CALL " + procedureText + argumentPart;
            }
            else
            {
                callText = procedureText;
            }
            return "{" + callText + "}";
        }

        protected internal override string GetProviderName()
        {
            return "ODBC";
        }

        /// <summary>
        /// Returns null; no connection string is built here.
        /// </summary>
        protected internal override string BuildConnectionString(TypedHashtable<string, string> properties)
        {
            return null;
        }

        protected internal override DataProvider CreateDialect(string providerName, string version, TypedHashtable<string, string> properties)
        {
            return new ConfiguredNamedDialect(providerName);
        }

        protected internal override CatalogSchemaModifier CreateQueryModifier()
        {
            return new CatalogSchemaModifier(this, false, false);
        }

        /// <summary>
        /// Values pass through unchanged for every pair of types.
        /// </summary>
        protected internal override object ConvertValue(object value, int dataType, int targetType)
        {
            return value;
        }

        /// <summary>
        /// Tests run in order and the first match wins; varchar uses StringUtil2.Q with true, the
        /// rest use StringUtil2.ch. Unrecognized names fall back to 16, the varchar code, so
        /// "bigint" gives 12 and "container" gives 1.
        /// </summary>
        protected internal override int GetTypeCodeByName(string typeName)
        {
            if (StringUtil2.Q(typeName, "varchar", true))
            {
                return 16;
            }
            if (StringUtil2.ch("decimal", typeName))
            {
                return 8;
            }
            if (StringUtil2.ch("date", typeName))
            {
                return 5;
            }
            if (StringUtil2.ch("time", typeName))
            {
                return 17;
            }
            if (StringUtil2.ch("timestamp", typeName))
            {
                return 6;
            }
            if (StringUtil2.ch("binary", typeName) || StringUtil2.ch("container", typeName))
            {
                return 1;
            }
            if (StringUtil2.ch("int", typeName))
            {
                return 11;
            }
            if (StringUtil2.ch("bigint", typeName))
            {
                return 12;
            }
            if (StringUtil2.ch("bit", typeName))
            {
                return 3;
            }
            return 16;
        }

        /// <summary>
        /// A name that StringUtil2.ge rejects gives false without calling StringUtil2.cF. Otherwise
        /// the answer is cF against "System.Data.Odbc".
        /// </summary>
        public static bool CreateException(string providerName)
        {
            return !StringUtil2.ge(providerName) && StringUtil2.cF(providerName, "System.Data.Odbc");
        }

        /// <summary>
        /// Starts from the base options, uses "?" for parameter names, and disables the builder's
        /// own limit and offset so that BuildStatementText can append OFFSET and FETCH FIRST
        /// without duplicating them.
        /// </summary>
        protected internal override EvdeFen.Sql.RebuildOptions CreateRebuildOptions()
        {
            EvdeFen.Sql.RebuildOptions options = base.CreateRebuildOptions();
            options.SetParaNamePattern("?");
            options.SetUseLimit(false);
            options.SetUseOffset(false);
            return options;
        }
    }
}
