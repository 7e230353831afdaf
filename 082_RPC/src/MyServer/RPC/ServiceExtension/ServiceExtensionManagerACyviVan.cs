/*
 * Serves the gRPC ExtensionManagerAPI: each override answers one request about a project looked up
 * by id, about the extensions its licence lists, or about one of its connections. Project and
 * connection lookups go through ProjectHelper.GetProjectFromCache and the private
 * GetConnectionFromIdConnection, and extension lookups through GetExtensionsFromProject. Each
 * helper returns an error proto next to data that may be null, and callers test the error before
 * touching the data. Read operations take values from the first database of a
 * ConnexionBaseDeDonnee; write operations change that database object and then save the whole
 * connection through PersistanceMySystemClientLecture. Failures detected here are returned inside
 * the response message rather than thrown.
 */
using Grpc.Core;
using MyException.FW.Classe;
using MyExtensionManagerAPI.RPC.Client.Helpers;
using GalroVik.FW.Helper;
using MyIdentity.BI.DTO;
using MyIdentity.Server.ServicePersistanceLicence;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.BI.Helper.ParamsCDATA;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Securite.Classe;
using MyKernel.BI.Service.Persistance;
using MyKernel.RPC.Service;
using TelbeZa.ExtensionManagerAPI.RPC;
using MyServer.RPC.Helper;
using MyServer.Service.Classe;
using MyTranslation.FW;
using System.Data.CData.OData;
using System.Data.CData.REST;


namespace MyServer.RPC.ServiceExtension;

