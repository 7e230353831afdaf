// Buffers as the base of the driver's protocol components (NtlmAuthenticator, CipherProcessor, CertificateConfig, JwtTokenProcessor,
// ... are made over it with their settings object), like its readable twin 088's EmptyBytes (the base of 088's components).
namespace ODataProvider {
    internal partial class Buffers {
        // 088's EmptyBytes(context): a component made with its settings object (no member of the base reads it)
        public Buffers(object context) {
        }

        /// <summary>hdr: the process-wide FIPS switch (SecretKeyPacket refuses ElGamal while it is set), 088's EmptyBytes.hmp.</summary>
        public static bool hdr;

        // 088's EmptyBytes.Qj: a setting asked ("Name") or set ("Name=value"); GetSetProperty (SoapSecurityProcessor.Support.cs), then ApplyProperty (CipherProcessor.Base.cs) knows them
        protected internal virtual string FL(ArgumentReader request) {
            return GetSetProperty(request);
        }
    }

    internal sealed partial class ByteBuffer2 {
        // 088's ByteBuffer2.o: the content decoded from base64 in place (NtlmAuthenticator's token received in its text form)
        public void Z() {
            byte[] decoded = System.Convert.FromBase64String(N());
            d();
            E(decoded);
        }
    }
}
