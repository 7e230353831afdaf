/*
 * Puts a query-decomposing layer in front of another IDataAccess. ExecModel sends a whole
 * statement to the next layer when that layer's evaluator reports it can run it completely.
 * Otherwise it builds a QueryPlan and runs the parts itself through ResultSetReader2 and the join
 * readers. Non-SELECT statements go to the next layer, except UPDATE ... FROM, which becomes a
 * SELECT followed by one UPDATE per selected row. Connection, transaction and metadata calls are
 * forwarded through overridable hooks; ExecSettings holds the page size read at construction, and
 * the subquery and constant node classes supply existence, scalar and literal values to plans.
 */
namespace SqlFunctions
{
    using System;
    using EvdeFen.Sql;
    /// <summary>
    /// Sits between a caller and the next IDataAccess in a chain, and also acts as the IDataSession
    /// that its join readers receive.
    /// </summary>
    class ExecModel : IDataSession, EvdeFen.Sql.IDataAccess
    {
        /// <summary>
        /// Next layer in the chain; most calls without their own logic are forwarded to it.
        /// </summary>
        private EvdeFen.Sql.IDataAccess next;
        /// <summary>
        /// The connection passed to the constructor, cast to IDataContext; it supplies options, the
        /// logger, query evaluation and read access.
        /// </summary>
        private IDataContext connection;
        /// <summary>
        /// Cached at construction; UsesNextSession combines it with the statement kind to decide
        /// whether joins and non-union statements are handed to the next layer's session.
        /// </summary>
        private bool nextIsSession;
        private ExecSettings settings;
        /// <summary>
        /// Shared with every join reader this instance creates; ExecuteQuery resets it before each
        /// SELECT plan and CancelQuery trips it when cancel is not forwarded.
        /// </summary>
        private ReentryGuard guard = new ReentryGuard();
        public static bool traceAll = false;
        /// <summary>
        /// Master switch for console tracing; the Trace helpers, GetTracePrefix and the timing
        /// output in RunQuery return or skip at once when it is false.
        /// </summary>
        public static bool tracing = false;
        /// <summary>
        /// Numbers trace contexts; each TraceEnter increments it under the traceStack lock, so
        /// every pushed entry carries its own id.
        /// </summary>
        private static int traceCounter = 0;
        /// <summary>
        /// Context id whose result TraceExit dumps as schema and rows; other contexts only print
        /// their exit line.
        /// </summary>
        public static int traceDepth = 0;
        private static int instanceCounter;
        /// <summary>
        /// Sequence number of this instance, shown by GetTracePrefix so traces from nested
        /// ExecModel layers can be told apart.
        /// </summary>
        private int instanceId = instanceCounter++;
        /// <summary>
        /// Id of the context TraceExit handled last; a second TraceExit finding the same top entry
        /// returns without popping again.
        /// </summary>
        private static int lastExitedContext = 0;
        /// <summary>
        /// Copied from tracing when the type is initialized, so it stays false unless set directly;
        /// it gates the TraceUnsupported call in ExecuteQuery.
        /// </summary>
        public static bool traceOperations = tracing;
        /// <summary>
        /// Stack of {label, context id} arrays pushed by TraceEnter and popped by TraceExit; it is
        /// also the lock object for all trace output.
        /// </summary>
        public static ItemList<object[]> traceStack = new ItemList<object[]>();
        public static bool traceFlagP = false;
        public static bool traceFlagQ = false;

        /// <summary>
        /// Uses the shared ExecSettings.Default instance, so the page size InitPageSize derives is
        /// written onto that shared object.
        /// </summary>
        public ExecModel(EvdeFen.Sql.IDataConnection c, EvdeFen.Sql.IDataAccess d) : this(c, d, ExecSettings.Default)
        {
        }

        /// <summary>
        /// The steps run in this order because InitPageSize writes into settings, which must
        /// already be assigned; RegisterFunctions needs only the connection.
        /// </summary>
        public ExecModel(EvdeFen.Sql.IDataConnection c, EvdeFen.Sql.IDataAccess d, ExecSettings g)
        {
            // A non-null c that does not also implement IDataContext makes this cast throw.
            this.connection = (IDataContext)c;
            this.next = d;
            // Next is required even for subclasses, since Connect, Disconnect and the default
            // hooks forward to it.
            Assertions.Check(next != null, "You should pass data source instance to ExecModel c-tor");
            // Passing this would make every forwarded call come back into this same instance.
            Assertions.Check(this.next != this, "When class is inherited, you cannot use 'this' instance as argument value in c-tor. You should override ExecModel methods instead.");
            this.nextIsSession = this.next is IDataSession;
            this.RegisterFunctions();
            this.settings = g;
            this.InitPageSize();
        }

        public IDataContext GetContext()
        {
            return this.connection;
        }

        /// <summary>
        /// Asks an evaluator whether c can run as a whole: the next layer when it implements
        /// IQueryEvaluation, otherwise the context's evaluator. ExecuteQuery splits work by the
        /// ResultInfo of the answer; with tracing on, the verdict and the elapsed milliseconds are
        /// printed.
        /// </summary>
        public EvdeFen.Sql.IQueryEvaluationResult RunQuery(EvdeFen.Sql.SQLQuery c)
        {
            EvdeFen.Sql.IQueryEvaluation d = this.next is EvdeFen.Sql.IQueryEvaluation ? ((EvdeFen.Sql.IQueryEvaluation)this.next) : this.GetContext().GetQueryEvaluation();
            long t3 = SystemHelpers.NowUnixMillis();
            EvdeFen.Sql.IQueryEvaluationResult result = d.CanExecute(c);
            if (tracing)
            {
                EvdeFen.Sql.ResultInfo r = result.GetResultInfo();
                string sTime = String.Format(" (evaluated in {0} msec)", (SystemHelpers.NowUnixMillis() - t3));
                Console.Out.WriteLine("Evaluation result -> " + r + sTime);
            }
            return result;
        }

        /// <summary>
        /// Returns the settings object, including the page size set during construction.
        /// </summary>
        public ExecSettings GetStatistics()
        {
            return this.settings;
        }

        /// <summary>
        /// Read access of the context; statements that ExecModel has already rewritten or checked
        /// run through it rather than through next.
        /// </summary>
        public EvdeFen.Sql.IDataAccess GetAccess()
        {
            return this.GetContext().GetReadAccess();
        }

        /// <summary>
        /// Wraps c with a new SQLQuery built from parser d; a non-null g travels with it and makes
        /// ExecuteQuery skip evaluation and go straight to ExecuteDecomposed.
        /// </summary>
        public IStatementContext Compile(EvdeFen.Sql.IDataStatement c, EvdeFen.Sql.SqlParser d, ConditionProcessor g)
        {
            return new WrappedStatement(c, new EvdeFen.Sql.SQLQuery(d, 1), g);
        }

