using MyBuilder.Engine.MyEnum;
using MyKernel.BI.BI.MyEnum;

namespace MyBuilder.BI.BI.Classe
{
    public partial class ChampReport
    {
        /// <summary>
        /// The fields of a free-entry report are typed in by the user; the others are read from the data (the
        /// Builder's link window links only the latter).
        /// </summary>
        public EnumModeRemplissageQualification ModeRemplissageQualification =>
            _ReportOwner?.TypeReport == EnumTypeReport.SaisieLibre ? EnumModeRemplissageQualification.Saisie : EnumModeRemplissageQualification.Calcul;
    }
}
