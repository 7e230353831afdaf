/*
 * Provides the pooling, timeout and error-text support for HTTP-style requests. PoolManager is a
 * process-wide singleton that keeps one ConnectionQueue per key and runs a timer that prunes idle
 * sessions. ConnectionQueue counts open and idle sessions and uses a semaphore so that callers can
 * wait for a returned session. TimeoutLogSink forwards request events to an HttpRequest and checks
 * a deadline after most of them. ErrorResponseParser turns a JSON or XML error body into a
 * FilterException using paths and rules read from HttpRequestConfig, and ErrorHelper decides from
 * message text and status whether to throw.
 */
using System;
using System.Collections.Generic;

namespace DataAccess {
    /// <summary>
    /// Single-instance resolver; its only use here is as the resolver handed to
    /// Messages.CreateError from CreateResult.
    /// </summary>
    class UrlValidator : IStringResolver {
        public static readonly string InvalidUrlMessage = "The url must begin with http:// or https://";
        static UrlValidator instance = new UrlValidator();
        KeyValueMap<string, string> translations;
        private UrlValidator() {
            translations = new KeyValueMap<string, string>();
            translations.x(InvalidUrlMessage, "");
        }
        /// <summary>
        /// Returns the text unchanged unless culture equals Messages.JapaneseCulture and the
        /// translation map yields a non-empty value for it; culture must not be null, because
        /// Equals is called on it.
        /// </summary>
        public string ResolveString(string culture, string text) {
            string result = text;
            if (culture.Equals(Messages.JapaneseCulture)) {
                string translated = translations.J(text);
                if (!StringUtil.IsNullOrEmpty(translated)) {
                    result = translated;
                }
            }
            return result;
        }
        /// <summary>
        /// Builds the ProviderException through Messages.CreateError with the shared instance, so
        /// message text passes through ResolveString.
        /// </summary>
        public static ProviderException CreateResult(string code, string message, params object[] args) {
            return Messages.CreateError(instance, code, message, args);
        }
    }
}
namespace DataAccess {
    partial class TimeoutLogSink : IHttpContext {
        /// <summary>
        /// The request that receives every forwarded event and whose resources are released when
        /// the deadline passes.
        /// </summary>
        HttpRequest request;
        /// <summary>
        /// -1 means no deadline; CheckTimeout does nothing while it holds that value.
        /// </summary>
        long deadline = -1;
        /// <summary>
        /// Once set it stays set, so ReleaseResources is called at most once per sink.
        /// </summary>
        bool triggered;
        public TimeoutLogSink(HttpRequest owner) {
            request = owner;
        }
        public void SetDeadline(long time) {
            deadline = time;
        }
        public bool IsTriggered() {
            return triggered;
        }
        /// <summary>
        /// Compares Clock.Y() with the deadline after an event has been forwarded; reaching or
        /// passing it marks the sink triggered and releases the request's resources.
        /// </summary>
        void CheckTimeout() {
            if (deadline == -1 || triggered) {
                return;
            }
            if (Clock.Y() >= deadline) {
                triggered = true;
                request.ReleaseResources();
            }
        }
        /// <summary>
        /// Most Write methods forward first and then check the deadline, so the event that crosses
        /// the deadline is still delivered before release.
        /// </summary>
        public void WriteEntry(int code, string text) {
            request.OnStatus(code, text);
            CheckTimeout();
        }
        public void WriteEntryWithCode(string name, int code, string text) {
            request.OnLogEvent(name, code, text);
            CheckTimeout();
        }
        /// <summary>
        /// WriteHeader, WriteMarker, WriteBlob and WriteTagged forward without a deadline check.
        /// </summary>
        public void WriteHeader(int code, string text) {
            request.OnMessage(code, text);
        }
        public void WriteMarker(int code, string text) {
            request.OnProgress(code, text);
        }
        public void WriteValue(string name, string value) {
            request.OnResponseHeader(name, value);
            CheckTimeout();
        }
        public void WriteFlags(string url, bool[] flags) {
            request.OnRedirect(url, flags);
            CheckTimeout();
        }
        public void WriteFields(string name, string value, string domain, string path, string expires, bool secure) {
            request.OnCookie(name, value, domain, path, expires, secure);
            CheckTimeout();
        }
        public void WriteCounted(string name, int code, string text) {
            request.OnResponseStatus(name, code, text);
            CheckTimeout();
        }
        public void WriteCount(int phase) {
            request.OnPhaseStarted(phase);
            CheckTimeout();
        }
        public void WriteStatus(int phase) {
            request.OnPhaseFinished(phase);
            // Only phase 0 triggers a deadline check when a phase finishes.
            if (phase == 0) {
                CheckTimeout();
            }
        }
        public void WriteBinary(int direction, long total, int length, byte[] data) {
            request.OnDataReceived(direction, total, length, data);
            CheckTimeout();
        }
        public void WriteName(string url) {
            request.OnUrlChanged(url);
            CheckTimeout();
        }
        public void WriteBlob(byte[] data, string name, string value, string text, bool[] flags) {
            request.OnBodySent(data, name, value, text, flags);
        }
        public void WriteTagged(int code, string name, string text) {
            request.LogKerberosMessage(code, name, text);
        }
    }
}
namespace DataAccess {
    class PoolManager {
        /// <summary>
        /// Cleanup timer period and first delay, in milliseconds, as passed to
        /// System.Threading.Timer.
        /// </summary>
        static readonly int TimerInterval = 2000;
        /// <summary>
        /// Per-queue cap on open sessions, also the semaphore's maximum count.
        /// </summary>
        static readonly int MaxConnections = 1000;
        /// <summary>
        /// Added to Clock.Y() to set a returned session's expiry in ConnectionQueue.Requeue.
        /// </summary>
        static long IdleTimeout = 180000;
        static PoolManager instance;
        static object instanceLock = new object();
        static System.Threading.Timer cleanupTimer = null;
        static int nextId = 0;
        /// <summary>
        /// Creates the singleton through GetInstance and starts the timer that calls its
        /// CleanupIdle every TimerInterval, beginning one interval after the type is first used.
        /// </summary>
        static PoolManager() {
            cleanupTimer = new System.Threading.Timer(new System.Threading.TimerCallback(GetInstance().CleanupIdle), null, TimerInterval, TimerInterval);
        }
        /// <summary>
        /// Double-checked locking: the unlocked test skips the lock once the instance exists, and
        /// the second test inside the lock stops two threads that both saw null from each creating
        /// an instance.
        /// </summary>
        public static PoolManager GetInstance() {
            if (instance == null) {
                lock (instanceLock) {
                    if (instance == null) {
                        instance = new PoolManager();
                    }
                }
            }
            return instance;
        }
        /// <summary>
        /// Guards the queues map in GetQueue and is held for the whole of CleanupIdle.
        /// </summary>
        readonly object queueLock = new object();
        KeyValueMap<string, ConnectionQueue> queues = new KeyValueMap<string, ConnectionQueue>();
        private PoolManager() {
        }
        public static string BuildKey(string url, string authKey, string credential, string secondaryCredential, bool isSsl) {
            TextBuffer key = new TextBuffer();
            key.Append("U>");
            System.Uri uri = new System.Uri(url);
            key.Append(uri.Scheme).Append("://").Append(uri.Host).Append(":").Append(uri.Port);
            if (authKey != null && authKey.Length > 0) {
                key.Append("&A>").Append(authKey);
            }
            if (credential != null && credential.Length > 0) {
                // Only GetHashCode of the credentials enters the key, not their text.
                key.Append("&C>").Append(credential.GetHashCode());
            }
            if (secondaryCredential != null && secondaryCredential.Length > 0) {
                key.Append("&CS>").Append(secondaryCredential.GetHashCode());
            }
            if (isSsl) {
                key.Append("&ISSL>");
            }
            return key.ToString();
        }
        /// <summary>
        /// Interlocked increment gives each session a distinct id across threads; the first id is
        /// 1.
        /// </summary>
        public static int NextId() {
            return System.Threading.Interlocked.Increment(ref nextId);
        }
        /// <summary>
        /// A pooled request takes a session from the key's queue, which may return null when none
        /// can be had; an unpooled one gets a new session with a null key that belongs to no queue.
        /// Any session returned is passed through ResetTransferOnly first.
        /// </summary>
        public PersistentConnectionSession Acquire(string key, bool pooled) {
            PersistentConnectionSession session = null;
            if (pooled) {
                session = GetQueue(key).Acquire();
            } else {
                session = new PersistentConnectionSession(null, NextId());
            }
            if (session != null) {
                session.ResetTransferOnly();
            }
            return session;
        }
        /// <summary>
        /// The queue is looked up by the session's URL; a session without one is only cleared and
        /// goes back to no queue.
        /// </summary>
        public void Release(PersistentConnectionSession session) {
            string url = session.GetUrl();
            if (url == null || url.Length == 0) {
                session.ClearRequest();
                return;
            }
            GetQueue(url).Return(session);
        }
        /// <summary>
        /// Like Release, but the session is closed in its queue rather than offered for reuse.
        /// </summary>
        public void Discard(PersistentConnectionSession session) {
            string url = session.GetUrl();
            if (url == null || url.Length == 0) {
                session.ClearRequest();
                return;
            }
            GetQueue(url).Remove(session);
        }
        /// <summary>
        /// Returns the queue for the key when the map already contains it, otherwise creates one
        /// with the pool's idle timeout and cap and hands it to the map; the lock keeps two callers
        /// from creating separate queues for one key.
        /// </summary>
        ConnectionQueue GetQueue(string key) {
            lock (queueLock) {
                if (this.queues.ContainsKey(key)) {
                    return this.queues.J(key);
                }
                ConnectionQueue queue = new ConnectionQueue(key, IdleTimeout, MaxConnections);
                this.queues.x(key, queue);
                return queue;
            }
        }
        /// <summary>
        /// Timer callback; each queue is pruned while queueLock is held, so GetQueue calls wait
        /// until the sweep ends.
        /// </summary>
        public void CleanupIdle(object state) {
            lock (queueLock) {
                if (this.queues.Count == 0) {
                    return;
                }
                foreach (object queue in this.queues.Values) {
                    ((ConnectionQueue)queue).PruneIdle();
                }
                return;
            }
        }
    }
}
namespace DataAccess {
    /// <summary>
    /// Per-key pool; openCount tracks sessions created and not yet closed, idleCount and the
    /// semaphore track sessions waiting in the idle queue.
    /// </summary>
    sealed class ConnectionQueue {
        string key;
        long idleTimeout;
        int maxCount;
        /// <summary>
        /// Milliseconds Acquire waits for a returned session before trying to create one.
        /// </summary>
        int waitTimeout;
        int idleCount;
        int openCount;
        readonly System.Collections.Generic.Queue<PersistentConnectionSession> idle = new System.Collections.Generic.Queue<PersistentConnectionSession>();
        /// <summary>
        /// Starts at zero and is released once per enqueued session, so a successful wait always
        /// has a session to dequeue.
        /// </summary>
        System.Threading.Semaphore available;
        public ConnectionQueue(string key, long idleTimeout, int maxCount) {
            this.key = key;
            this.idleTimeout = idleTimeout;
            this.maxCount = maxCount;
            idleCount = 0;
            openCount = 0;
            available = new System.Threading.Semaphore(0, maxCount);
            waitTimeout = 1000;
        }
        public string GetKey() {
            return this.key;
        }
        /// <summary>
        /// Creates a session right away when none is idle and the cap allows; otherwise waits up to
        /// waitTimeout for a returned one. A returned session that is no longer connected is
        /// closed, and a new one is created if the cap then allows; null means the cap was reached
        /// and nothing came back in time.
        /// </summary>
        public PersistentConnectionSession Acquire() {
            PersistentConnectionSession session = null;
            if (idleCount == 0 && openCount < maxCount) {
                session = CreateSession();
            }
            if (session == null) {
                session = TryTake(waitTimeout);
            }
            if (session != null && !session.IsConnected()) {
                Close(session);
                session = null;
            }
            if (session == null && openCount < maxCount) {
                session = CreateSession();
            }
            return session;
        }
        public void Return(PersistentConnectionSession session) {
            this.Requeue(session, true);
        }
        public void Remove(PersistentConnectionSession session) {
            Close(session);
        }
        public void PruneIdle() {
            // The loop count is taken from idleCount at entry, so sessions requeued during the
            // sweep are not revisited in the same pass.
            for (int count = idleCount, i = 0; i < count; i++) {
                if (idleCount > 0) {
                    try {
                        // A 1 ms wait keeps the sweep from blocking when another caller takes the
                        // idle session first.
                        PersistentConnectionSession session = TryTake(1);
                        if (session != null) {
                            // A disconnected session is closed, as is one whose
                            // GetTransferredBytes is below Clock.Y(); the rest are requeued
                            // without renewing their expiry.
                            if (!session.IsConnected() || session.GetTransferredBytes() < Clock.Y()) {
                                Close(session);
                            } else {
                                this.Requeue(session, false);
                            }
                        }
                    } catch (System.Exception) {
                    }
                }
            }
        }
        /// <summary>
        /// Puts a session back in the idle queue only when it is still connected and the host key
        /// built from its URL passes StringUtil.CS against this queue's key; otherwise it is
        /// closed. The URL, request line and raw response are read before MarkAborted and
        /// ResetTransfer run, then applied again just before enqueueing.
        /// </summary>
        void Requeue(PersistentConnectionSession session, bool renewExpiry) {
            string url = session.GetResponseText();
            string option = session.GetRequestLine();
            string header = session.GetRawResponse();
            // Return renews the expiry to Clock.Y() plus idleTimeout, while the prune path passes
            // -1.
            long expiry = renewExpiry ? Clock.Y() + idleTimeout : -1;
            if (!session.IsConnected()) {
                Close(session);
                return;
            }
            session.MarkAborted();
            session.ResetTransfer(expiry);
            // A URL that BuildKey cannot parse counts as a different host, so the session is
            // closed.
            bool sameHost = true;
            try {
                string hostKey = PoolManager.BuildKey(url, null, null, null, false);
                if (!StringUtil.CS(this.key, hostKey, true)) {
                    sameHost = false;
                }
            } catch (System.Exception) {
                sameHost = false;
            }
            if (!sameHost) {
                Close(session);
                return;
            }
            // Enqueue, count and semaphore release happen under the same lock that TryTake holds
            // when dequeuing, so the count and queue change together.
            lock (this.idle) {
                session.AddRequestOption(option);
                session.AddRequestHeader(header);
                session.SetUrl(url);
                this.idle.Enqueue(session);
                System.Threading.Interlocked.Increment(ref idleCount);
                available.Release();
            }
        }
        /// <summary>
        /// Waits on the semaphore; with a positive timeout it gives up once Clock.Y() passes the
        /// end time, and with zero or less it keeps waiting in 20 ms slices until signaled.
        /// Interrupted waits are retried, and only a signaled wait dequeues.
        /// </summary>
        PersistentConnectionSession TryTake(int timeout) {
            bool signaled = false;
            PersistentConnectionSession session = null;
            long end = timeout + Clock.Y();
            while (timeout <= 0 || timeout > 0 && end > Clock.Y()) {
                try {
                    if (timeout <= 0) {
                        signaled = available.WaitOne(20);
                    } else {
                        signaled = available.WaitOne(timeout);
                    }
                    if (signaled) {
                        break;
                    }
                } catch (System.Threading.ThreadInterruptedException) {
                }
            }
            if (signaled) {
                lock (this.idle) {
                    System.Threading.Interlocked.Decrement(ref idleCount);
                    session = this.idle.Dequeue();
                }
            }
            return session;
        }
        /// <summary>
        /// Closing lowers openCount so Acquire may create a replacement; it does not release the
        /// semaphore.
        /// </summary>
        void Close(PersistentConnectionSession session) {
            System.Threading.Interlocked.Decrement(ref openCount);
            session.ClearRequest();
        }
        /// <summary>
        /// openCount is raised before the session exists, so concurrent creators see the slot as
        /// taken.
        /// </summary>
        PersistentConnectionSession CreateSession() {
            System.Threading.Interlocked.Increment(ref openCount);
            return new PersistentConnectionSession(GetKey(), PoolManager.NextId());
        }
    }
}
namespace DataAccess {
    /// <summary>
    /// The default constructor passes five empty strings, false and true; value1 to value5 take
    /// first to fifth in argument order, not field order.
    /// </summary>
    class ConnectionSettings3 {
        string value4;
        string value3;
        string value1;
        string value5;
        bool option1;
        string value2;
        bool option2;
        public ConnectionSettings3() : this("", "", "", "", "", false, true) {
        }
        public ConnectionSettings3(string first, string second, string third, string fourth, string fifth, bool firstOption, bool secondOption) {
            value1 = first;
            value2 = second;
            value3 = third;
            value4 = fourth;
            value5 = fifth;
            this.option1 = firstOption;
            option2 = secondOption;
        }
    }
}
namespace DataAccess {
    /// <summary>
    /// Reads an error body with a JSON or XML reader chosen from the content type, then applies
    /// config rules to find a matching error rule, an error code and message text.
    /// </summary>
    class ErrorResponseParser {
        protected internal ItemList<string> containsRules;
        protected internal ItemList<string> messageFields;
        protected internal ItemList<FilterException> errorCodeRules;
        ConnectionWrapper xmlReader;
        JsonReader jsonReader;
        protected internal static readonly string InternalErrorCode = "500";
        string errorCode;
        bool joinAllText;
        /// <summary>
        /// Used to decode body bytes; replaced when the content type carries a usable charset part.
        /// </summary>
        string charset = "utf-8";
        TextBuffer message = new TextBuffer();
        /// <summary>
        /// Messages already appended; it persists across ParseBytes calls, so repeated text is
        /// added only once to the shared message buffer.
        /// </summary>
        internal ItemList<string> seenMessages = new ItemList<string>();
        public ErrorResponseParser(string contentType, HttpRequestConfig config) {
            if (!StringUtil.IsNullOrEmpty(contentType)) {
                string[] parts = StringUtil.Cr(contentType, true, ";");
                string foundCharset = null;
                for (int i = 0; i < parts.Length; i++) {
                    // A part beginning with "charset" counts only when StringUtil.Cr on "=" yields
                    // exactly two pieces; the second piece becomes foundCharset, and a later such
                    // part replaces an earlier one.
                    if (parts[i].StartsWith("charset")) {
                        string[] pair = StringUtil.Cr(parts[i], true, "=");
                        if (pair.Length == 2) {
                            foundCharset = pair[1];
                        }
                    }
                }
                if (!StringUtil.IsNullOrEmpty(foundCharset)) {
                    charset = foundCharset;
                }
                contentType = StringUtil.aw(contentType);
                // "json" is tested before "xml", so a type containing both gets the JSON reader;
                // with neither, no reader exists and ParseBytes returns null.
                if (contentType.IndexOf("json") > -1) {
                    jsonReader = new JsonReader();
                    jsonReader.b(true);
                    jsonReader.V("CacheContent=False");
                    jsonReader.V("Charset=" + charset);
                } else if (contentType.IndexOf("xml") > -1) {
                    xmlReader = new ConnectionWrapper();
                    xmlReader.SetEnabledA(true);
                    xmlReader.LC("CacheContent=False");
                    xmlReader.LC("Charset=" + charset);
                }
            }
            // Rules are loaded even when there is no content type, since they do not depend on the
            // reader.
            LoadRules(config);
        }
        public string BuildMessage() {
            return message.ToString();
        }
        /// <summary>
        /// Decodes the slice with the current charset and feeds it to the active reader; any
        /// exception during decoding, reading or rule matching is swallowed and gives null.
        /// </summary>
        public FilterException ParseBytes(byte[] data, int offset, int length) {
            try {
                string text = StringUtil.bf(data, offset, length, charset);
                if (jsonReader != null) {
                    jsonReader.T(text);
                } else if (xmlReader != null) {
                    xmlReader.Lk(text);
                } else {
                    return null;
                }
                return ParseError();
            } catch (System.Exception) {
            }
            return null;
        }
        /// <summary>
        /// Only statuses 429, 502, 503, 504 and 524 produce an error; every other status, including
        /// 500, gives null.
        /// </summary>
        public FilterException CreateStatusError(int status) {
            FilterException error = null;
            if (status == 429) {
                error = new FilterException("429", "HTTP 429: Too many requests");
            } else if (status == 502) {
                error = new FilterException("502", "HTTP 502: Bad Gateway");
            } else if (status == 503) {
                error = new FilterException("503", "HTTP 503: Service Unavailable");
            } else if (status == 504) {
                error = new FilterException("504", "HTTP 504: Gateway Timeout");
            } else if (status == 524) {
                error = new FilterException("524", "HTTP 524: A Timeout Occurred");
            }
            return error;
        }
        FilterException ParseError() {
            if (jsonReader != null) {
                return ParseJson();
            }
            if (xmlReader != null) {
                return this.ParseXml();
            }
            return null;
        }
        /// <summary>
        /// Runs three passes over the current JSON content: error-code rules pick a match, code
        /// paths prefix the message with codes, and message paths append text. Only a match
        /// produces a result.
        /// </summary>
        FilterException ParseJson() {
            FilterException match = null;
            // The first rule whose path is present and whose value satisfies it wins. When
            // StringUtil.Iq matches the rule's message text with "CONTAINS", the value must
            // contain the rule's column name; otherwise it must equal it.
            for (int i = 0; i < errorCodeRules.Y(); i++) {
                FilterException rule = errorCodeRules.S(i);
                if (jsonReader.a(rule.GetValue())) {
                    jsonReader.J(rule.GetValue());
                    string text = StringUtil.Iv(jsonReader.E(), true);
                    if (StringUtil.Iq(rule.GetMessageText(), "CONTAINS")) {
                        if (!text.Contains(rule.GetColumnName())) {
                            continue;
                        }
                        match = rule;
                        break;
                    }
                    if (text.Equals(rule.GetColumnName())) {
                        match = rule;
                        break;
                    }
                }
            }
            // Every code found goes to the front, so codes "E1" then "E2" give "[E2] [E1] ";
            // errorCode keeps the last one found.
            for (int i = 0; i < this.containsRules.Y(); i++) {
                string path = this.containsRules.S(i);
                if (jsonReader.a(path)) {
                    jsonReader.J(path);
                    string code = jsonReader.U() == 5 ? null : StringUtil.Iv(jsonReader.E(), true);
                    if (!StringUtil.IsNullOrEmpty(code)) {
                        // Inserting at 0 keeps codes ahead of message text that an earlier
                        // ParseBytes call may already have appended.
                        if (message.GetLength() > 0) {
                            message.Insert(0, "[" + code + "] ");
                        } else {
                            message.Append("[" + code + "] ");
                        }
                        errorCode = code;
                    }
                }
            }
            // Each found text gets ". " after it, or only " " when it already ends with a period:
            // "Bad key" becomes "Bad key. " and "Denied." becomes "Denied. ".
            for (int i = 0; i < messageFields.Y(); i++) {
                string path = messageFields.S(i);
                if (jsonReader.a(path)) {
                    jsonReader.J(path);
                    string text = StringUtil.Iv(jsonReader.E(), true);
                    if (StringUtil.IsNullOrEmpty(text)) {
                        // When the node itself has no text, its children are searched, either
                        // joined in full or stopping at the first non-empty one, as joinAllText
                        // chooses.
                        text = joinAllText ? JoinAllText(jsonReader) : FindFirstText(jsonReader);
                    }
                    if (!StringUtil.IsNullOrEmpty(text) && !seenMessages.Contains(text)) {
                        message.Append(text + (text.EndsWith(".") ? " " : ". "));
                        seenMessages.Add(text);
                    }
                }
            }
            // A code found in the body takes precedence over the rule's own code from D();
            // CopyFrom then copies the rule's settings onto the new exception.
            if (match != null) {
                string code = errorCode;
                if (StringUtil.IsNullOrEmpty(code)) {
                    code = match.D();
                }
                FilterException result = new FilterException(code, message.ToString());
                result.CopyFrom(match);
                return result;
            }
            return null;
        }
        /// <summary>
        /// Depth-first search over the children at path + "/[1]" onward, with 1-based indices; it
        /// returns the first non-empty text and restores the reader to the starting path so the
        /// caller's position is kept.
        /// </summary>
        static string FindFirstText(JsonReader reader) {
            string text = null;
            string path = reader.V();
            for (int i = 0; i < reader.Y(); i++) {
                reader.J(path + "/[" + (i + 1) + "]");
                if (!StringUtil.IsNullOrEmpty(reader.E())) {
                    text = reader.E();
                } else {
                    text = FindFirstText(reader);
                }
                if (!StringUtil.IsNullOrEmpty(text)) {
                    break;
                }
            }
            reader.J(path);
            return text;
        }
        /// <summary>
        /// Collects every non-empty text below the current node, each followed by a space,
        /// recursing into children that have none; the reader returns to the starting path
        /// afterwards.
        /// </summary>
        static string JoinAllText(JsonReader reader) {
            TextBuffer text = new TextBuffer();
            string path = reader.V();
            // The child count is read once before moving into children, since each J call changes
            // the reader's position.
            for (int count = reader.Y(), i = 0; i < count; i++) {
                reader.J(path + "/[" + (i + 1) + "]");
                if (!StringUtil.IsNullOrEmpty(reader.E())) {
                    text.Append(reader.E()).Append(" ");
                } else {
                    text.Append(JoinAllText(reader));
                }
            }
            reader.J(path);
            return text.ToString();
        }
        /// <summary>
        /// Same three passes as ParseJson, with rule paths that may name an attribute. Unlike the
        /// JSON pass, the matched rule is returned as it is; the code and message it gathers stay
        /// in errorCode and the message buffer.
        /// </summary>
        FilterException ParseXml() {
            FilterException match = null;
            for (int i = 0; i < errorCodeRules.Y(); i++) {
                FilterException rule = errorCodeRules.S(i);
                if (xmlReader.La(rule.GetValue())) {
                    xmlReader.SetLabel(rule.GetValue());
                    string text = StringUtil.Iv(xmlReader.i(), true);
                    if (StringUtil.Iq(rule.GetMessageText(), "CONTAINS")) {
                        if (!text.Contains(rule.GetColumnName())) {
                            continue;
                        }
                        match = rule;
                        break;
                    }
                    if (text.Equals(rule.GetColumnName())) {
                        match = rule;
                        break;
                    }
                }
            }
            for (int i = 0; i < this.containsRules.Y(); i++) {
                string rulePath = this.containsRules.S(i);
                string path = rulePath;
                string attribute = null;
                // When the rule path holds an '@' that is not its last character, the element path
                // and attribute name come from StringSlicer.T cut at the first '@'; otherwise the
                // whole string is the element path and the element's own text is read.
                if (rulePath.IndexOf('@') > -1 && rulePath.IndexOf('@') < rulePath.Length - 1) {
                    path = StringSlicer.T(rulePath, 0, rulePath.IndexOf('@'));
                    attribute = StringSlicer.T(rulePath, rulePath.IndexOf('@') + 1);
                }
                if (xmlReader.La(path)) {
                    xmlReader.SetLabel(path);
                    string code = "";
                    if (attribute != null) {
                        code = StringUtil.aU(xmlReader.Li(attribute));
                    } else {
                        code = StringUtil.aU(xmlReader.i());
                    }
                    if (!StringUtil.IsNullOrEmpty(code)) {
                        if (message.GetLength() > 0) {
                            message.Insert(0, "[" + code + "] ");
                        } else {
                            message.Append("[" + code + "] ");
                        }
                        errorCode = code;
                    }
                }
            }
            // Message paths must pass La both as written and after the '@' split before any text
            // is read.
            for (int i = 0; i < messageFields.Y(); i++) {
                string rulePath = messageFields.S(i);
                if (xmlReader.La(rulePath)) {
                    string path = rulePath;
                    string attribute = null;
                    if (rulePath.IndexOf('@') > -1 && rulePath.IndexOf('@') < rulePath.Length - 1) {
                        path = StringSlicer.T(rulePath, 0, rulePath.IndexOf('@'));
                        attribute = StringSlicer.T(rulePath, rulePath.IndexOf('@') + 1);
                    }
                    if (xmlReader.La(path)) {
                        xmlReader.SetLabel(path);
                        string text = "";
                        if (attribute != null) {
                            text = StringUtil.aU(xmlReader.Li(attribute));
                        } else {
                            text = StringUtil.aU(xmlReader.i());
                        }
                        if (!StringUtil.IsNullOrEmpty(text) && !seenMessages.Contains(text)) {
                            message.Append(text + (text.EndsWith(".") ? " " : ". "));
                            seenMessages.Add(text);
                        }
                    }
                }
            }
            return match;
        }
        /// <summary>
        /// All three rule lists come from config on every construction; the parsers index them
        /// without null checks.
        /// </summary>
        void LoadRules(HttpRequestConfig config) {
            this.containsRules = config.GetErrorCodePaths();
            messageFields = config.GetErrorMessagePaths();
            errorCodeRules = config.GetErrorRetryRules();
        }
    }
}
namespace DataAccess {
    class ErrorHelper {
        /// <summary>
        /// A non-empty message is returned unchanged. Otherwise the text comes from the exception:
        /// for a ConnectionRefusedException whose J() is 301 it is statusText when the status is
        /// outside 200–299, and StringUtil.sw(error) in every other case. With no error and no
        /// message the result is the empty or null message.
        /// </summary>
        public static string ResolveErrorMessage(System.Exception error, string message, string statusText, int statusCode) {
            string result = message;
            if (error != null && StringUtil.IsNullOrEmpty(result)) {
                if (error is ConnectionRefusedException && ((ConnectionRefusedException) error).J() == 301) {
                    if (statusCode < 200 || statusCode > 299) {
                        result = statusText;
                    } else {
                        result = StringUtil.sw(error);
                    }
                } else {
                    result = StringUtil.sw(error);
                }
            }
            return result;
        }
        /// <summary>
        /// Throws a FilterException whose code is the status as a string when the resolved text or
        /// status marks the failure as fatal; it returns normally when nothing matches. The
        /// connection checks run first and only when checkConnection is set, then the caller's
        /// fatalMessages list is checked either way.
        /// </summary>
        public static void ThrowIfFatal(System.Exception error, string message, int statusCode, string statusText, bool checkConnection, string[] fatalMessages) {
            string text = ResolveErrorMessage(error, message, statusText, statusCode);
            // Known connection-failure texts are matched by prefix or substring, and each throws
            // with the resolved text as its message.
            if (checkConnection) {
                if (text.Contains("Action impossible while not connected.")) {
                    throw new FilterException(statusCode + "", StringUtil.IsNullOrEmpty(text) ? statusText : text);
                }
                if (text.StartsWith("Timeout")) {
                    throw new FilterException(statusCode + "", StringUtil.IsNullOrEmpty(text) ? statusText : text);
                }
                if (text.StartsWith("Connection failed: A connection attempt failed because the connected party did not properly respond after a period of time, or established connection failed because connected host has failed to respond")) {
                    throw new FilterException(statusCode + "", StringUtil.IsNullOrEmpty(text) ? statusText : text);
                }
                if (text.Contains("Connection failed: An existing connection was forcibly closed") || text.StartsWith("Connection failed: Connection reset by peer")) {
                    throw new FilterException(statusCode + "", StringUtil.IsNullOrEmpty(text) ? statusText : text);
                }
                if (text.Contains("Remote host disconnected during SSL negotiation")) {
                    throw new FilterException(statusCode + "", StringUtil.IsNullOrEmpty(text) ? statusText : text);
                }
                if (text.StartsWith("Connection Closed") || text.StartsWith("Connection closed")) {
                    throw new FilterException(statusCode + "", StringUtil.IsNullOrEmpty(text) ? statusText : text);
                }
                if (text.Contains("An established connection was aborted by the software in your host machine")) {
                    throw new FilterException(statusCode + "", StringUtil.IsNullOrEmpty(text) ? statusText : text);
                }
                // A 504 always throws once checkConnection is set; with empty text the message is
                // just "HTTP protocol error. 504 GATEWAY_TIMEOUT. ".
                if (statusCode == 504) {
                    TextBuffer builder = new TextBuffer();
                    builder.Append("HTTP protocol error. 504 GATEWAY_TIMEOUT. ");
                    if (!StringUtil.IsNullOrEmpty(text)) {
                        builder.Append(text);
                    }
                    throw new FilterException(statusCode + "", builder.ToString());
                }
                // For these refusal codes the message falls back from the resolved text to
                // statusText, unless StringUtil.Iq matches statusText with "OK", and finally to
                // StringUtil.sw(error).
                if (error != null && error is ConnectionRefusedException) {
                    ConnectionRefusedException refused = (ConnectionRefusedException) error;
                    if (refused.J() == 276 || refused.J() == 163 || refused.J() == 164 || refused.J() == 165 || refused.J() == 10035 || refused.J() == 10052 || refused.J() == 10054 || refused.J() == 10060 || refused.J() == 32000) {
                        string detail = text;
                        if (StringUtil.IsNullOrEmpty(detail) && !StringUtil.Iq(statusText, "OK")) {
                            detail = statusText;
                        }
                        if (StringUtil.IsNullOrEmpty(detail)) {
                            detail = StringUtil.sw(error);
                        }
                        throw new FilterException(statusCode + "", detail);
                    }
                }
            }
            // The first entry contained in the text throws; later entries are not checked.
            if (fatalMessages != null) {
                foreach (string fatal in fatalMessages) {
                    if (text.Contains(fatal)) {
                        throw new FilterException(statusCode + "", text);
                    }
                }
            }
        }
    }
}
