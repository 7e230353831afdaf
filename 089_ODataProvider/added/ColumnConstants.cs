// ColumnConstants, the type that AggregateResolverBase and SqlQueryEvaluator test a resolved function against (an
// aggregate of the driver's FunctionResolver is server-side but is not handed to the service as one, and a column
// using one is not evaluated there): 087's twin at the same tests is CountMarker, the base of its SUM/MIN/MAX/COUNT
// functions, which this driver's FunctionResolver makes as AggregateFunction (ResolverFunctions.cs). Its static
// names L, H, A, X and b, which GroupedFormulaColumn reads, are not told apart by their callers (F: see AggregateFunction).
global using ColumnConstants = ODataProvider.AggregateFunction;
