/*
 * Undo/redo action that switches a data model item's ETL loading mode. The constructor records the
 * previous mode and, for a DW destination, the current destination table name. InternalDo may
 * regenerate that table name before applying the new mode; InternalUnDo writes the recorded name
 * and mode back.
 */
using System;
using MyCore.FW.Helper;
using MyData.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.UndoRedo;

internal sealed class ChangementChargementETLAction : UndoRedoBase
{
    private readonly ProjetDataDC _ProjetDataDC;
    private readonly ItemModeleDataVM _ItemModeleDataVM;
    private readonly EnumChargementETL _NouveauChargementModele;
    private readonly EnumChargementETL _ChargementModeleBefore;

    /// <summary>
    /// Stays null when the item has no DW destination.
    /// </summary>
    private readonly String _NomTableModeleCibleDW;

    internal ChangementChargementETLAction(ProjetDataDC projetDataDC, ItemModeleDataVM itemModeleDataVM, EnumChargementETL nouveauChargementModele)
    {
        _ProjetDataDC = projetDataDC;
        _ItemModeleDataVM = itemModeleDataVM;
        _NouveauChargementModele = nouveauChargementModele;
        _ChargementModeleBefore = itemModeleDataVM.ObjetBinded.ChargementETL;

        if (_ItemModeleDataVM.ObjetBinded.IsDestinationDW)
        {
            _NomTableModeleCibleDW = itemModeleDataVM.ObjetBinded.ConfigurationETL.GetNomTableSQL();
        }
    }

    protected override void InternalDo()
    {
        // The table name is regenerated only for a DW destination whose recorded name is null or
        // empty, whose dynamic table name flag is set, and whose new mode is ChargementVoir or
        // ChargementCache; the cast assumes a DW destination is a DestinationETLDW.
        if (_ItemModeleDataVM.ObjetBinded.IsDestinationDW &&
            string.IsNullOrEmpty(_NomTableModeleCibleDW) &&
            ((DestinationETLDW)_ItemModeleDataVM.ObjetBinded.ConfigurationETL.DestinationETL).IsNomTableSQLDynamique.Valeur &&
            _NouveauChargementModele.IsIn(EnumChargementETL.ChargementVoir, EnumChargementETL.ChargementCache))
        {
            // A l'occasion, on recalcule le nom de table de destination...
            _ItemModeleDataVM.ObjetBinded.ConfigurationETL.SetNomTableSQL(new ValeurHeritable<string>(
                _ProjetDataDC.ObjetBinded.GenererNomTableSQL(_ItemModeleDataVM.ObjetBinded, null)));
        }

        _ItemModeleDataVM.ChargementETL = _NouveauChargementModele;

        // Only InternalDo marks the item modified; undo leaves the flag as it is.
        _ItemModeleDataVM.IsModified = true;
    }

    protected override void InternalUnDo()
    {
        // Writing back the recorded name, even when it is empty, cancels any name regenerated by
        // InternalDo.
        if (_ItemModeleDataVM.ObjetBinded.IsDestinationDW)
        {
            _ItemModeleDataVM.ObjetBinded.ConfigurationETL.SetNomTableSQL(new ValeurHeritable<string>(_NomTableModeleCibleDW));
        }

        _ItemModeleDataVM.ChargementETL = _ChargementModeleBefore;
    }

    protected override bool InternalIsUtile()
    {
        // A change to the same mode is reported as not useful.
        return _NouveauChargementModele != _ChargementModeleBefore;
    }

    public override string GetLibelle()
    {
        return string.Empty;
    }
}
