/*
 * Undoable removal of a model's identifier from both the to-load and to-remove lists of an ETL
 * program. The constructor reads the model's ETL check state: true means the to-load list, false
 * the to-remove list, and null neither. It records the identifier's index in that list, so undo
 * can reinsert it at the same place.
 */
using System;
using System.Collections.Generic;
using MyCore.FW.Helper;
using MyData.BI.Classe;
using MyData.RUI.VueModele;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;

/// <summary>
/// Action de retrait d'un modele des listes de modeles a charger et a enlever du programme ETL
/// </summary>
internal sealed class ModeleEtlAction : UndoRedoBase
{
    private readonly ProgrammeEtl _programmeEtl;
    private readonly ItemModeleDataVM _itemModeleDataVM;
    private readonly int _indexAjoute;
    /// <summary>
    /// Check state captured at construction. Null leaves _indexAjoute at 0 and makes undo do
    /// nothing.
    /// </summary>
    private readonly bool? _etlAutomatique;

    public ModeleEtlAction(ProgrammeEtl programmeEtl, ItemModeleDataVM itemModeleDataVM)
    {
        this._programmeEtl = programmeEtl;
        this._itemModeleDataVM = itemModeleDataVM;
        _etlAutomatique = _itemModeleDataVM.IsCheckedForEtl;
        // Index taken before any removal. For example, with ModelesACharger [A, B, C] and model B
        // checked, the index is 1; do removes B and undo inserts it back at 1, giving [A, B, C].
        if (_etlAutomatique != null)
            this._indexAjoute = (bool)_etlAutomatique ?
                this._programmeEtl.ModelesACharger.IndexOf(this._itemModeleDataVM.ObjetBinded.Identifiant)
                : this._programmeEtl.ModelesAEnlever.IndexOf(this._itemModeleDataVM.ObjetBinded.Identifiant);
    }

    protected override void InternalDo()
    {
        // Removes from both lists regardless of the recorded state.
        this._programmeEtl.ModelesACharger.Remove(this._itemModeleDataVM.ObjetBinded.Identifiant);
        this._programmeEtl.ModelesAEnlever.Remove(this._itemModeleDataVM.ObjetBinded.Identifiant);
    }

    protected override void InternalUnDo()
    {
        if (_etlAutomatique != null)
            if ((bool)_etlAutomatique)
                this._programmeEtl.ModelesACharger.Insert(this._indexAjoute, this._itemModeleDataVM.ObjetBinded.Identifiant);
            else
                this._programmeEtl.ModelesAEnlever.Insert(this._indexAjoute, this._itemModeleDataVM.ObjetBinded.Identifiant);
    }

    protected override bool InternalIsUtile() => true;

    /// <summary>
    /// This action has an empty label.
    /// </summary>
    public override string GetLibelle() => string.Empty;
}
