/*
 * Registers the version command, which prints the full product version and returns exit code 0.
 */
using System.CommandLine;
using GalroVik.FW.Classe;
using MyIdentity.BI.MyEditeur;
using TelbeZa.BI.Classe;
using MyTranslation.FW;

namespace TelbeZa.Commandes.Rooted.Commands
{
    /// <summary>
    /// Commande CLI 'version' : affiche la version du produit.
    /// </summary>
    internal static class VersionCommand
    {
        public static void Generer(Command parent)
        {
            // The help description names the solution taken from Editeur.Solution.
            Command cmd = new("version", string.Format(Traduction.rs_AfficherVersionDe0, Editeur.Solution));

            cmd.SetHandler(context => Appliquer(context));

            parent.AddCommand(cmd);
        }

        // -------------------------------
        // --- Appliquer la commande CLI
        // -------------------------------
        private static Task<int> Appliquer(System.CommandLine.Invocation.InvocationContext context)
        {
            // The version text comes from Editeur.VersionComplete, with no server call.
            Prompt.ShowInformation(Editeur.VersionComplete);

            return Task.FromResult((int)CustomExitCode.SUCCES);
        }
    }
}
