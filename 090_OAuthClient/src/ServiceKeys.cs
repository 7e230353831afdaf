/*
 * Holds lower-case key strings for user and password, authentication method, roles, auth tokens,
 * script and method, caller IP address, allowed users, roles and methods, and error message and
 * code. They are public static fields that all share one instance per process.
 */
using MelmeTro;

namespace OAuthClient
{
	internal sealed class ServiceKeys
	{
		public ServiceKeys()
		{
		}

		public static string UserName = "user";
		public static string Password = "password";
		public static string AuthMethod = "authmethod";
		public static string Roles = "roles";
		public static string AuthToken = "authtoken";
		/// <summary>
		/// Three distinct lower-case header names for the auth token.
		/// </summary>
		public static string EvdefenAuthTokenHeader = "x-evdefen-authtoken";
		public static string MelmetroAuthTokenHeader = "x-melmetro-authtoken";
		public static string ArcesbAuthTokenHeader = "x-arcesb-authtoken";
		public static string Script = "script";
		public static string Method = "method";
		public static string IpAddress = "ipaddress";
		public static string AuthTokenFromUrl = "authtokenfromurl";
		public static string AllowedUsers = "allowedusers";
		public static string AllowedRoles = "allowedroles";
		public static string AllowedMethods = "allowedmethods";
		public static string IsWebServerUser = "iswebserveruser";
		public static string Allow = "allow";
		public static string ErrorMessage = "errormessage";
		public static string ErrorCode = "errorcode";
	}
}
