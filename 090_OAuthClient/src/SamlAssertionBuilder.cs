/*
 * Obtains a token through the context by running AssertionBridgeOperation with itself as the
 * callback, then wraps the returned base64 SAML assertion in a SAML 2.0 Response. FireItem
 * receives the resulting item and stores the access token, refresh token and expiry that the
 * getters return after Authenticate.
 */
using EvdeFen.Sql;
using System;

namespace OAuthClient
{
	internal partial class SamlAssertionBuilder : AuthenticatorBase, MelmeTro.MIRORELCallback
	{
		private string accessToken;
		private string refreshToken;
		private string expiresIn;
		private MelmeTro.MIRORELItem inputItem;
		private IDataConnection connection;
		private readonly bool wrapAssertion = true;
		public string Authenticate(MelmeTro.MIRORELContext context)
		{
			this.connection = (IDataConnection)context.GetObject("connection");
			// A preset inputItem takes precedence over the context's input item.
			context.Call(new SamlAssertionBuilder.AssertionBridgeOperation(), (this.inputItem != null) ? this.inputItem : context.GetInputItem(), this);
			return this.accessToken;
		}
		public void FireItem(MelmeTro.MIRORELItem item)
		{
			string attr = item.GetAttr("oauthaccesstoken");
			// wrapAssertion is always true here, so the token is always wrapped.
			this.accessToken = (this.wrapAssertion ? this.BuildSamlResponse(attr) : attr);
			this.refreshToken = item.GetAttr("oauthrefreshtoken");
			this.expiresIn = item.GetAttr("expiresin");
		}
		public string GetRefreshToken()
		{
			return this.refreshToken;
		}
		public string GetExpiresIn()
		{
			return this.expiresIn;
		}
		private string BuildSamlResponse(string encodedAssertion)
		{
			string assertion = StringUtil2.DecodeBase64(encodedAssertion);
			StreamClient reader = new StreamClient();
			reader.SetBlocking(true);
			reader.Append(assertion);
			reader.SetTitle("/Assertion/Issuer");
			string issuer = reader.GetHint();
			reader.SetTitle("/Assertion/Subject/SubjectConfirmation/SubjectConfirmationData");
			string destination = GetAttributeValue(reader, "Recipient");
			reader.SetTitle("/Assertion");
			string issueInstant = GetAttributeValue(reader, "IssueInstant");
			// When HTTPTestFile is set the fixed ID guid is used; otherwise each call gets a new
			// GUID. Either way the ID is prefixed with an underscore.
			string responseId = !StringUtil2.IsNullOrEmpty(this.connection.GetConnectionProperty("HTTPTestFile")) ? "guid" : StringUtil2.NewGuid();
			// Issuer, Destination and IssueInstant are copied from the assertion and the status is
			// Success. The decoded assertion is embedded unchanged before the whole response is
			// encoded again.
			return StringUtil2.EncodeBase64("<samlp:Response ID=\"_" + responseId + "\" Version=\"2.0\" IssueInstant=\"" + issueInstant + "\" Destination=\"" + destination + "\" xmlns:samlp=\"urn:oasis:names:tc:SAML:2.0:protocol\"><Issuer xmlns=\"urn:oasis:names:tc:SAML:2.0:assertion\">" + issuer + "</Issuer><samlp:Status><samlp:StatusCode Value=\"urn:oasis:names:tc:SAML:2.0:status:Success\"/></samlp:Status>" + assertion + "</samlp:Response>");
		}
		private static string GetAttributeValue(StreamClient reader, string name)
		{
			for(int i = 0; i<reader.GetHeaderCount(); i++)
			{
				if(StringUtil2.EqualsIgnoreCase(name, reader.GetHeaderName(i)))
				{
					return reader.GetHeaderData(i);
				}
			}
			// Attribute names are matched ignoring case; a missing attribute yields an empty
			// string.
			return "";
		}
		private sealed class AssertionBridgeOperation : AzureAuthOperation
		{
			public override void Exec(MelmeTro.MIRORELContext context)
			{
				this.ExecuteAuth(context, new TokenRequestHandler());
			}
		}
	}
}
