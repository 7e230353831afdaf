/*
 * Adapts an ADO.NET IDataReader to the provider's forward-only result-set interface and turns raw
 * column values into the provider's value types. Cursor calls go straight to the reader. Each
 * value read passes through GetValue, then GetDefaultValue or GetScaledValue, then
 * GetConvertedValue, which fetches through GetObjectInternal and reshapes dates, times and strings
 * for the requested type code. Column metadata is built lazily, by the data-access layer or from
 * the reader's schema table, and stays cached until NextResult moves to another result. Conversion
 * failures can be swallowed per type code, as set by a connection property read in the
 * constructor.
 */
using System;
using EvdeFen.Sql;
using System.Data;
using System.Data.Common;
using System.Timers;
namespace SqlFunctions
{
    class DataReaderResultSet : IResultSet, IMultipleResultSet
    {
        /// <summary>
        /// Provider type codes, compared against requested types and column metadata; TypeAny marks
        /// a read where no target type was asked for.
        /// </summary>
        private const int TypeAny = -99;
        private const int TypeObject = 1;
        private const int TypeTinyInt = 2;
        private const int TypeBoolean = 3;
        private const int TypeDate = 5;
        private const int TypeDateTime = 6;
        private const int TypeDecimal = 7;
        private const int TypeDouble = 8;
        private const int TypeInteger = 11;
        private const int TypeBigInt = 12;
        private const int TypeNumeric = 15;
        private const int TypeString = 16;
        private const int TypeTime = 17;
        private const int TypeBinary = 1002;

        private IDataReader reader = null;
        private ColumnInfo[] metadata = null;
        private RealDbDataAccessBase dataAccess = null;
        private ConnectionTypeConverter converter = null;
        /// <summary>
        /// Null means no type errors are ignored, an empty array means all are, and otherwise only
        /// the listed type codes are.
        /// </summary>
        private int[] ignoredTypes = null;
        /// <summary>
        /// When false, GetObjectInternal returns the reader's value without boolean or
        /// string-to-type conversion, though the boolean marker strings are still mapped.
        /// </summary>
        private bool convertValues = true;
        private int rowsAffected = -1;
        /// <summary>
        /// Zero-based index of the row last read; -1 before the first row and after NextResult.
        /// </summary>
        private int currentRow = -1;
        private SqlStatement statement = null;
        /// <summary>
        /// Disposed by Close when set; left null when another object owns and disposes the command.
        /// </summary>
        private DbCommand command = null;

        public DataReaderResultSet(DbCommand _cmd, IDataReader _rs, int _affectedRows, RealDbDataAccessBase _txn) :  this(_cmd, _rs, null, _affectedRows, _txn)
        {

        }

        /// <summary>
        /// Picks the string converter from the connection and parses the ignoretypeerrors
        /// connection property; without a data-access object the default converter is used and no
        /// type errors are ignored.
        /// </summary>
        public DataReaderResultSet(DbCommand _cmd, IDataReader _rs, SqlStatement sqlStmt, int _affectedRows, RealDbDataAccessBase _txn)
        {
            reader = _rs;
            rowsAffected = _affectedRows;
            currentRow = -1;
            dataAccess = _txn;
            ignoredTypes = null;
            statement = sqlStmt;
            metadata = null;
            command = _cmd;

            if (dataAccess != null)
            {
                if (dataAccess.DataConnection is ProviderConnection)
                {
                    converter = ((ProviderConnection) dataAccess.DataConnection).GetCaseRules();
                }
                else
                {
                    converter = ConnectionTypeConverter.Default;
                }

                var conn = dataAccess.DataConnection;
                string types = conn.GetConnectionProperty("ignoretypeerrors");
                if (!StringUtil2.IsNullOrEmpty(types))
                {
                    // Each comma-separated type name becomes a code; for example "a,*" reaches the
                    // star, replaces the array with an empty one and stops, so every type error is
                    // ignored.
                    string[] tokens = StringUtil2.Split(types, ',');
                    this.ignoredTypes = new int[tokens.Length];
                    for (int n = 0; n < tokens.Length; n++)
                    {
                        var type = tokens[n];
                        if (type.Equals("*"))
                        {
                            this.ignoredTypes = new int[0];
                            break;
                        }

                        this.ignoredTypes[n] = SqlMetadataHelpers.TypeNameToCode(type);
                    }
                }
            }
            else
            {
                converter = ConnectionTypeConverter.Default;
            }
        }

