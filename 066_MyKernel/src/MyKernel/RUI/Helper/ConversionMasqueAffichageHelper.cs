/*
 * Converts between display masks and the three-part choice of category, decimal count and
 * currency, in both directions. GetMasqueCorrespondant builds a mask from a choice: built-in
 * categories go through ResolveMasqueCodeAndAdaptive and the factory, while the custom category is
 * looked up by native pattern in CollectionProprieteChamp.MasquesAffichagePersonnalised. The
 * ToEnum extensions read a mask or mask code back into category, decimal count and currency.
 * GetCategoriesForProduit, GetMasqueDecimales and GetMasqueDevises list the values a choice may
 * take. The adaptive flag is set when a mask is built from an Auto category, but it is read back
 * as an Auto category only for the KeyUser product.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.MyEnum;

namespace MyKernel.RUI.Helper;

public static partial class ConversionMasqueAffichageHelper
{
    #region Méthodes Publiques

    /// <summary>
    /// Builds the mask for a category, decimal count and currency choice, which is the reverse of
    /// the ToEnum extensions. For the custom category only masqueNatif is used, and decimale and
    /// devise are ignored. For every other category masqueNatif is ignored, and a null decimale or
    /// devise falls through to that category's default arm in ResolveMasqueCodeAndAdaptive.
    /// </summary>
    public static MasqueAffichage GetMasqueCorrespondant(EnumMasqueCategorie categorie, EnumMasqueDecimale? decimale, EnumMasqueDevise? devise, string masqueNatif)
    {
        // Built-in categories never read the custom registry, so they resolve the same way
        // whatever custom masks are registered.
        if (categorie != EnumMasqueCategorie.Personnalised)
            return CreateMasqueFromCategory(categorie, decimale, devise);

        // The first registered custom mask whose Masque equals the given native pattern wins, so
        // with duplicate patterns the earlier entry in the collection is returned.
        var masqueAffichageReadOnlyVm = CollectionProprieteChamp.MasquesAffichagePersonnalised.FirstOrDefault(m => m.Masque.Equals(masqueNatif));

        // When no registered mask matches, a mask is created from an empty pattern.
        // RetrouverMasqueSiPersonnalised falls back to the field type's default in the same
        // situation.
        return masqueAffichageReadOnlyVm != null
            ? masqueAffichageReadOnlyVm.ObjetBinded
            : FabriqueMasqueAffichage.CreerMasque(string.Empty);
    }

    /// <summary>
    /// Reads a mask back into a category. A null mask counts as custom. For the KeyUser product,
    /// adaptive plain numeric and currency masks become the Auto categories. With any other
    /// product, including Gl2000, which GetCategoriesForProduit also offers the Auto categories,
    /// the same adaptive mask reads as Numerique or Monetaire. For example, Masque2Decimales with
    /// IsAdaptatif true gives NumeriqueAuto under KeyUser and Numerique under Gl2000.
    /// </summary>
    public static EnumMasqueCategorie ToEnumMasqueCategorie(this MasqueAffichage masqueAffichage, EnumProduit produit)
    {
        if (masqueAffichage is null)
            return EnumMasqueCategorie.Personnalised;

        // Kilo currency codes ignore IsAdaptatif: under KeyUser they always map to MonetaireAuto,
        // and otherwise to MonetaireKilo. Percentage, accounting, date, time and duration codes
        // ignore the product. A code that no arm lists throws ArgumentOutOfRangeException, so a
        // new mask code needs an arm here.
        return masqueAffichage.TypeMasque switch
        {
            EnumMasqueAffichage.MasqueStandard => EnumMasqueCategorie.Standard,
            EnumMasqueAffichage.MasqueTexte => EnumMasqueCategorie.Texte,

            EnumMasqueAffichage.Masque0Decimale => produit != EnumProduit.KeyUser || !masqueAffichage.IsAdaptatif ? EnumMasqueCategorie.Numerique : EnumMasqueCategorie.NumeriqueAuto,
            EnumMasqueAffichage.Masque1Decimale => produit != EnumProduit.KeyUser || !masqueAffichage.IsAdaptatif ? EnumMasqueCategorie.Numerique : EnumMasqueCategorie.NumeriqueAuto,
            EnumMasqueAffichage.Masque2Decimales => produit != EnumProduit.KeyUser || !masqueAffichage.IsAdaptatif ? EnumMasqueCategorie.Numerique : EnumMasqueCategorie.NumeriqueAuto,
            EnumMasqueAffichage.Masque3Decimales => produit != EnumProduit.KeyUser || !masqueAffichage.IsAdaptatif ? EnumMasqueCategorie.Numerique : EnumMasqueCategorie.NumeriqueAuto,

            EnumMasqueAffichage.MasqueKiloMonetaireEuro0Decimale or EnumMasqueAffichage.MasqueKiloMonetaireEuro1Decimale or EnumMasqueAffichage.MasqueKiloMonetaireEuro2Decimales or EnumMasqueAffichage.MasqueKiloMonetaireEuro3Decimales
                => produit != EnumProduit.KeyUser ? EnumMasqueCategorie.MonetaireKilo : EnumMasqueCategorie.MonetaireAuto,
            EnumMasqueAffichage.MasqueEuros0Decimale => produit != EnumProduit.KeyUser || !masqueAffichage.IsAdaptatif ? EnumMasqueCategorie.Monetaire: EnumMasqueCategorie.MonetaireAuto,
            EnumMasqueAffichage.MasqueEuros1Decimale => produit != EnumProduit.KeyUser || !masqueAffichage.IsAdaptatif ? EnumMasqueCategorie.Monetaire: EnumMasqueCategorie.MonetaireAuto,
            EnumMasqueAffichage.MasqueEuros2Decimales => produit != EnumProduit.KeyUser || !masqueAffichage.IsAdaptatif ? EnumMasqueCategorie.Monetaire: EnumMasqueCategorie.MonetaireAuto,
            EnumMasqueAffichage.MasqueEuros3Decimales => produit !=EnumProduit.KeyUser || !masqueAffichage.IsAdaptatif ? EnumMasqueCategorie.Monetaire: EnumMasqueCategorie.MonetaireAuto,

            EnumMasqueAffichage.MasqueKiloMonetaireDollar0Decimale or EnumMasqueAffichage.MasqueKiloMonetaireDollar1Decimale or EnumMasqueAffichage.MasqueKiloMonetaireDollar2Decimales or EnumMasqueAffichage.MasqueKiloMonetaireDollar3Decimales
                => produit != EnumProduit.KeyUser ? EnumMasqueCategorie.MonetaireKilo : EnumMasqueCategorie.MonetaireAuto,
            EnumMasqueAffichage.MasqueDollars0Decimale => produit != EnumProduit.KeyUser || !masqueAffichage.IsAdaptatif ? EnumMasqueCategorie.Monetaire :EnumMasqueCategorie.MonetaireAuto,
            EnumMasqueAffichage.MasqueDollars1Decimale => produit != EnumProduit.KeyUser || !masqueAffichage.IsAdaptatif ? EnumMasqueCategorie.Monetaire :EnumMasqueCategorie.MonetaireAuto,
            EnumMasqueAffichage.MasqueDollars2Decimales => produit != EnumProduit.KeyUser || !masqueAffichage.IsAdaptatif ? EnumMasqueCategorie.Monetaire :EnumMasqueCategorie.MonetaireAuto,
            EnumMasqueAffichage.MasqueDollars3Decimales => produit != EnumProduit.KeyUser || !masqueAffichage.IsAdaptatif ? EnumMasqueCategorie.Monetaire :EnumMasqueCategorie.MonetaireAuto,

            EnumMasqueAffichage.MasquePourcentage0Decimale => EnumMasqueCategorie.Pourcentage,
            EnumMasqueAffichage.MasquePourcentage1Decimale => EnumMasqueCategorie.Pourcentage,
            EnumMasqueAffichage.MasquePourcentage2Decimales => EnumMasqueCategorie.Pourcentage,
            EnumMasqueAffichage.MasquePourcentage3Decimales => EnumMasqueCategorie.Pourcentage,

            EnumMasqueAffichage.MasqueComptable0Decimale => EnumMasqueCategorie.Comptable,
            EnumMasqueAffichage.MasqueComptable2Decimales => EnumMasqueCategorie.Comptable,
            EnumMasqueAffichage.MasqueDateCourte => EnumMasqueCategorie.DateCourte,
            EnumMasqueAffichage.MasqueDateLongue => EnumMasqueCategorie.DateLongue,
            EnumMasqueAffichage.MasqueHeureCourte => EnumMasqueCategorie.HeureCourte,
            EnumMasqueAffichage.MasqueHeureLongue => EnumMasqueCategorie.HeureLongue,
            EnumMasqueAffichage.MasqueDateHeure => EnumMasqueCategorie.DateHeure,
            EnumMasqueAffichage.MasqueDureeCourte => EnumMasqueCategorie.DureeCourte,
            EnumMasqueAffichage.MasqueDureeLongue => EnumMasqueCategorie.DureeLongue,
            EnumMasqueAffichage.MasquePersonnalised => EnumMasqueCategorie.Personnalised,
            _ => throw new ArgumentOutOfRangeException(nameof(masqueAffichage), masqueAffichage.TypeMasque, null)
        };
    }

    /// <summary>
    /// Gives the decimal count encoded in a mask code, or null for codes that carry none: standard,
    /// text, custom, date, time and duration. There are only 0 and 2 decimal accounting codes, so
    /// accounting masks read back only as Zero or Deux. An unlisted code throws.
    /// </summary>
    public static EnumMasqueDecimale? ToEnumMasqueDecimale(this EnumMasqueAffichage enumMasqueAffichage)
    {
        return enumMasqueAffichage switch
        {
            EnumMasqueAffichage.MasqueStandard or EnumMasqueAffichage.MasqueTexte or EnumMasqueAffichage.MasqueDateCourte or EnumMasqueAffichage.MasqueDateLongue or EnumMasqueAffichage.MasqueHeureCourte or EnumMasqueAffichage.MasqueHeureLongue or EnumMasqueAffichage.MasqueDateHeure or EnumMasqueAffichage.MasquePersonnalised
                or EnumMasqueAffichage.MasqueDureeCourte or EnumMasqueAffichage.MasqueDureeLongue => null,
            EnumMasqueAffichage.Masque0Decimale or EnumMasqueAffichage.MasqueKiloMonetaireEuro0Decimale or EnumMasqueAffichage.MasqueKiloMonetaireDollar0Decimale or EnumMasqueAffichage.MasquePourcentage0Decimale or EnumMasqueAffichage.MasqueComptable0Decimale
                or EnumMasqueAffichage.MasqueEuros0Decimale or EnumMasqueAffichage.MasqueDollars0Decimale=> EnumMasqueDecimale.Zero,
            EnumMasqueAffichage.Masque1Decimale or EnumMasqueAffichage.MasqueEuros1Decimale or EnumMasqueAffichage.MasqueDollars1Decimale or EnumMasqueAffichage.MasquePourcentage1Decimale or EnumMasqueAffichage.MasqueKiloMonetaireEuro1Decimale or EnumMasqueAffichage.MasqueKiloMonetaireDollar1Decimale =>
                EnumMasqueDecimale.Un,
            EnumMasqueAffichage.Masque2Decimales or EnumMasqueAffichage.MasqueEuros2Decimales or EnumMasqueAffichage.MasqueDollars2Decimales or EnumMasqueAffichage.MasquePourcentage2Decimales or EnumMasqueAffichage.MasqueComptable2Decimales or EnumMasqueAffichage.MasqueKiloMonetaireEuro2Decimales or EnumMasqueAffichage.MasqueKiloMonetaireDollar2Decimales => EnumMasqueDecimale.Deux,
            EnumMasqueAffichage.Masque3Decimales or EnumMasqueAffichage.MasqueEuros3Decimales or EnumMasqueAffichage.MasqueDollars3Decimales or EnumMasqueAffichage.MasquePourcentage3Decimales or EnumMasqueAffichage.MasqueKiloMonetaireEuro3Decimales or EnumMasqueAffichage.MasqueKiloMonetaireDollar3Decimales
                => EnumMasqueDecimale.Trois,
            _ => throw new ArgumentOutOfRangeException(nameof(enumMasqueAffichage), enumMasqueAffichage, null)
        };
    }

    /// <summary>
    /// Gives the currency of a mask code. Plain and kilo currency codes share the same Euro or
    /// UsDollar value, and every other listed code gives null. An unlisted code throws, so this
    /// switch must grow with the enum, like the two switches above.
    /// </summary>
    public static EnumMasqueDevise? ToEnumMasqueDevise(this EnumMasqueAffichage enumMasqueAffichage)
    {
        return enumMasqueAffichage switch
        {
            EnumMasqueAffichage.Masque0Decimale or EnumMasqueAffichage.Masque1Decimale or EnumMasqueAffichage.Masque2Decimales or EnumMasqueAffichage.Masque3Decimales or EnumMasqueAffichage.MasquePourcentage0Decimale or EnumMasqueAffichage.MasquePourcentage1Decimale or EnumMasqueAffichage.MasquePourcentage2Decimales or EnumMasqueAffichage.MasquePourcentage3Decimales
                or EnumMasqueAffichage.MasqueComptable0Decimale or EnumMasqueAffichage.MasqueComptable2Decimales or EnumMasqueAffichage.MasqueDateCourte or EnumMasqueAffichage.MasqueDateLongue or EnumMasqueAffichage.MasqueHeureCourte or EnumMasqueAffichage.MasqueHeureLongue or EnumMasqueAffichage.MasqueDateHeure or EnumMasqueAffichage.MasquePersonnalised
                or EnumMasqueAffichage.MasqueStandard or EnumMasqueAffichage.MasqueTexte or EnumMasqueAffichage.MasqueDureeCourte or EnumMasqueAffichage.MasqueDureeLongue => null,
            EnumMasqueAffichage.MasqueEuros0Decimale or EnumMasqueAffichage.MasqueEuros1Decimale or EnumMasqueAffichage.MasqueEuros2Decimales or EnumMasqueAffichage.MasqueEuros3Decimales or EnumMasqueAffichage.MasqueKiloMonetaireEuro0Decimale or EnumMasqueAffichage.MasqueKiloMonetaireEuro1Decimale or EnumMasqueAffichage.MasqueKiloMonetaireEuro2Decimales
                or EnumMasqueAffichage.MasqueKiloMonetaireEuro3Decimales => EnumMasqueDevise.Euro,
            EnumMasqueAffichage.MasqueDollars0Decimale or EnumMasqueAffichage.MasqueDollars1Decimale or EnumMasqueAffichage.MasqueDollars2Decimales or EnumMasqueAffichage.MasqueDollars3Decimales or EnumMasqueAffichage.MasqueKiloMonetaireDollar0Decimale or EnumMasqueAffichage.MasqueKiloMonetaireDollar1Decimale or EnumMasqueAffichage.MasqueKiloMonetaireDollar2Decimales
                or EnumMasqueAffichage.MasqueKiloMonetaireDollar3Decimales => EnumMasqueDevise.UsDollar,
            _ => throw new ArgumentOutOfRangeException(nameof(enumMasqueAffichage), enumMasqueAffichage, null)
        };
    }

    #endregion

    #region Methodes Internes

    /// <summary>
    /// Lists the categories to offer for a product. With the two Auto categories left out this is
    /// 15 values, and 17 for Gl2000 and KeyUser. Because the method is an iterator, produit is
    /// tested only when the sequence is enumerated, and it is tested again on each new enumeration.
    /// </summary>
    internal static IEnumerable<EnumMasqueCategorie> GetCategoriesForProduit(EnumProduit produit)
    {
        // The yield order is the order in which callers receive the categories. Each Auto category
        // comes right after its non-adaptive counterpart.
        yield return EnumMasqueCategorie.Standard;
        yield return EnumMasqueCategorie.Personnalised;
        yield return EnumMasqueCategorie.Texte;
        yield return EnumMasqueCategorie.Numerique;

        // Only Gl2000 and KeyUser get NumeriqueAuto. The same test guards MonetaireAuto below.
        if (produit is EnumProduit.Gl2000 or EnumProduit.KeyUser)
            yield return EnumMasqueCategorie.NumeriqueAuto;

        yield return EnumMasqueCategorie.Pourcentage;
        yield return EnumMasqueCategorie.Monetaire;
        yield return EnumMasqueCategorie.MonetaireKilo;

        if (produit is EnumProduit.Gl2000 or EnumProduit.KeyUser)
            yield return EnumMasqueCategorie.MonetaireAuto;

        yield return EnumMasqueCategorie.Comptable;
        yield return EnumMasqueCategorie.DateCourte;
        yield return EnumMasqueCategorie.DateLongue;
        yield return EnumMasqueCategorie.DateHeure;
        yield return EnumMasqueCategorie.HeureCourte;
        yield return EnumMasqueCategorie.HeureLongue;
        yield return EnumMasqueCategorie.DureeCourte;
        yield return EnumMasqueCategorie.DureeLongue;
    }

    /// <summary>
    /// Lists the decimal counts to offer for a category. Being an iterator, the default case throws
    /// only when enumeration starts, not when the method is called.
    /// </summary>
    public static IEnumerable<EnumMasqueDecimale> GetMasqueDecimales(this EnumMasqueCategorie categorie)
    {
        switch (categorie)
        {
            case EnumMasqueCategorie.Standard:
            case EnumMasqueCategorie.Texte:
            case EnumMasqueCategorie.DateCourte:
            case EnumMasqueCategorie.DateLongue:
            case EnumMasqueCategorie.HeureCourte:
            case EnumMasqueCategorie.HeureLongue:
            case EnumMasqueCategorie.DateHeure:
            case EnumMasqueCategorie.Personnalised:
            case EnumMasqueCategorie.DureeCourte:
            case EnumMasqueCategorie.DureeLongue:
                // Categories without decimals give an empty sequence rather than null.
                break;
            // Comptable is offered Un and Trois as well, but ResolveMasqueCodeAndAdaptive maps any
            // non-Zero accounting choice to MasqueComptable2Decimales. Choosing Trois therefore
            // builds a 2 decimal accounting mask.
            case EnumMasqueCategorie.Numerique:
            case EnumMasqueCategorie.MonetaireKilo:
            case EnumMasqueCategorie.Monetaire:
            case EnumMasqueCategorie.Pourcentage:
            case EnumMasqueCategorie.Comptable:
                yield return EnumMasqueDecimale.Zero;
                yield return EnumMasqueDecimale.Un;
                yield return EnumMasqueDecimale.Deux;
                yield return EnumMasqueDecimale.Trois;
                yield break;
            // Auto categories are offered only Zero and Deux, although
            // ResolveMasqueCodeAndAdaptive also has arms for Un and Trois.
            case EnumMasqueCategorie.NumeriqueAuto:
            case EnumMasqueCategorie.MonetaireAuto:
                yield return EnumMasqueDecimale.Zero;
                yield return EnumMasqueDecimale.Deux;
                yield break;
            default:
                throw new ArgumentOutOfRangeException(nameof(categorie), categorie, null);
        }
    }

    /// <summary>
    /// The three monetary categories offer Euro and UsDollar, and every other category, including
    /// an unknown value, gives an empty sequence without throwing.
    /// </summary>
    public static IEnumerable<EnumMasqueDevise> GetMasqueDevises(this EnumMasqueCategorie categorie)
    {
        return categorie is EnumMasqueCategorie.Monetaire or EnumMasqueCategorie.MonetaireKilo or EnumMasqueCategorie.MonetaireAuto
            ? [EnumMasqueDevise.Euro, EnumMasqueDevise.UsDollar]
            : [];
    }

    /// <summary>
    /// Builds a built-in mask: resolves the code and adaptive flag, creates the mask through the
    /// factory, then sets the flag.
    /// </summary>
    private static MasqueAffichage CreateMasqueFromCategory(EnumMasqueCategorie categorie, EnumMasqueDecimale? decimale, EnumMasqueDevise? devise)
    {
        var (enumMasque, isAdaptatif) = ResolveMasqueCodeAndAdaptive(categorie, decimale, devise);

        var masque = FabriqueMasqueAffichage.CreerMasque(enumMasque);
        // The flag is set after creation, so it replaces whatever value the factory gave. A
        // non-Auto category always ends up with IsAdaptatif false.
        masque.IsAdaptatif = isAdaptatif;

        return masque;
    }

    /// <summary>
    /// Maps a category, decimal count and currency to a mask code, plus a flag that is true only
    /// for NumeriqueAuto and MonetaireAuto. Auto categories reuse the plain numeric and plain
    /// currency codes and differ only by the flag. MonetaireAuto never produces a kilo code, while
    /// ToEnumMasqueCategorie maps kilo codes to MonetaireAuto under KeyUser.
    /// </summary>
    private static (EnumMasqueAffichage, bool) ResolveMasqueCodeAndAdaptive(EnumMasqueCategorie categorie, EnumMasqueDecimale? decimale, EnumMasqueDevise? devise)
    {
        // Arms are tried top to bottom, so each category's specific arms must stay above its
        // catch-all. Catch-alls also absorb null inputs. For example, (Numerique, null, null)
        // gives Masque2Decimales, and (Monetaire, Zero, null) misses the Euro and Dollar arms and
        // gives MasqueEuros2Decimales. (MonetaireKilo, null, UsDollar) gives
        // MasqueKiloMonetaireDollar0Decimale, so kilo defaults use 0 decimals while the other
        // defaults use 2. Only a category value that no arm lists throws.
        return (categorie, decimale, devise) switch
        {
            (EnumMasqueCategorie.Standard, _, _)
                => (EnumMasqueAffichage.MasqueStandard, false),
            (EnumMasqueCategorie.Texte, _, _)
                => (EnumMasqueAffichage.MasqueTexte, false),

            (EnumMasqueCategorie.Numerique, EnumMasqueDecimale.Zero, _)
                => (EnumMasqueAffichage.Masque0Decimale, false),
            (EnumMasqueCategorie.Numerique, EnumMasqueDecimale.Un, _)
                => (EnumMasqueAffichage.Masque1Decimale, false),
            (EnumMasqueCategorie.Numerique, EnumMasqueDecimale.Trois, _)
                => (EnumMasqueAffichage.Masque3Decimales, false),
            (EnumMasqueCategorie.Numerique, _, _)
                => (EnumMasqueAffichage.Masque2Decimales, false),

            (EnumMasqueCategorie.NumeriqueAuto, EnumMasqueDecimale.Zero, _)
                => (EnumMasqueAffichage.Masque0Decimale, true),
            (EnumMasqueCategorie.NumeriqueAuto, EnumMasqueDecimale.Un, _)
                => (EnumMasqueAffichage.Masque1Decimale, true),
            (EnumMasqueCategorie.NumeriqueAuto, EnumMasqueDecimale.Trois, _)
                => (EnumMasqueAffichage.Masque3Decimales, true),
            (EnumMasqueCategorie.NumeriqueAuto, _, _)
                => (EnumMasqueAffichage.Masque2Decimales, true),

            (EnumMasqueCategorie.Pourcentage, EnumMasqueDecimale.Zero, _)
                => (EnumMasqueAffichage.MasquePourcentage0Decimale, false),
            (EnumMasqueCategorie.Pourcentage, EnumMasqueDecimale.Un, _)
                => (EnumMasqueAffichage.MasquePourcentage1Decimale, false),
            (EnumMasqueCategorie.Pourcentage, EnumMasqueDecimale.Trois, _)
                => (EnumMasqueAffichage.MasquePourcentage3Decimales, false),
            (EnumMasqueCategorie.Pourcentage, _, _)
                => (EnumMasqueAffichage.MasquePourcentage2Decimales, false),

            (EnumMasqueCategorie.Monetaire, EnumMasqueDecimale.Zero, EnumMasqueDevise.Euro)
                => (EnumMasqueAffichage.MasqueEuros0Decimale, false),
            (EnumMasqueCategorie.Monetaire, EnumMasqueDecimale.Un, EnumMasqueDevise.Euro)
                => (EnumMasqueAffichage.MasqueEuros1Decimale, false),
            (EnumMasqueCategorie.Monetaire, EnumMasqueDecimale.Deux, EnumMasqueDevise.Euro)
                => (EnumMasqueAffichage.MasqueEuros2Decimales, false),
            (EnumMasqueCategorie.Monetaire, EnumMasqueDecimale.Trois, EnumMasqueDevise.Euro)
                => (EnumMasqueAffichage.MasqueEuros3Decimales, false),

            (EnumMasqueCategorie.Monetaire, EnumMasqueDecimale.Zero, EnumMasqueDevise.UsDollar)
                => (EnumMasqueAffichage.MasqueDollars0Decimale, false),
            (EnumMasqueCategorie.Monetaire, EnumMasqueDecimale.Un, EnumMasqueDevise.UsDollar)
                => (EnumMasqueAffichage.MasqueDollars1Decimale, false),
            (EnumMasqueCategorie.Monetaire, EnumMasqueDecimale.Trois, EnumMasqueDevise.UsDollar)
                => (EnumMasqueAffichage.MasqueDollars3Decimales, false),
            (EnumMasqueCategorie.Monetaire, _, EnumMasqueDevise.UsDollar)
                => (EnumMasqueAffichage.MasqueDollars2Decimales, false),
            (EnumMasqueCategorie.Monetaire, _, _)
                => (EnumMasqueAffichage.MasqueEuros2Decimales, false),

            (EnumMasqueCategorie.MonetaireKilo, EnumMasqueDecimale.Zero, EnumMasqueDevise.Euro)
                => (EnumMasqueAffichage.MasqueKiloMonetaireEuro0Decimale, false),
            (EnumMasqueCategorie.MonetaireKilo, EnumMasqueDecimale.Un, EnumMasqueDevise.Euro)
                => (EnumMasqueAffichage.MasqueKiloMonetaireEuro1Decimale, false),
            (EnumMasqueCategorie.MonetaireKilo, EnumMasqueDecimale.Deux, EnumMasqueDevise.Euro)
                => (EnumMasqueAffichage.MasqueKiloMonetaireEuro2Decimales, false),
            (EnumMasqueCategorie.MonetaireKilo, EnumMasqueDecimale.Trois, EnumMasqueDevise.Euro)
                => (EnumMasqueAffichage.MasqueKiloMonetaireEuro3Decimales, false),

            (EnumMasqueCategorie.MonetaireKilo, EnumMasqueDecimale.Un, EnumMasqueDevise.UsDollar)
                => (EnumMasqueAffichage.MasqueKiloMonetaireDollar1Decimale, false),
            (EnumMasqueCategorie.MonetaireKilo, EnumMasqueDecimale.Deux, EnumMasqueDevise.UsDollar)
                => (EnumMasqueAffichage.MasqueKiloMonetaireDollar2Decimales, false),
            (EnumMasqueCategorie.MonetaireKilo, EnumMasqueDecimale.Trois, EnumMasqueDevise.UsDollar)
                => (EnumMasqueAffichage.MasqueKiloMonetaireDollar3Decimales, false),
            (EnumMasqueCategorie.MonetaireKilo, _, EnumMasqueDevise.UsDollar)
                => (EnumMasqueAffichage.MasqueKiloMonetaireDollar0Decimale, false),
            (EnumMasqueCategorie.MonetaireKilo, _, _)
                => (EnumMasqueAffichage.MasqueKiloMonetaireEuro0Decimale, false),

            (EnumMasqueCategorie.MonetaireAuto, EnumMasqueDecimale.Zero, EnumMasqueDevise.Euro)
                => (EnumMasqueAffichage.MasqueEuros0Decimale, true),
            (EnumMasqueCategorie.MonetaireAuto, EnumMasqueDecimale.Un, EnumMasqueDevise.Euro)
                => (EnumMasqueAffichage.MasqueEuros1Decimale, true),
            (EnumMasqueCategorie.MonetaireAuto, EnumMasqueDecimale.Deux, EnumMasqueDevise.Euro)
                => (EnumMasqueAffichage.MasqueEuros2Decimales, true),
            (EnumMasqueCategorie.MonetaireAuto, EnumMasqueDecimale.Trois, EnumMasqueDevise.Euro)
                => (EnumMasqueAffichage.MasqueEuros3Decimales, true),

            (EnumMasqueCategorie.MonetaireAuto, EnumMasqueDecimale.Zero, EnumMasqueDevise.UsDollar)
                => (EnumMasqueAffichage.MasqueDollars0Decimale, true),
            (EnumMasqueCategorie.MonetaireAuto, EnumMasqueDecimale.Un, EnumMasqueDevise.UsDollar)
                => (EnumMasqueAffichage.MasqueDollars1Decimale, true),
            (EnumMasqueCategorie.MonetaireAuto, EnumMasqueDecimale.Trois, EnumMasqueDevise.UsDollar)
                => (EnumMasqueAffichage.MasqueDollars3Decimales, true),
            (EnumMasqueCategorie.MonetaireAuto, _, EnumMasqueDevise.UsDollar)
                => (EnumMasqueAffichage.MasqueDollars2Decimales, true),
            (EnumMasqueCategorie.MonetaireAuto, _, _)
                => (EnumMasqueAffichage.MasqueEuros2Decimales, true),

            (EnumMasqueCategorie.Comptable, EnumMasqueDecimale.Zero, _)
                => (EnumMasqueAffichage.MasqueComptable0Decimale, false),
            (EnumMasqueCategorie.Comptable, _, _)
                => (EnumMasqueAffichage.MasqueComptable2Decimales, false),

            (EnumMasqueCategorie.DateCourte, _, _)
                => (EnumMasqueAffichage.MasqueDateCourte, false),
            (EnumMasqueCategorie.DateLongue, _, _)
                => (EnumMasqueAffichage.MasqueDateLongue, false),
            (EnumMasqueCategorie.DateHeure, _, _)
                => (EnumMasqueAffichage.MasqueDateHeure, false),

            (EnumMasqueCategorie.HeureCourte, _, _)
                => (EnumMasqueAffichage.MasqueHeureCourte, false),
            (EnumMasqueCategorie.HeureLongue, _, _)
                => (EnumMasqueAffichage.MasqueHeureLongue, false),

            (EnumMasqueCategorie.DureeCourte, _, _)
                => (EnumMasqueAffichage.MasqueDureeCourte, false),
            (EnumMasqueCategorie.DureeLongue, _, _)
                => (EnumMasqueAffichage.MasqueDureeLongue, false),

            (EnumMasqueCategorie.Personnalised, _, _)
                => (EnumMasqueAffichage.MasquePersonnalised, false),

            _ => throw new ArgumentOutOfRangeException(nameof(categorie), categorie, null),
        };
    }

    /// <summary>
    /// Swaps a custom mask for the registered instance with the same native pattern.
    /// When none matches, the field type's default mask is used. Null or non-custom masks are
    /// returned unchanged.
    /// </summary>
    public static MasqueAffichage RetrouverMasqueSiPersonnalised(MasqueAffichage masqueAffichage, EnumChamp typeChamp)
    {
        // The null test comes first, so a null mask skips the lookup and is returned as null by
        // the final return.
        if (masqueAffichage is not null && masqueAffichage.IsMasquePersonnalised)
        {
            // The registered masks are matched on the native pattern.
            var masquePersoReadOnly = CollectionProprieteChamp.MasquesAffichagePersonnalised.FirstOrDefault(m => m.Masque.Equals(masqueAffichage.MasqueNatif));
            // The registered instance replaces the given one. If the native pattern matches no
            // registered mask, the field type's default mask is returned instead of a mask built
            // from an empty pattern.
            return masquePersoReadOnly != null ? masquePersoReadOnly.ObjetBinded : FabriqueMasqueAffichage.ParDefaut(typeChamp);
        }

        // Built-in masks are returned as the same instance, with no lookup and no change.
        return masqueAffichage;
    }

    #endregion
}
