/*
 * Resolves a column against a fixed list of specs by its alias, or by its name when it has no
 * alias. It builds a ColumnInfo from the first spec that StringUtil2.ch matches, and throws when
 * none does.
 */
using System;

namespace SqlFunctions
{
	internal sealed class ColumnInfoResolver : ColumnResolver
	{
		private ColumnSpec[] columns;
		internal ColumnInfoResolver(ColumnSpec[] specs)
		{
			columns = specs;
		}

		public override EvdeFen.Sql.ColumnInfo ResolveColumn(EvdeFen.Sql.SqlTable table, EvdeFen.Sql.SqlColumn column)
		{
			for (int index = 0; index < columns.Length; index++)
			{
				ColumnSpec spec = columns[index];
				if (StringUtil2.ch(column.HasAlias() ? column.GetAlias() : column.GetColumnName(), spec.Name))
				{
					int[] values = DataTypeSizing.i(spec.Scale, "0", "0");
					return new EvdeFen.Sql.ColumnInfo(-1, "", "", "", "", spec.Name, spec.Name, spec.Scale, 0, values[0], values[1], values[2], false, false, false, true, true, false, false, null, null, null);
				}
			}
			throw new Exception("Could not find the \"" + column + "\".");
		}
	}
}
