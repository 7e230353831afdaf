// The helpers' names that ProfileManager calls, like 088's twin (ProfileManager.Helpers.cs), one line each.
namespace ODataProvider {
    internal sealed partial class SchemaPath {
        // 088's TempFile.GetSeparator: the directory separator, as text (me.cfg and partner.cfg under the data directory)
        public static string A() { return uw().ToString(); }

        // 088's TempFile.IsAbsolute: a relative certificate store is tried under the data directory too
        public bool uO() { return System.IO.Path.IsPathRooted(path); }
    }

    internal static partial class StringHelper {
        // 088's StringUtil2.GetString (EncodePartnerDirectory's encoded name): bytes read as text (UTF-8, of which ASCII is part; the inverse of WM), as Wj
        public static string WN(byte[] data) { return Wj(data); }
    }

    /// <summary>
    /// The driver's text builder (088's TextBuffer2, over which 088's ProfileManager builds a partner directory's name):
    /// pa appends text or a character and gives the builder back, pq the text built.
    /// </summary>
    internal sealed partial class EdiValueSink {
        private readonly System.Text.StringBuilder text = new System.Text.StringBuilder();

        // 088's TextBuffer2.Append(string)
        public EdiValueSink pa(string value) { text.Append(value); return this; }

        // 088's TextBuffer2.Append(char)
        public EdiValueSink pa(char value) { text.Append(value); return this; }

        // 088's TextBuffer2.ToText (S)
        public string pq() { return text.ToString(); }
    }

    internal sealed partial class Envelope {
        // 088's CertificateHandle(storeType, store, password, subject): the certificate of a store, as JwtBuilder loads
        // one (0/1 the system store, 2/3 a PFX file or blob, 6/7 a PEM file or blob); 8/9, a certificate file or blob
        // (088's CertificateHandle(string)/(byte[]): a public certificate, PEM or DER)
        public Envelope(int storeType, string store, string password, string subject) {
            if (storeType == 8 || storeType == 9) {
                byte[] data = storeType == 8 ? System.IO.File.ReadAllBytes(store) : System.Text.Encoding.Latin1.GetBytes(store);
                string text = System.Text.Encoding.ASCII.GetString(data);
                certificate = text.Contains("-----BEGIN") ? System.Security.Cryptography.X509Certificates.X509Certificate2.CreateFromPem(text) : System.Security.Cryptography.X509Certificates.X509CertificateLoader.LoadCertificate(data);
            } else {
                certificate = JwtBuilder.Load(storeType, store, password, subject);
            }
        }
    }
}
