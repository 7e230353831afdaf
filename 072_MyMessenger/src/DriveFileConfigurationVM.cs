/*
 * Lets the user pick a drive folder or file as the target of a diffused file.
 * SelectionneFichierExecute opens a modal, folders-only drive explorer rooted at the slash of the
 * helper's drive type. On confirmation it splits the choice into a folder ending in a slash and a
 * file name, and hands both to AffecterChemin with the caller's flag. The base is built with
 * EnumTypeDiffusion.ReseauLocal.
 */
using System.IO;
using MyFile.Data.Helper;
using GalroVik.FW.Helper;
using GalroVik.RUI.Vue;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.BI.Resources;
using MyKernel.RUI.Helper;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.Vue.Fenetres;
using MyKernel.RUI.VueModele;
using MyMessenger.RUI.VueModele;
// ReSharper disable LocalizableElement

internal sealed class DriveFileConfigurationVM : ConfigurationFichierDiffusedBaseVM
{
    private readonly DriveRUIHelper m_DriveRUIHelper;

    public DriveFileConfigurationVM(FichierDiffusedVM fichierDiffusedVM, Projet projet, DriveRUIHelper driveRUIHelper,
        bool isEditionMode, DiffusionReseauLocalVM diffusionReseauLocalVM, UndoRedoManager undoRedoManager, SourceProjetClient sourceProjetClient)
        : base(fichierDiffusedVM, projet, EnumTypeDiffusion.ReseauLocal, isEditionMode, diffusionReseauLocalVM, undoRedoManager, sourceProjetClient)
    {
        this.m_DriveRUIHelper = driveRUIHelper;
    }

    protected override void SelectionneFichierExecute(bool obj)
    {
        EnumIdentificationFichier typeDeDrive = this.m_DriveRUIHelper.TypeDeDrive.ToIdentificationFichier();
        var vm = new ExplorateurDriveVM(this.m_DriveRUIHelper, ExplorateurDriveVM.EnumTypeFiltre.DossiersUniquement, new MyPath(typeDeDrive, PathHelper.Slash));
        // If the dialog is cancelled, nothing is assigned.
        if (WindowManager.ShowWindow(new FormExplorateur(vm), vm, isShowDialog: true))
        {
            var selectedFolder = vm.PathFichier;
            // A path with an extension is taken as a file and split into its folder and file name.
            // Any other path is a folder, and the file name is empty.
            if (Path.HasExtension(selectedFolder))
            {
                string nomDossier = PathHelper.GetNomDossier(selectedFolder);
                string nomFichier = PathHelper.GetNomFichier(selectedFolder, false);

                // Both branches end the folder with a slash before it is stored.
                nomDossier = nomDossier.InsureSeparatorFinal(PathHelper.Slash);
                this.AffecterChemin(obj, nomDossier, nomFichier);
            }
            else
            {
                selectedFolder = selectedFolder.InsureSeparatorFinal(PathHelper.Slash);
                this.AffecterChemin(obj, selectedFolder, string.Empty);
            }
        }
    }
}
