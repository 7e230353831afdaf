/*
 * Undoable change of a destination field's QualitePlageChampId string, built on the delegate-based
 * property modifier. The current value is read from the bound object. The factory method creates
 * another instance of this type for a given field, reusing this instance's setter. Only
 * destination fields are accepted; any other field type makes the factory throw an
 * InterneException naming the field and both types.
 */
using System;
using MyData.RUI.UndoRedo;
using MyData.RUI.VueModele;
using MyData.RUI.VueModele.Interface;
using MyKernel.BI.Helper;
using MyCore.FW.Classe;
using GalroVik.RUI.Langage;

internal sealed class PlageChampIdChange : DelegatePropertyModifier<string>
{
    public PlageChampIdChange(ChampDestinationVM champ, Action<IChampModeleVM, string> setter, string nouvelleValeur,
        string descriptionModif, string langue, ConstructionModeleVM objetModeleVm)
        : base(champ, setter, nouvelleValeur, descriptionModif, langue, objetModeleVm)
    {
    }

    protected override string GetPropriete()
    {
        return _Champ.ObjetBinded.QualitePlageChampId;
    }

    protected override ModifierProprieteChampBase<string> GetActionModifierProprieteChampData(IChampModeleVM champ,
        string nouvelleValeur, string descriptionModif, string langue, ConstructionModeleVM objetModeleVm,
        bool isUndoAutomatique)
    {
        if (champ is ChampDestinationVM)
        {
            return new PlageChampIdChange((ChampDestinationVM)champ, Setter, nouvelleValeur, descriptionModif, langue,
                                          objetModeleVm);
        }

        throw new InterneException("La propriété <" + champ.Nom + "> n'est pas de type <" +
                                   typeof(ChampDestinationVM) + ">, il est de type <" + champ.GetType());
    }
}
