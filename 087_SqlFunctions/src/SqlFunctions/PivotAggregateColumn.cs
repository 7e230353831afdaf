/*
 * Aggregate node for pivot formulas. Its aggregator keeps, per group, a NullKeyMap from pivot key
 * to an IPendingRow and feeds each input's data value into the entry for that input's pivot value.
 * Keys come from PivotResultSet.CreateKey, the same factory PivotResultSet uses when reading the
 * map back, so lookups on both sides match.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
  internal sealed class PivotAggregateColumn : AggregateNode
  {
    public PivotAggregateColumn(EvdeFen.Sql.SqlFormulaColumn column,
              ICondition parent) : base(column, parent) { }
    protected override AggregateNode.Aggregator CreateAggregator(ChildNode node,
                               IQuerySettings settings)
    {
      return new PivotAggregator(node.GetColumnInfo(-1, 1), settings);
    }
    private sealed class PivotAggregator : AggregateNode.Aggregator
    {
      public PivotAggregator(EvdeFen.Sql.ColumnInfo info,
                IQuerySettings settings) : base(info, settings) { }
      public override CountingValue FillMissingRow(IRow row,
                           int index,
                           bool flag)
      {
        CountingValue value = base.FillMissingRow(row, index, flag);
        // When index is at or beyond row.Count, the value receives a fresh NullKeyMap, so
        // Aggregate has a map to cast for that new entry.
        if (row.Count <= index) {
          NullKeyMap map = new NullKeyMap(GetSettings());
          value.UpdateValue(map);
        }
        return value;
      }
      public override IComparableValue Aggregate(CountingValue accumulator,
                           IComparableValue input)
      {
        // The input must be an ExpandableGroup, or the cast throws; hx(0) supplies the pivot value
        // and hx(1) the data value.
        ExpandableGroup pair = (ExpandableGroup) input;
        IComparableValue pivotValue = pair.hx(0);
        IComparableValue dataValue = pair.hx(1);
        IValueChain key = PivotResultSet.CreateKey(pivotValue);
        NullKeyMap map = (NullKeyMap) accumulator.GetValue();
        IPendingRow pending;
        // The first value seen for a key creates a FlaggedRow(0, true, key); later values reuse
        // that entry. The accumulator itself is returned, its map changed in place.
        if (!map.ContainsKey(key)) {
          pending = new FlaggedRow(0, true, key);
          map.AddIfAbsent(key, pending);
        }
        else
          pending = map.GetValue(key);
        pending.JM(dataValue);
        return accumulator;
      }
    }
  }
}
