// Statement.cs names the engine's function column SqlFunctionExpression (SqlFormulaColumn in EvdeFen.Sql).
global using SqlFunctionExpression = EvdeFen.Sql.SqlFormulaColumn;
