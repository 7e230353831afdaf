/*
 * Presents an IDataReader as a forward-only result set whose column values come back as the
 * library's own value types. Column metadata is built lazily by GetMetadata, either from the
 * reader's schema table or through RealDbDataAccess, and is cached until NextResult moves on to
 * another result. A read goes from GetValue to GetRawValue or GetTypedValue, then ConvertValue,
 * then ReadValue. ReadValue fetches and normalises the raw column value, and ConvertValue wraps
 * date and time values and converts them to the requested type code. Conversion failures for type
 * codes listed in the "ignoretypeerrors" connection property are logged and become null instead of
 * being thrown.
 */
#region

using System;
using System.Data;
using System.Data.Common;
using EvdeFen.Sql;

#endregion

namespace DataAccess
{
    /// <summary>
    /// Forward only: Previous reports an error and returns false, and Absolute throws.
    /// </summary>
    internal class DataReaderResultSet : IResultSet, IMultipleResultSet
    {
        private IDataReader reader;
        private ColumnInfo[] columns;
        private RealDbDataAccess dataAccess;
        private CoreTypeConverter converter;
        /// <summary>
        /// Null means no conversion error is ignored, an empty array means every one is ignored
        /// (set by "*"), and otherwise the array holds the parsed type codes to ignore.
        /// </summary>
        private int[] ignoredTypeErrors;
        private SqlStatement statement;
        private DbCommand command;

        public DataReaderResultSet(DbCommand command, IDataReader reader, int rowsAffected, RealDbDataAccess dataAccess)
            : this(command, reader, null, rowsAffected, dataAccess)
        {
        }

        /// <summary>
        /// -1 stands for an unknown count, and ResetResult puts it back to -1 when the reader moves
        /// to the next result.
        /// </summary>
        private int rowsAffected = -1;
        private int rowIndex = -1;
        /// <summary>
        /// When false, ReadValue still maps the boolean marker strings but skips conversion by
        /// column type.
        /// </summary>
        private bool applyConversion = true;

        public DataReaderResultSet(DbCommand command, IDataReader reader, SqlStatement statement, int rowsAffected,
            RealDbDataAccess dataAccess)
        {
            this.reader = reader;
            this.rowsAffected = rowsAffected;
            rowIndex = -1;
            this.dataAccess = dataAccess;
            ignoredTypeErrors = null;
            this.statement = statement;
            columns = null;
            this.command = command;
            // Without a data access object, the default converter is used and ignoredTypeErrors
            // stays null, so no type error is ignored.
            if (this.dataAccess != null)
            {
                // A DataConnectionAdapter supplies its own converter through GetLogSink; any other
                // app gets CoreTypeConverter.Default.
                if (this.dataAccess.app is DataConnectionAdapter)
                {
                    converter = ((DataConnectionAdapter) this.dataAccess.app).GetLogSink();
                }
                else
                {
                    converter = CoreTypeConverter.Default;
                }
                // The setting is a comma-separated list of type names, each parsed to a type code
                // at the same position. Example: "decimal,*" parses slot 0, then "*" replaces the
                // array with an empty one and stops, so every type error is ignored.
                var ignoreSetting = this.dataAccess.app.GetConnectionProperty("ignoretypeerrors");
                if (!StringUtil.IsNullOrEmpty(ignoreSetting))
                {
                    var typeNameList = StringUtil.Split(ignoreSetting, ',');
                    ignoredTypeErrors = new int[typeNameList.Length];
                    for (var index = 0; index < typeNameList.Length; index++)
                    {
                        var typeName = typeNameList[index];
                        if (typeName.Equals("*"))
                        {
                            ignoredTypeErrors = new int[0];
                            // Returning early is safe because every other field was set before
                            // this loop.
                            return;
                        }
                        ignoredTypeErrors[index] = TypeNames.Parse(typeName);
                    }
                }
            }
            else
            {
                converter = CoreTypeConverter.Default;
            }
        }

        /// <summary>
        /// It only affects values read after the call; MultipleResultSet3 calls it right after
        /// constructing each result.
        /// </summary>
        public void SetApplyConversion(bool apply)
        {
            this.applyConversion = apply;
        }

