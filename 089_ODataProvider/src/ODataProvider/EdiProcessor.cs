/*
 * Sits between EDI processing events and two optional listeners: a sink that is an EdiLogSink
 * receives errors and named byte blocks, and a sink that is an IEdiSink receives text, segment,
 * element, repeat and raw notifications. Status text is also written through the EdiLogWriter when
 * the log options allow it. Security settings and the log level are kept in an EdiSecurityHandler,
 * and ApplyOption lets callers read or write these settings by name.
 */
namespace ODataProvider {
    using System;
    using System.Globalization;

    sealed class EdiProcessor : ConnectionBase, IEdiProcessor, IEdiSink {
        /// <summary>
        /// Comma-separated option names checked by substring; the default enables status and
        /// errors.
        /// </summary>
        private String logOptions = "status,errors";
        public EdiProcessor(Object sink, Object config) : base(config) {
            // One object may fill both roles when it implements both types; an object of any other
            // type is ignored.
            if (sink is EdiLogSink) {
                logSink = (EdiLogSink)sink;
            }

            if (sink is IEdiSink) {
                innerSink = (IEdiSink)sink;
            }

            logger = new EdiLogWriter(this);
            security = new EdiSecurityHandler(this, config);
        }

        public String LogOptions() {
            return logOptions;
        }

        /// <summary>
        /// Stored exactly as given; only the LogOptions option in ApplyOption lowercases the value
        /// first.
        /// </summary>
        public void LogOptions(String value) {
            logOptions = value;
        }

        /// <summary>
        /// Matches by ordinal substring, so "all" anywhere turns on every option, and a name
        /// contained in a longer word also matches. For example, "status,errors" enables status but
        /// not payload. Matching is case-sensitive.
        /// </summary>
        protected internal bool IsLogOptionEnabled(String option) {
            return logOptions.IndexOf(LogAll, StringComparison.Ordinal) != -1 ||
                   (logOptions.IndexOf(option, StringComparison.Ordinal) != -1);
        }

        public void SetLogSource(String source) {
            logger.y(source);
        }

        public void SetSourceName(String name) {
            this.sourceName = name;
        }

        public void SetAttachmentName(String name) {
            this.attachmentName = name;
        }

        public String PgpProvider() {
            return security.wR();
        }

        public void PgpProvider(String provider) {
            security.wV(provider);
        }

        public bool RequireEncryption() {
            return requireEncryption;
        }

        public void RequireEncryption(bool value) {
            requireEncryption = value;
        }

        public bool RequireSignature() {
            return requireSignature;
        }

        public void RequireSignature(bool value) {
            requireSignature = value;
        }

        public void SetKeyMaterial(byte[] data) {
            security.S(data);
        }

        public void SetSignatureData(byte[] data) {
            security.m(data);
        }

        public void SetLogPrefix(String filter) {
            // Any call switches filtering on; logFilterEnabled is already true by default.
            logFilterEnabled = true;
            logFilter = filter;
        }

        public void SetFileName(String name) {
            fileName = name;
        }

        public void SetTransactionId(String id) {
            transactionId = id;
        }

        public String LogFilename() {
            return logger.N();
        }

        public void SetLogFilename(String name) {
            logger.g(name);
        }

        /// <summary>
        /// The log level is held by the security handler rather than by this class.
        /// </summary>
        public override int LogLevel() {
            return security.R();
        }

        public override void SetLogLevel(int level) {
            security.R(level);
        }

