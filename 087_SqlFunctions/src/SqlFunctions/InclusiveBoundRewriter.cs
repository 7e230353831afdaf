/*
 * Walks a statement's condition tree and rewrites each comparison of a column against a value so
 * that the bound becomes the start of the following day, with the operator adjusted to match.
 * Column metadata is loaded on the first matching criterion and then cached for the life of the
 * instance. Every node, rewritten or not, is passed on to the base visitor.
 */
namespace SqlFunctions {

#nullable disable

    using System;
    using EvdeFen.Sql;


    internal sealed class InclusiveBoundRewriter : SqlModifier {

        private IDataContext context;

        /// <summary>
        /// Column metadata keyed by lower-cased table name; it stays null until the first criterion
        /// needs it, and later visits reuse it.
        /// </summary>
        private TypedHashtable<string, ColumnInfoCollection> columnsByTable;

        public InclusiveBoundRewriter(IDataContext dataContext){
            context = dataContext;
            columnsByTable = null;
        }

        protected override SqlConditionNode Visit(SqlConditionNode node){
            if (node is SqlCriteria){
                SqlCriteria criteria = (SqlCriteria)node;
                SqlExpression left = criteria.GetLeft();
                SqlExpression right = criteria.GetRight();
                if (left is SqlGeneralColumn && right is SqlValueExpression){
                    SqlColumn column = (SqlColumn)left;
                    if (columnsByTable == null){
                        columnsByTable = context.Prepare(_statement);
                    }
                    // An unqualified column passes a null alias, which leaves table resolution to
                    // the statement.
                    SqlTable table = _statement.GetResolvedTable(column.GetTable() == null ? null : column.GetTable().GetAlias());
                    ColumnInfoCollection columns = columnsByTable.Get(table.GetName().ToLower());
                    // Only a column that is found by name and alias in the metadata and has type
                    // code 5 is rewritten; any other column falls through unchanged.
                    if (columns != null && columns.IndexOfColumn(column.GetColumnName(), column.GetAlias()) != -1 && columns.GetColumnByName(column.GetColumnName()).GetDataType() == 5){
                        SqlValueExpression value = (SqlValueExpression)right;
                        ComparisonType op = criteria.GetOperator();
                        if (op == ComparisonType.SMALLER_EQUAL || op == ComparisonType.BIGGER){
                            SqlValueExpression bound = null;
                            int dataType = value.GetParameterDataType();
                            if (dataType == 16){
                                // A type-16 parameter is read as a string and parsed. It is moved
                                // forward one day and then rebuilt from its year, month and day
                                // only, so any time part is dropped.
                                DateValue parsed = DateValue.ParseAssumeUtc(value.GetParameterValueAsString(), false);
                                parsed.AddDays(1);
                                DateValue nextDay = new DateValue(parsed.GetYear(), parsed.GetMonth(), parsed.GetDay());
                                bound = new SqlValueExpression(SqlValueType.STRING, nextDay.ToString());
                            }else if (dataType == 5 || dataType == 6){
                                DateValue date = (DateValue)value.GetParameterValue();
                                date.AddDays(1);
                                DateValue followingDay = new DateValue(date.GetYear(), date.GetMonth(), date.GetDay());
                                bound = new SqlValueExpression(value.GetParameterName(), new SqlValue(value.GetParameterDataType(), followingDay, SqlValue.DEFAULTDATETIMEFORMATS));
                            }
                            // For a value on day D, column > D becomes column >= D+1, and column
                            // <= D becomes column < D+1. Other parameter types leave bound null,
                            // so the node is not changed.
                            if (bound != null){
                                if (op == ComparisonType.BIGGER){
                                    node = new SqlCriteria(left, ComparisonType.BIGGER_EQUAL, bound);
                                }else if (op == ComparisonType.SMALLER_EQUAL){
                                    node = new SqlCriteria(left, ComparisonType.SMALLER, bound);
                                }
                            }
                        }
                    }
                }
            }
            return base.Visit(node);
        }
    }
}
