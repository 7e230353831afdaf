/*
 * Holds the state of a window that filters a list of report items. It keeps a filtered
 * ListCollectionView over those items, four filter choice lists with their selected values, and a
 * cascading source, folder and template selection. Setting a filter value stores it, raises its
 * notification, runs the matching Changer step where one exists, refreshes the view, and then
 * re-raises IsTousReportsSelected, whose tri-state value is computed from the visible items only.
 * Choosing a source refills the folders, and choosing a folder refills the templates. Of the
 * persistence and authentication callbacks, only the project-modified, liveness and disconnect
 * callbacks have bodies, and a project change can close the window.
 */
using App.Views;
using MyBuilder.BI.BI.Classe;
using MyBuilder.RUI.VueModele;
using MyCore.FW.Helper;
using GalroVik.FW.Classe;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.BI.Service.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.BI.Service.Persistance.Interface;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyPersistance.FW.Persistance.Classe;
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.ServiceModel;
using System.Windows.Data;
using System.Windows.Input;

[CallbackBehavior(UseSynchronizationContext = false)]
internal sealed partial class ReportsFilterVM : VueModeleBaseDC, IAuthentificationPersistanceMySystemCallback, IPersistanceMySystemServiceContractCallBack, IServicePersistanceMySystemCallBack, IServiceAuthentificationCallBack, ISelectionAnnulable
{
    /// <summary>
    /// Builds every collection once, and all are held in readonly fields, so bindings can keep the
    /// same instances while their contents change. The source list is copied from
    /// ManagerConfigurationBuilderVM.AllSources by the ObservableCollection constructor, so sources
    /// added to that manager later do not appear here.
    /// </summary>
    internal ReportsFilterVM(ReportContext2 context)
    {
        this.reportContext = context;
        this.filtreEmplacements = new MyObservableCollectionSimple<ValeurTexteVM>();
        this.filtreSources = new MyObservableCollectionSimple<ValeurTexteVM>();
        this.filtreDossiers = new MyObservableCollectionSimple<ValeurTexteVM>();
        this.filtreModeles = new MyObservableCollectionSimple<ValeurTexteVM>();
        this.reports = new ObservableCollection<ItemModificationVM>();
        ListCollectionView listCollectionView = new ListCollectionView(this.reports);
        // Every item of reports is tested by PasseFiltres. Existing items are tested again only
        // when the view is refreshed, which is why each filter setter calls ReportsView.Refresh
        // after storing its new value.
        listCollectionView.Filter = new Predicate<object>(this.PasseFiltres);
        this.reportsView = listCollectionView;
        // Each source is wrapped in a NommableValeurArbreVM whose display name is read from the
        // bound object's Nom.
        this.sources = new ObservableCollection<NommableValeurVM<ISourceVM<SourceBase>>>(from source in this.reportContext.ManagerConfigurationBuilderVM.AllSources
            select new NommableValeurArbreVM<ISourceVM<SourceBase>>(source, s => s.ObjetBinded.Nom, null));
        // Folders and templates start empty. They are refilled through RemplirDossiers and
        // RemplirModeles from the SelectedSource and SelectedDossier setters.
        this.dossiers = new ObservableCollectionAddRange<NommableValeurVM<DossierPubliedVM>>();
        this.modeles = new ObservableCollection<NommableValeurVM<ModelePubliedVM>>();
    }

    public MyObservableCollectionSimple<ValeurTexteVM> FiltreEmplacements
    {
        get
        {
            return this.filtreEmplacements;
        }
    }

    public ValeurTexteVM FiltreEmplacement
    {
        get
        {
            return this.filtreEmplacement;
        }
        set
        {
            // The field is stored and announced before ChangerEmplacement runs and before the
            // refresh. IsTousReportsSelected is raised last because the set of visible reports,
            // and with it the tri-state value, may have changed.
            this.filtreEmplacement = value;
            base.OnPropertyChanged(FiltreEmplacementPropertyName);
            this.ChangerEmplacement(value);
            this.ReportsView.Refresh();
            base.OnPropertyChanged(IsTousReportsSelectedPropertyName);
        }
    }

    public MyObservableCollectionSimple<ValeurTexteVM> FiltreSources
    {
        get
        {
            return this.filtreSources;
        }
    }

