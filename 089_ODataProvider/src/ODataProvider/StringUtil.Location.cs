using System;
using System.IO;

// StringUtil.CH(location): a location as a full path (the Location and CacheLocation properties, the default location):
// environment variables and a leading "~" (the user's folder) expanded; a URL stays. Like 088's StringUtil.ie.
namespace ODataProvider {
    public static partial class StringUtil {
        public static string CH(string location) {
            if (string.IsNullOrEmpty(location) || location.IndexOf("://", StringComparison.Ordinal) > 1) {
                return location;
            }
            string path = Environment.ExpandEnvironmentVariables(location);
            if (path.StartsWith("~", StringComparison.Ordinal)) {
                path = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + path.Substring(1);
            }
            return Path.GetFullPath(path);
        }
    }
}
