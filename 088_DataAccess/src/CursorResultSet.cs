using EvdeFen.Sql;
using System;

namespace DataAccess
{
    ///
    /// Processes a query execution.
    /// 
    internal class CursorResultSet : IResultSet, IStreamSource
    {
        ///
        /// Constructor.
        ///
        /// The query plan processor.
        internal CursorResultSet(EvaluationContext evaluationContext) { this.evaluationContext = evaluationContext; }

        /// <summary>
        /// The builder reads the context field, so Initialize must assign the context before
        /// calling this.
        /// </summary>
        private SingleTableBuilder CreateTableBuilder() { return new SingleTableBuilder(context); }

        private JoinTreeBuilder CreateJoinBuilder(IQueryResultSink sink, bool union)
        {
            // A union query gets the paging builder; every other query uses the plain join tree
            // builder.
            return union ? (JoinTreeBuilder)new UnionPagingBuilder(context, evaluationContext, sink) : new JoinTreeBuilder(context, evaluationContext, sink);
        }

        private SelectBinder CreateSelectBinder(IQueryContext queryContext, SqlStatement statement) { return new SelectBinder(queryContext, evaluationContext, statement, (StatementNode<IQueryContext>)null); }

        private UnionSelectBuilder CreateUnionBuilder(IQueryContext queryContext, SqlStatement statement) { return new UnionSelectBuilder(queryContext, evaluationContext, statement, (StatementNode<IQueryContext>)null); }

        /// <summary>
        /// With no session this returns null; otherwise rowIndex must be a valid row of the current
        /// page.
        /// </summary>
        private Object GetCurrentValue(int column) { return (session == null) ? (Object)null : session.GetCursor().GetRows()[rowIndex].GetRowAt(column).GetValue(); }

        private void Prepare() { }

        /// <summary>
        /// The session is marked sorted before it is dropped, and after that every call that needs
        /// the session fails.
        /// </summary>
        private void Release() { if (session != null) session.SetSorted(true); session = (IJoinSession)null; }

        ///
        /// Execute the query.
        /// 
        /// 
        /// error if any
        internal void Execute(FormulaQuery query, int queryFlags, StatementOperationAnalyzer analyzer)
        {
            try
            {
                IQueryContext queryContext = new QueryExecutionState(query, queryFlags, analyzer);
                session = Initialize(queryContext);
                Reset();
            }
            catch (Exception)
            {
                throw;
            }
        }

        ///
        /// Processes the query.
        ///
        /// the evaluation query
        /// the result set
        protected IJoinSession Initialize(IQueryContext queryContext)
        {
            // The context must be stored first because CreateTableBuilder and CreateJoinBuilder
            // read the field.
            context = queryContext;
            Prepare();
            SingleTableBuilder tableBuilder = CreateTableBuilder();
            StatementNode<IQueryContext> node = CreateBinder(queryContext);
            // The table pass must run before the join pass, because the join builder takes the
            // table builder's result as its sink.
            node.Apply<IQueryResultSink>(tableBuilder);
            SqlQueryStatement select = queryContext.GetRootNode().GetQuery().GetQuery().GetSelect();
            if (select is TrackedSelectStatement)
            {
                // Tracked selects add their extra columns to the sink before the join tree is
                // built over it.
                tableBuilder.GetResult().AddColumns(((TrackedSelectStatement)select).GetColumns());
            }
            JoinTreeBuilder joinBuilder = CreateJoinBuilder(tableBuilder.GetResult(), select is SqlSelectUnionStatement);
            node.Apply<IJoinSession>(joinBuilder);
            return joinBuilder.GetResult();
        }

        private StatementNode<IQueryContext> CreateBinder(IQueryContext queryContext)
        {
            SqlQueryStatement select = queryContext.GetRootNode().GetQuery().GetQuery().GetSelect();
            if (!(select is SqlSelectUnionStatement))
            {
                return CreateSelectBinder(queryContext, select);
            }
            return CreateUnionBuilder(queryContext, select);
        }

        private bool Reset()
        {
            if (session == null) return false;
            // rowIndex becomes -1, so the first Next lands on row 0. firstPage is set again so the
            // next page fetch is flagged as the first.
            rowIndex = BeforeFirst;
            firstPage = true;
            return true;
        }

