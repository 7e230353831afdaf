/*
 * Applies the gauge settings chosen in a report's dialog to that report's gauge as one undoable
 * step. The constructor snapshots each setting twice, the old value from the bound model and the
 * new value from the dialog, always adds a format sub-action and, when proportion is suspended,
 * adds sub-actions hiding some report cells. InternalDo and InternalUnDo walk the same list of
 * settings in the same order and call a setter only when the current value differs from the
 * target. InternalIsUtile reports a change only when some current gauge value differs from its new
 * value.
 */
using System;
using MyBuilder.RUI.VueModele;
using MyKernel.RUI.UndoRedo;
using System.Linq;
using MyBuilder.RUI.VueModele.Helper;
using MyTranslation.FW;

// ReSharper disable InconsistentNaming
/// <summary>
/// UndoRedo sur la modification des propriétés du jauge au niveau du dialogue
/// </summary>
internal sealed class ReportGaugeUndoRedo : UndoRedoBase
{
    #region Fields

    /// <summary>
    /// Report whose gauge is read through ObjetBinded.ProprieteJauge for the old values and written
    /// through the ProprieteJauge setters in Do and Undo.
    /// </summary>
    private readonly ReportVM m_ReportVM;

    /// <summary>
    /// Each setting is kept as an Old/New pair fixed at construction; Do applies the New member and
    /// Undo the Old one, so any edit made between them is overwritten.
    /// </summary>
    private readonly MyTableur.FW.FW.MyEnum.EnumPositionGraphique m_OldPositionJauge;
    private readonly MyTableur.FW.FW.MyEnum.EnumPositionGraphique m_NewPositionJauge;

    private readonly bool m_OldIsActiverJauge;
    private readonly bool m_NewIsActiverJauge;

    private readonly MyTableur.FW.FW.MyEnum.EnumPositionTitreGraphique m_OldPositionTitreJauge;
    private readonly MyTableur.FW.FW.MyEnum.EnumPositionTitreGraphique m_NewPositionTitreJauge;

    private readonly string m_OldTexteTitreJauge;
    private readonly string m_NewTexteTitreJauge;

    private readonly int m_OldHauteurJaugue;
    private readonly int m_NewHauteurJaugue;

    private readonly int m_OldLargeurJaugue;
    private readonly int m_NewLargeurJaugue;

    private readonly bool m_OldIsAjusterTaille;
    private readonly bool m_NewAjusterTaille;

    private readonly bool m_OldIsConserverProportion;
    private readonly bool m_NewIsConserverProportion;

    /// <summary>
    /// Proportion is a double and is compared with a 0.001 tolerance everywhere it is checked.
    /// </summary>
    private readonly double m_OldProportion;
    private readonly double m_NewProportion;

    private readonly MyTableur.FW.FW.MyEnum.EnumTypeJauge m_OldTypeJauge;
    private readonly MyTableur.FW.FW.MyEnum.EnumTypeJauge m_NewTypeJauge;

    private readonly MyTableur.FW.FW.MyEnum.EnumAffichageJauge m_OldAffichage;
    private readonly MyTableur.FW.FW.MyEnum.EnumAffichageJauge m_NewAffichage;

    #endregion

    #region Constructeur

