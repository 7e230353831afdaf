/*
 * Makes an undoable change to a field's display mask, written directly on the bound field object.
 * The base class carries the new and old values. The constructor passes the trigger flag and true
 * to GestionDW, unlike the visibility action, which passes false.
 */
using MyData.RUI.UndoRedo;
using MyData.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW;

internal sealed class MasqueAffichageChangeAction : ModifierProprieteChampBase<MasqueAffichage>
{
    public MasqueAffichageChangeAction(IChampModeleVM champVM, MasqueAffichage valueNew, MasqueAffichage valueOld, string libelle, ConstructionModeleVM constructionModeleVM, bool isTrigger)
        : base(champVM, valueNew, valueOld, libelle, constructionModeleVM)
    {
        GestionDW(isTrigger, true);
    }

    protected override void SetPropriete(MasqueAffichage value)
    {
        _Champ.ObjetBinded.Masque = value;
    }

    protected override MasqueAffichage GetPropriete()
    {
        return _Champ.ObjetBinded.Masque;
    }
  
    protected override ModifierProprieteChampBase<MasqueAffichage> GetActionModifierProprieteChampData(IChampModeleVM champVM, MasqueAffichage valueNew, MasqueAffichage valueOld, string libelle, ConstructionModeleVM constructionModeleVM, bool isTrigger)
    {
        // Returns a fresh mask action for the given field and value pair, keeping the trigger
        // flag.
        return new MasqueAffichageChangeAction(champVM, valueNew, valueOld, libelle, constructionModeleVM, isTrigger);
    }

}
