/*
 * Models an OR of AndGroups that all constrain one column, plus the operations that combine such
 * disjunctions. Reduce filters each group and, at ColumnKind.ONE, simplifies it; CombineWith
 * concatenates the groups of two disjunctions; Conjoin forms the cross product of their groups;
 * Restrict keeps only terms that are not range comparisons on the column. ToWhereText renders the
 * result as SQL criteria text. A null result from these methods means the disjunction cannot be
 * kept at the requested kind.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
  internal class OrGroup : ItemList<AndGroup>
  {
    public ColumnReference column;
    private OrGroup(ColumnReference column)
    {
      this.column = column;
    }
    public OrGroup(ColumnReference column,
              AndGroup group)
    {
      this.column = column;
      Add(group);
    }
    public ColumnReference GetColumn()
    {
      return this.column;
    }
    private bool IsRangeComparison(CriteriaTerm term)
    {
      // Uses Equals, while HasSameColumn uses CompareTo; the term's column must equal this one
      // under Equals.
      if (!this.column.Equals(term.GetColumn()))
        return false;
      EvdeFen.Sql.ComparisonType comparison = term.GetComparisonType();
      switch (comparison) {
      case EvdeFen.Sql.ComparisonType.EQUAL:
      case EvdeFen.Sql.ComparisonType.BIGGER_EQUAL:
      case EvdeFen.Sql.ComparisonType.SMALLER_EQUAL:
      case EvdeFen.Sql.ComparisonType.BIGGER:
      case EvdeFen.Sql.ComparisonType.SMALLER:
        return true;
      default:
        return false;
      }
    }
    private OrGroup Reduce(ColumnKind kind,
                 ColumnMetaCache cache,
                 IQuerySettings settings)
    {
      OrGroup result = null;
      using (ItemEnumerator2<AndGroup> groups = i()) {
        while (groups.MoveNext()) {
          // A null from FilterByValue for any group returns null at once, discarding groups
          // already collected.
          AndGroup filtered = groups.Current.FilterByValue(kind);
          if (filtered == null)
            return null;
          if (filtered != null) {
            // Only at ColumnKind.ONE are the terms merged through Simplify. A null from Simplify
            // skips the group, and a group left with CM() of 0 (a contradiction) is not added, so
            // a result holding no groups can be returned.
            if (kind == ColumnKind.ONE)
              filtered = filtered.Simplify(GetColumn(), cache, settings);
            if (filtered != null) {
              if (result == null)
                result = new OrGroup(GetColumn());
              if (filtered.CM() > 0)
                result.Add(filtered);
            }
          }
          // A skipped group while result still holds no groups resets result to null, so only
          // later groups can rebuild it.
          if (filtered == null && result != null && result.CM() == 0)
            result = null;
        }
      }
      return result;
    }
    public OrGroup CombineWith(OrGroup other,
                ColumnKind kind,
                ColumnMetaCache cache,
                IQuerySettings settings)
    {
      // With no other disjunction this amounts to Reduce on this one.
      if (other == null)
        return Reduce(kind, cache, settings);
      OrGroup result = null;
      using (ItemEnumerator2<AndGroup> groups = i()) {
        while (groups.MoveNext()) {
          // Groups are filtered but not simplified here; the groups of this and then of other are
          // appended in order, and any group with no qualifying term makes the whole result null.
          AndGroup filtered = groups.Current.FilterByValue(kind);
          if (filtered == null)
            return null;
          if (result == null)
            result = new OrGroup(GetColumn(), filtered);
          else
            result.Add(filtered);
        }
      }
      using (ItemEnumerator2<AndGroup> otherGroups = other.i()) {
        while (otherGroups.MoveNext()) {
          AndGroup otherFiltered = otherGroups.Current.FilterByValue(kind);
          if (otherFiltered == null)
            return null;
          if (result == null)
            result = new OrGroup(GetColumn(), otherFiltered);
          else
            result.Add(otherFiltered);
        }
      }
      // The check fails only when neither disjunction holds a group.
      Assertions.Check(result != null, "wrong disjunction");
      return result;
    }
    public OrGroup Conjoin(OrGroup other,
                ColumnKind kind,
                ColumnMetaCache cache,
                IQuerySettings settings)
    {
      if (other == null)
        return Reduce(kind, cache, settings);
      OrGroup result = null;
      using (ItemEnumerator2<AndGroup> groups = i()) {
        while (groups.MoveNext()) {
          AndGroup group = groups.Current;
          // Every group of this is paired with every group of other: 2 groups against 3 yield up
          // to 6 combined groups.
          using (ItemEnumerator2<AndGroup> otherGroups = other.i()) {
            while (otherGroups.MoveNext()) {
              AndGroup otherGroup = otherGroups.Current;
              // Filtering is redone for each pair because the terms of otherFiltered are added
              // into filtered; FilterByValue returns fresh groups, so neither the source groups
              // nor other pairs are changed.
              AndGroup filtered = group.FilterByValue(kind);
              AndGroup otherFiltered = otherGroup.FilterByValue(kind);
              AndGroup combined;
              // If only one side of the pair has qualifying terms, that side alone forms the
              // group; both null gives no group for this pair.
              if (filtered == null)
                combined = otherFiltered;
              else if (otherFiltered == null)
                combined = filtered;
              else {
                combined = filtered;
                using (ItemEnumerator2<CriteriaTerm> terms = otherFiltered.i()) {
                  while (terms.MoveNext()) {
                    CriteriaTerm term = terms.Current;
                    combined.Add(term);
                  }
                }
              }
              if (combined != null) {
                // Simplification and the empty or null handling below follow the same steps as in
                // Reduce.
                if (kind == ColumnKind.ONE)
                  combined = combined.Simplify(GetColumn(), cache, settings);
                if (combined != null) {
                  if (result == null)
                    result = new OrGroup(GetColumn());
                  if (combined.CM() > 0)
                    result.Add(combined);
                }
              }
              if (combined == null && result != null && result.CM() == 0)
                result = null;
            }
          }
        }
      }
      return result;
    }
    public bool HasSameColumn(OrGroup other)
    {
      return this.column.CompareTo(other.column) == 0;
    }
    public OrGroup Restrict(ColumnKind kind)
    {
      OrGroup result = null;
      using (ItemEnumerator2<AndGroup> groups = i()) {
        while (groups.MoveNext()) {
          AndGroup group = groups.Current;
          AndGroup remaining = null;
          using (ItemEnumerator2<CriteriaTerm> terms = group.i()) {
            while (terms.MoveNext()) {
              CriteriaTerm term = terms.Current;
              // Range comparisons on this column are removed; terms on other columns or with other
              // comparison types stay.
              if (!IsRangeComparison(term)) {
                if (remaining == null)
                  remaining = new AndGroup();
                remaining.Add(term);
              }
            }
          }
          // A group left with nothing, or with nothing at the requested kind, makes the whole
          // restriction null; only the filter's null is tested, and the unfiltered remaining group
          // is what gets stored.
          if (remaining == null)
            return null;
          if (remaining.FilterByValue(kind) == null)
            return null;
          if (result == null)
            result = new OrGroup(GetColumn(), remaining);
          else
            result.Add(remaining);
        }
      }
      return result;
    }
    public string ToWhereText()
    {
      // Every criterion is written against the column's original SQL expression, not a rebuilt
      // one.
      EvdeFen.Sql.SqlExpression columnExpression = GetColumn().b().GetOriginalExpression();
      EvdeFen.Sql.SqlConditionNode condition = null;
      EvdeFen.Sql.SqlConditionNode disjunction = null;
      using (ItemEnumerator2<AndGroup> groups = i()) {
        while (groups.MoveNext()) {
          AndGroup group = groups.Current;
          EvdeFen.Sql.SqlConditionNode conjunction = null;
          using (ItemEnumerator2<CriteriaTerm> terms = group.i()) {
            while (terms.MoveNext()) {
              CriteriaTerm term = terms.Current;
              EvdeFen.Sql.SqlExpression value = term.ToSqlExpression();
              // A term without a literal form ends its group with condition null, and the outer
              // break then makes the method return null.
              if (value == null) {
                condition = null;
                break;
              }
              condition = new EvdeFen.Sql.SqlCriteria(columnExpression, term.GetComparisonType(), value);
              if (conjunction == null) {
                conjunction = condition;
              }
              else {
                // Terms in a group chain as left-nested AND and groups as left-nested OR: groups
                // (t1, t2) and (t3) give ((t1 AND t2) OR t3).
                condition = new EvdeFen.Sql.SqlCondition(conjunction, EvdeFen.Sql.SqlLogicalOperator.And, condition);
                conjunction = condition;
              }
            }
          }
          if (condition == null)
            break;
          if (disjunction == null)
            disjunction = condition;
          else {
            condition = new EvdeFen.Sql.SqlCondition(disjunction, EvdeFen.Sql.SqlLogicalOperator.Or, condition);
            disjunction = condition;
          }
        }
      }
      if (condition != null)
        return EvdeFen.Sql.SqlBuilder.CreateBuilder().BuildCriteria(condition);
      return null;
    }
    public bool IsEmpty()
    {
      using (ItemEnumerator2<AndGroup> groups = i()) {
        while (groups.MoveNext()) {
          // Returns true only when every group's CM() is 0, which includes having no groups.
          if (groups.Current.CM() > 0)
            return false;
        }
      }
      return true;
    }
  }
}
