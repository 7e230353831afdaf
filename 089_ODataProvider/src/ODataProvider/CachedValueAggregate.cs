/*
 * Aggregate and window functions built on AT, each pairing a state object with an Evaluate that
 * folds one row's value into it. CreateState reuses the row stored at the given index of the
 * supplied collection when there is one; otherwise it builds a fresh state of the function's own
 * type, which Evaluate and Accumulate later cast back to. Evaluate may depend on the isNewGroup,
 * peers and rowNumber arguments as well as the value. CachedValueAggregate and FirstValueAggregate
 * add an Accumulate override that transforms a non-null state. ProductAggregate's subclasses vary
 * that step through the GetLongValue and GetValue hooks.
 */
using EvdeFen.Sql;

namespace ODataProvider
{
    /// <summary>
    /// Its Accumulate passes the state and GetLongValue(state) to AppConfig.w and stores GetValue
    /// of the result back into the state. Subclasses therefore change the count and the
    /// post-processing without touching Evaluate.
    /// </summary>
    internal class CachedValueAggregate : TypedAggregate
    {
        /// <summary>
        /// -99 marks that GetKind has not been computed yet; once computed, the field holds 7 or 8.
        /// </summary>
        private int cachedKind = -99;

        public CachedValueAggregate(ColumnInfo column, IQueryContext context) : base(column, context)
        {
        }

        protected virtual long GetLongValue(Ay state)
        {
            return state.f();
        }

        protected virtual object GetValue(IRowValue value)
        {
            return value.GetValue();
        }

        public override IRowValue Accumulate(Ay state)
        {
            // A null state, or one holding SQL null, is returned untouched, so it stays null.
            if (state == null || state.IsNull())
            {
                return state;
            }
            IRowValue average = AppConfig.w(state, GetLongValue(state));
            state.SetValue(this.GetValue(average));
            return state;
        }

        /// <summary>
        /// The kind is computed once from the base and cached. Kind 7 passes through and every
        /// other kind becomes 8.
        /// </summary>
        public override int GetKind()
        {
            if (cachedKind != -99)
            {
                return cachedKind;
            }
            int kind = base.GetKind();
            cachedKind = kind == 7 ? 7 : 8;
            return cachedKind;
        }
    }

    /// <summary>
    /// On each row, writes the int form of the state's f() back into the state. When CreateState
    /// was last called with the flag set, rows leave the state alone.
    /// </summary>
    internal class RowIndexFunction : AT
    {
        /// <summary>
        /// Set by the most recent CreateState call and read by every later Evaluate, so it is
        /// shared by all states this instance creates.
        /// </summary>
        private bool passThrough;

        public RowIndexFunction(IQueryContext context) : base(null, context)
        {
        }

        /// <summary>
        /// Narrows the long returned by f() to int; RowIndexValueFunction overrides this to keep
        /// the long.
        /// </summary>
        protected virtual object GetOffsetValue(Ay state)
        {
            return (int)state.f();
        }

        public override Ay CreateState(IRowCollection rows, int index, bool flag)
        {
            passThrough = flag;
            if (rows.Count > index)
            {
                return (Ay)(object)rows.GetRowAt(index);
            }
            // Without a stored row at that index, the state starts as a US holding 0.
            return new US((object)0);
        }

        public override IRowValue Evaluate(Ay state, IRowValue value, ItemList2<IRowValue> arguments, int peers, bool isNewGroup, int rowNumber)
        {
            if (passThrough)
            {
                return state;
            }
            // d() runs before the value is read, so the stored value is f() as it stands after
            // that call.
            state.d();
            state.SetValue(GetOffsetValue(state));
            return state;
        }

        public override bool SupportsWindow()
        {
            return true;
        }

        public override int GetTypeCode()
        {
            return 11;
        }
    }

    internal class RowIndexValueFunction : RowIndexFunction
    {
        public RowIndexValueFunction(IQueryContext context) : base(context)
        {
        }

        /// <summary>
        /// Returns f() without narrowing, so values beyond int range are kept, and GetTypeCode
        /// reports 12 instead of 11.
        /// </summary>
        protected override object GetOffsetValue(Ay state)
        {
            return state.f();
        }

