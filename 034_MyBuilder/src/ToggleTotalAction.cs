/*
 * Undoable action that runs DoTotal when estTotal is true and DoSousTotal otherwise. Undo in the
 * total case clears the whole Totaux list. In the other case it appends the totals held in
 * uniqueTotalRemove, and both paths then notify the field view model. After Do and after undo
 * alike, the report updates its total-model flags, re-runs its rules and refreshes its state, in
 * that order.
 */
using System.Collections.Generic;
using MyKernel.RUI.UndoRedo;
using MyBuilder.BI.BI.Classe;
using MyBuilder.RUI.VueModele;

internal sealed partial class ToggleTotalAction : UndoRedoBase
{
    private readonly ChampReportVM objetBinded;
    private readonly bool estTotal;
    private readonly bool enLigne;
    private readonly string libelle;
    private readonly ProprieteTotal proprieteTotal;
    /// <summary>
    /// Totals that undo appends back in the non-total case; it must be set before that undo runs,
    /// because AddRange receives this list.
    /// </summary>
    private List<Total> uniqueTotalRemove;

    public ToggleTotalAction(ChampReportVM champReportVM, bool estTotal, bool enLigne, string libelle)
    {
        this.objetBinded = champReportVM;
        this.estTotal = estTotal;
        this.enLigne = enLigne;
        this.proprieteTotal = this.objetBinded.ObjetBinded.SousTotal;
        this.libelle = libelle;
        // In the non-total case, for a field in plan mode on a report where
        // IsGraphiqueOuSecteurAnneauOuPointCenter is false, registers a sub-action that changes
        // plan mode from its current value to false.
        if (!estTotal && champReportVM.IsModePlan() && !champReportVM.Report.IsGraphiqueOuSecteurAnneauOuPointCenter)
        {
            this.AddSousAction(new MyKernel.RUI.UndoRedo.ChangerPropriete<ChampReportVM, bool>(champReportVM, (p, q) => p.SetIsModePlan(q), champReportVM.IsModePlan(), false, string.Empty, false));
        }
    }

    protected override void InternalDo()
    {
        if (this.estTotal)
        {
            this.DoTotal();
        }
        else
        {
            this.DoSousTotal();
        }
    }

    protected override void InternalUnDo()
    {
        if (this.estTotal)
        {
            // Clears every total in the list, not only one added by Do.
            this.proprieteTotal.Totaux.Clear();
        }
        else
        {
            this.proprieteTotal.Totaux.AddRange(this.uniqueTotalRemove);
        }
        // Runs on both undo paths.
        this.objetBinded.NotifierShowSousTotal();
    }

    protected override void InternalPostDo()
    {
        base.InternalPostDo();
        // Total flags are updated before the rules are checked, so the rules see the new state.
        this.objetBinded.Report.MettreAJourHasTotauxModeles();
        this.objetBinded.Report.GetReportKiRules().Verifier();
        this.objetBinded.Report.RafraichirEtat();

    }

    protected override void InternalPostUnDo()
    {
        base.InternalPostUnDo();
        this.objetBinded.Report.MettreAJourHasTotauxModeles();
        this.objetBinded.Report.GetReportKiRules().Verifier();
        this.objetBinded.Report.RafraichirEtat();
    }

    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        // A caption given to the constructor wins over the four translated defaults; e.g. null
        // caption, estTotal false and enLigne true return rs_SuppressionDuTotalLigne.
        if (this.libelle != null)
        {
            return this.libelle;
        }
        if (this.estTotal)
        {
            if (this.enLigne)
            {
                return MyTranslation.FW.Traduction.rs_CreationDuTotalLigne;
            }
            return MyTranslation.FW.Traduction.rs_CreationDuTotalColonne;
        }
        else
        {
            if (this.enLigne)
            {
                return MyTranslation.FW.Traduction.rs_SuppressionDuTotalLigne;
            }
            return MyTranslation.FW.Traduction.rs_SuppressionDuTotalColonne;
        }
    }
}
