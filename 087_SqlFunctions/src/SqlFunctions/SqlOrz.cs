/*
 * Adds CROSS APPLY support for JSONTABLE, XMLTABLE, CSVTABLE, DELIMITEDTABLE and STRING_SPLIT on
 * top of a data access layer. CrossApplyDataAccess checks each SELECT. When the SELECT has a
 * cross-apply chain, CrossApplyHelper rewrites it without the chain or the columns and conditions
 * that refer to it, and appends one "__ca__N" column per function holding that function's first
 * argument. The rewritten query runs through the base layer, and one reader per function is built
 * over that result at the index of its appended column. Accessors then map each originally
 * selected column to a reader, to a column of the rewritten result, or to nothing.
 */
using System;
using EvdeFen.Sql;




namespace SqlFunctions
{





    internal sealed class CrossApplyHelper
    {

        public static SqlExpression GetFirstArgument(SqlCrossApply ca)
        {
            return GetArgument(ca, 0);
        }

        /// <summary>
        /// The second function argument is the root path. It must be a constant, because it is
        /// evaluated once with no row. Returns null when there are fewer than two arguments,
        /// otherwise the evaluated string, which defaults to "".
        /// </summary>
        public static String GetRootPath(SqlCrossApply ca)
        {
            SqlExpression sqlExpression = GetArgument(ca, 1);
            if (sqlExpression != null)
            {
                if (!sqlExpression.IsEvaluatable())
                {
                    throw ErrorFactory.a("SqlException", "Argument '{0}' to table-valued function '{1}' must be a constant expression.", new Object[]
                    {
                    "RootPath",
                    GetFunctionName(ca)
                    });
                }
                return sqlExpression.Evaluate().GetValueAsString("");
            }
            return null;
        }

        /// <summary>
        /// Reads the third argument in the same way. It yields 0 both when the argument is missing
        /// and as the default passed to GetValueAsInt.
        /// </summary>
        public static int GetFlags(SqlCrossApply ca)
        {
            SqlExpression sqlExpression = GetArgument(ca, 2);
            if (sqlExpression != null)
            {
                if (!sqlExpression.IsEvaluatable())
                {
                    throw ErrorFactory.a("SqlException", "Argument '{0}' to table-valued function '{1}' must be a constant expression.", new Object[]
                    {
                    "Flags",
                    GetFunctionName(ca)
                    });
                }
                return sqlExpression.Evaluate().GetValueAsInt(0);
            }
            return 0;
        }

        /// <summary>
        /// Returns the zero-based argument num, or null when the function has num or fewer
        /// arguments; for example, GetArgument(ca, 2) on a two-argument call returns null.
        /// </summary>
        public static SqlExpression GetArgument(SqlCrossApply ca, int num)
        {
            SqlFormulaColumn tableValuedFunction = ca.GetTableValuedFunction();
            if (tableValuedFunction.GetParameters().Size() > num)
            {
                return tableValuedFunction.GetParameters().Get(num);
            }
            return null;
        }

        public static String GetFunctionName(SqlCrossApply ca)
        {
            return ca.GetTableValuedFunction().GetFullName();
        }

        /// <summary>
        /// Element 0 of numArray receives the number of select columns that survive removal of
        /// cross-apply columns, which is also the index of the first appended "__ca__" column. For
        /// SELECT t.id, j.name ... CROSS APPLY JSONTABLE(t.doc) WITH (name ...), if j.name is
        /// removed then one column survives, numArray[0] is 1, and "__ca__1" lands at index 1. The
        /// query is cloned first so that the caller's original remains intact for column mapping.
        /// </summary>
        public static SQLQuery RewriteQuery(SQLQuery query, int[] numArray)
        {
            SqlParser newSqlParser = (SqlParser) query.GetQuery().Clone();
            new CrossApplyRemover().Modify(newSqlParser);


            numArray[0] = newSqlParser.GetSelect().GetColumns().Size();
            // The chain is read from the original query, not from the modified clone.
            newSqlParser = AddCrossApplyColumns(query.GetQuery(), newSqlParser);
            SQLQuery squery = new SQLQuery(newSqlParser, query.GetCommandType(), null, query.GetBatchId());
            squery.SetSettings(query.GetSettings());
            return squery;
        }

        /// <summary>
        /// Walks the chain in order and appends one column per function, aliased "__ca__1",
        /// "__ca__2" and so on, each built from that function's first argument. A function with no
        /// arguments throws.
        /// </summary>
        private static SqlParser AddCrossApplyColumns(SqlParser sp, SqlParser sqlParser2)
        {
            SqlQueryStatement @select = sqlParser2.GetSelect();
            SqlCrossApply sqlCrossApply = sp.GetSelect().GetTable().GetCrossApply();
            SqlCollection<SqlColumn> columns = @select.GetColumns();
            int num = 0;
            while (sqlCrossApply != null)
            {
                num++;
                SqlExpression sqlExpression = GetFirstArgument(sqlCrossApply);
                if (sqlExpression == null)
                {
                    throw ErrorFactory.a("SqlException", "Table-valued function '{0}' requires a column reference as the first argument.", new Object[0]);
                }
                SqlColumn sqlColumn = CreateAliasedColumn(sqlExpression, "__ca__" + num);
                columns.Add(sqlColumn);
                sqlCrossApply = sqlCrossApply.GetCrossApply();
            }
            @select.SetColumns(columns);
            return new SqlParser(@select);
        }

