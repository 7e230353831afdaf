using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace OAuthClient
{
	/// <summary>
	/// The licence check of the provider. A runtime key (RTK) or an OEM key is accepted only when it can
	/// be verified; this build holds no verification material and no development licence, so every
	/// key is refused and opening or running a command ends in a LicenseException.
	/// </summary>
	internal static class LicenseManager
	{
		/// <summary>Error code: no key was given.</summary>
		internal const int NoKey = 1;

		/// <summary>Error code: a key was given but cannot be verified.</summary>
		internal const int Unverified = 2;

		/// <summary>
		/// The runtime key derived from the development licence installed on this machine. There is
		/// none: err is set and null is returned.
		/// </summary>
		internal static string g(int product, Type type, ref int err)
		{
			err = NoKey;
			return null;
		}

		/// <summary>Checks a runtime key; 0 when it is valid, otherwise the reason it is not.</summary>
		internal static int Y(int product, string rtk)
		{
			if (string.IsNullOrEmpty(rtk) || rtk.Trim().Length == 0)
			{
				return NoKey;
			}
			return Unverified;
		}

		/// <summary>True when the OEM key is valid. None can be verified here.</summary>
		internal static bool N(string oemKey)
		{
			return false;
		}

		/// <summary>
		/// Validates the runtime key for the product; throws LicenseException when it is not valid.
		/// daysLeft receives the days the licence has left (0 when there is none).
		/// </summary>
		internal static void D(int product, Type type, string rtk, bool oemKeyGiven, ref int daysLeft)
		{
			int code = Y(product, rtk);
			if (code == 0)
			{
				return;
			}
			daysLeft = 0;
			string reason = code == NoKey
				? (oemKeyGiven ? "The OEM key could not be verified and no runtime license key (RTK) was given." : "No runtime license key (RTK) was given.")
				: "The runtime license key (RTK) could not be verified.";
			throw new LicenseException(type, null, "Could not find a valid license for the REST data provider. " + reason);
		}

		/// <summary>A description of the licence in force.</summary>
		internal static string P()
		{
			return "No valid license";
		}

		/// <summary>The serial number of the licence in force; there is none.</summary>
		internal static string F(bool[] trial, bool[] expired, int[] daysLeft)
		{
			throw new LicenseException(typeof(LicenseManager), null, "No license is installed.");
		}

		/// <summary>The licence in force, or null when there is none.</summary>
		internal static ProviderLicense u()
		{
			return null;
		}
	}

	/// <summary>A licence in force; it counts what the provider does under it, by kind.</summary>
	internal class ProviderLicense
	{
		private readonly Dictionary<int, long> counts = new Dictionary<int, long>();

		internal void c(object session, int kind, int count)
		{
			lock (this.counts)
			{
				long total;
				this.counts.TryGetValue(kind, out total);
				this.counts[kind] = total + count;
			}
		}
	}
}
