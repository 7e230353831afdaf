// FormulaFactory, the connection's formula builder (ODataConnection2.GetFormulaBuilder gives B; WrapperResultSet
// builds its computed columns with one), like 087's FormulaBuilder2, its readable twin: a parsed expression made a
// formula, each operand built before its parent, the first matching kind winning: a value (ValueFormula), an
// arithmetic operation, a comparison (a FALSE one a constant; IN (...) one formula per item), a function column, a
// column (ColumnFormula), a constant, an operation column (its inner expression), NOT, AND/OR, a scalar sub-query
// (SubQueryFormula), an interval, a literal text, EXISTS (read as the sub-query's column); a null expression gives
// none, any other kind is refused (the engine holds no literal-text expression, 087's SqlLiteralExpression). Functions: CASE as [operand, when1, then1, ..., else?] (CaseFormula with its
// WhenClauses), MOD, ABS and POWER to their 089 formulas, any other name to a formula of the function that the
// evaluation context resolves (087's FunctionFormula, this driver's FormulaWithFunction: CAST, ISNULL, GREATEST, the
// aggregates, ... are functions of the driver's FunctionResolver). ValueFormula and ColumnFormula are as 087's.
using EvdeFen.Sql;

namespace ODataProvider {
    internal class FormulaFactory : IFormulaBuilder {
        public static readonly FormulaFactory B = new FormulaFactory();

        public IFormula Build(SqlExpression expr) {
            if (expr is SqlValueExpression) {
                return new ValueFormula(expr.Evaluate());
            }
            if (expr is SqlOperationExpression) {
                SqlOperationExpression operation = (SqlOperationExpression)expr;
                return new ArithmeticFormula(Build(operation.GetLeft()), operation.GetOperator(), Build(operation.GetRight()));
            }
            if (expr is SqlCriteria) {
                SqlCriteria criteria = (SqlCriteria)expr;
                // A FALSE comparison is a constant: its sides are never built.
                if (criteria.GetOperator() == ComparisonType.FALSE) {
                    return new ValueFormula(new SqlValue(SqlValueType.BOOLEAN, "FALSE"));
                }
                IFormula left = Build(criteria.GetLeft());
                if (criteria.GetRight() is SqlExpressionList) {
                    SqlExpression[] items = ((SqlExpressionList)criteria.GetRight()).GetExprList();
                    ItemList2<IFormula> rights = new ItemList2<IFormula>();
                    foreach (SqlExpression item in items) rights.Add(Build(item));
                    return new ComparisonFormula(left, criteria.GetOperator(), rights);
                }
                return new ComparisonFormula(left, criteria.GetOperator(), Build(criteria.GetRight()));
            }
            if (expr is SqlFormulaColumn) {
                return BuildFunction((SqlFormulaColumn)expr);
            }
            if (expr is SqlGeneralColumn) {
                return new ColumnFormula((SqlGeneralColumn)expr);
            }
            if (expr is SqlConstantColumn) {
                return new ValueFormula(((SqlConstantColumn)expr).Evaluate());
            }
            // An operation column adds no node of its own: its inner expression is built.
            if (expr is SqlOperationColumn) {
                return Build(((SqlOperationColumn)expr).GetExpr());
            }
            if (expr is SqlConditionNot) {
                return new NotFormula(Build(((SqlConditionNot)expr).GetCondition()));
            }
            if (expr is SqlCondition) {
                SqlCondition condition = (SqlCondition)expr;
                return new LogicalFormula(Build(condition.GetLeft()), condition.GetLogicOp(), Build(condition.GetRight()));
            }
            if (expr is SqlSubQueryColumn) {
                return new SubQueryFormula((SqlSubQueryColumn)expr);
            }
            if (expr is SqlSubQueryExpression) {
                return new SubQueryFormula(new SqlSubQueryColumn((SqlSubQueryExpression)expr));
            }
            if (expr is SqlIntervalExpression) {
                return new IntervalFormula((SqlIntervalExpression)expr);
            }
            if (expr is SqlConditionExists) {
                // EXISTS is read as a column that holds the sub-query's result.
                return new ColumnFormula(new SqlSubQueryColumn(new SqlSubQueryExpression(((SqlConditionExists)expr).GetSubQuery())));
            }
            if (expr == null) {
                return null;
            }
            throw ErrorFactory.N("Formula", "Unsupported expression.");
        }

        protected internal virtual IFormula BuildFunction(SqlFormulaColumn column) {
            string name = column.GetColumnName();
            SqlCollection<SqlExpression> parameters = column.GetParameters();
            if (StringUtil.TL("CASE", name)) {
                return BuildCase(column, parameters);
            }
            ItemList2<IFormula> formulas = new ItemList2<IFormula>();
            for (int i = 0; i < parameters.Size(); i++) formulas.Add(Build(parameters.Get(i)));
            if (StringUtil.TL("MOD", name)) return new ModFormula(column, formulas);
            if (StringUtil.TL("ABS", name)) return new AbsFormula(column, formulas);
            if (StringUtil.TL("POWER", name)) return new PowerFormula(column, formulas);
            return new FunctionFormula(column, name, formulas);
        }

