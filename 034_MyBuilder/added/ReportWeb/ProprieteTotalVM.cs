using System;
using System.Collections.ObjectModel;
using System.Linq;
using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine.MyEnum;
using MyCore.FW.Helper;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;

namespace MyBuilder.RUI.VueModele;

/// <summary>
/// Editor of the totals of a listing, or of the row or column totals of a cross table: the totals, their
/// position and, for a cross table, the sparkline at the head or the foot. Nothing is written to the report
/// until the edit is applied, as one undo step (ReportTotalsUndoAction).
/// </summary>
public sealed class ProprieteTotalVM : ProprieteVueModeleDCBase
{
    private static readonly string PositionTotalName = ReflexionHelper<ProprieteTotalVM>.GetNomMembreAvecAjout(x => x.PositionTotal);
    private static readonly string IsSparkLineTeteName = ReflexionHelper<ProprieteTotalVM>.GetNomMembreAvecAjout(x => x.IsSparkLineTete);
    private static readonly string IsSparkLinePiedName = ReflexionHelper<ProprieteTotalVM>.GetNomMembreAvecAjout(x => x.IsSparkLinePied);
    private static readonly string IsSansSparkLineName = ReflexionHelper<ProprieteTotalVM>.GetNomMembreAvecAjout(x => x.IsSansSparkLine);

    private readonly ReportVM _reportVM;
    private readonly bool _isListing;
    private readonly bool _isEnLigne;
    private EnumPositionElement _positionTotal;
    private EnumPositionElement _sparkline;

    /// <summary>
    /// Starts from the given totals (the report's own, or a fresh set when the report is emptied); isEnLigne
    /// chooses the row totals of a cross table, and is true for a listing.
    /// </summary>
    internal ProprieteTotalVM(ProprieteTotal proprieteTotal, bool isListing, ReportVM reportVM, bool isEnLigne)
        : base(false, reportVM.UndoRedoManager)
    {
        _reportVM = reportVM;
        _isListing = isListing;
        _isEnLigne = isEnLigne;
        var selecteur = new SelecteurUnique<TotalVM>(string.Empty);
        Totaux = new ObservableCollection<TotalVM>(proprieteTotal.Totaux.Select(total => new TotalVM(reportVM.ObjetBinded, null, total, false, isListing, isEnLigne, selecteur)));
        _positionTotal = proprieteTotal.PositionTotal;
        if (isListing)
            _sparkline = EnumPositionElement.Aucun;
        else
            _sparkline = isEnLigne ? reportVM.ObjetBinded.ProprieteTableauCroise.SparklineLigne : reportVM.ObjetBinded.ProprieteTableauCroise.SparklineColonne;
    }

    public ObservableCollection<TotalVM> Totaux { get; }

    public EnumPositionElement PositionTotal
    {
        get => _positionTotal;
        set
        {
            _positionTotal = value;
            OnPropertyChanged(PositionTotalName);
        }
    }

    public bool IsSparkLineTete
    {
        get => _sparkline == EnumPositionElement.Tete;
        set => SetSparkline(EnumPositionElement.Tete, value);
    }

    public bool IsSparkLinePied
    {
        get => _sparkline == EnumPositionElement.Pied;
        set => SetSparkline(EnumPositionElement.Pied, value);
    }

    public bool IsSansSparkLine
    {
        get => !IsSparkLineTete && !IsSparkLinePied;
        set => SetSparkline(EnumPositionElement.Aucun, value);
    }

    /// <summary>
    /// The three sparkline flags are one choice: setting one clears the others, clearing the current one
    /// leaves no sparkline.
    /// </summary>
    private void SetSparkline(EnumPositionElement position, bool value)
    {
        if (value)
            _sparkline = position;
        else if (_sparkline == position)
            _sparkline = EnumPositionElement.Aucun;
        OnPropertyChanged(IsSparkLineTeteName);
        OnPropertyChanged(IsSparkLinePiedName);
        OnPropertyChanged(IsSansSparkLineName);
    }

    public override UndoRedoBase CreerUndoRedoPourCreation()
    {
        throw new InvalidOperationException();
    }

    public override UndoRedoBase CreerUndoRedoPourModification()
    {
        return new ReportTotalsUndoAction(this, _isListing, _isEnLigne, _reportVM);
    }

    /// <summary>
    /// The same step, taken as a part of a change of the listing's properties.
    /// </summary>
    internal UndoRedoBase CreerUndoRedoPourChangementPropriete()
    {
        return CreerUndoRedoPourModification();
    }
}
