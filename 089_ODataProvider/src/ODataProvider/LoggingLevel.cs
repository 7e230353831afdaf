// The verbosity levels that CloudStorageStore.cs logs at by name, on the engine's int scale of a trace file's Verbosity:
// Basic 1 (errors; 087's Error), Normal 2 (087's Info, 090's INFO), Verbose 3, Debug 5 (087's Debug).
namespace ODataProvider {
    internal static class LoggingLevel {
        public const int Basic = 1;
        public const int Normal = 2;
        public const int Verbose = 3;
        public const int Debug = 5;
    }
}
