using EvdeFen.Sql;

namespace EvdeFen.Sql {
					
					/// <summary>
					/// Abstract class of table constraint. Note that primary key and foreign key are not implemented here.
					/// </summary>
					public abstract class TableConstraint {
									/// <summary>
									/// constraint type
									/// </summary>
									private readonly TableConstraintType _cnType;
									/// <summary>
									/// columns list
									/// </summary>
									private readonly SqlCollection<SqlColumn> _column_list;
									/// <summary>
									/// Both values are stored as passed, with no null check, and
									/// the getters return them unchanged.
									/// </summary>
									protected TableConstraint(TableConstraintType cnType, SqlCollection<SqlColumn> column_list) {
													_cnType = cnType;
													_column_list = column_list;
					}

					/// <returns> constraint type</returns>
					public TableConstraintType GetTableCstType() {
									return _cnType;
					}


					/// <returns> columns list</returns>
					public SqlCollection<SqlColumn> GetColumnList() {
									return _column_list;
					}
	}
}
