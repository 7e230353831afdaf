using MyCore.FW.Helper;
using MyKernel.BI.BI.MyEnum;

namespace MyBuilder.BI.BI.Classe
{
    public sealed partial class FiltreReport
    {
        /// <summary>
        /// The filter takes its values from a list: a list filter, or a zone that a drop-down list fills.
        /// </summary>
        public bool IsCodeValeur => FiltreType == EnumFiltre.Liste
            || TypeZone1.IsIn(EnumZone.Liste, EnumZone.ListeDeroulante, EnumZone.Deroulante)
            || TypeZone2.IsIn(EnumZone.Liste, EnumZone.ListeDeroulante, EnumZone.Deroulante);

        /// <summary>
        /// The filter takes its values from a report: a prompt filter, or a zone that a prompt fills.
        /// </summary>
        public bool IsNomReport => FiltreType == EnumFiltre.Invite || TypeZone1 == EnumZone.Invite || TypeZone2 == EnumZone.Invite;
    }
}
