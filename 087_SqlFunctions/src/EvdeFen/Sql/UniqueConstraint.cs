using EvdeFen.Sql;

namespace EvdeFen.Sql {
					
					/// <summary>
					/// unique constraint class
					/// </summary>
					public class UniqueConstraint : TableConstraint {
									/// <summary>
									/// creates a unique constraint
									/// </summary>
									/// <param name="cnType"> constraint type</param>
									/// <param name="column_list"> list of unique columns</param>
									public UniqueConstraint(TableConstraintType cnType, SqlCollection<SqlColumn> column_list) : base(cnType, column_list) {
					}

	}
}
