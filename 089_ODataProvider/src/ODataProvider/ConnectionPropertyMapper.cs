/*
 * Turns the properties of an ODataConnection2 into keyed entries of a DataRow2 that later HTTP
 * operations use as settings, often under different key names and with a few values rewritten.
 * After the plain copies, MapConnectionProperties calls at most one login routine, picked by
 * authscheme: SharePoint Online, SAP Business One or SAP BI Platform. These routines keep a
 * session cookie or token in _persist_ properties on the connection. The cookie expiry is stored
 * as whole minutes since the Unix epoch, and GetCookieState reads it to decide whether a new login
 * is needed. The other static methods resolve transformation flags and aggregation formula names
 * from connection properties.
 */
using EvdeFen.Sql;
using System;
using System.Data.Common;
using System.Net.Security;
using System.Security;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Linq;
using System.Xml.XPath;

namespace ODataProvider
{
    class ConnectionPropertyMapper
    {
        /// <summary>
        /// Fallback that GetAggregationFormulas returns when its AggregationFormulas branch is not
        /// taken. It is returned as this same array instance, so a caller that changes an element
        /// changes it for every later call.
        /// </summary>
        public static string[] AggregateFunctionNames = new string[] { "countdistinct", "average", "sum", "min", "max", "$count" };
        public static bool ApplyDefaultTransforms = true;
        public static bool UseDefaultTestFile = true;

