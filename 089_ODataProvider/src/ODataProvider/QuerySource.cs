/*
 * Serves as the abstract base for a named node that has a parent link, one cached row value, one
 * lazily fetched column description and a list of recorded references. Subclasses supply how a
 * column is fetched, how an element is resolved from rows, and the node's children and joins.
 * Matches compares the node text through StringUtil.TL and then uses AreEquivalent to compare the
 * child lists position by position. FindRow prefers the value stored by AddItem and only falls
 * back to ResolveElement. The boolean state queries hand the question to the parent, so the answer
 * comes from the nearest ancestor's implementation.
 */
using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace ODataProvider
{
    internal abstract class QuerySource : ValueHolder, IRowNode, IValueSink
    {
        /// <summary>
        /// Set only in the constructor; null marks the top of the chain, where each state query
        /// returns false.
        /// </summary>
        private IRowNode parent;
        private String name;
        private ColumnInfo columnInfo;
        /// <summary>
        /// Once set through AddItem, FindRow returns it without calling ResolveElement.
        /// </summary>
        private IRowValue item;
        protected abstract ColumnInfo FetchColumn(int index, int offset);
        protected abstract IRowValue ResolveElement(IRowCollection rows);
        public abstract void SetJoin(IJoinNode oldNode, IJoinNode newNode);
        public abstract ItemList2<IJoinNode> GetChildren();
        public abstract bool IsLeaf();
        public abstract String GetAlias2();
        public abstract void Bind(IQueryContext context);
        public abstract IRowValue GetRow(IRowCollection rows);
        public abstract IRowNode[] GetArray();
        public abstract int GetIndex();
        public abstract int GetLevel();
        /// <summary>
        /// Holds references compared by identity in TryWriteValue; WriteValue adds without
        /// checking, so the same object can appear more than once.
        /// </summary>
        private ItemList2<Object> references = new ItemList2<Object>();
        protected QuerySource(String name, IRowNode parent)
            : base(null)
        {
            this.parent = parent;
            this.name = name;
        }
        /// <summary>
        /// If exactly one side has a null child list the result is false, and if both are null it
        /// is true. Otherwise the counts reported by Ux must agree, and then the children are
        /// compared in pairs by position with the same context. Order therefore matters: children
        /// [a, b] against [b, a] compares a with b first.
        /// </summary>
        public static bool AreEquivalent(IRowNode first, IRowNode second, IQueryContext context)
        {
            ItemList2<IJoinNode> firstChildren = first.GetChildren();
            ItemList2<IJoinNode> secondChildren = second.GetChildren();
            if ((firstChildren == null) ^ (secondChildren == null))
            {
                return false;
            }
            if (firstChildren == null && secondChildren == null)
            {
                return true;
            }
            if (firstChildren.Ux() != secondChildren.Ux())
            {
                return false;
            }
            for (int i = 0; i < firstChildren.Ux(); i++)
            {
                IJoinNode firstChild = firstChildren.VI(i);
                IJoinNode secondChild = secondChildren.VI(i);
                if (!firstChild.M(secondChild, context))
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// GetAlias2 is used for both the column name and the column alias; prefixing with "" turns
        /// a null alias into an empty string.
        /// </summary>
        protected ColumnInfo CreateColumnInfo(int index)
        {
            String ColumnName = "" + GetAlias2();
            String ColumnAlias = "" + GetAlias2();
            ColumnInfo info = new MetaInfo(index, "", "", ColumnName, ColumnAlias, GetText(), GetName2(), -99, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null);
            return info;
        }
        public bool IsExternal()
        {
            return false;
        }
        public bool IsDerived()
        {
            return false;
        }
        public void AddItem(IRowValue value)
        {
            item = value;
        }
        public IRowValue GetItem()
        {
            return item;
        }
        /// <summary>
        /// FetchColumn runs only on the first call, so later index and offset values do not change
        /// the fetched column. However, CreateFrom receives the current index each time. For
        /// example, a first call (2, 5) fetches the column; a later call (3, 0) reuses that column
        /// but builds the result with index 3.
        /// </summary>
        public ColumnInfo GetColumnInfo(int index, int offset)
        {
            if (columnInfo == null)
            {
                columnInfo = FetchColumn(index, offset);
            }
            return MetaInfo.CreateFrom(index, columnInfo.GetTableName(), columnInfo.GetTableAlias(), columnInfo.GetColumnName(), columnInfo.GetColumnAlias(), columnInfo);
        }
        public String GetText()
        {
            return name;
        }
        public IRowNode GetParent()
        {
            return parent;
        }
        public void WriteValue(Object reference)
        {
            references.Add(reference);
        }
        public void RemoveReference(Object reference)
        {
            references.Remove(reference);
        }
        /// <summary>
        /// Returns true only if this exact instance was recorded, because == on Object compares
        /// references. A null argument returns false even if null was recorded.
        /// </summary>
        public bool TryWriteValue(Object reference)
        {
            if (reference == null)
            {
                return false;
            }
            using (ItemEnumerator<Object> enumerator = references.A())
            {
                while (enumerator.MoveNext())
                {
                    Object v = enumerator.Current;
                    if (reference == v)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Returns true as soon as one element of the list was recorded; a null or empty list
        /// returns false.
        /// </summary>
        public bool TryWriteValues(ItemList2<Object> list)
        {
            if (list == null)
            {
                return false;
            }
            using (ItemEnumerator<Object> enumerator = list.A())
            {
                while (enumerator.MoveNext())
                {
                    Object current = enumerator.Current;
                    if (TryWriteValue(current))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// The text check runs first, so the children are compared only for nodes whose text passes
        /// StringUtil.TL.
        /// </summary>
        public bool Matches(IRowNode other, IQueryContext context)
        {
            if (StringUtil.TL(GetText(), other.GetText()) == false)
            {
                return false;
            }
            return QuerySource.AreEquivalent(this, other, context);
        }
        public IRowValue FindRow(IRowCollection rows)
        {
            if (item != null)
            {
                return item;
            }
            return ResolveElement(rows);
        }
        /// <summary>
        /// Does nothing here; a subclass can override it.
        /// </summary>
        public virtual void SetIndex(int index)
        {
        }
        public virtual void SetLevel(int level)
        {
        }
        public virtual String GetName2()
        {
            return GetText();
        }
        /// <summary>
        /// A node with no parent answers false by itself. Otherwise the parent's implementation
        /// decides, and the same holds for each state query below.
        /// </summary>
        public virtual bool IsRoot()
        {
            if (GetParent() != null)
            {
                return GetParent().IsRoot();
            }
            return false;
        }
        public virtual bool IsEmpty()
        {
            if (GetParent() != null)
            {
                return GetParent().IsEmpty();
            }
            return false;
        }
        public virtual bool IsVisible()
        {
            if (GetParent() != null)
            {
                return GetParent().IsVisible();
            }
            return false;
        }
        public virtual bool IsEnabled()
        {
            if (GetParent() != null)
            {
                return GetParent().IsEnabled();
            }
            return false;
        }
        public virtual bool IsSelected()
        {
            if (GetParent() != null)
            {
                return GetParent().IsSelected();
            }
            return false;
        }
        public virtual bool IsExpanded()
        {
            if (GetParent() != null)
            {
                return GetParent().IsExpanded();
            }
            return false;
        }
        public virtual bool HasChildren()
        {
            if (GetParent() != null)
            {
                return GetParent().HasChildren();
            }
            return false;
        }
        public virtual bool HasParent()
        {
            if (GetParent() != null)
            {
                return GetParent().HasParent();
            }
            return false;
        }
        /// <summary>
        /// Does nothing here, as does Detach; a subclass can override both.
        /// </summary>
        public virtual void SetState(RowSet rowSet)
        {
        }
        public virtual void Detach()
        {
        }
    }
}
