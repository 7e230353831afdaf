using MyKernel.BI.BI.Classe;

namespace MyKernel.BI.BI.Helper
{
    public static partial class ChampHelper
    {
        /// <summary>
        /// Deux champs sont fonctionnellement égaux quand c'est le même champ, ou quand ils ont le même identifiant chez
        /// le même propriétaire.
        /// </summary>
        public static bool IsChampAEgaliteFonctionnelle(Champ champ, Champ autre)
        {
            if (ReferenceEquals(champ, autre))
            {
                return true;
            }

            return champ != null && autre != null
                && champ.Identifiant == autre.Identifiant
                && champ.Owner?.Identifiant == autre.Owner?.Identifiant;
        }
    }
}
