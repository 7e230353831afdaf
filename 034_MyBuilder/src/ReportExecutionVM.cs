using MyBuilder.BI.BI.Classe;
using GalroVik.FW;
using GalroVik.FW.MyEnumeration;
using GalroVik.RUI;
using GalroVik.RUI.VueModele;
using System;
using System.Linq;
using MyBuilder.Engine.Client.Service.Moteur.Connexion;
using MyBuilder.Engine.Client.Service.Reporting.Notification;
using MyBuilder.Engine.MyEnum;
using MyBuilder.Engine.Interface;
using MyBuilder.RUI.Controle.UiTraduction;
using MyTableur.FW.FW.Classe;
using GalroVik.RUI.VueModele.Container;
using GalroVik.RUI.VueModele.Interface;
using MyBuilder.RUI.VueModele.Container;
using GalroVik.FW.MyEnumeration;
using MyBuilder.Engine.Client.Service.Reporting.Interface;
using MyBuilder.RUI.VueModele.MyContainers;

/// <summary>
/// Représente une vueModele d'exécution d'un report
/// </summary>
internal sealed partial class ReportExecutionVM : GalroVik.RUI.VueModele.VueModeleBase
{
    /// <summary>
    /// Le tableur sur lequel le report est exécuté
    /// </summary>
    private readonly TableurBase tableur;

    /// <summary>
    /// La vueModele de mise à jour à fermer en cas d'abandon
    /// </summary>
    private readonly ReportUpdateVM? reportUpdateVM;

    /// <summary>
    /// Le worker exécutant le report
    /// </summary>
    private readonly GalroVik.RUI.VueModele.AbortableBackgroundWorker? worker;

    /// <summary>
    /// La fenêtre permettant d'annuler l'exécution
    /// </summary>
    private readonly App.Views.CancellationWindow? cancellationWindow;

    /// <summary>
    /// La vueModele de mise à jour du report
    /// </summary>
    private readonly MyBuilder.RUI.VueModele.MiseAJourReportElementVM? miseAJourReportElementVM;

    /// <summary>
    /// Binder du projet
    /// </summary>
    private readonly ManagerProjetBuilder? binder;

    /// <summary>
    /// Représente le processus de report
    /// </summary>
    private readonly MyBuilder.Engine.Processus.ProcessusReporting? processusReporting;

    /// <summary>
    /// Le gestionnaire des workers
    /// </summary>
    private readonly WorkerManager workerManager;

    /// <summary>
    /// Représente la valeur dans le tableur du report en cours d'éxécution
    /// </summary>
    private MyKernel.Engine.Moteur.Classe.RecuperateurValeurs? valeurRecuperees;

    /// <summary>
    /// Set once the report run has been started; read by code in other parts of this partial class.
    /// </summary>
    private bool isExecutionLancee;

    private bool isExecutionTerminee;

    private bool isErreur;

    private bool isFermetureDemandee;

    /// <summary>
    /// Représente le report en cours d'éxécution
    /// </summary>
    private ReportExecutionCellule? reportExecution;

    /// <summary>
    /// Handler raised when the execution completes; assigned outside the constructor.
    /// </summary>
    private EventHandler? executionTermineeHandler;

    private int nbEtapes;

    private bool isRequeteTerminee;

    /// <summary>
    /// Définit à true tant qu'une requete au serveur est en cours
    /// </summary>
    private bool isRequeteEnCours;

    /// <summary>
    /// Le libellé de l'étape en cours
    /// </summary>
    private string libelleEtape = MyTranslation.FW.Traduction.rs_LancementGenerationReport;

    /// <summary>
    /// La progression de l'exécution
    /// </summary>
    private int progression;

    /// <summary>
    /// Définit si l'annulation a été demandée
    /// </summary>
    private bool isAnnulationDemanded;

    /// <summary>
    /// Marks the view model as closed so closing work is not repeated.
    /// </summary>
    private bool isFermee;

