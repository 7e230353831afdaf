/*
 * Executes a command as soon as it is constructed and exposes its results one at a time,
 * delegating cursor and value calls to a DataReaderResultSet built over the shared reader for each
 * result that has columns. NextResult advances the reader and replaces that inner set, returning
 * false once results run out. Output and return parameters are described by BuildOutputParameters
 * and read according to the provider's load mode: live from the command, or from a snapshot taken
 * at construction, on the first NextResult, or after the last result. ConvertOutputValue shapes
 * those values for the requested type code.
 */
using System.Data;
using System;
using System.Data.Common;
using System.Timers;
using EvdeFen.Sql;
namespace SqlFunctions
{
    class MultipleResultSet3 : IResultSet, ISPResultSet, IMultipleResultSet
    {
        /// <summary>
        /// Type and parameter-direction codes used for output conversion and for filtering
        /// parameters.
        /// </summary>
        private const int TypeAny = -99;
        private const int TypeString = 16;
        private const int DirectionInput = 0;
        private const int DirectionReturnValue = 3;

        /// <summary>
        /// Null when the current result has no columns or results are exhausted.
        /// </summary>
        private DataReaderResultSet currentResultSet = null;



        private ProviderOptions options = null;


        protected internal DbCommand command = null;
        private DbDataReader reader = null;
        private RealDbDataAccessBase dataAccess = null;
        private SpParameterInfo[] outputParameters = null;

        private ConnectionTypeConverter converter = null;
        private int rowsAffected = -1;
        /// <summary>
        /// Snapshot of output parameter values by name; created only when the load mode is not
        /// ModeDefault.
        /// </summary>
        private TypedHashtable<string, object>  outputValues = null;
        private bool convertValues = true;

        internal static byte[] cachedBytes = null;
        /// <summary>
        /// A first result with no columns is treated as a count only: the reader's RecordsAffected
        /// is kept and no inner result set is created.
        /// </summary>
        public MultipleResultSet3(DbCommand _cmd, QueryParameterCollection _params, RealDbDataAccessBase _txn)
        {

            command = _cmd;
            dataAccess = _txn;
            options = _txn.ConfigureSettings();

            bool hasResult = true;
            int ar = -1;
            DbDataReader tW = null;
            tW = command.ExecuteReader();
            if (tW.FieldCount <= 0)
            {
                hasResult = false;
                ar = tW.RecordsAffected;
            }

            reader = tW;

            if (hasResult)
            {
                // The inner set gets no command, so its Close leaves the command alone; this class
                // disposes it in its own Close.
                currentResultSet = new DataReaderResultSet(null, reader, -1, dataAccess);
                currentResultSet.SetRawValues(convertValues);
            }
            else
            {
                rowsAffected = ar;
            }

            outputParameters = BuildOutputParameters(_params);
            if (_txn != null && _txn.DataConnection is ProviderConnection)
            {
                this.converter = ((ProviderConnection) _txn.DataConnection).GetCaseRules();
            }
            else
            {
                this.converter = ConnectionTypeConverter.Default;
            }

            // In ModeSimple outputs are copied right after execution; other non-default modes fill
            // the table later in NextResult.
            if (options.LoadMode != ProviderOptions.ModeDefault)
            {
                outputValues = new TypedHashtable<string, object>();
                if (options.LoadMode == ProviderOptions.ModeSimple)
                {
                    if (outputParameters.Length > 0)
                    {
                        foreach (SpParameterInfo info in outputParameters)
                        {
                            outputValues.Put(info.GetParameterName(), command.Parameters[info.GetParameterName()].Value);
                        }
                    }
                }
            }
        }

        public bool Previous()
        {
            try
            {
                if (currentResultSet != null)
                {
                    return currentResultSet.Previous();
                }
            }
            catch (Exception e)
            {
                throw new ProviderException("RealMultipleResultSet", ProviderException2.GetExceptionMessage(e));
            }
            return false;
        }

        public bool Next()
        {
            try
            {
                if (currentResultSet != null)
                {
                    return currentResultSet.Next();
                }
            }
            catch (Exception e)
            {
                throw new ProviderException("RealMultipleResultSet", ProviderException2.GetExceptionMessage(e));
            }
            return false;
        }

        public bool Absolute(int _nRow)
        {
            try
            {
                if (currentResultSet != null)
                {
                    return currentResultSet.Absolute(_nRow);
                }
            }
            catch (Exception e)
            {
                throw new ProviderException("RealMultipleResultSet", ProviderException2.GetExceptionMessage(e));
            }
            return false;
        }

        /// <summary>
        /// Closes the inner set, the reader and then the command; only errors from disposing the
        /// command are swallowed.
        /// </summary>
        public void Close()
        {
            if (currentResultSet != null)
            {
                currentResultSet.Close();
            }
            if (reader != null)
            {
                reader.Close();
            }
            if (command != null)
            {
                try
                {
                    command.Dispose();
                }
                catch (Exception e)
                {
                    ;
                }
            }
        }

        public ColumnInfo[] GetMetadata()
        {
            try
            {
                if (currentResultSet != null)
                {
                    return currentResultSet.GetMetadata();
                }
            }
            catch (Exception e)
            {
                throw new ProviderException("RealMultipleResultSet", ProviderException2.GetExceptionMessage(e));
            }
            return null;
        }

