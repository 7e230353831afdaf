using System;

namespace SqlFunctions
{
    /// <summary>
    /// The sizes of a column of an engine type code (the System.Data.DbType value that ColumnInfo holds), like
    /// its twin in the REST driver (090's OdbcProviderServices.GetTypeSizing with GetMaxLength, GetNormalizedSize and
    /// GetNormalizedScale): i gives {length, size, scale}, the column size, precision and scale that ColumnInfo takes.
    /// The members that only files out of the build call (GetPrecision, GetDefaultScale, v, Y, k, gh, and the other names
    /// of them) are in src/SqlFunctions/DataTypeSizing.names.cs; the other members that callers name (gp, the metadata columns'
    /// short names) are not among them.
    /// </summary>
    internal static partial class DataTypeSizing
    {
        /// <summary>{length, size, scale} of a type from its length and scale texts: a blank length takes the type's
        /// display width (2000 for text) and the size its precision; a given length is the size, less the sign place of
        /// the 16-, 32- and 64-bit integers; a blank scale takes the type's own; the scale never passes the size.</summary>
        public static int[] i(int dataType, string lengthText, string scaleText)
        {
            int length;
            int size;
            if (lengthText == null || lengthText.Length <= 0)
            {
                length = MaxLength(dataType, -1, -1);
                size = NormalizedSize(dataType, length);
            }
            else
            {
                length = int.Parse(lengthText);
                size = dataType == 10 || dataType == 11 || dataType == 12 ? length - 1 : length;
            }
            int scale = scaleText == null || scaleText.Length <= 0 ? NormalizedScale(dataType, -1) : int.Parse(scaleText);
            return new int[] { length, size, Math.Min(size, scale) };
        }

        // The display width: a length in the type's range is kept, else its fixed width (time and datetime add the
        // fraction digits and their point).
        private static int MaxLength(int type, int length, int scale)
        {
            switch (type)
            {
                case 3: return length > 0 && length <= 5 ? length : 1;
                case 2: return length > 0 && length <= 4 ? length : 4;
                case 10: return length > 0 && length <= 6 ? length : 6;
                case 17: return length > 0 && length <= 16 ? length : 8 + (scale > 0 ? scale + 1 : 0);
                case 5: return length > 0 && length <= 10 ? length : 10;
                case 6: return length > 0 && length <= 33 ? length : 25 + (scale > 0 ? scale + 1 : 0);
                case 11: return length > 0 && length <= 11 ? length : 11;
                case 12: return length > 0 && length <= 20 ? length : 20;
                case 7: return length > 0 && length <= 30 ? length : 30;
                case 15: return length > 0 && length <= 13 ? length : 13;
                case 8: return length > 0 && length <= 22 ? length : 22;
                case 16: return length > 0 ? length : 2000;
                default: return length >= 0 ? length : 2000;
            }
        }

        // The precision of a display width (the integers lose their sign place).
        private static int NormalizedSize(int type, int length)
        {
            int size = length;
            switch (type)
            {
                case 3: return size > 0 && size <= 5 ? size : 1;
                case 2: return size > 0 && size <= 3 ? size : 3;
                case 10: size--; return size > 0 && size <= 5 ? size : 5;
                case 17: return size > 0 && size <= 16 ? size : 16;
                case 5: return size > 0 && size <= 10 ? size : 10;
                case 6: return size > 0 && size <= 33 ? size : 33;
                case 11: size--; return size > 0 && size <= 10 ? size : 10;
                case 12: size--; return size > 0 && size <= 19 ? size : 19;
                case 7: return size > 0 && size <= 30 ? size : length;
                case 15: return size > 0 && size <= 7 ? size : 7;
                case 8: return size > 0 && size <= 15 ? size : 15;
                case 16: return size > 0 ? size : 255;
                default: return size >= 0 ? size : 255;
            }
        }

        // The scale of a type: none for the integers, booleans and dates, 6 for decimals, 3 fraction digits for times.
        private static int NormalizedScale(int type, int scale)
        {
            switch (type)
            {
                case 3:
                case 5:
                case 10:
                case 11:
                case 12:
                case 2:
                    return 0;
                case 7:
                    return scale >= 0 && scale <= 30 ? scale : 6;
                case 6:
                case 17:
                    return scale > 0 && scale <= 7 ? scale : 3;
                default:
                    return scale >= 0 ? scale : 0;
            }
        }
    }
}
