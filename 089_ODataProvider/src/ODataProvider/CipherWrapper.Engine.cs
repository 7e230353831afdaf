namespace ODataProvider {
    // 088's ICipher: the wrapper's interface (CipherWrapper declares it; no caller names a member of it)
    internal interface ICipherHandler {
    }

    // 088's ICipherEvents: the engine's events as the wrapper takes them; they are CipherProcessor's ProgressReporter
    // (qs an error, qx the progress) under the wrapper's names
    internal interface ICipherEvents : ProgressReporter {
        void OnError(int code, string description);

        void OnProgress(long bytesProcessed, int percent);

        void ProgressReporter.qs(int code, string message) { OnError(code, message); }

        void ProgressReporter.qx(long bytesProcessed, int percent) { OnProgress(bytesProcessed, percent); }
    }

    // 088's ICipherListener: the wrapper's listener, told each engine event (A an error, Q the progress)
    internal interface CipherOptions {
        void A(int code, string description);

        void Q(long bytesProcessed, int percent);
    }

    // 088's TextEncoder2: a text as bytes in a charset, UTF-8 without one
    internal static class StringEncoder {
        public static byte[] S(string text, string charset) {
            return string.IsNullOrEmpty(charset) ? System.Text.Encoding.UTF8.GetBytes(text ?? "") : StringHelper.Sj(text, charset);
        }
    }

    /// <summary>
    /// The AES engine CipherWrapper wraps (088's ZeroModeStream for its BlockCipher): CipherProcessor with algorithm 0 (AES),
    /// made with the wrapper as the owner that hears its events and the wrapper's owner as its settings, under the names the
    /// wrapper calls. The wrapper's defaults give the setters in this order: the mode, the input file, the key, the IV, the
    /// data, the key password, the output file, the overwrite flag, the padding and the hex flag (EncryptedDataEncoding 2).
    /// </summary>
    internal sealed class CipherEngine : CipherProcessor, System.IDisposable {
        public CipherEngine(ICipherEvents events, object settings) : base(events, settings, 0) { }

        // 088's ZeroModeStream.D: the mode (CipherProcessor's codes)
        public void y(int mode) { SetCipherMode(mode); }

        // 088's ZeroModeStream.C: the padding
        public void g(int padding) { SetPaddingMode(padding); }

        // 088's ZeroModeStream.E: the input file
        public void l(string path) { SetInputFileName(path); }

        // 088's ZeroModeStream.a: the key
        public void P(byte[] key) { SetKey(key); }

        // 088's ZeroModeStream.T: the IV
        public void W(byte[] iv) { SetIv(iv); }

        // 088's ZeroModeStream.U: the data of a whole run
        public void i(byte[] data) { SetKeyMaterial(data); }

        // 088's ZeroModeStream.Ia: the key password
        public void Wi(string password) { SetKeyPassword(password); }

        // 088's ZeroModeStream.g: the output file
        public void N(string path) { SetOutputFileName(path); }

        // 088's ZeroModeStream.S: whether an output file may be overwritten
        public void K(bool overwrite) { SetOverwriteOutput(overwrite); }

        // 088's ZeroModeStream.J: whether the encrypted data is hex text
        public void j(bool useHex) { SetEncodingEnabled(useHex); }

        // 088's ZeroModeStream.LX: the charset of the texts given; none is set, so the default encoding
        public string IG() { return ""; }

        // 088's ZeroModeStream.D(): the output of the last whole run
        public byte[] A() { return GetResult(); }

        // 088's ZeroModeStream.Qj: a setting "Name=value", or "Name" asked
        public string FL(string setting) { return FL(new ArgumentReader(setting)); }

        // the whole data (or input file) encrypted into the output (or output file)
        public void Vt() { EncryptStream(); }

        // the whole data (or input file) decrypted
        public void Vi() { DecryptStream(); }

        // 088's ZeroModeStream.f: the next chunk encrypted; the last one closes the padding
        public byte[] i(byte[] data, bool last) { return Encrypt(data, last); }

        // 088's ZeroModeStream.V: the next chunk decrypted
        public byte[] W(byte[] data, bool last) { return Decrypt(data, last); }

        // 088's ZeroModeStream.Dispose: the state dropped and open streams closed
        public void Dispose() { ReinitializeState(); }
    }
}
