using System;
using MyData.RUI.UndoRedo;
using MyData.RUI.VueModele;
using MyKernel.BI.BI.MyEnum;

/// <summary>
/// Undoable change of whether a field's values must lie in the range of another model's field.
/// </summary>
internal sealed class SetQualiteIsDansPlageAction : DelegatePropertyModifier<bool>
{
    public SetQualiteIsDansPlageAction(IChampModeleVM champ, Action<IChampModeleVM, bool> setter, bool ancienneValeur, bool nouvelleValeur, string libelle, ConstructionModeleVM constructionModele)
        : base(champ, setter, ancienneValeur, nouvelleValeur, libelle, constructionModele)
    {
    }

    protected override bool GetPropriete() => _Champ.ObjetBinded.QualiteIsDansPlage;

    protected override ModifierProprieteChampBase<bool> GetActionModifierProprieteChampData(IChampModeleVM champ, bool ancienneValeur, bool nouvelleValeur, string libelle, ConstructionModeleVM constructionModele, bool isUndoAutomatique)
        => new SetQualiteIsDansPlageAction(champ, Setter, ancienneValeur, nouvelleValeur, libelle, constructionModele);
}

/// <summary>
/// Undoable change of the model whose field gives a field's range of values.
/// </summary>
internal sealed class SetQualitePlageModeleAction : DelegatePropertyModifier<string>
{
    public SetQualitePlageModeleAction(IChampModeleVM champ, Action<IChampModeleVM, string> setter, string ancienneValeur, string nouvelleValeur, string libelle, ConstructionModeleVM constructionModele)
        : base(champ, setter, ancienneValeur, nouvelleValeur, libelle, constructionModele)
    {
    }

    protected override string GetPropriete() => _Champ.ObjetBinded.QualitePlageModeleId;

    protected override ModifierProprieteChampBase<string> GetActionModifierProprieteChampData(IChampModeleVM champ, string ancienneValeur, string nouvelleValeur, string libelle, ConstructionModeleVM constructionModele, bool isUndoAutomatique)
        => new SetQualitePlageModeleAction(champ, Setter, ancienneValeur, nouvelleValeur, libelle, constructionModele);
}

/// <summary>
/// Undoable change of the field that gives a field's range of values.
/// </summary>
internal sealed class SetQualitePlageChampAction : DelegatePropertyModifier<string>
{
    public SetQualitePlageChampAction(IChampModeleVM champ, Action<IChampModeleVM, string> setter, string ancienneValeur, string nouvelleValeur, string libelle, ConstructionModeleVM constructionModele)
        : base(champ, setter, ancienneValeur, nouvelleValeur, libelle, constructionModele)
    {
    }

    protected override string GetPropriete() => _Champ.ObjetBinded.QualitePlageChampId;

    protected override ModifierProprieteChampBase<string> GetActionModifierProprieteChampData(IChampModeleVM champ, string ancienneValeur, string nouvelleValeur, string libelle, ConstructionModeleVM constructionModele, bool isUndoAutomatique)
        => new SetQualitePlageChampAction(champ, Setter, ancienneValeur, nouvelleValeur, libelle, constructionModele);
}

/// <summary>
/// Undoable change of where a field's range of values is read: in the source or in the warehouse.
/// </summary>
internal sealed class ChampSourcePlageAction : DelegatePropertyModifier<EnumQualiteSourcePlage>
{
    public ChampSourcePlageAction(IChampModeleVM champ, Action<IChampModeleVM, EnumQualiteSourcePlage> setter, EnumQualiteSourcePlage ancienneValeur, EnumQualiteSourcePlage nouvelleValeur, bool isRedoAutomatique, string libelle, ConstructionModeleVM constructionModele)
        : base(champ, setter, ancienneValeur, nouvelleValeur, libelle, constructionModele)
    {
        GestionDW(isRedoAutomatique, false);
    }

    protected override EnumQualiteSourcePlage GetPropriete() => _Champ.ObjetBinded.QualiteSourcePlage;

    protected override ModifierProprieteChampBase<EnumQualiteSourcePlage> GetActionModifierProprieteChampData(IChampModeleVM champ, EnumQualiteSourcePlage ancienneValeur, EnumQualiteSourcePlage nouvelleValeur, string libelle, ConstructionModeleVM constructionModele, bool isRedoAutomatique)
        => new ChampSourcePlageAction(champ, Setter, ancienneValeur, nouvelleValeur, isRedoAutomatique, libelle, constructionModele);
}
