using MyTranslation.FW;

namespace MyKernel.BI.BI.MyEnum;

/// <summary>
/// Returns the translated title for Monsieur or Madame; any other value throws
/// ArgumentOutOfRangeException carrying the parameter name and value.
/// </summary>
public static class EnumCiviliteHelper
{
    public static string GetLibelle(this EnumCivilite civilite)
    {
        return civilite switch
        {
            EnumCivilite.Monsieur => Traduction.rs_Monsieur,
            EnumCivilite.Madame => Traduction.rs_Madame,
            _ => throw new ArgumentOutOfRangeException("civilite", civilite, null)
        };
    }
}
