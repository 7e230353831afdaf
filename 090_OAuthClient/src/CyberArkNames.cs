using System;

namespace OAuthClient
{
	/// <summary>
	/// A cookie read from its Set-Cookie text ("name=value; expires=...; path=..."): its name, its value and its expiry text
	/// (null when it names none). SharePointConnection reads a connection's cookie text with Y and puts k (name) and u
	/// (value) on the request.
	/// </summary>
	internal sealed class CookieInfo
	{
		private readonly string name;
		private readonly string value;
		private readonly string expires;

		private CookieInfo(string name, string value, string expires)
		{
			this.name = name;
			this.value = value;
			this.expires = expires;
		}

		/// <summary>The cookie of the text, null for an empty text.</summary>
		public static CookieInfo Parse(string text)
		{
			if (StringUtil2.Tk(text))
			{
				return null;
			}
			string[] parts = text.Split(';');
			int eq = parts[0].IndexOf('=');
			string name = (eq < 0 ? parts[0] : parts[0].Substring(0, eq)).Trim();
			string value = eq < 0 ? "" : parts[0].Substring(eq + 1).Trim();
			string expires = null;
			for (int i = 1; i < parts.Length; i++)
			{
				string part = parts[i].Trim();
				if (part.StartsWith("expires=", StringComparison.OrdinalIgnoreCase))
				{
					expires = part.Substring(8).Trim();
				}
			}
			return new CookieInfo(name, value, expires);
		}

		public static CookieInfo Y(string text) { return Parse(text); }

		public string k() { return name; }

		public string u() { return value; }

		public string GetValue() { return value; }

		public string GetExpires() { return expires; }
	}

	/// <summary>The readable names CyberArkAuthenticator uses for the HTTP request, its handler and the connection's log.</summary>
	internal partial class HttpRequestProcessor
	{
		public void SetBody(string body) { this.SetRequestBody(body); }

		public HeaderCollection GetResponseCookies() { return this.GetCookies(); }

		public void Close() { this.CloseResources(); }
	}

	internal abstract partial class ProtocolHandler
	{
		public string Execute(HttpRequestProcessor processor, string method) { return this.c(processor, method); }
	}

	internal static class ConnectionLogNames
	{
		/// <summary>A line of the connection's log at a level.</summary>
		public static void Log(this IConnection connection, string message, int level) { connection.bU(message, level); }
	}

	public static partial class StringUtil2
	{
		/// <summary>Waits the milliseconds given on the object's monitor (r's readable name).</summary>
		public static void Wait(object owner, int milliseconds) { r(owner, milliseconds); }

		/// <summary>A flag as "true" or "false".</summary>
		public static string BoolToString(bool value) { return value ? "true" : "false"; }
	}
}
