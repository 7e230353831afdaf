/*
 * Looks up a result type code for a pair of type codes in a 10 by 10 table. The table is
 * symmetric, so argument order does not matter. GetIndex gives nine listed codes their own row and
 * column and sends every other code to index 9, whose row and column hold 8 throughout.
 */
namespace DataAccess {
    internal sealed class DataTypeMatrix {
        private static readonly int[][] Matrix = new[] {
            new[] { 16, 2, 10, 11, 12, 21, 7, 15, 8, 8 }, new[] { 2, 2, 10, 11, 12, 21, 7, 15, 8, 8 }, new[] { 10, 10, 10, 11, 12, 21, 7, 15, 8, 8 }, new[] { 11, 11, 11, 11, 12, 21, 7, 15, 8, 8 }, new[] { 12, 12, 12, 12, 12, 21, 7, 15, 8, 8 }, new[] { 21, 21, 21, 21, 21, 21, 7, 15, 8, 8 }, new[] { 7, 7, 7, 7, 7, 7, 7, 15, 8, 8 }, new[] { 15, 15, 15, 15, 15, 15, 15, 15, 8, 8 }, new[] { 8, 8, 8, 8, 8, 8, 8, 8, 8, 8 }, new[] { 8, 8, 8, 8, 8, 8, 8, 8, 8, 8 }
        };

        /// <summary>
        /// Example: GetResultType(10, 12) uses indices 2 and 4, and Matrix[2][4] is 12.
        /// </summary>
        public static int GetResultType(int type1, int type2) {
            return Matrix[GetIndex(type1)][GetIndex(type2)];
        }

        private static int GetIndex(int type) {
            switch (type) {
                case 16:
                    return 0;
                case 2:
                    return 1;
                case 10:
                    return 2;
                case 11:
                    return 3;
                case 12:
                    return 4;
                case 21:
                    return 5;
                case 7:
                    return 6;
                case 15:
                    return 7;
                case 8:
                    return 8;
                default:
                    return 9;
            }
        }
    }
}
