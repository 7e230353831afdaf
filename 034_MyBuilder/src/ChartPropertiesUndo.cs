/*
 * Records one undoable edit of the chart settings stored in the builder preference. The
 * constructor snapshots each setting twice: the "original" value from the preference and the
 * "final" value from the chart dialog's data context. It also attaches a sub-action that converts
 * the dialog's format colours into the preference. InternalDo writes every final value back into
 * the preference, and InternalUnDo writes every original value back. InternalIsUtile tells the
 * undo stack whether anything changed at all, using a small tolerance for the floating-point
 * proportion.
 */
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.MyPreference.Classe;
using MyBuilder.RUI.MyPreference.Vue;
using MyBuilder.RUI.VueModele;
using GalroVik.RUI.VueModele;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyOffice.FW.FW.Classe;
using MyTableur.FW.FW.MyEnum;
using MyTranslation.FW;
using System;

internal sealed class ChartPropertiesUndo : UndoRedoBase
{
    #region field

    /// <summary>
    /// The preference that both Do and UnDo write into; the snapshots below are read from it only
    /// once, in the constructor.
    /// </summary>
    private readonly PreferenceBuilder _preference;

    /// <summary>
    /// Each Originale/Finale pair holds the preference value before the edit and the value chosen
    /// in the dialog; all are readonly, so repeated Do/UnDo always replays the same values.
    /// </summary>
    private readonly bool _isExecuterAvecGrapheOriginal;

    private readonly bool _isExecuterAvecGrapheFinale;

    private readonly EnumPositionGraphique _positionGrapheOriginale;

    private readonly EnumPositionGraphique _positionGrapheFinale;

    private readonly EnumPositionTitreGraphique _positionTitreGrapheOriginale;

    private readonly EnumPositionTitreGraphique _positionTitreGrapheFinale;

    private readonly bool _isSeparationAvecTitreReportOriginale;

    private readonly bool _isSeparationAvecTitreReportFinale;

    private readonly EnumPositionLegendeGraphique _positionLegendeGrapheOriginale;

    private readonly EnumPositionLegendeGraphique _positionLegendeGrapheFinale;

    private readonly int _hauteurGrapheOriginale;

    private readonly int _hauteurGrapheFinale;

    private readonly int _largeurGrapheOriginale;

    private readonly int _largeurGrapheFinale;

    private readonly bool _isCalculerAutomatiquementLargeurGrapheOriginale;

    private readonly bool _isCalculerAutomatiquementLargeurGrapheFinale;

    private readonly bool _isConserverProportionOriginale;

    private readonly bool _isConserverProportionFinale;

    /// <summary>
    /// The width-to-height ratio, compared with a tolerance rather than exact equality in
    /// InternalIsUtile.
    /// </summary>
    private readonly double _proportionOriginale;

    private readonly double _proportionFinale;

    private readonly bool _isAbcisseColonneGrapheOriginale;

    private readonly bool _isAbcisseColonneGrapheFinale;

    private readonly EnumTypeGraphique _typeGrapheOriginale;

    private readonly EnumTypeGraphique _typeGrapheFinale;
    #endregion

    #region ctor


    /// <summary>
    /// Must be built before the dialog's values are applied, because the "original" half is read
    /// from the preference at this moment.
    /// </summary>
    public ChartPropertiesUndo(ProprieteGraphiqueDC graphique, PreferenceBuilder preference)
    {
        _preference = preference;

        _isExecuterAvecGrapheOriginal = preference.ProprieteGraphique.IsExecuterAvecGraphe;
        _isExecuterAvecGrapheFinale = graphique.GetIsExecuterAvecGraphe();

        _positionGrapheOriginale = preference.ProprieteGraphique.PositionGraphe;
        _positionGrapheFinale = graphique.SelectedPosition.Valeur;

        _positionTitreGrapheOriginale = preference.ProprieteGraphique.PositionTitreGraphe;
        _positionTitreGrapheFinale = graphique.SelectedNommablePositionTitre.Valeur;

        _isSeparationAvecTitreReportOriginale = preference.ProprieteGraphique.IsSeparationAvecTitreReport;
        _isSeparationAvecTitreReportFinale = graphique.IsSeparationAvecTitreReport;

        _positionLegendeGrapheOriginale = preference.ProprieteGraphique.PositionLegendeGraphe;
        _positionLegendeGrapheFinale = graphique.SelectedPositionLegende.Valeur;

        _hauteurGrapheOriginale = preference.ProprieteGraphique.HauteurGraphe;
        _hauteurGrapheFinale = graphique.Hauteur;

        _largeurGrapheOriginale = preference.ProprieteGraphique.LargeurGraphe;
        _largeurGrapheFinale = graphique.Largeur;

        _isCalculerAutomatiquementLargeurGrapheOriginale = preference.ProprieteGraphique.IsAjusterTaille;
        _isCalculerAutomatiquementLargeurGrapheFinale = graphique.IsAjusterTaille;

        _isConserverProportionOriginale = preference.ProprieteGraphique.IsConserverProportion;
        _isConserverProportionFinale = graphique.IsConserverProportion;

        _proportionOriginale = preference.ProprieteGraphique.Proportion;
        _proportionFinale = graphique.GetProportion();

        _isAbcisseColonneGrapheOriginale = preference.ProprieteGraphique.IsAbscisseColonneGraphe;
        _isAbcisseColonneGrapheFinale = graphique.IsAbscisseColonne;

        _typeGrapheOriginale = preference.ProprieteGraphique.TypeGraphe;
        _typeGrapheFinale = graphique.SelectedTypeGraphique.Item;


        // Colour settings are not snapshotted here; they are handled by this sub-action, which
        // receives the dialog's format and the preference's chart properties.
        AddSousAction(new ColorConverter(graphique.Format, _preference.ProprieteGraphique));
    }
    #endregion

