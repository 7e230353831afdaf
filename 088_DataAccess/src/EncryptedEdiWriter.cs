/*
 * Holds the settings and callbacks of an EDI messaging component: sender, receiver, group and
 * transaction fields, PGP options forwarded to a PgpMimeProcessor, and log settings forwarded to a
 * LogFileWriter. Named options are read and written through ReadOrWriteOption, and unmatched names
 * go to the base class. Log and notification calls are relayed to an optional log sink and,
 * depending on the comma-separated log options, written to a log file. Errors and payloads go to
 * an optional error sink. The constructor passes this object to both helpers.
 */
using System;
using System.Globalization;
using System.Text;

namespace DataAccess
{
    internal sealed partial class EncryptedEdiWriter : ConnectionBase, IEbmsSettings, IEdiLogSink
    {
        /// <summary>
        /// Receives log text; its file name and directory patterns are set through SetLogFilename
        /// and AppendLog.
        /// </summary>
        protected internal LogFileWriter logWriter;
        private IEdiErrorSink errorSink;
        private IEdiLogSink logSink;
        private PgpMimeProcessor pgpProcessor;
        private bool contentTypeInPayload;
        private bool requireEncryption;
        /// <summary>
        /// Keyword that LogOptionEnabled treats as enabling every log category.
        /// </summary>
        private static string AllLogOption = "all";
        private bool requireSignature;
        private bool loopStarted;
        private bool transactionEnded;
        private static string StatusLogOption = "status";
        private static string ErrorsLogOption = "errors";
        public string interchangeSender = "";
        public string interchangeReceiver = "";
        public string functionalGroupId = "";
        public string controllingAgencyName = "";
        public string messageType = "";
        public string messageVersion = "";
        public string senderQualifier = "";
        public string receiverQualifier = "";
        public string groupName = "";
        private string conversationId = "";
        public string transactionId = "";
        /// <summary>
        /// Collections and byte arrays start empty rather than null.
        /// </summary>
        private ObjectList3 items = new ObjectList3();
        private byte[] receiptData = EmptyBytes.Empty;
        public byte[] payloadBytes = EmptyBytes.Empty;
        public string fileNamePattern = "";
        private bool payloadTypeSet = true;
        private bool enabled = true;
        public string sourceName = "";
        private byte[] keyData = EmptyBytes.Empty;
        private string receiptText = "";
        private string requestText = "";
        private string responseText = "";
        private DefaultX12Settings defaults = new DefaultX12Settings();
        private string lastError = "";
        protected internal string payloadType = "";
        protected internal byte[] payloadContent = EmptyBytes.Empty;
        /// <summary>
        /// Default time format and empty qualifier, readable and settable as TimeCFormat and
        /// TimeCQualifier.
        /// </summary>
        private string timeFormat = "yyyyMMddHHmmss";
        private string timeQualifier = "";
        /// <summary>
        /// Comma-separated log categories; status and errors are enabled by default.
        /// </summary>
        private string logOptions = "status,errors";
        /// <summary>
        /// The first argument may implement the error sink, the log sink, both or neither, and each
        /// one is used only if present. The second argument goes to the base class and to the PGP
        /// processor.
        /// </summary>
        public EncryptedEdiWriter(object j, object z)
            : base(z)
        {
            if (j is IEdiErrorSink)
            {
                this.errorSink = (IEdiErrorSink)j;
            }
            if (j is IEdiLogSink)
            {
                this.logSink = (IEdiLogSink)j;
            }
            this.logWriter = new LogFileWriter(this);
            this.pgpProcessor = new PgpMimeProcessor(this, z);
        }
        public string GetLogOptions()
        {
            return this.logOptions;
        }
        public void SetLogOptions(string j)
        {
            this.logOptions = j;
        }
        private static string RequestLogOption = "request";
        private static string PayloadLogOption = "payload";
        private static string ReceiptLogOption = "receipt";
        /// <summary>
        /// Uses a plain ordinal substring search, so the check is case-sensitive and any option
        /// text containing the keyword matches. For example, "status,errors" enables status but not
        /// request, and "all" anywhere in the text enables every category.
        /// </summary>
        protected internal bool LogOptionEnabled(string j)
        {
            return this.logOptions.IndexOf(AllLogOption, System.StringComparison.Ordinal) != -1 || this.logOptions.IndexOf(j, System.StringComparison.Ordinal) != -1;
        }
        /// <summary>
        /// Sets the log directory pattern rather than writing any text.
        /// </summary>
        public void AppendLog(string j)
        {
            this.logWriter.SetDirectoryPattern(j);
        }
        public void SetSenderQualifier(string j)
        {
            this.senderQualifier = j;
        }
        public void SetControllingAgencyName(string j)
        {
            this.controllingAgencyName = j;
        }
        /// <summary>
        /// The PGP provider is stored and read back through the processor's status text and
        /// unsupported-value setter.
        /// </summary>
        public string GetPgpProvider()
        {
            return this.pgpProcessor.GetStatusText();
        }
        public void SetPgpProvider(string j)
        {
            this.pgpProcessor.SetUnsupportedValue(j);
        }
        public bool GetRequireEncryption()
        {
            return this.requireEncryption;
        }
        public void SetRequireEncryption(bool j)
        {
            this.requireEncryption = j;
        }
        public bool GetRequireSignature()
        {
            return this.requireSignature;
        }
        public void SetRequireSignature(bool j)
        {
            this.requireSignature = j;
        }
        /// <summary>
        /// The signing key and certificate go straight to the PGP processor; nothing is kept in
        /// this class.
        /// </summary>
        public void SetPrivateKey(byte[] j)
        {
            this.pgpProcessor.SetSignerKey(j);
        }
        public void SetKeyData(byte[] j)
        {
            this.pgpProcessor.SetSignerCertificate(j);
        }
        public void SetPayloadType(string j)
        {
            this.payloadTypeSet = true;
            this.payloadType = j;
        }
        public void SetGroupName(string j)
        {
            this.groupName = j;
        }
        public void SetTransactionId(string j)
        {
            this.transactionId = j;
        }
        public string GetLogFilename()
        {
            return this.logWriter.GetFileNamePattern();
        }
        public void SetLogFilename(string j)
        {
            this.logWriter.SetFileNamePattern(j);
        }
        /// <summary>
        /// The log level is stored as the PGP processor's security level, so setting either changes
        /// both.
        /// </summary>
        public override int GetLogLevel()
        {
            return this.pgpProcessor.GetSecurityLevel();
        }
        public override void SetLogLevel(int j)
        {
            this.pgpProcessor.SetSecurityLevel(j);
        }
        /// <summary>
        /// Fills the TransactionId placeholder. A case-insensitive match appends the current
        /// transactionId to j and returns true; any other name leaves j unchanged and returns
        /// false.
        /// </summary>
        public bool TryApplyTransactionId(TextBuffer2 j, string z)
        {
            if (StringUtil2.EqualsIgnoreCase(z, "TransactionId"))
            {
                j.Append(this.transactionId);
            }
            else
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Reads or sets a named option. Gets return text (booleans as True/False) and sets return
        /// an empty string; VerifyHeaders, PGPProvider, PGPProviderType, ValidatePGPParams and
        /// LogLevel map onto the PGP processor.
        /// </summary>
        protected internal override string ReadOrWriteOption(SettingRequest j)
        {
            if (j.Is("TimeCFormat"))
            {
                if (j.IsGet())
                {
                    return this.timeFormat;
                }
                this.timeFormat = j.GetString();
            }
            else if (j.Is("TimeCQualifier"))
            {
                if (j.IsGet())
                {
                    return this.timeQualifier;
                }
                this.timeQualifier = j.GetString();
            }
            else if (j.Is("LogFilename"))
            {
                if (j.IsGet())
                {
                    return this.GetLogFilename();
                }
                this.SetLogFilename(j.GetString());
            }
            else if (j.Is("ContentTypeInPayload"))
            {
                if (j.IsGet())
                {
                    return this.contentTypeInPayload.ToString() + "";
                }
                this.contentTypeInPayload = j.GetBoolean();
            }
            else if (j.Is("VerifyHeaders"))
            {
                if (j.IsGet())
                {
                    return this.pgpProcessor.GetNormalizeOnVerify().ToString() + "";
                }
                this.pgpProcessor.SetNormalizeOnVerify(j.GetBoolean());
            }
            else if (j.Is("PGPProvider"))
            {
                if (j.IsGet())
                {
                    return this.GetPgpProvider();
                }
                // GetRawString keeps the provider text exactly as given.
                this.SetPgpProvider(j.GetRawString());
            }
            else if (j.Is("PGPProviderType"))
            {
                if (j.IsGet())
                {
                    return this.pgpProcessor.GetCryptoMode() + "";
                }
                this.pgpProcessor.SetCryptoMode(j.GetInt32());
            }
            else if (j.Is("ValidatePGPParams"))
            {
                if (j.IsGet())
                {
                    return this.pgpProcessor.GetCheckSignatureHeader().ToString() + "";
                }
                this.pgpProcessor.SetCheckSignatureHeader(j.GetBoolean());
            }
            else if (j.Is("LogLevel"))
            {
                if (j.IsGet())
                {
                    return this.GetLogLevel() + "";
                }
                this.SetLogLevel(j.GetInt32());
            }
            else if (j.Is("RequireEncryption"))
            {
                if (j.IsGet())
                {
                    return this.GetRequireEncryption().ToString() + "";
                }
                this.SetRequireEncryption(j.GetBoolean());
            }
            else if (j.Is("LogOptions"))
            {
                if (j.IsGet())
                {
                    return this.GetLogOptions();
                }
                // Lowercased because LogOptionEnabled matches case-sensitively against lowercase
                // keywords.
                this.SetLogOptions(j.GetRawString().ToLower(System.Globalization.CultureInfo.InvariantCulture));
            }
            else if (j.Is("RequireSignature"))
            {
                if (j.IsGet())
                {
                    return this.GetRequireSignature().ToString() + "";
                }
                this.SetRequireSignature(j.GetBoolean());
            }
            else
            {
                return base.ReadOrWriteOption(j);
            }
            return "";
        }
        /// <summary>
        /// An attached log sink always receives the message; the .log file receives it only when
        /// status logging is enabled.
        /// </summary>
        public void LogMessage(string j)
        {
            if (this.logSink != null)
            {
                this.logSink.LogMessage(j);
            }
            if (this.LogOptionEnabled(StatusLogOption))
            {
                this.logWriter.WriteText(".log", j + EmptyBytes.NewLine);
            }
        }
        public void NotifyMultiValue(string j, string z, string[] aa)
        {
            if (this.logSink != null)
            {
                this.logSink.NotifyMultiValue(j, z, aa);
            }
        }
        public void NotifyLoopStarted(string j, string z)
        {
            if (this.logSink != null)
            {
                this.logSink.NotifyLoopStarted(j, z);
            }
            // Recorded even when no log sink is attached.
            this.loopStarted = true;
        }
        public void NotifyTransactionEnded(string j, string z, string aa)
        {
            if (this.logSink != null)
            {
                this.logSink.NotifyTransactionEnded(j, z, aa);
            }
            // Recorded even when no log sink is attached.
            this.transactionEnded = true;
        }
        public void NotifyNumeric(string j, int z)
        {
            if (this.logSink != null)
            {
                this.logSink.NotifyNumeric(j, z);
            }
        }
        public void NotifyFlags(long j, int z, int aa, bool[] ab)
        {
            if (this.logSink != null)
            {
                this.logSink.NotifyFlags(j, z, aa, ab);
            }
        }
        /// <summary>
        /// With no error sink attached, errors and payloads are dropped.
        /// </summary>
        public override void OnError(int j, string z)
        {
            if (this.errorSink != null)
            {
                this.errorSink.OnError(j, z);
            }
        }
        public void SendPayload(string j, byte[] z)
        {
            if (this.errorSink != null)
            {
                this.errorSink.OnPayload(j, z);
            }
        }
    }
}
