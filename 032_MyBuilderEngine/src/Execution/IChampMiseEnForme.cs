/*
 * Describes the read-only formatting view of one report field: visibility and activation flags,
 * sorting, aggregation, custom format, display mask, alerts, and totals and subtotals. It adds
 * these members on top of identity, name, calculation and formula contracts. It declares only
 * getters and query methods, so nothing here changes the field.
 */
using System.Collections.Generic;
using MyBuilder.Engine.Interface;
using MyBuilder.Engine.MyEnum;
using GalroVik.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyTableur.FW.FW.Interface;

namespace MyBuilder.Engine.Execution;

public interface IChampMiseEnForme : IIdentifiable, INom, ICalculBI, IFormuleOnlyBI
{
    bool IsVisible { get; }

    bool IsActif { get; }

    bool IsFormatInclutTotal { get; }

    bool IsModePlan { get; }

    /// <summary>
    /// IsDifference, IsVariation and GetVariationDifference repeat the members of
    /// IChampDifferenceVariation, which this interface does not inherit.
    /// </summary>
    bool IsDifference { get; }

    bool IsVariation { get; }

    bool IsActifPourGraphique { get; }

    bool IsAfficherZero { get; }

    bool IsAfficherVide { get; }

    string LienHypertexte { get; }

    int IndexTri { get; }

    EnumTri TypeTri { get; }

    EnumAgregation Agregation { get; }

    IReadOnlyFormat FormatPersonnalised { get; }

    ITriBase Tri { get; }

    MasqueAffichage Masque { get; }

    IReadOnlyCollection<IAlerte> GetAlertes();

    bool IsDateOuHeure();

    IReadOnlyOperationIndicateur GetVariationDifference();

    IEnumerable<IReadOnlyTotal> ReadOnlyTotaux { get; }

    /// <summary>
    /// Read together with GetPositionSousTotal, which gives where the subtotal is placed.
    /// </summary>
    bool HasSousTotal { get; }

    EnumPositionElement GetPositionSousTotal();
}
