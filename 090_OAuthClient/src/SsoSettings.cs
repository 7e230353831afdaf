/*
 * Resolves SSO settings by name, looking first in the parsed SSOProperties connection property and
 * then, where the caller asks, in the connection's own properties. The constructor parses
 * SSOProperties once into a case-insensitive dictionary. The getters layer fixed key lists and
 * defaults over ResolveSetting.
 */
using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace OAuthClient {
    //
    // Reads SSO settings from the SSOProperties connection property, falling back to connection properties.
    //
    internal class SsoSettings {
        private readonly IDataConnection dataConnection = null;
        /// <summary>
        /// Keys compare with StringComparer.CurrentCultureIgnoreCase, so IdpUrl and idpurl name the
        /// same setting.
        /// </summary>
        private readonly ColumnGroups<string, string> dictionary = new ColumnGroups<string, string>((IComparer<string>)StringComparer.CurrentCultureIgnoreCase);

        public SsoSettings(IDataConnection dataConnection) {
            try {
                this.dataConnection = dataConnection;
                String ssoProperties = dataConnection.GetConnectionProperty("SSOProperties");
                if (!StringUtil2.Tk(ssoProperties)) {
                    ConnectionStringParser parser = new ConnectionStringParser(ssoProperties);
                    ConnectionDescriptor pair;
                    while ((pair = parser.ReadNextPair()) != null) {
                        // A pair with a null name is skipped, and for repeated names the first one
                        // wins: if SSOUser and ssouser both appear, only the first value is kept.
                        // A null value is stored as an empty string, after the \s+ pattern with an
                        // empty replacement is applied through StringUtil2.EL.
                        if (pair.Value == null || dictionary.ContainsKey(pair.Value))
                            continue;

                        String value = pair.Kind == null ? "" : pair.Kind;
                        value = StringUtil2.EL(value, "\\s+", "");
                        dictionary.nL(pair.Value, value);
                    }
                }
            }
            catch (System.Exception ex) {
                // Any parse failure is rethrown as MIRORELException with the original exception
                // inside.
                throw new MelmeTro.MIRORELException("", StringUtil2.wZ(ex), ex);
            }
        }

        public String GetAnySetting(String[] strArr) {
            return GetFirstSetting(strArr, null, false);
        }

        /// <summary>
        /// Keys are tried in order, and the first one that resolves to a value for which
        /// StringUtil2.Tk does not hold is returned; defaultValue comes back only when every key
        /// fails.
        /// </summary>
        public String GetFirstSetting(String[] strArr, String defaultValue, bool attemptConnection) {
            foreach (String key in strArr) {
                string locatedValue = GetOptionalSetting(key, attemptConnection);
                if (!StringUtil2.Tk(locatedValue))
                    return locatedValue;
            }
            return defaultValue;
        }

        public String GetSettingOrNull(String str) {
            return ResolveSetting(str, null, false);
        }

        public String GetOptionalSetting(String str, bool attemptConnection) {
            return ResolveSetting(str, null, attemptConnection);
        }

        public String GetSettingOrDefault(String str, String defaultValue) {
            return ResolveSetting(str, defaultValue, false);
        }

        public String ResolveSetting(String str, String defaultValue, bool attemptConnection) {
            // The dictionary wins over the connection, which is consulted only when
            // attemptConnection is true. For example, with MFAPassCode absent from SSOProperties,
            // GetMfaPassCode returns the connection's MFAPassCode, or an empty string if that too
            // fails the check.
            if (dictionary.ContainsKey(str) && !StringUtil2.Tk(dictionary.bs(str)))
                return dictionary.bs(str);

            if (attemptConnection && !StringUtil2.Tk(dataConnection.GetConnectionProperty(str)))
                return dataConnection.GetConnectionProperty(str);

            return defaultValue;
        }

        public String GetMfaPassCode() {
            return this.ResolveSetting("MFAPassCode", "", true);
        }


        public bool GetRememberDevice() {
            // true is given to StringUtil2.kd as the default, and the setting may also come from
            // the connection properties.
            return StringUtil2.kd(GetOptionalSetting("MFARememberDevice", true), true);
        }

        public String GetSsoProviderName() {
            String text = null;
            String[] array = new string[]{"IdpName", "IdProvider", "SSOProvider", "IdPType"};
            foreach (string text2 in array) {
                // SSOProvider is consulted only when the usesso connection property converts to
                // true through StringUtil2.kd, with false as its default. The other three names
                // are tried in turn, each also against the connection properties. If none gives a
                // value, the authscheme property is returned.
                if (!text2.Equals("SSOProvider") || StringUtil2.kd(dataConnection.GetConnectionProperty("usesso"), false)) {
                    string text3 = GetOptionalSetting(text2, true);
                    if (!StringUtil2.Tk(text3)) {
                        text = text3;
                        break;
                    }
                }
            }

            if (StringUtil2.Tk(text))
                text = dataConnection.GetConnectionProperty("authscheme");

            return text;
        }

        public String GetUserName() {
            String[] keys = { "IdpSystemUserName", "SSOUser", "IdpUser" };
            // The user connection property is the default, returned when none of the three keys
            // gives a value; GetPassword does the same with the password property.
            return this.GetFirstSetting(keys, dataConnection.GetConnectionProperty("user"), true);
        }

        public String GetPassword() {
            String[] keys = { "IdpSystemPassword", "SSOPassword", "IdPPassword" };
            return this.GetFirstSetting(keys, dataConnection.GetConnectionProperty("password"), true);
        }

        public String GetLoginUrl(AuthSchemeKind idpType) {
            string[] keys;
            // Okta accepts its embed-link names before IdpUrl, while every other scheme uses
            // IdpUrl only; all schemes fall back to the SSOLoginUrl connection property.
            if (idpType == AuthSchemeKind.OKTA)
                keys = new string[] { "OktaAppEmbedLink", "AppEmbedLink", "IdpUrl" };
            else
                keys = new string[] { "IdpUrl" };

            return GetFirstSetting(keys, dataConnection.GetConnectionProperty("SSOLoginUrl"), true);
        }
    }
}