        public bool Previous()
        {
            ErrorFactory.Report("RealDbQueryResultSet", "Moving previous is not supported by current cursor.");
            return false;
        }

        /// <summary>
        /// A null reader, after Close or when none was given, reads as having no more rows;
        /// provider errors are rewrapped with the original as the inner exception.
        /// </summary>
        public bool Next()
        {
            try
            {
                var hasRow = reader != null && reader.Read();
                if (hasRow)
                {
                    // rowIndex starts at -1, so after the first successful Read it is 0.
                    rowIndex++;
                }
                return hasRow;
            }
            catch (Exception exception)
            {
                throw new ProviderException("RealDbQueryResultSet", ExceptionMessages.GetMessage(exception), exception);
            }
        }

        public bool Absolute(int row)
        {
            throw new ProviderException("RealDbQueryResultSet",
                ErrorFactory.Format("Moving absolute is not supported by current cursor."));
        }

        /// <summary>
        /// The reader is nulled in finally, so even a failing Close leaves later Next calls
        /// returning false. Errors from disposing the command are swallowed, and the command
        /// reference is always cleared.
        /// </summary>
        public void Close()
        {
            try
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
            finally
            {
                reader = null;
            }
            try
            {
                if (command != null) command.Dispose();
            }
            catch (Exception)
            {
            }
            command = null;
        }

        /// <summary>
        /// The result is cached on the first call and cleared by ResetResult, so the next result's
        /// schema gets read. ReadValue converts by column type only when this cache is filled:
        /// GetTypedValue fills it first, while GetRawValue relies on an earlier metadata call.
        /// </summary>
        public ColumnInfo[] GetMetadata()
        {
            if (columns == null)
            {
                ItemList2<MetaInfo> metaInfos;
                if (reader == null)
                {
                    // With no reader the metadata is an empty array, not null.
                    metaInfos = new ItemList2<MetaInfo>();
                }
                else
                {
                    if (dataAccess == null)
                    {
                        // BuildMetaInfos is the fallback used only when no RealDbDataAccess was
                        // supplied.
                        metaInfos = BuildMetaInfos(reader, statement);
                    }
                    else
                    {
                        metaInfos = dataAccess.ReadMetaInfos(reader, statement);
                    }
                }
                var resultSet = this;
                var metadata = metaInfos.ToArray(typeof(MetaInfo));
                resultSet.columns = metadata;
            }
            return columns;
        }

        public object GetValue(int index)
        {
            return GetRawValue(index);
        }

        public object GetValue(int index, int targetType)
        {
            return GetTypedValue(index, targetType);
        }

        /// <summary>
        /// Any failure while building the metadata gives 0 instead of an exception.
        /// </summary>
        public int GetColumnCount()
        {
            var count = 0;
            try
            {
                count = GetMetadata().Length;
            }
            catch (Exception)
            {
            }
            return count;
        }

        public int GetRowsAffected()
        {
            return rowsAffected;
        }

        /// <summary>
        /// Watchers are neither stored nor called.
        /// </summary>
        public void AddNextPageWatcher(INextPageWatcher watcher)
        {
        }

        /// <summary>
        /// The code -99 makes ConvertValue return the value as read, with no conversion to a target
        /// type.
        /// </summary>
        private object GetRawValue(int index)
        {
            return this.ConvertValue(index, -99, 0);
        }

        /// <summary>
        /// Scale is read from the metadata only for target codes 7, 15 and 8 and only when the
        /// index lies inside the metadata; every other case converts with scale 0. Example: index
        /// 2, target 7 and a column scale of 4 lead to ConvertValue(2, 7, 4).
        /// </summary>
        private object GetTypedValue(int index, int targetType)
        {
            var scale = 0;
            var metadata = GetMetadata();
            if (index > -1)
            {
                if (metadata != null)
                {
                    if (index < metadata.Length &&
                        (targetType == 7 ||
                         targetType == 15 ||
                         targetType == 8))
                    {
                        scale = metadata[index].GetScale();
                    }
                }
            }
            return this.ConvertValue(index, targetType, scale);
        }

