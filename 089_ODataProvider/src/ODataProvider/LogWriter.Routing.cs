// The destinations of the trace writer that the connection's logger builds (ODataConnection2's InitializeLogger, like
// 088's LogHandle and FileLogger): a listener that hears each line with its level (the ADO.NET connection's info messages;
// the line then goes without its time and level) and a writer of a custom log (LegacyLogger.Settings.cs sets them); the
// destination's prefix chooses where lines go (P, 088's ParseSinkKind): SINKEVENT:// the listener alone, STDOUT:// the
// console, CUSTOM:// the custom writer, anything else the file.
using System;
using System.IO;

namespace ODataProvider {
    partial class LogWriter {
        /// <summary>The listener of each line and its level, and the custom log's writer (level, line); none when unset.</summary>
        internal Action<string, int> Listener;
        internal Action<int, string> CustomWriter;

        partial void Route(int level, string message, ref bool routed) {
            int kind = P(path);
            if (Listener == null && kind == 1) return;
            routed = true;
            string line = prefix + (Listener == null ? DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + level + "] " : "") + message;
            if (Listener != null) Listener(line, level);
            switch (kind) {
                case 3:
                    return;
                case 2:
                    Console.WriteLine(line);
                    return;
                case 5:
                    if (CustomWriter != null) CustomWriter(level, line);
                    return;
            }
            Roll();
            File.AppendAllText(path, line + Environment.NewLine);
        }

        /// <summary>The kind of a log destination by its prefix, ignoring case: 3 SINKEVENT://, 2 STDOUT://, 5 CUSTOM://, 1 a file.</summary>
        public static int P(string target) {
            if (StringUtil.TN(target, "SINKEVENT://", true)) return 3;
            if (StringUtil.TN(target, "STDOUT://", true)) return 2;
            if (StringUtil.TN(target, "CUSTOM://", true)) return 5;
            return 1;
        }
    }
}
