/*
 * Drives a multi-step wizard that exports part of a bound project (configuration, dashboards,
 * diffusions, models, user groups, ETL and schedules) into a file whose extension depends on
 * whether this is the final step. One sub view-model per step supplies that step's choices and
 * rules. Before export, dashboards and diffusions are reloaded from persistence, and groups,
 * dashboards, diffusions and models are stripped of references that fall outside the exported set.
 * The user picks a destination, which triggers OkExecute, then IsValide, then Appliquer; Appliquer
 * runs the validation on a worker thread and hands the result to OnValidationCompleted. That
 * method returns to the UI through the dispatcher. A single cancellation source is shared by the
 * load walks and cancelled when the window closes.
 */
#region Using
using MyAdministrator.BI.Classe;
using MyAdministrator.BI.MyEnum;
using MyAdministrator.RUI.VueModele.MyEnum;
using MyBuilder.BI.BI.Interface;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Helper;
using VelmeRex.BI.Persistance.Interface;
using MyCore.FW.Helper;
using MyData.BI.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyFile.Data.Helper;
using GalroVik.FW;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.FW.Interface;
using GalroVik.RUI;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele.Interface;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.BI.Securite.Classe;
using MyKernel.BI.Service.Authentification;
using MyKernel.RUI.Commun;
using MyKernel.RUI.VueModele;
using MyMessenger.BI.BI.Classe;
using MyMessenger.BI.Persistance.Interface;
using MyMessenger.BI.Service;
using MyMessenger.BI.Service.Interface;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;
using GalroVik.FW.MyEnum;
#endregion Using
namespace MyAdministrator.RUI.VueModele
{
  public sealed partial class ExportExtensionDC : AssistantBaseDC<EnumEtapeExportExtension>, ISpinner
  {
    #region ChampsPrives
    /// <summary>
    /// The project being exported. Its ObjetBinded supplies the dashboard page, the messenger
    /// diffusions, the user groups, the attributes and the published folders read throughout this
    /// class.
    /// </summary>
    internal readonly ProjetAdministratorDC BoundProjet;
    private readonly ProjetExtension extensionProjet;
    private readonly SourceProjetClient sourceClient;
    /// <summary>
    /// Cancelled by OnFermer. Its token is passed to the dashboard and diffusion tree walks so a
    /// load in progress can observe the window closing.
    /// </summary>
    private readonly CancellationTokenSource cancellationSource;
    private readonly CancellationToken cancellationToken;

    /// <summary>
    /// Chooses between the .binbex and .binbix extensions, both in the default file name and in the
    /// save dialog filter.
    /// </summary>
    private readonly bool isFinalStep;
    private readonly RegleBase activeRule;

    private readonly ExtensionResumeVM resumeViewModel;
    private readonly ExportExtensionDashboardsVM dashboardsViewModel;
    private readonly ExportExtensionDiffusionsVM diffusionsViewModel;
    private readonly ExportExtensionModelesVM modelesViewModel;
    private readonly ExportExtensionConfigurationVM configurationViewModel;
    private readonly ExportExtensionUtilisateurGroupeVM utilisateurGroupeViewModel;
    private readonly ExportExtensionProgrammationsVM programmationsViewModel;
    private readonly ExportExtensionETLVM etlViewModel;

    private string destination;
    private bool chargementEnCours;
    private string libelleChargement;
    private ICommand exportCommand;

    /// <summary>
    /// Property names are resolved once from expressions, so the names raised by OnPropertyChanged
    /// follow any rename of the properties.
    /// </summary>
    private readonly static string destinationPropertyName = ReflexionHelper<ExportExtensionDC>.GetNomMembreAvecAjout(item => item.Destination);
    private readonly static string chargementPropertyName = ReflexionHelper<ExportExtensionDC>.GetNomMembreAvecAjout(item => item.IsChargementEnCours);
    private readonly static string libellePropertyName = ReflexionHelper<ExportExtensionDC>.GetNomMembreAvecAjout(item => item.LibelleChargementEnCours);
    #endregion ChampsPrives

    #region Methodes
    /// <summary>
    /// Returns a save-dialog filter in "label|pattern" form: *.binbex when IsFinalStep is true,
    /// *.binbix otherwise.
    /// </summary>
    private string GetExtensionFilter()
    {
      if (this.IsFinalStep())
        return "Extension Builder (binbex)|*.binbex";
      else
        return "Extension BI Expert (binbix)|*.binbix";
    }

