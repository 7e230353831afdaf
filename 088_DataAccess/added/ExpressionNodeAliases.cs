// FormulaColumnWrapper.cs names the expression nodes' three interfaces ColumnProvider, ColumnLink and ColumnSource, where
// the other files name them BoundaryEvaluator, CompositeNode and BoundarySpec: QueryExpressionBase and AliasedColumn list
// them in the same places, AliasedColumn hands its BoundaryEvaluator parent to QueryExpressionBase's ColumnProvider
// parameter, and 087 has one ICondition, ChildNode and ColumnNode for both. One interface each, under both names.
global using ColumnProvider = DataAccess.BoundaryEvaluator;
global using ColumnLink = DataAccess.CompositeNode;
global using ColumnSource = DataAccess.BoundarySpec;
// QueryContext and EvaluationContext are passed where the other is expected (CursorResultSet, FormulaColumnWrapper,
// RowListSubQuery, StatementOperationAnalyzer, ValueListSubQuery, ValueSet.cs): one type; SelectRewriter2's IQueryResultSink is
// JoinExecutionContext (CursorResultSet, FormulaColumnWrapper).
global using EvaluationContext = DataAccess.QueryContext;
global using IQueryResultSink = DataAccess.JoinExecutionContext;
