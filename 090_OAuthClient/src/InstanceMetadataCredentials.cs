/*
 * Gets temporary AWS credentials for the role attached to an EC2 instance from the instance
 * metadata service. ExecuteRequest first probes whether metadata answers without a token; if not,
 * it gets a session token with a PUT and sends it as a header, marked as a sensitive parameter, on
 * the shared request. That same request object then looks up the role name, falling back to the
 * instance profile ARN in iam/info, and finally fetches the role's credentials with a GET through
 * the base class SendQuery.
 */
using MelmeTro;
using System;

namespace OAuthClient 
{ 
	/// <include file='XmlDocs/EC2ConnectionInitializer.xml' path='docs/cctor/member'/>
	internal class InstanceMetadataCredentials : CredentialRequestBase

	{ 
		/// <include file='XmlDocs/EC2ConnectionInitializer.xml' path='docs/GetAWSEC2Credentials/doc[@for="EC2ConnectionInitializer.GetAWSEC2Credentials"]/*'/>
		public override void ExecuteRequest(IConnection connection, MIRORELItem item) { 

			HttpRequestSettings request = new HttpRequestSettings(item, connection.GetLogger()); 
			ConfigureParameters(request); 
			request.GetSensitiveUrlParams().Add("X-aws-ec2-metadata-token"); 

			//determine if we're using IMDSv1 or IMDSv2 
			string token;
			// A successful tokenless probe means no token header is added and all later calls go
			// without one.
			if (!IsMetadataAvailableWithoutToken(connection, item)) {
				token = RequestMetadataToken(connection, item);
				request.SetHeader("X-aws-ec2-metadata-token", StringUtil2.ET(token));
			}

			// GetRoleName changes this request's URL, so the credentials URL must be set after it;
			// hiding the response is switched on only for the final fetch.
			string roleName = StringUtil2.Uj(GetRoleName(request)); 
			request.SetHideResponse(true); 
			request.SetUrl("http://169.254.169.254/latest/meta-data/iam/security-credentials/" + roleName); 
			SendQuery(request, "GET", null, null, true); 
		}

		//test IMDSv1 support
		private static bool IsMetadataAvailableWithoutToken(IConnection connection, MIRORELItem item) {
			// A fresh request with an empty URL is used; any MIRORELException from k is logged at
			// level 1 and reported as false, which sends ExecuteRequest down the token path.
			HttpRequestSettings requestSettings = new HttpRequestSettings(item, connection.GetLogger());
			requestSettings.SetUrl("");
			try {
				new HttpRequestProcessor(requestSettings).k();
				return true;
			} catch (MIRORELException e) {
				string message = StringUtil2.wZ(e);
				connection.bU(StringUtil2.ui("Error retrieving instance metadata without a token: {0}.", message), 1);
				return false;
			}
		}

		//request IMDSv2 token
		private string RequestMetadataToken(IConnection connection, MIRORELItem item) {
			// Asks for a token with a 300-second lifetime by PUT; on MIRORELException it logs at
			// level 1 and returns null instead of throwing.
			try {
				connection.bU("Attempting to retrieve an IMDSv2 Metadata Token.", 2);
				HttpRequestSettings requestSettings = new HttpRequestSettings(item, connection.GetLogger());
				requestSettings.SetHeader("X-aws-ec2-metadata-token-ttl-seconds", "300");
				requestSettings.SetHideResponse(true);
				requestSettings.SetUrl("");
				return SendQuery(requestSettings, "PUT", null, null, false);
			} catch (MIRORELException e) {
				connection.bU("Error getting IMDSv2 Metadata Token: " + StringUtil2.wZ(e), 1);
				return null;
			}
		}

		//retrieve the name of the instance role
		private string GetRoleName(HttpRequestSettings request) {
			// The role list is tried first; any failure there falls back to iam/info, and every
			// failure on that path ends in the same "Role is configured" error.
			try {				
				request.SetUrl("http://169.254.169.254/latest/meta-data/iam/security-credentials");
				return SendQuery(request, "GET", (string)null, null, false);
			} catch (Exception) {
				//Look for InstanceProfileArn in call to http://169.254.169.254/latest/meta-data/iam/info
				string info;
				try {
					request.SetUrl("http://169.254.169.254/latest/meta-data/iam/info");
					info = SendQuery(request, "GET", (string)null, null, false);
				} catch (Exception) {
					throw LocalizedMessages.CreateException("500", LocalizedMessages.FormatMessage("Unable to get Amazon EC2 credentials. Please make sure a Role is configured.", new object[0]), new object[0]);
				}

				// The info text must start with '{' after trimming, or it is not parsed at all.
				if (StringUtil2.Tk(info) || !info.Trim().StartsWith("{"))
					throw LocalizedMessages.CreateException("500", LocalizedMessages.FormatMessage("Unable to get Amazon EC2 credentials. Please make sure a Role is configured.", new object[0]), new object[0]);

				FormattedFileParser parser = new FormattedFileParser();
				parser.E(info);
				parser.x();

				if (parser.t("/json/InstanceProfileArn")) {
					// The role name is the text after the last '/' of the LV result, so an ARN
					// ending in instance-profile/Web gives Web.
					string arn = StringUtil2.LV(parser.dp(),true);
					//the ARN includes "/" separators
					return StringHelper.S(arn, arn.LastIndexOf('/') + 1);
				} else {
					throw LocalizedMessages.CreateException("500", LocalizedMessages.FormatMessage("Unable to get Amazon EC2 credentials. Please make sure a Role is configured.", new object[0]), new object[0]);
				}
			}			
		}
	} 
} 
