/*
 * Runs file operations against Google Drive v3 through one DriveService, which AuthentifierAsync
 * creates and DeconnecterAsync disposes, so authentication has to come first. Paths are resolved
 * entry by entry starting from "root". Each entry costs one Files.List query, filtered by name,
 * parent id, trash state and a MIME type, and the ids found are written back onto the path
 * entries. Deletion, moving, sharing and folder creation rely on those resolved ids. Each method
 * converts the exceptions it catches into RetourAvecErreur results.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Google;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Download;
using Google.Apis.Drive.v3;
using Google.Apis.Services;
using Google.Apis.Upload;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using GalroVik.FW.Cryptage;
using GalroVik.FW.Struct;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyFile.Data.Helper;
using MyTranslation.FW;

namespace MyKernel.BI.BI.Helper
{
    public sealed class GoogleDriveHelper : IDriveReadWriteHelper, IDriveReadOnlyHelper
    {
        /// <summary>
        /// Static, so every instance shares it, and each call to AuthentifierAsync overwrites it
        /// with the scope chosen for that login.
        /// </summary>
        private static string[] _scopes;

        /// <summary>
        /// Null until AuthentifierAsync succeeds, and null again after DeconnecterAsync; every
        /// Drive call goes through it.
        /// </summary>
        private DriveService _service;

        /// <summary>
        /// Backslashes are doubled before quotes are escaped, so O'Neil becomes O\'Neil inside a
        /// quoted query literal; reversing the order would double the backslash just added for the
        /// quote. Null stays null.
        /// </summary>
        private static string EchapperValeurRequete(string valeur)
            => valeur?.Replace("\\", "\\\\").Replace("'", "\\'");

        public async Task<RetourAvecErreur<TokenBase>> AuthentifierAsync(TokenBase token, bool isAuthImplicite, Drive drive, bool isRootOneDriveUser, ConfigurationServeur configuration)
        {
            try
            {
                // Only OAuth tokens can be used here; any other type comes back unchanged with a
                // translated error naming its type.
                if (token.TypeToken != EnumTokenDrive.OAuth)
                    return RetourAvecErreurHelper.CreateAvecErreur(token, string.Format(Traduction.rs_ErreurTypeTokenX, EnumTokenDriveHelper.GetLibelle(token.TypeToken)));

                var tokenOAuth = (TokenOAuth)token;

                var secrets = new ClientSecrets
                {
                    ClientId = "<client-id>",
                    ClientSecret = "<client-secret>"
                };

                // A root OneDrive user gets the read-only Drive scope; everyone else gets full
                // Drive access.
                if (isRootOneDriveUser)
                {
                    _scopes = new[] { DriveService.Scope.DriveReadonly };
                }
                else
                {
                    _scopes = new[] { DriveService.Scope.Drive };
                }

                var response = new Google.Apis.Auth.OAuth2.Responses.TokenResponse();

                // The stored refresh token is reversed with MyDES.DeCrypter before it is handed to
                // the data store; when none is stored, the response starts with no refresh token.
                if (!string.IsNullOrEmpty(tokenOAuth.RefreshToken))
                {
                    response.RefreshToken = MyDES.DeCrypter(tokenOAuth.RefreshToken, null);
                }

                var dataStore = new TokenDataStore(response);


                // The fixed "user" key, the scopes and the seeded data store go to the broker, and
                // the credential it returns authorizes every later request of the service.
                var credential = await GoogleWebAuthorizationBroker.AuthorizeAsync(secrets, _scopes, "user", CancellationToken.None, dataStore);

                _service = new DriveService(new BaseClientService.Initializer()
                {
                    HttpClientInitializer = credential,
                    ApplicationName = "MyVirtualSyno"
                });

                // The possibly renewed tokens are written back into the caller's TokenOAuth
                // object, and that same object is returned so the caller can persist them.
                SaveCredential(tokenOAuth, credential.Token);
                return RetourAvecErreurHelper.Create((TokenBase)tokenOAuth);

            }
            catch (Exception e)
            {
                // Any exception, including a refused or failed authorization, becomes an error
                // result instead of propagating.
                return new RetourAvecErreur<TokenBase>(e);
            }
        }

        /// <summary>
        /// The refresh token is always overwritten. The access token and its expiry are updated
        /// only when an access token is present, and the expiry is computed from IssuedUtc, the
        /// moment the token was issued.
        /// </summary>
        private void SaveCredential(TokenOAuth token, Google.Apis.Auth.OAuth2.Responses.TokenResponse credential)
        {
            token.RefreshToken = MyDES.Crypter(credential.RefreshToken, null);

            if (!string.IsNullOrEmpty(credential.AccessToken))
            {
                token.Token = MyDES.Crypter(credential.AccessToken, null);
                token.SetExpiryDate(credential.IssuedUtc);
            }
        }

        /// <summary>
        /// Downloads the whole file into memory under its readable path name, passing the id form
        /// of the path (GetPath(true)) as the Drive file id.
        /// </summary>
        public async Task<RetourAvecErreurDisposable<MyDisposable<Stream>>> StreamFichierAsync(MyPath pathToStream)
        {
            try
            {
                var stream = new StreamNommable(pathToStream.GetPath(false));

                var progression = await _service.Files.Get(pathToStream.GetPath(true)).DownloadAsync(stream);
                // The stream is disposed here on an incomplete download because the caller never
                // receives it.
                if (progression.Status != DownloadStatus.Completed)
                {
                    stream.Dispose();
                    return new RetourAvecErreurDisposable<MyDisposable<Stream>>(progression.Exception);
                }

                // Rewinds so the caller reads from byte 0 instead of from the end the download
                // left it at.
                stream.Position = 0;
                return new RetourAvecErreurDisposable<MyDisposable<Stream>>(new MyDisposable<Stream>(stream));
            }
            catch (Exception e)
            {
                return new RetourAvecErreurDisposable<MyDisposable<Stream>>(e);
            }
        }

        /// <summary>
        /// Resolves the path one entry at a time, each query using the previous entry's id as the
        /// parent. Folders are matched by the folder MIME type, and files by the MIME type that
        /// WindowsToGoogle derives from their extension. For a/b/c.txt, a missing b leaves a with
        /// its id and b with an empty one, then returns false without querying c. An empty path
        /// returns true.
        /// </summary>
        public async Task<RetourAvecErreur<bool>> IsFichierExisteAsync(MyPath pathExist)
        {
            try
            {
                string id = "root";
                foreach (var fichier in pathExist.ReadOnlyEntries)
                {
                    var request = _service.Files.List();
                    var query = "name='" + EchapperValeurRequete(fichier.Name) + "' and '" + id + "' in parents and trashed = false";
                    if (!fichier.IsFile)
                    {
                        query += " and mimeType='application/vnd.google-apps.folder'";
                    }
                    else
                    {
                        query = query + " and mimeType='" + PathHelper.GetExtension(fichier.Name).WindowsToGoogle() + "'";
                    }

                    request.Q = query;
                    // Only id, name and parents are requested; if several items share the name,
                    // the first one returned wins.
                    request.Fields = "nextPageToken, files(id, name, parents)";

                    // The id found, or null, is stored on the entry so later calls such as
                    // SupprimerItemAsync can reuse it.
                    id = (await request.ExecuteAsync()).Files.Select(x => x.Id).FirstOrDefault();
                    fichier.SetId(id);
                    if (string.IsNullOrEmpty(id))
                    {
                        return RetourAvecErreurHelper.Create(false);
                    }

                }
                return RetourAvecErreurHelper.Create(true);
            }
            catch (Exception e)
            {
                return new RetourAvecErreur<bool>(e);
            }
        }

        /// <summary>
        /// Lists the direct, non-trashed children of the folder whose id is GetPath(true), or of
        /// root when that is empty. It fetches 1000 items per page ordered by name and loops until
        /// Drive stops returning a NextPageToken.
        /// </summary>
        public async Task<RetourAvecErreur<IEnumerable<FichierExplorateur>>> ScannerAsync(MyPath path, CancellationToken cancellationToken)
        {

            try
            {
                string? pageToken = null;
                var tousLesFichiers = new List<FileList>();

                do
                {
                    var list = _service.Files.List();
                    list.PageSize = 1000;
                    list.OrderBy = "name";
                    list.Spaces = "drive";
                    list.Corpus = Google.Apis.Drive.v3.FilesResource.ListRequest.CorpusEnum.User;

                    var requette = new List<string>
                    {
                        "trashed=false"
                    };

                    if (!string.IsNullOrEmpty(path.GetPath(true)))
                    {
                        requette.Add("'" + EchapperValeurRequete(path.GetPath(true)) + "' in parents");
                    }
                    else
                    {
                        requette.Add("'root' in parents");
                    }


                    if(requette.Any())
                    {
                        list.Q = string.Join(" and ", requette);
                    }

                    list.Fields = "files(name, id, mimeType, size, fileExtension, createdTime, modifiedTime), nextPageToken";

                    // The first request has no page token; later ones continue from the token of
                    // the previous page.
                    if (pageToken != null)
                        list.PageToken = pageToken;

                    var fichiers = await list.ExecuteAsync(cancellationToken);
                    pageToken = fichiers.NextPageToken;

                    tousLesFichiers.Add(fichiers);

                } while (pageToken != null);
                // The Select is deferred, so GetFichierExplorateur runs only when the caller
                // enumerates the result.
                var files = tousLesFichiers.SelectMany(x => x.Files);
                return  RetourAvecErreurHelper.Create(files.Select(a => GetFichierExplorateur(a)));
            }
            catch (TaskCanceledException)
            {
                // A cancelled scan is reported with the success result rather than as an error.
                return new RetourAvecErreur<IEnumerable<FichierExplorateur>>(RetourAvecErreur.OperationReussie);
            }
            catch (GoogleApiException gex)
            {
                // Only GoogleApiException is caught here; other exception types propagate to the
                // caller.
                return new RetourAvecErreur<IEnumerable<FichierExplorateur>>(gex);
            }

        }

        private static FichierExplorateur GetFichierExplorateur(Google.Apis.Drive.v3.Data.File a)
            => new(a.MimeType != "application/vnd.google-apps.folder", a.Name, a.Id);

        /// <summary>
        /// The root is represented by an empty path, which ScannerAsync maps to the 'root' parent.
        /// </summary>
        public string GetPathRoot()
        {
            return string.Empty;
        }

        public Task DeconnecterAsync()
        {
            if (_service != null)
            {
                _service.Dispose();
                _service = null;
            }

            // Task.Delay(0) returns a completed task, so callers can await this method without it
            // doing any asynchronous work.
            return Task.Delay(0);
        }

        /// <summary>
        /// First calls IsFichierExisteAsync, which checks existence and sets ids on the entries.
        /// The parent id then comes from the second-to-last entry, or "root" for a single-entry
        /// path. The item is listed again by name under that parent, and the first exact name match
        /// is deleted. A missing item still counts as success.
        /// </summary>
        public async Task<IRetourAvecErreur> SupprimerItemAsync(MyPath path)
        {
            try
            {
                var existe = await IsFichierExisteAsync(path);
                if (!existe.IsOperationReussie)
                {
                    return existe;
                }

                if (existe.Retour)
                {
                    var titre = PathHelper.GetNomFichier(path.GetPath(false), true);
                    var request = _service.Files.List();
                    var entrees = path.ReadOnlyEntries;
                    var parentId = entrees.Count > 1 ? entrees[entrees.Count - 2].Id : "root";
                    request.Q = "name='" + EchapperValeurRequete(titre) + "' and '" + parentId + "' in parents and trashed = false";
                    request.Fields = "nextPageToken, files(id, name, parents)";
                    var fichiers = await request.ExecuteAsync();
                    var file = fichiers.Files.FirstOrDefault(x => x.Name == titre);
                    if (file != null)
                    {
                        // Files.Delete removes the item permanently instead of moving it to the
                        // trash.
                        await _service.Files.Delete(file.Id).ExecuteAsync();
                    }
                }

                 // The path is scanned again after deletion; the scan's result does not change the
                 // value returned.
                 await ScannerAsync(path, CancellationToken.None);

                return RetourAvecErreur.OperationReussie;
            }
            catch (GoogleApiException gex)
            {
                return new RetourAvecErreur(gex);
            }

        }

        /// <summary>
        /// Resolves both paths to ids with GetDirectoryAsync. The id of the old path's last entry
        /// identifies the item to move. A single update renames it to the last segment of the new
        /// path, detaches it from all current parents and attaches it to the new parent.
        /// </summary>
        public async Task<IRetourAvecErreur> DeplacerFichierAsync(MyPath ancienPath, MyPath nouveauPath)
        {

            try
            {
                var nomFichier = PathHelper.GetNomFichier(nouveauPath.GetPath(false), true);
                var oldParent = await GetDirectoryAsync(ancienPath);
                var newParent = await GetDirectoryAsync(nouveauPath);

                if (oldParent.IsOperationReussie && newParent.IsOperationReussie)
                {
                    // Despite its name, oldParentId holds the id of the item being moved, not of
                    // its folder.
                    var oldParentId = oldParent.Retour.PopLastEntry().Id;
                    var getRequest = _service.Files.Get(oldParentId);
                    getRequest.Fields = "id, parents";

                    var file = await getRequest.ExecuteAsync();

                    var newFileMetadata = new Google.Apis.Drive.v3.Data.File { Name = nomFichier };
                    var update = _service.Files.Update(newFileMetadata, oldParentId);
                    // Every parent the item currently has is removed, so after the move it lives
                    // in exactly one folder.
                    update.RemoveParents = string.Join(",", file.Parents); //Supprimer tous les dossiers parents existants

                    newParent.Retour.Retirer();
                    // After Retirer, the last remaining entry of the new path gives the
                    // destination folder id; with no entries left, the item goes to root.
                    if (newParent.Retour.ReadOnlyEntries.Count > 0)
                    {
                        update.AddParents = newParent.Retour.PopLastEntry().Id;
                    }
                    else
                    {
                        update.AddParents = "root";
                    }

                    await update.ExecuteAsync();

                }
                else
                {
                    // Returns whichever lookup failed, checking the old path first.
                    return !oldParent.IsOperationReussie ? oldParent : newParent;
                }

                return RetourAvecErreur.OperationReussie;
            }
            catch (GoogleApiException gex)
            {
                return new RetourAvecErreur(gex);
            }
        }

        /// <summary>
        /// Builds an id-based path with the same separator by querying each entry under the
        /// previous entry's id, starting from root. Unlike IsFichierExisteAsync it does not stop at
        /// a missing entry: the null id is added to the result and carried into the next query.
        /// </summary>
        private async Task<RetourAvecErreur<MyPath>> GetDirectoryAsync(MyPath path)
        {
            try
            {
                var pathResultat = new MyPath(EnumIdentificationFichier.Identifiant, path.Separateur);
                string? id = null;
                for (var i = 0; i < path.ReadOnlyEntries.Count; i++)
                {
                    var fichier = path.ReadOnlyEntries[i];
                    var request = _service.Files.List();
                    var query = "name='" + EchapperValeurRequete(fichier.Name) + "' and '" + id + "' in parents and trashed = false";
                    // On the first entry the id is still null, so the query is rebuilt to search
                    // under 'root'.
                    if (i == 0)
                    {
                        query = "name='" + EchapperValeurRequete(fichier.Name) + "' and 'root' in parents and trashed = false";
                    }

                    if (!fichier.IsFile)
                    {
                        query += " and mimeType='application/vnd.google-apps.folder'";
                    }
                    else
                    {
                        query = query + " and mimeType='" + PathHelper.GetExtension(fichier.Name).WindowsToGoogle() + "'";
                    }

                    request.Q = query;
                    request.Fields = "nextPageToken, files(id, name, parents)";

                    id = (await request.ExecuteAsync()).Files.Select(x => x.Id).FirstOrDefault();

                    pathResultat.Ajouter(new FichierExplorateur(fichier.IsFile, fichier.Name, id));
                }
                return RetourAvecErreurHelper.Create(pathResultat);
            }
            catch (GoogleApiException gex)
            {
                return new RetourAvecErreur<MyPath>(gex);
            }
        }

        /// <summary>
        /// Opens the local file and names the upload after the last segment of the destination. The
        /// parent is GetFolderName, or "root" when that is empty, and the MIME type comes from the
        /// source file's extension.
        /// </summary>
        public async Task<RetourAvecErreur> UploadAsync(MyPath pathFrom, MyPath pathTo)
        {
            try
            {
                var titre = PathHelper.GetNomFichier(pathTo.GetPath(false), true);
                // The local stream is disposed once the upload call has returned, whether it
                // succeeded or not.
                using var streamToUpload = FileHelper.OuvrirFichier(pathFrom.GetPath(false));
                var parentPath = pathTo.GetFolderName();
                if (string.IsNullOrEmpty(parentPath))
                {
                    parentPath = "root";
                }

                var fileMetadata = new Google.Apis.Drive.v3.Data.File
                {
                    Name = titre,
                    Parents = new List<string> { parentPath }
                };

                var progression = await _service.Files.Create(fileMetadata, streamToUpload, pathFrom.GetExtensionFichier().WindowsToGoogle()).UploadAsync();
                if (progression.Status != UploadStatus.Completed)
                {
                    // An incomplete upload is rethrown as a GoogleApiException, wrapping any other
                    // exception type, so the single catch below turns it into an error result.
                    throw progression.Exception as GoogleApiException ?? new GoogleApiException(_service.Name, progression.Exception?.Message, progression.Exception);
                }

                return RetourAvecErreur.OperationReussie;
            }
            catch (GoogleApiException gex)
            {
                return new RetourAvecErreur(gex);
            }
        }

        /// <summary>
        /// Creates every folder entry that has no id yet, each under the previous entry's id. If
        /// the path ends with a file, that entry is detached first and re-added afterwards without
        /// being created. For a(id)/b/c/f.txt, b is created under a and c under b's new id, then
        /// f.txt is appended again.
        /// </summary>
        public async Task<RetourAvecErreur<MyPath>> CreerCheminAsync(MyPath pathImaginaire)
        {
            try
            {
                FichierExplorateur fichierRetour = null;

                if (pathImaginaire.IsLastEntryFile())
                {
                    fichierRetour = pathImaginaire.PopLastEntry();
                }

                var fichiers = pathImaginaire.ReadOnlyEntries;
                for (var i = 0; i < fichiers.Count; i++)
                {
                    var fichier = fichiers[i];
                    if (string.IsNullOrEmpty(fichier.Id))
                    {
                        var dependences = new List<string>();
                        // The first entry gets an empty parents list, which Drive treats as the
                        // root folder.
                        if (i > 0)
                        {
                            dependences = new List<string>() { fichiers[i - 1].Id };
                        }

                        var fileMetadata = new Google.Apis.Drive.v3.Data.File
                        {
                            Name = fichier.Name,
                            MimeType = "application/vnd.google-apps.folder",
                            Parents = dependences
                        };

                        var request = _service.Files.Create(fileMetadata);
                        request.Fields = "id";
                        var file = await request.ExecuteAsync();
                        // Storing the new id lets the next entry use this folder as its parent.
                        fichier.SetId(file.Id);
                    }
                }

                pathImaginaire.Ajouter(fichierRetour);
                return RetourAvecErreurHelper.Create(pathImaginaire);
            }
            catch (Exception e)
            {
                return new RetourAvecErreur<MyPath>(e);
            }
        }

        /// <summary>
        /// Waits for the item to become visible, resolves it to its id, and grants read access. The
        /// first attempt targets the given email address without a notification; the fallback is
        /// link-only access for anyone. Finally it returns the item's webViewLink.
        /// </summary>
        public async Task<RetourAvecErreur<string>> GetLienAsync(MyPath pathFichierAPartager, string emailAdressDestinataire)
        {
            try
            {
                // Polls up to 50 times, one second apart, and continues with the sharing step even
                // if the item never appears.
                for (var i = 0; i < 50; i++)
                {
                    var resultat = await IsFichierExisteAsync(pathFichierAPartager);
                    if (resultat.IsOperationReussie == false)
                    {
                        return new RetourAvecErreur<string>(resultat);
                    }

                    if (resultat.Retour)
                    {
                        break;
                    }


                    Thread.Sleep(1000);

                }
                var dossierAPartage = await GetDirectoryAsync(pathFichierAPartager);
                pathFichierAPartager = dossierAPartage.Retour;
                // GetPath(true) on the id-based path gives the Drive id that the permission and
                // the link lookup target.
                var id = pathFichierAPartager.GetPath(true);
                Google.Apis.Drive.v3.Data.Permission newOwnerPermission;
                GoogleApiException erreurPartage = null;
                try
                {
                    newOwnerPermission = new Google.Apis.Drive.v3.Data.Permission()
                    {
                        Type = "user",
                        Role = "reader",
                        EmailAddress = emailAdressDestinataire
                    };

                    var request = _service.Permissions.Create(newOwnerPermission, id);
                    request.SendNotificationEmail = false;
                    await request.ExecuteAsync();
                }
                catch (GoogleApiException ex)
                {
                    erreurPartage = ex;
                }

                // The anyone-with-link permission is created only when the user permission failed
                // with an error message longer than one character.
                if (erreurPartage != null && erreurPartage.Error.Message.Length > 1)//Si c'est pour Google il doit etre vérifié par google sinon il faut faire ça
                {
                    newOwnerPermission = new Google.Apis.Drive.v3.Data.Permission()
                    {
                        Type = "anyone",
                        Role = "reader",
                        AllowFileDiscovery = false
                    };
                    var request = _service.Permissions.Create(newOwnerPermission, id);
                    request.SendNotificationEmail = false;
                    await request.ExecuteAsync();
                }



                var getRequest = _service.Files.Get(id);
                // Only the id and the web view link are requested; the link is the value returned.
                getRequest.Fields = "id, webViewLink";
                return  RetourAvecErreurHelper.Create(getRequest.Execute().WebViewLink);

            }
            catch (GoogleApiException gex)
            {
                // A Drive error becomes a null link with a failure flag and the API's error
                // message.
                return new RetourAvecErreur<string>((string)null, false, gex.Error.Message);

            }
        }
    }
}
