/*
 * Describes a log line's module tag and formats it into a StringBuilder. Shared static entries
 * hold the module and submodule tags. The With methods copy such an entry on first use, so later
 * calls change only the copy and the shared entry keeps its values. Build writes a channel and
 * query-id prefix, a bracketed module tag with an optional detail, and the payload.
 */
using System;

namespace DataAccess
{

internal partial class LogEntry2 : EvdeFen.Sql.ILogModule {


        /// <summary>
        /// Fixed at construction; Build checks whether each of the two is null to choose the tag
        /// layout.
        /// </summary>
        protected internal readonly String ModuleName;
        protected internal readonly String SubModuleName;
        /// <summary>
        /// No With method sets this; it is carried into copies, and Build fills it with a
        /// placeholder when it is empty.
        /// </summary>
        protected internal String QueryId;
        protected internal String Channel;

        protected internal String Detail;
        protected internal String Payload;

        /// <summary>
        /// True only on entries made by Editable, marking them as private copies that the With
        /// methods may change in place.
        /// </summary>
        private bool isCopy;

        private LogEntry2(String module)
            : this(module, null)
        {
        }
        private LogEntry2(String module, String subModule) {
            this.ModuleName = module;
            this.SubModuleName = subModule;
            this.isCopy = false;
        }
        public LogEntry2 WithChannel(String channel) {
            // On a shared entry this returns a new copy; on a copy it returns the same object, so
            // a chain such as Info.WithChannel(c).WithDetail(d) builds a single copy.
            LogEntry2 entry = this.Editable();
            entry.Channel = channel;
            return entry;
        }
        public LogEntry2 WithDetail(String detail) {
            LogEntry2 entry = this.Editable();
            entry.Detail = detail;
            return entry;
        }
        public LogEntry2 WithPayload(String payload) {
            LogEntry2 entry = this.Editable();
            entry.Payload = payload;
            return entry;
        }
        public String GetChannel() {
            return this.Channel;
        }
        public String Name() {
            return this.ModuleName;
        }
        public String GetPayload() {
            return this.Payload;
        }
        public void Build(System.Text.StringBuilder builder) {
            if (builder != null) {
                // Empty QueryId and Channel are replaced on this object itself, so building from a
                // shared entry stores the defaults in it.
                if (QueryId == null || QueryId.Length == 0) {
                    QueryId = "Q-Id";
                }
                if (Channel == null || Channel.Length == 0) {
                    Channel = " ";
                }
                // For Channel "c" and no QueryId, the prefix is "[c|Q-Id]" followed by a tab.
                builder.Append("[").Append(Channel).Append("|")
                    .Append(QueryId).Append("]\t");
                // With both tags and detail "d", ExecPage gives "[EXEC|Page: d] " with the
                // submodule trimmed; without a detail the padded tag stays, giving "[EXEC|Page  ]
                // ".
                if (ModuleName != null && SubModuleName != null) {
                    builder.Append("[").Append(ModuleName).Append("|");
                    if (this.Detail != null) {
                        builder.Append((SubModuleName.Trim())).Append(": ").Append(this.Detail);
                    } else {
                        builder.Append(SubModuleName);
                    }
                    builder.Append("] ");
                } else if (ModuleName != null) {
                    builder.Append("[").Append(ModuleName);
                    if (this.Detail != null) {
                        builder.Append(": ").Append(this.Detail);
                    }
                    builder.Append("] ");
                }
                // The payload is followed by one space, as each tag is, so successive parts stay
                // separated.
                if (Payload != null) {
                    builder.Append(Payload).Append(" ");
                }
            }
        }
        /// <summary>
        /// Copies every field including QueryId, so a copy made after Build already holds the
        /// defaults Build stored.
        /// </summary>
        private LogEntry2 Editable()
        {
            if (this.isCopy) {
                return this;
            }
            return new LogEntry2(ModuleName, SubModuleName) {
                QueryId = QueryId,
                Channel = Channel,
                Detail = this.Detail,
                Payload = this.Payload,
                isCopy = true
            };
        }
        /// <summary>
        /// Has neither tag, so Build writes only the prefix and the payload.
        /// </summary>
        public static LogEntry2 Blank = new LogEntry2(null, null);
        /// <summary>
        /// Most module tags are padded to four characters and most submodule tags to six, so tags
        /// of equal width line up in the output; a few, such as "OAUTH" and "TO_CLIENT", are not
        /// padded.
        /// </summary>
        public static LogEntry2 ModuleSb
            = new LogEntry2("MDUL","SbMDUL");
        public static LogEntry2 Info
            = new LogEntry2("INFO");
        public static LogEntry2 InfoConnect
            = new LogEntry2("INFO","Connec");
                public static LogEntry2 InfoMessage
                    = new LogEntry2("INFO","Messag");
        public static LogEntry2 Exec
            = new LogEntry2("EXEC");
        public static LogEntry2 ExecMessage
            = new LogEntry2("EXEC","Messag");
                public static LogEntry2 ExecNormalize
                    = new LogEntry2("EXEC","Normlz");
                public static LogEntry2 ExecOrigin
                    = new LogEntry2("EXEC","Origin");
                public static LogEntry2 ExecPage
                    = new LogEntry2("EXEC","Page  ");
                public static LogEntry2 ExecParsed
                    = new LogEntry2("EXEC","Parsed");
        public static LogEntry2 Http
            = new LogEntry2("HTTP");
        public static LogEntry2 HttpKerb
            = new LogEntry2("HTTP","KERB  ");
                public static LogEntry2 HttpMessage
                    = new LogEntry2("HTTP","Messag");
                public static LogEntry2 HttpResponse
                    = new LogEntry2("HTTP","Res   ");
                public static LogEntry2 HttpRequest
                    = new LogEntry2("HTTP","Req   ");
        public static LogEntry2 Ssl
            = new LogEntry2("SSL ");
        public static LogEntry2 SslCertificate
            = new LogEntry2("SSL ","Certif");
        public static LogEntry2 Auth
            = new LogEntry2("AUTH");
        public static LogEntry2 AuthMessage
            = new LogEntry2("AUTH","Messag");
        public static LogEntry2 OAuth
            = new LogEntry2("OAUTH");
        public static LogEntry2 OAuthMessage
            = new LogEntry2("OAUTH","Messag");
        public static LogEntry2 Sql
            = new LogEntry2("SQL ");
        public static LogEntry2 SqlBulk
            = new LogEntry2("SQL ","Bulk  ");
                public static LogEntry2 SqlCache
                    = new LogEntry2("SQL ","Cache ");
                public static LogEntry2 SqlMessage
                    = new LogEntry2("SQL ","Messag");
                public static LogEntry2 SqlResultSet
                    = new LogEntry2("SQL ","ResSet");
                public static LogEntry2 SqlTransaction
                    = new LogEntry2("SQL ","Transc");
        public static LogEntry2 Meta
            = new LogEntry2("META");
        public static LogEntry2 MetaCache
            = new LogEntry2("META", "Cache ");
                public static LogEntry2 MetaSchema
                    = new LogEntry2("META", "Schema");
                public static LogEntry2 MetaMemoryStore
                    = new LogEntry2("META", "MemSto");
        public static LogEntry2 Func
            = new LogEntry2("FUNC");
        public static LogEntry2 FuncErrorMessage
            = new LogEntry2("FUNC", "Errmsg");
        public static LogEntry2 Tcp
            = new LogEntry2("TCP ");
        public static LogEntry2 TcpSend
            = new LogEntry2("TCP ","Send  ");
        public static LogEntry2 TcpReceive
            = new LogEntry2("TCP ","Receiv");
        public static LogEntry2 Ftp
            = new LogEntry2("FTP ");
        public static LogEntry2 FtpInfo
            = new LogEntry2("FTP ", "Info");
        public static LogEntry2 FtpClient
            = new LogEntry2("FTP ", "Client");
        public static LogEntry2 FtpServer
            = new LogEntry2("FTP ", "Server");
        public static LogEntry2 Sftp
            = new LogEntry2("SFTP");
        public static LogEntry2 SftpInfo
            = new LogEntry2("SFTP", "INFO");
        public static LogEntry2 SftpToClient
            = new LogEntry2("SFTP", "TO_CLIENT");
        public static LogEntry2 SftpToServer
            = new LogEntry2("SFTP", "TO_SERVER");
}

}
