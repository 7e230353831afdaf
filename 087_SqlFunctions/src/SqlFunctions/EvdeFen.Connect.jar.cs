/*
 * Turns a parsed SQL statement into a table of column-to-value pairs, downloads a license file,
 * and provides an abstract list with a case-insensitive name index and filters. BuildValues resets
 * the builder's per-call state and picks an operation code from the statement type. CollectValues
 * gathers values from the statement's columns and its criteria. AddColumnValue resolves each
 * column's info and formats its value, and PutValue stores the value under its final key. The
 * column-info cache in tableColumns is built once per builder and reused by later calls.
 * ComparableList keeps its name index valid by discarding it after every change that can move or
 * replace items.
 */
using System;

namespace SqlFunctions
{

    /// <summary>
    /// Nine independent boolean switches; each starts as false because the constructor sets
    /// nothing.
    /// </summary>
    internal class OptionFlags
    {

        public bool AllowWrite;

        public bool AllowLoad;

        public bool AllowTrace;

        public bool AllowQuery;

        public bool AllowUpdate;

        public bool AllowSelect;

        public bool AllowDelete;

        public bool AllowMerge;

        public bool AllowJoin;

        public OptionFlags()
        {
        }
    }

    internal partial class ArgumentBuilder
    {

        /// <summary>
        /// Connection that supplies options, naming and case rules, column metadata and statement
        /// preparation for every value conversion.
        /// </summary>
        private ProviderConnection2 connection;

        /// <summary>
        /// Parsed form of the query passed to the most recent BuildValues call; AddColumnValue and
        /// GetTableColumns read its statement.
        /// </summary>
        private EvdeFen.Sql.SqlParser query;

        /// <summary>
        /// Counter for the synthetic "mappednameN" keys PutValue creates when UseMappedInput is on;
        /// BuildValues resets it to 1, so keys restart at mappedname1 in each result.
        /// </summary>
        private int mappedNameIndex;

        /// <summary>
        /// Per-table column info from connection.Prepare, filled lazily by GetTableColumns and
        /// never reset, so the first statement's tables serve every later call.
        /// </summary>
        private TypedHashtable<string, ColumnInfoCollection> tableColumns;

        /// <summary>
        /// When true, AddColumnValue drops any column whose info has an empty or missing
        /// "info:value" extra entry.
        /// </summary>
        private bool skipEmptyValues;

        /// <summary>
        /// Holds the same table that BuildValues returns; each call replaces it with a new one.
        /// </summary>
        private SynchronizedHashtable values;

        public ArgumentBuilder(ProviderConnection2 connection)
        {
            values = new SynchronizedHashtable();
            this.connection = connection;
        }

        public void SetSkipEmptyValues(bool skip)
        {
            skipEmptyValues = skip;
        }

        /// <summary>
        /// Returns an empty table for command type 4 and for stored procedures; otherwise it
        /// validates the statement, derives the operation code and collects values from it.
        /// </summary>
        public SynchronizedHashtable BuildValues(EvdeFen.Sql.SQLQuery sqlQuery, EvdeFen.Sql.QueryParameterCollection parameters)
        {
            query = sqlQuery.GetQuery();
            mappedNameIndex = 1;
            // The field and the local alias one new table, so values added during collection are
            // visible through both.
            SynchronizedHashtable result = (values = new SynchronizedHashtable());
            int operation = 0;
            if (sqlQuery.GetCommandType() != 4 && !query.IsStoredProcedure())
            {
                // An UNKNOWN statement type is accepted only if QueryRewriter can rewrite the
                // query and the ParseSql setting is false; ParseSql defaults to true, so without
                // that setting an unknown statement always throws.
                if (query.GetStatementType() == EvdeFen.Sql.StatementType.UNKNOWN && (!QueryRewriter.CanRewrite(connection, sqlQuery) || ConfigHost.Source.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.ParseSql, true)))
                {
                    throw ErrorFactory2.Create("ConnectionException", "Invalid statement for the command type specified.");
                }
                // Operation codes: UPDATE gives 2, INSERT and UPSERT give 1, DELETE gives 3 and
                // GETDELETED gives 4. Any other type, such as SELECT, keeps 0, so CollectValues
                // reads only the criteria.
                if (query.GetStatementType() == EvdeFen.Sql.StatementType.UPDATE)
                {
                    operation = 2;
                }
                else if (query.GetStatementType() == EvdeFen.Sql.StatementType.INSERT || query.GetStatementType() == EvdeFen.Sql.StatementType.UPSERT)
                {
                    operation = 1;
                }
                else if (query.GetStatementType() == EvdeFen.Sql.StatementType.DELETE)
                {
                    operation = 3;
                }
                else if (query.GetStatementType() == EvdeFen.Sql.StatementType.GETDELETED)
                {
                    operation = 4;
                }
                if (query.GetStatement() != null)
                {
                    CollectValues(result, query.GetStatement(), parameters, operation);
                }
            }
            return result;
        }

