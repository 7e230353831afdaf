/*
 * Fills in missing catalog and schema names on tables from the metadata's defaults. For a SELECT
 * it recurses into union branches, runs the table alias visitor, then qualifies the FROM table and
 * each joined table, splicing replacements in through CriteriaChecks.C. For insert, update and
 * delete it qualifies the target table and then processes the embedded select, if any, the same
 * way. A nested join is qualified by wrapping it in a temporary SELECT and running this stage on
 * it.
 */
using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace DataAccess
{
	internal sealed class DefaultSchemaQualifier : NormalizationStage
	{
		public DefaultSchemaQualifier(NormalizationStage nextStage, IList<Exception> errors) : base(nextStage, errors)
        {
        }

        public override void ExecuteStatement(SqlStatement statement, IDataMetadata metadata)
        {
            if (statement is SqlQueryStatement)
            {
                if (statement is SqlSelectUnionStatement)
                {
                    this.ExecuteStatement(((SqlSelectUnionStatement)statement).GetLeft(), metadata);
                    this.ExecuteStatement(((SqlSelectUnionStatement)statement).GetRight(), metadata);
                    return;
                }
                SqlSelectStatement sqlSelectStatement = (SqlSelectStatement)statement;
                TableAliasVisitor expressionLevelDao = new TableAliasVisitor(this, this.Errors, metadata);
                statement.Accept(expressionLevelDao);
                // Without metadata there are no defaults to apply, but the alias visitor has
                // already run.
                if (metadata == null)
                    return;

				SqlTable table = sqlSelectStatement.GetTable();
				if ( table == null )
					return;
				// for function table, do nothing
				if ( table.IsFunctionValueTable() )
					return;
                
				table = this.QualifyTable(table, metadata);
				SqlJoin join = table.GetJoin();
				while ( join != null )
				{
					SqlTable joinTable = join.GetTable();
					SqlTable qualifiedTable = this.QualifyTable(joinTable, metadata);
					// The join is rebuilt only when QualifyTable returned a different table
					// object.
					if ( qualifiedTable != joinTable )
					{
						SqlJoin join2 = new SqlJoin(join.GetJoinType(), qualifiedTable, join.GetCondition(), join.IsEach(), join.HasOuter());
						table = CriteriaChecks.C(table, join, join2);
					}
					join = qualifiedTable.GetJoin();
				}
				
				sqlSelectStatement.SetTable(table);
				return;
            }
            else if (statement is SqlXsertStatement || statement is SqlUpdateStatement || statement is SqlDeleteStatement)
            {
                // With null metadata the target table is left as is, but the embedded select is
                // still visited.
                if (metadata != null)
                    statement.SetTable(this.QualifyTable(statement.GetTable(), metadata));

                SqlQueryStatement what;
                if (statement is SqlXsertStatement)
                    what = ((SqlXsertStatement)statement).GetSelect();
                else if (statement is SqlUpdateStatement)
                    what = ((SqlUpdateStatement)statement).GetSelect();
                else
                    what = ((SqlDeleteStatement)statement).GetSelect();
                if (what != null)
					this.ExecuteStatement(what, metadata);
            }
        }

        private SqlTable QualifyTable(SqlTable table, IDataMetadata metadata)
        {
            if (table.IsNestedJoinTable())
            {
                // The temporary SELECT, with an empty column list, lets the ordinary SELECT path
                // qualify the nested join chain. Only its resulting table is kept.
                SqlSelectStatement sqlSelectStatement = new SqlSelectStatement(null);
                sqlSelectStatement.SetTable(table.GetNestedJoin());
                sqlSelectStatement.SetColumns(new SqlCollection<SqlColumn>());
                this.ExecuteStatement(sqlSelectStatement, metadata);
                // A new wrapper table is built only if qualification replaced the nested chain. It
                // keeps the original alias and outer join.
                if (table.GetNestedJoin() != sqlSelectStatement.GetTable())
                {
                    table = new SqlTable(null, null, null, table.GetAlias(), table.GetJoin(), sqlSelectStatement.GetTable(), null, null);
                }
                return table;
            }
            else if (!table.IsNestedQueryTable())
            {
                // Only the missing part is filled. For example, schema "s" with a null catalog
                // gets the default catalog and keeps "s".
                if (table.GetCatalog() == null || table.GetSchema() == null)
                {
                    string catalogName = table.GetCatalog();
                    string schemaName = table.GetSchema();
                    if (catalogName == null)
                        catalogName = metadata.GetDefaultCatalog();
                    if (schemaName == null)
                        schemaName = metadata.GetDefaultSchema();
                    table = new SqlTable(catalogName, schemaName, table.GetName(), table.GetAlias(), table.GetJoin());
                    return table;
                }
            }
            // Nested query tables, and tables that already have both a catalog and a schema, are
            // returned unchanged.
            return table;
        }
	}
}
