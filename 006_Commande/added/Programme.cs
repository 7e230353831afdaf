using BuilderCLI.Commande;
using CommandLine;
using GalroVik.FW.Helper;
using IxteTroExpressDS.FW.FW.Classe;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Helper;
using MyBuilder.BI.Persistance.Classe;
using MyBuilder.Engine.Processus;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyIdentity.BI.MyEditeur;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyCore.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Helper;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Persistance.Fabrique;
using MyKernel.Engine.Moteur.Classe;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.MyEnum;

namespace BuilderCLI;

/// <summary>
/// Start of BuilderCLI: parses its verbs and hands each to the code that does its work. EditByBatch runs
/// 030's ModificationParLotHelper on every workbook of the source folder; Execute refreshes a workbook's reports
/// through 031's ProcessusReporting.MAJ_Classeur.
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
                (ExecuteCommand commande) => Executer(commande),
                (ModificationParLotCommand commande) => ModifierParLot(commande),
                erreurs => erreurs.All(e => e.Tag is ErrorType.HelpRequestedError or ErrorType.HelpVerbRequestedError) ? 0 : CODE_ERREUR);
    }

    private static int AfficherVersion()
    {
        Console.WriteLine(Editeur.VersionComplete);
        return 0;
    }

    /// <summary>
    /// Refreshes the reports of the workbook (those whose name Items gives, when it gives any) as a distribution
    /// refreshes a workbook (DiffusionSender), and saves it in place; an error is written and nothing is saved.
    /// </summary>
    private static int Executer(ExecuteCommand commande)
    {
        try
        {
            TableurDEDS.Initialiser(true, EnumTableur.DevExpress_Spreadsheet);
            ReportBuilder.InitialiserFabrique();
            MyBuilder.RPC.Client.InjecteurDependanceMyBuilderRpc.Initialiser();
            // The kernel's services and the Builder's project over the server, as the Builder's start registers them.
            MyKernel.BI.InjecteurDependanceMyKernel.Initialiser();
            MyKernel.RPC.Client.InjecteurDependanceMyKernelServiceGRPC.Initialiser();
            FabriquePersistanceMySystemClient.Add(EnumProduit.MyRecordCli, PersistanceMySystemClientLecture.InstancierLecture);
            Fabrique<EnumProduit, Projet>.Add(EnumProduit.MyRecordCli, _ => new ProjetBuilder());
            using var classeur = FabriqueTableur.OuvrirClasseur(TableurApplication.Tableur, commande.Workbook, false, false, EnumFiger.NeRienFaire, false);
            if (!classeur.TryGetRetour(out var tableur))
                return Erreur(commande, classeur);

            var manager = ProjectBuildContext.ManagerProjetBuilder;
            var processus = new ProcessusReporting(manager, null, manager.GetPreferenceMaxAllowedMemory());
            var reports = processus.GetReportsClasseurEtFabriquer(tableur, string.Empty, AjouterProjetDuReport);
            if (!reports.IsOperationReussie)
                return Erreur(commande, reports);

            var items = commande.Items?.ToList() ?? [];
            var miseAJour = processus.MAJ_Classeur(tableur, reports.Retour.Where(r => items.Count == 0 || items.Contains(r.NomReport())), false, false, false,
                null, null, new RecuperateurValeurs(), true, null);
            if (!miseAJour.IsOperationReussie)
                return Erreur(commande, miseAJour);

            tableur.Enregistrer();
            return 0;
        }
        catch (Exception e)
        {
            return Erreur(commande, new RetourAvecErreur(e));
        }
    }

    /// <summary>
    /// The project that the report of the cell names, on its server, is added when the saved servers don't hold it
    /// (as EditByBatch adds the one it is given); every report is refreshed.
    /// </summary>
    private static RetourAvecErreur<bool> AjouterProjetDuReport(IMyRange cellule)
    {
        var groupe = new PersistanceReport().CreerGroupeDicoDepuisCommentaire(cellule.Commentaire);
        if (groupe.IsOperationReussie)
            ProjectBuildContext.AjouterProjet(groupe.Retour.Item1.GetPropriete(ReportBase.TAG_NOM_SERVEUR, string.Empty),
                groupe.Retour.Item1.GetPropriete(ReportBase.TAG_NOM_NOM_MODELE_QUICK, ReportBase.TAG_ID_NOM_MODELE_QUICK, string.Empty));
        return new RetourAvecErreur<bool>(true);
    }

    private static int Erreur(ExecuteCommand commande, IRetourAvecErreur retour)
    {
        Console.Error.WriteLine($"Execute --Workbook {commande.Workbook}: {retour.MessageErreur}");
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
