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
    /// Turns the editor's choices back into a mask. A custom pattern is looked up by exact,
    /// case-sensitive string equality among the registered custom masks. When no registered mask
    /// matches, the result is a mask created from an empty pattern and not null, so callers always
    /// receive an instance. The native pattern is read only for the Personnalised category.
    /// </summary>
    public static MasqueAffichage GetMasqueCorrespondant(EnumMasqueCategorie categorie, EnumMasqueDecimale? decimale, EnumMasqueDevise? devise, string masqueNatif)
    {
        // Every category except Personnalised is built from the category, decimal and currency
        // choices alone.
        if (categorie != EnumMasqueCategorie.Personnalised)
            return CreateMasqueFromCategory(categorie, decimale, devise);

        var masqueAffichageReadOnlyVm = CollectionProprieteChamp.MasquesAffichagePersonnalised.FirstOrDefault(m => m.Masque.Equals(masqueNatif));

        return masqueAffichageReadOnlyVm != null
            ? masqueAffichageReadOnlyVm.ObjetBinded
            : FabriqueMasqueAffichage.CreerMasque(string.Empty);
    }

    /// <summary>
    /// A null mask is treated as custom, so the editor opens on the Personnalised category.
    /// </summary>
    public static EnumMasqueCategorie ToEnumMasqueCategorie(this MasqueAffichage masqueAffichage, EnumProduit produit)
    {
        if (masqueAffichage is null)
            return EnumMasqueCategorie.Personnalised;

        // The KeyUser product with IsAdaptatif set turns the plain numeric and currency masks into
        // their Auto categories. Other products always get the non-adaptive category for these
        // masks. Kilo masks differ: for KeyUser they map to MonetaireAuto whatever IsAdaptatif
        // holds, and to MonetaireKilo for every other product. Any mask type not listed throws, so
        // a new EnumMasqueAffichage value needs an arm here.
        return masqueAffichage.TypeMasque switch
        {
            EnumMasqueAffichage.Standard => EnumMasqueCategorie.Standard,
            EnumMasqueAffichage.Chaine => EnumMasqueCategorie.Texte,

            EnumMasqueAffichage.Float0 => produit != EnumProduit.KeyUser || !masqueAffichage.IsAdaptatif ? EnumMasqueCategorie.Numerique : EnumMasqueCategorie.NumeriqueAuto,
            EnumMasqueAffichage.Float1TresGrand => produit != EnumProduit.KeyUser || !masqueAffichage.IsAdaptatif ? EnumMasqueCategorie.Numerique : EnumMasqueCategorie.NumeriqueAuto,
            EnumMasqueAffichage.Float2 => produit != EnumProduit.KeyUser || !masqueAffichage.IsAdaptatif ? EnumMasqueCategorie.Numerique : EnumMasqueCategorie.NumeriqueAuto,
            EnumMasqueAffichage.Float2TresGrand => produit != EnumProduit.KeyUser || !masqueAffichage.IsAdaptatif ? EnumMasqueCategorie.Numerique : EnumMasqueCategorie.NumeriqueAuto,

            EnumMasqueAffichage.MonetaireKiloFloat0 or EnumMasqueAffichage.MonetaireKiloFloat1 or EnumMasqueAffichage.MonetaireKiloFloat2 or EnumMasqueAffichage.MonetaireKiloFloat3
                => produit != EnumProduit.KeyUser ? EnumMasqueCategorie.MonetaireKilo : EnumMasqueCategorie.MonetaireAuto,
            EnumMasqueAffichage.Monetaire0 => produit != EnumProduit.KeyUser || !masqueAffichage.IsAdaptatif ? EnumMasqueCategorie.Monetaire: EnumMasqueCategorie.MonetaireAuto,
            EnumMasqueAffichage.Monetaire1 => produit != EnumProduit.KeyUser || !masqueAffichage.IsAdaptatif ? EnumMasqueCategorie.Monetaire: EnumMasqueCategorie.MonetaireAuto,
            EnumMasqueAffichage.Monetaire2 => produit != EnumProduit.KeyUser || !masqueAffichage.IsAdaptatif ? EnumMasqueCategorie.Monetaire: EnumMasqueCategorie.MonetaireAuto,
            EnumMasqueAffichage.Monetaire2TresGrand => produit !=EnumProduit.KeyUser || !masqueAffichage.IsAdaptatif ? EnumMasqueCategorie.Monetaire: EnumMasqueCategorie.MonetaireAuto,

            EnumMasqueAffichage.MonetaireKiloDollarFloat0 or EnumMasqueAffichage.MonetaireKiloDollarFloat1 or EnumMasqueAffichage.MonetaireKiloDollarFloat2 or EnumMasqueAffichage.MonetaireKiloDollarFloat3
                => produit != EnumProduit.KeyUser ? EnumMasqueCategorie.MonetaireKilo : EnumMasqueCategorie.MonetaireAuto,
            EnumMasqueAffichage.MonetaireDollar0 => produit != EnumProduit.KeyUser || !masqueAffichage.IsAdaptatif ? EnumMasqueCategorie.Monetaire :EnumMasqueCategorie.MonetaireAuto,
            EnumMasqueAffichage.MonetaireDollar1 => produit != EnumProduit.KeyUser || !masqueAffichage.IsAdaptatif ? EnumMasqueCategorie.Monetaire :EnumMasqueCategorie.MonetaireAuto,
            EnumMasqueAffichage.MonetaireDollar2 => produit != EnumProduit.KeyUser || !masqueAffichage.IsAdaptatif ? EnumMasqueCategorie.Monetaire :EnumMasqueCategorie.MonetaireAuto,
            EnumMasqueAffichage.MonetaireDollar2TresGrand => produit != EnumProduit.KeyUser || !masqueAffichage.IsAdaptatif ? EnumMasqueCategorie.Monetaire :EnumMasqueCategorie.MonetaireAuto,

            EnumMasqueAffichage.Pourcentage0 => EnumMasqueCategorie.Pourcentage,
            EnumMasqueAffichage.Pourcentage1TresGrand => EnumMasqueCategorie.Pourcentage,
            EnumMasqueAffichage.Pourcentage2 => EnumMasqueCategorie.Pourcentage,
            EnumMasqueAffichage.Pourcentage2TresGrand => EnumMasqueCategorie.Pourcentage,

            EnumMasqueAffichage.Comptable0 => EnumMasqueCategorie.Comptable,
            EnumMasqueAffichage.Comptable2 => EnumMasqueCategorie.Comptable,
            EnumMasqueAffichage.DateCourte => EnumMasqueCategorie.DateCourte,
            EnumMasqueAffichage.DateLongue => EnumMasqueCategorie.DateLongue,
            EnumMasqueAffichage.HeureCourte => EnumMasqueCategorie.HeureCourte,
            EnumMasqueAffichage.HeureLongue => EnumMasqueCategorie.HeureLongue,
            EnumMasqueAffichage.DateHeure => EnumMasqueCategorie.DateHeure,
            EnumMasqueAffichage.DureeCourte => EnumMasqueCategorie.DureeCourte,
            EnumMasqueAffichage.DureeLongue => EnumMasqueCategorie.DureeLongue,
            EnumMasqueAffichage.Personalise => EnumMasqueCategorie.Personnalised,
            _ => throw new ArgumentOutOfRangeException(nameof(masqueAffichage), masqueAffichage.TypeMasque, null)
        };
    }

    /// <summary>
    /// Maps a mask type to the decimal choice shown in the editor, or null where the type has no
    /// decimal setting. The TresGrand masks with a 2 in their name map to Trois, and
    /// Float1TresGrand and Pourcentage1TresGrand map to Un. Accounting masks exist only as Zero and
    /// Deux, while ResolveMasqueCodeAndAdaptive sends Un and Trois to Comptable2.
    /// </summary>
    public static EnumMasqueDecimale? ToEnumMasqueDecimale(this EnumMasqueAffichage enumMasqueAffichage)
    {
        return enumMasqueAffichage switch
        {
            EnumMasqueAffichage.Standard or EnumMasqueAffichage.Chaine or EnumMasqueAffichage.DateCourte or EnumMasqueAffichage.DateLongue or EnumMasqueAffichage.HeureCourte or EnumMasqueAffichage.HeureLongue or EnumMasqueAffichage.DateHeure or EnumMasqueAffichage.Personalise
                or EnumMasqueAffichage.DureeCourte or EnumMasqueAffichage.DureeLongue => null,
            EnumMasqueAffichage.Float0 or EnumMasqueAffichage.MonetaireKiloFloat0 or EnumMasqueAffichage.MonetaireKiloDollarFloat0 or EnumMasqueAffichage.Pourcentage0 or EnumMasqueAffichage.Comptable0
                or EnumMasqueAffichage.Monetaire0 or EnumMasqueAffichage.MonetaireDollar0=> EnumMasqueDecimale.Zero,
            EnumMasqueAffichage.Float1TresGrand or EnumMasqueAffichage.Monetaire1 or EnumMasqueAffichage.MonetaireDollar1 or EnumMasqueAffichage.Pourcentage1TresGrand or EnumMasqueAffichage.MonetaireKiloFloat1 or EnumMasqueAffichage.MonetaireKiloDollarFloat1 =>
                EnumMasqueDecimale.Un,
            EnumMasqueAffichage.Float2 or EnumMasqueAffichage.Monetaire2 or EnumMasqueAffichage.MonetaireDollar2 or EnumMasqueAffichage.Pourcentage2 or EnumMasqueAffichage.Comptable2 or EnumMasqueAffichage.MonetaireKiloFloat2 or EnumMasqueAffichage.MonetaireKiloDollarFloat2 => EnumMasqueDecimale.Deux,
            EnumMasqueAffichage.Float2TresGrand or EnumMasqueAffichage.Monetaire2TresGrand or EnumMasqueAffichage.MonetaireDollar2TresGrand or EnumMasqueAffichage.Pourcentage2TresGrand or EnumMasqueAffichage.MonetaireKiloFloat3 or EnumMasqueAffichage.MonetaireKiloDollarFloat3
                => EnumMasqueDecimale.Trois,
            _ => throw new ArgumentOutOfRangeException(nameof(enumMasqueAffichage), enumMasqueAffichage, null)
        };
    }

    /// <summary>
    /// Maps a mask type to its currency, or null for every type that has no currency. Kilo masks
    /// carry a currency like the plain currency masks. An unlisted type throws.
    /// </summary>
    public static EnumMasqueDevise? ToEnumMasqueDevise(this EnumMasqueAffichage enumMasqueAffichage)
    {
        return enumMasqueAffichage switch
        {
            EnumMasqueAffichage.Float0 or EnumMasqueAffichage.Float1TresGrand or EnumMasqueAffichage.Float2 or EnumMasqueAffichage.Float2TresGrand or EnumMasqueAffichage.Pourcentage0 or EnumMasqueAffichage.Pourcentage1TresGrand or EnumMasqueAffichage.Pourcentage2 or EnumMasqueAffichage.Pourcentage2TresGrand
                or EnumMasqueAffichage.Comptable0 or EnumMasqueAffichage.Comptable2 or EnumMasqueAffichage.DateCourte or EnumMasqueAffichage.DateLongue or EnumMasqueAffichage.HeureCourte or EnumMasqueAffichage.HeureLongue or EnumMasqueAffichage.DateHeure or EnumMasqueAffichage.Personalise
                or EnumMasqueAffichage.Standard or EnumMasqueAffichage.Chaine or EnumMasqueAffichage.DureeCourte or EnumMasqueAffichage.DureeLongue => null,
            EnumMasqueAffichage.Monetaire0 or EnumMasqueAffichage.Monetaire1 or EnumMasqueAffichage.Monetaire2 or EnumMasqueAffichage.Monetaire2TresGrand or EnumMasqueAffichage.MonetaireKiloFloat0 or EnumMasqueAffichage.MonetaireKiloFloat1 or EnumMasqueAffichage.MonetaireKiloFloat2
                or EnumMasqueAffichage.MonetaireKiloFloat3 => EnumMasqueDevise.Euro,
            EnumMasqueAffichage.MonetaireDollar0 or EnumMasqueAffichage.MonetaireDollar1 or EnumMasqueAffichage.MonetaireDollar2 or EnumMasqueAffichage.MonetaireDollar2TresGrand or EnumMasqueAffichage.MonetaireKiloDollarFloat0 or EnumMasqueAffichage.MonetaireKiloDollarFloat1 or EnumMasqueAffichage.MonetaireKiloDollarFloat2
                or EnumMasqueAffichage.MonetaireKiloDollarFloat3 => EnumMasqueDevise.UsDollar,
            _ => throw new ArgumentOutOfRangeException(nameof(enumMasqueAffichage), enumMasqueAffichage, null)
        };
    }

    #endregion

    #region Methodes Internes

    /// <summary>
    /// Auto categories are offered only to Gl2000 and KeyUser. ToEnumMasqueCategorie yields an Auto
    /// category only for KeyUser, so a Gl2000 mask reads back as Numerique or Monetaire even after
    /// it was built from an Auto choice. The yield order is the order in which the choices are
    /// listed.
    /// </summary>
    internal static IEnumerable<EnumMasqueCategorie> GetCategoriesForProduit(EnumProduit produit)
    {
        yield return EnumMasqueCategorie.Standard;
        yield return EnumMasqueCategorie.Personnalised;
        yield return EnumMasqueCategorie.Texte;
        yield return EnumMasqueCategorie.Numerique;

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
    /// The decimal choices depend on the category. Categories without decimals give an empty
    /// sequence rather than null. Numeric, currency, kilo, percentage and accounting categories
    /// offer Zero to Trois, and the Auto categories offer only Zero and Deux. A category not listed
    /// throws, though only when the sequence is enumerated, because this is an iterator.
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
                break;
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
    /// Only the three currency categories offer a currency choice. Every other category gets an
    /// empty array, never null.
    /// </summary>
    public static IEnumerable<EnumMasqueDevise> GetMasqueDevises(this EnumMasqueCategorie categorie)
    {
        return categorie is EnumMasqueCategorie.Monetaire or EnumMasqueCategorie.MonetaireKilo or EnumMasqueCategorie.MonetaireAuto
            ? [EnumMasqueDevise.Euro, EnumMasqueDevise.UsDollar]
            : [];
    }

    /// <summary>
    /// The adaptive flag is set after the factory call, so it overrides whatever default the
    /// factory gives the new mask.
    /// </summary>
    private static MasqueAffichage CreateMasqueFromCategory(EnumMasqueCategorie categorie, EnumMasqueDecimale? decimale, EnumMasqueDevise? devise)
    {
        var (enumMasque, isAdaptatif) = ResolveMasqueCodeAndAdaptive(categorie, decimale, devise);

        var masque = FabriqueMasqueAffichage.CreerMasque(enumMasque);
        masque.IsAdaptatif = isAdaptatif;

        return masque;
    }

    private static (EnumMasqueAffichage, bool) ResolveMasqueCodeAndAdaptive(EnumMasqueCategorie categorie, EnumMasqueDecimale? decimale, EnumMasqueDevise? devise)
    {
        // Arms run top to bottom, so within each category the specific decimal and currency arms
        // must stay above the wildcard fallbacks. A null or unlisted decimal lands on the
        // fallback. For example, (Numerique, null, _) gives Float2, and (Monetaire, Deux,
        // UsDollar) reaches MonetaireDollar2 through the "_, UsDollar" arm. Adaptive categories
        // reuse the plain mask codes with the flag set to true. So NumeriqueAuto with Zero gives
        // (Float0, true), and MonetaireAuto never yields a kilo mask.
        return (categorie, decimale, devise) switch
        {
            (EnumMasqueCategorie.Standard, _, _)
                => (EnumMasqueAffichage.Standard, false),
            (EnumMasqueCategorie.Texte, _, _)
                => (EnumMasqueAffichage.Chaine, false),

            (EnumMasqueCategorie.Numerique, EnumMasqueDecimale.Zero, _)
                => (EnumMasqueAffichage.Float0, false),
            (EnumMasqueCategorie.Numerique, EnumMasqueDecimale.Un, _)
                => (EnumMasqueAffichage.Float1TresGrand, false),
            (EnumMasqueCategorie.Numerique, EnumMasqueDecimale.Trois, _)
                => (EnumMasqueAffichage.Float2TresGrand, false),
            (EnumMasqueCategorie.Numerique, _, _)
                => (EnumMasqueAffichage.Float2, false),

            (EnumMasqueCategorie.NumeriqueAuto, EnumMasqueDecimale.Zero, _)
                => (EnumMasqueAffichage.Float0, true),
            (EnumMasqueCategorie.NumeriqueAuto, EnumMasqueDecimale.Un, _)
                => (EnumMasqueAffichage.Float1TresGrand, true),
            (EnumMasqueCategorie.NumeriqueAuto, EnumMasqueDecimale.Trois, _)
                => (EnumMasqueAffichage.Float2TresGrand, true),
            (EnumMasqueCategorie.NumeriqueAuto, _, _)
                => (EnumMasqueAffichage.Float2, true),

            (EnumMasqueCategorie.Pourcentage, EnumMasqueDecimale.Zero, _)
                => (EnumMasqueAffichage.Pourcentage0, false),
            (EnumMasqueCategorie.Pourcentage, EnumMasqueDecimale.Un, _)
                => (EnumMasqueAffichage.Pourcentage1TresGrand, false),
            (EnumMasqueCategorie.Pourcentage, EnumMasqueDecimale.Trois, _)
                => (EnumMasqueAffichage.Pourcentage2TresGrand, false),
            (EnumMasqueCategorie.Pourcentage, _, _)
                => (EnumMasqueAffichage.Pourcentage2, false),

            (EnumMasqueCategorie.Monetaire, EnumMasqueDecimale.Zero, EnumMasqueDevise.Euro)
                => (EnumMasqueAffichage.Monetaire0, false),
            (EnumMasqueCategorie.Monetaire, EnumMasqueDecimale.Un, EnumMasqueDevise.Euro)
                => (EnumMasqueAffichage.Monetaire1, false),
            (EnumMasqueCategorie.Monetaire, EnumMasqueDecimale.Deux, EnumMasqueDevise.Euro)
                => (EnumMasqueAffichage.Monetaire2, false),
            (EnumMasqueCategorie.Monetaire, EnumMasqueDecimale.Trois, EnumMasqueDevise.Euro)
                => (EnumMasqueAffichage.Monetaire2TresGrand, false),

            (EnumMasqueCategorie.Monetaire, EnumMasqueDecimale.Zero, EnumMasqueDevise.UsDollar)
                => (EnumMasqueAffichage.MonetaireDollar0, false),
            (EnumMasqueCategorie.Monetaire, EnumMasqueDecimale.Un, EnumMasqueDevise.UsDollar)
                => (EnumMasqueAffichage.MonetaireDollar1, false),
            (EnumMasqueCategorie.Monetaire, EnumMasqueDecimale.Trois, EnumMasqueDevise.UsDollar)
                => (EnumMasqueAffichage.MonetaireDollar2TresGrand, false),
            (EnumMasqueCategorie.Monetaire, _, EnumMasqueDevise.UsDollar)
                => (EnumMasqueAffichage.MonetaireDollar2, false),
            (EnumMasqueCategorie.Monetaire, _, _)
                => (EnumMasqueAffichage.Monetaire2, false),

            (EnumMasqueCategorie.MonetaireKilo, EnumMasqueDecimale.Zero, EnumMasqueDevise.Euro)
                => (EnumMasqueAffichage.MonetaireKiloFloat0, false),
            (EnumMasqueCategorie.MonetaireKilo, EnumMasqueDecimale.Un, EnumMasqueDevise.Euro)
                => (EnumMasqueAffichage.MonetaireKiloFloat1, false),
            (EnumMasqueCategorie.MonetaireKilo, EnumMasqueDecimale.Deux, EnumMasqueDevise.Euro)
                => (EnumMasqueAffichage.MonetaireKiloFloat2, false),
            (EnumMasqueCategorie.MonetaireKilo, EnumMasqueDecimale.Trois, EnumMasqueDevise.Euro)
                => (EnumMasqueAffichage.MonetaireKiloFloat3, false),

            (EnumMasqueCategorie.MonetaireKilo, EnumMasqueDecimale.Un, EnumMasqueDevise.UsDollar)
                => (EnumMasqueAffichage.MonetaireKiloDollarFloat1, false),
            (EnumMasqueCategorie.MonetaireKilo, EnumMasqueDecimale.Deux, EnumMasqueDevise.UsDollar)
                => (EnumMasqueAffichage.MonetaireKiloDollarFloat2, false),
            (EnumMasqueCategorie.MonetaireKilo, EnumMasqueDecimale.Trois, EnumMasqueDevise.UsDollar)
                => (EnumMasqueAffichage.MonetaireKiloDollarFloat3, false),
            (EnumMasqueCategorie.MonetaireKilo, _, EnumMasqueDevise.UsDollar)
                => (EnumMasqueAffichage.MonetaireKiloDollarFloat0, false),
            (EnumMasqueCategorie.MonetaireKilo, _, _)
                => (EnumMasqueAffichage.MonetaireKiloFloat0, false),

            (EnumMasqueCategorie.MonetaireAuto, EnumMasqueDecimale.Zero, EnumMasqueDevise.Euro)
                => (EnumMasqueAffichage.Monetaire0, true),
            (EnumMasqueCategorie.MonetaireAuto, EnumMasqueDecimale.Un, EnumMasqueDevise.Euro)
                => (EnumMasqueAffichage.Monetaire1, true),
            (EnumMasqueCategorie.MonetaireAuto, EnumMasqueDecimale.Deux, EnumMasqueDevise.Euro)
                => (EnumMasqueAffichage.Monetaire2, true),
            (EnumMasqueCategorie.MonetaireAuto, EnumMasqueDecimale.Trois, EnumMasqueDevise.Euro)
                => (EnumMasqueAffichage.Monetaire2TresGrand, true),

            (EnumMasqueCategorie.MonetaireAuto, EnumMasqueDecimale.Zero, EnumMasqueDevise.UsDollar)
                => (EnumMasqueAffichage.MonetaireDollar0, true),
            (EnumMasqueCategorie.MonetaireAuto, EnumMasqueDecimale.Un, EnumMasqueDevise.UsDollar)
                => (EnumMasqueAffichage.MonetaireDollar1, true),
            (EnumMasqueCategorie.MonetaireAuto, EnumMasqueDecimale.Trois, EnumMasqueDevise.UsDollar)
                => (EnumMasqueAffichage.MonetaireDollar2TresGrand, true),
            (EnumMasqueCategorie.MonetaireAuto, _, EnumMasqueDevise.UsDollar)
                => (EnumMasqueAffichage.MonetaireDollar2, true),
            (EnumMasqueCategorie.MonetaireAuto, _, _)
                => (EnumMasqueAffichage.Monetaire2, true),

            (EnumMasqueCategorie.Comptable, EnumMasqueDecimale.Zero, _)
                => (EnumMasqueAffichage.Comptable0, false),
            (EnumMasqueCategorie.Comptable, _, _)
                => (EnumMasqueAffichage.Comptable2, false),

            (EnumMasqueCategorie.DateCourte, _, _)
                => (EnumMasqueAffichage.DateCourte, false),
            (EnumMasqueCategorie.DateLongue, _, _)
                => (EnumMasqueAffichage.DateLongue, false),
            (EnumMasqueCategorie.DateHeure, _, _)
                => (EnumMasqueAffichage.DateHeure, false),

            (EnumMasqueCategorie.HeureCourte, _, _)
                => (EnumMasqueAffichage.HeureCourte, false),
            (EnumMasqueCategorie.HeureLongue, _, _)
                => (EnumMasqueAffichage.HeureLongue, false),

            (EnumMasqueCategorie.DureeCourte, _, _)
                => (EnumMasqueAffichage.DureeCourte, false),
            (EnumMasqueCategorie.DureeLongue, _, _)
                => (EnumMasqueAffichage.DureeLongue, false),

            (EnumMasqueCategorie.Personnalised, _, _)
                => (EnumMasqueAffichage.Personalise, false),

            _ => throw new ArgumentOutOfRangeException(nameof(categorie), categorie, null),
        };
    }

    /// <summary>
    /// Swaps a custom mask for the registered instance with the same spaced, interpreted pattern.
    /// When none matches, the field type's default mask is used. Null or non-custom masks are
    /// returned unchanged.
    /// </summary>
    public static MasqueAffichage RetrouverMasqueSiPersonnalised(MasqueAffichage masqueAffichage, EnumChamp typeChamp)
    {
        if (masqueAffichage is not null && masqueAffichage.IsMasquePersonnalised)
        {
            // The comparison uses MasqueInterpreteAvecEspace, so the registered masks are matched
            // against the spaced form and not the raw pattern.
            var masquePersoReadOnly = CollectionProprieteChamp.MasquesAffichagePersonnalised.FirstOrDefault(m => m.Masque.Equals(masqueAffichage.MasqueInterpreteAvecEspace));
            return masquePersoReadOnly != null ? masquePersoReadOnly.ObjetBinded : FabriqueMasqueAffichage.ParDefaut(typeChamp);
        }

        return masqueAffichage;
    }

    #endregion
}
