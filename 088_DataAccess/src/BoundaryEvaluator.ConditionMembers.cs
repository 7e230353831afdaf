namespace DataAccess
{
	/// <summary>
	/// Four more of 087's ICondition members, paired by place as BoundaryEvaluator.Names.cs pairs the others: FormulaColumnBase2
	/// declares them in the order of 087's ExpressionNode (GetArity GetColumnPosition, GetDepth GetRowSlot, SetLength SetRowSlot,
	/// GetDisplayName GetAlias2); ValueList in the order of ExpressionGroup (GetMaxValue MaxCost, SetRank SetPosition, GetDescription
	/// GetLabel; its depth is ExpressionList's GetVersion, TypeList's GetDepth) and QueryExpressionBase in QueryNode's (GetColumnIndex
	/// GetRowIndex, SetResultIndex SetPosition, GetResultIndex GetPosition, GetColumnName), as 087's ICondition.maps.cs maps them.
	/// </summary>
	internal partial interface BoundaryEvaluator
	{
		int GetColumnPosition();
		int GetRowSlot();
		void SetRowSlot(int slot);
		string GetAlias2();

		// 087's PivotFormulaColumn and unpivot read a child's column info at its GetDepth, as SqlHelpers does at GetRowSlot.
		int GetPosition() => GetRowSlot();
		// The unpivot's sources' children: 087's ICondition.GetChildren, the operands (Xr).
		BoundaryEvaluator[] GetSources() => Xr();
		// 087's ICondition.HasOrder, which its InTargetList twin asks of the root (ValueList's IsDistinct at ExpressionGroup's
		// HasOrder): false unless a list says so, as 087's default.
		bool IsDistinct() { return false; }
		// RowValue hands its position to its parent as 087's RowValue hands SetRank to its owner's SetLength: SetRowSlot.
		void P(int a) { SetRowSlot(a); }
	}

	internal partial interface CompositeNode
	{
		// 087's ChildNode.IsUnknown, which its InTargetList twin asks of each term (ValueList's IsSingleRow at ExpressionGroup's
		// IsUnknown): false unless a list says so, as 087's default.
		bool IsSingleRow() { return false; }
	}

	internal abstract partial class ValueList
	{
		int BoundaryEvaluator.GetColumnPosition() => MaxCost();
		int BoundaryEvaluator.GetRowSlot() => GetVersion();
		void BoundaryEvaluator.SetRowSlot(int slot) => SetPosition(slot);
		string BoundaryEvaluator.GetAlias2() => GetLabel();
		int BoundaryEvaluator.GetPosition() => GetVersion();
	}

	internal abstract partial class QueryExpressionBase
	{
		int BoundaryEvaluator.GetColumnPosition() => GetRowIndex();
		int BoundaryEvaluator.GetRowSlot() => GetPosition();
		void BoundaryEvaluator.SetRowSlot(int slot) => SetPosition(slot);
		string BoundaryEvaluator.GetAlias2() => GetColumnName();
	}
}
