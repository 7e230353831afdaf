/*
 * Reports the operating system as "Windows", "Unix" for Linux, or "Mac", checked in that order,
 * and returns an empty string for any other platform.
 */
using System;

namespace DataAccess
{

internal class PlatformInfo {
	public static String GetPlatformName()
	{
		if (
			System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(
					System.Runtime.InteropServices.OSPlatform.Windows)) {
			return "Windows";
		}
		if (
			System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(
					System.Runtime.InteropServices.OSPlatform.Linux)) {
			return "Unix";
		}
		if (
			System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(
					System.Runtime.InteropServices.OSPlatform.OSX)) {
			return "Mac";
		}
		return "";
	}

}

}
