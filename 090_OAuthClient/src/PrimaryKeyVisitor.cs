using MelmeTro;
using EvdeFen.Sql;

namespace OAuthClient
{
	/// <summary>
	/// Modify an SQL statement.
	/// </summary>
	internal sealed class PrimaryKeyVisitor : ConnectionOptions2
	{
		private bool alreadyHasKey;

		public PrimaryKeyVisitor(DataAccessBase conn, bool searchable, bool forSingleQuery) : base(conn, searchable, forSingleQuery) { }

		/// <summary>
		/// Modify an SQL statement.
		/// </summary>
		/// <param name="stmt">Statement to modify</param>
		/// <returns>Whether modified</returns>
		protected override bool Modify(SqlStatement stmt)
		{
			// Reset for each statement, so every statement keeps its own first key.
			alreadyHasKey = false;
			return base.Modify(stmt);
		}

		/// <summary>
		/// Keep only the first key column of the statement as a key.
		/// </summary>
		/// <param name="def">Column to visit</param>
		/// <returns>New column definition</returns>
		protected override SqlColumnDefinition Visit(SqlColumnDefinition def)
		{
			// The first key column seen stays a key, and later ones have IsKey cleared. For
			// example, keys (A, B, C) leave only A.
			if (def.IsKey)
			{
				if (alreadyHasKey)
				{
					def.IsKey = false;
				}
				else
				{
					alreadyHasKey = true;
				}
			}
			return base.Visit(def);
		}
	}
}
