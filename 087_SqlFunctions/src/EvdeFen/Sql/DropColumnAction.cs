/*
 * DROP COLUMN action: the base receives the definitions, then false, true and the if-exists flag.
 */
using EvdeFen.Sql;

namespace EvdeFen.Sql
{
	public sealed class DropColumnAction : AlterTableAction
	{
		public DropColumnAction(SqlCollection<SqlColumnDefinition> definitions, bool hasIfExistsForColumn) : base(SqlAlterOptions.DROP_COLUMN, definitions, false, true, hasIfExistsForColumn)
		{
		}
	}
}