        /// <summary>
        /// Rebuilds the expression as a select column with the given alias, choosing the column
        /// class by the expression's runtime type. Operation columns and bare operation expressions
        /// both become SqlOperationColumn, and a bare value expression becomes SqlConstantColumn.
        /// Any other type throws.
        /// </summary>
        private static SqlColumn CreateAliasedColumn(SqlExpression expression, String str)
        {
            if (expression is SqlGeneralColumn)
            {
                SqlGeneralColumn sqlGeneralColumn = (SqlGeneralColumn)expression;
                return new SqlGeneralColumn(sqlGeneralColumn.GetTable(), sqlGeneralColumn.GetColumnName(), str);
            }
            if (expression is SqlConstantColumn)
            {
                SqlConstantColumn sqlConstantColumn = (SqlConstantColumn)expression;
                return new SqlConstantColumn(str, (SqlValueExpression)sqlConstantColumn.GetExpr());
            }
            if (expression is SqlFormulaColumn)
            {
                SqlFormulaColumn sqlFormulaColumn = (SqlFormulaColumn)expression;
                return new SqlFormulaColumn(sqlFormulaColumn.GetColumnName(), str, sqlFormulaColumn.GetParameters(), sqlFormulaColumn.GetOverClause());
            }
            if (expression is SqlOperationColumn)
            {
                SqlOperationColumn sqlOperationColumn = (SqlOperationColumn)expression;
                return new SqlOperationColumn(str, (SqlOperationExpression)sqlOperationColumn.GetExpr());
            }
            if (expression is SqlOperationExpression)
            {
                SqlOperationExpression sqlOperationExpression = (SqlOperationExpression)expression;
                return new SqlOperationColumn(str, sqlOperationExpression);
            }
            if (expression is SqlValueExpression)
            {
                SqlValueExpression sqlValueExpression = (SqlValueExpression)expression;
                return new SqlConstantColumn(str, sqlValueExpression);
            }
            if (expression is SqlSubQueryExpression)
            {
                SqlSubQueryExpression sqlSubQueryExpression = (SqlSubQueryExpression)expression;
                return new SqlSubQueryColumn(str, sqlSubQueryExpression);
            }
            throw ErrorFactory2.d("simplifyCrossApplyQuery", "Invalid expression type", new Object[0]);
        }

        /// <summary>
        /// Runs over the cloned query. It strips the cross apply from tables, drops the select
        /// columns the cross apply declares, and prunes the conditions those removals empty. A null
        /// returned from a visit means the node was removed, and that null is passed upward.
        /// </summary>
        private sealed class CrossApplyRemover : SqlModifier
        {
            /// <summary>
            /// Remembered so that column checks still find the cross apply after the statement's
            /// table has been rebuilt without one.
            /// </summary>
            private SqlCrossApply lastCrossApply = null;
            protected override SqlTable Visit(SqlTable sqlTable)
            {
                if (sqlTable.HasCrossApply())
                {
                    lastCrossApply = sqlTable.GetCrossApply();
                    // The last two constructor arguments are passed as null, which leaves the
                    // rebuilt table without its cross apply; every other part is copied.
                    return new SqlTable(sqlTable.GetCatalog(), sqlTable.GetSchema(), sqlTable.GetName(), sqlTable.GetAlias(), sqlTable.GetJoin(), sqlTable.GetNestedJoin(), sqlTable.GetQuery(), sqlTable.GetTableValueFunction(), null, null);
                }
                return sqlTable;
            }

