/*
 * Holds the .ASPXAUTH cookie value and its expiry in epoch seconds so they can be reused across
 * authentications. It can also end the session by posting the token to the Logout endpoint.
 */
using System;

namespace OAuthClient
{
	internal class CyberArkSession : IStorage
	{
		private readonly IConnection connection;
		private readonly string baseUrl;
		private string token;
		private long expiry;
		public CyberArkSession(IConnection connection, string baseUrl)
		{
			this.connection = connection;
			this.baseUrl = baseUrl;
		}
		public void SetCookie(string value, string expires)
		{
			token = value;
			DateParser expiresAt;
			if(StringUtil2.IsNullOrEmpty(expires))
			{
				expiresAt = DateParser.Now();
				expiresAt.AddMinutes(1);
			}
			else
			{
				expiresAt = DateParser.Parse(expires, "EEE, dd-MMM-yyyy HH:mm:ss z");
			}
			// Moves the expiry 60 seconds earlier, so a cookie expiring at epoch second 1000 is
			// treated as expired after 940.
			int margin = 60;
			expiry = expiresAt.ToEpochSeconds() - margin;
		}
		public bool ClearIfExpired()
		{
			// Also resets expiry to -1, and the true result tells the caller to run a fresh
			// sign-in.
			if(token == null || DateParser.Now().ToEpochSeconds()>expiry)
			{
				token = null;
				expiry = -1L;
				return true;
			}
			return false;
		}
		public string GetToken()
		{
			return token;
		}
		public void Logout()
		{
			try
			{
				HttpRequestSettings request = CyberArkAuthenticator.CreateRequest(connection);
				request.SetUrl(baseUrl + "/Security/Logout");
				request.SetAuthorization("Bearer " + token);
				CyberArkAuthenticator.SendRequest(connection, request, "POST", null, this);
			}
			catch(Exception ex)
			{
				// Logout failures are logged and not rethrown.
				connection.LogException(ex, 1);
			}
		}
	}
}
