using SqlFunctions;
using EvdeFen.Sql;
namespace SqlFunctions {
	/// <summary>
	/// Columns match when their tables match and one column's name equals the other's alias (a plain
	/// column's alias is its name).
	/// </summary>
	internal sealed class ColumnMatcher: ColumnComparerBase {
		
		#region Variables

		private TableMatcher2 tableMatcher = new TableMatcher2();

		#endregion

		#region Methods

		/// <summary>
		/// Compare the equality of given SqlColumn objects.
		/// </summary>
		/// <param name="object_a">The first object in the comparison.</param>
		/// <param name="object_b">The second object in the comparison.</param>
		/// <returns>true if the elements are equal; otherwise, false.</returns>
		public bool ColumnsMatch(SqlColumn object_a, SqlColumn object_b) {
			if(!tableMatcher.TablesMatch(object_a.GetTable(), object_b.GetTable())) {
				return false;
			}
			
			bool res_1 = StringUtil2.ch(object_a.GetColumnName(), object_b.GetAlias());
			bool res_2 = StringUtil2.ch(object_b.GetColumnName(), object_a.GetAlias());

			return res_1 || res_2;
		}

		#endregion
	}
}
