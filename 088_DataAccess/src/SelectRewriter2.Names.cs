namespace DataAccess
{
	/// <summary>
	/// The column nodes' names SelectRewriter2 calls, paired by its readable twin 087's QueryPlanner, which runs the same steps
	/// on its column nodes (QueryNode, the twin of QueryExpressionBase, member for member in the same order): tP its
	/// GetOriginalExpression (QueryExpressionBase's GetMainExpression), tN SetPseudo, BO Duplicate (CloneForCurrent), XK(ordinal,
	/// info) AttachColumn (ResolveColumn), Xc IsFormulaColumn (IsComputed), ty WriteSql (Rewrite). Every implementer of
	/// BoundarySpec is a QueryExpressionBase, which has these members.
	/// </summary>
	internal partial interface BoundarySpec
	{
		void SetPseudo(bool pseudo);

		void ResolveColumn(int newValueIndex, EvdeFen.Sql.ColumnInfo info);

		bool IsComputed();

		TextBuffer Rewrite(TextBuffer builder);

		// QueryPlanner.CollectColumnNodes: current2.GetOriginalExpression().
		EvdeFen.Sql.SqlExpression tP() => GetMainExpression();

		// QueryPlanner.CollectColumnNodes: current2.SetPseudo(true).
		void tN(bool pseudo) => SetPseudo(pseudo);

		// QueryPlanner.ResolveColumns: columnNode.Duplicate() for each column of a "*".
		BoundarySpec BO() => CloneForCurrent();

		// QueryPlanner.ResolveColumns: AttachColumn(offset + ordinal, the column's info).
		void XK(int ordinal, EvdeFen.Sql.ColumnInfo info) => ResolveColumn(ordinal, info);

		// QueryPlanner: IsFormulaColumn(), matched by its formula alias first and kept with the pseudo columns.
		bool Xc() => IsComputed();

		// QueryPlanner's select list: builder = node.WriteSql(flag ? builder.oS(", ") : builder).
		TextBuffer ty(TextBuffer builder) => Rewrite(builder);
	}

	internal partial interface BoundaryEvaluator
	{
		// QueryPlanner.ResolveColumns: node.C(child, expansion), the child replaced by its expansion (ReplaceArgument).
		void t(CompositeNode oldNode, CompositeNode newNode) => ReplaceArgument(oldNode, newNode);

		// QueryPlanner.Clear: JI() on every node, 087's Reset (ResetState).
		void Xd() => ResetState();
	}

	internal partial class StatementOperationAnalyzer
	{
		// QueryPlanner.CollectColumnNodes: settings.SC().CW(expression), 087's QueryPlan.GetTip (GetExecutionTip here).
		public object w(EvdeFen.Sql.ISqlCloneable element) => GetExecutionTip(element);
	}
}
