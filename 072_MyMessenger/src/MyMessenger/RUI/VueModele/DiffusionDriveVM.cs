/*
 * Drives a cloud-drive diffusion, where files are added or edited only after the sender's stored
 * token for the selected drive authenticates. The constructor builds the drive-selection and email
 * sub-view-models and registers validation rules: the token rule and the email rule on this
 * diffusion, and an API-type rule on the parent diffusion. When the selection changes,
 * ActualiserEtatBoutons walks every diffusion in the project and has each drive diffusion re-run
 * its rules and refresh its token flag. It then refreshes command availability, so the add and
 * edit buttons follow HasToken.
 */
using System;
using System.Linq;
using App.Search;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using GalroVik.FW.MyEnum;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.Commun.Regle;
using MyKernel.RUI.Helper;
using MyKernel.RUI.VueModele;
using MyMessenger.BI.BI.Classe;
using MyMessenger.RUI.VueModele.Interface;
using MyMessenger.RUI.VueModele.MyDiffusionVM;
using MyMessenger.RUI.Vue.Fenetres;
using MyTranslation.FW;

namespace MyMessenger.RUI.VueModele
{
    public sealed class DiffusionDriveVM : DiffusionReseauLocalVM
    {
        private readonly DiffusionDrive _diffusion;
        /// <summary>
        /// Created lazily on the first add or edit from the drive type and token type selected at
        /// that moment. The same instance is reused afterwards, even if another drive is selected
        /// later.
        /// </summary>
        private DriveRUIHelper _helper;

        #region Properties

        public EmailOneDriveVM EmailBase { get; }

        public SelectionDriveVM SelectionOneDrive { get; }

        /// <summary>
        /// Fails when the selected drive has no token for the sender.
        /// </summary>
        private readonly RegleLambda _regleValiderOnedrive;

        #endregion

        #region Constructeur

        internal DiffusionDriveVM(DiffusionVM owner, SourceProjetClient source, ConstructionDiffusionVM conteneur) : base(owner, source, conteneur)
        {
            _diffusion = (DiffusionDrive)ObjetBinded;
            // The selection view-model gets ActualiserEtatBoutons as its refresh callback and
            // GererChange as its change callback.
            SelectionOneDrive = new SelectionDriveOwnerVM(_diffusion, GetConstructionDiffusionVM().Projet.ObjetBinded.Projet, () => _diffusion.Createur?.Login, ActualiserEtatBoutons, this.GererChange, source,
                                                          conteneur.GetUndoRedoManager(), _Configuration);

            EmailBase = new EmailOneDriveVM(conteneur, _diffusion, EnumTypeVariables.OneDrive, GetConstructionDiffusionVM().GetUndoRedoManager());

            _regleValiderOnedrive = new RegleLambda(ValiderUtilisateurUtiliseOneDrive);
            // The rule is checked once before it is registered, so it has a result from the start.
            _regleValiderOnedrive.Verifier();
            Regles.Add(_regleValiderOnedrive);
            Regles.Add(EmailBase.GetRegleOneDrive());
            // This rule goes into the parent diffusion's rule list, not this one's, and that list
            // is checked in full just after.
            GetDiffusionVM().Regles.Add(new RegleTypeAPI(SelectionOneDrive));

            RegleHelper.Verifier(GetDiffusionVM().Regles);
        }

        private IRetourAvecErreur ValiderUtilisateurUtiliseOneDrive()
        {
            // Valid only when a drive is selected and GetToken returns a non-null token for the
            // sender's identifier. The message names the sender of the construction view-model.
            return new RetourAvecErreur(SelectionOneDrive.SelectedDrive?.Valeur.GetToken(_diffusion.Expediteur.Identifiant, false) != null, string.Format(Traduction.rs_AucunCompteOneDriveNEstAssocieX, GetConstructionDiffusionVM().Expediteur.PrenomNom));
        }

        #endregion

        #region Methodes

        /// <summary>
        /// The OneDrive rule and the diffusion-level rule are checked first, then the parent's
        /// rules, the drafting labels and the parent's warnings.
        /// </summary>
        private void GererChange()
        {
            _regleValiderOnedrive.Verifier();
            GetConstructionDiffusionVM().GetRegleDiffusion().Verifier();

            RegleHelper.Verifier(GetDiffusionVM().Regles);
            GetConstructionDiffusionVM().NotifierLibellesRedaction();
            RegleHelper.Verifier(GetDiffusionVM().Avertissements);
        }

        /// <summary>
        /// Called for each project diffusion from ActualiserEtatBoutons. It refreshes the token
        /// flag after the rules are checked again.
        /// </summary>
        private void ActualiserTokenChange()
        {
            this.GererChange();
            SelectionOneDrive.UpdateHasToken();
        }

