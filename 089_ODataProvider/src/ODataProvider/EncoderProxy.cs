/*
 * Gives an EncoderEngine a listener-based wrapper. The public send methods wrap values in an
 * Envelope for the engine, and engine callbacks flow back through the On methods to an optional
 * EncoderListener. Construction creates the engine, using the proxy as owner unless another object
 * is given, and applies thirteen initial values, including "1.0" and an empty byte array. Engine
 * ProtocolExceptions are rethrown as ErrorCodeException. Dispose drops the engine, which the other
 * methods then can no longer use.
 */
using System;

namespace ODataProvider {
    internal class EncoderProxy : IEncoderHandler, IAsyncNotifier, IDisposable {
        private EncoderEngine engine;
        private EncoderListener listener;
        public EncoderProxy() : this(null) {
        }
        public EncoderProxy(EncoderListener listener) : this(listener, null) {
        }
        /// <summary>
        /// engine.A and engine.m are each called twice, once with a string and once with a number,
        /// so these names are overloaded. A ProtocolException here is caught, so construction
        /// completes without it.
        /// </summary>
        public EncoderProxy(EncoderListener listener, Object owner) {
            this.listener = listener;
            try {
                engine = new EncoderEngine(this, (owner == null ? this : owner));
                engine.C("1.0");
                engine.m("");
                engine.N("");
                engine.H(true);
                engine.P("");
                engine.A("");
                engine.d("");
                engine.Tk(new byte[0]);
                engine.Td("");
                engine.A(0);
                engine.y(3);
                engine.m(60);
                engine.f("");
            } catch (ProtocolException) {
            }
        }
        /// <summary>
        /// Nulling the field keeps a second Dispose from disposing the engine twice.
        /// </summary>
        public void Dispose() {
            if (engine != null) {
                engine.Dispose();
                engine = null;
            }
        }
        public void SendCommand(string value) {
            try {
                engine.E(new Envelope(value));
            } catch (ProtocolException ex) {
                throw new ErrorCodeException(ex);
            }
        }
        public void SendRequest(int storeType, string store, string password, string subject) {
            try {
                engine.E(new Envelope(storeType, store, password, subject));
            } catch (ProtocolException ex) {
                throw new ErrorCodeException(ex);
            }
        }
        /// <summary>
        /// Returns whatever the engine gives for the name; engine errors arrive as
        /// ErrorCodeException.
        /// </summary>
        public string GetStringResult(string name) {
            try {
                return engine.FL(name);
            } catch (ProtocolException ex) {
                throw new ErrorCodeException(ex);
            }
        }
        /// <summary>
        /// Each callback that follows checks for a listener first, so a proxy built without one
        /// silently ignores engine events.
        /// </summary>
        public virtual void OnHeaderLine(string name, int code, string text) {
            if (listener != null) {
                listener.R(name, code, text);
            }
        }
        public virtual void OnDocument(string name, string type, bool flag, long size, string text) {
            if (listener != null) {
                listener.v(name, type, flag, size, text);
            }
        }
        public virtual void OnFlag(int flag) {
            if (listener != null) {
                listener.A(flag);
            }
        }
        public virtual void OnCode(int code, string text) {
            if (listener != null) {
                listener.b(code, text);
            }
        }
        public virtual void OnBlob(string name, byte[] data) {
            if (listener != null) {
                listener.F(name, data);
            }
        }
        public virtual void OnReport(int code, string text) {
            if (listener != null) {
                listener.p(code, text);
            }
        }
        /// <summary>
        /// The attachment bytes are forwarded as the same array the engine supplied.
        /// </summary>
        public virtual void OnAttachment(string name, string type, string fileName, byte[] data) {
            if (listener != null) {
                listener.s(name, type, fileName, data);
            }
        }
        public virtual void OnEncryptedData(byte[] data, string name, string value, string text, bool[] flags) {
            if (listener != null) {
                listener.d(data, name, value, text, flags);
            }
        }
        public virtual void OnDone(string text) {
            if (listener != null) {
                listener.W(text);
            }
        }
        public virtual void OnCount(int count) {
            if (listener != null) {
                listener.y(count);
            }
        }
        public virtual void OnChunk(int index, long offset, int length, byte[] data) {
            if (listener != null) {
                listener.Y(index, offset, length, data);
            }
        }
    }
}
