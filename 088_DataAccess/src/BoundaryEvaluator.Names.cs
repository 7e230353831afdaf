namespace DataAccess
{
	/// <summary>
	/// The expression nodes' members under the names their callers use (the query engine's join cursor, select
	/// rewriter, window functions, conditions). Each implementing family names them otherwise, so each maps them in one
	/// line. The pairs are read where the code shows them: ValueList's flags defer to its parent's Xm/XF/XA/XP and its
	/// constant test, binding and evaluation apply XO/I/F/XK to its items; 087's readable twins run the same steps under
	/// ICondition's names (JoinCursor: IsGrouped XI, ResolveResultType XK, IsOuterJoined Xm, IsWindowed XF, ApplyHint XQ,
	/// IsCorrelated XN, IsDeterministic XA, GetColumnAlias Xy; QueryPlanner: IsAggregate XX, HasCorrelation XG), and
	/// FormulaColumnBase2 declares its members in the order of 087's ExpressionNode (the conditions override the same
	/// flags as 087's Critaria, the functions as AggregateNode, the ORDER BY clause as SortGroupClause).
	/// </summary>
	internal partial interface BoundaryEvaluator
	{
		bool XO();
		bool XG();
		bool XI();
		bool XN();
		bool Xm();
		bool XF();
		bool XA();
		bool XP();
		void XQ(JoinResultSet resultSet);
		BoundaryEvaluator Xj();
		IRowItem XK(IRowList row);
		IRowItem F(IRowList row);
		BoundaryEvaluator[] Xr();
		string Xs();
		EvdeFen.Sql.ColumnInfo Q(int ordinal, int index);
		void I(IQueryContext context);
		void A(int position);
		ItemList2<CompositeNode> Z();
		/// <summary>The first flag (087's IsNested), whose short name no caller shows.</summary>
		bool IsConstant();

		// FormulaColumnBase2's names, which its callers also use on the interface (the other families answer them
		// through their own names above).
		BoundaryEvaluator GetParent() => Xj();
		ItemList2<CompositeNode> GetChildren() => Z();
		bool HasArguments() => XO();
		bool HasOuterReference() => XI();
		bool IsDeterministic() => XN();
		bool IsGroupKey() => Xm();
		bool IsPartOfOrderBy() => XF();
		bool IsSortable() => XA();
		bool HasWindowSpec() => XP();
		IRowItem GetValue(IRowList row) => XK(row);
		IRowItem Evaluate2(IRowList row) => F(row);
		BoundaryEvaluator[] GetOperands() => Xr();
		string GetFunctionName() => Xs();
	}

	internal abstract partial class FormulaColumnBase2
	{
		public bool XO() => HasArguments();
		public bool XG() => IsCorrelated();
		public bool XI() => HasOuterReference();
		public bool XN() => IsDeterministic();
		public bool Xm() => IsGroupKey();
		public bool XF() => IsPartOfOrderBy();
		public bool XA() => IsSortable();
		public bool XP() => HasWindowSpec();
		public void XQ(JoinResultSet resultSet) => ApplySortSpec(resultSet);
		public BoundaryEvaluator Xj() => GetParent();
		public IRowItem XK(IRowList row) => GetValue(row);
		public IRowItem F(IRowList row) => Evaluate2(row);
		public BoundaryEvaluator[] Xr() => GetOperands();
		public string Xs() => GetFunctionName();
		public EvdeFen.Sql.ColumnInfo Q(int ordinal, int index) => GetColumnInfo(ordinal, index);
		public void I(IQueryContext context) => Bind(context);
		public void A(int position) => SetPosition(position);
		public ItemList2<CompositeNode> Z() => GetChildren();
		public bool XX() => IsStandalone();
		public string Xy() => GetExpressionText();
		public string XK() => GetAlias2();
	}

	internal abstract partial class ValueList
	{
		public bool XO() => IsConstant();
		public bool XG() => IsDistinct();
		public bool XI() => IsVolatile();
		public bool XN() => IsCorrelated();
		public bool Xm() => HasOuterScope();
		public bool XF() => HasDeferredScope();
		public bool XA() => HasSpecialItems();
		public bool XP() => IsFinal();
		public void XQ(JoinResultSet resultSet) => Prepare(resultSet);
		public BoundaryEvaluator Xj() => GetParent();
		public IRowItem XK(IRowList rows) => EvaluateAll(rows);
		public IRowItem F(IRowList rows) => EvaluateEach(rows);
		public BoundaryEvaluator[] Xr() => GetSources();
		public string Xs() => GetName();
		public EvdeFen.Sql.ColumnInfo Q(int ordinal, int index) => GetColumnInfo(ordinal, index);
		public void I(IQueryContext context) => BindContext(context);
		public void A(int position) => SetPosition(position);
		public ItemList2<CompositeNode> Z() => GetChildren();
		// Its own IsCorrelated is the fourth flag (XN); the interface's is FormulaColumnBase2's, the second (XG).
		bool BoundaryEvaluator.IsCorrelated() => XG();
		// Its own IsConstant is the constant test (XO); the interface's is the first flag, its IsGrouped.
		bool BoundaryEvaluator.IsConstant() => IsGrouped();
	}
	/// <summary>
	/// The column nodes (QueryExpressionBase, FormulaColumnWrapper.cs's ColumnProvider family, now the same interface) map
	/// them as 087's QueryNode map does for its twin (`087_SqlFunctions/src/SqlFunctions/ICondition.maps.cs`): the constant
	/// test is whether a value expression stands for the column, XK its value (LoadValue, 087's ResolveValue), F the row's
	/// cell at its column (FindValue, 087's GetRowValue, read at the row index that A sets, as 087's SetColumnIndex), Xs its
	/// name, I its binding (Resolve, 087's BindTo), Z its links, Xr its sources, Xj its parent source; the sort hint does
	/// nothing for a column (its Accept and 087's ApplyOptions are empty); and it takes every flag of the query from its
	/// parent, as 087's map decides. Its own flag names (IsRootSource, IsOuterJoinSource, ...) and its SetPosition, which
	/// stores the position on its parent (087's SetResultIndex, the SetLength of the other nodes), are not paired with 087's.
	/// </summary>
	internal abstract partial class QueryExpressionBase
	{
		public bool XO() => HasValueExpression();
		public IRowItem XK(IRowList rows) => LoadValue(rows);
		public IRowItem F(IRowList rows) => FindValue(rows);
		public string Xs() => GetName2();
		public void I(IQueryContext context) => Resolve(context);
		public void A(int position) => SetRowIndex(position);
		public ItemList2<CompositeNode> Z() => GetChildren();
		public BoundaryEvaluator[] Xr() => GetSources();
		public EvdeFen.Sql.ColumnInfo Q(int ordinal, int index) => GetColumnInfo(ordinal, index);
		public BoundaryEvaluator Xj() => GetSource();
		public void XQ(JoinResultSet resultSet) { }
		public bool IsConstant() => Xj() != null && Xj().IsConstant();
		public bool XG() => Xj() != null && Xj().XG();
		public bool XI() => Xj() != null && Xj().XI();
		public bool XN() => Xj() != null && Xj().XN();
		public bool Xm() => Xj() != null && Xj().Xm();
		public bool XF() => Xj() != null && Xj().XF();
		public bool XA() => Xj() != null && Xj().XA();
		public bool XP() => Xj() != null && Xj().XP();
		// Its own IsCorrelated is one of its unpaired flags; the interface's (the second flag) is its parent's too.
		bool BoundaryEvaluator.IsCorrelated() => XG();
	}
}