    /// <summary>
    /// Constructeur
    /// </summary>
    internal ReportExecutionVM(TableurBase tableur, bool avecFenetreAnnulation, MyBuilder.RUI.VueModele.MiseAJourReportElementVM miseAJourReportElementVM, ManagerProjetBuilder binder, ReportUpdateVM? reportUpdateVM, WorkerManager workerManager, string libelleWorker, bool verifierAvantExecution)
    {
        this.tableur = tableur;
        this.reportUpdateVM = reportUpdateVM;
        this.workerManager = workerManager;
        if (avecFenetreAnnulation)
        {
            // The cancellation window is built before the early-return check so the failure path
            // can force it closed.
            this.cancellationWindow = new App.Views.CancellationWindow(this);
        }
        this.Initialiser();
        // When the pre-check fails, no worker or reporting process is created, so worker and
        // processusReporting stay null for the rest of the object's life.
        if (verifierAvantExecution && !PeutExecuter(tableur, binder, this.MettreAJourProgression))
        {
            // The flag is set on the field rather than through the property, because the property
            // setter would call processusReporting, which is still null here, and would ask the
            // user for confirmation.
            this.isAnnulationDemanded = true;
            this.OnPropertyChanged(nameof(IsAnnulationDemanded));
            this.cancellationWindow?.ForceClose();
            if (reportUpdateVM != null)
            {
                // The update window is closed too, so an aborted run leaves no window open.
                GalroVik.RUI.Vue.WindowManager.CloseWindow(reportUpdateVM, true, true);
            }
            return;
        }
        this.miseAJourReportElementVM = miseAJourReportElementVM;
        this.binder = binder;
        // The worker must report progress and accept CancelAsync, which IsAnnulationDemanded
        // relies on.
        this.worker = new GalroVik.RUI.VueModele.AbortableBackgroundWorker(this.workerManager, libelleWorker, false, false) { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
        this.worker.DoWork += this.OnDoWork;
        this.worker.RunWorkerCompleted += this.OnRunWorkerCompleted;
        this.worker.ProgressChanged += this.OnProgressChanged;
        // The reporting process is created last, after binder is assigned, because it reads the
        // memory preference from the binder.
        this.processusReporting = new MyBuilder.Engine.Processus.ProcessusReporting(this.binder, null, this.binder.GetPreferenceMaxAllowedMemory());
    }

    /// <summary>
    /// Définit si on est en cours d'éxecution sur le worker
    /// </summary>
    public bool IsRequeteEnCours
    {
        get { return isRequeteEnCours; }
        set
        {
            isRequeteEnCours = value;
            this.OnPropertyChanged(nameof(IsRequeteEnCours));
        }
    }

    /// <summary>
    /// Titre de la fenêtre avec la progression
    /// </summary>
    public string Titre
    {
        get
        {
            // The title is the running label followed by the progression value placed between two
            // resource strings.
            return string.Concat(MyTranslation.FW.Traduction.rs_ExecutionDuReportEnCours, ResourceStrings.GetString(-1113809065), this.Progression, ResourceStrings.GetString(-1113801574));
        }
    }

    /// <summary>
    /// Libellé de l'étape en cours
    /// </summary>
    public string LibelleEtape
    {
        get { return this.libelleEtape + ResourceStrings.GetString(-1113809063); }
        private set
        {
            this.libelleEtape = value;
            this.OnPropertyChanged(nameof(LibelleEtape));
        }
    }

    /// <summary>
    /// Progression de l'exécution
    /// </summary>
    public int Progression
    {
        get { return this.progression; }
        private set
        {
            this.progression = value;
            // Titre is notified as well because its text includes the progression.
            this.OnPropertyChanged(nameof(Titre));
            this.OnPropertyChanged(nameof(Progression));
        }
    }

    /// <summary>
    /// Définit si l'annulation est demandée. Demande confirmation à l'utilisateur avant d'arrêter l'exécution.
    /// </summary>
    public bool IsAnnulationDemanded
    {
        get { return this.isAnnulationDemanded; }
        set
        {
            this.isAnnulationDemanded = value;
            this.OnPropertyChanged(nameof(IsAnnulationDemanded));
            if (value)
            {
                // Execution is paused first, so the engine waits while the confirmation dialog is
                // shown.
                this.processusReporting!.AnnulerCreerTableau(GalroVik.FW.MyEnum.EnumEtatExecution.AskToContinue);
                // This assumes reportExecution is set before the user can ask to cancel.
                if (GalroVik.FW.Classe.Prompt.ShowQuestion(string.Format(MyTranslation.FW.Traduction.rs_VoulezVousArreterMajReport0, MyBuilder.BI.BI.Helper.LibelleReportHelper.GetLibelleReport(this.reportExecution, this.reportExecution!.Cellule, true, false)), null) == GalroVik.FW.MyEnum.EnumDialogResult.Yes)
                {
                    this.processusReporting.AnnulerCreerTableau(GalroVik.FW.MyEnum.EnumEtatExecution.Canceled);
                    // The worker is cancelled only after the engine is told the run is Canceled,
                    // so it stops cleanly.
                    this.worker!.CancelAsync();
                    this.LibelleEtape = string.Empty;
                    return;
                }
                // When the user declines, the flag is reset through the property, which raises the
                // change again; value is false on that call, so the dialog is not shown a second
                // time. The engine is then resumed.
                this.IsAnnulationDemanded = false;
                this.processusReporting.AnnulerCreerTableau(GalroVik.FW.MyEnum.EnumEtatExecution.Continue);
            }
        }
    }
}
