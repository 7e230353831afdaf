/*
 * Reads connection settings lazily and caches each one in a nullable field, so the first call to a
 * method does the lookup and later calls on the same instance return the stored value. Most values
 * come from the host's connection properties or options. A ProviderException raised while parsing
 * makes the method use a default instead: verbosity 1, or false for the flags. Telemetry falls
 * back to an environment variable, the real-database flag comes from the static ProviderSettings,
 * and the culture falls back to a host option before it is resolved.
 */
using EvdeFen.Sql;

namespace DataAccess
{
    internal partial class ConnectionSettings4 {
        /// <summary>
        /// Every setting except IsRealDb is looked up through this host, which is fixed in the
        /// constructor.
        /// </summary>
        private readonly IConnectionHost host;

        /// <summary>
        /// A null field means the setting has not been read yet. The matching method fills it on
        /// its first call and never reads the source again.
        /// </summary>
        private int? verbosity = null;
        private bool? queryPassthrough = null;
        private bool? telemetryDisabled = null;
        private bool? realDb = null;
        private bool? upperCaseIdentifiers = null;
        private System.Globalization.CultureInfo culture = null;

        public ConnectionSettings4(IConnectionHost conn) {
            this.host = conn;
        }

        public int Verbosity() {
            if(!this.verbosity.HasValue) {
                string value = this.host.GetConnectionProperty("Verbosity");
                try {
                    this.verbosity = StringUtil.Kh(value, 1);
                }
                catch(ProviderException) {
                    this.verbosity = 1;
                }
            }
            return this.verbosity.Value;
        }

        public bool QueryPassthrough() {
            if(!this.queryPassthrough.HasValue) {
                // The property key is not fixed: the host option QueryPassthroughAlternativeName
                // supplies it, with "QueryPassthrough" passed as the default name.
                string value = this.host.GetConnectionProperty(this.host.GetStringOption(DbOptions.QueryPassthroughAlternativeName, "QueryPassthrough"));
                try {
                    this.queryPassthrough = StringUtil.Id(value, false);
                }
                catch(ProviderException) {
                    this.queryPassthrough = false;
                }
            }
            return this.queryPassthrough.Value;
        }

        public bool TelemetryDisabled() {
            if(!this.telemetryDisabled.HasValue) {
                string value = this.host.GetConnectionProperty("DisableTelemetry");
                if(StringUtil.IsNullOrEmpty(value)) {
                    // An empty connection property falls back to the process environment variable
                    // of the same name.
                    value = System.Environment.GetEnvironmentVariable("DisableTelemetry");
                }
                try {
                    this.telemetryDisabled = StringUtil.Id(value, false);
                }
                catch(ProviderException) {
                    this.telemetryDisabled = false;
                }
            }
            return this.telemetryDisabled.Value;
        }

        public bool IsRealDb() {
            if(!this.realDb.HasValue) {
                // Read from the static ProviderSettings rather than the host, so this value does
                // not depend on the connection's own properties.
                this.realDb = StringUtil.Iq(ProviderSettings.GetPropertyValue("RealDB"), "TRUE");
            }
            return this.realDb.Value;
        }

        public bool UpperCaseIdentifiers() {
            if(!this.upperCaseIdentifiers.HasValue) {
                this.upperCaseIdentifiers = this.host.GetBoolSetting("UpperCaseIdentifiers", false);
            }
            return this.upperCaseIdentifiers.Value;
        }

        public System.Globalization.CultureInfo Culture() {
            if(this.culture == null) {
                string value = this.host.GetConnectionProperty("culture");
                if(StringUtil.IsNullOrEmpty(value)) {
                    // The culture comes from the connection property first and then from the
                    // CultureName host option, and the resolved culture object is cached.
                    value = this.host.GetStringOption(DbOptions.CultureName, null);
                }
                this.culture = CoreTypeConverter.GetCultureOrInvariant(value);
            }
            return this.culture;
        }
    }
}
