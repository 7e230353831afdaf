/*
 * Connects a DecoderEngine to an optional DecoderListener. Commands and requests are packed into
 * Envelope objects and sent through the engine, while the engine reports back through the On
 * methods, which forward to the listener. The constructor creates the engine, with the proxy or a
 * given object as owner, and sets nineteen initial values. Among them are the strings "1.0",
 * "3DES", "sha-256" and a signed-receipt option string. Engine ProtocolExceptions surface from the
 * public methods as ErrorCodeException, and Dispose releases the engine.
 */
using System;

namespace ODataProvider {
    internal class DecoderProxy : IDecoderHandler, IAsyncNotifier, IDisposable {
        private DecoderEngine engine;
        private DecoderListener listener;
        public DecoderProxy() : this(null) {
        }
        public DecoderProxy(DecoderListener listener) : this(listener, null) {
        }
        /// <summary>
        /// Setup values are applied in this fixed order. A ProtocolException at any step is caught,
        /// which leaves the remaining values unapplied without any error reaching the caller.
        /// </summary>
        public DecoderProxy(DecoderListener listener, Object owner) {
            this.listener = listener;
            try {
                engine = new DecoderEngine(this, (owner == null ? this : owner));
                engine.v("");
                engine.u("");
                engine.m("1.0");
                engine.K(0);
                engine.y("3DES");
                engine.A("");
                engine.W("signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-256");
                engine.j("");
                engine.Io("");
                engine.d(true);
                engine.f("");
                engine.JD("");
                engine.R("");
                engine.IK("sha-256");
                engine.Hu(0);
                engine.o(3);
                engine.Iv("");
                engine.Jc(60);
                engine.P("");
            } catch (ProtocolException) {
            }
        }
        /// <summary>
        /// After this the engine field is null, so only Dispose may be called again.
        /// </summary>
        public void Dispose() {
            if (engine != null) {
                engine.Dispose();
                engine = null;
            }
        }
        /// <summary>
        /// SendCommand and SendRequest reach the same engine member. The Envelope constructor
        /// chosen decides whether one string is sent, or the store type, store, password and
        /// subject.
        /// </summary>
        public void SendCommand(string value) {
            try {
                engine.H(new Envelope(value));
            } catch (ProtocolException ex) {
                throw new ErrorCodeException(ex);
            }
        }
        public void SendRequest(int storeType, string store, string password, string subject) {
            try {
                engine.H(new Envelope(storeType, store, password, subject));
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
        public virtual void OnHeaderLine(string name, int code, string text) {
            if (listener != null) {
                listener.D(name, code, text);
            }
        }
        public virtual void OnDocument(string name, string type, bool flag, long size, string text) {
            if (listener != null) {
                listener.w(name, type, flag, size, text);
            }
        }
        public virtual void OnFlag(int flag) {
            if (listener != null) {
                listener.J(flag);
            }
        }
        public virtual void OnCode(int code, string text) {
            if (listener != null) {
                listener.I(code, text);
            }
        }
        public virtual void OnBlob(string name, byte[] data) {
            if (listener != null) {
                listener.p(name, data);
            }
        }
        public virtual void OnReport(int code, string text) {
            if (listener != null) {
                listener.c(code, text);
            }
        }
        /// <summary>
        /// The data and flags arrays are handed on as the same references the engine passed in.
        /// </summary>
        public virtual void OnEncryptedData(byte[] data, string name, string value, string text, bool[] flags) {
            if (listener != null) {
                listener.O(data, name, value, text, flags);
            }
        }
        public virtual void OnDone(string text) {
            if (listener != null) {
                listener.G(text);
            }
        }
        public virtual void OnCount(int count) {
            if (listener != null) {
                listener.O(count);
            }
        }
        /// <summary>
        /// Index, offset, length and data reach the listener unchanged; nothing is forwarded when
        /// no listener was set.
        /// </summary>
        public virtual void OnChunk(int index, long offset, int length, byte[] data) {
            if (listener != null) {
                listener.u(index, offset, length, data);
            }
        }
    }
}
