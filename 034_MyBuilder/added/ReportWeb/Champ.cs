using MyBuilder.BI.BI.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele;

namespace MyBuilder.RUI.VueModele
{
    internal static class ChampActifHelper
    {
        extension(Champ champ)
        {
            /// <summary>A report's field is active by its own flag; a model's field always is.</summary>
            public bool IsActif => champ is not ChampReport champReport || champReport.IsActif;
        }

        extension(NommableChampVM champ)
        {
            /// <summary>The entry holds an active field; the empty entry does not.</summary>
            public bool IsActif => champ.Valeur != null && champ.Valeur.IsActif;
        }
    }
}
