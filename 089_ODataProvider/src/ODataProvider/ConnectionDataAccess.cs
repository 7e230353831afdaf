// ConnectionDataAccess, the data access that CrossApplyTableFunction runs its CROSS APPLY queries on, whose twins are
// at the same place, 088's TableFunctionAccess (over the same NullDataAccess) and 087's CrossApplyDataAccess, with 089's own
// pieces of the expansion: the query without its applies and with each apply's first argument as a column "__ca__N"
// (CrossApplyRewriter.SimplifyQuery), one reader per apply of that column (JsonPathReader for JSONTABLE, XmlPathReader for
// XMLTABLE, DelimitedStringReader for CSVTABLE, StringSplitReader for STRING_SPLIT, which takes one column definition), the
// select columns read as an apply's column (DefinitionColumnSource), a column of the simplified query (ColumnInfoSource) or
// neither (GeneralColumnSource), and the rows of each base row times its applies' rows (CrossApplyResultSet).
// The twins put the engine between this access and the one under it (087's ExecModel, whose twin no part of 089 holds, see
// ExecutionScope.cs); here the simplified query of the placeholder table #DUMMY with constant columns, the only query
// CrossApplyTableFunction gives it once its arguments are constants, is answered as that engine answers it: one row of
// the columns' values (087's DataAccessWrapper.ExecuteConstantQuery). Other queries, and the statements that the access
// under it does not make, go as 089's accesses send them (to the next access; TempTableLoader).
using System;
using EvdeFen.Sql;

namespace ODataProvider {
    internal class ConnectionDataAccess : ProxyIDataAccess {
        private IDataConnection2 connection;

        public ConnectionDataAccess(IDataConnection2 connection, IDataAccess access) : base(connection, access) {
            this.connection = connection;
        }

        public override IDataStatement CreateStatement(SQLQuery query) {
            IDataStatement statement = base.CreateStatement(query);
            return statement ?? new TempTableLoader(connection, query);
        }

        public override IResultSet ExecuteQuery(IDataStatement statement, QueryParameterCollection parameters, int behavior) {
            SqlParser parser = statement.GetQuery().GetQuery();
            if (GetCrossApply(parser) == null) {
                return base.ExecuteQuery(statement, parameters, behavior);
            }
            int[] offset = new int[1];
            SQLQuery simplified = CrossApplyRewriter.SimplifyQuery(statement.GetQuery(), offset);
            ColumnSource[] sources = MapColumns(parser, simplified);
            // The statement now holds the simplified query, as with the twins.
            statement.GetQuery().SetQuery(simplified.GetQuery());
            IResultSet result = ExecuteConstantQuery(simplified.GetQuery()) ?? base.ExecuteQuery(statement, parameters, behavior);
            try {
                ISqlColumnBuilder[] functions = CreateFunctions(parser, offset[0], result);
                return new CrossApplyResultSet(result, connection, CreateReaders(sources, functions, result), functions);
            } catch (Exception) {
                if (result != null) {
                    try {
                        result.Close();
                    } catch (Exception) {
                    }
                }
                throw;
            }
        }

        /// <summary>One row of the constant columns of a query of #DUMMY; null for any other query.</summary>
        private static IResultSet ExecuteConstantQuery(SqlParser parser) {
            SqlQueryStatement select = parser.GetSelect();
            if (select == null || select.GetTable() == null || !SqlUtilities.IsDummyTable(select.GetTable().GetName())) {
                return null;
            }
            SqlCollection<SqlColumn> columns = select.GetColumns();
            ColumnInfo[] infos = new ColumnInfo[columns.Size()];
            object[] row = new object[infos.Length];
            for (int i = 0; i < infos.Length; i++) {
                SqlColumn column = columns.Get(i);
                if (!column.IsEvaluatable()) {
                    return null;
                }
                infos[i] = MetaInfo.CreateFrom(i, "#DUMMY", "#DUMMY", column.GetAlias(), column.GetAlias(), new ColumnInfo(column.GetAlias(), 16, 0));
                row[i] = column.Evaluate().GetValueAsString(null);
            }
            InMemoryResultSet result = new InMemoryResultSet(infos);
            result.AddRow(row);
            return result;
        }

        /// <summary>A stored parse failure is thrown here; a statement other than SELECT has no applies.</summary>
        private static SqlCrossApply GetCrossApply(SqlParser parser) {
            if (parser.failedParseException != null) {
                throw parser.failedParseException;
            }
            return parser.GetStatementType() != StatementType.SELECT ? null : parser.GetSelect().GetTable().GetCrossApply();
        }

