/*
 * Computes one aggregate function call over the rows of a query and reports its type and result to
 * the expression tree. ReplaceTerm sets the single argument and turns a '*' column into a literal
 * 1. Visit then visits that argument and has CreateAggregator pick an Aggregator subclass by
 * matching the source name against CountMarker names. For each row, Handle binds the aggregator to
 * a row and an index, and ResolveType evaluates the argument and folds it into the bound
 * accumulator. ResolveTypeWith hands a row to GetResult, which runs Finish. Handle, ResolveType,
 * ResolveTypeWith and BuildColumnInfo all use the aggregator, so Visit must run first.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
  internal class AggregateNode : ExpressionNode, IResultHandler, ChildNode, ICondition, IAliasable, IComparableValue
  {
    /// <summary>
    /// Stored by SetPosition and returned by GetArity; nothing else in this node reads it.
    /// </summary>
    private int arity;
    /// <summary>
    /// Stored by SetLength and returned by GetDepth.
    /// </summary>
    private int depth;
    /// <summary>
    /// Last row passed to Handle, returned by Peek; null until Handle has been called.
    /// </summary>
    private IRow lastRow;
    /// <summary>
    /// Shared by every instance and appended after an underscore to the source name to form the
    /// alias of a '*' argument that has no display name; while it holds 1, a function whose source
    /// name is COUNT gets COUNT_1.
    /// </summary>
    private static int aliasSuffix = 1;
    /// <summary>
    /// Carries the index and current accumulator from Handle to ResolveType, so one node works on
    /// one bound row at a time.
    /// </summary>
    private AggregateNode.Aggregator aggregator;
    private SqlFormulaColumn column;
    /// <summary>
    /// The sole child term, set only through ReplaceTerm; GetTerms, IsConstant, GetColumnAlias and
    /// Visit read it.
    /// </summary>
    private ChildNode argument;
    /// <summary>
    /// Column description built on the first BuildColumnInfo call and returned unchanged
    /// afterwards.
    /// </summary>
    private ColumnInfo metaInfo;
    /// <summary>
    /// Set once ReplaceTerm has swapped a '*' column for the literal node; from then on ReplaceTerm
    /// ignores every call, and CreateAggregator throws unless a counting aggregator is chosen.
    /// </summary>
    private bool isStar;

    /// <summary>
    /// Takes the node's name from the formula column and attaches the column to the node.
    /// </summary>
    public AggregateNode(SqlFormulaColumn a, ICondition c)
      : base(a.GetColumnName(), c)
    {
      this.column = a;
      this.AddAttached((object) a);
    }

    /// <summary>
    /// Must come before ResolveType for the row, because Apply folds into the accumulator that Bind
    /// loaded; g is forwarded to FillMissingRow, where only the counting aggregators read it.
    /// </summary>
    public void Handle(IRow a, int c, bool g)
    {
      this.aggregator.Bind(a, c, g);
      this.lastRow = a;
    }

    /// <summary>
    /// Matches the source name in a fixed order and returns the first hit. Names matching
    /// CountMarker.S or CountMarker.u are tested before the star check, so those two are the only
    /// ones that accept a '*' argument; any other name with a star throws. The argument's column
    /// info is read once and passed to every non-counting aggregator, which uses it for
    /// GetDataType.
    /// </summary>
    protected virtual AggregateNode.Aggregator CreateAggregator(ChildNode a, IQuerySettings c)
    {
      ColumnInfo columnInfo = a.GetColumnInfo(-1, 0);
      if (StringUtil.NamesEqual(this.GetSourceName(), CountMarker.S))
        return (AggregateNode.Aggregator) new AggregateNode.CountAggregator(c);
      if (StringUtil.NamesEqual(this.GetSourceName(), CountMarker.u))
        return (AggregateNode.Aggregator) new AggregateNode.CountBigAggregator(c);
      if (this.isStar)
        throw new Exception("Aggregate function " + this.GetSourceName().ToUpper() + " cannot contain '*' argument");
      if (StringUtil.NamesEqual(this.GetSourceName(), CountMarker.Y))
        return (AggregateNode.Aggregator) new AggregateNode.AverageAggregator(columnInfo, c);
      if (StringUtil.NamesEqual(this.GetSourceName(), CountMarker.n))
        return (AggregateNode.Aggregator) new AggregateNode.SampleVarianceAggregator(columnInfo, c);
      if (StringUtil.NamesEqual(this.GetSourceName(), CountMarker.t))
        return (AggregateNode.Aggregator) new AggregateNode.VarianceAggregator(columnInfo, c);
      if (StringUtil.NamesEqual(this.GetSourceName(), CountMarker.v))
        return (AggregateNode.Aggregator) new AggregateNode.SampleStdDevAggregator(columnInfo, c);
      if (StringUtil.NamesEqual(this.GetSourceName(), CountMarker.e))
        return (AggregateNode.Aggregator) new AggregateNode.StdDevAggregator(columnInfo, c);
      if (StringUtil.NamesEqual(this.GetSourceName(), CountMarker.K))
        return (AggregateNode.Aggregator) new AggregateNode.MinAggregator(columnInfo, c);
      if (StringUtil.NamesEqual(this.GetSourceName(), CountMarker.B))
        return (AggregateNode.Aggregator) new AggregateNode.MaxAggregator(columnInfo, c);
      if (StringUtil.NamesEqual(this.GetSourceName(), CountMarker.J))
        return (AggregateNode.Aggregator) new AggregateNode.SumAggregator(columnInfo, c);
      // A name matching CountMarker.i gets CollectingAggregator; any name not matched above gets
      // PassThroughAggregator, which leaves the accumulator as Bind loaded it.
      return StringUtil.NamesEqual(this.GetSourceName(), CountMarker.i) ? (AggregateNode.Aggregator) new AggregateNode.CollectingAggregator(columnInfo, c) : (AggregateNode.Aggregator) new AggregateNode.PassThroughAggregator(columnInfo, c);
    }

    public override void Visit(IQueryContext a)
    {
      // ReplaceTerm must already have supplied the argument, and the argument is visited first
      // because CreateAggregator reads its column info.
      Assertions.Assert(this.argument != null);
      this.argument.Visit(a);
      this.aggregator = this.CreateAggregator(this.argument, a.GetOptions());
    }

    protected override IComparableValue ResolveType(IRow a)
    {
      // A star argument is replaced by LiteralValue.One so every row contributes a non-null value;
      // a null or IsNull result from a real argument leaves the accumulator unchanged in Apply, so
      // nulls are skipped.
      IComparableValue c;
      if (!this.isStar)
        c = ((ICondition) this.argument).ResolveResultType(a);
      else
        c = (IComparableValue) LiteralValue.One;
      return this.aggregator.Apply(c);
    }

    public override IComparableValue ResolveTypeWith(IRow a)
    {
      // Uses the index given to the latest Handle call and returns the aggregator's Finish result.
      return this.aggregator.GetResult(a);
    }

    public override void ReplaceTerm(ChildNode a, ChildNode c)
    {
      // After a star has been seen, the argument stays fixed.
      if (this.isStar)
        return;
      if (c != null && c is ColumnNode)
      {
        ColumnNode columnNode = (ColumnNode) c;
        // A '*' column becomes a value node for the number 1 whose alias is the column's display
        // name or, when that is blank, the generated name.
        if (StringUtil.NamesEqual(columnNode.GetColumnName(), "*"))
        {
          this.isStar = true;
          string alias = ((ICondition) columnNode).GetDisplayName();
          if (StringUtil.IsBlank(alias))
            alias = this.GetSourceName() + "_" + (object) AggregateNode.aliasSuffix;
          c = (ChildNode) new ValueColumnNode(new SqlValueExpression(SqlValueType.NUMBER, "1"), (ICondition) this, alias);
        }
      }
      this.argument = c;
    }

    public override ItemList<ChildNode> GetTerms()
    {
      // Returns null, not an empty list, while no argument has been set.
      if (this.argument == null)
        return (ItemList<ChildNode>) null;
      return new ItemList<ChildNode>()
      {
        this.argument
      };
    }

    public override int GetHashCode()
    {
      return base.GetHashCode();
    }

    public override bool IsConstant()
    {
      // Constant only when the argument is; with no argument the node is not constant.
      if (this.argument != null)
        return ((ICondition) this.argument).IsConstant();
      return false;
    }

    public override bool IsNested()
    {
      return false;
    }

    public override bool IsCorrelated()
    {
      // Always reported as correlated, whatever the argument.
      return true;
    }

    public override string GetColumnAlias()
    {
      // Throws NullReferenceException if called before ReplaceTerm has set the argument.
      return this.argument.GetColumnAlias();
    }

    public bool IsComplete()
    {
      // Because 'is' also matches subclasses, this is true for AverageAggregator and for the
      // collecting, variance and standard deviation aggregators derived from it; it is false
      // before Visit.
      if (this.aggregator != null)
        return this.aggregator is AggregateNode.AverageAggregator;
      return false;
    }

    public bool HasPending()
    {
      // Compares with the literal name COUNT rather than a CountMarker value.
      return StringUtil.NamesEqual(this.GetSourceName(), "COUNT");
    }

    public override string GetDisplayName()
    {
      // Prefers the formula column's own alias; otherwise returns QueryRewriter.f applied to the
      // column.
      string alias = this.column.GetAlias();
      if (!StringUtil.IsBlank(alias))
        return alias;
      return QueryRewriter.f(this.column);
    }

    public override int GetArity()
    {
      return this.arity;
    }

    public override void SetPosition(int a)
    {
      this.arity = a;
    }

    public override int GetDepth()
    {
      return this.depth;
    }

    public override void SetLength(int a)
    {
      this.depth = a;
    }

    public override ICondition[] GetChildren()
    {
      return new ICondition[1]{ (ICondition) this };
    }

    protected override ColumnInfo BuildColumnInfo(int a, int c)
    {
      // Built once: later calls return the cached object, so their arguments are ignored. The
      // aggregator's data type is passed through the DataTypeSizing helpers to fill the size
      // fields, the name is the source name and the label is the display name.
      if (this.metaInfo != null)
        return this.metaInfo;
      int i = this.aggregator.GetDataType();
      int c1 = DataTypeSizing.gC(i);
      int s = DataTypeSizing.gS(i);
      int defaultPrecision = DataTypeSizing.G(i, c1);
      this.metaInfo = (ColumnInfo) new EvdeFen.Sql.MetaInfo(a, "", "", "", "", this.GetSourceName(), this.GetDisplayName(), i, 0, c1, defaultPrecision, s, false, false, false, true, true, false, false, (string) null, (string) null, null);
      return this.metaInfo;
    }

    public IRow Peek()
    {
      return this.lastRow;
    }

    /// <summary>
    /// Folds argument values into one accumulator per Bind. Bind records the index and the
    /// CountingValue to update; Apply skips null input and otherwise calls Aggregate, which changes
    /// that CountingValue and returns it; GetResult calls Finish on the value it obtains from the
    /// row with that index. Subclasses override FillMissingRow to choose the starting accumulator
    /// and Finish to turn it into the final value.
    /// </summary>
    protected abstract class Aggregator
    {
      private IQuerySettings settings;
      private ColumnInfo columnInfo;
      private CountingValue current;
      private int index;

      public abstract IComparableValue Aggregate(CountingValue p0, IComparableValue p1);

      protected Aggregator(ColumnInfo c, IQuerySettings g)
      {
        this.columnInfo = c;
        this.settings = g;
      }

      protected IQuerySettings GetSettings()
      {
        return this.settings;
      }

      public virtual IComparableValue Finish(CountingValue c)
      {
        return (IComparableValue) c;
      }

      public virtual CountingValue FillMissingRow(IRow c, int g, bool i)
      {
        // When the row's Count exceeds g, the accumulator comes from the row through hx with g;
        // otherwise a new CountingValue holding null starts, which Aggregate treats as no value
        // yet. The flag i is ignored here.
        if (c.Count > g)
          return (CountingValue) c.hx(g);
        return new CountingValue((object) null);
      }

      public IComparableValue Apply(IComparableValue c)
      {
        if (c == null || c.IsNull())
          return (IComparableValue) this.current;
        return this.Aggregate(this.current, c);
      }

      public IComparableValue GetResult(IRow c)
      {
        CountingValue value = (CountingValue) c.hx(this.index);
        return this.Finish(value);
      }

      public virtual int GetDataType()
      {
        if (this.columnInfo != null)
          return this.columnInfo.GetDataType();
        // -99 is returned when no column info was supplied, as for the counting aggregators, which
        // override this method.
        return -99;
      }

      public void Bind(IRow c, int g, bool i)
      {
        // The index is set before the accumulator so Apply and GetResult refer to the same
        // position.
        this.index = g;
        this.current = this.FillMissingRow(c, g, i);
      }
    }

    /// <summary>
    /// Leaves the accumulator exactly as FillMissingRow produced it.
    /// </summary>
    private sealed class PassThroughAggregator : AggregateNode.Aggregator
    {
      public PassThroughAggregator(ColumnInfo c, IQuerySettings g)
        : base(c, g)
      {
      }

      public override IComparableValue Aggregate(CountingValue c, IComparableValue g)
      {
        return (IComparableValue) c;
      }
    }

    private class SumAggregator : AggregateNode.Aggregator
    {
      public SumAggregator(ColumnInfo c, IQuerySettings g)
        : base(c, g)
      {
      }

      /// <summary>
      /// The first non-null value seeds the sum: Integer and Short values are widened to long and
      /// Byte to int before storing, so later additions start from the wider type. After that each
      /// value is added with DataValue.Add. Increment counts the values added, which
      /// AverageAggregator uses as its divisor; for 3, 4 and null the sum is 7 with count 2,
      /// because Apply drops the null.
      /// </summary>
      public override IComparableValue Aggregate(CountingValue c, IComparableValue g)
      {
        if (c.IsNull())
        {
          object a = g.GetValue();
          int num = g.GetTypeCode();
          if (num == DataValue.DataType.Integer.GetCode())
            a = (object) (long) (int) a;
          else if (num == DataValue.DataType.Short.GetCode())
            a = (object) (long) (short) a;
          else if (num == DataValue.DataType.Byte.GetCode())
            a = (object) (int) (byte) a;
          c.UpdateValue(a);
        }
        else
          c.UpdateValue(DataValue.Add((IComparableValue) c, g, this.GetSettings()).GetValue());
        c.Increment();
        return (IComparableValue) c;
      }

      public override int GetDataType()
      {
        int num = base.GetDataType();
        // Widens the result type code: 2 becomes 11, 10 and 11 become 12, anything else is kept.
        if (num == 2)
          return 11;
        if (num == 10 || num == 11)
          return 12;
        return num;
      }
    }

    /// <summary>
    /// Accumulates exactly like SumAggregator and divides at Finish; the values 2, 4 and 9 give sum
    /// 15 over count 3, which is 5.
    /// </summary>
    private class AverageAggregator : AggregateNode.SumAggregator
    {
      private int dataType;

      public AverageAggregator(ColumnInfo c, IQuerySettings g)
        : base(c, g)
      {
        // -99 marks the data type as not yet computed.
        this.dataType = -99;
      }

      protected virtual long GetDivisor(CountingValue c)
      {
        return c.GetCount();
      }

      protected virtual object Transform(IComparableValue c)
      {
        return c.GetValue();
      }

      public override IComparableValue Finish(CountingValue c)
      {
        // An accumulator that never received a non-null value stays null.
        if (c == null || c.IsNull())
          return (IComparableValue) c;
        IComparableValue a = DataValue.Divide((IComparableValue) c, this.GetDivisor(c));
        // Transform lets the standard deviation subclasses take a square root of the quotient
        // before it is stored.
        c.UpdateValue(this.Transform(a));
        return (IComparableValue) c;
      }

      public override int GetDataType()
      {
        // Cached after the first call. The base is SumAggregator.GetDataType, so an input type 2
        // first becomes 11 and then, not being 7, yields 8; only 7 is kept.
        if (this.dataType != -99)
          return this.dataType;
        int num = base.GetDataType();
        this.dataType = num == 7 ? 7 : 8;
        return this.dataType;
      }
    }

    /// <summary>
    /// Starts from an AggregateValue and stores each value when the first non-null input had a
    /// numeric type code. At Finish it hands the collected state to AggregateValue.Accumulate
    /// together with the computed data type.
    /// </summary>
    private sealed class CollectingAggregator : AggregateNode.AverageAggregator
    {
      private bool isNumeric;
      /// <summary>
      /// isFirst belongs to the aggregator, not to a bound row, so the numeric decision made for
      /// the first value seen holds for every later Bind.
      /// </summary>
      private bool isFirst;

      public CollectingAggregator(ColumnInfo c, IQuerySettings g)
        : base(c, g)
      {
        this.isFirst = true;
      }

      public override CountingValue FillMissingRow(IRow c, int g, bool i)
      {
        if (c.Count > g)
          return (CountingValue) c.hx(g);
        return (CountingValue) new AggregateValue();
      }

      public override IComparableValue Aggregate(CountingValue c, IComparableValue g)
      {
        if (this.isFirst && !g.IsNull())
        {
          int num = g.GetTypeCode();
          this.isNumeric = num == DataValue.DataType.Decimal.GetCode() || num == DataValue.DataType.Double.GetCode() || (num == DataValue.DataType.Float.GetCode() || num == DataValue.DataType.Integer.GetCode()) || (num == DataValue.DataType.Long.GetCode() || num == DataValue.DataType.Byte.GetCode() || num == DataValue.DataType.Short.GetCode());
          this.isFirst = false;
        }
        // Passes g itself, not g.GetValue(), to UpdateValue; non-numeric inputs are never stored.
        if (this.isNumeric)
          c.UpdateValue((object) g);
        return (IComparableValue) c;
      }

      public override IComparableValue Finish(CountingValue c)
      {
        if (c == null || c.IsNull())
          return (IComparableValue) c;
        ((AggregateValue) c).Accumulate(this.GetDataType(), this.GetSettings());
        return (IComparableValue) c;
      }
    }

    /// <summary>
    /// Uses Welford's running method: the accumulator's current value holds the mean, its own value
    /// the sum of squared deviations, and its count the number of inputs. Finish divides that sum
    /// by the count, or by the count minus 1 in SampleVarianceAggregator.
    /// </summary>
    private class VarianceAggregator : AggregateNode.AverageAggregator
    {
      public VarianceAggregator(ColumnInfo c, IQuerySettings g)
        : base(c, g)
      {
      }

      public override CountingValue FillMissingRow(IRow c, int g, bool i)
      {
        if (c.Count > g)
          return (CountingValue) c.hx(g);
        return (CountingValue) new SwappableValue((IComparableValue) null);
      }

      public override IComparableValue Aggregate(CountingValue c, IComparableValue g)
      {
        SwappableValue state = (SwappableValue) c;
        // Worked step: if a first input 2 left mean 2 and sum 0, the input 4 gives count 2, delta
        // 2, step 1, new mean 3 and new delta 1, and adds 2 × 1 = 2 to the sum; the population
        // variance is then 2 / 2 = 1 and the sample variance 2 / 1 = 2.
        long count = state.GetCount() + 1L;
        IComparableValue mean = state.GetCurrent();
        IComparableValue delta = DataValue.Subtract(g, mean, this.GetSettings());
        IComparableValue step = DataValue.Divide(delta, count);
        IComparableValue newMean = DataValue.Add(mean, step, this.GetSettings());
        state.SetCurrent(newMean);
        IComparableValue newDelta = DataValue.Subtract(g, newMean, this.GetSettings());
        // The decimal casts below require both differences to hold decimal values.
        object obj1 = delta.GetValue();
        object obj2 = newDelta.GetValue();
        // Multiplying the difference before and after updating the mean gives this input's share
        // of the squared-deviation sum.
        IComparableValue product = (IComparableValue) new DataValue2((object) ((Decimal) obj1 * (Decimal) obj2));
        c.UpdateValue(!c.IsNull() ? DataValue.Add((IComparableValue) c, product, this.GetSettings()).GetValue() : product.GetValue());
        c.Increment();
        return (IComparableValue) c;
      }

      public override IComparableValue Finish(CountingValue c)
      {
        // base.Finish updates c in place, so its return is not used; when the result type is 8 the
        // decimal quotient is converted to double.
        base.Finish(c);
        if (this.GetDataType() == 8 && !c.IsNull())
          c.UpdateValue((object) (double) (Decimal) c.GetValue());
        return (IComparableValue) c;
      }

      protected override object Transform(IComparableValue c)
      {
        return c.GetValue();
      }
    }

    private class SampleVarianceAggregator : AggregateNode.VarianceAggregator
    {
      public SampleVarianceAggregator(ColumnInfo c, IQuerySettings g)
        : base(c, g)
      {
      }

      protected override long GetDivisor(CountingValue c)
      {
        // The sample form divides by one fewer than the count.
        return c.GetCount() - 1L;
      }
    }

    private sealed class SampleStdDevAggregator : AggregateNode.SampleVarianceAggregator
    {
      public SampleStdDevAggregator(ColumnInfo c, IQuerySettings g)
        : base(c, g)
      {
      }

      protected override object Transform(IComparableValue c)
      {
        // A null quotient stays null; otherwise the square root is computed in double precision
        // and converted back to decimal.
        if (c.IsNull())
          return (object) null;
        return (object) (Decimal) Math.Sqrt((double) (Decimal) c.GetValue());
      }
    }

    private sealed class StdDevAggregator : AggregateNode.VarianceAggregator
    {
      public StdDevAggregator(ColumnInfo c, IQuerySettings g)
        : base(c, g)
      {
      }

      protected override object Transform(IComparableValue c)
      {
        // Same square root as the sample form, without the null check.
        return (object) (Decimal) Math.Sqrt((double) (Decimal) c.GetValue());
      }
    }

    /// <summary>
    /// Counts rows instead of summing values, so it needs no column info.
    /// </summary>
    private class CountAggregator : AggregateNode.Aggregator
    {
      /// <summary>
      /// Copied from the Bind flag; while true, Aggregate leaves the count untouched.
      /// </summary>
      private bool ignore;

      public CountAggregator(IQuerySettings c)
        : base((ColumnInfo) null, c)
      {
      }

      protected virtual object GetCountValue(CountingValue c)
      {
        // Stores the count as an int; CountBigAggregator keeps the long.
        return (object) (int) c.GetCount();
      }

      public override CountingValue FillMissingRow(IRow c, int g, bool i)
      {
        this.ignore = i;
        if (c.Count > g)
          return (CountingValue) c.hx(g);
        // Starts at 0 rather than null, so a fresh accumulator with no counted rows reports 0.
        return new CountingValue((object) 0);
      }

      public override IComparableValue Aggregate(CountingValue c, IComparableValue g)
      {
        if (this.ignore)
          return (IComparableValue) c;
        c.Increment();
        c.UpdateValue(this.GetCountValue(c));
        return (IComparableValue) c;
      }

      public override int GetDataType()
      {
        return 11;
      }
    }

    private sealed class CountBigAggregator : AggregateNode.CountAggregator
    {
      public CountBigAggregator(IQuerySettings c)
        : base(c)
      {
      }

      protected override object GetCountValue(CountingValue c)
      {
        return (object) c.GetCount();
      }

      public override int GetDataType()
      {
        return 12;
      }
    }

    private sealed class MinAggregator : AggregateNode.Aggregator
    {
      public MinAggregator(ColumnInfo c, IQuerySettings g)
        : base(c, g)
      {
      }

      public override IComparableValue Aggregate(CountingValue c, IComparableValue g)
      {
        // The first non-null value is taken as is; after that the stored value stays when it
        // compares less than or equal to the new one, so ties keep the earlier value.
        IComparableValue a = !c.IsNull() ? ((c.Compare(g, this.GetSettings()) <= 0 ? (IComparableValue) c : g)) : g;
        c.UpdateValue(a.GetValue());
        return (IComparableValue) c;
      }
    }

    private sealed class MaxAggregator : AggregateNode.Aggregator
    {
      public MaxAggregator(ColumnInfo c, IQuerySettings g)
        : base(c, g)
      {
      }

      public override IComparableValue Aggregate(CountingValue c, IComparableValue g)
      {
        // Mirror of the minimum: the stored value stays while it compares greater than or equal to
        // the new one.
        IComparableValue a = !c.IsNull() ? ((c.Compare(g, this.GetSettings()) >= 0 ? (IComparableValue) c : g)) : g;
        c.UpdateValue(a.GetValue());
        return (IComparableValue) c;
      }
    }
  }
}
