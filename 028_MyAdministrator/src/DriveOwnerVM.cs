/*
 * Backs the list of professional OneDrive drives of an administrator project. The constructor
 * wraps each pro drive in a DriveRenameVM, sorts the displayed view by name and prepares an empty
 * list of drives to delete. Commands are created on first access and act on the row chosen through
 * the single-selection helper. Connection testing authenticates a temporary copy of the selected
 * drive. Creation and modification both produce a OneDriveUndoRedo over the project and this view
 * model.
 */
using App.Views;
using MyAdministrator.RUI.Vue.Serveur;
using MyCore.FW.Helper;
using MyFile.Data;
using GalroVik.RUI.VueModele;
using GalroVik.FW.Authentification;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.FW.Interface;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.PlatformInvoke;
using MyKernel.RUI.Helper;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.Menu;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.UndoRedo.Serveur;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using DevExpress.Xpf.Core;
using MyAdministrator.RUI.Vue.OneDrive;
using MyAdministrator.RUI.VueModele;

using MyKernel.RUI.KERNEL.Vue.UserControls;
using MyTranslation.FW;

using MyException.FW.Classe;

internal sealed partial class DriveOwnerVM : ProprieteVueModeleDCBase
{
    private readonly ProjetAdministratorDC _projetAdministratorDC;
    private readonly ListCollectionView _collectionView;
    private readonly SelecteurUnique<DriveRenameVM> _selecteur;
    private ICommand _ajouterCommand;
    private ICommand _renommerSelectedOneDriveCommand;
    private ICommand _supprimerSelectedOneDriveCommand;
    private ICommand _testerConnexionCommand;
    private readonly List<Drive> _toDeleteDrives;

    public DriveOwnerVM(ProjetAdministratorDC projetAdministratorDC, UndoRedoManager undoRedoManager)
        : base(false, undoRedoManager, true)
    {
        _projetAdministratorDC = projetAdministratorDC;
        // The selector key joins the DriveOwnerVM name and the project name, e.g.
        // "DriveOwnerVM_Paris" for a project named Paris.
        _selecteur = new SelecteurUnique<DriveRenameVM>($@"{nameof(DriveOwnerVM)}_{projetAdministratorDC.ObjetBinded.Nom}");

        // Only drives flagged IsDrivePro are listed. Each one becomes a row through
        // OnSelectedOneDriveConfigChanged.
        OneDrives = new ObservableCollection<DriveRenameVM>(_projetAdministratorDC.ObjetBinded.Drives.Where(p => p.IsDrivePro).Select(OnSelectedOneDriveConfigChanged));

        // Bound controls use the default view of OneDrives, so setting CustomSort here orders the
        // displayed rows with NomComparer without reordering the collection itself.
        _collectionView = (ListCollectionView)CollectionViewSource.GetDefaultView(OneDrives);
        _collectionView.CustomSort = new NomComparer();

        // The list starts empty for every new instance.
        _toDeleteDrives = new List<Drive>();
    }

    public SelecteurUnique<DriveRenameVM> Selecteur { get { return _selecteur; } }

    /// <summary>
    /// Each command is built on first read and then reused, so every binding sees the same
    /// instance. The rename, delete and test commands also carry a can-execute check.
    /// </summary>
    public ICommand AjouterCommand => _ajouterCommand ?? (_ajouterCommand = new DelegateCommand(OnCreationOneDriveConfig));

    public ICommand RenommerSelectedOneDriveCommand => _renommerSelectedOneDriveCommand ?? (_renommerSelectedOneDriveCommand = new DelegateCommand(OnRenommerSelectedOneDriveCommand, CanRenommerSelectedOneDriveCommand));

    public ICommand SupprimerSelectedOneDriveCommand => _supprimerSelectedOneDriveCommand ?? (_supprimerSelectedOneDriveCommand = new DelegateCommand(OnSupprimerSelectedOneDriveCommand, CanSupprimerSelectedOneDriveCommand));

    /// <summary>
    /// Permet de tester l'authentification du drive.
    /// </summary>
    public ICommand TesterConnexionCommand => _testerConnexionCommand ?? (_testerConnexionCommand = new DelegateCommand(OnTesterConnexionCommand, CanTesterConnexionCommand));

    public ObservableCollection<DriveRenameVM> OneDrives { get; }

    private async void OnTesterConnexionCommand()
    {
        var configuration = _projetAdministratorDC.CnxAdministrator.Configuration;
        var driveRUIHelper = new DriveRUIHelper(EnumTypeDrive.OneDrive, configuration);
        // The test runs on a new Drive that holds only the selected row's name, encrypted key and
        // service resource, so authenticating does not touch the project's stored drive.
        // Selecteur.SelectedItem must be non-null when this runs.
        var drive = new Drive { Nom = Selecteur.SelectedItem.Nom, CleOneDriveProCrypted = Selecteur.SelectedItem.CleOneDriveProCrypted, ServiceResource = Selecteur.SelectedItem.ServiceResource, IsDrivePro = true};
        var retour = await driveRUIHelper.Authentifier(new TokenGraph(), drive, true);
        // A cancelled authentication ends quietly, with no message shown.
        if (retour.IsAnnuled)
        {
            return;
        }
        if (retour.IsOperationReussie)
        {
            // Success is reported through the warning prompt, using the success text.
            Prompt.ShowWarning(Traduction.rs_ConnexionRealiseeAvecSucces);
        }
        else
        {
            Prompt.ShowRetourAvecErreur(retour, string.Empty);
        }
    }

    public override UndoRedoBase CreerUndoRedoPourCreation()
    {
        // Creation and modification share one path: both return a new OneDriveUndoRedo built from
        // the project and this view model.
        return CreerUndoRedoPourModification();
    }

    public override UndoRedoBase CreerUndoRedoPourModification()
    {
        return new OneDriveUndoRedo(_projetAdministratorDC, this);
    }
}
