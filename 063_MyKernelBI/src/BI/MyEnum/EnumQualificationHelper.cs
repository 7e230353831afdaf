/*
 * Gives the translated label for a qualification, Dimension or Indicateur. Any other value throws
 * an InterneException rather than an argument exception.
 */
using MyTranslation.FW;

using MyCore.FW.Classe;

namespace MyKernel.BI.BI.MyEnum;

public static class EnumQualificationHelper
{
    public static string GetLibelle(this EnumQualification qualif)
    {
        switch (qualif)
        {
            case EnumQualification.Dimension:
                return Traduction.rs_DimensionAnalyse;

            case EnumQualification.Indicateur:
                return Traduction.rs_Indicateur;

            default:
                throw new InterneException("EnumentérationQualification non prévue.");
        }
    }
}
