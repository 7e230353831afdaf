/*
 * Holds the lowercase key strings that name authentication parameters, so they are defined in one
 * place. The fields are public static and not readonly, so any code can reassign one, and every
 * later lookup through this class then sees the new value.
 */
using System.Data.Common;

namespace SqlFunctions
{
    internal sealed class AuthParameterNames
    {
        public static string UserKey = "user";
        public static string PasswordKey = "password";
        public static string AuthMethodKey = "authmethod";
        public static string RolesKey = "roles";
        public static string AuthTokenKey = "authtoken";
        public static string EvdeFenAuthTokenKey = "x-evdefen-authtoken";
        public static string MelmeTroAuthTokenKey = "x-melmetro-authtoken";
        public static string ArcEsbAuthTokenKey = "x-arcesb-authtoken";
        public static string ScriptKey = "script";
        public static string MethodKey = "method";
        public static string IpAddressKey = "ipaddress";
        public static string AuthTokenFromUrlKey = "authtokenfromurl";
        public static string AllowedUsersKey = "allowedusers";
        public static string AllowedRolesKey = "allowedroles";
        public static string AllowedMethodsKey = "allowedmethods";
        public static string IsWebServerUserKey = "iswebserveruser";
        public static string AllowKey = "allow";
        public static string ErrorMessageKey = "errormessage";
        public static string ErrorCodeKey = "errorcode";
    }

}
