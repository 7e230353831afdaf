/*
 * Holds distinct row values in a map ordered by a comparer that puts nulls first. Each key maps to
 * one shared placeholder object, so the map acts as a set. When the value type is 16, non-null
 * values are replaced by the text the context's subquery produces for them before lookup or
 * insertion. The set also acts as an IRowValue that counts as null when it is empty.
 */
using System;
using EvdeFen.Sql;
using EvdeFen.Data;
using System.Collections;
using System.Collections.Generic;
namespace ODataProvider
{
internal class SortedValueSet : FunctionMap<IRowValue, object>, IRowValue {
    private int valueType;
    private IQueryContext context;
    
    private static Object present = new Object();
    
    public SortedValueSet(int a1, IQueryContext a2) : base(new SortedValueSet.ValueComparer(a2)) {
        valueType = a1;
        context = a2;
    }
    
    
    public virtual bool ContainsValue(IRowValue b) {
            return ContainsKey(ToKey(b));
    }
    
    private IRowValue ToKey(IRowValue b) {
            if(valueType==16 && !b.IsNull()) {
                b = new ValueHolder(context.GetSubQuery(false).NG(b.GetValue()));
            }
            return b;
    }
    
    
    public void AddValue(IRowValue b)
	{
		IRowValue key = ToKey(b);
		if(!ContainsKey(key)) {
			OF(key, present);
		}
	}
	
	
	// implements IRowValue
	public object GetValue() {
		return null;
	}
	public void SetValue(object a) {}
	
	public void SetRawValue(object a) {
	}
	public bool IsNull() { // isNull
		return N()==0;
	}
	public int CompareTo(IRowValue b, IQueryContext a) { // compareValue
		return 0;
	}
	public int GetKeyIndex() {
		return AppConfig.KeyKind.X.S();
	}
	public int GetSortIndex() {
		return -99;
	}
	
	public sealed class ValueComparer : IComparer<IRowValue> {
	    
	    private IQueryContext context;
	    
	    public ValueComparer(IQueryContext a) {
	        this.context=a;
	    }
	    public int Compare(IRowValue a1, IRowValue a2) { // compare
			if(!a1.IsNull()) {
				if(!a2.IsNull()) {
					return a1.CompareTo(a2, context);
				}
				// A non-null value orders after a null one, and two nulls compare equal, so only
				// one null key can be stored.
				return int.MaxValue;
			}
			if(!a2.IsNull())
				return Int32.MinValue;
			return 0;
		}
	}
}

internal sealed class RowKeyedSet : SortedValueSet {
    /// <summary>
    /// -99 never matches 16, so keys are stored and looked up unconverted.
    /// </summary>
    public RowKeyedSet(IQueryContext a) : base(-99, a) {
    }
    
    public override bool ContainsValue(IRowValue b)
	{
		return ContainsKey(b);
	}
}
}
