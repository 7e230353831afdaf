/*
 * Adapts an AmqpConnection to a listener-based interface. Requests go out through the connection,
 * and the connection's callbacks come back through the On methods to an optional CommandListener.
 * The constructor creates the connection, passing the proxy as owner when none is given, and
 * applies four initial values. SendLine and SendRequest both wrap their arguments in an Envelope
 * and hand it to the same connection member; they differ only in which Envelope constructor is
 * used. Engine ProtocolExceptions become ErrorCodeException, and Dispose releases the connection
 * and must come last.
 */
using System;

namespace ODataProvider {
    internal class CommandSenderProxy : ConnectionListener, IAsyncNotifier, IDisposable {
        /// <summary>
        /// Shared by all send and query methods; it is null after Dispose.
        /// </summary>
        private AmqpConnection connection;
        private CommandListener listener;
        public CommandSenderProxy() : this(null) {
        }
        public CommandSenderProxy(CommandListener listener) : this(listener, null) {
        }
        /// <summary>
        /// A ProtocolException during setup is caught and not rethrown, so the object is returned
        /// even if setup stopped partway.
        /// </summary>
        public CommandSenderProxy(CommandListener listener, Object owner) {
            this.listener = listener;
            try {
                connection = new AmqpConnection(this, (owner == null ? this : owner));
                connection.cn(0);
                connection.JD("");
                connection.Hu(0);
                connection.Jc(60);
            } catch (ProtocolException) {
            }
        }
        /// <summary>
        /// Clearing the field makes repeated Dispose calls harmless.
        /// </summary>
        public void Dispose() {
            if (connection != null) {
                connection.Dispose();
                connection = null;
            }
        }
        public void SendLine(string value) {
            try {
                connection.ch(new Envelope(value));
            } catch (ProtocolException ex) {
                throw new ErrorCodeException(ex);
            }
        }
        public void SendRequest(int storeType, string store, string password, string subject) {
            try {
                connection.ch(new Envelope(storeType, store, password, subject));
            } catch (ProtocolException ex) {
                throw new ErrorCodeException(ex);
            }
        }
        /// <summary>
        /// Converts engine errors the same way as the send methods; the returned value comes
        /// straight from the connection.
        /// </summary>
        public string GetStringResult(string name) {
            try {
                return connection.FL(name);
            } catch (ProtocolException ex) {
                throw new ErrorCodeException(ex);
            }
        }
        /// <summary>
        /// Every callback below follows one rule: with no listener the event is dropped, and
        /// otherwise its arguments pass through unchanged.
        /// </summary>
        public virtual void OnStatus(int code, string text) {
            if (listener != null) {
                listener.U(code, text);
            }
        }
        public virtual void OnResponse(string name, int code, string text) {
            if (listener != null) {
                listener.A(name, code, text);
            }
        }
        public virtual void OnHeader(int code, string text) {
            if (listener != null) {
                listener.y(code, text);
            }
        }
        public virtual void OnMessage(int code, string text) {
            if (listener != null) {
                listener.d(code, text);
            }
        }
        public virtual void OnNotice(string text, int code) {
            if (listener != null) {
                listener.O(text, code);
            }
        }
        public virtual void OnPart(int code, string name, string text) {
            if (listener != null) {
                listener.M(code, name, text);
            }
        }
        /// <summary>
        /// The values array is passed on as the same reference, so the listener sees the array the
        /// connection supplied.
        /// </summary>
        public virtual void OnPartReceived(string name, int code, string text, int count, string value, int[] values) {
            if (listener != null) {
                listener.w(name, code, text, count, value, values);
            }
        }
        public virtual void OnRecord(string name, int code, string text, int count, string value) {
            if (listener != null) {
                listener.B(name, code, text, count, value);
            }
        }
        public virtual void OnFileData(string name, int code, string text, int count, string value, int offset, int length) {
            if (listener != null) {
                listener.y(name, code, text, count, value, offset, length);
            }
        }
        public virtual void OnEncryptedData(byte[] data, string name, string value, string text, bool[] flags) {
            if (listener != null) {
                listener.J(data, name, value, text, flags);
            }
        }
        public virtual void OnDone(string text) {
            if (listener != null) {
                listener.G(text);
            }
        }
    }
}
