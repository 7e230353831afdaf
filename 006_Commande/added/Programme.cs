using BuilderCLI.Commande;
using CommandLine;
using GalroVik.FW.Helper;
using IxteTroExpressDS.FW.FW.Classe;
using MyBuilder.BI.BI.Helper;
using MyIdentity.BI.MyEditeur;
using MyKernel.BI.Helper;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.MyEnum;

namespace BuilderCLI;

/// <summary>
/// Start of BuilderCLI: parses its verbs and hands each to the code that does its work. EditByBatch runs
/// 030's ModificationParLotHelper on every workbook of the source folder. No part holds the workbook refresh
/// that Execute asks for: that verb ends in this program's error.
/// </summary>
internal static class Programme
{
    internal const int CODE_ERREUR = 1;

    private static int Main(string[] args)
    {
        using var parser = new Parser(with => { with.CaseInsensitiveEnumValues = true; with.CaseSensitive = false; with.HelpWriter = Console.Out; with.AutoVersion = false; });
        return parser.ParseArguments(args, typeof(ExecuteCommand), typeof(ModificationParLotCommand), typeof(VersionCommand))
            .MapResult(
                (VersionCommand _) => AfficherVersion(),
                (ExecuteCommand commande) => NonDisponible($"Execute --Workbook {commande.Workbook}"),
                (ModificationParLotCommand commande) => ModifierParLot(commande),
                erreurs => erreurs.All(e => e.Tag is ErrorType.HelpRequestedError or ErrorType.HelpVerbRequestedError) ? 0 : CODE_ERREUR);
    }

    private static int AfficherVersion()
    {
        Console.WriteLine(Editeur.VersionComplete);
        return 0;
    }

    private static int NonDisponible(string verbe)
    {
        Console.Error.WriteLine($"{verbe}: the Builder's workbook refresh is not part of this build.");
        return CODE_ERREUR;
    }

    /// <summary>
    /// Points every report of each workbook of the folder at the given server, project, folder and model, in
    /// the groups saved in the cells' comments (the project is not opened), and saves the workbook in place,
    /// after a copy of it in the save folder when one is named.
    /// </summary>
    private static int ModifierParLot(ModificationParLotCommand commande)
    {
        if (!Directory.Exists(commande.PathDossierSource))
        {
            Console.Error.WriteLine($"EditByBatch --PathFolderSource {commande.PathDossierSource}: the folder does not exist.");
            return CODE_ERREUR;
        }

        TableurDEDS.Initialiser(true, EnumTableur.DevExpress_Spreadsheet);
        ProjectBuildContext.AjouterProjet(commande.Serveur, commande.Projet);
        foreach (string chemin in Directory.GetFiles(commande.PathDossierSource).Where(FichierExcelHelper.IsPathFichierExcel))
        {
            if (!string.IsNullOrEmpty(commande.NomDossierSauvegarde))
                File.Copy(chemin, Path.Combine(Directory.CreateDirectory(Path.Combine(commande.PathDossierSource, commande.NomDossierSauvegarde)).FullName, Path.GetFileName(chemin)), true);
            using var retour = FabriqueTableur.OuvrirClasseur(TableurApplication.Tableur, chemin, false, false, EnumFiger.NeRienFaire, false);
            if (!retour.TryGetRetour(out var tableur))
            {
                Console.Error.WriteLine($"{chemin}: {retour.MessageErreur}");
                return CODE_ERREUR;
            }

            ModificationParLotHelper.Execute(ModificationParLotHelper.InitialiserReports(tableur), ProjectBuildContext.ManagerProjetBuilder,
                commande.Serveur, commande.Projet, commande.Dossier, commande.Modele, commande.Modele, false);
            tableur.Enregistrer();
        }

        return 0;
    }
}
