/*
 * Builds one tile per business item, in list order, for a ListeTuileVM.
 */
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.VueModele.Interface;

namespace MyKernel.RUI.VueModele;

/// <summary>
/// Extensions sur les listes de tuiles
/// </summary>
public static partial class ListeTuileVMExtensions
{
    public static List<TuileVM<T, U>> ToListTuileVM<T, U>(List<U> listeItemBI, Func<U, ISelecteur, TuileVM<T, U>, T> instancierItemVM, ListeTuileVM<T, U> listeTuileVM) where T : VueModeleBase<U>, INom, ICommands
    {
        var listeTuileVM2 = new List<TuileVM<T, U>>();

        foreach (var item in listeItemBI)
        {
            // The factory receives the item, the owning list's selector and the tile being
            // created, so each item view model can refer to its tile.
            listeTuileVM2.Add(item.ToTuileVM(tuileVM =>
                instancierItemVM(item, listeTuileVM.SelecteurUnique, tuileVM),
                listeTuileVM));
        }

        return listeTuileVM2;
    }
}
