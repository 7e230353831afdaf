/*
 * Signs a user in with MSAL and then reads and writes items on that user's Microsoft Graph drive:
 * lookups, listing, download, upload, move, delete, folder creation and sharing links.
 * AuthentifierAsync has to run first, because it sets the read-only flag and the
 * GraphServiceClient and records the root name that the other methods use. Most operations turn a
 * MyPath into a request through DrivePathHelper.ItemWithPath, starting from GetRoot or from ids
 * returned by GetDriveIdAsync and GetParentIdOrRootAsync. In write mode the folder named by
 * Constante.SeparateurDossier is created on demand, and paths without that separator are prefixed
 * with it. Failures are logged through Ecrire and returned as RetourAvecErreur values rather than
 * thrown.
 */
using Microsoft.Graph;
using Microsoft.Graph.Drives.Item.Items.Item.CreateLink;
using Microsoft.Graph.Drives.Item.Items.Item.CreateUploadSession;
using Microsoft.Graph.Models;
using Microsoft.Graph.Models.ODataErrors;
using Microsoft.Identity.Client;
using Microsoft.Kiota.Abstractions.Authentication;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyFile.Data.Helper;
using GalroVik.FW;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.FW.Struct;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

internal sealed partial class GraphDriveStorage : IDriveReadWriteHelper, IDriveReadOnlyHelper
{
    /// <summary>
    /// Read scopes; they match _scopesRW in the first three entries and differ only in the last
    /// one. AuthentifierAsync picks between the two sets through _isReadOnly.
    /// </summary>
    private static readonly string[] _scopesR = new string[] { StringResources.Get(-2049143325), StringResources.Get(-2049143402), StringResources.Get(-2049143424), StringResources.Get(-2049143376) };
    private static readonly string[] _scopesRW = new string[] { StringResources.Get(-2049143325), StringResources.Get(-2049143402), StringResources.Get(-2049143424), StringResources.Get(-2049143381) };

    /// <summary>
    /// Replaced on every AuthentifierAsync call and null until the first one.
    /// </summary>
    private IPublicClientApplication _publicClientApplication = null!;
    /// <summary>
    /// Built from the access token obtained at sign-in. Every drive call assumes AuthentifierAsync
    /// has already succeeded.
    /// </summary>
    private GraphServiceClient _graphServiceClient = null!;
    /// <summary>
    /// Decides the scopes requested at sign-in, whether the root folder is created, and whether
    /// bare paths get the separator prefix.
    /// </summary>
    private bool _isReadOnly;
    /// <summary>
    /// Name of the root item found at sign-in. It is the created folder in write mode, or else the
    /// drive root.
    /// </summary>
    private string _pathRoot = null!;