    public ValeurTexteVM FiltreSource
    {
        get
        {
            return this.filtreSource;
        }
        set
        {
            // Same sequence as the location filter, with ChangerSource as the dependent step.
            this.filtreSource = value;
            base.OnPropertyChanged(FiltreSourcePropertyName);
            this.ChangerSource(value);
            this.ReportsView.Refresh();
            base.OnPropertyChanged(IsTousReportsSelectedPropertyName);
        }
    }

    public MyObservableCollectionSimple<ValeurTexteVM> FiltreDossiers
    {
        get
        {
            return this.filtreDossiers;
        }
    }

    public ValeurTexteVM FiltreDossier
    {
        get
        {
            return this.filtreDossier;
        }
        set
        {
            // Same sequence as the location filter, with ChangerDossier as the dependent step.
            this.filtreDossier = value;
            base.OnPropertyChanged(FiltreDossierPropertyName);
            this.ChangerDossier(value);
            this.ReportsView.Refresh();
            base.OnPropertyChanged(IsTousReportsSelectedPropertyName);
        }
    }

    public MyObservableCollectionSimple<ValeurTexteVM> FiltreModeles
    {
        get
        {
            return this.filtreModeles;
        }
    }

    public ValeurTexteVM FiltreModele
    {
        get
        {
            return this.filtreModele;
        }
        set
        {
            // The template filter has no dependent Changer step; it only refreshes the view and
            // the select-all state.
            this.filtreModele = value;
            base.OnPropertyChanged(FiltreModelePropertyName);
            this.ReportsView.Refresh();
            base.OnPropertyChanged(IsTousReportsSelectedPropertyName);
        }
    }

    public ListCollectionView ReportsView
    {
        get
        {
            return this.reportsView;
        }
    }

    public bool? IsTousReportsSelected
    {
        get
        {
            // Only reports that pass the filter are enumerated, so hidden reports never affect the
            // result. With no visible reports, All on an empty sequence is true, so true is
            // returned.
            if (this.ReportsView.OfType<ItemModificationVM>().All((ItemModificationVM report) => report.IsChecked))
            {
                return new bool?(true);
            }
            if (this.ReportsView.OfType<ItemModificationVM>().All((ItemModificationVM report) => !report.IsChecked))
            {
                return new bool?(false);
            }
            // Example: with 3 visible reports and 2 of them checked, neither All holds, so null is
            // returned, which a three-state check box shows as indeterminate.
            return default(bool?);
        }
        set
        {
            // A null value changes no item, but the notification below still fires, so the bound
            // control re-reads the computed state.
            if (value != null)
            {
                if (value.Value)
                {
                    // Only visible reports are checked or unchecked; reports hidden by the filters
                    // keep their IsChecked value.
                    this.ReportsView.OfType<ItemModificationVM>().ForEach(delegate(ItemModificationVM report) {
                        report.IsChecked = true;
                    });
                }
                else
                {
                    this.ReportsView.OfType<ItemModificationVM>().ForEach(delegate(ItemModificationVM report) {
                        report.IsChecked = false;
                    });
                }
            }
            base.OnPropertyChanged(IsTousReportsSelectedPropertyName);
        }
    }

    public ObservableCollection<NommableValeurVM<ISourceVM<SourceBase>>> Sources
    {
        get
        {
            return this.sources;
        }
    }

    public NommableValeurVM<ISourceVM<SourceBase>> SelectedSource
    {
        get
        {
            return this.selectedSource;
        }
        set
        {
            // IsSourceFichierSelected is derived from the selected source, so it is announced
            // together with SelectedSource before the folder list is rebuilt.
            this.selectedSource = value;
            base.OnPropertyChanged(SelectedSourcePropertyName);
            base.OnPropertyChanged(IsSourceFichierSelectedPropertyName);
            this.RemplirDossiers();
        }
    }

    public ObservableCollectionAddRange<NommableValeurVM<DossierPubliedVM>> Dossiers
    {
        get
        {
            return this.dossiers;
        }
    }

    public NommableValeurVM<DossierPubliedVM> SelectedDossier
    {
        get
        {
            return this.selectedDossier;
        }
        // The folder setter only refills the template choices (RemplirModeles); unlike the source
        // filter's ChangerSource(value), it resets no filter.
        set
        {
            this.selectedDossier = value;
            base.OnPropertyChanged(SelectedDossierPropertyName);
            this.RemplirModeles();
        }
    }

    public ObservableCollection<NommableValeurVM<ModelePubliedVM>> Modeles
    {
        get
        {
            return this.modeles;
        }
    }

