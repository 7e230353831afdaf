namespace DataAccess {
    /// <summary>
    /// Define a file matching pattern.
    /// </summary>
    internal sealed class CommandLine2 : BaseCommand {
        public CommandLine2() : this("", "") {
        }

        //the file name matching pattern: *,?
        private string pattern = "";

        //the replacement value
        private string value = "";

        /// <summary>
        /// Initializes a new instance of <see cref="CommandLine2"/> class. 
        /// </summary>
        /// <param name="pattern">the name-matching pattern</param>
        /// <param name="value">the repacement string</param>
        public CommandLine2(string pattern, string value) {
            this.pattern = pattern;
            this.value = value;
        }

        /// <summary>
        /// Get the matching pattern
        /// </summary>
        public string GetCommand() {
            return pattern;
        }

        /// <summary>
        /// Set the value string.
        /// </summary>
        public void SetText(string text) {
            value = text;
        }

        /// <summary>
        /// Get the value string.
        /// </summary>
        public string GetText() {
            return value;
        }

        /// <summary>
        /// Append one item in value.
        /// </summary>
        public void AppendWord(string item) {
            if (value.Length > 0) {
                value += " ";
            }

            value += item;
        }

        /// <summary>
        /// Append one item in value.
        /// </summary>
        public void AppendText(string item, bool separate) {
            if ((value.Length > 0) & separate) {
                value += " ";
            }

            value += item;
        }

        /// <summary>
        /// Check whether name matches the pattern.
        /// </summary>
        public bool Matches(string name) {
            return StringUtil2.Gd(name, pattern);
        }
    }
}
