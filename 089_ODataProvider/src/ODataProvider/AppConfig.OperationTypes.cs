using System;

namespace ODataProvider {
    internal static partial class AppConfig {
        /// <summary>The driver's own operation types by name, looked up before the core operations (TypeResolver.LookupType;
        /// 090's twin reads DataAccessFactory.OperationTypes at the same place, which the provider definition fills with the
        /// driver's operations). No part holds this driver's provider definition, as for its options (i); the OData client's
        /// operations that schema "OData"'s scripts push are put here by added/Client/AppConfig.ClientOperations.cs; a name not in the table goes on to the core
        /// operations and the formatters.</summary>
        public static readonly KeyValueMap<string, Type> I = new KeyValueMap<string, Type>();
    }
}