        private object ConvertValue(int index, int targetType, int scale)
        {
            // ReadValue runs outside the try below, so its failures always propagate and are never
            // turned into null by ignoretypeerrors.
            var value = this.ReadValue(index, targetType);
            if (value is DateTime)
            {
                // The value kind follows the column's data type: 17 gives kind 2, 5 gives kind 1,
                // and any other type keeps the kind the constructor set.
                var dateTimeValue = new DateTimeValue((DateTime) value);
                var column = GetMetadata()[index];
                if (column.GetDataType() == 17)
                {
                    dateTimeValue.SetValueKind(2);
                }
                else if (column.GetDataType() == 5)
                {
                    dateTimeValue.SetValueKind(1);
                }
                value = dateTimeValue;
            }
            else if (value is TimeSpan)
            {
                var timeSpan = (TimeSpan) value;
                // A TimeSpan is turned into a point in time by adding its ticks to
                // TypeNames.BaseTimeTicks; one hour adds 36,000,000,000 ticks.
                var timeValue = new DateTimeValue(timeSpan.Ticks + TypeNames.BaseTimeTicks, false, false);
                timeValue.SetValueKind(2);
                value = timeValue;
            }
            // A DateTimeOffset matches neither branch above, so only this step applies to it; it
            // is stored by its UTC time and the offset is dropped.
            if (value is DateTimeOffset)
            {
                var offset = (DateTimeOffset) value;
                value = new DateTimeValue(offset.UtcDateTime);
            }
            object result;
            try
            {
                // Codes 16 and 23 return the connection converter's output formatting of the
                // value, whatever its type.
                if (targetType == 16 || targetType == 23)
                {
                    result = converter.FormatForOutput(value);
                }
                else if (targetType == 1 || targetType == 1 || targetType == 1)
                {
                    result = value;
                }
                else if (targetType == -99)
                {
                    result = value;
                }
                else if ((targetType == 17 || targetType == 5 || targetType == 6) &&
                         (value is DateTimeValue || value is DateTime || value is DateValue))
                {
                    result = value;
                }
                else if (targetType == 17 && value is TimeValue)
                {
                    result = value;
                }
                else if (value is Guid)
                {
                    result = value;
                }
                else if (targetType == 1002)
                {
                    result = value;
                }
                else if (targetType == 7 && value is decimal)
                {
                    result = value;
                }
                else
                {
                    // Generic path: the value is formatted to text, then parsed into the target
                    // code with the scale from GetTypedValue. Both steps use
                    // CoreTypeConverter.Default, not the converter field.
                    var text = CoreTypeConverter.Default.FormatForOutput(value);
                    result = CoreTypeConverter.Default.ConvertTo(text, targetType, scale);
                }
            }
            catch (Exception exception)
            {
                // The ignore list is checked against the requested target code, not the column's
                // type. dataAccess is non-null here, because ignoredTypeErrors is only filled when
                // dataAccess exists.
                if (IsIgnoredTypeError(targetType))
                {
                    if (dataAccess.app != null)
                    {
                        var logger = dataAccess.app.GetLogger();
                        if (logger != null)
                        {
                            logger.Log(0, LogEntry2.Blank, ExceptionMessages.GetMessage(exception));
                        }
                    }
                    result = null;
                }
                else
                {
                    // A plain rethrow keeps the original exception and its stack trace.
                    throw;
                }
            }
            return result;
        }