        public override int GetTypeCode()
        {
            return 12;
        }
    }

    /// <summary>
    /// Leaves the state exactly as created; row values never change it.
    /// </summary>
    internal class PassThroughAggregate : AT
    {
        public PassThroughAggregate(ColumnInfo column, IQueryContext context) : base(column, context)
        {
        }

        public override IRowValue Evaluate(Ay state, IRowValue value, ItemList2<IRowValue> arguments, int peers, bool isNewGroup, int rowNumber)
        {
            return state;
        }
    }

    internal class MinAggregate : AT
    {
        public MinAggregate(ColumnInfo column, IQueryContext context) : base(column, context)
        {
        }

        public override IRowValue Evaluate(Ay state, IRowValue value, ItemList2<IRowValue> arguments, int peers, bool isNewGroup, int rowNumber)
        {
            IRowValue result, chosen;
            // The stored value is kept when CompareTo reports it at or above the new value;
            // otherwise the new value is taken, and a null state always takes it. Ties keep the
            // stored value.
            if (!state.IsNull())
            {
                if (state.CompareTo(value, P()) >= 0)
                {
                    IRowValue current = state;
                    chosen = current;
                }
                else
                {
                    chosen = value;
                }
            }
            else
            {
                chosen = value;
            }
            result = chosen;
            // Only the raw value is copied in, so the same state object is reused across rows.
            state.SetValue(result.GetValue());
            return state;
        }

        public override bool SupportsWindow()
        {
            return true;
        }
    }

    internal class FirstValueAggregate : CachedValueAggregate
    {
        /// <summary>
        /// Records, for all later rows, whether the first non-null value's key kind is one of the
        /// listed kinds.
        /// </summary>
        private bool isTracked;
        /// <summary>
        /// Makes the kind check run only once, on the first non-null value this instance sees.
        /// </summary>
        private bool firstCall = true;

        public FirstValueAggregate(ColumnInfo column, IQueryContext context) : base(column, context)
        {
        }

        public override Ay CreateState(IRowCollection rows, int index, bool flag)
        {
            if (rows.Count > index)
            {
                return (Ay)(object)rows.GetRowAt(index);
            }
            // AA is the fallback state, and Accumulate depends on it through its cast.
            return new AA();
        }

        public override IRowValue Evaluate(Ay state, IRowValue value, ItemList2<IRowValue> arguments, int peers, bool isNewGroup, int rowNumber)
        {
            // The key kind of the first non-null value decides, once, whether values are stored at
            // all. If it is not one of the seven listed kinds, the state is never set.
            if (firstCall && !value.IsNull())
            {
                int kind = value.GetKeyIndex();
                isTracked = kind == AppConfig.KeyKind.v.S() || kind == AppConfig.KeyKind.O.S() || kind == AppConfig.KeyKind.B.S() || kind == AppConfig.KeyKind.oz.S() || kind == AppConfig.KeyKind.h.S() || kind == AppConfig.KeyKind.J.S() || kind == AppConfig.KeyKind.u.S();
                firstCall = false;
            }
            // While tracked, every value overwrites the state, null ones included, so the state
            // holds the value from the latest Evaluate call.
            if (isTracked)
            {
                state.SetValue(value);
            }
            return state;
        }

        public override IRowValue Accumulate(Ay state)
        {
            // A non-null state must be an AA, whether it was built by CreateState's fallback or
            // stored in the row collection, because it is cast and finalized with S(GetKind(),
            // P()).
            if (state == null || state.IsNull())
            {
                return state;
            }
            ((AA)(object)state).S(GetKind(), P());
            return state;
        }
    }

    internal class MaxAggregate : AT
    {
        public MaxAggregate(ColumnInfo column, IQueryContext context) : base(column, context)
        {
        }

