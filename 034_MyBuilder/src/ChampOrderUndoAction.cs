/*
 * Records a renumbering of report fields as an undoable step. The constructor snapshots each
 * field's current IndexTri and plans the values 1 to n in the collection's iteration order. Do
 * writes the planned values and Undo writes the snapshot back; both then ask the report, when one
 * is given, to refresh its XY sort indices.
 */
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Helper;
using MyBuilder.RUI.VueModele;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.Tableur;
using MyKernel.RUI.VueModele.Tableur.TableauCroise;
using MyTranslation.FW;
using System.Collections.Generic;
using System.Linq;

internal sealed class ChampOrderUndoAction : UndoRedoBase
{
    #region Fields
    private readonly List<ChampReportVM> _champsVM;
    private readonly List<int> _indexTriActuel;
    private readonly List<int> _indexTriNouveau;
    private readonly ReportVM _reportVM;
    #endregion
    #region Constructeur
    public ChampOrderUndoAction(ICollection<ChampReportVM> champsCollection, ReportVM reportVM)
    {
        _reportVM = reportVM;
        // A separate list holding the same field objects, so field i stays paired with entry i of
        // both index lists even if the source collection changes later.
        this._champsVM = new List<ChampReportVM>(champsCollection);
        this._indexTriActuel = new List<int>();
        foreach (var item in champsCollection)
        {
            this._indexTriActuel.Add(item.IndexTri);
        }
        this._indexTriNouveau = new List<int>();
        for (int i = 0; i < champsCollection.Count; i++)
        {
            _indexTriNouveau.Add(i + 1);
        }
    }
    #endregion
    #region Methodes overridées
    protected override void InternalDo()
    {

        for (int i = 0; i < _champsVM.Count; i++)
        {
            _champsVM[i].IndexTri = _indexTriNouveau[i];
        }
        _reportVM?.SetIndexTriChampsXY();
    }

    protected override void InternalUnDo()
    {
        for (int i = 0; i < _champsVM.Count; i++)
        {
            _champsVM[i].IndexTri = _indexTriActuel[i];
        }
        _reportVM?.SetIndexTriChampsXY();
    }
    /// <summary>
    /// Example: a snapshot of [2,1,3] against the plan [1,2,3] differs at positions 0 and 1, so
    /// this returns true; a snapshot of [1,2,3] returns false.
    /// </summary>
    protected override bool InternalIsUtile()
    {
        //la sauvegarde est utile seulement si un indexTri a changé
        return _indexTriNouveau.Where((t, i) => t != _indexTriActuel[i]).Any();
    }
    public override string GetLibelle()
    {
        return Traduction.rs_ModificationOrdreDesTris;
    }
    #endregion
}