    /// <summary>
    /// Tries silent token acquisition from the cached account first. Interactive sign-in is
    /// attempted only when MSAL asks for UI and isReconnecter is true. On success it builds the
    /// Graph client and calls GetRootAsync to check the connection and capture the root name, then
    /// returns the same TokenGraph. A success with a null token means nobody is signed in, which is
    /// different from an error result.
    /// </summary>
    public async Task<RetourAvecErreur<TokenBase?>> AuthentifierAsync(TokenBase? token, bool isReconnecter, MyKernel.BI.BI.Classe.Drive? drive, bool isReadOnly, ConfigurationServeur configurationServeur)
    {
        EnumLogHelper.Ecrire(EnumJournalDiagnostic.Debug, () => $"AuthentifierAsync{Environment.NewLine}{isReadOnly}{Environment.NewLine}{configurationServeur.ToString()}");

        // The cast to TokenGraph further down depends on this check. Other token types come back
        // as an error that still carries the token.
        if (token!.TypeToken != EnumTypeToken.Graph)
        {
            return RetourAvecErreurHelper.CreateAvecErreur<TokenBase?>(token, string.Format(Traduction.rs_ErreurTypeTokenX, EnumTokenDriveHelper.GetLibelle(token.TypeToken)));
        }
        _isReadOnly = isReadOnly;
        string[] scopes = (_isReadOnly == true) ? _scopesR : _scopesRW;
        TokenGraph tokenGraph = (TokenGraph)token;
        EnumLogHelper.Ecrire(EnumJournalDiagnostic.Debug, () => $"_publicClientApplication = PublicClientApplicationBuilder.Create");
        IAccount? account = null;
        // A fresh client application is built on each call, so the cache set up next is the only
        // source of cached accounts.
        _publicClientApplication = PublicClientApplicationBuilder.Create("YOUR_CLIENT_ID")
            .WithAuthority(StringResources.Get(-2049146615), true).WithDefaultRedirectUri()
            .Build();

        // This must run before GetAccountsAsync, because MSAL reads the accounts from this user
        // token cache.
        AuthHelpers.InitCache(_publicClientApplication.UserTokenCache, tokenGraph, configurationServeur);

        AuthenticationResult? authenticationResult = null;
        try
        {
            EnumLogHelper.Ecrire(EnumJournalDiagnostic.Debug, () => $"_publicClientApplication.GetAccountsAsync()");
            // With no cached account this yields null, and AcquireTokenSilent then fails with
            // MsalUiRequiredException (code user_null), which leads to the branch below.
            account = (await _publicClientApplication.GetAccountsAsync()).FirstOrDefault();

            EnumLogHelper.Ecrire(EnumJournalDiagnostic.Debug, () => $"_publicClientApplication.AcquireTokenSilent(scopes, {account?.Username ?? "null"})");
            authenticationResult = await _publicClientApplication.AcquireTokenSilent(scopes, account).ExecuteAsync();
        }
        catch (MsalUiRequiredException ex)
        {
            Ecrire(StringResources.Get(-2049145350), ex);
            try
            {
                // Without permission to reconnect, no window is shown and the caller gets an
                // authentication error.
                if (isReconnecter == false)
                {
                    return new RetourAvecErreur<TokenBase?>(Traduction.rs_ErreurLorsDeLAuthentification, ex.ToString());
                }

                EnumLogHelper.Ecrire(EnumJournalDiagnostic.Debug, () => $"_publicClientApplication.AcquireTokenInteractive(scopes).WithAccount({account?.Username ?? "null"}).ExecuteAsync()");
                authenticationResult = await _publicClientApplication.AcquireTokenInteractive(scopes).WithAccount(account).ExecuteAsync();
            }
            catch (MsalException msalException)
            {
                Ecrire(StringResources.Get(-2049145350), msalException);
                EnumLogHelper.Ecrire(EnumJournalDiagnostic.Debug, () => $"ErrorCode : {msalException.ErrorCode ?? "null"}");
                // These two codes mean the user could not or did not sign in. They return a
                // success with a null token, as when no result is obtained at all.
                if (msalException.ErrorCode.Equals("interaction_required", StringComparison.OrdinalIgnoreCase) == true || msalException.ErrorCode.Equals("user_null", StringComparison.OrdinalIgnoreCase) == true)
                {
                    return RetourAvecErreurHelper.Create<TokenBase?>(default);
                }
                return new RetourAvecErreur<TokenBase?>(Traduction.rs_ErreurLorsDeLAuthentification, msalException.ToString());
            }
        }
        catch (Exception ex)
        {
            Ecrire(StringResources.Get(-2049145350), ex);
            return RetourAvecErreurHelper.CreateAvecErreur<TokenBase?>(token, string.Format(Traduction.rs_ErreurAcquisitionDuTokenSilencieusement, ex.Message));
        }

        if (authenticationResult != null)
        {
            try
            {
                // The client is bound to this single access token. Requests made after it expires
                // need a new AuthentifierAsync call.
                BaseBearerTokenAuthenticationProvider authProvider = new BaseBearerTokenAuthenticationProvider(new StaticTokenProvider(authenticationResult.AccessToken));
                _graphServiceClient = new GraphServiceClient(authProvider);

                // The first real request. In write mode it also creates the root folder, so
                // sign-in fails if the drive cannot be reached.
                RetourAvecErreur<DriveItem> retourDriveItem = await GetRootAsync();
                if (retourDriveItem.TryGetRetour(out DriveItem? driveItem) == false)
                {
                    return retourDriveItem.ToRetour<TokenBase?>();
                }

                _pathRoot = driveItem!.Name!;

                return RetourAvecErreurHelper.Create<TokenBase?>(tokenGraph);
            }
            catch (Exception ex)
            {
                Ecrire(StringResources.Get(-2049145350), ex);
                return new RetourAvecErreur<TokenBase?>(ex);
            }
        }

        EnumLogHelper.Ecrire(EnumJournalDiagnostic.Debug, () => $"authenticationResult == null");

        return RetourAvecErreurHelper.Create<TokenBase?>(default);
    }

