/*
 * Handles an email diffusion whose attachments are picked through a file-browser window. New
 * attachments and edits use the same window with an add or edit flag. Deletion asks for
 * confirmation and then goes through the undo/redo manager.
 */
using App.Search;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using GalroVik.FW.MyEnum;
using GalroVik.RUI.Vue;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyMessenger.BI.BI.Classe;
using MyMessenger.RUI.Vue.Fenetres;
using MyMessenger.RUI.VueModele.Interface;
using MyMessenger.RUI.VueModele.MyDiffusionVM;
using MyTranslation.FW;

namespace MyMessenger.RUI.VueModele
{
    public sealed class DiffusionEmailVM : DiffusionReseauLocalVM
    {
        #region Fields

        private readonly EmailBaseVM<DiffusionEmail> _emailBase;

        #endregion

        #region Constructeur

        internal DiffusionEmailVM(DiffusionVM owner, SourceProjetClient source, ConstructionDiffusionVM conteneur) : base(owner, source, conteneur)
        {
            // Binds the email settings to the owner's bound object, which must be a
            // DiffusionEmail, and shares the construction's undo/redo manager.
            _emailBase = new EmailBaseVM<DiffusionEmail>((DiffusionEmail)owner.ObjetBinded, EnumTypeVariables.EmailMessenger, GetConstructionDiffusionVM().GetUndoRedoManager());
        }

        #endregion

        #region Properties

        /// <summary>
        /// Permet de récupérer les informations de l'objet <see cref="T:MyKernel.RUI.VueModele.EmailBaseVM`1" />
        /// </summary>
        public EmailBaseVM<DiffusionEmail> EmailBase => _emailBase;

        #endregion

        #region Methodes

        internal override void AjouterFichierDiffused(string? piece)
        {
            // Starts from an empty FichierDiffused. A non-empty piece path, for example a dropped
            // file, becomes its source; null or "" leaves the source unset.
            FichierDiffusedVM f = CreerFichierDiffusedVM(new FichierDiffused());

            if (!string.IsNullOrEmpty(piece))
            {
                f.Source = piece;
            }

            // The true flag marks an addition; EditerExecute passes false.
            FichierOrigineEditVM conteneur = new(f, true, this, GetConstructionDiffusionVM().GetUndoRedoManager(), _Source);
            WindowManager.ShowWindow(new FileBrowserWindow(conteneur), conteneur, true, true);
        }

        protected override void EditerExecute(FichierDiffusedVM fichier)
        {
            FichierOrigineEditVM conteneur = new(fichier, false, this, GetConstructionDiffusionVM().GetUndoRedoManager(), _Source);

            WindowManager.ShowWindow(new FileBrowserWindow(conteneur), conteneur, true, true);
        }

        protected override void SupprimerExecute(FichierDiffusedVM piece)
        {
            // Only an explicit Yes removes the attachment.
            if (Prompt.ShowQuestion(Traduction.rs_VVSupprimerPieceJointe) == EnumDialogResult.Yes)
            {
                // The removal runs as an undo/redo action. It uses the source's name, which
                // requires _Source to be a SourceBase.
                UndoRedoManager.Do(new RemoveFichierDiffusedAction(piece, ListeFichierDiffused, GetDiffusionVM(), _Configuration, ((SourceBase)_Source).Nom));
            }
        }

        #endregion
    }
}
