/*
 * Rewrites RIGHT joins in the FROM tables of query statements into LEFT joins with the two sides
 * swapped. RewriteStatement walks union branches recursively, passes each select statement to a
 * SubQueryTraverser visitor, and then checks every FROM table with ContainsRightJoin. A table that
 * contains a RIGHT join is first flattened by FlattenJoinChain, then converted by
 * ConvertRightJoins, and the result replaces it in the statement's table collection. Tables are
 * rebuilt through builders rather than changed in place.
 */
namespace ODataProvider {
    internal sealed class RightJoinRewriter : SqlRewriterBase {
        public RightJoinRewriter(SqlRewriterBase optimizer, System.Collections.Generic.IList<System.Exception> errorList) : base(optimizer, errorList) {
        }

        public override void Rewrite(EvdeFen.Sql.SqlStatement s, EvdeFen.Sql.IDataMetadata m) { RewriteStatement(s, m); }
        public void RewriteStatement(EvdeFen.Sql.SqlStatement sqlStatement, EvdeFen.Sql.IDataMetadata metadata) {
            // Statements that are not queries are returned unchanged.
            if (sqlStatement is EvdeFen.Sql.SqlQueryStatement == false) {
                return;
            }
            else if (sqlStatement is EvdeFen.Sql.SqlSelectUnionStatement) {
                // Each branch of a union is rewritten on its own, and unions nested inside a
                // branch recurse further.
                EvdeFen.Sql.SqlSelectUnionStatement sqlSelectUnionStatement = (EvdeFen.Sql.SqlSelectUnionStatement)sqlStatement;
                RewriteStatement(sqlSelectUnionStatement.GetLeft(), metadata);
                RewriteStatement(sqlSelectUnionStatement.GetRight(), metadata);
            } else {
                // Any query statement that is not a union is treated as a select here, and the
                // cast throws InvalidCastException if it is not one.
                EvdeFen.Sql.SqlSelectStatement sqlSelectStatement = (EvdeFen.Sql.SqlSelectStatement)sqlStatement;
                SubQueryTraverser visitor = new SubQueryTraverser(this, jiw, metadata);
                sqlSelectStatement.Accept(visitor);
                EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> tables = sqlSelectStatement.GetTables();
                bool modified = false;
                for (int i = 0; i < tables.Size(); i++) {
                    EvdeFen.Sql.SqlTable table = tables.Get(i);
                    // Only tables with a RIGHT join somewhere in their join chain or nested joins
                    // are replaced. All others keep their original object.
                    if (ContainsRightJoin(table)) {
                        modified = true;
                        // Flattening comes first because ConvertRightJoins only looks at a table's
                        // first join and its nested join, not further along a chain.
                        EvdeFen.Sql.SqlTable newJoinTree = ConvertRightJoins(FlattenJoinChain(table));
                        tables.Set(i, newJoinTree);
                    }
                }
                // The collection is written back only when at least one table was replaced.
                if (modified) {
                    sqlSelectStatement.SetTables(tables);
                }
            }
        }

        /// <summary>
        /// Walks a chain such as A JOIN B JOIN C, where each joined table carries the next join. It
        /// copies each table without its join and combines the pieces one step at a time through
        /// ExpressionRewriter.H, keeping each join's type, outer flag, each flag and condition.
        /// </summary>
        private static EvdeFen.Sql.SqlTable FlattenJoinChain(EvdeFen.Sql.SqlTable table) {
            if (table == null || table.GetJoin() == null) {
                return table;
            }
            EvdeFen.Sql.SqlTable originalLeft;
            // Sets the starting left operand. A nested-join table contributes its inner tree, and
            // other tables are copied without their join.
            if (table.IsNestedJoinTable()) {
                originalLeft = table.GetNestedJoin();
            } else if (table.IsNestedQueryTable()) {
                originalLeft = EvdeFen.Sql.SqlTable.CreateNestedQueryBuilder(table.GetQuery()).SetAlias(table.GetAlias()).Build();
            } else {
                originalLeft = EvdeFen.Sql.SqlTable.CreateBuilder(table.GetCatalog(), table.GetSchema(), table.GetName()).SetAlias(table.GetAlias()).Build();
            }
            EvdeFen.Sql.SqlJoin join = table.GetJoin();
            while (join != null) {
                EvdeFen.Sql.SqlTable nextTable = join.GetTable();
                EvdeFen.Sql.SqlTable newLeft = EvdeFen.Sql.SqlTable.CreateBuilder(nextTable.GetCatalog(), nextTable.GetSchema(), nextTable.GetName()).SetAlias(nextTable.GetAlias()).SetJoin(null).SetNestedJoin(nextTable.GetNestedJoin()).SetQuery(nextTable.GetQuery()).SetTableValueFunction(nextTable.GetTableValueFunction()).SetCrossApply(nextTable.GetCrossApply()).SetPivot(nextTable.GetPivot()).Build();
                // If the accumulated left side already carries a join, such as after combining A
                // and B, it is wrapped as a nested join before C is added.
                if (originalLeft.HasJoin()) {
                    originalLeft = EvdeFen.Sql.SqlTable.CreateNestedJoinBuilder(originalLeft).Build();
                }
                originalLeft = ExpressionRewriter.H(originalLeft, newLeft, join.GetJoinType(), join.HasOuter(), join.IsEach(), join.GetCondition());
                // The next join is read from the original table, because the copy made above had
                // its join cleared.
                join = nextTable.GetJoin();
            }
            return originalLeft;
        }

