/*
 * Holds the clause type that context-aware rewrite rules receive along with a column to rewrite.
 */
using System;
using SqlFunctions;
using EvdeFen.Sql;
namespace SqlFunctions {
	internal sealed class ClauseContext {
		///<summary>
		/// Type of Clause
		///</summary>
		public CLAUSE_TYPE Clause;

		#region Constructor Functions
		
		public ClauseContext() {}

		#endregion
	}
}
