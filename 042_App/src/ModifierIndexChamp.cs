/*
 * Ties the generic field-value action to a field's IsIndex flag. The two accessor overrides read
 * and write IsIndex on the target field. The factory override builds a further index action from
 * the same kind of arguments.
 */
using MyCore.FW.Helper;
using MyData.BI.Classe;
using MyData.RUI.UndoRedo;
using MyData.RUI.VueModele;
using MyKernel.BI.BI.Classe;

/// <summary>
/// Action modifiant l'indexation d'un champ
/// </summary>
internal class ModifierIndexChamp : UpdatableValueAction<bool>
{
    public ModifierIndexChamp(IChampModeleVM cible
        , bool finalValeur
        , bool initValeur
        , string delegateName
        , ConstructionModeleVM modele
        , bool setValueFromInit)
        : base(cible, finalValeur, initValeur, delegateName, modele)
    {
        // setValueFromInit is forwarded to GestionDW together with false, where the qualification
        // action passes true in that position.
        GestionDW(setValueFromInit, false);
    }

    protected override void SetPropriete(bool valeur)
    {
        _Champ.IsIndex = valeur;
    }

    protected override bool GetPropriete()
    {
        return _Champ.IsIndex;
    }

    protected override ModifierProprieteChampBase<bool> GetActionModifierProprieteChampData(IChampModeleVM cible, bool finalValeur, bool initValeur, string delegateName, ConstructionModeleVM modele, bool setValueFromInit)
    {
        return new ModifierIndexChamp(cible, finalValeur, initValeur, delegateName, modele, setValueFromInit);
    }
}