    /// <summary>
    /// Supplied as the second filter argument of the save dialog opened in ChooseDestination.
    /// </summary>
    private string GetSaveDialogFilter()
    {
      if (this.IsFinalStep())
        return MyTranslation.FW.Traduction.rs_ExportMySystem + " | ";
      else
        return MyTranslation.FW.Traduction.rs_ExportMySystem + " | ";
    }

    internal bool IsFinalStep()
    {
      return isFinalStep;
    }

    private RegleBase GetActiveRule()
    {
      return activeRule;
    }

    public ExtensionResumeVM ResumeVM
    {
      get
      {
        return resumeViewModel;
      }
    }

    /// <summary>
    /// True only when the extension type is Configuration or Diffusion. IsIn tests membership in
    /// the inline array.
    /// </summary>
    internal bool IsExportableType()
    {
      return MyCore.FW.Helper.ExtensionsHelper.IsIn<EnumTypeExportExtension>(extensionProjet.Type, new EnumTypeExportExtension[] { EnumTypeExportExtension.Configuration, EnumTypeExportExtension.Diffusion });
    }

    public ExportExtensionDashboardsVM DashboardsExtensionVM
    {
      get
      {
        return dashboardsViewModel;
      }
    }

    public ExportExtensionDiffusionsVM DiffusionsExtensionVM
    {
      get
      {
        return diffusionsViewModel;
      }
    }

    public ExportExtensionModelesVM ModelesExtensionVM
    {
      get
      {
        return modelesViewModel;
      }
    }

    public ExportExtensionConfigurationVM ConfigurationExtensionVM
    {
      get
      {
        return configurationViewModel;
      }
    }

    public ExportExtensionUtilisateurGroupeVM UtilisateurGroupeExtensionVM
    {
      get
      {
        return utilisateurGroupeViewModel;
      }
    }

    public ExportExtensionProgrammationsVM ProgrammationsExtensionVM
    {
      get
      {
        return programmationsViewModel;
      }
    }

    public ExportExtensionETLVM ETLExtensionVM
    {
      get
      {
        return etlViewModel;
      }
    }

    /// <summary>
    /// Recomputed on every read from the current step and never cached, so moving to another step
    /// immediately exposes that step's rules.
    /// </summary>
    public override ObservableCollection<RegleBase> ReglesEtape
    {
      get
      {
        return this.GetReglesForEtape(this.EnumEtapeEnCours);
      }
    }

    /// <summary>
    /// Clears the page's dashboards before reloading the project page, so entries are not
    /// duplicated. Only if that reload succeeds does it walk the whole dashboard tree and load the
    /// content of each leaf Dashboard; groups fail the 'as' cast and are skipped.
    /// </summary>
    private void ChargerDashboards()
    {
      ProjetPage projetPage = this.BoundProjet.ObjetBinded.ProjetPage;
      projetPage.Dashboards.Clear();
      // A direct cast: a persistence object of any other type throws InvalidCastException here.
      MyAdministrator.BI.Persistance.PersistanceMySystemClientAdministrator persistanceClient = (MyAdministrator.BI.Persistance.PersistanceMySystemClientAdministrator) this.sourceClient.PersistanceProjet.GetPersistance();
      ManagerProjetBuilderPourPage projetBUilder = new ManagerProjetBuilderPourPage(EnumProduit.MyStudio, this.sourceClient, true);
      ProjetPage obj = projetPage;
      ManagerProjetBuilderPourPage builder = projetBUilder;
      if ((InterfacePersistanceMySystemClientDashboardHelper.ChargerProjetPage((IPersistanceMySystemDashboard) persistanceClient, obj, (IManagerReport) builder)).IsOperationReussie)
      {
        // The walk receives the token shared with OnFermer, so closing the window can cut a long
        // load short.
        foreach (DashboardBase dashboardBase in ArbreHelper.EnumererArbre<DashboardBase, DashboardGroupe, List<DashboardBase>>(this.BoundProjet.ObjetBinded.ProjetPage.Dashboards, new CancellationToken?(this.cancellationToken)))
        {
          Dashboard dsh = dashboardBase as Dashboard;
          if (dsh != null)
            InterfacePersistanceMySystemClientDashboardHelper.ChargerDashboard((IPersistanceMySystemDashboard) persistanceClient, dsh, false);
        }
      }
    }