    public NommableValeurVM<ModelePubliedVM> SelectedModele
    {
        get
        {
            return this.selectedModele;
        }
        set
        {
            this.selectedModele = value;
            base.OnPropertyChanged(SelectedModelePropertyName);
        }
    }

    public bool IsSourceFichierSelected
    {
        get
        {
            NommableValeurVM<ISourceVM<SourceBase>> sourceSelected = this.SelectedSource;
            // Returns false when nothing is selected or the selected entry has no value; otherwise
            // asks the bound source object whether it is a file source.
            return ((sourceSelected != null) ? sourceSelected.Valeur : null) != null && this.SelectedSource.Valeur.ObjetBinded.IsSourceFichier();
        }
    }

    public bool IsTravailEnCours
    {
        get
        {
            return this.isTravailEnCours;
        }
        set
        {
            this.isTravailEnCours = value;
            base.OnPropertyChanged(IsTravailEnCoursPropertyName);
        }
    }

    /// <summary>
    /// Lets the selection control veto a change of data source. Only a single-item selection
    /// holding a source is checked; reselecting the current source is always accepted, and any
    /// other list is never cancelled. For a new source the change is cancelled when IsSourceSelectionnable returns
    /// false for it.
    /// </summary>
    public bool IsAnnulerSelection(IList selection)
    {
        bool result;
        if (selection.Count == 1 && selection[0] is NommableValeurVM<ISourceVM<SourceBase>> source)
        {
            // The casts to object force a reference comparison, so only the very same entry
            // instance counts as a reselection, whatever equality the wrapper type defines.
            if ((object)this.selectedSource == (object)source)
            {
                result = false;
            }
            else
            {
                result = !this.IsSourceSelectionnable(source);
            }
        }
        else
        {
            result = false;
        }
        return result;
    }

    public ICommand AppliquerCommand
    {
        get
        {
            // The command is created on first access and cached, so every binding receives the
            // same instance. Its CanExecute comes from CanAppliquer.
            return this.appliquerCommand = (this.appliquerCommand ?? new DelegateCommand(new Action(this.Appliquer), new Func<bool>(this.CanAppliquer)));
        }
    }

    public ICommand FermerCommand
    {
        get
        {
            // Cached the same way as AppliquerCommand, but built without a CanExecute delegate.
            return this.fermerCommand = (this.fermerCommand ?? new DelegateCommand(new Action(this.Fermer)));
        }
    }

    /// <summary>
    /// This callback, and each one below with an empty body, is a member of the implemented service
    /// callback contracts; the notification it carries changes nothing in this view model.
    /// </summary>
    public void CallBack_ModificationModeleManagement(GroupePersistantBinaire groupe, Jeton jeton)
    {
    }

    public void CallBack_AjouterItemProjet(ConteneurCollaboratifDataContractData conteneur)
    {
    }

    public void CallBack_SupprimerItemProjet(ConteneurCollaboratifDataContractData conteneur)
    {
    }

    public void CallBack_VerrouillerItem(string nomItem, Jeton jeton)
    {
    }

    public void CallBack_DeverrouillerItem(string nomItem, Jeton jeton)
    {
    }

    public void CallBack_VerrouillerModelesPublied(Jeton jeton)
    {
    }

    public void CallBack_DeverrouillerModelesPublied()
    {
    }

    public void CallBack_RenommerTableCorrespondance(string ancienNom, string nouveauNom)
    {
    }

    public void CallBack_SupprimerTableCorrespondance(string nom)
    {
    }

    public void CallBack_AjouterTableCorrespondance(string nom, GroupePersistantBinaire groupe)
    {
    }

    public void CallBack_EnregistrerTableCorrespondance(string nom, GroupePersistantBinaire groupe)
    {
    }

    public void CallBack_DeverrouillerTablesCorrespondances(Jeton jeton)
    {
    }

    public void CallBack_VerrouillerTablesCorrespondances(Jeton jeton)
    {
    }

    public void CallBack_DeverrouillerGestionETL(Jeton jeton)
    {
    }

    public void CallBack_VerrouillerGestionETL(Jeton jeton)
    {
    }

    public void CallBack_EnregistrerItem(string nomItem, GroupePersistantBinaire groupe, Jeton jeton, EnumContexteEnregistrement contexte)
    {
    }

