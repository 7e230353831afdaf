/*
 * Reads a subquery result with a fixed number of columns into a set of whole rows, and turns those
 * rows back into groups of SQL literals. It also defines an IN-list node that collects its
 * children's conditions. MultiColumnSubQuerySet reuses the paging state of SubQueryValueSet:
 * ReadValue checks HasMoreRows, reads while WithinLimit allows, then calls StoreResult so unread
 * rows stay pending for a later read. BuildGroups later fetches the stored set through GetValue
 * and emits one group of expressions per row.
 */
using EvdeFen.Data;
using EvdeFen.Sql;
using System;
using System.Data;
namespace ODataProvider
{
internal class MultiColumnSubQuerySet : SubQueryValueSet {
    /// <summary>
    /// Number of columns a result must have; CreateNode passes it on to every clone it builds.
    /// </summary>
    private int columnCount;

    internal MultiColumnSubQuerySet(SqlSubQueryExpression a, string b, IRowNode c, bool d, ExecutionScope e, IQueryContext g, int columns)
	: base(a, b, c, d, e, g)
	{
		columnCount = columns;
	}

    protected override QueryExpressionBase CreateNode(SqlSubQueryExpression a, string b, IRowNode c, bool d, ExecutionScope e, IQueryContext g) {
        return new MultiColumnSubQuerySet(a, b, c, d, e, g, columnCount);
    }

    protected override bool IsValidResult(IResultSet a) {
        return a.GetColumnCount() == columnCount;
    }

	protected override IRowValue ReadValue(IResultSet a)
	{
		if(a==null)
			return null;

		// Each row is added as one key of a RowKeyedSet, whose -99 value type means keys are
		// stored without the text conversion SortedValueSet applies for type 16.
		RowKeyedSet rows = new RowKeyedSet(((SubQueryExpressionBase)this).GetAliasOrName());
		ColumnInfo[] columns = a.GetMetadata();
		int i=0;
		bool hasMore=HasMoreRows(a);
		while(hasMore && WithinLimit(i)) {
			i++;
			// One term per row, holding one value per column in metadata order.
			RowKeyGroup row = new PlaceholderTerm();
			for(int k=0; k<columns.Length; k++) {
				object value = a.GetValue(k);
				row.AddValue(new ValueHolder(value, columns[k].GetDataType(), ((SubQueryExpressionBase)this).GetAliasOrName().HasAggregates()));
			}
			rows.AddValue(row);
			hasMore=a.Next();
		}
		StoreResult(hasMore, a);
		return rows;
	}

	protected override string BuildInClause(bool a)
	{
		// Multi-column sets only produce BuildGroups output; a single IN list string is never
		// built here.
		throw new NotSupportedFailure("Method not supported");
	}

	protected override ItemList2<ItemList2<SqlExpression>> BuildGroups(bool a)
	{
		RowKeyedSet rows = (RowKeyedSet) ((SubQueryExpressionBase)this).GetValue(a);
		if(rows == null || rows.N()==0)
			return null;

		var groups = new ItemList2<ItemList2<SqlExpression>>();
		foreach(ExpandableTerm row in rows.Keys) {
			var group = new ItemList2<SqlExpression>();
			using(var values = row.A()) {
				while(values.MoveNext()) {
					IRowValue value = values.Current;
					// A null column becomes the bare NULL literal, while every other column
					// becomes a string literal of its converted text.
					if(value.IsNull()) {
						group.Add(new SqlValueExpression(new SqlValue(SqlValueType.NULL, "NULL")));
					} else {
						string text = ((SubQueryExpressionBase)this).GetAliasOrName().GetSubQuery(false).NG(value.GetValue());
						group.Add(new SqlValueExpression(new SqlValue(SqlValueType.STRING, text)));
					}
				}
			}
			groups.Add(group);
		}
		return groups;
	}
}

internal sealed class InValuesExpression : CompositeTerm {
    public InValuesExpression(IRowNode a) : base("IN(targets)", a, true) {
    }

	public SqlExpression[] ToExpressionArray()
	{
		SqlExpression[] relatives = new SqlExpression[Ux()];
		int n = 0;
		using(var relativeValues=A()) {
			while(relativeValues.MoveNext()) {
				IRowValue t = relativeValues.Current;
				// Every child must be an IRowSource2; the first child that is not one aborts the
				// whole conversion.
				if(!(t is IRowSource2)) {
					string message="Unsupported expression is used as an argument of the [IN (SELECT ] criteria.";
					if(DebugLog.aax)
						DebugLog.d("!!! "+message);
					
					throw new Exception(message);
				}
				relatives[n++] = ((IRowSource2)t).GetCondition();
		    }
		}
		return relatives;
	}
	
    public override bool IsRoot() {
		return true;
	}
	
	
	public override bool IsEmpty() {
		IRowNode a = this;
		while(a.GetParent()!=null) {
			a = a.GetParent();
		}
		// A node with no parent is its own root and reports false; any other node reports its
		// topmost ancestor's state.
		return a!=this && a.IsEmpty();
	}
	
	
	public override bool IsExternal() {
		using(var a = this.GetChildren().A()) {
			while(a.MoveNext()) {
				if(a.Current.IsExternal()) {
					return true;
				}
			}
		}
		return false;
	}
	
	
	public override IRecordList CreateEmpty(bool a) {
		// With zero or one child the base behaviour applies; otherwise an empty placeholder list
		// is returned.
		if(Ux() <= 1) {
			return base.CreateEmpty(a);
		}
		IRecordList rv = new PlaceholderTerm();
		return rv;
	}
}
}
