/*
 * Takes a one-time snapshot of a report's formatting settings for the execution engine. The
 * constructor copies every flag, total count, position and filter from the report into readonly
 * fields, wraps each sub-report recursively with the same format callback, and builds one
 * ChampMiseEnForme list per field category, dropping invisible fields in some categories. The
 * accessors then return these stored values. Only GetFormattedFields, ContainsTotalListing, the
 * two total-label getters and GetFormat reach back to the live report or the callback, so those
 * reflect the state at call time and need that report kept alive.
 */
namespace MyBuilder.Engine.Moteur.Execution;
using System;
using System.Collections.Generic;
using MyBuilder.Engine.Execution;
using MyBuilder.Engine.Interface;
using MyBuilder.Engine.Moteur.Helper;
using MyBuilder.Engine.MyEnum;
using MyCore.FW.Helper;
using GalroVik.FW.Interface;
using MyKernel.BI.BI.Interface;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.MyEnum;

public sealed class ReportMiseEnForme
{
   private readonly IReportMiseEnForme report;
   /// <summary>
   /// Stored as given and never invoked here; GetFormat calls it on each request. The same delegate
   /// is handed to every sub-report, so the whole tree resolves formats through one callback.
   /// </summary>
   private readonly Func<EnumDisposition, FusionneurFormat, IReadOnlyFormat?> getFormatComplet;
   private readonly EnumTypeReport typeReport;
   private readonly string nomZoneReport;
   private readonly bool afficheLibelleListing;
   private readonly bool afficheLibelleLigne;
   private readonly bool afficheLibelleColonne;
   private readonly bool afficheLibelleIndicateur;
   private readonly bool isHorodate;
   private readonly bool isPositionIndicateurAmont;
   private readonly bool isTcd;
   private readonly bool isFormatZebre;
   private readonly bool isFusion;
   private readonly bool isReportDetail;
   private readonly bool isMultiReport;
   private readonly bool isConsolidation;
   private readonly bool isGenererSansDonnees;
   private readonly bool isExecuterAvecGraphe;
   private readonly bool isAbscisseColonneGraphe;
   /// <summary>
   /// The three total counts come from method calls on the report, evaluated once in the
   /// constructor, so later changes to the report's totals are not seen through these getters.
   /// </summary>
   private readonly int countTotauxLigne;
   private readonly int countTotauxColonne;
   private readonly int countTotauxListing;
   private readonly EnumPositionElement SparklineLigne;
   private readonly EnumPositionElement SparklineColonne;
   private readonly EnumDispositionEnteteTableau dispositionEntete;
   private readonly EnumPositionElement TotalLignePosition;
   private readonly EnumPositionElement TotalColonnePosition;
   private readonly EnumPositionElement TotalListingPosition;
   private readonly IReadOnlyProprieteListeMiseEnForme getProprieteListe;
   /// <summary>
   /// Holds one wrapper per sub-report, in the order the source report enumerates them.
   /// </summary>
   private readonly List<ReportMiseEnForme> SousReportList = [];
   private readonly IFiltreGroupeExecution FiltreWhere;
   private readonly IFiltreGroupeExecution FiltreHaving;
   private readonly List<ChampMiseEnForme> ChampsListing = [];
   private readonly List<ChampMiseEnForme> ChampsCellule = [];
   private readonly List<ChampMiseEnForme> ChampsListe = [];
   private readonly List<ChampMiseEnForme> ChampsInvite = [];
   private readonly List<ChampMiseEnForme> ChampsRupture = [];

