using System;

namespace SqlFunctions
{
    internal static partial class DataTypeSizing
    {
        /// <summary>The precision of a column of the type from its length (the integers lose their sign place; a length
        /// out of the type's range gives the type's own precision, 255 for text).</summary>
        public static int GetPrecision(int dataType, int length)
        {
            return NormalizedSize(dataType, length);
        }

        /// <summary>The scale of a type when none is given: 0 for the integers, booleans and dates, 6 for decimals, 3 for times.</summary>
        public static int GetDefaultScale(int dataType)
        {
            return NormalizedScale(dataType, -1);
        }

        // The three steps of the twin's GetTypeSizing under the names of SqlMetadataHelpers.ComputeColumnSizes, which runs
        // them in the same order on a column's size: the scale of the type (v: a scale out of the type's range gives its
        // own), the column size (Y: MaxLength, a size in the type's range kept, else its width with the scale's digits),
        // and the display size (k: the precision of the type and size).
        public static int v(int dataType, int scale) { return NormalizedScale(dataType, scale); }

        public static int Y(int dataType, int columnSize, int scale) { return MaxLength(dataType, columnSize, scale); }

        public static int k(int dataType, int columnSize) { return NormalizedSize(dataType, columnSize); }

        /// <summary>The .NET type of an engine type code (the data reader's field types, the DataTypes collection's DataType
        /// column, a type named by its code), as ConnectDataReader.GetFieldType gives them.</summary>
        public static Type gh(int dataType)
        {
            switch (dataType)
            {
                case 1: return typeof(byte[]);
                case 2: return typeof(byte);
                case 3: return typeof(bool);
                case 5:
                case 6: return typeof(DateTime);
                case 7:
                case 21: return typeof(decimal);
                case 8: return typeof(double);
                case 9: return typeof(Guid);
                case 10: return typeof(short);
                case 11: return typeof(int);
                case 12: return typeof(long);
                case 15: return typeof(float);
                case 17: return typeof(TimeSpan);
                case 16:
                case 23: return typeof(string);
                default: return typeof(object);
            }
        }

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
