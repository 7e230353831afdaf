using MyKernel.BI.BI.MyEnum;
using MyTranslation.FW.MyEnum;

namespace MyKernel.BI.Execution.Formule.Helper;

public static partial class FormuleBIHelper
{
    /// <summary>
    /// Help text of a formula for the formula editor: its descriptive text, whose @-prefixed words name its parameters.
    /// </summary>
    public static string GetAide(this EnumFormule formule) => string.Join(Environment.NewLine, formule.GetTexteFormuleLangue2());

    /// <summary>
    /// The formula whose name in the language is the given one (case ignored), or null.
    /// </summary>
    public static EnumFormule? GetEnumFormuleByNom(string nom, EnumLangue langue)
    {
        foreach (EnumFormule formule in GetToutesFormules())
            if (string.Equals(GetNomFormule(formule, langue), nom, StringComparison.OrdinalIgnoreCase))
                return formule;
        return null;
    }
}
