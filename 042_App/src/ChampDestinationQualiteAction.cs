/*
 * Records an undoable change to the QualitePlageModeleId of a ChampDestinationVM output field,
 * relying on DelegatePropertyModifier to hold the old and new values. GetPropriete reads the live
 * value from the bound object. GetActionModifierProprieteChampData builds another action of this
 * same kind for the field it is given, passing the inherited Setter as the way the value gets
 * written.
 */
using System;
using MyCore.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW;
using MyData.RUI.UndoRedo;
using MyData.RUI.VueModele;
using MyData.RUI.VueModele.ConstructionModele;

internal sealed class ChampDestinationQualiteAction : DelegatePropertyModifier<string>
{
    public ChampDestinationQualiteAction(ChampDestinationVM pChampDestinationVM,
                                            Action<IChampModeleVM, string> pActionPropriete, string pNomPropriete,
                                            string pAncienneValeurDeLaPropriete, string pNouvelleValeurDeLaPropriete,
                                            ConstructionModeleVM pConstructionModeleVM)
        : base(pChampDestinationVM, pActionPropriete, pNomPropriete, pAncienneValeurDeLaPropriete,
               pNouvelleValeurDeLaPropriete, pConstructionModeleVM)
    {
    }

    protected override string GetPropriete()
    {
        // Reads straight from the bound object, so the result is the model's value at the time of
        // the call, not a copy kept by the action.
        return _Champ.ObjetBinded.QualitePlageModeleId;
    }

    protected override ModifierProprieteChampBase<string> GetActionModifierProprieteChampData(IChampModeleVM pChampModeleVM, string pNomPropriete,
                                                string pAncienneValeurDeLaPropriete, string pNouvelleValeurDeLaPropriete,
                                                ConstructionModeleVM pConstructionModeleVM, bool pIsUndoReset)
    {
        // Only a ChampDestinationVM can carry this property. Any other field type ends in the
        // InterneException below, whose message names the field, the expected type and the type
        // received.
        switch (pChampModeleVM)
        {
            case ChampDestinationVM destinationVM:
                return new ChampDestinationQualiteAction(destinationVM, Setter, pNomPropriete,
                                                 pAncienneValeurDeLaPropriete, pNouvelleValeurDeLaPropriete,
                                                 pConstructionModeleVM);
            default:
                throw new InterneException($"L'action {pChampModeleVM.Nom} n'est pas gérée. Le type attendu était {typeof(ChampDestinationVM)}, le type recupéré étant {pChampModeleVM.GetType()}.");

        }
    }
}
