/*
 * Obtains the provider result set for one table of a join and turns its rows into engine rows.
 * CreateResult chooses a query by table kind (pivot, nested join, table-valued function or plain
 * sub-query), running select-shaped statements through ExecuteComposed and everything else through
 * ExecutePushed. ExecutePushed serves dummy and VALUES tables directly, answers already-known
 * source tables with metadata only, unites sliced queries in a SlicedResultSet, tries vertical
 * slicing, and otherwise compiles and submits a single query. The base cursor then pulls rows
 * through FetchRow while hasRows holds; DisposeResult and a newly loaded page set hasRows again.
 * The semi-join flag and the MIRORELTime option are fixed at construction.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using EvdeFen.Sql.Common;
using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// Composes and executes pushed query.
    /// </summary>
    internal class PushdownReader : JoinCursor<EvdeFen.Sql.IResultSet>
    {
        /// <summary>
        /// Target for non-semi-join pushed queries on the asynchronous path and for unflagged
        /// snapshots in ExecuteComposed.
        /// </summary>
        private EvdeFen.Sql.IDataAccess pushTarget;
        private IDataSession hostContext;
        /// <summary>
        /// Starts false, so FetchRow yields nothing until DisposeResult or GetPageNumber sets it;
        /// FetchRow clears it when the result runs out.
        /// </summary>
        private bool hasRows;
        private bool isSemiJoin;
        private bool useMirorelTime;

        internal PushdownReader(EvdeFen.Sql.IDataAccess dataAccess, IDataSession hostcontext, EvdeFen.Sql.SqlTable qtable, EvdeFen.Sql.JoinType jtype, ReentryGuard appX)
            : base(qtable, jtype, appX)
        {
            pushTarget = dataAccess;
            hostContext = hostcontext;
            // A LEFT_SEMI join builds its parsers in semi-join mode and, on the asynchronous path,
            // executes through the session's own access rather than pushTarget.
            isSemiJoin = (jtype == EvdeFen.Sql.JoinType.LEFT_SEMI);
            // Read once with false as the fallback; every DataValue2 made in FetchRow carries it.
            useMirorelTime = hostcontext.GetContext().GetBoolOptionFor(EvdeFen.Sql.DbOptions.UseMIRORELTime, false);
        }

        protected override ColumnInfo[] BuildColumns(IResultSet presult, IQueryContext appx)
        {
            return presult.GetMetadata();
        }

        protected override void ReleaseResult(IResultSet rset)
        {
            // A null result is allowed and skipped.
            if (rset != null) rset.Close();
        }

        protected override IResultSet CreateResult(IQueryContext appX, SqlTable qtable, ColumnInfo[] mi, IRow masterrow, int behavior)
        {
            // The message is built only when tracing is on; the branches below may replace it with
            // a branch-specific one.
            String tracestr = ExecModel.tracing ? String.Concat("Composing query to push into '", pushTarget, "'") : "";

            /* indicates that currently processed nested join will fully (provider-side) queried 
             * and pushed directly to the resulting recordset
             */
            bool pushed = false;
            SqlQueryStatement query = null;

            // Pivot or unpivot: build this table's select, resolve the source column names, and
            // let ApplyJoins rework the query with them; a null from ApplyJoins sends the table to
            // ExecutePushed.
            if (qtable.GetPivot() != null)
            {
                query = appX.BuildParsers(isSemiJoin, qtable, hostContext.GetContext())[ 0 ].GetSelect();
                String[] q = ResolvePivotColumns(query.GetColumns(), qtable, appX, mi, masterrow);
                query = appX.ApplyJoins(query, qtable, q);
                if (query != null && ExecModel.tracing)
                {
                    tracestr = String.Concat("*** Construct and execute internal ",
                        qtable.GetPivot().GetType() == EvdeFen.Sql.PIVOTType.PIVOT ? "pivot" : "unpivot",
                        " query ***\n\t", query);
                }
            }
            else if (qtable.GetNestedJoin() != null)
            {
                // A nested join whose name starts with the fixed prefix is marked pushed and gets
                // no query, so ExecutePushed handles it; other nested joins build their select
                // here.
                String talias = qtable.GetName();
                if (!StringUtil.IsBlank(talias) && talias.StartsWith("mj1234567890"))
                {
                    pushed = true;
                }
                else
                {
                    query = appX.BuildParsers(isSemiJoin, qtable, hostContext.GetContext())[ 0 ].GetSelect();
                }
                if (ExecModel.tracing)
                    tracestr = pushed ? "*** Pushing join ***" : "*** Executing nested join ***";
            }
            else if (qtable.IsFunctionValueTable())
            {
                // Table-valued functions keep a null query and always reach ExecutePushed.
                if (ExecModel.tracing)
                    tracestr = "*** Executing TVF-query ***";
            }
            else
            {
                query = qtable.GetQuery();
                if (query != null)
                {
                    if (ExecModel.tracing)
                        tracestr = String.Concat("*** Executing sub-query ***\n\t", query);

                    // For data runs the table is registered, and if HasTable then reports it, the
                    // sub-query runs as SCHEMA_ONLY instead.
                    if (behavior != (int)EvdeFen.Sql.BCmdBehavior.SCHEMA_ONLY)
                    {
                        appX.AddTable(qtable);
                        if (appX.HasTable(qtable))
                        {
                            behavior = (int)EvdeFen.Sql.BCmdBehavior.SCHEMA_ONLY;
                            if (ExecModel.tracing)
                                tracestr = String.Concat("*** Executing sub-query (schema-only detected) ***\n\t", query);
                        }
                    }
                }
            }

            IResultSet presult = null;
            Exception err = null;
            try
            {
                ExecModel.TraceEnter(tracestr);

                // Only the three select-like statement types go to ExecuteComposed; a null query
                // or any other kind runs through ExecutePushed from the table itself.
                presult = query != null && (query is EvdeFen.Sql.SqlSelectStatement || query is EvdeFen.Sql.SqlSelectUnionStatement || query is StatementGroup) ?
                    ExecuteComposed(query, masterrow, behavior, appX) : ExecutePushed(qtable, appX, behavior);
                return presult;
            }
            catch (Exception e)
            {
                // Kept so TraceExit in the finally block sees the failure; on success it receives
                // the result set instead.
                err = e;
                throw;
            }
            finally
            {
                ExecModel.TraceExit(err, presult);
            }
        }

        /// <summary>
        /// Returns source column names for a pivot, or for an unpivot whose projection has a
        /// wildcard; any other unpivot returns null. Names come from the catalog for source tables,
        /// or from a SCHEMA_ONLY run of the table with its pivot removed.
        /// </summary>
        private String[] ResolvePivotColumns(SqlCollection<SqlColumn> projection, SqlTable qtable, IQueryContext appX, ColumnInfo[] mi, IRow masterrow)
        {
            bool isStar = qtable.GetPivot().GetType() == EvdeFen.Sql.PIVOTType.PIVOT;
            if (!isStar)
            {
                foreach (SqlColumn sc in projection)
                    if (sc is SqlWildcardColumn || StringUtil.NamesEqual(sc.GetColumnName(), "*"))
                    {
                        isStar = true;
                        break;
                    }
            }

            ColumnInfo[] mi1 = null;
            if (isStar)
            {
                if (qtable.IsSourceTable())
                {
                    mi1 = hostContext.GetContext().GetColumns(qtable.GetCatalog(), qtable.GetSchema(), qtable.GetName());
                }
                else
                {
                    // The copy keeps every part of the table except the pivot, so the recursive
                    // CreateResult takes a non-pivot branch.
                    SqlTable qtable2 = new SqlTable(qtable.GetCatalog(), qtable.GetSchema(), qtable.GetName(),
                        qtable.GetAlias(), qtable.GetJoin(), qtable.GetNestedJoin(), qtable.GetQuery(),
                        qtable.GetTableValueFunction(), qtable.GetCrossApply(),
                        (EvdeFen.Sql.SqlPIVOT)null);
                    mi1 = CreateResult(appX, qtable2, mi, masterrow, (int)EvdeFen.Sql.BCmdBehavior.SCHEMA_ONLY).GetMetadata();
                }
            }

            if (mi1 == null)
                return null;

            String[] cols = new string[mi1.Length];
            HashSet<String> duplicates = new HashSet<string>();
            for (int i = 0; i < mi1.Length; i++)
            {
                ColumnInfo pmi = mi1[i];
                // A non-blank alias wins over the column name; duplicates are checked on the
                // lower-cased name, so Qty followed by qty raises the ambiguous-column error
                // naming the pivot alias.
                String cname = (StringUtil.IsBlank(pmi.GetColumnAlias()) ? pmi.GetColumnName() : pmi.GetColumnAlias());
                String lowerc = cname.ToLower();

                if (duplicates.Contains(lowerc))
                {
                    SelectPlanner.ThrowAmbiguousColumn(cname, new SqlTable(qtable.GetPivot().GetAlias()));
                }
                duplicates.Add(lowerc);
                cols[i] = cname;
            }
            return cols;
        }

        private IResultSet ExecutePushed(SqlTable qtable, IQueryContext appX, int behavior)
        {
            // Dummy and VALUES tables are answered locally before any parser is built.
            if (DummyResultSet.IsDummyTable(qtable))
            {
                return DummyResultSet.CreateDummy();
            }

            if (ValuesResultSet.IsValuesTable(qtable))
            {
                return ValuesResultSet.Create(qtable.GetTableValueFunction());
            }

            IDataContext fmd = hostContext.GetContext();

            SqlParser[] pushedqs = appX.BuildParsers(isSemiJoin, qtable, fmd);

            // When the query context already has this table, a source table is answered from
            // catalog metadata alone, with pseudo-columns left out by MetadataResultSet, while any
            // other table still runs but as SCHEMA_ONLY.
            if (appX.HasTable(qtable))
            {
                if (qtable.IsSourceTable())
                {
                    if (ExecModel.tracing)
                        ExecModel.TraceLine(pushedqs.Length > 1 ? "!!! Sliced pushed query suppressed because the empty " +
                            "resultset is expected. Metadata request only !!!" : String.Concat("!!! Pushed query " +
                            "suppressed because the empty resultset is expected. Metadata request only !!! " +
                            "-> \n\t", (pushedqs[0]).GetSelect()));
                    var metadata = fmd.GetColumns(qtable.GetCatalog(), qtable.GetSchema(), qtable.GetName());
                    var metainfos = InfoUtilities.ConvertToMetaInfos(metadata);
                    return CreateMetadataResult(metainfos);
                }
                else
                {
                    behavior = (int)EvdeFen.Sql.BCmdBehavior.SCHEMA_ONLY;
                    if (ExecModel.tracing)
                        ExecModel.TraceLine(String.Concat("!!! Pushed query assigned with CCmdBehavior.SCHEMA_ONLY " +
                            "because the empty resultset is expected !!! -> \n\t", pushedqs[ 0 ].GetSelect()));
                }
            }

            // IsJoined picks synchronous execution through the session for both the sliced and the
            // single-query paths.
            QueryParameterCollection parameters = appX.GetParameters2(qtable);
            bool executeSync = appX.IsJoined(qtable);
            // Several parsers mean a sliced query: each slice's select joins a StatementBatch, and
            // SlicedResultSet runs and unites them.
            if (pushedqs.Length > 1)
            {
                StatementGroup sc = new StatementBatch();
                if (ExecModel.tracing) ExecModel.TraceLine("*** Sliced! Composing united resultset with ");

                for (int pqi = 0; pqi < pushedqs.Length; pqi++)
                {
                    var s = pushedqs[ pqi ];
                    if (ExecModel.tracing)
                        System.Console.Out.WriteLine("\t\tslice (" + pqi + ") >>> " + s.GetStatement());

                    sc.AddStatement(s.GetSelect());
                }

                return ExecuteSliced(sc, parameters, behavior, appX, executeSync);               
            }
            else
            {
                // Vertical slicing is tried only for data runs whose plan from the context is a
                // multi ExpansionPlan; a null result logs a warning and falls through to the
                // single query below.
                if (behavior != (int)EvdeFen.Sql.BCmdBehavior.SCHEMA_ONLY)
                {
                    var pcap = appX.GetOptions().GetContext().CW(qtable);
                    if (pcap is ExpansionPlan && ((ExpansionPlan)pcap).IsMulti())
                    {
                        StatementGroup sc = new NumberedGroup(((ExpansionPlan)pcap).GetCount());
                        sc.AddStatement(pushedqs[ 0 ].GetSelect());
                        if (ExecModel.tracing)
                            ExecModel.TraceLine(String.Concat("*** Slicing the pushed query vertically *** -> \n\t",
                            (pushedqs[ 0 ]).GetSelect()));
                        var rs = ExecuteVerticallySliced(sc, parameters, behavior, appX, executeSync);
                        if (rs != null)
                        {
                            return rs;
                        }
                        else
                        {
                            ExecModel.TraceLine(String.Concat("*** (Warning!) Slicing the pushed query vertically did not succeed *** -> \n\t",
                            (pushedqs[0]).GetSelect()));
                        }
                    }
                }

                // The single query is compiled with the context's options and submitted before
                // either execution path.
                IStatementContext pqreq = hostContext.Compile(appX.GetOptions().SR(), pushedqs[ 0 ], appX.GetOptions().GetOptions());
                if (ExecModel.tracing)
                {
                    SqlQueryStatement s = pushedqs[ 0 ].GetSelect();
                    string tracestr = s == null ? pushedqs[ 0 ].GetOriginal() : s.ToString();
                    ExecModel.TraceLine("*** Pushed query " + (behavior == (int)EvdeFen.Sql.BCmdBehavior.SCHEMA_ONLY ?
                        "(schema only) " : "") + "*** -> \n\t" + tracestr);
                }
                hostContext.Submit(pqreq);
                if (executeSync)
                {
                    return hostContext.ExecuteQuery(pqreq, parameters, behavior);
                }
                else
                {
                    // Asynchronous path: semi-joins use the session's access, other joins the
                    // access given at construction.
                    EvdeFen.Sql.IDataAccess dataAccess = (isSemiJoin ? hostContext.GetAccess() : pushTarget);
                    // Function tables: a native query table is flagged pass-through and runs on
                    // that access; otherwise a boolean option of the data context decides whether
                    // a QueryRouterDataAccess over the context's write access executes it instead.
                    if (qtable.IsFunctionValueTable())
                    {
                        if (SelectPlanner.IsNativeQueryTable(qtable))
                        {
                            pqreq.SetQueryPassThrough(true);
                        }
                        else if (!fmd.GetBoolOption("", false))
                        {
                            return new QueryRouterDataAccess(fmd, fmd.GetWriteAccess()).ExecuteQuery(pqreq, parameters, behavior);
                        }
                    }

                    return dataAccess.ExecuteQuery(pqreq, parameters, behavior);
                }
            }
        }

        private IResultSet CreateMetadataResult(ColumnInfo[] metainfos)
        {
            EvdeFen.Sql.IResultSet r = new MetadataResultSet(metainfos);
            return r;
        }

        private IResultSet ExecuteSliced(StatementGroup pqus, QueryParameterCollection pqparams, int pqbehavior, IQueryContext appX, bool executeSync)
        {
            // OpenSlices loads the first slice group before this returns, so errors from those
            // slices surface here.
            SlicedResultSet ur = new SlicedResultSet(pqus.GetStatements(), pushTarget, hostContext, pqparams, pqbehavior, appX, executeSync);
            ur.OpenSlices();
            return ur;
        }

        private IResultSet ExecuteVerticallySliced(StatementGroup pq, QueryParameterCollection pqparams, int pqbehavior, IQueryContext appX, bool executeSync)
        {
            IStatementContext pqreq = hostContext.Compile(appX.GetOptions().SR(), new SqlParser(pq), null);
            // Compiled without options; the session itself is passed as the IDataAccess argument.
            return appX.GetOptions().GetContext().D(pqreq, pqparams, pqbehavior, (EvdeFen.Sql.IDataAccess)hostContext, hostContext.GetContext());
        }

        private ConditionProcessor CreateAppliedProcessor(SqlQueryStatement q, IQueryContext appX)
        {
            // The writer can be null, in which case nothing is applied and null is returned.
            ConditionProcessor qdt = appX.CreateWriter(q);
            if (qdt != null)
                qdt.ApplyAll(appX);
            return qdt;
        }

        private ConditionProcessor CreateRowProcessor(SqlQueryStatement q, IQueryContext appX, IRow masterrow)
        {
            ConditionProcessor qdt = appX.CreateWriter(q);
            if (qdt != null)
                qdt.SetContextAll(masterrow);
            return qdt;
        }

        protected bool UsesMirorelTime()
        {
            return useMirorelTime;
        }

        /// <summary>
        /// Constructs and executes pushed query for SQL query that it received in constructor.
        /// If pushed query fetches the records from the driver associated with another data access
        /// than one provided to the constructor then the resulting pushed query is fetched and
        /// returned. In this case the purpose of this class is convert SQL query in
        /// form of SqlQueryStatement to Queryable string part.
        /// </summary>
        protected IResultSet ExecuteComposed(SqlQueryStatement pq, IRow masterrow, int behavior, IQueryContext appX)
        {
            // Parameters come only from the statement's own parameter list, each copied by name,
            // data type and value.
            QueryParameterCollection parameters = new QueryParameterCollection();
            foreach (SqlValueExpression parameter in pq.GetParameterList())
            {
                QueryParameter @out = new QueryParameter(parameter.GetParameterName(),
                                                         parameter.GetParameterDataType(),
                                                         parameter.GetParameterValue());
                parameters.Add(@out);
            }

            IStatementContext pqreq = hostContext.Compile(appX.GetOptions().SR(), new SqlParser(pq), null);

            bool asyncExec = false;
            // A single-table inner join gets a condition processor, query-wide without a master
            // row and bound to that row otherwise, and runs asynchronously.
            if (IsInnerOnSingleTable())
            {
                ConditionProcessor dt = masterrow == null ? CreateAppliedProcessor(pq, appX) : CreateRowProcessor(pq, appX, masterrow);
                if (dt != null)
                {
                    pqreq.SetOperations(dt);
                }
                asyncExec = true;
            }
            else if (pq is SelectSnapshot)
            {
                // An unflagged snapshot skips the session and runs straight on pushTarget with
                // DEFAULT behavior, whatever behavior was passed; a flagged one runs
                // asynchronously through the session.
                if (!((SelectSnapshot)pq).IsFlagged())
                {
                    if (ExecModel.tracing)
                        ExecModel.TraceLine(String.Concat("*** Part of the mocked query pushed directly to provider " +
                            " -> \n\t" , pq));
                    return pushTarget.ExecuteQuery(pqreq, parameters, (int)EvdeFen.Sql.BCmdBehavior.DEFAULT);
                }
                asyncExec = true;
            }

            return hostContext.ExecuteReader(pqreq, parameters, behavior, asyncExec);
        }

        protected override void DisposeResult(IResultSet ur)
        {
            // Repositions the result through Absolute and sets hasRows again so the next FetchRow
            // reads from it.
            ur.Absolute(ResultSetReader2.age);
            hasRows = true;
        }

        protected override IRow FetchRow(IResultSet presult, IRow tgrow)
        {
            // The short circuit keeps Next from being called once hasRows is false; the first
            // failed Next clears it, so later calls return null at once.
            if (presult == null || !hasRows || !presult.Next())
            {
                hasRows = false;
                return null;
            }

            ColumnInfo[] mi = presult.GetMetadata();
            for (int i = 0; i < mi.Length; i++)
            {
                // Each value is wrapped with its column's declared type and the MIRORELTime flag,
                // then appended to the row passed in, which is returned.
                tgrow.AddItem(new DataValue2(presult.GetValue(i), mi[ i ].GetDataType(), useMirorelTime));
            }
            return tgrow;
        }

        protected override int GetPageCount(IResultSet ur)
        {
            // The paging methods require ur to be an IPageResult; -1 means the index within the
            // page could not be reset.
            if (((EvdeFen.Sql.IPageResult)ur).SetIndexWithinPage(-1))
            {
                return ((EvdeFen.Sql.IPageResult)ur).GetRowsInPage();
            }
            else
            {
                return -1;
            }
        }

        protected override int GetPageNumber(IResultSet ur)
        {
            // A page that loads and rewinds sets hasRows again and reports its row count; -1 means
            // there is no further page.
            if (((EvdeFen.Sql.IPageResult)ur).NextPage() && ((EvdeFen.Sql.IPageResult)ur).SetIndexWithinPage(-1))
            {
                hasRows = true;
                return ((EvdeFen.Sql.IPageResult)ur).GetRowsInPage();
            }
            return -1;
        }

        protected override void AttachPageWatcher(IResultSet ur, EvdeFen.Sql.INextPageWatcher nowatcher)
        {
            ur.AddNextPageWatcher(nowatcher);
        }

        /// <summary>
        /// A row-less result set carrying only column metadata, used when a known source table
        /// needs its schema alone.
        /// </summary>
        private sealed class MetadataResultSet : EvdeFen.Sql.IResultSet
        {
            private EvdeFen.Sql.ColumnInfo[] columns;
            public MetadataResultSet(EvdeFen.Sql.ColumnInfo[] mi)
            {
                columns = mi;
                // A null input becomes an empty column array.
                if (mi == null)
                {
                    columns = new EvdeFen.Sql.ColumnInfo[0];
                    return;
                }

                ItemList<EvdeFen.Sql.ColumnInfo> ee = new ItemList<EvdeFen.Sql.ColumnInfo>();
                foreach (EvdeFen.Sql.ColumnInfo mi1 in mi)
                {
                    // Columns whose IsPseudoColumn extra info equals 'true' are left out of the
                    // collected list.
                    if (!StringUtil.NamesEqual(mi1.GetExtraInfo("IsPseudoColumn"), "true"))
                        ee.Add(mi1);
                }

                if (ee.CM() < columns.Length)
                    columns = ee.f(typeof(EvdeFen.Sql.ColumnInfo));
            }

            public bool Previous()
            {
                return false;
            }

            public bool Next()
            {
                // Never yields rows: Next, Previous and Absolute return false, and both GetValue
                // overloads return null.
                return false;
            }

            public bool Absolute(int row)
            {
                return false;
            }

            public void Close()
            {
            }

            public EvdeFen.Sql.ColumnInfo[] GetMetadata()
            {
                return columns;
            }

            public object GetValue(int column)
            {
                return null;
            }

            public object GetValue(int parent, int column)
            {
                return null;
            }

            public int GetColumnCount()
            {
                return columns.Length;
            }

            public int GetRowsAffected()
            {
                return 0;
            }

            public void AddNextPageWatcher(EvdeFen.Sql.INextPageWatcher @in)
            {
            }
        }
    }
}
