/*
 * Records the insertion of a tab into a tab collection so that it can be replayed and reverted,
 * together with the report associations that go with it. InternalDo puts the tab at its stored
 * index, restores the associations through Dashboard and then selects the tab. InternalUnDo
 * reverses these steps: it deselects the tab, removes it and withdraws the same associations.
 */
using System.Collections.Generic;
using VelmeRex.BI.Classe;
using MyKernel.RUI.UndoRedo;
using MyPage.RUI.VueModele;
using MyTranslation.FW;

/// <summary>
/// Undo d'ajout d'un onglet
/// </summary>
internal sealed class AddOngletUndoRedo : UndoRedoBase
{
    private readonly MyObservableOngletsCollection _ongletsCollection;
    private readonly int _index;
    private readonly OngletVM _ongletToInsert;
    private readonly string _libelle;
    /// <summary>
    /// Each pair links a report to its associated reports; a null list means the step has no
    /// associations to restore or withdraw.
    /// </summary>
    private readonly List<(ReportCenter reportA, IReadOnlyList<ReportCenter> reportB)> _oldConditions;

    #region Constructeurs

    internal AddOngletUndoRedo(MyObservableOngletsCollection ongletsCollection, OngletVM ongletToInsert, int index, string libelle, List<(ReportCenter reportA, IReadOnlyList<ReportCenter> reportB)> oldConditions)
    {
        _ongletsCollection = ongletsCollection;
        _index = index;
        _libelle = libelle;
        _ongletToInsert = ongletToInsert;
        _oldConditions = oldConditions;
    }

    #endregion

    /// <inheritdoc/>
    protected override void InternalDo()
    {
        // -1 is the sentinel for "no position", so the tab goes at the end; any other value must
        // be a valid index for Insert at the time of the call.
        if (_index == -1) // Si l'index est = -1, on rajoute l'onglet à la fin
        {
            _ongletsCollection.Add(_ongletToInsert);
        }
        else  // sinon on l'insert a sa place
        {
            _ongletsCollection.Insert(_index, _ongletToInsert);
        }

        if (_oldConditions != null)
        {
            Dashboard.AjouterReportAssocies(_oldConditions);
        }
        _ongletToInsert.IsSelected = true;
    }

    /// <inheritdoc/>
    protected override void InternalUnDo()
    {
        // The tab is deselected while it is still in the collection, which mirrors InternalDo,
        // where selection happens only after insertion.
        _ongletToInsert.IsSelected = false;
        _ongletsCollection.Remove(_ongletToInsert);
        if (_oldConditions != null)
        {
            Dashboard.RetirerReportAssocies(_oldConditions);
        }
    }

    /// <inheritdoc/>
    protected override bool InternalIsUtile()
    {
        return true;
    }

    /// <inheritdoc/>
    public override string GetLibelle()
    {
        return _libelle;
    }
}