    public ReportGaugeUndoRedo(ProprieteJaugeDC proprieteJaugeDc, ReportVM reportVm)
    {
        m_ReportVM = reportVm;
        // The dialog's format changes become a sub-action, registered before any cell-hiding
        // sub-actions.
        AddSousAction(proprieteJaugeDc.Format.CreerUndoRedoPourModification());

        //position jauge
        m_OldPositionJauge = m_ReportVM.ObjetBinded.ProprieteJauge.PositionGraphe;
        // New values come from the dialog's selections and getters; old values are read from the
        // bound model before anything is applied.
        m_NewPositionJauge = proprieteJaugeDc.SelectedPosition.Valeur;

        //isActiverJauge
        m_OldIsActiverJauge = m_ReportVM.ObjetBinded.ProprieteJauge.IsExecuterAvecGraphe;
        m_NewIsActiverJauge = proprieteJaugeDc.GetExecutesWithGraph();

        //position titreJauge
        m_OldPositionTitreJauge = m_ReportVM.ObjetBinded.ProprieteJauge.PositionTitreGraphe;
        m_NewPositionTitreJauge = proprieteJaugeDc.SelectedNommablePositionTitre.Valeur;

        //texte titreJauge
        m_OldTexteTitreJauge = m_ReportVM.ObjetBinded.ProprieteJauge.TitreGraphe;
        m_NewTexteTitreJauge = proprieteJaugeDc.TitreJauge;

        //HauteurJauge
        m_OldHauteurJaugue = m_ReportVM.ObjetBinded.ProprieteJauge.HauteurGraphe;
        m_NewHauteurJaugue = proprieteJaugeDc.Hauteur;

        //LargeurJauge
        m_OldLargeurJaugue = m_ReportVM.ObjetBinded.ProprieteJauge.LargeurGraphe;
        m_NewLargeurJaugue = proprieteJaugeDc.Largeur;

        //IsAjusterTaille
        m_OldIsAjusterTaille = m_ReportVM.ObjetBinded.ProprieteJauge.IsAjusterTaille;
        m_NewAjusterTaille = proprieteJaugeDc.IsAjusterTaille;

        //IsConserverProportion
        m_OldIsConserverProportion = m_ReportVM.ObjetBinded.ProprieteJauge.IsConserverProportion;
        m_NewIsConserverProportion = proprieteJaugeDc.IsConserverProportion;

        //Proportion
        m_OldProportion = m_ReportVM.ObjetBinded.ProprieteJauge.Proportion;
        m_NewProportion = proprieteJaugeDc.GetProportion();

        //TypeJauge
        m_OldTypeJauge = m_ReportVM.ObjetBinded.ProprieteJauge.TypeJauge;
        m_NewTypeJauge = proprieteJaugeDc.GetTypeJauge();

        //AffichageValeur
        m_OldAffichage = m_ReportVM.ObjetBinded.ProprieteJauge.AffichageValeur;
        m_NewAffichage = proprieteJaugeDc.SelectedAffichage.Valeur;

        //IsVisible des cellules concernées à false
        if (proprieteJaugeDc.GetSuspendProportion())
        {
            // A cell is hidden only when its gauge's type differs from the new gauge type and it is
            // among the cells that the report's gauge uses.
            var listeCellulesAModifier = m_ReportVM.ListeChampsCellules.Where(_ =>
            {
                // A cell keeps its gauge when that gauge already has the new type.
                var sameSelecteur = _.ProprieteJauge.TypeJauge == m_NewTypeJauge;
                // The report's gauge uses its active cells.
                var isCellExistInG = _.IsActif;

                return (!sameSelecteur) && isCellExistInG;
            }).ToList();
            // ToList runs the filter once, so the set of cells is fixed at construction and a cell
            // that changes type or activity later is neither added nor removed.
            foreach (var cellule in listeCellulesAModifier)
            {
                // Each hidden cell gets its own property-change sub-action holding the cell's
                // current visibility as old value and false as new value, so Undo restores each
                // cell's own earlier visibility.
                UndoRedoBase modUr = new ChangerPropriete<ChampReportVM, bool>
                (
                    cellule, (_, isvisible) =>
                    {
                        _.IsChampVisible = isvisible;
                        // The setter raises the change notification itself so bindings on
                        // IsChampVisible see the value on both Do and Undo.
                        _.NotifyPropertyChanged(nameof(_.IsChampVisible));
                    },
                    cellule.IsChampVisible, false, string.Empty, false
                );
                AddSousAction(modUr);
            }
        }
    }

    #endregion

    #region Méthodes redéfinies

    protected override void InternalDo()
    {
        // A setter is called only when the value differs, so settings that did not change are not
        // written again.
        if(m_ReportVM.ProprieteJauge.GetPositionGraphique() != m_NewPositionJauge)
        {
            m_ReportVM.ProprieteJauge.SetPositionGraphique(m_NewPositionJauge);
        }

        if(m_ReportVM.ProprieteJauge.IsActiverJauge != m_NewIsActiverJauge)
        {
            m_ReportVM.ProprieteJauge.IsActiverJauge = m_NewIsActiverJauge;
        }

        if(m_ReportVM.ProprieteJauge.GetPositionTitre() != m_NewPositionTitreJauge)
        {
            m_ReportVM.ProprieteJauge.SetPositionTitre(m_NewPositionTitreJauge);
        }

        if(m_ReportVM.ProprieteJauge.GetTitreGraphe() != m_NewTexteTitreJauge)
        {
            m_ReportVM.ProprieteJauge.SetTitreGraphe(m_NewTexteTitreJauge);
        }
        // Keep-proportion is forced off before height and width are written and set to its target
        // only afterwards, so the sizes are applied while it is off; placing the size setters
        // after the flag's final set would apply them with the target setting instead.
        m_ReportVM.ProprieteJauge.SetIsConserverProportion(false);

        if(m_ReportVM.ProprieteJauge.GetHauteur() != m_NewHauteurJaugue)
        {
            m_ReportVM.ProprieteJauge.SetHauteur(m_NewHauteurJaugue);
        }

        if(m_ReportVM.ProprieteJauge.GetLargeur() != m_NewLargeurJaugue)
        {
            m_ReportVM.ProprieteJauge.SetLargeur(m_NewLargeurJaugue);
        }

        if(m_ReportVM.ProprieteJauge.GetIsAjusterTaille() != m_NewAjusterTaille)
        {
            m_ReportVM.ProprieteJauge.SetIsAjusterTaille(m_NewAjusterTaille);
        }

        // Example: with a target of true, the forced false differs and the flag is set to true;
        // with a target of false, nothing more is done.
        if(m_ReportVM.ProprieteJauge.GetIsConserverProportion() != m_NewIsConserverProportion)
        {
            m_ReportVM.ProprieteJauge.SetIsConserverProportion(m_NewIsConserverProportion);
        }

        if(m_ReportVM.ProprieteJauge.GetTypeJauge() != m_NewTypeJauge)
        {
            m_ReportVM.ProprieteJauge.SetTypeJauge(m_NewTypeJauge);
        }

        if(m_ReportVM.ProprieteJauge.GetAffichageValeur() != m_NewAffichage)
        {
            m_ReportVM.ProprieteJauge.SetAffichageValeur(m_NewAffichage);
        }

        // Proportion is written straight to the bound model, not through a ProprieteJauge setter.
        // Example: current 1.5 and target 1.5004 differ by 0.0004, below 0.001, so nothing is
        // written.
        if(Math.Abs(m_ReportVM.ObjetBinded.ProprieteJauge.Proportion - m_NewProportion) > 0.001)
        {
            m_ReportVM.ObjetBinded.ProprieteJauge.Proportion = m_NewProportion;
        }
    }

