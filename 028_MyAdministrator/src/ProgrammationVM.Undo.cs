/*
 * Makes a replacement of a ProgrammationVM's program list undoable. The constructor snapshots the
 * bound list and keeps the list to apply. InternalDo makes the bound list match the list to apply,
 * and InternalUnDo makes it match the snapshot. Both then rebuild the displayed rows, reselect the
 * previous row by Identifiant and mark the view-model modified. InternalIsUtile reports whether
 * the two lists differ.
 */
using System.Collections.Generic;
using System.Linq;
using MyAdministrator.RUI.VueModele;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.UndoRedo;
using MyTranslation.FW;

internal sealed class AjouterProgrammesUndo : UndoRedoBase
{
    #region Fields

    private readonly ProgrammationVM mProgrammationVM;
    private readonly List<IProgrammable> mNewValues;
    private readonly List<IProgrammable> mOldValues;

    #endregion Fields

    #region Constructeurs

    internal AjouterProgrammesUndo(List<IProgrammable> programmes, ProgrammationVM programmationVM)
    {
        mProgrammationVM = programmationVM;
        // ToList copies the bound list, so later edits to it leave the snapshot intact. The
        // programmes argument is kept as the caller's own list, without a copy.
        mNewValues = mProgrammationVM.ObjetBinded.Programmes.ToList();
        mOldValues = programmes;
    }

    #endregion Constructeurs

    protected override void InternalDo()
    {
        // Supprimer les programmes absents de la liste à appliquer
        var lProgrammesExistants = this.mProgrammationVM.ObjetBinded.Programmes.Where(i => i != null).ToList();
        // Entries missing from the target are removed first, then missing ones are appended at the
        // end, so kept entries keep their current order. Current [A, B] with target [B, C] gives
        // [B, C], but target [B, A] leaves [A, B]. Null entries are filtered out above and so are
        // never removed.
        foreach (var lProgramme in lProgrammesExistants.Where(i => !mOldValues.Contains(i)).ToList())
        {
            this.mProgrammationVM.ObjetBinded.Programmes.Remove(lProgramme);
        }

        // Ajouter les programmes manquants
        foreach (var lProgramme in mOldValues.Where(i => !lProgrammesExistants.Contains(i)).ToList())
        {
            this.mProgrammationVM.ObjetBinded.Programmes.Add(lProgramme);
        }

        // Mise à jour de l'interface
        var lSelectedItem = this.mProgrammationVM.GetSelecteurProgrammes().SelectedItem;
        // The selector is cleared before the rows are discarded, and each program then gets a new
        // NommableValeurArbreProgrammeVM.
        this.mProgrammationVM.GetSelecteurProgrammes().Deselectionner(true);
        this.mProgrammationVM.Programmes.Clear();
        this.mProgrammationVM.Programmes.AddRange(this.mProgrammationVM.ObjetBinded.Programmes.Select(i => new NommableValeurArbreProgrammeVM(this.mProgrammationVM, i)));

        if (lSelectedItem != null)
        {
            // Rows are new instances after the rebuild, so the previous selection is found again
            // by Identifiant. If it is gone, the last row is selected. If nothing was selected,
            // nothing is selected.
            var lSelectedNew = this.mProgrammationVM.Programmes.FirstOrDefault(i => i.Valeur.Identifiant == lSelectedItem.Valeur.Identifiant);
            if (lSelectedNew != null)
            {
                lSelectedNew.IsSelected = true;
            }
            else if (this.mProgrammationVM.Programmes.Any())
            {
                this.mProgrammationVM.Programmes.Last().IsSelected = true;
            }
        }

        // This is set in both directions; undoing does not clear the modified flag.
        this.mProgrammationVM.SetIsModified(true);
    }

    protected override void InternalUnDo()
    {
        // Supprimer les programmes absents de la liste initiale
        var lProgrammesExistants = this.mProgrammationVM.ObjetBinded.Programmes.Where(i => i != null).ToList();
        // These are the same steps as InternalDo, with the construction-time snapshot as the
        // target.
        foreach (var lExemplaire in lProgrammesExistants.Where(i => !mNewValues.Contains(i)).ToList())
        {
            this.mProgrammationVM.ObjetBinded.Programmes.Remove(lExemplaire);
        }

        // Re-ajouter les programmes de la liste initiale
        foreach (var lProgramme in mNewValues.Where(i => !lProgrammesExistants.Contains(i)).ToList())
        {
            this.mProgrammationVM.ObjetBinded.Programmes.Add(lProgramme);
        }

        // Mise à jour de l'interface
        var lSelectedItem = this.mProgrammationVM.GetSelecteurProgrammes().SelectedItem;
        this.mProgrammationVM.GetSelecteurProgrammes().Deselectionner(true);
        this.mProgrammationVM.Programmes.Clear();
        this.mProgrammationVM.Programmes.AddRange(this.mProgrammationVM.ObjetBinded.Programmes.Select(i => new NommableValeurArbreProgrammeVM(this.mProgrammationVM, i)));

        if (lSelectedItem != null)
        {
            var lSelectedOld = this.mProgrammationVM.Programmes.FirstOrDefault(i => i.Valeur.Identifiant == lSelectedItem.Valeur.Identifiant);
            if (lSelectedOld != null)
            {
                lSelectedOld.IsSelected = true;
            }
            else if (this.mProgrammationVM.Programmes.Any())
            {
                this.mProgrammationVM.Programmes.Last().IsSelected = true;
            }
        }
        this.mProgrammationVM.SetIsModified(true);
    }

    protected override bool InternalIsUtile()
    {
        // Lists are compared by position and by reference, so the same programs in another order
        // still count as a change.
        if (mOldValues.Count != mNewValues.Count)
        {
            return true;
        }

        for (var i = 0; i < mOldValues.Count; i++)
        {
            var lOldValue = mOldValues[i];
            var lNewValue = mNewValues[i];

            if (lOldValue != lNewValue)
            {
                return true;
            }
        }

        return false;
    }

    public override string GetLibelle()
    {
        return Traduction.rs_ModificationListeProgrammes;
    }
}
