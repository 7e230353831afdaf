/*
 * Decides whether two table references denote the same table by matching one table's name against
 * the other's alias.
 */
using EvdeFen.Sql;

namespace DataAccess
{
    /// <summary>
    /// テーブルの同一性を判定します。
    /// </summary>
    internal sealed class TableMatcher : ITableMatcher
    {

        public bool TablesMatch(SqlTable a, SqlTable b)
        {
            // A null table on either side is treated as matching anything.
            if (a == null || b == null)
            {
                return true;
            }

            bool resultA = StringUtil.Iq(a.GetName(), b.GetAlias());
            bool resultB = StringUtil.Iq(b.GetName(), a.GetAlias());
            return resultA || resultB;
        }
    }
}