            /// <summary>
            /// For IN-subquery tests and criteria, a null left or right side removes the whole
            /// node, a changed side rebuilds the node around it, and unchanged nodes fall through
            /// to base.Visit. For example, WHERE j.name = 'x' loses its left side and disappears.
            /// </summary>
            protected override SqlConditionNode Visit(SqlConditionNode sqlConditionNode)
            {
                SqlExpression leftExpression = null;
                SqlExpression escapeExpression = null;
                if (sqlConditionNode is SqlCondition)
                {
                    return Visit((SqlCondition)sqlConditionNode);
                }
                if (sqlConditionNode is SqlConditionInSelect)
                {
                    SqlConditionInSelect sqlConditionInSelect = (SqlConditionInSelect)sqlConditionNode;
                    leftExpression = Visit(sqlConditionInSelect.GetLeft());
                    if (leftExpression == null)
                    {
                        return null;
                    }
                    if (leftExpression != sqlConditionInSelect.GetLeft())
                    {
                        return new SqlConditionInSelect(leftExpression, sqlConditionInSelect.GetRightQuery(), sqlConditionInSelect.IsAll(), sqlConditionInSelect.GetOperator());
                    }
                }
                else if (sqlConditionNode is SqlCriteria)
                {
                    SqlCriteria sqlCriteria = (SqlCriteria)sqlConditionNode;
                    leftExpression = Visit(sqlCriteria.GetLeft());
                    if (sqlCriteria.GetRight() == null)
                    {
                        if (leftExpression == null)
                        {
                            return null;
                        }
                        if (leftExpression != sqlCriteria.GetLeft())
                        {
                            // With no right side, the escape expression is not visited and is kept
                            // as it was.
                            return new SqlCriteria(leftExpression, sqlCriteria.GetOperator(), sqlCriteria.GetCustomOp(), null, sqlCriteria.GetEscape());
                        }
                    }
                    else
                    {
                        SqlExpression rightExpression = Visit(sqlCriteria.GetRight());
                        escapeExpression = Visit(sqlCriteria.GetEscape());
                        if (leftExpression == null || rightExpression == null)
                        {
                            return null;
                        }
                        if (leftExpression != sqlCriteria.GetLeft() || rightExpression != sqlCriteria.GetRight() || escapeExpression != sqlCriteria.GetEscape())
                        {
                            return new SqlCriteria(leftExpression, sqlCriteria.GetOperator(), sqlCriteria.GetCustomOp(), rightExpression, escapeExpression);
                        }
                    }
                }
                return base.Visit(sqlConditionNode);
            }

            private SqlConditionNode Visit(SqlCondition condition)
            {
                SqlExpression sqlExpression = Visit(condition.GetLeft());
                SqlExpression sqlExpression2 = Visit(condition.GetRight());
                // Only AND can lose one side: WHERE t.id = 1 AND j.name = 'x' becomes WHERE t.id =
                // 1, while the same condition joined with OR is dropped entirely.
                if ((sqlExpression == null || sqlExpression2 == null) && (condition.GetLogicOp() != SqlLogicalOperator.And))
                {
                    return null;
                }
                // When one side of an AND is removed, the other side is kept only if it is itself
                // a condition node; otherwise the whole node is removed.
                if (sqlExpression == null)
                {
                    if (sqlExpression2 is SqlConditionNode)
                    {
                        return (SqlConditionNode)sqlExpression2;
                    }
                    return null;
                }
                else
                {
                    if (sqlExpression2 == null)
                    {
                        if (sqlExpression is SqlConditionNode)
                        {
                            return (SqlConditionNode)sqlExpression;
                        }
                        return null;
                    }
                    else
                    {
                        if (sqlExpression != condition.GetLeft() || sqlExpression2 != condition.GetRight())
                        {
                            return new SqlCondition(sqlExpression, condition.GetLogicOp(), sqlExpression2);
                        }
                        // Returning the same instance when nothing changed lets callers detect
                        // changes by reference, as the comparisons in the SqlConditionNode visit
                        // do.
                        return condition;
                    }
                }
            }

            protected override SqlColumn Visit(SqlColumn sqlColumn)
            {
                // Returning null removes the column from the select list.
                if (IsCrossApplyColumn(sqlColumn))
                {
                    return null;
                }
                return sqlColumn;
            }

            /// <summary>
            /// Only general columns are checked, against the current cross apply using
            /// DeclaresColumn with true; every other column kind is kept.
            /// </summary>
            private bool IsCrossApplyColumn(SqlColumn column)
            {
                if (column is SqlGeneralColumn)
                {
                    SqlCrossApply sqlCrossApply = GetCurrentCrossApply();
                    if (sqlCrossApply != null)
                    {
                        return sqlCrossApply.DeclaresColumn(column, true);
                    }
                }
                return false;
            }

            private SqlCrossApply GetCurrentCrossApply()
            {
                // The cross apply on the table of _statement takes precedence, and lastCrossApply
                // is used once that table has been rebuilt without one.
                SqlCrossApply crossApply = _statement.GetTable().GetCrossApply();
                if (crossApply == null)
                {
                    return lastCrossApply;
                }
                return crossApply;
            }
        }
    }

    /// <summary>
    /// Reader built for JSONTABLE over one column of the base result. IsQuoted steps through the
    /// elements under the root path, and Format returns a named value from the current element.
    /// </summary>
    internal sealed class JsonTableReader : ISqlRenderer
    {

        private IResultSet resultSet;

        private SqlCrossApply crossApply;

        private bool isArray;

        /// <summary>
        /// Current element position, -1 before the first element; valid positions run from 0 to
        /// count - 1.
        /// </summary>
        private int index;

        private int count;

        private IJsonNavigator navigator;

        private String rootPath;

        private int columnIndex;

        private bool initialized;

        /// <summary>
        /// num is the position of this function's appended column in the base result. A root path
        /// for which StringUtil2.ge is true becomes "$".
        /// </summary>
        public JsonTableReader(IResultSet resultSet, int num, SqlCrossApply sqlCrossApply)
        {
            this.resultSet = resultSet;
            columnIndex = num;
            this.rootPath = CrossApplyHelper.GetRootPath(sqlCrossApply);
            crossApply = sqlCrossApply;
            if (StringUtil2.ge(this.rootPath))
            {
                this.rootPath = "$";
            }
            initialized = false;
        }

