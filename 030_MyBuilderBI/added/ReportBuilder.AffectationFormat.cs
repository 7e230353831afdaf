using MyBuilder.BI.BI.Interface;
using MyBuilder.BI.BI.MyEnum;

namespace MyBuilder.BI.BI.Classe
{
    /// <summary>
    /// A builder report owns its two formats, so the format screens write into it as into the preferences.
    /// </summary>
    public partial class ReportBuilder : IFormatListingOwner, IFormatTableauCroiseOwner
    {
        /// <summary>
        /// Whether the format is applied on export, as the report's general properties keep it.
        /// </summary>
        public EnumAffectationFormat AffectationFormat
        {
            get => ProprieteGenerale.AffectationFormat;
            set => ProprieteGenerale.AffectationFormat = value;
        }
    }
}
