using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyTableur.FW.FW.MyEnum;
using MyTranslation.FW;
using VelmeRex.BI.Interface;

namespace MyPage.RUI.VueModele;

/// <summary>
/// The legend of a chart or map tile: shown or hidden, and its position; each change is one undo step.
/// </summary>
public sealed class PositionLegendeVM : VueModeleBase<IPositionLegende>
{
    private readonly UndoRedoManager _undoRedoManager;

    internal PositionLegendeVM(IPositionLegende bindedObject, UndoRedoManager undoRedoManager) : base(bindedObject)
    {
        _undoRedoManager = undoRedoManager;
    }

    public EnumPositionLegendeGraphique Position
    {
        get => ObjetBinded.PositionLegende;
        set => _undoRedoManager.AjouterEtDo(new ChangerPropriete<PositionLegendeVM, EnumPositionLegendeGraphique>(this, static (x, v) => x.SetPosition(v), ObjetBinded.PositionLegende, value, Traduction.rs_PositionLegende));
    }

    public bool IsLegendeVisible => ObjetBinded.PositionLegende != EnumPositionLegendeGraphique.Aucune;

    private void SetPosition(EnumPositionLegendeGraphique value)
    {
        ObjetBinded.PositionLegende = value;
        OnPropertyChanged(nameof(Position));
        OnPropertyChanged(nameof(IsLegendeVisible));
    }
}
