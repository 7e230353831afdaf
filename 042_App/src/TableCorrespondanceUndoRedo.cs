/*
 * Undoable deletion of a correspondence table, kept in step between persistence and an in-memory
 * list. Do deletes the table through persistence and, only when that succeeds, removes the list
 * entry with the same identifier. Undo adds the copy given to the constructor, first to
 * persistence and then to the list, which it re-sorts. A persistence failure in either direction
 * shows the error, marks the command aborted and leaves the list unchanged.
 */
using System;
using System.Collections.Generic;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using GalroVik.RUI.Helper;
using MyKernel.BI.BI.Helper;
using MyKernel.RUI.UndoRedo;
using MyTranslation.FW;
using MyKernel.BI.BI.Classe;
using MyData.BI.Persistance.Classe;

internal sealed class TableCorrespondanceUndoRedo : UndoRedoBase
{
    private readonly List<TableCorrespondance> _TableCorrespondances;
    private readonly TableCorrespondance _TableCorrespondance;
    private readonly TableCorrespondance _TableCorrespondanceCopiee;
    private readonly PersistanceMySystemClientLectureEcriture _Persistance;

    internal TableCorrespondanceUndoRedo(
        List<TableCorrespondance> tableCorrespondances, TableCorrespondance tableCorrespondance, TableCorrespondance tableCorrespondanceCopiee,
        PersistanceMySystemClientLectureEcriture persistance)
    {
        _TableCorrespondances = tableCorrespondances;
        _TableCorrespondance = tableCorrespondance;
        _TableCorrespondanceCopiee = tableCorrespondanceCopiee;
        _Persistance = persistance;
    }

    protected override void InternalDo()
    {
        IRetourAvecErreur retour = _Persistance.SupprimerTableCorrespondance(_TableCorrespondance);
        if (!retour.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(retour, String.Empty);
            IsAborted = true;
            return;
        }
        // The entry is looked up by identifier, so the removed list entry can be a different
        // instance from the table passed to persistence.
        _TableCorrespondances.Remove(_TableCorrespondances.GetByIdentifiant(_TableCorrespondance.Identifiant));
    }

    protected override void InternalUnDo()
    {
        IRetourAvecErreur retour = _Persistance.AjouterTableCorrespondance(_TableCorrespondanceCopiee);
        if (!retour.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(retour, String.Empty);
            IsAborted = true;
            return;
        }
        _TableCorrespondances.Add(_TableCorrespondanceCopiee);
        // Sort uses the table type's default comparison, so the re-added copy returns to its
        // ordered place instead of staying at the end.
        _TableCorrespondances.Sort();
    }

    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        return String.Empty;
    }
}