        /// <summary>
        /// Every lookup goes through e.GetConnectionProperty, and each result is handed to b.Lc
        /// under a key that is often renamed, such as KerbosSPN to kerberosspn or OAuthClientId to
        /// OAuthClientID. The three Is flags are only set in the authscheme branch and only acted
        /// on near the end. By then user, password, url and the other entries are already in b,
        /// which the login routines pass on as request settings.
        /// </summary>
        public static void MapConnectionProperties(IStreamContext a, DataRow2 b, ODataConnection2 e)
        {
            // HashUtil.g receives b and e before any entry below is written.
            HashUtil.g(b, e);
            String url = "";
            bool IsSPOnline = false;
            bool IsSAPBusinessOne = false;
            bool IsSAPBIPlatform = false;
            // The guard checks both e's Url and b's current url value. A trailing $metadata is
            // found case-insensitively and cut from its last occurrence, so ".../svc/$metadata"
            // becomes ".../svc/", which is stored as both url and baseurl.
            if (!StringUtil.Nm(e.GetConnectionProperty("Url")) && StringUtil.Nm(b.Dq("url")))
            {
                url = e.GetConnectionProperty("Url");
                if (url.ToLower().EndsWith("$metadata"))
                {
                    url = url.Substring(0, url.ToLower().LastIndexOf("$metadata"));
                }
                
                b.Lc("url", url);
                b.Lc("baseurl", url);
                // Only the local copy is lowercased, after b already received the original casing.
                // This lowercased value is what GetSharePointCookie gets, and it stays "" if this
                // branch was skipped.
                url = url.ToLower();
            }

            if (!StringUtil.Nm(e.GetConnectionProperty("Password")))
            {
                b.Lc("password", e.GetConnectionProperty("Password"));
            }
            if (!StringUtil.Nm(e.GetConnectionProperty("User")))
            {
                b.Lc("user", e.GetConnectionProperty("User"));
            }
            // The SharePoint Online and both SAP schemes are passed on as authscheme NONE, because
            // the routines called at the end do their login. OAuthPassword writes no authscheme at
            // all, only OAuthGrantType PASSWORD. Any other value is copied unchanged.
            if (!StringUtil.Nm(e.GetConnectionProperty("authscheme")))
            {
                string authscheme = e.GetConnectionProperty("authscheme");
                if (StringUtil2.f(authscheme, "SHAREPOINTONLINE"))
                {
                    b.Lc("authscheme", "NONE");
                    IsSPOnline = true;
                }
                else if (StringUtil2.f(authscheme, "SAPBUSINESSONE"))
                {
                    b.Lc("authscheme", "NONE");
                    IsSAPBusinessOne = true;
                }
                else if(StringUtil2.f(authscheme, "SAPBIPLATFORM"))
                {
                    b.Lc("authscheme", "NONE");
                    IsSAPBIPlatform = true;
                }
                else if (StringUtil2.f(authscheme, "OAuthPassword"))
                {
                    b.Lc("OAuthGrantType", "PASSWORD");            
                }
                else
                {
                    b.Lc("authscheme", authscheme);
                }
            }
            if (!StringUtil.Nm(e.GetConnectionProperty("UseIdUrl")))
            {
                // useprimarykeys holds the inverse of StringUtil.Tx's reading of UseIdUrl (with
                // false as second argument), written through bool.ToString, so the stored text is
                // "True" or "False".
                b.Lc("useprimarykeys", (!StringUtil.Tx(e.GetConnectionProperty("UseIdUrl"), false)).ToString() ?? "");
            }
            if (!StringUtil.Nm(e.GetConnectionProperty("KerbosSPN")))
            {
                b.Lc("kerberosspn", e.GetConnectionProperty("KerbosSPN"));
            }
            if (!StringUtil.Nm(e.GetConnectionProperty("Charset")))
            {
                b.Lc("charset", e.GetConnectionProperty("Charset"));
            }
            if (!StringUtil.Nm(e.GetConnectionProperty("DataFormat")) && !StringUtil.TL(e.GetConnectionProperty("DataFormat"), "AUTO"))
            {
                b.Lc("format", e.GetConnectionProperty("DataFormat"));
            }

            // An explicit version other than AUTO, in any case, is written both as odataversion
            // and as _persist_detectedodataversion. Otherwise a version stored earlier under
            // _persist_detectedodataversion on e is reused, and failing that the value is "auto".
            // For example, ODataVersion "Auto" with a stored "4.0" gives odataversion "4.0".
            if (!StringUtil.Nm(e.GetConnectionProperty("ODataVersion")) && !e.GetConnectionProperty("ODataVersion").ToUpper().Equals("AUTO"))
            {
                b.Lc("odataversion", e.GetConnectionProperty("ODataVersion"));
                b.Lc("_persist_detectedodataversion", e.GetConnectionProperty("ODataVersion"));
            }
            else
            {
                if (!StringUtil.Nm(e.GetConnectionProperty("_persist_detectedodataversion")))
                {
                    b.Lc("odataversion", e.GetConnectionProperty("_persist_detectedodataversion"));
                }
                else
                {
                    b.Lc("odataversion", "auto");
                }
            }

            if (!StringUtil.Nm(e.GetConnectionProperty("OAuthAccessToken")))
            {
                b.Lc("OAuthAccessToken", e.GetConnectionProperty("OAuthAccessToken"));
            }
            if (!StringUtil.Nm(e.GetConnectionProperty("OAuthAccessTokenSecret")))
            {
                b.Lc("OAuthAccessTokenSecret", e.GetConnectionProperty("OAuthAccessTokenSecret"));
            }
            if (!StringUtil.Nm(e.GetConnectionProperty("OAuthClientId")))
            {
                b.Lc("OAuthClientID", e.GetConnectionProperty("OAuthClientId"));
            }
            if (!StringUtil.Nm(e.GetConnectionProperty("OAuthClientSecret")))
            {
                b.Lc("OAuthClientSecret", e.GetConnectionProperty("OAuthClientSecret"));
            }
            if (!StringUtil.Nm(e.GetConnectionProperty("OAuthVersion")))
            {
                b.Lc("version", e.GetConnectionProperty("OAuthVersion"));
            }
            if (!StringUtil.Nm(e.GetConnectionProperty("OAuthAuthorizationUrl")))
            {
                b.Lc("OAuthAuthorizationUrl", e.GetConnectionProperty("OAuthAuthorizationUrl"));
            }
            if (!StringUtil.Nm(e.GetConnectionProperty("OAuthAccessTokenUrl")))
            {
                b.Lc("OAuthAccessTokenUrl", e.GetConnectionProperty("OAuthAccessTokenUrl"));
            }
            if (!StringUtil.Nm(e.GetConnectionProperty("OAuthRequestTokenUrl")))
            {
                b.Lc("OAuthRequestTokenUrl", e.GetConnectionProperty("OAuthRequestTokenUrl"));
            }
            // Each comma-separated piece must contain '=' that is not its last character: "scope"
            // and "scope=" both raise the syntax error. The name is the text before the first '=',
            // so "scope=read=all" is stored as key "OAuthParam:scope". Its value comes from
            // StringUtil2.d starting just after that '='.
            if (!StringUtil.Nm(e.GetConnectionProperty("OAuthParams")))
            {
                string[] oauthparams = StringUtil.NU(e.GetConnectionProperty("OAuthParams"), ",");
                for (int i = 0; i < oauthparams.Length; i++)
                {
                    if (oauthparams[i].IndexOf("=") == -1 || oauthparams[i].IndexOf("=") == (oauthparams[i].Length - 1))
                    {
                        throw LocalizedMessages.CreateError("Connection", "Invalid parameter. Use the syntax paramname=value.");
                    }

                    String oauthparam = oauthparams[i];
                    String p1 = oauthparam.Substring(0, oauthparams[i].IndexOf("="));
                    String p2 = StringUtil2.d(oauthparam, (oauthparams[i].IndexOf("=") + 1), oauthparams[i].Length);
                    b.Lc("OAuthParam:" + p1, p2);
                }
            }
            if (!StringUtil.Nm(e.GetConnectionProperty("OAuthLaunchBrowserCmd")))
            {
                b.Lc("launch_browser_cmd", e.GetConnectionProperty("OAuthLaunchBrowserCmd"));
            }
            // GrantType is upper-cased, and skipped when the TL check on authscheme against
            // OAuthPassword holds, since that scheme already wrote OAuthGrantType PASSWORD above.
            if (!StringUtil.Nm(e.GetConnectionProperty("OAuthGrantType")) && !StringUtil.TL(e.GetConnectionProperty("authscheme"), "OAuthPassword"))
            {
                b.Lc("GrantType", (e.GetConnectionProperty("OAuthGrantType")).ToUpper());
            }
            if (!StringUtil.Nm(e.GetConnectionProperty("CallbackUrl")))
            {
                b.Lc("CallbackUrl", e.GetConnectionProperty("CallbackUrl"));
            }
            if (!StringUtil.Nm(e.GetConnectionProperty("SortColumns")))
            {
                b.Lc("sortcolumns", e.GetConnectionProperty("SortColumns"));
            }
            if (!StringUtil.Nm(e.GetConnectionProperty("UseEtags")))
            {
                b.Lc("useetags", e.GetConnectionProperty("UseEtags"));
            }
            if ( !StringUtil.Nm(e.GetConnectionProperty("_sapcookie")))
            {
                HashUtil.u(e.GetConnectionProperty("_sapcookie"), b);
            }
            if (!StringUtil.Nm(e.GetConnectionProperty("CollectionFormat")))
            {
                b.Lc("collectionformat", e.GetConnectionProperty("CollectionFormat"));
            }
            if (!StringUtil.Nm(e.GetConnectionProperty("_odataserviceurl")))
            {
                b.Lc("_odataserviceurl", e.GetConnectionProperty("_odataserviceurl"));
            }
            // A single trailing slash is dropped before the value is stored as FeedURL and
            // DirectURL: "a/b/" becomes "a/b", while "a/b//" keeps one slash.
            if (!StringUtil.Nm(e.GetConnectionProperty("FeedURL")))
            {
                String sUrl = e.GetConnectionProperty("FeedURL");
                if (sUrl.EndsWith("/"))
                {
                    sUrl = sUrl.Substring(0, sUrl.Length - 1);
                }
                b.Lc("FeedURL", sUrl);
                b.Lc("DirectURL", sUrl);
            }
                

            // A null User or Password is passed as "", so GetSharePointCookie's own check raises
            // its error. The returned cookie is split at its first '=', so "n=v=1" gives name "n"
            // and value "v=1". A cookie without '=' is not applied, and usesponlineauth is then
            // not written.
            if (IsSPOnline)
            {
                String cookie = GetSharePointCookie(e.GetConnectionProperty("User") == null ? "" : e.GetConnectionProperty("User"), e.GetConnectionProperty("Password") == null ? "" : e.GetConnectionProperty("Password"), url, e, b);
                if(!StringUtil.Nm(cookie) && cookie.IndexOf('=') > -1)
                {
                    HashUtil.W(b, cookie.Substring(0, cookie.IndexOf('=')), cookie.Substring(cookie.IndexOf('=') + 1));
                    b.Lc("usesponlineauth", "true");
                }
            }
            else if (IsSAPBusinessOne)
            {
                ApplySapB1Auth(a, e, b);
            }
            else if (IsSAPBIPlatform)
            {
                ApplySapBiAuth(a, e, b);
            }
        
            if (!StringUtil.Nm(e.GetConnectionProperty("SupportsExpand")))
            {
                b.Lc("supportsexpand", e.GetConnectionProperty("SupportsExpand"));
            }

            if (!StringUtil.Nm(e.GetConnectionProperty("UseLowercaseForBearerToken")))
            {
                b.Lc("UseLowerCaseForBearerToken", e.GetConnectionProperty("UseLowercaseForBearerToken"));
            }

            if (!StringUtil.Nm(e.GetConnectionProperty("UseDotNETSpaceEscape")))
            {
                b.Lc("UseDotNETSpaceEscape", e.GetConnectionProperty("UseDotNETSpaceEscape"));
            }

            // Written on every call, unlike the guarded entries above, with "true" as
            // StringUtil.Tf's second argument.
            b.Lc("EnableAtomicBatchOperations", StringUtil.Tf(e.GetConnectionProperty("EnableAtomicBatchOperations"), "true"));
        }

