/*
 * Records one edit of a report's chart settings so it can be done and undone. The constructor
 * takes two snapshots of every setting: the old values from the report's bound model and the new
 * values from the edited source. It also adds the source's format change as a sub-action.
 * InternalDo and InternalUnDo push one snapshot or the other onto the report's chart view model,
 * writing each setting only when it differs from the current one. The post steps refresh the
 * indicator fields, rerun the report rules and recompute the chart's validity, and InternalIsUtile
 * tells whether the edit changed anything.
 */
#region

using System;
using System.Linq;
using MyBuilder.BI.BI.Classe;
using MyBuilder.RUI.VueModele;
using MyKernel.RUI.UndoRedo;

#endregion

internal sealed partial class GraphiqueUndoRedo : UndoRedoBase
{
    #region Membres

    #region Prive

    /// <summary>
    /// Report whose bound model is read at construction and whose chart view model is modified by
    /// Do and Undo.
    /// </summary>
    private readonly ReportVM _ReportVM;

    /// <summary>
    /// Each setting is held as an old and new pair: the old value comes from the report model at
    /// construction and the new value from the edited source.
    /// </summary>
    private readonly bool _AncienneIsExecuterAvecGraphe;
    private readonly bool _NouvelleIsExecuterAvecGraphe;

    private readonly MyTableur.FW.FW.MyEnum.EnumPositionGraphique _AnciennePositionGrapheEnum;
    private readonly MyTableur.FW.FW.MyEnum.EnumPositionGraphique _NouvellePositionGrapheEnum;

    private readonly MyTableur.FW.FW.MyEnum.EnumPositionTitreGraphique _AnciennePositionTitreGraphiqueEnum;
    private readonly MyTableur.FW.FW.MyEnum.EnumPositionTitreGraphique _NouvellePositionTitreGraphiqueEnum;

    private readonly string _AncienTitreGraphe;
    private readonly string _NouveauTitreGraphe;

    private readonly bool _AncienIsSeparationAvecTitreReport;
    private readonly bool _NouvelleIsSeparationAvecTitreReport;

    private readonly MyTableur.FW.FW.MyEnum.EnumPositionLegendeGraphique _AncienPositionLegendeGrapheEnum;
    private readonly MyTableur.FW.FW.MyEnum.EnumPositionLegendeGraphique _NouvellePositionLegendeGrapheEnum;

    private readonly int _AncienHauteurGraphe;
    private readonly int _NouvelleHauteurGraphe;

    private readonly int _AncienLargeurGraphe;
    private readonly int _NouvelleLargeurGraphe;

    private readonly bool _AncienIsAjusterTaille;
    private readonly bool _NouvelleIsAjusterTaille;

    private readonly bool _AncienIsConserverProportion;
    private readonly bool _NouvelleIsConserverProportion;

    private readonly double _AncienProportion;
    private readonly double _NouvelleProportion;

    private readonly bool _AncienIsAbscisseColonne;
    private readonly bool _NouvelleIsAbscisseColonne;

    private readonly MyTableur.FW.FW.MyEnum.EnumTypeGraphique _AncienTypeGrapheEnum;
    private readonly MyTableur.FW.FW.MyEnum.EnumTypeGraphique _NouvelleTypeGrapheEnum;

    private readonly System.Collections.Generic.List<SurchargeSerieVM> _NouvelleSurcharges;
    private readonly System.Collections.Generic.List<SurchargeSerie> _AncienneSurcharges;

    #endregion

    #endregion

    #region Constructeur

