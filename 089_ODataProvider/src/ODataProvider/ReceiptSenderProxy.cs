/*
 * Wraps an engine held in a field of type Uri behind a listener-based interface. Send methods pack
 * values into an Envelope for the engine, and engine callbacks arrive through the On methods and
 * are forwarded to an optional ReceiptListener. The constructor creates the engine, using the
 * proxy as owner when none is given, and applies twenty initial values. Among them are "3DES",
 * "sha-256", a signed-receipt option string and two false flags. ProtocolExceptions from the
 * engine become ErrorCodeException, and Dispose frees the engine.
 */
using System;
using System.Security.Cryptography;

namespace ODataProvider {
    internal class ReceiptSenderProxy : IReceiptHandler, IAsyncNotifier, IDisposable {
        private Uri engine;
        private ReceiptListener listener;
        public ReceiptSenderProxy() : this(null) {
        }
        public ReceiptSenderProxy(ReceiptListener listener) : this(listener, null) {
        }
        /// <summary>
        /// If any setup call throws ProtocolException, it is caught here and the calls after it are
        /// skipped, so the object may carry only some of these values.
        /// </summary>
        public ReceiptSenderProxy(ReceiptListener listener, Object owner) {
            this.listener = listener;
            try {
                engine = new Uri(this, (owner == null ? this : owner));
                engine.o("");
                engine.X("");
                engine.v("");
                engine.K(0);
                engine.y("3DES");
                engine.Il("");
                engine.A("");
                engine.l("");
                engine.W("signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-256");
                engine.j("");
                engine.Io("");
                engine.IW("");
                engine.IK("sha-256");
                engine.Hu(0);
                engine.Iv("");
                engine.Jc(60);
                engine.Ku("");
                engine.IN(false);
                engine.IS(false);
                engine.GB("IPWorks EDI AS2Sender Component - www.nsoftware.com");
            } catch (ProtocolException) {
            }
        }
        /// <summary>
        /// Nulling the field makes later Dispose calls do nothing; the other methods need the
        /// engine and so must come before this.
        /// </summary>
        public void Dispose() {
            if (engine != null) {
                engine.Dispose();
                engine = null;
            }
        }
        /// <summary>
        /// Both send methods call the same engine member; only the Envelope contents differ.
        /// </summary>
        public void SendCommand(string value) {
            try {
                engine.ch(new Envelope(value));
            } catch (ProtocolException ex) {
                throw new ErrorCodeException(ex);
            }
        }
        public void SendRequest(int storeType, string store, string password, string subject) {
            try {
                engine.ch(new Envelope(storeType, store, password, subject));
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
        /// Each callback forwards its arguments unchanged when a listener exists and does nothing
        /// otherwise.
        /// </summary>
        public virtual void OnLineItem(int code, string text) {
            if (listener != null) {
                listener.j(code, text);
            }
        }
        public virtual void OnCode(int code, string text) {
            if (listener != null) {
                listener.B(code, text);
            }
        }
        public virtual void OnFlag(int flag) {
            if (listener != null) {
                listener.A(flag);
            }
        }
        public virtual void OnReport(int code, string text) {
            if (listener != null) {
                listener.V(code, text);
            }
        }
        public virtual void OnPair(string name, string value) {
            if (listener != null) {
                listener.x(name, value);
            }
        }
        public virtual void OnBlob(string name, byte[] data) {
            if (listener != null) {
                listener.w(name, data);
            }
        }
        /// <summary>
        /// All six values, including the boolean, reach the listener in the order they arrive.
        /// </summary>
        public virtual void OnMessageHeaders(string name, string value, string text, string type, string id, bool flag) {
            if (listener != null) {
                listener.a(name, value, text, type, id, flag);
            }
        }
        public virtual void OnAttachment(string name, string type, string fileName, byte[] data) {
            if (listener != null) {
                listener.U(name, type, fileName, data);
            }
        }
        /// <summary>
        /// The data and flags arrays reach the listener as the same references.
        /// </summary>
        public virtual void OnEncryptedData(byte[] data, string name, string value, string text, bool[] flags) {
            if (listener != null) {
                listener.N(data, name, value, text, flags);
            }
        }
        public virtual void OnDone(string text) {
            if (listener != null) {
                listener.Q(text);
            }
        }
        public virtual void OnCount(int count) {
            if (listener != null) {
                listener.t(count);
            }
        }
        /// <summary>
        /// With no listener, chunk data from the engine is discarded.
        /// </summary>
        public virtual void OnChunk(int index, long offset, int length, byte[] data) {
            if (listener != null) {
                listener.I(index, offset, length, data);
            }
        }
    }
}
