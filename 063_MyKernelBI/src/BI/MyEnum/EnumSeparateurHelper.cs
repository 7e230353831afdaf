/*
 * Turns a separator choice into its translated label or into the actual separator text. It also
 * lists the choices, with or without the free-entry Autre option.
 */
using MyCore.FW.Classe;

using MyTranslation.FW;

namespace MyKernel.BI.BI.MyEnum;

public static partial class EnumSeparateurHelper
{
    public static string GetLibelle(this EnumSeparateur separateur)
    {
        switch (separateur)
        {
            case EnumSeparateur.Tabulation:
                return Traduction.rs_LibelleTabulation;

            case EnumSeparateur.PointVirgule:
                return Traduction.rs_LibellePointVirgule;

            case EnumSeparateur.Virgule:
                return Traduction.rs_LibelleVirgule;

            case EnumSeparateur.Espace:
                return Traduction.rs_LibelleEspace;

            case EnumSeparateur.Autre:
                return Traduction.rs_LibelleAutre;

            default:
                throw new ArgumentOutOfRangeException(nameof(separateur), separateur, null);
        }
    }

    /// <summary>
    /// Fixed choices map to tab, semicolon, comma or space. Autre returns autreSeparateur
    /// unchanged, so whatever the caller passes, null or empty included, is what gets used. Unknown
    /// values throw InterneException, unlike GetLibelle, which throws ArgumentOutOfRangeException.
    /// </summary>
    public static string GetSeparateur(this EnumSeparateur separateur, string autreSeparateur)
    {
        switch (separateur)
        {
            case EnumSeparateur.Tabulation:
                return "\t";

            case EnumSeparateur.PointVirgule:
                return ";";

            case EnumSeparateur.Virgule:
                return ",";

            case EnumSeparateur.Espace:
                return " ";

            case EnumSeparateur.Autre:
                return autreSeparateur;

            default:
                throw new InterneException("EnumSeparateur non prevu");
        }
    }
    
    /// <summary>
    /// Retourne les séparateurs
    /// </summary>
    /// <returns>Enumération des séparateurs</returns>
    public static IEnumerable<EnumSeparateur> GetSeparateurs(bool isSansAutre = false)
    {
        // Enumerates every declared EnumSeparateur value in Enum.GetValues order, which is sorted
        // by underlying value. With isSansAutre true only Autre is skipped, so a value added to
        // the enum appears here automatically.
        foreach (EnumSeparateur type in Enum.GetValues(typeof(EnumSeparateur)))
        {
            if (isSansAutre)
                if (type == EnumSeparateur.Autre)
                    continue;

            yield return type;
        }
    }
}
