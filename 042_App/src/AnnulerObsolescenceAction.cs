/*
 * Undo/redo action that clears an item's obsolescence by setting the base class's new state to not
 * obsolete, with no substitution field, no date, no recipients and no message.
 */
using System;
using System.Collections.Generic;
using MyData.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyTranslation.FW;

internal sealed class AnnulerObsolescenceAction : ObsolescenceUndoRedoBase
{
    internal AnnulerObsolescenceAction(Func<ItemAnalyseBaseVM> getItemAnalyseVM, ProjetDataDC projetDataDC)
      : base(getItemAnalyseVM, projetDataDC)
    {
        newIsObsolete = false;
        newChampSubstitution = null;
        newDateObsolescence = default(Nullable<DateTime>);
        newDestinataires = new List<string>();
        newMessage = null;
    }

    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        // The label uses the field wording when the obsolete element is a Champ and the model
        // wording otherwise, filled with the element's Nom.
        return String.Format((elementObsolete is Champ) ? Traduction.rs_AnnulerObsolescenceDuChampX : Traduction.rs_AnnulerObsolescenceDuModeleX, elementObsolete.Nom);
    }
}