        /// <summary>
        /// When the next layer is a session and c is not a union, that session builds the cursor;
        /// otherwise CreateJoinCursor builds a local reader.
        /// </summary>
        public virtual IJoinCursor CreateJoin(EvdeFen.Sql.SqlStatement c, EvdeFen.Sql.SqlTable d, EvdeFen.Sql.JoinType g)
        {
            if (!this.UsesNextSession(c))
            {
                return CreateJoinCursor(c, d, g);
            }
            return ((IDataSession)this.next).CreateJoin(c, d, g);
        }

        /// <summary>
        /// Only logs and does not execute. It writes at level 3 the original query text, or the
        /// parsed statement's ToString when no original is kept, tagged with the '_userconnection'
        /// property; nothing is written when the context has no logger.
        /// </summary>
        public void Submit(EvdeFen.Sql.IDataStatement c)
        {
            IDataContext d = this.GetContext();
            EvdeFen.Sql.ILogger g = d.GetLogger();
            if (g != null)
            {
                string m = c.GetQuery().GetQuery().GetOriginal();
                if (m == null)
                {
                    m = c.GetQuery().GetQuery().GetStatement().ToString();
                }
                string r = d.GetConnectionProperty("_userconnection");
                string t = LocalizedMessages2.Format("Executing query: [{0}]", new object[] { m });
                // The four strings fill placeholders {0} to {3} in order.
                g.Log(3, "", "[{0}|Q-Id]\t[{2}|{3}] {1}", new string[] { r, t, "EXEC", "Normlz" }, "EXEC", "Normlz");
            }
        }

        /// <summary>
        /// Derives a fetch size from the PageSizeValueSource option and stores it with SetPageSize.
        /// 'Fixed' reads FixedPageSize and 'ConnectionString' parses the PageSize property; both
        /// multiply by 5 and throw when the result is not positive. Any other source, including the
        /// default 'Other', parses SQLEngineCacheSize without a multiplier and never throws.
        /// Example: PageSize=2000 gives 10000, which is stored; PageSize=40000 gives 200000, which
        /// SetPageSize ignores, keeping 150000.
        /// </summary>
        private void InitPageSize()
        {
            string c = "Other";
            c = this.connection.GetStringOption(EvdeFen.Sql.DbOptions.PageSizeValueSource, c);
            int pageSize = -1;
            int fetchSize;
            bool needTest = true;
            if (StringUtil.NamesEqual(c, "Fixed"))
            {
                // -1 is the fallback when FixedPageSize is not set, which gives a fetch size of -5
                // and the exception below.
                int num2 = this.connection.GetIntOptionFor(EvdeFen.Sql.DbOptions.FixedPageSize, pageSize);
                fetchSize = 5 * num2;
            }
            else if (StringUtil.NamesEqual(c, "ConnectionString"))
            {
                pageSize = -1;
                string b = this.connection.GetConnectionProperty("PageSize");
                if (b != null)
                {
                    try
                    {
                        // A non-numeric value is logged and pageSize stays -1, so the fetch size
                        // becomes -5 and the check below throws.
                        pageSize = int.Parse(b);
                    }
                    catch (System.Exception ex)
                    {
                        EvdeFen.Sql.ILogger h = this.connection.GetLogger();
                        if (h != null)
                        {
                            QueryContext.WriteLog(2, "Wrong connection property 'PageSize' value: " + b + "[" + ex.Message + "]", h);
                        }
                    }
                }
                else
                {
                    EvdeFen.Sql.ILogger h = this.connection.GetLogger();
                    if (h != null)
                    {
                        QueryContext.WriteLog(2, "Connection property 'PageSize' is not initialized", h);
                    }
                }
                fetchSize = 5 * pageSize;
            }
            else
            {
                int fetchSize2 = -1;
                // With needTest false, a missing or unparsable SQLEngineCacheSize leaves the fetch
                // size at -1; SetPageSize then ignores it and the current page size stays.
                needTest = false;
                string b = this.connection.GetConnectionProperty("SQLEngineCacheSize");
                if (b != null)
                {
                    try
                    {
                        fetchSize2 = int.Parse(b);
                    }
                    catch (System.Exception ex)
                    {
                        EvdeFen.Sql.ILogger h = this.connection.GetLogger();
                        if (h != null)
                        {
                            QueryContext.WriteLog(2, "Wrong connection property 'SQLEngineCacheSize' (default value will be used): " + b + "[" + ex.Message + "]", h);
                        }
                    }
                }
                fetchSize = fetchSize2;
            }
            // Only the Fixed and ConnectionString sources can fail construction here, and a result
            // of zero fails too.
            if (fetchSize <= 0 && needTest)
            {
                throw new System.Exception("Page size is either wrong or not assigned.");
            }
            this.settings.SetPageSize(fetchSize);
        }

        /// <summary>
        /// Union statements get a UnionSelectReader over the whole statement; anything else gets a
        /// PushdownReader for table d. Both receive next, this instance and the shared guard.
        /// </summary>
        private IJoinCursor CreateJoinCursor(EvdeFen.Sql.SqlStatement c, EvdeFen.Sql.SqlTable d, EvdeFen.Sql.JoinType g)
        {
            if ((c is EvdeFen.Sql.SqlSelectUnionStatement))
            {
                EvdeFen.Sql.SqlSelectUnionStatement m = (EvdeFen.Sql.SqlSelectUnionStatement)c;
                return new UnionSelectReader(this.next, this, m, g, this.guard);
            }
            return new PushdownReader(this.next, this, d, g, this.guard);
        }
        /// <summary>
        /// Pushes a new context id with label t and prints an enter line; TraceExit pops it.
        /// ExecuteDecomposed and the Complete branch of ExecuteQuery call the pair around
        /// execution.
        /// </summary>
        public static void TraceEnter(string t)
        {
            if (!tracing)
            {
                return;
            }
            lock (traceStack)
            {
                traceCounter++;
                Console.Out.WriteLine(string.Format("<< Enter (IN) #{0} [{1}] >>", traceCounter, t));
                traceStack.Add(new object[] { t, traceCounter });
            }
        }
        /// <summary>
        /// Header for this instance's trace lines: '[First entry]' when traceStack.CM() is 0,
        /// otherwise the context id held in element [1] of the entry at CM()-1.
        /// </summary>
        private string GetTracePrefix()
        {
            if (!tracing)
            {
                return "";
            }
            lock (traceStack)
            {
                return "Execmodel(" + instanceId + " instance) " + (traceStack.CM() == 0 ? "[First entry]" : " loop in [Context #" + (int)traceStack.hx(traceStack.CM() - 1)[1] + "]") + " -> \n\t";
            }
        }
        /// <summary>
        /// Prints t, prefixed with the current context id when the stack holds an entry.
        /// </summary>
        public static void TraceLine(string t)
        {
            if (!tracing)
            {
                return;
            }
            lock (traceStack)
            {
                string context = traceStack.CM() == 0 ? "" : "[Current context #" + (int)traceStack.hx(traceStack.CM() - 1)[1] + "] ";
                Console.Out.WriteLine(context + t);
            }
        }

