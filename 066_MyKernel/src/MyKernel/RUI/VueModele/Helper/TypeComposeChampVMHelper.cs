/*
 * Extension methods that turn the view-model field type into a translated label and convert it to
 * and from the business field type. Localisation has no business counterpart. It is stored as
 * Texte and recovered only when the geolocation setting passed back is not Aucune. Unhandled
 * values throw InterneException.
 */
using MyCore.FW.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele.MyEnum;
using MyTranslation.FW;

namespace MyKernel.RUI.VueModele.Helper;

public static partial class TypeComposeChampVMHelper
{
    #region Methode

    /// <summary>
    /// Convertit un type de compose en Libelle
    /// </summary>
    /// <returns>Libelle du type</returns>
    public static string GetLibelle(this EnumTypeComposeChampVM typeChamp)
    {
        // Each handled type returns its own Traduction resource. Any other value, such as an
        // integer cast to the enum, reaches default and throws.
        switch (typeChamp)
        {
            case EnumTypeComposeChampVM.Texte:
                return Traduction.rs_Texte;

            case EnumTypeComposeChampVM.Booleen:
                return Traduction.rs_Booleen;

            case EnumTypeComposeChampVM.Entier:
                return Traduction.rs_Entier;

            case EnumTypeComposeChampVM.Decimal:
                return Traduction.rs_Decimal;

            case EnumTypeComposeChampVM.Date:
                return Traduction.rs_Date;

            case EnumTypeComposeChampVM.Heure:
                return Traduction.rs_Heure;

            case EnumTypeComposeChampVM.DateHeure:
                return Traduction.rs_DateHeure;
            case EnumTypeComposeChampVM.Localisation:
                return Traduction.rs_Localisation;
            default:
                throw new InterneException(TextLookup.Id(1998374122));
        }
    }
    #endregion

    #region MéthodeConverterEnumType

    /// <summary>
    /// Converti un enum type compose VM en type BI
    /// </summary>
    /// <exception cref="InterneException"></exception> 
    public static EnumChamp ConvertTypeToBI( this EnumTypeComposeChampVM typeCompose)
    {
        // This is the reverse of ConvertTypeToVM for the business side. Seven types keep their
        // name, while Localisation collapses onto Texte.
        switch (typeCompose)
        {
            case EnumTypeComposeChampVM.Texte:
                return EnumChamp.Texte;

            case EnumTypeComposeChampVM.Booleen:
                return EnumChamp.Booleen;

            case EnumTypeComposeChampVM.Entier:
                return EnumChamp.Entier;

            case EnumTypeComposeChampVM.Decimal:
                return EnumChamp.Decimal;

            case EnumTypeComposeChampVM.Date:
                return EnumChamp.Date;

            case EnumTypeComposeChampVM.Heure:
                return EnumChamp.Heure;

            case EnumTypeComposeChampVM.DateHeure:
                return EnumChamp.DateHeure;

            // Localisation is stored as Texte, so this conversion loses the distinction;
            // ConvertTypeToVM rebuilds it from the geolocation setting.
            case EnumTypeComposeChampVM.Localisation:
                return EnumChamp.Texte;

            default:
                throw new InterneException(TextLookup.Id(1998374106));
        }
    }

    /// <summary>
    /// Converti un enum type Champ en type VM
    /// </summary>
    /// <exception cref="InterneException"></exception> 
    public static EnumTypeComposeChampVM ConvertTypeToVM(this EnumChamp typeChamp, EnumGeolocalisation geoloc)
    {
        // Only Texte reads geoloc; every other business type maps one-to-one and ignores it.
        switch (typeChamp)
        {
            case EnumChamp.Texte:
                // Example: Texte with Aucune gives Texte, and Texte with any other geolocation
                // gives Localisation. A Localisation field sent through ConvertTypeToBI and back
                // therefore comes back as Localisation only if its geolocation was kept
                // non-Aucune.
                if (geoloc == EnumGeolocalisation.Aucune)
                    return EnumTypeComposeChampVM.Texte;
                return EnumTypeComposeChampVM.Localisation;

            case EnumChamp.Booleen:
                return EnumTypeComposeChampVM.Booleen;

            case EnumChamp.Entier:
                return EnumTypeComposeChampVM.Entier;

            case EnumChamp.Decimal:
                return EnumTypeComposeChampVM.Decimal;

            case EnumChamp.Date:
                return EnumTypeComposeChampVM.Date;

            case EnumChamp.Heure:
                return EnumTypeComposeChampVM.Heure;

            case EnumChamp.DateHeure:
                return EnumTypeComposeChampVM.DateHeure;

            // Any business type without a case here, or an out-of-range cast value, throws instead
            // of guessing a view-model type.
            default:
                throw new InterneException(TextLookup.Id(1998374122));
        }
    }
    #endregion
}
