/*
 * Runs a one-column subquery, collects its non-null values into a SortedValueSet, and renders them
 * either as an IN list string or as one-literal groups. Reading can stop at a row limit.
 * StoreResult then keeps the open result set as pending, ExecuteSubQuery hands it back instead of
 * re-running the query, and HasMoreRows continues from the unread row. Through ShouldRequery, the
 * loaded and exhausted flags decide whether a new read is needed, and Detach closes any result
 * still pending.
 */
using System;
using System.Data;
using EvdeFen.Sql;
using EvdeFen.Data;
namespace ODataProvider
{
internal class SubQueryValueSet : SubQueryExpressionBase
{
    private int pageLimit;
    bool ignoreLimit;
    
    /// <summary>
    /// Result set left open with unread rows after a limited read.
    /// </summary>
    private IResultSet pendingResult=null;
    private bool loaded= false;
	private bool exhausted=false;
    
    internal SubQueryValueSet(SqlSubQueryExpression a, string b, IRowNode c, bool d, ExecutionScope e, IQueryContext g)
	:
	base(a, b, c, d, true, e, g)
	{
		g.AddSubQuery(a, this);
		pageLimit = e.Vx().j();
		// While ignoreLimit is true WithinLimit always passes; DisableRows turns the page limit
		// on.
		ignoreLimit = true;
	}

	
	private bool InitPageLimit(IResultSet a) {
	    // Only -2 is resolved here, from the row count of a paged result; a count of zero or less
	    // becomes -1, which WithinLimit treats as no limit.
	    if(pageLimit == -2)
		{
		    if(a is IPageResult)
		    {
			    pageLimit = CountPageRows(a);
			    if(pageLimit <= 0)
				{
			        pageLimit = -1;
			    }
			}
		}
		return true;
	}
	
    protected override QueryExpressionBase CreateNode(SqlSubQueryExpression a, string b, IRowNode c, bool d, ExecutionScope e, IQueryContext g) {
        return new SubQueryValueSet(a, b, c, d, e, g);
    }
    
    protected override bool IsValidResult(IResultSet a) {
        return a.GetColumnCount() == 1;
    }

    protected override bool ShouldRequery(bool a) {
	    // Requery only when asked to, before any read has happened, and while the rows are not
	    // known to be used up.
	    return a && (!loaded && !exhausted);
	}
    
    protected override IResultSet ExecuteSubQuery(bool a, int b) {
	    if(pendingResult==null) {
	        return base.ExecuteSubQuery(a,b);
	    }
	    return pendingResult;
	}

    
    protected bool HasMoreRows(IResultSet a) {
		// A pending result already sits on its next unread row, so it is not advanced again.
		return pendingResult!=null || (a.Next() && InitPageLimit(a));
	}
    protected bool WithinLimit(int a) {
		// Example: with the limit active and pageLimit 100, rows with i from 0 to 99 are read and
		// the loop stops when i reaches 100.
		return ignoreLimit || pageLimit <= 0 || a < pageLimit;
	}


	
    protected void StoreResult(bool a, IResultSet b) {
		// Exhausted is set only when a freshly run query ran out of rows; rows left over keep the
		// result as pending.
		exhausted = (pendingResult==null && !a);
		pendingResult = a ? b : null;
		loaded = true;
	}


	
	protected override IRowValue ReadValue(IResultSet a)
	{
	    if(a==null)
	        return null;
	    
		int dType = a.GetMetadata()[0].GetDataType();
		
		SortedValueSet values = new SortedValueSet(dType, base.GetAliasOrName());
		
		int i=0;
		
		bool hasMore=this.HasMoreRows(a);
		while(hasMore) {
			if(!WithinLimit(i)) {
				break;
			}
			
			{
				i++;
				object value = a.GetValue(0);
				// Null values are skipped but still count toward the limit; the set drops
				// duplicates.
				if(value != null) {
					IRowValue holder = new ValueHolder(value, dType, base.GetAliasOrName().HasAggregates());
					values.AddValue(holder);
				}
			}
			
			hasMore=a.Next();
		}
		
		StoreResult(hasMore, a);
		return values;
	}
	
	
    public override bool KeepsResultOpen() {
		return pendingResult!=null;
	}
	
