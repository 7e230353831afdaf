// Time and array helpers of the OData driver: the current time in
// milliseconds since 1970-01-01 UTC (t, CurrentTimeMillis) and the copy of part of an array into
// another (g, A).
using System;

namespace ODataProvider {
    internal static class Clock {
        public static long t() { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }

        public static long CurrentTimeMillis() { return t(); }

        public static void g(Array source, int sourceIndex, Array target, int targetIndex, int length) {
            Array.Copy(source, sourceIndex, target, targetIndex, length);
        }
    }

    internal static class Clock2 {
        public static long t() { return Clock.t(); }

        public static long Now2() { return Clock.t(); }

        public static void Copy(Array source, int sourceIndex, Array target, int targetIndex, int length) {
            Array.Copy(source, sourceIndex, target, targetIndex, length);
        }

        public static void A(Array source, int sourceIndex, Array target, int targetIndex, int length) {
            Array.Copy(source, sourceIndex, target, targetIndex, length);
        }
    }
}
