/*
 * Yields a lazily evaluated sequence of folders named in Path values read from several registry
 * keys. Nothing is stored between enumerations, so each enumeration reads the registry again and
 * checks every folder again.
 */
using System;
using System.Collections.Generic;

internal static class PathCache
{
    #region Public Methods

    public static IEnumerable<string> PathEnumerable
    {
        get
        {
            // Registry.GetValue returns null for a missing key or value, and the as-cast also
            // turns any non-string value into null; the loop skips these.
            string?[] environnementVariables = new string?[]
                {
                    Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Session Manager\Environment", @"Path", null) as string
                    , Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Session Manager\Environment", @"Path", null) as string
                    , Microsoft.Win32.Registry.GetValue(@"HKEY_CURRENT_USER\Environment", @"Path", null) as string
                    , Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\Microsoft\Windows\CurrentVersion\Explorer\ShellExecuteHooks", @"Path", null) as string
                    , Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\Microsoft\Windows\CurrentVersion\Explorer\AppPaths", @"Path", null) as string
                };

            foreach (string? environnementVariable in environnementVariables)
            {
                // A value is split on semicolons, and each part is yielded only when it names an
                // existing folder.
                if (environnementVariable == null)
                {
                    continue;
                }

                // RemoveEmptyEntries drops empty parts, so "C:\A;;C:\B;" gives "C:\A" and "C:\B";
                // parts made only of spaces are kept and passed to the existence check.
                foreach (string dossier in environnementVariable.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (!MyFile.Data.Helper.DirectoryHelper.IsDossierExiste(dossier))
                    {
                        continue;
                    }

                    // Folders come out in the order of the array above, and a folder named in more
                    // than one value is yielded once for each occurrence.
                    yield return dossier;
                }
            }
        }
    }

    #endregion
}
