/*
 * Routes calls to a ResponseEngine and its events to an optional ResponseListener. SendText and
 * SendRequest wrap values in an Envelope for the engine, GetStringResult reads a value back by
 * name, and the On methods forward engine callbacks. The constructor creates the engine, with the
 * proxy as owner unless another object is given, and applies four empty strings and one false
 * value. Engine ProtocolExceptions are rethrown as ErrorCodeException, and Dispose releases the
 * engine.
 */
using System;
using System.Security.Cryptography;

namespace ODataProvider {
    internal class ResponseReceiverProxy : IResponseHandler, IAsyncNotifier, IDisposable {
        private ResponseEngine engine;
        private ResponseListener listener;
        public ResponseReceiverProxy() : this(null) {
        }
        public ResponseReceiverProxy(ResponseListener listener) : this(listener, null) {
        }
        /// <summary>
        /// A ProtocolException during these five setup calls is caught, so the constructor returns
        /// even if setup stopped early.
        /// </summary>
        public ResponseReceiverProxy(ResponseListener listener, Object owner) {
            this.listener = listener;
            try {
                engine = new ResponseEngine(this, (owner == null ? this : owner));
                engine.y("");
                engine.m("");
                engine.Td("");
                engine.TA("");
                engine.TU(false);
            } catch (ProtocolException) {
            }
        }
        /// <summary>
        /// Clearing the field prevents the engine from being disposed twice.
        /// </summary>
        public void Dispose() {
            if (engine != null) {
                engine.Dispose();
                engine = null;
            }
        }
        /// <summary>
        /// Sends a one-string Envelope; SendRequest uses the four-value form with the same engine
        /// member.
        /// </summary>
        public void SendText(string value) {
            try {
                engine.TP(new Envelope(value));
            } catch (ProtocolException ex) {
                throw new ErrorCodeException(ex);
            }
        }
        public void SendRequest(int storeType, string store, string password, string subject) {
            try {
                engine.TP(new Envelope(storeType, store, password, subject));
            } catch (ProtocolException ex) {
                throw new ErrorCodeException(ex);
            }
        }
        public string GetStringResult(string name) {
            try {
                return engine.FL(name);
            } catch (ProtocolException ex) {
                throw new ErrorCodeException(ex);
            }
        }
        /// <summary>
        /// Each callback checks for a listener and otherwise drops the event.
        /// </summary>
        public virtual void OnAttribute(string name, string value) {
            if (listener != null) {
                listener.T(name, value);
            }
        }
        public virtual void OnParameter(string name, string value) {
            if (listener != null) {
                listener.K(name, value);
            }
        }
        public virtual void OnFlagged(string name, string value, bool[] flags) {
            if (listener != null) {
                listener.b(name, value, flags);
            }
        }
        public virtual void OnCount(int code, string text) {
            if (listener != null) {
                listener.G(code, text);
            }
        }
        /// <summary>
        /// OnData and OnDone both forward to listener members named H, told apart only by their
        /// parameter lists.
        /// </summary>
        public virtual void OnData(string name, byte[] data) {
            if (listener != null) {
                listener.H(name, data);
            }
        }
        public virtual void OnFieldSet(string name, string field, string type, string value) {
            if (listener != null) {
                listener.I(name, field, type, value);
            }
        }
        /// <summary>
        /// Field data arrives here as bytes, where OnFieldSet passes it as a string.
        /// </summary>
        public virtual void OnBinaryField(string name, string field, string type, byte[] data) {
            if (listener != null) {
                listener.r(name, field, type, data);
            }
        }
        public virtual void OnEncryptedData(byte[] data, string name, string value, string text, bool[] flags) {
            if (listener != null) {
                listener.n(data, name, value, text, flags);
            }
        }
        public virtual void OnDone(string text) {
            if (listener != null) {
                listener.H(text);
            }
        }
    }
}
