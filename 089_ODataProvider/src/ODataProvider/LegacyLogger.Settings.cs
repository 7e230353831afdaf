// The settings that ODataConnection2.InitializeLogger gives the connection's logger, like their readable twins in 088
// (ModuleLogger's LoggerAdapter, LogHandle and FileLogger, which ODataConnection2's twin ProviderConnection sets at the same
// place): t the listener of each line (the ADO.NET connection, IStringWriter: its info messages, each line with its level),
// i the custom log (CustomizedLog: WriteLogProxy, like 088's class of the same name, calls the application's object's writeLog(int, string) by
// name, found without case), K the log modules kept (names separated by ';', none: all; a message without a module always
// passes), E the prefix of each line. C (the log's name, "OData", which 088's sinks keep and never read) is not written.
using System;
using System.Reflection;
using EvdeFen.Sql;

namespace ODataProvider {
    partial class LegacyLogger {
        private string[] modules = new string[0];

        public void t(IStringWriter sink) {
            if (m != null) m.Listener = sink == null ? null : new Action<string, int>((line, level) => sink.WriteNamedInt(line, level));
        }

        public void i(WriteLogProxy custom) {
            if (m != null) m.CustomWriter = custom == null ? null : new Action<int, string>(custom.WriteLog);
        }

        public void K(string names) {
            modules = StringUtil.TO(names, true, ";");
        }

        public void E(string prefix) {
            if (m != null) m.SetPrefix(prefix);
        }

        public override bool IsEnabled(int level, ILogModule module) {
            if (!base.IsEnabled(level, module)) return false;
            return modules.Length == 0 || module == null || StringUtil.TE(modules, module.Name()) > -1;
        }
    }

    internal sealed partial class LogWriter {
        internal void SetPrefix(string value) { prefix = value; }
    }

    /// <summary>The application's custom log (088's WriteLogProxy): its writeLog(int level, string message), called by name.</summary>
    internal sealed class WriteLogProxy {
        private readonly object target;
        private readonly MethodInfo method;

        public WriteLogProxy(object target) {
            this.target = target;
            foreach (MethodInfo candidate in target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)) {
                ParameterInfo[] parameters = candidate.GetParameters();
                if (string.Equals(candidate.Name, "writeLog", StringComparison.OrdinalIgnoreCase) && parameters.Length == 2
                    && parameters[0].ParameterType == typeof(int) && parameters[1].ParameterType == typeof(string)) {
                    method = candidate;
                    break;
                }
            }
        }

        public void WriteLog(int level, string message) {
            if (method != null) method.Invoke(target, new object[] { level, message });
        }
    }
}
