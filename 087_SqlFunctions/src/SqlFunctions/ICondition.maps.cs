using System.Data.CData.Connect;

namespace SqlFunctions
{
	/// <summary>ICondition's members under QueryNode's own names, one line each. A column node takes every flag of
	/// the query from its parent, as its own flags (HasCorrelation, IsJoined, ...) do; its links are its terms
	/// (GetLinks/Link as GetTerms/ReplaceTerm), its name is the one IsEquivalent compares where ExpressionNode
	/// compares GetSourceName, and it binds itself to the query in BindTo. A node with a value expression is the
	/// constant that IsEquivalent compares by value; its value for a row is ResolveValue, the row's cell at its
	/// column GetRowValue (the position JoinCursor gives it); SetResultIndex, which it hands to its parent, is the
	/// SetLength that AggregateNode keeps as its depth (and RowValue hands to its owner); FormulaColumn compares
	/// a column node's display name with the column's name.</summary>
	internal abstract partial class QueryNode
	{
		public ItemList<ChildNode> GetTerms() { return this.GetLinks(); }

		public bool IsEquivalentTo(ICondition other, IQueryContext context) { return this.IsEquivalent(other, context); }

		public void ReplaceTerm(ChildNode oldTerm, ChildNode newTerm) { this.Link(oldTerm, newTerm); }

		public ICondition[] GetChildren() { return this.AsArray(); }

		public string GetSourceName() { return this.GetName2(); }

		public void Visit(IQueryContext context) { this.BindTo(context); }

		public void ApplyHint(IHint hint) { this.ApplyOptions(hint); }

		public bool IsOrderedBy() { return this.HasCorrelation(); }

		public bool IsGrouped() { return this.GetParent() != null && this.GetParent().IsGrouped(); }

		public bool IsCorrelated() { return this.HasWhere(); }

		public bool IsOuterJoined() { return this.IsJoined(); }

		public bool IsWindowed() { return this.HasOuterJoin(); }

		public bool IsDeterministic() { return this.GetParent() != null && this.GetParent().IsDeterministic(); }

		public bool IsConstant() { return this.HasExpression(); }

		public IComparableValue ResolveResultType(IRow row) { return this.ResolveValue(row); }

		public IComparableValue ResolveTypeWith(IRow row) { return this.GetRowValue(row); }

		public IComparableValue GetResultType() { return this.GetDefaultValue(); }

		public string GetDisplayName() { return this.GetColumnName(); }

		public void SetLength(int length) { this.SetResultIndex(length); }

		public int GetDepth() { return this.GetResultIndex(); }

		public void SetPosition(int position) { this.SetColumnIndex(position); }
	}

	/// <summary>ICondition's members under ExpressionGroup's own names, one line each: its owner is its parent,
	/// its items are its terms (Replace, Accept walks them with Visit, Resolve gathers their ResolveResultType),
	/// HasParent, HasParentGroup and IsRepeated are the owner's IsOuterJoined, IsWindowed and IsDeterministic, and the
	/// flags it has no name for are its owner's too; its label is the name its constructor takes where ExpressionNode's
	/// takes its source name; SetRank is what RowValue hands to its owner as SetLength; SortGroupClause's ApplyHint
	/// hands the hint to its group's BindHandle; Evaluate (the group itself) is the ResolveTypeWith that JoinCursor
	/// casts to a group, and GetNullValue/SetItemHint stand where ExpressionNode has GetResultType/SetResultType.</summary>
	internal abstract partial class ExpressionGroup
	{
		public ICondition GetParent() { return this.GetOwner(); }

		public bool IsEquivalentTo(ICondition other, IQueryContext context) { return this.MatchesNode(other, context); }

		public ItemList<ChildNode> GetTerms() { return this.GetChildren(); }

		ICondition[] ICondition.GetChildren() { return this.GetNodes(); }

		public void ReplaceTerm(ChildNode oldTerm, ChildNode newTerm) { this.Replace(oldTerm, newTerm); }

		public void Visit(IQueryContext context) { this.Accept(context); }

		public IComparableValue ResolveResultType(IRow row) { return this.Resolve(row); }

		public bool IsOuterJoined() { return this.HasParent(); }

		public bool IsWindowed() { return this.HasParentGroup(); }

		public bool IsDeterministic() { return this.IsRepeated(); }

		bool ICondition.IsNested() { return this.GetOwner() != null && this.GetOwner().IsNested(); }

		public bool IsOrderedBy() { return this.GetOwner() != null && this.GetOwner().IsOrderedBy(); }

		bool ICondition.IsGrouped() { return this.GetOwner() != null && this.GetOwner().IsGrouped(); }

		public IComparableValue ResolveTypeWith(IRow row) { return this.Evaluate(row); }

		public string GetSourceName() { return this.GetLabel(); }

		public string GetColumnAlias() { return this.GetAlias3(); }

		public string GetDisplayName() { return this.GetDescription(); }

		public IComparableValue GetResultType() { return this.GetNullValue(); }

		public void SetLength(int length) { this.SetRank(length); }

		public void SetPosition(int position) { this.SetDepthHint(position); }

		public void ApplyHint(IHint hint) { this.BindHandle(hint); }
	}

	/// <summary>The short names that QueryPlanner calls on a condition, one line each: Jt climbs to the root like
	/// GetParent, o and C walk and replace the terms, JJ (the display name, see A) is compared with column aliases and JD names the value.
	/// QueryNode's flags HasCorrelation, IsJoined, HasOuterJoin, IsOrdered and HasWhere, which it and SelectPlanner
	/// call on conditions, are ICondition's defaults (EngineInterfaceMembers.cs, ShortNames.QueryPlan.cs; HasCorrelation like 089's twin).</summary>
	internal static class ConditionNames
	{
		public static ICondition Jt(this ICondition condition) { return condition.GetParent(); }

		public static ItemList<ChildNode> o(this ICondition condition) { return condition.GetTerms(); }

		public static void C(this ICondition condition, ChildNode oldTerm, ChildNode newTerm) { condition.ReplaceTerm(oldTerm, newTerm); }

		public static string JJ(this ICondition condition) { return condition.GetDisplayName(); }

		/// <summary>The alias that prefixes an unknown column's name in the planner's error, 089's GetAlias2 at the same place
		/// (SqlQueryRewriter), whose bodies are 087's GetColumnAlias (CriteriaNode/Critaria: the join table's alias); JJ is 089's
		/// GetName2 there, 087's GetDisplayName (null in OrderOrPartitionClause and SortGroupClause alike).</summary>
		public static string A(this ICondition condition) { return condition.GetColumnAlias(); }

		public static string JD(this ICondition condition) { return condition.GetSourceName(); }

		// QueryNode's names, which its callers also call on conditions of any kind.
		public static bool HasExpression(this ICondition condition) { return condition.IsConstant(); }

		public static string GetName2(this ICondition condition) { return condition.GetSourceName(); }

		public static ItemList<ChildNode> GetLinks(this ICondition condition) { return condition.GetTerms(); }

		public static void Link(this ICondition condition, ChildNode oldTerm, ChildNode newTerm) { condition.ReplaceTerm(oldTerm, newTerm); }

		public static void SetResultIndex(this ICondition condition, int index) { condition.SetLength(index); }

		public static int GetResultIndex(this ICondition condition) { return condition.GetDepth(); }

		public static IComparableValue ResolveValue(this ICondition condition, IRow row) { return condition.ResolveResultType(row); }
	}
}
