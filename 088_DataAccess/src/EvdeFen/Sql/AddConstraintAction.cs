/*
 * Describes an ALTER TABLE step that adds a table constraint, with an optional constraint name
 * carried as a SqlTable.
 */
namespace EvdeFen.Sql
{
	public sealed class AddConstraintAction : AlterTableAction
	{
		private readonly SqlTable _cnName;

		private readonly TableConstraint _tCs;

		public AddConstraintAction(SqlTable cnName, TableConstraint tCst)
			: base(SqlAlterOptions.ADD_CONSTRAINT)
		{
			_cnName = cnName;
			_tCs = tCst;
		}

		/// <summary>
		/// Leaves the name null for an unnamed constraint.
		/// </summary>
		public AddConstraintAction(TableConstraint tCst)
			: this(null, tCst)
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
