/*
 * An undo/redo action that empties a report. It is built almost entirely from sub-actions added in
 * the constructor. These can clear the WHERE and HAVING filters, set the crosstab flag, empty
 * every field and threshold list, and install fresh totals chosen from the builder preferences.
 * The action's own InternalDo clears the title formula and title text. InternalUnDo puts back the
 * formula that was captured when the action was built. InternalIsUtile reports whether there is
 * anything left to clear.
 */
using System.Linq;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.RUI.UndoRedo;
using MyBuilder.RUI.VueModele;
using MyBuilder.RUI.VueModele.Ribbon;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.UndoRedo;

internal sealed class ClearReportUndoRedo : UndoRedoBase
{
    #region Fields

    private readonly ReportVM _reportVM;

    /// <summary>
    /// Chooses whether the filters are emptied along with the fields. This flag also affects
    /// InternalIsUtile.
    /// </summary>
    private readonly bool _isVidageFiltreEgalementAInclure;

    /// <summary>
    /// The title formula as it was at construction. InternalUnDo restores it to both the formula
    /// and the title text.
    /// </summary>
    private readonly string _formule;

    #endregion

    #region Constructors

    public ClearReportUndoRedo(ReportVM reportVM, bool isVidageFiltreEgalementAInclure = true)
    {
        _isVidageFiltreEgalementAInclure = isVidageFiltreEgalementAInclure;
        _reportVM = reportVM;
        _formule = reportVM.TitreFormule.Formule;

        #region Filtre

        // The filter-clearing sub-actions are added only when the flag is true, which is the
        // default.
        if (_isVidageFiltreEgalementAInclure)
        {
            AddSousAction(new SupprimerToutFiltre(_reportVM.FiltreWhereBuilder.FiltreGroupe, _reportVM));
            AddSousAction(new SupprimerToutFiltre(_reportVM.FiltreHavingBuilder.FiltreGroupe, _reportVM));
        }
        #endregion

        AddSousAction(new ChangerPropriete<ProprieteGeneraleVM, bool>(_reportVM.ProprieteGenerale, (x, value) => x.SetIsTcd(value), _reportVM.ProprieteGenerale.GetIsTcd(), _reportVM.ProprieteGenerale.GetIsTcd(), string.Empty));
        // Each list is emptied by its own ViderListeChamp sub-action, all created with the same
        // two true flags.
        AddSousAction(new ViderListeChamp(_reportVM, _reportVM.ListeChampsCellules, true, true));
        AddSousAction(new ViderListeChamp(_reportVM, _reportVM.ListeChampsColonnes, true, true));
        AddSousAction(new ViderListeChamp(_reportVM, _reportVM.ListeChampsIndicateurs, true, true));
        AddSousAction(new ViderListeChamp(_reportVM, _reportVM.ListeChampsIndicateursGraphiques, true, true));
        AddSousAction(new ViderListeChamp(_reportVM, _reportVM.ListeChampsIndicateursGraphiquesSecondaires, true, true));
        AddSousAction(new ViderListeChamp(_reportVM, _reportVM.ListeChampsIndicateursGraphiquesTertiaires, true, true));
        AddSousAction(new ViderListeChamp(_reportVM, _reportVM.ListeChampsInvite, true, true));
        AddSousAction(new ViderListeChamp(_reportVM, _reportVM.ListeChampsLignes, true, true));
        AddSousAction(new ViderListeChamp(_reportVM, _reportVM.ListeChampsListeDeroulante, true, true));
        AddSousAction(new ViderListeChamp(_reportVM, _reportVM.ListeChampsCellules, true, true));
        AddSousAction(new ViderListeChamp(_reportVM, _reportVM.ListeChampsListing, true, true));
        AddSousAction(new ViderListeChamp(_reportVM, _reportVM.ListeChampsRuptures, true, true));
        AddSousAction(new ViderListeChamp(_reportVM, _reportVM.ListeChampsSegments, true, true));
        AddSousAction(new ViderListeChamp(_reportVM, _reportVM.SeuilBas, true, true));
        AddSousAction(new ViderListeChamp(_reportVM, _reportVM.SeuilHaut, true, true));
        AddSousAction(new ViderListeChamp(_reportVM, _reportVM.ListeChampsIndicateursChoroplethe, true, true));
        AddSousAction(new ViderListeChamp(_reportVM, _reportVM.ListeChampsIndicateursMarqueur, true, true));
        AddSousAction(new ViderListeChamp(_reportVM, _reportVM.ListeChampsIndicateursInfobulle, true, true));

        // The builder's preferences decide which totals the emptied report starts with.
        var preference = reportVM.BuilderDC.Preference;

        // A listing report gets a single Listing total. A report that is not a listing gets two
        // totals, one for rows and one for columns.
        if (reportVM.IsListing)
        {
            var proprieteTotal = new ProprieteTotalVM(new(EnumTypeTotal.Listing), true, reportVM, true);

            // A Sum total is added only when the preferences ask for listing totals. Otherwise the
            // total property starts with no totals.
            if (preference.IsAjouterTotauxListing)
            {
                var totalIni = new Total(ProprieteTotal.GetLibelle(EnumAgregation.Sum, false));
                proprieteTotal.Totaux.Add(new TotalVM(_reportVM.ObjetBinded, null, totalIni, false, true, true, null));
            }

            // The position comes from the listing total preferences, and sparklines are turned off
            // before the total is registered as a sub-action.
            proprieteTotal.PositionTotal = preference.ProprieteListing.ProprieteTotalListing.PositionTotal;
            proprieteTotal.IsSansSparkLine = true;
            AddSousAction(new ReportTotalsUndoAction(proprieteTotal, true, true, reportVM));
        }
        else
        {
            // The row total for a crosstab, created with false as the second ProprieteTotalVM
            // argument and true as the last.
            var proprieteTotal = new ProprieteTotalVM(new(EnumTypeTotal.TotalTableauCroisePleinLigne), false, reportVM, true);

            if (preference.IsAjouterTotauxEnLigne)
            {
                var totalIni = new Total(ProprieteTotal.GetLibelle(EnumAgregation.Sum, false));
                proprieteTotal.Totaux.Add(new TotalVM(_reportVM.ObjetBinded, null, totalIni, false, false, true, null));
            }

            proprieteTotal.PositionTotal = preference.ProprieteTableauCroise.ProprieteTotalEnLigne.PositionTotal;
            proprieteTotal.IsSansSparkLine = true;
            AddSousAction(new ReportTotalsUndoAction(proprieteTotal, false, true, reportVM));

            // The column total differs from the row total in its type, in the last
            // ProprieteTotalVM argument, and in the third ReportTotalsUndoAction argument, which
            // are all false here.
            var totalEnColonne = new ProprieteTotalVM(new(EnumTypeTotal.TotalTableauCroisePleinColonne), false, reportVM, false);

            if (preference.IsAjouterTotauxEnLigne)
            {
                var totalIni2 = new Total(ProprieteTotal.GetLibelle(EnumAgregation.Sum, false));
                totalEnColonne.Totaux.Add(new TotalVM(_reportVM.ObjetBinded, null, totalIni2, false, false, false, null));
            }

            totalEnColonne.PositionTotal = preference.ProprieteTableauCroise.ProprieteTotalEnLigne.PositionTotal;
            totalEnColonne.IsSansSparkLine = true;
            AddSousAction(new ReportTotalsUndoAction(totalEnColonne, false, false, reportVM));
        }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Clears the formula, then sets the bound title text to empty in the title's current language.
    /// </summary>
    protected override void InternalDo()
    {
        _reportVM.TitreFormule.Formule = string.Empty;
        _reportVM.ObjetBinded.ProprieteGenerale.TitreReport.SetTexte(string.Empty, _reportVM.ObjetBinded.ProprieteGenerale.TitreReport.Langue, _reportVM.ObjetBinded);
    }

    /// <summary>
    /// The saved formula string is written both to TitreFormule and to the title text, in the
    /// title's current language.
    /// </summary>
    protected override void InternalUnDo()
    {
        _reportVM.TitreFormule.Formule = _formule;
        _reportVM.ObjetBinded.ProprieteGenerale.TitreReport.SetTexte(_formule, _reportVM.ObjetBinded.ProprieteGenerale.TitreReport.Langue, _reportVM.ObjetBinded);
    }

    /// <summary>
    /// Returns true if any list is non-empty, if the title formula is non-empty, or, only when
    /// filters are included, if either filter group has entries. For example, with every list
    /// empty, the flag false and non-empty filters, the result is false.
    /// </summary>
    protected override bool InternalIsUtile()
    {
        var result = false;

        if (_isVidageFiltreEgalementAInclure)
        {
            result = _reportVM.FiltreWhereBuilder.FiltreGroupe.Liste.Any() || _reportVM.FiltreHavingBuilder.FiltreGroupe.Liste.Any();
        }

        return _reportVM.ListeChampsCellules.Any()
            || _reportVM.ListeChampsColonnes.Any()
            || _reportVM.ListeChampsIndicateurs.Any()
            || _reportVM.ListeChampsIndicateursGraphiques.Any()
            || _reportVM.ListeChampsIndicateursGraphiquesSecondaires.Any()
            || _reportVM.ListeChampsIndicateursGraphiquesTertiaires.Any()
            || _reportVM.ListeChampsInvite.Any()
            || _reportVM.ListeChampsLignes.Any()
            || _reportVM.ListeChampsListeDeroulante.Any()
            || _reportVM.ListeChampsCellules.Any()
            || _reportVM.ListeChampsListing.Any()
            || _reportVM.ListeChampsRuptures.Any()
            || _reportVM.ListeChampsSegments.Any()
            || _reportVM.SeuilBas.Any()
            || _reportVM.SeuilHaut.Any()
            || _reportVM.ListeChampsIndicateursChoroplethe.Any()
            || _reportVM.ListeChampsIndicateursMarqueur.Any()
            || _reportVM.ListeChampsIndicateursInfobulle.Any()
            || result
            || !string.IsNullOrEmpty(_reportVM.TitreFormule.Formule);
    }

    public override string GetLibelle()
    {
        return global::MyTranslation.FW.Traduction.rs_ViderReport;
    }

    #endregion
}
