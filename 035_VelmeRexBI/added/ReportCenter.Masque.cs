#if !MASQUE_AUTRE_VERSION
using MyBuilder.BI.BI.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;

namespace VelmeRex.BI.Classe
{
    public partial class ReportCenter
    {
        /// <summary>
        /// A field added to a dashboard report with this version's masks: a text mask gives way to its
        /// field type's default mask (a date shows as a date); any other mask stays.
        /// </summary>
        public static void AdapterMasqueAffichage(ChampReport champReport)
        {
            if (champReport.Masque?.TypeMasque == EnumMasqueAffichage.MasqueTexte)
            {
                champReport.Masque = FabriqueMasqueAffichage.ParDefaut(champReport.Type);
            }
        }
    }
}
#endif