    public void CallBack_RenommerItem(string ancienNom, string nouveauNom)
    {
    }

    public void CallBack_DemanderUtilisateurDeconnecter()
    {
    }

    public void CallBack_AjouterDiffusion(ConteneurCollaboratifDataContractMessenger conteneur)
    {
    }

    public void CallBack_SupprimerDiffusion(ConteneurCollaboratifDataContractMessenger conteneur)
    {
    }

    public void CallBack_VerrouillerDiffusion(string nom, Jeton jeton)
    {
    }

    public void CallBack_DeverrouillerDiffusion(string nom, Jeton jeton)
    {
    }

    public void CallBack_EnregistrerDiffusion(string nom, Jeton jeton)
    {
    }

    public void CallBack_RenommerDiffusion(string ancienNom, string nouveauNom)
    {
    }

    public void CallBack_AjouterProgrammation(string nom, GroupePersistantBinaire groupe)
    {
    }

    public void CallBack_EnregistrerProgrammation(string nom, GroupePersistantBinaire groupe, Jeton jeton)
    {
    }

    public void CallBack_SupprimerProgrammation(string nom)
    {
    }

    public void CallBack_NotifierServeurSMTP(GroupePersistantBinaire groupe)
    {
    }

    public void CallBack_EnregistrerServeursFTP(GroupePersistantBinaire groupe, Jeton jeton)
    {
    }

    public void CallBack_EnregistrerProprietesOneDrives(GroupePersistantBinaire groupe, Jeton jeton)
    {
    }

    public void CallBack_EnregistrerTokensOAuth()
    {
    }

    public void CallBack_EnregistrerProprietesCenter(string proprietes)
    {
    }

    public void CallBack_EnregistrerProprietesIdentifiantConnexion(GroupePersistantBinaire groupe)
    {
    }

    public void CallBack_VerrouillerEmailSiErreurMessenger(Jeton jeton)
    {
    }

    public void CallBack_DeverrouillerEmailSiErreurMessenger()
    {
    }

    public void CallBack_EnregistrerEmailErreurParDefaut(GroupePersistantBinaire groupe)
    {
    }

    public void CallBack_VerrouillerDashboard(string nom, Jeton jeton)
    {
    }

    public void CallBack_DeverrouillerDashboard(string nom, Jeton jeton)
    {
    }

    /// <summary>
    /// Reacts only when the selected source is a project source whose Nom equals nomProjet; string
    /// != compares ordinally and is case-sensitive. The class's CallbackBehavior sets
    /// UseSynchronizationContext to false, so WCF does not post this call to the UI thread's
    /// context.
    /// </summary>
    public void CallBack_ProjetModified(string nomProjet, EnumProjetOrigineModification origine, Jeton jeton)
    {
        SourceProjetBuilder sourceProjet = this.selectedSource?.Valeur?.ObjetBinded as SourceProjetBuilder;
        if (sourceProjet == null)
        {
            return;
        }
        string nom = sourceProjet.Nom;
        if (nomProjet != nom)
        {
            return;
        }
        // The message is shown for every origin once the project matches. Example: if the selected
        // project is renamed elsewhere, the message appears and the window then closes, whereas
        // other origins leave the window open.
        Prompt.ShowInformation(origine.ToMessageProjetModifiedConsequence(EnumProduit.MyBuilder, jeton));
        switch (origine)
        {
            case EnumProjetOrigineModification.Suppression:
            case EnumProjetOrigineModification.Renommage:
            case EnumProjetOrigineModification.Remplacement:
                // Deletion, renaming and replacement of the selected project close this window.
                WindowManager.CloseWindow(this, false, true);
                return;
            default:
                return;
        }
    }

    public void OnFaulted()
    {
    }

    /// <summary>
    /// Answers the service's liveness probe with true unconditionally.
    /// </summary>
    public bool CallBack_IsUtilisateurVivant()
    {
        return true;
    }

    public void CallBack_ModifierProgrammation(string nom, Jeton jeton)
    {
    }

    public void CallBack_IsAlive()
    {
    }

    public void CallBack_DeconnecterUtilisateur()
    {
        // A forced disconnection is handled the same way as a channel fault, through OnFaulted.
        this.OnFaulted();
    }

    /// <summary>
    /// Supplies ManagerConfigurationBuilderVM, whose AllSources fill the source list in the
    /// constructor.
    /// </summary>
    private readonly ReportContext2 reportContext;

