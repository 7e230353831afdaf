using System.Collections.Generic;
using MyKernel.BI.Securite.Classe;

namespace MyKernel.BI.Helper
{
    public static partial class AutorisationHelper
    {
        /// <summary>
        /// L'autorisation qui porte sur cet élément (voir la surcharge avec prédicat pour le choix selon l'héritage).
        /// </summary>
        public static T? GetAutorisation<T, U>(this IEnumerable<T> autorisations, U item, bool isElementExtension) where T : AutorisationBase<U>
            => GetAutorisation(autorisations, item, a => a.IsAutorisationSur(item), isElementExtension);
    }
}
