/*
 * DROP CONSTRAINT action that stores the constraint name, typed as SqlTable, and returns it
 * unchanged.
 */
using EvdeFen.Sql;

namespace EvdeFen.Sql
{
	public class DropConstraintAction : AlterTableAction
	{
		private readonly SqlTable _cnName;
		
		public DropConstraintAction(SqlTable cnName) : base(SqlAlterOptions.DROP_CONSTRAINT)
		{
			_cnName = cnName;
		}
		
		public SqlTable GetConstraintName()
		{
			return _cnName;
		}
	}
}