        /// <summary>
        /// Statements that carry a nested select (INSERT ... SELECT, UPDATE or DELETE with a
        /// select) contribute nothing. For the rest, SET/VALUES columns are read when the operation
        /// is not 0, and then the WHERE criteria are read.
        /// </summary>
        private void CollectValues(SynchronizedHashtable target, EvdeFen.Sql.SqlStatement statement, EvdeFen.Sql.QueryParameterCollection parameters, int operation)
        {
            bool isInsertSelect = statement is EvdeFen.Sql.SqlInsertStatement && ((EvdeFen.Sql.SqlInsertStatement)statement).GetSelect() != null;
            bool isUpdateSelect = statement is EvdeFen.Sql.SqlUpdateStatement && ((EvdeFen.Sql.SqlUpdateStatement)statement).GetSelect() != null;
            bool isDeleteSelect = statement is EvdeFen.Sql.SqlDeleteStatement && ((EvdeFen.Sql.SqlDeleteStatement)statement).GetSelect() != null;
            if (!(isInsertSelect || isUpdateSelect || isDeleteSelect))
            {
                if (statement.GetColumns() != null && operation != 0)
                {
                    ColumnInfoCollection columnSet = null;
                    global::System.Collections.Generic.List<EvdeFen.Sql.SqlColumn> columns = statement.GetColumns();
                    foreach (EvdeFen.Sql.SqlColumn item in columns)
                    {
                        // For UPDATE without FlexibleSchema, the table's column set is fetched
                        // once, on the first column, and each column is checked before its value
                        // is taken. A failing check throws mid-loop and leaves the values gathered
                        // so far in target.
                        if (operation == 2 && !ConfigHost.Source.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.FlexibleSchema, false))
                        {
                            if (columnSet == null)
                            {
                                EvdeFen.Sql.SqlTable table = statement.GetTable();
                                columnSet = connection.QueryColumnSet(table.GetCatalog(), table.GetSchema(), table.GetName(), false, true);
                            }
                            ValidateUpdateColumn(connection, item, columnSet);
                        }
                        // Only general columns add values, and they pass allowMultiple as true, so
                        // a column named twice builds a list instead of overwriting.
                        if (item is EvdeFen.Sql.SqlGeneralColumn)
                        {
                            AddColumnValue(target, (EvdeFen.Sql.SqlGeneralColumn)item, null, parameters, true);
                        }
                    }
                }
                if (statement.GetCriteria() != null)
                {
                    // The connection option EnableLooseCriteriaEvaluation switches between the
                    // loose and the strict criteria walk.
                    if (connection.GetBoolOption("EnableLooseCriteriaEvaluation", false))
                    {
                        CollectLooseCriteria(target, (EvdeFen.Sql.SqlExpression)statement.GetCriteria(), parameters);
                    }
                    else
                    {
                        CollectStrictCriteria(target, statement.GetCriteria(), parameters);
                    }
                }
            }
        }

        /// <summary>
        /// Walks through NOT nodes and through both sides of every logical condition, whatever its
        /// operator. It takes every comparison whose left side is a general column, whatever the
        /// comparison operator. For example, NOT (a = 1 OR b &gt; 2) yields a=1 and b=2.
        /// </summary>
        private void CollectLooseCriteria(SynchronizedHashtable target, EvdeFen.Sql.SqlExpression expression, EvdeFen.Sql.QueryParameterCollection parameters)
        {
            if (expression is EvdeFen.Sql.SqlConditionNot)
            {
                CollectLooseCriteria(target, ((EvdeFen.Sql.SqlConditionNot)expression).GetCondition(), parameters);
            }
            else if (expression is EvdeFen.Sql.SqlCriteria)
            {
                if (((EvdeFen.Sql.SqlCriteria)expression).GetLeft() is EvdeFen.Sql.SqlGeneralColumn)
                {
                    AddColumnValue(target, (EvdeFen.Sql.SqlGeneralColumn)((EvdeFen.Sql.SqlCriteria)expression).GetLeft(), ((EvdeFen.Sql.SqlCriteria)expression).GetRight(), parameters, false);
                }
            }
            else if (expression is EvdeFen.Sql.SqlCondition)
            {
                CollectLooseCriteria(target, ((EvdeFen.Sql.SqlCondition)expression).GetLeft(), parameters);
                CollectLooseCriteria(target, ((EvdeFen.Sql.SqlCondition)expression).GetRight(), parameters);
            }
        }

        /// <summary>
        /// Takes only EQUAL comparisons with a general column on the left. Other comparisons and
        /// other expression kinds add nothing but return true. Any condition whose operator is not
        /// And clears the whole target, including earlier SET/VALUES entries, and the false result
        /// stops the walk all the way up. For example, a = 1 AND (b = 2 OR c = 3) adds a, then
        /// reaches the OR, clears everything and returns false.
        /// </summary>
        private bool CollectStrictCriteria(SynchronizedHashtable target, EvdeFen.Sql.SqlExpression expression, EvdeFen.Sql.QueryParameterCollection parameters)
        {
            if (expression is EvdeFen.Sql.SqlCriteria)
            {
                EvdeFen.Sql.SqlCriteria sqlCriteria = (EvdeFen.Sql.SqlCriteria)expression;
                if (sqlCriteria.GetOperator() == EvdeFen.Sql.ComparisonType.EQUAL && ((EvdeFen.Sql.SqlCriteria)expression).GetLeft() is EvdeFen.Sql.SqlGeneralColumn)
                {
                    AddColumnValue(target, (EvdeFen.Sql.SqlGeneralColumn)((EvdeFen.Sql.SqlCriteria)expression).GetLeft(), ((EvdeFen.Sql.SqlCriteria)expression).GetRight(), parameters, false);
                }
            }
            else if (expression is EvdeFen.Sql.SqlCondition)
            {
                EvdeFen.Sql.SqlCondition sqlCondition = (EvdeFen.Sql.SqlCondition)expression;
                if (sqlCondition.GetLogicOp() != EvdeFen.Sql.SqlLogicalOperator.And)
                {
                    target.Clear();
                    return false;
                }
                if (!CollectStrictCriteria(target, sqlCondition.GetLeft(), parameters))
                {
                    return false;
                }
                if (!CollectStrictCriteria(target, sqlCondition.GetRight(), parameters))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Resolves the key and column info, then handles three value shapes: a bound parameter, an
        /// expression list, or a plain value expression. Anything else adds nothing. In the
        /// parameter and list branches, the "already present" check uses the raw column name, while
        /// the value is stored under mappedName.
        /// </summary>
        private void AddColumnValue(SynchronizedHashtable target, EvdeFen.Sql.SqlGeneralColumn column, EvdeFen.Sql.SqlExpression valueExpression, EvdeFen.Sql.QueryParameterCollection parameters, bool allowMultiple)
        {
            // The lowercased table name of the outer statement serves both the internal-name
            // lookup and the column-info lookup for unqualified columns.
            string tableName = query.GetStatement().GetTableName().ToLower();
            string columnName = column.GetColumnName();
            // SET/VALUES callers pass null, so the value then comes from the column's own value
            // expression.
            if (valueExpression == null)
            {
                valueExpression = column.GetValueExpr();
            }
            string mappedName = columnName;
            // With UseInternalName, the suffix-stripped name is looked up for an
            // "internalcolumnname" extra entry. A missing or empty entry falls back to the column
            // name as written.
            if (ConfigHost.Source.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.UseInternalName))
            {
                ColumnInfoCollection columnSet = connection.QueryColumnSet(null, null, tableName, false, true);
                string baseName = StripColumnSuffix(columnName);
                if (columnSet.ContainsName(baseName))
                {
                    mappedName = columnSet.ExtraInfoByName(baseName, "internalcolumnname");
                }
                if (mappedName == null || mappedName.Length <= 0)
                {
                    mappedName = columnName;
                }
            }
            ConnectionTypeConverter formatter = connection.GetNamingRules();
            ConnectionTypeConverter converter = connection.GetCaseRules();
            ColumnInfoCollection tableColumnSet = null;
            // Qualified columns look up their own table's valid name in the cache; unqualified
            // ones use the statement's table.
            tableColumnSet = ((column.GetTable() == null) ? this.GetTableColumns().Get(tableName) : this.GetTableColumns().Get(column.GetTable().GetValidName()));
            // Default info with type code 16 and size 2000 is used when the cache lacks the
            // column. Code 16 matches none of the codes 5, 6, 7, 8 or 15 tested below, so such
            // values pass through without type conversion.
            EvdeFen.Sql.ColumnInfo columnInfo = new EvdeFen.Sql.ColumnInfo(column.GetColumnName(), 16, 2000);
            if (tableColumnSet != null && tableColumnSet.ContainsName(column.GetColumnName()))
            {
                columnInfo = tableColumnSet.GetColumnByName(column.GetColumnName());
            }
            if (skipEmptyValues && StringUtil2.IsNullOrEmpty(columnInfo.GetExtraInfo("info:value")))
            {
                return;
            }
            if (AliasHelper.IsParameterExpression(valueExpression))
            {
                EvdeFen.Sql.QueryParameter queryParameter = FindParameter(parameters, ((EvdeFen.Sql.SqlValueExpression)valueExpression).GetParameterName());
                // A parameter counts only if it is found, its original value is not null, and the
                // column has not already been collected, so the first parameter value for a column
                // wins.
                if (queryParameter != null && queryParameter.GetOriginalValue() != null && !target.ContainsKey(columnName))
                {
                    object originalValue = queryParameter.GetOriginalValue();
                    string value;
                    if (originalValue is string)
                    {
                        // String parameter values for data type codes 5, 6, 7, 8 and 15 are parsed
                        // with the case rules and then formatted with the naming rules. Strings
                        // for other types are kept as given, and non-string values go straight to
                        // the formatter.
                        if (7 == columnInfo.GetDataType() || 8 == columnInfo.GetDataType() || 15 == columnInfo.GetDataType() || 6 == columnInfo.GetDataType() || 5 == columnInfo.GetDataType())
                        {
                            object converted = converter.ConvertValue((string)originalValue, columnInfo.GetDataType(), columnInfo.GetScale());
                            value = formatter.FormatObject(converted);
                        }
                        else
                        {
                            value = (string)originalValue;
                        }
                    }
                    else
                    {
                        value = formatter.FormatObject(queryParameter.GetOriginalValue());
                    }
                    // A null result from the formatter means nothing is stored for this column.
                    if (value != null)
                    {
                        PutValue(target, mappedName, value, allowMultiple);
                    }
                }
            }
            else if (valueExpression is EvdeFen.Sql.SqlExpressionList)
            {
                // Builds an IN-style text such as ('x','y') or (1,2) from the list, with a comma
                // before every item after the first. STRING and DATETIME items are wrapped in
                // single quotes, and all other items are appended bare.
                TextBuilder list = new TextBuilder();
                EvdeFen.Sql.SqlExpression[] exprList = ((EvdeFen.Sql.SqlExpressionList)valueExpression).GetExprList();
                foreach (EvdeFen.Sql.SqlExpression item in exprList)
                {
                    if (list.GetLength() > 0)
                    {
                        list.Append(",");
                    }
                    EvdeFen.Sql.SqlValueType sqlValueType = EvdeFen.Sql.SqlValueType.UNKNOWN;
                    // A parameter item that is missing, has no value, or whose column is already
                    // in target keeps this empty text and the UNKNOWN type, so it adds an empty
                    // unquoted entry; for example, 1 and such an item give (1,).
                    string itemValue = "";
                    if (AliasHelper.IsParameterExpression(item))
                    {
                        EvdeFen.Sql.QueryParameter itemParameter = FindParameter(parameters, ((EvdeFen.Sql.SqlValueExpression)item).GetParameterName());
                        if (itemParameter != null && itemParameter.GetOriginalValue() != null && !target.ContainsKey(columnName))
                        {
                            // For parameter items, the column's data type (through
                            // QueryRewriter.GetValueType) decides quoting; for literal items, the
                            // evaluated value's own type decides it.
                            sqlValueType = QueryRewriter.GetValueType(columnInfo.GetDataType());
                            object itemOriginalValue = itemParameter.GetOriginalValue();
                            if (itemOriginalValue is string)
                            {
                                if (7 == columnInfo.GetDataType() || 8 == columnInfo.GetDataType() || 15 == columnInfo.GetDataType() || 6 == columnInfo.GetDataType() || 5 == columnInfo.GetDataType())
                                {
                                    object converted = converter.ConvertValue((string)itemOriginalValue, columnInfo.GetDataType(), columnInfo.GetScale());
                                    itemValue = formatter.FormatObject(converted);
                                }
                                else
                                {
                                    itemValue = (string)itemOriginalValue;
                                }
                            }
                            else
                            {
                                itemValue = formatter.FormatObject(itemOriginalValue);
                            }
                        }
                    }
                    else
                    {
                        EvdeFen.Sql.SqlValue sqlValue = item.Evaluate();
                        sqlValueType = sqlValue.GetValueType();
                        string valueAsString = sqlValue.GetValueAsString("");
                        // Numeric literals are converted against the column's type and scale with
                        // the default converter before formatting; other literals keep their
                        // evaluated text.
                        if (EvdeFen.Sql.SqlValueType.NUMBER == sqlValueType)
                        {
                            object converted = ConnectionTypeConverter.Default.ConvertValue(valueAsString, columnInfo.GetDataType(), columnInfo.GetScale());
                            itemValue = formatter.FormatObject(converted);
                        }
                        else
                        {
                            itemValue = valueAsString;
                        }
                    }
                    if (sqlValueType == EvdeFen.Sql.SqlValueType.STRING || sqlValueType == EvdeFen.Sql.SqlValueType.DATETIME)
                    {
                        list.Append("'").Append(itemValue).Append("'");
                    }
                    else
                    {
                        list.Append(itemValue);
                    }
                }
                PutValue(target, mappedName, "(" + list + ")", allowMultiple);
            }
            else
            {
                // Column-to-column comparisons, functions and other non-value expressions end here
                // without adding anything.
                if (!(valueExpression is EvdeFen.Sql.SqlValueExpression))
                {
                    return;
                }
                EvdeFen.Sql.SqlValue evaluated = ((valueExpression == null) ? null : valueExpression.Evaluate());
                // SQL NULL literals are skipped, so a condition such as col = NULL contributes no
                // entry.
                if (evaluated != null && evaluated.GetValueType() != EvdeFen.Sql.SqlValueType.NULL)
                {
                    string formatted;
                    // For type codes 7, 8 and 15, numeric literals use the default converter and
                    // all other literals use the connection's case rules. Both results then go
                    // through the naming-rules formatter.
                    if (7 == columnInfo.GetDataType() || 8 == columnInfo.GetDataType() || 15 == columnInfo.GetDataType())
                    {
                        if (evaluated.GetValueType() == EvdeFen.Sql.SqlValueType.NUMBER)
                        {
                            object converted = ConnectionTypeConverter.Default.ConvertValue(evaluated.GetValueAsString(null), columnInfo.GetDataType(), columnInfo.GetScale());
                            formatted = formatter.FormatObject(converted);
                        }
                        else
                        {
                            object converted = converter.ConvertValue(evaluated.GetValueAsString(null), columnInfo.GetDataType(), columnInfo.GetScale());
                            formatted = formatter.FormatObject(converted);
                        }
                    }
                    else if (6 == columnInfo.GetDataType() || 5 == columnInfo.GetDataType())
                    {
                        object converted;
                        string rawValue = evaluated.GetValueAsString(null);
                        // For type codes 5 and 6, a conversion failure is tolerated only when the
                        // connection reports SupportsDateLiterals. The raw literal text is then
                        // passed to the formatter unchanged; otherwise the exception is rethrown.
                        try
                        {
                            converted = converter.ConvertValue(rawValue, columnInfo.GetDataType(), columnInfo.GetScale());
                        }
                        catch (ProviderException ex)
                        {
                            if (connection.GetBoolOptionFor(EvdeFen.Sql.DbOptions.SupportsDateLiterals, false))
                            {
                                converted = rawValue;
                            }
                            else
                            {
                                throw ex;
                            }
                        }
                        formatted = formatter.FormatObject(converted);
                    }
                    else
                    {
                        // Every other type stores the literal's text as evaluated, with no
                        // conversion.
                        formatted = evaluated.GetValueAsString(null);
                    }
                    if (formatted != null)
                    {
                        PutValue(target, mappedName, formatted, allowMultiple);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the cache on first use from connection.Prepare on the current statement. Any
        /// exception from Prepare is swallowed and the cache is left as an empty table. Because the
        /// field is then non-null, it is never retried.
        /// </summary>
        private TypedHashtable<string, ColumnInfoCollection> GetTableColumns()
        {
            if (tableColumns == null)
            {
                tableColumns = new TypedHashtable<string, ColumnInfoCollection>();
                if (query.GetStatement() != null)
                {
                    try
                    {
                        tableColumns = connection.Prepare(query.GetStatement());
                    }
                    catch (global::System.Exception)
                    {
                    }
                }
            }
            return tableColumns;
        }

        /// <summary>
        /// Throws when the column is not in the table's column set. Unless the connection option
        /// allowreadonlycolumnsinupdate is set, it also throws when the column is read-only.
        /// </summary>
        private static void ValidateUpdateColumn(ProviderConnection2 providerConnection, EvdeFen.Sql.SqlColumn column, ColumnInfoCollection columns)
        {
            if (!columns.ContainsName(column.GetColumnName()))
            {
                throw ErrorFactory2.Create("ColumnDoesNotExistException", "The column [{0}] does not exist", column.GetColumnName());
            }
            if (!providerConnection.GetBoolOption("allowreadonlycolumnsinupdate", false) && columns.IsReadonlyByName(column.GetColumnName()))
            {
                throw ErrorFactory2.Create("ReadOnlyException", "Column [{0}] could not be updated. This column is read-only.", column.GetColumnName());
            }
        }

        /// <summary>
        /// Delegates parameter lookup by name to QueryRewriter, so both share one matching rule.
        /// </summary>
        private static EvdeFen.Sql.QueryParameter FindParameter(EvdeFen.Sql.QueryParameterCollection parameters, string name)
        {
            return QueryRewriter.FindParameter(parameters, name);
        }

        /// <summary>
        /// Cuts the name at its first '#', so "price#2" becomes "price" and "a#b#c" becomes "a".
        /// When the '#' is the first character, the prefix is empty, so every '#' is replaced by
        /// '_' instead: "#x" becomes "_x".
        /// </summary>
        private static string StripColumnSuffix(string columnName)
        {
            if (columnName.Contains("#"))
            {
                string text = StringHelper.SubstringRange(columnName, 0, columnName.IndexOf('#'));
                if (StringUtil2.IsNullOrEmpty(text))
                {
                    text = StringUtil2.ReplaceAll(columnName, "#", "_");
                }
                return text;
            }
            return columnName;
        }

        /// <summary>
        /// Stores one value under its final key. A repeated key with allowMultiple set turns the
        /// value into a list: the first value is a string, the second replaces it with a list of
        /// both, and later ones are appended.
        /// </summary>
        private void PutValue(SynchronizedHashtable target, string key, string value, bool allowMultiple)
        {
            // The '#' suffix is stripped from the key unless FlexibleSchema is on.
            string name = (ConfigHost.Source.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.FlexibleSchema) ? key : StripColumnSuffix(key));
            // With UseMappedInput, the real name is recorded under "map:mappednameN" and the value
            // goes under "mappednameN". Because N grows with every call, keys never repeat within
            // a result, so the list-building branch is not reached in this mode.
            if (ConfigHost.Source.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.UseMappedInput))
            {
                target.Put("map:mappedname" + mappedNameIndex, name);
                name = "mappedname" + mappedNameIndex++;
            }
            if (target.ContainsKey(name) && allowMultiple)
            {
                object existing = target.GetValue(name);
                if (existing is ItemList<string>)
                {
                    ((ItemList<string>)existing).Add(value);
                    return;
                }
                string previous = (string)existing;
                target.Remove(name);
                ItemList<string> list = new ItemList<string>();
                list.Add(previous);
                list.Add(value);
                target.Put(name, list);
            }
            else
            {
                target.Put(name, value);
            }
        }
    }

    internal sealed partial class LicenseDownloader : OperationBase
    {

        /// <summary>
        /// Always returns null.
        /// </summary>
        public string GetSourceName()
        {
            return null;
        }

        /// <summary>
        /// Checks the connection properties, requests license data, checks that the response starts
        /// with the expected header, and writes it as a .lic file into the given directory. Every
        /// failure is raised through ErrorFactory2 with a message.
        /// </summary>
        public void DownloadLicense(ConnectionProperties properties)
        {
            string name = properties.GetProperty("Name");
            string email = properties.GetProperty("Email");
            string productKey = properties.GetProperty("ProductKey");
            string fileLocation = properties.GetProperty("FileLocation");
            // An empty ProductKey means a trial request, which is the only case where Name and
            // Email are required.
            bool isTrial = StringUtil2.IsNullOrEmpty(productKey);
            if (isTrial)
            {
                if (StringUtil2.IsNullOrEmpty(name))
                {
                    throw ErrorFactory2.Create("", "The 'Name' is required.");
                }
                if (StringUtil2.IsNullOrEmpty(email))
                {
                    throw ErrorFactory2.Create("", "The 'Email' is required.");
                }
            }
            // FileLocation must be given, must exist and must be a directory, checked in that
            // order so the message names the first failing condition.
            if (StringUtil2.IsNullOrEmpty(fileLocation))
            {
                throw ErrorFactory2.Create("", "The 'FileLocation' is required.");
            }
            if (!StringUtil2.PathExists(fileLocation))
            {
                throw ErrorFactory2.Create("", "The location doesn't exist. '{0}'", fileLocation);
            }
            if (!StringUtil2.IsDirectory(fileLocation))
            {
                throw ErrorFactory2.Create("", "The FileLocation should be a directory name.");
            }
            string productCode = ConnectionDefaults.ProductCode;
            string version = ConnectionDefaults.ProductVersion;
            string licenseName = ConnectionDefaults.LicenseName;
            string language = ConnectionDefaults.GetValue("Lang");
            // An empty language setting or "en" uses the base host; any other language is appended
            // as a path segment.
            string host = ((StringUtil2.IsNullOrEmpty(language) || StringUtil2.EqualsIgnoreCase("en", language)) ? "licensing.vendor.example" : ("licensing.vendor.example/" + language));
            string licenseKind = (isTrial ? "trial license" : "license");
            string nodeId = LicenseBase.GetNodeId();
            TextBuilder url = new TextBuilder();
            // The query string carries the product code, the node id from LicenseBase, the
            // version, the name (sent twice), the email and fixed flag values.
            url.Append("").Append(host).Append("/lic/").Append("?prod=")
                .Append(productCode)
                .Append("&nodeid=")
                .Append(nodeId)
                .Append("")
                .Append(version)
                .Append("&uid=")
                .Append(name)
                .Append("&name=")
                .Append(name)
                .Append("&email=")
                .Append(email)
                .Append("&canemail=")
                .Append("0")
                .Append("&c=")
                .Append("1")
                .Append("&setup=")
                .Append("true");
            // Trial requests add the itrial action with exp=0; keyed requests add the product key
            // as sno and the xset action.
            if (isTrial)
            {
                url.Append("&a=").Append("itrial");
                url.Append("&exp=").Append("0");
            }
            else
            {
                url.Append("&sno=").Append(productKey);
                url.Append("").Append("true");
                url.Append("&a=").Append("xset");
            }
            NativeRequest request = new NativeRequest(null, this);
            try
            {
                // The request is configured to encode the URL and uses request mode 1 before the
                // GET is sent.
                request.SetConfig("EncodeURL=true");
                request.SetRequestMode(1);
                request.Get(url.ToString());
            }
            catch (global::System.Exception ex)
            {
                // Any failure of the request is wrapped in a message naming the license kind and
                // the underlying error.
                throw ErrorFactory2.Create("", "Unable to download {0} file: {1}", licenseKind, StringUtil2.GetErrorMessage(ex), ex);
            }
            string licenseData = StringUtil2.BytesToString(request.GetResponseBody());
            // A response that does not begin with "REGEDIT4" is rejected, and the received text is
            // included in the error message.
            if (!licenseData.StartsWith("REGEDIT4"))
            {
                throw ErrorFactory2.Create("", "Invalid {0} data: {1}", licenseKind, licenseData);
            }
            // The file name is the configured license name plus ".lic", combined with the target
            // directory.
            string licenseFile = StringUtil2.CombinePath(fileLocation, licenseName + ".lic");
            try
            {
                SecureFile.SaveFileUtf8(ProtectionContext.Disabled, licenseData, licenseFile, 2, false);
            }
            catch (global::System.Exception ex2)
            {
                throw ErrorFactory2.Create("", "Unable to write {0} file: {1}", licenseKind, StringUtil2.GetErrorMessage(ex2), ex2);
            }
        }
    }

    internal abstract partial class ComparableList<T>
    {

        /// <summary>
        /// Backing list; filters may replace it with a new list, so outside holders of the old list
        /// stop seeing changes.
        /// </summary>
        protected internal ItemList<T> items;

        /// <summary>
        /// Maps uppercased item names to positions in items. Null means stale; EnsureIndex rebuilds
        /// it on the next name lookup, so every change to items must null it.
        /// </summary>
        private TypedHashtable<string, int> nameIndex;

        /// <summary>
        /// Ordering that Sort uses.
        /// </summary>
        public abstract int CompareItems(T first, T second);

        /// <summary>
        /// Name used for the index and for matching when no property is given; items with a null or
        /// empty name are not indexed.
        /// </summary>
        protected internal abstract string GetItemName(T item);

        /// <summary>
        /// Copies the array's items in order into a new list.
        /// </summary>
        protected internal ComparableList(T[] initialItems)
        {
            items = new ItemList<T>();
            T[] array = initialItems;
            foreach (T item in array)
            {
                items.Add(item);
            }
        }

        public int GetCount()
        {
            return items.ItemCount();
        }

        public void Sort()
        {
            // Sorting moves items, so the index is dropped afterward.
            items.SortBy(new Comparison<T>(CompareItems));
            InvalidateIndex();
        }

        /// <summary>
        /// Keeps only items that satisfy every pattern, so the patterns are combined with AND. Each
        /// pattern's Kind, Prefix and Escape are passed as MatchesCriteria's kind, value and
        /// property. A null or empty pattern list leaves the items unchanged.
        /// </summary>
        public void FilterBy(ItemList<LikePattern> patterns)
        {
            if (patterns != null && patterns.ItemCount() > 0)
            {
                ItemList<T> matches = new ItemList<T>();
                using (ItemEnumerator2<T> enumerator = items.CreateEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        T item = enumerator.Current;
                        bool flag = true;
                        using (ItemEnumerator2<LikePattern> patternEnumerator = patterns.CreateEnumerator())
                        {
                            while (patternEnumerator.MoveNext())
                            {
                                LikePattern pattern = patternEnumerator.Current;
                                if (!MatchesCriteria(item, pattern.Kind, pattern.Prefix, pattern.Escape))
                                {
                                    flag = false;
                                    break;
                                }
                            }
                        }
                        if (flag)
                        {
                            matches.Add(item);
                        }
                    }
                }
                // The list and index are replaced only when the filter removed at least one item.
                if (matches.ItemCount() != items.ItemCount())
                {
                    items = matches;
                    InvalidateIndex();
                }
            }
        }

        public void FilterByOperator(int kind, string value)
        {
            FilterByOperatorAndValue(kind, value, null);
        }

        /// <summary>
        /// Keeps items that satisfy one MatchesCriteria test. A null value is treated as an empty
        /// string before matching.
        /// </summary>
        public void FilterByOperatorAndValue(int kind, string value, string property)
        {
            if (value == null)
            {
                value = "";
            }
            ItemList<T> matches = new ItemList<T>();
            using (ItemEnumerator2<T> enumerator = items.CreateEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    T item = enumerator.Current;
                    if (MatchesCriteria(item, kind, value, property))
                    {
                        matches.Add(item);
                    }
                }
            }
            if (matches.ItemCount() != items.ItemCount())
            {
                items = matches;
                InvalidateIndex();
            }
        }

        public void AddCollection(ComparableList<T> other)
        {
            AddMatchingItem(other, null);
        }

        /// <summary>
        /// With a name, it copies only the other list's item of that name, if it has one; with
        /// null, it appends all of the other list's items in order.
        /// </summary>
        public void AddMatchingItem(ComparableList<T> other, string name)
        {
            if (name != null)
            {
                if (other.ContainsName(name))
                {
                    items.Add(other.GetItemByName(name));
                    nameIndex = null;
                }
            }
            else
            {
                items.AddRange(other.items);
                nameIndex = null;
            }
        }

        /// <summary>
        /// The index is dropped even when nothing was added.
        /// </summary>
        public void AddRange(T[] newItems)
        {
            if (newItems != null && newItems.Length != 0)
            {
                foreach (T item in newItems)
                {
                    items.Add(item);
                }
            }
            nameIndex = null;
        }

        public void AddItem(T item)
        {
            items.Add(item);
            InvalidateIndex();
        }

        public void RemoveItem(T item)
        {
            items.Remove(item);
            InvalidateIndex();
        }

        public virtual string GetExtraInfo(int index, string key)
        {
            throw ErrorFactory2.Create("ColumnCollection", "ExtraInfo is not implemented on ColumnCollection");
        }

        public virtual string GetExtraInfo(string name, string key)
        {
            throw ErrorFactory2.Create("ColumnCollection", "ExtraInfo is not implemented on ColumnCollection");
        }

        public virtual string[] GetExtraInfoArray(int index, string key)
        {
            throw ErrorFactory2.Create("ColumnCollection", "ExtraInfo is not implemented on ColumnCollection");
        }

        public virtual string[] GetExtraInfoKeys(string name)
        {
            throw ErrorFactory2.Create("ColumnCollection", "ExtraInfo is not implemented on ColumnCollection");
        }

        /// <summary>
        /// Lookup is case-insensitive through uppercasing. A null name becomes "", which is never a
        /// key because empty names are not indexed. Any exception while building or reading the
        /// index gives false.
        /// </summary>
        public bool ContainsName(string name)
        {
            try
            {
                EnsureIndex();
                string text = ((name == null) ? "" : name.ToUpper());
                return nameIndex.ContainsKey(text);
            }
            catch (global::System.Exception)
            {
                return false;
            }
        }

        public void InvalidateIndex()
        {
            nameIndex = null;
        }

        public bool IsEmpty()
        {
            // A null or empty backing list counts as empty.
            return items == null || !(items.ItemCount() > 0);
        }

        /// <summary>
        /// Valid indexes are 0 to count-1. Other indexes go to ThrowIndexOutOfRange; the default
        /// value is returned only if an override of it does not throw.
        /// </summary>
        public T GetItem(int index)
        {
            if (index > -1 && index < items.ItemCount())
            {
                return items.GetAt(index);
            }
            ThrowIndexOutOfRange(index);
            return default(T);
        }

        public void SetItem(int index, T item)
        {
            if (index > -1 && index < items.ItemCount())
            {
                items.SetAt(index, item);
                InvalidateIndex();
            }
            else
            {
                ThrowIndexOutOfRange(index);
            }
        }

        public int IndexOfItem(T item)
        {
            return items.IndexOf(item);
        }

        internal ItemList<T> GetItemList()
        {
            return items;
        }

        protected internal virtual void ThrowIndexOutOfRange(int index)
        {
            throw ErrorFactory2.Create("Collection", "The {0} {1} out of range", "index", index);
        }

        protected internal virtual void ThrowKeyNotFound(string key)
        {
            throw ErrorFactory2.Create("Collection", "The key [{0}] does not exist.", key);
        }

        /// <summary>
        /// The base returns null for every property, so property-based matching here sees a null
        /// value.
        /// </summary>
        protected internal virtual string GetItemValue(T item, string property)
        {
            return null;
        }

        /// <summary>
        /// Case-insensitive lookup through the index. Unknown names go to ThrowKeyNotFound, and the
        /// default value is returned only if that does not throw.
        /// </summary>
        protected internal T GetItemByName(string name)
        {
            EnsureIndex();
            string text = ((name == null) ? "" : name.ToUpper());
            if (nameIndex.ContainsKey(text))
            {
                int position = nameIndex.Get(text);
                return items.GetAt(position);
            }
            ThrowKeyNotFound(name);
            return default(T);
        }

        /// <summary>
        /// Compares lowercased names. Two nulls give 0, a null first name gives -1 against any
        /// second name, and a non-null first name gives 0 against a null second. For example,
        /// ("Abc", "abd") gives a negative result and ("x", null) gives 0.
        /// </summary>
        protected internal int CompareNames(string first, string second)
        {
            first = ((first == null) ? null : first.ToLower());
            second = ((second == null) ? null : second.ToLower());
            if (first != null)
            {
                if (second == null)
                {
                    return 0;
                }
                return first.CompareTo(second);
            }
            if (second == null)
            {
                return 0;
            }
            return -1;
        }

        /// <summary>
        /// Tests the item's name, or the given property's value, by kind. 0 matches all; 1 requires
        /// a non-null value equal to the text ignoring case; 2, 3 and 4 test starts-with, ends-with
        /// and contains with a true flag; 5 passes the text as the pattern for MatchesPattern; 6
        /// matches a null value or one that is not equal. Any other kind matches nothing.
        /// </summary>
        protected internal virtual bool MatchesCriteria(T item, int kind, string value, string property)
        {
            if (kind == 0)
            {
                return true;
            }
            if (1 == kind)
            {
                string text = ((property == null) ? this.GetItemName(item) : this.GetItemValue(item, property));
                return text != null && StringHelper.EqualsIgnoreCase(text, value);
            }
            if (2 == kind)
            {
                return StringUtil2.StartsWith((property == null) ? this.GetItemName(item) : this.GetItemValue(item, property), value, true);
            }
            if (3 == kind)
            {
                return StringUtil2.EndsWith((property == null) ? this.GetItemName(item) : this.GetItemValue(item, property), value, true);
            }
            if (4 == kind)
            {
                return StringUtil2.Contains((property == null) ? this.GetItemName(item) : this.GetItemValue(item, property), value, true);
            }
            if (5 == kind)
            {
                string text2 = ((property == null) ? this.GetItemName(item) : this.GetItemValue(item, property));
                return StringUtil2.MatchesPattern(value, text2);
            }
            if (6 == kind)
            {
                string text3 = ((property == null) ? this.GetItemName(item) : this.GetItemValue(item, property));
                return text3 == null || !StringHelper.EqualsIgnoreCase(text3, value);
            }
            return false;
        }

        /// <summary>
        /// Positions are counted for every item, named or not, so stored positions line up with
        /// items even when some names are skipped.
        /// </summary>
        private void EnsureIndex()
        {
            if (nameIndex == null)
            {
                nameIndex = new TypedHashtable<string, int>();
                int num = -1;
                using (ItemEnumerator2<T> enumerator = items.CreateEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        T item = enumerator.Current;
                        num++;
                        string text = this.GetItemName(item);
                        if (!StringUtil2.IsNullOrEmpty(text))
                        {
                            string key = text.ToUpper();
                            nameIndex.Put(key, num);
                        }
                    }
                }
            }
        }
    }

}