    /// <summary>
    /// Loads the full content of every local diffusion in the messenger tree, using the same
    /// administrator persistence and the bound project as context.
    /// </summary>
    private void ChargerDiffusions()
    {
      MyAdministrator.BI.Persistance.PersistanceMySystemClientAdministrator client = (MyAdministrator.BI.Persistance.PersistanceMySystemClientAdministrator) this.sourceClient.PersistanceProjet.GetPersistance();
      foreach (DiffusionLocal diffusion in ProjetMessengerHelper.EnumererDiffusion((IEnumerable<DiffusionBase>) this.BoundProjet.ObjetBinded.ProjetMessenger.Diffusions, this.cancellationToken))
        InterfacePersistanceMySystemClientLectureMessengerHelper.ChargerDiffusion((IPersistanceMySystemClientLectureMessenger) client, diffusion, (Projet) this.BoundProjet.ObjetBinded, this.sourceClient.PersistanceProjet);
    }

    /// <summary>
    /// Maps a step to its rule collection. Configuration and Modeles return their sub view-model's
    /// live collection. Dashboards, Diffusions, ETL, Groupes and Programmations get a new empty
    /// collection on each call, so anything added to it is lost. Any other step falls back to the
    /// wizard-wide Regles.
    /// </summary>
    private ObservableCollection<RegleBase> GetReglesForEtape(EnumEtapeExportExtension etape)
    {
      switch (etape)
      {
        case EnumEtapeExportExtension.Configuration:
          return this.ConfigurationExtensionVM.Regles;
        case EnumEtapeExportExtension.Dashboards:
          return new ObservableCollection<RegleBase>();
        case EnumEtapeExportExtension.Diffusions:
          return new ObservableCollection<RegleBase>();
        case EnumEtapeExportExtension.Modeles:
          return this.ModelesExtensionVM.Regles;
        case EnumEtapeExportExtension.ETL:
          return new ObservableCollection<RegleBase>();
        case EnumEtapeExportExtension.Groupes:
          return new ObservableCollection<RegleBase>();
        case EnumEtapeExportExtension.Programmations:
          return new ObservableCollection<RegleBase>();
        default:
          return this.Regles;
      }
    }

    protected override string GetLibelleEtape(EnumEtapeExportExtension etape)
    {
      return ExportEtapeIterators.GetDescription(etape);
    }

    /// <summary>
    /// An async void method, so it does not wait for its callers. It sets the busy flag and label
    /// first, so the UI shows progress. Task.Run with a task-returning delegate unwraps the inner
    /// task. The ContinueWith callback runs on a pool thread whether validation succeeded or
    /// faulted.
    /// </summary>
    protected override async void Appliquer()
    {
      this.IsChargementEnCours = true;
      this.LibelleChargementEnCours = MyTranslation.FW.Traduction.rs_CreationEnCours;
      await Task.Run<RetourAvecErreur>(new Func<Task<RetourAvecErreur>>(this.ValidateAsyncEntry)).ContinueWith(new Action<Task<RetourAvecErreur>>(this.OnValidationCompleted));
    }

    /// <summary>
    /// The setter raises a change notification on every assignment, even when the value is
    /// unchanged.
    /// </summary>
    public string Destination
    {
      get
      {
        return this.destination;
      }
      set
      {
        this.destination = value;
        this.OnPropertyChanged(ExportExtensionDC.destinationPropertyName);
      }
    }

    public bool IsChargementEnCours
    {
      get
      {
        return this.chargementEnCours;
      }
      set
      {
        this.chargementEnCours = value;
        this.OnPropertyChanged(ExportExtensionDC.chargementPropertyName);
      }
    }

    public string LibelleChargementEnCours
    {
      get
      {
        return this.libelleChargement;
      }
      set
      {
        this.libelleChargement = value;
        this.OnPropertyChanged(ExportExtensionDC.libellePropertyName);
      }
    }

    /// <summary>
    /// Keeps only groups for which IsGroupeExportable is false, so base, admin and AD groups are
    /// left out. For example, a group with IsGroupeAdmin set is dropped.
    /// </summary>
    private List<UtilisateurGroupe> GetGroupesAdministrables()
    {
      return ((Projet) this.BoundProjet.ObjetBinded).GestionUtilisateurs.Groupes.Where<UtilisateurGroupe>(groupe => !ExportExtensionDC.IsGroupeExportable(groupe)).ToList<UtilisateurGroupe>();
    }

