// Classes of src/ that their callers name by a short name: each alias matches its class by
// the constructor and the members the callers use.
// POP (AdoConnection, SchemaTableSource, ODataConnection2): ProviderFormulaContext, the formula context
// of a statement over a source's columns (connection, statement, metadata; SetOption).
global using POP = ODataProvider.ProviderFormulaContext;
// SystemFunctionBase (RowCountFunction, @@ROWCOUNT): SqlFunctionBase, whose constructor (name, return type,
// least and most arguments) it calls and whose Evaluate it overrides.
global using SystemFunctionBase = ODataProvider.SqlFunctionBase;
// Pdf (ProviderFormulaContext's pre-evaluated CURRENT_TIMESTAMP/DATE/TIME): ConnectionEvaluationContext, the function
// context of a connection (connection, arguments), as 087's twin makes its FunctionContext at the same place.
global using Pdf = ODataProvider.ConnectionEvaluationContext;
