using System.Runtime.InteropServices;

namespace OAuthClient
{
	/// <summary>
	/// This class answers questions about the runtime environment, such as the OS platform.
	/// </summary>
	internal class PlatformInfo
	{
		/// <summary>
		/// This method obtains the broad category of the operating system.
		/// </summary>
		/// <returns>One of: Windows, Mac, Unix, or an empty string</returns>
		public static string GetPlatformName()
		{
			// Linux is reported as "Unix". Any other system, including FreeBSD, gets an empty
			// string.
			if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
				return "Windows";
			else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
				return "Unix";
			else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
				return "Mac";
			else
				return "";
		}
	}
}
