/*
 * Logical right shifts: the unsigned cast fills vacated high bits with zeros, not sign bits.
 */
namespace DataAccess
{
    internal sealed class UnsignedShift
    {
        public static int ShiftRightUnsignedInt(int value, int count) {
            return (int)((uint)value >> count);
        }

        public static long ShiftRightUnsignedLong(long value, int count) {
            return (long)((ulong)value >> count);
        }
    }
}
