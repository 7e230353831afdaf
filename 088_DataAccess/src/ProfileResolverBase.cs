/*
 * Base for profile lookups. Initialize binds the request context, the provider connection and the
 * settings, then runs ConnectionConfigurator on those settings. ResolveProfile walks a fixed
 * precedence of explicit and cached sources before it falls back to a ProfileResolver lookup, and
 * it caches results that come from the connection or the server as hidden connection properties.
 * ResolvePropertyId caches in the same way, but in the connection store reached through
 * RequestContext, so Initialize has to run before it.
 */
using System;

namespace DataAccess {
    internal class ProfileResolverBase {

        public static String DimensionKey = "other:dimension";

        public static String InternalColumnKey = "other:internalcolumn";

        public static String DimensionFilterKey = "other:dimensionfilter";

        public static String InternalNameKey = "other:internalname";

        public static String OperationKey = "operation";

        protected internal CacheContext RequestContext;

        protected internal ConnectionProperties2 ConnectionSettings;

        protected internal ProviderConnection Connection;

        protected internal ObjectList ProfileCache = new ObjectList();

        public ProfileResolverBase() {
        }

        /// <summary>
        /// Configure runs last, on the same settings object that QM has just received together with
        /// PH. Configure also reads the connection from the context again rather than using
        /// this.Connection.
        /// </summary>
        protected internal void Initialize(CacheContext context) {
            this.RequestContext = context;
            this.Connection = (ProviderConnection) context.dH("connection");
            this.ConnectionSettings = context.Pe();
            StringUtil.QM(context.PH(), this.ConnectionSettings, false);
            ConnectionConfigurator.Configure(context, this.ConnectionSettings);
        }

        /// <summary>
        /// Precedence: the Profile setting, then a cached _profileFromConn, then the connection's
        /// "profile" (resolved, then cached as _profileFromConn), then the Default_Profile setting,
        /// then a cached _profileFromServer, and last a server lookup with no name, cached as
        /// _profileFromServer. The Profile and Default_Profile settings are resolved again on every
        /// call. Connection is refreshed from the context each time.
        /// </summary>
        protected internal string ResolveProfile(CacheContext context, ConnectionProperties2 settings) {
            this.Connection = (ProviderConnection) context.dH("connection");
            string profile = "";

            if (!StringUtil.IsNullOrEmpty(settings.dL("Profile"))) {
                profile = this.ResolveProfileName(settings.dL("Profile"), context, settings);
            } else if (!StringUtil.IsNullOrEmpty(this.Connection.GetConnectionProperty("_profileFromConn"))) {
                profile = this.Connection.GetConnectionProperty("_profileFromConn");
            } else if (!StringUtil.IsNullOrEmpty(this.Connection.GetConnectionProperty("profile"))) {
                profile = this.ResolveProfileName(this.Connection.GetConnectionProperty("profile"), context, settings);
                // Caching here lets later calls take the _profileFromConn branch without another
                // lookup, unless a Profile setting is present.
                this.Connection.SetConnectionProperty("_profileFromConn", profile);
            } else if (!StringUtil.IsNullOrEmpty(settings.dL("Default_Profile"))) {
                profile = this.ResolveProfileName(settings.dL("Default_Profile"), context, settings);
            } else if (!StringUtil.IsNullOrEmpty(this.Connection.GetConnectionProperty("_profileFromServer"))) {
                profile = this.Connection.GetConnectionProperty("_profileFromServer");
            } else {
                ProfileResolver resolver = new ProfileResolver();
                profile = resolver.ResolveProfileIds(context, settings, null);
                this.Connection.SetConnectionProperty("_profileFromServer", profile);
            }

            return profile;
        }

        /// <summary>
        /// If aM returns anything other than -1, the input is returned as given. If aM throws or
        /// returns -1, the input is treated as a name and the ResolveProfileIds result is returned
        /// instead.
        /// </summary>
        private string ResolveProfileName(string profile, CacheContext context, ConnectionProperties2 settings) {
            int profileId = -1;
            try {
                profileId = StringUtil.aM(profile);
            } catch (Exception) {
            }

            if (profileId == -1) {
                ProfileResolver resolver = new ProfileResolver();
                profile = resolver.ResolveProfileIds(context, settings, profile);
            }
            return profile;
        }

        protected internal string ResolvePropertyId(CacheContext context, ConnectionProperties2 settings) {
            string propertyId = "";

            // Reads from the connection store of RequestContext, not from the context argument; a
            // non-empty cached value ends the method without a server lookup.
            propertyId = (string) ProviderHelpers.GetStateValue(ProviderHelpers.GetConnectionStore(this.RequestContext), "propertyid");
            if (!StringUtil.IsNullOrEmpty(propertyId)) {
                return propertyId;
            }

            ProfileResolver resolver = new ProfileResolver();
            propertyId = resolver.ResolvePropertyId(context, settings);
            // Whatever ResolvePropertyId returned is stored. An empty result is stored too, but
            // the emptiness check above means the next call looks it up again.
            ProviderHelpers.SetStateValue(ProviderHelpers.GetConnectionStore(this.RequestContext), "propertyid", propertyId);

            return propertyId;
        }
    }
}
