/*
 * Builds SQL expression tree nodes: a two-operand node, a three-valued boolean literal, a simple
 * trip flag that throws once set, and a family of row-value groups. BinaryNode resolves its left
 * and right children against a row and hands both results to an abstract combiner, with separate
 * paths for values and types. ExpressionGroup holds an ordered list of child values and plays two
 * roles. As an expression it visits its children and resolves them into a fresh shell from
 * CloneShell; as a row key it compares element by element. CompareRow indexes the counts and
 * weights arrays at every position, which Accept ensures by padding them. ExpandableGroup adds
 * frame expansion, where NextRow yields one row per frame index from zero up to its largest frame
 * count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// Base for expressions with at most two operand slots; subclasses decide how two operand
    /// results combine, separately for evaluated values and for type resolution.
    /// </summary>
    internal abstract class BinaryNode : ExpressionBase
    {
        private ChildNode left;

        private ChildNode right;
        /// <summary>
        /// Lazily built list of the non-null operands returned by GetTerms; each setter clears it
        /// so the next call rebuilds it from the current slots.
        /// </summary>
        private ItemList<ChildNode> terms;
        /// <summary>
        /// Receives the two operand results from EvaluateNodes, left first.
        /// </summary>
        protected abstract IComparableValue CombineNodes(IComparableValue first, IComparableValue second);
        /// <summary>
        /// Receives the two operand results from ResolveTypeWith, left first.
        /// </summary>
        protected abstract IComparableValue CombineValues(IComparableValue first, IComparableValue second);
        protected BinaryNode(string name, ICondition parent)
            : base(name, parent)
        {
        }
        internal void SetLeft(ChildNode node)
        {
            this.left = node;
            // Drops the cached list; without this GetTerms would keep returning the previous
            // operand.
            terms = null;
        }
        internal void SetRight(ChildNode node)
        {
            this.right = node;
            terms = null;
        }
        internal ChildNode GetLeft2()
        {
            return this.left;
        }
        internal ChildNode GetRight2()
        {
            return this.right;
        }
        /// <summary>
        /// Both slots are checked on their own, so a node sitting on both sides is replaced in
        /// both; a node in neither slot leaves this node unchanged.
        /// </summary>
        public override void ReplaceTerm(ChildNode oldTerm, ChildNode newTerm)
        {
            if (this.left == oldTerm)
            {
                SetLeft(newTerm);
            }
            if (this.right == oldTerm)
            {
                SetRight(newTerm);
            }
        }
        /// <summary>
        /// An empty slot counts as constant, so a node with no operands is constant; otherwise each
        /// present operand must report constant.
        /// </summary>
        public override bool IsConstant()
        {
            return (this.left == null || ((ICondition)this.left).IsConstant()) && (this.right == null || ((ICondition)this.right).IsConstant());
        }
        /// <summary>
        /// Visits the left operand before the right and skips empty slots.
        /// </summary>
        public override void Visit(IQueryContext context)
        {
            if (this.left != null)
            {
                this.left.Visit(context);
            }
            if (this.right != null)
            {
                this.right.Visit(context);
            }
        }
        /// <summary>
        /// Returns null rather than an empty list when both slots are empty, and in that case
        /// nothing is cached. Otherwise it returns the present operands in left-then-right order,
        /// kept until a setter runs; with only the right slot set, the list holds one entry.
        /// </summary>
        public override ItemList<ChildNode> GetTerms()
        {
            if (terms != null)
            {
                return terms;
            }
            if (this.left != null || this.right != null)
            {
                terms = new ItemList<ChildNode>();
                if (this.left != null)
                {
                    terms.Add(this.left);
                }
                if (this.right != null)
                {
                    terms.Add(this.right);
                }
            }
            return terms;
        }
        /// <summary>
        /// Both operands are required. Each is resolved against the row through ResolveResultType,
        /// and the two results go to CombineNodes.
        /// </summary>
        protected override IComparableValue EvaluateNodes(IRow row)
        {
            SqlFunctions.Assertions.Assert(this.left != null && this.right != null);
            return this.CombineNodes(((ICondition)this.left).ResolveResultType(row),
                ((ICondition)this.right).ResolveResultType(row));
        }
        /// <summary>
        /// Same shape as EvaluateNodes but runs each operand's ResolveTypeWith and hands the pair
        /// to CombineValues, keeping the type path apart from the value path.
        /// </summary>
        public override IComparableValue ResolveTypeWith(IRow row)
        {
            SqlFunctions.Assertions.Assert(this.left != null && this.right != null);
            return CombineValues(this.left.ResolveTypeWith(row),
                this.right.ResolveTypeWith(row));
        }
    }
    /// <summary>
    /// Three-valued boolean literal: a true or false value, or a null value meaning unknown, with
    /// the shared instances declared at the end of the class.
    /// </summary>
    internal class BooleanConstant : LiteralValue
    {
        /// <summary>
        /// Three-valued OR: any operand equal to True gives True, two operands equal to False give
        /// False, and everything else gives Unknown. For example, False with Unknown gives Unknown.
        /// </summary>
        public static BooleanConstant Or(IComparableValue first, IComparableValue second)
        {
            if (first.Equals(True) || second.Equals(True))
            {
                return True;
            }
            if (first.Equals(False) && second.Equals(False))
            {
                return False;
            }
            return Unknown;
        }
        /// <summary>
        /// Three-valued AND: True only when both operands equal True. Any operand equal to False
        /// gives False, so False AND Unknown is False; the rest give Unknown.
        /// </summary>
        public static BooleanConstant And(IComparableValue first, IComparableValue second)
        {
            if (first.Equals(True) && second.Equals(True))
            {
                return True;
            }
            if (first.Equals(False) || second.Equals(False))
            {
                return False;
            }
            return Unknown;
        }
		/// <summary>
		/// Builds the unknown state, with a null value and null text.
		/// </summary>
		private BooleanConstant() : base(null, null)
		{
		}
        /// <summary>
        /// Stores the value along with its lowercase text form.
        /// </summary>
        private BooleanConstant(bool value) : base(value, value ? "true" : "false")
        {
        }
		/// <summary>
		/// Unknown has no text of its own, so it prints as the shared null literal.
		/// </summary>
		public override string ToString()
		{
			if (this.GetValue() != null)
			{
				return base.ToString();
			}
			return LiteralValue.NullValue.ToString();
		}
        /// <summary>
        /// Always returns a new instance rather than one of the shared ones, carrying the same
        /// state; a null value copies to a new unknown.
        /// </summary>
        public override IComparableValue CopyValue()
        {
            object value = this.GetValue();
            if (value != null)
            {
                return new BooleanConstant((bool)value);
            }
            return new BooleanConstant();
        }
        /// <summary>
        /// One fixed code per state: 0 for false, int.MaxValue for true and -2147483647 for
        /// unknown, so the three states never share a code.
        /// </summary>
        public override int GetHashCode()
        {
            object value = this.GetValue();
            if (value != null)
            {
                if (!(bool)value)
                {
                    return 0;
                }
                return int.MaxValue;
            }
            return -2147483647;
        }
        /// <summary>
        /// Shared instances that Or and And both test against with Equals and return as results.
        /// </summary>
        public static BooleanConstant True = new BooleanConstant(true);
        public static BooleanConstant False = new BooleanConstant(false);
        public static BooleanConstant Unknown = new BooleanConstant();
    }
    /// <summary>
    /// Thrown by ReentryGuard.ThrowIfTripped; it carries no message or data.
    /// </summary>
    internal class GuardTrippedException : Exception
    {
        public GuardTrippedException()
        {
        }
    }
    /// <summary>
    /// A single flag that starts cleared: Trip sets it, ThrowIfTripped throws while it is set, and
    /// Reset clears it again.
    /// </summary>
    internal class ReentryGuard
    {
        private bool tripped;
        public void Trip()
        {
            tripped = true;
        }
        public void ThrowIfTripped()
        {
            if (tripped)
            {
                throw new GuardTrippedException();
            }
        }
        public void Reset()
        {
            tripped = false;
        }
        public ReentryGuard()
        {
        }
    }
    
    internal abstract partial class ExpressionGroup : TypeList, ChildNode, ICondition, IAliasable, IComparableValue, RowKey, IList<IComparableValue>, ICollection<IComparableValue>, IEnumerable<IComparableValue>, System.Collections.IEnumerable
    { object IComparableValue.GetValue() { return this.GetNullValue(); } void IComparableValue.StoreConverted(object v) { this.Touch(v); } void IComparableValue.UpdateValue(object v) { this.Touch(v); } int IComparableValue.Compare(IComparableValue o, IQuerySettings s) { return this.CompareTo(o, s); } bool IComparableValue.IsEqualTo(IComparableValue o, IQuerySettings s) { return this.CompareTo(o, s) == 0; } bool IComparableValue.IsNull() { return this.IsUnknown(); } int IComparableValue.GetTypeCode() { return this.Ensure(); } int IComparableValue.GetFormat() { return this.GetSentinel(); }
        /// <summary>
        /// Shared by all groups. Each constructor passes the current value to the base and then
        /// increments it, so groups get rising numbers in creation order.
        /// </summary>
        private static int instanceCount;
        private ICondition owner;
        private bool grouped;
        private string label;
        /// <summary>
        /// Per-position multipliers that CompareRow applies to the first differing element; may be
        /// null or short until Accept pads them.
        /// </summary>
        private int[] counts;
        /// <summary>
        /// Per-position multipliers that CompareRow applies on top of counts when either compared
        /// element is null.
        /// </summary>
        private int[] weights;
        /// <summary>
        /// Always builds the concrete ExpandableGroup; CloneShell and NextRow create new groups
        /// through it.
        /// </summary>
        public static ExpandableGroup Create(bool grouped, string label, ICondition owner, int[] counts, int[] weights)
        {
            return new ExpandableGroup(grouped, label, owner, counts, weights);
        }
        /// <summary>
        /// Stays -1 until SetRank stores a value.
        /// </summary>
        private int rank = -1;
        protected ExpressionGroup(string label, ICondition owner, bool grouped, int[] counts, int[] weights)
            : base(instanceCount++)
        {
            this.owner = owner;
            this.grouped = grouped;
            this.label = label;
            this.counts = counts;
            this.weights = weights;
        }
        protected ExpressionGroup(string label, ICondition owner)
            : this(label, owner, false, null, null)
        {
        }
        protected ExpressionGroup(string label, ICondition owner, bool grouped)
            : this(label, owner, grouped, null, null)
        {
        }
        /// <summary>
        /// Pads an array to CM() entries by copying the existing values and filling the rest with
        /// 1, which leaves a CompareRow result unscaled. An array already at least that long comes
        /// back as the same instance. Example: with CM() at 3, {2} becomes {2, 1, 1} and null
        /// becomes {1, 1, 1}.
        /// </summary>
        private int[] FillMissing(int[] values)
        {
            if (values == null || values.Length < CM())
            {
                int[] array = new int[CM()];
                int num = 0;
                if (values != null)
                {
                    for (; num < values.Length; num++)
                    {
                        array[num] = values[num];
                    }
                }
                for (; num < array.Length; num++)
                {
                    array[num] = 1;
                }
                return array;
            }
            return values;
        }
        protected bool IsGrouped()
        {
            return grouped;
        }
        protected int[] GetCounts()
        {
            return counts;
        }
        protected int[] GetWeights()
        {
            return weights;
        }
        /// <summary>
        /// Empty; the group's StoreConverted and UpdateValue route here, so storing a value into a
        /// group has no effect.
        /// </summary>
        public void Touch(object value)
        {
        }
        /// <summary>
        /// A null value never matches. Otherwise the first child whose ContainsAttached accepts the
        /// value ends the search with true; each child is cast to IAliasable, so a child that is
        /// not one throws.
        /// </summary>
        public bool ContainsMatch(object value)
        {
            if (value == null)
            {
                return false;
            }
            using (ItemEnumerator2<ChildNode> enumerator = this.GetChildren().i())
            {
                while (enumerator.MoveNext())
                {
                    IAliasable aliasable = (IAliasable)enumerator.Current;
                    if (aliasable.ContainsAttached(value))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// A null or empty list gives false; otherwise true as soon as any entry matches some
        /// child.
        /// </summary>
        public bool ContainsAnyMatch(ItemList<object> values)
        {
            if (values == null)
            {
                return false;
            }
            using (ItemEnumerator2<object> enumerator = values.i())
            {
                while (enumerator.MoveNext())
                {
                    object item = enumerator.Current;
                    if (this.ContainsMatch(item))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Makes an empty group with the same label and the very same counts and weights arrays,
        /// not copies, but with no owner. Resolve and EvaluateChildren fill it.
        /// </summary>
        public virtual RowKey CloneShell(bool isGrouped)
        {
            return Create(isGrouped, this.label, null, this.counts, this.weights);
        }
        public ICondition GetOwner()
        {
            return this.owner;
        }
        /// <summary>
        /// A null oldNode appends newNode. Otherwise the first element that is the same reference
        /// as oldNode is removed, and f is called with that index and newNode. The method returns
        /// at once so the enumerator is not advanced past the change; if nothing matches, the group
        /// stays as it was.
        /// </summary>
        public virtual void Replace(ChildNode oldNode, ChildNode newNode)
        {
            if (oldNode == null)
            {
                Add((IComparableValue)newNode);
                return;
            }
            int num = 0;
            using (ItemEnumerator2<IComparableValue> enumerator = this.i())
            {
                while (enumerator.MoveNext())
                {
                    if ((object)enumerator.Current == (object)oldNode)
                    {
                        ((IList<IComparableValue>)this).RemoveAt(num);
                        f(num, (IComparableValue)newNode);
                        return;
                    }
                    num++;
                }
            }
        }
        /// <summary>
        /// True for an empty group; otherwise each element, cast to ICondition, must report
        /// constant.
        /// </summary>
        public bool IsConstant()
        {
            using (ItemEnumerator2<IComparableValue> enumerator = this.i())
            {
                while (enumerator.MoveNext())
                {
                    if (!((ICondition)enumerator.Current).IsConstant())
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        public virtual bool IsTerminal()
        {
            return false;
        }
        public virtual bool HasOrder()
        {
            return false;
        }
        public bool IsAggregate()
        {
            return false;
        }
        public bool IsFixed()
        {
            return false;
        }
        /// <summary>
        /// This and HasParentGroup ask the owner and give false when there is none.
        /// </summary>
        public bool HasParent()
        {
            return this.GetOwner() != null && this.GetOwner().IsOuterJoined();
        }
        public bool HasParentGroup()
        {
            return this.GetOwner() != null && this.GetOwner().IsWindowed();
        }
        /// <summary>
        /// ExpandableGroup overrides this so that it means the group holds frame items.
        /// </summary>
        public virtual bool IsRepeated()
        {
            return this.GetOwner() != null && this.GetOwner().IsDeterministic();
        }
        public virtual void Bind(IHint hint)
        {
        }
        /// <summary>
        /// Pads counts and weights before visiting the children so that later CompareRow calls can
        /// index every position. A null or short array is replaced by a new one, so clones that
        /// shared the old array keep it.
        /// </summary>
        public virtual void Accept(IQueryContext context)
        {
            this.counts = this.FillMissing(this.counts);
            this.weights = this.FillMissing(this.weights);
            using (ItemEnumerator2<IComparableValue> enumerator = this.i())
            {
                while (enumerator.MoveNext())
                {
                    ((ChildNode)enumerator.Current).Visit(context);
                }
            }
        }
        /// <summary>
        /// Builds a new shell with this group's grouped flag and appends each child's
        /// ResolveResultType for the row, in order; this group itself is not changed.
        /// </summary>
        public virtual IComparableValue Resolve(IRow row)
        {
            RowKey result = this.CloneShell(this.grouped);
            using (ItemEnumerator2<IComparableValue> enumerator = this.i())
            {
                while (enumerator.MoveNext())
                {
                    IComparableValue value = ((ICondition)enumerator.Current).ResolveResultType(row);
                    result.AddItem(value);
                }
            }
            return result;
        }
        /// <summary>
        /// The group is its own value; Resolve and EvaluateChildren give the per-row results.
        /// </summary>
        public virtual IComparableValue Evaluate(IRow row)
        {
            return this;
        }
        /// <summary>
        /// Like Resolve, but it uses each child's ResolveTypeWith and always builds an ungrouped
        /// shell.
        /// </summary>
        public IComparableValue EvaluateChildren(IRow row)
        {
            RowKey result = this.CloneShell(false);
            using (ItemEnumerator2<IComparableValue> enumerator = this.i())
            {
                while (enumerator.MoveNext())
                {
                    IComparableValue current = enumerator.Current;
                    result.AddItem(((ChildNode)current).ResolveTypeWith(row));
                }
            }
            return result;
        }
        public void OnNameChanged(object value)
        {
        }
        public void OnOwnerChanged(object value)
        {
        }
        /// <summary>
        /// True when every element reports IsNull, and also for an empty group; a single non-null
        /// element gives false.
        /// </summary>
        public bool IsResolved()
        {
            using (ItemEnumerator2<IComparableValue> enumerator = this.i())
            {
                while (enumerator.MoveNext())
                {
                    if (!enumerator.Current.IsNull())
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Orders by the difference of the hash codes; WildcardGroup overrides this with 0, so only
        /// the elements decide there.
        /// </summary>
        protected virtual int CompareHash(IComparableValue other)
        {
            return this.GetHashCode() - other.GetHashCode();
        }
        /// <summary>
        /// A null other makes this group greater (int.MaxValue), and the same reference is equal.
        /// Otherwise a nonzero hash difference decides at once; only equal hashes lead to the
        /// element-by-element comparison over CM() positions, where the first nonzero result wins.
        /// The other value is cast to RowKey.
        /// </summary>
        public virtual int CompareTo(IComparableValue other, IQuerySettings settings)
        {
            if (other == null)
            {
                return 2147483647;
            }
            if (this == other)
            {
                return 0;
            }
            int num = CompareHash(other);
            if (num != 0)
            {
                return num;
            }
            RowKey rowKey = (RowKey)other;
            for (int i = 0; i < this.CM(); i++)
            {
                IComparableValue value = this.hx(i);
                IComparableValue otherValue = rowKey.hx(i);
                int num2 = value.Compare(otherValue, settings);
                if (num2 != 0)
                {
                    return num2;
                }
            }
            return 0;
        }
        /// <summary>
        /// Unlike CompareTo, this does no hash check. The first differing element's result is
        /// scaled by counts[i], and also by weights[i] when either side is null. Example: a raw -1
        /// at position 1, with counts {1, 3}, weights {1, 2} and one side null, gives -1*3*2 = -6.
        /// If every position is equal, ungrouped groups fall back to the difference of GetMinimum,
        /// while grouped ones are equal.
        /// </summary>
        public virtual int CompareRow(RowKey other, IQuerySettings settings)
        {
            if (other == null)
            {
                return 2147483647;
            }
            if (this == other)
            {
                return 0;
            }
            for (int i = 0; i < this.CM(); i++)
            {
                IComparableValue value = this.hx(i);
                IComparableValue otherValue = other.hx(i);
                int num = value.Compare(otherValue, settings);
                if (num != 0)
                {
                    num *= this.counts[i];
                    if (otherValue.IsNull() || value.IsNull())
                    {
                        num *= this.weights[i];
                    }
                    return num;
                }
            }
            if (!this.grouped)
            {
                return this.GetMinimum() - other.GetMinimum();
            }
            return 0;
        }
        /// <summary>
        /// Reports the Null data type code, which is what the group's GetTypeCode returns.
        /// </summary>
        public int Ensure()
        {
            return SqlFunctions.DataValue.DataType.Null.GetCode();
        }
        /// <summary>
        /// Backs the group's GetFormat.
        /// </summary>
        public int GetSentinel()
        {
            return -99;
        }
        /// <summary>
        /// Builds a new list on each call, so changing it does not affect the group; each element
        /// is cast to ChildNode.
        /// </summary>
        public ItemList<ChildNode> GetChildren()
        {
            ItemList<ChildNode> children = new ItemList<ChildNode>();
            using (ItemEnumerator2<IComparableValue> enumerator = this.i())
            {
                while (enumerator.MoveNext())
                {
                    IComparableValue current = enumerator.Current;
                    children.Add((ChildNode)current);
                }
            }
            return children;
        }
        public string GetAlias3()
        {
            return null;
        }
		public string GetDescription()
		{
			return null;
		}
        public int GetRank()
        {
            return this.rank;
        }
        public virtual void SetRank(int value)
        {
            this.rank = value;
        }
        public void SetDepthHint(int value)
        {
        }
        public int GetMaxValue()
        {
            return 2147483647;
        }
        /// <summary>
        /// An index outside 0..CM()-1 describes the group as a whole. It passes the description
        /// (empty text when null), the label, the alias and CM() into a MetaInfo. An index in range
        /// hands off to that element, which is asked for its own index 0.
        /// </summary>
        public virtual ColumnInfo GetColumnInfo(int ordinal, int index)
        {
            if (index < 0 || index >= this.CM())
            {
                string text = this.GetDescription();
                if (text == null)
                {
                    text = "";
                }
                return new MetaInfo(ordinal, "",
					"", text, text, this.GetLabel(), this.GetAlias3(),
					13, 0, this.CM(), 0, 0, false, false, false, true, true, false, false,
					null, null, null);
            }
            return ((ChildNode)this.hx(index)).GetColumnInfo(ordinal, 0);
        }
        public string GetLabel()
        {
            return this.label;
        }
        /// <summary>
        /// Collects the children of each child into one list, in child order, and passes it to f
        /// with typeof(ICondition).
        /// </summary>
        public virtual ICondition[] GetNodes()
        {
            ItemList<ICondition> nodes = new ItemList<ICondition>();
            int num = 0;
            using (ItemEnumerator2<ChildNode> enumerator = this.GetChildren().i())
            {
                while (enumerator.MoveNext())
                {
                    ICondition[] array = ((ICondition)enumerator.Current).GetChildren();
                    foreach (ICondition item in array)
                    {
                        nodes.Add(item);
                    }
                    num += array.Length;
                }
            }
            return nodes.f(typeof(ICondition));
        }
        /// <summary>
        /// The label must pass StringUtil2.ch against the other node's source name before
        /// AreEquivalent is consulted at all.
        /// </summary>
        public bool MatchesNode(ICondition other, IQueryContext context)
        {
            if (!StringUtil2.ch(this.GetLabel(), other.GetSourceName()))
            {
                return false;
            }
            return ExpressionNode.AreEquivalent(this, other, context);
        }
        public void SetItemHint(IComparableValue value)
        {

        }
        /// <summary>
        /// Backs the group's GetValue, so a group always reports a null value.
        /// </summary>
        public IComparableValue GetNullValue()
        {
            return null;
        }
        public virtual bool IsUnknown()
        {
            return false;
        }
        public bool IsCorrelated()
        {
            return false;
        }
        /// <summary>
        /// Stores both arrays as given, without padding; a later Accept pads them.
        /// </summary>
        public void SetCounts(int[] newCounts, int[] newWeights)
        {
            this.counts = newCounts;
            this.weights = newWeights;
        }
        public virtual void BindHandle(IHint hint)
        {
        }
        public virtual void Refresh()
        {
        }
    }
    /// <summary>
    /// Group that keeps query settings for Equals and sends rank changes to its owner.
    /// </summary>
    internal class RowValue : ExpressionGroup
    {
        public static string RowValueTag = "ROWVALUE";
        private IQuerySettings settings;
        public RowValue(string label, ICondition owner, IQuerySettings settings)
            : base(label, owner)
        {
            this.settings = settings;
        }
        /// <summary>
        /// With an owner, the value goes to the owner's SetLength and this group's rank stays
        /// unchanged; only an ownerless row stores it.
        /// </summary>
        public override void SetRank(int value)
        {
            if (this.GetOwner() != null)
            {
                this.GetOwner().SetLength(value);
                return;
            }
            base.SetRank(value);
        }
		/// <summary>
		/// Equality means CompareTo returns 0 under the stored settings. A null obj is unequal
		/// because CompareTo returns int.MaxValue, and an obj that is not an IComparableValue fails
		/// the cast.
		/// </summary>
		public override bool Equals(object obj)
		{
			return this.CompareTo((IComparableValue)obj, this.settings) == 0;
		}
		/// <summary>
		/// Keeps the inherited hash; because CompareTo checks the hash difference before the
		/// elements, two rows are Equal only when their hashes match.
		/// </summary>
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
    }
    /// <summary>
    /// Row with no label and no owner whose comparison can leave out positions.
    /// </summary>
    internal sealed class MaskedRowValue : RowValue
    {
        private int[] mask;
        public MaskedRowValue(IQuerySettings settings, int[] mask)
            : base("", null, settings)
        {
            this.mask = mask;
        }
        public MaskedRowValue(IQuerySettings settings)
            : this(settings, null)
        {
        }
        /// <summary>
        /// The mask applies only when its length equals CM(); otherwise the inherited
        /// hash-then-elements comparison runs. With a matching mask the hashes are ignored and
        /// positions whose mask is 0 are skipped. Example: mask {1, 0} compares only position 0, so
        /// rows (5, 7) and (5, 9) are equal.
        /// </summary>
        public override int CompareTo(IComparableValue other, IQuerySettings settings)
        {
            if (this.mask == null || this.mask.Length != CM())
            {
                return base.CompareTo(other, settings);
            }
            if (other == null)
            {
                return 2147483647;
            }
            if (this == other)
            {
                return 0;
            }
            RowKey rowKey = (RowKey)other;
            for (int i = 0; i < this.CM(); i++)
            {
                if (this.mask[i] != 0)
                {
                    IComparableValue value = this.hx(i);
                    IComparableValue otherValue = rowKey.hx(i);
                    int num = value.Compare(otherValue, settings);
                    if (num != 0)
                    {
                        return num;
                    }
                }
            }
            return 0;
        }
    }
    /// <summary>
    /// Ownerless row value that can also serve as an IRow and a MatchValue; all of its behavior is
    /// inherited.
    /// </summary>
    internal sealed class RowValueRef : RowValue, MatchValue, IRow, IList<IComparableValue>, ICollection<IComparableValue>, System.Collections.IEnumerable, IEnumerable<IComparableValue>, IComparableValue
    {
        public RowValueRef(string label, IQuerySettings settings)
            : base(label, null, settings)
        {
        }
    }
    /// <summary>
    /// Ungrouped group with an owner and no counts or weights until Accept pads them.
    /// </summary>
    internal sealed class ValueList : ExpressionGroup
    {
        public ValueList(string label, ICondition owner)
            : base(label, owner)
        {
        }
    }
    /// <summary>
    /// Group whose frame items can expand into several rows through NextRow.
    /// </summary>
    internal class ExpandableGroup : ExpressionGroup, IValueChain, RowKey, IList<IComparableValue>, ICollection<IComparableValue>, System.Collections.IEnumerable, IEnumerable<IComparableValue>, IComparableValue
    {
        /// <summary>
        /// Largest SI() of any IFrame passed to AddItem; a pass of NextRow yields at most this many
        /// rows.
        /// </summary>
        private int maxFrames;
        /// <summary>
        /// Frame index that the next NextRow call will produce; set back to zero by a restart.
        /// </summary>
        private int frameIndex;
        private bool hasFrames;
        public ExpandableGroup(bool grouped, string label, ICondition owner, int[] counts, int[] weights)
            : base(label, owner, grouped, counts, weights)
        {
        }
        protected ExpandableGroup(string label, ICondition owner)
            : base(label, owner)
        {
        }
        /// <summary>
        /// Tracks frames only for items added here, keeping the largest frame count seen.
        /// </summary>
        public override void AddItem(IComparableValue item)
        {
            base.AddItem(item);
            if (item is IFrame)
            {
                hasFrames = true;
                int frameCount = ((IFrame)item).SI();
                if (this.maxFrames < frameCount)
                {
                    this.maxFrames = frameCount;
                }
            }
        }
        /// <summary>
        /// Only hasFrames is updated here; maxFrames is set only by AddItem.
        /// </summary>
        public override void Replace(ChildNode oldNode, ChildNode newNode)
        {
            base.Replace(oldNode, newNode);
            this.hasFrames |= newNode is WindowFunctionBase;
        }
        public override bool IsRepeated()
        {
            return hasFrames;
        }
        /// <summary>
        /// Without frames the group is a single row: a restart returns the group itself, and any
        /// other call returns null. With frames, each call produces the row for the current frame
        /// index and moves past it. Frames where a frame item's Sq() is true are skipped, and null
        /// comes back once frameIndex reaches maxFrames. Example: with maxFrames 3 and none
        /// skipped, a restart and two more calls return three rows, and a fourth call returns null.
        /// </summary>
        public IValueChain NextRow(bool restart)
        {
            if (!this.IsRepeated())
            {
                if (!restart)
                {
                    return null;
                }
                return this;
            }
            else
            {
                if (restart)
                {
                    this.frameIndex = 0;
                }
                if (this.frameIndex >= this.maxFrames)
                {
                    return null;
                }
                // A single frame needs no copy, so the group stands in for its own row; with more
                // frames, one new group per call is reused across skipped frames.
                bool cloned = this.maxFrames > 1;
                ExpandableGroup template = cloned ? ExpressionGroup.Create(IsGrouped(), this.GetLabel(), GetOwner(), GetCounts(), GetWeights()) : this;
                ExpandableGroup row;
                do
                {
                    row = template;
                    if (cloned)
                    {
                        // Empties items left from a frame that was abandoned part way through.
                        row.Clear();
                    }
                    using (ItemEnumerator2<IComparableValue> enumerator = this.i())
                    {
                        while (enumerator.MoveNext())
                        {
                            IComparableValue current = enumerator.Current;
                            IComparableValue value = current;
                            if (current is IFrame)
                            {
                                IFrame frame = (IFrame)current;
                                // Each frame item contributes Cp at the current index, and plain
                                // items are copied unchanged.
                                value = frame.Cp(this.frameIndex);
                                if (frame.Sq())
                                {
                                    // This frame yields no row, so the loop goes on to the next
                                    // index if one is left.
                                    row = null;
                                    break;
                                }
                            }
                            if (cloned)
                            {
                                row.AddItem(value);
                            }
                        }
                    }
                    // Advances past the returned frame too, so the next call starts at the
                    // following one.
                    this.frameIndex++;
                }
                while (this.frameIndex < this.maxFrames && row == null);
                return row;
            }
        }
        /// <summary>
        /// Does nothing without a hint or frames. Otherwise, for each chain from hint.hZ() that
        /// holds a frame item whose Sq() is true, it calls Cy on hint.hM(chain), once per chain.
        /// </summary>
        public override void BindHandle(IHint hint)
        {
            if (hint == null || !this.IsRepeated())
            {
                return;
            }
            foreach (IValueChain chain in hint.hZ())
            {
                foreach (IComparableValue value in chain)
                {
                    if (value is IFrame && ((IFrame)value).Sq())
                    {
                        hint.hM(chain).Cy();
                        break;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Grouped, label-less and ownerless group that compares only by its elements.
    /// </summary>
    internal class WildcardGroup : ExpandableGroup
    {
        public WildcardGroup()
            : base(true, "", null, null, null)
        {
        }
        /// <summary>
        /// Swaps the count- and weight-scaled comparison for CompareTo, so no multipliers or
        /// GetMinimum tie-break apply; with CompareHash at 0, ordering rests only on the elements.
        /// </summary>
        public override int CompareRow(RowKey other, IQuerySettings settings)
        {
            return this.CompareTo((IComparableValue)other, settings);
        }
        protected override int CompareHash(IComparableValue other)
        {
            return 0;
        }
        /// <summary>
        /// Nested wildcard groups go through Add and bypass the frame tracking in
        /// ExpandableGroup.AddItem; other items get that tracking as usual.
        /// </summary>
        public override void AddItem(IComparableValue item)
        {
            if (item is WildcardGroup)
            {
                Add(item);
                return;
            }
            base.AddItem(item);
        }
    }
}
