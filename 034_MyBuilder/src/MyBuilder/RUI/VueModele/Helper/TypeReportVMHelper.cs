/*
 * Maps the builder's report kinds to what the UI needs for them: the EnumSuperTypeReportVM groups,
 * the concrete EnumTypeReportVM values in each group, their translated labels and icon paths, and
 * the conversion between EnumTypeReportVM and the engine's EnumTypeReport on a
 * ReportExecutableBase. GetSuperTypeReports filters the groups by two flags, and GetTypeReports
 * expands a chosen group into its concrete types, which GetLibelle and GetPictogramme then
 * describe. Only eight concrete types convert to and from the engine enum. Most mappings throw
 * ArgumentOutOfRangeException on an unlisted value, while the two icon methods log it and return a
 * fallback image instead.
 */
using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine.MyEnum;
using MyBuilder.RUI.VueModele.MyEnum;
using MyCore.FW.Helper;
using GalroVik.FW.Helper;
using MyTranslation.FW;
using System;
using System.Collections.Generic;

namespace MyBuilder.RUI.VueModele.Helper;

public static partial class TypeReportVMHelper
{
    /// <summary>
    /// Yields the report groups available for a report, walking Enum.GetValues so results come in
    /// the order of the enum's underlying values. Ten groups are always yielded, Compartimentes and
    /// Pyramides need both flags true, and the remaining seven need only estReportDeType2. For
    /// example, with estReportDeType2 false every flag-dependent group is dropped whatever
    /// accepteCouleurBarre is. As an iterator, nothing runs until the result is enumerated.
    /// </summary>
    internal static IEnumerable<EnumSuperTypeReportVM> GetSuperTypeReports(bool estReportDeType2, bool accepteCouleurBarre)
    {
        // Enum.GetValues returns every declared member, so a member added to EnumSuperTypeReportVM
        // needs a case below or enumeration fails when it reaches it.
        foreach (EnumSuperTypeReportVM superType in Enum.GetValues(typeof(EnumSuperTypeReportVM)))
        {
            switch (superType)
            {
                case EnumSuperTypeReportVM.TableauCroise:
                case EnumSuperTypeReportVM.TableauCroiseTcd:
                case EnumSuperTypeReportVM.Listing:
                case EnumSuperTypeReportVM.ListingTcd:
                case EnumSuperTypeReportVM.AiresCourbes:
                case EnumSuperTypeReportVM.Histogrammes:
                case EnumSuperTypeReportVM.GraphiquesCombines:
                case EnumSuperTypeReportVM.Camemberts:
                case EnumSuperTypeReportVM.Radars:
                case EnumSuperTypeReportVM.Waterfall:
                    yield return superType;
                    break;
                case EnumSuperTypeReportVM.Compartimentes:
                case EnumSuperTypeReportVM.Pyramides:
                    // Needs both flags; estReportDeType2 alone is not enough for these two groups.
                    if (accepteCouleurBarre && estReportDeType2) { yield return superType; }
                    break;
                case EnumSuperTypeReportVM.Cellule:
                case EnumSuperTypeReportVM.ListeDeroulante:
                case EnumSuperTypeReportVM.Invite:
                    if (estReportDeType2) { yield return superType; }
                    break;
                case EnumSuperTypeReportVM.KPI:
                case EnumSuperTypeReportVM.SaisieLibre:
                case EnumSuperTypeReportVM.Carte:
                case EnumSuperTypeReportVM.Points:
                    if (estReportDeType2) { yield return superType; }
                    break;
                default:
                    // Reached only by a value with no case above; the exception surfaces during
                    // enumeration, after earlier groups have already been yielded, not at the
                    // call.
                    throw new ArgumentOutOfRangeException(nameof(superType));
            }
        }
    }

