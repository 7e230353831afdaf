/*
 * Runs a data fetch and routes the result into whichever sink the subclass has set: an XmlStream
 * result handler, an XmlStreamTable, or, for raw text, a ChunkLimitWatcher that aborts once 4096
 * characters have arrived. ExecuteRequest either emits literal text, decodes a local file itself,
 * or builds a request item and a storage object chosen by connection type. HTTP responses go
 * through HeaderCapturingHandler and file responses through EncodingAwareReader. Errors raised
 * while writing or completing are parked in pendingError and rethrown after cleanup.
 * EncodingAwareReader picks a charset from the Jx result or from an XML declaration.
 */
using EvdeFen.Sql;
using MelmeTro;
using System;
using System.IO;

namespace OAuthClient {
    internal class DataGetOperationBase {
        protected internal StorageBase activeRequest;

        internal HeaderCapturingHandler headerHandler;

        protected internal XmlStream resultHandler;

        protected internal XmlStreamTable streamHandler;

        /// <summary>
        /// Holds the last MIRORELException caught by EmitOutput or CompleteResult. ExecuteRequest
        /// rethrows it from its finally block unless another exception is already leaving.
        /// </summary>
        protected internal MIRORELException pendingError;

        /// <summary>
        /// Set by Abort. It makes ExecuteRequest swallow the exception raised by the interrupted
        /// request.
        /// </summary>
        private bool aborted = false;

        /// <summary>
        /// Shared by both sinks, so CompleteResult flushes or completes at most once per request
        /// even when Abort and the normal path both call it.
        /// </summary>
        protected internal bool isCompleted = false;

        private ErrorResponseParser errorParser;

        /// <summary>
        /// When false, the sink is wrapped in WriterForwarder and ExecuteRequest does not call
        /// CompleteResult itself.
        /// </summary>
        protected internal bool completeOnReturn = true;

        /// <summary>
        /// When false, file uris are read and decoded here instead of through storage, and uris
        /// that are neither file nor HTTP(S) fail in ensureUTF8CharEncoding.
        /// </summary>
        protected internal bool processAsText = true;

        /// <summary>
        /// Compared case-sensitively with BASE64, HTML and XML to pick the transform for emitted
        /// text. Any other value, NONE included, leaves the text unchanged.
        /// </summary>
        protected internal string textEncoding = "NONE";

