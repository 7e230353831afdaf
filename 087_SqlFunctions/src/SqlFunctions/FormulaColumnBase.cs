/*
 * Abstract base for formula columns. Subclasses supply column metadata through ResolveColumnInfo
 * and row values through ReadRowValue and EvaluateRow, while the base keeps the child term list,
 * caches the settings and metadata captured by Visit, and answers IsConstant from its children.
 * Until Visit runs, GetContext returns null and BuildColumnInfo falls back to CreateColumnInfo.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
  internal abstract class FormulaColumnBase : ExpressionBase
  {
    private ItemList<ChildNode> terms;
    private EvdeFen.Sql.ColumnInfo columnInfo;
    private IQuerySettings settings;
    protected abstract EvdeFen.Sql.ColumnInfo ResolveColumnInfo(IQueryContext context);
    protected abstract IComparableValue ReadRowValue(IRow row);
    protected abstract IComparableValue EvaluateRow(IRow row);
    internal FormulaColumnBase(EvdeFen.Sql.SqlFormulaColumn column,
                string name,
                ICondition parent) : base(name, parent)
    {
      AddAttached(column);
    }
    protected IQuerySettings GetContext()
    {
      return settings;
    }
    protected override EvdeFen.Sql.ColumnInfo BuildColumnInfo(int index,
                                              int depth)
    {
      // Before Visit stores a resolved ColumnInfo, metadata is built from the index by
      // CreateColumnInfo; depth is not used here.
      if (columnInfo == null)
        return CreateColumnInfo(index);
      return columnInfo;
    }
    public override void ReplaceTerm(ChildNode oldNode,
                           ChildNode newNode)
    {
      ItemList<ChildNode> list = GetTerms();
      // A null oldNode appends newNode. Otherwise the first entry that is the same reference as
      // oldNode is replaced, and an oldNode that is not found leaves the list unchanged.
      if (oldNode == null) {
        list.Add(newNode);
        return;
      }
      for (int index = 0; index < list.CM(); index++) {
        if (list.hx(index) == oldNode) {
          list.b(index, newNode);
          return;
        }
      }
    }
    public override ItemList<ChildNode> GetTerms()
    {
      if (terms == null)
        terms = new ItemList<ChildNode>();
      return terms;
    }
    /// <summary>
    /// True for an empty term list; a single non-constant child makes the whole formula
    /// non-constant.
    /// </summary>
    public override bool IsConstant()
    {
      using (ItemEnumerator2<ChildNode> nodes = GetTerms().i()) {
        while (nodes.MoveNext()) {
          if (!((ICondition) nodes.Current).IsConstant())
            return false;
        }
      }
      return true;
    }
    public override void Visit(IQueryContext context)
    {
      // Settings and metadata are both refreshed on each visit, so the latest context wins.
      settings = context.GetOptions();
      columnInfo = ResolveColumnInfo(context);
    }
    protected override IComparableValue EvaluateNodes(IRow row)
    {
      return ReadRowValue(row);
    }
    public override IComparableValue ResolveTypeWith(IRow row)
    {
      return EvaluateRow(row);
    }
  }
}
