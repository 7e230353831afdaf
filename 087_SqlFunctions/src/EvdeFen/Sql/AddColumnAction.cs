/*
 * Builds an ADD COLUMN alter action from column definitions, passing the if-not-exists flag to the
 * base before the column-keyword flag.
 */
using EvdeFen.Sql;

namespace EvdeFen.Sql
{
	public sealed class AddColumnAction : AlterTableAction
	{
		public AddColumnAction(SqlCollection<SqlColumnDefinition> definitions, bool hasColumnKeyword, bool hasIfNotExistsForColumn) : base(SqlAlterOptions.ADD_COLUMN, definitions, hasIfNotExistsForColumn, hasColumnKeyword, false)
		{
		}
	}
}