        /// <summary>
        /// The flag governs all conversion in GetObjectInternal, not only booleans.
        /// </summary>
        public void SetRawValues(bool _convertBooleanTypes)
        {
            this.convertValues = _convertBooleanTypes;
        }

        /// <summary>
        /// The cursor is forward-only, so this only logs a warning and reports failure.
        /// </summary>
        public bool Previous()
        {
            ErrorFactory2.Warn("RealDbQueryResultSet", "Moving previous is not supported by current cursor.");
            return false;
        }

        public bool Next()
        {
            try
            {
                // A closed reader (null) reads as end of data rather than failing.
                bool retValue = reader != null ? reader.Read() : false;
                if (retValue)
                    ++currentRow;
                return retValue;
            }
            catch (Exception e)
            {
                // Reader errors are rewrapped as ProviderException with the original kept as inner
                // exception.
                throw new ProviderException("RealDbQueryResultSet", ProviderException2.GetExceptionMessage(e), e);
            }
        }

        public bool Absolute(int _nRow)
        {
            // Random access is refused with an exception, unlike Previous, which just returns
            // false.
            throw new ProviderException("RealDbQueryResultSet", ErrorFactory2.Format("Moving absolute is not supported by current cursor."));
        }

        /// <summary>
        /// Releases the reader and then the command; the reader field is cleared even if its Close
        /// throws, and errors from disposing the command are discarded.
        /// </summary>
        public void Close()
        {
            if (reader != null)
            {
                try
                {
                    reader.Close();
                }
                finally
                {
                    reader = null;
                }
            }
            try
            {
                if (command != null)
                    command.Dispose();
            }
            catch (Exception e)
            {
                ;
            }
            command = null;
        }

        /// <summary>
        /// Builds column metadata once per result and caches it; with no reader the array is empty,
        /// and the data-access layer's schema reader takes precedence over ReadMetaInfos.
        /// </summary>
        public ColumnInfo[] GetMetadata()
        {
            if (metadata == null)
            {
                ItemList<MetaInfo> mtc;
                if (reader == null)
                {
                    mtc = new ItemList<MetaInfo>();
                }
                else if (dataAccess == null)
                {
                    mtc = ReadMetaInfos(reader, statement);
                }
                else
                {
                    mtc = dataAccess.ReadSchemaMetaInfo(reader, statement);
                }

                metadata = (ColumnInfo[]) mtc.ToTypedArray(typeof(MetaInfo));

            }
            return metadata;
        }

        public object GetValue(int _nColumn)
        {
            return GetDefaultValue(_nColumn);
        }

        /// <summary>
        /// Typed read; GetScaledValue decides which scale goes with the requested type.
        /// </summary>
        public object GetValue(int _nColumn, int _type)
        {
            return GetScaledValue(_nColumn, _type);
        }

        /// <summary>
        /// Any failure while loading metadata is swallowed and reported as zero columns; the call
        /// also fills the metadata cache that GetObjectInternal needs for type-based conversion.
        /// </summary>
        public int GetColumnCount()
        {
            int retValue = 0;
            try
            {
                retValue = GetMetadata().Length;
            }
            catch (Exception e)
            {
            }
            return retValue;
        }

        /// <summary>
        /// Reset to -1 by NextResult.
        /// </summary>
        public int GetRowsAffected()
        {
            return rowsAffected;
        }

        /// <summary>
        /// Page watchers are not used by this cursor, so the call is ignored.
        /// </summary>
        public void AddNextPageWatcher(INextPageWatcher _watcher)
        {
        }

        /// <summary>
        /// Untyped read: TypeAny with scale 0 returns the value after date wrapping but without
        /// coercion to a target type.
        /// </summary>
        private object GetDefaultValue(int _nColumn)
        {
            return GetConvertedValue(_nColumn, TypeAny, 0);
        }

