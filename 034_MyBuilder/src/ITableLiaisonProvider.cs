/*
 * Contract that gives, for a LiaisonDetail, its table and its updated field view models, plus an
 * undo/redo manager.
 */
using MyBuilder.BI.BI.Classe;

internal interface ITableLiaisonProvider
{
    ReportExecutableBase GetTable(LiaisonDetail parDetail);

    System.Collections.Generic.IEnumerable<MyKernel.RUI.VueModele.NommableChampVM> MiseAJourChamps(LiaisonDetail parDetail);

    MyKernel.RUI.UndoRedo.UndoRedoManager UndoRedoManager { get; }
}
