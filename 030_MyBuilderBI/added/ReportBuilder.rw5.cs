using MyBuilder.BI.BI.Interface;
using MyBuilder.BI.BI.MyEnum;

namespace MyBuilder.BI.BI.Classe
{
    /// <summary>
    /// The builder's report owns its pivot-table and listing formats as the preferences do (written from its callers, the
    /// Builder's report format editors): the choice of applying them is the editor's, not saved.
    /// </summary>
    public partial class ReportBuilder : IFormatListingOwner, IFormatTableauCroiseOwner
    {
        EnumAffectationFormat IFormatReportOwner.AffectationFormat { get; set; }
    }
}
