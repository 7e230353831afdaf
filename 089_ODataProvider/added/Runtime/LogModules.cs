// The log modules of the OData driver: a LogModules value names the
// source of a log message (the driver passes them as parameters of that type); H gives the module
// for one connection, C a sub-module. The fields the driver calls by short names carry those names
// as their text.
using System.Text;
using EvdeFen.Sql;

namespace ODataProvider {
    public class LogModules : ILogModule {
        private readonly string name;
        private readonly string connectionId;

        public LogModules(string name) : this(name, null) { }

        public LogModules(string name, string connectionId) {
            this.name = name;
            this.connectionId = connectionId;
        }

        public string Name() { return name; }

        public void Build(StringBuilder s) {
            s.Append(name);
            if (!string.IsNullOrEmpty(connectionId)) s.Append('[').Append(connectionId).Append(']');
        }

        /// <summary>The module for the connection of the id.</summary>
        public LogModules H(object connectionId) { return new LogModules(name, connectionId == null ? null : connectionId.ToString()); }
        public LogModules WithConnection(string connectionId) { return H(connectionId); }

        /// <summary>The sub-module of the name.</summary>
        public LogModules C(string sub) { return new LogModules(name + "." + sub, connectionId); }
        public LogModules Get(object source) { return C(source == null ? "" : source.ToString()); }
        public LogModules WithSource(object source) { return Get(source); }

        public override string ToString() {
            StringBuilder s = new StringBuilder();
            Build(s);
            return s.ToString();
        }

        public static readonly LogModules Default = new LogModules("Default");
        public static readonly LogModules General = new LogModules("General");
        public static readonly LogModules Execution = new LogModules("Execution");
        public static readonly LogModules Query = new LogModules("Query");
        public static readonly LogModules Read = new LogModules("Read");
        public static readonly LogModules Jobs = new LogModules("Jobs");
        public static readonly LogModules Parallel = new LogModules("Parallel");
        public static readonly LogModules Conversion = new LogModules("Conversion");
        public static readonly LogModules DataIntegration = new LogModules("DataIntegration");
        public static readonly LogModules vc = new LogModules("vc");
        public static readonly LogModules w = new LogModules("w");
        public static readonly LogModules U = new LogModules("U");
        public static readonly LogModules Y = new LogModules("Y");
        public static readonly LogModules vA = new LogModules("vA");
        public static readonly LogModules z = new LogModules("z");
        public static readonly LogModules f = new LogModules("f");
        public static readonly LogModules vS = new LogModules("vS");
        public static readonly LogModules J = new LogModules("J");
        public static readonly LogModules vv = new LogModules("vv");
        public static readonly LogModules K = new LogModules("K");
        public static readonly LogModules vU = new LogModules("vU");
        public static readonly LogModules vR = new LogModules("vR");
        public static readonly LogModules o = new LogModules("o");
        public static readonly LogModules E = new LogModules("E");
        public static readonly LogModules iha = new LogModules("iha");
        public static readonly LogModules ihb = new LogModules("ihb");
    }
}