        /// <summary>
        /// Searches depth first, through nested joins and along the join chain, and stops at the
        /// first RIGHT join it finds. A null tree yields false.
        /// </summary>
        private static bool ContainsRightJoin(EvdeFen.Sql.SqlTable joinTree) {
            bool hasRight = false;
            if (joinTree != null) {
                if (joinTree.IsNestedJoinTable()) {
                    hasRight = ContainsRightJoin(joinTree.GetNestedJoin());
                }
                if (!hasRight && joinTree.HasJoin()) {
                    EvdeFen.Sql.SqlJoin join = joinTree.GetJoin();
                    if (EvdeFen.Sql.JoinType.RIGHT == join.GetJoinType()) {
                        hasRight = true;
                    } else {
                        hasRight = ContainsRightJoin(join.GetTable());
                    }
                }
            }
            return hasRight;
        }

        private static EvdeFen.Sql.SqlTable ConvertRightJoins(EvdeFen.Sql.SqlTable joinTree) {
            // A plain table with no join and no nested join has nothing to convert, so it comes
            // back as the same object.
            if (joinTree == null || (!joinTree.HasJoin() && !joinTree.IsNestedJoinTable())) return joinTree;

            if (joinTree.IsNestedJoinTable()) {
                EvdeFen.Sql.SqlTable nested = joinTree.GetNestedJoin();
                EvdeFen.Sql.SqlTable nestedAsLeft = ConvertRightJoins(nested);
                // This compares references. A changed nested tree comes back as a new object, so
                // the outer table is rebuilt only in that case.
                if (nested != nestedAsLeft) {
                    joinTree = EvdeFen.Sql.SqlTable.CreateBuilder(joinTree.GetCatalog(), joinTree.GetSchema(), joinTree.GetName()).SetAlias(joinTree.GetAlias()).SetJoin(joinTree.GetJoin()).SetNestedJoin(nestedAsLeft).SetQuery(joinTree.GetQuery()).SetTableValueFunction(joinTree.GetTableValueFunction()).SetCrossApply(joinTree.GetCrossApply()).SetPivot(joinTree.GetPivot()).Build();
                }
            }
            if (joinTree.GetJoin() != null) {
                EvdeFen.Sql.SqlJoin join = joinTree.GetJoin();
                // Example: A RIGHT JOIN B ON c becomes B LEFT JOIN A ON c. B becomes the root, and
                // A becomes the joined table.
                if (EvdeFen.Sql.JoinType.RIGHT == join.GetJoinType()) {
                    EvdeFen.Sql.SqlTable newLeft = join.GetTable();
                    // A nested-join right-hand side is converted first. A plain right-hand table
                    // is used as it is.
                    if (newLeft.IsNestedJoinTable()) {
                        newLeft = ConvertRightJoins(newLeft);
                    }
                    // originalLeft holds the right-hand table, which becomes the new root. newLeft
                    // is then reused for the old left side.
                    EvdeFen.Sql.SqlTable originalLeft = newLeft;
                    if (joinTree.IsNestedJoinTable()) {
                        newLeft = EvdeFen.Sql.SqlTable.CreateNestedJoinBuilder(joinTree.GetNestedJoin()).Build();
                    } else if (joinTree.IsNestedQueryTable()) {
                        newLeft = EvdeFen.Sql.SqlTable.CreateBuilder(joinTree.GetName()).SetQuery(joinTree.GetQuery()).SetAlias(joinTree.GetAlias()).Build();
                    } else if (joinTree.IsFunctionValueTable()) {
                        EvdeFen.Sql.SqlTableValues tableValues = joinTree.GetTableValueFunction();
                        newLeft = EvdeFen.Sql.SqlTable.CreateBuilder(joinTree.GetName()).SetTableValueFunction(tableValues).Build();
                    } else {
                        newLeft = EvdeFen.Sql.SqlTable.CreateBuilder(joinTree.GetCatalog(), joinTree.GetSchema(), joinTree.GetName()).SetAlias(joinTree.GetAlias()).SetJoin(null).SetNestedJoin(joinTree.GetNestedJoin()).SetQuery(joinTree.GetQuery()).SetTableValueFunction(joinTree.GetTableValueFunction()).SetCrossApply(joinTree.GetCrossApply()).SetPivot(joinTree.GetPivot()).Build();
                    }
                    // The new LEFT join keeps the original condition and its each and outer flags.
                    join = new EvdeFen.Sql.SqlJoin(EvdeFen.Sql.JoinType.LEFT, newLeft, join.GetCondition(), join.IsEach(), join.HasOuter());
                    // The root copies every part of the right-hand table, but its own join is
                    // replaced by the new LEFT join.
                    joinTree = EvdeFen.Sql.SqlTable.CreateBuilder(originalLeft.GetCatalog(), originalLeft.GetSchema(), originalLeft.GetName()).SetAlias(originalLeft.GetAlias()).SetJoin(join).SetNestedJoin(originalLeft.GetNestedJoin()).SetQuery(originalLeft.GetQuery()).SetTableValueFunction(originalLeft.GetTableValueFunction()).SetCrossApply(originalLeft.GetCrossApply()).SetPivot(originalLeft.GetPivot()).Build();
                }
            }
            return joinTree;
        }
    }
}