    public GraphiqueUndoRedo(ProprieteGraphiqueDC source, ReportVM reportVM)
    {
        _ReportVM = reportVM;

        _AncienneIsExecuterAvecGraphe = reportVM.ObjetBinded.ProprieteGraphique.IsExecuterAvecGraphe;
        _NouvelleIsExecuterAvecGraphe = source.GetIsExecuterAvecGraphe();

        _AnciennePositionGrapheEnum = reportVM.ObjetBinded.ProprieteGraphique.PositionGraphe;
        _NouvellePositionGrapheEnum = source.SelectedPosition.Valeur;

        _AnciennePositionTitreGraphiqueEnum = reportVM.ObjetBinded.ProprieteGraphique.PositionTitreGraphe;
        _NouvellePositionTitreGraphiqueEnum = source.SelectedNommablePositionTitre.Valeur;

        _AncienTitreGraphe = reportVM.ObjetBinded.ProprieteGraphique.TitreGraphe;
        _NouveauTitreGraphe = source.TitreGraphe;

        _AncienIsSeparationAvecTitreReport = reportVM.ObjetBinded.ProprieteGraphique.IsSeparationAvecTitreReport;
        _NouvelleIsSeparationAvecTitreReport = source.IsSeparationAvecTitreReport;

        _AncienPositionLegendeGrapheEnum = reportVM.ObjetBinded.ProprieteGraphique.PositionLegendeGraphe;
        _NouvellePositionLegendeGrapheEnum = source.SelectedPositionLegende.Valeur;

        _AncienHauteurGraphe = reportVM.ObjetBinded.ProprieteGraphique.HauteurGraphe;
        _NouvelleHauteurGraphe = source.Hauteur;

        _AncienLargeurGraphe = reportVM.ObjetBinded.ProprieteGraphique.LargeurGraphe;
        _NouvelleLargeurGraphe = source.Largeur;

        _AncienIsAjusterTaille = reportVM.ObjetBinded.ProprieteGraphique.IsAjusterTaille;
        _NouvelleIsAjusterTaille = source.IsAjusterTaille;

        _AncienIsConserverProportion = reportVM.ObjetBinded.ProprieteGraphique.IsConserverProportion;
        _NouvelleIsConserverProportion = source.IsConserverProportion;

        _AncienProportion = reportVM.ObjetBinded.ProprieteGraphique.Proportion;
        _NouvelleProportion = source.GetProportion();

        _AncienIsAbscisseColonne = reportVM.ObjetBinded.ProprieteGraphique.IsAbscisseColonneGraphe;
        _NouvelleIsAbscisseColonne = source.IsAbscisseColonne;

        _AncienTypeGrapheEnum = reportVM.ObjetBinded.ProprieteGraphique.TypeGraphe;

        // A COCKPIT chart keeps its type and any type selected in the source is ignored. So with
        // COCKPIT as the current type, both old and new are COCKPIT, and the type alone never
        // makes the action useful.
        if (reportVM.ObjetBinded.ProprieteGraphique.TypeGraphe == MyTableur.FW.FW.MyEnum.EnumTypeGraphique.COCKPIT)
        {
            _NouvelleTypeGrapheEnum = MyTableur.FW.FW.MyEnum.EnumTypeGraphique.COCKPIT;
        }
        else
        {
            _NouvelleTypeGrapheEnum = source.SelectedTypeGraphique.Item;
        }

        // Both override collections are taken into new lists, so later additions or removals in
        // the model's list or the source's collection do not change the snapshot's membership.
        _AncienneSurcharges = reportVM.ObjetBinded.ProprieteGraphique.SurchargeSerie.Select(x => x).ToList();
        _NouvelleSurcharges = source.SurchargeSeries.ToList();


        // The format change is built by the source's Format and attached as a sub-action of this
        // one.
        AddSousAction(source.Format.CreerUndoRedoPourModification());
    }

    #endregion

    #region Methodes

    #region Prive

