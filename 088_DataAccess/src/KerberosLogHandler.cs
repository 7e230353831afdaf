/*
 * Forwards Kerberos messages to an EvdeFen.Sql logger and tags each entry with the payload
 * "[Kerberos]"; each method does nothing while logger is null.
 */
namespace DataAccess {
    using EvdeFen.Sql;
    
    
    class KerberosLogHandler : LogHandlerBase {
        
        private const int ErrorLevel = 0;
        
        private const int MessageLevel = 3;
        
        private EvdeFen.Sql.ILogger logger;
        
        public void LogError(int code, string message) {
            if ((this.logger != null)) {
                // Code and message are concatenated as written, so code 5 and "bad" give "Error
                // code: 5Error message: bad".
                this.logger.Log(ErrorLevel, LogEntry2.Blank.WithPayload("[Kerberos]"), "Error code: " + code + "Error message: " + message, new object[0]);
            }
        }
        
        public void LogWithLevel(int level, string message, string detail) {
            if ((this.logger != null)) {
                // The caller's level is passed through, and detail is not logged.
                this.logger.Log(level, LogEntry2.Blank.WithPayload("[Kerberos]"), message, new object[0]);
            }
        }
        
        public void LogMessage(int code, string message) {
            if ((this.logger != null)) {
                // The code is not logged; only the message is, at level 3.
                this.logger.Log(MessageLevel, LogEntry2.Blank.WithPayload("[Kerberos]"), message, new object[0]);
            }
        }
    }
}
