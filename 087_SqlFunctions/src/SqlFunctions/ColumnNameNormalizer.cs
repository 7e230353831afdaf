/*
 * Rewrites the column references in a statement so their names fit length and vowel rules, giving
 * each distinct table-and-column pair one stable normalized name. Visit caches results per table
 * and column, and Normalize resolves name clashes inside a table by appending numeric suffixes.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
  internal class ColumnNameNormalizer : SqlModifier {

    private bool removeVowels;

    private int maxNameLength;
    
    private TypedHashtable<string, string> nameCache;

    public ColumnNameNormalizer() {
      nameCache = new TypedHashtable<string, string>();
    }

    public void SetMaxNameLength(int length) {
      maxNameLength = length;
    }
    
    public void SetRemoveVowels(bool remove) {
      removeVowels = remove;
    }

    protected override SqlColumn Visit(SqlColumn column) {
      if (column is SqlGeneralColumn) {
        SqlTable table = column.GetTable();
        // The column's table name is resolved through the statement, and the cache key joins the
        // resolved full name with "[column]".
        SqlTable resolved = _statement.GetResolvedTable(table == null ? null : table.GetName());
        string columnName = column.GetColumnName();
        string key = StringUtil2.gx(resolved.GetFullName() + "[" + columnName + "]");
        string normalized;
        if (nameCache.ContainsKey(key)) {
          normalized = nameCache.Get(key);
        } else {
          normalized = Normalize(nameCache, resolved, columnName, maxNameLength, this.removeVowels);
          nameCache.Put(key, normalized);
        }
        SqlGeneralColumn general;
        // An alias is kept only when the column is in the statement's own column list. Other
        // references lose it.
        if (_statement.GetColumns().IndexOf(column) > -1) {
          general = new SqlGeneralColumn(column.GetTable(), normalized, column.HasAlias() ? column.GetAlias() : null, column.GetValueExpr());
        } else {
          general = new SqlGeneralColumn(column.GetTable(), normalized, null, column.GetValueExpr());
        }
        return general;
      }
      if (column is SqlSubQueryColumn) {
        // Subqueries are cloned and modified separately, and a new column is returned only when
        // Modify reports a change.
        SqlQueryStatement query = (SqlQueryStatement) ((SqlSubQueryExpression) column.GetExpr()).GetQuery().Clone();
        if (Modify(query)) {
          return new SqlSubQueryColumn(column.GetAlias(), new SqlSubQueryExpression(query));
        }
        return column;
      }
      return base.Visit(column);
    }

    public static string Normalize(TypedHashtable<string, string> names, SqlTable table, string columnName, int maxLength, bool stripVowels) {
      string name = columnName;
      // Strips a, e, i, o, u and y in both cases. For example, "Quantity" becomes "Qntt".
      if (stripVowels) {
        foreach(string vowel in vowels) {
          name = name.Replace(vowel, "");
        }
      }

      // A limit of -1 skips both truncation and conflict checks. Any other limit is reduced by one
      // first, so a limit of 10 works with 9.
      if (maxLength != -1) {
        maxLength--;
        if (maxLength > 0 && name.Length > maxLength) {
          name = StringHelper.e(name, 0, maxLength);
        }
        if (IsNameTaken(names, table, name)) {
          name = ResolveConflict(names, table, name, maxLength);
          if (name == null) {
            throw ErrorFactory2.d("ColumnNameNormalizer", "Cannot resolve the conflicted column [{0}]", new object[] { columnName });
          }
        }
      }
      return name;
    }

    private static bool IsNameTaken(TypedHashtable<string, string> names, SqlTable table, string name) {
      if (names != null) {        
        // A name counts as taken only when a cached entry under this table's key prefix already
        // maps to it.
        string prefix = StringUtil2.gx(table.GetFullName() + "[");
        ItemEnumerator keys = names.GetKeyReader();
        while (keys.lA()) {
          string key = (string) keys.lV();
          if (StringUtil2.ch(name, names.Get(key)) && key.Length > prefix.Length) {
            string start = StringHelper.e(key, 0, prefix.Length);
            if (StringUtil2.ch(prefix, start)) {
              return true;
            }
          }
        }
      }
      return false;
    }

    private static string ResolveConflict(TypedHashtable<string, string> names, SqlTable table, string name, int maxLength) {
      if (StringUtil2.ge(name)) {
        return null;
      }
      // Digits are appended to the name minus its last character while they fit. With a limit of 9
      // and a stem of length 8, room is 1, so suffixes 0 to 9 are tried. At 10 the digit count
      // exceeds room, and the search recurses on the shorter stem.
      string stem = StringHelper.e(name, 0, name.Length - 1);
      int room = maxLength - stem.Length;
      int suffix = 0;
      while (true) {
        if (suffix.ToString().Length > room) {
          return ResolveConflict(names, table, stem, maxLength);
        }
        if (!IsNameTaken(names, table, stem + suffix)) {
          return stem + suffix;
        }
        suffix++;
      }
    }

    private static string[] vowels = new string[]{"a", "e", "i", "o", "u", "y", "A", "E", "I", "O", "U", "Y"};
  }
}
