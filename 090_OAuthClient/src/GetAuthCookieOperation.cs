/*
 * Logs in and returns an authentication cookie together with its expiry in minutes. Exec validates
 * the inputs, then calls LoginOnPremise when the edition with spaces removed equals
 * SharePointOnPremise ignoring case, and LoginOnline otherwise. WriteOutputs turns the returned
 * pair into one pushed item. The logger field is set at the start of Exec and used inside
 * LoginOnline, so LoginOnline depends on Exec running first. A MIRORELException whose message
 * contains the SSL handshake text is rethrown wrapped in a FilterCondition.
 */
using System;
using MelmeTro;

namespace OAuthClient
{
	/// <summary>
	/// Logs the user in.
	/// </summary>
	internal class GetAuthCookieOperation : MelmeTro.MIRORELOperation , ClientContext {
		
		MelmeTro.MIRORELContext operationContext;
		/// <summary>
		/// Set at the start of Exec from the connection; LoginOnline writes the recorded exchange
		/// through it.
		/// </summary>
		EvdeFen.Sql.ILogger logger;
		
		public String Info() {
			return "";
		}

		public void Exec(MelmeTro.MIRORELContext context) {
            operationContext = context;
			
			logger = ((IConnection) operationContext.GetObject("connection")).GetLogger();

			string user = context.GetInput("user");
			string pass = context.GetInput("password");
			string siteurl = context.GetInput("siteurl");
			// Spaces are removed so that an edition typed with spaces still matches the name
			// compared at 145.
			string edition = StringUtil2.Replace(context.GetInput("edition")," ","");
			bool usesso = StringUtil2.ParseBool(context.GetInput("usesso"), false);

			// Without SSO all three inputs are required; with SSO only siteurl is checked at 138,
			// so user and password may be empty.
			if (!usesso) {
				if (StringUtil2.IsNullOrEmpty(user) || StringUtil2.IsNullOrEmpty(pass) || StringUtil2.IsNullOrEmpty(siteurl)) {
					throw ResourceStrings.CreateException("SharePoint Exception", "The user, password, or site URL cannot be empty.");
				}

			}			

			if(usesso && StringUtil2.IsNullOrEmpty(siteurl)) {
				throw ResourceStrings.CreateException("SharePoint Exception","The site URL cannot be empty.");
			}
			
			String[] values = null;

			try {
				if (StringUtil2.EqualsIgnoreCase("SharePointOnPremise",edition)) {
					values = LoginOnPremise(context, user, pass, siteurl); 
				}
				else {
					values = LoginOnline(context, user, pass,siteurl,usesso); 					
				}
			}
			catch (MelmeTro.MIRORELException ex) {
				// Only MIRORELException is inspected here; other exception types pass through
				// untouched, and a non-matching message is rethrown as is.
				if (ex.GetMessage().Contains(SslHandshakeError)) {
					throw new FilterCondition(ex);
				}
				else {
					throw;
				}
			}
			
			// Element 0 is written as the cookie and element 1 as the expiry.
			WriteOutputs(context, values[0],values[1]);
		}

		private String[] LoginOnline(MelmeTro.MIRORELContext context, string user, string pass, string siteurl, bool usesso) {
			ListItemsClient client = new ListItemsClient(this);

			RequestDispatcher.ConfigureClient(context, client);

			client.SetUsername(user);
			
			client.SetServerUrl(siteurl);
			// Settings reach the client as name=value strings through GetSetting.
			client.GetSetting("SPOnlineAuth=true");

			// The password is handed to the client through SetMethodName.
			client.SetMethodName(pass);

			string stsURL = context.GetInput("stsURL");

			if (!(StringUtil2.IsNullOrEmpty(stsURL))) {
				client.GetSetting("SPOnlineSTS=" + stsURL);
			}

			if (usesso) {
				client.GetSetting("SPOnlineSSO=true");
				client.GetSetting("FollowRedirects=1");
				// A missing authscheme becomes "none". The value is lowercased, so Negotiate or
				// KERBEROS select 5, and every other value, including none, selects 4.
				string authscheme = !StringUtil2.IsNullOrEmpty(context.GetInput("authscheme")) ? context.GetInput("authscheme").ToLower() : "none";
				if (authscheme.Equals("negotiate") || authscheme.Equals("kerberos")) {
					client.GetSetting("SPOnlineADFSAuthScheme=5");
				}
				else {
					client.GetSetting("SPOnlineADFSAuthScheme=4");
				}
			}

			if (StringUtil2.ParseBool(context.GetInput("usesystemsspi"), false)) {
			    client.GetSetting("UseSystemSSPI=True");
            }
			try {
				// The recorded exchange is logged only when a logfile input is set and
				// RecordToString returns text. Any exception here is swallowed, so logging cannot
				// stop the login.
				if (!(StringUtil2.IsNullOrEmpty(context.GetInput("logfile")))) {
					string recordToString = client.GetSetting("RecordToString");
					if (!(StringUtil2.IsNullOrEmpty(recordToString))) {
						string connId = context.GetInput("ConnectionId");
						logger.Log(2, (EvdeFen.Sql.ILogModule)LogCategory.Auth.WithLabel(connId), StringUtil2.FormatForLog(recordToString) + "\r\n");
					}
				}
			} catch (Exception) {
			}
			// The cookie and expiry are read back from the client after all the settings above and
			// returned in the order cookie, expires.
			return new String [2] {client.GetSetting("SPOnlineSecurityCookies"),client.GetSetting("SPOnlineSecurityExpires")};
		}