    /// <summary>
    /// True when the group is a base, admin or AD group. GetGroupesAdministrables uses the negation
    /// as its filter.
    /// </summary>
    private static bool IsGroupeExportable(UtilisateurGroupe groupe)
    {
      return groupe.IsGroupeBase || groupe.IsGroupeAdmin || groupe.IsAD;
    }

    /// <summary>
    /// Mutates each group in place and returns the same list. ETL and model permissions are pruned
    /// against the given lists. Diffusion authorisations are all cleared when no diffusions are
    /// exported; otherwise only those whose Item.Identifiant matches a diffusion at any depth of
    /// the tree are kept.
    /// </summary>
    private List<UtilisateurGroupe> NettoyerGroupes(List<UtilisateurGroupe> groupes, List<ProgrammeEtl> programmesEtl, List<ItemProjetBase> modeles, List<DiffusionBase> diffusions)
    {
      foreach (UtilisateurGroupe groupe in groupes)
      {
        groupe.NettoyerEtlExport(programmesEtl);
        groupe.NettoyerModelesExport(modeles);
        if (diffusions.Count == 0)
        {
          groupe.AutorisationsDiffusions.Clear();
        }
        else
        {
          // The diffusion tree is flattened once per group before RemoveAll, so nested diffusions
          // count as matches.
          List<DiffusionBase> diffusionsBase = ProjetMessengerHelper.EnumererDiffusionBase((IEnumerable<DiffusionBase>) diffusions).ToList<DiffusionBase>();
          groupe.AutorisationsDiffusions.RemoveAll((Predicate<AutorisationProgrammable>) (auto => !diffusionsBase.Any<DiffusionBase>((Func<DiffusionBase, bool>) (diffusion => diffusion.Identifiant == auto.Item.Identifiant))));
        }
      }
      return groupes;
    }

    /// <summary>
    /// For each local diffusion in the tree, removes the creator and sender objects and their ids,
    /// then prunes recipients to the given groups. ToList takes a snapshot before any mutation.
    /// Returns the same list instance.
    /// </summary>
    private static List<DiffusionBase> NettoyerDashboards(List<DiffusionBase> diffusions, List<UtilisateurGroupe> utilisateurs)
    {
      foreach (DiffusionLocal diffusion in ProjetMessengerHelper.EnumererDiffusion((IEnumerable<DiffusionBase>) diffusions).ToList<DiffusionLocal>())
      {
        diffusion.Createur = (Utilisateur) null;
        diffusion.Expediteur = (Utilisateur) null;
        diffusion.RetirerIdCreateur();
        diffusion.RetirerIdExpediteur();
        diffusion.NettoyerDestinatairesExport(utilisateurs);
      }
      return diffusions;
    }

    /// <summary>
    /// Dashboard overload: walks the whole tree, including nested groups, and prunes export rights
    /// on leaf Dashboards to the given groups. Group nodes are left as they are.
    /// </summary>
    private static List<DashboardBase> NettoyerDashboards(List<DashboardBase> groupes, List<UtilisateurGroupe> utilisateurs)
    {
      foreach (DashboardBase dashboardBase in ArbreHelper.EnumererArbre<DashboardBase, DashboardGroupe, List<DashboardBase>>((IEnumerable<DashboardBase>) groupes).ToList<DashboardBase>())
      {
        Dashboard dsh = dashboardBase as Dashboard;
        if (dsh != null)
          dsh.NettoyerDroitExport(utilisateurs);
      }
      return groupes;
    }

    /// <summary>
    /// Model overload: prunes export rights on every model of the model tree to the given groups,
    /// then returns the same list.
    /// </summary>
    private static List<ItemProjetBase> NettoyerDashboards(List<ItemProjetBase> modeles, List<UtilisateurGroupe> utilisateurs)
    {
      foreach (Modele modele in ItemProjetHelper.EnumererArbreModele((IEnumerable<ItemProjetBase>) modeles))
        modele.NettoyerDroitExport(utilisateurs);
      return modeles;
    }

