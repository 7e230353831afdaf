/*
 * Report format contract. It gives the FormatTableauCroise and listing formats for a disposition,
 * plus the model name of each. It also gives the report type and whether the report is remote.
 */
using MyBuilder.Engine.MyEnum;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.MyEnum;

namespace MyBuilder.BI.BI.Interface;

public interface IReportFormat
{
    #region Méthodes

    IReadOnlyFormat GetFormatTableauCroise(EnumDisposition disposition);
    IReadOnlyFormat GetFormatListing(EnumDisposition disposition);
    string GetNomModeleFormatTableauCroise();
    string GetNomModeleFormatListing();

    #endregion

    #region Propriétés

    EnumTypeReport TypeReport { get; }

    #endregion

    bool IsRemote();
}