        protected internal void ExecuteRequest(MIRORELContext context, string uri) {
            IDataConnection connection = (IDataConnection) context.GetObject("connection");
            // Reset on each call, so an Abort from an earlier request does not make this request's
            // errors get swallowed.
            aborted = false;
            var filePath = context.GetInput("filelocation");
            var text = context.GetInput("text");
            var ignorecontentType = StringUtil2.kd(context.GetInput("ignorecontenttype"), false);
            // The negated kd result for parsedata. Below, it only decides whether a
            // ChunkLimitWatcher is attached when neither sink is set.
            var returnRawText = !StringUtil2.kd(context.GetInput("parsedata"), true);
            isCompleted = false;
            if (StringUtil2.Tk(uri) && StringUtil2.Tk(text)) {
                throw new TimeParseException("The uri or text attribute must be specified.");
            }
            if (!StringUtil2.Tk(uri)) {
                var consumedException = false;
                try {
                    var dataStore = ConnectionTypeResolver.ResolveType(uri, connection);
                    if (dataStore == ConnectionType.Unknown) {
                        throw new TimeParseException("Could not resolve URI " + uri + ", check that a file exists there");
                    }
                    if (dataStore == ConnectionType.File) {
                        // For file uris the path is rebuilt from the filelocation input and
                        // StringUtil2.j of the uri before reading.
                        uri = StringUtil2.V(filePath, StringUtil2.j(uri));
                        if (!processAsText) {
                            var bytesRead = StringUtil2.S(context, uri);
                            var hasBom = new bool[1];
                            var bomLength = new int[1];
                            // DetectEncoding fills the one-element arrays as out values, and
                            // "utf-8" is the fallback it is given.
                            var charset = EncodingAwareReader.DetectEncoding(bytesRead, "utf-8", hasBom, bomLength);
                            // Without a BOM the decode starts at byte 0. With a 3-byte BOM it
                            // starts at offset 3 and covers bytesRead.Length - 3 bytes.
                            if (!hasBom[0]) {
                                bomLength[0] = 0;
                            }
                            var extractedText = StringUtil2.EJ(bytesRead, bomLength[0], bytesRead.Length - bomLength[0], charset);
                            if (textEncoding.Equals("BASE64")) {
                                extractedText = StringUtil2.Es(extractedText);
                            } else if (textEncoding.Equals("HTML")) {
                                extractedText = StringUtil2.Eh(extractedText);
                            }
                            else if (textEncoding.Equals("XML"))
                            {
                                extractedText = StringUtil2.EU(extractedText);
                            }
                            // This early return still runs the finally block, so clean runs and
                            // any pendingError from EmitOutput or CompleteResult is thrown.
                            EmitOutput(extractedText);
                            if (completeOnReturn) {
                                CompleteResult();
                            }
                            return;
                        }
                    }
                    var requestItem = context.CreateItem();
                    // The request item starts as a copy of the input item's attributes, and then
                    // the URI and the connection attributes are laid over it.
                    StringUtil2.Ji(context.GetInputItem(), requestItem, false);
                    requestItem.SetAttr("URI", uri);
                    ProviderUtilities.ApplyConnectionAttributes(requestItem, connection);
                    PathResolver.ConfigureConnection(context, requestItem, (IConnection)connection);
                    var connectionContext = new ConnectionContext(context, requestItem);
                    // Only one sink is attached, in the order result handler, stream handler,
                    // raw-text watcher; when none applies, no cache is set.
                    if (resultHandler != null) {
                        // The error xpath settings are appended to the item before
                        // ErrorResponseParser is built from it, and CompleteResult later asks that
                        // parser for an exception.
                        requestItem.AppendAttr("errorcodepath", requestItem.GetAttr("resultcodexpath"));
                        requestItem.AppendAttr("successcodepath", requestItem.GetAttr("resultsuccesscode"));
                        requestItem.AppendAttr("errormessagepath", requestItem.GetAttr("errormsgxpath"));
                        errorParser = new ErrorResponseParser(requestItem);
                        if (completeOnReturn) {
                            connectionContext.SetCache(resultHandler);
                        } else {
                            connectionContext.SetCache(new WriterForwarder(resultHandler));
                        }
                    } else if (streamHandler != null) {
                        if (completeOnReturn) {
                            connectionContext.SetCache(streamHandler);
                        } else {
                            connectionContext.SetCache(new WriterForwarder(streamHandler));
                        }
                    } else if (returnRawText) {
                        connectionContext.SetCache(new ChunkLimitWatcher(this));
                    }
                    if (dataStore == ConnectionType.Http || dataStore == ConnectionType.Https) {
                        headerHandler = new HeaderCapturingHandler(connectionContext, resultHandler);
                        headerHandler.SetSuppressContentType(ignorecontentType);
                        activeRequest = ConnectionFactory.GetInstance().CreateStorageWithFactory(connectionContext, headerHandler);
                    } else if (dataStore == ConnectionType.File) {
                        activeRequest = ConnectionFactory.GetInstance().CreateStorageWithFactory(connectionContext, new EncodingAwareReader(connectionContext));
                    } else {
                        // Reached for uris that are neither HTTP(S) nor File. Because source is
                        // always true here, this throws exactly when processAsText is false.
                        ensureUTF8CharEncoding(true, processAsText);
                        activeRequest = ConnectionFactory.GetInstance().CreateStorage(connectionContext);
                    }
                    var storageItem = new StorageItem(connectionContext.GetConnectionType(), connectionContext.GetPath());
                    // After activeRequest.nwO returns, the result is completed here only when
                    // completeOnReturn is true.
                    activeRequest.nwO(storageItem);
                    if (completeOnReturn) {
                        CompleteResult();
                    }
                    return;
                } catch (Exception ex) {
                    consumedException = true;
                    if (aborted) {
                        consumedException = false;
                    } else {
                        if (ex is MIRORELException) {
                            throw;
                        }
                        throw new TimeParseException(ex);
                    }
                    return;
                } finally {
                    // clean runs on every exit from the uri branch: success, early return or
                    // exception.
                    clean();
                    // A parked error is thrown only when no other exception is leaving, so it
                    // never replaces the original failure.
                    if (!consumedException && pendingError != null) {
                        throw pendingError;
                    }
                }
            }
            // Runs only when uri passes the Tk check, and applies the same encoding transforms as
            // the file path.
            if (textEncoding.Equals("BASE64")) {
                text = StringUtil2.Es(text);
            } else if (textEncoding.Equals("HTML")) {
                text = StringUtil2.Eh(text);
            }
            else if(textEncoding.Equals("XML"))
            {
                text = StringUtil2.EU(text);
            }
            EmitOutput(text);
            if (completeOnReturn) {
                CompleteResult();
            }
        }

