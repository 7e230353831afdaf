/*
 * Declares the dashboard view-model contract in two layers. The non-generic interface gathers
 * identity, change notification, naming, opening, selection, search and membership in a composite
 * tree whose parent is a DashboardGroupeVM and whose children sit in a
 * MyObservableDashboardCollection. It adds an edit flag, lock flags and the rights and lock
 * methods. The generic interface adds the bound model type T, which must derive from
 * DashboardBase, together with parent setting, access and modification contracts, a rename buffer
 * and the collaborative container. Because T is covariant, a view model over a derived dashboard
 * type can be used where the base type is expected.
 */
using MyKernel.BI.BI.Classe;

namespace MyPage.RUI.VueModele.Interface;

/// <summary>
/// Defines the <see cref="IDashboardBaseVM" />.
/// </summary>
public interface IDashboardBaseVM : GalroVik.FW.Interface.IIdentifiable, System.ComponentModel.INotifyPropertyChanged, MyKernel.BI.BI.Interface.INomModifiable, MyKernel.BI.BI.Interface.INom, GalroVik.RUI.VueModele.Interface.IMyCompositeVM<IDashboardBaseVM, MyDashboardVM.DashboardGroupeVM, MyObservableDashboardCollection>, GalroVik.FW.Interface.IMyComposite<IDashboardBaseVM, MyDashboardVM.DashboardGroupeVM, MyObservableDashboardCollection>, GalroVik.FW.Interface.IMyComposite, GalroVik.RUI.VueModele.Interface.IMyCompositeVM, GalroVik.RUI.VueModele.Interface.IOuvrable, GalroVik.RUI.VueModele.Interface.ISelectable, GalroVik.RUI.VueModele.Interface.IRecherchable, MyKernel.RUI.VueModele.Interface.IItemExtensionVM
{
    #region Properties
    #region IsEdition

    /// <summary>
    /// Gets or sets a value indicating whether IsInEdition.
    /// </summary>
    public bool IsInEdition { set; }
    #endregion

    #region Verrouillage
    /// <summary>
    /// The four lock flags are read-only and independent in this contract, so each implementer
    /// decides how they combine.
    /// </summary>
    public bool IsVerrouilleForOthers { get; }

    public bool IsVerrouilled { get; }

    public bool IsImportVerrouilled { get; }

    public bool IsCollaboratifVerrouilled { get; }
    #endregion

    #endregion

    #region Methods
    /// <summary>
    /// Takes the user-management object together with one user and returns nothing, so any rights
    /// it applies must show through the view model's own state.
    /// </summary>
    public void GererDroit(GestionUtilisateurs gestionUtilisateur, MyKernel.BI.Securite.Classe.Utilisateur utilisateur);
    /// <summary>
    /// Méthode appelé lorsqu'un autre utilisateur verrouille/dévérrouille le dashboard que l'utilisateur actuel a ouvert
    /// </summary>
    public void MettreAJourVerrouillage();

    /// <summary>
    /// Lock and unlock form a pair with no return value.
    /// </summary>
    public void VerrouillerDashboard();

    /// <summary>
    /// MettreAJourVerrouillage is the separate entry point for a lock change made by another user.
    /// </summary>
    public void DeverrouillerDashboard();
    #endregion
}

/// <summary>
/// Defines the <see cref="IDashboardBaseVM{T}" />.
/// </summary>
/// <typeparam name="T"></typeparam>
public interface IDashboardBaseVM<out T> :
    IDashboardBaseVM,
    GalroVik.FW.Interface.IIdentifiable,
    System.ComponentModel.INotifyPropertyChanged,
    MyKernel.BI.BI.Interface.INomModifiable,
    MyKernel.BI.BI.Interface.INom,
    GalroVik.RUI.VueModele.Interface.IMyCompositeVM<IDashboardBaseVM, MyDashboardVM.DashboardGroupeVM, MyObservableDashboardCollection>,
    GalroVik.FW.Interface.IMyComposite<IDashboardBaseVM, MyDashboardVM.DashboardGroupeVM, MyObservableDashboardCollection>,
    GalroVik.FW.Interface.IMyComposite,
    GalroVik.RUI.VueModele.Interface.IMyCompositeVM,
    GalroVik.RUI.VueModele.Interface.IOuvrable,
    GalroVik.RUI.VueModele.Interface.ISelectable,
    GalroVik.RUI.VueModele.Interface.IRecherchable,
    MyKernel.RUI.VueModele.Interface.IItemExtensionVM,
    MyKernel.RUI.VueModele.Interface.IVueModeleBase<T>,
    GalroVik.RUI.VueModele.Interface.IMyCompositeVMAvecSetParent<IDashboardBaseVM, MyDashboardVM.DashboardGroupeVM, MyObservableDashboardCollection>,
    GalroVik.FW.Interface.IMyCompositeAvecSetParent<IDashboardBaseVM, MyDashboardVM.DashboardGroupeVM, MyObservableDashboardCollection>,
    MyKernel.RUI.VueModele.Interface.IAccesVM,
    MyKernel.RUI.VueModele.Interface.IModifiable
        where T : VelmeRex.BI.Classe.DashboardBase
{
    #region Properties

    /// <summary>
    /// Gets or sets the nom enmcours renommage.
    /// </summary>
    public string NomEnCoursRenommage { get; set; }

    /// <summary>
    /// Exposed without a setter, so callers can use the collaborative container but cannot replace
    /// it.
    /// </summary>
    public ConteneurCollaboratifClientPageVM Collaboratif { get; }
    #endregion
}
