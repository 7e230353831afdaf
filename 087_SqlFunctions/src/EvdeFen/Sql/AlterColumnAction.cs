/*
 * ALTER COLUMN action that hands its definitions to the base with every flag false.
 */
using EvdeFen.Sql;

namespace EvdeFen.Sql
{
	public sealed class AlterColumnAction : AlterTableAction
	{
		public AlterColumnAction(SqlCollection<SqlColumnDefinition> definitions) : base(SqlAlterOptions.ALTER_COLUMN, definitions, false, false, false)
		{
		}
	}
}