        /// <summary>
        /// Precedence: an explicit authcookie property wins. Otherwise GetCookieState chooses
        /// between a new login through SharePointAuthenticator.W and the cached _persist_cookie. A
        /// new non-empty cookie is cached on conn together with its expiry, so later connections
        /// inside that window skip the login. The "user and password must be specified" error is
        /// raised before any of this.
        /// </summary>
        public static String GetSharePointCookie(String sUserName, String sPass, String url, ODataConnection2 conn, DataRow2 connection)
        {
            if (StringUtil.Nm(sUserName) || StringUtil.Nm(sPass))
            {
                throw LocalizedMessages.CreateError("Connection", "A user and password must be specified to use SharePoint Online Authentication.");
            }

            String sAuthCookie = "";
            if (!StringUtil.Nm(conn.GetConnectionProperty("authcookie")))
            {
                sAuthCookie = conn.GetConnectionProperty("authcookie");
            }
            else if (GetCookieState(conn).Equals("old"))
            {
                sAuthCookie = SharePointAuthenticator.W(sUserName, sPass, url, StringUtil.Tf(conn.GetConnectionProperty("SharepointSSODomain"), ""), conn.GetBoolProperty("SharepointUseSSO", false), connection, conn.GetLogger());
                if (!StringUtil.Nm(sAuthCookie))
                {
                    conn.SetConnectionProperty("_persist_expires", "" + GetCookieExpiryMinutes(conn));
                    conn.SetConnectionProperty("_persist_cookie", sAuthCookie);
                }
            }
            else
            {
                sAuthCookie = conn.GetConnectionProperty("_persist_cookie");
            }

            return sAuthCookie;
        }


