namespace DataAccess
{
	/// <summary>
	/// The short names SelectRewriter2 calls on any node, told by what it does with them: XW lets an unmatched column pass and
	/// stops a query whose "server function or pseudo-column" has no value, the pseudo test; XX leaves a node out of the
	/// visible columns with the GROUP BY and ORDER BY flags (Xm, XF) and lets a pseudo column stand where it also is in
	/// neither HAVING (XG) nor a join, aggregate or clause, the condition flag (IsInCriteria); XK() is the alias it matches a
	/// metadata column's alias with, or "*", and Xy the qualifier of a node's name in its "alias.name" error (the expression
	/// nodes' own XK/Xy: their alias and their join table's alias); XH the ordinal its OrdinalComparer orders by, the getter
	/// of the position A/SetPosition stores.
	/// </summary>
	internal partial interface BoundaryEvaluator
	{
		bool XX() => IsInCriteria();

		string XK() => null;

		string Xy() => null;

		int XH();
	}

	internal partial interface CompositeNode
	{
		bool XW() => IsPseudo();
	}

	internal abstract partial class FormulaColumnBase2
	{
		// Its own XX (IsStandalone, always false) is no condition flag: a condition node answers the interface's.
		bool BoundaryEvaluator.XX() => IsConstant();

		public int XH() => GetColumnPosition();
	}

	internal abstract partial class ValueList
	{
		public int XH() => GetPosition();
	}

	internal abstract partial class QueryExpressionBase
	{
		string BoundaryEvaluator.XK() => GetColumnAlias();

		string BoundaryEvaluator.Xy() => GetTableAlias();

		public int XH() => GetPosition();
	}
}
