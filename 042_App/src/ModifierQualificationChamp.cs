/*
 * Ties the generic field-property action to a field's Qualification value. The value is read and
 * written through two expression-bodied accessors on the target field. A factory override creates
 * another qualification action from the given values.
 */
using MyCore.FW.Helper;
using MyData.RUI.UndoRedo;
using MyData.RUI.VueModele;
using MyKernel.BI; using MyKernel.BI.BI.MyEnum;

/// <summary>
/// Action modification de :
/// Qualification du champ
/// </summary>
internal class ModifierQualificationChamp : ModifierProprieteChampBase<EnumQualification>
{
    internal ModifierQualificationChamp
        (
            IChampModeleVM cible
            , EnumQualification finalValeur
            , EnumQualification initValeur
            , string delegateName
            , ConstructionModeleVM modele
            , bool setValueFromInit)
        : base(cible, finalValeur, initValeur, delegateName, modele)
    {
        // setValueFromInit is forwarded to GestionDW together with true; the index action passes
        // false in that second position.
        GestionDW(setValueFromInit, true);
    }

    protected override void SetPropriete(EnumQualification valeur) => _Champ.Qualification = valeur;

    protected override EnumQualification GetPropriete() => _Champ.Qualification;

    protected override ModifierProprieteChampBase<EnumQualification> GetActionModifierProprieteChampData(IChampModeleVM cible, EnumQualification finalValeur, EnumQualification initValeur, string delegateName, ConstructionModeleVM modele, bool setValueFromInit)
    {
        return new ModifierQualificationChamp(cible, finalValeur, initValeur, delegateName, modele, setValueFromInit);
    }
}
