/*
 * Provides the shared base for computed columns in expression trees, plus a row list type.
 * FormulaColumnBase2 holds a function name, an optional parent evaluator, an optional cached value
 * and a list of registered references. GetValue returns the cached value when one is set and
 * otherwise calls the subclass's ComputeValue, and most flag queries are answered by the parent.
 * ExpressionColumnBase narrows this to columns whose value comes from CreateValue. ExpressionList
 * is a flattening item list with an instance id, a capacity and a version, and it can copy itself
 * and merge other lists.
 */
using System.Collections.Generic;

namespace DataAccess
{
    /// <summary>
    /// Reports int.MaxValue as both position and row slot. Its expression text is null, which
    /// CreateMetaInfo turns into an empty string.
    /// </summary>
    internal abstract class ExpressionColumnBase : FormulaColumnBase2, CompositeNode, BoundaryEvaluator, IValueStore, IRowItem
    {
        protected ExpressionColumnBase(string name, BoundaryEvaluator parent) : base(name, parent)
        {
        }

        protected abstract IRowItem CreateValue(IRowList row);

        /// <summary>
        /// Sends the base GetValue path to CreateValue.
        /// </summary>
        protected override IRowItem ComputeValue(IRowList row)
        {
            return this.CreateValue(row);
        }

        public override string GetExpressionText()
        {
            return (string)null;
        }

        public override int GetColumnPosition()
        {
            return int.MaxValue;
        }

        public override int GetRowSlot()
        {
            return int.MaxValue;
        }

        public override BoundaryEvaluator[] GetOperands()
        {
            return new BoundaryEvaluator[1] { (BoundaryEvaluator)this };
        }
    }
    internal abstract partial class FormulaColumnBase2 : TypedValue, BoundaryEvaluator, IValueStore
    {
        /// <summary>
        /// Optional; when it is set, the flag queries below return the parent's answer, otherwise
        /// false.
        /// </summary>
        private BoundaryEvaluator parent;
        private string name;
        /// <summary>
        /// Created on the first GetColumnInfo call and reused afterwards.
        /// </summary>
        private EvdeFen.Sql.ColumnInfo columnInfo;
        /// <summary>
        /// When non-null, GetValue returns it without calling ComputeValue; setting it back to null
        /// makes values compute again.
        /// </summary>
        private IRowItem cachedValue;
        /// <summary>
        /// Objects registered through SetValue, compared by reference in Contains2.
        /// </summary>
        private ItemList2<object> references = new ItemList2<object>();

        protected abstract EvdeFen.Sql.ColumnInfo CreateColumnInfo(int position, int offset);

        protected abstract IRowItem ComputeValue(IRowList row);

        public abstract void ReplaceArgument(CompositeNode oldNode, CompositeNode newNode);

        public abstract ItemList2<CompositeNode> GetChildren();

        public abstract bool HasArguments();

        public abstract string GetExpressionText();

        public abstract void Bind(IQueryContext context);

        public abstract IRowItem Evaluate2(IRowList row);

        public abstract BoundaryEvaluator[] GetOperands();

        public abstract int GetColumnPosition();

        public abstract int GetRowSlot();

        protected FormulaColumnBase2(string name, BoundaryEvaluator parent)
            : base((object)null)
        {
            this.parent = parent;
            this.name = name;
        }

