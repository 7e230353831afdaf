/*
 * Undo step that flips a filter's IsNot flag. Do and undo run the same flip, so each call reverses
 * the previous one.
 */
using System;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW;

internal sealed class ToggleNotFiltreUndo : UndoRedoBase
{
	readonly IFiltreBaseVM _FiltreVM = null;

	public ToggleNotFiltreUndo(IFiltreBaseVM filtreVM)
	{
		_FiltreVM = filtreVM;
	}
	
	protected override void InternalDo()
	{
		_FiltreVM.IsNot = !_FiltreVM.IsNot;
	}

	protected override void InternalUnDo()
	{
		_FiltreVM.IsNot = !_FiltreVM.IsNot;
	}

	protected override bool InternalIsUtile() => true;
	public override String GetLibelle() => Traduction.rs_AffecterNonFiltre;
}
