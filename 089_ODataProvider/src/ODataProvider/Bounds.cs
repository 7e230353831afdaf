/*
 * Shared long values for zero, one and the unsigned 32-bit maximum.
 */
namespace ODataProvider
{
    internal sealed class Bounds
    {
        public static long Zero = 0;
        public static long MaxUnsigned32 = 4294967295;
        public static long One = 1;
    }
}
