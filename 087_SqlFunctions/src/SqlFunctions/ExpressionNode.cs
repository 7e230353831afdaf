/*
 * Base for nodes of a condition tree: each node keeps its parent, a source name, a column
 * description built on first use, an optional fixed result type and a list of attached objects.
 * Subclasses supply the terms, type resolution and column details, while this class compares nodes
 * first by source name and then term by term. It also caches column info and passes each of the
 * Is* flag questions up the parent chain, so a node with no parent answers false.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
  abstract partial class ExpressionNode : DataValue2, ICondition, IAliasable
  {
    protected abstract EvdeFen.Sql.ColumnInfo BuildColumnInfo(int index, int position);
    protected abstract IComparableValue ResolveType(IRow row);
    public abstract void ReplaceTerm(ChildNode oldTerm, ChildNode newTerm);
    public abstract ItemList<ChildNode> GetTerms();
    public abstract bool IsConstant();
    public abstract string GetColumnAlias();
    public abstract void Visit(IQueryContext context);
    public abstract IComparableValue ResolveTypeWith(IRow row);
    public abstract ICondition[] GetChildren();
    public abstract int GetArity();
    public abstract int GetDepth();
    private ICondition parent;
    private string sourceName;
    /// <summary>
    /// Built on the first GetColumnInfo call and reused by every later call.
    /// </summary>
    private ColumnInfo columnInfo;
    /// <summary>
    /// Searched by reference in ContainsAttached, not by Equals.
    /// </summary>
    private ItemList<object> attached = new ItemList<object>();
    /// <summary>
    /// When non-null, ResolveResultType returns it instead of calling ResolveType.
    /// </summary>
    private IComparableValue resultType;
    protected ExpressionNode(string name, ICondition parentNode) : base(null) { parent = parentNode; sourceName = name; }
    /// <summary>
    /// Two term lists match when both are null, or when their CM() values agree and each pair at
    /// the same index passes x with the context; exactly one null list gives false.
    /// </summary>
    public static bool AreEquivalent(ICondition first, ICondition second, IQueryContext context)
    {
      ItemList<ChildNode> firstTerms = first.GetTerms();
      ItemList<ChildNode> secondTerms = second.GetTerms();
      if(firstTerms == null ^ secondTerms == null)
      {
        return false;
      }
      if(firstTerms == null && secondTerms == null)
      {
        return true;
      }
      // Differing CM() values end the check before the loop reads any pair.
      if(firstTerms.CM() != secondTerms.CM())
      {
        return false;
      }
      for(int i = 0; i < firstTerms.CM(); i++)
      {
        ChildNode left = firstTerms.hx(i);
        ChildNode right = secondTerms.hx(i);
        if(!(left.x(right, context)))
        {
          return false;
        }
      }
      return true;
    }
    protected ColumnInfo CreateColumnInfo(int index)
    {
      string alias = GetColumnAlias();
      if(alias == null)
      {
        // A missing alias becomes an empty string, so MetaInfo gets the same non-null value for
        // both alias arguments.
        alias = "";
      }
      return new MetaInfo(index, "", "", alias, alias, GetSourceName(), GetDisplayName(), -99, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null);
    }
    /// <summary>
    /// IsAggregate and IsDistinct are fixed at false for every node of this type.
    /// </summary>
    public bool IsAggregate()
    {
      return false;
    }
    public bool IsDistinct()
    {
      return false;
    }
    public void SetResultType(IComparableValue type)
    {
      resultType = type;
    }
    public IComparableValue GetResultType()
    {
      return resultType;
    }
    public ColumnInfo GetColumnInfo(int index, int position)
    {
      // Only the first call's index and position reach BuildColumnInfo; later calls reuse that
      // cached result and pass their own index to CreateFrom for the returned copy.
      if(columnInfo == null)
      {
        columnInfo = BuildColumnInfo(index, position);
      }
      return MetaInfo.CreateFrom(index, columnInfo.GetTableName(), columnInfo.GetTableAlias(), columnInfo.GetColumnName(), columnInfo.GetColumnAlias(), columnInfo);
    }
    public string GetSourceName()
    {
      return sourceName;
    }
    public ICondition GetParent()
    {
      return parent;
    }
    public void AddAttached(object item)
    {
      attached.Add(item);
    }
    public void RemoveAttached(object item)
    {
      attached.Remove(item);
    }
    public bool ContainsAttached(object item)
    {
      // Null never matches, and == on object compares references, so an equal but distinct object
      // is not found.
      if(item == null)
      {
        return false;
      }
      using(ItemEnumerator2<object> enumerator = attached.i())
      {
        while(enumerator.MoveNext())
        {
          object current = enumerator.Current;
          if(item == current)
          {
            return true;
          }
        }
      }
      return false;
    }
    public bool ContainsAnyAttached(ItemList<object> items)
    {
      // A null list counts as no match; otherwise the scan stops at the first item already
      // attached.
      if(items == null)
      {
        return false;
      }
      using(ItemEnumerator2<object> enumerator = items.i())
      {
        while(enumerator.MoveNext())
        {
          object current = enumerator.Current;
          if(ContainsAttached(current))
          {
            return true;
          }
        }
      }
      return false;
    }
    public bool IsEquivalentTo(ICondition other, IQueryContext context)
    {
      // Nodes whose source names fail StringUtil2.ch are rejected before any terms are compared.
      if(!(StringUtil2.ch(GetSourceName(), other.GetSourceName())))
      {
        return false;
      }
      return AreEquivalent(this, other, context);
    }
    public IComparableValue ResolveResultType(IRow row)
    {
      // A type given to SetResultType wins; setting it back to null falls back to the subclass's
      // ResolveType for the row.
      if(resultType != null)
      {
        return resultType;
      }
      return ResolveType(row);
    }
    /// <summary>
    /// SetPosition, SetLength, ApplyHint and Reset are empty hooks that do nothing unless a
    /// subclass overrides them.
    /// </summary>
    public virtual void SetPosition(int position)
    {
    }
    public virtual void SetLength(int length)
    {
    }
    public virtual string GetDisplayName()
    {
      return GetSourceName();
    }
    public virtual bool IsNested()
    {
      return GetParent() != null && GetParent().IsNested();
    }
    public virtual bool IsOrderedBy()
    {
      return GetParent() != null && GetParent().IsOrderedBy();
    }
    public virtual bool IsGrouped()
    {
      return GetParent() != null && GetParent().IsGrouped();
    }
    public virtual bool IsCorrelated()
    {
      return GetParent() != null && GetParent().IsCorrelated();
    }
    public virtual bool IsOuterJoined()
    {
      return GetParent() != null && GetParent().IsOuterJoined();
    }
    public virtual bool IsWindowed()
    {
      return GetParent() != null && GetParent().IsWindowed();
    }
    public virtual bool IsDeterministic()
    {
      return GetParent() != null && GetParent().IsDeterministic();
    }
    public virtual void ApplyHint(IHint hint)
    {
    }
    public virtual void Reset()
    {
    }
  }
}
