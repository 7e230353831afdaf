using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Threading.Tasks;
using System.ServiceModel;
using System.Windows.Threading;

using MyCore.FW.Helper;

using GalroVik.RUI.Helper;
using GalroVik.FW.Helper;
using GalroVik.FW.MyEnum;
using GalroVik.FW.Classe;
using GalroVik.FW.Cryptage;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;

using MyException.FW.Classe;
using MyException.FW.Interface;

using MyPersistance.FW.Persistance.Classe;

using MyKernel.BI.Service.Authentification;
using MyKernel.BI.Service.Persistance.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.BI.MyPreference;
using MyKernel.BI.Securite.Classe;

using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.Helper;
using MyKernel.RUI.Commun;
using MyKernel.RUI.Commun.Regle;
using MyKernel.RUI.Vue.DragAndDropManager;
using MyKernel.RUI.Vue.Fenetres;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.MyEnum;

using MyIdentity.BI.DTO;
using MyIdentity.BI.MyEditeur;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.BI.Service.Interface;

using MyBuilder.BI.BI.Classe;
using MyBuilder.RUI.VueModele;

using VelmeRex.BI.Classe;
using VelmeRex.BI.Persistance.Classe;
using VelmeRex.BI.Persistance.Interface;

using MyTranslation.FW;

using MyPage.RUI.VueModele.MyDashboardVM;
using MyPage.RUI.VueModele.Interface;

using Dialogs;