        /// <summary>
        /// Logs on to the BI Platform REST service and caches the result in _persist_sapbotoken, so
        /// later calls only add the header. The logon runs only when the guard on
        /// _persist_sapbotoken, User and Password passes. originalConn serves as the request
        /// settings: its url is pointed at the logon service, a GET fetches the logon form, and
        /// that form's auth value is sent back in a POST. Afterwards postdata and url are handed to
        /// Dh.
        /// </summary>
        public static void ApplySapBiAuth(IStreamContext hDrv, ODataConnection2 conn, DataRow2 originalConn)
        {
            if (StringUtil.Nm(conn.GetConnectionProperty("_persist_sapbotoken")) && !StringUtil.Nm(conn.GetConnectionProperty("User")) && !StringUtil.Nm(conn.GetConnectionProperty("Password")))
            { 
                //We need to construct the URL of the logon service
                String url = null;
                try
                {
                    Uri tempUri = new Uri(conn.GetConnectionProperty("Url"));
                    // Only scheme, host and port of Url are kept, so any service path is replaced
                    // by /biprws/logon/long. Uri.Port supplies the scheme default, such as 443 for
                    // https, when Url names no port. A malformed Url surfaces as a
                    // ConnectorException with code 500.
                    url = tempUri.Scheme + "://" + tempUri.Host + ":" + tempUri.Port + "/" + "biprws/logon/long";
                }
                catch (Exception e)
                {
                    throw new ConnectorException("500", StringUtil.CJ(e));
                }
                originalConn.Lc("url", url);

                DataRow2[] responseTempTbl = hDrv.LV(new HttpGetOperation(), originalConn);
                String sContent = null;
                string auth = null;
                if (responseTempTbl != null && responseTempTbl.Length > 0)
                {
                    sContent = (responseTempTbl[0]).Dq("content");

                    if (!StringUtil.Nm(sContent) && sContent.IndexOf("<attr name=\"auth\"") > -1)
                    {
                        // The value is taken between the first '>' after the attr tag and the
                        // first "</" after it, so a fragment with ">abc</attr>" yields abc.
                        auth = sContent.Substring(sContent.IndexOf("<attr name=\"auth\""));
                        auth = StringUtil2.d(auth, auth.IndexOf('>') + 1, auth.IndexOf("</"));
                    }
                }

                if(auth != null)
                {
                    // User and password go through SecurityElement.Escape so characters such as <
                    // or & keep the XML well formed. The auth value from the server is inserted as
                    // received.
                    String logonXml = StringUtil.rd("<attrs xmlns=\"http://www.sap.com/rws/bip\">" +
                        "  <attr name=\"userName\" type=\"string\">{0}</attr>" +
                        "  <attr name=\"password\" type=\"string\">{1}</attr>" +
                        "  <attr name=\"auth\" type=\"string\">{2}</attr>" +
                        "</attrs>", SecurityElement.Escape(conn.GetConnectionProperty("User")), SecurityElement.Escape(conn.GetConnectionProperty("Password")), auth);

                    originalConn.Lc("postdata", logonXml);

                    responseTempTbl = hDrv.LV(new HttpPostCommand(), originalConn);

                    if (responseTempTbl != null && responseTempTbl.Length > 0)
                    {
                        sContent = (responseTempTbl[0]).Dq("content");

                        if (!StringUtil.Nm(sContent) && sContent.IndexOf("<attr name=\"LogonToken\"") > -1)
                        {
                            string logonToken = sContent.Substring(sContent.IndexOf("<attr name=\"LogonToken\""));
                            logonToken = StringUtil2.d(logonToken, logonToken.IndexOf(">") + 1, logonToken.IndexOf("</"));

                            // A token is cached only when the response contains a LogonToken attr.
                            // Otherwise nothing is persisted and the header below is not added.
                            conn.SetConnectionProperty("_persist_sapbotoken", logonToken);
                        }
                    }
                }

                originalConn.Dh("postdata");
                originalConn.Dh("url");
            }

            // Runs whether the token was just obtained or cached earlier. The header name and
            // value are passed to Le as a pair.
            if (!StringUtil.Nm(conn.GetConnectionProperty("_persist_sapbotoken")))
            {
                originalConn.Le("header:name", "X-SAP-LogonToken");
                originalConn.Le("header:value", conn.GetConnectionProperty("_persist_sapbotoken"));
            }
        }

