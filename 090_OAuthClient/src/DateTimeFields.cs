/*
 * Mutable holder for one decoded temporal value, filled by DateTimeWriter's decoders and read back
 * by its writers; Kind selects which layout is written.
 */
namespace OAuthClient
{
    internal sealed class DateTimeFields
    {
        public int Year;

        public int Month;

        public int Day;

        public int Hour;

        public int Minute;

        public int Second;

        public long Microseconds;

        public bool IsNegative;

        public DateTimeTextKind Kind;

        public int TimeZoneOffset;
    }
}