    /// <summary>
    /// Creates nothing on the drive. It returns the given path as a success, and Task.Run only
    /// provides the awaitable.
    /// </summary>
    public async Task<RetourAvecErreur<MyPath>> CreerCheminAsync(MyPath myPath)
    {
        EnumLogHelper.Ecrire(EnumJournalDiagnostic.Debug, () => $"CreerCheminAsync{Environment.NewLine}{myPath.ToString()}");

        try
        {
            return await Task.Run(() => RetourAvecErreurHelper.Create(myPath));
        }
        catch (Exception ex)
        {
            Ecrire(Traduction.rs_Erreur, ex);
            return new RetourAvecErreur<MyPath>(ex);
        }
    }

    public async Task DeconnecterAsync()
    {
        EnumLogHelper.Ecrire(EnumJournalDiagnostic.Debug, () => $"DeconnecterAsync");

        _ = _graphServiceClient;
    }

    /// <summary>
    /// Moves and renames in one PATCH that sets the new parent id and name. Before that it checks
    /// that the source exists, creates the destination folder if it is missing, and resolves that
    /// folder's id. When the destination has no folder part, the item's new parent is the parent of
    /// the source's first entry, so the item stays in that folder under the new name.
    /// </summary>
    public async Task<IRetourAvecErreur> DeplacerFichierAsync(MyPath sourcePath, MyPath destinationPath)
    {
        EnumLogHelper.Ecrire(EnumJournalDiagnostic.Debug, () => $"DeplacerFichierAsync{Environment.NewLine}{sourcePath.ToString()}{Environment.NewLine}{destinationPath.ToString()}");

        try
        {
            EnumLogHelper.Ecrire(EnumJournalDiagnostic.Debug, () => $"ItemWithPath(source).GetAsync()");
            DriveItem? driveItem = await DrivePathHelper.ItemWithPath(GetRoot(false), sourcePath.GetPath(false)).GetAsync();
            if (driveItem == null)
            {
                // A missing source is reported as a failure with the source path appended, and no
                // request changes anything.
                return new RetourAvecErreur<string>((string?)null, false, $"{StringResources.Get(-2049145891)}{sourcePath}");
            }

            string? nomDossier = PathHelper.GetNomDossier(destinationPath.GetPath(false));
            if (nomDossier == null)
            {
                return new RetourAvecErreur(false, string.Format(Traduction.rs_LeCheminDestinationPasValideX, destinationPath));
            }

            // Graph item paths use forward slashes, so any backslashes from the local-style folder
            // name are converted first.
            string cheminDossier = nomDossier.Replace('\\', '/');
            // A failed existence check stops the move. If the folder simply does not exist, New
            // creates it before it is looked up below.
            RetourAvecErreur<bool> retourIsExiste = await IsFichierExisteAsync(new MyPath(cheminDossier));
            if (retourIsExiste.TryGetRetour(out bool isExiste) == false)
            {
                return retourIsExiste;
            }
            if (isExiste == false)
            {
                RetourAvecErreur retourNew = await New(cheminDossier);
                if (retourNew.IsOperationReussie == false)
                {
                    return retourNew;
                }
            }

            DriveItem driveItemDeplace;
            // An empty folder part means the destination is a bare file name, so there is no
            // folder to look up.
            if (cheminDossier != string.Empty)
            {
                EnumLogHelper.Ecrire(EnumJournalDiagnostic.Debug, () => $"ItemWithPath(destination).GetAsync()");
                DriveItem? dossierParent = await DrivePathHelper.ItemWithPath(GetRoot(false), cheminDossier).GetAsync();
                if (dossierParent == null)
                {
                    return new RetourAvecErreur<string>((string?)null, false, StringResources.Get(-2049145876) + cheminDossier);
                }

                driveItemDeplace = new DriveItem
                {
                    ParentReference = new ItemReference { Id = dossierParent.Id },
                    Name = PathHelper.GetNomFichier(destinationPath.GetPath(false), true)
                };
            }
            else
            {
                // Looked up from "/" plus the first entry's name. For a one-entry source path this
                // is the source item itself.
                DriveItem? driveItemSource = await DrivePathHelper.ItemWithPath(GetRoot(false), "/" + sourcePath.ReadOnlyEntries.FirstOrDefault()!.Name).GetAsync();
                driveItemDeplace = new DriveItem
                {
                    ParentReference = new ItemReference { Id = driveItemSource!.ParentReference!.Id },
                    Name = PathHelper.GetNomFichier(destinationPath.GetPath(false), true)
                };
            }

            EnumLogHelper.Ecrire(EnumJournalDiagnostic.Debug, () => $"_graphServiceClient.Drives[\"me\"].Items[id].PatchAsync()");
            // "me" addresses the signed-in user's drive. The PATCH applies ParentReference and
            // Name together, so a move and a rename happen in one request.
            await _graphServiceClient.Drives["me"].Items[driveItem.Id].PatchAsync(driveItemDeplace);
            return RetourAvecErreur.OperationReussie;
        }
        catch (Exception ex)
        {
            Ecrire(StringResources.Get(-2049145173), ex);
            return new RetourAvecErreur(ex);
        }
    }

