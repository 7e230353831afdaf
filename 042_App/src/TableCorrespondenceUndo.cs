/*
 * Adds a correspondence table as an undoable step and mirrors it in a list the caller passes in.
 * Persistence runs first, and the list changes only when it succeeds. On failure, the error is
 * shown and the step is flagged aborted, leaving the list as it was. UnDo deletes the table the
 * same way and takes it out of the list.
 */
using System.Collections.Generic;

using MyData.BI.Persistance.Classe;

using MyException.FW.Classe;

using GalroVik.FW.Classe;

using MyKernel.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;

internal sealed class TableCorrespondenceUndo : UndoRedoBase
{
  private readonly List<TableCorrespondance> _tablesCorrespondance;
  private readonly TableCorrespondance _tableCorrespondance;
  private readonly PersistanceMySystemClientLectureEcriture _persistance;

  internal TableCorrespondenceUndo(
    List<TableCorrespondance> tablesCorrespondance,
    TableCorrespondance tableCorrespondance,
    PersistanceMySystemClientLectureEcriture persistance)
  {
    _tablesCorrespondance = tablesCorrespondance;
    _tableCorrespondance = tableCorrespondance;
    _persistance = persistance;
  }

  protected override void InternalDo()
  {
    RetourAvecErreur retour = _persistance.AjouterTableCorrespondance(_tableCorrespondance);
    if (!retour.IsOperationReussie)
    {
      Prompt.ShowRetourAvecErreur(retour, string.Empty);
      // Marks the step aborted so the failed add is not treated as done.
      IsAborted = true;
      return;
    }
    _tablesCorrespondance.Add(_tableCorrespondance);
    // Sorts with the element type's default comparison, so the list stays ordered after each add.
    // List.Sort throws InvalidOperationException if TableCorrespondance has no default comparison.
    _tablesCorrespondance.Sort();
  }

  protected override void InternalUnDo()
  {
    RetourAvecErreur retour = _persistance.SupprimerTableCorrespondance(_tableCorrespondance);
    if (!retour.IsOperationReussie)
    {
      Prompt.ShowRetourAvecErreur(retour, string.Empty);
      IsAborted = true;
      return;
    }
    // Removing one item keeps the rest in order, so no re-sort is needed. Only the first equal
    // entry is removed.
    _tablesCorrespondance.Remove(_tableCorrespondance);
  }

  protected override bool InternalIsUtile()
  {
    return true;
  }

  public override string GetLibelle()
  {
    return string.Empty;
  }
}