    protected override void InternalDo()
    {
        // Each setting is written only when it differs from the current value, so setters of
        // unchanged settings never run.
        if (_ReportVM.ProprieteGraphique.IsActiverGraphique != _NouvelleIsExecuterAvecGraphe)
        {
            _ReportVM.ProprieteGraphique.IsActiverGraphique = _NouvelleIsExecuterAvecGraphe;
        }

        if (_ReportVM.ProprieteGraphique.SelectedTypeGraphique != _NouvelleTypeGrapheEnum)
        {
            _ReportVM.ProprieteGraphique.SelectedTypeGraphique = _NouvelleTypeGrapheEnum;
        }

        if (_ReportVM.ProprieteGraphique.Position.Valeur != _NouvellePositionGrapheEnum)
        {
            // The position is applied by picking the matching entry from Positions; First throws
            // if no entry carries the stored value.
            _ReportVM.ProprieteGraphique.Position = _ReportVM.ProprieteGraphique.Positions.First(x => x.Valeur == _NouvellePositionGrapheEnum);
        }

        if (_ReportVM.ProprieteGraphique.SelectedPositionLegende != _NouvellePositionLegendeGrapheEnum)
        {
            _ReportVM.ProprieteGraphique.SelectedPositionLegende = _NouvellePositionLegendeGrapheEnum;
        }

        // Called on every Do before height and width are written, whether or not either of them
        // changes.
        _ReportVM.ProprieteGraphique.ChangementElementDimensionnement(false);

        if (_ReportVM.ProprieteGraphique.Hauteur != _NouvelleHauteurGraphe)
        {
            _ReportVM.ProprieteGraphique.Hauteur = _NouvelleHauteurGraphe;
        }

        if (_ReportVM.ProprieteGraphique.Largeur != _NouvelleLargeurGraphe)
        {
            _ReportVM.ProprieteGraphique.Largeur = _NouvelleLargeurGraphe;
        }

        if (_ReportVM.ProprieteGraphique.IsAjusterTaille != _NouvelleIsAjusterTaille)
        {
            _ReportVM.ProprieteGraphique.IsAjusterTaille = _NouvelleIsAjusterTaille;
        }

        if (_ReportVM.ProprieteGraphique.IsConserverProportion != _NouvelleIsConserverProportion)
        {
            _ReportVM.ProprieteGraphique.IsConserverProportion = _NouvelleIsConserverProportion;
        }

        if (_ReportVM.ProprieteGraphique.IsAbscisseColonne != _NouvelleIsAbscisseColonne)
        {
            _ReportVM.ProprieteGraphique.IsAbscisseColonne = _NouvelleIsAbscisseColonne;
        }

        if (_ReportVM.ProprieteGraphique.SelectedTypeGraphique != _NouvelleTypeGrapheEnum)
        {
            _ReportVM.ProprieteGraphique.SelectedTypeGraphique = _NouvelleTypeGrapheEnum;
        }

        if (_ReportVM.ProprieteGraphique.SelectedPositionTitre != _NouvellePositionTitreGraphiqueEnum)
        {
            _ReportVM.ProprieteGraphique.SelectedPositionTitre = _NouvellePositionTitreGraphiqueEnum;
        }

        // The separation flag is written before the title block because that block reads the flag
        // back from the model.
        if (_ReportVM.ProprieteGraphique.ObjetBinded.IsSeparationAvecTitreReport != _NouvelleIsSeparationAvecTitreReport)
        {
            _ReportVM.ProprieteGraphique.ObjetBinded.IsSeparationAvecTitreReport = _NouvelleIsSeparationAvecTitreReport;
        }

        // The title follows the flag just written: with separation on, the new title is set; with
        // it off, any title is cleared to empty, so a title recorded while separation is off is
        // not kept on the model.
        if (_ReportVM.ProprieteGraphique.ObjetBinded.IsSeparationAvecTitreReport)
        {
            if (_ReportVM.ProprieteGraphique.ObjetBinded.TitreGraphe != _NouveauTitreGraphe)
            {
                _ReportVM.ProprieteGraphique.ObjetBinded.TitreGraphe = _NouveauTitreGraphe;
            }
        }
        else
        {
            if (!String.IsNullOrEmpty(_ReportVM.ProprieteGraphique.ObjetBinded.TitreGraphe))
            {
                _ReportVM.ProprieteGraphique.ObjetBinded.TitreGraphe = String.Empty;
            }
        }

        // Proportions are compared with a 0.001 tolerance: 1.5 against 1.5004 differs by 0.0004
        // and writes nothing, while 1.5 against 1.502 writes 1.502.
        if (Math.Abs(_ReportVM.ObjetBinded.ProprieteGraphique.Proportion - _NouvelleProportion) > .001)
        {
            _ReportVM.ProprieteGraphique.ObjetBinded.Proportion = _NouvelleProportion;
        }

        // On Do the overrides are brought into the model's existing list from the view-model
        // snapshot, while Undo assigns the old snapshot list as a whole.
        Mettre_a_jour_les_surcharges(_ReportVM.ObjetBinded.ProprieteGraphique.SurchargeSerie, _NouvelleSurcharges);
    }

