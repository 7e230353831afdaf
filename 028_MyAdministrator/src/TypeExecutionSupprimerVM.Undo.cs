/*
 * Makes the deletion of one program row undoable. The row is removed from
 * ProgrammationVM.Programmes and its value from the bound model list, and on undo both are put
 * back at the index recorded when the action was created.
 */
using System.Linq;
using MyAdministrator.RUI.VueModele;
using MyKernel.RUI.UndoRedo;
using MyTranslation.FW;

internal sealed class SupprimerElementUndo : UndoRedoBase
{
    #region Fields

    private readonly ProgrammationVM mProgrammationVM;
    private readonly NommableValeurArbreProgrammeVM mSupprimer;
    private readonly int mIndex;

    #endregion Fields

    #region Constructeurs

    internal SupprimerElementUndo(ProgrammationVM programmationVM,  NommableValeurArbreProgrammeVM programme)
    {
        mProgrammationVM = programmationVM;
        mSupprimer = programme;
        // The index is taken at construction, before any removal, and the same index is used for
        // both lists on undo.
        mIndex = mProgrammationVM.Programmes.IndexOf(mSupprimer);
    }

    #endregion Constructeurs

    protected override void InternalDo()
    {
        this.mSupprimer.IsSelected = false;
        this.mProgrammationVM.Programmes.Remove(this.mSupprimer);

        // This selects the row that slid into the freed slot, or else the new last row. Deleting B
        // from [A, B, C] selects C, deleting C selects B, and an empty list selects nothing.
        if (this.mProgrammationVM.Programmes.Count > this.mIndex)
        {
            this.mProgrammationVM.Programmes[this.mIndex].IsSelected = true;
        }
        else if(this.mProgrammationVM.Programmes.Any())
        {
            this.mProgrammationVM.Programmes.Last().IsSelected = true;
        }
        
        this.mProgrammationVM.ObjetBinded.Programmes.Remove(this.mSupprimer.Valeur);
        this.mProgrammationVM.RafraichirVue();

        this.mProgrammationVM.SetIsModified(true);
    }

    protected override void InternalUnDo()
    {
        this.mSupprimer.IsSelected = true;
        this.mProgrammationVM.Programmes.Insert(this.mIndex, this.mSupprimer);
        this.mProgrammationVM.ObjetBinded.Programmes.Insert(this.mIndex, this.mSupprimer.Valeur);
        this.mProgrammationVM.RafraichirVue();

        this.mProgrammationVM.SetIsModified(true);
    }

    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        return string.Format(Traduction.rs_SupprimerLeProgrammeX, this.mSupprimer.Nom);
    }
}
