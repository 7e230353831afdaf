// The argument of ODataConnection.Log (AdoConnection.InfoMessageHandler): a message that the
// driver logs, with its verbosity level.
namespace ODataProvider {
    public sealed class InfoMessageEventArgs : System.EventArgs {
        private readonly int level;
        private readonly string message;

        public InfoMessageEventArgs(int level, string message) {
            this.level = level;
            this.message = message;
        }

        /// <summary>The verbosity level of the message (1 the least detailed).</summary>
        public int Level {
            get { return level; }
        }

        public string Message {
            get { return message; }
        }
    }
}
