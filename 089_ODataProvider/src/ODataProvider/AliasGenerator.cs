// AliasGenerator.m(names, table, name, maxLength, stripVowels): a result column's name shortened for the cache (QueryNormalization's
// column transform, ShortenColumnNames/AliasUnique), whose readable twin is 087's ColumnNameNormalizer.Normalize, which
// 087's CacheColumnTransformer calls at the same place: the vowels dropped when asked; with a maximum length (not -1) the name
// cut to one less than it and, when another column of the same table already has that name (the names given so far, keyed
// "table[column]"), the last character replaced by 0, 1, 2, ... while the digits fit, then a shorter stem; a name that
// cannot be made unique is an error.
using System;
using EvdeFen.Sql;

namespace ODataProvider {
    internal static class AliasGenerator {
        private static readonly string[] Vowels = { "a", "e", "i", "o", "u", "y", "A", "E", "I", "O", "U", "Y" };

        public static string m(KeyValueMap<string, string> names, SqlTable table, string columnName, int maxLength, bool stripVowels) {
            string name = columnName;
            if (stripVowels) {
                foreach (string vowel in Vowels) name = name.Replace(vowel, "");
            }
            if (maxLength != -1) {
                // One character is kept in reserve: a maximum of 10 cuts names to 9.
                maxLength--;
                if (maxLength > 0 && name.Length > maxLength) name = name.Substring(0, maxLength);
                if (IsNameTaken(names, table, name)) {
                    name = ResolveConflict(names, table, name, maxLength);
                    if (name == null) {
                        throw new ConnectorException("ColumnNameNormalizer", ErrorFactory.m("Cannot resolve the conflicted column [{0}]", columnName));
                    }
                }
            }
            return name;
        }

        private static bool IsNameTaken(KeyValueMap<string, string> names, SqlTable table, string name) {
            if (names == null) return false;
            string prefix = table.GetFullName() + "[";
            foreach (var entry in names) {
                if (string.Equals(name, entry.Value, StringComparison.OrdinalIgnoreCase) && entry.Key.Length > prefix.Length
                    && entry.Key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) {
                    return true;
                }
            }
            return false;
        }

        private static string ResolveConflict(KeyValueMap<string, string> names, SqlTable table, string name, int maxLength) {
            if (string.IsNullOrEmpty(name)) return null;
            string stem = name.Substring(0, name.Length - 1);
            int room = maxLength - stem.Length;
            for (int suffix = 0; ; suffix++) {
                if (suffix.ToString().Length > room) return ResolveConflict(names, table, stem, maxLength);
                if (!IsNameTaken(names, table, stem + suffix)) return stem + suffix;
            }
        }
    }
}
