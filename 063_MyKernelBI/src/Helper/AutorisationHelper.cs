/*
 * Picks one authorisation from those that match a predicate, ranked by Heritage.GetNiveauHeritage.
 * With isElementExtension the highest level wins; otherwise the lowest wins. The public overload
 * for AutorisationProgrammable forwards to the generic method.
 */
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Securite.Classe;

namespace MyKernel.BI.Helper
{
    public static partial class AutorisationHelper
    {
        #region Methode de test membre
        static T? GetAutorisation<T, U>(this IEnumerable<T> autorisations, U item, Func<T, bool> predicate, bool isElementExtension) where T : AutorisationBase<U>
        {
            // MaxBy and MinBy return null for these reference types when nothing matches, which is
            // why the return type is nullable.
            IEnumerable<T> potentielleAutorisation = autorisations.Where(predicate);
            if (isElementExtension)
                return potentielleAutorisation.MaxBy(a => a.Heritage.GetNiveauHeritage());
            else
                return potentielleAutorisation.MinBy(a => a.Heritage.GetNiveauHeritage());
        }

        public static AutorisationProgrammable? GetAutorisation(this IEnumerable<AutorisationProgrammable> autorisations, IProgrammable item, bool isElementExtension = false)=>
            GetAutorisation<AutorisationProgrammable, IProgrammable>(autorisations, item, isElementExtension);
        #endregion
    }
}
