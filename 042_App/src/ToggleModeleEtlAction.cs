/*
 * An undoable action that checks a model for an ETL program. Doing it adds the model's identifier
 * to ModelesACharger and removes it from ModelesAEnlever. Undo reverses both using state captured
 * in the constructor.
 */
using System;
using MyData.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;

internal sealed class ToggleModeleEtlAction : UndoRedoBase
{
	#region FIELDS

	readonly ProgrammeEtl   _progEtl;
	readonly ItemModeleDataVM  _itemModeleData;

	readonly int	 _index;
	readonly Boolean? _oldIsChecked;
	#endregion
	#region GENERATED

	public ToggleModeleEtlAction(ProgrammeEtl progEtl, ItemModeleDataVM itemModeleData) 
	{
		_progEtl = progEtl;
		_itemModeleData = itemModeleData;
		
		_oldIsChecked = _itemModeleData.IsCheckedForEtl;
		// The position is recorded only when the model was explicitly unchecked, so undo can
		// reinsert the identifier at the same place. When the old state is null or true, _index
		// stays 0 and is never used.
		if(_oldIsChecked.HasValue && !_oldIsChecked.Value)
			_index = _progEtl.ModelesAEnlever.IndexOf(_itemModeleData.ObjetBinded.Identifiant);
	}

	#endregion
	#region METHODS
	
	protected override void InternalDo()
	{
		_progEtl.ModelesACharger.Add(_itemModeleData.ObjetBinded.Identifiant);
		_progEtl.ModelesAEnlever.Remove(_itemModeleData.ObjetBinded.Identifiant);
	}
	
	/// <summary>
	/// Undo takes the identifier added to the load list back off and restores the removal-list entry.
	/// </summary>
	protected override void InternalUnDo()
	{
		_progEtl.ModelesACharger.Remove(_itemModeleData.ObjetBinded.Identifiant);
		if (_oldIsChecked.HasValue && !_oldIsChecked.Value)
			_progEtl.ModelesAEnlever.Insert(_index, _itemModeleData.ObjetBinded.Identifiant);
	}

	/// <summary>
	/// The action always counts as useful and has an empty label.
	/// </summary>
	protected override Boolean InternalIsUtile() => true;

	public override String GetLibelle() => String.Empty;
	#endregion
}