namespace MyPage.RUI.VueModele
{
	[CallbackBehavior(UseSynchronizationContext = false)]
	public sealed partial class ProjetPageDC : VueModeleBase<ProjetPage>, IAuthentificationPersistanceMySystemCallback, IPersistanceMySystemServiceContractCallBack, IServicePersistanceMySystemCallBack, IServiceAuthentificationCallBack, IConteneurDraggable<IDashboardBaseVM<DashboardBase>>, IConteneurDraggable, IDroppablePreview<IDashboardBaseVM<DashboardBase>>, IDroppablePreview, IConteneurDroppablePosition, IConteneurDroppable, IConteneurDroppable<IDashboardBaseVM<DashboardBase>>, IStatusBar
	{
		private readonly PageDC pageDC;
		private readonly Action<bool, bool, bool, bool> fermerProjetAction;
		private readonly SelecteurUnique<IDashboardBaseVM<DashboardBase>> selecteur;
		internal bool embeddedGuidPending;
		private IDashboardBaseVM<DashboardBase> receveurDrop;
		private ApercuWindow apercuWindow;
		private InfosCenterDTO infosCenter;
		private string tokenSSO;
		private bool isViderCacheNecessaire;
		private readonly SourceProjetClient sourceProjet;
		private readonly PersistanceProjetClient persistanceProjet;
		private readonly UndoRedoManager undoRedoManager;
		private readonly ManagerProjetBuilderPourPage managerProjetBuilder;
		private BlocVM blocVM;
		private BlocVM secondBlocVM;
		private OngletVM ongletVM;
		private OngletVM secondOngletVM;
		private MyObservableDashboardCollection dashboards;
		private static readonly string nomProprieteDashboards = ReflexionHelper<ProjetPageDC>.GetNomMembreAvecAjout(b => b.Dashboards);
		private readonly ObservableCollectionAddRange<IDashboardBaseVM> dashboardsFiltred;
		private bool isDashboardSelectionned;
		private static readonly string nomProprieteIsDashboardSelectionned = ReflexionHelper<ProjetPageDC>.GetNomMembreAvecAjout(b => b.IsDashboardSelectionned);
		private string texteRecherche;
		private static readonly string nomProprieteTexteRecherche = ReflexionHelper<ProjetPageDC>.GetNomMembreAvecAjout(b => b.TexteRecherche);
		private bool isAfficherArbreDashboards = true;
		private static readonly string nomProprieteIsAfficherArbreDashboards = ReflexionHelper<ProjetPageDC>.GetNomMembreAvecAjout(b => b.IsAfficherArbreDashboards);
		private ConstructionDashboardVM constructionDashboardVM;
		private static readonly string nomProprieteConstructionDashboardVM = ReflexionHelper<ProjetPageDC>.GetNomMembreAvecAjout(b => b.ConstructionDashboardVM);
		private bool isEmbeddedAutorised;
		private static readonly string nomProprieteIsEmbeddedAutorised = ReflexionHelper<ProjetPageDC>.GetNomMembreAvecAjout(b => b.IsEmbeddedAutorised);
		private static readonly string nomProprieteLibelleConstructionDashboardVide = ReflexionHelper<ProjetPageDC>.GetNomMembreAvecAjout(b => b.LibelleConstructionDashboardVide);
		private ICommand enregistrerProjetCommand;
		private ICommand nouveauDashboardCommand;
		private ICommand nouveauDossierCommand;
		private ICommand accesDashboardCommand;
		private ICommand proprieteDashboardCommand;
		private ICommand parametresEmbeddedCommand;
		private static readonly string nomProprieteToolTipEmbedded = ReflexionHelper<ProjetPageDC>.GetNomMembreAvecAjout(b => b.ToolTipEmbedded);
		private ICommand editerDashboardCommand;
		private ICommand renommerDashboardCommand;
		private ICommand supprimerDashboardCommand;
		private ICommand dupliquerDashboardCommand;
		private ICommand ouvrirPreferenceCommand;
		private ICommand ouvrirMobileCommand;
		private ICommand ouvrirPaletteCommand;
		private ICommand apercuCommand;
		private bool isAfficherUrlApercu;
		private static readonly string nomProprieteIsAfficherUrlApercu = ReflexionHelper<ProjetPageDC>.GetNomMembreAvecAjout(b => b.IsAfficherUrlApercu);
		private ICommand modelesUtilisedCommand;
		private ICommand modifierParLotCommand;
		private bool isReconnexionEnCours;
		private bool isModificationModeleManagementEnCours;
		private volatile bool isFermetureEnCours;
		internal IDashboardBaseVM<DashboardBase> selectedDashboard;
		private Point lastPositionConnue;
		private string statusMessage;
		private static readonly string nomProprieteStatusMessage = ReflexionHelper<ProjetPageDC>.GetNomMembreAvecAjout(b => b.StatusMessage);
		/// <summary>
		/// Callbacks on this class are declared with UseSynchronizationContext = false, so server
		/// notifications can arrive off the UI thread; the callback handlers below marshal their
		/// work through MyAppDispatcherHelper before touching view models.
		/// </summary>
		internal ProjetPageDC(PageDC pageDC, ProjetPage projetPage, SourceProjetClient sourceProjetClient, Action<bool, bool, bool, bool> fermerProjet) : base(projetPage) {
			sourceProjet = sourceProjetClient;
			persistanceProjet = sourceProjetClient.PersistanceProjet;
			// Every action added to the undo manager is wrapped by CreerUndoRedoIModifiable, which
			// records the dashboard selected at that moment.
			undoRedoManager = new UndoRedoManagerForIModifiable(CreerUndoRedoIModifiable, this);
			this.pageDC = pageDC;
			fermerProjetAction = fermerProjet;
			selecteur = new SelecteurUnique<IDashboardBaseVM<DashboardBase>>(string.Empty);
			selecteur.SelectionChanged += OnSelectionChanged;
			dashboardsFiltred = new ObservableCollectionAddRange<IDashboardBaseVM>();
			// The builder manager is created before its preferences are loaded on the next line,
			// and those preferences are read later when a dashboard is first opened.
			managerProjetBuilder = new ManagerProjetBuilderPourPage(EditeurRUI.Produit, sourceProjetClient, true);
			GetManagerProjetBuilder().ChargerPreference();
		}
		internal SourceProjetClient GetSourceProjet() {
			return sourceProjet;
		}
		internal PersistanceProjetClient GetPersistanceProjetClient() {
			return persistanceProjet;
		}
		public UndoRedoManager UndoRedoManager {
			get {
				return undoRedoManager;
			}
		}
		internal ManagerProjetBuilderPourPage GetManagerProjetBuilder() {
			return managerProjetBuilder;
		}
		internal bool HasDashboardVM() {
			return MyDashboardVM.DashboardBaseVMHelper.EnumererArbreVM(Dashboards).OfType<DashboardVM>().Any(p => p.ItemExtensionVM.IsExtension);
		}
		internal BlocVM GetBlocVM() {
			return blocVM;
		}
		internal void SetBlocVM(BlocVM bloc) {
			blocVM = bloc;
		}
		internal BlocVM GetSecondBlocVM() {
			return secondBlocVM;
		}
		internal void SetSecondBlocVM(BlocVM bloc) {
			secondBlocVM = bloc;
		}
		internal OngletVM GetOngletVM() {
			return ongletVM;
		}
		internal void SetOngletVM(OngletVM onglet) {
			ongletVM = onglet;
		}
		internal OngletVM GetSecondOngletVM() {
			return secondOngletVM;
		}
		internal void SetSecondOngletVM(OngletVM onglet) {
			secondOngletVM = onglet;
		}
		public MyObservableDashboardCollection Dashboards {
			get {
				return dashboards;
			}
			private set {
				dashboards = value;
				OnPropertyChanged(nomProprieteDashboards);
			}
		}
		public ObservableCollectionAddRange<IDashboardBaseVM> DashboardsFiltred {
			get {
				return dashboardsFiltred;
			}
		}
		public bool IsDashboardSelectionned {
			get {
				return isDashboardSelectionned;
			}
			set {
				if(value == isDashboardSelectionned) {
					return;
				}
				isDashboardSelectionned = value;
				OnPropertyChanged(nomProprieteIsDashboardSelectionned);
			}
		}
		/// <summary>
		/// Setting the search text refilters first and then toggles the tree. A whitespace-only
		/// text shows the tree, because of IsNullOrWhiteSpace, but it is still applied as a filter,
		/// because FiltrerDashboards only tests IsNullOrEmpty.
		/// </summary>
		public string TexteRecherche {
			get {
				return texteRecherche;
			}
			set {
				texteRecherche = value;
				FiltrerDashboards();
				IsAfficherArbreDashboards = string.IsNullOrWhiteSpace(value);
				OnPropertyChanged(nomProprieteTexteRecherche);
			}
		}
		/// <summary>
		/// Walks the whole tree, folders included, so matches at any depth appear as a flat list.
		/// An empty search leaves the list empty.
		/// </summary>
		private void FiltrerDashboards() {
			IEnumerable<IDashboardBaseVM> enumeration = MyDashboardVM.DashboardBaseVMHelper.EnumererArbreVM(Dashboards);
			DashboardsFiltred.Clear();
			if(!string.IsNullOrEmpty(TexteRecherche)) {
				DashboardsFiltred.AddRange(enumeration.Where(IsDashboardMatchRecherche));
			}
		}
		public bool IsAfficherArbreDashboards {
			get {
				return isAfficherArbreDashboards;
			}
			set {
				isAfficherArbreDashboards = value;
				OnPropertyChanged(nomProprieteIsAfficherArbreDashboards);
			}
		}
		public ConstructionDashboardVM ConstructionDashboardVM {
			get {
				return constructionDashboardVM;
			}
			set {
				constructionDashboardVM = value;
				OnPropertyChanged(nomProprieteConstructionDashboardVM);
				RafraichirCommandesEmbedded();
			}
		}
		public bool IsEmbeddedAutorised {
			get {
				return isEmbeddedAutorised;
			}
			private set {
				isEmbeddedAutorised = value;
				OnPropertyChanged(nomProprieteIsEmbeddedAutorised);
			}
		}
		public string LibelleConstructionDashboardVide {
			get {
				DashboardVM e;
				// When the selected dashboard's commercial licence is invalid, its licence message
				// replaces the "no dashboard selected" text.
				if((e = selecteur.SelectedItem as DashboardVM) != null && e.ItemExtensionVM.IsLicenceCommercialeInvalide) {
					return e.ItemExtensionVM.MessageLicenceCommercialeInvalide;
				}
				return Traduction.rs_AucunDashboardNEstSelectionned;
			}
		}
		public ICommand AnnulerCommand {
			get {
				return UndoRedoManager.AnnulerCommand;
			}
		}
		public ICommand RetablirCommand {
			get {
				return UndoRedoManager.RetablirCommand;
			}
		}
		public ICommand EnregistrerProjetCommand {
			get {
				return enregistrerProjetCommand ??= new DelegateCommand(EnregistrerProjetAsync);
			}
		}
		/// <summary>
		/// This method is async void and callers do not await it. Its per-dashboard saves run
		/// synchronously before the first await, while the palette save and the cache flush finish
		/// later.
		/// </summary>
		internal async void EnregistrerProjetAsync() {
			WindowHelper.SetCursorWait();
			bool isSucces = true;
			PersistanceMySystemCenterClient persistance = GetPersistanceCenter();
			IRetourAvecErreur retourEnregistrement = null;
			// The tree is copied with ToList before the loop changes IsModified and locks.
			// Imported extensions and dashboards removed by a licence update are never saved from
			// here.
			foreach(IDashboardBaseVM<DashboardBase> dashboardBaseVM in MyDashboardVM.DashboardBaseVMHelper.EnumererArbreVM(Dashboards).OfType<IDashboardBaseVM<DashboardBase>>().Where(p => !p.IsImportVerrouilled && !p.ItemExtensionVM.IsLicenceCommercialeInvalide).ToList()) {
				// Dashboards whose model failed to load are skipped, so they keep their modified
				// state.
				if(dashboardBaseVM is DashboardVM dash && dash.ObjetBinded.IsEnErreurModele) {
					continue;
				}
				DashboardBase objet = dashboardBaseVM.ObjetBinded;
				if(objet is Dashboard dashboard) {
					// The pending embedded GUID flag goes only with the first Dashboard saved
					// after it was set. It is cleared even if that save fails.
					retourEnregistrement = persistance.EnregistrerDashboard(dashboard, embeddedGuidPending);
					embeddedGuidPending = false;
				} else if(objet is DashboardGroupe dashboardGroupe) {
					retourEnregistrement = persistance.EnregistrerDashboardDossier(dashboardGroupe);
				}
				// The first failed save stops the loop, so later items keep IsModified. The
				// failure is shown once, further down, after the cursor is reset.
				if(retourEnregistrement != null && !retourEnregistrement.IsOperationReussie) {
					isSucces = false;
					break;
				}
				dashboardBaseVM.IsModified = false;
				// The selected item keeps its edit lock after saving; every other saved item is
				// unlocked so other users can edit it.
				if(!dashboardBaseVM.IsSelected) {
					dashboardBaseVM.DeverrouillerDashboard();
				}
			}
			// Palettes and the theme are saved even when a dashboard save has already failed.
			RetourAvecErreur dernierRetour = await persistance.EnregistrerPalettesProjet(ObjetBinded.PalettesManager, ObjetBinded.Theme);
			if(!dernierRetour.IsOperationReussie) {
				isSucces = false;
			}
			// The cache-flush flag is cleared whether or not the flush succeeds, so a failed flush
			// is not retried on the next save.
			if(isViderCacheNecessaire) {
				dernierRetour = await persistance.ViderCacheProjetAsync();
				if(!dernierRetour.IsOperationReussie) {
					Prompt.ShowRetourAvecErreur(dernierRetour, string.Empty);
				}
				isViderCacheNecessaire = false;
			}
			// The preview reloads after the save so it shows the server copy.
			RafraichirApercu();
			WindowHelper.SetCursorNull();
			if(retourEnregistrement != null && !retourEnregistrement.IsOperationReussie) {
				Prompt.ShowRetourAvecErreur(retourEnregistrement, string.Empty);
				isSucces = false;
			}
			if(isSucces) {
				// The confirmation banner shows only when every save succeeded; its second
				// argument is 3.
				pageDC.ManagerConfigurationVM.BandeauOscillant.AjouterElement(Traduction.rs_ProjetEnregistred, 3);
			}
		}
		public ICommand NouveauDashboardCommand {
			get {
				return nouveauDashboardCommand ??= new DelegateCommand(CreerNouveauDashboard);
			}
		}
		/// <summary>
		/// The new dashboard goes in the selected folder, or in the parent folder of a selected
		/// dashboard, or at the root when nothing is selected or the dashboard is at the root.
		/// </summary>
		private void CreerNouveauDashboard() {
			DashboardGroupeVM dossierParent;
			if(selecteur.SelectedItem is DashboardGroupeVM dashboardGroupeVM) {
				dossierParent = dashboardGroupeVM;
			} else if(selecteur.SelectedItem is DashboardVM && selecteur.SelectedItem.Parent != null) {
				dossierParent = selecteur.SelectedItem.Parent;
			} else {
				dossierParent = null;
			}
			string nomDashboard;
			if(dossierParent != null) {
				nomDashboard = NomHelper.NouveauNom(dossierParent.Liste, Traduction.rs_TableauDeBord, false, true);
			} else {
				nomDashboard = NomHelper.NouveauNom(Dashboards, Traduction.rs_TableauDeBord, false, true);
			}
			Dashboard dashboard = new(nomDashboard, dossierParent?.ObjetBinded, GetManagerProjetBuilder(), ObjetBinded.PalettesManager, ObjetBinded.Theme) {
				IsCharged = true
			};
			// A new dashboard always starts with one page.
			dashboard.Onglets.Add(new Onglet(GetManagerProjetBuilder(), dashboard) {
				Nom = NomHelper.NouveauNom(dashboard.Onglets, Traduction.rs_Page, true, true)
			});
			// The dashboard is only shown in an edit window here. It is not added to the tree or
			// to the undo history in this method.
			DashboardEditVM vmDashboardNouveau = new DashboardEditVM(new DashboardVM(dashboard, dossierParent, this, selecteur), this, true, UndoRedoManager);
			WindowManager.ShowWindow(new DateRangeWindow(vmDashboardNouveau), vmDashboardNouveau, true, true);
		}
		public ICommand NouveauDossierCommand {
			get {
				return nouveauDossierCommand ??= new DelegateCommand(CreerNouveauDossier);
			}
		}
		private void CreerNouveauDossier() {
			DashboardGroupeVM dossierParent = GetDossierSelectionne();
			MyObservableDashboardCollection liste;
			if(dossierParent != null) {
				liste = dossierParent.Liste;
			} else {
				liste = Dashboards;
			}
			// The proposed default name is unique among sibling folders only; dashboards with the
			// same name do not count.
			string nomNouveauDossier = NomHelper.NouveauNom(liste.OfType<DashboardGroupeVM>(), Traduction.rs_Dossier, false, false);
			List<string> listeNomsExistants = liste.OfType<DashboardGroupeVM>().Select(p => p.Nom).ToList();
			// The inline validator rejects an existing folder name while the user types. The check
			// after Trim catches names that become duplicates or empty once trimmed, and it
			// cancels silently.
			if(Prompt.ShowInputDialog(Traduction.rs_VeuillezSaisirNomDossier, Traduction.rs_NomDossier, nomNouveauDossier, out string nomDossier, null, OnValidateTextLibelleMenu)) {
				nomDossier = nomDossier.Trim();
				if(listeNomsExistants.Contains(nomDossier) || string.IsNullOrEmpty(nomDossier)) {
					return;
				}
				// Adding the folder goes through undo, so it can be undone like any edit.
				DashboardAddUndoRedo ajoutItemProjet = new(new DashboardGroupeVM(new DashboardGroupe(nomDossier, dossierParent?.ObjetBinded), dossierParent, this, selecteur), this, true);
				UndoRedoManager.AjouterEtDo(ajoutItemProjet);
			}
			IRetourAvecErreur OnValidateTextLibelleMenu(string e) {
				if(listeNomsExistants.Contains(e)) {
					return new RetourAvecErreur(false, string.Format(Traduction.rs_NomDossierExisteDejaDansCeMenuAChoisirAutreNom, e));
				}
				return RetourAvecErreur.OperationReussie;
			}
		}
		public ICommand AccesDashboardCommand {
			get {
				return accesDashboardCommand ??= new DelegateCommand(OuvrirAccesDashboard, CanOuvrirAccesDashboard);
			}
		}
		private bool CanOuvrirAccesDashboard() {
			// Sharing opens only for a dashboard, not a folder, with a logged-in user and a valid
			// licence, and only when the user is a project admin or has Administrateur rights on
			// that item.
			return selecteur.SelectedItem is DashboardVM && GetSourceProjet().UtilisateurLogged != null && !selecteur.SelectedItem.ItemExtensionVM.IsLicenceCommercialeInvalide && (ObjetBinded.GestionUtilisateurs.IsUtilisateurAdmin(GetSourceProjet().UtilisateurLogged) || selecteur.SelectedItem.Droit.GetDroitUtilisateur(ObjetBinded.GestionUtilisateurs, GetSourceProjet().UtilisateurLogged) == EnumDroit.Proprietaire);
		}
		private void OuvrirAccesDashboard() {
			// The dialog can set isViderCacheNecessaire through ChangerPropriete, so the next save
			// also flushes the server cache.
			PartageItemDC vmPartageItem = new(ObjetBinded, selecteur.SelectedItem, GetSourceProjet(), UndoRedoManager, false, new ChangerPropriete<ProjetPageDC, bool>(this, (page, valeur) => page.isViderCacheNecessaire = valeur, isViderCacheNecessaire, true, string.Empty, false));
			WindowManager.ShowWindow(new FormPartageItem(vmPartageItem), vmPartageItem, true, true);
		}
		public ICommand ProprieteDashboardCommand {
			get {
				return proprieteDashboardCommand ??= new DelegateCommand(OuvrirProprietesDashboard, IsDashboardVMSelectionne);
			}
		}
		private bool IsDashboardVMSelectionne() {
			return selecteur.SelectedItem is DashboardVM;
		}
		private void OuvrirProprietesDashboard() {
			if(selecteur.SelectedItem is DashboardVM dash) {
				DashboardEditVM vmDashboardNouveau = new(dash, this, false, UndoRedoManager);
				WindowManager.ShowWindow(new DateRangeWindow(vmDashboardNouveau), vmDashboardNouveau, true, true);
			}
		}
		public ICommand ParametresEmbeddedCommand {
			get {
				return parametresEmbeddedCommand ??= new DelegateCommand(OuvrirParametresEmbedded, IsParametresEmbeddedAccessible);
			}
		}
		private void OuvrirParametresEmbedded() {
			if(selecteur.SelectedItem is not DashboardVM dashboardVM) {
				return;
			}
			// A dashboard without an embedded GUID needs confirmation first, and that confirmation
			// assigns the GUID and saves. Declining leaves the dashboard unchanged and opens
			// nothing.
			if(string.IsNullOrEmpty(dashboardVM.ObjetBinded.EmbeddedDashboardGuid) && !ConfirmerActivationEmbedded(dashboardVM, Traduction.rs_ActivationEmbeddedNecessiteEnregistrementProjetVVContinuer)) {
				return;
			}
			int idUtilisateur = GetSourceProjet().PersistanceProjet.InfoCompte.Id;
			string nomProjet = ObjetBinded.Nom;
			// The client id and the secret are generated for the account id and project name.
			// Either failure shows the error and stops before the dialog opens.
			RetourAvecErreur<string> retourClientId = GetPersistanceProjetClient().GetAuthentification().GenererEtGetClientIdEmbedded(idUtilisateur, nomProjet);
			if(!retourClientId.IsOperationReussie) {
				Prompt.ShowRetourAvecErreur(retourClientId, string.Empty);
				return;
			}
			RetourAvecErreur<string> retourClientSecret = GetPersistanceProjetClient().GetAuthentification().GenererEtGetClientSecretEmbedded(idUtilisateur, nomProjet, false);
			if(!retourClientSecret.IsOperationReussie) {
				Prompt.ShowRetourAvecErreur(retourClientSecret, string.Empty);
				return;
			}
			// The secret comes back encrypted and is decrypted before it is handed to the settings
			// dialog.
			EmbeddedDashboardSettings vmAccesEmbedded = new(this, dashboardVM, infosCenter, retourClientId.Retour, MyDES.DeCrypter(retourClientSecret.Retour, string.Empty), pageDC.GetCoreWebView2Environment());
			WindowManager.ShowWindow(new SizeFormWindow(vmAccesEmbedded), vmAccesEmbedded, true, true);
		}
		private bool IsParametresEmbeddedAccessible() {
			// Both center addresses must be set and a dashboard must be open, not locked by
			// another user. ToolTipEmbedded lists these same conditions one by one.
			return !string.IsNullOrEmpty(infosCenter.AdresseCenter) && !string.IsNullOrEmpty(infosCenter.AdresseAuthentification) && ConstructionDashboardVM != null && !ConstructionDashboardVM.DashboardVM.IsCollaboratifVerrouilled;
		}
		/// <summary>
		/// Returns false only when the user answers Non. Otherwise it assigns a new GUID, starts
		/// the save (not awaited) and clears undo/redo, so the GUID change cannot be undone.
		/// </summary>
		internal bool ConfirmerActivationEmbedded(DashboardVM dashboardVM, string question) {
			if(Prompt.ShowQuestion(question, null) == EnumDialogResult.Non) {
				return false;
			}
			dashboardVM.ObjetBinded.EmbeddedDashboardGuid = Guid.NewGuid().ToString();
			dashboardVM.IsModified = true;
			EnregistrerProjetAsync();
			UndoRedoManager.ViderUndoRedo();
			return true;
		}
		public string ToolTipEmbedded {
			get {
				string sortie;
				// Each unmet condition of IsParametresEmbeddedAccessible adds one bulleted line,
				// so several reasons can appear together.
				if(!IsParametresEmbeddedAccessible()) {
					sortie = Traduction.rs_ParametrageEmbeddedPasAccessibleRaisonsSuivantes;
					string nomLS_sansTitre = Editeur.GetNomProduit(EnumProduit.ServerCenter, true, EnumGamme.Avance);
					if(ConstructionDashboardVM == null) {
						sortie += Environment.NewLine + "- " + Traduction.rs_TableauDeBordDoitEtreSelectionned;
					}
					if(ConstructionDashboardVM != null && ConstructionDashboardVM.DashboardVM.IsCollaboratifVerrouilled) {
						sortie += Environment.NewLine + "- " + ConstructionDashboardVM.DashboardVM.Collaboratif.ToolTipCadenat;
					}
					if(string.IsNullOrEmpty(infosCenter.AdresseCenter)) {
						sortie += Environment.NewLine + "- " + string.Format(Traduction.rs_AdresseDuXPasRenseignedY, Traduction.rs_SiteConsultationTableauxBordsEnLigne.ToLower(), nomLS_sansTitre);
					}
					if(string.IsNullOrEmpty(infosCenter.AdresseAuthentification)) {
						sortie += Environment.NewLine + "- " + string.Format(Traduction.rs_AdresseDuXPasRenseignedY, Traduction.rs_ServeurAuthentification.ToLower(), nomLS_sansTitre);
					}
				} else {
					sortie = Traduction.rs_Embedded;
				}
				return sortie;
			}
		}
		/// <summary>
		/// The tooltip and the command's CanExecute both depend on ConstructionDashboardVM and lock
		/// state, so both are raised together.
		/// </summary>
		internal void RafraichirCommandesEmbedded() {
			OnPropertyChanged(nomProprieteToolTipEmbedded);
			((DelegateCommand)ParametresEmbeddedCommand).RaiseCanExecuteChanged();
		}
		public ICommand EditerDashboardCommand {
			get {
				return editerDashboardCommand ??= new DelegateCommand(ActiverEditionDashboard, CanEditerDashboard);
			}
		}
		private bool CanEditerDashboard() {
			// Import-locked items cannot be edited or renamed. A folder also cannot be when any
			// dashboard below it is an imported extension or was removed by a licence update.
			if(selecteur.SelectedItem != null && !selecteur.SelectedItem.IsImportVerrouilled) {
				if(selecteur.SelectedItem is DashboardGroupeVM dashboardGroupeVM) {
					return !MyDashboardVM.DashboardBaseVMHelper.EnumererArbreVM(dashboardGroupeVM).OfType<DashboardVM>().Any(p => p.IsImportVerrouilled || p.ItemExtensionVM.IsLicenceCommercialeInvalide);
				}
				return true;
			}
			return false;
		}
		private void ActiverEditionDashboard() {
			selecteur.SelectedItem.IsInEdition = true;
		}
		public ICommand RenommerDashboardCommand {
			get {
				return renommerDashboardCommand ??= new DelegateCommand(RenommerDashboard, CanEditerDashboard);
			}
		}
		private void RenommerDashboard() {
			// Renaming runs only when the edited name is non-empty and differs from the current
			// name, so pressing Enter on an unchanged name does nothing.
			if(!string.IsNullOrEmpty(selecteur.SelectedItem?.NomEnCoursRenommage) && selecteur.SelectedItem.NomEnCoursRenommage != selecteur.SelectedItem.Nom) {
				DashboardGroupeVM dossierParent = GetDossierSelectionne();
				// Siblings are found from the selection's folder. Their names, including the
				// item's own current name, are checked against the trimmed new name.
				var listeDashboard = (dossierParent == null ? Dashboards : dossierParent.Liste).Select(p => p.Nom).ToList();
				RetourAvecErreur retourNomDashboard = NomFichierValide.VerifierNom(selecteur.SelectedItem.NomEnCoursRenommage.Trim(), false, listeDashboard);
				if(!retourNomDashboard.IsOperationReussie) {
					Prompt.ShowRetourAvecErreur(retourNomDashboard, string.Empty);
					return;
				}
				RenameDashboardUndoAction renamerDashboard = new(selecteur.SelectedItem, selecteur.SelectedItem.NomEnCoursRenommage.Trim(), this, true, true);
				UndoRedoManager.AjouterEtDo(renamerDashboard);
			}
		}
		public ICommand SupprimerDashboardCommand {
			get {
				return supprimerDashboardCommand ??= new DelegateCommand(SupprimerDashboard, CanSupprimerDashboard);
			}
		}
		private bool CanSupprimerDashboard() {
			// Unlike editing, deletion of a folder is blocked only by imported extensions below
			// it; dashboards removed by a licence update do not block it.
			if(selecteur.SelectedItem != null && !selecteur.SelectedItem.IsImportVerrouilled) {
				if(selecteur.SelectedItem is DashboardGroupeVM dashboardGroupeVM) {
					return !MyDashboardVM.DashboardBaseVMHelper.EnumererArbreVM(dashboardGroupeVM).OfType<DashboardVM>().Any(p => p.IsImportVerrouilled);
				}
				return true;
			}
			return false;
		}
		private void SupprimerDashboard() {
			string messageSuppression;
			bool isDashboard = selecteur.SelectedItem is DashboardVM;
			if(isDashboard) {
				messageSuppression = string.Format(Traduction.rs_VoulezVousSupprimerLaDashboardX, selecteur.SelectedItem.Nom);
			} else if(((DashboardGroupeVM)selecteur.SelectedItem).Liste.Any()) {
				messageSuppression = string.Format(Traduction.rs_VoulezVousSupprimerDossierRec, selecteur.SelectedItem.Nom);
			} else {
				messageSuppression = string.Format(Traduction.rs_VoulezVousSupprimerLeDossier, selecteur.SelectedItem.Nom);
			}
			if(Prompt.ShowQuestion(messageSuppression, null) == EnumDialogResult.Non) {
				return;
			}
			UndoRedoBase action;
			if(isDashboard) {
				action = new DeleteDashboardUndoRedo(selecteur.SelectedItem, this);
			} else {
				DashboardGroupeVM dossier = (DashboardGroupeVM)selecteur.SelectedItem;
				List<UndoRedoBase> actions = new();
				// Children are deleted in reverse tree order, deepest first, and the folder itself
				// last, all in one composite so a single undo restores the whole subtree.
				foreach(IDashboardBaseVM dashboard in MyDashboardVM.DashboardBaseVMHelper.EnumererArbreVM(dossier.Liste).Reverse()) {
					actions.Add(new DeleteDashboardUndoRedo(dashboard as IDashboardBaseVM<DashboardBase>, this));
				}
				actions.Add(new DeleteDashboardUndoRedo(selecteur.SelectedItem, this));
				action = new UndoRedoComposite(actions, string.Format(Traduction.rs_SupprimerLeDossierX, selecteur.SelectedItem.Nom), null);
			}
			// The save starts before the delete is applied.
			EnregistrerProjetAsync();
			UndoRedoManager.AjouterEtDo(action);
		}
		public ICommand DupliquerDashboardCommand {
			get {
				return dupliquerDashboardCommand ??= new DelegateCommand(DupliquerDashboard, CanDupliquerDashboard);
			}
		}
		private bool CanDupliquerDashboard() {
			if(GetSourceProjet().PersistanceProjet.Projet == null) {
				return false;
			}
			// Duplicating needs a loaded project and a dashboard without model errors. An
			// extension dashboard qualifies only with a valid licence or when import-locked.
			return selecteur.SelectedItem is DashboardVM dashboard && !dashboard.ObjetBinded.IsEnErreurModele && (!dashboard.ItemExtensionVM.IsExtension || dashboard.ItemExtensionVM.IsLicenceCommercialeValide || dashboard.ItemExtensionVM.IsImportVerrouilled);
		}
		private void DupliquerDashboard() {
			if(Cloneur.Cloner(selecteur.SelectedItem.ObjetBinded) is not Dashboard dupliqued) {
				return;
			}
#if AUTRE_VERSION_DASHBOARD
			// Every user right on the copy is moved to IdLocal + 1; for example, an IdLocal of 0
			// gives 1.
			dupliqued.Droit.DroitUtilisateursBase.ForEach(p => p.IdUtilisateur = EnteteProduit.IdLocal + 1);
#endif
			// The copy drops extension info, per-report parameters, source fields and persistence
			// editors, so it does not carry the original's import links.
			dupliqued.InfoExtension = new InfoExtension();
#if AUTRE_VERSION_DASHBOARD
			Action<Bloc> OnModifyResult = p => {
				p.Parametres.Clear();
				p.ChampsSource.Clear();
				p.EditeursPersistance.Clear();
			};
			dupliqued.Onglets.ForEach(p => p.EnumererReportsEtZoneCarte().ForEach(OnModifyResult));
			dupliqued.Conditions.ForEach(p => p.EnumererReportsEtZoneCarte().ForEach(OnModifyResult));
#endif
			IEnumerable<DashboardBase> dashboards = ProjetPageHelper.EnumererDashboardBase(ObjetBinded.Dashboards);
			// The new name is made unique across all dashboards in the project, not only the
			// sibling folder.
			dupliqued.Nom = NomHelper.NouveauNom(dashboards, dupliqued.Nom + Traduction.rs_TiretCopie, false, true);
			// The copy gets a fresh identifier and no embedded GUID, so it never shares an
			// embedded link with the original.
			GenerateurIdentifiant.ModifierId<DashboardBase>(ObjetBinded, dupliqued, DashboardBase.GenererId(), false);
			dupliqued.EmbeddedDashboardGuid = null;
			// Answering Non removes all user rights and sets public access to Aucun.
			if(Prompt.ShowMessage(Traduction.rs_SouhaitezVousConserverDroitsPourTableauBordDupliqued, EnumCustomDialogIcons.Question, EnumBoutonsDialog.OuiNon, Traduction.rs_Partage, null, false, false, null, null, null, false) == EnumDialogResult.Non) {
				dupliqued.Droit.DroitUtilisateursBase.Clear();
				dupliqued.Droit.AccesPublic = EnumDroit.Aucun;
			}
			// The copy is placed in the selected folder, or in the selected dashboard's folder.
			DashboardAddUndoRedo additionAction = new(new DashboardVM(dupliqued, GetDossierSelectionne(), this, selecteur), this, true);
			UndoRedoManager.AjouterEtDo(additionAction);
		}
		public ICommand OuvrirPreferenceCommand {
			get {
				return ouvrirPreferenceCommand ??= new DelegateCommand(OuvrirPreference);
			}
		}
		private void OuvrirPreference() {
			ObsolescenceSettingsVM vmPreferenceRapport = new(GetManagerProjetBuilder(), UndoRedoManager);
			WindowManager.ShowWindow(new DataContextWindow(vmPreferenceRapport), vmPreferenceRapport, true, true);
		}
		public ICommand OuvrirMobileCommand {
			get {
				return ouvrirMobileCommand ??= new DelegateCommand(OuvrirMobile, CanOuvrirMobile);
			}
		}
		private void OuvrirMobile() {
			if(selecteur.SelectedItem is DashboardVM dash) {
				// The mobile layout works on the page selected in the dashboard's builder. Without
				// a selected page, the command is disabled.
				OngletVM onglet = dash.GetConstructionDashboard().GetOngletSelecteur().SelectedItem;
				if(onglet != null) {
					MobileBlocsContainer vmMobile = new(onglet, UndoRedoManager);
					WindowManager.ShowWindow(new MobileWindow(vmMobile), vmMobile, true, true);
				}
			}
		}
		private bool CanOuvrirMobile() {
			if(selecteur.SelectedItem is DashboardVM dash) {
				return dash.GetConstructionDashboard()?.GetOngletSelecteur().SelectedItem != null;
			}
			return false;
		}
		public ICommand OuvrirPaletteCommand {
			get {
				return ouvrirPaletteCommand ??= new DelegateCommand(OuvrirPalette);
			}
		}
		private void OuvrirPalette() {
			PaletteSelectionVM vmPalette = new(ObjetBinded.PalettesManager, ObjetBinded.Theme, UndoRedoManager, Traduction.rs_PaletteDuProjet, true, Traduction.rs_SelectionnezPaletteDeCouleurProjet, EnregistrerProjetAsync, MyDashboardVM.DashboardBaseVMHelper.EnumererArbreVM(Dashboards).OfType<DashboardVM>(), GetPersistanceProjetClient());
			WindowManager.ShowWindow(new PaletteSelectorWindow(vmPalette), vmPalette, true, true);
		}
		public bool IsAutoriserAfficherPaletteProjet {
			get {
				return ObjetBinded.GestionUtilisateurs.CanUtilisateurUtiliserProduitOption(EnumProduitsOptions.PaletteProjet, GetSourceProjet().UtilisateurLogged);
			}
		}
		private bool IsApercuVisible() {
			return apercuWindow != null && apercuWindow.IsVisible;
		}
		public ICommand ApercuCommand {
			get {
				return apercuCommand ??= new DelegateCommand(AfficherApercu, CanAfficherApercu);
			}
		}
		private bool CanAfficherApercu() {
			return !string.IsNullOrEmpty(infosCenter.AdresseCenter) && ConstructionDashboardVM != null;
		}
		private void AfficherApercu() {
			// Opening the preview starts a save first, so the preview can show what was just
			// edited; the save is not awaited.
			EnregistrerProjetAsync();
			// An existing visible preview window is restored and focused rather than duplicated.
			if(IsApercuVisible()) {
				if(apercuWindow.WindowState == WindowState.Minimized) {
					apercuWindow.WindowState = WindowState.Normal;
				}
				FocusHelper.MyFocus(apercuWindow);
			} else {
				apercuWindow = new ApercuWindow(pageDC.GetCoreWebView2Environment());
				apercuWindow.AfficherChargement(isAfficherUrlApercu);
				WindowManager.ShowWindow(apercuWindow, apercuWindow, false, false);
			}
			RafraichirApercu();
		}
		private void RafraichirApercu() {
			if(IsApercuVisible()) {
				if(selecteur.SelectedItem is DashboardVM dash) {
					// The project name and dashboard identifier are URL-escaped. When an SSO token
					// is present it is appended as well.
					string urlApercuDashboard = infosCenter.AdresseCenter + "/Previsualisation.aspx?idPro=" + Uri.EscapeDataString(ObjetBinded.Nom) + "&iddash=" + Uri.EscapeDataString(dash.ObjetBinded.Identifiant) + ConfigStore.zt(1897960989);
					if(!string.IsNullOrEmpty(tokenSSO)) {
						urlApercuDashboard += "&tokenSSO=" + tokenSSO;
					}
					apercuWindow.AdressePrevisualisationDashboard = urlApercuDashboard;
					apercuWindow.TitreFenetre = string.Format(Traduction.rs_ApercuDuTableauDeBordX, dash.ObjetBinded.Nom);
					apercuWindow.NaviguerVersApercu();
				}
			}
		}
		internal void FermerApercu() {
			if(IsApercuVisible()) {
				apercuWindow.Close();
			}
		}
		public bool IsAfficherUrlApercu {
			get {
				return isAfficherUrlApercu;
			}
			set {
				isAfficherUrlApercu = value;
				OnPropertyChanged(nomProprieteIsAfficherUrlApercu);
				apercuWindow?.AfficherChargement(value);
			}
		}
		public ICommand ModelesUtilisedCommand {
			get {
				return modelesUtilisedCommand ??= new DelegateCommand(AfficherModelesUtilised, IsConstructionDashboardPresente);
			}
		}
		private void AfficherModelesUtilised() {
			DashboardWindow vmRapportModeleUtilised = new(ConstructionDashboardVM.ObjetBinded);
			WindowManager.ShowWindow(vmRapportModeleUtilised, vmRapportModeleUtilised, true, true);
		}
		private bool IsConstructionDashboardPresente() {
			return ConstructionDashboardVM != null;
		}
		public ICommand ModifierParLotCommand {
			get {
				return modifierParLotCommand ??= new DelegateCommand(ModifierDashboardSelectionneParLot, IsDashboardSelectionnePourLot);
			}
		}
		private void ModifierDashboardSelectionneParLot() {
			ModifierParLot((DashboardVM)selecteur.SelectedItem);
		}
		private bool IsDashboardSelectionnePourLot() {
			return selecteur.SelectedItem is DashboardVM;
		}
		private void ModifierParLot(DashboardVM dashboardVM) {
			GroupePersistantDico groupeCommunProprieteModele = GetGroupePersistantDicoDashboard(dashboardVM.ObjetBinded);
			if(groupeCommunProprieteModele != null) {
				DashboardBatchEditVM vmModifyRapportByLot = new(dashboardVM, groupeCommunProprieteModele, this);
				WindowManager.ShowWindow(new ModelesLotWindow(vmModifyRapportByLot), vmModifyRapportByLot, true, true);
			}
		}
		/// <summary>
		/// Identifiers are regenerated when isForcer is set, otherwise only where missing.
		/// Sub-reports of a ReportCenter get the same treatment, excluding the center itself.
		/// </summary>
		internal void GenererIdentifiantsReport(Dashboard dashboard, ReportBase report, bool isForcer) {
			if(report != null) {
				if(isForcer || string.IsNullOrEmpty(report.Identifiant)) {
					GenerateurIdentifiant.GenererEtModifierId(dashboard, report, true, string.Empty, true);
				}
				ReportCenter reportCenter = report as ReportCenter;
				if(reportCenter != null) {
					foreach(ReportExecutableBase rapportCenterElem in reportCenter.GetReportEtSousReports().Sauf(reportCenter)) {
						if(isForcer || string.IsNullOrEmpty(rapportCenterElem.Identifiant)) {
							GenerateurIdentifiant.GenererEtModifierId(reportCenter, rapportCenterElem, true, string.Empty, true);
						}
					}
				}
			}
		}
		internal PersistanceMySystemCenterClient GetPersistanceCenter() {
			return GetPersistanceProjetClient().GetPersistance() as PersistanceMySystemCenterClient;
		}
		/// <summary>
		/// Returns the selected folder, the parent of a selected dashboard, or null for the root or
		/// no selection.
		/// </summary>
		internal DashboardGroupeVM GetDossierSelectionne() {
			DashboardGroupeVM dossierParent = null;
			if(selecteur.SelectedItem != null) {
				if(selecteur.SelectedItem is DashboardVM dashboardVM) {
					dossierParent = dashboardVM.Parent;
				} else if(selecteur.SelectedItem is DashboardGroupeVM dossierVM) {
					dossierParent = dossierVM;
				}
			}
			return dossierParent;
		}
		internal void DeverrouillerTousDashboards() {
			foreach(IDashboardBaseVM dashboard in MyDashboardVM.DashboardBaseVMHelper.EnumererArbreVM(Dashboards)) {
				dashboard.DeverrouillerDashboard();
			}
		}
		private IDashboardBaseVM<DashboardBase> GetDashboardVMByIdentifiant(string identifiant) {
			return IdentifiableHelper.GetByIdentifiant(MyDashboardVM.DashboardBaseVMHelper.EnumererArbreVM<DashboardBase>(Dashboards), identifiant);
		}
		/// <summary>
		/// The order matters. The addresses and token are stored before the tree is built, licences
		/// are applied to that tree, and loading then blocks until it finishes.
		/// </summary>
		internal void InitialiserProjet(Utilisateur utilisateur, InfosCenterDTO infosCenterDTO, bool isEmbedded, string token) {
			pageDC.ManagerConfigurationVM.LibelleChargementEnCours = Traduction.rs_ChargementProjetEnCours;
			infosCenter = infosCenterDTO;
			tokenSSO = token;
			IsEmbeddedAutorised = isEmbedded;
			Dashboards = new MyObservableDashboardCollection(ObjetBinded.Dashboards, this, selecteur);
			TraiterLicencesCommerciales();
			AsyncHelper.CallAndWait(() => ChargerProjetAsync(utilisateur));
		}
		private void GererDroits(Utilisateur utilisateur) {
			foreach(IDashboardBaseVM<DashboardBase> dashboard in Dashboards) {
				dashboard.GererDroit(ObjetBinded.GestionUtilisateurs, utilisateur);
			}
			// Locks held by others are replayed through the callback so the tree shows them right
			// after load. Locks for other projects, compared by full name, are ignored.
			Dictionary<string, Jeton> dashboardsVerrouilled = InterfacePersistanceMySystemClientDashboardHelper.GetDashboardsVerrouilled(GetPersistanceCenter());
			if(dashboardsVerrouilled != null) {
				foreach((string idDashboard, Jeton jeton) in dashboardsVerrouilled) {
					if(ObjetBinded.NomComplet == jeton.NomProjet) {
						CallBack_VerrouillerDashboard(idDashboard, jeton);
					}
				}
			}
			RafraichirCommandesEmbedded();
		}
		private void TraiterLicencesCommerciales() {
			List<IDashboardBaseVM> dashboardsVM = MyDashboardVM.DashboardBaseVMHelper.EnumererArbreVM(Dashboards).ToList();
			RetourAvecErreurEtWarning retourLicence = LicenceCommercialeRUIHelper.TraiteElementsSousLicenceCommerciale(GetSourceProjet().Configuration, dashboardsVM, ObjetBinded.Nom);
			if(retourLicence.Resultat != EnumRetour.Reussite) {
				Prompt.ShowRetourAvecErreurEtWarning(retourLicence);
			}
		}
		/// <summary>
		/// This handler may be re-entered while its dialogs are open; the flag makes later calls
		/// return at once until the loop ends.
		/// </summary>
		public async void OnFaulted() {
			if(isReconnexionEnCours) {
				return;
			}
			isReconnexionEnCours = true;
			try {
				WindowHelper.SetCursorWait();
				pageDC.ManagerConfigurationVM.IsChargementEnCours = true;
				pageDC.ManagerConfigurationVM.LibelleChargementEnCours = Traduction.rs_ReconnexionEnCours;
				bool isRetrying = true;
				// Reconnect repeats the prompt after an error; a warning is shown once and the
				// loop ends. Quitting closes the project.
				while(isRetrying) {
					if(Prompt.ShowMessage(string.Format(Traduction.rs_LeConnexionAvecLeServeurXaEtePerdu, GetSourceProjet().Configuration.Serveur), EnumCustomDialogIcons.Question, EnumBoutonsDialog.CancelAutre, Traduction.rs_Reconnexion, null, false, false, null, Traduction.rs_Reconnecter, Traduction.rs_Quitter, false) == EnumDialogResult.Autre) {
						RetourAvecErreurEtWarning retourReconnecter = await ReconnecterAsync();
						switch(retourReconnecter.Resultat) {
							case EnumRetour.Reussite: {
								break;
							}
							case EnumRetour.Warning: {
								Prompt.ShowRetourAvecErreurEtWarning(retourReconnecter);
								break;
							}
							default: {
								Prompt.ShowRetourAvecErreurEtWarning(retourReconnecter);
								continue;
							}
						}
					} else {
						isRetrying = false;
						// The loop is ended here because the close itself runs later on the
						// dispatcher.
						FermerProjet(false, false, false);
						continue;
					}
					isRetrying = false;
				}
			}
			finally {
				// Always resets the loading state and cursor, even when reconnection throws.
				isReconnexionEnCours = false;
				pageDC.ManagerConfigurationVM.IsChargementEnCours = false;
				pageDC.ManagerConfigurationVM.LibelleChargementEnCours = string.Empty;
				WindowHelper.SetCursorNull();
			}
		}
		private async Task<RetourAvecErreurEtWarning> ReconnecterAsync() {
			// The preparation runs synchronously on the UI thread before the old connection is
			// dropped.
			MyAppDispatcherHelper.Invoquer(PreparerReconnexion, DispatcherPriority.Send);
			GetSourceProjet().Deconnecter(true);
			RetourAuthentification retourAuthentification = ProcessusAuthentification.ProcederAuthentificationSilencieux(GetSourceProjet(), pageDC.ManagerConfigurationVM.ManagerConfigurationProjet, true, GetCallbackAuthentification, false, null, string.Empty);
			if(retourAuthentification.Resultat == EnumRetour.Erreur) {
				return new RetourAvecErreurEtWarning(EnumRetour.Erreur, retourAuthentification.Message, retourAuthentification.Detail);
			}
			// Every lock is cleared and re-stamped with the new session's token. Loaded dashboards
			// that are clean and not selected are rebuilt so they reload from the server.
			foreach(IDashboardBaseVM<DashboardBase> dashboardBase in MyDashboardVM.DashboardBaseVMHelper.EnumererArbreVM<DashboardBase>(Dashboards)) {
				dashboardBase.Collaboratif.IsUtilised = false;
				dashboardBase.Collaboratif.SetModificateur(GetJetonPersistance());
				if(dashboardBase is DashboardVM selfDashboard && selfDashboard.ObjetBinded.IsCharged && !selfDashboard.IsModified && !selfDashboard.IsSelected) {
					selfDashboard.ResetConstruction();
				}
			}
			// Rights and the server's current locks are applied again after the lock reset above.
			GererDroits(pageDC.UtilisateurLogged);
			List<DashboardVM> dashboardsRechargeds = new();
			// Only dashboards that are not loaded are sent to the server, which returns the
			// identifiers changed since then.
			List<IDashboardBaseVM<Dashboard>> dashboardModifies = MyDashboardVM.DashboardBaseVMHelper.EnumererArbreVM<Dashboard>(Dashboards).Where(p => !p.ObjetBinded.IsCharged).ToList();
			if(dashboardModifies.Any()) {
				RetourAvecErreur<IReadOnlyList<string>> retourModification = await GetPersistanceCenter().GetDashboardsModifiedAsync(dashboardModifies.Select(p => p.ObjetBinded));
				if(!RetourAvecErreurHelper.TryGetRetour(retourModification, out IReadOnlyList<string> dashboardsModifies)) {
					return new RetourAvecErreurEtWarning(retourModification);
				}
				foreach(string idDashboard in dashboardsModifies) {
					if(IdentifiableHelper.GetByIdentifiant(MyDashboardVM.DashboardBaseVMHelper.EnumererArbreVM<DashboardBase>(dashboardModifies), idDashboard) is not DashboardVM dashboardRecharge) {
						continue;
					}
					dashboardsRechargeds.Add(dashboardRecharge);
					// A reloaded dashboard loses its local modified state. If it was selected, it
					// is deselected so its construction is not shown out of date.
					dashboardRecharge.IsModified = false;
					dashboardRecharge.ResetConstruction();
					if(dashboardRecharge.IsSelected) {
						selecteur.Deselectionner(true);
					}
				}
				// For builder sources, the published folder and model of each report are found
				// again by name. A folder that no longer exists becomes null.
				if(GetSourceProjet() is SourceProjetBuilder sourceProjetBuilder) {
					foreach(Dashboard d in dashboardModifies.Where(p => dashboardsModifies.Contains(p.Identifiant)).Select(p => p.ObjetBinded)) {
						foreach(ReportCenter reportCenter in d.EnumererReportsEtConditions()) {
							foreach(ReportExecutableBase reportElem in reportCenter.GetReportEtSousReports()) {
								if(reportElem.DossierPublied != null) {
									DossierPublied dossierPublied = NomHelper.GetByNomOrDefault(sourceProjetBuilder.Dossiers, reportElem.DossierPublied.Nom);
									reportElem.DossierPublied = dossierPublied;
									if(dossierPublied != null && reportElem.Modele is Modele m1) {
										reportElem.Modele = NomHelper.GetByNomOrDefault(dossierPublied.Modeles, m1.Nom);
									}
								}
							}
						}
					}
				}
			}
			// Any reloaded dashboard turns success into a warning that names each one on its own
			// line.
			if(dashboardsRechargeds.Any()) {
				return new RetourAvecErreurEtWarning(EnumRetour.Warning, Traduction.rs_ReconnexionDashboardRecherge, string.Join(Environment.NewLine, dashboardsRechargeds.Select(d => d.Nom)));
			}
			return new RetourAvecErreurEtWarning(RetourAvecErreur.OperationReussie);
		}
		/// <summary>
		/// Closing is queued at ContextIdle so the caller, often a server callback, returns before
		/// the project is torn down.
		/// </summary>
		private void FermerProjet(bool isModeleModified, bool isRetourAccueil, bool isDeconnexionForcee) {
			try {
				MyAppDispatcherHelper.BeginInvoquer(() => ExecuterFermetureProjet(isModeleModified, isRetourAccueil, isDeconnexionForcee), DispatcherPriority.ContextIdle);
			} catch(Exception ex) {
				Journal.EcrireException(ex);
				Prompt.ShowException(ex, true, null);
			}
		}
		internal void DeselectionnerDashboard() {
			selecteur.Deselectionner(true);
		}
		/// <summary>
		/// The flag blocks CallBack_EnregistrerItem while a pending builder page is validated and
		/// the close is queued.
		/// </summary>
		public void CallBack_ModificationModeleManagement(GroupePersistantBinaire dossiers, Jeton jetonModificateur) {
			isModificationModeleManagementEnCours = true;
			Prompt.ShowInformation(string.Format(Traduction.rs_ProjetXVientEtreModified, jetonModificateur.NomProjet) + Environment.NewLine + Traduction.rs_VousAllezEtreDeconnectedRedirigedVersEcranAccueil);
			if(ConstructionDashboardVM?.GetBuilderPage() is BuilderPageDC builderPageDC) {
				if(builderPageDC.cdr()) {
					builderPageDC.ReportVM.ValiderPageCommand.Execute(null);
					MyAppDispatcherHelper.Invoquer(() => FinaliserValidationBuilderPage(builderPageDC), DispatcherPriority.Send);
				}
			}
			FermerProjet(true, true, false);
			isModificationModeleManagementEnCours = false;
		}
		public void CallBack_AjouterItemProjet(ConteneurCollaboratifDataContractData conteneur) {
		}
		public void CallBack_SupprimerItemProjet(ConteneurCollaboratifDataContractData conteneur) {
		}
		public void CallBack_VerrouillerItem(string idItem, Jeton jetonModificateur) {
		}
		public void CallBack_DeverrouillerItem(string idItem, Jeton jetonModificateur) {
		}
		public void CallBack_VerrouillerModelesPublied(Jeton jetonModificateur) {
		}
		public void CallBack_DeverrouillerModelesPublied() {
		}
		public void CallBack_RenommerTableCorrespondance(string ancienNom, string nouveauNom) {
		}
		public void CallBack_SupprimerTableCorrespondance(string nomTableCorresp) {
		}
		public void CallBack_AjouterTableCorrespondance(string tableNom, GroupePersistantBinaire groupe) {
		}
		public void CallBack_EnregistrerTableCorrespondance(string tableNom, GroupePersistantBinaire groupe) {
		}
		public void CallBack_DeverrouillerTablesCorrespondances(Jeton jetonModificateur) {
		}
		public void CallBack_VerrouillerTablesCorrespondances(Jeton jetonModificateur) {
		}
		public void CallBack_DeverrouillerGestionETL(Jeton jetonModificateur) {
		}
		public void CallBack_VerrouillerGestionETL(Jeton jetonModificateur) {
		}
		/// <summary>
		/// Clears the model's IsCharged before checking, so the model reloads whatever the result.
		/// </summary>
		private bool IsModeleUtilisedDansPageCourante(Modele modele) {
			modele.IsCharged = false;
			if(ConstructionDashboardVM?.GetBuilderPage() == null || !ConstructionDashboardVM.GetBuilderPage().cdr()) {
				return false;
			}
			bool modeleTrouveCurrentReport = false;
			BuilderPageDC currentMBPage = ConstructionDashboardVM.GetBuilderPage();
			if(currentMBPage.MultiReport != null) {
				modeleTrouveCurrentReport = currentMBPage.MultiReport.SousReports.Any(p => ActualiserReportSiModele(p, modele.Identifiant));
			} else if(currentMBPage.ReportVM != null) {
				modeleTrouveCurrentReport = ActualiserReportSiModele(currentMBPage.ReportVM, modele.Identifiant);
			}
			return modeleTrouveCurrentReport;
		}
		/// <summary>
		/// Ignored while a model-management change is closing the project; otherwise handled on the
		/// UI thread at Send priority.
		/// </summary>
		public void CallBack_EnregistrerItem(string idItem, GroupePersistantBinaire nouveauxDroits, Jeton jetonModificateur, EnumContexteEnregistrement contexteEnregistrement) {
			if(isModificationModeleManagementEnCours) {
				return;
			}
			MyAppDispatcherHelper.BeginInvoquer(() => TraiterEnregistrementItem(idItem, contexteEnregistrement, jetonModificateur), DispatcherPriority.Send);
		}
		private static bool ActualiserReportSiModele(ReportVM reportVM, string idModele) {
			ModelePubliedVM modelePublied = reportVM.SelectedModelePubliedVM;
			// Only a report whose selected published model matches the id, ignoring case, and is
			// still valid is refreshed.
			if(modelePublied != null && string.Equals(modelePublied.ObjetBinded.Identifiant, idModele, StringComparison.OrdinalIgnoreCase) && reportVM.IsSelectionModeleValide(modelePublied)) {
				reportVM.GetChampsReport(true, true, false).ForEach(p => p.NotifierEnoncerPrixChanged());
				reportVM.GetChampsReport(true, true, false).ForEach(p => p.eao());
				RegleHelper.Verifier(reportVM.Regles);
				return true;
			}
			return false;
		}
		public void CallBack_RenommerItem(string idItem, string nom) {
		}
		public void CallBack_DemanderUtilisateurDeconnecter() {
			try {
				Prompt.ShowInformation(string.Format(Traduction.rs_EnregistrerEtFermer, Editeur.GetNomProduit(EnumProduit.ServerCenter, true, EnumGamme.Standard)));
			} catch(Exception ex) {
				Journal.EcrireException(ex);
				Prompt.ShowException(ex, true, null);
			}
		}
		public void CallBack_AjouterDiffusion(ConteneurCollaboratifDataContractMessenger conteneur) {
		}
		public void CallBack_SupprimerDiffusion(ConteneurCollaboratifDataContractMessenger conteneur) {
		}
		public void CallBack_VerrouillerDiffusion(string idDiffusion, Jeton jetonModificateur) {
		}
		public void CallBack_DeverrouillerDiffusion(string idDiffusion, Jeton jetonModificateur) {
		}
		public void CallBack_EnregistrerDiffusion(string idDiffusion, Jeton jetonModificateur) {
		}
		public void CallBack_RenommerDiffusion(string idDiffusion, string nom) {
		}
		public void CallBack_AjouterProgrammation(string nom, GroupePersistantBinaire groupe) {
		}
		public void CallBack_EnregistrerProgrammation(string identifiant, GroupePersistantBinaire groupe, Jeton jetonModificateur) {
		}
		public void CallBack_SupprimerProgrammation(string identifiant) {
		}
		public void CallBack_NotifierServeurSMTP(GroupePersistantBinaire groupe) {
		}
		public void CallBack_EnregistrerServeursFTP(GroupePersistantBinaire groupe, Jeton jeton) {
		}
		public void CallBack_EnregistrerProprietesOneDrives(GroupePersistantBinaire groupe, Jeton jeton) {
		}
		public void CallBack_EnregistrerTokensOAuth() {
		}
		public void CallBack_EnregistrerProprietesCenter(string cheminCenter) {
		}
		public void CallBack_EnregistrerProprietesIdentifiantConnexion(GroupePersistantBinaire groupe) {
		}
		public void CallBack_VerrouillerEmailSiErreurMessenger(Jeton jeton) {
		}
		public void CallBack_DeverrouillerEmailSiErreurMessenger() {
		}
		public void CallBack_EnregistrerEmailErreurParDefaut(GroupePersistantBinaire groupe) {
		}
		/// <summary>
		/// Every dashboard's lock display is updated, but the selected dashboard is locked only
		/// when it is the one affected and a user is logged in.
		/// </summary>
		public void CallBack_VerrouillerDashboard(string idDashboard, Jeton jetonModificateur) {
			MyAppDispatcherHelper.BeginInvoquer(() => {
				IDashboardBaseVM<DashboardBase> DashboardVMSelectionne = selecteur.SelectedItem;
				IDashboardBaseVM<DashboardBase> DashboardVMModif = GetDashboardVMByIdentifiant(idDashboard);
				if(DashboardVMModif != null) {
					DashboardVMModif.Collaboratif.IsUtilised = true;
					DashboardVMModif.Collaboratif.SetModificateur(jetonModificateur);
				}
				if(DashboardVMSelectionne != null && DashboardVMSelectionne == DashboardVMModif && GetSourceProjet().UtilisateurLogged != null) {
					DashboardVMSelectionne.MettreAJourVerrouillage();
					HashSet<string> listeDashboardValides = EnumerableHelper.ConvertirEnHashSet(ObjetBinded.Dashboards.EnumererDashboards().Select(p => p.Identifiant));
					if(DashboardVMModif.ObjetBinded is Dashboard dash && listeDashboardValides.Contains(dash.Identifiant) && !DashboardVMModif.IsModified && !DashboardVMModif.IsSelected) {
						ChargerDashboard(dash);
					}
				}
			}, DispatcherPriority.ContextIdle);
		}
		public void CallBack_DeverrouillerDashboard(string idDashboard, Jeton jetonModificateur) {
			MyAppDispatcherHelper.BeginInvoquer(() => {
				// After logout, unlock notifications are dropped.
				if(GetSourceProjet().UtilisateurLogged == null) {
					return;
				}
				IDashboardBaseVM<DashboardBase> DashboardVMSelectionne = selecteur.SelectedItem;
				IDashboardBaseVM<DashboardBase> DashboardVMModif = GetDashboardVMByIdentifiant(idDashboard);
				if(DashboardVMModif != null) {
					DashboardVMModif.Collaboratif.IsUtilised = false;
					DashboardVMModif.Collaboratif.SetModificateur(jetonModificateur);
				}
				if(DashboardVMSelectionne != null && DashboardVMSelectionne == DashboardVMModif) {
					DashboardVMSelectionne.DeverrouillerDashboard();
				}
			}, DispatcherPriority.ContextIdle);
		}
		public void CallBack_ProjetModified(string nomProjet, EnumProjetOrigineModification origineModification, Jeton jetonModificateur) {
			// Notifications for other projects are ignored. Only extension imports force a return
			// to the home screen; other origins just inform.
			if(nomProjet != ObjetBinded.Nom) {
				return;
			}
			Prompt.ShowInformation(origineModification.ToMessageProjetModifiedConsequence(EnumProduit.Page, jetonModificateur));
			switch(origineModification) {
				case EnumProjetOrigineModification.ImportExtension: {
					FermerProjet(false, true, false);
					break;
				}
			}
		}
		/// <summary>
		/// Answers the server's liveness check; reaching this call is the proof.
		/// </summary>
		public bool CallBack_IsUtilisateurVivant() {
			return true;
		}
		public void CallBack_ModifierProgrammation(string nomProgrammation, Jeton jeton) {
		}
		private void ChargerDashboard(Dashboard dashboard) {
			if(!dashboard.IsCharged) {
				if(GetPersistanceCenter() is PersistanceMySystemCenterClient persistance) {
					RetourAvecErreur retourCharger = VelmeRex.BI.Persistance.Interface.InterfacePersistanceMySystemClientDashboardHelper.ChargerDashboard(persistance, dashboard, false);
					if(!retourCharger.IsOperationReussie) {
						Prompt.ShowRetourAvecErreur(retourCharger, string.Empty);
						return;
					}
					// First assumes the loaded dashboard is still in the tree; it throws if it is
					// not.
					MyDashboardVM.DashboardBaseVMHelper.EnumererArbreVM(Dashboards).OfType<DashboardVM>().First(p => p.ObjetBinded == dashboard).NotifyIsChargedOpacityChanged();
				}
			}
		}
		private GroupePersistantDico GetGroupePersistantDicoDashboard(Dashboard dashboard) {
			if(GetPersistanceCenter() is PersistanceMySystemCenterClient persistance) {
				RetourAvecErreur<GroupePersistantDico> retourGroupe = persistance.GetGroupePersistantDicoDashboard(dashboard);
				if(!retourGroupe.IsOperationReussie) {
					Prompt.ShowRetourAvecErreur(retourGroupe, string.Empty);
					return null;
				}
				return retourGroupe.Retour;
			}
			return null;
		}
		/// <summary>
		/// The cursor reset, preview refresh and empty-label notice run in finally, so they also
		/// run after the early return for an invalid licence.
		/// </summary>
		private void OnSelectionChanged(object sender, SelectionEventArgs n) {
			try {
				WindowHelper.SetCursorWait();
				if(n.IsAjoutSelection) {
					IsDashboardSelectionned = selectedDashboard is DashboardVM;
				} else {
					if(n.Element is IDashboardBaseVM<DashboardBase> unselectedDashboardBaseVM && unselectedDashboardBaseVM == selectedDashboard) {
						IsDashboardSelectionned = false;
					}
				}
				// Selecting takes the edit lock unless another user holds it. Deselecting releases
				// it only when nothing is left unsaved, so unsaved work stays locked.
				if(n.IsAjoutSelection) {
					if(n.Element is IDashboardBaseVM vmLoaded && !vmLoaded.IsCollaboratifVerrouilled) {
						vmLoaded.VerrouillerDashboard();
					}
				} else {
					if(n.Element is IDashboardBaseVM<DashboardBase> vmUnloaded) {
						if(vmUnloaded.IsVerrouilleForOthers && !vmUnloaded.IsModified) {
							vmUnloaded.DeverrouillerDashboard();
						}
					}
				}
				if(selecteur.SelectedItem is DashboardVM vm) {
					ChargerDashboard(vm.ObjetBinded);
					if(vm.ItemExtensionVM.IsLicenceCommercialeInvalide) {
						return;
					}
					// The construction view is created and its rules checked only on first
					// selection, so the obsolescence warning appears at most once per dashboard
					// per session.
					if(!vm.HasConstructionDashboard()) {
						vm.SetConstructionDashboard(new ConstructionDashboardVM(vm, this, UndoRedoManager));
						RegleHelper.Verifier(vm.Regles);
						vm.VerifierRegles();
						PreferenceBase preference = GetManagerProjetBuilder().Preference;
						if(preference.IsAfficherPopupObsolescence && !vm.RegleObsolescenceDashboardVM.IsRespected) {
							bool showMessageAgain = false;
							Prompt.ShowMessageWithCheckBox(string.Format(Traduction.rs_AttentionLeTableauDeBord0ContientDesElementsObsoletes, vm.Nom), EnumCustomDialogIcons.Warning, ref showMessageAgain, Traduction.rs_NePlusAfficherCeMessage, EnumBoutonsDialog.OK, null, true);
							if(showMessageAgain) {
								preference.IsAfficherPopupObsolescence = false;
								GetManagerProjetBuilder().EnregistrerPreference();
							}
						}
					}
					ConstructionDashboardVM = vm.GetConstructionDashboard();
					// A dashboard whose model was deleted offers batch editing to pick another
					// published model.
					if(vm.ObjetBinded.IsEnErreurModele && Prompt.ShowQuestion(Traduction.rs_RapportDashboardErreurChargementCarModeleSupprimed + Environment.NewLine + Environment.NewLine + Traduction.rs_VVAccederAModificationParLotSelectionnerAutreModelePubliedPourChaqueRapportDefaut, Traduction.rs_ModeleSupprimedOuDepublied) == EnumDialogResult.Oui) {
						ModifierParLot(vm);
					}
					if(vm.IsVerrouilled) {
						pageDC.EtatVisualisation = EnumEtatVisualisationGeneral.Verrouille;
					}
				} else {
					ConstructionDashboardVM = null;
				}
			}
			finally {
				WindowHelper.SetCursorNull();
				RafraichirApercu();
				if(ConstructionDashboardVM == null) {
					OnPropertyChanged(nomProprieteLibelleConstructionDashboardVide);
				}
			}
		}
		public ISelecteur<IDashboardBaseVM<DashboardBase>> Selecteur {
			get {
				return selecteur;
			}
		}
		public void FinaliserDrag() {
		}
		public bool IsAllowDrag(object objet) {
			if(objet is IDashboardBaseVM<DashboardBase> dashboardVM) {
				if(dashboardVM.IsImportVerrouilled) {
					return false;
				}
				if(objet is DashboardGroupeVM dashboardGroupeVM && MyDashboardVM.DashboardBaseVMHelper.EnumererArbreVM(dashboardGroupeVM).OfType<DashboardVM>().Any(p => p.IsImportVerrouilled || p.ItemExtensionVM.IsImportVerrouilled)) {
					return false;
				}
			}
			return true;
		}
		public DragDropEffects IsAllowDrop(object objet) {
			if(objet is IDashboardBaseVM<DashboardBase> dashboardBaseVM) {
				return IsAllowDrop(dashboardBaseVM);
			}
			return DragDropEffects.None;
		}
		public void Dropper(object objet, int index, IConteneurDraggable draggable) {
			Dropper((IDashboardBaseVM<DashboardBase>)objet, index, draggable);
		}
		public bool IsReceveurGroupe(object objet) {
			return objet is DashboardGroupeVM;
		}
		public DragDropEffects IsAllowDrop(IDashboardBaseVM<DashboardBase> objetADropper) {
			// A drop is refused onto itself, when the name already exists in the target list, when
			// a root item is dropped at the root, when a folder would go into itself or its own
			// subtree, and when the item is already in the target folder.
			if(receveurDrop == objetADropper || objetADropper == null) {
				return DragDropEffects.None;
			}
			// A dashboard target stands for its parent folder, and no target stands for the root
			// list.
			IDashboardBaseVM<DashboardBase> dossierReceveurReference = receveurDrop is DashboardVM ? receveurDrop.Parent : receveurDrop;
			MyObservableDashboardCollection listeReceveur = dossierReceveurReference is DashboardGroupeVM dossierReceveur ? dossierReceveur.Liste : Dashboards;
			if(listeReceveur.Where(p => p != objetADropper).Select(p => p.Nom).Any(p => p.IsInIgnoreCase(objetADropper.Nom))) {
				return DragDropEffects.None;
			}
			if(receveurDrop == null && objetADropper.Parent == null) {
				return DragDropEffects.None;
			}
			bool isObjetReceveurDossier = receveurDrop is DashboardGroupeVM;
			bool isObjetADropperDossier = objetADropper is DashboardGroupeVM;
			if(isObjetADropperDossier && isObjetReceveurDossier) {
				DashboardGroupeVM dossierParentReceveur = GetDossier(receveurDrop);
				DashboardGroupeVM dossierADropper = GetDossier(objetADropper);
				if(dossierParentReceveur != null && dossierADropper != null) {
					if(dossierADropper.Parent == dossierParentReceveur) {
						return DragDropEffects.None;
					}
					if(MyDashboardVM.DashboardBaseVMHelper.EnumererArbreVM(dossierADropper).Contains(dossierParentReceveur)) {
						return DragDropEffects.None;
					}
				}
			}
			if(!isObjetADropperDossier && isObjetReceveurDossier && objetADropper.Parent == receveurDrop) {
				return DragDropEffects.None;
			}
			if(isObjetADropperDossier && !isObjetReceveurDossier && receveurDrop != null) {
				DashboardGroupeVM dossierParent = receveurDrop.Parent;
				DashboardGroupeVM dossierADropper = GetDossier(objetADropper);
				if((dossierADropper == dossierParent) || MyDashboardVM.DashboardBaseVMHelper.EnumererArbreVM(dossierADropper).Contains(dossierParent)) {
					return DragDropEffects.None;
				}
				if(dossierParent != null && dossierADropper != null && dossierADropper.Parent == dossierParent) {
					return DragDropEffects.None;
				}
			}
			if(!isObjetReceveurDossier && receveurDrop != null && objetADropper.Parent == receveurDrop.Parent) {
				return DragDropEffects.None;
			}
			return DragDropEffects.Move;
		}
		/// <summary>
		/// Only folder moves ask for confirmation. The move is undoable; the index argument is not
		/// used.
		/// </summary>
		public void Dropper(IDashboardBaseVM<DashboardBase> objet, int index, IConteneurDraggable draggable) {
			DashboardGroupeVM dossierReceveur = GetDossier(receveurDrop);
			if(objet is DashboardGroupeVM objetDossier) {
				string confirmationQuestion;
				if(dossierReceveur == null) {
					confirmationQuestion = string.Format(Traduction.rs_ConfirmationDeplacerLeDossier_0_ALaRacineDuProjet, objetDossier.Nom);
				} else {
					confirmationQuestion = string.Format(Traduction.rs_ConfirmationDeplacerLeDossier_0_DansLeDossier_1, objetDossier.Nom, dossierReceveur.Nom);
				}
				if(EnumDialogResult.Non == Prompt.ShowQuestion(confirmationQuestion, null)) {
					return;
				}
			}
			MoveDashboardUndo moveDashboardInDossier = new(objet, dossierReceveur, this);
			UndoRedoManager.AjouterEtDo(new UndoRedoIModifiable(moveDashboardInDossier, false));
		}
		public Point LastPositionConnue {
			get {
				return lastPositionConnue;
			}
			set {
				lastPositionConnue = value;
			}
		}
		public void SetReceveur(object objet) {
			receveurDrop = objet as IDashboardBaseVM<DashboardBase>;
		}
		internal Jeton GetJetonPersistance() {
			return GetPersistanceCenter().Jeton;
		}
		private static DashboardGroupeVM GetDossier(IDashboardBaseVM<DashboardBase> dashboardBaseVM) {
			if(dashboardBaseVM != null) {
				return dashboardBaseVM as DashboardGroupeVM ?? dashboardBaseVM.Parent;
			}
			return null;
		}
		public string StatusMessage {
			get {
				return statusMessage;
			}
			set {
				statusMessage = value;
				OnPropertyChanged(nomProprieteStatusMessage);
			}
		}
		public void CallBack_IsAlive() {
		}
		public void CallBack_DeconnecterUtilisateur() {
			FermerProjet(false, true, true);
		}
		/// <summary>
		/// Records the selection at the time of the action.
		/// </summary>
		private UndoRedoIModifiable CreerUndoRedoIModifiable(UndoRedoBase action) {
			return new UndoRedoIModifiable(action, true, selecteur.SelectedItem);
		}
		private bool IsDashboardMatchRecherche(IDashboardBaseVM dashboardBaseVM) {
			return dashboardBaseVM.IsMatchRecherche(TexteRecherche, false);
		}
		private IAuthentificationPersistanceMySystemCallback GetCallbackAuthentification(SourceProjetClient source, Projet projet) {
			return this;
		}
	}
}