        /// <summary>
        /// Passing true drops the loaded document so that the next IsQuoted loads it again from
        /// resultSet. Either way the position returns to -1.
        /// </summary>
        public void SetIndented(bool flag)
        {
            if (flag)
            {
                navigator = null;
                isArray = false;
                initialized = false;
                count = 0;
            }
            index = -1;
        }

        /// <summary>
        /// The first call after construction or a full reset loads the document and returns true
        /// without comparing index to count, leaving index at 0 for an array. Each later call
        /// advances one element and returns whether index is still below count. For a three-element
        /// array the calls return true, true, true, then false.
        /// </summary>
        public bool IsQuoted()
        {
            if (!initialized)
            {
                Load();
                return true;
            }
            MoveToNext();
            return index < count;
        }

        public bool IsNullable()
        {
            return false;
        }

        public String Format(String str)
        {
            if (navigator == null)
            {
                return null;
            }
            // A value is read only at a position inside the array and only when navigator.d
            // accepts the name. Kinds 3 and 4 are returned as navigator.O() gives them, kind 2
            // goes through StripQuotes, and any other kind gives null. A non-array root leaves
            // count at 0, so it always gives null.
            if (index < count && navigator.d(str))
            {
                String text;
                switch (navigator.s())
                {
                    case 4:
                    case 3:
                        text = navigator.O();
                        break;
                    case 2:
                        text = StripQuotes(navigator.O());
                        break;
                    default:
                        text = null;
                        break;
                }
                navigator.G("..");
                return text;
            }
            return null;
        }

        /// <summary>
        /// Null or empty input is returned unchanged; otherwise StringHelper.e is called with 1 and
        /// Length - 1, which is 1 and 3 for a four-character string.
        /// </summary>
        private String StripQuotes(String str)
        {
            if (str == null || str.Length == 0)
            {
                return str;
            }
            return StringHelper.e(str, 1, str.Length - 1);
        }

        public SqlColumnDefinition RenderDefinition(SqlColumn sqlColumn)
        {
            return crossApply.GetColumnDef(sqlColumn);
        }

        public bool IsCrossApplyAllowed(SqlCrossApply sqlCrossApply)
        {
            return crossApply == sqlCrossApply;
        }

        /// <summary>
        /// Marks the reader as loaded before anything else, so a negative column index, or a value
        /// for which StringUtil2.ge is true, is not retried; navigator then stays null and Format
        /// returns null.
        /// </summary>
        private void Load()
        {
            initialized = true;
            if (columnIndex < 0)
            {
                return;
            }
            String text = (String)resultSet.GetValue(columnIndex);
            if (!StringUtil2.ge(text))
            {
                navigator = new IJsonNavigator();
                navigator.e(true);
                navigator.i(text);
                navigator.w();
                navigator.G(rootPath);
                // Kind 1 at the root path is read as an array: count comes from navigator.X() and
                // the first element is selected at once. Kind 0 sets count to 0, and any other
                // kind leaves count and index as they were.
                if (navigator.s() == 1)
                {
                    isArray = true;
                    count = navigator.X();
                    index = -1;
                    MoveToNext();
                    return;
                }
                if (navigator.s() == 0)
                {
                    isArray = false;
                    count = 0;
                    index = -1;
                }
            }
        }

        /// <summary>
        /// Advances index and, for an array still in range, selects rootPath + "[index]", such as
        /// "$.items[2]" at index 2. Past the end, only index moves.
        /// </summary>
        private void MoveToNext()
        {
            index++;
            if (isArray && index < count)
            {
                navigator.G(rootPath + "[" + index + "]");
            }
        }
    }


    /// <summary>
    /// Reader built for CSVTABLE. On first use it parses the column's text into a CsvRowCursor and
    /// then walks that cursor's rows.
    /// </summary>
    internal sealed class CsvTableReader : ISqlRenderer
    {

        private IResultSet resultSet;

        private int columnIndex;

        private SqlCrossApply crossApply;

        private bool loaded;

        private CsvRowCursor rowCursor;

        public CsvTableReader(IResultSet iRS, int num, SqlCrossApply sqlCrossApply)
        {
            resultSet = iRS;
            columnIndex = num;
            crossApply = sqlCrossApply;
        }

        /// <summary>
        /// true makes the next IsQuoted parse the text again. Any existing cursor is always rewound
        /// to before its first row.
        /// </summary>
        public void SetIndented(bool flag)
        {
            if (flag)
            {
                loaded = false;
            }
            if (rowCursor != null)
            {
                rowCursor.Reset();
            }
        }

        /// <summary>
        /// Steps the cursor back one row and reports whether it is still on a row; from position 0
        /// it moves to -1 and returns false.
        /// </summary>
        public bool IsNullable()
        {
            return rowCursor != null && rowCursor.MovePrevious();
        }

        public bool IsQuoted()
        {
            if (!loaded)
            {
                Load();
            }
            return rowCursor != null && rowCursor.MoveNext();
        }

        public String Format(String str)
        {
            if (rowCursor != null)
            {
                return rowCursor.GetValue(str);
            }
            return null;
        }

