/*
 * Exposes a paged row source as a forward-only result set. Open wraps the request in a
 * ReaderRequest, BuildPage assembles the row source, and Rewind places the cursor before the first
 * row. BuildPage uses a statement node (a column resolver, or a union cursor for UNION selects)
 * together with a join or union builder. Next walks rows of the current page by index; past the
 * page's end it asks the row source for the next page, passing true only on the first fetch after
 * a rewind. Values come from the current row and are converted when the requested type differs
 * from the column type.
 */
using System;
using System.Data;
using EvdeFen.Sql;
using EvdeFen.Data;
namespace ODataProvider
{
internal class PagedResultSet2 : IResultSet, IRowSourceProvider, IRowCounted {
    

    /// <summary>
    /// Row source for the current request; null before Open and after Close, which makes Next
    /// return false.
    /// </summary>
    private IRowSource results;
    
    private IQueryContext sc=null;
    ExecutionScope query;
    /// <summary>
    /// Index of the current row within the current page; -1 means before the first row.
    /// </summary>
    private int current = -1;
    /// <summary>
    /// Set by Rewind and cleared by the first page fetch, so SetFlag receives true once per rewind.
    /// </summary>
    private bool first_page = true;
    internal PagedResultSet2(ExecutionScope query) {
        this.query=query;
    }
    

    private RowSourceBuilder CreateRowSourceBuilder() {
        return new RowSourceBuilder(this.sc);
    }

    private JoinQueryBuilder CreateJoinBuilder(JoinContext2 joinContext, bool isUnion) {
        if(!isUnion) {
            return new JoinQueryBuilder(this.sc, query, joinContext);
        } else {
            return new UnionResultCursor(this.sc, query, joinContext);
        }
    }   
    
    
    
    
    private ColumnResolver CreateColumnResolver(IQueryContext a, SqlStatement s) {
        return new ColumnResolver(a, query, s, null);
    }
    private UnionQueryCursor CreateUnionCursor(IQueryContext a, SqlStatement u) {
        return new UnionQueryCursor(a, query, u, null);
    }

    internal void Open(ExecutionRequest a, int b, PushdownAnalyzer s) {
        
        IQueryContext opc;
        
        try {
            ReaderRequest s1 = new ReaderRequest(a, b, s);
            opc = s1;
        
            results = BuildPage(opc);
            Rewind();
        } catch(Exception) {
            throw;
        }
    }
    
    
    protected IRowSource BuildPage(IQueryContext a) {
        // sc must be set first, because the builders created below all read it.
        sc = a;
        this.ResetState();

        RowSourceBuilder tf = CreateRowSourceBuilder();
        StatementNode<IQueryContext> list = CreateStatementNode(a);
        list.rk<JoinContext2>(tf);

        SqlQueryStatement sqs = a.GetSelectList().GetQuery().GetQuery().GetSelect();
        // Only plain column selects hand their column list to the join context; union selects go
        // straight to the builder.
        if(sqs is ColumnSelectStatement) {
            tf.GetResult().OD(((ColumnSelectStatement)sqs).GetColumns());
        }
        JoinQueryBuilder s = CreateJoinBuilder(tf.GetResult(), sqs is SqlSelectUnionStatement);
        // The same statement node drives both builders: first the row source builder that fills
        // the join context, then the join or union builder that yields the rows.
        list.rk<IRowSource>(s);

        return s.GetResult();
    }
    
    private StatementNode<IQueryContext> CreateStatementNode(IQueryContext a) {
        SqlQueryStatement useStmt = a.GetSelectList().GetQuery().GetQuery().GetSelect();
        if(!(useStmt is SqlSelectUnionStatement)) {
            return CreateColumnResolver(a, useStmt);
        }
        return  CreateUnionCursor(a, useStmt);
    }
    
    public static int BeforeStart = -1;
    

    // Returns false if not resultset exists.
    private bool Rewind() {
        if(results==null)
            return false;
        current = BeforeStart;
        first_page = true;
        return true;
    }
    
    public int GetRowCount() {
        IRowSetProvider ps = results==null ? null : results.GetRowSetProvider();
        if(ps!=null)
            return ps.GetRowSet().Ux();
        return 0;
    }



    private bool FetchNextPage() {
        // Points at index 0, the first row of the freshly fetched page, because Next has already
        // advanced past the old one.
        current = BeforeStart+1;
        bool first = first_page;
        first_page = false;
        return results.SetFlag(first);
    }
                        


    // @implements ResultSet
    public bool Next() {
        ILogger logger = sc.GetFromClause().GetLogger();
        int ps;
        if(logger != null)
        { int total=GetRowCount(); ReaderRequest.P("ExecRS.Cursor: "+(current+1)+" of "+total, logger); }

        if( results==null )
            return false;
        ps = results.GetRowSetProvider().GetRowSet().Ux();
        // Example: on a page of three rows, successive calls move current from -1 to 0, 1 and 2
        // and return true; the fourth call gives 3, which is not below 3, so the next page is
        // fetched.
        current++;
        if(current<ps) {
            return true;
        }

        return FetchNextPage();
    }
    public bool Previous() {return false;}


    // @implements ResultSet
    public ColumnInfo[] GetMetadata() {
        return results.GetColumns2();
    }

    // @implements ResultSet
    public void Close() {
        this.Release();
    }

    // @implements ResultSet
    public int GetRowsAffected() { return -1; }

    // @implements ResultSet
    public bool Absolute(int index) {
        // Only repositioning to before the first row is supported; any other index returns false
        // without moving.
        if(index!=BeforeStart)
            return false;
        return Rewind();
    }

    // @implements ResultSet
    public int GetColumnCount() {
        return results.GetColumnCount2();
    }

    // @implements ResultSet
    public object GetValue(int index) {
        return GetValue(index, GetMetadata()[index].GetDataType());
    }
    
    // @implements ResultSet
    public object GetValue(int index, int dataType) {
        object value = GetCurrentValue(index);
        if(value == null)
            return value;
        
        // -99 asks for the stored value as is, with no conversion.
        if(dataType == -99)
            return value;
        
        ColumnInfo[] columns = GetMetadata();
        int k = columns[index].GetDataType();
        if(dataType!=k) {
            // Converted using the column's scale when the caller asks for a type other than the
            // column's own.
            return sc.GetValueConverter(true).GetValueAsObject(value, dataType, columns[index].GetScale(), null);
        }
        
        return value;
    }

    // @implements IResultSet
    public void AddNextPageWatcher(INextPageWatcher inextpagewatcher) {
        results.SetPageWatcher(inextpagewatcher);
    }

    public IOffsetProvider GetRowSource() { return results.GetRowSource(); }

    private object GetCurrentValue(int i) {
        if(results != null) {
            return results.GetRowSetProvider().GetRowSet()[current].GetRowAt(i).GetValue();
        }
        return null;
    }

    private void ResetState() {}

    private void Release() {
        if(results != null) {
            // Marks the row source read-only before dropping the reference to it.
            results.SetReadOnly(true);
        }
        results = null;
    }

}
}
