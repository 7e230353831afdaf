/*
 * Copy of a select statement that keeps its own column collection and two flags, carried from one
 * snapshot to the next.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class SelectSnapshot : SqlSelectStatement
	{
		private SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();

		private bool flagCleared;

		private bool flagged;

		/// <summary>
		/// From a plain select, the flag is on and flagged is off; from a snapshot, both values are
		/// carried over.
		/// </summary>
		public SelectSnapshot(SqlSelectStatement statement) : this(statement, (statement is SelectSnapshot ? ((SelectSnapshot)statement).HasFlag() : true), (statement is SelectSnapshot ? ((SelectSnapshot)statement).flagged : false))
		{
		}

		public SelectSnapshot(SqlSelectStatement statement, bool hasFlag, bool flagged) : base(statement.GetDialectProcessor())
		{
			// Stored inverted, so HasFlag returns the hasFlag argument.
			this.flagCleared = !hasFlag;
			this.flagged = flagged;
			this.Copy(statement);
		}

		public override object Clone()
		{
			return new SelectSnapshot(this);
		}

		protected override void Copy(SqlStatement statement)
		{
			base.Copy(statement);
			if (statement is SelectSnapshot)
			{
				// Another snapshot's columns are cloned. Any other statement starts with an empty
				// collection, which replaces the list created by the field initializer.
				this.columns = (SqlCollection<SqlColumn>)((SelectSnapshot)statement).columns.Clone();
				return;
			}
			this.columns = new SqlCollection<SqlColumn>();
		}

		public bool HasFlag()
		{
			return !this.flagCleared;
		}

		public bool IsFlagged()
		{
			return this.flagged;
		}

		public SqlCollection<SqlColumn> GetColumns()
		{
			return this.columns;
		}
	}
}
