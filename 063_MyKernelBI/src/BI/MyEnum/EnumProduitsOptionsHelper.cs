/*
 * Ties each product of the range to the options or features that can be granted or launched for
 * it, and gives the reverse lookup, display labels and a token-to-option conversion.
 * GetProduitsAdministrables lists the products that carry security administration, and
 * GetFonctionnalitesAdministrables expands each of them through GetFonctionnalitesProduit into one
 * flat sequence of options. GetFonctionnalitesLancablesDepuisCenter returns its own fixed
 * product/option pairs, separate from that expansion. GetProduitFromFonctionnalite, GetLibelle and
 * GetProduit are plain switches that share no state. The lists and switches are kept in step by
 * hand, so a new product or option has to be added to each one that should know it.
 */
using MyCore.FW.Classe;
using MyIdentity.BI.MyEditeur;
using MyIdentity.BI.MyEditeur.MyEnum;

using MyKernel.BI.Classe;

using MyTranslation.FW;

namespace MyKernel.BI.BI.MyEnum;

public static partial class EnumProduitsOptionsHelper
{
    #region Internal
    
    /// <summary>
    /// Chains the two iterators lazily. Every product yielded by GetProduitsAdministrables has a
    /// case in GetFonctionnalitesProduit, so this expansion never reaches its throwing default.
    /// With the current lists it yields 14 options in product order, none of them twice: the five
    /// EditeurVisualisation options, ViewerPlus, CenterCreation, PaletteProjet, AccesData,
    /// LancementETL, AccesMessenger, MessengerRun, Center, then AccesAdministrator.
    /// </summary>
    internal static IEnumerable<EnumProduitsOptions> GetFonctionnalitesAdministrables()
        => GetProduitsAdministrables()
            .SelectMany(produit => GetFonctionnalitesProduit(produit));

    #endregion
    
    /// <summary>
    ///     Donne la liste des produits qui peuvent avoir une fonctionnalité administration de la sécurité.
    /// </summary>
    /// <returns>Liste des produits de la gamme Studio.</returns>
    public static IEnumerable<EnumProduit> GetProduitsAdministrables() // func parent des options acl
    {
        #region Visualisation

        // Products are yielded in this fixed order, grouped by use, and
        // GetFonctionnalitesAdministrables keeps the same order. ETL is not listed, so
        // LancementETL reaches the administrable options only through the Data case.
        yield return EnumProduit.EditeurVisualisation;
        yield return EnumProduit.ViewerPlus;

        #endregion

        #region Creation / Edition

        yield return EnumProduit.EditeurCreation;

        #endregion

        #region Transfert

        yield return EnumProduit.Data;
        yield return EnumProduit.Messenger;
        yield return EnumProduit.MessengerRun;

        #endregion
        #region Center
        yield return EnumProduit.Center;
        #endregion

        yield return EnumProduit.Administrator;
    }

    /// <summary>
    ///     Donne une énumération de fonctionnalités qui peuvent être lancées à partir de la solution embedded, Center ou
    ///     Creation.
    /// </summary>
    /// <returns>Fonctionnalités.</returns>
    public static IEnumerable<(EnumProduit produit, EnumProduitsOptions option)>
        GetFonctionnalitesLancablesDepuisCenter()
    {
        // Yields 12 fixed pairs, each an option with the product it is launched under. Unlike the
        // administrable expansion, it leaves out LancementETL and the ViewerPlus option. Since
        // this is an iterator, the pairs are produced again on every enumeration.
        yield return (EnumProduit.Data, EnumProduitsOptions.AccesData);

        #region Editeur

        yield return (EnumProduit.EditeurVisualisation, EnumProduitsOptions.BuilderCreation);
        yield return (EnumProduit.EditeurVisualisation, EnumProduitsOptions.BuilderVisualisation);
        yield return (EnumProduit.EditeurVisualisation, EnumProduitsOptions.CenterVisualisation);
        yield return (EnumProduit.EditeurVisualisation, EnumProduitsOptions.ExtensionManager);
        yield return (EnumProduit.EditeurVisualisation, EnumProduitsOptions.CenterEmbedded);

        #endregion

        yield return (EnumProduit.Messenger, EnumProduitsOptions.AccesMessenger);
        yield return (EnumProduit.MessengerRun, EnumProduitsOptions.MessengerRun);

        yield return (EnumProduit.EditeurCreation, EnumProduitsOptions.CenterCreation);
        yield return (EnumProduit.EditeurCreation, EnumProduitsOptions.PaletteProjet);

        yield return (EnumProduit.Center, EnumProduitsOptions.Center);

        yield return (EnumProduit.Administrator, EnumProduitsOptions.AccesAdministrator);
    }