        /// <summary>
        /// Unlike the cursor methods, value reads assume a current result set exists.
        /// </summary>
        public object GetValue(int _nColumn)
        {
            return currentResultSet.GetValue(_nColumn);
        }

        public object GetValue(int _nColumn, int _type)
        {
            return currentResultSet.GetValue(_nColumn, _type);
        }

        public int GetColumnCount()
        {
            return currentResultSet != null ? currentResultSet.GetColumnCount() : 0;
        }

        /// <summary>
        /// Without a current result set this is the count stored by the constructor, which stays -1
        /// unless the first result had no columns.
        /// </summary>
        public int GetRowsAffected()
        {
            return currentResultSet != null ? currentResultSet.GetRowsAffected() : rowsAffected;
        }

        public void AddNextPageWatcher(INextPageWatcher _watcher)
        {
        }

        /// <summary>
        /// In ModeExtended outputs are captured on the first call that finds the table empty,
        /// before the reader moves on. When no further result exists, the inner set is dropped, the
        /// reader is closed if TrimStrings is set, and ModeFull captures outputs at that point.
        /// </summary>
        public bool NextResult()
        {
            if (options.LoadMode == ProviderOptions.ModeExtended)
            {
                if (outputParameters.Length > 0)
                {
                    if (outputValues.GetCount() == 0)
                    {
                        foreach (SpParameterInfo info in outputParameters)
                        {
                            outputValues.Put(info.GetParameterName(), command.Parameters[info.GetParameterName()].Value);
                        }
                    }
                }
            }

            // Each new result gets a fresh inner set, so its metadata and row count start over.
            if (reader != null && reader.NextResult())
            {
                currentResultSet = new DataReaderResultSet(null, reader, -1, dataAccess);
                currentResultSet.SetRawValues(convertValues);
            }
            else
            {
                currentResultSet = null;
                if (options.TrimStrings)
                {
                    if (reader != null)
                    {
                        reader.Close();
                    }
                }

                if (options.LoadMode == ProviderOptions.ModeFull)
                {
                    if (outputParameters.Length > 0)
                    {
                        foreach (SpParameterInfo info in outputParameters)
                        {
                            outputValues.Put(info.GetParameterName(), command.Parameters[info.GetParameterName()].Value);
                        }
                    }
                }
            }
            return currentResultSet != null;
        }

        /// <summary>
        /// True only when the current inner set also implements ISPResultSet.
        /// </summary>
        public bool IsSPResult()
        {
            if (currentResultSet != null && currentResultSet is ISPResultSet)
            {
                return true;
            }
            return false;
        }

        public SpParameterInfo[] GetOutputParameters()
        {
            return outputParameters;
        }

        /// <summary>
        /// ModeDefault reads the command parameter at call time; other modes read the captured
        /// snapshot.
        /// </summary>
        public object GetOutputValue(string _name, int _type)
        {
            object val = null;
            if (options.LoadMode == ProviderOptions.ModeDefault)
            {
                val = command.Parameters[_name].Value;
            }
            else
            {
                val = outputValues.Get(_name);
            }

            return this.ConvertOutputValue(val, _type);
        }

        /// <summary>
        /// Scans every parameter; if several have ReturnValue direction the last one wins, and with
        /// none the value converted is null.
        /// </summary>
        public object GetReturnValue(int _type)
        {
            object val = null;
            foreach (DbParameter param in command.Parameters)
            {
                if (param.Direction == ParameterDirection.ReturnValue)
                {
                    val = param.Value;
                }
            }
            return this.ConvertOutputValue(val, _type);
        }

        private SpParameterInfo[] BuildOutputParameters(QueryParameterCollection _params)
        {
            ItemList<SpParameterInfo> pis = new ItemList<SpParameterInfo>();
            if (_params != null)
            {
                for (int p = 0; p < _params.Size(); p++)
                {
                    QueryParameter param = _params.Get(p);
                    if (param.GetDirection() == DirectionInput)
                    {
                        continue;
                    }
                    if (param.GetDirection() == DirectionReturnValue)
                    {
                        if (!StringUtil2.EqualsIgnoreCase(param.GetName(), "RETURN_VALUE"))
                        {
                            continue;
                        }
                    }
                    string paramName = param.GetName();
                    int type = param.GetDataType();
                    pis.Add(new SpParameterInfo(p + 1, paramName, null, null, null, paramName, param.GetDirection(),
                        type, 2000, 2000,
                        DataTypeSizing.GetDefaultScale(type),
                        true, false, RealDbDataAccessBase.GetTypeNameByCode(type), null, null));
                }
            }

            // An empty array rather than null, so callers can test Length directly.
            return pis.GetCount() > 0 ? pis.ToTypedArray(typeof(ColumnInfo)) : new SpParameterInfo[0];
        }

        /// <summary>
        /// DateTime is wrapped as DateValue first; text requests format it, TypeAny returns it as
        /// is, and any other type is formatted and reparsed with that type's default scale, using
        /// the connection's converter throughout.
        /// </summary>
        protected internal object ConvertOutputValue(object retValue, int rt)
        {

            if (retValue is DateTime)
            {
                retValue = new DateValue((DateTime) retValue);
            }

            if (rt == TypeString)
            {
                return this.converter.FormatObject(retValue);
            }
            else if (rt == TypeAny)
            {
                return retValue;
            }
            string strVal = this.converter.FormatObject(retValue);
            return this.converter.ConvertValue(strVal, rt, DataTypeSizing.GetDefaultScale(rt));
        }
    }
}