        /// <summary>Each select column: declared by an apply (a column without a table or of a pseudo table, the first apply
        /// declaring it), else the column of the simplified query of the same alias, else neither.</summary>
        private static ColumnSource[] MapColumns(SqlParser original, SQLQuery simplified) {
            SqlCrossApply applies = original.GetSelect().GetTable().GetCrossApply();
            SqlCollection<SqlColumn> columns = original.GetSelect().GetColumns();
            SqlCollection<SqlColumn> simplifiedColumns = simplified.GetQuery().GetSelect().GetColumns();
            ColumnSource[] sources = new ColumnSource[columns.Size()];
            for (int i = 0; i < sources.Length; i++) {
                SqlColumn column = columns.Get(i);
                sources[i] = new ColumnSource(column, -1, null);
                SqlTable table = column.GetTable();
                if (column is SqlGeneralColumn && (table == null || table.IsPseudoTable())) {
                    for (SqlCrossApply apply = applies; apply != null && sources[i].Apply == null; apply = apply.GetCrossApply()) {
                        if (apply.DeclaresColumn(column, false)) {
                            sources[i] = new ColumnSource(column, -1, apply);
                        }
                    }
                    if (sources[i].Apply != null) {
                        continue;
                    }
                }
                for (int j = 0; j < simplifiedColumns.Size(); j++) {
                    if (NameComparer.K(column.GetAlias(), simplifiedColumns.Get(j).GetAlias())) {
                        sources[i] = new ColumnSource(column, j, null);
                        break;
                    }
                }
            }
            return sources;
        }

        /// <summary>One reader per apply, in the chain's order; the k-th reads the column offset + k.</summary>
        private static ISqlColumnBuilder[] CreateFunctions(SqlParser parser, int offset, IResultSet result) {
            System.Collections.Generic.List<ISqlColumnBuilder> functions = new System.Collections.Generic.List<ISqlColumnBuilder>();
            int index = offset;
            for (SqlCrossApply apply = parser.GetSelect().GetTable().GetCrossApply(); apply != null; apply = apply.GetCrossApply()) {
                string name = CrossApplyRewriter.GetFunctionName(apply);
                if (apply.GetColumnDefinitions().Size() == 0) {
                    throw ErrorFactory3.A("SqlException", "Table-valued function requires '{0}' at least 1 column definition in the WITH clause.", name);
                }
                if (NameComparer.K("JSONTABLE", name)) {
                    functions.Add(new JsonPathReader(result, index, apply));
                } else if (NameComparer.K("XMLTABLE", name)) {
                    functions.Add(new XmlPathReader(result, index, apply));
                } else if (NameComparer.K("CSVTABLE", name)) {
                    functions.Add(new DelimitedStringReader(result, index, apply));
                } else if (NameComparer.K("STRING_SPLIT", name)) {
                    if (apply.GetColumnDefinitions().Size() > 1) {
                        throw ErrorFactory3.A("SqlException", "STRING_SPLIT table-valued function only supports a single column definition.");
                    }
                    functions.Add(new StringSplitReader(result, index, apply));
                } else {
                    throw ErrorFactory3.A("SqlException", "CROSS APPLY clause is followed by unsupported table-valued function '{0}'.", name);
                }
                index++;
            }
            return functions.ToArray();
        }

        private static IColumnReader[] CreateReaders(ColumnSource[] sources, ISqlColumnBuilder[] functions, IResultSet result) {
            ColumnInfo[] metadata = result.GetMetadata();
            IColumnReader[] readers = new IColumnReader[sources.Length];
            for (int i = 0; i < readers.Length; i++) {
                ColumnSource source = sources[i];
                if (source.Apply != null) {
                    ISqlColumnBuilder function = Array.Find(functions, f => f.IsCrossApplyDefinition(source.Apply));
                    readers[i] = new DefinitionColumnSource(i, function, source.Apply.GetColumnDef(source.Column.GetColumnName()), source.Column.GetAlias());
                } else if (source.Ordinal < 0) {
                    readers[i] = new GeneralColumnSource(source.Column);
                } else {
                    readers[i] = new ColumnInfoSource(metadata[source.Ordinal], i);
                }
            }
            return readers;
        }

        private sealed class ColumnSource {
            public readonly SqlColumn Column;
            public readonly int Ordinal;
            public readonly SqlCrossApply Apply;

            public ColumnSource(SqlColumn column, int ordinal, SqlCrossApply apply) {
                Column = column;
                Ordinal = ordinal;
                Apply = apply;
            }
        }
    }
}