    /// <summary>
    /// Creates a sharing link of type "view" on the item found under the root folder (write mode)
    /// or the drive root. It returns the link's WebUrl, or a failure when Graph returns no link.
    /// </summary>
    public async Task<RetourAvecErreur<string>> GetLienAsync(MyPath myPath, string email)
    {
        EnumLogHelper.Ecrire(EnumJournalDiagnostic.Debug, () => $"GetLienAsync{Environment.NewLine}{myPath.ToString()}{Environment.NewLine}{email}");

        try
        {
            CreateLinkPostRequestBody createLinkPostRequestBody = new CreateLinkPostRequestBody();
            // Graph's "view" type gives a read-only link.
            createLinkPostRequestBody.Type = "view";

            RetourAvecErreur<string> retourIdDrive = await GetDriveIdAsync();
            if (retourIdDrive.TryGetRetour(out string? driveId) == false)
            {
                return retourIdDrive;
            }

            // The path is resolved relative to this id, so the same MyPath means the same item as
            // in ScannerAsync.
            RetourAvecErreur<string> retourParentId = await GetParentIdOrRootAsync(driveId!);
            if (retourParentId.TryGetRetour(out string? parentId) == false)
            {
                return retourParentId;
            }

            EnumLogHelper.Ecrire(EnumJournalDiagnostic.Debug, () => $"_graphServiceClient.Drives[driveId].Items[parentId]");
            Microsoft.Graph.Drives.Item.Items.Item.DriveItemItemRequestBuilder parent = _graphServiceClient.Drives[driveId].Items[parentId];
            EnumLogHelper.Ecrire(EnumJournalDiagnostic.Debug, () => $"ItemWithPath(path).CreateLink.PostAsync()");
            Permission? createLinkResponse = await DrivePathHelper.ItemWithPath(parent, myPath.GetPath(false)).CreateLink.PostAsync(createLinkPostRequestBody);

            if (createLinkResponse?.Link == null)
            {
                string message = $"{Traduction.rs_LeLienPourLeFichierNeSPasTrouveXEmailX}{Environment.NewLine}{myPath.ReadOnlyEntries}";
                return new RetourAvecErreur<string>((string?)null, false, message);
            }

            return RetourAvecErreurHelper.Create(createLinkResponse.Link.WebUrl);
        }
        catch (Exception ex)
        {
            Ecrire(StringResources.Get(-2049145320), ex);
            return new RetourAvecErreur<string>(ex);
        }
    }

    /// <summary>
    /// Null until AuthentifierAsync has succeeded.
    /// </summary>
    public string GetPathRoot()
    {
        return _pathRoot;
    }

    /// <summary>
    /// Returns true when Graph finds the item and false when it answers with the not-found code.
    /// Every other error is returned as a failure.
    /// </summary>
    public async Task<RetourAvecErreur<bool>> IsFichierExisteAsync(MyPath myPath)
    {
        string path = myPath.GetPath(false);
        EnumLogHelper.Ecrire(EnumJournalDiagnostic.Debug, () => $"IsFichierExisteAsync : {path}");

        try
        {
            // In write mode, a path that does not already contain the separator is placed under
            // the root folder by putting the separator in front of it.
            if (_isReadOnly == false && path.Contains(Constante.SeparateurDossier, StringComparison.OrdinalIgnoreCase) == false)
            {
                path = InsureSeparatorFinalHelper.InsureSeparatorFinal(Constante.SeparateurDossier) + path;
            }

            EnumLogHelper.Ecrire(EnumJournalDiagnostic.Debug, () => $"ItemWithPath(path).GetAsync()");
            DriveItem? driveItem = await DrivePathHelper.ItemWithPath(GetRoot(true), path).GetAsync();
            return RetourAvecErreurHelper.Create(driveItem != null);
        }
        catch (ODataError ex)
        {
            Ecrire(Traduction.rs_NonTrouveX, ex);
            // Only the not-found code counts as "does not exist". Callers such as
            // SupprimerItemAsync and EnsureFolderAsync rely on getting false rather than an error
            // here.
            if (ex.Error!.Code == _errerCodeNotFound)
            {
                return RetourAvecErreurHelper.Create(false);
            }
            return new RetourAvecErreur<bool>(ex, false);
        }
        catch (Exception ex)
        {
            Ecrire(Traduction.rs_NonTrouveX, ex);
            return new RetourAvecErreur<bool>(ex);
        }
    }

