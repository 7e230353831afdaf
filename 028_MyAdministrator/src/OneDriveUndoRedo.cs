/*
 * Records one edit of the project's drive list as an undoable action. The constructor snapshots
 * the modified rename entries, the drives built from them and the drives linked to the project.
 * Each rename entry also becomes a sub-action. Doing swaps the old drives for the new ones in the
 * bound list, and undoing swaps them back. The entries' modified flags are cleared after do and
 * set again after undo.
 */
using App.Views;
using MyAdministrator.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;
using System.Linq;
using static MyTranslation.FW.Traduction;

internal sealed class OneDriveUndoRedo : UndoRedoBase
{
    #region Fields

    private readonly ProjetAdministratorDC _proj;

    private readonly System.Collections.Generic.List<DriveRenameVM> oneDrivesModifies;

    private readonly System.Collections.Generic.List<Drive> oneDrivesNew;

    private readonly System.Collections.Generic.List<Drive> oneDrivesOld;

    #endregion Fields

    #region Constructors

    public OneDriveUndoRedo(ProjetAdministratorDC proj, DriveOwnerVM instance)
    {
        _proj = proj;
        oneDrivesModifies = instance.OneDrives.Where(x => x.IsModified).ToList();
        foreach (DriveRenameVM item in oneDrivesModifies)
        {
            AddSousAction(new OneDriveUndoAction(item));
        }

        // Built once from the same filter as the rename entries, so do and undo always work on the
        // same Drive objects.
        oneDrivesNew = instance.OneDrives.Where(x => x.IsModified).Select(x => x.ToDrive()).ToList();
        oneDrivesOld = instance.GetOneDrivesLiesAuProjet();
    }

    #endregion Constructors

    #region Methods

    protected override void InternalDo()
    {
        foreach (Drive item in oneDrivesOld)
        {
            _ = _proj.ObjetBinded.Drives.Remove(item);
        }

        _proj.ObjetBinded.Drives.AddRange(oneDrivesNew);
        // Marks the project as modified so the drive change counts as unsaved.
        _proj.SetIsModified(true);
    }

    #endregion Methods

    protected override void InternalPostDo()
    {
        base.InternalPostDo();
        foreach (DriveRenameVM item in oneDrivesModifies)
        {
            item.IsModified = false;
        }

        _proj.SetIsModified(true);
    }

    protected override void InternalUnDo()
    {
        foreach (Drive item in oneDrivesNew)
        {
            _ = _proj.ObjetBinded.Drives.Remove(item);
        }

        _proj.ObjetBinded.Drives.AddRange(oneDrivesOld);
    }

    protected override void InternalPostUnDo()
    {
        base.InternalPostDo();
        foreach (DriveRenameVM item in oneDrivesModifies)
        {
            item.IsModified = true;
        }
    }

    /// <summary>
    /// The action is kept only if at least one of the three snapshots has an entry.
    /// </summary>
    protected override bool InternalIsUtile()
    {
        return oneDrivesModifies.Any() || oneDrivesNew.Any() || oneDrivesOld.Any();
    }

    public override string GetLibelle()
    {
        return rs_ModificationOneDrives;
    }
}
