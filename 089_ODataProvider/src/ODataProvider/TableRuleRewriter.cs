/*
 * Passes each plain table, and the table of each general column, through a list of view rules in
 * order, each rule getting the previous rule's result. Rewrite clears the change flag, walks the
 * parser through Modify and reports whether any table changed. In check-only mode the tables stay
 * as they were and only the change is recorded.
 */
namespace ODataProvider;

using EvdeFen.Sql;

internal sealed class TableRuleRewriter : SqlModifier {
    private ItemList2<UserView> rules;
    private bool modified;
    private bool checkOnly;
    private bool originalModified;
    private bool resolveNested;
    
    public TableRuleRewriter(bool checkOnly, bool resolveNested) {
        this.checkOnly = checkOnly;
        this.resolveNested = resolveNested;
    }
    
    public bool Rewrite(ItemList2<UserView> rules, SqlParser parser) {
        this.rules = rules;
        modified = false;
        Modify(parser);
        return modified;
    }
    
    public bool IsOriginalModified() {
        return originalModified;
    }
    
    protected override SqlTable Visit(SqlTable table) {
        // Nested join and nested query tables are not resolved here; the base visitor handles
        // them.
        if ((!table.IsNestedJoinTable() && !table.IsNestedQueryTable())) {
            SqlTable result = table;
            using (ItemEnumerator<UserView> enumerator = rules.A()) {
                while (enumerator.MoveNext()) {
                    result = enumerator.Current.ResolveTable(result, resolveNested);
                }
            }
            // Change is detected by reference, so a rule that returns the same instance counts as
            // no change.
            if ((result != table)) {
                modified = true;
            }
            if (table.HasJoin()) {
                SqlJoin join = table.GetJoin();
                SqlJoin visitedJoin = this.Visit(join);
                if ((join != visitedJoin)) {
                    modified = true;
                    // The table is rebuilt from the resolved result with every part copied, and
                    // only the visited join swapped in.
                    result = SqlTable.CreateBuilder(result.GetCatalog(), result.GetSchema(), result.GetName()).SetAlias(result.GetAlias()).SetJoin(visitedJoin).SetNestedJoin(result.GetNestedJoin()).SetQuery(result.GetQuery()).SetTableValueFunction(result.GetTableValueFunction()).SetCrossApply(result.GetCrossApply()).SetPivot(result.GetPivot()).Build();
                }
            }
            if (checkOnly) {
                // Copies the flag for every change seen so far in this walk, and returns the
                // original table so the statement keeps its shape.
                originalModified = modified;
                return table;
            }
            return result;
        }
        else {
            return base.Visit(table);
        }
    }
    
    protected override SqlColumn Visit(SqlColumn column) {
        if ((column is SqlGeneralColumn)) {
            SqlTable table = null;
            if ((column.GetTable() == null)) {
                table = this._statement.GetTable();
            }
            else {
                table = column.GetTable();
            }
            if ((table != null)) {
                SqlTable original = table;
                using (ItemEnumerator<UserView> enumerator = rules.A()) {
                    while (enumerator.MoveNext()) {
                        table = enumerator.Current.ResolveTable(table, resolveNested);
                    }
                }
                // A column is rebound only when its table resolved to a nested query, and never in
                // check-only mode. The new table carries just that query's alias, so the column
                // refers to the subquery by name; the modified flag is not set here.
                if (((original != table) 
                            && table.IsNestedQueryTable() && !checkOnly)) {
                    SqlTable aliasTable = SqlTable.CreateBuilder(table.GetAlias()).Build();
                    if ((column is SqlWildcardColumn)) {
                        return new SqlWildcardColumn(aliasTable);
                    }
                    else {
                        return new SqlGeneralColumn(aliasTable, column.GetColumnName(), column.GetAlias(), column.GetValueExpr(), column.HasAlias());
                    }
                }
            }
        }
        return base.Visit(column);
    }
}
