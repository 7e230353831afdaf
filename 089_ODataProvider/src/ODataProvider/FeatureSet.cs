// FeatureSet, the connection's settings that a statement reads once and keeps (ODataConnection2.GetCommandState,
// StatementBase.Features); its readable twin is 088's ConnectionSettings4, whose calls
// stand at the same places of 088's statement: N() the log verbosity (1 when unset or not a number), C() and j() the
// QueryPassthrough setting (under the name the provider's QueryPassthroughAlternativeName option gives), d()
// whether telemetry is disabled (DisableTelemetry, else the environment variable of that name), f() whether the
// provider is a real database (the provider setting RealDB), P() UpperCaseIdentifiers.
namespace ODataProvider {
    internal sealed class FeatureSet {
        private readonly IDataConnection2 host;
        private int? verbosity;
        private bool? queryPassthrough;
        private bool? telemetryDisabled;
        private bool? realDb;
        private bool? upperCaseIdentifiers;

        public FeatureSet(IDataConnection2 connection) {
            host = connection;
        }

        public int N() {
            if (!verbosity.HasValue) {
                int value;
                verbosity = int.TryParse(host.GetConnectionProperty("Verbosity"), out value) ? value : 1;
            }
            return verbosity.Value;
        }

        public bool C() {
            if (!queryPassthrough.HasValue) {
                queryPassthrough = Flag(host.GetConnectionProperty(host.GetStringOption(EvdeFen.Sql.DbOptions.QueryPassthroughAlternativeName, "QueryPassthrough")));
            }
            return queryPassthrough.Value;
        }

        public bool j() { return C(); }

        public bool d() {
            if (!telemetryDisabled.HasValue) {
                string value = host.GetConnectionProperty("DisableTelemetry");
                if (StringUtil.Nm(value)) {
                    value = System.Environment.GetEnvironmentVariable("DisableTelemetry");
                }
                telemetryDisabled = Flag(value);
            }
            return telemetryDisabled.Value;
        }

        public bool f() {
            if (!realDb.HasValue) {
                realDb = string.Equals(ProviderInfo.j("RealDB"), "TRUE", System.StringComparison.OrdinalIgnoreCase);
            }
            return realDb.Value;
        }

        public bool P() {
            if (!upperCaseIdentifiers.HasValue) {
                upperCaseIdentifiers = host.GetBoolProperty("UpperCaseIdentifiers", false);
            }
            return upperCaseIdentifiers.Value;
        }

        private static bool Flag(string value) {
            return StringUtil.Tx(value, false);
        }
    }
}
