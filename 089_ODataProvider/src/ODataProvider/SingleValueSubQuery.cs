/*
 * Evaluates a subquery expected to yield one value. IsValidResult requires exactly one column and
 * no more than one affected row. ReadValue returns the first row's value, typed by its column, or
 * a null constant when there is no row. The column info ReadValue captures replaces the base
 * metadata from then on.
 */
using EvdeFen.Data;
using EvdeFen.Sql;
using System.Data;
namespace ODataProvider
{
internal class SingleValueSubQuery : SubQueryExpressionBase
{
    private ColumnInfo resultColumn;
    
    internal SingleValueSubQuery(SqlSubQueryExpression a, string b,  IRowNode c, bool d, ExecutionScope e, IQueryContext g)
	: base(a, b, c, d, true, e, g)
	{}

	
	protected override QueryExpressionBase CreateNode(SqlSubQueryExpression a, string b, IRowNode c, bool d, ExecutionScope e, IQueryContext g) {
	    return new SingleValueSubQuery(a, b, c, d, e, g);
	}
	protected override bool IsValidResult(IResultSet a) {
	    return a.GetColumnCount()==1 && !(a.GetRowsAffected() > 1);
	}
    
    
    
    protected override IRowValue ReadValue(IResultSet a) {
		ColumnInfo k = a.GetMetadata()[0];
		resultColumn = WrapInfo(0, k);
		int l = k.GetDataType();
		if(!a.Next())
			return ConstantValue.NullValue;
		return new ValueHolder(a.GetValue(0, l), l, GetAliasOrName().HasAggregates());
	}
	
	public override void Bind(IQueryContext a) {GetValue(false);}
	public override ColumnInfo GetColumnInfo(int a, int b) {
        if (resultColumn == null) {
			return base.GetColumnInfo(a, b);
		}
		return resultColumn;
    }
}
}