    /// <summary>
    /// Lists the direct children of the path, resolved under the root folder in write mode or the
    /// drive root otherwise. The cancellation token is passed to every page request.
    /// </summary>
    public async Task<RetourAvecErreur<IEnumerable<FichierExplorateur>>> ScannerAsync(MyPath myPath, CancellationToken cancellationToken)
    {
        EnumLogHelper.Ecrire(EnumJournalDiagnostic.Debug, () => $"ScannerAsync{Environment.NewLine}{myPath.ToString()}{Environment.NewLine}");

        try
        {
            RetourAvecErreur<string> retourIdDrive = await GetDriveIdAsync();
            if (retourIdDrive.TryGetRetour(out string? driveId) == false)
            {
                return retourIdDrive.ToRetour<IEnumerable<FichierExplorateur>>();
            }

            RetourAvecErreur<string> retourParentId = await GetParentIdOrRootAsync(driveId!);
            if (retourParentId.TryGetRetour(out string? parentId) == false)
            {
                return retourParentId.ToRetour<IEnumerable<FichierExplorateur>>();
            }

            // The same request builder is reused for later pages, with WithUrl swapping in each
            // next link.
            var children = DrivePathHelper.ItemWithPath(_graphServiceClient.Drives[driveId].Items[parentId], myPath.GetPath(false)).Children;
            DriveItemCollectionResponse? driveItems = await children.GetAsync(cancellationToken: cancellationToken);
            // Every page of children is read by following the next link until none is left.
            List<DriveItem> items = new List<DriveItem>(driveItems!.Value!);
            while (string.IsNullOrEmpty(driveItems!.OdataNextLink) == false)
            {
                driveItems = await children.WithUrl(driveItems.OdataNextLink).GetAsync(cancellationToken: cancellationToken);
                items.AddRange(driveItems!.Value!);
            }
            // Select is lazy, so ToFichierExlorateur runs when the caller enumerates the result,
            // outside this try block.
            return RetourAvecErreurHelper.Create(items.Select(ToFichierExlorateur));
        }
        catch (ODataError ex)
        {
            Ecrire(Traduction.rs_NonTrouveX, ex);
            if (ex.Error!.Code == _errerCodeNotFound)
            {
                // A missing folder gives an empty list together with a not-found message rather
                // than a bare exception.
                return RetourAvecErreurHelper.CreateAvecErreur<IEnumerable<FichierExplorateur>>(System.Array.Empty<FichierExplorateur>(), string.Format(Traduction.rs_NonTrouveX, myPath.ToString()));
            }
            return new RetourAvecErreur<IEnumerable<FichierExplorateur>>(ex);
        }
        catch (Exception ex)
        {
            Ecrire(Traduction.rs_NonTrouveX, ex);
            return new RetourAvecErreur<IEnumerable<FichierExplorateur>>(ex);
        }
    }

    /// <summary>
    /// Downloads the whole file into a StreamNommable named after the item. The Graph content
    /// stream is disposed by the using block once the copy is done, so the returned stream no
    /// longer depends on the connection. The caller owns the result through MyDisposable.
    /// </summary>
    public async Task<RetourAvecErreurDisposable<MyDisposable<Stream>>> StreamFichierAsync(MyPath myPath)
    {
        EnumLogHelper.Ecrire(EnumJournalDiagnostic.Debug, () => $"StreamFichierAsync{Environment.NewLine}{myPath.ToString()}");

        try
        {
            DriveItem? driveItem = await DrivePathHelper.ItemWithPath(GetRoot(false), myPath.GetPath(false)).GetAsync();

            using (Stream? stream = await _graphServiceClient.Drives["me"].Items[driveItem!.Id].Content.GetAsync())
            {
                StreamNommable streamNommable = new StreamNommable(driveItem.Name!);
                await stream!.CopyToAsync(streamNommable);
                return new RetourAvecErreurDisposable<MyDisposable<Stream>>(new MyDisposable<Stream>(streamNommable));
            }
        }
        catch (Exception ex)
        {
            Ecrire(Traduction.rs_Download, ex);
            return new RetourAvecErreurDisposable<MyDisposable<Stream>>(ex);
        }
    }

