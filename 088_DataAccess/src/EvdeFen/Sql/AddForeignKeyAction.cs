/*
 * Describes an ALTER TABLE step that adds a foreign key. It stores the referencing columns, the
 * parent table and the parent's referenced columns exactly as given.
 */
namespace EvdeFen.Sql
{
	public class AddForeignKeyAction : AlterTableAction
	{
		private readonly SqlTable _pTable;

		private readonly SqlCollection<SqlColumn> _fk;

		private readonly SqlCollection<SqlColumn> _pColumns;

		public AddForeignKeyAction(SqlCollection<SqlColumn> FK, SqlTable pTable, SqlCollection<SqlColumn> pColumns)
			: base(SqlAlterOptions.ADD_FOREIGN_KEY, new SqlCollection<SqlColumnDefinition>(), addIfNotExists: false, dropIfExists: false, ifExists: false)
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
