/*
 * Gives the translated label of each sort kind and lists the kinds offered for a given context.
 */
using GalroVik.FW.Helper;
using MyCore.FW.Helper;

using MyTranslation.FW;

namespace MyKernel.BI.BI.MyEnum;

public static partial class EnumTriHelper
{
    public static string GetLibelle(this EnumTri type, bool isTypeListing)
    {
        switch (type)
        {
            case EnumTri.Aucun:
                return Traduction.rs_Aucun;

            case EnumTri.Croissant:
                return Traduction.rs_TriCroissant;

            case EnumTri.Decroissant:
                return Traduction.rs_TriDecroissant;

            case EnumTri.FixerValeur:
                return Traduction.rs_TriPersonnalise;

            // Only Indicateur depends on isTypeListing: true gives the sort-on-field label, false
            // the sort-on-indicator label.
            case EnumTri.Indicateur:
                if (isTypeListing)
                    return Traduction.rs_TriSurChamp;

                return Traduction.rs_TriSurIndicateur;
            
            case EnumTri.FixerZone:
                return Traduction.rs_TriSurZone;

            default:
                throw new ArgumentOutOfRangeException(nameof(type), type, null);
        }
    }
    
    
    /// <summary>
    ///     Retourne les types de tri
    /// </summary>
    /// <returns>Enumération des types de tri</returns>
    public static IEnumerable<EnumTri> GetTypeTri(bool isAjouterAucun, bool isRupture, bool isNonAgreged)
    {
        // The three filters apply in turn to every value from EnumHelper.GetValeurs. For example,
        // isRupture true keeps only Croissant and Decroissant, whatever the other two flags are.
        // With isRupture false, isAjouterAucun false drops Aucun and isNonAgreged true drops
        // FixerValeur, leaving the rest, such as Indicateur and FixerZone.
        foreach (EnumTri type in EnumHelper.GetValeurs<EnumTri>())
        {
            if (!isAjouterAucun)
                if (type == EnumTri.Aucun)
                    continue;

            if (isRupture)
            {
                if (type != EnumTri.Croissant && type != EnumTri.Decroissant)
                    continue;
            }

            if (isNonAgreged)
            {
                if (type == EnumTri.FixerValeur)
                    continue;
            }

            yield return type;
        }
    }
}