    /// <summary>
    /// Deleting an item that does not exist counts as success. Only a failed existence check or a
    /// failed delete is reported.
    /// </summary>
    public async Task<IRetourAvecErreur> SupprimerItemAsync(MyPath myPath)
    {
        EnumLogHelper.Ecrire(EnumJournalDiagnostic.Debug, () => $"SupprimerItemAsync{Environment.NewLine}{myPath.ToString()}");

        try
        {
            RetourAvecErreur<bool> retourIsFichierExiste = await IsFichierExisteAsync(myPath);
            if (retourIsFichierExiste.TryGetRetour(out bool isExist) == false)
            {
                return retourIsFichierExiste;
            }
            if (isExist == false)
            {
                return RetourAvecErreur.OperationReussie;
            }

            EnumLogHelper.Ecrire(EnumJournalDiagnostic.Debug, () => $"ItemWithPath(path).DeleteAsync()");
            await DrivePathHelper.ItemWithPath(GetRoot(false), myPath.GetPath(false)).DeleteAsync();
            return RetourAvecErreur.OperationReussie;
        }
        catch (Exception ex)
        {
            Ecrire(Traduction.rs_Suppression, ex);
            return new RetourAvecErreur(ex);
        }
    }

    /// <summary>
    /// Files smaller than 4194304 bytes (4 × 1024 × 1024) go up in a single PUT. Larger ones use an
    /// upload session sent in slices. The local file is opened before the try block, so an
    /// exception from FileHelper.OuvrirFichier is not turned into a RetourAvecErreur here.
    /// </summary>
    public async Task<RetourAvecErreur> UploadAsync(MyPath fichierExterieur, MyPath cheminFichierDest)
    {
        EnumLogHelper.Ecrire(EnumJournalDiagnostic.Debug, () => $"UploadAsync{Environment.NewLine}{fichierExterieur.GetPath(true)}{Environment.NewLine}{cheminFichierDest.GetPath(true)}");

        await using (Stream uploadStream = FileHelper.OuvrirFichier(fichierExterieur.GetPath(true)))
        {
            try
            {
                if (new FileInfo(fichierExterieur.GetPath(true)).Length < 4194304L)
                {
                    EnumLogHelper.Ecrire(EnumJournalDiagnostic.Debug, () => $"PutAsync");
                    await DrivePathHelper.ItemWithPath(GetRoot(false), cheminFichierDest.GetPath(true)).Content.PutAsync(uploadStream);
                }
                else
                {
                    EnumLogHelper.Ecrire(EnumJournalDiagnostic.Debug, () => $"UploadAsync");

                    CreateUploadSessionPostRequestBody createUploadSessionPostRequestBody = new CreateUploadSessionPostRequestBody();

                    // Create the upload session
                    UploadSession? uploadSession = await DrivePathHelper.ItemWithPath(GetRoot(false), cheminFichierDest.GetPath(true)).CreateUploadSession.PostAsync(createUploadSessionPostRequestBody);
                    // Graph requires slices in multiples of 320 KiB, and 327680 is exactly 320 ×
                    // 1024. For example, a 5,000,000-byte file goes up in 16 slices, because
                    // 5,000,000 / 327,680 ≈ 15.26.
                    LargeFileUploadTask<DriveItem> fileUploadTask = new LargeFileUploadTask<DriveItem>(uploadSession, uploadStream, 327680);

                    EnumLogHelper.Ecrire(EnumJournalDiagnostic.Debug, () => $"fileUploadTask.UploadAsync");
                    UploadResult<DriveItem> uploadResult = await fileUploadTask.UploadAsync();
                }
            }
            catch (Exception ex)
            {
                Ecrire(Traduction.rs_Upload, ex);
                return new RetourAvecErreur(ex);
            }

            return RetourAvecErreur.OperationReussie;
        }
    }

