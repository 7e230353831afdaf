/*
 * Flattens nested join tables in each select's FROM list into plain join chains. Apply handles the
 * sides of a union separately and lets a NestedQueryVisitor built from this normalizer walk the
 * statement first. It then replaces each FROM table that is a nested join wrapper, or that
 * contains a nested join, with the result of FlattenJoins. A nested join in a chain that
 * QueryAnalyzer.IsJoinChainSafe rejects stops normalization with an exception that names the
 * statement.
 */
using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal sealed class TableNormalizer: ChainedNormalizer
    {
        public TableNormalizer (ChainedNormalizer next, System.Collections.Generic.IList<System.Exception> errors):base (next, errors) {

        }
        public override void Apply (SqlStatement statement, IDataMetadata metadata)
        {
            if (!(statement is SqlQueryStatement))
                return;
            if (statement is SqlSelectUnionStatement) {
                this.Apply ((statement as SqlSelectUnionStatement).GetLeft (), metadata);
                this.Apply ((statement as SqlSelectUnionStatement).GetRight (), metadata);
                return;
            }
            SqlSelectStatement sqlSelectStatement = (SqlSelectStatement)statement;
            NestedQueryVisitor SSRAndUpdate = new NestedQueryVisitor (this, Errors, metadata);
            sqlSelectStatement.Accept(SSRAndUpdate);
            SqlCollection<SqlTable> tables = sqlSelectStatement.GetTables();
            bool flag1 = false;
            // Tables are replaced by index in the collection. flag1 records whether any table was
            // replaced, so the collection is written back only in that case.
            for (int index = 0; index < tables.Size(); ++index) {
                SqlTable sqlTable = tables.Get(index);
                if (sqlTable.IsNestedJoinTable()) {
                    SqlTable sqlTable1 = FlattenJoins(sqlTable);
                    tables.Set(index, sqlTable1);
                    flag1 = true;
                    // The nested-join check below then looks at the flattened table rather than
                    // the wrapper.
                    sqlTable = sqlTable1;
                }
                if (QueryAnalyzer.HasNestedJoin(sqlTable))
                {
                    // A nested join that cannot be flattened safely aborts the whole statement,
                    // and the thrown error receives the statement's text as its format argument.
                    if (QueryAnalyzer.IsJoinChainSafe(sqlTable))
                    {
                        SqlTable sqlTable1 = FlattenJoins(sqlTable);
                        tables.Set(index, sqlTable1);
                        flag1 = true;
                    }
                    else
                        throw ErrorFactory.a("Normalization No Support Exception", "Normalization is not supported for the SQL statement '{0}'.", new object[1]
                        {
              sqlSelectStatement.ToString()
                        });
                }
            }
            if (!flag1)
                return;
            sqlSelectStatement.SetTables(tables);
        }

        /// <summary>
        /// Builds a new chain. Its start is either the flattened contents of a nested join wrapper
        /// or a copy of table with its join and nested join removed. If the chain is safe, the
        /// collected joins are appended in order; each joined table is unwrapped from nested join
        /// wrappers and stripped of its own joins, while the join's type, outer flag, each flag and
        /// condition are kept. Otherwise table's single join target is appended as it is.
        /// </summary>
        private static SqlTable FlattenJoins(SqlTable table)
        {
            SqlTable sqlTable1 = table;
            if (table.IsNestedJoinTable())
                sqlTable1 = FlattenJoins(table.GetNestedJoin());
            else
                sqlTable1 = new SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetAlias(), (SqlJoin)null, (SqlTable)null, table.GetQuery(), table.GetTableValueFunction(), table.GetCrossApply(), table.GetPivot());
            if (QueryAnalyzer.IsJoinChainSafe(table))
            {
                SqlCollection<SqlJoin> sqlCollection = new SqlCollection<SqlJoin>();
                if (table.HasJoin())
                {
                    sqlCollection.Add(table.GetJoin());
                    // The list starts with table's own join, and AliasHelper.Ro receives the list
                    // together with the joined table. The loop below reads Size() on each pass.
                    AliasHelper.Ro(sqlCollection, table.GetJoin().GetTable());
                }
                for (int index = 0; index < sqlCollection.Size(); ++index)
                {
                    SqlJoin sqlJoin1 = sqlCollection.Get(index);
                    SqlTable sqlTable = sqlJoin1.GetTable();
                    // Descends through nested join wrappers to the innermost table.
                    for (; sqlTable.IsNestedJoinTable(); sqlTable = sqlTable.GetNestedJoin()) ;
                    SqlTable sqlTable2 = new SqlTable(sqlTable.GetCatalog(), sqlTable.GetSchema(), sqlTable.GetName(), sqlTable.GetAlias(), (SqlJoin)null, (SqlTable)null, sqlTable.GetQuery(), sqlTable.GetTableValueFunction(), sqlTable.GetCrossApply(), sqlTable.GetPivot());
                    sqlTable1 = SqlRewriteHelpers.AddJoin(sqlTable1, sqlTable2, sqlJoin1.GetJoinType(), sqlJoin1.HasOuter(), sqlJoin1.IsEach(), sqlJoin1.GetCondition());
                }
            }
            else
            {
                SqlJoin join = table.GetJoin();
                sqlTable1 = SqlRewriteHelpers.AddJoin(sqlTable1, join.GetTable(), join.GetJoinType(), join.HasOuter(), join.IsEach(), join.GetCondition());
            }
            return sqlTable1;
        }
    }
}