    /// <summary>
    /// Builds a default file name from the configuration Nom, followed by a space and the Version
    /// when the version is not blank. For example, Nom "Ventes" with Version "2" gives "Ventes 2",
    /// which is made file-safe together with the client Nom; ".binbix" is then appended when this
    /// is not the final step. A destination that is already set is offered instead.
    /// </summary>
    private void ChooseDestination()
    {
      string identifiant = string.IsNullOrWhiteSpace(this.ConfigurationExtensionVM.Version) ? this.ConfigurationExtensionVM.Nom : this.ConfigurationExtensionVM.Nom + " " + this.ConfigurationExtensionVM.Version;
      string destination = this.Destination;
      if (string.IsNullOrEmpty(this.Destination))
        destination = FileHelper.GetValidFileName(identifiant, this.sourceClient.Nom) + (this.IsFinalStep() ? ".binbex" : ".binbix");
      string fileName;
      // If the dialog is cancelled, the method returns with Destination unchanged and no export
      // starts.
      if (Prompt.ShowSaveFileDialog(MyTranslation.FW.Traduction.rs_Destination, destination, this.GetExtensionFilter(), this.GetSaveDialogFilter(), false, out fileName, "") != EnumDialogResult.OK)
        return;
      this.Destination = fileName;
      this.OkExecute();
    }

    /// <summary>
    /// A failed IsValide shows its message and stops there. Only a valid state reaches Appliquer.
    /// </summary>
    protected override void OkExecute()
    {
      RetourAvecErreur retour = this.IsValide();
      if (!retour.IsOperationReussie)
      {
        Prompt.ShowInformation(retour.MessageErreur);
      }
      else
      {
        this.Appliquer();
      }
    }

    /// <summary>
    /// Resets the busy state on the project's configuration manager and cancels the shared token,
    /// so load walks still running can stop.
    /// </summary>
    public override void OnFermer()
    {
      ((ManagerConfigurationBaseVM) this.BoundProjet.ManagerConfiguration).IsChargementEnCours = false;
      ((ManagerConfigurationBaseVM) this.BoundProjet.ManagerConfiguration).LibelleChargementEnCours = string.Empty;
      this.cancellationSource.Cancel();
    }

    /// <summary>
    /// Clears the busy state first. A null result counts as success. If validation faulted,
    /// task.Result rethrows its exception wrapped in an AggregateException. Both outcomes reach the
    /// UI through BeginInvoquer at Send priority, because this callback runs on a pool thread.
    /// </summary>
    private void OnValidationCompleted(Task<RetourAvecErreur> task)
    {
      this.IsChargementEnCours = false;
      this.LibelleChargementEnCours = string.Empty;
      RetourAvecErreur retourAvecErreur = task.Result;
      if (retourAvecErreur != null && !retourAvecErreur.IsOperationReussie)
      {
        MyAppDispatcherHelper.BeginInvoquer(new Action(() => Prompt.ShowRetourAvecErreur((IRetourAvecErreur) retourAvecErreur, "")), DispatcherPriority.Send);
      }
      else
      {
        MyAppDispatcherHelper.BeginInvoquer(new Action(this.ShowExportReady), DispatcherPriority.Send);
      }
    }

    /// <summary>
    /// First collects every group in the filtered tree. Each node's Parent is then rebound to the
    /// group with the same Identifiant, so parent links point into this tree. Any node whose
    /// Identifiant is not among the exported items is removed from its parent's Liste. For example,
    /// with exported {A} and a group G holding A and B, B is removed from G. Root nodes have no
    /// parent and stay unless their Identifiant is blank.
    /// </summary>
    private static List<DashboardBase> FiltrerDashboards(IReadOnlyCollection<DashboardBase> dashboardsExporties, List<DashboardBase> dashsFiltrees)
    {
      List<DashboardGroupe> list1 = ProjetPageHelper.EnumererDashboardBase((IEnumerable<DashboardBase>) dashsFiltrees).OfType<DashboardGroupe>().ToList<DashboardGroupe>();
      // ToList takes a snapshot, so removing nodes from parent lists inside the loop does not
      // disturb the enumeration.
      foreach (DashboardBase dashboardBase in ProjetPageHelper.EnumererDashboardBase((IEnumerable<DashboardBase>) dashsFiltrees).ToList<DashboardBase>())
      {
        DashboardBase bdo = dashboardBase;
        if (bdo.Parent != null && !string.IsNullOrEmpty(bdo.Parent.Identifiant))
          bdo.Parent = list1.First<DashboardGroupe>((Func<DashboardGroupe, bool>) (item => item.Identifiant == bdo.Parent.Identifiant));
        if (!dashboardsExporties.Any<DashboardBase>((Func<DashboardBase, bool>) (d => d.Identifiant == bdo.Identifiant)))
          bdo.Parent?.Liste.Remove(bdo);
      }
      dashsFiltrees.RemoveAll((Predicate<DashboardBase>) (dashbord => string.IsNullOrWhiteSpace(dashbord.Identifiant)));
      return dashsFiltrees;
    }