        private static void ensureUTF8CharEncoding(bool source, bool cloudSource) {
            if (source && !cloudSource) {
                throw new TimeParseException("Cloud sources that do not use UTF-8 encoding are not supported at this time.");
            }
        }

        private void clean() {
            if (activeRequest != null) {
                // On is called whenever a storage object was created, including after failures.
                activeRequest.On();
            }
        }

        /// <summary>
        /// Only the first call does work: it completes the result before calling nwU on the request
        /// and discards any exception. ChunkLimitWatcher calls it from inside writes.
        /// </summary>
        public void Abort() {
            if (aborted) {
                return;
            }
            try {
                aborted = true;
                CompleteResult();
                if (activeRequest != null) {
                    activeRequest.nwU();
                }
            } catch (Exception) {
            }
        }

        public void EmitOutput(string text) {
            try {
                // Both sinks get the text when both are set. A MIRORELException is parked,
                // overwriting any earlier one, instead of being thrown.
                if (resultHandler != null) {
                    resultHandler.WriteText(text);
                }
                if (streamHandler != null) {
                    streamHandler.ParseXml(text);
                }
            } catch (MIRORELException ex) {
                pendingError = ex;
            }
        }

        public void CompleteResult() {
            try {
                // Error detection runs only while nothing is parked. An ErrorResponseParser
                // exception takes precedence; otherwise a RelationalXmlBuilder is checked through
                // its AppendOutput values.
                if (resultHandler != null) {
                    if (pendingError == null) {
                        if (errorParser != null) {
                            MIRORELException exception = errorParser.GetException();
                            if (exception != null) {
                                throw exception;
                            }
                        } else if(resultHandler is RelationalXmlBuilder) {
                            // The AppendOutput("") text becomes the error in two cases: a result
                            // code value fails the Tk check and kC does not hold against the
                            // success code, or no result code exists and AppendOutput("") fails
                            // the Tk check.
                            if (!StringUtil2.Tk(((RelationalXmlBuilder)resultHandler).AppendOutput("resultcodexpath"))) {
                                if (!StringUtil2.kC(((RelationalXmlBuilder)resultHandler).AppendOutput("resultcodexpath"), ((RelationalXmlBuilder)resultHandler).AppendOutput("resultsuccesscode"))) {
                                    throw new MIRORELException("JSONGetOps", ((RelationalXmlBuilder)resultHandler).AppendOutput(""));
                                }
                            } else if (!StringUtil2.Tk(((RelationalXmlBuilder)resultHandler).AppendOutput(""))) {
                                throw new MIRORELException("JSONGetOps", ((RelationalXmlBuilder)resultHandler).AppendOutput(""));
                            }
                        }
                    }
                    // Reached only when nothing was thrown above, and isCompleted limits the flush
                    // to one call.
                    if (!isCompleted) {
                        resultHandler.FlushPending();
                        isCompleted = true;
                    }
                }
                // Because isCompleted is shared, the stream handler is completed only when the
                // result handler has not already marked the request complete.
                if (streamHandler != null && !isCompleted) {
                    streamHandler.Complete();
                    isCompleted = true;
                }
            } catch (MIRORELException ex) {
                pendingError = ex;
            } catch (Exception e) {
                pendingError = new TimeParseException(e);
            }
        }

    }
    internal sealed class EncodingAwareReader : HttpResponseHandler
    {

        public EncodingAwareReader(ConnectionContext context) : base(context)
        {
        }
        /// <summary>
        /// When Jx sets resultbool[0], its returned name wins. Otherwise an XML declaration is
        /// read, and any failure there falls back to the encoding argument. resultbool[0] and
        /// bomValue[0] carry Jx's findings back to the caller.
        /// </summary>
        public static string DetectEncoding(byte[] bytes, string encoding, bool[] resultbool, int[] bomValue)
        {
            string result = StringUtil2.Jx(bytes, resultbool, bomValue);
            if (resultbool[0])
            {
                return result;
            }
            try
            {
                return readDeclaredEncoding(bytes, encoding);
            }
            catch (MIRORELException)
            {
                return encoding;
            }
        }

