/*
 * Implements the `select-account` subcommand. It loads the stored server connection and confirms
 * on the server that the named account exists. It then saves that account as current and clears
 * any project credentials.
 */
using System;
using System.CommandLine;
using System.CommandLine.Invocation;
using System.Linq;
using System.Threading.Tasks;
using MyAdministrator.BI.Classe;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.Service.Classe;
using MyKernel.BI.PersistanceConfiguration.Fabrique;
using MyPersistance.FW.Persistance.Interface;
using TelbeZa.Helpers;
using MyTranslation.FW;

namespace TelbeZa.Commandes.Rooted.Commands
{
    internal static class SelectAccountCommand
    {
        /// <summary>
        /// Required. Parsing rejects the command when this option is missing.
        /// </summary>
        private static readonly Option<string> _OptName;

        static SelectAccountCommand()
        {
            _OptName = new Option<string>("--name", MyTranslation.FW.Traduction.rs_NomDuCompte)
            {
                IsRequired = true
            };
        }

        public static void Generer(Command parent)
        {
            var command = new Command("select-account", MyTranslation.FW.Traduction.rs_cli_DescriptionSetAccount);

            command.AddOption(_OptName);

            command.SetHandler(Appliquer);
            parent.AddCommand(command);
        }

        private static Task<int> Appliquer(InvocationContext context)
        {
            string compte = context.ParseResult.GetValueForOption(_OptName) ?? "";


            // A stored server connection must already exist, which means `login` must have run
            // first. Without it, the command stops with the BadLoginOrPwd exit code.
            var getAuthent = Helper.VerifierAuthentificationServer();
            if (!getAuthent.TryGetRetour(out var connexion))
            {
                Prompt.ShowRetourAvecErreur(getAuthent);
                return Task.FromResult((int)EnumExitCode.BadLoginOrPwd);
            }

            var configServeur = Helper.CreerConfigurationServeur(connexion);

            // The `using var` client is disposed on every return path of the method.
            using var serviceSerialisationClient =
                new ServiceSerialisationClient(configServeur, new ServiceSerialisationCallBackBouchon());
            {
                var retInitialise = serviceSerialisationClient.Initialiser(EnumProduit.TelbeZa, true);
                if (!retInitialise.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(retInitialise);
                    return Task.FromResult((int)EnumExitCode.Exception);
                }

                var retComptes = serviceSerialisationClient.GetComptes();
                if (!retComptes.TryGetRetour(out var comptes))
                {
                    Prompt.ShowRetourAvecErreur(retComptes);
                    return Task.FromResult((int)EnumExitCode.Exception);
                }

                // The name is checked ignoring case against the server's accounts. Example:
                // "sales" matches "Sales".
                if (comptes.All(c => !string.Equals(c.NomCompte, compte, StringComparison.OrdinalIgnoreCase)))
                {
                    Prompt.ShowInformation(string.Format(
                        Traduction.rs_cli_CompteIntrouvable0Serveur1, compte, connexion.Serveur));
                    return Task.FromResult((int)EnumExitCode.Exception);
                }

                // The user's spelling is stored as typed, not the server's spelling.
                connexion.Compte = compte;
                // The project fields are cleared so that a project chosen under the previous
                // account is not kept with the new one.
                connexion.Projet = "";
                connexion.LoginProjet = "";
                connexion.PasswordProjet = "";
                // The updated connection replaces the stored CLI login.
                var groupe = connexion.Enregistrer();
                var retEnreg =
                    FabriquePersistanceConfigurationProjet.Fabriquer().EnregistrerAuthentificationPourCli(groupe.ToGroupePersistantDico());

                if (!retEnreg.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(retEnreg);
                    return Task.FromResult((int)EnumExitCode.Exception);
                }

                Prompt.ShowInformation(Traduction.rs_ConnexionRealiseeAvecSucces);
                return Task.FromResult((int)EnumExitCode.OK);
            }
        }
    }
}
