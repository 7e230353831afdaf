/*
 * Runs a cross-apply table-valued function as a row source. BeginOpen reads constant arguments
 * laid out as column count, column names, parameter count, parameter slots and cross-apply text,
 * and builds "SELECT columns FROM #DUMMY" followed by that text. Each statement build parses this
 * query again, replaces the function's parameters with the values of the current row's parameter
 * slots, and normalises it against the connection's metadata. ReadColumnInfos and OpenResultSet
 * run the statement through one CrossApplyDataAccess, so BeginOpen must run before either of them.
 */
using System;

namespace SqlFunctions
{
    internal class CrossApplyFunction : ResultSetSource
    {
        public CrossApplyFunction(string name, ICondition parent,IQuerySettings settings):base(name,parent)
        {
            context = settings.GetConnection();
            this.settings = settings;
            dataAccess = new CrossApplyDataAccess(context, new EmptyDataAccess());
        }

        /// <summary>
        /// Throws the generic cross-apply error when CM() is not above the index or the argument at
        /// that index is not constant.
        /// </summary>
        private IComparableValue GetConstantArgument(int index)
        {
            if (CM() <= index)
                throw new Exception(ErrorMessage);

            ICondition node = (ICondition)hx(index);
            if (!(node.IsConstant()))
                throw new Exception(ErrorMessage);

            return (IComparableValue)node;
        }

        /// <summary>
        /// Parameter values are read from the child row at positions columnCount + 2 onward,
        /// matching the argument layout. With 2 columns and 1 parameter, the arguments are [2, col,
        /// col, 1, param, text], so the parameter sits at position 4.
        /// </summary>
        private EvdeFen.Sql.IDataStatement BuildStatement()
        {
            RowKey row = GetChildRowSource(null);
            IComparableValue[] arguments = new IComparableValue[parameterCount];
            for (int index = 0; index < parameterCount; index++)
            {
                int position = index + columnCount + 2;
                arguments[index] = row.hx(position);
            }
            EvdeFen.Sql.SqlParser parser = EvdeFen.Sql.SqlParser.Parse(query);
            if (arguments != null)
            {
                EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> parameters = parser.GetStatement().GetTable().GetCrossApply().GetTableValuedFunction().GetParameters();
                // The parsed function's own parameter list is cleared and refilled, so only the
                // row's values, as literal constants with their formats, reach the statement.
                parameters.Clear();
                for (int index = 0; index < arguments.Length; index++)
                {
                    IComparableValue argument = arguments[index];
                    object value = argument.GetValue();

                    parameters.Add(new EvdeFen.Sql.SqlConstantColumn(new EvdeFen.Sql.SqlValueExpression(new EvdeFen.Sql.SqlValue(argument.GetFormat(), value))));
                }
            }
            EvdeFen.Sql.NormalizationOption options = EvdeFen.Sql.NormalizationOption.BuildNormalizationOption(EvdeFen.Sql.NormalizationOption.DEFAULT_NORMALIZATIONS);
            EvdeFen.Sql.SqlParser.Normalize(parser, context, new MetadataProvider(context.GetEngineMode()), options);
            return dataAccess.CreateStatement(new EvdeFen.Sql.SQLQuery(parser));

        }

        /// <summary>
        /// Walks the argument layout: columnCount sits at 0, the names at 1 to columnCount, and
        /// parameterCount right after them. The cross-apply text comes after the parameter slots.
        /// With 2 columns and 1 parameter, the count is read at 3 and the text at 5.
        /// </summary>
        protected override void BeginOpen(IQueryContext queryContext)
        {
            parameters = queryContext.GetOptions().GetParameters();
            int position = 0;
            IComparableValue columnCountValue = GetConstantArgument(position);
            // The cast requires the constant to hold a boxed int; any other type throws
            // InvalidCastException.
            columnCount = (int)columnCountValue.GetValue();
            position += (int)columnCount + 1;
            IComparableValue parameterCountValue = GetConstantArgument(position);
            parameterCount = (int)parameterCountValue.GetValue();
            position += (int)parameterCount + 1;
            string crossApply = (string)GetConstantArgument(position).GetValue();
            TextBuilder builder = new TextBuilder("SELECT ");
            for (int index = 0; index < columnCount; index++)
            {
                if (index > 0)
                    builder.oS(",");

                string column = (string)GetConstantArgument(index + 1).GetValue();
                builder.oS(column);
            }
            // The cross-apply text is appended right after "#DUMMY" with no separator, so it must
            // supply its own leading space.
            builder.oS(" FROM ").oS("#DUMMY");
            builder.oS(crossApply);
            query = builder.ToString();
        }

        /// <summary>
        /// Runs the statement once to read its metadata and relabels every column with the
        /// cross-apply alias as its table. A null result set or null metadata gives an empty array,
        /// and the result set is always closed in the finally block.
        /// </summary>
        protected override EvdeFen.Sql.ColumnInfo[] ReadColumnInfos()
        {
            EvdeFen.Sql.IDataStatement iDataStatement = BuildStatement();
            string alias = iDataStatement.GetQuery().GetQuery().GetStatement().GetTable().GetCrossApply().GetAlias();
            EvdeFen.Sql.IResultSet resultSet = dataAccess.ExecuteQuery(iDataStatement, parameters, 2);
            if (resultSet == null)
                return new EvdeFen.Sql.ColumnInfo[0];
            try
            {
                EvdeFen.Sql.ColumnInfo[] metadata = resultSet.GetMetadata();
                if (metadata == null)
                    return new EvdeFen.Sql.ColumnInfo[0];
                EvdeFen.Sql.ColumnInfo[] columns = new EvdeFen.Sql.ColumnInfo[metadata.Length];
                for (int index = 0; index < metadata.Length; index++)
                {
                    EvdeFen.Sql.ColumnInfo source = metadata[index];
                    EvdeFen.Sql.ColumnInfo column = EvdeFen.Sql.MetaInfo.CreateFrom(source.GetOrdinal(), alias, alias, source.GetColumnName(), source.GetColumnAlias(), source);
                    columns[index] = column;
                }
                return columns;
            }
            finally
            {
                resultSet.Close();
            }
        }

        protected override EvdeFen.Sql.IResultSet OpenResultSet(IRow row)
        {
            EvdeFen.Sql.IDataStatement statement = BuildStatement();
            return dataAccess.ExecuteQuery(statement, parameters, 0);
        }

        /// <summary>
        /// Reads the cell using the type reported in the metadata and stores that type as the
        /// value's format.
        /// </summary>
        protected override IComparableValue CreateColumn(EvdeFen.Sql.IResultSet resultSet, int index)
        {
            int dataType = resultSet.GetMetadata()[index].GetDataType();
            return new DataValue2(resultSet.GetValue(index, dataType), dataType, settings.IsMirorelTimeEnabled());
        }

        public static string FunctionName = "CA_TABLEVALUE";
        private string query;
        private EvdeFen.Sql.IDataAccess dataAccess;
        private EvdeFen.Sql.QueryParameterCollection parameters;
        private int parameterCount,columnCount;
        private IDataContext context;
        private IQuerySettings settings;

        public static string ErrorMessage = "Cross apply function error";
    }
}