        public override IRowValue Evaluate(Ay state, IRowValue value, ItemList2<IRowValue> arguments, int peers, bool isNewGroup, int rowNumber)
        {
            IRowValue result, chosen;
            // The stored value is kept when CompareTo reports it at or below the new value;
            // otherwise the new value is taken, and a null state always takes it. Ties keep the
            // stored value.
            if (!state.IsNull())
            {
                if (state.CompareTo(value, P()) <= 0)
                {
                    IRowValue current = state;
                    chosen = current;
                }
                else
                {
                    chosen = value;
                }
            }
            else
            {
                chosen = value;
            }
            result = chosen;
            state.SetValue(result.GetValue());
            return state;
        }

        public override bool SupportsWindow()
        {
            return true;
        }
    }

    internal class NtileFunction : AT
    {
        public NtileFunction(ColumnInfo column, IQueryContext context) : base(column, context)
        {
        }

        public override Ay CreateState(IRowCollection rows, int index, bool flag)
        {
            if (rows.Count > index)
            {
                return (Ay)(object)rows.GetRowAt(index);
            }
            // The NTILE fallback state starts as an AU holding 1.
            return new AU(1L);
        }

        public override void ValidateArguments(string name, IRowNode argument, IRowNode partition, IRowNode over)
        {
            // Without an OVER node, the function name is passed to AT.R.
            if (over == null)
            {
                AT.R(name);
            }
            // The argument must be a leaf AliasedTableExpression; anything else is rejected before
            // evaluation.
            if (!(argument is AliasedTableExpression) || !argument.IsLeaf())
            {
                throw new System.Exception("Only an outer scope or standalone expressions and sub-queries are allowed in the function 'NTILE'");
            }
        }

        public override IRowValue Evaluate(Ay state, IRowValue value, ItemList2<IRowValue> arguments, int peers, bool isNewGroup, int rowNumber)
        {
            // The sort index must be 11 or 12, and the value is read as int or long respectively.
            // NTILE(4) with an int constant gives 4 buckets, while 0 or a negative count throws.
            int kind = value.GetSortIndex();
            if (kind != 11 && kind != 12)
            {
                throw new System.Exception("Only constant integer value is allowed in the 'NTILE' argument.");
            }
            long buckets = kind == 11 ? (int)value.GetValue() : (long)value.GetValue();
            if (buckets <= 0)
            {
                throw new System.Exception("Function 'NTILE' takes only positive integer values");
            }
            ((AU)(object)state).I(buckets, rowNumber, isNewGroup);
            // The same state is returned after AU.I has received the bucket count, the row number
            // and the new-group flag.
            return state;
        }
    }

    internal class CountAggregate : AT
    {
        public CountAggregate(ColumnInfo column, IQueryContext context) : base(column, context)
        {
        }

        public override Ay CreateState(IRowCollection rows, int index, bool flag)
        {
            if (rows.Count > index)
            {
                return (Ay)(object)rows.GetRowAt(index);
            }
            // The COUNT fallback state starts as an Am holding 0.
            return new Am(0d);
        }

        public override void ValidateArguments(string name, IRowNode argument, IRowNode partition, IRowNode over)
        {
            if (over == null)
            {
                AT.R(name);
            }
        }

        /// <summary>
        /// Every row goes to Am.i with its row number, the new-group flag and whether peers is
        /// nonzero; the value itself is never read, so null rows count as well.
        /// </summary>
        public override IRowValue Evaluate(Ay state, IRowValue value, ItemList2<IRowValue> arguments, int peers, bool isNewGroup, int rowNumber)
        {
            ((Am)(object)state).i(rowNumber, isNewGroup, peers != 0);
            return state;
        }

        public override bool SupportsWindow()
        {
            return true;
        }

        /// <summary>
        /// The kind is fixed at 8, whatever the column.
        /// </summary>
        public override int GetKind()
        {
            return 8;
        }
    }

    internal class DistributionFunction : AT
    {
        /// <summary>
        /// Selects the fallback state type: iO when false, iw when true.
        /// </summary>
        private bool descending;

        public DistributionFunction(ColumnInfo column, IQueryContext context, bool descending) : base(column, context)
        {
            this.descending = descending;
        }

        public override void ValidateArguments(string name, IRowNode argument, IRowNode partition, IRowNode over)
        {
            if (over == null)
            {
                AT.R(name);
            }
        }

