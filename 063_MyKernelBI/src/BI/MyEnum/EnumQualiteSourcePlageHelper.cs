/*
 * Gives the translated label for the quality of a range's source, Source or Datawarehouse. Any
 * other value throws ArgumentOutOfRangeException naming the value parameter.
 */
using MyCore.FW.Classe;

using MyTranslation.FW;

namespace MyKernel.BI.BI.MyEnum;

public static class EnumQualiteSourcePlageHelper
{
    #region Public

    public static string GetLibelle(this EnumQualiteSourcePlage value)
    {
        switch (value)
        {
            case EnumQualiteSourcePlage.Source:
                return Traduction.rs_Source;

            case EnumQualiteSourcePlage.Datawarehouse:
                return Traduction.rs_Datawarehouse;

            default:
                throw new ArgumentOutOfRangeException(nameof(value));
        }
    }

    #endregion
}
