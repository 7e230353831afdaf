// The licence check of the OData provider, which ODataConnection calls. A runtime key
// (RTK) or an OEM key is accepted only when it can be verified; this build holds no verification
// material and no development licence, so every key is refused and opening a connection ends in a
// LicenseException (the same check as the REST driver's LicenseManager).
using System;
using System.ComponentModel;

namespace ODataProvider {
    internal static class LicenseChecker {
        /// <summary>Error code: no key was given.</summary>
        internal const int NoKey = 1;

        /// <summary>Error code: a key was given but cannot be verified.</summary>
        internal const int Unverified = 2;

        /// <summary>The runtime key derived from the development licence on this machine: there is none, so null (daysLeft 0).</summary>
        internal static string GetLicenseStatus(int product, Type type, ref int daysLeft) {
            daysLeft = 0;
            return null;
        }

        /// <summary>Checks a runtime key; 0 when it is valid, otherwise the reason it is not.</summary>
        internal static int ValidateKeyCode(int product, string rtk) {
            if (string.IsNullOrEmpty(rtk) || rtk.Trim().Length == 0) {
                return NoKey;
            }
            return Unverified;
        }

        /// <summary>True when the OEM key is valid. None can be verified here.</summary>
        internal static bool IsCallerAuthorized(string oemKey) {
            return false;
        }

        /// <summary>Validates the runtime key for the product; throws LicenseException when it is not valid.</summary>
        internal static void ValidateLicenseKey(int product, Type type, string rtk, bool oemKeyGiven, ref int daysLeft) {
            int code = ValidateKeyCode(product, rtk);
            if (code == 0) {
                return;
            }
            daysLeft = 0;
            string reason = code == NoKey
                ? (oemKeyGiven ? "The OEM key could not be verified and no runtime license key (RTK) was given." : "No runtime license key (RTK) was given.")
                : "The runtime license key (RTK) could not be verified.";
            throw new LicenseException(type, null, "Could not find a valid license for the OData data provider. " + reason);
        }
    }
}