    /// <summary>
    /// Mirror of InternalDo with the old values, in the same order, including the position lookup,
    /// the title rule and the proportion tolerance.
    /// </summary>
    protected override void InternalUnDo()
    {
        if (_ReportVM.ProprieteGraphique.IsActiverGraphique != _AncienneIsExecuterAvecGraphe)
        {
            _ReportVM.ProprieteGraphique.IsActiverGraphique = _AncienneIsExecuterAvecGraphe;
        }

        if (_ReportVM.ProprieteGraphique.SelectedTypeGraphique != _AncienTypeGrapheEnum)
        {
            _ReportVM.ProprieteGraphique.SelectedTypeGraphique = _AncienTypeGrapheEnum;
        }

        if (_ReportVM.ProprieteGraphique.Position.Valeur != _AnciennePositionGrapheEnum)
        {
            _ReportVM.ProprieteGraphique.Position = _ReportVM.ProprieteGraphique.Positions.First(x => x.Valeur == _AnciennePositionGrapheEnum);
        }

        if (_ReportVM.ProprieteGraphique.SelectedPositionLegende != _AncienPositionLegendeGrapheEnum)
        {
            _ReportVM.ProprieteGraphique.SelectedPositionLegende = _AncienPositionLegendeGrapheEnum;
        }

        _ReportVM.ProprieteGraphique.ChangementElementDimensionnement(false);

        if (_ReportVM.ProprieteGraphique.Hauteur != _AncienHauteurGraphe)
        {
            _ReportVM.ProprieteGraphique.Hauteur = _AncienHauteurGraphe;
        }

        if (_ReportVM.ProprieteGraphique.Largeur != _AncienLargeurGraphe)
        {
            _ReportVM.ProprieteGraphique.Largeur = _AncienLargeurGraphe;
        }

        if (_ReportVM.ProprieteGraphique.IsAjusterTaille != _AncienIsAjusterTaille)
        {
            _ReportVM.ProprieteGraphique.IsAjusterTaille = _AncienIsAjusterTaille;
        }

        if (_ReportVM.ProprieteGraphique.IsConserverProportion != _AncienIsConserverProportion)
        {
            _ReportVM.ProprieteGraphique.IsConserverProportion = _AncienIsConserverProportion;
        }

        if (_ReportVM.ProprieteGraphique.IsAbscisseColonne != _AncienIsAbscisseColonne)
        {
            _ReportVM.ProprieteGraphique.IsAbscisseColonne = _AncienIsAbscisseColonne;
        }

        if (_ReportVM.ProprieteGraphique.SelectedTypeGraphique != _AncienTypeGrapheEnum)
        {
            _ReportVM.ProprieteGraphique.SelectedTypeGraphique = _AncienTypeGrapheEnum;
        }

        if (_ReportVM.ProprieteGraphique.SelectedPositionTitre != _AnciennePositionTitreGraphiqueEnum)
        {
            _ReportVM.ProprieteGraphique.SelectedPositionTitre = _AnciennePositionTitreGraphiqueEnum;
        }

        if (_ReportVM.ProprieteGraphique.ObjetBinded.IsSeparationAvecTitreReport != _AncienIsSeparationAvecTitreReport)
        {
            _ReportVM.ProprieteGraphique.ObjetBinded.IsSeparationAvecTitreReport = _AncienIsSeparationAvecTitreReport;
        }

        // As in Do, when the restored flag is off the old title is not written back and the
        // current title is cleared.
        if (_ReportVM.ProprieteGraphique.ObjetBinded.IsSeparationAvecTitreReport)
        {
            if (_ReportVM.ProprieteGraphique.ObjetBinded.TitreGraphe != _AncienTitreGraphe)
            {
                _ReportVM.ProprieteGraphique.ObjetBinded.TitreGraphe = _AncienTitreGraphe;
            }
        }
        else
        {
            if (!String.IsNullOrEmpty(_ReportVM.ProprieteGraphique.ObjetBinded.TitreGraphe))
            {
                _ReportVM.ProprieteGraphique.ObjetBinded.TitreGraphe = String.Empty;
            }
        }

        if (Math.Abs(_ReportVM.ObjetBinded.ProprieteGraphique.Proportion - _AncienProportion) > .001)
        {
            _ReportVM.ProprieteGraphique.ObjetBinded.Proportion = _AncienProportion;
        }

        // Restores the overrides by assigning the whole list taken at construction rather than
        // updating entries one by one.
        _ReportVM.ObjetBinded.ProprieteGraphique.SurchargeSerie = _AncienneSurcharges;
    }

    /// <summary>
    /// After the base step, every indicator field re-notifies its secondary-axis state, the rule
    /// sets from GetReportKwRules and GetReportDossierRules are re-verified, and the chart's
    /// IsRespected is recomputed last.
    /// </summary>
    protected override void InternalPostDo()
    {
        base.InternalPostDo();

        foreach (ChampReportVM champReportVM in _ReportVM.ListeChampsIndicateurs)
        {
            champReportVM.NotifierAxeSecondaire();
        }

        _ReportVM.GetReportKwRules().Verifier();
        _ReportVM.GetReportDossierRules().Verifier();

        _ReportVM.ProprieteGraphique.MettreAJourIsRespected();
    }

