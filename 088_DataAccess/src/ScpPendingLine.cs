/*
 * Holds one line of text with a flag marking it terminal; the parameterless constructor gives an
 * empty, non-terminal line, and neither value can change after construction.
 */
#pragma warning disable 1591

namespace DataAccess
{
    internal sealed class ScpPendingLine
    {
        private bool terminal;
        private string text;

        public ScpPendingLine()
        {
            this.text = "";
        }
        public ScpPendingLine(string text, bool terminal)
        {
            this.text = text;
            this.terminal = terminal;
        }
        public string GetText()
        {
            return this.text;
        }
        public bool IsTerminal()
        {
            return this.terminal;
        }
    }
}
