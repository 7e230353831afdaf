/*
 * Derives column equivalences from join plans: for each table it asks the TablePlanMap for a plan,
 * and each EQUAL term on a non-standalone column found under a plan key makes that column
 * equivalent to the key. The work runs once, from the constructor. GetEquivalences then returns
 * the result, which is null when ExecModel.traceAll skips the work or when no set with two or more
 * members survives.
 */
using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace SqlFunctions
{
  internal class CriteriaPropagator : ItemList<JoinPlan>
  {
    private ColumnEquivalences equivalences;
    public CriteriaPropagator(ItemList<EvdeFen.Sql.SqlTable> tables,
              TablePlanMap plans,
              ColumnMetaCache cache)
    {
      Propagate(tables, plans, cache);
    }
    private void Propagate(ItemList<EvdeFen.Sql.SqlTable> tables,
                   TablePlanMap plans,
                   ColumnMetaCache cache)
    {
      // With ExecModel.traceAll set nothing is computed and equivalences keeps its default null.
      if (ExecModel.traceAll)
        return;
      ColumnEquivalences found = null;
      using (ItemEnumerator2<EvdeFen.Sql.SqlTable> tableEnum = tables.i()) {
        while (tableEnum.MoveNext()) {
          EvdeFen.Sql.SqlTable table = tableEnum.Current;
          // A table without a plan contributes nothing.
          JoinPlan plan = plans.TakePlan(table, -1, ColumnKind.ONE, cache);
          if (plan != null) {
            foreach (ColumnReference key in plan.Keys) {
              if (found == null)
                found = new ColumnEquivalences();
              // Seeding with (key, key) creates the key's own set, which the later
              // AddEquivalence(column, key) calls need to find; without it the column would land
              // in a set of its own.
              found.AddEquivalence(key, key);
              using (ItemEnumerator2<AndGroup> groups = plan.hM(key).i()) {
                while (groups.MoveNext()) {
                  using (ItemEnumerator2<CriteriaTerm> terms = groups.Current.i()) {
                    while (terms.MoveNext()) {
                      CriteriaTerm term = terms.Current;
                      ColumnReference column = term.GetColumn();
                      if (!column.IsStandalone()) {
                        // Only EQUAL terms make two columns equal; other comparison types are
                        // ignored here.
                        if (term.GetComparisonType().Equals(EvdeFen.Sql.ComparisonType.EQUAL)) {
                          // A column that compares equal to the key would only restate the key and
                          // is skipped.
                          if (key.CompareTo(column) != 0)
                            found.AddEquivalence(column, key);
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
      if (found != null) {
        // Keys that gained no partner are removed before tracing and before the result is stored.
        found.RemoveSingletons();
        if (ExecModel.tracing) {
          if (found.CM() > 0)
            Console.Out.WriteLine("ON criteria propagation (equal source columns) -->>");
          using (ItemEnumerator2<HashSet<ColumnReference>> sets = found.i()) {
            while (sets.MoveNext()) {
              HashSet<ColumnReference> set = sets.Current;
              TextBuilder text = new TextBuilder();
              foreach (ColumnReference member in set) {
                // Each trace line lists one set, each member written as alias.column and followed
                // by " : ".
                text.oS(member.GetAlias2()).oS(".").oS(member.b().GetColumnName()).oS(" : ");
              }
              Console.Out.WriteLine(text);
            }
          }
        }
      }
      // An empty result is stored as null, so callers test for null rather than for an empty list.
      equivalences = found != null && found.CM() != 0 ? found : null;
    }
    public ColumnEquivalences GetEquivalences()
    {
      return equivalences;
    }
  }
}