    /// <summary>
    ///     Retourne les options / fonctionnalités associées à un produit (hors Administration).
    /// </summary>
    /// <param name="produit">produit</param>
    /// <returns>Liste d'options</returns>
    public static IEnumerable<EnumProduitsOptions> GetFonctionnalitesProduit(this EnumProduit produit) // func enfant
    {
        // Because this is an iterator, an unhandled product throws ArgumentOutOfRangeException
        // only when enumeration starts, not when the method is called. ETL, CenterVisualisation
        // and Inconnu have no case here and so throw.
        switch (produit)
        {
            case EnumProduit.EditeurVisualisation:
                yield return EnumProduitsOptions.BuilderVisualisation;
                yield return EnumProduitsOptions.BuilderCreation;
                yield return EnumProduitsOptions.CenterVisualisation;
                yield return EnumProduitsOptions.ExtensionManager;
                yield return EnumProduitsOptions.CenterEmbedded;

                break;
            case EnumProduit.EditeurCreation:
                yield return EnumProduitsOptions.CenterCreation;
                yield return EnumProduitsOptions.PaletteProjet;

                break;
            case EnumProduit.ViewerPlus:
                yield return EnumProduitsOptions.ViewerPlus;

                break;
            case EnumProduit.Data:
                yield return EnumProduitsOptions.AccesData;
                yield return EnumProduitsOptions.LancementETL;

                break;
            case EnumProduit.Messenger:
                yield return EnumProduitsOptions.AccesMessenger;

                break;
            case EnumProduit.MessengerRun:
                yield return EnumProduitsOptions.MessengerRun;

                break;
            case EnumProduit.Center:
                yield return EnumProduitsOptions.Center;

                break;
            case EnumProduit.Administrator:
                yield return EnumProduitsOptions.AccesAdministrator;

                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(produit), produit, null);
        }
    }

    public static EnumProduit GetProduitFromFonctionnalite(this EnumProduitsOptions option)
    {
        // Reverse lookup from an option to its product; an option with no case gives
        // EnumProduit.Inconnu instead of throwing. This mapping is written separately from
        // GetFonctionnalitesProduit, so a change to one does not carry over to the other. Several
        // options can share a product, for example AccesData and LancementETL both give Data.
        switch (option)
        {
            case EnumProduitsOptions.AccesData:
            case EnumProduitsOptions.LancementETL:
                return EnumProduit.Data;

            case EnumProduitsOptions.BuilderVisualisation:
            case EnumProduitsOptions.BuilderCreation:
                return EnumProduit.EditeurVisualisation;

            case EnumProduitsOptions.AccesMessenger:
                return EnumProduit.Messenger;

            case EnumProduitsOptions.MessengerRun:
                return EnumProduit.MessengerRun;

            case EnumProduitsOptions.AccesAdministrator:
                return EnumProduit.Administrator;

            case EnumProduitsOptions.ViewerPlus:
                return EnumProduit.ViewerPlus;

            case EnumProduitsOptions.CenterCreation:
            case EnumProduitsOptions.PaletteProjet:
            case EnumProduitsOptions.CenterEmbedded:
                return EnumProduit.EditeurCreation;

            case EnumProduitsOptions.CenterVisualisation:
            case EnumProduitsOptions.ExtensionManager:
                return EnumProduit.CenterVisualisation;
            
            case EnumProduitsOptions.Center:
                return EnumProduit.Center;

            default:
                return EnumProduit.Inconnu;
        }
    }

    public static string GetLibelle(this EnumProduitsOptions produitsOptions)
    {
        switch (produitsOptions)
        {
            // AccesData, AccesAdministrator, AccesMessenger and CenterCreation all return
            // rs_AccesAApplication, so a label cannot be mapped back to a single option. Options
            // with no case throw ArgumentOutOfRangeException.
            case EnumProduitsOptions.AccesData:
            case EnumProduitsOptions.AccesAdministrator:
            case EnumProduitsOptions.AccesMessenger:
                return Traduction.rs_AccesAApplication;

            case EnumProduitsOptions.LancementETL:
                return Traduction.rs_LancementETL;

            case EnumProduitsOptions.BuilderCreation:
                return Traduction.rs_CreationDeRapport;

            case EnumProduitsOptions.BuilderVisualisation:
                return Traduction.rs_ActualisationVisualisation;

            case EnumProduitsOptions.CenterVisualisation:
                // Composed at call time from the Center product name given by
                // Editeur.GetNomProduit, then a space, then rs_Visualisation.
                return Editeur.GetNomProduit(EnumProduit.Center, false, EnumGamme.Editeur)
                + " " + Traduction.rs_Visualisation;
            
            case EnumProduitsOptions.CenterCreation:
                return Traduction.rs_AccesAApplication;

            case EnumProduitsOptions.CenterEmbedded:
                return Traduction.rs_AccesModeEmbedded;

            case EnumProduitsOptions.PaletteProjet:
                return Traduction.rs_ModificationDeLaPaletteDuProjet;

            case EnumProduitsOptions.ViewerPlus:
                // The suffix is a literal appended to the product name, so it does not go through
                // Traduction like the other labels.
                return Editeur.GetNomProduit(EnumProduit.ViewerPlus, false) + " interactif";

            case EnumProduitsOptions.MessengerRun:
                return Editeur.GetNomProduit(EnumProduit.MessengerRun, false);
            
            case EnumProduitsOptions.Center:
                return Editeur.GetNomProduit(EnumProduit.Center, false);

            case EnumProduitsOptions.ExtensionManager:
                return Traduction.rs_AutorisationExtensionManager;

            default:
                throw new ArgumentOutOfRangeException(nameof(produitsOptions));
        }
    }

    #region Public conversion

    public static EnumProduitsOptions GetProduit(this Jeton jeton, bool isCreation)
    {
        // Switches on the token's product only. isCreation is read just in the
        // EditeurVisualisation case, choosing BuilderCreation when true and BuilderVisualisation
        // otherwise. A token whose product is ETL gives LancementETL. Products without a case
        // throw, and nameof(jeton.Produit) makes the reported parameter name "Produit".
        switch (jeton.Produit)
        {
            case EnumProduit.Data:
                return EnumProduitsOptions.AccesData;

            case EnumProduit.ETL:
                return EnumProduitsOptions.LancementETL;

            case EnumProduit.EditeurVisualisation:
                if (isCreation)
                    return EnumProduitsOptions.BuilderCreation;

                return EnumProduitsOptions.BuilderVisualisation;

            case EnumProduit.ViewerPlus:
                return EnumProduitsOptions.BuilderVisualisation;

            case EnumProduit.Messenger:
                return EnumProduitsOptions.AccesMessenger;

            case EnumProduit.MessengerRun:
                return EnumProduitsOptions.MessengerRun;

            case EnumProduit.EditeurCreation:
                return EnumProduitsOptions.CenterCreation;

            case EnumProduit.Center:
                return EnumProduitsOptions.Center;

            case EnumProduit.Administrator:
                return EnumProduitsOptions.AccesAdministrator;

            default:
                throw new ArgumentOutOfRangeException(nameof(jeton.Produit));
        }
    }

    #endregion
}
