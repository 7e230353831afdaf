using System;
using EvdeFen.Sql;

namespace ODataProvider {
    /// <summary>
    /// The base of the driver's logger (LegacyLogger derives from it; it implements the engine's ILogger):
    /// a: the verbosity of its trace file, messages above it are dropped; m: the trace file it writes to; the category
    /// (the connection's id) tags each line. The forms by module go to the obsolete forms by code,
    /// which the logger writes; H is the hexadecimal digits of byte dumps and A the stack of an error.
    /// </summary>
    internal abstract class LogBase : ILogger {
        public static readonly string[] H = { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "A", "B", "C", "D", "E", "F" };

        protected int a = 1;
        protected LogWriter m;
        protected readonly string category;

        protected LogBase(LogWriter root, string category) {
            this.m = root;
            this.category = category;
            this.a = root == null ? 1 : root.Verbosity;
        }

        public virtual bool IsEnabled(int level, ILogModule module) { return level <= a; }

        /// <summary>Closes the logger: nothing more goes to its trace file (FilteredLogger, which logs to a
        /// callback, drops its callback first; the connection closes its logger when it closes).</summary>
        public virtual void zb() { m = null; }

        public virtual void Log(int level, ILogModule module, string message, params object[] args) {
            if (!IsEnabled(level, module)) {
                return;
            }
            string[] texts = args == null ? null : Array.ConvertAll(args, o => Convert.ToString(o, System.Globalization.CultureInfo.InvariantCulture));
            Log(level, "[" + category + "] ", message, texts, module == null ? null : module.Name(), null);
        }

        public void Log(int level, ILogModule module, byte[] message, int offset, int length) {
            Log(level, "[" + category + "] " + (module == null ? "" : module.Name()), message, offset, length);
        }

        public void Log(int level, ILogModule module, Exception ex) {
            LogException(level, "[" + category + "] " + (module == null ? "" : module.Name() + " "), ex);
        }

        [Obsolete] public abstract void Log(int logLevel, string code, string message);
        [Obsolete] public abstract void Log(int logLevel, string code, string message, string module, string subModule);
        [Obsolete] public abstract void Log(int logLevel, string code, byte[] message);
        [Obsolete] public abstract void Log(int logLevel, string code, byte[] message, string module, string subModule);
        [Obsolete] public abstract void Log(int logLevel, string code, byte[] message, int offset, int length);
        [Obsolete] public abstract void Log(int logLevel, string code, byte[] message, int offset, int length, string module, string subModule);
        [Obsolete] public abstract void Log(int logLevel, string code, string format, string[] args);
        [Obsolete] public abstract void Log(int logLevel, string code, string format, string[] args, string module, string subModule);
        [Obsolete] public abstract void LogException(int verbosity, string code, Exception ex);

        /// <summary>The stack of an error and of the errors inside it.</summary>
        protected static string A(Exception e) {
            return e.InnerException == null ? e.StackTrace : e.StackTrace + "\r\n" + e.InnerException.GetType().FullName + ": " + e.InnerException.Message + "\r\n" + A(e.InnerException);
        }
    }
}
