/*
 * Keeps groups of ColumnReference values known to be equal, as a list of sets. AddEquivalence puts
 * a column into the set holding a target, merging two sets when the column already sits in another
 * one. FindEquivalent maps a column node to another member of its set that lives on a given table
 * alias. RemoveSingletons drops sets that relate nothing; CriteriaPropagator fills and prunes the
 * list in that order.
 */
using System;
using System.Collections.Generic;

namespace SqlFunctions
{
  internal class ColumnEquivalences : ItemList<HashSet<ColumnReference>>
  {
    public void AddEquivalence(ColumnReference column,
                  ColumnReference target)
    {
      // The set that already holds target is located first; the set holding column is only
      // searched when there is one.
      HashSet<ColumnReference> targetSet = null;
      using (ItemEnumerator2<HashSet<ColumnReference>> sets = i()) {
        while (sets.MoveNext()) {
          HashSet<ColumnReference> set = sets.Current;
          if (set.Contains(target)) {
            targetSet = set;
            break;
          }
        }
      }
      // When target is in no set, only column gets a new set and target itself is not added, so
      // callers seed a key with AddEquivalence(key, key) first. Example: with sets {a} and {b},
      // AddEquivalence(b, a) adds b into {a}, giving {a, b}, and removes {b}.
      if (targetSet != null) {
        HashSet<ColumnReference> columnSet = null;
        using (ItemEnumerator2<HashSet<ColumnReference>> candidates = i()) {
          while (candidates.MoveNext()) {
            HashSet<ColumnReference> candidate = candidates.Current;
            if (candidate.Contains(column)) {
              columnSet = candidate;
              break;
            }
          }
        }
        // Column already in targetSet, or in no set, falls through to the else, where HashSet.Add
        // ignores a duplicate.
        if (columnSet != null && columnSet != targetSet) {
          foreach (ColumnReference member in columnSet)
            targetSet.Add(member);
          Remove(columnSet);
        }
        else
          targetSet.Add(column);
      }
      else {
        HashSet<ColumnReference> newSet = new HashSet<ColumnReference>();
        newSet.Add(column);
        Add(newSet);
      }
    }
    public ColumnNode FindEquivalent(ColumnNode node,
                   EvdeFen.Sql.SqlTable table)
    {
      HashSet<ColumnReference> matchSet = null;
      ColumnNode match = null;
      using (ItemEnumerator2<HashSet<ColumnReference>> sets = i()) {
        while (sets.MoveNext()) {
          HashSet<ColumnReference> set = sets.Current;
          // The break only leaves the inner foreach; the outer loop keeps scanning, so a later set
          // with a matching member replaces an earlier match.
          foreach (ColumnReference member in set) {
            ColumnNode candidate = member.b();
            // Matching is by column name and table alias, both compared with
            // StringUtil.NamesEqual, not by reference.
            if (StringUtil.NamesEqual(candidate.GetColumnName(), node.GetColumnName()) && StringUtil.NamesEqual(candidate.GetTable2().GetAlias(), node.GetTable2().GetAlias())) {
              matchSet = set;
              match = candidate;
              break;
            }
          }
        }
      }
      if (matchSet == null)
        return null;
      foreach (ColumnReference member in matchSet) {
        ColumnNode other = member.b();
        // The matched node itself is skipped by reference; the first other member whose alias
        // matches the requested table is returned, else null.
        if (match != other && StringUtil.NamesEqual(other.GetTable2().GetAlias(), table.GetAlias()))
          return other;
      }
      return null;
    }
    public void RemoveSingletons()
    {
      ItemList<HashSet<ColumnReference>> singletons = null;
      using (ItemEnumerator2<HashSet<ColumnReference>> sets = i()) {
        while (sets.MoveNext()) {
          HashSet<ColumnReference> set = sets.Current;
          // Sets of fewer than two members are collected first and removed in a second pass, so
          // the list is never changed while it is being enumerated.
          if (set.Count < 2) {
            if (singletons == null)
              singletons = new ItemList<HashSet<ColumnReference>>();
            singletons.Add(set);
          }
        }
      }
      if (singletons != null) {
        using (ItemEnumerator2<HashSet<ColumnReference>> toRemove = singletons.i()) {
          while (toRemove.MoveNext()) {
            HashSet<ColumnReference> set = toRemove.Current;
            Remove(set);
          }
        }
      }
    }
  }
}