        private object ReadValue(int index, int targetType)
        {
            try
            {
                // A database null becomes null before any other handling, so the boolean and
                // column-type steps never see it.
                if (reader.IsDBNull(index))
                {
                    return null;
                }
                object value;
                // With a data access object the column is read through ReadColumnValue with the
                // target code; otherwise it comes straight from IDataReader.GetValue.
                if (dataAccess == null)
                {
                    value = reader.GetValue(index);
                }
                else
                {
                    value = dataAccess.ReadColumnValue(reader, index, targetType);
                }
                var text = value is string ? (string) value : null;
                // The marker strings become booleans even when applyConversion is off.
                if (text != null && text.Equals("__0_false__"))
                {
                    return false;
                }
                if (text != null && text.Equals("__1_true__"))
                {
                    return true;
                }
                if (!applyConversion)
                {
                    return value;
                }
                // Conversion by column type needs cached metadata; without it the value is
                // returned as read.
                if (value != null && columns != null)
                {
                    var column = columns[index];
                    // For a column of data type 3, text is true only for "true" or "1" and false
                    // otherwise, so "yes" gives false; values that are not text go through
                    // Convert.ToBoolean, so an integer 1 gives true.
                    if (column.GetDataType() == 3)
                    {
                        {
                            if (text != null)
                            {
                                if (text == "true" || text == "1" || text == "__1_true__")
                                {
                                    value = true;
                                }
                                else
                                {
                                    value = false;
                                }
                            }
                            else
                            {
                                value = Convert.ToBoolean(value);
                            }
                        }
                    }
                    else if (value is string && targetType != 16)
                    {
                        // Other text columns are parsed into the column's declared type and scale,
                        // except when the target is 16, which keeps the raw text for output
                        // formatting.
                        return converter.ConvertTo(value as string, column.GetDataType(), column.GetScale());
                    }
                }
                return value;
            }
            catch (Exception exception)
            {
                // Failures are logged with a stack trace when data access exists, then rethrown
                // with the column index added to the message.
                if (dataAccess != null)
                {
                    dataAccess.Log(RealDbDataAccess.errorLogLevel,
                        "RealDbQueryResultSet.getObjectInternal is failed.. Error: {0}, Trace: {1}",
                        ExceptionMessages.GetMessage(exception), StringUtil.GetStackTrace(exception));
                }
                throw new ProviderException("RealDbQueryResultSet",
                    ExceptionMessages.GetMessage(exception) + " ColumnIndex: " + index + ".", exception);
            }
        }

