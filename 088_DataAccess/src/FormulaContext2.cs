/*
 * Supplies a formula evaluator with the services of one connection and statement. The constructor
 * builds a comparer and a server converter on the connection's trace sink and a client converter
 * on its log sink, and reads AcceptDateTimeStringFromSource once. Column metadata comes from the
 * array given at construction, functions come from the connection's resolver, and the row index
 * comes from a cursor set later through SetCursor. Date and time values come from a map filled on
 * first request.
 */
using System;
using System.Collections;
using EvdeFen.Sql;
namespace DataAccess
{

  internal class FormulaContext2 : EvdeFen.Sql.FormulaEvaluationContext
  {
    private IConnectionHost m_conn;
    private EvdeFen.Sql.SqlStatement m_stmt;
    private EvdeFen.Sql.ColumnInfo[] m_metaCache;
    private ValueComparer m_valComparer;
    private ValueConverterAdapter m_serverConverter;
    private ValueConverterAdapter m_clientConverter;
    private String m_funcResProvider;
    private IOrdinalSource m_topEngine;

    public FormulaContext2(IConnectionHost conn, EvdeFen.Sql.SqlStatement stmt, EvdeFen.Sql.ColumnInfo[] metaCache)
    {
      m_conn = conn;
      m_stmt = stmt;
      m_metaCache = metaCache;
      m_valComparer = new ValueComparer(conn.GetTraceSink());
      m_serverConverter = new ValueConverterAdapter(conn.GetTraceSink());
      m_clientConverter = new ValueConverterAdapter(conn.GetLogSink());
      _acceptSourceDateTimeString = m_conn.GetBoolSetting("AcceptDateTimeStringFromSource", false);
    }

    /// <summary>
    /// Only SourceResolvesFunctions is stored. The value must be a string or null, since the cast
    /// throws otherwise, and null sends GetFunction back to the statement's own resolver.
    /// </summary>
    public void SetOption(EvdeFen.Sql.DbOptions key, Object value)
    {
      if (EvdeFen.Sql.DbOptions.SourceResolvesFunctions == key)
      {
        m_funcResProvider = (String)value;
      }
    }

    public int GetCurrentRowIndex()
    {
      if (m_topEngine != null)
      {
        return m_topEngine.GetOrdinal();
      }
      // Returns -1 until SetCursor has supplied a cursor.
      return -1;
    }

    public override void ClearRowState()
    {
      // Each ITicket in the row states is cancelled before the base clears them. A failing Cancel
      // is swallowed, so the rest are still cancelled and the base still runs.
      if (_rowStates != null)
      {
        IEnumerator itState = _rowStates.Values.GetEnumerator();
        while (itState.MoveNext())
        {
          Object o = itState.Current;
          if (o is ITicket)
          {
            try
            {
              ((ITicket)o).Cancel();
            }
            catch (System.Exception)
            {
            }
          }
        }
      }
      base.ClearRowState();
    }

    public override EvdeFen.Sql.IDataConnection GetConnection()
    {
      return m_conn;
    }

    public override EvdeFen.Sql.IValueConverter GetConverter()
    {
      return m_serverConverter;
    }

    public override EvdeFen.Sql.IValueConverter GetClientConverter()
    {
      return m_clientConverter;
    }

    public override EvdeFen.Sql.ColumnInfo GetMetadata(EvdeFen.Sql.SqlColumn c)
    {
      // Matches the column's alias against the alias of MetaInfo entries and the name of other
      // entries, using StringUtil.Iq. The first match wins; null means there is no cache or no
      // match.
      if (m_metaCache != null)
      {
        String srcColumn = c.GetAlias();
        for (int i = 0; i < m_metaCache.Length; i++)
        {
          EvdeFen.Sql.ColumnInfo metaCol = m_metaCache[i];
          String tgtColumn = null;
          if (metaCol is EvdeFen.Sql.MetaInfo)
          {
            tgtColumn = metaCol.GetColumnAlias();
          }
          else
          {
            tgtColumn = metaCol.GetColumnName();
          }
          if (StringUtil.Iq(srcColumn, tgtColumn))
          {
            return metaCol;
          }
        }
      }
      return null;
    }

    public override EvdeFen.Sql.IFunction GetFunction(EvdeFen.Sql.SqlFormulaColumn fcol)
    {
      // When a source-resolution provider is set, the static resolver is used, with a resolver
      // obtained for a null statement. Otherwise the statement's own resolver resolves the column.
      if (m_funcResProvider != null)
      {
        return SqlFunctionResolver.ResolveColumnFunction((SqlFunctionResolver)((Object)m_conn.GetFunctionResolver(null)), m_conn.GetQueryEvaluation(), m_stmt, fcol, m_funcResProvider);
      }
      return m_conn.GetFunctionResolver(m_stmt).ResolveFunction(fcol);
    }

    public override bool GetAcceptSourceDateTimeString()
    {
      return _acceptSourceDateTimeString;
    }

    public override SqlFunctions.TypedHashtable<string, object> GetPreEvaluateValues()
    {
      loadPreEvaluateValues();
      return _preEvaluateValues;
    }

    public override EvdeFen.Sql.IValueComparer GetComparer()
    {
      return m_valComparer;
    }

    private void loadPreEvaluateValues()
    {
      // Filled once; later calls return the same values, so every formula in this context sees one
      // fixed time. If an evaluation throws, the entries before it stay, and because the map is no
      // longer null it is never refilled. If the FormulaContext constructor throws, the map stays
      // null and the next call tries again.
      if (_preEvaluateValues == null)
      {
        try
        {
          EvdeFen.Sql.FunctionEvaluationContext ctx = new FormulaContext(m_conn, null);
          _preEvaluateValues = new SqlFunctions.TypedHashtable<string, object>();
          _preEvaluateValues.Put("CURRENT_TIMESTAMP", new CurrentTimestampFunction().Evaluate(ctx, null));
          _preEvaluateValues.Put("CURRENT_DATE", new CurrentDateFunction().Evaluate(ctx, null));
          _preEvaluateValues.Put("CURRENT_TIME", new CurrentTimeFunction().Evaluate(ctx, null));
          _preEvaluateValues.Put("SYSDATETIME", new SysDateTimeFunction().Evaluate(ctx, null));
          _preEvaluateValues.Put("SYSUTCDATETIME", new SysUtcDateTimeFunction().Evaluate(ctx, null));
          _preEvaluateValues.Put("GETDATE", new GetDateFunction().Evaluate(ctx, null));
          _preEvaluateValues.Put("GETUTCDATE", new GetUtcDateFunction().Evaluate(ctx, null));
        }
        catch (System.Exception)
        {
        }
      }
    }

    internal void SetCursor(IOrdinalSource eng)
    {
      m_topEngine = eng;
    }
  }
}