   public ReportMiseEnForme(IReportMiseEnForme report, Func<EnumDisposition, FusionneurFormat, IReadOnlyFormat?> getFormatComplet)
   {
      this.report = report;
      this.getFormatComplet = getFormatComplet;
      typeReport = report.TypeReport;
      nomZoneReport = report.NomZoneReport;
      afficheLibelleLigne = report.IsAfficheLibelleLigne;
      afficheLibelleColonne = report.IsAfficheLibelleColonne;
      afficheLibelleIndicateur = report.IsAfficheLibelleIndicateur;
      afficheLibelleListing = report.IsAfficheLibelleListing;
      isHorodate = report.IsHorodate;
      isPositionIndicateurAmont = report.IsPositionIndicateurAmont;
      isTcd = report.IsTcd;
      isFormatZebre = report.IsFormatZebre;
      isFusion = report.IsFusion;
      isReportDetail = report.IsReportDetail;
      isMultiReport = report.IsMultiReport;
      isConsolidation = report.IsConsolidation;
      isGenererSansDonnees = report.IsGenererSansDonnees;
      isExecuterAvecGraphe = report.IsExecuterAvecGraphe;
      isAbscisseColonneGraphe = report.IsAbscisseColonneGraphe;
      countTotauxLigne = report.CountTotauxLigne();
      countTotauxColonne = report.CountTotauxColonne();
      countTotauxListing = report.CountTotauxListing();
      SparklineLigne = report.SparklineLigne;
      SparklineColonne = report.SparklineColonne;
      dispositionEntete = report.DispositionEntete;
      AlignementIndicateur = report.AlignementIndicateur;
      TotalLignePosition = report.GetPositionTotalLigne();
      TotalColonnePosition = report.GetPositionTotalColonne();
      TotalListingPosition = report.GetPositionTotalListing();
      getProprieteListe = report.GetProprieteListe;
      // Each nested constructor builds its own sub-reports in turn, so the whole tree is
      // snapshotted before this constructor returns.
      foreach (IReportMiseEnForme item in report.GetSousReportList)
      {
         SousReportList.Add(new(item, getFormatComplet));
      }
      FiltreWhere = report.GetFiltreWhere;
      FiltreHaving = report.GetFiltreHaving;

      // Every listing field is kept whether visible or not; ordre is its index in the source list
      // and rang is -1. GetChampListings() is called again for Count and for the indexer on each
      // pass.
      for (int i = 0; i < report.GetChampListings().Count; i++)
      {
         ChampsListing.Add(new(report.GetChampListings()[i], i, -1));
      }

      // Row and column fields are all kept, with -1 for both ordre and rang, so they carry no
      // position information.
      foreach (IChampMiseEnForme champ in report.GetChampLignes())
      {
         ChampsLigne.Add(new(champ, -1, -1));
      }

      foreach (IChampMiseEnForme champ in report.GetChampColonnes())
      {
         ChampsColonne.Add(new(champ, -1, -1));
      }

      // Only visible indicators are kept. ordre is the position in the full source list, and rang
      // is the list's Count before the add, so ranks stay dense. Example: visibilities true,
      // false, true give ordre 0 and 2 with rang 0 and 1.
      foreach ((IChampMiseEnForme champ, int index) in report.GetChampIndicateurs().EnumererAvecIndex())
      {
         if (champ.IsVisible)
         {
            ChampsIndicateur.Add(new(champ, index, ChampsIndicateur.Count));
         }
      }

      foreach ((IChampMiseEnForme champ, int index) in report.GetChampCellules().EnumererAvecIndex())
      {
         if (champ.IsVisible)
         {
            ChampsCellule.Add(new(champ, index, ChampsCellule.Count));
         }
      }

      foreach ((IChampMiseEnForme champ, int index) in report.GetChampListeDeroulantes().EnumererAvecIndex())
      {
         if (champ.IsVisible)
         {
            ChampsListe.Add(new(champ, index, ChampsListe.Count));
         }
      }

      foreach ((IChampMiseEnForme champ, int index) in report.GetChampInvites().EnumererAvecIndex())
      {
         if (champ.IsVisible)
         {
            ChampsInvite.Add(new(champ, index, ChampsInvite.Count));
         }
      }

      // Unlike the categories above, rupture fields have no visibility check, so every one is kept
      // and rang counts all of them.
      foreach ((IChampMiseEnForme champ, int index) in report.GetChampRuptures().EnumererAvecIndex())
      {
         ChampsRupture.Add(new(champ, index, ChampsRupture.Count));
      }
   }