    #region overLoad

    protected override void InternalDo()
    {
        _preference.ProprieteGraphique.IsExecuterAvecGraphe = _isExecuterAvecGrapheFinale;
        _preference.ProprieteGraphique.TypeGraphe = _typeGrapheFinale;
        _preference.ProprieteGraphique.PositionGraphe = _positionGrapheFinale;
        _preference.ProprieteGraphique.PositionTitreGraphe = _positionTitreGrapheFinale;
        _preference.ProprieteGraphique.PositionLegendeGraphe = _positionLegendeGrapheFinale;
        // Keep-proportion is switched off before height and width are written and only set to its
        // target value afterwards, so the size is always written with the flag off; keep this
        // order in both Do and UnDo.
        _preference.ProprieteGraphique.IsConserverProportion = false;
        _preference.ProprieteGraphique.HauteurGraphe = _hauteurGrapheFinale;
        _preference.ProprieteGraphique.LargeurGraphe = _largeurGrapheFinale;
        _preference.ProprieteGraphique.IsAjusterTaille = _isCalculerAutomatiquementLargeurGrapheFinale;
        _preference.ProprieteGraphique.IsConserverProportion = _isConserverProportionFinale;
        _preference.ProprieteGraphique.IsAbscisseColonneGraphe = _isAbcisseColonneGrapheFinale;
        _preference.ProprieteGraphique.IsSeparationAvecTitreReport = _isSeparationAvecTitreReportFinale;
        // Proportion is written last, after keep-proportion has its final value.
        _preference.ProprieteGraphique.Proportion = _proportionFinale;
    }

    protected override void InternalUnDo()
    {
        _preference.ProprieteGraphique.IsExecuterAvecGraphe = _isExecuterAvecGrapheOriginal;
        _preference.ProprieteGraphique.TypeGraphe = _typeGrapheOriginale;
        _preference.ProprieteGraphique.PositionGraphe = _positionGrapheOriginale;
        _preference.ProprieteGraphique.PositionTitreGraphe = _positionTitreGrapheOriginale;
        _preference.ProprieteGraphique.PositionLegendeGraphe = _positionLegendeGrapheOriginale;
        _preference.ProprieteGraphique.IsConserverProportion = false;
        _preference.ProprieteGraphique.HauteurGraphe = _hauteurGrapheOriginale;
        _preference.ProprieteGraphique.LargeurGraphe = _largeurGrapheOriginale;
        _preference.ProprieteGraphique.IsAjusterTaille = _isCalculerAutomatiquementLargeurGrapheOriginale;
        _preference.ProprieteGraphique.IsConserverProportion = _isConserverProportionOriginale;
        _preference.ProprieteGraphique.IsAbscisseColonneGraphe = _isAbcisseColonneGrapheOriginale;
        _preference.ProprieteGraphique.IsSeparationAvecTitreReport = _isSeparationAvecTitreReportOriginale;
        // Mirrors InternalDo step for step with the original values, including clearing
        // keep-proportion first.
        _preference.ProprieteGraphique.Proportion = _proportionOriginale;
    }

    /// <summary>
    /// Returns true as soon as any captured pair differs; the checks only short-circuit, so their
    /// order doesn't change the result. Only the scalar settings captured here are compared.
    /// </summary>
    protected override bool InternalIsUtile()
    {
        if (_isExecuterAvecGrapheOriginal != _isExecuterAvecGrapheFinale)
        {
            return true;
        }
        if (_typeGrapheOriginale != _typeGrapheFinale)
        {
            return true;
        }
        if (_positionGrapheOriginale != _positionGrapheFinale)
        {
            return true;
        }

        if (_positionTitreGrapheOriginale != _positionTitreGrapheFinale)
        {
            return true;
        }

        if (_positionLegendeGrapheOriginale != _positionLegendeGrapheFinale)
        {
            return true;
        }

        if (_hauteurGrapheOriginale != _hauteurGrapheFinale)
        {
            return true;
        }

        if (_largeurGrapheOriginale != _largeurGrapheFinale)
        {
            return true;
        }

        if (_isCalculerAutomatiquementLargeurGrapheOriginale != _isCalculerAutomatiquementLargeurGrapheFinale)
        {
            return true;
        }

        if (_isConserverProportionOriginale != _isConserverProportionFinale)
        {
            return true;
        }

        if (_isAbcisseColonneGrapheOriginale != _isAbcisseColonneGrapheFinale)
        {
            return true;
        }

        // Proportions closer than 0.001 count as unchanged, e.g. 1.3333 and 1.3335 differ by
        // 0.0002 and are equal here, while 1.333 and 1.5 are not.
        if (Math.Abs(_proportionOriginale - _proportionFinale) > 0.001)
        {
            return true;
        }

        if (_isSeparationAvecTitreReportOriginale != _isSeparationAvecTitreReportFinale)
        {
            return true;
        }

        return false;
    }

    public override string GetLibelle()
    {
        // This action has an empty label.
        return string.Empty;
    }
    #endregion
}
