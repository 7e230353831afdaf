/*
 * Registers an "export" subcommand that writes every user of the authenticated project to the CSV
 * file named by --file. It follows the same sequence as the other user commands: authenticate (301
 * on failure), build the server configuration, initialize persistence (500 on failure), then load
 * the complete user list. The load and the export run inside a try/finally that disconnects
 * persistence. Errors while opening or writing the file are caught, shown, and turned into exit
 * code 500.
 */
using System.CommandLine;
using MyAdministrator.BI.Classe;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyFile.Data.Helper;
using GalroVik.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Securite.Classe;
using MyKernel.BI.Service.Persistance;
using TelbeZa.BI.Classe;
using TelbeZa.Helpers;
using MyTranslation.FW;
using Helper = TelbeZa.Helpers.Helper;

namespace TelbeZa.Commandes.Rooted.Project.Users.Commands;
using MyIdentity.BI.MyEditeur.MyEnum;

static class ExportCommand
{
    private static readonly Option<string> _OptFile = new("--file", Traduction.rs_FichierCSV) { IsRequired = true };

    public static void Generer(Command parent)
    {
        Command command = new("export", Traduction.rs_ExporterUtilisateursFichierCsv);
        command.AddOption(_OptFile);

        command.SetHandler(Appliquer);
        parent.AddCommand(command);
    }

    /// <summary>
    /// Async because the output stream is disposed with await using; returns 0 when the file is
    /// written.
    /// </summary>
    private async static Task<int> Appliquer(System.CommandLine.Invocation.InvocationContext context)
    {
        string file = context.ParseResult.GetValueForOption(_OptFile) ?? "";

        RetourAvecErreur<(Authentification? authentification, InfoCompte? infoCompte)> retour =
            Helper.VerifierAuthentificationProjet();
        if (!retour.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(retour);
            return 301;
        }

        (Authentification authentification, InfoCompte infoCompte) = retour.Retour;

        ConfigurationServeur config = Helper.CreerConfigurationServeur(authentification);

        PersistanceProjetClient persistanceProjet =
            FabriquePersistanceProjet.Creer(EnumProduit.TelbeZa, config, authentification.Projet, infoCompte);
        RetourAvecErreur retourInit =
            persistanceProjet.InitialiserPersistance(new ServicePersistanceCallBackBouchon(false), authentification.LoginProjet);
        if (!retourInit.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(retourInit);
            return 500;
        }

        try
        {
            // A fresh project object receives the fully loaded user manager, whose collection is
            // the export source.
            persistanceProjet.Projet = Fabrique<EnumProduit, Projet>.Fabriquer(EnumProduit.TelbeZa);

            IRetourAvecErreur retourUsers = persistanceProjet.ChargerGestionUtilisateursComplete(persistanceProjet.Projet.GestionUtilisateurs);
            if (!retourUsers.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retourUsers);
                return 500;
            }

            try
            {
                // Column layout comes from the StructureUtilisateurProjet singleton; every loaded
                // user is exported, licensed or not, in collection order.
                ExportCsv<StructureUtilisateurProjet, Utilisateur> expCsv = new(StructureUtilisateurProjet.Singleton,
                    persistanceProjet.Projet.GestionUtilisateurs.Utilisateurs);

                // The stream is disposed at the end of this inner try block, so the file is closed
                // before the success message is shown.
                await using Stream? st = FileHelper.OuvrirFichierPourEnregistrer(file);
                expCsv.Exporter(st);
            }
            catch (Exception ex)
            {
                // Any exception from building the exporter, opening the file or writing is
                // reported with exit code 500, and the outer finally still disconnects.
                Prompt.ShowException(ex, false);
                return 500;
            }

            Prompt.ShowInformation(Traduction.rs_ligneCommandeSucces);
            return 0;
        }
        finally
        {
            persistanceProjet.Deconnecter(true);
        }
    }
}
