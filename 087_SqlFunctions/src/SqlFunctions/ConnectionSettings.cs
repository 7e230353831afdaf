using System;
using System.Globalization;

namespace SqlFunctions
{
    /// <summary>
    /// Reads each setting once on first use and keeps it. Values that cannot be parsed fall back to
    /// defaults.
    /// </summary>
    internal partial class ConnectionSettings
    {
        private IDataContext context;

        private int? verbosity;

        private bool? queryPassthrough;

        private bool? telemetryDisabled;

        private bool? realDb;

        private bool? upperCaseIdentifiers;

        private CultureInfo culture;

        public ConnectionSettings(IDataContext context)
        {
            this.context = context;
        }

        public int Verbosity()
        {
            bool notLoaded = !this.verbosity.HasValue;
            if (notLoaded)
            {
                string value = this.context.GetConnectionProperty("Verbosity");
                try
                {
                    this.verbosity = new int?(StringUtil2.ToInt(value, 1));
                }
                catch (ProviderException)
                {
                    this.verbosity = new int?(1);
                }
            }
            return this.verbosity.Value;
        }

        public bool QueryPassthrough()
        {
            bool notLoaded = !this.queryPassthrough.HasValue;
            if (notLoaded)
            {
                // The property name can be changed through an option, and defaults to
                // QueryPassthrough.
                string value = this.context.GetConnectionProperty(this.context.GetStringOption(EvdeFen.Sql.DbOptions.QueryPassthroughAlternativeName, "QueryPassthrough"));
                try
                {
                    this.queryPassthrough = new bool?(StringUtil2.ToBool(value, false));
                }
                catch (ProviderException)
                {
                    this.queryPassthrough = new bool?(false);
                }
            }
            return this.queryPassthrough.Value;
        }

        public bool TelemetryDisabled()
        {
            bool notLoaded = !this.telemetryDisabled.HasValue;
            if (notLoaded)
            {
                string value = this.context.GetConnectionProperty("DisableTelemetry");
                bool isEmpty = StringUtil2.IsNullOrEmpty(value);
                if (isEmpty)
                {
                    // The environment variable is used only when the connection property is empty.
                    value = Environment.GetEnvironmentVariable("DisableTelemetry");
                }
                try
                {
                    this.telemetryDisabled = new bool?(StringUtil2.ToBool(value, false));
                }
                catch (ProviderException)
                {
                    this.telemetryDisabled = new bool?(false);
                }
            }
            return this.telemetryDisabled.Value;
        }

        public bool IsRealDb()
        {
            bool notLoaded = !this.realDb.HasValue;
            if (notLoaded)
            {
                this.realDb = new bool?(StringUtil2.EqualsIgnoreCase(ConnectionDefaults.GetSetting("RealDB"), "TRUE"));
            }
            return this.realDb.Value;
        }

        public bool UpperCaseIdentifiers()
        {
            bool notLoaded = !this.upperCaseIdentifiers.HasValue;
            if (notLoaded)
            {
                this.upperCaseIdentifiers = new bool?(this.context.GetBoolOption("UpperCaseIdentifiers", false));
            }
            return this.upperCaseIdentifiers.Value;
        }

        public CultureInfo Culture()
        {
            bool notLoaded = this.culture == null;
            if (notLoaded)
            {
                string text = this.context.GetConnectionProperty("culture");
                bool isEmpty = StringUtil2.IsNullOrEmpty(text);
                if (isEmpty)
                {
                    text = this.context.GetStringOption(EvdeFen.Sql.DbOptions.CultureName, null);
                }
                // An empty or unknown culture name gives the invariant culture.
                this.culture = ConnectionTypeConverter.GetCultureOrInvariant(text);
            }
            return this.culture;
        }
    }
}