        /// <summary>
        /// Pops the top context and prints whether it ended with exception c or normally. If that
        /// entry's id equals lastExitedContext the call returns without popping again. Schema and
        /// rows of d are printed only when there was no exception and the popped id equals
        /// traceDepth, and that printing happens outside the lock.
        /// </summary>
        public static void TraceExit(System.Exception c, EvdeFen.Sql.IResultSet d)
        {
            if (!tracing)
            {
                return;
            }
            lock (traceStack)
            {
                if (traceStack.CM() == 0)
                {
                    return;
                }
                object[] g = traceStack.hx(traceStack.CM() - 1);
                if (lastExitedContext == (int)g[1])
                {
                    return;
                }
                lastExitedContext = (int)g[1];
                traceStack.RemoveAt(traceStack.CM() - 1);
                if (c != null)
                {
                    Console.Out.WriteLine(String.Format("<< Exception while Exit (OUT) and getting result of context #{0} [{1}] ({2})>> \n\t", g[1], g[0], c));
                    return;
                }
                Console.Out.WriteLine(String.Format("<< Exit (OUT) and getting result of context#{0} [{1}] >> \n\t", g[1], g[0]));
                if (g == null || (int)g[1] != traceDepth)
                {
                    return;
                }
            }
            // TraceData reads d by calling Next until it returns false.
            TraceSchema(d.GetMetadata());
            TraceData(d);
        }

        /// <summary>
        /// Prints one line listing each column as table(alias).column(alias), after a fixed
        /// '#00000' slot so it lines up with TraceData rows.
        /// </summary>
        public static void TraceSchema(EvdeFen.Sql.ColumnInfo[] c)
        {
            Console.Out.WriteLine("@@@@@@ Intermediate schema");
            string s = String.Format("#{0:d5} ", 0);
            for (int d = 0; d < c.Length; d++)
            {
                s = String.Format("{0}| {1}.{2} ", s, c[d].GetTableName() + "(" + c[d].GetTableAlias() + ")", c[d].GetColumnName() + "(" + c[d].GetColumnAlias() + ")");
            }
            Console.Out.WriteLine(s);
            Console.Out.WriteLine("\n\t");
        }

        /// <summary>
        /// Prints every row of c as '#00001|v1|v2', numbering from 1 and showing nulls as
        /// &lt;NULL&gt;. Any failure is rethrown as a new Exception that keeps only the message;
        /// the closing marker is printed in either case.
        /// </summary>
        public static void TraceData(EvdeFen.Sql.IResultSet c)
        {
            EvdeFen.Sql.ColumnInfo[] metadata = c.GetMetadata();
            Console.Out.WriteLine("@@@@@@ Intermediate data");
            try
            {
                int rowNum = 0;
                while (c.Next())
                {
                    string row = String.Format("#{0:d5} ", ++rowNum);
                    for (int i = 0; i < metadata.Length; i++)
                    {
                        object o = c.GetValue(i);
                        row = String.Format("{0}|{1}", row, o == null ? "<NULL>" : o);
                    }
                    Console.Out.WriteLine(row);
                }
            }
            catch (System.Exception e)
            {

                throw new System.Exception("[Tracing info] Getting result set while tracing has been interrupted by exception: " + e.Message);
            }
            finally
            {
                Console.Out.WriteLine("@@@@@@ \n\t");
            }
        }

        /// <summary>
        /// Runs plan m through a ResultSetReader2 bound to this instance and returns the opened
        /// reader. The trace context labelled r surrounds Open; r2 records a failure so TraceExit
        /// reports it, and the original exception is rethrown unchanged.
        /// </summary>
        private EvdeFen.Sql.IResultSet ExecuteDecomposed(EvdeFen.Sql.IDataStatement c, EvdeFen.Sql.QueryParameterCollection d, int g, QueryPlan m, string r)
        {
            ResultSetReader2 ak = new ResultSetReader2(this);
            System.Exception r2 = null;
            try
            {
                TraceEnter(r);
                ak.Open(c, d, g, m);
                return ak;
            }
            catch (System.Exception r3)
            {
                r2 = r3;
                throw;
            }
            finally
            {
                TraceExit(r2, ak);
            }
        }

        /// <summary>
        /// Runs an UPDATE with a FROM clause as one SELECT plus one UPDATE per selected row, and
        /// returns the summed affected-row count in a CountResultSet. The SELECT lists the SET
        /// values first, then every column of the target table through a wildcard; the SET values
        /// feed the SET part and the table columns form the WHERE that picks out each row.
        /// Parameters are named by 1-based position.
        /// </summary>
        private EvdeFen.Sql.IResultSet ExecuteUpdateFrom(EvdeFen.Sql.IDataStatement c, EvdeFen.Sql.SqlUpdateStatement d, EvdeFen.Sql.QueryParameterCollection g, int m)
        {
            EvdeFen.Sql.SqlTable table = d.GetTable();
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> fromClause = d.GetFromClause();
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = d.GetColumns();
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> selectColumns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
            foreach (SqlColumn cols in columns)
            {
                // Only a plain column or a constant may be a SET value; any other expression stops
                // the statement with an exception before anything runs.
                SqlExpression exprDst = cols.GetValueExpr();

                if (!(exprDst is EvdeFen.Sql.SqlColumn))
                {
                    if(exprDst is EvdeFen.Sql.SqlValueExpression)
                     selectColumns.Add(new SqlConstantColumn((EvdeFen.Sql.SqlValueExpression)exprDst));
                    else throw new System.Exception("Expression cannot be assigned in UPDATE statement");
                }
                else selectColumns.Add((SqlColumn)cols.GetValueExpr());
            }
            // The wildcard follows the SET values, so result positions from columns.Size() onward
            // hold the target row's current values, used as its key.
            selectColumns.Add(new EvdeFen.Sql.SqlWildcardColumn(table));
            EvdeFen.Sql.SqlSelectStatement select = new EvdeFen.Sql.SqlSelectStatement(d.GetDialectProcessor());
            select.SetColumns(selectColumns);
            select.SetCriteria(d.GetCriteria());
            select.SetTables(fromClause);
            select.SetParameterList(d.GetParameterList());
            // Criteria and parameter list are copied from the UPDATE, so the SELECT runs through
            // the context's read access with g, the caller's parameters.
            EvdeFen.Sql.IDataStatement stmt = this.Compile(c, new EvdeFen.Sql.SqlParser((EvdeFen.Sql.SqlStatement)select), null);
            EvdeFen.Sql.IResultSet rs = this.GetAccess().ExecuteQuery(stmt, g, 0);
            // The fixed head of every per-row statement is built from 'UPDATE ', the built table
            // name and ' SET '.
            TextBuilder criteria = new TextBuilder("UPDATE ");
            EvdeFen.Sql.SqlBuilder bl = EvdeFen.Sql.SqlBuilder.CreateBuilder();
            criteria.oS(bl.BuildTable(table)).oS(" SET ");
            EvdeFen.Sql.QueryParameterCollection idParams  = new EvdeFen.Sql.QueryParameterCollection();
            EvdeFen.Sql.ColumnInfo[] mdata = rs.GetMetadata();
            // One parameter per result column, named '1', '2', ... by position and typed from the
            // metadata. Only the first columns.Size() positions form the SET list, each as [target
            // column]=@position.
            for (int i = 0; i < mdata.Length; i++)
            {
                string pName = (i + 1).ToString();
                EvdeFen.Sql.QueryParameter qp = new EvdeFen.Sql.QueryParameter(pName, mdata[i].GetDataType(), null);
                idParams.Add(qp);
                // Example: UPDATE t SET a = s.x, b = 5 FROM s, with t(id, a, b), selects s.x, 5,
                // id, a, b and gives SET [a]=@1, [b]=@2.
                if (i < columns.Size())
                {
                    if( i >0 )
                       criteria.oS(", ");
                    criteria.oS("[").oS(columns.Get(i).GetColumnName()).oS("]");
                    criteria.oS("=@").oS(pName);
                }
            }
            int ra = 0;
            EvdeFen.Sql.IDataAccess db = this.GetAccess();
            // Each row reuses criteria and fills every parameter from the row, but only positions
            // after the SET values enter the WHERE. In the example: WHERE [id]=@3 AND [a]=@4 AND
            // [b]=@5, with ' IS NULL' in place of =@k for a null value.
            while (rs.Next())
            {
                TextBuilder whereClause = new TextBuilder().oS(criteria).oS(" WHERE ");
                for (int i = 0; i < mdata.Length; i++)
                {
                  EvdeFen.Sql.QueryParameter qp = idParams.Get(i);
                  object value = rs.GetValue(i);
                  qp.SetValue(value);
                  if (i < columns.Size())
                    continue;
                  // The first key column, at position columns.Size(), gets no leading AND; each
                  // later one does.
                  if (i > columns.Size())
                  {
                    whereClause.oS(" AND ");
                  }
                  whereClause.oS("[").oS(mdata[i].GetColumnName()).oS("]");
                  if (value == null)
                  {
                    whereClause.oS(" IS NULL");
                  }
                  else
                  {
                    whereClause.oS("=@").oS(qp.GetName());
                  }
                }


                // The text is parsed again for each row because the IS NULL choices can differ
                // between rows; each statement is logged by Submit and run with the caller's m.
                IStatementContext newStmt = this.Compile(c, EvdeFen.Sql.SqlParser.Parse(whereClause.ToString()), null);
                this.Submit(newStmt);
                EvdeFen.Sql.IResultSet val1 = db.ExecuteQuery(newStmt, idParams, m);
                // Affected rows of the per-row UPDATEs are added up; the rows of the SELECT are
                // not returned.
                ra += val1.GetRowsAffected();

            }
            EvdeFen.Sql.IResultSet r = new CountResultSet(ra);
            return r;
        }


