/*
 * Decides where a field's values come from for a given execution: read from the field itself,
 * copied from source fields, or computed from its formula. IsChampCalculed is true only for the
 * formula case.
 */
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Moteur.MyEnum;
using System.Linq;

namespace MyKernel.BI.Execution.Helper
{
    public static class GestionnaireElementSourceChampHelper
    {
        public static EnumElementSource RetrouverElementSource(Champ champ, EnumTypeExecution execution)
        {
            if (champ.Owner is Table || champ.Owner is Modele modele && modele.IsRequeteSurDW(execution)) {
                return EnumElementSource.LuiMeme;
            }
            // A calculated field falls through to Formule even when it has a source field. So does
            // a ChampConso whose ChampSources list is empty.
            if (champ.Calcul == EnumCalcul.NonCalcule)
            {
                if (champ.ChampSource != null || champ is ChampConso conso && conso.ChampSources.Any())
                {
                    return EnumElementSource.ChampSource;
                }
            }

            return EnumElementSource.Formule;
        }

        public static bool IsChampCalculed(Champ champ, EnumTypeExecution execution) => RetrouverElementSource(champ, execution) == EnumElementSource.Formule;
    }
}
