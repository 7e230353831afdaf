using GalroVik.FW.Interface;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;

namespace MyData.RUI.VueModele.Interface;

/// <summary>
/// Folder of the project tree (the project itself or one of its folders): it holds its items in
/// Liste, opens and closes, and is the parent that an item is added to or moved under.
/// </summary>
public interface IDossierVM : IItemProjetVM, IMyGroupeVM, IOuvrable
{
}

/// <summary>
/// Folder of the project tree bound to its model T.
/// </summary>
public interface IDossierVM<out T> : IDossierVM, IItemProjetVM<T>, IMyGroupe<IItemProjetVM, IDossierVM<Dossier>, MyObservableItemProjetCollection> where T : ItemProjetBase
{
}