        /// <summary>
        /// With m true the statement is always decomposed: a plan is built and, unless the query's
        /// select is a SelectSnapshot whose HasFlag is false, the evaluator's verdict is applied
        /// with Analyze(z, true) first. With m false only SELECTs are accepted; they run whole
        /// through the read access after Submit logs them.
        /// </summary>
        public EvdeFen.Sql.IResultSet ExecuteReader(IStatementContext c, EvdeFen.Sql.QueryParameterCollection d, int g, bool m)
        {
            if (m)
            {
                EvdeFen.Sql.SQLQuery r = c.GetQuery();
                QueryPlan t = new QueryPlan(r.GetQuery().GetStatement(), this.GetContext(), this.settings);
                bool u = true;
                if ((r.GetQuery().GetSelect() is SelectSnapshot))
                {
                    u = ((SelectSnapshot)r.GetQuery().GetSelect()).HasFlag();
                }
                if (u)
                {
                    EvdeFen.Sql.IQueryEvaluationResult z = this.RunQuery(r);
                    t.Analyze(z, true);
                }
                // With tracing on, the context label names this instance and the current context
                // and marks the call as direct recursion.
                return this.ExecuteDecomposed(c, d, g, t, tracing ? this.GetTracePrefix() + "Direct recursion" : null);
            }
            // Non-SELECT statements are refused here, with the statement rebuilt as SQL text in
            // the message.
            if (!(SelectChecker.IsSelect(c.GetQuery())))
            {
                throw new System.Exception("Provider doesn't support query: " + EvdeFen.Sql.SqlBuilder.CreateBuilder().Build(c.GetQuery().GetQuery().GetStatement()));
            }
            if (tracing)
            {
                TraceLine("*** Executing via IDataAccess chain top entry *** -> \n\t" + c.GetQuery().GetQuery().GetStatement().ToString());
            }
            this.Submit(c);
            return this.GetAccess().ExecuteQuery(c, d, g);
        }

        #region ICDataAccess members

        public virtual void Connect()
        {
            this.next.Connect();
        }

        public virtual void Disconnect()
        {
            this.next.Disconnect();
        }

        /// <summary>
        /// Lets callers walk the chain down to the layer this instance wraps.
        /// </summary>
        public virtual EvdeFen.Sql.IDataAccess GetNext()
        {
            return this.next;
        }