/// <summary>
/// Sealed override of the generated service base with no fields, so every call works only from its
/// request and from the shared lookups it calls.
/// </summary>
public sealed class ServiceExtensionManagerACyviVan
    : ExtensionManagerAPIService.ExtensionManagerAPIServiceBase
{
    public ServiceExtensionManagerACyviVan()
    {

    }

    /// <summary>
    /// Reports healthy unconditionally: no project, persistence or connection is probed, so a true
    /// answer only shows that the service answers calls.
    /// </summary>
    public override Task<CheckHealthResponse> CheckHealth(CheckHealthRequest request, ServerCallContext context)
        => Task.FromResult(new CheckHealthResponse { IsHealthy = true });

    public override Task<ExistProto> CheckProjectExists(CheckProjectExistsRequest request, ServerCallContext context)
    {
        // The project must both load without error and be non-null for Exist to be true; a
        // successful lookup that yields a null project still answers false.
        var (retour, projet) = ProjectHelper.GetProjectFromCache(request.IdProjet);
        return Task.FromResult(new ExistProto()
        {
            Exist = retour.IsOperationReussie && projet != null
        });
    }

    public override async Task<TestConnectionResponse> TestConnection(TestConnectionRequest request, ServerCallContext context)
    {
        // A failed lookup, a missing project or a missing connection all collapse into the same
        // fixed failure message, so the caller cannot tell them apart from this response.
        var (error, projet, connexionBase) = GetConnectionFromIdConnection(request.IdProjet,request.IdConnection);
        if (error.IsOperationReussie == false || projet == null || connexionBase== null)
        {
            return new TestConnectionResponse
            {
                CanConnect = false,
                ErrorMessage = "Erreur lors du test de la connexion"
            };
        }

        // Only a ConnexionBaseDeDonnee whose first database is a CData REST or OData object is
        // tested; any other connection type, or an empty BaseDeDonnees list, falls through to the
        // unsupported-database answer at the end.
        if (connexionBase is ConnexionBaseDeDonnee connexionBaseDeDonnee)
        {
            var baseDeDonnee = connexionBaseDeDonnee.BaseDeDonnees.FirstOrDefault();
            if (baseDeDonnee is BaseDeDonneeCDataRest baseDeDonneeCDataRest)
            {
                try
                {
                    // A non-empty Option is written onto the database object itself before the
                    // connection string is built, so ComplementURL holds the new value from here
                    // on; an empty Option leaves the current value in place.
                    if (!string.IsNullOrEmpty(request.Option))
                        baseDeDonneeCDataRest.ComplementURL = request.Option;

                    // The connection string is rebuilt as a list of key/value pairs: the stored
                    // ConnectionString is parsed in through AddOrReplaceParametre, then the Rtk
                    // pair is appended, and the list is turned back into one string.
                    var listParam = new List<(string, string)>();
                    ConnectionStringHelper.AddOrReplaceParametre(listParam, baseDeDonneeCDataRest.ReadOnlyParametre["ConnectionString"]);
                    listParam.Add(CDataHelper.ParametresEtConstantes.Rest.Parametres.Rtk);

                    // The await using disposes the connection on every exit from this block,
                    // including the success return and the catch path.
                    await using RESTConnection conn = new(ConnectionStringHelper.ToConnexionString(listParam));
                                    
                    // The request's cancellation token is passed on, so a cancelled call ends up
                    // in the catch below and is reported as CanConnect false with the exception
                    // message.
                    await conn.OpenAsync(context.CancellationToken);
                    // Reaching the return below means both the open and the test call finished
                    // without throwing; any exception from either is turned into a failure
                    // response.
                    conn.TestConnection();

                    return new TestConnectionResponse
                    {
                        CanConnect = true
                    };

                }
                catch(Exception exception)
                {
                    return new TestConnectionResponse
                    {
                        CanConnect = false,
                        ErrorMessage = exception.Message
                    };
                }

                
            }
            else if (baseDeDonnee is BaseDeDonneeCDataOdata baseDeDonneeCDataOdata)
            {
                try
                {
                    // Same string-building steps as the REST branch, but with the OData Rtk pair,
                    // and no Option value is applied to OData databases.
                    var listParam = new List<(string, string)>();
                    ConnectionStringHelper.AddOrReplaceParametre(listParam, baseDeDonneeCDataOdata.ReadOnlyParametre["ConnectionString"]);
                    listParam.Add(CDataHelper.ParametresEtConstantes.OData.Parametres.Rtk);

                    await using ODataConnection conn = new ODataConnection(ConnectionStringHelper.ToConnexionString(listParam));

                    await conn.OpenAsync(context.CancellationToken);
                    conn.TestConnection();

                    return new TestConnectionResponse
                    {
                        CanConnect = true
                    };
                }
                catch (Exception exception)
                {
                    return new TestConnectionResponse
                    {
                        CanConnect = false,
                        ErrorMessage = exception.Message
                    };
                }
            }
        }

        // Reached when the connection is not a ConnexionBaseDeDonnee or its first database is
        // neither CData REST nor OData.
        return new TestConnectionResponse
        {
            CanConnect = false,
            ErrorMessage = "Base de donnée non supporté"
        };
    }

    public override Task<GetProjectExtensionsResponse> GetProjectExtensions(GetProjectExtensionsRequest request, ServerCallContext context)
    {
        // On failure the list is null, so it is read only inside the success branch.
        var (retour, liste) = this.GetExtensionsFromProject(request.IdProjet);
        if (retour.IsOperationReussie)
        {
            var listExtensionProto = new List<ExtensionProto>();
            // Only extensions whose Produit is Server are returned; for example three extensions
            // of which two are Server produce a response holding two protos.
            foreach (var item in liste.Where(e => e.Produit == MyIdentity.BI.MyEditeur.MyEnum.EnumProduit.Server))
            {
                // Each proto is built with the requested project id, so every returned extension
                // carries the project it was asked for.
                var extensionProto = item.GetExtensionProto(request.IdProjet);
                listExtensionProto.Add(extensionProto);
            }

            return RetourAvecErreurExtensionManagerAPI.ExtensionResponseCreateSuccess(listExtensionProto);
        }

        return RetourAvecErreurExtensionManagerAPI.GetProjectExtensionsResponseCreateError(retour);
    }

    public override Task<ExistProto> CheckExtensionExists(ExtensionProjetProto request, ServerCallContext context)
    {
        // A failed extension lookup is reported simply as false, so "not found" and "lookup
        // failed" give the same answer.
        var (retour, liste) = this.GetExtensionsFromProject(request.IdProjet);
        if (!retour.IsOperationReussie)
        {
            return Task.FromResult(new ExistProto
            {
                Exist = false
            });
        }

        // Matches on IdExtension against the full list, without the Server product filter that
        // GetProjectExtensions applies.
        return Task.FromResult(new ExistProto
        {
            Exist = liste.Any(e => e.IdExtension == request.IdExtension)
        });
    }

    public override Task<GetExtensionByIdResponse> GetExtensionById(ExtensionProjetProto request, ServerCallContext context)
    {
        // On lookup failure the error from GetExtensionsFromProject is passed through and
        // Extension is left unset.
        var (retour, liste) = this.GetExtensionsFromProject(request.IdProjet);
        if (!retour.IsOperationReussie)
        {
            return Task.FromResult(new GetExtensionByIdResponse
            {
                Error = retour
            });
        }


        // The first extension with a matching id wins if the list holds duplicates.
        var extensionDto = liste.FirstOrDefault(e => e.IdExtension == request.IdExtension);
        if (extensionDto == null)
        {
            // A missing extension is reported as an error proto whose detail is the translated
            // template filled with the requested extension id.
            return Task.FromResult(new GetExtensionByIdResponse()
            {
                Error = new RetourAvecErreurProto()
                {
                    MessageErreur = Traduction.rs_ExtensionNonTrouvee,
                    IsOperationReussie = false,
                    DetailErreur = string.Format(Traduction.rs_IdentifiantDeLExtension_0_, request.IdExtension)
                }
            });
        }

        // On success only Extension is set, so callers tell success from failure by which field is
        // present.
        return Task.FromResult(new GetExtensionByIdResponse
        {
            Extension = extensionDto.GetExtensionProto(request.IdProjet)
        });
    }
    /// <summary>
    /// Loads the extension list for a project from the licence persistence and converts its result
    /// into this service's error proto; the list is null whenever the returned proto reports
    /// failure.
    /// </summary>
    private (RetourAvecErreurProto retour, List<ExtensionDTO> projet) GetExtensionsFromProject(string idProjet)
    {
        var retourList = FabriquePersistanceLicence.Fabriquer().GetExtensions(idProjet);
        if(RetourAvecErreurHelper.TryGetRetour(retourList, out var listExtension) == false)
        {
            // A null DetailErreur becomes an empty string, so the error proto always receives a
            // non-null detail.
            return (RetourAvecErreurExtensionManagerAPI.CreateError(retourList.MessageErreur, retourList.DetailErreur ?? string.Empty), null);
        }

        return (RetourAvecErreurExtensionManagerAPI.CreateSuccess(), listExtension);
    }

    public override Task<GetConnectionsByIdExtensionResponse> GetConnectionsByIdExtension(ExtensionProjetProto request, ServerCallContext context)
    {
        // Only the message of a failed project lookup is kept; the detail is replaced by an empty
        // string.
        var (retour, projetServeur) = ProjectHelper.GetProjectFromCache(request.IdProjet);
        if (retour.IsOperationReussie == false)
        {
            return Task.FromResult(new GetConnectionsByIdExtensionResponse
            {
                Error = RetourAvecErreurExtensionManagerAPI.CreateError(retour.MessageErreur ?? string.Empty, string.Empty)
            });
        }

        // Connections without InfoExtension yield a null id, which never equals a non-null
        // requested id, so they drop out; OfType then keeps only database connections among those
        // left.
        var listConnection = ItemProjetHelper.EnumererArbreConnexionBase(projetServeur)
            .Where(e => e.InfoExtension?.IdExtension == request.IdExtension)
            .OfType<ConnexionBaseDeDonnee>()
            .ToList();
        // An empty result is an error rather than an empty list, so a successful response always
        // carries at least one connection.
        if (listConnection.Count == 0)
        {
            return Task.FromResult(new GetConnectionsByIdExtensionResponse
            {
                Error = new RetourAvecErreurProto
                {
                    MessageErreur = Traduction.rs_AucuneConnexionTrouvee,
                    IsOperationReussie = false,
                    DetailErreur = string.Format(Traduction.rs_IdentifiantDeLExtension_0_, request.IdExtension)
                }
            });
        }

        return Task.FromResult(new GetConnectionsByIdExtensionResponse
        {
            ConnectionList = listConnection.GetConnexionProto()
        });
    }

    public override Task<GetConnectionUrlResponse> GetConnectionUrl(GetConnectionUrlRequest request, ServerCallContext context)
    {
        // The lookup guarantees a non-null connection when it succeeds, which is why only
        // IsOperationReussie is checked here.
        var (retour, projetServeur, connexion) = GetConnectionFromIdConnection(request.IdProjet,request.IdConnection);
        if (retour.IsOperationReussie == false)
        {
            return RetourAvecErreurExtensionManagerAPI.UrlResponseCreateError(retour);
        }

        // REST databases expose their address as URI and OData ones as URL; only the first
        // database of the connection is read.
        if (connexion is ConnexionBaseDeDonnee connexionBaseDeDonnee)
        {
            var baseDeDonnee = connexionBaseDeDonnee.BaseDeDonnees.FirstOrDefault();
            if (baseDeDonnee is BaseDeDonneeCDataRest baseDeDonneeCDataRest)
            {
                return RetourAvecErreurExtensionManagerAPI.UrlResponseCreateSuccess(baseDeDonneeCDataRest.URI);
            }
            else if (baseDeDonnee is BaseDeDonneeCDataOdata baseDeDonneeCDataOdata)
            {
                return RetourAvecErreurExtensionManagerAPI.UrlResponseCreateSuccess(baseDeDonneeCDataOdata.URL);
            }
        }

        // Any other connection or database type is reported with the same not-found message as a
        // missing connection.
        return RetourAvecErreurExtensionManagerAPI.UrlResponseCreateError(string.Format(Traduction.rs_ConnexionNonTrouve, request.IdConnection, request.IdProjet));
    }

    public override Task<RetourAvecErreurProto> SetConnectionUrl(SetConnectionUrlRequest request, ServerCallContext context)
    {
        // The lookup error is returned as the RPC result itself, since this call's response type
        // is the error proto.
        var (retour, projetServeur, connexion) = GetConnectionFromIdConnection(request.IdProjet,request.IdConnection);
        if (retour.IsOperationReussie == false)
        {
            return Task.FromResult(retour);
        }

        if (connexion is ConnexionBaseDeDonnee connexionBaseDeDonnee)
        {
            var baseDeDonnee = connexionBaseDeDonnee.BaseDeDonnees.FirstOrDefault();
            if (baseDeDonnee is BaseDeDonneeCDataRest baseDeDonneeCDataRest)
            {
                // The new URL is set on the in-memory database object first, and only then is the
                // whole connection saved, so the order of these two steps matters.
                baseDeDonneeCDataRest.URI = request.Url;

                //Sauvegarde
                var jeton = new Jeton(request.IdProjet, MyIdentity.BI.MyEditeur.MyEnum.EnumProduit.Server);
                // The save uses a token built from the project id and the Server product plus the
                // configuration of the project's source, and updates the existing connection; its
                // return value is not inspected, so success is answered whenever no exception
                // occurs.
                PersistanceMySystemClientLecture.InstancierLecture(new ServicePersistanceCallBackBouchon(false), projetServeur.SourceProjet.Configuration, jeton, true)
                    .EnregistrerConnexion(connexion, MyPersistance.FW.Persistance.Interface.EnumEnregistrerArgs.MettreAJour);
                return Task.FromResult(RetourAvecErreurExtensionManagerAPI.CreateSuccess());
            }
            else if (baseDeDonnee is BaseDeDonneeCDataOdata baseDeDonneeCDataOdata)
            {
                // OData path: same update-then-save sequence as REST, writing URL instead of URI.
                baseDeDonneeCDataOdata.URL = request.Url;

                //Sauvegarde
                var jeton = new Jeton(request.IdProjet, MyIdentity.BI.MyEditeur.MyEnum.EnumProduit.Server);
                PersistanceMySystemClientLecture.InstancierLecture(new ServicePersistanceCallBackBouchon(false), projetServeur.SourceProjet.Configuration, jeton, true)
                    .EnregistrerConnexion(connexion, MyPersistance.FW.Persistance.Interface.EnumEnregistrerArgs.MettreAJour);
               
                return Task.FromResult(RetourAvecErreurExtensionManagerAPI.CreateSuccess());
            }
        }

        // Non-database connections and unsupported database types end here without any save.
        return Task.FromResult(
        RetourAvecErreurExtensionManagerAPI.CreateError(string.Format(Traduction.rs_ConnexionNonTrouve, request.IdConnection, request.IdProjet), string.Empty));
    }

    public override Task<GetConnectionCustomHeaderResponse> GetConnectionCustomHeader(GetConnectionCustomHeaderRequest request, ServerCallContext context)
    {
        var (retour, projetServeur, connexion) = GetConnectionFromIdConnection(request.IdProjet,request.IdConnection);
        if (retour.IsOperationReussie == false || connexion == null)
        {
            return RetourAvecErreurExtensionManagerAPI.AccessTokenResponseCreateError(retour);
        }


        if (connexion is ConnexionBaseDeDonnee connexionBaseDeDonnee)
        {
            var baseDeDonnee = connexionBaseDeDonnee.BaseDeDonnees.FirstOrDefault();
            if (baseDeDonnee is BaseDeDonneeCDataRest baseDeDonneeCDataRest)
            {
                // The header value is found by matching Libelle to the CustomHeaders key name; a
                // missing parameter or a null value both give an empty string, so an absent header
                // looks like an empty one.
                var accessToken = baseDeDonneeCDataRest.ParametreSupplementaireConnecString
                                        .FirstOrDefault(e => e.Libelle == EnumClesParamsCDATA.CustomHeaders.ToString())?.RecupererValeurParametre()
                                        ?? string.Empty;

                return RetourAvecErreurExtensionManagerAPI.AccessTokenResponseCreateSuccess(accessToken);
            }
        }


        // Only REST databases hold a custom header here; an OData connection also receives the
        // not-found error.
        return RetourAvecErreurExtensionManagerAPI.AccessTokenResponseCreateError(string.Format(Traduction.rs_ConnexionNonTrouve, request.IdConnection, request.IdProjet));
    }

    public override Task<RetourAvecErreurProto> SetConnectionCustomHeader(SetConnectionCustomHeaderRequest request, ServerCallContext context)
    {
        var (retour, projetServeur, connexion) = GetConnectionFromIdConnection(request.IdProjet,request.IdConnection);
        if (retour.IsOperationReussie == false || connexion == null)
        {
            return Task.FromResult(retour);
        }

        if (connexion is ConnexionBaseDeDonnee connexionBaseDeDonnee)
        {
            var baseDeDonnee = connexionBaseDeDonnee.BaseDeDonnees.FirstOrDefault();
            if (baseDeDonnee is BaseDeDonneeCDataRest baseDeDonneeCDataRest)
            {
                // Looks up the existing CustomHeaders parameter so the value is replaced in place
                // rather than added a second time.
                var newParam = baseDeDonneeCDataRest.ParametreSupplementaireConnecString
                                        .FirstOrDefault(e => e.Libelle == EnumClesParamsCDATA.CustomHeaders.ToString());

                // A new parameter gets its text tagged as French, while an existing parameter
                // keeps the language it already had.
                if (newParam == null)
                {
                    var paramCustomHeader = new ParametreSupplementaireCData()
                    {
                        Libelle = EnumClesParamsCDATA.CustomHeaders.ToString()
                    };
                    paramCustomHeader.Valeur.SetTexteOrigine(request.CustomHeader, MyTranslation.FW.MyEnum.EnumLangue.Francais);

                    baseDeDonneeCDataRest.ParametreSupplementaireConnecString.Add(paramCustomHeader);
                }
                else
                {
                    newParam.Valeur.SetTexteOrigine(request.CustomHeader, newParam.Valeur.Langue);
                }
              

                var jeton = new Jeton(request.IdProjet, MyIdentity.BI.MyEditeur.MyEnum.EnumProduit.Server);

                // The whole connection, with its edited parameter list, is saved as an update
                // after the in-memory change.
                PersistanceMySystemClientLecture.InstancierLecture(new ServicePersistanceCallBackBouchon(false),projetServeur.SourceProjet.Configuration, jeton, true)
                    .EnregistrerConnexion(connexion, MyPersistance.FW.Persistance.Interface.EnumEnregistrerArgs.MettreAJour);

                return Task.FromResult(RetourAvecErreurExtensionManagerAPI.CreateSuccess());
            }
        }

        return Task.FromResult(
        RetourAvecErreurExtensionManagerAPI.CreateError(string.Format(Traduction.rs_ConnexionNonTrouve, request.IdConnection, request.IdProjet), string.Empty));
    }
    
    public override Task<GetConnectionCDataBasicAuthResponse> GetConnectionCDataBasicAuth(GetConnectionCDataBasicAuthRequest request, ServerCallContext context)
    {
        var (retour, projetServeur, connexion) = GetConnectionFromIdConnection(request.IdProjet,request.IdConnection);
        if (retour.IsOperationReussie == false || connexion == null)
        {
            return RetourAvecErreurExtensionManagerAPI.CDataBasicAuthResponseResponseCreateError(retour);
        }

        // Each type check below returns the same not-found message, so the caller cannot tell a
        // wrong connection type from a missing connection.
        if(connexion is not ConnexionBaseDeDonnee connexionBaseDeDonnee)
        {
            return RetourAvecErreurExtensionManagerAPI.CDataBasicAuthResponseResponseCreateError(string.Format(Traduction.rs_ConnexionNonTrouve, request.IdConnection, request.IdProjet));
        }
       
        // The pattern accepts BaseDeDonneeCDataBase or any type derived from it, so this branch is
        // wider than the REST and OData checks used elsewhere.
        if(connexionBaseDeDonnee.BaseDeDonnees.FirstOrDefault() is not BaseDeDonneeCDataBase baseDeDonneeCDataBase)
        {
            return RetourAvecErreurExtensionManagerAPI.CDataBasicAuthResponseResponseCreateError(string.Format(Traduction.rs_ConnexionNonTrouve, request.IdConnection, request.IdProjet));
        }

        // Login and PasswordCrypted are passed back exactly as stored on the database object.
        var login = baseDeDonneeCDataBase.Login;
        var crypedpassword = baseDeDonneeCDataBase.PasswordCrypted;

        return RetourAvecErreurExtensionManagerAPI.ConnectionCDataBasicAuthResponseCreateSuccess(login, crypedpassword);
    }
    
    public override Task<RetourAvecErreurProto> SetConnectionCDataBasicAuth(SetConnectionCDataBasicAuthRequest request, ServerCallContext context)
    {
        var (retour, projetServeur, connexion) = GetConnectionFromIdConnection(request.IdProjet,request.IdConnection);
        if (retour.IsOperationReussie == false || connexion == null)
        {
            return Task.FromResult(retour);
        }

        
        if(connexion is not ConnexionBaseDeDonnee connexionBaseDeDonnee)
        {
            return Task.FromResult(RetourAvecErreurExtensionManagerAPI.CreateError(string.Format(Traduction.rs_ConnexionNonTrouve, request.IdConnection, request.IdProjet), string.Empty));
        }
       
        if(connexionBaseDeDonnee.BaseDeDonnees.FirstOrDefault() is not BaseDeDonneeCDataBase baseDeDonneeCDataBase)
        {
            return Task.FromResult(RetourAvecErreurExtensionManagerAPI.CreateError(string.Format(Traduction.rs_ConnexionNonTrouve, request.IdConnection, request.IdProjet), string.Empty));
        }

        // The request's Password is assigned unchanged to PasswordCrypted, and the authentication
        // type is forced to BasicAuth, so the stored connection switches to this mode even if it
        // used another one before.
        baseDeDonneeCDataBase.Login = request.BasicAuth.Login;
        baseDeDonneeCDataBase.PasswordCrypted = request.BasicAuth.Password;
        baseDeDonneeCDataBase.TypeAuthentification = MyKernel.BI.BI.MyEnum.EnumTypeAuthentificationCData.BasicAuth;


        var jeton = new Jeton(request.IdProjet, MyIdentity.BI.MyEditeur.MyEnum.EnumProduit.Server);

        // Saving happens only after all three fields are set, so the stored connection gets login,
        // password and authentication type together.
        PersistanceMySystemClientLecture.InstancierLecture(new ServicePersistanceCallBackBouchon(false),projetServeur.SourceProjet.Configuration, jeton, true)
            .EnregistrerConnexion(connexion, MyPersistance.FW.Persistance.Interface.EnumEnregistrerArgs.MettreAJour);

        return Task.FromResult(RetourAvecErreurExtensionManagerAPI.CreateSuccess());
        
    }
    
    /// <summary>
    /// Resolves a connection by id across the project's connection tree; on any failure both
    /// project and connection are null, and on success both are non-null.
    /// </summary>
    private (RetourAvecErreurProto retour, ProjetServeur projet, ConnexionBase connection) GetConnectionFromIdConnection(string idProjet, string idConnection)
    {
        (var retour, var projetServeur) = ProjectHelper.GetProjectFromCache(idProjet);
        if (retour.IsOperationReussie == false)
        {
            // Only the lookup's message is kept, with an empty detail, as in
            // GetConnectionsByIdExtension.
            return (RetourAvecErreurExtensionManagerAPI.CreateError(retour.MessageErreur ?? string.Empty, string.Empty), null, null);
        }

        var connexion = ItemProjetHelper.EnumererArbreConnexionBase(projetServeur.Liste).GetByIdentifiant(idConnection);
        if (connexion == null)
        {
            return (RetourAvecErreurExtensionManagerAPI.CreateError(string.Format(Traduction.rs_ConnexionNonTrouve, idConnection, idProjet), string.Empty), null, null);
        }

        return (RetourAvecErreurExtensionManagerAPI.CreateSuccess(), projetServeur, connexion);
    }

    public override Task<CheckEditRightResponse> CheckEditRight(CheckEditRightRequest request, ServerCallContext context)
    {
        (var retourLoadProject, var projet) = ProjectHelper.GetProjectFromCache(request.IdProjet);
        // Access is denied when the project cannot be loaded or IdUserLicense is not an integer;
        // for example "42" parses to 42 and goes on, while "abc" answers false at once.
        if (retourLoadProject.IsOperationReussie == false || projet == null || int.TryParse(request.IdUserLicense, out var idUserLicense) == false)
        {
            return Task.FromResult(new CheckEditRightResponse() { HasRight = false });
        }

        // A licence id with no matching user in the project answers false before any right is
        // checked.
        var utilisateur = projet?.GestionUtilisateurs.GetUtilisateurByIdLicence(idUserLicense);
        if (utilisateur == null)
        {
            return Task.FromResult(new CheckEditRightResponse() { HasRight = false });
        }

        var retourCheckRight = AutorisationProjetHelper.CheckProductRights(projet, EnumProduitsOptions.ExtensionManager, utilisateur);
        // Both conditions must hold: the rights check must succeed and the value it yields must be
        // true, so a failed check answers false rather than an error.
        return Task.FromResult(new CheckEditRightResponse() { HasRight = RetourAvecErreurHelper.TryGetRetour(retourCheckRight, out var hasRight) && hasRight });
    }
}
