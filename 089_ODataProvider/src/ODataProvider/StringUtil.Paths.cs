using System;
using System.Collections.Generic;
using System.IO;
using EvdeFen.Sql;

// StringUtil.Id(path, file): a path under the application's folder, a file path as it is, a folder only when it exists
// (else empty): the cache file's default folders and the probe file beside the assembly (ODataProvider.BulkRowsAndCache.cs's
// GetCacheFilePath), the metadata folder (EntityProvider) and a views file's lock key (ViewFile); 088's StringUtil.as
// and 090's StringUtil2.EB at the same places (this is 090's form).
// HashUtil.f(condition, column): the values a condition compares a column with ("column op value", the column on the
// left), through its ANDs and ORs breadth first, each item of an IN list apart; null for no condition (SystemTable's
// filter values; 088's ProviderHelpers.FindColumnExpressions).
namespace ODataProvider {
    public static partial class StringUtil {
        public static string Id(string path, bool file) {
            if (string.IsNullOrEmpty(path)) return "";
            string full = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, path));
            return file || Directory.Exists(full) ? full : "";
        }
    }

    internal static partial class HashUtil {
        public static SqlExpression[] f(SqlConditionNode condition, string columnName) {
            if (condition == null) return null;
            Queue<SqlExpression> pending = new Queue<SqlExpression>();
            pending.Enqueue(condition);
            List<SqlExpression> found = new List<SqlExpression>();
            while (pending.Count > 0) {
                SqlExpression expr = pending.Dequeue();
                SqlCriteria criteria = expr as SqlCriteria;
                if (criteria != null) {
                    if (criteria.GetLeft() is SqlGeneralColumn && ((SqlColumn)criteria.GetLeft()).Equals(columnName)) {
                        if (criteria.GetOperator() == ComparisonType.IN) found.AddRange(((SqlExpressionList)criteria.GetRight()).GetExprList());
                        else found.Add(criteria.GetRight());
                    }
                } else if (expr is SqlCondition) {
                    pending.Enqueue(((SqlCondition)expr).GetLeft());
                    pending.Enqueue(((SqlCondition)expr).GetRight());
                }
            }
            return found.ToArray();
        }
    }
}