    /// <summary>
    /// Normalises the path to a leading "/" and no trailing slash or backslash, so "docs/" becomes
    /// "/docs". It then creates the folder only if the existence check did not return true. A
    /// failed check is treated like a missing folder.
    /// </summary>
    private async Task<RetourAvecErreur> EnsureFolderAsync(string path)
    {
        EnumLogHelper.Ecrire(EnumJournalDiagnostic.Debug, () => $"EnsureFolderAsync : {path}");

        if (path.StartsWith("/", StringComparison.OrdinalIgnoreCase) == false)
        {
            path = "/" + path;
        }
        path = path.TrimEnd('/', '\\');

        MyPath myPath = new MyPath(path);
        if ((await IsFichierExisteAsync(myPath)).Retour == true)
        {
            return RetourAvecErreur.OperationReussie;
        }

        return await New(myPath.GetPath(false));
    }

    /// <summary>
    /// Resolves the separator folder under the signed-in user's drive root.
    /// </summary>
    private async Task<RetourAvecErreur<DriveItem>> GetRootItemAsync()
    {
        EnumLogHelper.Ecrire(EnumJournalDiagnostic.Debug, () => $"ItemWithPath({Constante.SeparateurDossier}).GetAsync()");

        DriveItem? driveItem = await DrivePathHelper.ItemWithPath(_graphServiceClient.Drives["me"].Root, Constante.SeparateurDossier).GetAsync();
        return driveItem == null ? new RetourAvecErreur<DriveItem>((DriveItem?)null, false, Traduction.rs_RienTrouveDansLeCompte) : driveItem;
    }

    /// <summary>
    /// Gets the drive id first, so a failed drive lookup is returned before any folder is touched.
    /// </summary>
    private async Task<RetourAvecErreur<DriveItem>> GetRootAsync()
    {
        EnumLogHelper.Ecrire(EnumJournalDiagnostic.Debug, () => $"GetRootAsync");

        RetourAvecErreur<string> retourIdDrive = await GetDriveIdAsync();
        if (retourIdDrive.TryGetRetour(out string? driveId) == false)
        {
            return retourIdDrive.ToRetour<DriveItem>();
        }

        return await GetOrCreateFolderAsync(driveId!);
    }

    /// <summary>
    /// In write mode it makes sure the root folder exists and returns it. If that fails, or in
    /// read-only mode, it falls back to the drive's own root item.
    /// </summary>
    private async Task<RetourAvecErreur<DriveItem>> GetOrCreateFolderAsync(string driveId)
    {
        EnumLogHelper.Ecrire(EnumJournalDiagnostic.Debug, () => $"GetOrCreateFolderAsync : {driveId}");

        if (_isReadOnly == false)
        {
            RetourAvecErreur retourDossier = await EnsureFolderAsync(Constante.SeparateurDossier);
            if (retourDossier.IsOperationReussie == true)
            {
                return await GetRootItemAsync();
            }
        }

        EnumLogHelper.Ecrire(EnumJournalDiagnostic.Debug, () => $"_graphServiceClient.Drives[driveId].Root.GetAsync()");
        DriveItem? driveItem = await _graphServiceClient.Drives[driveId].Root.GetAsync();
        return driveItem == null ? new RetourAvecErreur<DriveItem>((DriveItem?)null, false, StringResources.Get(-2049143642)) : driveItem;
    }

    /// <summary>
    /// Returns the id of the signed-in user's drive, or a failure when Graph returns no drive.
    /// </summary>
    private async Task<RetourAvecErreur<string>> GetDriveIdAsync()
    {
        EnumLogHelper.Ecrire(EnumJournalDiagnostic.Debug, () => $"_graphServiceClient.Me.Drive.GetAsync()");

        Microsoft.Graph.Models.Drive? drive = await _graphServiceClient.Me.Drive.GetAsync();
        return drive == null ? new RetourAvecErreur<string>((string?)null, false, Traduction.rs_RienTrouveDansLeCompte) : drive.Id!;
    }

    /// <summary>
    /// The same fallback as GetOrCreateFolderAsync, but it returns only the id used as the parent
    /// for path lookups.
    /// </summary>
    private async Task<RetourAvecErreur<string>> GetParentIdOrRootAsync(string driveId)
    {
        EnumLogHelper.Ecrire(EnumJournalDiagnostic.Debug, () => $"GetParentIdOrRootAsync : {driveId}");

        if (_isReadOnly == false)
        {
            RetourAvecErreur retourDossier = await EnsureFolderAsync(Constante.SeparateurDossier);
            if (retourDossier.IsOperationReussie == true)
            {
                return await GetRootIdAsync();
            }
        }

        EnumLogHelper.Ecrire(EnumJournalDiagnostic.Debug, () => $"_graphServiceClient.Drives[driveId].Root.GetAsync()");
        DriveItem? driveItem = await _graphServiceClient.Drives[driveId].Root.GetAsync();
        return driveItem == null ? new RetourAvecErreur<string>((string?)null, false, StringResources.Get(-2049143642)) : driveItem.Id!;
    }

