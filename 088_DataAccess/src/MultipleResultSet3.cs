/*
 * Executes a command and serves its results one at a time, each through a DataReaderResultSet over
 * one shared reader, along with procedure output parameters and the return value. The constructor
 * runs ExecuteReader at once; if the first result has no fields, it keeps RecordsAffected and
 * starts with no current result. NextResult advances the shared reader and replaces the current
 * result. Output values are read from the command on demand under OutputDirect; in the other modes
 * they are copied into outputValues right after execution, on the first NextResult, or when the
 * results run out, depending on the provider's OutputMode.
 */
#region

using System;
using System.Data;
using System.Data.Common;
using EvdeFen.Sql;

#endregion

namespace DataAccess
{
    internal class MultipleResultSet3 : IResultSet, ISPResultSet, IMultipleResultSet
    {
        /// <summary>
        /// Owned here and disposed by Close; the per-result wrappers are given no command.
        /// </summary>
        protected internal DbCommand command;
        private DbDataReader reader;
        private ProviderCapabilities capabilities;
        private DataReaderResultSet currentResult;
        /// <summary>
        /// Used only while there is no current result; it holds RecordsAffected from a first result
        /// that had no fields.
        /// </summary>
        private int rowsAffected = -1;
        private RealDbDataAccess dataAccess;
        private bool applyConversion = true;
        private SpParameterInfo[] outputParameters;
        private CoreTypeConverter converter;
        /// <summary>
        /// Output values keyed by parameter name, created for every OutputMode except OutputDirect.
        /// </summary>
        private KeyValueMap<string, object> outputValues;

        /// <summary>
        /// dataAccess must not be null, since GetCache is called on it before anything else; the
        /// command runs here, so construction can throw provider errors.
        /// </summary>
        public MultipleResultSet3(DbCommand dbCommand, QueryParameterCollection parameters, RealDbDataAccess dataAccess)
        {
            command = dbCommand;
            this.dataAccess = dataAccess;
            capabilities = dataAccess.GetCache();
            var hasResult = true;
            var affected = -1;
            DbDataReader dataReader = null;
            dataReader = command.ExecuteReader();
            // A first result with no columns is taken as a non-query: Next returns false until
            // NextResult reaches a later result.
            if (dataReader.FieldCount <= 0)
            {
                hasResult = false;
                affected = dataReader.RecordsAffected;
            }
            reader = dataReader;
            if (hasResult)
            {
                // A null command keeps the per-result Close from disposing the command this class
                // owns.
                currentResult = new DataReaderResultSet(null, dataReader, -1, this.dataAccess);
                currentResult.SetApplyConversion(applyConversion);
            }
            else
            {
                rowsAffected = affected;
            }
            outputParameters = GetOutputParameterInfos(parameters);
            if (dataAccess != null && dataAccess.app is DataConnectionAdapter)
            {
                converter = ((DataConnectionAdapter) dataAccess.app).GetLogSink();
            }
            else
            {
                converter = CoreTypeConverter.Default;
            }
            if (capabilities.OutputMode != ProviderCapabilities.OutputDirect)
            {
                outputValues = new KeyValueMap<string, object>();
                // OutputOnExecute copies the values right after ExecuteReader, with the reader
                // still open.
                if (capabilities.OutputMode == ProviderCapabilities.OutputOnExecute && outputParameters.Length != 0)
                {
                    foreach (var parameter in outputParameters)
                    {
                        outputValues.Put(parameter.GetParameterName(),
                            command.Parameters[parameter.GetParameterName()].Value);
                    }
                }
            }
        }

        public bool Previous()
        {
            try
            {
                if (currentResult != null)
                {
                    return currentResult.Previous();
                }
            }
            catch (Exception exception)
            {
                throw new ProviderException("RealMultipleResultSet", ExceptionMessages.GetMessage(exception));
            }
            return false;
        }
        
        public bool Next()
        {
            try
            {
                if (currentResult != null)
                {
                    return currentResult.Next();
                }
            }
            catch (Exception exception)
            {
                throw new ProviderException("RealMultipleResultSet", ExceptionMessages.GetMessage(exception));
            }
            return false;
        }

        public bool Absolute(int row)
        {
            try
            {
                if (currentResult != null)
                {
                    return currentResult.Absolute(row);
                }
            }
            catch (Exception exception)
            {
                throw new ProviderException("RealMultipleResultSet", ExceptionMessages.GetMessage(exception));
            }
            return false;
        }

        /// <summary>
        /// The current result closes the shared reader, then the reader is closed again here;
        /// errors from disposing the command are ignored.
        /// </summary>
        public void Close()
        {
            if (currentResult != null)
            {
                currentResult.Close();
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
                catch (Exception)
                {
                }
            }
        }

        public ColumnInfo[] GetMetadata()
        {
            try
            {
                if (currentResult != null)
                {
                    return currentResult.GetMetadata();
                }
            }
            catch (Exception exception)
            {
                throw new ProviderException("RealMultipleResultSet", ExceptionMessages.GetMessage(exception));
            }
            return null;
        }

        public object GetValue(int index)
        {
            return currentResult.GetValue(index);
        }

        public object GetValue(int index, int targetType)
        {
            return currentResult.GetValue(index, targetType);
        }

        public int GetColumnCount()
        {
            if (currentResult != null)
            {
                return currentResult.GetColumnCount();
            }
            return 0;
        }

