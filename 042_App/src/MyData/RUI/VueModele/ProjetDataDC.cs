/*
 * View model for editing a data project that wraps a ProjetData model and takes part in a folder
 * tree, search, sharing, drag and drop, and service callbacks. The constructor wires its state in
 * one pass: it stores the collaborators it is given, builds a single-choice hierarchy selector and
 * a multi-choice item selector, creates an empty item collection tied to this instance, and
 * subscribes to both selectors' changes. The fields hold model-loading progress, lock flags with
 * their messages, tab and layout state, and backing values for change notification.
 * CallbackBehavior with UseSynchronizationContext set to false means WCF callbacks are not
 * marshalled to the UI context, so callback code can run on a worker thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using App.Views;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyData.BI.Classe;
using MyData.RUI.VueModele.Interface;
using IxbeRix.RUI.VueModele;
using IxbeRix.RUI.VueModele.Interface;
using MyException.FW.Interface;
using GalroVik.FW.Interface;
using GalroVik.RUI.Composant.Interface;
using GalroVik.RUI.VueModele.Interface;
using MyIdentity.BI.Service.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Service.Persistance.Interface;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.Vue.DragAndDropManager;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;

namespace MyData.RUI.VueModele
{
	
	/// <summary>
	/// Classe principale correspondant a l'edition d'un projet de données
	/// </summary>
	[CallbackBehavior(UseSynchronizationContext = false)]
	public sealed partial class ProjetDataDC : VueModeleBase<ProjetData>,
		IDossierVM<ProjetData>,
		IDossierVM,
		IItemProjetVM,
		IElementArborscentRecherchable,
		IElementBringIntoView,
		IElementRecherchable,
		IRecherchable,
		IPartageVM,
		IAccesVM,
		INom,
		IMyCompositeVM<IItemProjetVM, IDossierVM<Dossier>, MyObservableItemProjetCollection>,
		IMyComposite<IItemProjetVM, IDossierVM<Dossier>, MyObservableItemProjetCollection>,
		IMyComposite,
		IMyCompositeVM,
		IOuvrable,
		ISelectable,
		System.ComponentModel.INotifyPropertyChanged,
		IModifiable,
		IIdentifiable,
		IMyGroupe<IItemProjetVM, IDossierVM<Dossier>, MyObservableItemProjetCollection>,
		IMyGroupe,
		IReadOnlyCollection<IItemProjetVM>,
		IEnumerable<IItemProjetVM>,
		System.Collections.IEnumerable,
		IMyGroupeVM,
		IItemProjetVM<ProjetData>,
		IVueModeleBase<ProjetData>,
		IMyCompositeVMAvecSetParent<IItemProjetVM, IDossierVM<Dossier>, MyObservableItemProjetCollection>,
		IMyCompositeAvecSetParent<IItemProjetVM, IDossierVM<Dossier>, MyObservableItemProjetCollection>,
		IConteneurDraggable<IItemProjetVM<ItemProjetBase>>,
		IConteneurDraggable,
		IConteneurDraggable<HierarchieVM>,
		IConteneurDroppable<IList<IItemProjetVM<ItemProjetBase>>>,
		IConteneurDroppable,
		IDroppablePreview,
		IConteneurDroppablePosition,
		IAuthentificationPersistanceMySystemCallback,
		IPersistanceMySystemServiceContractCallBack,
		IServicePersistanceMySystemCallBack,
		IServiceAuthentificationCallBack
	{
		#region champs	
		// Both collaborators come from the constructor and are readonly, so they stay fixed for
		// the lifetime of this view model.
		private readonly DataDC dataDC;
		private readonly SourceProjetClient sourceProjetClient;
		
		private IItemProjetVM<ItemProjetBase> receiver;
		// The constructor does not assign the containing folder, so it stays null until something
		// sets it.
		private IDossierVM<Dossier> parent;
		
		private ConnexionEditorVM connexionEditor;
		private ConnexionWebServiceEditionVM connexionWebServiceEdition;
		// These editors and this window are not created by the constructor and stay null until
		// first assigned.
		private CheckListWindow detailWindow;
		
		// The caller supplies this manager rather than the constructor creating one, so every
		// holder of the same instance shares one undo and redo history.
		private readonly UndoRedoManager undoRedoManager;
		
		// The hierarchy selector keeps at most one selected item, while the item selector below
		// can hold several at once.
		private readonly SelecteurUnique<IHierarchyItem> hierarchieSelector;
		private readonly SelecteurMultiple<IItemProjetVM<ItemProjetBase>> itemsSelector;
		
		private ItemModeleDataVM previousModele;
		// Marked internal rather than private, so code elsewhere in the assembly can read or
		// replace the current model directly.
		internal ItemModeleDataVM currentModele;
		private Orchestrator<ItemModeleDataVM, IRetourAvecErreur> orchestratorModeles;
		// Model loading runs through this task, which yields a list of IRetourAvecErreur results;
		// it is null until a load starts.
		private Task<List<IRetourAvecErreur>> tacheChargementModeles;
		private VisualisationRecordVM visualisationRecord;
		private ColumnsGridWindow columnsGridWindow;
		private DiagramViewModel impactsPanel;
		private DiagramLayoutWindow impactsControl;
		private ExecutionETLDC executionETL;
		
		// Both counters start at zero and are not touched by the constructor.
		private int compteurChargement = 0;
		private int compteurModeles = 0;
		
		// Each static readonly name is resolved once per type from a member lambda, so a renamed
		// property breaks compilation instead of silently leaving a stale string.
		private static readonly string LibelleChargementModelesPropertyName = ReflexionHelper<ProjetDataDC>.GetNomMembreAvecAjout(_ => _.LibelleChargementModeles);
		private string libelleChargementModeles;
		
		private bool areModelesLoading;
		private static readonly string AreModelesLoadingPropertyName = ReflexionHelper<ProjetDataDC>.GetNomMembreAvecAjout(_ => _.AreModelesLoading);
		// Unlike the other flags, which start false, this one starts true.
		private bool isBrowsable = true;
		private bool estCharge;
		
		private ConstructionModeleVM constructionModeleCache;
		private static readonly string ConstructionModelePropertyName = ReflexionHelper<ProjetDataDC>.GetNomMembreAvecAjout(_ => _.ConstructionModele);
		
		private ListeSourceProjet listeSourceItemsProjet;
		private static readonly string ListeSourceItemsProjetPropertyName = ReflexionHelper<ProjetDataDC>.GetNomMembreAvecAjout(_ => _.ListeSourceItemsProjet);
		
		// Despite its field name, this holds the name of SelectedItemProjet.
		private static readonly string EtatPropertyName = ReflexionHelper<ProjetDataDC>.GetNomMembreAvecAjout(_ => _.SelectedItemProjet);
		
		private MyObservableDossierHierarchieCollectionBase dossiersPublied;
		private static readonly string DossiersPubliedPropertyName = ReflexionHelper<ProjetDataDC>.GetNomMembreAvecAjout(_ => _.DossiersPublied);
		
		private static readonly string TexteRechercheModelePubliedPropertyName = ReflexionHelper<ProjetDataDC>.GetNomMembreAvecAjout(_ => _.TexteRechercheModelePublied);
		private string texteRechercheModelePublied;
		
		private static readonly string HierarchiePropertyName = ReflexionHelper<ProjetDataDC>.GetNomMembreAvecAjout(_ => _.SelectedHierarchie);
		
		// The tab and publication-lock flags below all start false and are not changed by the
		// constructor.
		private bool isAfficherOngletPublication = false;
		private static readonly string IsAfficherOngletPublicationPropertyName = ReflexionHelper<ProjetDataDC>.GetNomMembreAvecAjout(_ => _.IsAfficherOngletPublication);
		
		private bool isOngletSourcesSelected = false;
		private static readonly string IsOngletSourcesSelectedPropertyName = ReflexionHelper<ProjetDataDC>.GetNomMembreAvecAjout(_ => _.IsOngletSourcesSelected);

		private bool isOngletDatawareHouseSelected = false;
		private static readonly string IsOngletDatawareHouseSelectedPropertyName = ReflexionHelper<ProjetDataDC>.GetNomMembreAvecAjout(_ => _.IsOngletDatawareHouseSelected);

		private bool isPublicationVerrouilled = false;
		private static readonly string IsPublicationVerrouilledPropertyName = ReflexionHelper<ProjetDataDC>.GetNomMembreAvecAjout(_ => _.IsPublicationVerrouilled);

		private string toolTipCadenatPublication;
		private static readonly string ToolTipCadenatPublicationPropertyName = ReflexionHelper<ProjetDataDC>.GetNomMembreAvecAjout(_ => _.ToolTipCadenatPublication);

		// These three checks default to false until something sets them.
		private bool areConnexionsRespectees;
		private bool areNommagesMappingCorrects;
		private bool areRegleNComplexitesMappingRespectees;

		private MyKernel.BI.BI.MyEnum.EnumDroit droit;
		private MyKernel.BI.BI.MyEnum.EnumDroit accesPublic;
		private static readonly string AccesPublicPropertyName = ReflexionHelper<ProjetDataDC>.GetNomMembreAvecAjout(_ => _.AccesPublic);

		private bool isMessageCorrespondanceVerrouilled;
		private string messageCorrespondanceVerrouilled;
		private static readonly string MessageCorrespondanceVerrouilledPropertyName = ReflexionHelper<ProjetDataDC>.GetNomMembreAvecAjout(_ => _.MessageCorrespondanceVerrouilled);

		private bool isMessageGestionETLVerrouilled;
		private string messageGestionETLVerrouilled;
		private static readonly string MessageGestionETLVerrouilledPropertyName = ReflexionHelper<ProjetDataDC>.GetNomMembreAvecAjout(_ => _.MessageGestionETLVerrouilled);

		// Two table view models of the same type; the one built with true is stored here and the
		// one built with false is stored in projetTables.
		private readonly ProjetTablesViewModel projetTablesConnecteur;
		private readonly ProjetTablesViewModel projetTables;
		// Set in the constructor to a HierarchieDropTarget built around this instance.
		private readonly IDroppablePreview dropPreview;

		// The destination fields area starts at an absolute width of 230 device-independent
		// pixels.
		private GridLength widthZoneChampsDestination = new GridLength(230);
		private static readonly string IsAfficherDocumentationPropertyName = ReflexionHelper<ProjetDataDC>.GetNomMembreAvecAjout(_ => _.IsAfficherDocumentation);
		private static readonly string WidthZoneChampsDestinationPropertyName = ReflexionHelper<ProjetDataDC>.GetNomMembreAvecAjout(_ => _.WidthZoneChampsDestination);
		private static readonly string MinWidthZoneChampsDestinationPropertyName = ReflexionHelper<ProjetDataDC>.GetNomMembreAvecAjout(_ => _.MinWidthZoneChampsDestination);
		private static readonly string IsLoadingPropertyName = ReflexionHelper<ProjetDataDC>.GetNomMembreAvecAjout(_ => _.IsLoading);
		// The lambda refers to LibelleMappingVide; in the same way CanSavePropertyName,
		// SelectedPropertyName and SelectedItemPropertyName below resolve to
		// IsMasqueMappingVisible, IsBaseAS400Selected and IsModeleFichierSelected, so the lambda
		// is the reliable guide, not the field name.
		private static readonly string CanEditPropertyName = ReflexionHelper<ProjetDataDC>.GetNomMembreAvecAjout(_ => _.LibelleMappingVide);

		private bool isAfficherDocumentation;
		private bool isLoading;
		private bool isAfficherLoader;
		private string libelleMappingVide;
		private bool isMappingAffiche;
		private static readonly string IsAfficherMappingPropertyName = ReflexionHelper<ProjetDataDC>.GetNomMembreAvecAjout(_ => _.IsAfficherMapping);
		private bool isListeTableEnabled;
		private static readonly string IsListeTableEnabledPropertyName = ReflexionHelper<ProjetDataDC>.GetNomMembreAvecAjout(_ => _.IsListeTableEnabled);
		private bool isDocumentationAffichee;
		private bool isChargementVisible;
		private bool isProprietesChampsOuvert;
		// Created in the constructor as a MyObservableCollectionSimple, which must derive from
		// ObservableCollection for this field to accept it.
		private readonly ObservableCollection<NommableValeurVM<TraductionLangue>> langues;
		private static readonly string CanSavePropertyName = ReflexionHelper<ProjetDataDC>.GetNomMembreAvecAjout(_ => _.IsMasqueMappingVisible);
		private static readonly string IsProprietesChampsOuvertPropertyName = ReflexionHelper<ProjetDataDC>.GetNomMembreAvecAjout(_ => _.IsProprietesChampsOuvert);
		private static readonly string SelectedPropertyName = ReflexionHelper<ProjetDataDC>.GetNomMembreAvecAjout(_ => _.IsBaseAS400Selected);
		private static readonly string HasLangueProjetPropertyName = ReflexionHelper<ProjetDataDC>.GetNomMembreAvecAjout(_ => _.HasLangueProjet);
		private static readonly string SelectedItemPropertyName = ReflexionHelper<ProjetDataDC>.GetNomMembreAvecAjout(_ => _.IsModeleFichierSelected);

		private ConnexionItemVM connexionItem;
		private List<ItemProjetBase> itemsProjet;
		// Built as the last step of the constructor, from the project context.
		private readonly IxbeRix.RUI.Classe.VerrouillageProjet verrouillageProjet;
		// Not assigned by the constructor, so it stays null until set.
		private EventHandler chargementHandler;

		
		// Assigned through the Liste property in the constructor rather than directly, whereas the
		// filtered list below is left null.
		private MyObservableItemProjetCollection liste;
		private static readonly string ListePropertyName = ReflexionHelper<ProjetDataDC>.GetNomMembreAvecAjout(_ => _.Liste);
		private MyObservableItemProjetCollection listeFiltree;
		
		// None of the command fields are created in the constructor, so each is null until
		// assigned.
		private ICommand commande01;
		private ICommand commande02;
		private ICommand commande03;
		private ICommand commande04;
		private ICommand commande05;
		private ICommand commande06;
		private ICommand commande07;
		private ICommand commande08;
		private ICommand commande09;
		private ICommand commande10;
		private ICommand commande11;
		private ICommand commande12;
		private ICommand commande13;
		private ICommand commande14;
		private ICommand commande15;
		private ICommand appliquerRenommageCommand;
		private ICommand chercherModelesInvalidesCommand;
		private ICommand copierCommand;
		private ICommand collerCommand;
		private ICommand commande16;
		private ICommand commande17;
		private ICommand commande18;
		private ICommand commande19;
		private ICommand commande20;
		private ICommand commande21;
		private ICommand commande22;
		private ICommand commande23;
		private ICommand commande24;
		private ICommand commande25;
		private ICommand commande26;
		private ICommand commande27;
		private ICommand commande28;
		private ICommand commande29;
		private ICommand commande30;
		private ICommand commande31;
		private ICommand commande32;
		private ICommand commande33;
		private ICommand commande34;
		private ICommand commande35;
		private ICommand commande36;
		private ICommand commande37;
		private ICommand commande38;

		private bool isExpanded;
		private bool isSelected;
		private string nom;
		private bool isModifie;
		private string texteRecherche;
		// Starts at the default point (0, 0) until a drop position is recorded.
		private System.Windows.Point positionDrop;
		private bool isFound;
		private bool isFoundOrChildFound;
		
		#endregion

		#region CTORS

		/// <summary>
		/// Constructeur basique
		/// </summary>
		
		internal ProjetDataDC(DataDC dataDC, SourceProjetClient sourceProjetClient, ProjetData projetData, UndoRedoManager undoRedoManager) : base(projetData)
		{
			// base(projetData) has already run when this body starts, so the wrapped ProjetData
			// exists before any field here is set.
			this.dataDC = dataDC;
			this.undoRedoManager = undoRedoManager;
			this.sourceProjetClient = sourceProjetClient;
			
			// Both selectors are created before Liste, whose construction receives the selector
			// returned by GetSelecteurItems(); each gets a display label resolved through
			// StringResolver.
			hierarchieSelector = new SelecteurUnique<IHierarchyItem>(StringResolver.GetText(-1034678140));
			itemsSelector = new SelecteurMultiple<IItemProjetVM<ItemProjetBase>>(StringResolver.GetText(-1034649970));
			langues = new MyObservableCollectionSimple<NommableValeurVM<TraductionLangue>>();
			
			// The collection starts empty and is filled later when the project is loaded. This
			// view model is passed twice, once as the owning composite and once as the edit
			// context, along with the same item selector that OnItemProjetSelectionChanged listens to.
			Liste = new MyObservableItemProjetCollection(new List<ItemProjetBase>(), GetModeEdition(), this, GetContexteProjet(), this, projetData, GetSelecteurItems(), true); 
			// Set through its property after Liste exists, so mapping display starts switched on.
			IsAfficherMapping = true;
			// The connector and plain table view models both receive this instance and differ only
			// in the boolean they are given.
			projetTablesConnecteur = new ProjetTablesViewModel(this, true);
			projetTables = new ProjetTablesViewModel(this, false);
			// The drop preview is built around this view model.
			dropPreview = new HierarchieDropTarget(this); 
			
			// Every change in the single hierarchy selection is routed to
			// OnHierarchieSelectionChanged; like the item handler below, it is not detached in
			// this constructor.
			hierarchieSelector.SelectionChanged += OnHierarchieSelectionChanged;
			// Every change in the item selection triggers OnItemProjetSelectionChanged. The handler is never
			// detached here, so the selector keeps a reference to this view model for as long as
			// the selector lives.
			GetSelecteurItems().SelectionChanged += OnItemProjetSelectionChanged;
			
			// Creating the lock object last means it is built only after all collections and both
			// selection handlers are already set up.
			verrouillageProjet = new IxbeRix.RUI.Classe.VerrouillageProjet(GetContexteProjet());
		}

		#endregion
	}
}
