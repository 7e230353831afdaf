/*
 * Undoable change of a field's SQL name, built on an updatable-value action whose property
 * accessors read and write the field's NomSQL. The constructor calls GestionDW with the
 * automatic-undo flag and false. The factory method forwards every argument, including that flag,
 * to a new instance of this type, so copies keep the same setting.
 */
using MyData.RUI.UndoRedo;
using MyData.RUI.VueModele;
using MyData.RUI.VueModele.Interface;
using GalroVik.RUI.Langage;

internal sealed class SqlNameChange : UpdatableValueAction<string>
{
    public SqlNameChange(IChampModeleVM champ, string nouvelleValeur, string descriptionModif,
        string langue, ConstructionModeleVM objetModeleVm, bool isUndoAutomatique)
        : base(champ, nouvelleValeur, descriptionModif, langue, objetModeleVm)
    {
        GestionDW(isUndoAutomatique, false);
    }

    protected override void SetPropriete(string value)
    {
        _Champ.NomSQL = value;
    }

    protected override string GetPropriete()
    {
        return _Champ.NomSQL;
    }

    protected override ModifierProprieteChampBase<string> GetActionModifierProprieteChampData(IChampModeleVM champ,
        string nouvelleValeur, string descriptionModif, string langue, ConstructionModeleVM objetModeleVm,
        bool isUndoAutomatique)
    {
        return new SqlNameChange(champ, nouvelleValeur, descriptionModif, langue, objetModeleVm, isUndoAutomatique);
    }
}
