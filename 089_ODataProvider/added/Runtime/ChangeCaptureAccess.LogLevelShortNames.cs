// The log levels of the cache data accesses, under the short names their callers use. 087's twin of
// ChangeCaptureAccess (RealDbDataAccessBase) declares its constants in one row, the conversion flags,
// then the log levels Error 1, Info 2 and Debug 5, then the fetch, key and level constants; 089's
// names follow that row (ank, anl the flags: Manager.cs or-s them; anv..anx the three levels that
// LogMinerSourceBase gives), and its callers log failures at anm, the failed server-version read at
// ann (Info in 087) and the "Invoking"/"Success"/"Started transaction" traces at ano (Debug in 087).
namespace ODataProvider {
    internal partial class ChangeCaptureAccess {
        public static readonly int anm = 1;
        public static readonly int ann = 2;
        public static readonly int ano = 5;
    }
}