        private static string readDeclaredEncoding(byte[] bytes, string encoding)
        {
            try
            {
                string result = encoding;
                // Only the first 100 bytes are decoded as utf-8, so a declaration reaching past
                // them is not seen.
                int bound = System.Math.Min(bytes.Length, 100);
                string decoded = StringUtil2.EJ(bytes, 0, bound, "utf-8");
                if (decoded.StartsWith("<?xml"))
                {
                    int indexEnc = decoded.IndexOf("encoding=");
                    int indexDec = decoded.IndexOf("?>");
                    if (indexEnc < indexDec)
                    {
                        // For <?xml version="1.0" encoding="UTF-8"?>, indexEnc is 20, the quote at
                        // 29 is ", startIndex is 30, endIndex is 35 and indexDec is 36, so 30 and
                        // 35 are passed to StringHelper.S.
                        int startIndex = indexEnc + 10;
                        char quote = decoded[indexEnc + 9];
                        int endIndex = decoded.IndexOf(quote, startIndex);
                        // An unquoted value, or a closing quote at or after ?>, leaves the
                        // encoding argument as the result.
                        if (quote == '\'' || quote == '"')
                        {
                            if (endIndex != -1 && endIndex < indexDec)
                            {
                                result = StringHelper.S(decoded, startIndex, endIndex);
                            }
                        }
                    }
                }
                return result;
            }
            catch (Exception sne)
            {
                // Any failure becomes a MIRORELException, which DetectEncoding catches to fall
                // back to its encoding argument.
                throw new MIRORELException("getXMLData", sne.Message, sne);
            }
        }
        /// <summary>
        /// Overrides the base DecodeBytes with DetectEncoding, passing the same arguments.
        /// </summary>
        protected internal override string DecodeBytes(byte[] bytes, string encoding, bool[] resultbool, int[] indices)
        {
            return DetectEncoding(bytes, encoding, resultbool, indices);
        }
    }

    /// <summary>
    /// Records response headers and cookies while forwarding each one to the base handler. It
    /// passes the Content-Type value to the result stream unless suppression is on.
    /// </summary>
    internal sealed class HeaderCapturingHandler : HttpResponseHandler {
        private readonly XmlStream resultStream;

        private bool suppressContentType;

        private readonly VariableDictionary<string, string> cookies = new VariableDictionary<string, string>();

        private readonly VariableDictionary<string, string> headers = new VariableDictionary<string, string>();

        public HeaderCapturingHandler(ConnectionContext context, XmlStream stream) : base(context) {
            resultStream = stream;
        }

        public void SetSuppressContentType(bool suppress) {
            this.suppressContentType = suppress;
        }

        public override void OnPair(string name, string value) {
            base.OnPair(name, value);
            // Unless kC(name, "Set-Cookie") holds, the header is stored under its lower-cased
            // name, and a repeated name is joined to its earlier value with a comma. For example,
            // Vary: a followed by Vary: b stores "a,b" under "vary".
            if (!StringUtil2.kC(name, "Set-Cookie")) {
                if (this.headers.ContainsKey(name.ToLower())) {
                    value = this.headers.N(name.ToLower()) + "," + value;
                }
                this.headers.S(name.ToLower(), value);
            }
            // SetHeader gets the value only when a stream exists, suppression is off and kC(name,
            // "Content-Type") holds.
            if (resultStream == null || suppressContentType || !StringUtil2.kC(name, "Content-Type")) {
                return;
            }
            resultStream.SetHeader(value);
        }

        public override void OnTextFlagRecord(string name, string value, string path, string secure, string domain, bool flag) {
            base.OnTextFlagRecord(name, value, path, secure, domain, flag);
            // Cookies keep their name as given, not lower-cased like headers.
            this.cookies.S(name, value);
        }

        public VariableDictionary<string, string> GetCookieValues() {
            return this.cookies;
        }

        public VariableDictionary<string, string> GetHeaders2() {
            return this.headers;
        }

    }

    /// <summary>
    /// Counts characters written to it and calls owner.Abort once 4096 or more have arrived since
    /// the last FlushText. For example, writes of 2000, 2000 and 100 leave -4 and abort on the
    /// third.
    /// </summary>
    internal sealed class ChunkLimitWatcher : ITextWriter
    {
        private DataGetOperationBase owner;
        private bool closed;
        private int remaining = 4096;
        internal ChunkLimitWatcher(DataGetOperationBase owner)
        {
            this.owner = owner;
        }

        public void WriteCharBuffer(char[] buffer)
        {
            if (closed)
                return;

            remaining -= buffer.Length;
            // Abort returns at once after its first call, so later writes past the limit do
            // nothing further.
            if (remaining <= 0)
            {
                owner.Abort();
            }
        }

        public void WriteCharRange(char[] buffer, int offset, int count)
        {
            if (closed)
                return;

            remaining -= count;
            if (remaining <= 0)
            {
                owner.Abort();
            }
        }

        public void FlushText()
        {
            // Restores the full 4096-character budget.
            closed = false;
            remaining = 4096;
        }

        public void CloseText()
        {
        }
    }
}
