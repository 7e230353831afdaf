// LogModeInfo, what OracleConnector.ReadLogModeInfo reads of the database once and keeps (LogInfo), held by no part; 088's
// first-commit twin FlashbackOptions holds its first three flags: p ARCHIVELOG mode, h all-column supplemental logging,
// u minimal supplemental logging; ajy the server version; r a container database (CON_ID not 0), ajx the container's name,
// S the root container (CON_ID 1); ajz, aka and akb the session's NLS_TIMESTAMP_FORMAT, NLS_TIMESTAMP_TZ_FORMAT and
// NLS_DATE_FORMAT, with which change values are parsed.
namespace ODataProvider {
    internal sealed class LogModeInfo {
        public bool p;
        public bool h;
        public bool u;
        public OracleVersion ajy;
        public bool r;
        public string ajx;
        public bool S;
        public string ajz;
        public string aka;
        public string akb;
    }
}