        /// <summary>[initial, when1, then1, when2, then2, ..., else?]: a null first item is a searched CASE.</summary>
        private IFormula BuildCase(SqlFormulaColumn column, SqlCollection<SqlExpression> parameters) {
            if (parameters.Size() == 0) {
                throw ErrorFactory.N("Formula", "Invalid CASE clause.");
            }
            IFormula operand = parameters.Get(0) == null ? null : Build(parameters.Get(0));
            ItemList2<WhenClause> clauses = new ItemList2<WhenClause>();
            int i = 1;
            while (i + 1 < parameters.Size()) {
                IFormula when = Build(parameters.Get(i++));
                clauses.Add(new WhenClause(when, Build(parameters.Get(i++))));
            }
            IFormula otherwise = i < parameters.Size() ? Build(parameters.Get(i)) : null;
            return new CaseFormula(column, operand, clauses, otherwise);
        }

        /// <summary>A function that the evaluation context resolves by name (087's FunctionFormula).</summary>
        private sealed class FunctionFormula : FormulaWithFunction {
            public FunctionFormula(SqlFormulaColumn column, string name, ItemList2<IFormula> parameters) : base(column, name, parameters) { }
        }
    }

    /// <summary>A literal value (087's ValueFormula): constant; a number is read by a converter of its own, any other
    /// value by the context's; its type is the sizes of its data type (the engine's SqlValue carries no type of its own).</summary>
    internal sealed class ValueFormula : FormulaBase {
        private readonly SqlValue value;
        private ResultDataType cachedType;
        private IValueConverter numberConverter;

        public ValueFormula(SqlValue value) {
            this.value = value;
        }

        public override object Evaluate(FormulaEvaluationContext context, IResultSet rs) {
            if (value == null || value.GetValueType() == SqlValueType.NULL) {
                return null;
            }
            ResultDataType type = GetResultDataType(context);
            IValueConverter converter;
            if (value.GetValueType() == SqlValueType.NUMBER) {
                if (numberConverter == null) {
                    numberConverter = new ValueConverter2();
                }
                converter = numberConverter;
            } else {
                converter = context.GetConverter();
            }
            return converter.GetValueAsObject(value.GetOriginalValue(), type.DataType, type.Scale, null);
        }

        public override ResultDataType GetResultDataType(FormulaEvaluationContext context) {
            if (cachedType == null) {
                int[] sizes = TypeNameResolver.A(value.GetDataType(), null, null);
                cachedType = new ResultDataType(value.GetDataType(), sizes[0], sizes[1], sizes[2]);
            }
            return cachedType;
        }

        public override bool ResultIsConstant() {
            return true;
        }
    }

    /// <summary>A column of the current row (087's ColumnFormula): found by its alias (and its table's alias, when
    /// both sides name one) among the row's columns once, then read by that position; its type is the context's
    /// metadata of the column.</summary>
    internal class ColumnFormula : FormulaBase {
        private readonly SqlColumn column;
        private int index = -1;
        private ResultDataType cachedType;

        public ColumnFormula(SqlColumn column) {
            this.column = column;
        }

        public override object Evaluate(FormulaEvaluationContext context, IResultSet rs) {
            return rs.GetValue(FindIndex(rs.GetMetadata()));
        }

        public override ResultDataType GetResultDataType(FormulaEvaluationContext context) {
            if (cachedType == null) {
                ColumnInfo metadata = context.GetMetadata(column);
                if (metadata == null) {
                    throw ErrorFactory.N("", "The column '{0}' was not found.", column.HasAlias() ? column.GetAlias() : column.GetColumnName());
                }
                cachedType = new ResultDataType(metadata.GetDataType(), metadata.GetColumnSize(), metadata.GetPrecision(), metadata.GetScale());
            }
            return cachedType;
        }

        private int FindIndex(ColumnInfo[] columns) {
            if (index == -1) {
                if (columns != null) {
                    SqlTable table = column.GetTable();
                    for (int i = 0; i < columns.Length; i++) {
                        string tableAlias = table == null ? null : table.GetAlias();
                        if (tableAlias != null && columns[i].GetTableAlias() != null && !StringUtil.TL(tableAlias, columns[i].GetTableAlias())) {
                            continue;
                        }
                        if (StringUtil.TL(column.GetAlias(), columns[i].GetColumnAlias())) {
                            index = i;
                            break;
                        }
                    }
                }
                if (index == -1) {
                    throw ErrorFactory.N("Formula", "Unable to find the '{0}' column in the ResultSet.", column.HasAlias() ? column.GetAlias() : column.GetColumnName());
                }
            }
            return index;
        }
    }

    /// <summary>A scalar sub-query, read as the column of the row that holds its result (087's SubQueryFormula).</summary>
    internal sealed class SubQueryFormula : ColumnFormula {
        public SubQueryFormula(SqlSubQueryColumn column) : base(column) { }
    }
}
