using MyBuilder.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;

namespace MyBuilder.RUI.VueModele
{
    public sealed partial class ChampReportVM
    {
        /// <summary>
        /// The report field that this view model shows.
        /// </summary>
        public ChampReport ChampReport => ObjetBinded;

        /// <summary>
        /// How the field is computed.
        /// </summary>
        public EnumCalcul Calcul => ObjetBinded.Calcul;

        /// <summary>
        /// A field that the spreadsheet computes.
        /// </summary>
        public bool IsChampTableur => ObjetBinded.Calcul == EnumCalcul.Tableur;

        /// <summary>
        /// A field sorted on indicators: its sort is a TriSurIndicateur.
        /// </summary>
        public bool IsTriCroise => TypeTri == EnumTri.Indicateur;
    }
}
