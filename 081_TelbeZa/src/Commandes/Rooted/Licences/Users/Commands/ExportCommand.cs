/*
 * Writes all users of the authenticated account to a CSV file as the "export" subcommand, and can
 * include passwords. Appliquer reads the options, authenticates (exit code 301 on failure), then
 * initialises a ServiceSerialisationClient and loads the account's CompteSysteme (500 on failure).
 * It passes the account's users and the StructureUtilisateurLicence layout to ExportCsv, which
 * writes to the opened file. Any exception thrown while opening or writing the file is shown and
 * returns 500; success returns 0.
 */
using System.CommandLine;
using MyAdministrator.BI.Classe;
using MyException.FW.Classe;
using MyFile.Data.Helper;
using GalroVik.FW.Classe;
using MyIdentity.Service.Classe;
using MyIdentity.Service.Interface;
using TelbeZa.Helpers;
using MyTranslation.FW;

namespace TelbeZa.Commandes.Rooted.Licences.Users.Commands;

static class ExportCommand
{
    static readonly Option<string> _OptFile = new(name: "--file", description: Traduction.rs_FichierCSV) { IsRequired = true };
    /// <summary>
    /// Passwords are left out unless --withPwd is given.
    /// </summary>
    static readonly Option<bool> _OptWithPwd = new(name: "--withPwd", () => false, description: Traduction.rs_VoulezVousExporterAussiLesMotsDePasse) { IsRequired = false };

    /// <summary>
    /// Génère la commande est la rajoute au parent.
    /// </summary>
    /// <param name="parent">Commande parent</param>
    public static void Generer(Command parent)
    {
        var Command = new Command("export", Traduction.rs_ExporterUtilisateursFichierCsv);
        Command.AddOption(_OptFile);
        Command.AddOption(_OptWithPwd);
        Command.SetHandler(Appliquer);
        parent.AddCommand(Command);
    }

    /// <summary>
    /// Applique la commande après vérification des paramètres.
    /// </summary>
    /// <param name="context"></param>
    private static async Task<int> Appliquer(System.CommandLine.Invocation.InvocationContext context)
    {
        // The ?? guard turns a null path into an empty string before it reaches FileHelper.
        var fichierCsv = context.ParseResult.GetValueForOption(_OptFile) ?? "";
        var isExportAvecMotDePasse = context.ParseResult.GetValueForOption(_OptWithPwd);

        var RetourAuthent = Helper.VerifierAuthentificationServerCompte();
        if (!RetourAuthent.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(RetourAuthent);
            return 301;
        }

        var (authentification, compte) = RetourAuthent.Retour;
        var configurationServeur = Helper.CreerConfigurationServeur(authentification);
        using var serialClient = new ServiceSerialisationClient(configurationServeur, new ServiceSerialisationCallBackBouchon());
        var retourInit = serialClient.Initialiser(MyIdentity.BI.MyEditeur.MyEnum.EnumProduit.TelbeZa, true);
        if (!retourInit.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(retourInit);
            return 500;
        }

        var retourCompte = serialClient.GetCompteSysteme(compte.Id);
        if (!retourCompte.TryGetRetour(out CompteSysteme compteSys))
        {
            Prompt.ShowRetourAvecErreur(retourCompte);
            return 500;
        }

        try
        {
            // The password flag is written on the shared Singleton instance before the exporter is
            // built, so every run sets it explicitly from this invocation's option.
            var structure = StructureUtilisateurLicence.Singleton;
            structure.IsExportDesMotsDePasse = isExportAvecMotDePasse;
            ExportCsv<StructureUtilisateurLicence, MyIdentity.BI.Classe.UtilisateurSysteme> export = new ExportCsv<StructureUtilisateurLicence, MyIdentity.BI.Classe.UtilisateurSysteme>(structure, compteSys.Utilisateurs);
            // await using disposes the stream when the try block ends, after Exporter has written
            // to it; an exception while opening the file also lands in the catch.
            await using var flux = FileHelper.OuvrirFichierPourEnregistrer(fichierCsv);
            export.Exporter(flux);
        }
        catch (Exception ex)
        {
            // The exception is wrapped in a RetourAvecErreur so it is shown like any other command
            // error.
            Prompt.ShowRetourAvecErreur(new RetourAvecErreur(ex));
            return 500;
        }

        Prompt.ShowInformation(Traduction.rs_ligneCommandeSucces);
        return 0;
    }
}