    /// <summary>
    /// The same parent rebinding, pruning and blank-id removal as the dashboard version, applied to
    /// the diffusion tree and its DiffusionGroupe nodes.
    /// </summary>
    private static List<DiffusionBase> FiltrerDashboards(IReadOnlyCollection<DiffusionBase> dashboardsExporties, List<DiffusionBase> diffsFiltrees)
    {
      List<DiffusionGroupe> list1 = ProjetMessengerHelper.EnumererDiffusionBase((IEnumerable<DiffusionBase>) diffsFiltrees).OfType<DiffusionGroupe>().ToList<DiffusionGroupe>();
      foreach (DiffusionBase diffusionBase in ProjetMessengerHelper.EnumererDiffusionBase((IEnumerable<DiffusionBase>) diffsFiltrees).ToList<DiffusionBase>())
      {
        DiffusionBase bis = diffusionBase;
        if (bis.Parent != null && !string.IsNullOrEmpty(bis.Parent.Identifiant))
          bis.Parent = list1.First<DiffusionGroupe>((Func<DiffusionGroupe, bool>) (item => item.Identifiant == bis.Parent.Identifiant));
        if (!dashboardsExporties.Any<DiffusionBase>((Func<DiffusionBase, bool>) (d => d.Identifiant == bis.Identifiant)))
          bis.Parent?.Liste.Remove(bis);
      }
      diffsFiltrees.RemoveAll((Predicate<DiffusionBase>) (diff => string.IsNullOrWhiteSpace(diff.Identifiant)));
      return diffsFiltrees;
    }

    /// <summary>
    /// Model version: removes unexported items from their parent's Liste. It does not rebind
    /// parents or remove root entries with blank ids.
    /// </summary>
    private static List<ItemProjetBase> FiltrerDashboards(IReadOnlyCollection<ItemProjetBase> modelesExportes, List<ItemProjetBase> modelesFiltrees)
    {
      foreach (ItemProjetBase itemProjetBase in ItemProjetHelper.EnumererArbreItemProjet((IEnumerable<ItemProjetBase>) modelesFiltrees).ToList<ItemProjetBase>())
      {
        ItemProjetBase bir = itemProjetBase;
        if (!modelesExportes.Any<ItemProjetBase>((Func<ItemProjetBase, bool>) (d => d.Identifiant == bir.Identifiant)))
          bir.Parent?.Liste.Remove(bir);
      }
      return modelesFiltrees;
    }

    /// <summary>
    /// Opens an authentication client, which the using block disposes on every path. If
    /// initialisation returns Erreur, it logs the message and sends nothing. Otherwise it sends the
    /// licence key, login, contact and product key along with the extension's model list. A failed
    /// send is only logged and does not stop the export.
    /// </summary>
    private void SendExportInfos()
    {
      ConfigurationMySystemBase configuration = this.sourceClient.Configuration;
      using (ServiceAuthentificationClient service = new ServiceAuthentificationClient(configuration, EditeurRUI.Produit))
      {
        RetourAvecErreurEtWarning initialiser = service.Initialiser(true);
        if (initialiser.Resultat == EnumRetour.Erreur)
        {
          Journal.EcrireErreur(initialiser.Message);
          return;
        }
        Utilisateur utilisateurLogged = this.sourceClient.UtilisateurLogged;
        string cleProduit = this.extensionProjet.CleProduit;
        string contact = this.extensionProjet.Contact;
        List<ItemProjetBase> listeModeles = this.extensionProjet.ListeModeles;
        RetourAvecErreur result = service.ExporterInfosExtension((this.sourceClient.Serveur.Compte.CleLicence, utilisateurLogged.Login, contact, cleProduit), (IEnumerable<ItemProjetBase>) listeModeles);
        if (!result.IsOperationReussie)
          Journal.EcrireErreur(result.MessageErreur);
      }
    }