        /// <summary>
        /// Scale comes from column metadata only for Decimal, Double and Numeric targets; every
        /// other type, a negative index or an index past the metadata gets 0. For example, a column
        /// with scale 2 read as TypeDecimal passes 2 on, but read as TypeInteger passes 0.
        /// </summary>
        private object GetScaledValue(int _nColumn, int _type)
        {
            int scale = 0;
            ColumnInfo[] metadata = GetMetadata();
            if (_nColumn > -1)
            {
                if (metadata != null && _nColumn < metadata.Length)
                {
                    switch (_type)
                    {
                        case TypeDecimal:
                        case TypeDouble:
                        case TypeNumeric:
                            scale = metadata[_nColumn].GetScale();
                            break;
                    }
                }
            }
            return GetConvertedValue(_nColumn, _type, scale);
        }

        /// <summary>
        /// First wraps date and time values in DateValue, then picks a return path by requested
        /// type; anything not returned early is formatted to text by the default converter and
        /// parsed back as the requested type.
        /// </summary>
        private object GetConvertedValue(int _nColumn, int _type, int _scale)
        {
            var val = GetObjectInternal(_nColumn, _type);
            // DateTime values get a tag from the column's declared type: 2 for Time columns, 1 for
            // Date columns, none otherwise.
            if (val is DateTime)
            {
                DateValue _val = new DateValue((DateTime) val);
                ColumnInfo meta = GetMetadata()[_nColumn];
                switch (meta.GetDataType())
                {
                    case TypeTime:
                        _val.SetTag(2);
                        break;
                    case TypeDate:
                        _val.SetTag(1);
                        break;
                }
                val = _val;
            }
            else if (val is TimeSpan)
            {
                TimeSpan ts = (TimeSpan) val;
                // A TimeSpan is treated as a time value: its ticks are added to
                // SqlMetadataHelpers.UnixEpochTicks, so a 1h30m span adds 54,000,000,000 ticks,
                // and it gets the same tag as a Time column.
                DateValue t = new DateValue(ts.Ticks + SqlMetadataHelpers.UnixEpochTicks, false, false);
                t.SetTag(2);
                val = t;
            }

            if (val is DateTimeOffset)
            {
                DateTimeOffset dto = (DateTimeOffset) val;
                // Offsets are normalized to UTC before wrapping.
                val = new DateValue(dto.UtcDateTime);
            }

            try
            {
                if (_type == TypeString)
                {
                    // Text requests use the connection's converter, unlike the final fallback,
                    // which uses the default converter.
                    return converter.FormatObject(val);
                }
                else if (_type == TypeObject)
                {
                    return val;
                }
                else if (_type == TypeAny)
                {
                    return val;
                }
                else if (_type == TypeTime || _type == TypeDate || _type == TypeDateTime)
                {
                    // A date-family request keeps a DateValue as is; other values fall through to
                    // the checks below.
                    if (val is DateValue)
                    {
                        return (DateValue)val;
                    }
                }

                if (_type == TypeTime && val is TimeBase)
                {
                    return (TimeBase) val;
                }
                else if (val is Guid)
                {
                    // Guid values are returned unchanged whatever type was requested.
                    return (Guid) val;
                }
                else if (_type == TypeBinary)
                {
                    return val;
                }
                else if (_type == TypeDecimal && val is decimal)
                {
                    // A decimal request returns directly only when the value already is a decimal;
                    // a double 1.5 asked as TypeDecimal goes through the text round trip below
                    // with the column's scale.
                    return val;
                }
                // Example: an int 42 requested as TypeDouble (8) is formatted to text and parsed
                // back as type 8 with the scale chosen by GetScaledValue.
                string strVal = ConnectionTypeConverter.Default.FormatObject(val);
                return ConnectionTypeConverter.Default.ConvertValue(strVal, _type, _scale);
            }
            catch (Exception e)
            {
                // An ignored type error yields null after logging the message; dataAccess is
                // non-null here because ignoredTypes is only set when the constructor had a
                // data-access object.
                if (IsIgnoredTypeError(_type))
                {
                    if (dataAccess.DataConnection != null)
                    {
                        ILogger log = dataAccess.DataConnection.GetLogger();
                        if (log != null)
                        {
                            log.Log(0, "", ProviderException2.GetExceptionMessage(e));
                        }
                    }
                    return null;
                }
                // Other errors are rethrown with their original stack.
                throw;
            }
        }

