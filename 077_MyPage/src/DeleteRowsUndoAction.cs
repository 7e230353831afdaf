/*
 * Deletes a band of rows from a tab as one undoable action. The constructor turns the effect on
 * each affected block into a delete, shift or shrink sub-action and asks for confirmation when
 * deleted blocks carry reports. Do and UnDo only clear the selection, set the row count and then
 * refresh the layout.
 */
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.UndoRedo;
using MyPage.RUI.VueModele;
using System;
using System.Linq;

#nullable disable
internal sealed partial class DeleteRowsUndoAction : UndoRedoBase
{
    private readonly OngletVM onglet;
    private readonly int nbLignesInitial;
    private readonly int nbLignesFinal;
    private readonly MyKernel.RUI.VueModele.SelecteurMultiple<MyPage.RUI.VueModele.Interface.IBlocVM> selecteur;
    /// <summary>
    /// paramInt1 is the first deleted row and paramInt2 how many rows go; with 10 rows and
    /// paramInt2 = 2 the final count is 8.
    /// </summary>
    internal DeleteRowsUndoAction(
      OngletVM paramOngletVM,
      int paramInt1,
      int paramInt2,
      MyKernel.RUI.VueModele.SelecteurMultiple<MyPage.RUI.VueModele.Interface.IBlocVM> paramSelecteurMultiple)
    {
      this.onglet = paramOngletVM;
      this.selecteur = paramSelecteurMultiple;
      this.nbLignesInitial = paramOngletVM.Lignes;
      this.nbLignesFinal = paramOngletVM.Lignes - paramInt2;
      int num = 0;
      foreach (MyPage.RUI.VueModele.Interface.IBlocVM bloc in paramOngletVM.Blocs.Where<MyPage.RUI.VueModele.Interface.IBlocVM>(new Func<MyPage.RUI.VueModele.Interface.IBlocVM, bool>(DeleteRowsUndoAction.IsBlocConcerne)))
      {
        // The block lies wholly inside the band: when rows 3-4 are deleted, a block at row 3
        // spanning 2 is removed, and it is counted if it has a report.
        if (bloc.Ligne >= paramInt1 && bloc.Ligne + bloc.LigneSpan <= paramInt1 + paramInt2)
        {
          BlocVM paramBlocVM = (BlocVM) bloc;
          if (paramBlocVM.HasReport)
            ++num;
          this.AddSousAction((UndoRedoBase) new DeleteBlocUndo(paramBlocVM, paramOngletVM, paramSelecteurMultiple, false));
        }
        else if (bloc.Ligne > paramInt1 + paramInt2 - 1)
          this.AddSousAction((UndoRedoBase) new BlocPositionUndoRedo((BlocVM) bloc, bloc.Ligne - paramInt2, bloc.Colonne, bloc.LigneSpan, bloc.ColonneSpan));
        else if (bloc.Ligne <= paramInt1 && bloc.Ligne + bloc.LigneSpan - 1 >= paramInt1 + paramInt2 - 1)
          this.AddSousAction((UndoRedoBase) new BlocPositionUndoRedo((BlocVM) bloc, bloc.Ligne, bloc.Colonne, bloc.LigneSpan - paramInt2, bloc.ColonneSpan));
        else if (bloc.Ligne >= paramInt1 && bloc.Ligne <= paramInt1 + paramInt2 - 1)
          this.AddSousAction((UndoRedoBase) new BlocPositionUndoRedo((BlocVM) bloc, paramInt1, bloc.Colonne, bloc.Ligne + bloc.LigneSpan - (paramInt1 + paramInt2), bloc.ColonneSpan));
        else if (bloc.Ligne <= paramInt1 && bloc.Ligne + bloc.LigneSpan - 1 >= paramInt1)
          this.AddSousAction((UndoRedoBase) new BlocPositionUndoRedo((BlocVM) bloc, bloc.Ligne, bloc.Colonne, paramInt1 - bloc.Ligne, bloc.ColonneSpan));
      }
      // The user is asked only when deleted blocks have reports; answering No marks the action as
      // aborted.
      if (num <= 0)
        return;
      this.IsAborted = GalroVik.FW.Classe.Prompt.ShowQuestion(string.Format(MyTranslation.FW.Traduction.rs_SuppressionLignesEntraineSuppressionXReportsVVContinuer, (object) num), (string) null) == GalroVik.FW.MyEnum.EnumDialogResult.No;
    }

    protected override void InternalDo()
    {
      this.selecteur.Deselectionner(true);
      this.onglet.Lignes = this.nbLignesFinal;
    }

    protected override void InternalPostDo()
    {
      base.InternalPostDo();
      this.onglet.Blocs.RefreshLayout();
    }

    protected override void InternalUnDo()
    {
      this.selecteur.Deselectionner(true);
      this.onglet.Lignes = this.nbLignesInitial;
    }

    protected override void InternalPostUnDo()
    {
      base.InternalPostUnDo();
      this.onglet.Blocs.RefreshLayout();
    }

    protected override bool InternalIsUtile() => true;

    public override string GetLibelle() => MyTranslation.FW.Traduction.rs_SuppressionLigne;
}
