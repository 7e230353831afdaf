/*
 * Trades a SAML assertion for temporary credentials by POSTing RoleArn, PrincipalArn and
 * SAMLAssertion as JSON to AssumeDecoratedRoleWithSAML on the Lake Formation endpoint for the
 * configured region. The request carries JSON accept and content types, an x-amz-date header, and
 * retry settings from an item seeded with Amazon error message paths. SendQuery in the base class
 * handles the reply, and afterwards Expiration, expected as numeric text, is turned into a date
 * string.
 */
using MelmeTro;
using System;
using System.Globalization;

namespace OAuthClient 
{ 
	/// <include file='XmlDocs/LakeFormationConnectionInitializer.xml' path='docs/cctor/member'/>
	internal class LakeFormationCredentials : CredentialRequestBase

	{ 
		/// <include file='XmlDocs/LakeFormationConnectionInitializer.xml' path='docs/GetTemporaryCredentials/doc[@for="LakeFormationConnectionInitializer.GetTemporaryCredentials"]/*'/>
		public override void ExecuteRequest(IConnection connection, MIRORELItem item) { 
			string samlAssertion = item.GetAttr("SamlAssertion"); 
			string roleArn = item.GetAttr("RoleARN"); 
			string principalArn = item.GetAttr("PrincipalARN"); 

			MIRORELItem aws4 = ItemFactory.CreateEmptyItem(); 
			StringUtil2.EB(aws4, AmazonErrorPaths.JsonMessagePaths, new string[0]); 

			HttpRequestSettings request = new HttpRequestSettings(item, connection.GetLogger()); 
			request.SetAccept("application/json"); 
			request.SetContentType("application/json"); 
			request.ConfigureRetry(aws4); //aws 
			request.SetHeader("x-amz-date", DateParser.D().nQp("yyyyMMdd'T'HHmmssZ")); 
			ConfigureParameters(request); 
			JsonPathWriter post = new JsonPathWriter(); 
			post.SetKeepEmpty(true); 
			post.AddPathWithType("/json/RoleArn", roleArn, JsonNodeKind<EmptyMarker>.F); 
			post.AddPathWithType("/json/PrincipalArn", principalArn, JsonNodeKind<EmptyMarker>.F); 
			post.AddPathWithType("/json/SAMLAssertion", samlAssertion, JsonNodeKind<EmptyMarker>.F); 
			//endpoint in the configured region 
			string url = "https://lakeformation." + AwsSigner.BuildEndpointHost(CredentialRequestBase.GetRegion(item)) + "/AssumeDecoratedRoleWithSAML"; 
			request.SetUrl(url); 
			SendQuery(request, "POST", post.ToString(), null, true); 

			// Invariant culture makes parsing the same on every locale; the cast truncates, so
			// 1700000000.5 becomes 1700000000 before DateParser.S converts it.
			Expiration = DateParser.S((long)(Double.Parse(Expiration, CultureInfo.InvariantCulture)), true).ToString(); 
		} 
	} 
} 
