/*
 * Extension methods that flatten a collection of dashboard nodes into one sequence and then pick
 * out the dashboards or the groups, optionally narrowed by a product key, plus a factory for
 * ProjetPage. Every typed query goes through EnumererDashboardBase, so the flattening rule lives
 * in one place and the typed variants only filter its output with OfType.
 */
using VelmeRex.BI.Attribut;
using VelmeRex.BI.MyEnum;
using GalroVik.FW.Interface;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.Helper;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace VelmeRex.BI.Classe
{
    public static class ProjetPageHelper
    {
        public static IEnumerable<DashboardBase> EnumererDashboardBase(this IEnumerable<DashboardBase> enumerable)
        {
            // ArbreHelper.EnumererArbre receives the node type, the group type and the child-list
            // type as generic arguments, with DashboardGroupe given as the group type.
            return ArbreHelper.EnumererArbre<DashboardBase, DashboardGroupe, List<DashboardBase>>(enumerable);
        }
        public static IEnumerable<T> EnumererDashboardOfType<T>(this IEnumerable<DashboardBase> enumerable) where T : DashboardBase
        {
            return EnumererDashboardBase(enumerable).OfType<T>();
        }
        public static IEnumerable<Dashboard> EnumererDashboards(this IEnumerable<DashboardBase> enumerable)
        {
            return enumerable.EnumererDashboardOfType<Dashboard>();
        }
        public static IEnumerable<DashboardGroupe> EnumererDashboardGroupe(this IEnumerable<DashboardBase> enumerable)
        {
            return enumerable.EnumererDashboardOfType<DashboardGroupe>();
        }
        public static IEnumerable<Dashboard> EnumererDashboardsExtension(this IEnumerable<DashboardBase> enumerable, string cleProduit)
        {
            // The type filter runs before FiltrerElementsExtension, so the product-key filter only
            // ever sees Dashboard items; the group variant below works the same way with
            // DashboardGroupe.
            return enumerable.EnumererDashboardOfType<Dashboard>().FiltrerElementsExtension(cleProduit);
        }
        public static IEnumerable<DashboardGroupe> EnumererDashboardGroupeExtension(this IEnumerable<DashboardBase> enumerable, string cleProduit)
        {
            return enumerable.EnumererDashboardOfType<DashboardGroupe>().FiltrerElementsExtension(cleProduit);
        }
        public static ProjetPage Fabriquer(EnumProduit produit)
        {
            ProjetPage projet =  new ProjetPage(produit);
            return projet;
        }
    }
}
