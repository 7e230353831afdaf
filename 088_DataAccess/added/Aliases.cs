// SFI is ColumnOrderingModifier (one type, a global using alias): QueryExecutionBase's RefreshTable runs new SFI().Modify(Parser)
// where 087's twin zJD runs new ColumnFilterModifier().Modify(Parser), and ColumnOrderingModifier is that modifier line for line.
global using SFI = DataAccess.ColumnOrderingModifier;

// UnsupportedFunction is FunctionNames (one type, a global using alias): QueryExpressionBase's IsServerSideCall leaves out a
// server-side function that "is UnsupportedFunction" where 087's StatementResolver.IsPushable leaves out one that is CountMarker,
// the aggregates' base that FunctionNames is (the same names, one argument, server-side, Evaluate null).
global using UnsupportedFunction = DataAccess.FunctionNames;
