using MyKernel.BI.BI.Classe;
using GalroVik.FW.Interface;


namespace MyKernel.BI.BI.Helper
{
    /// <summary>
    /// Helpers pour IIdentifiable
    /// </summary>
    public static partial class IdentifiableHelper
    {
        /// <summary>
        /// Obtenir à partir d'un identifiant
        /// </summary>
        public static T? GetByIdentifiant<T>(this IEnumerable<T> enumere, string id) where T : class, IIdentifiable
        {
            return enumere.FirstOrDefault(x => x.Identifiant == id);
        }


    }
}