        public SqlColumnDefinition RenderDefinition(SqlColumn sqlColumn)
        {
            return crossApply.GetColumnDef(sqlColumn);
        }

        public bool IsCrossApplyAllowed(SqlCrossApply sqlCrossApply)
        {
            return crossApply == sqlCrossApply;
        }

        /// <summary>
        /// The second argument is used here as the delimiter, and "," is used when StringUtil2.ge
        /// is true for it, including when the argument is missing.
        /// </summary>
        private String GetDelimiter()
        {
            String text = CrossApplyHelper.GetRootPath(crossApply);
            if (StringUtil2.ge(text))
            {
                return ",";
            }
            return text;
        }

        /// <summary>
        /// A cursor is always created, even when the text is not parsed, so that IsQuoted and
        /// Format then work on an empty set of rows.
        /// </summary>
        private void Load()
        {
            loaded = true;
            String text = (String)resultSet.GetValue(columnIndex);
            rowCursor = new CsvRowCursor();
            if (!StringUtil2.ge(text))
            {
                CsvParser parser = new CsvParser(rowCursor, GetDelimiter(), true);
                parser.m(text);
                parser.gB();
            }
        }

        /// <summary>
        /// Collects parser output. Values passed to Execute before the first Finish become header
        /// names mapped to their position, and each later group of values ended by Finish becomes
        /// one row. Execute("id"), Execute("name"), Finish(), Execute("1"), Execute("a"), Finish()
        /// gives id→0, name→1 and one row ["1", "a"].
        /// </summary>
        private sealed class CsvRowCursor : IStatementSink
        {
            private bool headerDone;

            private SynchronizedHashtable columnIndexes;

            private TypedList<TypedList<string>> rows;

            private TypedList<string> currentRow;

            /// <summary>
            /// Row position, -1 before the first row.
            /// </summary>
            private int position;

            public CsvRowCursor()
            {
                headerDone = false;
                columnIndexes = new SynchronizedHashtable();
                rows = new TypedList<TypedList<string>>();
                position = -1;
            }

            public int GetRowCount()
            {
                return rows.GetCount();
            }

            public bool MoveNext()
            {
                position++;
                return position < GetRowCount();
            }

            public bool MovePrevious()
            {
                position--;
                return position >= 0;
            }

            public void Reset()
            {
                position = -1;
            }

            /// <summary>
            /// Returns null when the position is outside the rows, when the name is unknown after
            /// StringUtil2.gI (the same normalization used on header names), or when the row is
            /// shorter than the column's index.
            /// </summary>
            public String GetValue(String str)
            {
                if (position >= 0 && position < GetRowCount())
                {
                    TypedList<String> row = rows.ItemAt(position);
                    str = StringUtil2.gI(str);
                    if (columnIndexes.ContainsKey(str))
                    {
                        int num = (int)columnIndexes.GetValue((object)str);
                        if (num >= 0 && num < row.GetCount())
                        {
                            return row.ItemAt(num);
                        }
                    }
                }
                return null;
            }

            public void Execute(String str)
            {
                if (!headerDone)
                {
                    // The stored index is the count of names already registered, so header names
                    // get 0, 1, 2 in arrival order.
                    columnIndexes.Put(StringUtil2.gI(str), columnIndexes.GetCount());

                    return;
                }
                if (currentRow == null)
                {
                    currentRow = new TypedList<string>();
                }
                currentRow.Add(str);
            }

            public void Finish()
            {
                headerDone = true;
                // The first Finish only closes the header. A group with no values is not added, so
                // rows always have at least one value.
                if (currentRow != null && currentRow.GetCount() > 0)
                {
                    rows.Add(currentRow);
                }
                currentRow = null;
            }
        }
    }

    /// <summary>
    /// Reader built for XMLTABLE. It walks items at a one-based indexed root path and reads each
    /// column from an attribute, from a lookup by name, or from both, as the flags argument
    /// decides.
    /// </summary>
    internal sealed class XmlTableReader : ISqlRenderer
    {

        private IResultSet resultSet;

        private int columnIndex;

        private SqlCrossApply crossApply;

        private String rootPath;

        /// <summary>
        /// Taken from the third argument: 0 tries attributes and then elements, 1 uses attributes
        /// only, 2 uses elements only, and any other value makes Format always return null.
        /// </summary>
        private int flags;

        private XmlPathCursor cursor;

        private bool loaded;

        private int index;

        private bool finished;

        public XmlTableReader(IResultSet iRS, int num, SqlCrossApply sqlCrossApply)
        {
            resultSet = iRS;
            this.columnIndex = num;
            this.rootPath = CrossApplyHelper.GetRootPath(sqlCrossApply);
            crossApply = sqlCrossApply;
            this.flags = CrossApplyHelper.GetFlags(sqlCrossApply);
            if (StringUtil2.ge(this.rootPath))
            {
                this.rootPath = "/*/*";
            }
        }

