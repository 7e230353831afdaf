/*
 * Flattens a tree of dashboard view models, in which DashboardGroupeVM nodes hold child
 * collections, into one sequence; the generic overload keeps only the view models of one dashboard
 * type.
 */
using VelmeRex.BI.Classe;
using GalroVik.FW.Interface;
using MyPage.RUI.VueModele.Interface;

namespace MyPage.RUI.VueModele.MyDashboardVM;

public static class DashboardBaseVMHelper
{
    #region Methodes

    public static IEnumerable<IDashboardBaseVM> EnumererArbreVM(this IEnumerable<IDashboardBaseVM> dossier)
    {
        return dossier.EnumererArbre<IDashboardBaseVM, DashboardGroupeVM, MyObservableDashboardCollection>();
    }

    public static IEnumerable<IDashboardBaseVM<T>> EnumererArbreVM<T>(this IEnumerable<IDashboardBaseVM> dossier)
        where T : DashboardBase
    {
        return dossier.EnumererArbreVM().OfType<IDashboardBaseVM<T>>();
    }

    #endregion
}
