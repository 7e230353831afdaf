using System;
using System.Text;

namespace OAuthClient
{
	/// <summary>
	/// Provides a hierarchy of predefined tags for Logging.
	/// </summary>
	internal partial class LogCategory : EvdeFen.Sql.ILogModule
	{
		/// <summary>
		/// name and subName are fixed at construction; the With* methods only vary identifier,
		/// label, detail and message.
		/// </summary>
		protected internal readonly string name;
		protected internal readonly string subName;
		protected internal string identifier;
		protected internal string label;
		protected internal string detail = null;
		protected internal string message = null;
		/// <summary>
		/// True only on instances made by getInstance, so a shared static tag is never changed by
		/// the With* methods, while a copy is changed in place and chained calls all build on one
		/// copy.
		/// </summary>
		private bool isCopy;

		private LogCategory(string tagName) : this(tagName, (string) null)
		{
		}
		private LogCategory(string tagName, string subTagName)
		{
			name = tagName;
			subName = subTagName;
			isCopy = false;
		}

        /**
		 * Creates a new tag with the given uuid string
		 * 
		 * @param uuid
		 * @return
		 */
        public LogCategory WithIdentifier(string uuid)
        {
            // The static tags are shared, so this edits a copy unless the tag is already one.
            LogCategory tag = getInstance();
            tag.identifier = uuid;
            return tag;
        }

        /**
		 * Creates a new tag with the given thread id
		 * 
		 * @param threadId
		 * @return
		 */
        public LogCategory WithLabel(string threadId)
        {
            LogCategory tag = getInstance();
            tag.label = threadId;
            return tag;
        }

        /**
		 * Creates a new tag with the given message or description.
		 * 
		 * @param message
		 * @return
		 */
        public LogCategory WithDetail(string message)
        {
            LogCategory tag = getInstance();
            tag.detail = message;
            return tag;
        }

        /**
		 * Creates a new tag with the given module prefix.
		 * @param modulePrefix
		 * @return
		 */
        public LogCategory WithMessage(string modulePrefix)
        {
            LogCategory tag = getInstance();
            tag.message = modulePrefix;
            return tag;
        }

        public string GetLabel()
        {
            return label;
        }
        public string Name()
        {
            return name;
        }
        public string GetMessage()
        {
            return message;
        }

        /// <summary>
        /// Writes "[label|identifier]\t", then "[name|subName: detail] " or "[name: detail] ", then
        /// the message and a space. For example, label "7", no identifier and InfoConnect with
        /// detail "open" give "[7| Q-Id]\t[INFO|Connec: open] ".
        /// </summary>
        public void Build(StringBuilder buff)
        {
            if (buff != null)
            {
                // These defaults are written back into the fields, so calling Build on a shared
                // static tag fills in its identifier and label for all later users.
                if (identifier == null || identifier.Length == 0)
                    identifier = "Q-Id";
                if (label == null || label.Length == 0)
                    label = " ";
                buff.Append("[").Append(label).Append("|").Append(identifier).Append("]\t");
                // Sub-names are padded to six characters so columns line up, and the padding is
                // trimmed only when a detail follows the colon.
                if (name != null && subName != null)
                {
                    buff.Append("[").Append(name).Append("|");
                    if (detail != null)
                        buff.Append(subName.Trim()).Append(": ").Append(detail);
                    else
                        buff.Append(subName);
                    buff.Append("] ");
                }
                else if (name != null)
                {
                    buff.Append("[").Append(name);
                    if (detail != null)
                        buff.Append(": ").Append(detail);
                    buff.Append("] ");
                }
                if (message != null)
                    buff.Append(message).Append(" ");
            }
        }

        /// <summary>
        /// The copy starts with the current values, so chained calls such as
        /// Info.WithLabel(a).WithDetail(b) keep both values on one copy.
        /// </summary>
        private LogCategory getInstance()
        {
            if (isCopy)
                return this;
            return new LogCategory(name, subName)
            {
                identifier = identifier,
                label = label,
                detail = detail,
                message = message,
                isCopy = true
            };
        }
        /// <summary>
        /// This tag is used for data with no designated tag.
        /// </summary>
        public static LogCategory Unspecified = new LogCategory(null, null);

        /// <summary>
        /// Module Information or Versions
        /// </summary>
        public static LogCategory Module = new LogCategory("MDUL", "SbMDUL");

