/*
 * Shifts int and long values right with zero fill by casting to unsigned and back.
 */
namespace SqlFunctions {
    internal sealed class BitOps {
        public static int UnsignedRightShift(int a, int b) {
            return (int)((uint)a >> b);
        }

        public static long UnsignedRightShiftLong(long a, int b) {
            return (long)((ulong)a >> b);
        }
    }
}