        /// <summary>
        /// A null list ignores nothing, an empty list ignores every code, and otherwise only an
        /// exact code match counts.
        /// </summary>
        private bool IsIgnoredTypeError(int dataType)
        {
            if (ignoredTypeErrors == null)
            {
                return false;
            }
            if (ignoredTypeErrors.Length == 0)
            {
                return true;
            }
            foreach (var ignoredType in ignoredTypeErrors)
            {
                if (ignoredType == dataType)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds one MetaInfo per reader field from the schema table row at the same position.
        /// Optional schema columns are looked up with IndexOf and default to the loop position, 0
        /// or false when absent, and nullability defaults to the opposite of the key flag.
        /// </summary>
        private static ItemList2<MetaInfo> BuildMetaInfos(IDataReader reader, SqlStatement statement)
        {
            var schemaTable = reader.GetSchemaTable();
            var fieldCount = reader.FieldCount;
            var metaInfos = new ItemList2<MetaInfo>();
            for (var index = 0; index < fieldCount; index++)
            {
                var ordinal = index;
                var row = schemaTable.Rows[ordinal];
                var dataType = (Type) row["DataType"];
                string catalogName = null;
                // BaseCatalogName is read inside a try, so a schema table without it leaves the
                // catalog null.
                try
                {
                    catalogName = row["BaseCatalogName"] as string;
                }
                catch (Exception)
                {
                }
                var schemaName = row["BaseSchemaName"] as string;
                string tableName = null;
                // The statement's resolved table is used only when its column count equals the
                // reader's field count, so that position index refers to the same column in both.
                if (statement != null && statement.GetColumns() != null && statement.GetColumns().Size() == fieldCount)
                {
                    var table = RealDbDataAccess.GetResolvedColumnTable(statement, index);
                    if (table != null)
                    {
                        tableName = table.GetName();
                    }
                }
                // When no resolved table is found, BaseTableName is read, with TableName tried
                // only if reading BaseTableName throws.
                if (tableName == null)
                {
                    try
                    {
                        tableName = row["BaseTableName"] as string;
                    }
                    catch
                    {
                        try
                        {
                            tableName = row["TableName"] as string;
                        }
                        catch
                        {
                        }
                    }
                }
                var columnName = row["ColumnName"] as string;
                var isKey = false;
                isKey = schemaTable.Columns.IndexOf("IsKey") > -1
                    ? RealDbDataAccess.ToBooleanOrDefault(row["IsKey"], false)
                    : false;
                // The type code first comes from the CLR type via DbType, and the type name from
                // that code.
                var typeCode = (int) ProviderHelpers.ToDbType(dataType);
                var typeName = ProviderHelpers.ToTypeName((DbType) typeCode);
                // For an ExtendedDataReader, five declared type names override the code, compared
                // ignoring case; for example "BIGINT" keeps the name "BIGINT" and gets code 12.
                if (reader is ExtendedDataReader)
                {
                    var dataTypeName = ((ExtendedDataReader) reader).GetDataTypeName(ordinal);
                    if (StringUtil.EqualsIgnoreCase("tinyint", dataTypeName))
                    {
                        typeName = dataTypeName;
                        typeCode = 2;
                    }
                    else if (StringUtil.EqualsIgnoreCase("integer", dataTypeName))
                    {
                        typeName = dataTypeName;
                        typeCode = 11;
                    }
                    else if (StringUtil.EqualsIgnoreCase("bigint", dataTypeName))
                    {
                        typeName = dataTypeName;
                        typeCode = 12;
                    }
                    else if (StringUtil.EqualsIgnoreCase("double", dataTypeName))
                    {
                        typeName = dataTypeName;
                        typeCode = 8;
                    }
                    else if (StringUtil.EqualsIgnoreCase("decimal", dataTypeName))
                    {
                        typeName = dataTypeName;
                        typeCode = 7;
                    }
                }
                // Extra info carries the pair "SystemDataType" and the final type name.
                var extraInfo = new ItemList2<string>();
                extraInfo.Add("SystemDataType");
                extraInfo.Add(typeName);
                metaInfos.Add(new MetaInfo(
                    schemaTable.Columns.IndexOf("Ordinal") > -1
                        ? RealDbDataAccess.ToInt32OrDefault(row["Ordinal"], ordinal)
                        : ordinal, catalogName,
                    schemaName, tableName, tableName, columnName, columnName, typeCode, 0,
                    schemaTable.Columns.IndexOf("ColumnSize") > -1
                        ? RealDbDataAccess.ToInt32OrDefault(row["ColumnSize"], 0)
                        : 0,
                    schemaTable.Columns.IndexOf("NumericPrecision") > -1
                        ? RealDbDataAccess.ToInt32OrDefault(row["NumericPrecision"], 0)
                        : 0,
                    schemaTable.Columns.IndexOf("NumericScale") > -1
                        ? RealDbDataAccess.ToInt32OrDefault(row["NumericScale"], 0)
                        : 0, false,
                    false, false,
                    schemaTable.Columns.IndexOf("IsNullable") > -1
                        ? RealDbDataAccess.ToBooleanOrDefault(row["IsNullable"], !isKey)
                        : !isKey,
                    schemaTable.Columns.IndexOf("IsReadOnly") > -1
                        ? RealDbDataAccess.ToBooleanOrDefault(row["IsReadOnly"], false)
                        : false, isKey,
                    schemaTable.Columns.IndexOf("IsAutoIncrement") > -1
                        ? RealDbDataAccess.ToBooleanOrDefault(row["IsAutoIncrement"], false)
                        : false,
                    null, null, extraInfo));
            }
            return metaInfos;
        }

        public bool NextResult()
        {
            // A closed reader has no further results.
            if (reader == null)
            {
                return false;
            }
            // Cached metadata and counters are cleared before advancing, so the new result's
            // schema gets read and its affected count shows as -1.
            this.ResetResult();
            return reader.NextResult();
        }

        public bool IsSPResult()
        {
            return false;
        }

        private void ResetResult()
        {
            columns = null;
            rowIndex = -1;
            rowsAffected = -1;
        }
    }
}
