/*
 * Undoable move of a table in the model diagram, storing its old and new top and left positions.
 * Do and undo write a coordinate and reposition the table's fields only when that coordinate
 * differs from the current value. Consecutive moves of the same table merge into one step.
 */
using System.Runtime.CompilerServices;
using MyData.RUI.VueModele;
using GalroVik.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

internal sealed partial class TablePositionUndo : UndoRedoBase
{
    /// <summary>
    /// Old positions are fixed at creation; the new ones change when later moves are merged in.
    /// </summary>
    private readonly int? _HautOld;
    private readonly int? _GaucheOld;
    private int? _HautNew;
    private int? _GaucheNew;
    private readonly TableVM _TableVM;
    public TablePositionUndo(TableVM tableVM, int? hautOld, int? gaucheOld, int? hautNew, int? gaucheNew)
    {
        _HautOld = hautOld;
        _GaucheOld = gaucheOld;
        SetHaut(hautNew);
        SetGauche(gaucheNew);
        _TableVM = tableVM;
    }
    protected override void InternalDo()
    {
        if (_TableVM.ObjetBinded.Haut != GetHaut())
        {
            _TableVM.ObjetBinded.Haut = GetHaut();
            _TableVM.SetChampPosition();
        }
        if (_TableVM.ObjetBinded.Gauche != GetGauche())
        {
            _TableVM.ObjetBinded.Gauche = GetGauche();
            _TableVM.SetChampPositionGauche();
        }
    }
    protected override void InternalUnDo()
    {
        if (_TableVM.ObjetBinded.Haut != _HautOld)
        {
            _TableVM.ObjetBinded.Haut = _HautOld;
            _TableVM.SetChampPosition();
        }
        if (_TableVM.ObjetBinded.Gauche != _GaucheOld)
        {
            _TableVM.ObjetBinded.Gauche = _GaucheOld;
            _TableVM.SetChampPositionGauche();
        }
    }
    /// <summary>
    /// The move is useful only while its target differs from where the table currently is.
    /// </summary>
    protected override bool InternalIsUtile()
    {
        return GetHaut() != _TableVM.ObjetBinded.Haut || GetGauche() != _TableVM.ObjetBinded.Gauche;
    }
    public override bool IsFusionnable(UndoRedoBase undoRedoBase)
    {
        if (undoRedoBase is TablePositionUndo tableMonteDeux && _TableVM.Alias == tableMonteDeux._TableVM.Alias)
        {
            return true;
        }
        return base.IsFusionnable(undoRedoBase);
    }
    /// <summary>
    /// Merging keeps the original old position and takes the later target: a move from 10 to 20
    /// followed by a move from 20 to 30 becomes one step from 10 to 30.
    /// </summary>
    public override void Fusionner(UndoRedoBase undoRedoBase)
    {
        if (undoRedoBase is TablePositionUndo tableMonteDeux)
        {
            SetHaut(tableMonteDeux.GetHaut());
            SetGauche(tableMonteDeux.GetGauche());
        }
    }
    public override string GetLibelle()
    {
        return string.Format(Traduction.rs_DeplacementDeLaTableX, _TableVM.Alias);
    }
}
