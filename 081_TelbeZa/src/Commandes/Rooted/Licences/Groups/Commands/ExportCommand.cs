/*
 * Adds an "export" subcommand that writes licence groups to the CSV file given by --file. The
 * handler checks the stored server login, then initialises a serialization client and loads the
 * logged-in user's system account. It keeps only the matching groups and writes them through the
 * group-licence CSV structure. A failed login check returns 301, any later failure 500 and success
 * 0.
 */
using System.CommandLine;
using System.CommandLine.Invocation;
using MyAdministrator.BI.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyFile.Data.Helper;
using GalroVik.FW.Classe;
using MyIdentity.BI.Classe;
using MyIdentity.BI.MyEnum;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.Service.Classe;
using MyKernel.BI.BI.Classe;
using TelbeZa.Helpers;
using MyTranslation.FW;

namespace TelbeZa.Commandes.Rooted.Licences.Groups.Commands;

internal static class ExportCommand
{
    #region constructor

    /// <summary>
    /// Options are built once and shared by every command built here. IsRequired makes the parser
    /// reject a call without --file before the handler runs.
    /// </summary>
    static ExportCommand()
    {
        _OptFile = new Option<string?>("--file", Traduction.rs_FichierCSV);
        _OptFile.IsRequired = true;
    }

    #endregion

    #region Property

    private static readonly Option<string?> _OptFile;

    #endregion

    #region methods

    public static void Generer(Command parent)
    {
        Command cmd = new Command("export", Traduction.rs_ExporterGroupesIdPFichierCsv);

        cmd.AddOption(_OptFile);

        cmd.SetHandler(Appliquer);
        parent.AddCommand(cmd);
    }

    #endregion

    #region Functions private

    private static async Task<int> Appliquer(InvocationContext context)
    {
        var file = context.ParseResult.GetValueForOption(_OptFile) ?? "";

        var verifyResult = Helper.VerifierAuthentificationServerCompte();
        if (verifyResult.IsOperationReussie == false)
        {
            Prompt.ShowRetourAvecErreur(verifyResult);
            return 301;
        }

        (var authentification, var compteLogin) = verifyResult.Retour;

        var conf = Helper.CreerConfigurationServeur(authentification);

        using var serialClient = new ServiceSerialisationClient(conf, new ServiceSerialisationCallBackBouchon());


        IRetourAvecErreur result = serialClient.Initialiser(EnumProduit.TelbeZa, true);
        if (result.IsOperationReussie == false)
        {
            Prompt.ShowRetourAvecErreur(result);
            return 500;
        }

        var retourGetCompte = serialClient.GetCompteSysteme(compteLogin.Id);
        if (retourGetCompte.TryGetRetour(out var compteSysteme) == false)
        {
            Prompt.ShowRetourAvecErreur(retourGetCompte);
            return 500;
        }

        // This catch covers only filtering, opening the file and writing. Earlier failures arrive
        // as returned results, not exceptions.
        try
        {
            var structure = StructureGroupeLicence.Singleton;
            // A group qualifies when it is AD and at least one category is not Inside and has the
            // Manager, Viewer or Center type. A group with two such categories still appears once.
            var groupesLicences = compteSysteme.Groupes.Where(g => g.IsAD &&
                    g.Categories.Any(c => c.Categorie is
                    {
                        Inside: EnumInside.Non, 
                        Type: EnumLicence.Manager or EnumLicence.Viewer or EnumLicence.Center
                    }))
                .ToList();

            var exportCsv = new ExportCsv<StructureGroupeLicence, GroupeSysteme>(structure, groupesLicences);

            // The stream is closed when the try block ends, so an error raised while closing is
            // also caught below.
            await using var stream = FileHelper.OuvrirFichierPourEnregistrer(file);

            exportCsv.Exporter(stream);
        }
        catch (Exception e)
        {
            Prompt.ShowRetourAvecErreur(new RetourAvecErreur(e, true));
            return 500;
        }

        Prompt.ShowInformation(Traduction.rs_ligneCommandeSucces);

        return 0;
    }

    #endregion
}
