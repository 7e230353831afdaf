/*
 * Result-set source that turns a pivot formula into one output column per pivot value. The
 * constructor parses the formula's parameters, ReadColumnInfos builds one ColumnInfo per value
 * from the pivot node's metadata, Accept creates the single PivotResultSet, and OpenResultSet
 * reloads that same instance from each row. countOnly decides whether a pivot value absent from a
 * row reads as zero or null.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
  internal sealed class PivotFormulaColumn : ResultSetSource
  {
    private bool countOnly;
    private ItemList<string> pivotValues;
    private PivotResultSet resultSet;
    public PivotFormulaColumn(EvdeFen.Sql.SqlFormulaColumn column,
              ICondition parent,
              ItemList<EvdeFen.Sql.SqlTable> tables) : base(column.GetAlias(), parent)
    {
      ParsePivot(column);
    }
    private void ParsePivot(EvdeFen.Sql.SqlFormulaColumn column)
    {
      // Parameter 0 names the aggregation and parameters from 1 on are pivot values, so fewer than
      // two leave nothing to pivot. Example: parameters (agg, A, B) give pivotValues [A, B] and
      // two output columns; a parameter that is not a SqlColumn makes the cast throw.
      if (column.GetParameters() == null || column.GetParameters().Size() < 2)
        throw new Exception("Wrong pivot data.");
      pivotValues = new ItemList<string>();
      for (int index = 1; index < column.GetParameters().Size(); index++) {
        string value = ((EvdeFen.Sql.SqlColumn) column.GetParameters().Get(index)).GetColumnName();
        pivotValues.Add(value);
      }
      string aggregation = ((EvdeFen.Sql.SqlColumn) column.GetParameters().Get(0)).GetColumnName();
      // countOnly is set only when the aggregation name matches the count marker under
      // StringUtil.NamesEqual.
      countOnly = StringUtil.NamesEqual(aggregation, "_@@@PIVOT_COUNT_AGGREGATION@@@_");
    }
    public override void Replace(ChildNode oldNode,
                           ChildNode newNode)
    {
      // A replacement whose source name equals a pivot value is ignored, so pivot values are not
      // attached as child nodes; a null newNode always reaches the base.
      if (newNode != null) {
        using (ItemEnumerator2<string> values = pivotValues.i()) {
          while (values.MoveNext()) {
            string value = values.Current;
            if (StringUtil.NamesEqual(((ICondition) newNode).GetSourceName(), value))
              return;
          }
        }
      }
      base.Replace(oldNode, newNode);
    }
    public override void Accept(IQueryContext context)
    {
      // The base runs first because GetColumnInfos is read right after it to build the result set.
      base.Accept(context);
      resultSet = new PivotResultSet(GetColumnInfos(), pivotValues, countOnly);
    }
    protected override void BeginOpen(IQueryContext context) { }
    protected override EvdeFen.Sql.ColumnInfo[] ReadColumnInfos()
    {
      ICondition[] nodes = IsGrouped();
      // The first node returned by IsGrouped supplies the catalog, schema, type, size and flags
      // copied into every pivot column; only the column names differ, each set to its pivot value.
      if (nodes == null || nodes.Length < 1)
        throw new Exception("Pivot column should be specified.");
      EvdeFen.Sql.ColumnInfo pivotInfo = nodes[0].GetColumnInfo(nodes[0].GetDepth(), 0);
      EvdeFen.Sql.ColumnInfo[] infos = new EvdeFen.Sql.ColumnInfo[pivotValues.CM()];
      int index = 0;
      using (ItemEnumerator2<string> values = pivotValues.i()) {
        while (values.MoveNext()) {
          string value = values.Current;
          EvdeFen.Sql.ColumnInfo info = new EvdeFen.Sql.MetaInfo(this.GetMaxValue(), pivotInfo.GetCatalogName(), pivotInfo.GetSchemaName(), this.GetLabel(), this.GetLabel(), value, value, pivotInfo.GetDataType(), pivotInfo.GetBinaryDataType(),
                                                          pivotInfo.GetColumnSize(), pivotInfo.GetPrecision(), pivotInfo.GetScale(), pivotInfo.GetIsDbGenerated(), pivotInfo.GetIsOwnedByDB(), pivotInfo.GetIsHidden(),
                                                          pivotInfo.GetIsNullable(), pivotInfo.GetIsReadonly(), pivotInfo.GetIsKey(), pivotInfo.GetIsAutoIncrement(), null, null, null);
          infos[index++] = info;
        }
      }
      return infos;
    }
    protected override EvdeFen.Sql.IResultSet OpenResultSet(IRow row)
    {
      // The aggregate map is read from the row's hx entry at row.Count - 1, and the shared result
      // set is returned rewound to before its single row.
      resultSet.LoadRow(row.hx(row.Count - 1));
      return resultSet;
    }
    protected override IComparableValue CreateColumn(EvdeFen.Sql.IResultSet results,
                            int index)
    {
      return (IComparableValue) results.GetValue(index);
    }
  }
}
