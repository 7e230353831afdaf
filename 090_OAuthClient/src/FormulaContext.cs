using System;
using System.Collections;
using EvdeFen.Sql;

namespace OAuthClient
{
    // 087's ILengthSource as the formula context's row counter: the wrapper's current row index
    internal interface IWrappedResultSet
    {
        int GetRowIndex();
    }

    // 087's IFlushable: row state flushed when the row moves
    internal interface IFlushable
    {
        void Flush();
    }

    // 087's ProviderFormulaContext
    internal class FormulaContext : FormulaEvaluationContext
    {
        IDataSession context;
        SqlStatement statement;
        ColumnInfo[] columns;
        ValueComparer comparer;
        ValueConverter3 clientConverter;
        ValueConverter3 converter;
        IWrappedResultSet rowCounter;
        public FormulaContext(IDataSession connection, SqlStatement stmt, ColumnInfo[] cols)
        {
            context = connection;
            statement = stmt;
            columns = cols;
            comparer = new ValueComparer(connection.GetTimeFormatAlt());
            converter = new ValueConverter3(connection.GetTimeFormatAlt());
            clientConverter = new ValueConverter3(connection.GetTimeFormat());
            _acceptSourceDateTimeString = context.GetBoolOption("AcceptDateTimeStringFromSource", false);
        }
        public int RowCount()
        {
            if (rowCounter != null)
            {
                return rowCounter.GetRowIndex();
            }
            return -1;
        }
        public override void ClearRowState()
        {
            if (_rowStates != null)
            {
                IEnumerator enm = _rowStates.Values.GetEnumerator();
                while (enm.MoveNext())
                {
                    object o = enm.Current;
                    if (o is IFlushable)
                    {
                        try
                        {
                            ((IFlushable)o).Flush();
                        }
                        catch (Exception) { }
                    }
                }
            }
            base.ClearRowState();
        }
        public override IDataConnection GetConnection()
        {
            return context;
        }
        public override IValueConverter GetConverter()
        {
            return converter;
        }
        public override IValueConverter GetClientConverter()
        {
            return clientConverter;
        }
        public override ColumnInfo GetMetadata(SqlColumn c)
        {
            if (columns != null)
            {
                string nm = c.GetAlias();
                for (int i = 0; i < columns.Length; i++)
                {
                    ColumnInfo info = columns[i];
                    if (SqlFunctions.StringUtil2.EqualsIgnoreCase(nm, info.GetColumnAlias()))
                    {
                        return info;
                    }
                }
            }
            return null;
        }
        public override IFunction GetFunction(SqlFormulaColumn f)
        {
            return context.GetFunctionResolver(statement).ResolveFunction(f);
        }
        public override bool GetAcceptSourceDateTimeString()
        {
            return _acceptSourceDateTimeString;
        }
        public override SqlFunctions.TypedHashtable<string, object> GetPreEvaluateValues()
        {
            EnsurePreEvaluateValues();
            return _preEvaluateValues;
        }
        public override IValueComparer GetComparer()
        {
            return comparer;
        }
        void EnsurePreEvaluateValues()
        {
            if (_preEvaluateValues == null)
            {
                try
                {
                    // 087's CURRENT_TIMESTAMP (also SYSDATETIME and GETDATE), CURRENT_DATE, CURRENT_TIME, SYSUTCDATETIME and GETUTCDATE
                    _preEvaluateValues = new SqlFunctions.TypedHashtable<string, object>();
                    _preEvaluateValues.Put("CURRENT_TIMESTAMP", SqlFunctions.DateValue.Now());
                    SqlFunctions.DateValue now = SqlFunctions.DateValue.Now();
                    _preEvaluateValues.Put("CURRENT_DATE", new SqlFunctions.DateValue(now.GetYear(), now.GetMonth(), now.GetDay()));
                    now = SqlFunctions.DateValue.Now();
                    if (context.GetDbOptionFlag(DbOptions.UseMIRORELTime, false))
                    {
                        _preEvaluateValues.Put("CURRENT_TIME", TimeValue.FromHourMinuteSecondMillis(now.GetHour(), now.GetMinute(), now.GetSecond(), now.GetMillisecond()));
                    }
                    else
                    {
                        SqlFunctions.DateValue time = new SqlFunctions.DateValue(now.GetHour() % 24 * 10000000L * 3600L + (long)now.GetMinute() * (10000000L * 60L) + (long)now.GetSecond() * 10000000L + (long)now.GetMillisecond() * 10000L + 621355968000000000L, false);
                        time.SetTag(2);
                        _preEvaluateValues.Put("CURRENT_TIME", time);
                    }
                    _preEvaluateValues.Put("SYSDATETIME", SqlFunctions.DateValue.Now());
                    _preEvaluateValues.Put("SYSUTCDATETIME", SqlFunctions.DateValue.Now().ToUtc());
                    _preEvaluateValues.Put("GETDATE", SqlFunctions.DateValue.Now());
                    _preEvaluateValues.Put("GETUTCDATE", SqlFunctions.DateValue.Now().ToUtc());
                }
                catch (Exception) { }
            }
        }
        // 087's ProviderFormulaContext.SetRowCounter
        internal void SetResultSet(IWrappedResultSet stream)
        {
            rowCounter = stream;
        }
    }
}
