// SFI is ColumnOrderingModifier (one type, a global using alias): QueryExecutionBase's RefreshTable runs new SFI().Modify(Parser)
// where 087's twin zJD runs new ColumnFilterModifier().Modify(Parser), and ColumnOrderingModifier is that modifier line for line.
global using SFI = DataAccess.ColumnOrderingModifier;