        /// <summary>
        /// When StringHelper.SQ matches name to "TransactionId", it writes transactionId to output
        /// and returns true; otherwise output is left untouched and it returns false.
        /// </summary>
        public bool AddTransactionIdIfRequested(EdiValueSink output, String name) {
            if (StringHelper.SQ(name, "TransactionId")) {
                output.pa(transactionId);
            } else {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Each option returns its current value as text when option.pM() is true; otherwise it
        /// stores the new value and returns an empty string. Unknown names go to the base class.
        /// </summary>
        protected internal override String ApplyOption(ArgumentReader option) {
            if (option.pa("TimeCFormat")) {
                if (option.pM()) return timeFormat;
                timeFormat = option.pq();
            }
            else if (option.pa("TimeCQualifier")) {
                if (option.pM()) return timeQualifier;
                timeQualifier = option.pq();
            }
            else if (option.pa("LogFilename")) {
                if (option.pM()) return LogFilename();
                SetLogFilename(option.pq());
            }
            else if (option.pa("ContentTypeInPayload")) {
                if (option.pM()) return contentTypeInPayload.ToString() ?? "";
                contentTypeInPayload = option.pe();
            }
            else if (option.pa("VerifyHeaders")) {
                if (option.pM()) return security.Z().ToString() ?? "";
                security.wS(option.pe());
            }
            else if (option.pa("PGPProvider")) {
                if (option.pM()) return PgpProvider();
                PgpProvider(option.pc());
            }
            else if (option.pa("PGPProviderType")) {
                if (option.pM()) return "" + security.N();
                security.wI(option.ph());
            }
            else if (option.pa("ValidatePGPParams")) {
                if (option.pM()) return security.d().ToString() ?? "";

                security.ww(option.pe());
            }
            else if (option.pa("LogLevel")) {
                if (option.pM()) return "" + LogLevel();
                SetLogLevel(option.ph());
            }
            else if (option.pa("RequireEncryption")) {
                if (option.pM()) return RequireEncryption().ToString() ?? "";
                RequireEncryption(option.pe());
            }
            else if (option.pa("LogOptions")) {
                if (option.pM()) return LogOptions();
                // Lowercased with the invariant culture, so the case-sensitive match in
                // IsLogOptionEnabled sees lowercase names.
                LogOptions(option.pc().ToLower(CultureInfo.InvariantCulture));
            }
            else if (option.pa("RequireSignature")) {
                if (option.pM()) return RequireSignature().ToString() ?? "";
                RequireSignature(option.pe());
            }
            else {
                return base.ApplyOption(option);
            }

            return "";
        }

        /// <summary>
        /// Text goes to the inner sink when one exists; it is also appended to the ".log" output,
        /// followed by Buffers.hdp, when status logging is enabled.
        /// </summary>
        public void LogText(String text) {
            if (innerSink != null) innerSink.LogText(text);
            if (IsLogOptionEnabled(LogStatus)) logger.S(".log", "" + text + Buffers.hdp);
        }

        public void NotifyElements(String segment, String element, String[] values) {
            if (innerSink != null) innerSink.NotifyElements(segment, element, values);
        }

        public void NotifySegment(String segment, String description) {
            if (innerSink != null) innerSink.NotifySegment(segment, description);
            // The flag is set after forwarding, whether or not an inner sink exists; NotifyElement
            // does the same with elementNotified.
            segmentNotified = true;
        }

        public void NotifyElement(String segment, String element, String value) {
            if (innerSink != null) innerSink.NotifyElement(segment, element, value);
            elementNotified = true;
        }

        public void NotifyRepeat(String element, int count) {
            if (innerSink != null) innerSink.NotifyRepeat(element, count);
        }

        public void NotifyRaw(long position, int length, int kind, bool[] flags) {
            if (innerSink != null) innerSink.NotifyRaw(position, length, kind, flags);
        }

        /// <summary>
        /// Errors reach only the log sink; without one they are dropped.
        /// </summary>
        public override void RaiseError(int code, String message) {
            if (logSink != null) {
                logSink.Jq(code, message);
            }
        }

        public void EmitBytes(String name, byte[] data) {
            if (logSink != null) logSink.Jc(name, data);
        }

        /// <summary>
        /// Option names that IsLogOptionEnabled looks for inside logOptions.
        /// </summary>
        private static String LogAll = "all";
        private static String LogStatus = "status";
        private static String LogErrors = "errors";
        private static String LogRequest = "request";
        private static String LogPayload = "payload";
        private static String LogReceipt = "receipt";
        public String textPrefix = "";
        protected internal EdiLogWriter logger;
        EdiLogSink logSink;
        IEdiSink innerSink;
        EdiSecurityHandler security;
        private bool contentTypeInPayload;
        private bool requireEncryption;
        private bool requireSignature;
        private bool segmentNotified;
        private bool elementNotified;
        public String textSuffix = "";
        public String textLabel = "";
        public String attachmentName = "";
        public String textFormat = "";
        public String textSubject = "";
        public String sourceName = "";
        public String textExtra = "";
        public String fileName = "";
        private String pendingText = "";
        public String transactionId = "";
        private ObjectList2 items = new ObjectList2();
        private byte[] inputBytes = Buffers.Empty2;
        public byte[] outputBytes = Buffers.Empty2;
        public String outputText = "";
        private bool logFilterEnabled = true;
        private bool enabled = true;
        public String defaultLogName = "";
        private byte[] signatureBytes = Buffers.Empty2;
        private String headerText = "";
        private String footerText = "";
        private String contentType = "";
        private X12FileWriter fileWriter = new X12FileWriter();
        private String boundary = "";
        protected internal String logFilter = "";
        protected internal byte[] expectedBytes = Buffers.Empty2;
        /// <summary>
        /// Value returned by the TimeCFormat option until a new one is set.
        /// </summary>
        private String timeFormat = "yyyyMMddHHmmss";
        private String timeQualifier = "";
    }
}
