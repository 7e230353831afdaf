using TelbeZa.Commandes.Rooted.Licences.Embedded;
using TelbeZa.Commandes.Rooted.Licences.Groups;
using TelbeZa.Commandes.Rooted.Licences.Users;
using MyTranslation.FW;
using System.CommandLine;

namespace TelbeZa.Commandes.Rooted.Licences
{
    #region Classes (1 classe statique)

    /// <summary>
    /// Commande racine pour toutes les commandes relatives à la gestion des licences.
    /// </summary>
    internal static class LicencesModule
    {
        #region Fonctions des accesseurs

        /// <summary>
        /// Enregistre la commande dans la commande parente fournie.
        /// </summary>
        /// <param name="parent">Commande parente dans laquelle ajouter la commande.</param>
        public static void Generer(Command parent)
        {
            Command sousModule = new Command(
                            name: "licenses",
                            description: Traduction.rs_cli_DescriptionModuleLicence);

            EmbeddedModule.Generer(sousModule);
            UsersModule.Generer(sousModule);
            GroupsModule.Generer(sousModule);

            parent.AddCommand(sousModule);
        }

        #endregion Fonctions des accesseurs
    }

    #endregion Classes (1 classe statique)
}
