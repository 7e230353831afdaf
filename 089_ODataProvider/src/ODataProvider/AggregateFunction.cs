// AggregateFunction's (ColumnConstants') names L, H, A, X and b, read only by GroupedFormulaColumn.IsMerged: no twin
// holds IsMerged, so they are read off CachedValueAggregate.cs, where exactly five accumulators refuse an OVER clause
// without ORDER BY (AT.R), the functions whose rows are numbered in order: ROW_NUMBER, RANK, DENSE_RANK, NTILE and
// PERCENT_RANK (in Ar.CreateNode's order).
namespace ODataProvider {
    internal partial class AggregateFunction {
        public static readonly string L = "ROW_NUMBER";
        public static readonly string H = "RANK";
        public static readonly string A = "DENSE_RANK";
        public static readonly string X = "NTILE";
        public static readonly string b = "PERCENT_RANK";
    }
}
