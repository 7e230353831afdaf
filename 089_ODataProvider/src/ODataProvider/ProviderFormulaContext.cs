/*
 * Supplies FormulaColumn evaluation with the connection, value converters, column metadata and
 * function lookup for one result statement. The constructor builds a comparer and a server
 * converter from the connection's secondary access and a client converter from its primary access,
 * and reads AcceptDateTimeStringFromSource. SetOption can switch function lookup to the
 * source-resolved path, AttachStatementContext supplies the current row index, and the date and
 * time function values are computed once and then reused.
 */
using EvdeFen.Sql;

namespace ODataProvider
{
    /// <summary>
    /// Provides evaluation context features for FormulaColumn expressions.
    /// </summary>
    partial class ProviderFormulaContext : EvdeFen.Sql.FormulaEvaluationContext
    {
        private IDataConnection2 connection;
        private EvdeFen.Sql.SqlStatement formulastatement;
        /// <summary>
        /// Columns searched by GetMetadata; when this is null, no column is ever found.
        /// </summary>
        private EvdeFen.Sql.ColumnInfo[] formulametadata;

        private ValueComparer converter;
        private ValueConverter2 serverconverter;
        private ValueConverter2 clientconverter;

        /// <summary>
        /// Set by SetOption; when non-null, GetFunction goes through
        /// FunctionResolver.ResolveColumnFunction with this value.
        /// </summary>
        private string sourceResolvedFunctions = null;
        /// <summary>
        /// Set by AttachStatementContext; GetCurrentRowIndex reads its ordinal.
        /// </summary>
        private IOrdinalProvider lastFormulaColumnArray = null;

        public ProviderFormulaContext(IDataConnection2 connection, EvdeFen.Sql.SqlStatement resultstatement, EvdeFen.Sql.ColumnInfo[] sourcemetadata)
        {
            this.connection = connection;
            formulastatement = resultstatement;
            formulametadata = sourcemetadata;
            converter = new ValueComparer(connection.GetSecondaryAccess());
            serverconverter = new ValueConverter2(connection.GetSecondaryAccess());
            clientconverter = new ValueConverter2(connection.GetPrimaryAccess());

            // Off unless AcceptDateTimeStringFromSource is set; GetAcceptSourceDateTimeString
            // returns it.
            _acceptSourceDateTimeString = this.connection.GetBoolProperty("AcceptDateTimeStringFromSource", false);
        }

        public void SetOption(EvdeFen.Sql.DbOptions option, object constval)
        {
            // Only SourceResolvesFunctions is kept and other options are ignored. The value is
            // cast to string, so any other type throws InvalidCastException.
            if (EvdeFen.Sql.DbOptions.SourceResolvesFunctions == option)
            {
                sourceResolvedFunctions = (string)constval;
            }
        }

        /// <summary>
        /// Returns -1 until a statement context has been attached.
        /// </summary>
        public int GetCurrentRowIndex()
        {
            if (lastFormulaColumnArray != null)
            {
                return lastFormulaColumnArray.GetOrdinal();
            }

            return -1;
        }

        /// <summary>
        /// Each row state that implements ILifecycle is initialized again, with failures ignored,
        /// before the base clears its own state.
        /// </summary>
        public override void ClearRowState()
        {
            if (_rowStates != null)
            {
                System.Collections.IEnumerator iter = _rowStates.Values.GetEnumerator();
                while (iter.MoveNext())
                {
                    object rowstate = iter.Current;
                    if (rowstate is ILifecycle)
                    {
                        try
                        {
                            ((ILifecycle) rowstate).Initialize();
                        }
                        catch (System.Exception)
                        {
                            // Ignore exception.
                        }
                    }
                }
            }

            base.ClearRowState();
        }

        public override EvdeFen.Sql.IDataConnection GetConnection()
        {
            return connection;
        }

        public override EvdeFen.Sql.IValueConverter GetConverter()
        {
            return serverconverter;
        }

        public override EvdeFen.Sql.IValueConverter GetClientConverter()
        {
            return clientconverter;
        }

        /// <summary>
        /// Compares the column's alias, using StringUtil.TL, against each entry's column alias (for
        /// MetaInfo) or column name (for others), and returns the first hit or null. Example: alias
        /// "total" finds a MetaInfo whose alias is "total" even if its column name differs.
        /// </summary>
        public override EvdeFen.Sql.ColumnInfo GetMetadata(EvdeFen.Sql.SqlColumn source)
        {
            if (formulametadata != null)
            {
                string colset = source.GetAlias();
                
                for (int i = 0; i < formulametadata.Length; i++)
                {
                    EvdeFen.Sql.ColumnInfo meta = formulametadata[i];

                    string attset = null;
                    if (meta is EvdeFen.Sql.MetaInfo)
                    {
                        attset = meta.GetColumnAlias();
                    }
                    else
                    {
                        attset = meta.GetColumnName();
                    }

                    if (StringUtil.TL(colset, attset))
                    {
                        return meta;
                    }
                }
            }

            return null;
        }

        public override EvdeFen.Sql.IFunction GetFunction(EvdeFen.Sql.SqlFormulaColumn formulacolumn)
        {
            if (sourceResolvedFunctions != null)
            {
                // The resolver is fetched with a null statement here, while the default path below
                // asks for one tied to formulastatement.
                return FunctionResolver.ResolveColumnFunction((FunctionResolver)connection.GetFunctionResolver(null), connection.GetQueryEvaluation(), formulastatement, formulacolumn, sourceResolvedFunctions);
            }

            return connection.GetFunctionResolver(formulastatement).ResolveFunction(formulacolumn);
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

        public override EvdeFen.Sql.IValueComparer GetComparer()
        {
            return converter;
        }

        /// <summary>
        /// Fills the table only once, so every call to GetPreEvaluateValues returns the same times.
        /// Because the table is assigned before the evaluations run, a failure keeps the entries
        /// added so far and is not retried.
        /// </summary>
        private void EnsurePreEvaluateValues()
        {
            if (_preEvaluateValues == null)
            {
                try
                {
                    EvdeFen.Sql.FunctionEvaluationContext source = new Pdf(connection, null);
                    _preEvaluateValues = new SqlFunctions.TypedHashtable<string, object>();

                    _preEvaluateValues.N("CURRENT_TIMESTAMP", new CurrentTimestampFunction().Evaluate(source, null));
                    _preEvaluateValues.N("CURRENT_DATE", new CurrentDateFunction().Evaluate(source, null));
                    _preEvaluateValues.N("CURRENT_TIME", new CurrentTimeFunction().Evaluate(source, null));

                    _preEvaluateValues.N("SYSDATETIME", new SysDateTimeFunction().Evaluate(source, null));
                    _preEvaluateValues.N("SYSUTCDATETIME", new SysUtcDateTimeFunction().Evaluate(source, null));

                    _preEvaluateValues.N("GETDATE", new GetDateFunction().Evaluate(source, null));
                    _preEvaluateValues.N("GETUTCDATE", new GetUtcDateFunction().Evaluate(source, null));
                }
                catch (System.Exception)
                {
                    // Ignore exception.
                }
            }
        }

        internal void AttachStatementContext(IOrdinalProvider fca)
        {
            lastFormulaColumnArray = fca;
        }
    }
}