        /// <summary>
        /// While a result is current, its count is returned, which is -1 because every wrapper here
        /// is built with -1; otherwise the count from construction is returned.
        /// </summary>
        public int GetRowsAffected()
        {
            if (currentResult != null)
            {
                return currentResult.GetRowsAffected();
            }
            return rowsAffected;
        }

        public void AddNextPageWatcher(INextPageWatcher watcher)
        {
        }

        public bool NextResult()
        {
            // The mode test comes first, so outputValues, which is null under OutputDirect, is
            // never touched in that mode; the empty-map check limits copying to the first call.
            if (capabilities.OutputMode == ProviderCapabilities.OutputOnFirstNextResult &&
                 outputParameters.Length != 0 && outputValues.GetCount() == 0)
            {
                foreach (var parameter in outputParameters)
                {
                    outputValues.Put(parameter.GetParameterName(),
                        command.Parameters[parameter.GetParameterName()].Value);
                }
            }
            if (reader != null && reader.NextResult())
            {
                // Each new result wraps the same reader, so its rows follow on from where the
                // reader now stands.
                currentResult = new DataReaderResultSet(null, reader, -1, dataAccess);
                currentResult.SetApplyConversion(applyConversion);
            }
            else
            {
                currentResult = null;
                // CloseReaderAtEnd lets a provider close the reader once the results run out.
                if (capabilities.CloseReaderAtEnd && reader != null)
                {
                    reader.Close();
                }
                if ((capabilities.OutputMode == ProviderCapabilities.OutputOnEnd ||
                     capabilities.OutputMode == ProviderCapabilities.OutputOnEndKeepOpen) &&
                    outputParameters.Length != 0)
                {
                    foreach (var parameter in outputParameters)
                    {
                        outputValues.Put(parameter.GetParameterName(),
                            command.Parameters[parameter.GetParameterName()].Value);
                    }
                }
            }
            // True only when a new result exists; the first result comes from the constructor, not
            // from this call.
            return currentResult != null;
        }

        public bool IsSPResult()
        {
            if (currentResult != null && currentResult is ISPResultSet)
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
        /// Under OutputDirect the live parameter is read by name; otherwise the value comes from
        /// the copied map. Either way it goes through ConvertOutput.
        /// </summary>
        public object GetOutputValue(string name, int targetType)
        {
            object value = null;
            if (capabilities.OutputMode == ProviderCapabilities.OutputDirect)
            {
                value = command.Parameters[name].Value;
            }
            else
            {
                value = outputValues.Get(name);
            }
            return ConvertOutput(value, targetType);
        }

        /// <summary>
        /// Under OutputDirect the last parameter with the ReturnValue direction wins; from the
        /// copied map, the first output info with parameter type 3 wins.
        /// </summary>
        public object GetReturnValue(int targetType)
        {
            object value = null;
            if (capabilities.OutputMode == ProviderCapabilities.OutputDirect)
            {
                foreach (DbParameter parameter in command.Parameters)
                {
                    if (parameter.Direction == ParameterDirection.ReturnValue)
                    {
                        value = parameter.Value;
                    }
                }
            }
            else
            {
                for (var index = 0; index < outputParameters.Length; index++)
                {
                    if (outputParameters[index].GetParamType() == 3)
                    {
                        value = outputValues.Get(outputParameters[index].GetParameterName());
                        break;
                    }
                }
            }
            return ConvertOutput(value, targetType);
        }

        /// <summary>
        /// Every parameter with a non-zero direction becomes an info whose position is its index +
        /// 1, so the third parameter gets 3; sizes are fixed at 2000 and the scale is the default
        /// for its type. An empty array, never null, is returned when none match.
        /// </summary>
        private SpParameterInfo[] GetOutputParameterInfos(QueryParameterCollection parameters)
        {
            var infos = new ItemList2<SpParameterInfo>();
            if (parameters != null)
            {
                for (var index = 0; index < parameters.Size(); index++)
                {
                    var parameter = parameters.Get(index);
                    if (parameter.GetDirection() != 0)
                    {
                        var name = parameter.GetName();
                        var dataType = parameter.GetDataType();
                        infos.Add(new SpParameterInfo(index + 1, name, null, null, null, name, parameter.GetDirection(),
                            dataType, 2000, 2000, ColumnSizing.GetDefaultScale(dataType), true, false,
                            RealDbDataAccess.GetTypeNameForCode(dataType), null, null));
                    }
                }
            }
            if (infos.GetCount() <= 0)
            {
                return new SpParameterInfo[0];
            }
            return infos.ToArray(typeof(ColumnInfo));
        }

        /// <summary>
        /// A reduced form of DataReaderResultSet.ConvertValue: DateTime is wrapped, 16 and 23 are
        /// formatted, -99 passes through, and any other code is formatted, then parsed with that
        /// code's default scale.
        /// </summary>
        protected internal object ConvertOutput(object value, int targetType)
        {
            if (value is DateTime)
            {
                value = new DateTimeValue((DateTime) value);
            }
            if (targetType == 16 || targetType == 23)
            {
                return converter.FormatForOutput(value);
            }
            if (targetType == -99)
            {
                return value;
            }
            var text = converter.FormatForOutput(value);
            return converter.ConvertTo(text, targetType, ColumnSizing.GetDefaultScale(targetType));
        }
    }
}
