using System;
using System.ComponentModel;

namespace DataAccess
{
	/// <summary>
	/// The licence check of the Google Analytics provider (product 13), as 087's LicenseValidator does it for Connect: a
	/// runtime key (RTK) or an OEM key is accepted only when it can be verified; this build holds no verification material
	/// and no development licence, so every key is refused and a connection given a key ends in a LicenseException.
	/// </summary>
	internal static partial class LicenseValidator
	{
		/// <summary>Code: no key was given.</summary>
		internal const int NoKey = 1;

		/// <summary>Code: a key was given but cannot be verified.</summary>
		internal const int Unverified = 2;

		/// <summary>True when the OEM key is valid. None can be verified here.</summary>
		internal static bool IsValidOemKey(string oemKey)
		{
			return false;
		}

		/// <summary>0 when the runtime key is valid, otherwise the reason it is not.</summary>
		internal static int CheckRuntimeKey(int product, string rtk)
		{
			return string.IsNullOrWhiteSpace(rtk) ? NoKey : Unverified;
		}

		/// <summary>The runtime key derived from the development licence of this machine. There is none.</summary>
		internal static string GetRuntimeKey(int product, Type type, ref int daysLeft)
		{
			daysLeft = 0;
			throw new LicenseException(type, null, "No license is installed.");
		}

		/// <summary>Validates the runtime key for the product; throws LicenseException when it is not valid.</summary>
		internal static void Validate(int product, Type type, string rtk, ref int daysLeft)
		{
			if (CheckRuntimeKey(product, rtk) == 0)
			{
				return;
			}
			daysLeft = 0;
			throw new LicenseException(type, null, "Could not find a valid license for the Google Analytics data provider. "
				+ (CheckRuntimeKey(product, rtk) == NoKey ? "No runtime license key (RTK) was given." : "The runtime license key (RTK) could not be verified."));
		}
	}
}
