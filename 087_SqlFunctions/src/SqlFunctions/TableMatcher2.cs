using SqlFunctions;
using EvdeFen.Sql;
namespace SqlFunctions {
	/// <summary>
	/// The comparison is name against alias in either direction, so two tables with the same name
	/// and no aliases do not match.
	/// </summary>
	internal sealed class TableMatcher2: TableComparerBase {
		
		#region Methods

		/// <summary>
		/// Compare the equality of given SqlTable objects.
		/// NOTE: Does not check the equality of the databases these tables are part of!
		/// </summary>
		/// <param name="object_a">The first object in the comparison.</param>
		/// <param name="object_b">The second object in the comparison.</param>
		/// <returns>true if the elements are equal; otherwise, false.</returns>
		public bool TablesMatch(SqlTable object_a, SqlTable object_b) {
			/*
			 * A universal column, i.e. *, will be passed as a null table.
			 * These are always considered equal.
			 */
			if(object_a == null || object_b == null) {
				return true;
			}

			bool res_1 = StringUtil2.ch(object_a.GetName(), object_b.GetAlias());
			bool res_2 = StringUtil2.ch(object_b.GetName(), object_a.GetAlias());

			return res_1 || res_2;
		}

		#endregion
	}
}