        /// <summary>
        /// Main entry, deciding in order: passthrough sends everything to next; non-SELECTs and
        /// statements the next session takes go to next, with UPDATE ... FROM rewritten first; a
        /// SELECT is evaluated and then runs whole at next on a Complete verdict, through the plan,
        /// or decomposed.
        /// </summary>
        public EvdeFen.Sql.IResultSet ExecuteQuery(EvdeFen.Sql.IDataStatement c, EvdeFen.Sql.QueryParameterCollection d, int g)
        {
            EvdeFen.Sql.SQLQuery m = c.GetQuery();
            bool r;
            // ProviderConnection2 gives the passthrough setting directly; other connections read
            // it from the 'QueryPassthrough' property through StringUtil2.cS.
            if (this.connection is ProviderConnection2)
            {
                r = ((ProviderConnection2)this.connection).IsPassthroughEnabled();
            }
            else
            {
                r = StringUtil2.cS(this.connection.GetConnectionProperty("QueryPassthrough"), false);
            }
            if (r)
            {
                return this.next.ExecuteQuery(c, d, g);
            }
            // A non-union SELECT also lands here when next is a session, because UsesNextSession
            // is then true.
            if ((!SelectChecker.IsSelect(m) || this.UsesNextSession(m.GetQuery().GetStatement())))
            {
                if (this.next == null)
                {
                    throw new System.Exception("Provider doesn't support query: " + m.GetQuery().GetOriginal());
                }
                EvdeFen.Sql.SqlStatement stmt = m.GetQuery().GetStatement();
                if (stmt is EvdeFen.Sql.SqlUpdateStatement)
                {
                    EvdeFen.Sql.SqlUpdateStatement updateStmt = (EvdeFen.Sql.SqlUpdateStatement)stmt;
                    EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> fromClause = updateStmt.GetFromClause();
                    // Only an UPDATE with a non-empty FROM list is rewritten; a plain UPDATE goes
                    // to next as it is.
                    if (fromClause != null && fromClause.Size() > 0)
                    {
                        return this.ExecuteUpdateFrom(c, updateStmt, d, g);
                    }
                }
                return this.next.ExecuteQuery(c, d, g);
            }
            string us = null;
            if (tracing)
            {
                us = this.GetTracePrefix() + m.GetQuery().GetStatement().ToString();
                Console.Out.WriteLine(us);
            }
            EvdeFen.Sql.SqlQueryStatement t = m.GetQuery().GetSelect();
            // A null select means parsing failed; the stored parse exception is rethrown when
            // present so the caller sees the real cause.
            if (t == null)
            {
                System.Exception ex = m.GetQuery().failedParseException;
                if (ex == null)
                {
                    ex = new System.Exception("Wrong query object");
                }
                throw ex;
            }
            // The guard shared with join readers is reset before each new SELECT plan; CancelQuery
            // is what trips it.
            this.GetPendingQueue().Reset();
            QueryPlan l = new QueryPlan(t, this.GetContext(), this.settings);
            // Statements already carrying operations, as Compile makes them with a non-null
            // ConditionProcessor, skip evaluation and go to ExecuteDecomposed, as does any SELECT
            // when next is null.
            if (!((c is IStatementContext) && ((IStatementContext)c).HasOperations()) && this.next != null)
            {
                EvdeFen.Sql.IQueryEvaluationResult w = this.RunQuery(m);
                EvdeFen.Sql.ResultInfo resultInfo = w.GetResultInfo();
                switch (resultInfo)
                {
                    // The next layer can run the whole query, so it does, inside a trace context;
                    // the plan is not used.
                    case EvdeFen.Sql.ResultInfo.Complete:
                        EvdeFen.Sql.IResultSet val = null;
                        System.Exception ex2 = null;
                        try
                        {
                            TraceEnter("Execmodel bypassed ->\n\t" + t);
                            val = this.next.ExecuteQuery(c, d, g);
                            return val;
                        }
                        catch (System.Exception ex3)
                        {
                            ex2 = ex3;
                            throw;
                        }
                        finally
                        {
                            TraceExit(ex2, val);
                        }
                    // Partial and other verdicts differ only in Analyze's second argument: false
                    // for Partial, true otherwise.
                    case EvdeFen.Sql.ResultInfo.Partial:
                        l.Analyze(w, false);
                        break;
                    default:
                        l.Analyze(w, true);
                        break;
                }
                if (traceOperations)
                {
                    this.TraceUnsupported(w.GetUnsupportedElements(), l.GetRank());
                }
                // The plan may run the query itself; a null result means it did not, and control
                // falls through to ExecuteDecomposed.
                EvdeFen.Sql.IResultSet result = l.Execute(c, d, g, this, this.connection);
                if (result != null)
                {
                    return result;
                }
            }
            // Reached when the plan returned null, when the statement carried operations, or when
            // next is null.
            return this.ExecuteDecomposed(c, d, g, l, tracing ? "Decompose and execute evaluated query ->\n\t" + t : null);
        }

        /// <summary>
        /// Prints the push-down rank and one line per element the evaluator could not handle:
        /// operators, columns and tables by name, the WhereKey and ReservedKey markers as partial
        /// WHERE and GROUP BY, and anything else through its string form. The rank line also needs
        /// tracing; the element lines need only traceOperations at the caller.
        /// </summary>
        private void TraceUnsupported(ItemList<object> c, EvdeFen.Sql.OperationRank d)
        {
            if (tracing)
            {
                Console.Out.WriteLine("Pushing level -> " + d);
            }
            if (c == null)
            {
                return;
            }
            using (ItemEnumerator2<object> g = c.i())
            {
                while (g.MoveNext())
                {
                    object m = g.Current;
                    string str = "not supported: ";
                    if (m is EvdeFen.Sql.SqlCriteria)
                    {
                        str += " operator " + ((EvdeFen.Sql.SqlCriteria)m).GetOperatorAsString();
                    }
                    else if (m is EvdeFen.Sql.SqlColumn)
                    {
                        str += ((EvdeFen.Sql.SqlColumn)m).GetColumnName();
                    }
                    else if (m is EvdeFen.Sql.SqlTable)
                    {
                        str += ((EvdeFen.Sql.SqlTable)m).GetName();
                    }
                    else if (m == ExtendedQueryEvaluation.WhereKey)
                    {
                        str += " WHERE (partial only)";
                    }
                    else if (m == ExtendedQueryEvaluation.ReservedKey)
                    {
                        str += " GROUP BY (partial)";
                    }
                    else
                    {
                        str += m;
                    }
                    Console.Out.WriteLine(str);
                }
            }
        }

        /// <summary>
        /// True when next is a session and c is not a union, so unions are never handed to the next
        /// session by this test in CreateJoin or ExecuteQuery.
        /// </summary>
        private bool UsesNextSession(EvdeFen.Sql.SqlStatement c)
        {
            return (this.nextIsSession && !(c is EvdeFen.Sql.SqlSelectUnionStatement));
        }

        /// <summary>
        /// Registers these eleven functions on the connection; with a null connection nothing is
        /// registered and construction continues.
        /// </summary>
        private void RegisterFunctions()
        {
            if (this.connection == null)
            {
                return;
            }
            this.connection.RegisterFunction(new NumericAggregateFunction());
            this.connection.RegisterFunction(new StdevFunction());
            this.connection.RegisterFunction(new StdevpFunction());
            this.connection.RegisterFunction(new VarFunction());
            this.connection.RegisterFunction(new VarpFunction());
            this.connection.RegisterFunction(new MedianFunction());
            this.connection.RegisterFunction(new SumFunction2());
            this.connection.RegisterFunction(new MaxFunction2());
            this.connection.RegisterFunction(new MinFunction2());
            this.connection.RegisterFunction(new CountFunction());
            this.connection.RegisterFunction(new CountBigFunction());
        }

        /// <summary>
        /// Prefers a statement from next; only when next is null or returns null does this layer
        /// create a CachingStatement bound to the context.
        /// </summary>
        public EvdeFen.Sql.IDataStatement CreateStatement(EvdeFen.Sql.SQLQuery c)
        {
            EvdeFen.Sql.IDataStatement result = this.next == null ? null : this.next.CreateStatement(c);
            if (result != null)
            {
                return result;
            }
            return new CachingStatement(this.GetContext(), c);
        }

        /// <summary>
        /// Always null: this layer offers no prepared form of a statement.
        /// </summary>
        public EvdeFen.Sql.PreparedResult PrepareQuery(EvdeFen.Sql.IDataStatement stmt)
        {
            return null;
        }

        public EvdeFen.Sql.CatalogInfo[] GetCatalogs()
        {
            return GetCatalogsInternal();
        }

        public EvdeFen.Sql.SchemaInfo[] GetSchemas(string schemaPattern)
        {
            return this.GetSchemasInternal(schemaPattern);
        }

        public void TestConnection()
        {
            this.TestConnectionInternal();
        }

        public bool GetAutoCommit()
        {
            return this.onGetAutoCommit();
        }

        public void SetAutoCommit(bool b)
        {
            this.onSetAutoCommit(b);
        }

        public void BeginTransaction()
        {
            this.onBeginTransaction();
        }

        public void CommitTransaction()
        {
            this.onCommitTransaction();
        }

        public void RollbackTransaction()
        {
            this.onRollbackTransaction();
        }

        public int GetIsolationLevel()
        {
            return this.onGetIsolationLevel();
        }

