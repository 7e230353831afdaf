/*
 * Working storage for one decoded decimal: nine base-10^9 words, digit counts, the sign and the
 * index of the first nonzero integer word.
 */
namespace OAuthClient
{
    internal sealed class DecimalState
    {
        public int[] Words;

        public int LeadingZeroWords;

        public int WordCount;

        public int IntegerDigits;

        public int FractionDigits;

        public int Capacity;

        public bool IsNegative;

        internal DecimalState()
        {
            Words = new int[9];
            Capacity = Words.Length;
        }
    }
}
