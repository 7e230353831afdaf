/*
 * Gives an ImapClient subclass the same CMS settings as the mail builder. Named security options,
 * plus NormalizeMIC, are answered by a CmsMessage. Setting either crypto API switch updates both
 * the CmsMessage and the base client.
 */
namespace DataAccess {
    internal sealed class SignatureWriter : ImapClient {
        public SignatureWriter(object owner, object context) : base(owner, context) {
            options = new CmsMessage(owner, context);
        }

        public void SetContent(string value) {
            // The value is forwarded unchanged, and no copy is kept here.
            options.SetPadding(value);
        }

        protected internal override string HandleOption(SettingRequest request) {
            if (!request.IsGet()) {
                if (request.Is("UseCryptoAPI") || request.Is("UseInternalSecurityAPI")) {
                    options.HandleProperty(request);
                    return base.HandleOption(request);
                }
            }
            if (request.Is("UseCryptoAPI") || (request.Is("UseInternalSecurityAPI") || (request.Is("UsePSS") || (request.Is("UseOAEP") || (request.Is("RequirePSS") || (request.Is("RequireOAEP") || (request.Is("OAEPRSAHashAlgorithm") || (request.Is("OAEPMGF1HashAlgorithm") || (request.Is("OAEPParams") || request.Is("NormalizeMIC")))))))))) {
                return options.HandleProperty(request);
            }
            return base.HandleOption(request);
        }

        internal CmsMessage options;
    }
}
