using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using App.Views;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyTranslation.FW;

/// <summary>
/// The OneDrive Pro entries' commands: add, rename, delete, and the drives that an apply replaces.
/// </summary>
internal sealed partial class DriveOwnerVM
{
    private DriveRenameVM OnSelectedOneDriveConfigChanged(Drive drive) => new DriveRenameVM(this, drive, false, _selecteur);

    /// <summary>
    /// A new OneDrive Pro entry of the project, selected and opened for renaming.
    /// </summary>
    private void OnCreationOneDriveConfig()
    {
        Drive drive = new Drive(_projetAdministratorDC.ObjetBinded, EnumTypeDrive.OneDrive) { Nom = Traduction.rs_CompteOneDrive, IsDrivePro = true };
        DriveRenameVM oneDrive = new DriveRenameVM(this, drive, true, _selecteur);
        OneDrives.Add(oneDrive);
        Selecteur.SelectedItem = oneDrive;
        OnRenommerSelectedOneDriveCommand();
    }

    private bool CanRenommerSelectedOneDriveCommand() => Selecteur.SelectedItem != null;

    private void OnRenommerSelectedOneDriveCommand()
    {
        Selecteur.SelectedItem.NomEnCoursRenommage = Selecteur.SelectedItem.Nom;
        Selecteur.SelectedItem.IsInEdition = true;
    }

    private bool CanSupprimerSelectedOneDriveCommand() => Selecteur.SelectedItem != null;

    /// <summary>
    /// A drive already in the project is kept for removal when the edits are applied.
    /// </summary>
    private void OnSupprimerSelectedOneDriveCommand()
    {
        DriveRenameVM oneDrive = Selecteur.SelectedItem;
        if (!oneDrive.IsInitiallyModified())
        {
            _toDeleteDrives.Add(oneDrive.ObjetBinded);
        }
        OneDrives.Remove(oneDrive);
    }

    private bool CanTesterConnexionCommand() => Selecteur.SelectedItem != null;

    /// <summary>The entries' view, sorted by name.</summary>
    internal ListCollectionView GetCollectionView() => _collectionView;

    /// <summary>
    /// The project's drives that an apply replaces: those of the modified entries and those deleted.
    /// </summary>
    internal List<Drive> GetOneDrivesLiesAuProjet()
    {
        return OneDrives.Where(x => x.IsModified && !x.IsInitiallyModified()).Select(x => x.ObjetBinded).Concat(_toDeleteDrives).ToList();
    }
}
