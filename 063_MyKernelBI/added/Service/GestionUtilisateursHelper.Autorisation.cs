using System.Collections.Generic;
using MyKernel.BI.Securite.Classe;

namespace MyKernel.BI.Helper
{
    public static partial class GestionUtilisateursHelper
    {
        private static T? GetAutorisation<T, U>(IEnumerable<T> autorisations, U item, bool isElementExtension) where T : AutorisationBase<U>
            => AutorisationHelper.GetAutorisation<T, U>(autorisations, item, isElementExtension);
    }
}