        /// <summary>
        /// true drops the cursor so that the next IsQuoted reloads. Either way the position returns
        /// to 0 and the end flag is cleared.
        /// </summary>
        public void SetIndented(bool flag)
        {
            if (flag)
            {
                cursor = null;
                loaded = false;
            }
            index = 0;
            finished = false;
        }

        public bool IsNullable()
        {
            return false;
        }

        /// <summary>
        /// Both branches report a row while finished is false. The first call loads and selects
        /// item 1, each later call selects the next index, and finished is set once selecting a
        /// path throws.
        /// </summary>
        public bool IsQuoted()
        {
            if (!loaded)
            {
                Load();
                return !finished;
            }
            MoveToNext();
            return !finished;
        }

        public String Format(String str)
        {
            if (cursor == null)
            {
                return null;
            }
            String text = null;
            if (!finished)
            {
                if (UseAttributes())
                {
                    text = FindAttribute(str);
                }
                // The element lookup runs only when the attribute lookup gave a value for which
                // StringUtil2.ge is true, so an attribute wins over an element of the same name.
                if (StringUtil2.ge(text) && UseElements())
                {
                    text = FindElement(str);
                }
            }
            return text;
        }

        public SqlColumnDefinition RenderDefinition(SqlColumn sqlColumn)
        {
            return crossApply.GetColumnDef(sqlColumn);
        }

        public bool IsCrossApplyAllowed(SqlCrossApply sqlCrossApply)
        {
            return crossApply == sqlCrossApply;
        }

        private bool UseAttributes()
        {
            return flags == 1 || flags == 0;
        }

        private bool UseElements()
        {
            return flags == 2 || flags == 0;
        }

        private String FindAttribute(String str)
        {
            for (int i = 0; i < cursor.j(); i++)
            {
                if (StringUtil2.cF(str, cursor.d(i)))
                {
                    return cursor.f(i);
                }
            }
            return null;
        }

        /// <summary>
        /// The value of cursor.P() is taken before the move, and the finally block passes it to
        /// cursor.r with [index] appended, whether the lookup returned or threw. A failing lookup
        /// gives null.
        /// </summary>
        private String FindElement(String str)
        {
            String text = cursor.P();
            try
            {
                cursor.r(str);
                return cursor.H();
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                cursor.r(IndexedPath(text, index));
            }
        }

        /// <summary>
        /// Marks the reader as loaded first, so a negative column index or a blank value leaves
        /// cursor null and is not retried.
        /// </summary>
        private void Load()
        {
            loaded = true;
            if (columnIndex < 0)
            {
                return;
            }
            index = 0;
            finished = false;
            String text = (String)resultSet.GetValue(columnIndex);
            if (!StringUtil2.ge(text))
            {
                cursor = new XmlPathCursor();
                cursor.i(true);
                cursor.X(text);
                cursor.b();
                MoveToNext();
            }
        }

        private String IndexedPath(String str, int num)
        {
            return str + "[" + num + "]";
        }

        /// <summary>
        /// Any exception while selecting the next indexed path is taken as the end of the items and
        /// sets finished.
        /// </summary>
        private void MoveToNext()
        {
            index++;
            try
            {
                cursor.r(IndexedPath(rootPath, index));
            }
            catch (Exception)
            {
                finished = true;
            }
        }
    }

    /// <summary>
    /// Proxy that handles SELECT statements with a cross apply itself and passes every other
    /// statement to the base unchanged.
    /// </summary>
    internal class CrossApplyDataAccess : EvdeFen.Sql.ProxyIDataAccess
    {
        private IDataConnection connection;

        /// <summary>
        /// The wrapped access d passes through ExecModel and DataAccessWrapper before reaching the
        /// base proxy; the connection is kept for building result sets.
        /// </summary>
        public CrossApplyDataAccess(IDataConnection c, IDataAccess d) : base(c, new DataAccessWrapper(c, new ExecModel(c, d)))
        {
            connection = c;
        }


        /// <summary>
        /// Prepares the rewritten query, then runs readers and formatters over a result set built
        /// from the prepared columns only to obtain the final column metadata. The caller's
        /// statement is not modified here.
        /// </summary>
        public override EvdeFen.Sql.PreparedResult PrepareQuery(IDataStatement statement)
        {
            SqlParser query = statement.GetQuery().GetQuery();
            if (HasCrossApply(query))
            {
                int[] numArray = new int[1];
                SQLQuery newQuery = CrossApplyHelper.RewriteQuery(statement.GetQuery(), numArray);
                ColumnSource[] sources = MapColumns(query, newQuery);
                IDataStatement newStatement = CreateStatement(newQuery);
                EvdeFen.Sql.PreparedResult preparedResult = base.PrepareQuery(newStatement);
                ResultSetBuilder builder = new ResultSetBuilder((IDataContext)connection, null);
                IResultSet resultSet = builder.ApplyProjection(preparedResult.GetColumns(), null).GetResultSet();

                ISqlRenderer[] evaluators = CreateEvaluators(query, numArray[0], resultSet);
                IValueFormatter[] formatters = CreateFormatters(sources, evaluators, resultSet);
                ColumnInfo[] ci = new CrossApplyResultSet(resultSet, (IDataContext)connection, formatters, evaluators).GetMetadata();
                return new EvdeFen.Sql.PreparedResult(InfoUtilities.ConvertToMetaInfos(ci), null);
            }
            return base.PrepareQuery(statement);
        }

