/*
 * Holds an AND of CriteriaTerm items and derives new groups from it. FilterByValue copies out the
 * terms whose ColumnKind is at least a given kind. Simplify splits off terms on standalone columns
 * and folds them pairwise through CriteriaTerm.MergeWith, first passing them through
 * RemoveDuplicates, which rebuilds the group through a comparer-built FunctionTable. Most results
 * are fresh AndGroup instances; Simplify returns this unchanged when there is nothing to merge.
 */
using System.Collections.Generic;

namespace SqlFunctions
{
  internal class AndGroup : ItemList<CriteriaTerm>
  {
    public AndGroup FilterByValue(ColumnKind kind)
    {
      // Stays null until some term qualifies, so a group with no qualifying term yields null
      // rather than an empty group; OrGroup treats that null as a disjunct that cannot be kept.
      AndGroup result = null;
      using (ItemEnumerator2<CriteriaTerm> terms = i()) {
        while (terms.MoveNext()) {
          CriteriaTerm term = terms.Current;
          // A new group is made for the result, so adding terms to it never changes this group.
          if (term.IsAtLeast(kind)) {
            if (result == null)
              result = new AndGroup();
            result.Add(term);
          }
        }
      }
      return result;
    }
    private void RemoveDuplicates(RowFilterBuilder comparer)
    {
      if (CM() < 2)
        return;
      // The comparer handed in is the RowFilterBuilder from the settings, cast to IComparer;
      // TermComparer is one such builder.
      FunctionTable<CriteriaTerm, CriteriaTerm> sorted = new FunctionTable<CriteriaTerm, CriteriaTerm>((IComparer<CriteriaTerm>) comparer);
      using (ItemEnumerator2<CriteriaTerm> terms = i()) {
        while (terms.MoveNext()) {
          CriteriaTerm term = terms.Current;
          sorted.Jy(term, term);
        }
      }
      // The group is cleared only after every term has been placed in the table, then refilled
      // from sorted.Values, so its new content and order are whatever the table holds.
      Clear();
      foreach (CriteriaTerm unique in sorted.Values)
        Add(unique);
    }
    public AndGroup Simplify(ColumnReference column,
                ColumnMetaCache cache,
                IQuerySettings settings)
    {
      AndGroup others = null;
      AndGroup standalone = null;
      // The data type must be loaded before the fold below, because column.GetDataType() is passed
      // to every merge rule.
      if (cache != null)
        column.TryLoadDataType(cache);
      using (ItemEnumerator2<CriteriaTerm> terms = i()) {
        while (terms.MoveNext()) {
          CriteriaTerm term = terms.Current;
          // Standalone-column terms go to one group and the rest to another; only the standalone
          // ones are merged.
          if (term.GetColumn().IsStandalone()) {
            if (standalone == null)
              standalone = new AndGroup();
            standalone.Add(term);
          }
          else {
            if (others == null)
              others = new AndGroup();
            others.Add(term);
          }
        }
      }
      // With fewer than two standalone terms nothing can be merged, so the original instance
      // itself is returned, not a copy.
      if (standalone == null || standalone.CM() < 2)
        return this;
      if (others == null)
        others = new AndGroup();
      standalone.RemoveDuplicates(settings.GetFilterBuilder());
      // Duplicate removal can leave a single term, which is simply appended to the other terms.
      if (standalone.CM() < 2) {
        using (ItemEnumerator2<CriteriaTerm> remaining = standalone.i()) {
          while (remaining.MoveNext()) {
            CriteriaTerm term = remaining.Current;
            others.Add(term);
          }
        }
        return others;
      }
      HashSet<CriteriaTerm> merged = new HashSet<CriteriaTerm>();
      // Fold: each later standalone term is merged with current. A one-term result becomes the new
      // current; a two-term result keeps both constraints and moves current to next. The HashSet
      // keeps a term returned by several merges only once.
      CriteriaTerm current = standalone.hx(0);
      for (int index = 1; index < standalone.CM(); index++) {
        CriteriaTerm next = standalone.hx(index);
        CriteriaTerm[] results = next.MergeWith(current, column.GetDataType(), settings);
        // A null from MergeWith makes the whole simplification null.
        if (results == null)
          return null;
        // An empty merge result marks a contradiction: others is cleared and returned empty,
        // dropping the non-standalone terms too.
        if (results.Length == 0) {
          others.Clear();
          return others;
        }
        foreach (CriteriaTerm result in results) {
          current = result;
          merged.Add(result);
        }
        if (results.Length > 1)
          current = next;
      }
      foreach (CriteriaTerm term in merged)
        others.Add(term);
      return others;
    }
  }
}
