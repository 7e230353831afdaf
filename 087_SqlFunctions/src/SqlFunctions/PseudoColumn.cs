/*
 * Holds one parsed pseudo-column entry: its name, table and kind.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
	internal class PseudoColumn {
		
		public string Name, TableName;
		
		public PseudoColumnKind Kind;
	}
}
