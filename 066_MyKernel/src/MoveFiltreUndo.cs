/*
 * Undo step that moves a filter, and optionally a second one, out of their group into the group's
 * own parent. The source is inserted at the group's index, just before the group. Dest is inserted
 * right after the source. Undo puts each back into its original group at the index recorded at
 * construction. The view-model parent and the bound filter's parent are always changed together.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW;

internal sealed class MoveFiltreUndo : UndoRedoBase
{
	readonly IFiltreBaseVM<FiltreBase> _Source = null;
	readonly FiltreGroupeVM _ParentSource = null;
	readonly Int32 _IndexSource = 0;


	readonly IFiltreBaseVM<FiltreBase> _Dest = null;
	readonly FiltreGroupeVM _ParentDest = null;
	readonly Int32 _IndexDest = 0;
	

	public MoveFiltreUndo(IFiltreBaseVM<FiltreBase> source, IFiltreBaseVM<FiltreBase> dest, IFiltreGestion invoker)
	{
		_Source = source;
		_ParentSource = source.Parent;
		// The index is taken at construction, so undo restores the position the filter had before
		// the move.
		_IndexSource = _ParentSource.Liste.IndexOf(_Source);

		_Dest = dest;
		if (_Dest != null)
		{
			_ParentDest = dest.Parent;
			_IndexDest = _ParentDest.Liste.IndexOf(_Dest);
		}

		// The group is emptied when the source is its only child, or when source and dest are its
		// only two. In those cases, a SupprimerFiltre sub-action is added for the group.
		if(_ParentSource.Liste.Count == 1 || (_Dest != null && _ParentSource == _ParentDest && _ParentSource.Liste.Count == 2))
		{
			AddSousAction(new SupprimerFiltre(_ParentSource, new List<IFiltreGestion>() { invoker }, false, null, null));
		}
	}

	protected override void InternalDo()
	{
		_ParentSource.RemoveFiltre(_Source);
		_Source.SetParent(_ParentSource.Parent);
		_Source.ObjetBinded.Parent = _ParentSource.ObjetBinded.Parent;
		// Example: group G at index 2 holds [A,B]. A goes to index 2 and G shifts to 3. B then
		// goes to IndexOf(A)+1 = 3, and G ends at 4, now empty.
		_ParentSource.Parent.AjouterFiltre(_Source, _ParentSource.Parent.Liste.IndexOf(_ParentSource));

		if (_Dest != null)
		{
			_ParentDest.RemoveFiltre(_Dest);
			_Dest.SetParent(_ParentDest.Parent);
			_Dest.ObjetBinded.Parent = _ParentDest.ObjetBinded.Parent;
			_ParentSource.Parent.AjouterFiltre(_Dest, _ParentSource.Parent.Liste.IndexOf(_Source) + 1);
		}
		_Source.IsSelected = true;
	}
	protected override void InternalUnDo()
	{
		_ParentSource.Parent.RemoveFiltre(_Source);
		_Source.SetParent(_ParentSource);
		_Source.ObjetBinded.Parent = _ParentSource.ObjetBinded;
		_ParentSource.AjouterFiltre(_Source, _IndexSource);

		if (_Dest != null)
		{
			_ParentSource.Parent.RemoveFiltre(_Dest);
			_Dest.SetParent(_ParentDest);
			_Dest.ObjetBinded.Parent = _ParentDest.ObjetBinded;
			_ParentDest.AjouterFiltre(_Dest, _IndexDest);
		}
	}
	protected override bool InternalIsUtile() => true;
	public override String GetLibelle() => Traduction.rs_SortirFiltre;
}
