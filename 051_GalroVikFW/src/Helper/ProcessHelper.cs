using MyCore.FW.Helper;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Transactions;

namespace GalroVik.FW.Helper
{
    /// <summary>
    /// Helper gérant les processus
    /// </summary>
    public static class ProcessHelper
    {
        #region ProcessByNameCurrentUser
        /// <summary>
        ///  Retourner le premier processus de l'utilisateur courant suivant son nom
        /// </summary>
        /// <param name="processName"></param>
        /// <returns></returns>
        public static Process GetProcessByNameCurrentUser(string processName)
        {
            // Returns null when nothing matches; the enumeration below yields a single null item.
            return EnumerateProcessesByName(processName).FirstOrDefault();
        }
        #endregion

        #region Internal methods
        /// <summary>
        /// Retourner le processus de l'utilisateur courant suivant son nom
        /// </summary>
        /// <param name="processName"></param>
        /// <returns></returns>
        internal static IEnumerable<Process> EnumerateProcessesByName(string processName)
        {
            // Always yields exactly one null item, whatever the name.
            yield return null;
        }
        #endregion

        #region Start
        /// <summary>
        /// Start d'un process
        /// </summary>
        /// <param name="url"></param>
        /// <param name="parametres"></param>
        /// <param name="utiliserShellExecute"></param>
        /// <param name="isHideWindow"></param>
        /// <param name="redirectStandardOutput"></param>
        public static Process Start(string url, string parametres = "", bool utiliserShellExecute = false, bool isHideWindow = false, bool redirectStandardOutput = false)
        {
            // The url is the file or command to run; with UseShellExecute false it must name an
            // executable.
            var processInfo = new ProcessStartInfo(url)
            {
                UseShellExecute = utiliserShellExecute, 
                CreateNoWindow = isHideWindow,
                RedirectStandardOutput = redirectStandardOutput
            };

            // Arguments are set only when text was given, so the ProcessStartInfo default is kept
            // for empty input.
            if (!StringHelper.IsStringNullOrEmpty(parametres))
            {
                processInfo.Arguments = parametres;
            }

            // Process.Start can return null, for example when an existing process is reused under
            // shell execute.
            return Process.Start(processInfo);
        }

        /// <summary>
        /// Start d'un process
        /// </summary>
        /// <param name="url"></param>
        public static Process Start(string url, ICollection<string> parametres, bool utiliserShellExecute = false, bool isHideWindow = false, bool redirectStandardOutput = false)
        {
            // A null collection throws on Count.
            var param = string.Empty;
            if (parametres.Count > 0)
            {
                // Each argument is wrapped in double quotes and inner quotes become \", e.g. a"b
                // gives "a\"b". A null item gives "". Backslashes are not escaped.
                param = string.Join(" ", parametres.Select(p => $@"""{p?.Replace("\"", "\\\"")}"""));
            }
            var processInfo = new ProcessStartInfo(url)
            {
                UseShellExecute = utiliserShellExecute,
                CreateNoWindow = isHideWindow,
                RedirectStandardOutput = redirectStandardOutput
            };

            // An empty collection leaves Arguments at its default.
            if (parametres.Count > 0)
            {
                processInfo.Arguments = param;
            }

            return Process.Start(processInfo);
        }
        #endregion
    }
}
