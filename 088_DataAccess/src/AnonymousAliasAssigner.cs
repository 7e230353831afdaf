/*
 * Runs the table alias visitor over each SELECT, recursing into both sides of a union. It then
 * walks the FROM table and its join chain and gives each nested-query or nested-join table a
 * prefixed alias whenever TableNameParser.J returns false for its current alias. A replaced join
 * table is spliced back in through CriteriaChecks.C, and the rebuilt chain is stored on the
 * statement. Statements that are not queries pass through unchanged.
 */
using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace DataAccess
{
	internal sealed class AnonymousAliasAssigner : NormalizationStage
	{
		private static readonly string AnonymousAliasPrefix = "ANONYMOUSALIAS__";

		public AnonymousAliasAssigner(NormalizationStage nextStage, IList<Exception> errors) : base(nextStage, errors)
        {
        }

        public override void ExecuteStatement(SqlStatement statement, IDataMetadata metadata)
        {
            if (!(statement is SqlQueryStatement))
                return;

            // A union node has no table of its own, so only its left and right branches are
            // processed.
            if (statement is SqlSelectUnionStatement)
            {
                this.ExecuteStatement(((SqlSelectUnionStatement)statement).GetLeft(), metadata);
                this.ExecuteStatement(((SqlSelectUnionStatement)statement).GetRight(), metadata);
                return;
            }

            TableAliasVisitor aliasVisitor = new TableAliasVisitor(this, this.Errors, metadata);
            statement.Accept(aliasVisitor);

            SqlSelectStatement sqlSelectStatement = (SqlSelectStatement)statement;
            if (sqlSelectStatement.GetTable() == null)
                return;

            SqlTable sqlTable = AssignAlias(sqlSelectStatement.GetTable());
            SqlJoin sqlJoin = sqlTable.GetJoin();
            while (sqlJoin != null)
            {
                SqlTable table = sqlJoin.GetTable();
                SqlTable sqlTable2 = this.AssignAlias(table);
                // This is a reference comparison, so the join is rebuilt only when AssignAlias
                // produced a new table object.
                if (table != sqlTable2)
                {
                    SqlJoin item = new SqlJoin(sqlJoin.GetJoinType(), sqlTable2, sqlJoin.GetCondition(), sqlJoin.IsEach(), sqlJoin.HasOuter());
                    sqlTable = CriteriaChecks.C(sqlTable, sqlJoin, item);
                }
                // The walk continues from the replacement table, whose constructor was given the
                // original table's join, so no link in the chain is skipped.
                sqlJoin = sqlTable2.GetJoin();
            }
            sqlSelectStatement.SetTable(sqlTable);
        }
        
        private SqlTable AssignAlias(SqlTable table)
        {
            if (table.IsNestedQueryTable() && !TableNameParser.J(table.GetAlias()))
            {
                // The new alias is the prefix plus the old alias, for example "t" becomes
                // "ANONYMOUSALIAS__t". A null alias concatenates to the bare prefix. Catalog and
                // schema are not carried over.
                SqlTable other = new SqlTable(null, null, table.GetName(), AnonymousAliasPrefix + table.GetAlias(), table.GetJoin(), null, table.GetQuery(), null, null, null);
                table = other;
            }
            // This second test runs on the table returned by the first, which may already be a
            // replacement.
            if (table.IsNestedJoinTable() && !TableNameParser.J(table.GetAlias()))
            {
                SqlTable other2 = new SqlTable(null, null, table.GetName(), AnonymousAliasPrefix + table.GetAlias(), table.GetJoin(), table.GetNestedJoin(), null, null, null, null);
                table = other2;
            }
            return table;
        }
    }
}