    /// <summary>
    /// Id of the separator folder under the drive root. It is called only after EnsureFolderAsync
    /// has reported success.
    /// </summary>
    private async Task<RetourAvecErreur<string>> GetRootIdAsync()
    {
        EnumLogHelper.Ecrire(EnumJournalDiagnostic.Debug, () => $"_graphServiceClient.Drives[\"me\"].Root");
        Microsoft.Graph.Drives.Item.Root.RootRequestBuilder root = _graphServiceClient.Drives["me"].Root;

        EnumLogHelper.Ecrire(EnumJournalDiagnostic.Debug, () => $"ItemWithPath({Constante.SeparateurDossier}).GetAsync()");
        DriveItem? driveItem = await DrivePathHelper.ItemWithPath(root, Constante.SeparateurDossier).GetAsync();
        return driveItem == null ? new RetourAvecErreur<string>((string?)null, false, StringResources.Get(-2049145938)) : driveItem.Id!;
    }

    /// <summary>
    /// Makes the same request as GetDriveIdAsync but returns the whole Drive object.
    /// </summary>
    private async Task<RetourAvecErreur<Microsoft.Graph.Models.Drive>> GetMeDrive()
    {
        Microsoft.Graph.Models.Drive? drive = await _graphServiceClient.Me.Drive.GetAsync();
        return drive == null ? new RetourAvecErreur<Microsoft.Graph.Models.Drive>((Microsoft.Graph.Models.Drive?)null, false, Traduction.rs_RienTrouveDansLeCompte) : drive;
    }

    /// <summary>
    /// Creates one folder named by the last non-empty segment of nom, under the parent path built
    /// from the earlier segments. The conflict behaviour "fail" makes Graph reject an existing
    /// name, and that is returned as a failure.
    /// </summary>
    private async Task<RetourAvecErreur> New(string nom)
    {
        EnumLogHelper.Ecrire(EnumJournalDiagnostic.Debug, () => $"{nameof(New)}{Environment.NewLine}{nom}");

        string uri = "/";
        if (_isReadOnly == false && nom.Contains(Constante.SeparateurDossier, StringComparison.OrdinalIgnoreCase) == false)
        {
            uri = InsureSeparatorFinalHelper.InsureSeparatorFinal(Constante.SeparateurDossier, "/");
        }

        // An empty name is rejected before any splitting or request.
        if (string.IsNullOrEmpty(nom) == true)
        {
            return new RetourAvecErreur(false, Traduction.rs_LeNomEstObligatoire);
        }

        // Example: "a/b/" splits into ["a","b",""]. The loop drops "" and then takes "b" as the
        // name, which leaves ["a"] for the parent path.
        List<string> chemins = nom.Split(Chars.BackSlash, Chars.Slash).ToList();
        nom = string.Empty;

        while (string.IsNullOrEmpty(nom) == true && chemins.Count > 0)
        {
            nom = chemins.Last();
            chemins.RemoveAt(chemins.Count - 1);
        }

        uri += PathHelper.Combiner(chemins.ToArray());

        // Turns any ".\" left by the combined local-style path into "/".
        uri = MyCore.FW.Helper.StringHelper.Remplacer(uri, ".\\", "/", StringComparison.OrdinalIgnoreCase);

        // The Graph-specific conflict instruction is sent through AdditionalData, because
        // DriveItem has no typed property for it.
        Dictionary<string, object> _additionalData = new Dictionary<string, object>
        {
            {   "@microsoft.graph.conflictBehavior", "fail" }
        };

        DriveItem driveItem = new DriveItem
        {
            Name = nom,
            Folder = new Folder { },
            AdditionalData = _additionalData
        };

        try
        {
            EnumLogHelper.Ecrire(EnumJournalDiagnostic.Debug, () => $"Post");
            DriveItem? driveItemRetour = await DrivePathHelper.ItemWithPath(GetRoot(true), uri).Children.PostAsync(driveItem);

            return driveItemRetour != null ? RetourAvecErreur.OperationReussie : new RetourAvecErreur(false, Traduction.rs_LeNomEstObligatoire);
        }
        catch (Exception ex)
        {
            Ecrire(Traduction.rs_CreerDossier, ex);
            return new RetourAvecErreur(ex, false);
        }
    }
}
