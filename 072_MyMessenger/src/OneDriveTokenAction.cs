/*
 * Undoable step that authenticates against a drive and stores the resulting token under a given
 * name. Do asks a drive helper, created for the drive type and token type, to authenticate. It
 * then adds the token to the drive, saves the project's drive properties through the persistence
 * layer, passes the token to the owner selection and calls the refresh callback. Undo removes the
 * named token, saves again and gives the owner back its previous token. A cancelled or failed step
 * sets IsAborted.
 */
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Persistance.Classe;
using MyKernel.RUI.Helper;
using MyKernel.RUI.VueModele;
using MyMessenger.BI.BI.Classe;
using MyMessenger.RUI.VueModele;
using System;
using System.Threading.Tasks;
using MyCore.FW.Helper;
using MyFile.Data.Helper;
using MyKernel.RUI.UndoRedo;
using MyTranslation.FW;

internal sealed class OneDriveTokenAction : UndoRedoBase
{
    #region private

    private readonly Projet _projet;
    private readonly PersistanceMySystemClientProgramation _persistance;
    private readonly Drive _drive;
    private readonly Action _refreshListeToken;
    private TokenBase? _token;
    private readonly string _nomToken;
    private readonly EnumTypeToken? _typeTokenOAuth;
    private readonly SelectionDriveOwnerVM? _selectionDriveOwner;
    private readonly ConfigurationServeur _configurationServeur;
    /// <summary>
    /// Captured at construction from the owner selection, so undo returns the owner to the token it
    /// had before this action.
    /// </summary>
    private TokenBase? _oldToken;

    #endregion

    #region constructeur

    public OneDriveTokenAction(Drive drive, string nomToken, Action refreshListeToken, Projet projet, PersistanceMySystemClientProgramation persistance, EnumTypeToken? typeTokenOAuth, SelectionDriveOwnerVM? selectionDriveOwner, ConfigurationServeur configurationServeur)
    {
        _projet = projet;
        _persistance = persistance;
        _drive = drive;
        _refreshListeToken = refreshListeToken;
        _nomToken = nomToken;
        _typeTokenOAuth = typeTokenOAuth;
        _selectionDriveOwner = selectionDriveOwner;
        _configurationServeur = configurationServeur;
        _oldToken = _selectionDriveOwner?.OldToken;
    }

    #endregion

    protected override async void InternalDo()
    {
        if (!await RechercherAccessToken())
        {
            // A cancelled, failed or empty authentication aborts before anything is added or
            // saved.
            IsAborted = true;
            return;
        }

        _drive.AddToken(_nomToken, _token, false);

        RetourAvecErreur retour = _persistance.EnregistrerProprietesOneDrives(_projet);

        if (!retour.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(retour, string.Empty);
            IsAborted = true;
            return;
        }

        _selectionDriveOwner?.SetToken(_token);
        _selectionDriveOwner?.UpdateToken(_token);

        _refreshListeToken?.Invoke();
    }

    protected override void InternalUnDo()
    {
        // Removes the entry Do added under the same name, and the save below rewrites the drive
        // properties without it.
        _drive.TokensUtilisateurs.Remove(_nomToken);

        RetourAvecErreur retour = _persistance.EnregistrerProprietesOneDrives(_projet);

        if (!retour.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(retour, string.Empty);
            IsAborted = true;
            return;
        }

        _selectionDriveOwner?.UpdateToken(_oldToken);
        _refreshListeToken?.Invoke();
    }

    protected override bool InternalIsUtile()
    {
        // Always recorded; there is no before-and-after value to compare.
        return true;
    }

    private async Task<bool> RechercherAccessToken()
    {
        DriveRUIHelper driveHelper = DriveRUIHelper.Creer(_drive.TypeDeDrive, _typeTokenOAuth, _configurationServeur);

        // The Graph token type gets an empty TokenGraph to fill; any other value, null included,
        // gets a TokenOAuth.
        RetourAvecErreur<TokenBase> retour = await driveHelper.Authentifier(_typeTokenOAuth == EnumTypeToken.Graph ? new TokenGraph() : new TokenOAuth(), _drive, false);

        // A cancellation returns false silently, while a failure shows its error first.
        if (retour.IsAnnuled)
            return false;

        if (!retour.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(retour, string.Empty);

            return false;
        }

        if (retour.Retour == null)
            return false;

        driveHelper.DeconnecterAsync();

        // The token is stored only after every check passes, so Do never adds a null token.
        _token = retour.Retour;

        return true;
    }

    public override string GetLibelle()
    {
        return Traduction.rs_AuthentificationOneDrive;
    }
}