        /// <summary>
        /// Compares child lists structurally: both null are equal, exactly one null is not, and
        /// otherwise the sizes must match and each pair of children must be equivalent in order.
        /// Names are not compared here; IsEquivalentTo does that first.
        /// </summary>
        public static bool AreEquivalent(BoundaryEvaluator first, BoundaryEvaluator second, IQueryContext context)
        {
            ItemList2<CompositeNode> firstChildren = first.GetChildren();
            ItemList2<CompositeNode> secondChildren = second.GetChildren();
            if (firstChildren == null ^ secondChildren == null)
                return false;
            if (firstChildren == null && secondChildren == null)
                return true;
            if (firstChildren.GetSize() != secondChildren.GetSize())
                return false;
            for (int index = 0; index < firstChildren.GetSize(); ++index)
            {
                CompositeNode firstChild = firstChildren.GetRowAt(index);
                CompositeNode secondChild = secondChildren.GetRowAt(index);
                if (!firstChild.IsEquivalentTo((BoundaryEvaluator)secondChild, context))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Builds metadata with type -99 and zero sizes, using the expression text (empty when
        /// null) as both column name and alias.
        /// </summary>
        protected EvdeFen.Sql.ColumnInfo CreateMetaInfo(int position)
        {
            string text = this.GetExpressionText();
            if (text == null)
                text = "";
            return (EvdeFen.Sql.ColumnInfo)new EvdeFen.Sql.MetaInfo(position, "", "", text, text, this.GetFunctionName(), this.GetAlias2(), -99, 0, 0, 0, 0, false, false, false, true, true, false, false, (string)null, (string)null, (System.Collections.Generic.IList<string>)null);
        }

        public bool IsStandalone()
        {
            return false;
        }

        public bool IsRowIndependent()
        {
            return false;
        }

        public void SetCachedValue(IRowItem value)
        {
            this.cachedValue = value;
        }

        public IRowItem GetCachedValue()
        {
            return this.cachedValue;
        }

        /// <summary>
        /// Builds the column info through CreateColumnInfo on first use. Each call returns a new
        /// MetaInfo copy that carries the requested position and the cached names.
        /// </summary>
        public EvdeFen.Sql.ColumnInfo GetColumnInfo(int position, int offset)
        {
            if (this.columnInfo == null)
                this.columnInfo = this.CreateColumnInfo(position, offset);
            return EvdeFen.Sql.MetaInfo.CreateFrom(position, this.columnInfo.GetTableName(), this.columnInfo.GetTableAlias(), this.columnInfo.GetColumnName(), this.columnInfo.GetColumnAlias(), this.columnInfo);
        }

        public string GetFunctionName()
        {
            return this.name;
        }

        public BoundaryEvaluator GetParent()
        {
            return this.parent;
        }

        /// <summary>
        /// Adds to the reference list rather than storing a value; duplicates are kept.
        /// </summary>
        public void SetValue(object reference)
        {
            this.references.Add(reference);
        }

        /// <summary>
        /// Removes the given reference from the list.
        /// </summary>
        public void UnregisterReference(object reference)
        {
            this.references.Remove(reference);
        }

        /// <summary>
        /// Uses identity comparison, and null is never contained.
        /// </summary>
        public bool Contains2(object reference)
        {
            if (reference == null)
                return false;
            using (ItemEnumerator<object> enumerator = this.references.GetItemEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    object current = enumerator.Current;
                    if (reference == current)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true as soon as any candidate is registered; null or empty input gives false.
        /// </summary>
        public bool ContainsAll(ItemList2<object> candidates)
        {
            if (candidates == null)
                return false;
            using (ItemEnumerator<object> enumerator = candidates.GetItemEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    object current = enumerator.Current;
                    if (this.Contains2(current))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Function names must match, ignoring case, before the child lists are compared.
        /// </summary>
        public bool IsEquivalentTo(BoundaryEvaluator other, IQueryContext context)
        {
            if (!StringUtil.EqualsIgnoreCase(this.GetFunctionName(), other.GetFunctionName()))
                return false;
            return FormulaColumnBase2.AreEquivalent((BoundaryEvaluator)this, other, context);
        }

        public IRowItem GetValue(IRowList row)
        {
            if (this.cachedValue != null)
                return this.cachedValue;
            return this.ComputeValue(row);
        }

        public virtual void SetPosition(int position)
        {
        }

        public virtual void SetRowSlot(int slot)
        {
        }

        public virtual string GetAlias2()
        {
            return this.GetFunctionName();
        }

        /// <summary>
        /// Each flag query from here on defers to the parent when there is one and reports false
        /// otherwise. FunctionColumn overrides IsConstant and IsDeterministic with fixed answers.
        /// </summary>
        public virtual bool IsConstant()
        {
            if (this.GetParent() != null)
                return this.GetParent().IsConstant();
            return false;
        }

        public virtual bool IsCorrelated()
        {
            if (this.GetParent() != null)
                return this.GetParent().IsCorrelated();
            return false;
        }

        public virtual bool HasOuterReference()
        {
            if (this.GetParent() != null)
                return this.GetParent().HasOuterReference();
            return false;
        }

        public virtual bool IsDeterministic()
        {
            if (this.GetParent() != null)
                return this.GetParent().IsDeterministic();
            return false;
        }

        public virtual bool IsGroupKey()
        {
            if (this.GetParent() != null)
                return this.GetParent().IsGroupKey();
            return false;
        }

        public virtual bool IsPartOfOrderBy()
        {
            if (this.GetParent() != null)
                return this.GetParent().IsPartOfOrderBy();
            return false;
        }

        public virtual bool IsSortable()
        {
            if (this.GetParent() != null)
                return this.GetParent().IsSortable();
            return false;
        }

        public virtual bool HasWindowSpec()
        {
            if (this.GetParent() != null)
                return this.GetParent().HasWindowSpec();
            return false;
        }

        public virtual void ApplySortSpec(JoinResultSet resultSet)
        {
        }

        public virtual void ResetState()
        {
        }
    }
    internal class ExpressionList : ItemList2<IRowItem>, IRowList, IList<IRowItem>, ICollection<IRowItem>, IEnumerable<IRowItem>, System.Collections.IEnumerable
    {
        /// <summary>
        /// Shared by all instances; each constructor takes the next value as the list's id, which
        /// GetRowCount returns.
        /// </summary>
        private static int nextId = 0;
        /// <summary>
        /// Bound used by Permute.
        /// </summary>
        private static long modulus = 4294967291L;
        private int capacity;
        private int version;
        private int id;

        /// <summary>
        /// Capacity and version both start at size, while the list itself starts empty.
        /// </summary>
        public ExpressionList(int size)
        {
            this.id = ExpressionList.nextId++;
            this.capacity = size;
            this.version = size;
        }

        /// <summary>
        /// Copies items through InsertRow, which flattens nested row lists one level, then takes
        /// the source's capacity and version.
        /// </summary>
        protected ExpressionList(IRowList source)
        {
            this.id = ExpressionList.nextId++;
            foreach (IRowItem item in source)
                this.InsertRow(item);
            this.capacity = source.GetCapacity();
            this.version = source.GetVersion();
        }

        public int GetCapacity()
        {
            return this.capacity;
        }

        public int GetVersion()
        {
            return this.version;
        }

        /// <summary>
        /// Only overwrites the version; the items are not touched.
        /// </summary>
        public void TrimTo(int value)
        {
            this.version = value;
        }

        protected virtual ExpressionList CloneList()
        {
            return new ExpressionList((IRowList)this);
        }

        /// <summary>
        /// Gives a new list with a fresh id but the same items, capacity and version. Subclasses
        /// change the copied type by overriding CloneList.
        /// </summary>
        public IRowList Copy()
        {
            return (IRowList)this.CloneList();
        }

        /// <summary>
        /// A nested row list contributes its items one by one, so inserting a list holding a and b
        /// adds a and b rather than the list itself.
        /// </summary>
        public virtual void InsertRow(IRowItem item)
        {
            if (item is IRowList)
            {
                foreach (IRowItem inner in item as IRowList)
                    this.Add(inner);
            }
            else
                this.Add(item);
        }

        /// <summary>
        /// Places the item at the front, at index 0.
        /// </summary>
        public void AppendRow(IRowItem item)
        {
            this.InsertItem(0, item);
        }

        /// <summary>
        /// Order-sensitive hash starting from 1, with null items counting as 0. Example: item
        /// hashes 2 then 3 give 31 * 1 + 2 = 33, then 31 * 33 + 3 = 1026.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 1;
            using (ItemEnumerator<IRowItem> enumerator = this.GetItemEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    object item = enumerator.Current;
                    hash = 31 * hash + (item == null ? 0 : item.GetHashCode());
                }
            }
            return hash;
        }

        /// <summary>
        /// Values at or above modulus come back unchanged. Others are squared modulo modulus, and
        /// for values above half of modulus the result is modulus minus that residue. Example: 3
        /// gives 9.
        /// </summary>
        private long Permute(long value)
        {
            if (value >= ExpressionList.modulus)
                return value;

            long residue = value * value % ExpressionList.modulus;
            if (value > ExpressionList.modulus / 2L)
                return ExpressionList.modulus - residue;
            return residue;
        }

        /// <summary>
        /// Appends each item of other, flattening nested lists. Capacity then grows by a value
        /// derived from other's capacity through Permute applied twice with an offset of 1000000.
        /// </summary>
        public void AppendList(IRowList other)
        {
            foreach (IRowItem item in other)
                this.InsertRow(item);
            this.capacity += (int)this.Permute((long)(this.Permute((long)other.GetCapacity()) + 1000000L));
        }

        /// <summary>
        /// The list's value is its boxed hash code.
        /// </summary>
        public object GetValue()
        {
            return (object)this.GetHashCode();
        }

        /// <summary>
        /// Returns the instance id, not the number of items.
        /// </summary>
        public int GetRowCount()
        {
            return this.id;
        }
    }

}