        /// <summary>
        /// Represents a high level informational message that typically does not
        /// require external detail to be understood. Catch-all for high level information.
        /// </summary>
        public static LogCategory Info = new LogCategory("INFO");

        /// <summary>
        /// Represents an informational message relating to the connection.
        /// </summary>
        public static LogCategory InfoConnect = new LogCategory("INFO", "Connec");

        /// <summary>
        /// Information regarding a message that was sent from the driver.
        /// </summary>
        public static LogCategory InfoMessage = new LogCategory("INFO", "Messag");

        /// <summary>
        /// Represents the catch-all details about something that has been executed
        /// within the driver.
        /// </summary>
        public static LogCategory Exec = new LogCategory("EXEC");
        /// <summary>
        /// Represents the message, query or statement that is executed.
        /// </summary>
        public static LogCategory ExecMessage = new LogCategory("EXEC", "Messag");
        /// <summary>
        /// Represents a query or statement that has been normalized.
        /// </summary>
        public static LogCategory ExecNormalize = new LogCategory("EXEC", "Normlz");
        /// <summary>
        /// Represents a query or statement that has not been rewritten in any way before being executed.
        /// </summary>
        public static LogCategory ExecOrigin = new LogCategory("EXEC", "Origin");
        /// <summary>
        /// Represents a query or statement that had to be additionally rewritten as a result of page
        /// size having been set before being sent to the datasource.
        /// </summary>
        public static LogCategory ExecPage = new LogCategory("EXEC", "Page  ");
        /// <summary>
        /// Represents a query or statement that the SQL modeling engine has parsed.
        /// </summary>
        public static LogCategory ExecParsed = new LogCategory("EXEC", "Parsed");

        /// <summary>
        /// Represents HTTP request and response messages that will be sent to an HTTP server.
        /// </summary>
        public static LogCategory Http = new LogCategory("HTTP");
        /// <summary>
        /// All Kerberos messages between the client and server in the course of HTTP communication.
        /// </summary>
        public static LogCategory HttpKerberos = new LogCategory("HTTP", "KERB  ");
        /// <summary>
        /// Represents an HTTP message in general including the HTTP headers.
        /// </summary>
        public static LogCategory HttpMessage = new LogCategory("HTTP", "Messag");
        /// <summary>
        /// Represents the HTTP headers and body that is received from the HTTP server after an HTTP
        /// request has completed.
        /// </summary>
        public static LogCategory HttpResponse = new LogCategory("HTTP", "Res   ");
        /// <summary>
        /// Represents the HTTP headers and body that will be sent to an HTTP server.
        /// </summary>
        public static LogCategory HttpRequest = new LogCategory("HTTP", "Req   ");

        /// <summary>
        /// Represents WSDL messages.
        /// </summary>
        public static LogCategory Wsdl = new LogCategory("WSDL");

        /// <summary>
        /// Represents SSL/TLS protocol messages.
        /// </summary>
        public static LogCategory Ssl = new LogCategory("SSL ");

        /// <summary>
        /// An SSL server certificate.
        /// </summary>
        public static LogCategory SslCertificate = new LogCategory("SSL ", "Certif");

        /// <summary>
        /// Represents authentication protocol messages, such as a SAML digest.
        /// </summary>
        public static LogCategory Auth = new LogCategory("AUTH");

        /// <summary>
        /// Represents authentication protocol message details.
        /// </summary>
        public static LogCategory AuthMessage = new LogCategory("AUTH", "Messag");

        /// <summary>
        /// Represents OAuth protocol messages (such as a protocol header).
        /// </summary>
        public static LogCategory OAuth = new LogCategory("OAUTH");

        /// <summary>
        /// Represents OAuth protocol message details.
        /// </summary>
        public static LogCategory OAuthMessage = new LogCategory("OAUTH", "Messag");

        /// <summary>
        /// Represents SQL.
        /// </summary>
        public static LogCategory Sql = new LogCategory("SQL ");

        /// <summary>
        /// Represents the DML changes done by an Insert/Inserts operation.
        /// </summary>
        public static LogCategory SqlBulk = new LogCategory("SQL ", "Bulk  ");

        /// <summary>
        /// Represents caching messages.
        /// </summary>
        public static LogCategory SqlCache = new LogCategory("SQL ", "Cache ");

