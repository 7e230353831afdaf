// The driver's trace file; ODataConnection writes to the file that the
// connection's "logfile" property names when a licence key it was given does not pass: one writer
// a file, each line the time, the level and the message.
using System.Collections.Generic;
using System.IO;

namespace ODataProvider {
    internal sealed partial class LogWriter {
        private static readonly Dictionary<string, LogWriter> traces = new Dictionary<string, LogWriter>(System.StringComparer.OrdinalIgnoreCase);

        private readonly string path;
        private string prefix;
        private long maxSize;
        private int maxCount = -1;

        /// <summary>The verbosity of the logger that writes here (LogBase.a): messages above it are dropped.</summary>
        internal int Verbosity = 1;

        private LogWriter(string path) {
            this.path = path;
        }

        /// <summary>
        /// The trace file of a connection (ODataConnection2's logger): each line begins with the prefix;
        /// a file that passes the maximum size (bytes, or with KB/MB/GB) is moved to path.1, the older
        /// ones one number up, keeping maxCount of them (all when it is -1).
        /// </summary>
        public static LogWriter C(string prefix, string path, int verbosity, string maxSize, int maxCount) {
            LogWriter w = GetTrace(path);
            w.prefix = prefix;
            w.Verbosity = verbosity;
            w.maxCount = maxCount;
            w.maxSize = ParseSize(maxSize);
            return w;
        }

        private static long ParseSize(string text) {
            if (string.IsNullOrWhiteSpace(text)) return 0;
            text = text.Trim().ToUpperInvariant();
            long unit = text.EndsWith("GB") ? 1L << 30 : text.EndsWith("MB") ? 1L << 20 : text.EndsWith("KB") ? 1L << 10 : 1;
            long n;
            return long.TryParse(unit == 1 ? text : text.Substring(0, text.Length - 2).Trim(), out n) ? n * unit : 0;
        }

        private void Roll() {
            if (maxSize <= 0 || !File.Exists(path) || new FileInfo(path).Length < maxSize) return;
            int last = 1;
            while (File.Exists(path + "." + last) && (maxCount < 0 || last < maxCount)) last++;
            if (File.Exists(path + "." + last)) File.Delete(path + "." + last);
            for (int i = last; i > 1; i--) File.Move(path + "." + (i - 1), path + "." + i);
            if (maxCount == 0) File.Delete(path); else File.Move(path, path + ".1");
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

        /// <summary>A message of the driver's logger (LogBase.m): the format filled with its arguments.</summary>
        public void v(int level, string message, string[] args) {
            Write(level, args == null || args.Length == 0 ? message : string.Format(System.Globalization.CultureInfo.InvariantCulture, message, args));
        }

        /// <summary>The same, tagged with the module and sub-module it comes from.</summary>
        public void P(int level, string message, string[] args, string module, string subModule) {
            v(level, (string.IsNullOrEmpty(module) ? "" : "[" + module + (string.IsNullOrEmpty(subModule) ? "" : "|" + subModule) + "] ") + message, args);
        }

        /// <summary>Appends a line to the file.</summary>
        public void Write(int level, string message) {
            lock (this) {
                bool routed = false;
                Route(level, message, ref routed);
                if (routed) return;
                Roll();
                File.AppendAllText(path, prefix + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + level + "] " + message + System.Environment.NewLine);
            }
        }

        /// <summary>Where the connection's logger sends a line instead of the file (src/ODataProvider/LogWriter.Routing.cs).</summary>
        partial void Route(int level, string message, ref bool routed);
    }
}
