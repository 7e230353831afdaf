/*
 * Locates and runs an external database-migration program for a given product source, choosing the
 * file name and launch method by operating system. Migrer first resolves the script path; if none
 * is found it returns without doing anything. Otherwise it runs the program synchronously with the
 * --nettoyer flag. A non-zero exit code terminates the current process with that same code.
 */
using System.Diagnostics;
using System.Reflection;
using MyFile.Data.Helper;
using GalroVik.FW.Helper;
using GalroVik.FW.MyEnum;

namespace MyIdentity.Server.Helper;

public static class MigrationDatabasesHelper
{
    /// <summary>
    /// Built once when the class is first used. The OS test adds ".exe" only on UniqueWindow. The
    /// ServerManager entry sits directly under "SQL", with no "Database" folder.
    /// </summary>
    private static readonly Dictionary<EnumSourceProduitMigrationDatabases, string> DictionaryMigrationScript = new()
    {
        [EnumSourceProduitMigrationDatabases.ServerIdentity] = Path.Join("Database", "SQL", "MySQLite_Identity_" + (SystemeExploitationHelper.SystemeExploitation == EnumSystemeExploitation.UniqueWindow ? "stored-procedure.exe" : "stored-procedure")),
        [EnumSourceProduitMigrationDatabases.ServerCenter] = Path.Join("Database", "SQL", "MySQLite_Center_" + (SystemeExploitationHelper.SystemeExploitation == EnumSystemeExploitation.UniqueWindow ? "stored-procedure.exe" : "stored-procedure")),
        [EnumSourceProduitMigrationDatabases.ServerManager] = Path.Join("SQL", "MySQLite_Manager_" + (SystemeExploitationHelper.SystemeExploitation == EnumSystemeExploitation.UniqueWindow ? "stored-procedure.exe" : "stored-procedure"))
    };

    public static void Migrer(EnumSourceProduitMigrationDatabases source)
    {
        // A source missing from the dictionary throws KeyNotFoundException here, before the switch
        // below can raise ArgumentOutOfRangeException.
        var scriptPathFile = GetScriptPath(source);
        if (string.IsNullOrEmpty(scriptPathFile))
            return;
        // Outside UniqueWindow the script is run through /bin/sh, with its quoted path as the
        // first argument. On UniqueWindow the executable is started directly and argument is
        // empty, so the arguments become " --nettoyer". LancerScriptDatabaseMigration trims away
        // that leading space.
        var exec = SystemeExploitationHelper.SystemeExploitation != EnumSystemeExploitation.UniqueWindow ? "/bin/sh" : scriptPathFile;
        var argument = SystemeExploitationHelper.SystemeExploitation != EnumSystemeExploitation.UniqueWindow ? "\"" + scriptPathFile + "\"" : string.Empty;
        switch (source)
        {
            case EnumSourceProduitMigrationDatabases.ServerIdentity:
                LancerScriptDatabaseMigration(exec, argument + " --nettoyer");
                break;
            case EnumSourceProduitMigrationDatabases.ServerCenter:
                LancerScriptDatabaseMigration(exec, argument + " --nettoyer");
                break;
            case EnumSourceProduitMigrationDatabases.ServerManager:
                LancerScriptDatabaseMigration(exec, argument + " --nettoyer");
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(source), source, null);
        }
    }

    private static void LancerScriptDatabaseMigration(string fichier, string arguments)
    {
        // UseShellExecute false starts the file directly, without the OS shell.
        var process = new Process { StartInfo = new ProcessStartInfo { FileName = fichier.Trim(), Arguments = arguments.Trim(), UseShellExecute = false, CreateNoWindow = true } };
        process.Start();
        // Blocks until the script ends, so migration always completes before the caller continues.
        process.WaitForExit();
        if (process.ExitCode != 0)
            Environment.Exit(process.ExitCode);
    }

    private static string? GetScriptPath(EnumSourceProduitMigrationDatabases source)
    {
        // Starts from the folder that holds the executing assembly, taken from its CodeBase URI as
        // a local path.
        var currentPath = PathHelper.GetNomDossier(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
        var scriptPath = DictionaryMigrationScript[source];
        if (FileHelper.IsFichierExiste(Path.Join(currentPath, scriptPath)))
            return Path.Join(currentPath, scriptPath);
        // When the product-specific script is missing beside the assembly, the search walks up
        // through parent folders for the common script instead. The loop ends when the parent
        // lookup yields null, and the method then returns null.
        var dossierCommun = GetDossierCommunEtScript();
        while (currentPath != null)
        {
            if (FileHelper.IsFichierExiste(Path.Join(currentPath, dossierCommun)))
                return Path.Join(currentPath, dossierCommun);
            currentPath = DirectoryHelper.GetCheminCompletParent(currentPath);
        }

        return null;
    }

    /// <summary>
    /// Gives the common script's path relative to a search folder, for example
    /// CommonDatabase_/Database/SQL/CommonDatabase_stored-procedure outside UniqueWindow.
    /// </summary>
    private static string GetDossierCommunEtScript() => Path.Join("CommonDatabase_", "Database", "SQL", "CommonDatabase_" + (SystemeExploitationHelper.SystemeExploitation == EnumSystemeExploitation.UniqueWindow ? "stored-procedure.exe" : "stored-procedure"));
}
