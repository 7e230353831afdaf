// The driver's trace file, written from ODataConnection, which writes to the file that the
// connection's "logfile" property names when a licence key it was given does not pass: one writer
// a file, each line the time, the level and the message.
using System.Collections.Generic;
using System.IO;

namespace ODataProvider {
    internal sealed class LogWriter {
        private static readonly Dictionary<string, LogWriter> traces = new Dictionary<string, LogWriter>(System.StringComparer.OrdinalIgnoreCase);

        private readonly string path;

        private LogWriter(string path) {
            this.path = path;
        }

        /// <summary>The writer of the trace file at path.</summary>
        public static LogWriter GetTrace(string path) {
            lock (traces) {
                LogWriter writer;
                if (!traces.TryGetValue(path, out writer)) {
                    writer = new LogWriter(path);
                    traces[path] = writer;
                }
                return writer;
            }
        }

        /// <summary>Appends a line to the file.</summary>
        public void Write(int level, string message) {
            lock (this) {
                File.AppendAllText(path, System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + level + "] " + message + System.Environment.NewLine);
            }
        }
    }
}