    /// <summary>
    /// Mirror of InternalDo using the Old values in the same order, including keep-proportion
    /// forced off before the sizes.
    /// </summary>
    protected override void InternalUnDo()
    {
        if(m_ReportVM.ProprieteJauge.GetPositionGraphique() != m_OldPositionJauge)
        {
            m_ReportVM.ProprieteJauge.SetPositionGraphique(m_OldPositionJauge);
        }

        if(m_ReportVM.ProprieteJauge.IsActiverJauge != m_OldIsActiverJauge)
        {
            m_ReportVM.ProprieteJauge.IsActiverJauge = m_OldIsActiverJauge;
        }

        if(m_ReportVM.ProprieteJauge.GetPositionTitre() != m_OldPositionTitreJauge)
        {
            m_ReportVM.ProprieteJauge.SetPositionTitre(m_OldPositionTitreJauge);
        }

        if(m_ReportVM.ProprieteJauge.GetTitreGraphe() != m_OldTexteTitreJauge)
        {
            m_ReportVM.ProprieteJauge.SetTitreGraphe(m_OldTexteTitreJauge);
        }
        m_ReportVM.ProprieteJauge.SetIsConserverProportion(false);

        if(m_ReportVM.ProprieteJauge.GetHauteur() != m_OldHauteurJaugue)
        {
            m_ReportVM.ProprieteJauge.SetHauteur(m_OldHauteurJaugue);
        }

        if(m_ReportVM.ProprieteJauge.GetLargeur() != m_OldLargeurJaugue)
        {
            m_ReportVM.ProprieteJauge.SetLargeur(m_OldLargeurJaugue);
        }

        if(m_ReportVM.ProprieteJauge.GetIsAjusterTaille() != m_OldIsAjusterTaille)
        {
            m_ReportVM.ProprieteJauge.SetIsAjusterTaille(m_OldIsAjusterTaille);
        }

        if(m_ReportVM.ProprieteJauge.GetIsConserverProportion() != m_OldIsConserverProportion)
        {
            m_ReportVM.ProprieteJauge.SetIsConserverProportion(m_OldIsConserverProportion);
        }

        if(m_ReportVM.ProprieteJauge.GetTypeJauge() != m_OldTypeJauge)
        {
            m_ReportVM.ProprieteJauge.SetTypeJauge(m_OldTypeJauge);
        }

        if(m_ReportVM.ProprieteJauge.GetAffichageValeur() != m_OldAffichage)
        {
            m_ReportVM.ProprieteJauge.SetAffichageValeur(m_OldAffichage);
        }

        if(Math.Abs(m_ReportVM.ObjetBinded.ProprieteJauge.Proportion - m_OldProportion) > 0.001)
        {
            m_ReportVM.ObjetBinded.ProprieteJauge.Proportion = m_OldProportion;
        }
    }

    /// <summary>
    /// Only the gauge settings are compared here, the proportion with the same 0.001 tolerance; the
    /// format and visibility sub-actions are not looked at by this method.
    /// </summary>
    protected override bool InternalIsUtile() =>
        m_ReportVM.ProprieteJauge.GetPositionGraphique() != m_NewPositionJauge ||
        m_ReportVM.ProprieteJauge.IsActiverJauge != m_NewIsActiverJauge ||
        m_ReportVM.ProprieteJauge.GetPositionTitre() != m_NewPositionTitreJauge ||
        m_ReportVM.ProprieteJauge.GetTitreGraphe() != m_NewTexteTitreJauge ||
        m_ReportVM.ProprieteJauge.GetHauteur() != m_NewHauteurJaugue ||
        m_ReportVM.ProprieteJauge.GetLargeur() != m_NewLargeurJaugue ||
        m_ReportVM.ProprieteJauge.GetIsAjusterTaille() != m_NewAjusterTaille ||
        m_ReportVM.ProprieteJauge.GetIsConserverProportion() != m_NewIsConserverProportion ||
        m_ReportVM.ProprieteJauge.GetTypeJauge() != m_NewTypeJauge ||
        m_ReportVM.ProprieteJauge.GetAffichageValeur() != m_NewAffichage ||
        Math.Abs(m_ReportVM.ObjetBinded.ProprieteJauge.Proportion - m_NewProportion) > 0.001;
    #endregion

    public override string GetLibelle() => string.Empty;
}
