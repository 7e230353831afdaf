/*
 * Represents one comparison, made of a column, a ComparisonType and a ColumnKind, and decides how
 * two comparisons on the same column combine. MergeWith hands both terms to MergeRule.Merge, which
 * ranks each comparison with GetRank and picks a rule from the 6 by 6 mergeRules table. A rule
 * returns an empty array for a contradiction, one term when one constraint replaces the other, or
 * both terms when both must be kept. TermComparer orders terms for AndGroup's duplicate removal,
 * and ToSqlExpression turns a constant term back into SQL.
 */
using System;
using System.Collections.Generic;


namespace SqlFunctions
{
  internal class CriteriaTerm : ValueHolder<ColumnReference>
  {
    private EvdeFen.Sql.ComparisonType comparisonType;
    /// <summary>
    /// Level of the term, tested by IsAtLeast against the level a caller filters for.
    /// </summary>
    private ColumnKind kind;
    public CriteriaTerm(ColumnReference column,
              EvdeFen.Sql.ComparisonType comparison,
              ColumnKind columnKind) : base(column)
    {
      comparisonType = comparison;
      kind = columnKind;
    }
    public EvdeFen.Sql.ComparisonType GetComparisonType()
    {
      return comparisonType;
    }
    public bool IsAtLeast(ColumnKind other)
    {
      // Uses the enum's CompareTo, so the term passes for its own kind and for any kind whose
      // underlying value is not greater.
      return kind.CompareTo(other) >= 0;
    }
    public ColumnReference GetColumn()
    {
      return GetItem();
    }
    public CriteriaTerm[] MergeWith(CriteriaTerm other,
                  int dataType,
                  IQuerySettings settings)
    {
      // This term is passed as the first argument, so it selects the row of mergeRules and the
      // other term selects the column; AndGroup.Simplify calls it on the later term with the
      // running one as other.
      return CriteriaTerm.MergeRule.Merge(this, other, dataType, settings);
    }
    public EvdeFen.Sql.SqlExpression ToSqlExpression()
    {
      ColumnNode node = GetColumn().b();
      // Only a constant node can be written back as a literal; any other gives null, which makes
      // OrGroup.ToWhereText give up the whole condition.
      if (!((ICondition) node).IsConstant())
        return null;
      // The expression the node came from is reused as it is when present; otherwise a value
      // expression is built, holding the null value when yy() is true and otherwise the node's
      // type code and value.
      EvdeFen.Sql.SqlExpression expression = node.GetOriginalExpression();
      if (expression != null)
        return expression;
      expression = node.yy()
          ? (EvdeFen.Sql.SqlExpression) new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValue.GetNullValueInstance())
          : (EvdeFen.Sql.SqlExpression) new EvdeFen.Sql.SqlValueExpression(new EvdeFen.Sql.SqlValue(node.GetTypeCode(), node.GetValue(), null));
      return expression;
    }
    public int GetRank()
    {
      // The rank indexes both dimensions of mergeRules. Comparison types other than the five
      // listed all share rank 5, whose row and column hold only PassThroughRule, so such terms are
      // never merged away.
      switch (comparisonType) {
      case EvdeFen.Sql.ComparisonType.SMALLER:
        return 0;
      case EvdeFen.Sql.ComparisonType.SMALLER_EQUAL:
        return 1;
      case EvdeFen.Sql.ComparisonType.EQUAL:
        return 2;
      case EvdeFen.Sql.ComparisonType.BIGGER_EQUAL:
        return 3;
      case EvdeFen.Sql.ComparisonType.BIGGER:
        return 4;
      default:
        return 5;
      }
    }
    /// <summary>
    /// Row is the rank of the first term passed to Merge, column the rank of the second. Example:
    /// first EQUAL (rank 2) with second SMALLER (rank 0) selects DropIfNotSmallerRule, which
    /// returns an empty array when the first column compares at or above the second and otherwise
    /// keeps only the first term.
    /// </summary>
    private static CriteriaTerm.MergeRule[][] mergeRules = {
      new MergeRule[] {
      CriteriaTerm.KeepSmallerCopyRule.Instance23,
      CriteriaTerm.PickSmallerSwappedRule.Instance16,
      CriteriaTerm.DropIfNotSmallerSwappedRule.Instance6,
      CriteriaTerm.KeepBothIfSmallerSwappedRule.Instance24,
      CriteriaTerm.KeepBothIfNotSmallerSwappedRule.Instance14,
      CriteriaTerm.PassThroughRule.Instance
    },
      new MergeRule[] {
      CriteriaTerm.PickSmallerRule.Instance15,
      CriteriaTerm.KeepSmallerRule.Instance21,
      CriteriaTerm.DropIfLargerSwappedRule.Instance25,
      CriteriaTerm.ReduceToEqualSwappedRule.Instance12,
      CriteriaTerm.KeepBothIfNotLargerRule.Instance19,
      CriteriaTerm.PassThroughRule.Instance
    },
      new MergeRule[] {
      CriteriaTerm.DropIfNotSmallerRule.Instance5,
      CriteriaTerm.DropIfLargerRule.Instance22,
      CriteriaTerm.KeepIfEqualRule.Instance,
      CriteriaTerm.DropIfSmallerRule.Instance17,
      CriteriaTerm.DropIfNotLargerRule.Instance3,
      CriteriaTerm.PassThroughRule.Instance
    },
      new MergeRule[] {
      CriteriaTerm.KeepBothIfSmallerRule.Instance10,
      CriteriaTerm.ReduceToEqualRule.Instance11,
      CriteriaTerm.DropIfSmallerSwappedRule.Instance18,
      CriteriaTerm.KeepLargerRule.Instance7,
      CriteriaTerm.PickLargerRule.Instance9,
      CriteriaTerm.PassThroughRule.Instance
    },
      new MergeRule[] {
      CriteriaTerm.KeepBothIfNotSmallerRule.Instance2,
      CriteriaTerm.KeepBothIfNotLargerSwappedRule.Instance20,
      CriteriaTerm.DropIfNotLargerSwappedRule.Instance4,
      CriteriaTerm.PickLargerSwappedRule.Instance13,
      CriteriaTerm.KeepLargerCopyRule.Instance8,
      CriteriaTerm.PassThroughRule.Instance
    },
      new MergeRule[] {
      CriteriaTerm.PassThroughRule.Instance,
      CriteriaTerm.PassThroughRule.Instance,
      CriteriaTerm.PassThroughRule.Instance,
      CriteriaTerm.PassThroughRule.Instance,
      CriteriaTerm.PassThroughRule.Instance,
      CriteriaTerm.PassThroughRule.Instance
    }
  };
    /// <summary>
    /// Orders terms by firstNode.K against the second node under the stored settings and, on a tie,
    /// by rank, so tied terms run SMALLER, SMALLER_EQUAL, EQUAL, BIGGER_EQUAL, BIGGER, then all
    /// other types. The same instance compares as 0 without further calls.
    /// </summary>
    public sealed class TermComparer : RowFilterBuilder, IComparer<CriteriaTerm>
    {
      private IQuerySettings settings;
      public TermComparer(IQuerySettings querySettings)
      {
        settings = querySettings;
      }
      public IQuerySettings GetContext()
      {
        return settings;
      }
      public int Compare(CriteriaTerm first,
                         CriteriaTerm second)
      {
        if ((object) first == second)
          return 0;
        ColumnNode firstNode = first.GetColumn().b();
        ColumnNode secondNode = second.GetColumn().b();
        if (firstNode.K(secondNode, settings) != 0)
          return firstNode.K(secondNode, settings);
        // Ranks lie between 0 and 5, so the difference stays between -5 and 5 and cannot overflow.
        return first.GetRank() - second.GetRank();
      }
    }
    /// <summary>
    /// Each rule inspects only how the two columns compare and returns the terms to keep; a new
    /// term is built only by ReduceToEqualRule.
    /// </summary>
    protected abstract class MergeRule
    {
      protected abstract CriteriaTerm[] Apply(CriteriaTerm first,
                                 CriteriaTerm second);
      public static CriteriaTerm[] Merge(CriteriaTerm first,
                           CriteriaTerm second,
                           int dataType,
                           IQuerySettings settings)
      {
        // When dataType is int.MinValue no rule runs and both terms are returned in the order
        // given.
        if (dataType == int.MinValue) {
          return new CriteriaTerm[] {
            first,
            second
          };
        }
        // Both columns receive the data type before the rule compares them, since every comparing
        // rule relies on CompareTo between the two columns.
        first.GetColumn().ApplyDataType(dataType, settings);
        second.GetColumn().ApplyDataType(dataType, settings);
        return CriteriaTerm.mergeRules[first.GetRank()][second.GetRank()].Apply(first, second);
      }
      protected MergeRule() { }
    }
    /// <summary>
    /// Keeps both constraints unchanged; it also fills the whole rank 5 row and column, and it is
    /// the base class of all other concrete rules except KeepIfEqualRule.
    /// </summary>
    protected class PassThroughRule : CriteriaTerm.MergeRule
    {
      protected override CriteriaTerm[] Apply(CriteriaTerm first,
                                 CriteriaTerm second)
      {
        return new CriteriaTerm[] {
          first,
          second
        };
      }
      public PassThroughRule() { }
      public static CriteriaTerm.MergeRule Instance = new CriteriaTerm.PassThroughRule();
    }
    /// <summary>
    /// Used for EQUAL against EQUAL: columns that compare equal leave the first term alone, and any
    /// other order is a contradiction.
    /// </summary>
    protected sealed class KeepIfEqualRule : CriteriaTerm.MergeRule
    {
      protected override CriteriaTerm[] Apply(CriteriaTerm first,
                                 CriteriaTerm second)
      {
        if (first.GetColumn().CompareTo(second.GetColumn()) != 0)
          return new CriteriaTerm[] { };
        return new CriteriaTerm[] {
          first
        };
      }
      public KeepIfEqualRule() { }
      public static CriteriaTerm.MergeRule Instance = new CriteriaTerm.KeepIfEqualRule();
    }
    /// <summary>
    /// Used for BIGGER_EQUAL against BIGGER_EQUAL: keeps the term whose column compares higher, the
    /// first one on a tie.
    /// </summary>
    protected class KeepLargerRule : CriteriaTerm.PassThroughRule
    {
      protected override CriteriaTerm[] Apply(CriteriaTerm first,
                                 CriteriaTerm second)
      {
        int order = first.GetColumn().CompareTo(second.GetColumn());
        return new CriteriaTerm[] {
          order >= 0 ? first : second
        };
      }
      public KeepLargerRule() { }
      public static CriteriaTerm.MergeRule Instance7 = new CriteriaTerm.KeepLargerRule();
    }
    /// <summary>
    /// Used for SMALLER_EQUAL against SMALLER_EQUAL: keeps the term whose column compares lower,
    /// the first one on a tie.
    /// </summary>
    protected class KeepSmallerRule : CriteriaTerm.PassThroughRule
    {
      protected override CriteriaTerm[] Apply(CriteriaTerm first,
                                 CriteriaTerm second)
      {
        int order = first.GetColumn().CompareTo(second.GetColumn());
        return new CriteriaTerm[] {
          order <= 0 ? first : second
        };
      }
      public KeepSmallerRule() { }
      public static CriteriaTerm.MergeRule Instance21 = new CriteriaTerm.KeepSmallerRule();
    }
    /// <summary>
    /// Behaves exactly like KeepLargerRule and fills the BIGGER against BIGGER cell.
    /// </summary>
    protected sealed class KeepLargerCopyRule : CriteriaTerm.KeepLargerRule
    {
      public KeepLargerCopyRule() { }
      public static CriteriaTerm.MergeRule Instance8 = new CriteriaTerm.KeepLargerCopyRule();
    }
    /// <summary>
    /// Behaves exactly like KeepSmallerRule and fills the SMALLER against SMALLER cell.
    /// </summary>
    protected sealed class KeepSmallerCopyRule : CriteriaTerm.KeepSmallerRule
    {
      public KeepSmallerCopyRule() { }
      public static CriteriaTerm.MergeRule Instance23 = new CriteriaTerm.KeepSmallerCopyRule();
    }
    /// <summary>
    /// Used for EQUAL first, BIGGER_EQUAL second: empty when the EQUAL column compares below the
    /// other, otherwise only the EQUAL term remains.
    /// </summary>
    protected class DropIfSmallerRule : CriteriaTerm.PassThroughRule
    {
      protected override CriteriaTerm[] Apply(CriteriaTerm first,
                                 CriteriaTerm second)
      {
        if (first.GetColumn().CompareTo(second.GetColumn()) < 0)
          return new CriteriaTerm[] { };
        return new CriteriaTerm[] {
          first
        };
      }
      public DropIfSmallerRule() { }
      public static CriteriaTerm.MergeRule Instance17 = new CriteriaTerm.DropIfSmallerRule();
    }
    /// <summary>
    /// Used for EQUAL first, SMALLER_EQUAL second: empty when the EQUAL column compares above the
    /// other, otherwise only the EQUAL term remains.
    /// </summary>
    protected class DropIfLargerRule : CriteriaTerm.PassThroughRule
    {
      protected override CriteriaTerm[] Apply(CriteriaTerm first,
                                 CriteriaTerm second)
      {
        if (first.GetColumn().CompareTo(second.GetColumn()) > 0)
          return new CriteriaTerm[] { };
        return new CriteriaTerm[] {
          first
        };
      }
      public DropIfLargerRule() { }
      public static CriteriaTerm.MergeRule Instance22 = new CriteriaTerm.DropIfLargerRule();
    }
    /// <summary>
    /// Used for EQUAL first, BIGGER second: empty when the EQUAL column compares at or below the
    /// other, so a tie is a contradiction.
    /// </summary>
    protected class DropIfNotLargerRule : CriteriaTerm.PassThroughRule
    {
      protected override CriteriaTerm[] Apply(CriteriaTerm first,
                                 CriteriaTerm second)
      {
        if (first.GetColumn().CompareTo(second.GetColumn()) <= 0)
          return new CriteriaTerm[] { };
        return new CriteriaTerm[] {
          first
        };
      }
      public DropIfNotLargerRule() { }
      public static CriteriaTerm.MergeRule Instance3 = new CriteriaTerm.DropIfNotLargerRule();
    }
    /// <summary>
    /// Used for EQUAL first, SMALLER second: empty when the EQUAL column compares at or above the
    /// other, so a tie is a contradiction.
    /// </summary>
    protected class DropIfNotSmallerRule : CriteriaTerm.PassThroughRule
    {
      protected override CriteriaTerm[] Apply(CriteriaTerm first,
                                 CriteriaTerm second)
      {
        if (first.GetColumn().CompareTo(second.GetColumn()) >= 0)
          return new CriteriaTerm[] { };
        return new CriteriaTerm[] {
          first
        };
      }
      public DropIfNotSmallerRule() { }
      public static CriteriaTerm.MergeRule Instance5 = new CriteriaTerm.DropIfNotSmallerRule();
    }
    /// <summary>
    /// Used for BIGGER_EQUAL first, EQUAL second; swapping the arguments lets the EQUAL term be
    /// tested and kept by DropIfSmallerRule.
    /// </summary>
    protected sealed class DropIfSmallerSwappedRule : CriteriaTerm.DropIfSmallerRule
    {
      protected override CriteriaTerm[] Apply(CriteriaTerm first,
                                 CriteriaTerm second)
      {
        return base.Apply(second, first);
      }
      public DropIfSmallerSwappedRule() { }
      public static CriteriaTerm.MergeRule Instance18 = new CriteriaTerm.DropIfSmallerSwappedRule();
    }
    /// <summary>
    /// Used for BIGGER_EQUAL first, SMALLER_EQUAL second. Columns that compare equal collapse into
    /// a new EQUAL term of kind ONE on the first column; first above second is a contradiction;
    /// first below second keeps both terms.
    /// </summary>
    protected class ReduceToEqualRule : CriteriaTerm.PassThroughRule
    {
      protected override CriteriaTerm[] Apply(CriteriaTerm first,
                                 CriteriaTerm second)
      {
        int order = first.GetColumn().CompareTo(second.GetColumn());
        if (order == 0) {
          CriteriaTerm merged = new CriteriaTerm(first.GetColumn(), EvdeFen.Sql.ComparisonType.EQUAL, ColumnKind.ONE);
          return new CriteriaTerm[] {
            merged
          };
        }
        if (order >= 0)
          return new CriteriaTerm[] { };
        return new CriteriaTerm[] {
          first,
          second
        };
      }
      public ReduceToEqualRule() { }
      public static CriteriaTerm.MergeRule Instance11 = new CriteriaTerm.ReduceToEqualRule();
    }
    /// <summary>
    /// Used for BIGGER_EQUAL first, BIGGER second: the second wins a tie, so on equal columns the
    /// strict BIGGER term is the one kept.
    /// </summary>
    protected class PickLargerRule : CriteriaTerm.PassThroughRule
    {
      protected override CriteriaTerm[] Apply(CriteriaTerm first,
                                 CriteriaTerm second)
      {
        if (first.GetColumn().CompareTo(second.GetColumn()) <= 0)
          return new CriteriaTerm[] {
          second
        };
        return new CriteriaTerm[] {
          first
        };
      }
      public PickLargerRule() { }
      public static CriteriaTerm.MergeRule Instance9 = new CriteriaTerm.PickLargerRule();
    }
    /// <summary>
    /// Used for BIGGER_EQUAL first, SMALLER second: empty when the first column compares at or
    /// above the second, otherwise both terms stay.
    /// </summary>
    protected class KeepBothIfSmallerRule : CriteriaTerm.PassThroughRule
    {
      protected override CriteriaTerm[] Apply(CriteriaTerm first,
                                 CriteriaTerm second)
      {
        if (first.GetColumn().CompareTo(second.GetColumn()) >= 0)
          return new CriteriaTerm[] { };
        return new CriteriaTerm[] {
          first,
          second
        };
      }
      public KeepBothIfSmallerRule() { }
      public static CriteriaTerm.MergeRule Instance10 = new CriteriaTerm.KeepBothIfSmallerRule();
    }
    /// <summary>
    /// Used for SMALLER_EQUAL first, EQUAL second; the swap makes the EQUAL term the one tested and
    /// kept.
    /// </summary>
    protected sealed class DropIfLargerSwappedRule : CriteriaTerm.DropIfLargerRule
    {
      protected override CriteriaTerm[] Apply(CriteriaTerm first,
                                 CriteriaTerm second)
      {
        return base.Apply(second, first);
      }
      public DropIfLargerSwappedRule() { }
      public static CriteriaTerm.MergeRule Instance25 = new CriteriaTerm.DropIfLargerSwappedRule();
    }
    /// <summary>
    /// Used for SMALLER_EQUAL first, BIGGER_EQUAL second; the swap puts the BIGGER_EQUAL term
    /// first, so a tie builds the EQUAL term on that term's column and a two-term result comes back
    /// in swapped order.
    /// </summary>
    protected sealed class ReduceToEqualSwappedRule : CriteriaTerm.ReduceToEqualRule
    {
      protected override CriteriaTerm[] Apply(CriteriaTerm first,
                                 CriteriaTerm second)
      {
        return base.Apply(second, first);
      }
      public ReduceToEqualSwappedRule() { }
      public static CriteriaTerm.MergeRule Instance12 = new CriteriaTerm.ReduceToEqualSwappedRule();
    }
    /// <summary>
    /// Used for SMALLER_EQUAL first, BIGGER second: empty when the first column compares at or
    /// below the second, otherwise both terms stay.
    /// </summary>
    protected class KeepBothIfNotLargerRule : CriteriaTerm.PassThroughRule
    {
      protected override CriteriaTerm[] Apply(CriteriaTerm first,
                                 CriteriaTerm second)
      {
        if (first.GetColumn().CompareTo(second.GetColumn()) <= 0)
          return new CriteriaTerm[] { };
        return new CriteriaTerm[] {
          first,
          second
        };
      }
      public KeepBothIfNotLargerRule() { }
      public static CriteriaTerm.MergeRule Instance19 = new CriteriaTerm.KeepBothIfNotLargerRule();
    }
    /// <summary>
    /// Used for SMALLER_EQUAL first, SMALLER second: the second wins a tie, so on equal columns the
    /// strict SMALLER term is kept.
    /// </summary>
    protected class PickSmallerRule : CriteriaTerm.PassThroughRule
    {
      protected override CriteriaTerm[] Apply(CriteriaTerm first,
                                 CriteriaTerm second)
      {
        int order = first.GetColumn().CompareTo(second.GetColumn());
        return new CriteriaTerm[] {
          order < 0 ? first : second
        };
      }
      public PickSmallerRule() { }
      public static CriteriaTerm.MergeRule Instance15 = new CriteriaTerm.PickSmallerRule();
    }
    /// <summary>
    /// Used for BIGGER first, EQUAL second; the swap makes the EQUAL term the one tested, dropped
    /// on a tie and otherwise kept.
    /// </summary>
    protected sealed class DropIfNotLargerSwappedRule : CriteriaTerm.DropIfNotLargerRule
    {
      protected override CriteriaTerm[] Apply(CriteriaTerm first,
                                 CriteriaTerm second)
      {
        return base.Apply(second, first);
      }
      public DropIfNotLargerSwappedRule() { }
      public static CriteriaTerm.MergeRule Instance4 = new CriteriaTerm.DropIfNotLargerSwappedRule();
    }
    /// <summary>
    /// Used for BIGGER first, BIGGER_EQUAL second; after the swap the original BIGGER term sits
    /// second and therefore wins a tie.
    /// </summary>
    protected sealed class PickLargerSwappedRule : CriteriaTerm.PickLargerRule
    {
      protected override CriteriaTerm[] Apply(CriteriaTerm first,
                                 CriteriaTerm second)
      {
        return base.Apply(second, first);
      }
      public PickLargerSwappedRule() { }
      public static CriteriaTerm.MergeRule Instance13 = new CriteriaTerm.PickLargerSwappedRule();
    }
    /// <summary>
    /// Used for BIGGER first, SMALLER_EQUAL second; after the swap the SMALLER_EQUAL term is tested
    /// first and both terms come back in swapped order.
    /// </summary>
    protected sealed class KeepBothIfNotLargerSwappedRule : CriteriaTerm.KeepBothIfNotLargerRule
    {
      protected override CriteriaTerm[] Apply(CriteriaTerm first,
                                 CriteriaTerm second)
      {
        return base.Apply(second, first);
      }
      public KeepBothIfNotLargerSwappedRule() { }
      public static CriteriaTerm.MergeRule Instance20 = new CriteriaTerm.KeepBothIfNotLargerSwappedRule();
    }
    /// <summary>
    /// Used for BIGGER first, SMALLER second: empty when the first column compares at or above the
    /// second, otherwise both terms stay.
    /// </summary>
    protected class KeepBothIfNotSmallerRule : CriteriaTerm.PassThroughRule
    {
      protected override CriteriaTerm[] Apply(CriteriaTerm first,
                                 CriteriaTerm second)
      {
        if (first.GetColumn().CompareTo(second.GetColumn()) >= 0)
          return new CriteriaTerm[] { };
        return new CriteriaTerm[] {
          first,
          second
        };
      }
      public KeepBothIfNotSmallerRule() { }
      public static CriteriaTerm.MergeRule Instance2 = new CriteriaTerm.KeepBothIfNotSmallerRule();
    }
    /// <summary>
    /// Used for SMALLER first, EQUAL second; the swap makes the EQUAL term the one tested and kept.
    /// </summary>
    protected sealed class DropIfNotSmallerSwappedRule : CriteriaTerm.DropIfNotSmallerRule
    {
      protected override CriteriaTerm[] Apply(CriteriaTerm first,
                                 CriteriaTerm second)
      {
        return base.Apply(second, first);
      }
      public DropIfNotSmallerSwappedRule() { }
      public static CriteriaTerm.MergeRule Instance6 = new CriteriaTerm.DropIfNotSmallerSwappedRule();
    }
    /// <summary>
    /// Used for SMALLER first, BIGGER_EQUAL second; after the swap the BIGGER_EQUAL term is tested
    /// first against the SMALLER one.
    /// </summary>
    protected sealed class KeepBothIfSmallerSwappedRule : CriteriaTerm.KeepBothIfSmallerRule
    {
      protected override CriteriaTerm[] Apply(CriteriaTerm first,
                                 CriteriaTerm second)
      {
        return base.Apply(second, first);
      }
      public KeepBothIfSmallerSwappedRule() { }
      public static CriteriaTerm.MergeRule Instance24 = new CriteriaTerm.KeepBothIfSmallerSwappedRule();
    }
    /// <summary>
    /// Used for SMALLER first, SMALLER_EQUAL second; after the swap the original SMALLER term sits
    /// second and wins a tie.
    /// </summary>
    protected sealed class PickSmallerSwappedRule : CriteriaTerm.PickSmallerRule
    {
      protected override CriteriaTerm[] Apply(CriteriaTerm first,
                                 CriteriaTerm second)
      {
        return base.Apply(second, first);
      }
      public PickSmallerSwappedRule() { }
      public static CriteriaTerm.MergeRule Instance16 = new CriteriaTerm.PickSmallerSwappedRule();
    }
    /// <summary>
    /// Used for SMALLER first, BIGGER second; after the swap the BIGGER term is tested first, and a
    /// tie or higher value is a contradiction.
    /// </summary>
    protected sealed class KeepBothIfNotSmallerSwappedRule : CriteriaTerm.KeepBothIfNotSmallerRule
    {
      protected override CriteriaTerm[] Apply(CriteriaTerm first,
                                 CriteriaTerm second)
      {
        return base.Apply(second, first);
      }
      public KeepBothIfNotSmallerSwappedRule() { }
      public static CriteriaTerm.MergeRule Instance14 = new CriteriaTerm.KeepBothIfNotSmallerSwappedRule();
    }
  }
}
