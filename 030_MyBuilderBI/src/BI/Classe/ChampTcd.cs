/*
 * Adapts a report field (ChampReport) to the IChampTcd contract used for pivot-table output. The
 * public constructor fixes the sort direction, indicator sort name, fixed sort values and
 * rank-from-bottom flag from the field's settings. For rank, cumulative, difference or variation
 * fields it also picks a reference field: the last active row or column field of the report other
 * than this one. Every other property reads straight through to the wrapped ChampReport, so it
 * reflects that field's current state rather than a snapshot.
 */
using System.Collections.Generic;
using System.Linq;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyCore.FW.Helper;
using MyTableur.FW.FW.Interface;

namespace MyBuilder.BI.BI.Classe;

public sealed class ChampTcd : IChampTcd
{
    private readonly ChampReport _champReport;
    private readonly bool _isRangParLeBas;
    private readonly IChampTcd _calculChampReference;
    private readonly bool _isTriCroissant;
    private readonly string _triIndicateur;
    private readonly List<string> _triFixe;

    /// <summary>
    /// Chaining to this(champReport) sets _champReport before any of the sort checks below read it.
    /// </summary>
    public ChampTcd(ChampReport champReport, ReportExecutableBase report) : this (champReport)
    {
        if (_champReport.Tri.TypeTri == EnumTri.Croissant)
        {
            _isTriCroissant = true;
        }
        else if (_champReport.Tri.TypeTri == EnumTri.Decroissant)
        {
            _isTriCroissant = false;
        }
        else if (_champReport.Tri.TypeTri == EnumTri.Indicateur)
        {
            // Only the first indicator of an indicator sort is used, both for the direction and
            // for the name kept in _triIndicateur.
            _isTriCroissant = ((TriSurIndicateur)_champReport.Tri).Indicateurs[0].IsTriCroissant;

            _triIndicateur = _champReport.Tri.TypeTri == EnumTri.Indicateur ?
                        ((TriSurIndicateur)_champReport.Tri).Indicateurs[0].Indicateur.Nom :
                        _champReport.Nom;
        }
        // Fixed-value and fixed-zone sorts get their custom order copied into a new list; every
        // other sort type leaves _triFixe null, and non-indicator sorts leave _triIndicateur null.
        if (_champReport.Tri.TypeTri.IsIn(EnumTri.FixerValeur, EnumTri.FixerZone))
        {
            _triFixe = ((TriFixerBase)_champReport.Tri).ValeurTriPersonnaliseReadOnly.ToList();
        }

        // Row candidates are the report's active row fields minus this field; the last remaining
        // one is the row reference, or null when none remain.
        var champLignes = report.ChampLignes.GetActifs().Where(x => (ChampReport)x != champReport).ToList();
        ChampReport champLigneLast = null;
        if (champLignes.Any())
            champLigneLast = champLignes.Last();

        var champColonnes = report.ChampColonnes.GetActifs().Where(x => (ChampReport)x != champReport).ToList();
        ChampReport champColumnLast = null;
        if (champColonnes.Any())
            champColumnLast = champColonnes.Last();

        // Rank is checked before cumulative, and cumulative before difference/variation, and each
        // branch returns, so a field flagged several ways takes the first matching reference.
        // Fields with none of these flags keep a null reference.
        if (IsRang)
        {
            _isRangParLeBas = _champReport.IsRangParLeBas;
            // The reference is built with the private constructor, so only its name and
            // ChampReport-based members are meaningful; its own sort and reference stay default.
            // When no matching row or column field exists, the reference is null.
            _calculChampReference = _champReport.Rang.IsReferenceLigne ? CreerReference(champLigneLast) : CreerReference(champColumnLast);
            return;
        }

        if (IsCumul)
        {
            _calculChampReference = _champReport.Cumul.IsReferenceLigne ? CreerReference(champLigneLast) : CreerReference(champColumnLast);
            return;
        }

        if (IsDifference || IsVariantion)
        {
            _calculChampReference = _champReport.VariationDifference.IsReferenceLigne ? CreerReference(champLigneLast) : CreerReference(champColumnLast);
        }
    }

    /// <summary>
    /// Used only by CreerReference, so reference fields carry no sort settings and no reference of
    /// their own.
    /// </summary>
    private ChampTcd(ChampReport champReport)
    {
        _champReport = champReport;
    }

    private static IChampTcd CreerReference(ChampReport champReport)
    {
        return champReport is null ? null : new ChampTcd(champReport);
    }

    public string Nom => _champReport.Nom;

    public bool IsVisible => _champReport.IsVisible;

    public bool IsRang => _champReport.IsRang;

    public bool IsRangParLeBas => _isRangParLeBas;

    public bool IsPourcentage => _champReport.IsPourcentage;

    /// <summary>
    /// Reads the percentage settings whether or not IsPourcentage is true.
    /// </summary>
    public bool IsPourcentageLigne => _champReport.Pourcentage.IsReferenceLigne;

    public bool IsCumul => _champReport.IsCumul;

    public bool IsDifference => _champReport.IsDifference;

    public bool IsVariantion => _champReport.IsVariation;

    public bool IsDifVarPrecedent => _champReport.VariationDifference.IsPrecedent;

    public bool IsDrillDown => _champReport.IsModePlan;

    public IChampTcd CalculChampReference => _calculChampReference;

    public int Agregation => (int)_champReport.Agregation;

    /// <summary>
    /// Builds a new list on each read, one aggregation code per subtotal, in subtotal order.
    /// </summary>
    public List<int> AgregationSousTotaux => new List<int>(_champReport.SousTotal.Totaux.Select(x => (int)x.AgregationGenerale));

    public bool IsTriCroissant => _isTriCroissant;

    public string TriIndicateur => _triIndicateur;

    public List<string> TriFixe => _triFixe;

    public string Masque => _champReport.Masque.MasqueNatif;
}
