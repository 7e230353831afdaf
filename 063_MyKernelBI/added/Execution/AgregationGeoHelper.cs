using MyKernel.BI.BI.MyEnum;

namespace MyKernel.BI.Execution.Helper
{
    /// <summary>
    /// Agrégations géographiques.
    /// </summary>
    internal static class AgregationGeoHelper
    {
        /// <summary>
        /// Vrai pour une agrégation géographique ; <see cref="EnumAgregation"/> n'en compte aucune.
        /// </summary>
        internal static bool IsAgregationGeo(this EnumAgregation agregation) => false;
    }
}
