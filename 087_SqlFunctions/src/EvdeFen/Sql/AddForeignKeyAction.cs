/*
 * Records an ADD FOREIGN KEY alter step. The referencing columns, parent table and parent columns
 * are stored as given and returned unchanged by the getters, while the base receives an empty
 * definition collection and every flag false.
 */
using EvdeFen.Sql;

namespace EvdeFen.Sql
{
	public class AddForeignKeyAction : AlterTableAction
	{
		private readonly SqlTable _pTable;
		
		private readonly SqlCollection<SqlColumn> _fk;
		
		private readonly SqlCollection<SqlColumn> _pColumns;
		
		public AddForeignKeyAction(SqlCollection<SqlColumn> FK, SqlTable pTable, SqlCollection<SqlColumn> pColumns) : base(SqlAlterOptions.ADD_FOREIGN_KEY, new SqlCollection<SqlColumnDefinition>(), false, false, false)
		{
			_fk = FK;
			_pTable = pTable;
			_pColumns = pColumns;
		}
		
		public SqlCollection<SqlColumn> GetForeignKey()
		{
			return _fk;
		}
		
		public SqlTable GetParentTable()
		{
			return _pTable;
		}
		
		public SqlCollection<SqlColumn> GetParentColumns()
		{
			return _pColumns;
		}
	}
}