        /// <summary>
        /// SAPCompanyDB takes precedence over CompanyDB, and sAuthCookie here holds that company
        /// database name. The cookie text from GetSapB1Cookie is handed to StringUtil.TO with
        /// "\r\n". Each resulting piece is split at its first '=', so "s=abc" gives "s" and "abc"
        /// for HashUtil.W.
        /// </summary>
        public static void ApplySapB1Auth(IStreamContext d, ODataConnection2 conn, DataRow2 c)
        {
            String sAuthCookie = !StringUtil.Nm(conn.GetConnectionProperty("SAPCompanyDB")) ? conn.GetConnectionProperty("SAPCompanyDB") : conn.GetConnectionProperty("CompanyDB");

            String[] sCookies = StringUtil.TO(GetSapB1Cookie(conn.GetConnectionProperty("User") == null ? "" : conn.GetConnectionProperty("User"), conn.GetConnectionProperty("Password") == null ? "" : conn.GetConnectionProperty("Password"), sAuthCookie, conn, c, d), true, "\r\n");

            for (int i = 0; i < sCookies.Length; i++)
            {
                HashUtil.W(c, sCookies[i].Substring(0, sCookies[i].IndexOf('=')), sCookies[i].Substring(sCookies[i].IndexOf('=') + 1));
            }
        }

