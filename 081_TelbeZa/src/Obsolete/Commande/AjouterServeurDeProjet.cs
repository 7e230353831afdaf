/*
 * Declares the add-project-server verb. The parser fills the inherited Report Server connection
 * options plus an optional --login, and Type returns AddprojectserverCommandeLine.
 */
using CommandLine;
using TelbeZa.Obsolete.Helper;

namespace TelbeZa.Obsolete.Commande
{
    [Verb("add-project-server", HelpText = "Ajouter un serveur à un projet existant")]
    [System.Reflection.Obfuscation(Exclude = true)]
    internal sealed class AjouterServeurDeProjet : CommandeAvecGestionDuCompteBase
    {
        internal override EnumTypeCommande Type { get => EnumTypeCommande.AddprojectserverCommandeLine; }

        #region CommandLine.Parser
        [Option("login", HelpText = "Identité de l'utilisateur ayant les droits d'ajout du serveur.")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string? Login { get; set; }
        #endregion

    }
}
