/*
 * Base for undoable renames of any object with a settable Nom. The constructor records the current
 * name, Do writes the target name, and undo writes the recorded name back.
 */
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.UndoRedo;
using MyTranslation.FW;

internal abstract class RenameAction<T> : UndoRedoBase where T : class, INomModifiable
{
    private readonly T _ObjetBinded;
    private readonly string _NameStart;
    private readonly string _NameTarget;
    private readonly string _Libelle;

    protected RenameAction(T folderItem, string name, string libelle)
    {
        _ObjetBinded = folderItem;
        _NameStart = _ObjetBinded.Nom;
        _NameTarget = name;
        _Libelle = libelle;
    }

    protected override void InternalDo()
    {
        _ObjetBinded.Nom = _NameTarget;
    }

    protected override void InternalUnDo()
    {
        _ObjetBinded.Nom = _NameStart;
    }

    #region "IUndoRedo Interface"

    protected override bool InternalIsUtile()
    {
        // Renaming to the identical name (ordinal comparison) makes the action useless, so a
        // case-only change such as a to A still counts.
        return _NameStart != _NameTarget;
    }

    public override string GetLibelle()
    {
        // Without a given label, a translated message is formatted with the old and new names, for
        // example A and B.
        return _Libelle ?? string.Format(Traduction.rs_RenommageDuDossierXenY, _NameStart, _NameTarget);
    }

    #endregion
}
