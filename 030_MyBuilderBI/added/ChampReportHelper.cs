using MyBuilder.Engine.MyEnum;
using MyKernel.BI.BI.MyEnum;

namespace MyBuilder.BI.BI.Helper
{
    /// <summary>
    /// The aggregation a new report field takes from its role (written from its caller, ReportExecutableBase.CreerChampReport).
    /// </summary>
    public static class ChampReportHelper
    {
        /// <summary>
        /// Les rôles qui n'acceptent que l'agrégation Aucune (lignes, colonnes, listing, ...) prennent la valeur par défaut
        /// donnée ; un indicateur prend la règle d'EnumAgregation.Defaut : Somme pour un décimal, NombreDe sinon.
        /// </summary>
        public static EnumAgregation GetAgregation(EnumFonction fonction, EnumQualification qualification, EnumChamp type, EnumAgregation defaut)
        {
            if (fonction.IsAccepteAgregationAucune())
            {
                return defaut;
            }

            return type == EnumChamp.Decimal ? EnumAgregation.Somme : EnumAgregation.NombreDe;
        }
    }
}
