/*
 * Fixed values for the SQLite licence store: a licence version number and a default password.
 */
using System;

namespace MyIdentity.Server.ServicePersistanceLicence
{
    public static class ConstanteSQLiteLicence
    {
        internal static readonly Version LicenceVersion = new Version(2, 0, 0);

        /// <summary>
        /// Returns the same literal on every call; nothing in this class changes it.
        /// </summary>
        public static string GetPasswordDefaut()
        {
            return "x$Ho+$:Cy@B17LpedVMN-AJ28_w!s2>àQ0UM£*8_l59-lW}8F0#$!FOX2/29[5GF#";
        }
    }
}