		private string[] LoginOnPremise(MelmeTro.MIRORELContext context, string user, string pass, string siteURL) {

			// SSOProperties is parsed as a connection string. The first pair whose Value equals
			// URNAddress or RelyingParty, ignoring case, supplies relyingParty from its Kind, and
			// the loop stops there.
			String sso = context.GetInput("SSOProperties");
	
			string relyingParty = null;

			try {
				ConnectionStringParser parser = new ConnectionStringParser(sso);
				ConnectionDescriptor pair = parser.ReadNextPair();
				while (pair != null) {
					if (StringUtil2.EqualsIgnoreCase("URNAddress", pair.Value) || StringUtil2.EqualsIgnoreCase("RelyingParty", pair.Value)) {
						relyingParty = pair.Kind;
						break;
					}
					pair = parser.ReadNextPair();
				}
			} catch (Exception ex) {
				// Parse failures are rewrapped as MIRORELException with the original exception
				// kept as the inner one.
				throw new MelmeTro.MIRORELException("SharePoint Exception", StringUtil2.GetMessage(ex), ex);
			}

			// pp copies the input item with authscheme forced to NONE, and this copy, not the
			// input item, goes to the token request.
			MelmeTro.MIRORELItem pp = context.CreateItem();
			
			pp.CopyFrom(context.GetInputItem());
	
			pp.SetAttr("authscheme", "NONE");

			string ssoLoginURL = context.GetInput("SSOLoginUrl");

			// Both checks run after parsing, so a missing SSOLoginUrl is reported before a missing
			// relying party.
			if (StringUtil2.IsNullOrEmpty(ssoLoginURL)) {
				throw new MelmeTro.MIRORELException("SharePoint Exception", "The SSOLoginUrl must be specified to use SharePoint premise ADFS Authentication.");
			}

			
			if (StringUtil2.IsNullOrEmpty(relyingParty)) {
				throw new MelmeTro.MIRORELException("SharePoint Exception", "The RelyingParty must be specified to use SharePoint premise ADFS Authentication.");
			}
                                    			
			return FederatedAuth.RequestSamlToken(user, pass, siteURL, pp, ssoLoginURL, relyingParty, ProviderUtilities.GetLogger(context));
		}

		private void WriteOutputs(MelmeTro.MIRORELContext context, string cookie, string expires) {
			context.SetOutput("cookie", cookie);
			// An empty or null expiry yields an empty expires output instead of a parse attempt.
			if (StringUtil2.IsNullOrEmpty(expires)) {
				context.SetOutput("expires", "");
			}
			else {
				// The seconds value from DateParser is divided by 60 with integer division, so
				// 5430 seconds gives 90.
				long expiresM = DateParser.Parse(expires).GetSeconds() / 60;
				context.SetOutput("expires", "" + expiresM);
			}

			context.PushItem();
		}

		/// <summary>
		/// Matched as a substring of the exception message at 153, so surrounding text in the
		/// message does not matter.
		/// </summary>
		private static readonly String SslHandshakeError = "Cannot conclude ssl handshake."; 
        
        public void OnTable(string name) {
		}

		public void OnError(int row, string message) {
		}

		public void OnColumn(int row, string column, string type, string role) {
		}
	}
}