        /// <summary>
        /// Reads one raw value, through the data-access layer when present, maps the boolean marker
        /// strings and, if conversion is on, coerces by column metadata. Metadata-driven conversion
        /// only happens once GetMetadata, GetColumnCount or a typed GetValue has filled the cache.
        /// </summary>
        private object GetObjectInternal(int _nColumn, int _type)
        {
            try
            {
                // Database nulls become null before any conversion.
                if (reader.IsDBNull(_nColumn))
                {
                    return null;
                }

                object retValue;
                if (dataAccess == null)
                {
                    retValue = reader.GetValue(_nColumn);
                }
                else
                {
                    retValue = dataAccess.ReadDataValue(reader, _nColumn, _type);
                }


                string SVal = retValue is string ? ((string) retValue) : null;
                if (SVal != null)
                {
                    // These marker strings map to booleans even when conversion is switched off.
                    if (SVal.Equals("__0_false__"))
                    {
                        return false;
                    }

                    if (SVal.Equals("__1_true__"))
                    {
                        return true;
                    }
                }

                if (!convertValues)
                {
                    return retValue;
                }

                if (retValue != null && metadata != null)
                {
                    ColumnInfo cinfo = metadata[_nColumn];
                    // Boolean columns take "true", "1" or the true marker as true and any other
                    // string as false; non-strings go through Convert.ToBoolean.
                    if (cinfo.GetDataType() == TypeBoolean)
                    {
                        if (SVal != null)
                        {
                            if (SVal == "true" || SVal == "1" || SVal == "__1_true__")
                            {
                                retValue = true;
                            }
                            else
                            {
                                retValue = false;
                            }
                        }
                        else
                        {
                            retValue = Convert.ToBoolean(retValue);
                        }
                    }
                    else if (retValue is String && _type != TypeString)
                    {
                        // String values in other typed columns are parsed into the column's
                        // declared type and scale, unless text was requested.
                        String s = (String)retValue;
                        return converter.ConvertValue(s, cinfo.GetDataType(), cinfo.GetScale());
                    }
                }
                return retValue;
            }
            catch (Exception e)
            {

                // Failures are logged with the stack trace when a data-access object exists and
                // rethrown with the column index appended to the message.
                if (dataAccess != null)
                {
                    dataAccess.LogMessage(RealDbDataAccessBase.ErrorLogLevel, "RealDbQueryResultSet.getObjectInternal is failed.. Error: {0}, Trace: {1}", new string[] { ProviderException2.GetExceptionMessage(e), StringUtil2.GetStackTrace(e) });
                }
                throw new ProviderException("RealDbQueryResultSet", ProviderException2.GetExceptionMessage(e) + " ColumnIndex: " + _nColumn + ".", e);

            }
        }

