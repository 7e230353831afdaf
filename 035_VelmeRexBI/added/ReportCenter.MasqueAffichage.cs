using MyBuilder.BI.BI.Classe;
using MyKernel.BI.BI.Classe;

namespace VelmeRex.BI.Classe
{
    public partial class ReportCenter
    {
        /// <summary>
        /// The field's display mask fitted to its type: a text mask on a field that is not text becomes the default
        /// mask of its type (a date shows as a short date, a decimal with two decimals); any other mask stays.
        /// </summary>
        public static void AdapterMasqueAffichage(ChampReport champReport)
        {
            if (champReport.Masque.TypeMasque == EnumMasqueAffichage.MasqueTexte)
            {
                champReport.Masque = FabriqueMasqueAffichage.ParDefaut(champReport.Type);
            }
        }
    }
}
