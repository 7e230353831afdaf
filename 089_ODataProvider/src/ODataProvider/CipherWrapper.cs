/*
 * Wraps a CipherEngine behind one method per setting and passes the engine's callbacks on to an
 * optional CipherOptions object. The constructor builds the engine and at once pushes a fixed set
 * of zero, empty and false values into it. After that, callers set mode, padding, key and IV, feed
 * data, and read results. Every call except GetOutput turns a ProtocolException from the engine
 * into an ErrorCodeException, so callers only need to catch the latter. All methods share the
 * engine field, and Dispose sets it to null, so Dispose belongs last.
 */
using System;

namespace ODataProvider {
    internal class CipherWrapper : ICipherHandler, ICipherEvents, IDisposable {
        /// <summary>
        /// Created in the constructor and released by Dispose; every other method uses it without a
        /// null check.
        /// </summary>
        private CipherEngine engine;
        private CipherOptions options;
        public CipherWrapper() : this(null) {
        }
        public CipherWrapper(CipherOptions options) : this(options, null) {
        }
        /// <summary>
        /// When owner is null, the wrapper itself is passed as the owner, so the engine always
        /// receives a non-null owner. A ProtocolException while the initial values are applied is
        /// caught here and not rethrown, so construction completes even if setup stopped partway.
        /// </summary>
        public CipherWrapper(CipherOptions options, Object owner) {
            this.options = options;
            try {
                engine = new CipherEngine(this, (owner == null ? this : owner));
                engine.y(0);
                engine.l("");
                engine.P(new byte[0]);
                engine.W(new byte[0]);
                engine.i(new byte[0]);
                engine.Wi("");
                engine.N("");
                engine.K(false);
                engine.g(0);
                engine.j(false);
            } catch (ProtocolException) {
            }
        }
        /// <summary>
        /// Setting the field to null after disposing makes a second Dispose call do nothing.
        /// </summary>
        public void Dispose() {
            if (engine != null) {
                engine.Dispose();
                engine = null;
            }
        }
        public void SetMode(int mode) {
            try {
                engine.y(mode);
            } catch (ProtocolException ex) {
                throw new ErrorCodeException(ex);
            }
        }
        /// <summary>
        /// Matching ignores case because the name is upper-cased first; for example "gcm" becomes
        /// "GCM" and selects mode 6. An ErrorCodeException from SetMode is not a ProtocolException,
        /// so it passes through this catch unchanged; only the null and unknown-name errors thrown
        /// here are converted.
        /// </summary>
        public void SetModeName(String name) {
            try {
                if (name == null) {
                    throw new ProtocolException("The Enum string value can't be null.");
                }
                switch (name.ToUpper()) {
                    case "CBC":
                        this.SetMode(0);
                        break;
                    case "ECB":
                        this.SetMode(1);
                        break;
                    case "OFB":
                        this.SetMode(2);
                        break;
                    case "CFB":
                        this.SetMode(3);
                        break;
                    case "CTS":
                        this.SetMode(4);
                        break;
                    case "8OFB":
                        this.SetMode(5);
                        break;
                    case "GCM":
                        this.SetMode(6);
                        break;
                    case "8CFB":
                        this.SetMode(7);
                        break;
                    case "CTR":
                        this.SetMode(8);
                        break;
                    case "XTS":
                        this.SetMode(9);
                        break;
                    // Any name outside the ten listed values ends here and leaves the current mode
                    // untouched.
                    default:
                        throw new ProtocolException("The Enum string value '" + name + "' is invalid.");
                }
            } catch (ProtocolException ex) {
                throw new ErrorCodeException(ex);
            }
        }
        public void SetKey(byte[] key) {
            try {
                engine.P(key);
            } catch (ProtocolException ex) {
                throw new ErrorCodeException(ex);
            }
        }
        public void SetIV(byte[] iv) {
            try {
                engine.W(iv);
            } catch (ProtocolException ex) {
                throw new ErrorCodeException(ex);
            }
        }
        public void AppendData(byte[] data) {
            try {
                engine.i(data);
            } catch (ProtocolException ex) {
                throw new ErrorCodeException(ex);
            }
        }
        public void AppendDataRange(byte[] data, int offset, int length) {
            try {
                engine.i(StringHelper.FD(data, offset, length));
            } catch (ProtocolException ex) {
                throw new ErrorCodeException(ex);
            }
        }
        public void AppendText(String text) {
            try {
                engine.i(StringEncoder.S(text, engine.IG()));
            } catch (ProtocolException ex) {
                throw new ErrorCodeException(ex);
            }
        }
        /// <summary>
        /// Unlike the other members, this call has no ProtocolException handling, so any exception
        /// from the engine reaches the caller as is.
        /// </summary>
        public byte[] GetOutput() {
            return engine.A();
        }
        public void SetPaddingMode(int mode) {
            try {
                engine.g(mode);
            } catch (ProtocolException ex) {
                throw new ErrorCodeException(ex);
            }
        }
        /// <summary>
        /// Follows the same pattern as SetModeName: the upper-cased name is mapped to a number, for
        /// example "none" to 2, and only errors raised in this method itself are converted here.
        /// </summary>
        public void SetPaddingName(String name) {
            try {
                if (name == null) {
                    throw new ProtocolException("The Enum string value can't be null.");
                }
                switch (name.ToUpper()) {
                    case "PKCS7":
                        this.SetPaddingMode(0);
                        break;
                    case "ZEROS":
                        this.SetPaddingMode(1);
                        break;
                    case "NONE":
                        this.SetPaddingMode(2);
                        break;
                    case "ANSIX923":
                        this.SetPaddingMode(3);
                        break;
                    case "ISO10126":
                        this.SetPaddingMode(4);
                        break;
                    default:
                        throw new ProtocolException("The Enum string value '" + name + "' is invalid.");
                }
            } catch (ProtocolException ex) {
                throw new ErrorCodeException(ex);
            }
        }
        public string DecodeText(string text) {
            try {
                return engine.FL(text);
            } catch (ProtocolException ex) {
                throw new ErrorCodeException(ex);
            }
        }
        public void Finish() {
            try {
                engine.Vt();
            } catch (ProtocolException ex) {
                throw new ErrorCodeException(ex);
            }
        }
        public byte[] Process(byte[] data, bool last) {
            try {
                return engine.i(data, last);
            } catch (ProtocolException ex) {
                throw new ErrorCodeException(ex);
            }
        }
        public void Flush() {
            try {
                engine.Vi();
            } catch (ProtocolException ex) {
                throw new ErrorCodeException(ex);
            }
        }
        public byte[] ProcessFinal(byte[] data, bool last) {
            try {
                return engine.W(data, last);
            } catch (ProtocolException ex) {
                throw new ErrorCodeException(ex);
            }
        }
        /// <summary>
        /// Engine callback; when no options object was given, the event is dropped.
        /// </summary>
        public virtual void OnError(int code, string description) {
            if (options != null) {
                options.A(code, description);
            }
        }
        /// <summary>
        /// Progress is forwarded the same way and ignored when options is null.
        /// </summary>
        public virtual void OnProgress(long bytesProcessed, int percent) {
            if (options != null) {
                options.Q(bytesProcessed, percent);
            }
        }
    }
}
