namespace EvdeFen.Sql
{
	public abstract partial class SqlModifier
	{
		/// <summary>The statements that the one being walked is inside, the nearest last, each with the clause it is walked in
		/// (empty for the statement given to Modify and for the sides of a union given to it).</summary>
		protected readonly SqlModifierStatuses _statuses = new SqlModifierStatuses();

		/// <summary>Visits a list of the clause being walked as a whole (087's modifiers drop or add columns there); the list
		/// returned takes its place.</summary>
		protected virtual SqlCollection<T> Visit<T>(SqlCollection<T> items)
		{
			return items;
		}

		/// <summary>The select list as a whole, before its columns one by one: what Visit returns is put back in place.</summary>
		private bool VisitColumnList(SqlStatement statement)
		{
			SqlCollection<SqlColumn> columns = statement.GetColumns();
			if (columns == null)
			{
				return false;
			}
			SqlCollection<SqlColumn> visited = Visit(columns);
			if (visited == columns)
			{
				return false;
			}
			SqlCollection<SqlColumn> kept = new SqlCollection<SqlColumn>();
			kept.AddRange(visited);
			columns.Clear();
			columns.AddRange(kept);
			return true;
		}
	}

	/// <summary>An enclosing statement of the one a modifier walks, and the clause of it in which that one stands.</summary>
	public sealed class SqlModifierStatus
	{
		public readonly SqlStatement Statement;
		public readonly CLAUSE_TYPE Clause;

		public SqlModifierStatus(SqlStatement statement, CLAUSE_TYPE clause)
		{
			Statement = statement;
			Clause = clause;
		}
	}

	/// <summary>SqlModifier's stack of enclosing statements.</summary>
	public sealed class SqlModifierStatuses : System.Collections.Generic.Stack<SqlModifierStatus>
	{
		/// <summary>True when the statement being walked is inside no other.</summary>
		public bool BreakIfNull()
		{
			return Count == 0;
		}

		/// <summary>The nearest enclosing statement.</summary>
		public SqlModifierStatus Current()
		{
			return Peek();
		}

		/// <summary>The count of enclosing statements and the one at an index (0 the outermost, the nearest last), under the
		/// names that 087's SqlFunctions.PageReaders.cs (i/Q), 088's (w/q) and 090's (P/u) LiteralParameterizer call.</summary>
		public int i() { return Count; }
		public int w() { return Count; }
		public int P() { return Count; }
		public SqlModifierStatus Q(int index) { return System.Linq.Enumerable.ElementAt(this, Count - 1 - index); }
		public SqlModifierStatus q(int index) { return Q(index); }
		public SqlModifierStatus u(int index) { return Q(index); }
	}
}
