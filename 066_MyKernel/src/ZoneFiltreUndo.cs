/*
 * Undo step that changes the two zones of a filter. The constructor reads the new zones from the
 * two selectors, using an empty string when nothing is selected. It reads the old zones from the
 * bound filter, so it must be built before the filter is changed. Do writes the new pair and undo
 * writes the old pair. Both set the two zone types to Zone, so undo does not restore an earlier
 * type. The label is empty.
 */
using System;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;

internal sealed class ZoneFiltreUndo : UndoRedoBase
{
	readonly FiltreVM _FiltreVM = null;
	
	readonly String _OldZone1 = null;
	readonly String _OldZone2 = null;
	readonly String _NewZone1 = null;
	readonly String _NewZone2 = null;

	public ZoneFiltreUndo(FiltreVM filtreVM, FiltreZoneVM filtreZoneVM)
	{
		_FiltreVM = filtreVM;
		_NewZone1 = filtreZoneVM.SelecteurZone1.SelectedItem != null ? filtreZoneVM.SelecteurZone1.SelectedItem.ZoneExcel : String.Empty;
		_NewZone2 = filtreZoneVM.SelecteurZone2.SelectedItem != null ? filtreZoneVM.SelecteurZone2.SelectedItem.ZoneExcel : String.Empty;

		Filtre objetBindingInterne = filtreVM.ObjetBinded;
		_OldZone1 = objetBindingInterne.Zone1;
		_OldZone2 = objetBindingInterne.Zone2;
	}

	protected override void InternalDo()
	{
		Filtre objetBindingInterne = _FiltreVM.ObjetBinded;
		objetBindingInterne.Zone1 = _NewZone1;
		objetBindingInterne.Zone2 = _NewZone2;
		objetBindingInterne.TypeZone1 = EnumZone.Zone;
		objetBindingInterne.TypeZone2 = EnumZone.Zone;
	}
	protected override void InternalUnDo()
	{
		Filtre objetBindingInterne = _FiltreVM.ObjetBinded;
		objetBindingInterne.Zone1 = _OldZone1;
		objetBindingInterne.Zone2 = _OldZone2;
		objetBindingInterne.TypeZone1 = EnumZone.Zone;
		objetBindingInterne.TypeZone2 = EnumZone.Zone;
	}
	protected override bool InternalIsUtile() => true;
	public override String GetLibelle() => String.Empty;
}
