/*
 * Query rewriting and built-in function support for the SQL layer. WhereClauseFilter and
 * BoundaryAdjuster are SqlModifier visitors. The first strips WHERE-clause comparisons on columns
 * that the metadata does not allow, collapsing parent conditions as their children vanish. The
 * second rewrites <= and > comparisons on Date columns into < and >= against an adjusted value,
 * fetching metadata lazily from the connection. The remaining classes derive from FunctionBase:
 * the CASE and ISNULL functions evaluate locally and compute a result type in Prepare, while the
 * @@ROWCOUNT and SCOPE_IDENTITY functions read state from the connection's event hub.
 */
using System;

using EvdeFen.Sql;

namespace DataAccess
{
    /// <summary>
    /// A null returned from the column visit marks the comparison that holds it for removal, and
    /// the condition visit below carries that removal up the tree.
    /// </summary>
    internal class WhereClauseFilter : SqlModifier
    {
        /// <summary>
        /// Column metadata keyed by table name in the form produced by StringUtil.av; only a target
        /// table present here is filtered at all.
        /// </summary>
        KeyValueMap<string, ColumnInfoCollection> metaTableMap;
        bool ignoreReadOnly;
        SqlTable targetTable;

        /// <summary>
        /// When ignoreROColumns is false, no column is ever removed, because the removal in the
        /// column visit requires it to be true.
        /// </summary>
        public WhereClauseFilter(KeyValueMap<string, ColumnInfoCollection> metaTables, SqlTable t, bool ignoreROColumns)
        {
            metaTableMap = metaTables;
            ignoreReadOnly = ignoreROColumns;
            targetTable = t;
        }

        protected override SqlColumn Visit(SqlColumn sqlColumn)
        {
            // Only general columns inside the CRITERIA clause are checked; columns in other
            // clauses go to the base visit unchanged.
            if (CLAUSE_TYPE.CRITERIA == _clause &&
                sqlColumn is SqlGeneralColumn)
            {
                // The lookup always uses the target table's name, regardless of which table the
                // column itself names.
                string tableName = StringUtil.av(targetTable.GetName());
                if (metaTableMap.ContainsKey(tableName))
                {
                    ColumnInfo info = metaTableMap.J(tableName).GetColumnByName(sqlColumn.GetColumnName());
                    // A column is kept when it is a key, or when its IsValidInWhere extra info
                    // passes StringUtil.Id with false as the default; a column the metadata does
                    // not know (info null) counts as not valid.
                    bool validFactor = false;
                    if (info != null)
                    {
                        if (info.GetIsKey() || StringUtil.Id(info.GetExtraInfo("IsValidInWhere"), false))
                        {
                            validFactor = true;
                        }
                    }

                    if (!validFactor && ignoreReadOnly == true)
                    {
                        // Returning null removes the column; the caller then sees a changed side
                        // and drops or collapses the enclosing node.
                        return null;
                    }
                }
            }
            return base.Visit(sqlColumn);
        }

