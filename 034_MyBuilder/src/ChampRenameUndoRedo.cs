/*
 * Undoable rename of a field view model. The constructor captures the name before and after the
 * rename. InternalDo writes the new name into Nom and InternalUnDo writes back the old one.
 * GetLibelle builds a translated label that quotes both names.
 */
using MyTranslation.FW;
using MyKernel.RUI.UndoRedo;
using MyBuilder.RUI.VueModele;

internal sealed class ChampRenameUndoRedo : UndoRedoBase
{
    private readonly IChampBaseComplementVM _ChampBaseComplementVM;
    private readonly string _NomAvant;
    private readonly string _NomApres;
    public ChampRenameUndoRedo(IChampBaseComplementVM champBaseComplementVM, 
        string nomAvant,
        string nomApres)
    {
        _ChampBaseComplementVM = champBaseComplementVM;
        _NomAvant = nomAvant;
        _NomApres = nomApres;
    }

    protected override void InternalDo()
    {
        _ChampBaseComplementVM.Nom = _NomApres;
    }

    protected override void InternalUnDo()
    {
        _ChampBaseComplementVM.Nom = _NomAvant;
    }

    /// <summary>
    /// The step always counts as useful, even when both names are equal.
    /// </summary>
    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        return $"{Traduction.rs_RenommageDuChamp} \"{_NomAvant}\" {Traduction.rs_En} \"{_NomApres}\"";
    }
}
