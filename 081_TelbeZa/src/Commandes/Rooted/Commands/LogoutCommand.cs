/*
 * Implements the `logout` subcommand. It deletes the stored CLI login through the project
 * configuration persistence, then reports either the error or the disconnection message.
 */
using System.CommandLine.Invocation;
using System.CommandLine;
using System.Threading.Tasks;
using GalroVik.FW.Classe;
using MyKernel.BI.PersistanceConfiguration.Fabrique;
using MyTranslation.FW;

namespace TelbeZa.Commandes.Rooted.Commands
{
    internal static class LogoutCommand
    {
        public static void Generer(Command parent)
        {
            var command = new Command("logout", MyTranslation.FW.Traduction.rs_cli_DescriptionLogout);

            command.SetHandler(Appliquer);
            parent.AddCommand(command);
        }

        private static Task<int> Appliquer(InvocationContext context)
        {
        
            // The command takes no options. It removes the stored login whatever its contents, and
            // a failed delete returns the Exception exit code.
            var ret = FabriquePersistanceConfigurationProjet.Fabriquer().SupprimerLoginPourCli();

            if (!ret.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(ret);
                return Task.FromResult((int)EnumExitCode.Exception);
            }

            Prompt.ShowInformation(
                Traduction.rs_VousEtesMaintenantDeconnected);
        
            return Task.FromResult((int)EnumExitCode.OK);
        }
    }
}
