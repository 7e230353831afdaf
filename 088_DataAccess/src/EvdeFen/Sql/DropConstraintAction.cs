/*
 * Describes an ALTER TABLE step that drops the constraint whose name is held as a SqlTable.
 */
namespace EvdeFen.Sql
{
	public class DropConstraintAction : AlterTableAction
	{
		private readonly SqlTable _cnName;

		public DropConstraintAction(SqlTable cnName)
			: base(SqlAlterOptions.DROP_CONSTRAINT)
		{
			_cnName = cnName;
		}

		public SqlTable GetConstraintName()
		{
			return _cnName;
		}
	}
}