        /// <summary>
        /// Uses the same precedence as GetSharePointCookie and also requires a company database.
        /// For a new login it sends a LogoutRequest when _persist_cookie is non-null, puts
        /// companydb into connection and runs a CookieLoginRequest. The cookie text is read from
        /// the first response row's cookies value and cached along with its expiry.
        /// </summary>
        public static String GetSapB1Cookie(String sUserName, String sPass, String sCompanyDB, ODataConnection2 conn, DataRow2 connection, IStreamContext tempDataSource)
        {
            if (StringUtil.Nm(sUserName) || StringUtil.Nm(sPass) || StringUtil.Nm(sCompanyDB))
            {
                throw ResourceResolver.CreateError("Connection", "A user, password, and SAP company must be spedified to connect to SAP Business One.");
            }

            String sAuthCookie = null;
            if (!StringUtil.Nm(conn.GetConnectionProperty("authcookie")))
            {
                sAuthCookie = conn.GetConnectionProperty("authcookie");
            }
            else if (GetCookieState(conn).Equals("old"))
            {
                if (conn.GetConnectionProperty("_persist_cookie") != null)
                {
                    tempDataSource.LV(new LogoutRequest(), connection);
                }
                connection.Lc("companydb", sCompanyDB);
                DataRow2[] respTempTbl = tempDataSource.LV(new CookieLoginRequest(), connection);

                if (respTempTbl.Length > 0 && respTempTbl[0].Dq("cookies") != null)
                {
                    sAuthCookie = respTempTbl[0].Dq("cookies");
                }

                if (!StringUtil.Nm(sAuthCookie))
                {
                    conn.SetConnectionProperty("_persist_expires", "" + GetCookieExpiryMinutes(conn));
                    conn.SetConnectionProperty("_persist_cookie", sAuthCookie);
                }
            }
            else
            {
                sAuthCookie = conn.GetConnectionProperty("_persist_cookie");
            }

            return sAuthCookie;
        }

        /// <summary>
        /// 1440 minutes (one day) in general, and 30 when authscheme passes the TL check against
        /// SAPBUSINESSONE.
        /// </summary>
        public static int GetSessionTimeoutMinutes(ODataConnection2 a)
        {
            int result = 1440;
            if (StringUtil.TL("SAPBUSINESSONE", a.GetConnectionProperty("authscheme")))
            {
                result = 30;
            }
            return result;
        }

        /// <summary>
        /// Gives the absolute expiry as whole minutes since the Unix epoch: the current epoch
        /// minute count plus the timeout, with the cast dropping fractional minutes. With a current
        /// count of M and the SAP Business One default this is M + 30. A given SPCookie value
        /// replaces the default minutes through GetIntProperty.
        /// </summary>
        public static long GetCookieExpiryMinutes(ODataConnection2 a)
        {
            int num = GetSessionTimeoutMinutes(a);
            if (!StringUtil.Nm(a.GetConnectionProperty("SPCookie")))
            {
                num = a.GetIntProperty("SPCookie", num);
            }
            DateTime utcNow = DateTime.UtcNow;
            utcNow = utcNow.AddMinutes(num);
            long ticks = utcNow.Ticks;
            utcNow = new DateTime(1970, 1, 1);

            return (long)(TimeSpan.FromTicks(ticks - utcNow.Ticks)).TotalMinutes;
        }

