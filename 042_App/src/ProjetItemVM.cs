/*
 * A view model over a Dossier that is also ICollaboratif, serving as one node of the project tree:
 * its children sit in Liste, and it knows its Parent. The constructor wires the child collection,
 * the collaborative container and the extension view model, then syncs AccesPublic from the item's
 * rights. Setting IsModified to true asks the persistence client to lock the item for other users.
 * DeverrouillerItem releases only a lock this instance took itself. It also carries the UI state
 * used for renaming, warnings and tree search.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyData.BI.Classe;
using MyData.BI.Interface;
using MyData.RUI.UndoRedo;
using MyData.RUI.VueModele;
using MyData.RUI.VueModele.Interface;
using IxbeRix.RUI.VueModele.Interface;
using GalroVik.FW.Interface;
using GalroVik.RUI.Composant.Interface;
using GalroVik.RUI.Extension;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;

internal abstract class ProjetItemVM<T> : SelectedBaseVM<T>, IItemExtensionVM, IDossierVM<T>
	where T : Dossier, ICollaboratif
{
	#region FIELDS

	private readonly ItemExtensionVM _itemExtensionVM;
	private IDossierVM<Dossier>      _parent;

	/// <summary>
	/// Member names are resolved once per closed generic type, so raising a change notification
	/// does no lookup. The two search flags use the GetNomMembreSansAjout variant.
	/// </summary>
	private static readonly string _IsModifiedName                 = ReflexionHelper<ProjetItemVM<T>>.GetNomMembreAvecAjout(x => x.IsModified);
	protected static readonly string NomPropertyName               = ReflexionHelper<ProjetItemVM<T>>.GetNomMembreAvecAjout(x => x.Nom);
	private static readonly string _IsInEditionName                = ReflexionHelper<ProjetItemVM<T>>.GetNomMembreAvecAjout(x => x.IsInEdition);
	private static readonly string _NomEnCoursRenommageName        = ReflexionHelper<ProjetItemVM<T>>.GetNomMembreAvecAjout(x => x.NomEnCoursRenommage);
	private static readonly string _IsVerrouilledName              = ReflexionHelper<ProjetItemVM<T>>.GetNomMembreAvecAjout(x => x.IsVerrouilled);
	private static readonly string _IsVerrouilledCollaboratifName  = ReflexionHelper<ProjetItemVM<T>>.GetNomMembreAvecAjout(x => x.IsVerrouilledCollaboratif);
	private static readonly string _AccesPublicName                = ReflexionHelper<ProjetItemVM<T>>.GetNomMembreAvecAjout(x => x.AccesPublic);
	private static readonly string _IsShowWarningsName             = ReflexionHelper<ProjetItemVM<T>>.GetNomMembreAvecAjout(x => x.IsShowWarnings);
	private static readonly string _IsShowModificationName         = ReflexionHelper<ProjetItemVM<T>>.GetNomMembreAvecAjout(x => x.IsShowModification);
	private static readonly string _CollaboratifName               = ReflexionHelper<ProjetItemVM<T>>.GetNomMembreAvecAjout(x => x.Collaboratif);
	private static readonly string _IsTrouvedName                  = ReflexionHelper<ProjetItemVM<T>>.GetNomMembreSansAjout(x => x.IsTrouved);
	private static readonly string _IsTrouvedOuEnfantIsTrouvedName = ReflexionHelper<ProjetItemVM<T>>.GetNomMembreSansAjout(x => x.IsTrouvedOuEnfantIsTrouved);

	#endregion

	#region GENERATED

	protected ProjetItemVM(T                      obj,          ProjetDataDC                  parent, SourceProjetClient source,
											   UndoRedoManager        undoManager,
											   IDossierVM<Dossier>    itemDossierParent, ProjetData projetData,
											   ISelecteur             seter) : base(obj, seter)
	{
		ProjetDataDC = parent;

		// The child collection wraps the Dossier's own list and receives this item as its owner,
		// so children are built in the same project context.
		Liste  = new MyObservableItemProjetCollection((obj as Dossier).Liste, undoManager, parent, source, this, projetData, seter, true);
		Parent = itemDossierParent;

		Collaboratif = new ConteneurCollaboratifClientDataVM<T>(this, obj);

		// A lambda rather than a string, so the extension view model always reads the current
		// name, even after renames.
		_itemExtensionVM =  new ItemExtensionVM(obj.InfoExtension, () => Nom);

		MettreAJourAccesPublic();
	}

	#endregion END GENERATED

	#region PROPERTIES
	public ItemExtensionVM ItemExtensionVM => _itemExtensionVM;

	public string Identifiant => ObjetBinded.Identifiant;

	IMyGroupe IMyComposite.Parent => Parent;

	public IDossierVM<Dossier> Parent { get => _parent; private set => _parent = value; }
	public void SetParent(IDossierVM<Dossier> parent)
	{
		Parent = parent;
	}
	IList IMyGroupe.Liste => Liste;

	public bool IsModified
	{
		get => ObjetBinded.IsModified;
		set
		{
			// The lock is attempted before the flag is stored. The flag is still set when
			// VerrouillerItem returns early. Setting false never unlocks.
			if (value)
				VerrouillerItem();

			ObjetBinded.IsModified = value;
			OnPropertyChanged(_IsModifiedName);
		}
	}

	public EnumItemProjetType ItemProjetType => ObjetBinded.ItemProjetType;

	public virtual void SetNom(string nom)
	{
		Nom = nom;
	}

	public MyObservableItemProjetCollection Liste { get; }

	public ProjetDataDC ProjetDataDC { get; }

	public IEnumerator<IItemProjetVM> GetEnumerator()
	{
		return Liste.GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}

	public IEnumerable<IItemProjetVM> Enumerer()
	{
		// The enumeration starts with this item, then yields every item ArbreHelper walks from
		// Liste.
		yield return this;

		foreach (var item in ArbreHelper.EnumererArbre<IItemProjetVM, IDossierVM<Dossier>, MyObservableItemProjetCollection>(Liste))
			yield return item;
	}

	public string Nom
	{
		get => ObjetBinded.Nom;
		set
		{
			ObjetBinded.Nom = value;
			OnPropertyChanged(NomPropertyName);
		}
	}

	private bool _isInEdition;

	public bool IsInEdition
	{
		get => _isInEdition;
		set
		{
			_isInEdition = value;
			OnPropertyChanged(_IsInEditionName);
		}
	}

	private string _nomEnCoursRenommage;

	public string NomEnCoursRenommage
	{
		get
		{
			// Seeded lazily from Nom whenever it is null or whitespace. For example, with Nom "A",
			// assigning "" makes the next read return and store "A".
			if (String.IsNullOrWhiteSpace(_nomEnCoursRenommage))
				_nomEnCoursRenommage = Nom;
			return _nomEnCoursRenommage;
		}
		set
		{
			if (_nomEnCoursRenommage != value)
			{
				_nomEnCoursRenommage = value;
				OnPropertyChanged(_NomEnCoursRenommageName);
			}
		}
	}

	public bool IsVerrouilled => ObjetBinded.IsVerrouilled;

	/// <summary>
	/// True when the item is in use or collaboratively blocked.
	/// </summary>
	public bool IsVerrouilledCollaboratif => Collaboratif.IsUtilised || Collaboratif.IsCollaborativelyBlocked();

	public EnumDroit DroitUtilisateurLogued { get; set; }
	
	public Droit Droit => ObjetBinded.Droit;

	private EnumDroit _accesPublic;

	public EnumDroit AccesPublic
	{
		get => _accesPublic;
		set
		{
			_accesPublic = value;
			OnPropertyChanged(_AccesPublicName);
		}
	}

	public void MettreAJourAccesPublic()
	{
		AccesPublic = ObjetBinded.Droit.AccesPublic;
		// Visibility is notified together with AccesPublic, since a change of public access can
		// change it.
		OnPropertyChanged(_IsVisibleName);
	}

    /// <summary>
    /// Top-level items, whose parent is the ProjetDataDC, get a vertical margin of 5. Nested items
    /// get 1.
    /// </summary>
    public Thickness MarginProperty => this.Parent is ProjetDataDC ? new Thickness(0, 5, 0, 5) : new Thickness(0, 1, 0, 1);

    private bool _isShowWarnings = true;

    public bool IsShowWarnings
    {
	    get => _isShowWarnings;
	    set
	    {
		    _isShowWarnings = value;
		    OnPropertyChanged(_IsShowWarningsName);
	    }
    }

    public string ToolTipSiActivie { get; set; }

    private bool _isShowModification = true;

    public bool IsShowModification
    {
	    get => _isShowModification;
	    set
	    {
		    _isShowModification = value;
		    OnPropertyChanged(_IsShowModificationName);
	    }
    }

    private ConteneurCollaboratifClientDataVM<T> _collaboratif;

    public ConteneurCollaboratifClientDataVM<T> Collaboratif
    {
	    get => _collaboratif;
	    private set
	    {
		    _collaboratif = value;
		    OnPropertyChanged(_CollaboratifName);
	    }
    }

	public bool IsVerrouilleForOthers { get; private set; }

    public void VerrouillerItem()
    {
	    // Nothing happens when no user is logged in, when this instance already holds the lock,
	    // when the item is already locked, or when the user's right does not allow modification.
	    if (ProjetDataDC.GetSourceProjetClient().UtilisateurLogged == null || IsVerrouilleForOthers || IsVerrouilled || !DroitChecker.PeutModifier(DroitUtilisateurLogued, null))
			return;

	    ProjetDataDC.GetPersistanceClient().VerrouillerItem(ObjetBinded);
		Collaboratif.SetModificateur(ProjetDataDC.GetUtilisateurCourant());
		// This flag stops repeated modifications from calling the persistence lock again and
		// enables DeverrouillerItem.
		IsVerrouilleForOthers = true;
    }

    public void DeverrouillerItem()
	{
	    if (!IsVerrouilleForOthers || IsVerrouilled)
			return;

	    ProjetDataDC.GetPersistanceClient().DeverrouillerItem(ObjetBinded);
		IsVerrouilleForOthers = false;
    }

    /// <summary>
    /// Only raises notifications. Both values are computed from ObjetBinded and Collaboratif, so
    /// callers invoke this after those change.
    /// </summary>
    public void MettreAJourVerrouillage()
    {
	    OnPropertyChanged(_IsVerrouilledName);
	    OnPropertyChanged(_IsVerrouilledCollaboratifName);
    }

    public int Count => Liste.Count;

    #region IElementBringIntoView

    IElementBringIntoView IElementBringIntoView.ParentBringIntoView => Parent;
	IEnumerable<IElementArborscentRecherchable> IElementArborscentRecherchable.ElementArbreEnfants => Liste;
	/// <summary>
	/// Bringing a descendant into view opens this node through IsOuvert.
	/// </summary>
	bool IElementBringIntoView.IsExpanded { set => IsOuvert = value; }

    #endregion

    #region IElementRecherchable
    
    private bool _isTrouved = true;

    public bool IsTrouved
    {
	    get => _isTrouved;
	    set
	    {
		    // Equal values return early, so a search pass re-setting the same flag raises no
		    // notification.
		    if (_isTrouved == value)
			    return;

		    _isTrouved = value;
		    OnPropertyChanged(_IsTrouvedName);
	    }
    }

	private bool _isTrouvedOuEnfantIsTrouved = true;

    public bool IsTrouvedOuEnfantIsTrouved
    {
	    get => _isTrouvedOuEnfantIsTrouved;
	    set
	    {
		    if (_isTrouvedOuEnfantIsTrouved == value)
			    return;

		    _isTrouvedOuEnfantIsTrouved = value;
		    OnPropertyChanged(_IsTrouvedOuEnfantIsTrouvedName);
	    }
    }

    public bool IsMatchRecherche(string texteRecherche, bool withStringSearch = false)
    {
	    // An empty or whitespace search matches everything. Otherwise only a name search can
	    // match: "doc" matches "Mon Document" when withStringSearch is true, and is false
	    // otherwise.
	    if (String.IsNullOrWhiteSpace(texteRecherche))
		    return true;

	    return !withStringSearch ? false : Nom.Contains(texteRecherche, StringComparison.OrdinalIgnoreCase);
    }

    #endregion END IElementRecherchable
    #endregion
}
