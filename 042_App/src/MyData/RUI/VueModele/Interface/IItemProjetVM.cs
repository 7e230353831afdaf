/*
 * Declares the project-item view-model contracts: a non-generic interface for naming, selection,
 * enabling and tooltip state inside a folder tree, and a covariant generic one that adds the
 * wrapped model type, parent setting and rename-in-progress state.
 */
using IxbeRix.RUI.VueModele.Interface;

using GalroVik.FW.Interface;
using GalroVik.RUI.Composant.Interface;
using GalroVik.RUI.VueModele.Interface;

using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele.Interface;

namespace MyData.RUI.VueModele.Interface;

public interface IItemProjetVM : IElementArborscentRecherchable, ISelectable, IPartageVM, INom, IMyCompositeVM<IItemProjetVM, IDossierVM<Dossier>, MyObservableItemProjetCollection>, IModifiable, IIdentifiable
{
    EnumItemProjetType ItemProjetType { get; }
    void SetNom(string nom);

    /// <summary>
    /// Write-only here: callers can push the flag, but this interface gives no way to read it back,
    /// and the same holds for IsShowWarnings and IsInEdition.
    /// </summary>
    bool IsShowModification
    {
        set;
    }

    bool IsShowWarnings
    {
        set;
    }

    bool IsEnabled
    {
        get;
        set;
    }

    string ToolTipSiActivie
    {
        get;
        set;
    }
}

public interface IItemProjetVM<out T> : IItemProjetVM, IVueModeleBase<T>, IMyCompositeVMAvecSetParent<IItemProjetVM, IDossierVM<Dossier>, MyObservableItemProjetCollection> where T : ItemProjetBase
{
    bool IsInEdition
    {
        set;
    }

    string NomEnCoursRenommage
    {
        get;
        set;
    }
}
