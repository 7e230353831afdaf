/*
 * Holds three strings with no accessors; the parameterless constructor sets all three to "", and
 * Clone returns a shallow copy.
 */
namespace ODataProvider
{
    internal sealed class TextTriple : AmqpObject
    {
        private string third;

        private string first;

        private string second;
        public TextTriple()
        {
            this.first = "";
            this.second = "";
            this.third = "";
        }

        /// <summary>
        /// Arguments are stored as given, with no null checks.
        /// </summary>
        public TextTriple(string first, string second, string third)
        {
            this.first = first;
            this.second = second;
            this.third = third;
        }

        public override object Clone()
        {
            return MemberwiseClone();
        }
    }
}