        public override IResultSet ExecuteQuery(IDataStatement statement, QueryParameterCollection parameters, int num)
        {
            SqlParser query = statement.GetQuery().GetQuery();
            if (HasCrossApply(query))
            {
                int[] numArray = new int[1];
                SQLQuery newQuery = CrossApplyHelper.RewriteQuery(statement.GetQuery(), numArray);
                ColumnSource[] sources = MapColumns(query, newQuery);
                // Unlike PrepareQuery, this replaces the query on the caller's statement with the
                // rewritten one before executing.
                statement.GetQuery().SetQuery(newQuery.GetQuery());
                IResultSet baseResult = base.ExecuteQuery(statement, parameters, num);
                IResultSet result;
                // If building the readers or formatters fails, the base result is closed, errors
                // from closing are ignored, and the original exception is rethrown with its stack
                // trace.
                try
                {
                    ISqlRenderer[] evaluators = CreateEvaluators(query, numArray[0], baseResult);
                    IValueFormatter[] formatters = CreateFormatters(sources, evaluators, baseResult);
                    result = new CrossApplyResultSet(baseResult, (ProviderConnection2)connection, formatters, evaluators);
                }
                catch (Exception)
                {
                    if (baseResult != null)
                    {
                        try
                        {
                            baseResult.Close();
                        }
                        catch (Exception)
                        {
                        }

                    }
                    throw;
                }
                return result;
            }
            return base.ExecuteQuery(statement, parameters, num);
        }

        /// <summary>
        /// Maps each originally selected column, by its position, to a source. A general column
        /// declared by a function in the chain maps to that function. Otherwise the first rewritten
        /// select column whose alias matches under StringUtil2.ch supplies the index. Anything else
        /// has no source.
        /// </summary>
        private ColumnSource[] MapColumns(SqlParser originalQuery, SQLQuery newQuery)
        {
            SqlCrossApply crossApply = originalQuery.GetSelect().GetTable().GetCrossApply();
            SqlCollection<SqlColumn> columns = originalQuery.GetSelect().GetColumns();
            SqlCollection<SqlColumn> columns2 = newQuery.GetQuery().GetSelect().GetColumns();
            ColumnSource[] sources = new ColumnSource[columns.Size()];
            for (int i = 0; i < columns.Size(); i++)
            {
                SqlColumn sqlColumn = columns.Get(i);
                if (sqlColumn is SqlGeneralColumn)
                {
                    SqlCrossApply sqlCrossApply = FindDeclaringCrossApply(sqlColumn, crossApply);
                    if (sqlCrossApply != null)
                    {
                        sources[i] = new ColumnSource(sqlColumn, -1, sqlCrossApply);
                        continue;
                    }
                }
                for (int j = 0; j < columns2.Size(); j++)
                {
                    SqlColumn sqlColumn2 = columns2.Get(j);
                    if (StringUtil2.ch(sqlColumn.GetAlias(), sqlColumn2.GetAlias()))
                    {
                        sources[i] = new ColumnSource(sqlColumn, j, null);
                        break;
                    }
                }
                if (sources[i] == null)
                {
                    sources[i] = new ColumnSource(sqlColumn, -1, null);
                }
            }
            return sources;
        }

        private SqlCrossApply FindDeclaringCrossApply(SqlColumn sqlColumn, SqlCrossApply sqlCrossApply)
        {
            // Columns bound to a table that is not a pseudo table are never function columns. Any
            // other column is checked against each function in chain order, and the first function
            // that declares it is returned.
            SqlTable table = sqlColumn.GetTable();
            if (table != null && !table.IsPseudoTable())
            {
                return null;
            }
            for (SqlCrossApply sqlCrossApply2 = sqlCrossApply; sqlCrossApply2 != null; sqlCrossApply2 = sqlCrossApply2.GetCrossApply())
            {
                if (sqlCrossApply2.DeclaresColumn(sqlColumn, false))
                {
                    return sqlCrossApply2;
                }
            }
            return null;
        }

        /// <summary>
        /// A stored parse failure is thrown here, so a statement that failed to parse fails before
        /// reaching the base layer. Non-SELECT statements never count as having a cross apply.
        /// </summary>
        private SqlCrossApply GetCrossApply(SqlParser parser)
        {
            if (parser.failedParseException != null)
            {
                throw parser.failedParseException;
            }
            if (parser.GetStatementType() != StatementType.SELECT)
            {
                return null;
            }
            return parser.GetSelect().GetTable().GetCrossApply();
        }

        private bool HasCrossApply(SqlParser parser)
        {
            return GetCrossApply(parser) != null;
        }

