/*
 * Holds two strings, each starting empty, and returns them through two getter methods.
 */
namespace DataAccess
{
    internal sealed class StringPair2 : BaseCommand
    {
        private string first = "";
        private string second = "";
        public StringPair2() { }
        public string GetFirstValue()
        {
            return this.first;
        }
        public string GetSecondValue()
        {
            return this.second;
        }
    }
}
