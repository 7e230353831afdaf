/*
 * Rewrites column references according to a list of registered rules while the SqlModifier base
 * walks a statement. The Add methods append rename or alias rules. For each visited column, Visit
 * works out a numeric usage code from where the column sits. It then collects every rule whose
 * Matches accepts that code and the column's resolved catalog, schema, table and name, applies
 * their Rewrite calls in registration order, and hands the result back to the base visitor. Rules
 * must be added before the modifier runs, because matching reads the list at visit time.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    sealed class ColumnRuleModifier : SqlModifier
    {
        /// <summary>
        /// Registered rules in the order they were added, which is also the order in which their
        /// rewrites are chained.
        /// </summary>
        private ItemList<ColumnRule> rules;
        public ColumnRuleModifier()
        {
            rules = new ItemList<ColumnRule>();
        }
        public void AddRenameRule(string tablecat, string tableschema, string tablename, string alias, string colname)
        {
            RenameColumnRule rule = new RenameColumnRule(tablecat, tableschema, tablename, alias, colname);
            rules.Add(rule);
        }
        public void AddAliasRule(string columncat, string columnschema, string baseName, string alias)
        {
            AliasColumnRule rule = new AliasColumnRule(columncat, columnschema, baseName, alias);
            rules.Add(rule);
        }
        /// <summary>
        /// Each matching rule receives the column produced by the previous one. Matching is decided
        /// once, against the column as it was before any rule ran, and is not repeated after each
        /// rewrite.
        /// </summary>
        protected override SqlColumn Visit(SqlColumn column)
        {
            int type = GetColumnUsage(column);
            ColumnRule[] matching = FindMatchingRules(type, column);
            foreach (ColumnRule rule in matching)
            {
                column = rule.Rewrite(column);
            }
            return base.Visit(column);
        }
        private ColumnRule[] FindMatchingRules(int type, SqlColumn col)
        {
            ItemList<ColumnRule> matches = new ItemList<ColumnRule>();
            int count = rules.CM();
            // The column's table qualifier is resolved through the statement, and an unqualified
            // column passes null. When nothing resolves, the rules are tested with null catalog,
            // schema and table.
            SqlTable table = _statement.GetResolvedTable(col.GetTable() == null ? null : col.GetTable().GetName());
            for (int i = 0; i < count; i++)
            {
                ColumnRule rule = rules.hx(i);
                // With no resolved table, only rules whose catalog, schema and table fields are
                // null, or that pass the StringUtil2.ch test against null, can match.
                if ((table == null && rule.Matches(type, null, null, null, col.GetColumnName()))
                    || (table != null
                    && rule.Matches(type, table.GetCatalog(), table.GetSchema(), table.GetName(), col.GetColumnName())))
                {
                    matches.Add(rule);
                }
            }
            return matches.f(typeof(ColumnRule));
        }
        /// <summary>
        /// Select-list membership is tested first, so a column found in the statement's column list
        /// gets 1 in any clause. Otherwise criteria gives 3, group by 4, having 5 and order by 6,
        /// and any other clause leaves 0.
        /// </summary>
        private int GetColumnUsage(SqlColumn col)
        {
            int usage = 0;
            if (_statement.GetColumns().IndexOf(col) > -1)
            {
                usage = 1;
            }
            else if (_clause == CLAUSE_TYPE.CRITERIA)
            {
                usage = 3;
            }
            else if (_clause == CLAUSE_TYPE.ORDERBY)
            {
                usage = 6;
            }
            else if (_clause == CLAUSE_TYPE.HAVING)
            {
                usage = 5;
            }
            else if (_clause == CLAUSE_TYPE.GROUPBY)
            {
                usage = 4;
            }
            return usage;
        }
        /// <summary>
        /// Applies only to select-list columns (usage 1), and each field left null acts as a
        /// wildcard.
        /// </summary>
        internal sealed class AliasColumnRule : ColumnRule
        {
            private string catalogName;
            private string schemaName;
            private string tableName;
            private string columnName;
            public AliasColumnRule(string catalog, string schema, string baseName, string alias)
            {
                this.catalogName = catalog;
                schemaName = schema;
                tableName = baseName;
                columnName = alias;
            }
            /// <summary>
            /// A plain, non-wildcard column without an alias is rebuilt with its own name as the
            /// alias, so a column PRICE becomes PRICE aliased PRICE. All other columns are returned
            /// unchanged.
            /// </summary>
            protected internal override SqlColumn Rewrite(SqlColumn column)
            {
                if (column is SqlGeneralColumn && !(column is SqlWildcardColumn)
                    && !column.HasAlias())
                {
                    column = new SqlGeneralColumn(column.GetTable(),
                        column.GetColumnName(), column.GetColumnName(),
                        column.GetValueExpr());
                }
                return column;
            }
            protected internal override bool Matches(int usage, string catalog, string schema, string table, string column)
            {
                if (usage == 1)
                {
                    if ((this.catalogName == null || StringUtil2.ch(catalog, this.catalogName))
                        && (schemaName == null || StringUtil2.ch(schema, schemaName))
                        && (tableName == null || StringUtil2.ch(table, tableName))
                        && (columnName == null || StringUtil2.ch(column, columnName)))
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// Matches ignores the usage code, so the rename applies in every clause. The source name
        /// has no null wildcard: the column name must pass the StringUtil2.ch test against it.
        /// </summary>
        internal sealed class RenameColumnRule : ColumnRule
        {
            private string catalogName;
            private string schemaName;
            private string tableName;
            private string sourceName;
            private string targetName;
            public RenameColumnRule(string tablecat, string tableschema, string tablename,
                string alias, string colname)
            {
                catalogName = tablecat;
                schemaName = tableschema;
                tableName = tablename;
                sourceName = alias;
                targetName = colname;
            }
            protected internal override bool Matches(int usage, string catalog, string schema, string table, string column)
            {
                if ((catalogName == null || StringUtil2.ch(catalog, catalogName))
                    && (schemaName == null || StringUtil2.ch(schema, schemaName))
                    && (tableName == null || StringUtil2.ch(table, tableName))
                    && (StringUtil2.ch(column, sourceName)))
                {
                    return true;
                }
                return false;
            }
            /// <summary>
            /// The table and value expression are carried over and only the column name is replaced
            /// by the target. An existing alias is kept, so the output keeps its visible name.
            /// Wildcard and non-general columns are returned as they are.
            /// </summary>
            protected internal override SqlColumn Rewrite(SqlColumn outcol)
            {
                if (outcol is SqlGeneralColumn && !(outcol is SqlWildcardColumn))
                {
                    if (outcol.HasAlias())
                    {
                        outcol = new SqlGeneralColumn(outcol.GetTable(),
                            targetName, outcol.GetAlias(), outcol.GetValueExpr());
                    }
                    else
                    {
                        outcol = new SqlGeneralColumn(outcol.GetTable(), 
                            targetName, null, outcol.GetValueExpr());
                    }
                }
                return outcol;
            }
        }
    }
    /// <summary>
    /// Contract used by ColumnRuleModifier: Matches decides from the usage code and resolved names
    /// whether a rule applies, and Rewrite returns either the same column or a new one.
    /// </summary>
    abstract class ColumnRule
    {
        protected internal abstract SqlColumn Rewrite(SqlColumn column);
        protected internal abstract bool Matches(int usage, string catalog, string schema, string table, string column);
        protected ColumnRule()
        {
        }
    }
}
