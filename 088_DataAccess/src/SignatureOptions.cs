/*
 * Extends HtmlMailBuilder with signing settings held in a CmsMessage. The setters and the listed
 * security property names are forwarded to that CmsMessage. UseTempFile is kept locally and
 * reported through IsUsingTempFile, and every other request falls through to the base class.
 */
namespace DataAccess {
    internal sealed class SignatureOptions : HtmlMailBuilder {
        public SignatureOptions(object owner, object context) : base(owner, context) {
            options = new CmsMessage(owner, context);
        }

        protected internal override bool IsUsingTempFile() {
            return useTempFile;
        }

        public void SetUseCryptoApi(bool value) {
            options.SetUseCryptoApi(value);
        }

        public void SetFromAddress(string value) {
            options.SetFromAddress(value);
        }

        public void SetPadding(string value) {
            options.SetPadding(value);
        }

        public void SetPss(bool value) {
            options.SetPss(value);
        }

        public override string GetOtherHeaders() {
            // extraHeaders starts empty. Only when it holds text is it appended to the raw headers
            // in place of the base result.
            if (extraHeaders.Length <= 0) {
                return base.GetOtherHeaders();
            }
            return GetOtherHeadersRaw() + extraHeaders;
        }

        protected internal override string HandleProperty(SettingRequest request) {
            // Setting either crypto API switch goes to both the CmsMessage and the base class, so
            // the two agree. Reads of these names go only to the CmsMessage.
            if (!request.IsGet()) {
                if (request.Is("UseCryptoAPI") || request.Is("UseInternalSecurityAPI")) {
                    options.HandleProperty(request);
                    return base.HandleProperty(request);
                }
            }
            if (request.Is("UseCryptoAPI") || (request.Is("UseInternalSecurityAPI") || (request.Is("UsePSS") || (request.Is("UseOAEP") || (request.Is("RequirePSS") || (request.Is("RequireOAEP") || (request.Is("SMIMECapabilities") || (request.Is("OAEPRSAHashAlgorithm") || (request.Is("OAEPMGF1HashAlgorithm") || request.Is("OAEPParams")))))))))) {
                return options.HandleProperty(request);
            } else if (request.Is("UseTempFile")) {
                if (request.IsGet()) {
                    // Concatenation yields the bool's text, True or False.
                    return "" + useTempFile;
                }
                useTempFile = request.GetBool();
                return "";
            }
            return base.HandleProperty(request);
        }

        internal CmsMessage options;
        private bool useTempFile;
        private string extraHeaders = "";
    }
}