    public bool ClearCache(bool a) {
	    loaded =false;
	    // Dropping the pending result returns true; otherwise the return value tells whether a
	    // result stays open.
	    if(a) {
	        pendingResult=null;
	        return true;
	    }
	    
	    return KeepsResultOpen();
	}
	

    public string GetValue(bool a)
	{
		return BuildInClause(a);
	}

	
	public ItemList2<ItemList2<SqlExpression>> GetValueGroups(bool a)
	{
		return BuildGroups(a);
	}
	
	virtual protected ItemList2<ItemList2<SqlExpression>> BuildGroups(bool a)
	{
		SortedValueSet valueSet = (SortedValueSet) base.GetValue(a);
		if(valueSet == null || valueSet.N()==0)
			return null;
		
		ItemList2<ItemList2<SqlExpression>> groups=new ItemList2<ItemList2<SqlExpression>>();
		
		foreach(IRowValue key in valueSet.Keys) {
			if(!key.IsNull()) {
				string text = base.GetAliasOrName().GetSubQuery(false).NG( key.GetValue() );
				var group = new ItemList2<SqlExpression>();
				group.Add(new SqlValueExpression(new SqlValue(SqlValueType.STRING, text)));

				groups.Add(group);
			}
		}
		return groups;
	}
	
	
	
	virtual protected string BuildInClause(bool a)
	{
		SortedValueSet valueSet = (SortedValueSet) base.GetValue(a);
		if(valueSet == null || valueSet.N()==0) // vec is empty
			return null;
		
		SqlStringBuilder StringBuilder = new SqlStringBuilder();
		StringBuilder.OGI("IN (");
		bool any=false;
		foreach(var key in valueSet.Keys) {
			if(!key.IsNull()) {
				if(any) {
					StringBuilder.OGI(", ");
				}
				string field = base.GetAliasOrName().GetSubQuery(false).NG(key.GetValue());
				if(field != null) {
					// Single quotes are doubled, so the texts O'Neil and X give IN ('O''Neil',
					// 'X').
					StringBuilder.OGI("'").OGI(field.Replace("'","''")).OGI("'");
				}
				any=true;
			}
		}
		 
		// Null keys are skipped, so a set holding only nulls yields null rather than IN ().
		if(!any) //valuelist is empty
			return null;
		StringBuilder.OGI(")");
		return StringBuilder.ToString();
	}
	
	
	public override bool TryWriteValue(Object a)
	{
		// Matches by reference against the condition or, when the condition is a subquery
		// expression, against its query.
		return GetCondition()==a || (GetCondition() is SqlSubQueryExpression && ((SqlSubQueryExpression)GetCondition()).GetQuery()==a);
	}

	public void GetAliasOrName() {ignoreLimit = true;}
	public void DisableRows() {ignoreLimit = false;}


	public override void Detach() {
		base.Detach();
		if(pendingResult != null) {
			try {
				pendingResult.Close();
			} finally {
				pendingResult=null;
			}
		}
	}
	
	
	private int CountPageRows(IResultSet a)
	{
		// A row-counted result reports its own count. A paged wrapper is unwrapped when its inner
		// result is row-counted; other paged results give their rows in page, and anything else
		// gives 0.
		if(a is IRowCounted) {
			return ((IRowCounted)a).GetRowCount();
		}
		
		if(a is IPageResult) {
			if(a is ResultSetBase && ((ResultSetBase)a).GetInnerRS() is IRowCounted) {
				return CountPageRows( ((ResultSetBase)a).GetInnerRS());
			}
			return ((IPageResult)a).GetRowsInPage();
		}
		return 0;
	}
}
}
