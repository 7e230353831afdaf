// The log modules of the OData driver, written from their callers: each names the source of a log
// message; H gives the module for one connection, C a sub-module. The fields the driver calls by
// short names carry those names as their text, since their original names are not known.
using System.Text;
using EvdeFen.Sql;

namespace ODataProvider {
    public class LogModule : ILogModule {
        private readonly string name;
        private readonly string connectionId;

        public LogModule(string name) : this(name, null) { }

        public LogModule(string name, string connectionId) {
            this.name = name;
            this.connectionId = connectionId;
        }

        public string Name() { return name; }

        public void Build(StringBuilder s) {
            s.Append(name);
            if (!string.IsNullOrEmpty(connectionId)) s.Append('[').Append(connectionId).Append(']');
        }

        /// <summary>The module for the connection of the id.</summary>
        public LogModule H(object connectionId) { return new LogModule(name, connectionId == null ? null : connectionId.ToString()); }
        public LogModule WithConnection(string connectionId) { return H(connectionId); }

        /// <summary>The sub-module of the name.</summary>
        public LogModule C(string sub) { return new LogModule(name + "." + sub, connectionId); }
        public LogModule Get(object source) { return C(source == null ? "" : source.ToString()); }

        public override string ToString() {
            StringBuilder s = new StringBuilder();
            Build(s);
            return s.ToString();
        }
    }

    public static class LogModules {
        public static readonly LogModule Default = new LogModule("Default");
        public static readonly LogModule General = new LogModule("General");
        public static readonly LogModule Execution = new LogModule("Execution");
        public static readonly LogModule Query = new LogModule("Query");
        public static readonly LogModule Read = new LogModule("Read");
        public static readonly LogModule Jobs = new LogModule("Jobs");
        public static readonly LogModule Parallel = new LogModule("Parallel");
        public static readonly LogModule Conversion = new LogModule("Conversion");
        public static readonly LogModule DataIntegration = new LogModule("DataIntegration");
        public static readonly LogModule vc = new LogModule("vc");
        public static readonly LogModule w = new LogModule("w");
        public static readonly LogModule U = new LogModule("U");
        public static readonly LogModule Y = new LogModule("Y");
        public static readonly LogModule vA = new LogModule("vA");
        public static readonly LogModule z = new LogModule("z");
        public static readonly LogModule f = new LogModule("f");
        public static readonly LogModule vS = new LogModule("vS");
        public static readonly LogModule J = new LogModule("J");
        public static readonly LogModule vv = new LogModule("vv");
        public static readonly LogModule K = new LogModule("K");
        public static readonly LogModule vU = new LogModule("vU");
        public static readonly LogModule vR = new LogModule("vR");
        public static readonly LogModule o = new LogModule("o");
        public static readonly LogModule E = new LogModule("E");
    }
}