    private ReportUpdateVM reportUpdateVM;

    private readonly MyObservableCollectionSimple<ValeurTexteVM> filtreEmplacements;

    private ValeurTexteVM filtreEmplacement;

    /// <summary>
    /// Each property-name string is computed once per type from a lambda over its property, so
    /// OnPropertyChanged receives a name tied to the member rather than a literal.
    /// </summary>
    private static readonly string FiltreEmplacementPropertyName = ReflexionHelper<ReportsFilterVM>.GetNomMembreAvecAjout<ValeurTexteVM>((ReportsFilterVM o) => o.FiltreEmplacement);

    private readonly MyObservableCollectionSimple<ValeurTexteVM> filtreSources;

    private ValeurTexteVM filtreSource;

    private static readonly string FiltreSourcePropertyName = ReflexionHelper<ReportsFilterVM>.GetNomMembreAvecAjout<ValeurTexteVM>((ReportsFilterVM o) => o.FiltreSource);

    private readonly MyObservableCollectionSimple<ValeurTexteVM> filtreDossiers;

    private ValeurTexteVM filtreDossier;

    private static readonly string FiltreDossierPropertyName = ReflexionHelper<ReportsFilterVM>.GetNomMembreAvecAjout<ValeurTexteVM>((ReportsFilterVM o) => o.FiltreDossier);

    private readonly MyObservableCollectionSimple<ValeurTexteVM> filtreModeles;

    private ValeurTexteVM filtreModele;

    private static readonly string FiltreModelePropertyName = ReflexionHelper<ReportsFilterVM>.GetNomMembreAvecAjout<ValeurTexteVM>((ReportsFilterVM o) => o.FiltreModele);

    /// <summary>
    /// Backing list of report items; bindings see it only through reportsView.
    /// </summary>
    private readonly ObservableCollection<ItemModificationVM> reports;

    /// <summary>
    /// Filtered view over reports. The filter setters and IsTousReportsSelected all work on this
    /// view, so they act only on items accepted by PasseFiltres.
    /// </summary>
    private readonly ListCollectionView reportsView;

    private static readonly string IsTousReportsSelectedPropertyName = ReflexionHelper<ReportsFilterVM>.GetNomMembreAvecAjout<bool?>((ReportsFilterVM o) => o.IsTousReportsSelected);

    private readonly ObservableCollection<NommableValeurVM<ISourceVM<SourceBase>>> sources;

    /// <summary>
    /// Drives IsSourceFichierSelected, the folder list and the project check in
    /// CallBack_ProjetModified.
    /// </summary>
    private NommableValeurVM<ISourceVM<SourceBase>> selectedSource;

    private static readonly string SelectedSourcePropertyName = ReflexionHelper<ReportsFilterVM>.GetNomMembreAvecAjout<NommableValeurVM<ISourceVM<SourceBase>>>((ReportsFilterVM o) => o.SelectedSource);

    private readonly ObservableCollectionAddRange<NommableValeurVM<DossierPubliedVM>> dossiers;

    private NommableValeurVM<DossierPubliedVM> selectedDossier;

    private static readonly string SelectedDossierPropertyName = ReflexionHelper<ReportsFilterVM>.GetNomMembreAvecAjout<NommableValeurVM<DossierPubliedVM>>((ReportsFilterVM o) => o.SelectedDossier);

    private readonly ObservableCollection<NommableValeurVM<ModelePubliedVM>> modeles;

    private NommableValeurVM<ModelePubliedVM> selectedModele;

    private static readonly string SelectedModelePropertyName = ReflexionHelper<ReportsFilterVM>.GetNomMembreAvecAjout<NommableValeurVM<ModelePubliedVM>>((ReportsFilterVM o) => o.SelectedModele);

    private static readonly string IsSourceFichierSelectedPropertyName = ReflexionHelper<ReportsFilterVM>.GetNomMembreAvecAjout<bool>((ReportsFilterVM o) => o.IsSourceFichierSelected);

    private bool isTravailEnCours;

    private static readonly string IsTravailEnCoursPropertyName = ReflexionHelper<ReportsFilterVM>.GetNomMembreAvecAjout<bool>((ReportsFilterVM o) => o.IsTravailEnCours);

    /// <summary>
    /// Created by the command getters on first access and reused afterwards.
    /// </summary>
    private ICommand appliquerCommand;

    private ICommand fermerCommand;
}
