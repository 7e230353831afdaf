namespace DataAccess
{
	internal partial interface BoundaryEvaluator
	{
		// QueryExpressionBase's names of the constant test XO and the value XK (its own map pairs them so), which LogicalCondition.cs,
		// SelectBinder and AggregateViewRule call on any node: LogicalCondition.cs folds two sides that have a value expression through LoadValue(null).
		bool HasValueExpression() => XO();

		IRowItem LoadValue(IRowList row) => XK(row);

		// FormulaColumnBase2's Bind and ValueList's GetName, its I and Xs (their maps): FunctionColumn binds its argument node with
		// Bind as its own Bind binds it; SelectBinder names a node in its errors and UnpivotColumn and SqlHelpers match it by GetName.
		void Bind(IQueryContext context) => I(context);

		string GetName() => Xs();
	}

	internal partial interface BoundarySpec
	{
		// SelectRewriter2's tm/tF, the column's table and name: it keys on tm's name + tF, expands a tF of "*" and matches tF and tm's
		// alias against a column and its table, as FormulaColumnWrapper.cs:568/616 does with GetColumnName and GetTable2.
		EvdeFen.Sql.SqlTable tm() => GetTable2();

		string tF() => GetColumnName();
	}
}

namespace DataAccess
{
	internal partial interface JoinExecutionContext
	{
		// Its one implementer's (SelectRewriter2's) own members, which FormulaColumnWrapper.cs's statement tree calls on its sink
		// with the same signatures: the tables of a depth registered and read back, the sink enabled once the tree is written.
		void SetEnabled(bool a);

		ItemList2<EvdeFen.Sql.SqlTable> GetTableGroup(int a);

		void AddTableGroup(int a, ItemList2<EvdeFen.Sql.SqlTable> d);
	}
}

namespace DataAccess
{
	/// <summary>
	/// The parsed statements of a pushed SELECT, as JoinExecutionContext.BuildSelectStatement (r) gives them: its one
	/// implementer, SelectRewriter2's ParsedStatements, holds one SqlParser per planned SQL fragment and a flag, the planner's
	/// IsEmpty; DataAccess.cs reads NI as the parsers (the only SqlParser[] it has) and Nm as that flag (its only bool), one of
	/// the two conditions under which it runs the statement directly.
	/// </summary>
	internal interface IPushedSelectStatements
	{
		EvdeFen.Sql.SqlParser[] GetParsers();

		bool GetComplete();

		EvdeFen.Sql.SqlParser[] NI() => GetParsers();

		bool Nm() => GetComplete();
	}
}

namespace DataAccess
{
	internal static partial class TypeNames
	{
		// StatementR converts each sync value "to the type code named by its attribute" (its comment; ColumnValue.attribute is the
		// type attribute's text): the code of a type name, a's.
		public static int GetTypeCode(string typeName) { return a(typeName); }

		// DataAccess.AggregatesAndModifiers's names: the table whose columns it lists (ListColumns, which itself reduces a name by M) and the DUAL test
		// under IncludeDualTable (087's SqlStatementAnalyzer4x asks SqlMetadataHelpers.IsDualTable(catalog, schema, name) there).
		public static string NormalizeTableName(string tableName) { return M(tableName); }

		public static bool IsDualTable(string catalog, string schema, string tableName) { return g(catalog, schema, tableName); }
	}
}
