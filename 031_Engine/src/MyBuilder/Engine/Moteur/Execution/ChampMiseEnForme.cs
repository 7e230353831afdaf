namespace MyBuilder.Engine.Moteur.Execution;
using System.Collections.Generic;
using MyBuilder.Engine.Interface;
using MyBuilder.Engine.MyEnum;
using GalroVik.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyTableur.FW.FW.Interface;

/// <summary>
/// Snapshot of one field's formatting settings, all read from the source field once at
/// construction, so later changes to that field are not reflected here. ordre is the field's
/// position in its source list and rang its position among the visible fields kept; callers pass -1
/// for whichever does not apply.
/// </summary>
public sealed class ChampMiseEnForme(Engine.Execution.IChampMiseEnForme champ, int ordre, int rang) : IIdentifiable, INom
{
   private readonly bool _isVisible = champ.IsVisible;
   private readonly bool _isDateOuHeure = champ.IsDateOuHeure();
   private readonly EnumCalcul _calcul = champ.Calcul;
   private readonly string _identifiant = champ.Identifiant;
   private readonly bool _isActif = champ.IsActif;
   private readonly IReadOnlyFormat? _format = champ.FormatPersonnalised;
   private readonly bool _includeFormatTotal = champ.IsFormatInclutTotal;
   private readonly string _lienHypertexte = champ.LienHypertexte;
   private readonly IReadOnlyCollection<IAlerte>? _alertesRetourErreurFormule = champ.GetAlertes();
   /// <summary>
   /// The formula is converted only when the calculation is Formule; every other calculation leaves
   /// this null, so callers must null-check GetFormulaDisplay.
   /// </summary>
#if AUTRE_VERSION_REPORT
   private readonly TableurFieldSpec? _resultatFormule = champ.Calcul == EnumCalcul.Formule ? new TableurFieldSpec(FormulaConversions.ConvertFormula(champ.FormuleTelbeZa).Retour, champ.IsAfficherZero, champ.IsAfficherVide) : null;
#else
   private readonly TableurFieldSpec? _resultatFormule = null;
#endif
   private readonly int ordreMiseEnForme = ordre;
   private readonly int indexTri = champ.IndexTri;
   private readonly EnumTri typeTri = champ.TypeTri;
   private readonly EnumAgregation agregation =champ.Agregation;
   /// <summary>
   /// The enumerable is stored as given and not materialised, so enumerating it later reflects
   /// whatever the source sequence yields at that time.
   /// </summary>
   private readonly IEnumerable<IReadOnlyTotal> totaux = champ.ReadOnlyTotaux;
   private readonly string _nom = champ.Nom;
   private readonly MasqueAffichage _masque = champ.Masque;
   private readonly bool _isModePlan = champ.IsModePlan;
   private readonly ITriBase _tri = champ.Tri;
   private readonly bool _hasSousTotal = champ.HasSousTotal;
   private readonly EnumPositionElement _positionSousTotal = champ.GetPositionSousTotal();
   private readonly int index = rang;
   public string Nom => _nom;
   public string Identifiant => _identifiant;
   internal MasqueAffichage GetDisplayMask() => _masque;
   internal bool IsOutlineMode() => _isModePlan;
   internal ITriBase GetSortSpec() => _tri;
   internal bool HasSubTotal() => _hasSousTotal;
   internal EnumPositionElement GetSubTotalPosition() => _positionSousTotal;
   internal bool IsVisible() => _isVisible;
   internal EnumCalcul GetCalculation() => _calcul;
   internal bool IsActive() => _isActif;
   internal IReadOnlyFormat? GetCustomFormat() => _format;
   internal bool FormatIncludesTotal() => _includeFormatTotal;
   internal string GetHyperlink() => _lienHypertexte;
   internal IReadOnlyCollection<IAlerte>? GetAlerts() => _alertesRetourErreurFormule;
   internal TableurFieldSpec? GetFormulaDisplay() => _resultatFormule;
   internal int GetListingPosition() => ordreMiseEnForme;
   internal int GetSortIndex() => indexTri;
   internal EnumTri GetSortType() => typeTri;
   internal EnumAgregation GetAggregation() => agregation;
   internal IEnumerable<IReadOnlyTotal> GetTotals() => totaux;
   /// <summary>
   /// For indicator, cell, dropdown, invite and rupture fields this is the rank among the kept
   /// fields (0, 1, 2...); row, column and listing fields get -1.
   /// </summary>
   internal int GetIndicatorRank() => index;
   /// <summary>
   /// Selects the fields that take a row or column of their axis's header grid: the visible ones.
   /// </summary>
   internal static readonly System.Func<ChampMiseEnForme, bool> EnumIndicateur = champ => champ.IsVisible();

   private readonly bool _isDifference = champ.IsDifference;
   private readonly bool _isVariation = champ.IsVariation;
   private readonly IReadOnlyOperationIndicateur? _variationDifference = champ.GetVariationDifference();
   public IReadOnlyOperationIndicateur? VariationDifference => _variationDifference;

   private readonly bool _isActifPourGraphique = champ.IsActifPourGraphique;
   internal bool IsActiveForChart() => _isActifPourGraphique;

   internal bool IsDifference() => _isDifference;
   internal bool IsVariation() => _isVariation;
   internal bool IsDateOrTime() => _isDateOuHeure;
}
