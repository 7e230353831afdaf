/*
 * Lists the display-mask categories offered for a given runtime product, then, for a chosen
 * category, lists the decimal counts and currencies it supports. The category list depends only on
 * whether the product is MyBI or MyTranslation; the two follow-up methods map every one of the
 * seventeen categories to a fixed list or to nothing. All three are iterators, so nothing runs and
 * nothing throws until the result is enumerated.
 */
#region

using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.MyEnum;

#endregion

namespace MyKernel.RUI.Helper;

public static partial class ConversionMasqueAffichageHelper {
    #region 方法

    /// <summary>
    /// For MyBI this yields twelve categories (the Auto variants replace Standard, MonetaireKilo
    /// and Comptable); for MyTranslation fifteen; for any other product thirteen.
    /// </summary>
    public static IEnumerable<EnumMasqueCategorie> GetMasqueCategorie(EnumProduit plateformeRuntime) {
        if (plateformeRuntime != EnumProduit.MyBI) yield return EnumMasqueCategorie.Standard;

        yield return EnumMasqueCategorie.Texte;

        yield return EnumMasqueCategorie.Numerique;

        if (plateformeRuntime == EnumProduit.MyBI) yield return EnumMasqueCategorie.NumeriqueAuto;

        yield return EnumMasqueCategorie.Pourcentage;

        yield return EnumMasqueCategorie.Monetaire;

        if (plateformeRuntime != EnumProduit.MyBI) yield return EnumMasqueCategorie.MonetaireKilo;

        if (plateformeRuntime == EnumProduit.MyBI) yield return EnumMasqueCategorie.MonetaireAuto;

        if (plateformeRuntime != EnumProduit.MyBI) yield return EnumMasqueCategorie.Comptable;

        yield return EnumMasqueCategorie.DateCourte;

        yield return EnumMasqueCategorie.DateLongue;

        yield return EnumMasqueCategorie.DateHeure;

        yield return EnumMasqueCategorie.HeureCourte;

        yield return EnumMasqueCategorie.HeureLongue;

        yield return EnumMasqueCategorie.DureeCourte;

        // Only MyTranslation gets the long duration and custom categories, and it also gets the
        // non-MyBI entries above.
        if (plateformeRuntime == EnumProduit.MyTranslation) yield return EnumMasqueCategorie.DureeLongue;

        if (plateformeRuntime == EnumProduit.MyTranslation) yield return EnumMasqueCategorie.Personnalised;
    }

    /// <summary>
    /// Comptable offers only zero or two decimals; the six numeric and currency categories offer
    /// zero to three; the rest yield an empty sequence.
    /// </summary>
    public static IEnumerable<EnumMasqueDecimale> GenererEnumMasqueDecimale(EnumMasqueCategorie categorie) {
        switch (categorie) {
            case EnumMasqueCategorie.Comptable:
                yield return EnumMasqueDecimale.Zero;

                yield return EnumMasqueDecimale.Deux;
                break;
            case EnumMasqueCategorie.Standard:
            case EnumMasqueCategorie.Texte:
            case EnumMasqueCategorie.DateCourte:
            case EnumMasqueCategorie.DateLongue:
            case EnumMasqueCategorie.DateHeure:
            case EnumMasqueCategorie.HeureCourte:
            case EnumMasqueCategorie.HeureLongue:
            case EnumMasqueCategorie.DureeCourte:
            case EnumMasqueCategorie.DureeLongue:
            case EnumMasqueCategorie.Personnalised:
                // Text, date, time, duration and custom masks have no decimal choice, so
                // enumeration ends with no items instead of throwing.
                yield break;
            case EnumMasqueCategorie.Numerique:
            case EnumMasqueCategorie.NumeriqueAuto:
            case EnumMasqueCategorie.Pourcentage:
            case EnumMasqueCategorie.Monetaire:
            case EnumMasqueCategorie.MonetaireKilo:
            case EnumMasqueCategorie.MonetaireAuto:
                yield return EnumMasqueDecimale.Zero;

                yield return EnumMasqueDecimale.Un;

                yield return EnumMasqueDecimale.Deux;

                yield return EnumMasqueDecimale.Trois;

                break;
            default:
                // Reached only for a value outside the seventeen listed categories; because this
                // is an iterator, the exception surfaces on the first MoveNext, not at the call.
                throw new ArgumentOutOfRangeException(nameof(categorie), categorie, null);
        }
    }

    /// <summary>
    /// Only the three currency categories yield Euro then UsDollar; all others yield nothing.
    /// </summary>
    public static IEnumerable<EnumMasqueDevise> GenerateDevise(EnumMasqueCategorie categorie) {
        switch (categorie) {
            case EnumMasqueCategorie.Monetaire:
            case EnumMasqueCategorie.MonetaireAuto:
            case EnumMasqueCategorie.MonetaireKilo:
                yield return EnumMasqueDevise.Euro;

                yield return EnumMasqueDevise.UsDollar;
                break;
            case EnumMasqueCategorie.Standard:
            case EnumMasqueCategorie.Texte:
            case EnumMasqueCategorie.Numerique:
            case EnumMasqueCategorie.Pourcentage:
            case EnumMasqueCategorie.Comptable:
            case EnumMasqueCategorie.DateCourte:
            case EnumMasqueCategorie.DateLongue:
            case EnumMasqueCategorie.DateHeure:
            case EnumMasqueCategorie.HeureCourte:
            case EnumMasqueCategorie.HeureLongue:
            case EnumMasqueCategorie.DureeCourte:
            case EnumMasqueCategorie.DureeLongue:
            // A new category must get a case in this switch and in the decimal switch, or
            // enumerating it throws.
            case EnumMasqueCategorie.NumeriqueAuto:
            case EnumMasqueCategorie.Personnalised:
                yield break;
            default:
                throw new ArgumentOutOfRangeException(nameof(categorie), categorie, null);
        }
    }

    #endregion
}
