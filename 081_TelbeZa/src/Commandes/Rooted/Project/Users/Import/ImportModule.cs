using System.CommandLine;
using TelbeZa.Commandes.Rooted.Project.Users.Import.Commands;

namespace TelbeZa.Commandes.Rooted.Project.Users.Import
{
    /// <summary>
    /// Module de commande Rooted pour l'import d'utilisateurs
    /// </summary>
    internal static class ImportModule
    {
        /// <summary>
        /// Génération du module Import
        /// </summary>
        public static void Generer(System.CommandLine.Command parent)
        {
            // The "import" group holds no handler of its own, only the CSV and license-key import
            // commands.
            System.CommandLine.Command command = new("import", MyTranslation.FW.Traduction.rs_cli_GestionImportUtilisateurs);

            // Import utilisateur CSV
            CsvCommand.Generer(command);

            // Import utilisateur avec clés licences
            LicensesCommand.Generer(command);

            parent.AddCommand(command);
        }
    }
}