   internal EnumTypeReport GetTypeReport() => typeReport;
   internal string GetZoneName() => nomZoneReport;
   internal bool IsListingLabelShown() => afficheLibelleListing;

   internal bool IsRowLabelShown() => afficheLibelleLigne;
   internal bool IsColumnLabelShown() => afficheLibelleColonne;
   internal bool IsIndicatorLabelShown() => afficheLibelleIndicateur;
   internal bool IsTimestamped() => isHorodate;
   internal bool IsIndicatorAbove() => isPositionIndicateurAmont;
   internal bool IsPivot() => isTcd;
   internal bool IsZebraStriped() => isFormatZebre;
   internal bool IsMerged() => isFusion;
   internal bool IsDetailOnly() => isReportDetail;
   internal bool IsInMultiReport() => isMultiReport;
   internal bool IsConsolidated() => isConsolidation;
   internal bool GeneratesWithoutData() => isGenererSansDonnees;
   internal bool RunsWithChart() => isExecuterAvecGraphe;
   internal bool IsChartColumnAxis() => isAbscisseColonneGraphe;
   internal int GetRowTotalCount() => countTotauxLigne;
   internal int GetColumnTotalCount() => countTotauxColonne;
   internal int GetListingTotalCount() => countTotauxListing;

   /// <summary>
   /// A get-only auto-property, so it can only be set in the constructor, where it is read from the
   /// report.
   /// </summary>
   public EnumAlignementIndicateur AlignementIndicateur { get; }

   internal EnumPositionElement GetRowSparkline() => SparklineLigne;
   internal EnumPositionElement GetColumnSparkline() => SparklineColonne;
   internal EnumDispositionEnteteTableau GetHeaderLayout() => dispositionEntete;
   internal EnumPositionElement GetRowTotalPosition() => TotalLignePosition;
   internal EnumPositionElement GetColumnTotalPosition() => TotalColonnePosition;
   internal EnumPositionElement GetListingTotalPosition() => TotalListingPosition;
   internal IReadOnlyProprieteListeMiseEnForme GetListProperties() => getProprieteListe;
   internal List<ReportMiseEnForme> GetSubReports() => SousReportList;
   internal IFiltreGroupeExecution GetWhereFilter() => FiltreWhere;
   internal IFiltreGroupeExecution GetHavingFilter() => FiltreHaving;
   /// <summary>
   /// These property initializers run before the constructor body, so the lists already exist when
   /// the constructor adds to them. The lists are returned directly, so any caller that changes one
   /// changes it for every other reader.
   /// </summary>
   public List<ChampMiseEnForme> ChampsLigne { get; } = [];
   public List<ChampMiseEnForme> ChampsColonne { get; } = [];
   public List<ChampMiseEnForme> ChampsIndicateur { get; } = [];
   internal List<ChampMiseEnForme> GetListingFields() => ChampsListing;
   internal List<ChampMiseEnForme> GetCellFields() => ChampsCellule;
   internal List<ChampMiseEnForme> GetDropdownFields() => ChampsListe;
   internal List<ChampMiseEnForme> GetInviteFields() => ChampsInvite;
   internal List<ChampMiseEnForme> GetRuptureFields() => ChampsRupture;
   /// <summary>
   /// Delegates to the live report on each call and copies the result into a new read-only list
   /// every time.
   /// </summary>
   internal IReadOnlyList<IChampMiseEnForme> GetFormattedFields(bool first, bool second) => report.GetChampsReportMiseEnForme(first, second).ToReadOnlyList();
   internal bool ContainsTotalListing(Guid identifiant) => report.ContientTotalListing(identifiant);
   internal string GetTotalRowLabel(int index) => report.GetLibelleTotalLigne(index);
   internal string GetTotalColumnLabel(int index) => report.GetLibelleTotalColonne(index);
   /// <summary>
   /// Calls the stored callback each time, so the result depends on whatever it returns at that
   /// moment rather than on a snapshot.
   /// </summary>
   internal IReadOnlyFormat? GetFormat(EnumDisposition disposition, FusionneurFormat fusionneur) => getFormatComplet(disposition, fusionneur);
}