        public override Ay CreateState(IRowCollection rows, int index, bool flag)
        {
            if (rows.Count > index)
            {
                return (Ay)(object)rows.GetRowAt(index);
            }
            return !descending ? (Ay)new iO() : (Ay)new iw();
        }

        /// <summary>
        /// The state is always cast to iO, so every state reaching here must be an iO or derive
        /// from it. That includes iw and the iG created by the subclass.
        /// </summary>
        public override IRowValue Evaluate(Ay state, IRowValue value, ItemList2<IRowValue> arguments, int peers, bool isNewGroup, int rowNumber)
        {
            ((iO)(object)state).z(peers, isNewGroup, P());
            return state;
        }

        public override int GetTypeCode()
        {
            return 12;
        }
    }

    internal class DescendingDistributionFunction : DistributionFunction
    {
        public DescendingDistributionFunction(ColumnInfo column, IQueryContext context) : base(column, context, true)
        {
        }

        /// <summary>
        /// Creates iG as the fallback state in place of the base class's choice.
        /// </summary>
        public override Ay CreateState(IRowCollection rows, int index, bool flag)
        {
            if (rows.Count > index)
            {
                return (Ay)(object)rows.GetRowAt(index);
            }
            return new iG();
        }
    }

    /// <summary>
    /// Takes the square root of the value DecrementingAggregate's Accumulate produces, where the
    /// count is reduced by one.
    /// </summary>
    internal class SqrtRoundingFunction : DecrementingAggregate
    {
        public SqrtRoundingFunction(ColumnInfo column, IQueryContext context) : base(column, context)
        {
        }

        protected override object GetValue(IRowValue value)
        {
            return SquareRoot(value);
        }
    }

    /// <summary>
    /// Takes the same square root, but over ProductAggregate's Accumulate, which uses the full
    /// count.
    /// </summary>
    internal class SqrtDecimalFunction : ProductAggregate
    {
        public SqrtDecimalFunction(ColumnInfo column, IQueryContext context) : base(column, context)
        {
        }

        protected override object GetValue(IRowValue value)
        {
            return SquareRoot(value);
        }
    }

    internal class ConditionalAggregate : AT
    {
        public ConditionalAggregate(ColumnInfo column, IQueryContext context) : base(column, context)
        {
        }

        public override Ay CreateState(IRowCollection rows, int index, bool flag)
        {
            if (rows.Count > index)
            {
                return (Ay)(object)rows.GetRowAt(index);
            }
            return new AQ();
        }

        public override IRowValue Evaluate(Ay state, IRowValue value, ItemList2<IRowValue> arguments, int peers, bool isNewGroup, int rowNumber)
        {
            // Null values are skipped; only non-null values reach AQ.D together with the full
            // argument list.
            if (value.IsNull())
            {
                return state;
            }
            ((AQ)(object)state).D(value, arguments, P());
            return state;
        }
    }

    internal class TypedAggregate : AT
    {
        public TypedAggregate(ColumnInfo column, IQueryContext context) : base(column, context)
        {
        }

        /// <summary>
        /// The first value seeds a null state; each later value is merged with the state through
        /// AppConfig.A, with the state passed first.
        /// </summary>
        public override IRowValue Evaluate(Ay state, IRowValue value, ItemList2<IRowValue> arguments, int peers, bool isNewGroup, int rowNumber)
        {
            if (state.IsNull())
            {
                object raw = value.GetValue();
                // Narrow integer kinds are widened when seeding: oz and u become long and J
                // becomes int, so a stored short 7 becomes long 7. These casts require the boxed
                // value to be exactly int, short or byte respectively.
                if (value.GetKeyIndex() == AppConfig.KeyKind.oz.S())
                {
                    raw = (long)(int)raw;
                }
                else if (value.GetKeyIndex() == AppConfig.KeyKind.u.S())
                {
                    raw = (long)(short)raw;
                }
                else if (value.GetKeyIndex() == AppConfig.KeyKind.J.S())
                {
                    raw = (int)(byte)raw;
                }
                state.SetValue(raw);
            }
            else
            {
                state.SetValue(AppConfig.A((IRowValue)state, value, P()).GetValue());
            }
            // d() runs after every row, whether the row seeded the state or was merged into it.
            state.d();
            return state;
        }

