using System.Collections.Generic;
using System.Linq;
using MyData.BI.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Helper;

namespace MyData.BI.Helper
{
    /// <summary>
    /// Contient des méthodes d'extensions manipulant des champs relatifs au dictionnaire.
    /// </summary>
    public static partial class DictionnaireChampHelper
    {
#if NOYAU_AUTRE_VERSION
        /// <summary>
        /// Balaye les dictionnaires d'une collection de modèles et retourne toutes les clés associées à ces dictionnaires.
        /// </summary>
        /// <param name="modeleList"></param>
        /// <returns></returns>
        public static IEnumerable<ValeurDictionnaire> ScannerValeurDictionnaires(this IEnumerable<Modele> modeleList)
        {
            // Only field types in this list are scanned; all other types are skipped.
            var typesEligibles = EnumerableChampHelper.QualificationsTypesWsActifs;
            // Keeps non-source models and only those source models whose parent id is the empty
            // string. A source model with a null parent id is left out.
            modeleList = modeleList.Filtrer(modele => !(modele is ModeleSource) || ((ModeleSource) modele).ModeleParentId == "");
            foreach (Modele modele in modeleList)
            {
                // A field counts if it has a qualification other than None or is a primary key,
                // and also has an eligible type. Values are produced lazily and are not
                // deduplicated.
                foreach (Champ champ in modele.Champs.Where(champ=>champ.QualificationChamp != EnumQualification.None || champ.IsClePrimaire).Filtrer(champ => typesEligibles.Contains(champ.TypeChamp)))
                {
                    yield return champ.GetValeurDictionnaire();
                }
            }
        }
#endif
    }
}
