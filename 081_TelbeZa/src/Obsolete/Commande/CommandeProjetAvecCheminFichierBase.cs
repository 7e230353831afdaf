/*
 * Adds a required --file CSV path to the project-connection options; verbs deriving from this
 * class fail to parse without --file.
 */
using CommandLine;

namespace TelbeZa.Obsolete.Commande
{
    public abstract class CommandeProjetAvecCheminFichierBase : CommandeProjetSansCheminFichierBase
    {
        #region CommandLine.Parser
        [Option("file", Required = true, HelpText = "Chemin du fichier CSV contenant la liste")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string CheminFichier { get; set; }
        #endregion
    }
}
