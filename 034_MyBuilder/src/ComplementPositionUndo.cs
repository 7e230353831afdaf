/*
 * Undo step for moving a complement field within a list. The base class performs the move between
 * the given source and target indexes in that list. Each direction then saves the complement
 * model, so the stored model follows the list order.
 */
using System.Collections;
using MyBuilder.RUI.VueModele;
using MyKernel.RUI.UndoRedo;

internal sealed class ComplementPositionUndo : UndoRedoPosition<IChampBaseComplementVM>
{
    #region Fields

    private readonly ComplementModeleVM _ComplementModeleVM;

    #endregion

    #region Properties
    #region Calculated
    #endregion
    #endregion

    #region Constructors

    public ComplementPositionUndo(int pIndexSource, int pIndexTarget, IList pIList, IChampBaseComplementVM pChampBaseComplementVM, ComplementModeleVM pComplementModeleVM) : base(pIndexSource, pIndexTarget, pIList, pChampBaseComplementVM)
    {
        _ComplementModeleVM = pComplementModeleVM;
    }
    #endregion

    #region Methods

    #region Methods Services

    protected override void InternalDo()
    {
        base.InternalDo();
        // Saving happens after the base move, so the saved model holds the new order.
        _ComplementModeleVM.EnregistrerModele();
    }

    protected override void InternalUnDo()
    {
        base.InternalUnDo();
        _ComplementModeleVM.EnregistrerModele();
    }
    #endregion

    #region Methods Calculated
    #endregion

    #region Methods Interface
    #endregion

    #region Methods Static
    #endregion

    #endregion
}
