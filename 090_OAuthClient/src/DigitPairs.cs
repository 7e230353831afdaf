/*
 * Builds once a 100-entry table of two-character digit arrays, 00 to 99, for the date and number
 * writers.
 */
namespace OAuthClient
{
    internal sealed class DigitPairs
    {
        private static char[][] Pairs;

        static DigitPairs()
        {
            Pairs = new char[100][];
            for (int i = 0; i < 100; i++)
            {
                Pairs[i] = new char[2]
                {
                    (char)(48 + i / 10),
                    (char)(48 + i % 10)
                };
            }
        }


        protected internal static void WriteDigitPair(int value, TextBuilder2 builder)
        {
            builder.nwd(Pairs[value][0]).nwd(Pairs[value][1]);
        }


        /// <summary>
        /// Returns the shared table entry itself, so callers must copy it rather than change it;
        /// values outside 0-99 throw.
        /// </summary>
        protected internal static char[] GetDigitPair(int value)
        {
            return Pairs[value];
        }
    }
}
