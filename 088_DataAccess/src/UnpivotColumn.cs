/*
 * An UNPIVOT column source that turns several source columns into rows. The formula's first two
 * parameters name the two output columns, one for the value and one for the source column name.
 * The rest list the source columns. GetColumnInfos builds both output columns from the first
 * source column and throws if any later source has another data type. OpenResultSet hands the
 * source column names and child values to UnpivotResultSet.
 */
using DataAccess;
using System.Data;
using EvdeFen.Sql;

namespace DataAccess
{
internal sealed class UnpivotColumn : ResultSetRowSource
{
  private ItemList2<string> valueColumnNames;
  private ItemList2<string> outputNames;
  /// <summary>
  /// Length of the longest source column name, used as the size of the name output column.
  /// </summary>
  private int maxNameLength;

  public UnpivotColumn(EvdeFen.Sql.SqlFormulaColumn formula, BoundaryEvaluator evaluator, ItemList2<EvdeFen.Sql.SqlTable> tables)
    : base(formula.GetAlias(), evaluator)
  {
    ParseParameters(formula);
  }

  private void ParseParameters(SqlFormulaColumn formula)
  {
    this.valueColumnNames = new ItemList2<string>();
    this.outputNames = new ItemList2<string>();
    foreach (SqlExpression parameter in formula.GetParameters())
    {
      // Every parameter must be a SqlColumn, or the cast throws. For example, (val, name, a, bb,
      // ccc) give output names val and name, source columns a, bb and ccc, and a maximum name
      // length of 3.
      if (this.outputNames.GetCount() < 2)
      {
        this.outputNames.Add(((EvdeFen.Sql.SqlColumn) parameter).GetColumnName());
      }
      else
      {
        string columnName = ((EvdeFen.Sql.SqlColumn) parameter).GetColumnName();
        if (columnName.Length > this.maxNameLength)
          this.maxNameLength = columnName.Length;
        this.valueColumnNames.Add(columnName);
      }
    }
  }
  public override void ReplaceChild(CompositeNode oldNode, CompositeNode newNode)
  {
    // A child named after either output column is not replaced, since those names refer to this
    // source's own output.
    if (newNode != null && (SqlNames.NamesEqual(newNode.GetName(), this.outputNames.GetAt(0)) || SqlNames.NamesEqual(newNode.GetName(), this.outputNames.GetAt(1))))
      return;
    base.ReplaceChild(oldNode, newNode);
  }
  protected override void Initialize(IQueryContext context)
  {
  }
  protected override ColumnInfo[] GetColumnInfos()
  {
    BoundaryEvaluator[] sources = GetChildSources();
    if (sources == null || sources.Length == 0)
      throw new System.Exception("Unpivot columns should be specified.");

    ColumnInfo[] columnInfoArray = null;
    int num = int.MaxValue;
    foreach (BoundaryEvaluator source in sources)
    {
      int index = 0;
      foreach (BoundaryEvaluator child in source.GetSources())
      {
        ColumnInfo columnInfo = child.GetColumnInfo(child.GetPosition(), index);
        // The first source column sets the data type compared against all the others. The value
        // column copies that column's type, size, precision and scale.
        if (columnInfoArray == null)
        {
          num = columnInfo.GetDataType();
          columnInfoArray = new ColumnInfo[2];
          columnInfoArray[0] = new MetaInfo(this.MaxCost(), columnInfo.GetCatalogName(), columnInfo.GetSchemaName(), this.GetName(), this.GetName(), this.outputNames.GetAt(0), this.outputNames.GetAt(0), columnInfo.GetDataType(), columnInfo.GetBinaryDataType(), columnInfo.GetColumnSize(), columnInfo.GetPrecision(), columnInfo.GetScale(), columnInfo.GetIsDbGenerated(), columnInfo.GetIsOwnedByDB(), columnInfo.GetIsHidden(), columnInfo.GetIsNullable(), columnInfo.GetIsReadonly(), columnInfo.GetIsKey(), columnInfo.GetIsAutoIncrement(), null, null, null);
          // The name column has type code 16, size maxNameLength, and is nullable and read-only.
          columnInfoArray[1] = new MetaInfo(this.MaxCost(), "", "", this.GetName(), this.GetName(), this.outputNames.GetAt(1), this.outputNames.GetAt(1), 16, 0, this.maxNameLength, 0, 0, false, false, false, true, true, false, false, null, null, null);
        }
        else if (columnInfo.GetDataType() != num)
          throw new System.Exception("Incomparable type of unpivot columns.");
        ++index;
      }
    }
    return columnInfoArray;
  }

  protected override IResultSet OpenResultSet(IRowList rows)
  {
    return new UnpivotResultSet(this.valueColumnNames, this.GetChildSource(rows), this.GetNullWeights());
  }

  protected override IRowItem CreateColumnSource(IResultSet result, int index)
  {
    // The value is cast to IRowItem, so the result set must return row items from GetValue.
    return (IRowItem) result.GetValue(index);
  }
}
}
