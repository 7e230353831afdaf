using System;
using MyBuilder.Engine.MyEnum;
using MyCore.FW.Helper;

namespace MyBuilder.Engine.MyEnum;

/// <summary> Helpers pour <see cref="EnumTypeReport"/>. </summary>
public static class TypeReportHelper
{
    /// <inheritdoc cref="ILibelleEnumHelper.GetLibelle"/>
    public static string GetLibelle(this EnumTypeReport typeReport)
    {
        switch (typeReport)
        {
            case EnumTypeReport.TableauCroise:
                return MyTranslation.FW.Traduction.rs_Tableau;
            case EnumTypeReport.TableauCroiseTcd:
                return MyTranslation.FW.Traduction.rs_TableauAvecTCD;
            case EnumTypeReport.Listing:
                return MyTranslation.FW.Traduction.rs_Listing;
            case EnumTypeReport.ListingTcd:
                return MyTranslation.FW.Traduction.rs_ListingAvecTCD;
            case EnumTypeReport.Cellule:
                return MyTranslation.FW.Traduction.rs_Cellule;
            case EnumTypeReport.ListeDeroulante:
                return MyTranslation.FW.Traduction.rs_ListeDeroulante;
            case EnumTypeReport.Invite:
                return MyTranslation.FW.Traduction.rs_Invite;
            case EnumTypeReport.Camembert:
                return MyTranslation.FW.Traduction.rs_Camembert;
            case EnumTypeReport.Graphique:
                return MyTranslation.FW.Traduction.rs_Graphique;
            case EnumTypeReport.Jauge:
                return MyTranslation.FW.Traduction.rs_Jauge;
            case EnumTypeReport.Titre:
                return MyTranslation.FW.Traduction.rs_Titre;
            case EnumTypeReport.KPI:
                return MyTranslation.FW.Traduction.rs_KPI;
            case EnumTypeReport.Liste:
                return MyTranslation.FW.Traduction.rs_Liste;
            case EnumTypeReport.SaisieLibre:
                return MyTranslation.FW.Traduction.rs_SaisieLibre;
            case EnumTypeReport.Carte:
                return MyTranslation.FW.Traduction.rs_Carte;
            case EnumTypeReport.Waterfall:
                return MyTranslation.FW.Traduction.rs_Waterfall;
            default:
                // Unlike the other label helpers, this one passes no actual value to the
                // exception.
                throw new ArgumentOutOfRangeException(nameof(typeReport));
        }
    }

    /// <summary>
    /// These selection and input types force distinct values.
    /// </summary>
    public static bool IsDistinctForced(this EnumTypeReport typeReport)
    {
        return typeReport.IsIn(EnumTypeReport.ListeDeroulante, EnumTypeReport.Invite, EnumTypeReport.Liste,
            EnumTypeReport.SaisieLibre);
    }

    /// <summary>
    /// Cellule, ListeDeroulante and Invite use the crosstab format even though they are not tables;
    /// TableauCroiseTcd is not included.
    /// </summary>
    public static bool IsFormatTableauCroise(this EnumTypeReport typeReport)
    {
        return typeReport.IsIn(EnumTypeReport.TableauCroise, EnumTypeReport.Cellule, EnumTypeReport.ListeDeroulante, EnumTypeReport.Invite);
    }

    /// <summary>
    /// These types act as conditions, that is selection lists and free input.
    /// </summary>
    public static bool IsCondition(this EnumTypeReport typeReport)
    {
        return typeReport.IsIn(EnumTypeReport.ListeDeroulante, EnumTypeReport.Liste, EnumTypeReport.SaisieLibre);
    }

    public static bool IsListing(this EnumTypeReport typeReport)
    {
        return typeReport.IsIn(EnumTypeReport.Listing, EnumTypeReport.ListingTcd);
    }

    /// <summary> Retourne le type de présentation <see cref="EnumTypeReport"/> au centre de commande associé. </summary>
    /// <param name="type"> Le type de présentation. </param>
    /// <returns> Le type de présentation associé au Center. </returns>
    public static EnumTypeReport ToTypeReportCenter(this EnumTypeReport type)
    {
        // The TCD variants become their base type, Cellule and Jauge become KPI and Invite becomes
        // Liste; all other types map to themselves.
        switch (type)
        {
            case EnumTypeReport.TableauCroiseTcd:
                return EnumTypeReport.TableauCroise;
            case EnumTypeReport.ListingTcd:
                return EnumTypeReport.Listing;
            case EnumTypeReport.Cellule:
                return EnumTypeReport.KPI;
            case EnumTypeReport.Jauge:
                return EnumTypeReport.KPI;
            case EnumTypeReport.Invite:
                return EnumTypeReport.Liste;
            default:
                return type;
        }
    }

    /// <summary> Retourne le type de présentation du sous report. </summary>
    /// <param name="type"> Le type de présentation. </param>
    /// <returns> Le type de présentation du sous report. </returns>
    public static EnumTypeReport ToTypeSousReportPage(this EnumTypeReport type)
    {
        // Chart and map types are shown as a plain crosstab in a sub-report page.
        switch (type)
        {
            case EnumTypeReport.TableauCroiseTcd:
                return EnumTypeReport.TableauCroise;
            case EnumTypeReport.ListingTcd:
                return EnumTypeReport.Listing;
            case EnumTypeReport.Camembert:
                return EnumTypeReport.TableauCroise;
            case EnumTypeReport.Carte:
                return EnumTypeReport.TableauCroise;
            case EnumTypeReport.Graphique:
                return EnumTypeReport.TableauCroise;
            default:
                return type;
        }
    }

    /// <summary> Test si le type report est compatible pour devenir un sous report. </summary>
    /// <param name="type"> Le type de présentation. </param>
    /// <returns> True si le type est compatible pour devenir un sous report. </returns>
    public static bool IsCompatibleSousReportCenter(this EnumTypeReport type)
    {
        // Note that Jauge stays compatible here even though it maps to KPI in the Center, and KPI
        // is not compatible.
        switch (type)
        {
            // Not compatible
            case EnumTypeReport.KPI:
            case EnumTypeReport.Invite:
            case EnumTypeReport.Cellule:
            case EnumTypeReport.Titre:
            case EnumTypeReport.ListeDeroulante:
            case EnumTypeReport.SaisieLibre:
                return false;
            default:
                return true;
        }
    }
}