    /// <summary>
    /// Same refresh as after Do, since undo touches the same settings.
    /// </summary>
    protected override void InternalPostUnDo()
    {
        base.InternalPostUnDo();

        foreach (ChampReportVM champReportVM in _ReportVM.ListeChampsIndicateurs)
        {
            champReportVM.NotifierAxeSecondaire();
        }

        _ReportVM.GetReportKwRules().Verifier();
        _ReportVM.GetReportDossierRules().Verifier();

        _ReportVM.ProprieteGraphique.MettreAJourIsRespected();
    }

    /// <summary>
    /// Returns true at the first setting whose old and new values differ and returns false only
    /// when every one matches.
    /// </summary>
    protected override bool InternalIsUtile()
    {
        if (_AncienneIsExecuterAvecGraphe != _NouvelleIsExecuterAvecGraphe)
        {
            return true;
        }

        if (_AncienTypeGrapheEnum != _NouvelleTypeGrapheEnum)
        {
            return true;
        }

        if (_AnciennePositionGrapheEnum != _NouvellePositionGrapheEnum)
        {
            return true;
        }

        if (_AnciennePositionTitreGraphiqueEnum != _NouvellePositionTitreGraphiqueEnum)
        {
            return true;
        }

        if (_AncienTitreGraphe != _NouveauTitreGraphe)
        {
            return true;
        }

        if (_AncienPositionLegendeGrapheEnum != _NouvellePositionLegendeGrapheEnum)
        {
            return true;
        }

        if (_AncienHauteurGraphe != _NouvelleHauteurGraphe)
        {
            return true;
        }

        if (_AncienLargeurGraphe != _NouvelleLargeurGraphe)
        {
            return true;
        }

        if (_AncienIsAjusterTaille != _NouvelleIsAjusterTaille)
        {
            return true;
        }

        if (_AncienIsConserverProportion != _NouvelleIsConserverProportion)
        {
            return true;
        }

        if (_AncienIsAbscisseColonne != _NouvelleIsAbscisseColonne)
        {
            return true;
        }

        // Same 0.001 tolerance as Do and Undo, so a proportion that moves by less than that does
        // not make the action useful.
        if (Math.Abs(_AncienProportion - _NouvelleProportion) > .001)
        {
            return true;
        }

        if (_AncienIsSeparationAvecTitreReport != _NouvelleIsSeparationAvecTitreReport)
        {
            return true;
        }

        // Differing counts are a change; equal counts let the loop index both lists without going
        // out of range, and two empty lists skip the loop.
        if (_AncienneSurcharges.Count != _NouvelleSurcharges.Count)
        {
            return true;
        }

        // Overrides are paired by index, so the same overrides in a different order count as a
        // change.
        for (int i = 0; i < _AncienneSurcharges.Count; i++)
        {
            if (_AncienneSurcharges[i].IsCouleurAutomatique != _NouvelleSurcharges[i].IsCouleurAutomatique)
            {
                return true;
            }

            // The view model's colour goes through TrouverLaCouleur before it is compared with the
            // model's colour; the type is compared with the selected item and the secondary axis
            // with GetAxeState().
            if (_AncienneSurcharges[i].Couleur != TrouverLaCouleur(_NouvelleSurcharges[i].Couleur))
            {
                return true;
            }

            if (_AncienneSurcharges[i].Nom != _NouvelleSurcharges[i].Nom)
            {
                return true;
            }

            if (_AncienneSurcharges[i].NomPoint != _NouvelleSurcharges[i].NomPoint)
            {
                return true;
            }

            if (_AncienneSurcharges[i].Type != _NouvelleSurcharges[i].SelectedTypeGraphique.Item)
            {
                return true;
            }

            if (_AncienneSurcharges[i].IsAxeSecondaire != _NouvelleSurcharges[i].GetAxeState())
            {
                return true;
            }
        }

        return false;
    }

    #endregion

    #region Public

    /// <summary>
    /// This action has no label of its own and returns an empty string.
    /// </summary>
    public override string GetLibelle()
    {
        return String.Empty;
    }

    #endregion

    #endregion
}