        protected override SqlConditionNode Visit(SqlConditionNode sqlConditionNode)
        {

            // For logical nodes, both sides are visited, and the node is rebuilt only when a side
            // changed, compared by reference.
            if (sqlConditionNode is SqlCondition)
            {
                SqlCondition condition = (SqlCondition)sqlConditionNode;
                SqlExpression leftExpression = Visit(condition.GetLeft());
                SqlExpression rightExpression = Visit(condition.GetRight());

                if (leftExpression != condition.GetLeft() ||
                    rightExpression != condition.GetRight())
                {
                    // If one side was removed, the surviving side replaces the whole node; for
                    // example, A AND B with B removed becomes just A. With both sides gone, null
                    // is returned, so the parent collapses in turn.
                    if (leftExpression != null && rightExpression != null)
                    {
                        return new SqlCondition(leftExpression, condition.GetLogicOp(), rightExpression);
                    }
                    else if (leftExpression != null)
                    {
                        // The surviving side is cast back to SqlConditionNode so that it can stand
                        // in for the whole node.
                        return (SqlConditionNode)leftExpression;
                    }
                    else if (rightExpression != null)
                    {
                        return (SqlConditionNode)rightExpression;
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return condition;
                }
            }
            else if (sqlConditionNode is SqlCriteria)
            {
                // A comparison cannot stand with one operand, so losing either side drops the
                // whole criteria; for example, col = 5 with col removed returns null.
                SqlCriteria criteria = (SqlCriteria)sqlConditionNode;
                SqlExpression leftExpression = Visit(criteria.GetLeft());
                SqlExpression rightExpression = Visit(criteria.GetRight());

                if (leftExpression != criteria.GetLeft() ||
                    rightExpression != criteria.GetRight())
                {
                    if (leftExpression != null && rightExpression != null)
                    {
                        return new SqlCriteria(leftExpression, criteria.GetOperator(), rightExpression);
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return criteria;
                }
            }

            // Node kinds other than SqlCondition and SqlCriteria go to the base visit untouched by
            // this filter.
            return base.Visit(sqlConditionNode);
        }
    }
    ///
    /// Modifier which changes <= and > clauses over TIME type to < and >= clauses
    ///
    internal sealed class BoundaryAdjuster : SqlModifier
    {
        private IConnectionHost hostConnection;
        /// <summary>
        /// Metadata cache that stays null until the first column-to-value comparison needs it. It
        /// is then filled once by PrepareStatement on the host connection and reused for later
        /// criteria.
        /// </summary>
        KeyValueMap<string, ColumnInfoCollection> metaTables;
        public BoundaryAdjuster(IConnectionHost connection)
        {
            hostConnection = connection;
            metaTables = null;
        }

        protected override SqlConditionNode Visit(SqlConditionNode sqlConditionNode)
        {
            if (sqlConditionNode is SqlCriteria)
            {
                SqlCriteria criteria = (SqlCriteria)sqlConditionNode;
                SqlExpression leftExpression = criteria.GetLeft();
                SqlExpression rightExpression = criteria.GetRight();
                // Only the shape column, operator, literal is considered; a value on the left, or
                // a column compared with another column, passes through.
                if (leftExpression is SqlGeneralColumn && rightExpression is SqlValueExpression)
                {
                    SqlColumn tc = (SqlColumn)leftExpression;
                    if (metaTables == null)
                    {
                        metaTables = hostConnection.PrepareStatement(_statement);
                    }
                    // The column's table alias (or null when the column names no table) resolves
                    // to the statement's table, whose lowercased name keys the metadata.
                    SqlTable t = _statement.GetResolvedTable(tc.GetTable() == null ? null : tc.GetTable().GetAlias());
                    ColumnInfoCollection metaTable = metaTables.J(t.GetName().ToLower());
                    if (metaTable != null)
                    {
                        // The column name and its alias are both passed to metaTable.b; a result
                        // of -1 leaves the criteria alone.
                        if (metaTable.b(tc.GetColumnName(), tc.GetAlias()) != -1)
                        {
                            if (metaTable.GetColumnByName(tc.GetColumnName()).GetDataType() == (int)System.Data.DbType.Date)
                            {
                                SqlValueExpression v = (SqlValueExpression)rightExpression;
                                ComparisonType op = criteria.GetOperator();
                                // Only <= and > are rewritten; <, >= and = keep the value as
                                // written.
                                if (op == ComparisonType.SMALLER_EQUAL || op == ComparisonType.BIGGER)
                                {
                                    SqlValueExpression transValue = null;

                                    int dataType = v.GetParameterDataType();
                                    // A string value is parsed with DateTimeValue.Y, passed
                                    // through q(1), and rebuilt from its J, f and b parts; its
                                    // text becomes a plain string literal, with no parameter name
                                    // carried over.
                                    if (dataType == (int)System.Data.DbType.String)
                                    {
                                        DateTimeValue t24 = DateTimeValue.Y(v.GetParameterValueAsString(), false);
                                        t24.q(1);
                                        DateTimeValue s2 = new DateTimeValue(t24.J(), t24.f(), t24.b());
                                        transValue = new SqlValueExpression(SqlValueType.STRING, s2.ToString());
                                    }
                                    else if (dataType == (int)System.Data.DbType.Date || dataType == 6)
                                    {
                                        // A value of this data type keeps its parameter name and
                                        // data type and is wrapped with the default date-time
                                        // formats. For any other data type, transValue stays null
                                        // and the criteria is kept as is.
                                        DateTimeValue src = (DateTimeValue)v.GetParameterValue();
                                        DateTimeValue t24 = new DateTimeValue(src.J(), src.f(), src.b());
                                        // q(1) is applied to a copy taken by this method, not to
                                        // the parameter's own value object.
                                        t24.q(1);
                                        transValue = new SqlValueExpression(v.GetParameterName(), new SqlValue(v.GetParameterDataType(), t24, SqlValue.DEFAULTDATETIMEFORMATS));
                                    }

                                    // With the adjusted value X', col > X becomes col >= X' and
                                    // col <= X becomes col < X'.
                                    if (transValue != null)
                                    {
                                        if (op == ComparisonType.BIGGER)
                                        {
                                            sqlConditionNode = new SqlCriteria(leftExpression, ComparisonType.BIGGER_EQUAL, transValue);
                                        }
                                        else if (op == ComparisonType.SMALLER_EQUAL)
                                        {
                                            sqlConditionNode = new SqlCriteria(leftExpression, ComparisonType.SMALLER, transValue);
                                        }
                                    }
                                }
                            }
                        }//factor is right for time column
                    }//metaTable not null
                }//leftExpression is SqlColumn and rightExpression is SqlValueExpression
            }//sqlConditionNode is SqlCriteria
            // The base visit runs in every case, on the rewritten node when one was made.
            return base.Visit(sqlConditionNode);
        }
    }//end of class BoundaryAdjuster


    /// <summary>
    /// Has no local evaluation: Evaluate yields null, IsServerSideFunction reports true, and the
    /// aggregate flag is passed through as given.
    /// </summary>
    internal sealed class ServerFunction : FunctionBase
    {
        private bool aggregate;
        /// <summary>
        /// Defaults to a non-aggregate function.
        /// </summary>
        public ServerFunction(string name, int resultType, int minArgs, int maxArgs)
            : this(name, resultType, minArgs, maxArgs, false)
        { 
        }

        public ServerFunction(string name, int resultType, int minArgs, int maxArgs, bool isAggregate)
            : base(name, resultType, minArgs, maxArgs)
        {
            aggregate = isAggregate;
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] args)
        {
            return null;
        }

        public override bool IsServerSideFunction()
        {
            return true;
        }

        public override bool IsAggregateFunction()
        {
            return aggregate;
        }
    }

