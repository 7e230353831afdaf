/*
 * Copies every row of a result set into a SQL table through one prepared, parameterized INSERT.
 * CopyRows can first drop and recreate the table from the source metadata. BuildInsertSql names
 * the values @p1, @p2 and so on, and CopyRows binds each row's values to those same names. A row
 * that fails is recorded in the result and does not stop the loop.
 */
using System;
using System.Data;
using EvdeFen.Sql;
using StatementType = EvdeFen.Sql.StatementType;
namespace SqlFunctions {
    internal class CsvQueryExecutor : BatchExecutorBase {
        internal CacheConnection Engine;
        public CsvQueryExecutor(CacheConnection connection) {
            this.Engine = connection;
        }
        public ValidationResult CopyRows(IResultSet source, SqlTable table, ParseOptions options) {
            ValidationResult result = new ValidationResult();
            // When both options report flag 1, the target is dropped and recreated from the
            // source's column metadata before any insert.
            if (options.HasParseFlag(1) && options.HasValidationFlag(1)) {
                TableOperations.DropTable(this.Engine, table);
                TableOperations.CreateTable(this.Engine, table, source.GetMetadata(), null, null, options);
            }
            // The statement is parsed and prepared once, then reused for every row.
            IDataStatement statement = this.Engine.CreateStatement(new SQLQuery(SqlParser.Parse(BuildInsertSql(table, source.GetMetadata())), 1));
            this.Engine.PrepareQuery(statement);
            int rowCount = 0;
            QueryParameterCollection parameters = new QueryParameterCollection();
            while (source.Next()) {
                for (int column = 0; column < source.GetMetadata().Length; column++) {
                    // Names must match BuildInsertSql: for three columns, the values bind to @p1,
                    // @p2 and @p3.
                    parameters.Add(new QueryParameter("@p" + (column + 1), source.GetValue(column)));
                }
                try {
                    this.Engine.ExecuteQuery(statement, parameters, 0);
                } catch (Exception ex) {
                    result.Error = ex;
                }
                rowCount++;
                // Cleared so the next row does not add names that already exist.
                parameters.Clear();
            }
            result.Count = rowCount;
            return result;
        }
        private string BuildInsertSql(SqlTable table, ColumnInfo[] columns) {
            SqlCollection<SqlColumn> insertColumns = new SqlCollection<SqlColumn>();
            for (int index = 0; index < columns.Length; index++) {
                insertColumns.Add(new SqlGeneralColumn(columns[index].GetColumnName(), new SqlValueExpression("@p" + (index + 1))));
            }
            SqlInsertStatement insert = new SqlInsertStatement(null);
            insert.SetTable(table);
            insert.SetColumns(insertColumns);
            return SqlBuilder.CreateBuilder().Build(insert);
        }
    }
}