    /// <summary>
    /// Expands a group into the concrete report types it offers, in the order yielded here; for
    /// AiresCourbes a consumer gets Courbe first and AireEmpile100 last. Most groups yield a single
    /// type, while AiresCourbes and Histogrammes yield six, GraphiquesCombines three, and
    /// Camemberts and Points two. Titre and Liste are never produced here. Being an iterator, an
    /// unmapped group throws only when the result is enumerated.
    /// </summary>
    internal static IEnumerable<EnumTypeReportVM> GetTypeReports(this EnumSuperTypeReportVM superType)
    {
        switch (superType)
        {
            case EnumSuperTypeReportVM.TableauCroise:
                yield return EnumTypeReportVM.TableauCroise;
                break;
            case EnumSuperTypeReportVM.TableauCroiseTcd:
                yield return EnumTypeReportVM.TableauCroiseTcd;
                break;
            case EnumSuperTypeReportVM.Listing:
                yield return EnumTypeReportVM.Listing;
                break;
            case EnumSuperTypeReportVM.ListingTcd:
                yield return EnumTypeReportVM.ListingTcd;
                break;
            case EnumSuperTypeReportVM.Cellule:
                yield return EnumTypeReportVM.Cellule;
                break;
            case EnumSuperTypeReportVM.ListeDeroulante:
                yield return EnumTypeReportVM.ListeDeroulante;
                break;
            case EnumSuperTypeReportVM.Invite:
                yield return EnumTypeReportVM.Invite;
                break;
            case EnumSuperTypeReportVM.AiresCourbes:
                // Line and area charts share this group, each in plain, Empile and Empile100
                // forms.
                yield return EnumTypeReportVM.Courbe;
                yield return EnumTypeReportVM.Aire;
                yield return EnumTypeReportVM.CourbeEmpile;
                yield return EnumTypeReportVM.AireEmpile;
                yield return EnumTypeReportVM.CourbeEmpile100;
                yield return EnumTypeReportVM.AireEmpile100;
                break;
            case EnumSuperTypeReportVM.Histogrammes:
                // Six types: Barre and Histogramme, each in plain, Empile and Empile100 forms.
                yield return EnumTypeReportVM.Barre;
                yield return EnumTypeReportVM.BarreEmpile;
                yield return EnumTypeReportVM.BarreEmpile100;
                yield return EnumTypeReportVM.Histogramme;
                yield return EnumTypeReportVM.HistogrammeEmpile;
                yield return EnumTypeReportVM.HistogrammeEmpile100;
                break;
            case EnumSuperTypeReportVM.Camemberts:
                yield return EnumTypeReportVM.Camembert;
                yield return EnumTypeReportVM.Anneau;
                break;
            case EnumSuperTypeReportVM.KPI:
                yield return EnumTypeReportVM.KPI;
                break;
            case EnumSuperTypeReportVM.Compartimentes:
                yield return EnumTypeReportVM.Compartimente;
                break;
            case EnumSuperTypeReportVM.GraphiquesCombines:
                yield return EnumTypeReportVM.GraphiqueCombine;
                // Here the Empile100 variant is yielded before the plain Empile one, the reverse
                // of the other families, and consumers receive them in that order.
                yield return EnumTypeReportVM.GraphiqueCombineEmpile100;
                yield return EnumTypeReportVM.GraphiqueCombineEmpile;
                break;
            case EnumSuperTypeReportVM.SaisieLibre:
                yield return EnumTypeReportVM.SaisieLibre;
                break;
            case EnumSuperTypeReportVM.Radars:
                yield return EnumTypeReportVM.Radar;
                break;
            case EnumSuperTypeReportVM.Pyramides:
                yield return EnumTypeReportVM.Pyramide;
                break;
            case EnumSuperTypeReportVM.Carte:
                yield return EnumTypeReportVM.Carte;
                break;
            case EnumSuperTypeReportVM.Points:
                yield return EnumTypeReportVM.Bulle;
                yield return EnumTypeReportVM.Point;
                break;
            case EnumSuperTypeReportVM.Waterfall:
                yield return EnumTypeReportVM.Waterfall;
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(superType));
        }
    }

    /// <summary>
    /// Returns the translated caption of a group from the Traduction resources. Some groups reuse a
    /// resource that GetLibelle also uses for a concrete type, such as rs_GraphiqueCombined,
    /// rs_Radar or rs_KPI. An unlisted value throws ArgumentOutOfRangeException naming the
    /// parameter, with no fallback.
    /// </summary>
    internal static string GetSuperLibelle(this EnumSuperTypeReportVM type)
    {
        switch (type)
        {
            case EnumSuperTypeReportVM.TableauCroise:
                return Traduction.rs_Tableau;
            case EnumSuperTypeReportVM.TableauCroiseTcd:
                return Traduction.rs_TableauAvecTCD;
            case EnumSuperTypeReportVM.Listing:
                return Traduction.rs_Listing;
            case EnumSuperTypeReportVM.ListingTcd:
                return Traduction.rs_ListingAvecTCD;
            case EnumSuperTypeReportVM.Cellule:
                return Traduction.rs_Cellule;
            case EnumSuperTypeReportVM.ListeDeroulante:
                return Traduction.rs_ListeDeroulante;
            case EnumSuperTypeReportVM.Invite:
                return Traduction.rs_Invite;
            case EnumSuperTypeReportVM.Camemberts:
                return Traduction.rs_Camemberts;
            case EnumSuperTypeReportVM.AiresCourbes:
                return Traduction.rs_AiresCourbes;
            case EnumSuperTypeReportVM.KPI:
                return Traduction.rs_KPI;
            case EnumSuperTypeReportVM.Histogrammes:
                return Traduction.rs_Histogrammes;
            case EnumSuperTypeReportVM.GraphiquesCombines:
                return Traduction.rs_GraphiqueCombined;
            case EnumSuperTypeReportVM.SaisieLibre:
                return Traduction.rs_SaisieLibre;
            case EnumSuperTypeReportVM.Radars:
                return Traduction.rs_Radar;
            case EnumSuperTypeReportVM.Compartimentes:
                return Traduction.rs_Compartimentes;
            case EnumSuperTypeReportVM.Pyramides:
                return Traduction.rs_Pyramides;
            case EnumSuperTypeReportVM.Carte:
                return Traduction.rs_Carte;
            case EnumSuperTypeReportVM.Points:
                return Traduction.rs_Points;
            case EnumSuperTypeReportVM.Waterfall:
                return Traduction.rs_Waterfall;
            default:
                throw new ArgumentOutOfRangeException(nameof(type));
        }
    }

    /// <summary>
    /// Returns the relative icon path of a group. Several groups share an image: ListeDeroulante
    /// and Invite both give fa/Liste.png, and Cellule and SaisieLibre both give fa/Cellule.png.
    /// </summary>
    internal static string GetSuperPictogramme(this EnumSuperTypeReportVM c)
    {
        try
        {
            // The discard arm throws inside the try, so the catch below handles it; the exception
            // carries the unmapped value itself.
            return c switch
            {
                EnumSuperTypeReportVM.KPI => "fa/KPI.png",
                EnumSuperTypeReportVM.Histogrammes => "fa/Histogramme.png",
                EnumSuperTypeReportVM.AiresCourbes => "fa/Courbe.png",
                EnumSuperTypeReportVM.GraphiquesCombines => "fa/GraphiquesCombines.png",
                EnumSuperTypeReportVM.Camemberts => "fa/Camembert.png",
                EnumSuperTypeReportVM.Listing => "fa/Listing.png",
                EnumSuperTypeReportVM.ListingTcd => "fa/ListingAvecTCD.png",
                EnumSuperTypeReportVM.TableauCroise => "fa/Tableau.png",
                EnumSuperTypeReportVM.TableauCroiseTcd => "fa/TableauAvecTCD.png",
                EnumSuperTypeReportVM.Radars => "fa/Radar.png",
                EnumSuperTypeReportVM.Compartimentes => "fa/Compartimentes.png",
                EnumSuperTypeReportVM.Pyramides => "fa/Pyramide.png",
                EnumSuperTypeReportVM.Cellule => "fa/Cellule.png",
                EnumSuperTypeReportVM.ListeDeroulante => "fa/Liste.png",
                EnumSuperTypeReportVM.Invite => "fa/Liste.png",
                EnumSuperTypeReportVM.SaisieLibre => "fa/Cellule.png",
                EnumSuperTypeReportVM.Carte => "fa/carte.png",
                EnumSuperTypeReportVM.Points => "fa/bulle.png",
                EnumSuperTypeReportVM.Waterfall => "fa/Waterfall.png",
                _ => throw new ArgumentOutOfRangeException("{9B627B25-72C8-41D5-B655-C12F293BF5E2}", c, null)
            };
        }
        catch (Exception ex)
        {
            // The exception is logged rather than rethrown, and the caller receives the
            // placeholder path instead of an exception.
            Journal.EcrireException(ex);
            return "fa/UnknowTypeReport.png";
        }
    }

    /// <summary>
    /// Concrete-type counterpart of GetSuperPictogramme, with the same log-and-fallback behaviour.
    /// It also covers Titre and Liste, which GetTypeReports never yields. For single-type groups it
    /// returns the same file as the group icon, e.g. Waterfall gives fa/Waterfall.png at both
    /// levels, and Aire reuses the Courbe image.
    /// </summary>
    public static string GetPictogramme(this EnumTypeReportVM typeReport)
    {
        try
        {
            return typeReport switch
            {
                EnumTypeReportVM.Titre => "fa/Titre.png",
                EnumTypeReportVM.TableauCroise => "fa/Tableau.png",
                EnumTypeReportVM.Listing => "fa/Listing.png",
                EnumTypeReportVM.Cellule => "fa/Cellule.png",
                EnumTypeReportVM.ListeDeroulante => "fa/Liste.png",
                EnumTypeReportVM.Invite => "fa/Liste.png",
                EnumTypeReportVM.Camembert => "fa/Camembert.png",
                EnumTypeReportVM.Courbe => "fa/Courbe.png",
                EnumTypeReportVM.TableauCroiseTcd => "fa/TableauAvecTCD.png",
                EnumTypeReportVM.ListingTcd => "fa/ListingAvecTCD.png",
                EnumTypeReportVM.KPI => "fa/KPI.png",
                EnumTypeReportVM.Aire => "fa/Courbe.png",
                EnumTypeReportVM.AireEmpile => "fa/AireEmpile.png",
                EnumTypeReportVM.AireEmpile100 => "fa/AireEmpile100.png",
                EnumTypeReportVM.Anneau => "fa/Anneau.png",
                EnumTypeReportVM.CourbeEmpile => "fa/CourbeEmpile.png",
                EnumTypeReportVM.CourbeEmpile100 => "fa/CourbeEmpile100.png",
                EnumTypeReportVM.GraphiqueCombine => "fa/GraphiquesCombines.png",
                EnumTypeReportVM.GraphiqueCombineEmpile100 => "fa/GraCoEmpile100.png",
                EnumTypeReportVM.GraphiqueCombineEmpile => "fa/GCEmpile.png",
                EnumTypeReportVM.Barre => "fa/BarreEmpile.png",
                EnumTypeReportVM.BarreEmpile => "fa/BarreEmpile.png",
                EnumTypeReportVM.BarreEmpile100 => "fa/BarreEmpile100.png",
                EnumTypeReportVM.Histogramme => "fa/Histogramme.png",
                EnumTypeReportVM.HistogrammeEmpile => "fa/histogrammeEmpile.png",
                EnumTypeReportVM.HistogrammeEmpile100 => "fa/HistogrammeEmpile100.png",
                EnumTypeReportVM.Liste => "fa/Liste.png",
                EnumTypeReportVM.SaisieLibre => "fa/Cellule.png",
                EnumTypeReportVM.Radar => "fa/Radar.png",
                EnumTypeReportVM.Compartimente => "fa/Compartimentes.png",
                EnumTypeReportVM.Pyramide => "fa/Pyramide.png",
                EnumTypeReportVM.Carte => "fa/carte.png",
                EnumTypeReportVM.Bulle => "fa/bulle.png",
                EnumTypeReportVM.Point => "fa/point.png",
                EnumTypeReportVM.Waterfall => "fa/Waterfall.png",
                _ => throw new ArgumentOutOfRangeException("{18DFD201-A050-48C8-B1F4-9EF8A2A2E4A6}", typeReport, null)
            };
        }
        catch (Exception ex)
        {
            // Same recovery as GetSuperPictogramme: log the exception, then return the placeholder
            // path.
            Journal.EcrireException(ex);
            return "fa/UnknowTypeReport.png";
        }
    }

    /// <summary>
    /// Returns the translated caption of a concrete type. Unlike the icon methods it has no
    /// try/catch: any value without a case throws ArgumentOutOfRangeException, with the braced
    /// identifier as its parameter name.
    /// </summary>
    public static string GetLibelle(this EnumTypeReportVM typeReport)
    {
        switch (typeReport)
        {
            case EnumTypeReportVM.TableauCroise:
                return Traduction.rs_Tableau;
            case EnumTypeReportVM.TableauCroiseTcd:
                return Traduction.rs_TableauAvecTCD;
            case EnumTypeReportVM.Listing:
                return Traduction.rs_Listing;
            case EnumTypeReportVM.ListingTcd:
                return Traduction.rs_ListingAvecTCD;
            case EnumTypeReportVM.Cellule:
                return Traduction.rs_Cellule;
            case EnumTypeReportVM.ListeDeroulante:
                return Traduction.rs_ListeDeroulante;
            case EnumTypeReportVM.Invite:
                return Traduction.rs_Invite;
            case EnumTypeReportVM.Camembert:
                return Traduction.rs_Camembert;
            case EnumTypeReportVM.Courbe:
                return Traduction.rs_Courbe;
            case EnumTypeReportVM.Radar:
                return Traduction.rs_Radar;
            case EnumTypeReportVM.KPI:
                return Traduction.rs_KPI;
            case EnumTypeReportVM.Aire:
                return Traduction.rs_Aire;
            case EnumTypeReportVM.AireEmpile:
                return Traduction.rs_AireEmpile;
            case EnumTypeReportVM.AireEmpile100:
                return Traduction.rs_AireEmpile100;
            case EnumTypeReportVM.Anneau:
                return Traduction.rs_Anneau;
            case EnumTypeReportVM.CourbeEmpile:
                return Traduction.rs_CourbeEmpile;
            case EnumTypeReportVM.CourbeEmpile100:
                return Traduction.rs_CourbeEmpile100;
            case EnumTypeReportVM.GraphiqueCombine:
                return Traduction.rs_GraphiqueCombined;
            case EnumTypeReportVM.GraphiqueCombineEmpile:
                return Traduction.rs_GraphiquesCombinesEmpiles;
            case EnumTypeReportVM.GraphiqueCombineEmpile100:
                return Traduction.rs_GraphiquesCombinesEmpiles100;
            case EnumTypeReportVM.Barre:
                return Traduction.rs_Barres;
            case EnumTypeReportVM.BarreEmpile:
                return Traduction.rs_BarreEmpile;
            case EnumTypeReportVM.BarreEmpile100:
                return Traduction.rs_BarreEmpile100;
            case EnumTypeReportVM.Histogramme:
                return Traduction.rs_Histogramme;
            case EnumTypeReportVM.HistogrammeEmpile:
                return Traduction.rs_HistEmpile;
            case EnumTypeReportVM.HistogrammeEmpile100:
                return Traduction.rs_HistEmpile100;
            case EnumTypeReportVM.Pyramide:
                return Traduction.rs_Pyramide;
            case EnumTypeReportVM.Compartimente:
                return Traduction.rs_Compartimente;
            case EnumTypeReportVM.Liste:
                return Traduction.rs_Liste;
            case EnumTypeReportVM.SaisieLibre:
                return Traduction.rs_SaisieLibre;
            case EnumTypeReportVM.Carte:
                return Traduction.rs_Carte;
            case EnumTypeReportVM.Bulle:
                return Traduction.rs_Bulle;
            case EnumTypeReportVM.Point:
                return Traduction.rs_Point;
            case EnumTypeReportVM.Waterfall:
                return Traduction.rs_Waterfall;
            default:
                throw new ArgumentOutOfRangeException("{7192EB3A-E187-48E6-AAA4-D2F114F88CC2}");
        }
    }

    /// <summary>
    /// Reads the engine-side type of a report and returns its view-model equivalent. Only eight
    /// types are mapped, each to the value of the same name. Any other engine type throws
    /// ArgumentOutOfRangeException carrying the offending value and a message, so callers must pass
    /// only reports of those eight types.
    /// </summary>
    public static EnumTypeReportVM GetTypeReportVM(this ReportExecutableBase report)
    {
        // A null report fails on this property access before any case is tested.
        switch (report.TypeReport)
        {
            case EnumTypeReport.TableauCroise:
                return EnumTypeReportVM.TableauCroise;
            case EnumTypeReport.Listing:
                return EnumTypeReportVM.Listing;
            case EnumTypeReport.Cellule:
                return EnumTypeReportVM.Cellule;
            case EnumTypeReport.ListeDeroulante:
                return EnumTypeReportVM.ListeDeroulante;
            case EnumTypeReport.Invite:
                return EnumTypeReportVM.Invite;
            case EnumTypeReport.TableauCroiseTcd:
                return EnumTypeReportVM.TableauCroiseTcd;
            case EnumTypeReport.ListingTcd:
                return EnumTypeReportVM.ListingTcd;
            case EnumTypeReport.Waterfall:
                return EnumTypeReportVM.Waterfall;
            default:
                throw new ArgumentOutOfRangeException("{64FABA1A-4CC5-42DF-8A4B-DC831459F9DE}", report.TypeReport,
                    "impossible de gérer ce type de report dans le Builder");
        }
    }

    /// <summary>
    /// Inverse of GetTypeReportVM: writes the engine type matching typeReportVM into
    /// report.TypeReport and changes nothing else on the report. Both methods cover the same eight
    /// values, so for those, SetProprietesReport followed by GetTypeReportVM returns the starting
    /// value. Any other value, chart types included, throws before the assignment, leaving
    /// TypeReport unchanged.
    /// </summary>
    public static void SetProprietesReport(this EnumTypeReportVM typeReportVM, ReportExecutableBase report)
    {
        switch (typeReportVM)
        {
            case EnumTypeReportVM.TableauCroise:
                report.TypeReport = EnumTypeReport.TableauCroise;
                break;
            case EnumTypeReportVM.Listing:
                report.TypeReport = EnumTypeReport.Listing;
                break;
            case EnumTypeReportVM.Cellule:
                report.TypeReport = EnumTypeReport.Cellule;
                break;
            case EnumTypeReportVM.ListeDeroulante:
                report.TypeReport = EnumTypeReport.ListeDeroulante;
                break;
            case EnumTypeReportVM.Invite:
                report.TypeReport = EnumTypeReport.Invite;
                break;
            case EnumTypeReportVM.TableauCroiseTcd:
                report.TypeReport = EnumTypeReport.TableauCroiseTcd;
                break;
            case EnumTypeReportVM.ListingTcd:
                report.TypeReport = EnumTypeReport.ListingTcd;
                break;
            case EnumTypeReportVM.Waterfall:
                report.TypeReport = EnumTypeReport.Waterfall;
                break;
            default:
                throw new ArgumentOutOfRangeException("{B1296472-E61D-493D-BCB0-B5E7B443F8FC}", typeReportVM, null);
        }
    }

    /// <summary>
    /// True when c is ListeDeroulante or Invite, the two types that also share the fa/Liste.png
    /// icon.
    /// </summary>
    internal static bool IsDeroulanteOuInvite(this EnumTypeReportVM c)
    {
        return c.IsIn(EnumTypeReportVM.ListeDeroulante, EnumTypeReportVM.Invite);
    }
}
