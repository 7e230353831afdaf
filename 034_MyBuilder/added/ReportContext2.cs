using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using GalroVik.FW.Classe;
using GalroVik.RUI.VueModele;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.Persistance.Fabrique;
using MyBuilder.BI.Persistance.Interface;
using MyBuilder.Engine.Processus;
using MyBuilder.RUI.VueModele;
using MyBuilder.RUI.VueModele.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele;
using MyPersistance.FW.Persistance.Classe;
using MyTranslation.FW;
using MyBuilder.RUI;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.Interface;

/// <summary>
/// The Builder's main view model, behind ReportWindow2: the report designer over the
/// Builder's project manager and the workbook on which AppHelper runs.
/// </summary>
internal sealed class ReportContext2 : BuilderBaseDC
{
    private readonly ManagerProjetBuilder _managerProjetBuilder;

    private ReportContext2(ManagerProjetBuilder managerReport, ElementsTableur elementsTableur)
        : base(managerReport, elementsTableur)
    {
        _managerProjetBuilder = managerReport;
        CloseCommand = new DelegateCommand(AppHelper.CacherFenetrePrincipale);
    }

    /// <summary>
    /// Builds the context once per process. The workbook's zones and sheets are followed only
    /// when the Builder works on a workbook.
    /// </summary>
    internal static RetourAvecErreur<ReportContext2> CreerContexte(ManagerProjetBuilder managerReport, bool isAvecTableur)
    {
        try
        {
            FabriqueManagerConfigurationBuilderVM.Initialiser((builder, manager, undoRedoManager) =>
                new ManagerConfigurationBuilderVM(builder, (ManagerProjetBuilder)manager, undoRedoManager));
            return new RetourAvecErreur<ReportContext2>(new ReportContext2(managerReport, isAvecTableur ? new ElementsTableur(string.Empty) : null));
        }
        catch (Exception e)
        {
            return new RetourAvecErreur<ReportContext2>(e);
        }
    }

    public ManagerConfigurationBuilderVM ManagerConfigurationBuilderVM => (ManagerConfigurationBuilderVM)ManagerConfigurationVM;

    /// <summary>Hides the main window; the Builder stays in the tray.</summary>
    public ICommand CloseCommand { get; }

    public override bool IsModePage() => false;

    internal ManagerProjetBuilder GetManagerProjetBuilder() => _managerProjetBuilder;

    /// <summary>Closes what the designer has open and forgets the history (window closed, project refreshed).</summary>
    internal void FermerPopupEtViderHistorique()
    {
        ReportVM?.FermerPopup();
        UndoRedoManager.ViderUndoRedo();
    }

    /// <summary>Back to the sources: the report is left and the projects are shown again.</summary>
    internal void RetournerAuxSources(EventHandler contentRendered)
    {
        ManagerConfigurationBuilderVM.ReinitialiserVueSources();
        if (contentRendered != null && AppHelper.MainApplication.MainWindow != null)
            AppHelper.MainApplication.MainWindow.ContentRendered += contentRendered;
    }

    /// <summary>Opens a project file: it is imported as a local source and selected.</summary>
    internal Task OuvrirProjet(string nomProjet)
    {
        RetourAvecErreur<SourceLocale> resultat = _managerProjetBuilder.ImporterSource(nomProjet);
        if (!resultat.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(resultat, string.Empty);
            return Task.CompletedTask;
        }

        ManagerConfigurationBuilderVM.ChargerSource2(resultat.Retour, true);
        return Task.CompletedTask;
    }

    /// <summary>Loads the report that a cell's comment holds, its sources resolved from those given, and shows it.</summary>
    internal Task AfficherReportDepuisCommentaire(bool isMultiReport, string commentaire, Dictionary<string, SourceBase> sources)
    {
        IPersistanceReport persistance = FabriquePersistanceReport.Fabriquer();
        RetourAvecErreur<Tuple<GroupePersistantDico, bool>> groupe = persistance.CreerGroupeDicoDepuisCommentaire(commentaire, false);
        if (!groupe.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(groupe, string.Empty);
            return Task.CompletedTask;
        }

        // A source the user refuses ends the load quietly; the dialog has already said why.
        if (!ChargementReportHelper.ResoudreSourcesGroupe(ManagerReport, groupe.Retour.Item1, this, sources, MyError.rs_FichierProjetSourceInconnue))
            return Task.CompletedTask;

        RetourAvecErreur<ReportExecutableBase> retour = ChargementReportHelper.ChargerReport(ManagerReport, groupe.Retour.Item1, persistance);
        if (!retour.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(retour, string.Empty);
            return Task.CompletedTask;
        }

        AfficherReport(retour.Retour, isMultiReport);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Shows the update of the reports that an Office document links to: each link gives the
    /// sheet and address of a report (or of the report behind a chart) of the workbook.
    /// </summary>
    internal async Task MettreAJourReportsLies(TableurBase tableur, List<Tuple<bool, string, string>> liens, EventHandler contentRendered)
    {
        ReportUpdateVM vm = new ReportUpdateVM(tableur, _managerProjetBuilder, false, this, true);
        Func<RetourAvecErreur<Tuple<bool, List<IMyRange>>>> reportsLies = () =>
        {
            List<IMyRange> ranges = liens.Select(lien => tableur.GetRangeByZone(lien.Item3, lien.Item2)).Where(range => range != null).ToList();
            RetourAvecListErreur<List<IMyRange>> r = ProcessusReporting.GetReportsClasseur(tableur,
                item => (RetourAvecErreur<bool>)ranges.Any(range => range.Equals(item)), null, null);
            if (!r.IsOperationReussie)
                return r.ToRetour<Tuple<bool, List<IMyRange>>>();
            return Tuple.Create(true, r.Retour);
        };
        await vm.Initialiser(null);
        App.Views.TreeSelectionWindow2 fenetre = new App.Views.TreeSelectionWindow2(vm, reportsLies);
        fenetre.ContentRendered += contentRendered;
        GalroVik.RUI.Vue.WindowManager.ShowWindow(fenetre, vm, false, true);
    }

    /// <summary>After the workbook's zones and sheets are read: the designer's view follows them when asked.</summary>
    internal Task ActualiserApresLectureTableur(bool isRafraichir)
    {
        if (isRafraichir)
            RafraichirEtatVisualisation();
        return Task.CompletedTask;
    }

    /// <summary>Crosses (false) or consolidates (true) the report on screen into a multi-report.</summary>
    internal IRetourAvecErreur CroiserOuConsolider(bool isConsolidation)
    {
        if (ReportVM == null)
            return RetourAvecErreur.OperationReussie;
        PasserEnMultiReportExecute(ReportVM, isConsolidation);
        return RetourAvecErreur.OperationReussie;
    }
}