        public void SetIsolationLevel(int value)
        {
            this.onSetIsolationLevel(value);
        }
        /// <summary>
        /// Does nothing; per-query state is reset inside ExecuteQuery instead.
        /// </summary>
        public void Reset()
        {
        }

        public EvdeFen.Sql.TableInfo[] GetTables(string catalog, string schema, string pattern, string[] types)
        {
            return this.onGetTables(catalog, schema, pattern, types);
        }

        /// <summary>
        /// Names that DummyResultSet recognizes get the dummy result set's columns without a call
        /// to the next layer.
        /// </summary>
        public EvdeFen.Sql.ColumnInfo[] GetColumns(string catalog, string schema, string tableName)
        {
            if (DummyResultSet.IsDummyName(tableName))
            {
                return (DummyResultSet.CreateDummy().GetMetadata());
            }
            return this.onGetColumns(catalog, schema, tableName);
        }

        public EvdeFen.Sql.PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table)
        {
            return this.onGetPrimaryKeys(catalog, schema, table);
        }

        public EvdeFen.Sql.ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int startFrom)
        {
            return this.onGetForeignKeys(catalog, schema, table, startFrom);
        }

        public EvdeFen.Sql.IndexInfo[] GetIndexes(string catalog, string schema, string table)
        {
            return this.onGetIndexes(catalog, schema, table);
        }

        public EvdeFen.Sql.SpInfo[] GetProcedures(string p1, string p2, string p3)
        {
            return this.onGetProcedures(p1, p2, p3);
        }

        public EvdeFen.Sql.SpParameterInfo[] GetProcedureParameters(string p1, string p2, string p3)
        {
            return this.onGetProcedureParameters(p1, p2, p3);
        }

        /// <summary>
        /// Forwards the cancel to next only when settings.GetFlagU() is true; otherwise trips the
        /// guard shared with this instance's readers.
        /// </summary>
        public void CancelQuery(EvdeFen.Sql.IDataStatement stmt)
        {
            if (this.next != null && this.settings.GetFlagU())
            {
                this.next.CancelQuery(stmt);
            }
            else
            {
                this.GetPendingQueue().Trip();
            }
        }

        protected ReentryGuard GetPendingQueue()
        {
            return this.guard;
        }

        /// <summary>
        /// These hooks forward to next by default; the assertion messages ask a subclass that has
        /// no next layer to override them.
        /// </summary>
        protected virtual bool onGetAutoCommit()
        {
            Assertions.Check(next != null, "You should override the method: onGetAutoCommit");
            return next.GetAutoCommit();
        }

        protected virtual void onSetAutoCommit(bool c)
        {
            Assertions.Check(next != null, "You should override the method: onSetAutoCommit");
            next.SetAutoCommit(c);
        }

        protected virtual void onBeginTransaction()
        {
            Assertions.Check(next != null, "You should override the method: onBeginTransaction");
            next.BeginTransaction();
        }

        protected virtual void onCommitTransaction()
        {
            Assertions.Check(next != null, "You should override the method: onCommitTransaction");
            next.CommitTransaction();
        }

        protected virtual void onRollbackTransaction()
        {
            Assertions.Check(next != null, "You should override the method: onRollbackTransaction");
            next.RollbackTransaction();
        }

        protected virtual int onGetIsolationLevel()
        {
            Assertions.Check(next != null, "You should override the method: onGetIsolationLevel");
            return next.GetIsolationLevel();
        }

        protected virtual void onSetIsolationLevel(int c)
        {
            Assertions.Check(next != null, "You should override the method: onSetIsolationLevel");
            next.SetIsolationLevel(c);
        }

        protected virtual EvdeFen.Sql.TableInfo[] onGetTables(string c, string d, string g, string[] m)
        {
            Assertions.Check(next != null, "You should override the method: onGetTables");
            return next.GetTables(c, d, g, m);
        }

        protected virtual EvdeFen.Sql.ColumnInfo[] onGetColumns(string c, string d, string g)
        {
            Assertions.Check(next != null, "You should override the method: onGetColumns");
            return next.GetColumns(c, d, g);
        }
        protected virtual EvdeFen.Sql.PrimaryKeyInfo[] onGetPrimaryKeys(string c, string d, string g)
        {
            Assertions.Check(next != null, "You should override the method: getPrimaryKeys");
            return next.GetPrimaryKeys(c, d, g);
        }

        protected EvdeFen.Sql.ForeignKeyInfo[] onGetForeignKeys(string c, string d, string g, int m)
        {
            Assertions.Check(next != null, "You should override the method: getForeignKeys");
            return next.GetForeignKeys(c, d, g, m);
        }

        protected EvdeFen.Sql.IndexInfo[] onGetIndexes(string c, string d, string g)
        {
            Assertions.Check(next != null, "You should override the method: onGetIndexes");
            return next.GetIndexes(c, d, g);
        }

        protected virtual EvdeFen.Sql.SpInfo[] onGetProcedures(string c, string d, string g)
        {
            Assertions.Check(next != null, "You should override the method: onGetProcedures");
            return next.GetProcedures(c, d, g);
        }

        protected virtual EvdeFen.Sql.SpParameterInfo[] onGetProcedureParameters(string c, string d, string g)
        {
            Assertions.Check(next != null, "You should override the method: onGetProcedureParameters");
            return next.GetProcedureParameters(c, d, g);
        }
        #endregion ICDataAccess members

        /// <summary>
        /// Overridable defaults for catalog, schema and connection-test calls; they go straight to
        /// next.
        /// </summary>
        public virtual EvdeFen.Sql.CatalogInfo[] GetCatalogsInternal()
        {
            return this.next.GetCatalogs();
        }

        public virtual EvdeFen.Sql.SchemaInfo[] GetSchemasInternal(string c)
        {
            return this.next.GetSchemas(c);
        }

        public virtual void TestConnectionInternal()
        {
            this.next.TestConnection();
        }

        /// <summary>
        /// IsSelect is true only when the parsed statement type compares equal to
        /// StatementType.SELECT.
        /// </summary>
        private sealed class SelectChecker
        {
            public static bool IsSelect(EvdeFen.Sql.SQLQuery c)
            {
                return c.GetQuery().GetStatementType().CompareTo(EvdeFen.Sql.StatementType.SELECT) == 0;
            }
        }
    }

    /// <summary>
    /// Result of a rewritten UPDATE ... FROM: carries only the summed affected-row count, leaving
    /// all other behavior to ResultSetBase.
    /// </summary>
    internal sealed class CountResultSet : EvdeFen.Sql.ResultSetBase
    {
        private int rowsAffected;
        public CountResultSet(int a)
        {
            this.rowsAffected = a;
        }

        public override int GetRowsAffected()
        {
            return this.rowsAffected;
        }
    }

    /// <summary>
    /// Pairs an original statement with a replacement query and optional operations. Connection,
    /// id, timeout and passthrough come from the original; query, table, operations and the
    /// threading flag live here. Parameters are not stored: GetQueryParameters returns null and the
    /// setter drops its argument, so callers pass parameters separately, as ExecuteUpdateFrom does.
    /// </summary>
    internal sealed class WrappedStatement : IStatementContext, EvdeFen.Sql.IDataStatement, EvdeFen.Sql.ISubStatementSupport
    {
        private EvdeFen.Sql.IDataStatement statement;

        private EvdeFen.Sql.SQLQuery query;
        private EvdeFen.Sql.SqlTable table;
        private ConditionProcessor operations;
        private bool disableThreading;

        public WrappedStatement(EvdeFen.Sql.IDataStatement b, EvdeFen.Sql.SQLQuery c, ConditionProcessor d)
        {
            this.statement = b;
            this.query = c;
            this.operations = d;
        }

        public EvdeFen.Sql.IDataConnection GetConnection()
        {
            return this.statement.GetConnection();
        }

        public string GetUserStatementId()
        {
            return this.statement.GetUserStatementId();
        }

        public EvdeFen.Sql.SQLQuery GetQuery()
        {
            return this.query;
        }
        public void SetQuery(EvdeFen.Sql.SQLQuery b)
        {
            this.query = b;
        }

        public EvdeFen.Sql.QueryParameterCollection GetQueryParameters()
        {
            return null;
        }

        public void SetQueryParameters(EvdeFen.Sql.QueryParameterCollection b)
        {
        }

        /// <summary>
        /// Closing the wrapper leaves the original statement untouched.
        /// </summary>
        public void Close()
        {
        }

        public void SetDisableThreading(bool b)
        {
            this.disableThreading = b;
        }

        public bool GetDisableThreading()
        {
            return this.disableThreading;
        }

        public int GetTimeout()
        {
            return statement.GetTimeout();
        }

        public void SetTimeout(int b)
        {
            statement.SetTimeout(b);
        }

        public bool GetQueryPassThrough()
        {
            return statement.GetQueryPassThrough();
        }

        public void SetQueryPassThrough(bool b)
        {
            statement.SetQueryPassThrough(b);
        }

        public EvdeFen.Sql.IDataStatement GetOriginalStatement()
        {
            return this.statement;
        }

        public void SetOperations(ConditionProcessor b)
        {
            this.operations = b;
        }

        public ConditionProcessor GetOperations()
        {
            return this.operations;
        }

        /// <summary>
        /// ExecuteQuery uses this to skip query evaluation and decompose directly.
        /// </summary>
        public bool HasOperations()
        {
            return this.operations != null;
        }

        public void SetTable(EvdeFen.Sql.SqlTable b)
        {
            this.table = b;
        }

        public EvdeFen.Sql.SqlTable GetTable()
        {
            return this.table;
        }
    }
    /// <summary>
    /// Execution options handed to query plans. The constructor starts the join types as INNER and
    /// RIGHT; the page size starts at 150000, flagT at true and maxRetries at 10.
    /// </summary>
    internal abstract class ExecSettings
    {

        public static ExecSettings Default = new DefaultExecSettings();

        private bool useCache;
        private bool enabled;

        private int depth;

        private string label;
        private bool flagW;
        private bool flagP;
        private bool flagU;
        private int pageSize = 150000;

        private ItemList<EvdeFen.Sql.JoinType> joinTypes = new ItemList<EvdeFen.Sql.JoinType>();
        private bool flagT = true;
        private int maxRetries = 10;

        public ExecSettings()
        {
            this.joinTypes.Add(EvdeFen.Sql.JoinType.INNER);
            this.joinTypes.Add(EvdeFen.Sql.JoinType.RIGHT);
        }

        /// <summary>
        /// The base returns null; DefaultExecSettings returns a fresh default instance rather than
        /// a copy of current values.
        /// </summary>
        public virtual ExecSettings CreateCopy()
        {
            return null;
        }

        protected virtual void SetUseCache(bool c)
        {
            this.useCache = c;
        }

        protected virtual void Configure(bool c, int d, ItemList<EvdeFen.Sql.JoinType> g)
        {
            ConfigureWithLabel(c, d, g, null);
        }

        /// <summary>
        /// Zero or negative d becomes 0, a null join list keeps the current one, and the label is
        /// always replaced, so Configure clears it.
        /// </summary>
        protected virtual void ConfigureWithLabel(bool c, int d, ItemList<EvdeFen.Sql.JoinType> g, string l)
        {
            this.enabled = c;
            this.depth = d > 0 ? d : 0;
            if (g != null)
            {
                this.joinTypes = g;
            }
            this.label = l;
        }


        protected virtual void SetFlagT(bool c)
        {
            this.flagT = c;
        }

        public bool GetUseCache()
        {
            return this.useCache;
        }

        public bool IsEnabled()
        {
            return this.enabled;
        }

        public int GetDepth()
        {
            return this.depth;
        }

        public string GetLabel()
        {
            return this.label;
        }

        public ItemList<EvdeFen.Sql.JoinType> GetJoinTypes()
        {
            return this.joinTypes;
        }

        /// <summary>
        /// Only values from 1 to 149999 are taken; anything else, including the negative and
        /// oversized results of InitPageSize, leaves the current value.
        /// </summary>
        public void SetPageSize(int c)
        {
            if (c > 0 && c < 150000)
            {
                this.pageSize = c;
            }
        }

        public int GetPageSize()
        {
            return this.pageSize;
        }

        public bool GetFlagT()
        {
            return this.flagT;
        }
        public bool GetFlagW()
        {
            return this.flagW;
        }

        public int GetMaxRetries()
        {
            return this.maxRetries;
        }

        public bool GetFlagP()
        {
            return this.flagP;
        }

        public bool GetFlagU()
        {
            return this.flagU;
        }
    }

    /// <summary>
    /// Concrete settings used as ExecSettings.Default; CreateCopy ignores this instance's state, so
    /// a page size set by InitPageSize is not carried over.
    /// </summary>
    internal sealed class DefaultExecSettings : ExecSettings
    {
        public override ExecSettings CreateCopy()
        {
            return new DefaultExecSettings();
        }
    }

    /// <summary>
    /// Subquery node that yields TRUE or FALSE depending on whether the subquery returns a row,
    /// with correlated outer columns held as ColumnWrapper objects in a ConditionProcessor; without
    /// wrappers, a dummy formula column serves as its only link.
    /// </summary>
    internal class SubQueryNode2 : SubQueryNode
    {
        private ItemList<ChildNode> dummyLinks;
        private ConditionProcessor conditions;

        /// <summary>
        /// Each wrapper is moved under this node: its previous parent first gets a Link call, then
        /// the wrapper's parent becomes this. The base receives true for its flag when b is null or
        /// b.CM() is 0.
        /// </summary>
        public SubQueryNode2(ItemList<ColumnWrapper> b, EvdeFen.Sql.SqlSubQueryExpression d, string f, ICondition j, bool k, IDataSession r, IQuerySettings v) : base(d, f, j, k, b == null || b.CM() == 0, r, v)
        {
            this.conditions = new ConditionProcessor(b);
            using (ItemEnumerator2<ColumnWrapper> a = b.i())
            {
                while (a.MoveNext())
                {
                    ColumnWrapper g = a.Current;
                    ICondition val = g.GetParent();
                    if (val != null)
                    {
                        val.Link(g, this);
                    }
                    g.SetParent(this);
                }
            }
            // The dummy node takes this as its condition and a table named 'dummy', giving
            // GetLinks something to return when there are no wrappers.
            if (b.CM() == 0)
            {
                this.dummyLinks = new ItemList<ChildNode>();
                this.dummyLinks.Add(new FormulaColumnNode(new EvdeFen.Sql.SqlFormulaColumn("dummy", new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression>()), (ICondition)this, new EvdeFen.Sql.SqlTable("dummy")));
            }
        }

        /// <summary>
        /// Returns a new list holding the same wrappers, so CreateNode can hand them to a fresh
        /// node without sharing the list object.
        /// </summary>
        protected ItemList<ColumnWrapper> GetQueryNodes()
        {
            ItemList<ColumnWrapper> b = new ItemList<ColumnWrapper>();
            using (ItemEnumerator2<ColumnWrapper> a = this.conditions.GetWrappers().i())
            {
                while (a.MoveNext())
                {
                    ColumnWrapper f = a.Current;
                    b.Add(f);
                }
            }
            return b;
        }

        /// <summary>
        /// Only ColumnNode targets are linked. Every wrapper receives the link; then, if b is one
        /// of the dummy links, its index and d are passed to dummyLinks.b and the search stops.
        /// </summary>
        public override void Link(ChildNode b, ChildNode d)
        {
            if (!(d is ColumnNode))
            {
                return;
            }
            ItemList<ColumnWrapper> f = this.conditions.GetWrappers();
            for (int j = 0; j < f.CM(); j++)
            {
                f.hx(j).Link(b, d);
            }
            if (this.dummyLinks != null)
            {
                for (int k = 0; k < this.dummyLinks.CM(); k++)
                {
                    if (b == this.dummyLinks.hx(k))
                    {
                        this.dummyLinks.b(k, d);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Wrappers are returned as a fresh list when present; otherwise the dummy list is
        /// returned.
        /// </summary>
        public override ItemList<ChildNode> GetLinks()
        {
            if (this.conditions.GetWrappers().CM() > 0)
            {
                ItemList<ChildNode> a = new ItemList<ChildNode>();
                using (ItemEnumerator2<ColumnWrapper> b = this.conditions.GetWrappers().i())
                {
                    while (b.MoveNext())
                    {
                        ColumnWrapper o = b.Current;
                        a.Add(o);
                    }
                }
                return a;
            }
            return this.dummyLinks;
        }

        /// <summary>
        /// Copies keep the wrappers through GetQueryNodes; ScalarSubQueryNode overrides this so
        /// copies keep its own type.
        /// </summary>
        protected override QueryNode CreateNode(EvdeFen.Sql.SqlSubQueryExpression b, string d, ICondition f, bool j, IDataSession k, IQuerySettings r)
        {
            return new SubQueryNode2(GetQueryNodes(), b, d, f, j, k, r);
        }

        public override bool IsAggregate()
        {
            return true;
        }

        /// <summary>
        /// After the base binding, every wrapped condition is applied to the same context.
        /// </summary>
        public override void BindTo(IQueryContext b)
        {
            base.BindTo(b);
            this.conditions.ApplyAll(b);
        }

        /// <summary>
        /// Row b goes to every wrapped condition before the base evaluates, so correlated
        /// references read the current outer row.
        /// </summary>
        public override IComparableValue ResolveValue(IRow b)
        {
            this.conditions.SetContextAll(b);
            return base.ResolveValue(b);
        }

        /// <summary>
        /// The base binding runs for its effects; the returned processor is this node's own, not
        /// the base's result.
        /// </summary>
        protected override ConditionProcessor BindParameters(EvdeFen.Sql.SqlQueryStatement b, EvdeFen.Sql.QueryParameterCollection d)
        {
            base.BindParameters(b, d);
            return this.conditions;
        }

        /// <summary>
        /// Any non-null result set counts; ReadValue then decides on the actual rows.
        /// </summary>
        protected override bool HasRows(EvdeFen.Sql.IResultSet b)
        {
            return b != null;
        }

        /// <summary>
        /// True when the subquery yields at least one row; Next is called only once.
        /// </summary>
        protected override IComparableValue ReadValue(EvdeFen.Sql.IResultSet b)
        {
            if (!b.Next())
            {
                return BooleanConstant.False;
            }
            return BooleanConstant.True;
        }
    }

    /// <summary>
    /// Subquery used as a value: the first column of the first row, or SQL NULL when there is no
    /// row.
    /// </summary>
    internal sealed class ScalarSubQueryNode : SubQueryNode2
    {
        private bool isAggregate;

        public ScalarSubQueryNode(bool b, ItemList<ColumnWrapper> d, EvdeFen.Sql.SqlSubQueryExpression f, string k, ICondition r, bool v, IDataSession w, IQuerySettings z) : base(d, f, k, r, v, w, z)
        {
            this.isAggregate = b;
        }

        protected override QueryNode CreateNode(EvdeFen.Sql.SqlSubQueryExpression b, string d, ICondition f, bool k, IDataSession r, IQuerySettings v)
        {
            return new ScalarSubQueryNode(this.isAggregate, GetQueryNodes(), b, d, f, k, r, v);
        }

        protected override IComparableValue ReadValue(EvdeFen.Sql.IResultSet b)
        {
            if (!b.Next())
            {
                return LiteralValue.NullValue;
            }
            // The type comes from the first column's metadata and the builder's
            // IsMirorelTimeEnabled setting is passed through; later rows and columns are ignored.
            DataValue2 u = new DataValue2(b.GetValue(0), b.GetMetadata()[0].GetDataType(), GetBuilder().IsMirorelTimeEnabled());
            return u;
        }

        /// <summary>
        /// Reports the flag given at construction instead of the base's constant true.
        /// </summary>
        public override bool IsAggregate()
        {
            return this.isAggregate;
        }
    }

    /// <summary>
    /// Column node for a literal value, placed under the shared constant table named by
    /// QueryNode.ConstantPrefix.
    /// </summary>
    internal class ValueColumnNode : ColumnNode2
    {
        /// <summary>
        /// Passes e for both name arguments of the protected constructor.
        /// </summary>
        internal ValueColumnNode(EvdeFen.Sql.SqlValueExpression b, ICondition d, string e) : this((EvdeFen.Sql.SqlExpression)b, d, e, e)
        {
        }

        protected ValueColumnNode(EvdeFen.Sql.SqlExpression b, ICondition d, string e, string f)
        : base(b, b, e, constantTable, f, QueryNode.ConstantPrefix, d)
        {
        }

        protected ValueColumnNode(ValueColumnNode b) : base((ColumnNode)b)
        {
        }

        protected override QueryNode CreateCopy()
        {
            return new ValueColumnNode(this);
        }

        /// <summary>
        /// One table object shared by all instances; static initialization completes before any
        /// constructor uses it.
        /// </summary>
        private static EvdeFen.Sql.SqlTable constantTable = new EvdeFen.Sql.SqlTable(QueryNode.ConstantPrefix);
    }
}
