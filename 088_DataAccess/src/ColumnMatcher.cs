using EvdeFen.Sql;

namespace DataAccess
{
    /// <summary>
    /// カラムの同一性を判定します
    /// </summary>
    internal sealed class ColumnMatcher : ColumnMatcherBase
    {
        private TableMatcher tableMatcher = new TableMatcher();

        /// <summary>
        /// Tables must match first; then the columns match when either column's name equals the
        /// other's alias, compared with StringUtil.Iq. A column with no alias goes by its name, so
        /// two columns with equal names and no aliases match here.
        /// </summary>
        public bool ColumnsMatch(SqlColumn a, SqlColumn b)
        {
            if (!this.tableMatcher.TablesMatch(a.GetTable(), b.GetTable()))
            {
                return false;
            }

            bool resultA = StringUtil.Iq(a.GetColumnName(), b.GetAlias());
            bool resultB = StringUtil.Iq(b.GetColumnName(), a.GetAlias());

            return resultA || resultB;
        }
    }
}
