using System.Collections.Generic;
using EvdeFen.Sql;

namespace SqlFunctions
{
	// Written on 2026-12-14 (connect8) for the knot, from the callers named on each member; out of the build with it.

	internal partial interface IQuerySettings
	{
		/// <summary>The row limit with its option bits, as the join cursor opens its inner result with it (JoinCursor.OpenResult
		/// tests HasOption2 on it, as SelectBuilder tests HasOption8 on GetFlags).</summary>
		int GetFetchMode() { return this.GetFlags(); }

		/// <summary>The statement the query runs for, whose connection builds a join's IN filter (JoinCursor.BuildFilterSql).</summary>
		IDataStatement GetSession() { return this.GetStatement(); }

		/// <summary>The tables that are inner to the join, as SelectBuilder hands them over (the visited tables that an
		/// IS NULL check of a pushed condition reads, Critaria's SK().Contains).</summary>
		void SetInnerTables(HashSet<SqlTable> tables);
	}

	internal partial class QueryContext
	{
		public void SetInnerTables(HashSet<SqlTable> tables) { this.SetVisitedTables(tables); }
	}

	internal partial interface ICondition
	{
		/// <summary>QueryNode's name for IsOrderedBy (it asks its parent under both names alike).</summary>
		bool IsOrdered() { return this.IsOrderedBy(); }

		/// <summary>Whether the condition's tree is ordered (ExpressionGroup's HasOrder, false unless a group says so, as its
		/// base gives it; a terminal group asks the root of its tree).</summary>
		bool HasOrder() { return false; }
	}

	internal partial interface ChildNode
	{
		/// <summary>Whether the term's value is unknown (ExpressionGroup's IsUnknown, false unless a group says so, as its
		/// base gives it; a terminal group is unknown when one of its terms is).</summary>
		bool IsUnknown() { return false; }
	}

	internal abstract partial class ComparableList<T>
	{
		/// <summary>The items put in the list's order before the inner access's items are appended as they come (the metadata
		/// connection's table and procedure lists: Sort, as i does).</summary>
		public void Prepare() { this.Sort(); }
	}

	internal sealed partial class ProviderOptions
	{
		/// <summary>Whether the back end binds parameters by their own names (p1, or the statement's name) rather than in the
		/// named form of the rebuild options (@p1): the bulk insert and the duplicate update ask it; SQL Server and
		/// PostgreSQL set UseNativeParameters, MySQL clears it.</summary>
		public bool P { get { return this.UseNativeParameters; } }
	}

	/// <summary>A chain's values, walked one by one (SqlFunctions.cs's frame check): its implementer ExpandableGroup is a list
	/// of values.</summary>
	internal partial interface IValueChain : IEnumerable<IComparableValue>
	{
	}
}
