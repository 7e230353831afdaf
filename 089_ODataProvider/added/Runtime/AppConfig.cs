using EvdeFen.Sql;

namespace ODataProvider {
    /// <summary>
    /// The engine options of the OData provider as a whole (i, also named Instance), read where a
    /// connection has none of its own (sort the tables, exact table filters, parameter marker, ...).
    /// No part holds the provider definition that set them, so each option reads as its default.
    /// </summary>
    internal static partial class AppConfig {
        public static readonly DbOptionBuilder i = new DbOptionBuilder();

        public static DbOptionBuilder Instance {
            get { return i; }
        }
    }
}
