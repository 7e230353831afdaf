namespace SqlFunctions
{
    internal static partial class DataTypeSizing
    {
        /// <summary>The column size of a type when none is given (its display width: 2000 for text), the first size that
        /// the computed columns, the aggregates and CAST take (gC).</summary>
        public static int GetColumnSize(int dataType)
        {
            return MaxLength(dataType, -1, -1);
        }

        public static int gC(int dataType) { return GetColumnSize(dataType); }

        public static int GetScale(int dataType) { return GetDefaultScale(dataType); }

        public static int gS(int dataType) { return GetDefaultScale(dataType); }

        /// <summary>The precision that a column of the type and size gets (the metadata readers' ColumnInfo take it after the
        /// size: GetDisplaySize, w; the aggregates: G).</summary>
        public static int GetDisplaySize(int dataType, int columnSize) { return GetPrecision(dataType, columnSize); }

        public static int w(int dataType, int columnSize) { return GetPrecision(dataType, columnSize); }

        public static int G(int dataType, int columnSize) { return GetPrecision(dataType, columnSize); }
    }
}
