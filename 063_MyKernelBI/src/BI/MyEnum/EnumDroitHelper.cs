/*
 * Labels access rights and builds the lists of rights offered for selection. The list methods
 * compare with < and <=, so they depend on Proprietaire being declared above the other selectable
 * rights; IsDroitLecture and IsDroitModification treat each higher right as including the lower
 * ones.
 */
using MyCore.FW.Helper;
using MyTranslation.FW;

namespace MyKernel.BI.BI.MyEnum;

/// <summary>
/// Helper de l'enumération <see cref="EnumDroit"/>
/// </summary>
public static partial class EnumDroitHelper
{
    public static string GetLibelle(this EnumDroit droit)
    {
        return droit switch
        {
            EnumDroit.Aucun => Traduction.rs_Aucun,
            EnumDroit.Lecture => Traduction.rs_Lecture,
            EnumDroit.Modification => Traduction.rs_Modification,
            EnumDroit.Proprietaire => Traduction.rs_ProprietairePink,
            _ => throw new ArgumentOutOfRangeException("EnumDroit"),
        };
    }

    /// <summary>
    /// Yields rights strictly below Proprietaire except Aucun, and also drops Lecture when
    /// hasAccesModification is true; e.g. of Aucun, Lecture, Modification and Proprietaire, only
    /// Modification remains in that case.
    /// </summary>
    public static IEnumerable<EnumDroit> GetAccesPublic(bool hasAccesModification)
    {
        foreach (EnumDroit droit in Enum.GetValues(typeof(EnumDroit)))
        {
            if (hasAccesModification && droit == EnumDroit.Lecture)
            {
                continue;
            }

            if (droit < EnumDroit.Proprietaire && droit != EnumDroit.Aucun)
            {
                yield return droit;
            }
        }
    }

    /// <summary>
    /// Same filter as GetAccesPublic, but with &lt;=, so Proprietaire is included.
    /// </summary>
    public static IEnumerable<EnumDroit> GetDroitsUtilisateurs(bool hasAccesModification)
    {
        foreach (EnumDroit droit in Enum.GetValues(typeof(EnumDroit)))
        {
            if (hasAccesModification && droit == EnumDroit.Lecture)
            {
                continue;
            }

            if (droit <= EnumDroit.Proprietaire && droit != EnumDroit.Aucun)
            {
                yield return droit;
            }
        }
    }

    public static bool IsDroitLecture(this EnumDroit droit)
    {
        return droit.IsIn(EnumDroit.Lecture, EnumDroit.Modification, EnumDroit.Proprietaire);
    }

    public static bool IsDroitModification(this EnumDroit droit)
    {
        return droit.IsIn(EnumDroit.Modification, EnumDroit.Proprietaire);
    }

    internal static bool IsLessThan(this EnumDroit droit, EnumDroit autre)
    {
        return droit < autre;
    }
}