    /// <summary>
    /// For each published folder of the project, builds a new folder with the same name that holds
    /// only the models whose Identifiant appears in the input; folders with no match are omitted.
    /// The original folders are not modified. For example, folder F holding m1 and m2 with input
    /// {m2} yields a new F holding only m2.
    /// </summary>
    private IEnumerable<DossierPublied> GetDossiersPublies(IEnumerable<Modele> modeles)
    {
      List<DossierPublied> list = new List<DossierPublied>();
      Func<Modele, bool> predicate = new Func<Modele, bool>(modele => modeles.Any<Modele>((Func<Modele, bool>) (item => item.Identifiant == modele.Identifiant)));
      foreach (DossierPublied dossierPublied in ((Projet) this.BoundProjet.ObjetBinded).DossierPublies)
      {
        List<Modele> modeles1 = dossierPublied.Modeles;
        List<Modele> source = modeles1.Where<Modele>(predicate).ToList<Modele>();
        if (source.Any<Modele>())
        {
          DossierPublied dossier = new DossierPublied((IFournisseurModele) this.BoundProjet.ObjetBinded, dossierPublied.Nom);
          dossier.Modeles.AddRange((IEnumerable<Modele>) source);
          list.Add(dossier);
        }
      }
      return (IEnumerable<DossierPublied>) list;
    }

    /// <summary>
    /// Prepares an expedition service, then loads each diffusion in turn. The first load failure
    /// ends the method and returns that error. Each diffused file is scanned, and scans that fail
    /// are skipped. Correspondence tables used by the scanned models and their flattened fields,
    /// plus project attributes whose Nom appears in the scan, are accumulated without duplicates.
    /// On success it returns both lists together.
    /// </summary>
    private static IRetourAvecErreur<(List<TableCorrespondance> listTableCorrespondance, List<Attribut> listAttributs)> ChargerCorrespondances(List<DiffusionLocal> diffusionsExporter, ProjetAdministrator projetEnCours, SourceProjetClient source)
    {
      List<TableCorrespondance> tableCorrespondanceList = new List<TableCorrespondance>();
      List<Attribut> attributList = new List<Attribut>();
      ServiceExpeditionClient serviceExpedition = new ServiceExpeditionClient((IServiceExpeditionCallBack) null, source.Configuration, source.PersistanceProjet.GetPersistance().Jeton, false);
      serviceExpedition.InitialiserExpedition(EnumParallelisation.Parallele, projetEnCours.ProjetMessenger.Projet.ServeurSMTP, projetEnCours.ProjetMessenger.Projet.IdentifiantConnexion, projetEnCours.ProjetMessenger.CheminCenter, source.UtilisateurLogged.Identifiant, string.Empty, MyTranslation.FW.Traduction.rs_ExpeditionSurOrdre, source.PersistanceProjet.Projet.IsCSVBOM);
      foreach (DiffusionLocal diff in diffusionsExporter)
      {
        DiffusionLocal diffusion = diff;
        IRetourAvecErreur result = InterfacePersistanceMySystemClientLectureMessengerHelper.ChargerDiffusion((IPersistanceMySystemClientLectureMessenger)((MyAdministrator.BI.Persistance.PersistanceMySystemClientAdministrator) source.PersistanceProjet.GetPersistance()), diffusion, (Projet) projetEnCours, source.PersistanceProjet);
        if (!result.IsOperationReussie)
          return RetourAvecErreurHelper.ToRetour<(List<TableCorrespondance>, List<Attribut>)>(result);
        foreach (FichierDiffused fichierDiffused1 in diffusion.ListeFichierDiffused)
        {
          FichierDiffused fichierDiffused = fichierDiffused1;
          // CallAndWait blocks until the asynchronous scan completes. The lambda captures the
          // per-iteration local copies.
          RetourAvecListErreur<ScanInfoClasseur> scanInfo = AsyncHelper.CallAndWait<RetourAvecListErreur<ScanInfoClasseur>>(new Func<Task<RetourAvecListErreur<ScanInfoClasseur>>>(() => serviceExpedition.ScanClasseur(diffusion, fichierDiffused)));
          if (scanInfo.IsOperationReussie)
          {
            ScanInfoClasseur scanInfoClasseur = scanInfo.Retour;
            foreach (Tuple<Modele, IReadOnlyList<Champ>> tuple in scanInfoClasseur.ModelesEtChampsUtilised)
            {
              Modele modele = tuple.Item1;
              List<ChampBase> list = ChampHelper.EnumererArbreChamp((IEnumerable<ChampBase>) tuple.Item2).ToList<ChampBase>();
              // Whether the model can be translated to SQL in Standard execution affects which
              // correspondence tables the lookup reports.
              bool flag = modele.IsTraductionSQLPossible(EnumTypeExecution.Standard);
              IEnumerable<TableCorrespondance> source1 = TableDeCorrespondanceHelper.GetTableDeCorrespondanceUtilised<Modele>(modele, list, flag, (IReadOnlyTableCorrespondanceOwner) projetEnCours);
              MyCore.FW.Helper.EnumerableHelper.AddRangeIfNotContains<TableCorrespondance>((ICollection<TableCorrespondance>) tableCorrespondanceList, source1);
            }
            scanInfoClasseur = scanInfo.Retour;
            List<string> variablesUtilisees = scanInfoClasseur.Attributs;
            List<Attribut> collection = ((Projet) projetEnCours).Attributs.Where<Attribut>(attribut => variablesUtilisees.Contains(attribut.Nom)).ToList<Attribut>();
            MyCore.FW.Helper.EnumerableHelper.AddRangeIfNotContains<Attribut>((ICollection<Attribut>) attributList, (IEnumerable<Attribut>) collection);
          }
        }
      }
      return new RetourAvecErreur<(List<TableCorrespondance>, List<Attribut>)>((tableCorrespondanceList, attributList), true, (string) null, (string) null, false, (string) null);
    }