        /// <summary>
        /// Maps kind 2 to 11 and kinds 10 and 11 to 12, leaving the rest unchanged. The mapping is
        /// applied once, so 2 ends as 11, not 12.
        /// </summary>
        public override int GetKind()
        {
            int kind = base.GetKind();
            if (kind == 2)
            {
                return 11;
            }
            if (kind == 10 || kind == 11)
            {
                return 12;
            }
            return kind;
        }

        /// <summary>
        /// The incoming flag is ignored: the base receives true for every kind except 7.
        /// </summary>
        public override int GetWidth(int kind, bool flag)
        {
            return base.GetWidth(kind, !(kind == 7));
        }

        public override int GetWidthRange(int kind, int width, bool flag)
        {
            return base.GetWidthRange(kind, width, !(kind == 7));
        }

        public override bool SupportsWindow()
        {
            return true;
        }
    }

    /// <summary>
    /// Uses f() minus one as the count for Accumulate, so five rows give 4 and a single row gives
    /// 0.
    /// </summary>
    internal class DecrementingAggregate : ProductAggregate
    {
        public DecrementingAggregate(ColumnInfo column, IQueryContext context) : base(column, context)
        {
        }

        protected override long GetLongValue(Ay state)
        {
            return state.f() - 1;
        }
    }

    /// <summary>
    /// Running accumulation over an AP. Each row updates a value that AP holds through K and B, and
    /// adds the product of two AppConfig.Q differences into the state.
    /// </summary>
    internal class ProductAggregate : CachedValueAggregate
    {
        public ProductAggregate(ColumnInfo column, IQueryContext context) : base(column, context)
        {
        }

        public override Ay CreateState(IRowCollection rows, int index, bool flag)
        {
            if (rows.Count > index)
            {
                return (Ay)(object)rows.GetRowAt(index);
            }
            return new AP();
        }

        public override IRowValue Evaluate(Ay state, IRowValue value, ItemList2<IRowValue> arguments, int peers, bool isNewGroup, int rowNumber)
        {
            AP accumulator = (AP)(object)state;
            // The count is f() plus one, so the current row is included; the first row uses 1.
            long count = accumulator.f();
            count++;
            IRowValue mean = accumulator.K();
            // Order matters here. delta is taken against the held value before B stores the
            // updated one, and newDelta is taken after; swapping these steps changes the product.
            IRowValue delta = AppConfig.Q(value, mean, P());
            mean = AppConfig.A(mean, AppConfig.w(delta, count), P());
            accumulator.B(mean);
            IRowValue newDelta = AppConfig.Q(value, mean, P());
            object first = delta.GetValue();
            object second = newDelta.GetValue();
            IRowValue product;
            if (first is decimal && second is decimal)
            {
                product = new ValueHolder((object)((decimal)first * (decimal)second));
            }
            else
            {
                double firstValue = first is decimal ? decimal.ToDouble((decimal)first) : (double)first;
                double secondValue = second is decimal ? decimal.ToDouble((decimal)second) : (double)second;
                product = new ValueHolder((object)(firstValue * secondValue));
            }
            // The first product seeds a null state; later products are combined with it through
            // AppConfig.A.
            state.SetValue(state.IsNull() ? product.GetValue() : AppConfig.A((IRowValue)state, product, P()).GetValue());
            state.d();
            return state;
        }

        protected override object GetValue(IRowValue value)
        {
            return value.GetValue();
        }

        /// <summary>
        /// Null stays null. A decimal goes through double Math.Sqrt and back, so its precision is
        /// limited to double's: 2.25m gives 1.5m. Other values must be boxed doubles.
        /// </summary>
        protected object SquareRoot(IRowValue value)
        {
            if (value.IsNull())
            {
                return null;
            }
            object raw = value.GetValue();
            if (raw is decimal)
            {
                return (decimal)System.Math.Sqrt(decimal.ToDouble((decimal)raw));
            }
            return System.Math.Sqrt((double)raw);
        }
    }
}