        /// <summary>
        /// Null list: nothing ignored; empty list: everything ignored; otherwise a match on the
        /// requested type code. With codes {5, 6}, a failed TypeDate (5) read is ignored but a
        /// TypeInteger (11) read is not.
        /// </summary>
        private bool IsIgnoredTypeError(int _type)
        {
            if (ignoredTypes == null)
            {
                return false;
            }
            if (ignoredTypes.Length == 0)
            {
                return true;
            }
            foreach (int val in ignoredTypes)
            {
                if (val == _type)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Builds column descriptions from the reader's schema table, one per field in ordinal
        /// order; optional schema columns are probed with IndexOf and fall back to 0 or false when
        /// absent.
        /// </summary>
        private static ItemList<MetaInfo>  ReadMetaInfos(IDataReader tW, SqlStatement stmt)
        {
            System.Data.DataTable dataTable = tW.GetSchemaTable();
            int columnCount = tW.FieldCount;
            ItemList<MetaInfo>  metaInfos = new ItemList<MetaInfo>();
            for (int i = 0; i < columnCount; i++)
            {
                int ordinal = i;
                System.Data.DataRow row = dataTable.Rows[ordinal];
                Type type = (Type) row["DataType"];
                string catalogName = null;
                // A failed catalog lookup leaves the name null.
                try
                {
                    catalogName = row["BaseCatalogName"] as string;
                }
                catch (Exception)
                {
                    ;
                }
                string schemaName = row["BaseSchemaName"] as string;
                string tableName = null;
                // The parsed statement's resolved table is preferred, but only when its column
                // count matches the reader's, so columns can be paired by position.
                if (stmt != null)
                {
                    if (stmt.GetColumns() != null)
                    {
                        if (stmt.GetColumns().Size() == columnCount)
                        {
                            SqlTable table = RealDbDataAccessBase.GetResolvedTable(stmt, i);
                            if (table != null)
                            {
                                tableName = table.GetName();
                            }
                        }
                    }
                }

                // Otherwise falls back to BaseTableName, then TableName, leaving null if both
                // lookups throw.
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
                string columnName = row["ColumnName"] as string;
                // Missing key information counts as not a key; the key flag also makes the
                // nullable default its negation.
                bool isPk = false;
                if (dataTable.Columns.IndexOf("IsKey") > -1)
                {
                    isPk = RealDbDataAccessBase.ToBoolOrDefault(row["IsKey"], false);
                }
                // The type derived from the CLR type is replaced when the reader reports a native
                // name of tinyint, integer, bigint, double or decimal, compared
                // case-insensitively.
                int targetType = (int) QueryRewriter.GetDbType(type);
                string targetTypeName = QueryRewriter.GetTypeName((DbType) targetType);

                if (tW is DataTypeNameReader)
                {
                    string realTN = ((DataTypeNameReader) tW).GetDataTypeName(ordinal);
                    if (StringUtil2.EqualsIgnoreCase("tinyint", realTN))
                    {
                        targetTypeName = realTN;
                        targetType = TypeTinyInt;
                    }
                    else if (StringUtil2.EqualsIgnoreCase("integer", realTN))
                    {
                        targetTypeName = realTN;
                        targetType = TypeInteger;
                    }
                    else if (StringUtil2.EqualsIgnoreCase("bigint", realTN))
                    {
                        targetTypeName = realTN;
                        targetType = TypeBigInt;
                    }
                    else if (StringUtil2.EqualsIgnoreCase("double", realTN))
                    {
                        targetTypeName = realTN;
                        targetType = TypeDouble;
                    }
                    else if (StringUtil2.EqualsIgnoreCase("decimal", realTN))
                    {
                        targetTypeName = realTN;
                        targetType = TypeDecimal;
                    }
                }
                // Custom properties are passed as a name and value pair recording the chosen type
                // name.
                var customPropNames2 = new ItemList<string>();
                customPropNames2.Add("SystemDataType");
                customPropNames2.Add(targetTypeName);

                // Table and column names are each passed twice; the ordinal falls back to the loop
                // index.
                metaInfos.Add(new MetaInfo(dataTable.Columns.IndexOf("Ordinal") > -1 ? RealDbDataAccessBase.ToInt32OrDefault(row["Ordinal"], ordinal) : ordinal, catalogName, schemaName, tableName, tableName, columnName, columnName, targetType, 0, dataTable.Columns.IndexOf("ColumnSize") > -1 ? RealDbDataAccessBase.ToInt32OrDefault(row["ColumnSize"], 0) : 0, dataTable.Columns.IndexOf("NumericPrecision") > -1 ? RealDbDataAccessBase.ToInt32OrDefault(row["NumericPrecision"], 0) : 0, dataTable.Columns.IndexOf("NumericScale") > -1 ? RealDbDataAccessBase.ToInt32OrDefault(row["NumericScale"], 0) : 0, false, false, false, dataTable.Columns.IndexOf("IsNullable") > -1 ? RealDbDataAccessBase.ToBoolOrDefault(row["IsNullable"], !isPk) : !isPk, dataTable.Columns.IndexOf("IsReadOnly") > -1 ? RealDbDataAccessBase.ToBoolOrDefault(row["IsReadOnly"], false) : false, isPk, dataTable.Columns.IndexOf("IsAutoIncrement") > -1 ? RealDbDataAccessBase.ToBoolOrDefault(row["IsAutoIncrement"], false) : false, null, null, customPropNames2));
            }
            return metaInfos;
        }

        /// <summary>
        /// Clears cached metadata and counters before advancing so the next result's columns are
        /// read afresh; without the reset GetMetadata would keep returning the previous result's
        /// columns.
        /// </summary>
        public bool NextResult()
        {
            if (reader != null)
            {
                ResetResultState();
                return reader.NextResult();
            }
            return false;
        }

        /// <summary>
        /// This cursor never carries stored-procedure output.
        /// </summary>
        public bool IsSPResult()
        {
            return false;
        }

        private void ResetResultState()
        {
            metadata = null;
            currentRow = -1;
            rowsAffected = -1;
        }
    }
}