        private int GetRowCount()
        {
            IRowSource rows = (session == null) ? (IRowSource)null : session.GetCursor();
            return (rows == null) ? 0 : rows.GetRows().GetCount();
        }

        private bool FetchNextPage()
        {
            {
                // The index is set to 0 here and not to -1, because Next has already advanced past
                // the old page. The new page is read from its first row.
                rowIndex = BeforeFirst + 1;
                bool first = firstPage;
                firstPage = false;
                // The first fetch passes true to SetFiltered and every later fetch passes false.
                return session.SetFiltered(first);
            }
        }

        ///
        /// Moves to the next page. 
        /// 
        /// if it moves to the next page
        public bool Next()
        {
            ILogger logger = context.GetConnectionHost().GetLogger();
            if (logger != null)
            {
                int count = GetRowCount();
                // The position is logged 1-based: when rowIndex is 4 it prints "5 of n".
                QueryExecutionState.LogError("ExecRS.Cursor: " + (rowIndex + 1) + " of " + count, logger);
            }
            if (session == null)
            {
                return false;
            }
            else
            {
                int count = session.GetCursor().GetRows().GetCount();
                rowIndex++;
                // Past the last row of the page, the next page is requested. Its result decides
                // whether the cursor still points at a row.
                return rowIndex < count || FetchNextPage();
            }
        }

        ///
        /// Moves to the previous page. 
        /// 
        /// if it moves to the previous page
        public bool Previous()
        {
            // The cursor is forward only, so moving back is never possible.
            return false;
        }

        ///
        /// Returns the column metadata. 
        /// 
        /// the column metadata
        public ColumnInfo[] GetMetadata()
        {
            return session.GetColumns2();
        }

        ///
        /// Closes a result set. 
        /// 
        public void Close()
        {
            Release();
        }

        ///
        /// Returns the number of the affected records.
        /// 
        /// the number of the affected records or -1
        public int GetRowsAffected()
        {
            // Always -1, because this is a read cursor and not an update count.
            return -1;
        }

        ///
        ///  Returns true after the cursor has been moved to an absolute row
        ///  number.
        /// 
        /// the row number to move at
        /// true if the cursor has been moved to a row
        public bool Absolute(int row)
        {
            // Only a move to BeforeFirst (-1) is supported, and only while a session exists; any
            // other row returns false.
            return row == BeforeFirst && Reset();
        }

        ///
        /// Returns the number of columns in the result set.
        /// 
        /// the number of columns
        public int GetColumnCount()
        {
            return session.GetColumnCount2();
        }

        ///
        /// Returns the column value at the cursor position.
        /// 
        /// the column offset
        /// the column value
        public Object GetValue(int column)
        {
            return GetValue(column, GetMetadata()[column].GetDataType());
        }

        ///
        /// Returns the column value at the cursor position.
        /// 
        /// the column offset
        /// the result column type
        /// the column value
        public Object GetValue(int column, int dataType)
        {
            Object value = GetCurrentValue(column);
            if (value == null)
            {
                return value;
            }
            else if (dataType == -99)
            {
                // The value -99 means "no conversion" and returns the raw value.
                return value;
            }
            else
            {
                ColumnInfo[] columns = GetMetadata();
                int columnType = columns[column].GetDataType();
                // A value is converted only when the requested type differs from the column type,
                // using that column's scale.
                return dataType != columnType ? context.GetValueConverter(true).GetValueAsObject(value, dataType, columns[column].GetScale(), null) : value;
            }
        }

        ///
        /// Adds a next page watcher. 
        /// 
        /// the next page watcher
        public void AddNextPageWatcher(INextPageWatcher watcher)
        {
            session.SetPageWatcher(watcher);
        }

        ///
        /// Returns the stream of the session. 
        /// 
        /// the stream of the session
        public ILengthResolver OpenStream()
        {
            return session.OpenStream();
        }

        private IJoinSession session;

        private IQueryContext context;

        private EvaluationContext evaluationContext;

        ///
        /// Returns the row index before the first row.
        /// 
        public static int BeforeFirst = -1;

        private int rowIndex;

        private bool firstPage = true;
    }
}
