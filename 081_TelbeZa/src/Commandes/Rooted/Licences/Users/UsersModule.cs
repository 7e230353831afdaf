using TelbeZa.Commandes.Rooted.Licences.Users.Commands;
using MyTranslation.FW;
using System.CommandLine;

namespace TelbeZa.Commandes.Rooted.Licences.Users
{
    #region Classes (1 classe statique)

    /// <summary>
    /// Commande racine pour les commandes liées à la gestion des utilisateurs de licences.
    /// </summary>
    internal static class UsersModule
    {
        #region Fonctions des accesseurs

        /// <summary>
        /// Enregistre la commande dans la commande parente fournie.
        /// </summary>
        /// <param name="parent">Commande parente dans laquelle ajouter la commande.</param>
        public static void Generer(Command parent)
        {
            Command sousModule = new Command(
                            name: "users",
                            description: Traduction.rs_cli_DescriptionModuleUsersLicences);

            PublishCommand.Generer(sousModule);
            ListCommand.Generer(sousModule);
            AddCommand.Generer(sousModule);
            RemoveCommand.Generer(sousModule);
            ModifyCommand.Generer(sousModule);
            SetLicencesCommand.Generer(sousModule);
            ExportCommand.Generer(sousModule);
            ImportCommand.Generer(sousModule);

            parent.AddCommand(sousModule);
        }

        #endregion Fonctions des accesseurs
    }

    #endregion Classes (1 classe statique)
}
