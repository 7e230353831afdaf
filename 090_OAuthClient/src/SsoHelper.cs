/*
 * Static helpers shared by the SSO authenticators. They map the configured provider name to an
 * AuthSchemeKind and back, copy SSOProperties pairs into an item's attributes, and extract a SAML
 * response from raw HTTP text.
 */
using System;
using EvdeFen.Sql;

namespace OAuthClient {
    // Holds all helpers.
    internal class SsoHelper {
        private SsoHelper() {
        }
        /// <summary>
        /// The provider name comes from SsoSettings.GetSsoProviderName, and names are compared with
        /// StringUtil2.kC. PingFederate maps to IDP, and any unrecognised name gives NONE.
        /// </summary>
        public static AuthSchemeKind GetSsoScheme(IDataConnection dataConnection) {
            var connProps = new SsoSettings(dataConnection);
            string idpType = connProps.GetSsoProviderName();

            AuthSchemeKind result = AuthSchemeKind.NONE;
            if (!StringUtil2.Tk(idpType)) {
                if (StringUtil2.kC(idpType, "OKTA")) {
                    result = AuthSchemeKind.OKTA;
                }
                else if (StringUtil2.kC(idpType, "ADFS")) {
                    result = AuthSchemeKind.ADFS;
                }
                else if (StringUtil2.kC(idpType, "AzureAD")) {
                    result = AuthSchemeKind.AzureAD;
                }
                else if (StringUtil2.kC(idpType, "OneLogin")) {
                    result = AuthSchemeKind.OneLogin;
                }
                else if (StringUtil2.kC(idpType, "PingFederate")) {
                    result = AuthSchemeKind.IDP;
                }
                else if (StringUtil2.kC(idpType, "CyberArk")) {
                    result = AuthSchemeKind.CyberArk;
                }
            }

            return result;
        }

        /// <summary>
        /// Inverse of GetSsoScheme for the six named kinds, so IDP yields PingFederate; NONE and
        /// any other kind give an empty string.
        /// </summary>
        public static string GetSchemeName(AuthSchemeKind scheme) {
            string result = "";
            if(scheme == AuthSchemeKind.OKTA) {
                result = "OKTA";
            }
            else if (scheme == AuthSchemeKind.ADFS) {
                result = "ADFS";
            }
            else if (scheme == AuthSchemeKind.AzureAD) {
                result = "AzureAD";
            }
            else if (scheme == AuthSchemeKind.OneLogin) {
                result = "OneLogin";
            }
            else if (scheme == AuthSchemeKind.IDP) {
                result = "PingFederate";
            }
            else if (scheme == AuthSchemeKind.CyberArk) {
                result = "CyberArk";
            }
            return result;
        }


        //
        // Allows adding any custom attributes, available in SSOProperties, through the
        // custom attributes list in SSO connection configurations. 
        //
        public static void ApplySsoProperties(IDataConnection miroRelContext, MelmeTro.MIRORELItem mirorelItem) {

            // Each parsed pair is written to the item with pair.Name as the attribute name and
            // pair.Kind as the value, in the order read; any parse failure is rethrown as
            // MIRORELException with the original exception as inner exception.
            if (!StringUtil2.Tk(miroRelContext.GetConnectionProperty("SSOProperties"))) {
                try {
                    ConnectionStringParser _SSOPropertyParser = new ConnectionStringParser(miroRelContext.GetConnectionProperty("SSOProperties"));
                    ConnectionDescriptor pair;
                    while ((pair = _SSOPropertyParser.ReadNextPair()) != null) {
                        mirorelItem.SetAttr(pair.Name, pair.Kind);
                    }
                }
                catch (System.Exception e) {
                    throw new MelmeTro.MIRORELException("", StringUtil2.wZ(e), e);
                }
            }
        }

        public static string DecodeSamlResponse(String str) {
            return new SamlResponseScraper().ReadSamlResponse(str);
        }
    }
}