        /// <summary>
        /// Builds one reader per function in chain order. The reader for the k-th function,
        /// counting from 0, reads base column num + k, which matches the "__ca__" columns appended
        /// by RewriteQuery. With num 1 and two functions, the readers read columns 1 and 2.
        /// </summary>
        private ISqlRenderer[] CreateEvaluators(SqlParser parser, int num, IResultSet resultSet)
        {
            SqlCrossApply crossApply = parser.GetSelect().GetTable().GetCrossApply();
            ItemList<ISqlRenderer> evaluators = new ItemList<ISqlRenderer>();
            int num2 = num;
            while (crossApply != null)
            {
                String name = CrossApplyHelper.GetFunctionName(crossApply);
                // Every function needs at least one WITH column definition, and DELIMITEDTABLE
                // exactly one; a function name outside the five handled here throws.
                if (crossApply.GetColumnDefinitions().Size() == 0)
                {
                    throw ErrorFactory.a("SqlException", "Table-valued function requires '{0}' at least 1 column definition in the WITH clause.", new Object[]
                    {
                        name
                    });
                }
                if (StringUtil2.ch("JSONTABLE", name))
                {
                    evaluators.Add(new JsonTableReader(resultSet, num2, crossApply));
                }
                else if (StringUtil2.ch("XMLTABLE", name))
                {
                    evaluators.Add(new XmlTableReader(resultSet, num2, crossApply));
                }
                else if (StringUtil2.ch("CSVTABLE", name))
                {
                    evaluators.Add(new CsvTableReader(resultSet, num2, crossApply));
                }
                else if (StringUtil2.ch("DELIMITEDTABLE", name))
                {
                    if (crossApply.GetColumnDefinitions().Size() > 1)
                    {
                        throw ErrorFactory.a("SqlException", "DELIMITEDTABLE expression only supports a single column definition.", Array.Empty<object>());
                    }
                    evaluators.Add(new CsvValueCursor(resultSet, num2, crossApply));
                }
                else
                {
                    if (!StringUtil2.ch("STRING_SPLIT", name))
                    {
                        throw ErrorFactory.a("SqlException", "CROSS APPLY clause is followed by unsupported table-valued function '{0}'.", new Object[]
                        {
                            name
                        });
                    }
                    evaluators.Add(new SplitValueCursor(resultSet, num2, crossApply));
                }
                crossApply = crossApply.GetCrossApply();
                num2++;
            }
            return evaluators.n();
        }

        /// <summary>
        /// Builds one accessor per output column, in MapColumns order. No source gives
        /// NullSqlColumnAccessor. A function source gives CursorColumnAccessor bound to that
        /// function's reader and column definition. An index source gives OrdinalColumnAccessor
        /// over the base metadata at that index.
        /// </summary>
        private IValueFormatter[] CreateFormatters(ColumnSource[] sources, ISqlRenderer[] evaluators, IResultSet resultSet)
        {
            ColumnInfo[] metadata = resultSet.GetMetadata();
            IValueFormatter[] array = new IValueFormatter[sources.Length];
            for (int i = 0; i < array.Length; i++)
            {
                SqlColumn column = sources[i].GetColumn();
                if (sources[i].IsPlainColumn())
                {
                    array[i] = new NullSqlColumnAccessor(column);
                }
                else if (sources[i].HasCrossApply())
                {
                    SqlCrossApply sqlCrossApply = sources[i].GetCrossApply2();
                    SqlColumnDefinition columnDef = sqlCrossApply.GetColumnDef(column.GetColumnName());
                    ISqlRenderer evaluator = FindEvaluator(evaluators, sqlCrossApply);
                    array[i] = new CursorColumnAccessor(i, evaluator, columnDef, column.GetAlias());
                }
                else
                {
                    array[i] = new OrdinalColumnAccessor(metadata[sources[i].GetSourceIndex()], i);
                }
            }
            return array;
        }

        /// <summary>
        /// Matches a reader to a function by reference through IsCrossApplyAllowed, and returns
        /// null if no reader matches.
        /// </summary>
        private ISqlRenderer FindEvaluator(ISqlRenderer[] evaluators, SqlCrossApply sqlCrossApply)
        {
            foreach (ISqlRenderer evaluator in evaluators)
            {
                if (evaluator.IsCrossApplyAllowed(sqlCrossApply))
                {
                    return evaluator;
                }
            }
            return null;
        }

        /// <summary>
        /// Records where an output column comes from: a function (sourceIndex -1), a column of the
        /// rewritten result (sourceIndex 0 or more with no function), or nothing (neither set).
        /// </summary>
        private sealed class ColumnSource
        {

            private readonly int sourceIndex;

            private readonly SqlCrossApply crossApply;

            private readonly SqlColumn column;

            public ColumnSource(SqlColumn sqlColumn, int num, SqlCrossApply sqlCrossApply)
            {
                column = sqlColumn;
                sourceIndex = num;
                crossApply = sqlCrossApply;
            }

            public int GetSourceIndex()
            {
                return sourceIndex;
            }

            public SqlColumn GetColumn()
            {
                return column;
            }

            public SqlCrossApply GetCrossApply2()
            {
                return crossApply;
            }

            public bool HasCrossApply()
            {
                return crossApply != null;
            }

            public bool IsPlainColumn()
            {
                return crossApply == null && sourceIndex < 0;
            }
        }

    }
}