    internal sealed class RowCountFunction : FunctionBase
    {

        /// <summary>
        /// Registered as SYSTEM_VARIABLE with one as both the minimum and maximum argument count,
        /// that argument being the variable name.
        /// </summary>
        public RowCountFunction()
            : base("SYSTEM_VARIABLE", 11, 1, 1)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] args)
        {
            // Returns null for an empty argument list, for a name not matched by StringSlicer.o
            // against @@ROWCOUNT, and when no event hub is reachable.
            if (args != null && args.Length > 0)
            {
                // The first argument is cast to string, so a non-string argument throws
                // InvalidCastException.
                string varName = (string)args[0];
                IConnectionHost connection = null;
                ResultSetState statement = null;

                if (context != null)
                {
                    connection = ((IConnectionHost)context.GetConnection());
                    if (connection != null)
                    {
                        statement = connection.GetEventHub();
                    }
                }

                if (StringSlicer.o(varName, "@@ROWCOUNT"))
                {
                    // With no context, connection or hub, the value falls back to -1. Any value of
                    // -1 or below becomes null, so 0 is still returned as 0.
                    int rowCount = statement != null ? statement.GetResultIndex() : -1;
                    if (rowCount <= -1)
                    {
                        return null;
                    }
                    else
                    {
                        return rowCount;
                    }
                }
            }
            return null;
        }
    }

    ///
    /// Function which returns the last autoinserted value. 
    ///
    internal sealed class ScopeIdentityFunction : FunctionBase
    {
        /// <summary>
        /// Takes no arguments and acts only on a ProviderConnection; every other connection type
        /// gets null.
        /// </summary>
        public ScopeIdentityFunction()
            : base("SCOPE_IDENTITY", (int)SqlValueType.STRING, 0, 0)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] args)
        {
            IDataConnection connection = context.GetConnection();
            if (connection is ProviderConnection)
            {
                ResultSetState stmt = ((ProviderConnection)connection).GetEventHub();
                if (stmt != null)
                {
                    // The event hub's catalog, schema and table names locate the column list, so
                    // without a table name there is nothing to look up.
                    if (!StringUtil.IsNullOrEmpty(stmt.GetTableName()))
                    {
                        try
                        {
                            ColumnInfo[] columns = connection.GetColumns(stmt.GetCatalogName(), stmt.GetSchemaName(), stmt.GetTableName());
                            for (int i = 0; columns != null && i < columns.Length; i++)
                            {
                                // The first key column that has a non-null name, and for which
                                // rs.tG() is positive, decides the result: its lowercased name is
                                // passed to dL on rs.yG(0).
                                if (columns[i].GetIsKey())
                                {
                                    string key = columns[i].GetColumnName();
                                    ItemList2<ConnectionProperties2> rs = stmt.LoadLastResults();
                                    if (rs != null && rs.tG() > 0 && key != null)
                                    {
                                        return rs.yG(0).dL(key.ToLower());
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            return null;
        }
    }

    ///
    /// Function which returns the first obejct which is resolved by the evaluting condition in CASE function
    ///
    internal sealed class CaseFunction : FunctionBase
    {
        /// <summary>
        /// Returned by IsServerSideFunction; the parameterless constructor sets it to false.
        /// </summary>
        private bool isServerSide;

        public CaseFunction()
            : this(false)
        {

        }
        /// <summary>
        /// Allows 1 to 255 arguments and starts with -99 as the result type, the code that
        /// CombineTypes treats as no type chosen yet.
        /// </summary>
        public CaseFunction(bool serverSide)
            : base("CASE", -99, 1, 255)
        {
            isServerSide = serverSide;
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] args)
        {
            if (args.Length > 0)
            {
                // Arguments are a reference value, then when/then pairs, then an optional default;
                // an even count means a default is present. For 4 arguments (ref, w1, t1, d),
                // endLoopIdx is 2, so only w1 is tested and d is the fallback. For 3 arguments
                // (ref, w1, t1), there is no default and a miss returns null.
                bool hasDefault = ((args.Length) % 2 == 0) ? true : false;
                int endLoopIdx = hasDefault ? args.Length - 2 : args.Length - 1;

                // With a null reference, each when argument acts as a condition: its text goes
                // through StringUtil.Id with false as the default. A failure, such as ToString on
                // a null argument, leaves it false.
                if (args[0] == null)
                {
                    for (int i = 1; i <= endLoopIdx; i = i + 2)
                    {
                        bool bval = false;
                        try
                        {
                            bval = StringUtil.Id(args[i].ToString(),false);
                        }
                        catch (Exception) { };
                        if (bval)
                        {
                            return args[i + 1];
                        }
                    }
                }
                else
                {
                    // Otherwise, each when argument is compared to the reference by the shared
                    // comparer's Y with EQUAL, and the first match's then argument is returned.
                    object reference = args[0];
                    for (int i = 1; i <= endLoopIdx; i = i + 2)
                    {
                        if (comparer.Y(reference, args[i], ComparisonType.EQUAL))
                        {
                            return args[i + 1];
                        }
                    }
                }

                if (hasDefault)
                {
                    return args[args.Length - 1];
                }
                else
                {
                    return null;
                }
            }

            return null;
        }

        /// <summary>
        /// Folds the static types of the then arguments, and of the default when present, through
        /// CombineTypes, skipping NULL literals. For 4 arguments, i visits 1 and then 2 through the
        /// single step, so both args[2] and the default args[3] are read; for 3 arguments, only
        /// args[2] is read. A branch with only a dynamic binding sets the type directly to that
        /// binding's type.
        /// </summary>
        public override IFunctionArg Prepare(IFunctionArg[] args)
        {
            bool hasDefault = ((args.Length) % 2 == 0) ? true : false;
            int endLoopIdx = hasDefault ? args.Length - 2 : args.Length - 1;

            int resultType = -99;
            for (int i = 1; i <= endLoopIdx; )
            {
                if (args[i + 1].GetStaticBinding() != null)
                {
                    if (args[i + 1].GetStaticBinding().GetValueType() != SqlValueType.NULL)
                    {
                        resultType = CombineTypes(resultType, args[i + 1].GetStaticBinding().GetDataType());
                    }
                }
                else if (args[i + 1].GetDynamicBinding() != null)
                {
                    resultType = args[i + 1].GetDynamicBinding().GetDataType();
                }

                if (hasDefault && i + 2 > endLoopIdx)
                {
                    i++;
                }
                else
                {
                    i += 2;
                }
            }

            // The computed type is handed back as the metadata of a CastFunctionArg named after
            // the function; with no branches it stays -99.
            return new CastFunctionArg(new MetaInfo(-1, "", "", "", "", GetName(), GetName(), resultType,
                    0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null), null);
        }

        public override bool IsServerSideFunction()
        {
            return isServerSide;
        }

        /// <summary>
        /// Merges two data type codes pairwise. If the left code is -99, or both codes are equal,
        /// the right code is returned. Listed pairs widen to a shared code, and any unlisted pair
        /// falls back to SqlValueType.STRING. For example, (11, 12) gives 12 and (2, 10) gives 11.
        /// </summary>
        private static int CombineTypes(int data1, int data2)
        {
            if (data1 == -99)
            {
                return data2;
            }
            else if (data1 == data2)
            {
                return data2;
            }
            switch (data1)
            {
                case 12:
                    switch (data2)
                    {
                        case 2:
                        case 10:
                        case 11:
                        case 12:
                            return 12;
                        case 7:
                        case 8:
                        case 15:
                            return 8;
                        default:
                            break;
                    }
                    break;
                case 11:
                case 10:
                case 2:
                    switch (data2)
                    {
                        case 12:
                            return 12;
                        case 2:
                        case 10:
                        case 11:
                            return 11;
                        case 7:
                        case 8:
                        case 15:
                            return 8;
                        default:
                            break;
                    }
                    break;
                case 8:
                case 15:
                case 7:
                    switch (data2)
                    {
                        case 2:
                        case 7:
                        case 8:
                        case 10:
                        case 11:
                        case 12:
                        case 15:
                            return 8;
                        default:
                            break;
                    }
                    break;
                default:
                    break;
            }
            return (int)SqlValueType.STRING;
        }
        /// <summary>
        /// Shared by all CaseFunction instances and used only for the EQUAL test in the simple
        /// form.
        /// </summary>
        private static ComparisonEvaluator comparer = new ComparisonEvaluator();
    }
    ///
    /// Function which returns the object when the first object is not null. Otherwise, it returns the second one.
    ///
    internal sealed class IsNullFunction : FunctionBase
    {
        /// <summary>
        /// Returned by IsServerSideFunction; the parameterless constructor sets it to false.
        /// </summary>
        private bool isServerSide;
        public IsNullFunction() : this(false) { }
        /// <summary>
        /// Takes exactly two arguments and starts with -99 as the result type.
        /// </summary>
        public IsNullFunction(bool serverSide)
            : base("ISNULL", -99, 2, 2)
        {
            isServerSide = serverSide;
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] args)
        {
            f(args);
            object r = null;
            // args[1] is chosen when args[0] is null or x.GetValueAsString gives it an empty text,
            // so an empty string also counts as missing.
            if (args[0] == null || x.GetValueAsString(args[0], null).Length <= 0)
            {
                r = args[1];
            }
            else
            {
                r = args[0];
            }
            // When the context supplies a result data type, the chosen value is converted to that
            // type and precision; otherwise it is returned unchanged.
            ResultDataType arg = context.GetFunctionResultDataType();
            if (arg != null)
            {
                return x.GetValueAsObject(r, arg.DataType, arg.Precision, null);
            }

            return r;
        }

        /// <summary>
        /// The first argument decides the type: its dynamic binding wins, then its static type,
        /// unless that is a NULL literal and a second argument exists. With no arguments or no
        /// binding, the type stays SqlValueType.STRING.
        /// </summary>
        public override IFunctionArg Prepare(IFunctionArg[] args)
        {
            int resultType = (int)SqlValueType.STRING;
            if (args.Length > 0)
            {
                if (args[0].GetDynamicBinding() != null)
                {
                    resultType = args[0].GetDynamicBinding().GetDataType();
                }
                else if (args[0].GetStaticBinding() != null)
                {
                    if (args[0].GetStaticBinding().GetValueType() == SqlValueType.NULL && args.Length > 1)
                    {
                        // The second argument's static binding is used, with a fallback to its
                        // dynamic one.
                        if (args[1].GetStaticBinding() != null)
                            resultType = args[1].GetStaticBinding().GetDataType();
                        else if (args[1].GetDynamicBinding() != null)
                            resultType = args[1].GetDynamicBinding().GetDataType();
                    }
                    else
                    {
                        resultType = args[0].GetStaticBinding().GetDataType();
                    }
                }
            }
            return new CastFunctionArg(new MetaInfo(-1, "", "", "", "", GetName(), GetName(), resultType,
                    0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null), null);
        }

        public override bool IsServerSideFunction()
        {
            return isServerSide;
        }

        public override bool Qu()
        {
            return true;
        }
    }
}
