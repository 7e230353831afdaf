using System.Collections.Generic;
using System.Linq;
using App.Views;
using GalroVik.FW.Interface;
using MyData.RUI.VueModele;
using MyData.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;

/// <summary>
/// Walks the Data project's tree of item view models: every item below a list or a folder, depth first, each folder
/// before its content, and the connection or folder that holds an item.
/// </summary>
internal static class ItemProjetHelper2
{
    internal static IEnumerable<IItemProjetVM> EnumererItems(IEnumerable<IItemProjetVM> liste) => liste.EnumererArbre<IItemProjetVM, IDossierVM<Dossier>, MyObservableItemProjetCollection>();

    internal static IEnumerable<IItemProjetVM> EnumererItems(IDossierVM<Dossier> dossier) => EnumererItems(dossier.Liste);

    internal static IEnumerable<IItemProjetVM> EnumerateItems(this MyObservableItemProjetCollection liste) => EnumererItems(liste);

    internal static IEnumerable<IItemProjetVM> Aplatir(IEnumerable<IItemProjetVM> liste) => EnumererItems(liste);

    internal static IEnumerable<IItemProjetVM> EnumererArbre(IEnumerable<IItemProjetVM> liste) => EnumererItems(liste);

    internal static IEnumerable<IItemProjetVM> GetTousLesItems(IEnumerable<IItemProjetVM> liste) => EnumererItems(liste);

    internal static IEnumerable<IItemProjetVM> ObtenirTousLesItems(IEnumerable<IItemProjetVM> liste) => EnumererItems(liste);

    internal static IEnumerable<IItemProjetVM> EnumererRecursif(IEnumerable<IItemProjetVM> liste) => EnumererItems(liste);

    internal static IEnumerable<IItemProjetVM> GetDescendants(IEnumerable<IItemProjetVM> liste) => EnumererItems(liste);

    internal static IEnumerable<IItemProjetVM> GetDescendants(IDossierVM<Dossier> dossier) => EnumererItems(dossier.Liste);

    internal static IEnumerable<IItemProjetVM> EnumererEnfants(IDossierVM<Dossier> dossier) => EnumererItems(dossier.Liste);

    /// <summary>
    /// The item itself when it is a connection, else its nearest parent connection; null outside any connection.
    /// </summary>
    internal static ConnexionItemVM GetConnexionParent(IItemProjetVM item) => Remonter(item).OfType<ConnexionItemVM>().FirstOrDefault();

    internal static DossierPresenter GetDossierParent(IItemProjetVM item) => Remonter(item).OfType<DossierPresenter>().FirstOrDefault();

    /// <summary>
    /// True when the item is a database connection or lies inside one.
    /// </summary>
    internal static bool IsDansConnexionBaseDeDonnee(IItemProjetVM<ItemProjetBase> item) => GetConnexionParent(item)?.ObjetBinded is ConnexionBaseDeDonnee;

    private static IEnumerable<IItemProjetVM> Remonter(IItemProjetVM item)
    {
        for (IItemProjetVM courant = item; courant != null; courant = ((IMyComposite<IItemProjetVM, IDossierVM<Dossier>, MyObservableItemProjetCollection>)courant).Parent)
        {
            yield return courant;
        }
    }
}