        protected override bool AjouterCanExecute()
        {
            return SelectionOneDrive.HasToken;
        }

        /// <summary>
        /// async void: nothing is done when no drive is selected. The finally block restores the
        /// cursor on every exit, including failed or cancelled authentication.
        /// </summary>
        internal override async void AjouterFichierDiffused(string? piece)
        {
            try
            {
                if (SelectionOneDrive.SelectedDrive != null)
                {
                    WindowHelper.SetCursorWait();

                    var tok = SelectionOneDrive.SelectedDrive.Valeur.GetToken(_diffusion.Expediteur.Identifiant, false);

                    _helper ??= DriveRUIHelper.Creer(SelectionOneDrive.SelectedDrive.Valeur.TypeDeDrive, tok.TypeToken, _Configuration);

                    var retour = await _helper.Authentifier(tok, SelectionOneDrive.SelectedDrive.Valeur, false);

                    // A cancelled authentication returns silently; any other failure is shown to
                    // the user.
                    if (!retour.IsOperationReussie)
                    {
                        if (!retour.IsAnnuled)
                        {
                            Prompt.ShowRetourAvecErreur(retour);
                        }

                        return;
                    }

                    // The new file's destination and previous path both start as the drive's file
                    // identification with a null path.
                    FichierDiffused fichier = new()
                    {
                        Destination = new MyPath(SelectionOneDrive.SelectedDrive.Valeur.TypeDeDrive.ToIdentificationFichier(), null),
                        PathAncienFichier = new MyPath(SelectionOneDrive.SelectedDrive.Valeur.TypeDeDrive.ToIdentificationFichier(), null)
                    };

                    FichierDiffusedVM f = CreerFichierDiffusedVM(fichier);

                    if (!string.IsNullOrEmpty(piece))
                    {
                        f.Source = piece;
                    }

                    DriveRUIHelper monHelper = _helper;

                    // The wait cursor is cleared before the configuration window opens, so the
                    // user does not see it while working in that window.
                    WindowHelper.SetCursorNull();

                    // The true flag marks an addition; EditerExecute passes false for the same
                    // parameter.
                    var conteneur = new DriveFileConfigurationVM(f, GetConstructionDiffusionVM().Projet.ObjetBinded.Projet, monHelper, true, this, GetConstructionDiffusionVM().GetUndoRedoManager(), _Source);

                    WindowManager.ShowWindow(new ConfigurationFichierDiffusedWindow(conteneur), conteneur, true, true);
                }
            }
            finally
            {
                WindowHelper.SetCursorNull();
            }
        }

        protected override bool EditerCanExecute(FichierDiffusedVM fichierDiffusedVM)
        {
            return SelectionOneDrive.HasToken;
        }

        /// <summary>
        /// Same authentication steps as the add path, but with no wait cursor and no cursor reset.
        /// </summary>
        protected override async void EditerExecute(FichierDiffusedVM fichier)
        {
            if (SelectionOneDrive.SelectedDrive != null)
            {
                var tok = SelectionOneDrive.SelectedDrive.Valeur.GetToken(_diffusion.Expediteur.Identifiant, false);
                _helper ??= DriveRUIHelper.Creer(SelectionOneDrive.SelectedDrive.Valeur.TypeDeDrive, tok.TypeToken, _Configuration);
                var retour = await _helper.Authentifier(tok, SelectionOneDrive.SelectedDrive.Valeur, false);

                if (!retour.IsOperationReussie)
                {
                    if (!retour.IsAnnuled)
                    {
                        Prompt.ShowRetourAvecErreur(retour);
                    }

                    return;
                }

                var conteneur = new DriveFileConfigurationVM(fichier,
                                                             GetConstructionDiffusionVM().Projet.ObjetBinded.Projet,
                                                             _helper,
                                                             false,
                                                             this,
                                                             GetConstructionDiffusionVM().GetUndoRedoManager(),
                                                             _Source);

                WindowManager.ShowWindow(new ConfigurationFichierDiffusedWindow(conteneur), conteneur, true, true);
            }
        }

        private void ActualiserEtatBoutons()
        {
            // Flattens the project's diffusion tree and keeps only DiffusionVM entries.
            // Constructions without a drive diffusion are skipped by the null-conditional calls.
            foreach (DiffusionVM d in DiffusionHelper.Aplatir(GetConstructionDiffusionVM().Projet.Diffusions).OfType<DiffusionVM>())
            {
                ConstructionDiffusionVM construction = d.GetConstructionDiffusionVM();
                construction?.DiffusionOneDrive?.ActualiserTokenChange();
                construction?.NotifierLibellesRedaction();
            }

            // Re-evaluates commands so AjouterCanExecute and EditerCanExecute pick up the new
            // token state.
            CommandHelper.MettreAJourCanExecute();
        }

        #endregion
    }
}
