/*
 * Maps Manager, Center, Viewer and Embedded to their translated labels; any other value throws
 * ArgumentOutOfRangeException naming the parameter.
 */
using static MyTranslation.FW.Traduction;

namespace MyIdentity.BI.MyEnum;

public static class EnumDroitsLicenceHelper
{
    #region Valeurs

    public static string GetFormattedLibelle(this EnumLicence droit) => droit switch
    {
        EnumLicence.Manager => rs_DroitManager,
        EnumLicence.Center => rs_DroitCenter,
        EnumLicence.Viewer => rs_DroitViewer,
        EnumLicence.Embedded => rs_Embedded,
        _ => throw new ArgumentOutOfRangeException(nameof(droit))
    };

    #endregion
}
