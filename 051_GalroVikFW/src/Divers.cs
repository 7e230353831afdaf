using System;
using System.Collections.Generic;
using System.Linq;

namespace GalroVik.FW
{
    /// <summary>
    /// Reading of the command line arguments.
    /// </summary>
    public static partial class Divers
    {
        /// <summary>
        /// True when one of the arguments is one of the keys, ignoring case.
        /// </summary>
        public static bool ArgsContientCle(IEnumerable<string> args, params string[] cles)
        {
            return args != null && args.Any(arg => cles.Contains(arg, StringComparer.OrdinalIgnoreCase));
        }
    }
}