    /// <summary>
    /// Appends the step's rules to the wizard-wide Regles. Steps that map to an empty collection
    /// add nothing.
    /// </summary>
    private void AddRegles(EnumEtapeExportExtension etape)
    {
      MyCore.FW.Helper.EnumerableHelper.AddRange<RegleBase>((ICollection<RegleBase>) this.Regles, (IEnumerable<RegleBase>) this.GetReglesForEtape(etape));
    }

    /// <summary>
    /// Matches the Func&lt;Task&lt;RetourAvecErreur&gt;&gt; shape that Task.Run needs in Appliquer.
    /// </summary>
    private Task<RetourAvecErreur> ValidateAsyncEntry()
    {
      return this.ValidateAsync();
    }

    /// <summary>
    /// Runs on the dispatcher after a successful validation. It announces the destination path,
    /// then closes the wizard window.
    /// </summary>
    private void ShowExportReady()
    {
      Prompt.ShowInformation(string.Format(MyTranslation.FW.Traduction.rs_VotreExtensionEstPrete, this.Destination));
      WindowManager.CloseWindow((IVueModeleBaseDC) this, true, true);
    }

    /// <summary>
    /// Resolves against the bound project, so tables are looked up among that project's
    /// correspondence tables.
    /// </summary>
    private IEnumerable<TableCorrespondance> GetTablesCorrespondanceModele(Modele m)
    {
      return ModeleHelper.GetTableDeCorrespondanceUtilised(m, (IReadOnlyTableCorrespondanceOwner) this.BoundProjet.ObjetBinded);
    }

    private IEnumerable<TableCorrespondance> GetTablesCorrespondanceDashboard(Dashboard d)
    {
      return DashboardHelper.GetTableDeCorrespondanceUtilised(d, (IReadOnlyTableCorrespondanceOwner) this.BoundProjet.ObjetBinded);
    }

    /// <summary>
    /// The bound project is cast to Projet to resolve the attributes used by the model.
    /// GetAttributsDashboard does the same for a dashboard.
    /// </summary>
    private IEnumerable<Attribut> GetAttributsModele(Modele arg)
    {
      return AttributResolver.EnumererAttributsUtilise(arg, (Projet) this.BoundProjet.ObjetBinded);
    }

    private IEnumerable<Attribut> GetAttributsDashboard(Dashboard arg)
    {
      return AttributResolver.EnumererAttributsUtilise(arg, (Projet) this.BoundProjet.ObjetBinded);
    }

    /// <summary>
    /// Forwards to the base AnnulerCommand with a null parameter.
    /// </summary>
    private void CancelExecute()
    {
      this.AnnulerCommand.Execute((object) null);
    }
    #endregion Methodes
  }
}