        /// <summary>
        /// Returns "new" only when both _persist_expires and _persist_cookie are stored and the
        /// expiry lies more than 30 minutes beyond the current epoch minute; callers then reuse the
        /// cached cookie. Any other case is "old", which makes callers log in again. An expiry 1440
        /// minutes ahead gives "new", while one 20 minutes ahead gives "old". long.Parse throws on
        /// a non-numeric _persist_expires.
        /// </summary>
        public static string GetCookieState(ODataConnection2 a)
        {
            String loginUsing = "old";
            if (!StringUtil.Nm(a.GetConnectionProperty("_persist_expires")) && !StringUtil.Nm(a.GetConnectionProperty("_persist_cookie")))
            {
                long sqlTime = long.Parse(a.GetConnectionProperty("_persist_expires"));
                long javaTime = (long)TimeSpan.FromTicks(DateTime.UtcNow.Ticks - (new DateTime(1970, 1, 1)).Ticks).TotalMinutes;

                if ((sqlTime - javaTime) > 30)
                {
                    loginUsing = "new";
                }
                else
                {
                    loginUsing = "old";
                }
            }
            return loginUsing;
        }

        /// <summary>
        /// Only when the TL checks against "All" and "Off" don't decide is the lowercased text
        /// searched for "aggregate": "Aggregate,Filter" gives true, and "Filter" gives false.
        /// </summary>
        private static bool IsTransformEnabled(String param)
        {
            if (StringUtil.TL(param, "All"))
            {
                return true;
            }
            else if (StringUtil.TL(param, "Off"))
            {
                return false;
            }
            else if (param.ToLower().Contains("aggregate"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// An ApplyTransformations value decides through IsTransformEnabled. Without it,
        /// MetadataParser.Invoke is applied to HTTPTestFile when that is set, and to sCurrQuery
        /// otherwise. ResolveTransformFlagW and ResolveTransformFlagE follow the same order but
        /// call IsGroupableEntry and SetODataVersion instead.
        /// </summary>
        public static bool ResolveTransformFlagS(IDataConnection c, String sCurrQuery)
        {
            String query = c.GetConnectionProperty("ApplyTransformations");
            if (!StringUtil.Nm(query))
            {
                return IsTransformEnabled(query);
            }
            else if (!StringUtil.Nm(c.GetConnectionProperty("HTTPTestFile")))
            {
                return MetadataParser.Invoke(c.GetConnectionProperty("HTTPTestFile"));
            }
            else
            {
                return MetadataParser.Invoke(sCurrQuery);
            }
        }

        public static bool ResolveTransformFlagW(IDataConnection c, String sCurrQuery)
        {
            String query = c.GetConnectionProperty("ApplyTransformations");
            if (!StringUtil.Nm(query))
            {
                return IsTransformEnabled(query);
            }
            else if (!StringUtil.Nm(c.GetConnectionProperty("HTTPTestFile")))
            {
                return MetadataParser.IsGroupableEntry(c.GetConnectionProperty("HTTPTestFile"));
            }
            else
            {
                return MetadataParser.IsGroupableEntry(sCurrQuery);
            }
        }

         public static bool ResolveTransformFlagE(IDataConnection c, String sCurrQuery)
        {
            String query = c.GetConnectionProperty("ApplyTransformations");
            if (!StringUtil.Nm(query))
            {
                return IsTransformEnabled(query);
            }
            else if (!StringUtil.Nm(c.GetConnectionProperty("HTTPTestFile")))
            {
                return MetadataParser.SetODataVersion(c.GetConnectionProperty("HTTPTestFile"));
            }
            else
            {
                return MetadataParser.SetODataVersion(sCurrQuery);
            }
        }

        /// <summary>
        /// The configured AggregationFormulas list, passed through StringUtil.Nb with true, takes
        /// precedence over AggregateFunctionNames.
        /// </summary>
        public static String[] GetAggregationFormulas(IDataConnection c)
        {
            if (!StringUtil.Nm(c.GetConnectionProperty("AggregationFormulas")))
            {
                return StringUtil.Nb(c.GetConnectionProperty("AggregationFormulas"), true);
            }
            
            return AggregateFunctionNames;
        }
    }
}
