/*
 * Converts the type of an impacted item to its translated label, covering TableauDeBord,
 * Diffusion, Classeur, Filtre and Jointure; any other value throws ArgumentOutOfRangeException
 * with the parameter name and value, so each new member needs its own case here.
 */
using MyTranslation.FW;

namespace MyKernel.BI.BI.MyEnum;

public static class EnumImpactEtDependanceTypeItemImpactedHelper
{
    public static string ToLibelle(this EnumImpactEtDependanceTypeItemImpacted enumImpact)
    {
        string s = enumImpact switch
        {
            EnumImpactEtDependanceTypeItemImpacted.TableauDeBord => Traduction.rs_TableauDeBord,
            EnumImpactEtDependanceTypeItemImpacted.Diffusion => Traduction.rs_Diffusion,
            EnumImpactEtDependanceTypeItemImpacted.Classeur => Traduction.rs_Classeur,
            EnumImpactEtDependanceTypeItemImpacted.Filtre => Traduction.rs_Filtre,
            EnumImpactEtDependanceTypeItemImpacted.Jointure => Traduction.rs_Jointure,
            _ => throw new ArgumentOutOfRangeException("enumImpact", enumImpact, null)
        };
        return s;
    }
}
