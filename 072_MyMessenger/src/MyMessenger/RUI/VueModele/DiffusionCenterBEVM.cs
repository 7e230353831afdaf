/*
 * Specializes the local-network diffusion view-model for CenterBE targets. Every diffused file it
 * creates is wrapped as a DiffusedFileVM. Editing opens a CenterBE-specific modification window,
 * which is given the project, the undo/redo manager, the source and the version-history provider
 * of the enclosing construction view-model.
 */
using System.Linq;
using App.Search;
using MyException.FW.Classe;
using GalroVik.FW.MyEnum;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.Helper;
using MyKernel.RUI.VueModele;
using MyMessenger.BI.BI.Classe;
using MyMessenger.RUI.VueModele.Interface;
using MyMessenger.RUI.VueModele.MyDiffusionVM;
using MyMessenger.RUI.Vue.Fenetres;
using MyPersistanceCenter.Interface.Classes.DTO;
using MyTranslation.FW;
using System.Windows;

namespace MyMessenger.RUI.VueModele
{
    public sealed class DiffusionCenterBEVM : DiffusionReseauLocalVM
    {
        #region Constructeur

        internal DiffusionCenterBEVM(DiffusionVM owner, SourceProjetClient source, ConstructionDiffusionVM conteneur) : base(owner, source, conteneur)
        {
        }

        #endregion

        #region Overriden Methodes

        protected override FichierDiffusedVM CreerFichierDiffusedVM(FichierDiffused fichierDiffused)
        {
            // The cast requires each diffused file reaching this diffusion to be a
            // FichierDiffusedCenterBE; any other type throws InvalidCastException.
            return new DiffusedFileVM(GetDiffusionVM(), (FichierDiffusedCenterBE)fichierDiffused, _Source.PersistanceProjet, GetConstructionDiffusionVM().ServiceExpeditionClient);
        }

        /// <summary>
        /// The window edits the file passed in.
        /// </summary>
        protected override void EditerExecute(FichierDiffusedVM fichier)
        {
            // The cast to DiffusedFileVM holds for files built by CreerFichierDiffusedVM above.
            // The edit state is held by this configuration object, which is shared between the
            // window and WindowManager.
            var conteneur = new ConfigurationFichierDiffusedCenterBEVM((DiffusedFileVM)fichier, GetConstructionDiffusionVM().Projet.ObjetBinded.Projet, EnumTypeDiffusion.CenterBE,
                                                                 false,
                                                                 this,
                                                                 GetConstructionDiffusionVM().GetUndoRedoManager(), _Source, false, GetConstructionDiffusionVM().GetHistoriqueVersionsCenter);

            WindowManager.ShowWindow(new FormModificationFichierDifusedCenterBE(conteneur), conteneur, true, true);
        }

        #endregion
    }
}
