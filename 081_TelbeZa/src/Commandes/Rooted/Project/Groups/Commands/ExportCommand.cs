/*
 * Registers an "export" subcommand that writes every member of every group of the current project
 * to the CSV file named by the required --file option. The handler first checks project
 * authentication, then builds a server configuration and a project persistence, initializes it,
 * loads the project and its full user management, and only then reads the groups. Each (user,
 * group) pair is handed to a CSV exporter that writes into a file opened for saving. It returns
 * 301 when authentication fails, 500 when initialization, loading or writing fails, and 0 on
 * success.
 */
using MyAdministrator.BI.Classe;
using MyAdministrator.RPC.Client;
using GalroVik.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Securite.Classe;
using TelbeZa.Commandes.Rooted.Project.Users.Commands;
using TelbeZa.Helpers;
using MyTranslation.FW;
using System.CommandLine;
using System.CommandLine.Invocation;
using MyException.FW.Interface;
using MyFile.Data.Helper;
using Helper = TelbeZa.Helpers.Helper;
using MyIdentity.BI.MyEditeur.MyEnum;

namespace TelbeZa.Commandes.Rooted.Project.Groups.Commands;

internal static class ExportCommand
{
    private static readonly Option<string> _OptFile = new("--file", Traduction.rs_FichierCSV) { IsRequired = true };

    public static void Generer(Command parent)
    {
        var command = new Command("export", Traduction.rs_ExporterUtilisateursGroupesDansFichierCsv);

        command.AddOption(_OptFile);

        command.SetHandler(Appliquer);

        parent.AddCommand(command);
    }

    private static async Task<int> Appliquer(InvocationContext context)
    {
        // IsRequired makes the parser reject a missing --file, so the empty fallback only keeps
        // the value non-null.
        var file = context.ParseResult.GetValueForOption(_OptFile) ?? "";

        var verify = Helper.VerifierAuthentificationProjet();
        if (verify.IsOperationReussie == false)
        {
            Prompt.ShowRetourAvecErreur(verify);

            return 301;
        }

        var (auth, infoCompte) = verify.Retour;

        var config = Helper.CreerConfigurationServeur(auth);
        var persistanceProjet = FabriquePersistanceProjet.Creer(EnumProduit.TelbeZa, config, auth.Projet, infoCompte);

        var retInit = persistanceProjet.InitialiserPersistance(new MyKernel.BI.Service.Persistance.ServicePersistanceCallBackBouchon(false), auth.LoginProjet);
        if (retInit.IsOperationReussie == false)
        {
            Prompt.ShowRetourAvecErreur(retInit);

            return 500;
        }

        try
        {
            // A new project object must be assigned before ChargerProjet and the user-management
            // load, which both work on persistanceProjet.Projet.
            persistanceProjet.Projet = MyCore.FW.Classe.Fabrique<EnumProduit, Projet>.Fabriquer(EnumProduit.TelbeZa);
            persistanceProjet.GetPersistance().ChargerProjet(persistanceProjet.Projet);

            // The null-forgiving cast assumes the factory returned a PersistanceProjetBase; any
            // other type makes this line throw NullReferenceException.
            var ret = (persistanceProjet as PersistanceProjetBase)!.ChargerGestionUtilisateursComplete(persistanceProjet.Projet.GestionUtilisateurs, null, true, false);
            if (ret.IsOperationReussie == false)
            {
                Prompt.ShowRetourAvecErreur(ret);

                return 500;
            }

            var groups = persistanceProjet.Projet.GestionUtilisateurs.Groupes.Where(g => g.Utilisateurs.Count > 0).ToList();

            // A user in several groups yields one row per group: groups A {u1, u2} and B {u1} give
            // (u1, A), (u2, A), (u1, B).
            var users = groups.SelectMany(g => g.Utilisateurs, (g, u) => (u, g)).ToList();

            var export = new ExportCsv<StructureGroupeProjet, (Utilisateur User, UtilisateurGroupe Groupe)>(StructureGroupeProjet.Singleton, users);

            try
            {
                // await using disposes the stream even when Exporter throws; errors from opening
                // or writing are caught below and give 500.
                await using var f = FileHelper.OuvrirFichierPourEnregistrer(file);
                export.Exporter(f);
            }
            catch (Exception ex)
            {
                Prompt.ShowException(ex, false);

                return 500;
            }

            Prompt.ShowInformation(Traduction.rs_ligneCommandeSucces);

            return 0;
        }
        finally
        {
            // Runs on every exit after a successful initialization, including the 500 returns and
            // the caught export error.
            persistanceProjet.Deconnecter(true);
        }
    }
}
