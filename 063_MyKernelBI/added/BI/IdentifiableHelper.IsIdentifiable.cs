using GalroVik.FW.Interface;

namespace MyKernel.BI.BI.Helper
{
    public static partial class IdentifiableHelper
    {
        /// <summary>
        /// Vrai quand les deux éléments portent le même identifiant
        /// </summary>
        public static bool IsIdentifiable(this IIdentifiable element, IIdentifiable autre) => autre != null && element.Identifiant == autre.Identifiant;
    }
}
