// The engine that EntityProvider runs the schema scripts and operations with (CreateODataJavaEngine; 087's AppConstants,
// 088's JsonKeywordSetFactory at the same place, both held by no part either): made with a name (none), the folder of
// the driver's assemblies, the resolver of the operations' types (EventCallback, TypeResolver by default) and the run
// mode (8: no web host, 087's RequestContext.IsMode(8)); it keeps a first context (Connection, ProviderBase2's, which
// the thread that makes the engine takes with GetConnection and then clears) and makes a new one for every other
// request (CreateConnection): a SourceHost over a new run with no sink yet. The resolver and the folder are kept for
// the interpreter's calls of operations by name, which wait on it.
namespace ODataProvider {
    internal partial class ProviderBase2 {
        public IStreamContext Connection;
    }

    /// <summary>The resolver of the operations' types that an engine is given (TypeResolver): no caller reaches it.</summary>
    internal partial interface EventCallback {
    }

    internal sealed partial class StandardProvider : ProviderBase2 {
        private readonly string name;
        private readonly string location;
        private readonly EventCallback knownOperations;
        private readonly int mode;

        /// <summary>An engine of no name and folder (ContentRowLoader's and JsonSchemaReader's readers), as 087's AppConstants().</summary>
        public StandardProvider() : this(null, null, null, 8) {
        }

        public StandardProvider(string name, string location, EventCallback knownOperations, int mode) {
            this.name = name;
            this.location = location;
            this.knownOperations = knownOperations;
            this.mode = mode;
            Connection = CreateConnection();
        }

        public IStreamContext GetConnection() {
            return Connection;
        }

        public IStreamContext CreateConnection() {
            return new SourceHost(new RequestContext(null));
        }
    }
}
