// The log levels under the readable names the cache data accesses log by, each at the level that 087's
// twin (RealDbDataAccessBase's ErrorLogLevel 1, InfoLogLevel 2, DebugLogLevel 5) uses at the same place: the
// "Invoking" traces at Debug (VerboseLevel, DebugLevel), failures at Error, the failed server-version read, the
// identity that could not be encoded and the disabled column alterations at Info (WarningLevel, LogLevelInfo).
namespace ODataProvider {
    internal partial class ChangeCaptureAccess {
        public static readonly int ErrorLevel = 1;
        public static readonly int WarningLevel = 2;
        public static readonly int LogLevelInfo = 2;
        public static readonly int DebugLevel = 5;
        public static readonly int VerboseLevel = 5;
    }
}
