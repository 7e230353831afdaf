/*
 * Copyable report contract exposing its EnumTypeReport, the GetIsModeleFichierSansChargement flag,
 * and its row, column and listing totals. It also returns the indicator, row, column and listing
 * fields behind them, plus a combined field list from GetChampsReport that three boolean arguments
 * filter.
 */
using MyBuilder.Engine.MyEnum;
using MyKernel.BI.BI.Interface;
using System.Collections.Generic;

namespace MyBuilder.Engine.Interface;

public interface IReportTotal : ICopyable
{
    EnumTypeReport TypeReport { get; }
    bool GetIsModeleFichierSansChargement();

    IReadOnlyList<IReadOnlyTotal> GetTotauxLigne();
    IReadOnlyList<IReadOnlyTotal> GetTotauxColonne();
    IReadOnlyList<IReadOnlyTotal> GetTotauxListing();
    IReadOnlyList<IChampIndicateurSousTotal> GetChampIndicateurs();
    IReadOnlyList<IChampSousTotal> GetChampLignes();
    IReadOnlyList<IChampSousTotal> GetChampColonnes();
    IReadOnlyList<IChampListingSousTotal> GetChampListings();
    IReadOnlyList<IChampSousTotal> GetChampsReport(bool isIntegrerChampTableur, bool isIntegrerRupture, bool isOnlyIsActif);
}
