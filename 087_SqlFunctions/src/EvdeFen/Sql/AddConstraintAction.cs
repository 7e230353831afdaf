/*
 * Records an ADD CONSTRAINT alter step: a table constraint plus an optional name typed as
 * SqlTable, which the one-argument constructor leaves null.
 */
using EvdeFen.Sql;

namespace EvdeFen.Sql
{
	public sealed class AddConstraintAction : AlterTableAction
	{
		private readonly SqlTable _cnName;
		
		private readonly TableConstraint _tCs;
		
		public AddConstraintAction(SqlTable cnName, TableConstraint tCst) : base(SqlAlterOptions.ADD_CONSTRAINT)
		{
			_cnName = cnName;
			_tCs = tCst;
		}
		
		public AddConstraintAction(TableConstraint tCst) : this(null, tCst)
		{
		}
		
		public TableConstraint GetTableConstraint()
		{
			return _tCs;
		}
		
		public SqlTable GetConstraintName()
		{
			return _cnName;
		}
	}
}