        /// <summary>
        /// Represents SQL messages.
        /// </summary>
        public static LogCategory SqlMessage = new LogCategory("SQL ", "Messag");
        /// <summary>
        /// Result set messages within the SQL area.
        /// </summary>
        public static LogCategory SqlResultSet = new LogCategory("SQL ", "ResSet");

        /// <summary>
        /// Represents SQL Transactions.
        /// </summary>
        public static LogCategory SqlTransaction = new LogCategory("SQL ", "Transc");

        /// <summary>
        /// Represents schema modelling messages.
        /// </summary>
        public static LogCategory Meta = new LogCategory("META");

        /// <summary>
        /// Represents Cached Schema details.
        /// </summary>
        public static LogCategory MetaCache = new LogCategory("META", "Cache ");

        /// <summary>
        /// Represents Information about the schema of a data source.
        /// </summary>
        public static LogCategory MetaSchema = new LogCategory("META", "Schema");

        /// <summary>
        /// Represents Metadata concerning the management of Memory-backed tables.
        /// </summary>
        public static LogCategory MetaMemoryStore = new LogCategory("META", "MemSto");

        /// <summary>
        /// Represents driver functions
        /// </summary>
        public static LogCategory Func = new LogCategory("FUNC");
        /// <summary>
        /// Error messages from driver functions.
        /// </summary>
        public static LogCategory FuncErrorMessage = new LogCategory("FUNC", "Errmsg");

        /// <summary>
        /// Represents TCP socket messages.
        /// </summary>
        public static LogCategory Tcp = new LogCategory("TCP ");

        /// <summary>
        /// Sent TCP messages.
        /// </summary>
        public static LogCategory TcpSend = new LogCategory("TCP ", "Send  ");

        /// <summary>
        /// Received TCP messages.
        /// </summary>
        public static LogCategory TcpReceive = new LogCategory("TCP ", "Receiv");

        /// <summary>
        /// Represents FTP protocol messages.
        /// </summary>
        public static LogCategory Ftp = new LogCategory("FTP ");

        /// <summary>
        /// FTP Information.
        /// </summary>
        public static LogCategory FtpInfo = new LogCategory("FTP ", "Info");

        /// <summary>
        /// FTP messages sent from the Client.
        /// </summary>
        public static LogCategory FtpClient = new LogCategory("FTP ", "Client");

        /// <summary>
        /// FTP messages received from the Server.
        /// </summary>
        public static LogCategory FtpServer = new LogCategory("FTP ", "Server");

        /// <summary>
        /// SFTP Protocol message.
        /// </summary>
        public static LogCategory Sftp = new LogCategory("SFTP");
        /// <summary>
        /// Unlike the other sub-names, the SFTP ones are not padded to six characters, so they do
        /// not line up with the rest.
        /// </summary>
        public static LogCategory SftpInfo = new LogCategory("SFTP", "INFO");

        /// <summary>
        /// Messages sent to the Client.
        /// </summary>
        public static LogCategory SftpToClient = new LogCategory("SFTP", "TO_CLIENT");

        /// <summary>
        /// Messages sent to the Server.
        /// </summary>
        public static LogCategory SftpToServer = new LogCategory("SFTP", "TO_SERVER");

        /// <summary>
        /// Represents POP protocol messages.
        /// </summary>
        public static LogCategory Pop = new LogCategory("POP ");

        /// <summary>
        /// POP messages sent from the Client.
        /// </summary>
        public static LogCategory PopClient = new LogCategory("POP ", "Client");

        /// <summary>
        /// POP messages sent from the Server.
        /// </summary>
        public static LogCategory PopServer = new LogCategory("POP ", "Server");

        /// <summary>
        /// POP Protocol status messages.
        /// </summary>
        public static LogCategory PopStatus = new LogCategory("POP ", "Status");

        /// <summary>
        /// Represents SMTP protocol messages.
        /// </summary>
        public static LogCategory Smtp = new LogCategory("SMTP ");

        /// <summary>
        /// SMTP messages sent from the Client.
        /// </summary>
        public static LogCategory SmtpClient = new LogCategory("SMTP ", "Client");

        /// <summary>
        /// SMTP messages sent from the Server.
        /// </summary>
        public static LogCategory SmtpServer = new LogCategory("SMTP ", "Server");

        /// <summary>
        /// SMTP Protocol status messages.
        /// </summary>
        public static LogCategory SmtpStatus = new LogCategory("SMTP ", "Status");
    }
}
