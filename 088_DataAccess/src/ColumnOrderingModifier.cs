/*
 * Only in the COLUMNS clause, rebuilds the visited collection from its SqlColumn items after
 * passing that list to NormalizationLog.x; items of other types are dropped. Any other clause goes
 * to the base visitor unchanged.
 */
using EvdeFen.Sql;

namespace DataAccess
{
  internal class ColumnOrderingModifier : SqlModifier
  {
    protected override SqlCollection<T> Visit<T>(SqlCollection<T> items)
    {
      if (this._clause != CLAUSE_TYPE.COLUMNS)
        return base.Visit<T>(items);
      SqlCollection<SqlColumn> sqlCollection1 = new SqlCollection<SqlColumn>();
      foreach (T current in items)
      {
        if ((object) current is SqlColumn)
          sqlCollection1.Add((SqlColumn) (object) current);
      }
      NormalizationLog.x(sqlCollection1);
      SqlCollection<T> sqlCollection2 = new SqlCollection<T>();
      foreach (SqlColumn sqlColumn in sqlCollection1)
        sqlCollection2.Add((T) (object) sqlColumn);
      return sqlCollection2;
    }
  }
}
