/*
 * Wraps a generated gRPC IdentityProviderService client so that callers get result objects, not
 * exceptions, for user, group, password and cache queries sent to a remote identity provider
 * service. Each query method converts the given configuration to its proto form and makes one
 * blocking call. It then branches on the reply's oneof: an error field goes through a converter
 * helper, a data field is converted to DTOs, and an empty field or any thrown exception becomes an
 * error result built from the exception. Cache notifications arrive only after Initialiser
 * succeeds, which opens a server stream whose messages are forwarded to the injected callback
 * object until Deconnecter or the finalizer cancels the shared token source. The configuration
 * passed to the constructor supplies both the channel settings and the server value sent with
 * every callback.
 */
using Grpc.Core;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using GalroVik.FW.Helper;
using MyIdentity.BI.Interface;
using MyIdentity.Service.Converters;
using MyIdentity.Service.Helper;
using MyIdentityProvider.Abstraction.Classe;
using MyIdentityProvider.Abstraction.Interface;
using MyIdentityProvider.Service.Converters;
using TelbeZa.RPC;
using static TelbeZa.RPC.IdentityProviderService;

/// <summary>
/// SAP.
/// </summary>
internal sealed class IdentityProviderClient : MyIdentityProvider.Service.Interface.IServiceIdentityProviderSimple
{
    /// <summary>
    /// Kept after construction only to supply its Serveur value to every callback raised by
    /// EcouterCallBack and to OnFaulted; the channel is built from it once, in the constructor.
    /// </summary>
    private readonly IReadOnlyConfigurationServeur _configurationServeur;
    /// <summary>
    /// Generated stub shared by every method: all queries and the notification subscription go
    /// through this single channel.
    /// </summary>
    private readonly IdentityProviderServiceClient _client;

    /// <summary>
    /// Receiver of the cache-loading notifications and of OnFaulted. It is invoked from
    /// EcouterCallBack's continuation, so callbacks may run on a different thread from the one that
    /// called Initialiser.
    /// </summary>
    private readonly IServiceIdentityProviderCallBack _callBack;

    /// <summary>
    /// Server-streaming call opened by EcouterCallBack; it is null before the first successful
    /// Initialiser and replaced on each later one.
    /// </summary>
    private AsyncServerStreamingCall<CallBackResponseChargementCacheIdentityProvider>? _call;
    /// <summary>
    /// Its token is what ends the read loop in EcouterCallBack. Deconnecter and the finalizer
    /// cancel it, and both do nothing while it is still null.
    /// </summary>
    private CancellationTokenSource? _tokenSourceAttenteCallback;

    /// <summary>
    /// Constructeur.
    /// </summary>
    /// <param name="configurationServeur"></param>
    /// <param name="callBack"></param>
    public IdentityProviderClient(IReadOnlyConfigurationServeur configurationServeur, IServiceIdentityProviderCallBack callBack)
    {
        _configurationServeur = configurationServeur;
        // The channel options are generated from the same configuration object that is handed to
        // the factory, so the channel and its options derive from one source.
        var channel = FabriqueGrpcChannel.Fabriquer(configurationServeur, MyGrpcClientHelper.GenererChannelOptions(configurationServeur));
        _client = new IdentityProviderServiceClient(channel);

        _callBack = callBack;
    }

    #region Communication

    /// <summary>
    /// Destructeur.
    /// </summary>
    ~IdentityProviderClient()
    {
        // Cancelling here stops a stream still being read when the object is collected. Any
        // exception is logged rather than rethrown, because an exception escaping a finalizer
        // would terminate the process.
        try
        {
            _tokenSourceAttenteCallback?.Cancel();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
        }
    }

    /// <summary>
    /// Dispose.
    /// </summary>
    public void Dispose()
    {
    }
    #endregion

    /// <summary>
    /// Initialiser.
    /// </summary>
    /// <returns></returns>
    public RetourAvecErreur Initialiser()
    {
        // The unary Initialiser call must report success before the subscription is opened. An
        // error answer is returned as it is, with no stream started, and a failed call becomes a
        // RetourAvecErreur built from the exception.
        try
        {
            var retour = _client.Initialiser(new Empty()).ToRetour();

            if (!retour.IsOperationReussie)
            {
                return retour;
            }

            // EcouterCallBack is async void and is not awaited. It runs up to its first await,
            // opening the stream and creating the token source, and then Initialiser returns while
            // messages keep arriving in the background. Exceptions raised inside it never reach
            // the catch below. Calling Initialiser again replaces _call and the token source, so a
            // later Deconnecter cancels only the newest subscription.
            EcouterCallBack();

            // The returned value reflects only the server's answer to Initialiser, not whether the
            // subscription itself is working.
            return retour;

        }
        catch (Exception ex)
        {
            return new RetourAvecErreur(ex);
        }
    }

    /// <summary>
    /// Tester la connexion avec le SAP.
    /// </summary>
    /// <returns></returns>
    public RetourAvecErreur TesterConnexion(IConfigurationIdentityProvider systemeAuthentification)
    {
        try
        {
            // The configuration under test is only sent, not stored. Any exception, including an
            // unreachable server, is reported as an error result rather than thrown.
            return _client.TesterConnexion(ConverterIdentityProviderHelper.ToProto(systemeAuthentification)).ToRetour();
        }
        catch (Exception ex)
        {
            return new RetourAvecErreur(ex);
        }
    }

    /// <summary>
    /// Récupération de la dernière version d'un composant serveur.
    /// </summary>
    /// <returns></returns>
    public string GetVersion()
    {
        try
        {
            // Only the InfoVersion text of the reply is kept.
            return _client.GetVersion(new Empty()).InfoVersion;
        }
        catch
        {
            // Every failure, whatever its cause, yields an empty string, so a caller cannot tell
            // an unreachable server from a reply whose version text is empty.
            return string.Empty;
        }
    }

    /// <summary>
    /// Deconnecter.
    /// </summary>
    /// <returns></returns>
    public RetourAvecErreur Deconnecter()
    {
        try
        {
            // Cancelling the token ends the await foreach in EcouterCallBack; the stream call and
            // the token source are left in place, neither disposed nor reset. Before any
            // successful Initialiser the token source is null, and this method just returns
            // success.
            _tokenSourceAttenteCallback?.Cancel();
            return RetourAvecErreur.OperationReussie;
        }
        catch (Exception ex)
        {
            return new RetourAvecErreur(ex);
        }

    }

    /// <summary>
    /// Retourner la liste des sids des groupes de l'utilisateur recherché.
    /// </summary>
    /// <param name="sidGroupe"></param>
    /// <param name="systemeAuthentification"></param>
    /// <returns></returns>
    public RetourAvecErreurIdentityProvider<List<string>> GetSidsUtilisateursBySidGroupe(string? sidGroupe,
        IConfigurationIdentityProvider systemeAuthentification)
    {
        try
        {
            // Pattern shared by the query methods: wrap the search key together with the converted
            // configuration, make one blocking RPC, then branch on which oneof field the reply has
            // set.
            var retour = _client.GetSidsUtilisateursBySidGroupe(new GetBySidRequest
            {
                Sid = sidGroupe,
                Configuration = ConverterIdentityProviderHelper.ToProto(systemeAuthentification)
            });
            switch (retour.RetourCase)
            {
                case ListeSidsUtilisateursIdentityProviderResponse.RetourOneofCase.None:
                    // An empty oneof is treated as an internal error. The InterneException is
                    // thrown only to be caught by this same method's catch and turned into an
                    // error result. nameof of an enum member yields just "None", so the message is
                    // identical in every method.
                    throw new InterneException(nameof(ListeSidsUtilisateursIdentityProviderResponse.RetourOneofCase.None));
                case ListeSidsUtilisateursIdentityProviderResponse.RetourOneofCase.Erreur:
                    // Server-side failures travel as a data field of the reply, not as a gRPC
                    // status, and are converted by ConverterIdentityProviderHelper.ToErreur.
                    return ConverterIdentityProviderHelper.ToErreur<List<string>>(retour.Erreur);
                case ListeSidsUtilisateursIdentityProviderResponse.RetourOneofCase.Liste:
                    // ToList copies the repeated Sids field into a new List, so the result does
                    // not share the proto message's collection. The success path passes true,
                    // true, while the exception path below passes true, false.
                    return new RetourAvecErreurIdentityProvider<List<string>>(
                        retour.Liste.Sids.ToList(), true,
                        true);
                default:
                    // A oneof value outside the listed cases also ends in the catch block and
                    // becomes an error result.
                    throw new ArgumentOutOfRangeException();
            }
        }
        catch (Exception ex)
        {
            // Every exception, whether from the call, the conversions or the throws above, lands
            // here, so failures reach the caller as a result object rather than an exception.
            return new RetourAvecErreurIdentityProvider<List<string>>(ex, true, false);
        }
    }

    /// <summary>
    /// Retourner les informations de l'utilisateur recherché avec son sid.
    /// </summary>
    /// <param name="sid"></param>
    /// <param name="isRecupererGroupes"></param>
    /// <param name="systemeAuthentification"></param>
    /// <param name="isChargementHorsCache"></param>
    /// <param name="isChargerGroupesParents"></param>
    /// <returns></returns>
    public RetourAvecErreurIdentityProvider<InfoUtilisateurIdentityProvider> GetInfoUtilisateurBySid(string sid, bool isRecupererGroupes,
        IConfigurationIdentityProvider systemeAuthentification, bool isChargementHorsCache = false,
        bool isChargerGroupesParents = false)
    {
        try
        {

            // Besides the sid lookup, three flags are forwarded unchanged to the server. The last
            // two are optional parameters and default to false when the caller omits them.
            var retour = _client.GetInfoUtilisateurBySid(new GetInfoUtilisateurBySidRequest
            {
                Requete = new GetBySidRequest
                {
                    Sid = sid,
                    Configuration = ConverterIdentityProviderHelper.ToProto(systemeAuthentification)
                },
                IsRecupererGroupes = isRecupererGroupes,
                IsChargementHorsCache = isChargementHorsCache,
                IsChargerGroupesParents = isChargerGroupesParents
            });
            switch (retour.RetourCase)
            {
                case InfoUtilisateurIdentityProviderResponse.RetourOneofCase.None:
                    throw new InterneException(nameof(InfoUtilisateurIdentityProviderResponse.RetourOneofCase.None));
                case InfoUtilisateurIdentityProviderResponse.RetourOneofCase.Erreur:
                    return ConverterIdentityProviderHelper.ToErreur<InfoUtilisateurIdentityProvider>(retour.Erreur);
                case InfoUtilisateurIdentityProviderResponse.RetourOneofCase.Info:
                    // retour.Info.ToDto converts the proto user into the
                    // InfoUtilisateurIdentityProvider handed back to the caller.
                    return new RetourAvecErreurIdentityProvider<InfoUtilisateurIdentityProvider>(retour.Info.ToDto(),
                        true, true);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        catch (Exception ex)
        {
            return new RetourAvecErreurIdentityProvider<InfoUtilisateurIdentityProvider>(ex, true, false);
        }
    }

    /// <summary>
    /// Retourner les informations de l'utilisateur recherché avec son nom.
    /// </summary>
    /// <param name="nom"></param>
    /// <param name="isRecupererGroupes"></param>
    /// <param name="systemeAuthentification"></param>
    /// <returns></returns>
    public RetourAvecErreurIdentityProvider<InfoUtilisateurIdentityProvider> GetInfoUtilisateurByNom(string? nom, bool isRecupererGroupes,
        IConfigurationIdentityProvider systemeAuthentification)
    {
        try
        {
            // The name lookup reuses the search request shape, with the name placed in Recherche.
            // Unlike the sid and login variants, it sends no cache or parent-group flag.
            var retour = _client.GetInfoUtilisateurByNom(new GetInfoUtilisateurByNomRequest
            {
                Requete = new GetBySearchRequest
                {
                    Recherche = nom,
                    Configuration = ConverterIdentityProviderHelper.ToProto(systemeAuthentification)
                },
                IsRecupererGroupes = isRecupererGroupes
            });
            switch (retour.RetourCase)
            {
                case InfoUtilisateurIdentityProviderResponse.RetourOneofCase.None:
                    throw new InterneException(nameof(InfoUtilisateurIdentityProviderResponse.RetourOneofCase.None));
                case InfoUtilisateurIdentityProviderResponse.RetourOneofCase.Erreur:
                    return ConverterIdentityProviderHelper.ToErreur<InfoUtilisateurIdentityProvider>(retour.Erreur);
                case InfoUtilisateurIdentityProviderResponse.RetourOneofCase.Info:
                    return new RetourAvecErreurIdentityProvider<InfoUtilisateurIdentityProvider>(retour.Info.ToDto(),
                        true, true);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        catch (Exception ex)
        {
            return new RetourAvecErreurIdentityProvider<InfoUtilisateurIdentityProvider>(ex, true, false);
        }
    }

    /// <summary>
    /// Retourner les informations de l'utilisateur recherché avec son login.
    /// </summary>
    /// <param name="login"></param>
    /// <param name="systemeAuthentification"></param>
    /// <param name="isChargementHorsCacheAutorise"></param>
    /// <param name="isChargerGroupesParents"></param>
    /// <returns></returns>
    public RetourAvecErreurIdentityProvider<InfoUtilisateurIdentityProvider> GetInfoUtilisateurByLogin(string login,
        IConfigurationIdentityProvider systemeAuthentification, bool isChargementHorsCacheAutorise = false, bool isChargerGroupesParents = false)
    {
        try
        {
            // The login lookup sends IsChargementHorsCacheAutorise, a different field from the
            // IsChargementHorsCache sent by GetInfoUtilisateurBySid; both default to false here.
            var retour = _client.GetInfoUtilisateurByLogin(new GetInfoUtilisateurByLoginRequest
            {
                Requete = new GetBySearchRequest
                {
                    Recherche = login,
                    Configuration = ConverterIdentityProviderHelper.ToProto(systemeAuthentification)
                },
                IsChargementHorsCacheAutorise = isChargementHorsCacheAutorise,
                IsChargerGroupesParents = isChargerGroupesParents
            });
            switch (retour.RetourCase)
            {
                case InfoUtilisateurIdentityProviderResponse.RetourOneofCase.None:
                    throw new InterneException(nameof(InfoUtilisateurIdentityProviderResponse.RetourOneofCase.None));
                case InfoUtilisateurIdentityProviderResponse.RetourOneofCase.Erreur:
                    return ConverterIdentityProviderHelper.ToErreur<InfoUtilisateurIdentityProvider>(retour.Erreur);
                case InfoUtilisateurIdentityProviderResponse.RetourOneofCase.Info:
                    return new RetourAvecErreurIdentityProvider<InfoUtilisateurIdentityProvider>(retour.Info.ToDto(),
                        true, true);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        catch (Exception ex)
        {
            return new RetourAvecErreurIdentityProvider<InfoUtilisateurIdentityProvider>(ex, true, false);
        }
    }

    /// <summary>
    /// Recherche et récupération de la liste des utilisateurs.
    /// </summary>
    /// <param name="recherche"></param>
    /// <param name="systemeAuthentification"></param>
    /// <param name="isRecupererGroupes"></param>
    /// <returns></returns>
    public RetourAvecErreurIdentityProvider<List<InfoUtilisateurIdentityProvider>> GetInfosUtilisateursBySearch(string? recherche,
        IConfigurationIdentityProvider systemeAuthentification, bool isRecupererGroupes)
    {
        try
        {
            // Free-text search and name lookup share GetBySearchRequest; only the outer request
            // type and its flags differ.
            var retour = _client.GetInfosUtilisateursBySearch(new GetInfosUtilisateursBySearchRequest
            {
                Requete = new GetBySearchRequest
                {
                    Recherche = recherche,
                    Configuration = ConverterIdentityProviderHelper.ToProto(systemeAuthentification)
                },
                IsRecupererGroupes = isRecupererGroupes
            });
            switch (retour.RetourCase)
            {
                case ListeInfosUtilisateursIdentityProviderResponse.RetourOneofCase.None:
                    throw new InterneException(nameof(ListeInfosUtilisateursIdentityProviderResponse.RetourOneofCase.None));
                case ListeInfosUtilisateursIdentityProviderResponse.RetourOneofCase.Erreur:
                    return ConverterIdentityProviderHelper.ToErreur<List<InfoUtilisateurIdentityProvider>>(retour.Erreur);
                case ListeInfosUtilisateursIdentityProviderResponse.RetourOneofCase.Liste:
                    // The whole proto list is converted by one ToDto extension here, whereas the
                    // email and sid-list variants map each entry separately.
                    return new RetourAvecErreurIdentityProvider<List<InfoUtilisateurIdentityProvider>>(
                        retour.Liste.ToDto(), true,
                        true);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        catch (Exception ex)
        {
            return new RetourAvecErreurIdentityProvider<List<InfoUtilisateurIdentityProvider>>(ex, true, false);
        }
    }

    /// <summary>
    /// Retourner les informations des utilisateurs d'un groupe avec son sid.
    /// </summary>
    /// <param name="sid"></param>
    /// <param name="systemeAuthentification"></param>
    /// <param name="getOnlyIsActive"></param>
    /// <returns></returns>
    public RetourAvecErreurIdentityProvider<List<InfoUtilisateurIdentityProvider>> GetInfosUtilisateursBySidGroupe(string? sid,
        IConfigurationIdentityProvider systemeAuthentification, bool getOnlyIsActive)
    {
        try
        {
            // getOnlyIsActive has no default value, so every caller passes GetOnlyIsActive
            // explicitly.
            var retour = _client.GetInfosUtilisateursBySidGroupe(new GetInfosUtilisateursBySidGroupeRequest
            {
                Requete = new GetBySidRequest
                {
                    Sid = sid,
                    Configuration = ConverterIdentityProviderHelper.ToProto(systemeAuthentification)
                },
                GetOnlyIsActive = getOnlyIsActive

            });
            switch (retour.RetourCase)
            {
                case ListeInfosUtilisateursIdentityProviderResponse.RetourOneofCase.None:
                    throw new InterneException(nameof(ListeInfosUtilisateursIdentityProviderResponse.RetourOneofCase.None));
                case ListeInfosUtilisateursIdentityProviderResponse.RetourOneofCase.Erreur:
                    return ConverterIdentityProviderHelper.ToErreur<List<InfoUtilisateurIdentityProvider>>(retour.Erreur);
                case ListeInfosUtilisateursIdentityProviderResponse.RetourOneofCase.Liste:
                    return new RetourAvecErreurIdentityProvider<List<InfoUtilisateurIdentityProvider>>(
                        retour.Liste.ToDto(), true,
                        true);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        catch (Exception ex)
        {
            return new RetourAvecErreurIdentityProvider<List<InfoUtilisateurIdentityProvider>>(ex, true, false);
        }
    }

    /// <summary>
    /// Retourner les informations des utilisateurs avec leur email.
    /// </summary>
    /// <param name="email"></param>
    /// <param name="configurationSysteme"></param>
    /// <param name="retournerUniquementPremierResultat"></param>
    /// <returns></returns>
    public RetourAvecErreurIdentityProvider<List<InfoUtilisateurIdentityProvider>> GetInfosUtilisateursByEmail(string? email,
        IConfigurationIdentityProvider configurationSysteme, bool retournerUniquementPremierResultat = false)
    {
        try
        {
            // retournerUniquementPremierResultat is only forwarded. Any reduction to a single
            // result happens on the server, and the reply is still handled as a list.
            var retour = _client.GetInfosUtilisateursByEmail(new GetInfosUtilisateursByEmailRequest()
            {
                Requete = new GetBySearchRequest
                {
                    Recherche = email,
                    Configuration = ConverterIdentityProviderHelper.ToProto(configurationSysteme)
                },
                RetournerUniquementPremierResultat = retournerUniquementPremierResultat
            });
            switch (retour.RetourCase)
            {
                case ListeInfosUtilisateursIdentityProviderResponse.RetourOneofCase.None:
                    throw new InterneException(nameof(ListeInfosUtilisateursIdentityProviderResponse.RetourOneofCase.None));
                case ListeInfosUtilisateursIdentityProviderResponse.RetourOneofCase.Erreur:
                    return ConverterIdentityProviderHelper.ToErreur<List<InfoUtilisateurIdentityProvider>>(retour.Erreur);
                case ListeInfosUtilisateursIdentityProviderResponse.RetourOneofCase.Liste:
                    // Each proto entry is converted with its own ToDto and collected into a new
                    // List. An empty reply list gives an empty List, which is still reported as
                    // success.
                    return new RetourAvecErreurIdentityProvider<List<InfoUtilisateurIdentityProvider>>(
                        retour.Liste.Infos.Select(c => c.ToDto()).ToList(), true,
                        true);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        catch (Exception ex)
        {
            return new RetourAvecErreurIdentityProvider<List<InfoUtilisateurIdentityProvider>>(ex, true, false);
        }
    }

    /// <summary>
    /// Retourner la liste des utilisateurs avec leurs sids.
    /// </summary>
    /// <param name="sids"></param>
    /// <param name="systemeAuthentification"></param>
    /// <returns></returns>
    public RetourAvecErreurIdentityProvider<List<InfoUtilisateurIdentityProvider>> GetInfosUtilisateursBySids(
        IList<string> sids, IConfigurationIdentityProvider systemeAuthentification)
    {
        try
        {
            // The collection initializer adds every element of sids to the repeated Identifiers
            // field in one call, so an empty list sends a request with no identifiers.
            var retour = _client.GetInfosUtilisateursBySids(new GetInfosByListRequest
            {
                Identifiers =
                {
                    sids
                },
                Configuration = ConverterIdentityProviderHelper.ToProto(systemeAuthentification)
            });
            switch (retour.RetourCase)
            {
                case ListeInfosUtilisateursIdentityProviderResponse.RetourOneofCase.None:
                    throw new InterneException(nameof(ListeInfosUtilisateursIdentityProviderResponse.RetourOneofCase.None));
                case ListeInfosUtilisateursIdentityProviderResponse.RetourOneofCase.Erreur:
                    return ConverterIdentityProviderHelper.ToErreur<List<InfoUtilisateurIdentityProvider>>(retour.Erreur);
                case ListeInfosUtilisateursIdentityProviderResponse.RetourOneofCase.Liste:
                    return new RetourAvecErreurIdentityProvider<List<InfoUtilisateurIdentityProvider>>(
                        retour.Liste.Infos.Select(c => c.ToDto()).ToList(), true,
                        true);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        catch (Exception ex)
        {
            return new RetourAvecErreurIdentityProvider<List<InfoUtilisateurIdentityProvider>>(ex, true, false);
        }
    }

    /// <summary>
    /// Retourner les informations du groupe recherché avec son sid.
    /// </summary>
    /// <param name="sid"></param>
    /// <param name="systemeAuthentification"></param>
    /// <returns></returns>
    public RetourAvecErreurIdentityProvider<InfoGroupeIdentityProvider> GetInfoGroupeBySid(string sid,
        IConfigurationIdentityProvider systemeAuthentification)
    {
        try
        {
            // A single-group lookup sends the bare GetBySidRequest, without the outer request
            // wrapper used by the user lookups.
            var retour = _client.GetInfoGroupeBySid(new GetBySidRequest
            {
                Sid = sid,
                Configuration = ConverterIdentityProviderHelper.ToProto(systemeAuthentification)
            });
            switch (retour.RetourCase)
            {
                case InfoGroupeIdentityProviderResponse.RetourOneofCase.None:
                    throw new InterneException(nameof(InfoGroupeIdentityProviderResponse.RetourOneofCase.None));
                case InfoGroupeIdentityProviderResponse.RetourOneofCase.Erreur:
                    return ConverterIdentityProviderHelper.ToErreur<InfoGroupeIdentityProvider>(retour.Erreur);
                case InfoGroupeIdentityProviderResponse.RetourOneofCase.Info:
                    return new RetourAvecErreurIdentityProvider<InfoGroupeIdentityProvider>(retour.Info.ToDto(), true,
                        true);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        catch (Exception ex)
        {
            return new RetourAvecErreurIdentityProvider<InfoGroupeIdentityProvider>(ex, true, false);
        }
    }

    /// <summary>
    /// Retourner la liste de tous les groupes.
    /// </summary>
    /// <param name="systemeAuthentification"></param>
    /// <returns></returns>
    public RetourAvecErreurIdentityProvider<List<InfoGroupeIdentityProvider>> GetAllInfosGroupes(
        IConfigurationIdentityProvider systemeAuthentification)
    {
        try
        {
            // The converted configuration is itself the request message, since listing every group
            // needs no search key. This uses the ToProto extension instead of the
            // ConverterIdentityProviderHelper call used elsewhere.
            var retour = _client.GetAllInfosGroupes(systemeAuthentification.ToProto());
            switch (retour.RetourCase)
            {
                case ListeInfosGroupesIdentityProviderResponse.RetourOneofCase.None:
                    throw new InterneException(nameof(ListeInfosGroupesIdentityProviderResponse.RetourOneofCase.None));
                case ListeInfosGroupesIdentityProviderResponse.RetourOneofCase.Erreur:
                    return ConverterIdentityProviderHelper.ToErreur<List<InfoGroupeIdentityProvider>>(retour.Erreur);
                case ListeInfosGroupesIdentityProviderResponse.RetourOneofCase.Liste:
                    return new RetourAvecErreurIdentityProvider<List<InfoGroupeIdentityProvider>>(
                        retour.Liste.ToDto(), true,
                        true);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        catch (Exception ex)
        {
            return new RetourAvecErreurIdentityProvider<List<InfoGroupeIdentityProvider>>(ex, true, false);
        }

    }

    /// <summary>
    /// Recherche et récupération de la liste des groupes.
    /// </summary>
    /// <param name="recherche"></param>
    /// <param name="systemeAuthentification"></param>
    public RetourAvecErreurIdentityProvider<List<InfoGroupeIdentityProvider>> GetInfosGroupesBySearch(string? recherche,
        IConfigurationIdentityProvider systemeAuthentification)
    {
        try
        {
            var retour = _client.GetInfosGroupesBySearch(new GetBySearchRequest
            {
                Recherche = recherche,
                Configuration = ConverterIdentityProviderHelper.ToProto(systemeAuthentification)
            });
            switch (retour.RetourCase)
            {
                case ListeInfosGroupesIdentityProviderResponse.RetourOneofCase.None:
                    throw new InterneException(nameof(ListeInfosGroupesIdentityProviderResponse.RetourOneofCase.None));
                case ListeInfosGroupesIdentityProviderResponse.RetourOneofCase.Erreur:
                    return ConverterIdentityProviderHelper.ToErreur<List<InfoGroupeIdentityProvider>>(retour.Erreur);
                case ListeInfosGroupesIdentityProviderResponse.RetourOneofCase.Liste:
                    return new RetourAvecErreurIdentityProvider<List<InfoGroupeIdentityProvider>>(
                        retour.Liste.ToDto(), true,
                        true);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        catch (Exception ex)
        {
            return new RetourAvecErreurIdentityProvider<List<InfoGroupeIdentityProvider>>(ex, true, false);
        }
    }

    /// <summary>
    /// Retourner les informations des groupes avec leurs noms.
    /// </summary>
    /// <param name="noms"></param>
    /// <param name="systemeAuthentification"></param>
    public RetourAvecErreurIdentityProvider<List<InfoGroupeIdentityProvider>> GetInfosGroupesByNoms(List<string> noms,
        IConfigurationIdentityProvider systemeAuthentification)
    {
        try
        {
            // Group names and group sids are sent in the same GetInfosByListRequest shape; only
            // the RPC that is called differs.
            var retour = _client.GetInfosGroupesByNoms(new GetInfosByListRequest
            {
                Identifiers =
                {
                    noms
                },
                Configuration = ConverterIdentityProviderHelper.ToProto(systemeAuthentification)
            });
            switch (retour.RetourCase)
            {
                case ListeInfosGroupesIdentityProviderResponse.RetourOneofCase.None:
                    throw new InterneException(nameof(ListeInfosGroupesIdentityProviderResponse.RetourOneofCase.None));
                case ListeInfosGroupesIdentityProviderResponse.RetourOneofCase.Erreur:
                    return ConverterIdentityProviderHelper.ToErreur<List<InfoGroupeIdentityProvider>>(retour.Erreur);
                case ListeInfosGroupesIdentityProviderResponse.RetourOneofCase.Liste:
                    // All four group-list queries convert their reply with the same Liste.ToDto
                    // extension.
                    return new RetourAvecErreurIdentityProvider<List<InfoGroupeIdentityProvider>>(
                        retour.Liste.ToDto(), true,
                        true);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        catch (Exception ex)
        {
            return new RetourAvecErreurIdentityProvider<List<InfoGroupeIdentityProvider>>(ex, true, false);
        }
    }

    /// <summary>
    /// Retourner les informations des groupes avec leurs ids.
    /// </summary>
    /// <param name="sids"></param>
    /// <param name="systemeAuthentification"></param>
    /// <returns></returns>
    public RetourAvecErreurIdentityProvider<List<InfoGroupeIdentityProvider>> GetInfosGroupesBySids(IList<string> sids,
        IConfigurationIdentityProvider systemeAuthentification)
    {
        try
        {
            var retour = _client.GetInfosGroupesBySids(new GetInfosByListRequest
            {
                Identifiers =
                {
                    sids
                },
                Configuration = ConverterIdentityProviderHelper.ToProto(systemeAuthentification)
            });
            switch (retour.RetourCase)
            {
                case ListeInfosGroupesIdentityProviderResponse.RetourOneofCase.None:
                    throw new InterneException(nameof(ListeInfosGroupesIdentityProviderResponse.RetourOneofCase.None));
                case ListeInfosGroupesIdentityProviderResponse.RetourOneofCase.Erreur:
                    return ConverterIdentityProviderHelper.ToErreur<List<InfoGroupeIdentityProvider>>(retour.Erreur);
                case ListeInfosGroupesIdentityProviderResponse.RetourOneofCase.Liste:
                    return new RetourAvecErreurIdentityProvider<List<InfoGroupeIdentityProvider>>(
                        retour.Liste.ToDto(), true,
                        true);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        catch (Exception ex)
        {
            return new RetourAvecErreurIdentityProvider<List<InfoGroupeIdentityProvider>>(ex, true, false);
        }
    }

    /// <summary>
    /// Vérification de l'existence des utilisateurs avec leurs logins.
    /// </summary>
    /// <param name="logins"></param>
    /// <param name="configuration"></param>
    public RetourAvecListErreur VerifierExistenceUtilisateurs(List<string> logins,
        IConfigurationIdentityProvider configuration)
    {
        try
        {
            // The existence checks return no data value. They return the RetourAvecListErreur that
            // ToRetour builds from the reply, and an exception produces a list result built from
            // it.
            return _client.VerifierExistenceUtilisateurs(new VerifierExistenceUtilisateursRequest
            {
                Logins =
                {
                    logins
                },
                Configuration = ConverterIdentityProviderHelper.ToProto(configuration)

            }).ToRetour();
        }
        catch (Exception ex)
        {
            return new RetourAvecListErreur(ex);
        }
    }

    /// <summary>
    /// Vérification de l'existence des groupes avec leurs noms.
    /// </summary>
    /// <param name="groupNames"></param>
    /// <param name="configuration"></param>
    public RetourAvecListErreur VerifierExistenceGroupes(List<string> groupNames,
        IConfigurationIdentityProvider configuration)
    {
        try
        {
            // Same shape as the user check, with the names placed in GroupNames instead of Logins.
            return _client.VerifierExistenceGroupes(new VerifierExistenceGroupesRequest
            {
                GroupNames = { groupNames },
                Configuration = ConverterIdentityProviderHelper.ToProto(configuration)
            }).ToRetour();
        }
        catch (Exception ex)
        {
            return new RetourAvecListErreur(ex);
        }
    }

    /// <summary>
    /// Vérifier le mot de passe crypté saisi par l'utilisateur.
    /// </summary>
    /// <param name="systemeAuthentification"></param>
    /// <param name="login"></param>
    /// <param name="motDePasse"></param>
    /// <param name="sel"></param>
    /// <returns></returns>
    public RetourAvecErreurIdentityProvider<bool> VerifierMotDePasse(IConfigurationIdentityProvider systemeAuthentification,
        string? login, string? motDePasse, string? sel)
    {
        try
        {
            // The password and sel are forwarded exactly as received, in PasswordCrypted and Sel;
            // this class does no hashing or encryption of its own.
            var retour = _client.VerifierMotDePasse(new VerifierMotDePasseRequest
            {
                Configuration = ConverterIdentityProviderHelper.ToProto(systemeAuthentification),
                Login = login,
                PasswordCrypted = motDePasse,
                Sel = sel
            });
            switch (retour.RetourCase)
            {
                case VerifierPasswordResponse.RetourOneofCase.None:
                    throw new InterneException(nameof(VerifierPasswordResponse.RetourOneofCase.None));
                case VerifierPasswordResponse.RetourOneofCase.Erreur:
                    return ConverterIdentityProviderHelper.ToErreur<bool>(retour.Erreur);
                case VerifierPasswordResponse.RetourOneofCase.IsPasswordOk:
                    // A reply of false is still a success result carrying the server's negative
                    // answer, which is distinct from the Erreur branch.
                    return new RetourAvecErreurIdentityProvider<bool>(retour.IsPasswordOk,
                        true, true);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        catch (Exception ex)
        {
            return new RetourAvecErreurIdentityProvider<bool>(ex, true, false);
        }
    }

    /// <summary>
    /// Écoute des notifications de chargement du cache envoyées par le serveur.
    /// </summary>
    private async void EcouterCallBack()
    {
        // The subscription is sent without any cancellation token and before the token source
        // exists, so only the read loop below observes cancellation.
        _call = _client.Abonner(new Empty());
        // A new token source is created on each call, replacing any earlier one without cancelling
        // it.
        _tokenSourceAttenteCallback = new CancellationTokenSource();

        try
        {
            CancellationToken token = _tokenSourceAttenteCallback.Token;

            // ReadAllAsync yields each message as it arrives and finishes when the server
            // completes the stream; cancelling the token stops the wait for the next message.
            await foreach (CallBackResponseChargementCacheIdentityProvider messageRecu in _call.ResponseStream.ReadAllAsync(token))
            {
                // Each notification carries the identity-provider configuration it concerns,
                // converted to a DTO and passed together with the server value taken from
                // _configurationServeur.
                switch (messageRecu.RetourCase)
                {
                    case CallBackResponseChargementCacheIdentityProvider.RetourOneofCase.Debut:
                        _callBack.CallBack_Chargement_Debut(
                            _configurationServeur.Serveur,
                            messageRecu.Debut.Configuration.ToDto());
                        break;
                    case CallBackResponseChargementCacheIdentityProvider.RetourOneofCase.EnCours:
                        // The progression value is converted to the DTO enum with ToDTOEnum before
                        // it reaches the callback.
                        _callBack.CallBack_Chargement_EnCours(
                            _configurationServeur.Serveur,
                            messageRecu.EnCours.Configuration.ToDto(),
                            messageRecu.EnCours.Progression.ToDTOEnum());
                        break;
                    case CallBackResponseChargementCacheIdentityProvider.RetourOneofCase.Termine:
                        // The completion notice also carries the load information, converted with
                        // ToDto.
                        _callBack.CallBack_Chargement_Termine(
                            _configurationServeur.Serveur,
                            messageRecu.Termine.Configuration.ToDto(),
                            messageRecu.Termine.Informations.ToDto()
                        );
                        break;
                    case CallBackResponseChargementCacheIdentityProvider.RetourOneofCase.EnErreur:
                        // The error notice passes the server's message text through unchanged.
                        _callBack.CallBack_Chargement_EnErreur(_configurationServeur.Serveur,
                            messageRecu.EnErreur.Configuration.ToDto(),
                            messageRecu.EnErreur.Message);
                        break;
                    // A message with no field set is skipped, unlike the query methods, which
                    // treat an empty oneof as an internal error.
                    case CallBackResponseChargementCacheIdentityProvider.RetourOneofCase.None:
                        break;
                    default:
                        // Only RpcException is caught below, so this exception leaves the async
                        // void method instead of being handled here.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }
        catch (RpcException ex)
        {
            // Whatever the status, the read loop has ended, and nothing here subscribes again, so
            // notifications stop until Initialiser is called again.
            switch (ex.StatusCode)
            {
                case StatusCode.Cancelled:
                    // Fermeture de la connexion en cours, on ne fait rien de spécial
                    break;
                case StatusCode.Unavailable:
                    {
                        Console.WriteLine("Socket réinitialisée");
                        // Unavailable is the only status reported to the callback, through
                        // OnFaulted with the server value; the other statuses are handled inside
                        // this method only.
                        _callBack.OnFaulted(_configurationServeur.Serveur);
                        // Fermeture de la connexion, on ne fait rien de spécial
                        break;
                    }
                // Any other status is written to the console and to the journal, and the listener
                // ends without resubscribing.
                default:
                    Console.WriteLine(ex.Message);
                    Journal.EcrireException(ex);
                    break;
            }
        }
    }

    /// <summary>
    /// Commande demandant le chargement du cache d'un système de d'authentification.
    /// </summary>
    /// <param name="systemeAuthentification">Systeme d'authentification à recharger.</param>
    /// <param name="tokenAnnulationChargement">Jeton d'annulation associé au chargement.</param>
    /// <returns>Informations sur le résultat du chargement.</returns>
    public async Task<RetourAvecErreur> ChargerCacheIdentityProviderAsync(IConfigurationIdentityProvider systemeAuthentification, CancellationToken tokenAnnulationChargement)
    {
        try
        {
            // The async unary call receives the caller's token, so cancelling it abandons the
            // wait. The resulting exception is caught below and returned as an error result, like
            // any other failure.
            var retour = await _client.ChargerCacheIdentityProviderAsync(systemeAuthentification.ToProto(), cancellationToken: tokenAnnulationChargement);
            return retour.ToRetour();
        }
        catch (Exception ex)
        {
            return new RetourAvecErreur(ex);
        }
    }

    /// <summary>
    /// Récupération des informations de chargement du cache d'un système d'authentification.
    /// </summary>
    /// <param name="systemeAuthentification">Systeme d'authentification concerné.</param>
    /// <returns>Informations sur le chargement du cache.</returns>
    public RetourAvecErreur<InfoChargementCacheIdentityProvider> GetInfoChargementCacheIdentityProvider(IConfigurationIdentityProvider systemeAuthentification)
    {
        try
        {
            // This method returns the general RetourAvecErreur<T> and converts errors with
            // ConverterIdentityHelper.ToRetour, instead of the identity-provider result type used
            // by the query methods.
            var retour = _client.GetInfoChargementCacheIdentityProvider(systemeAuthentification.ToProto());
            switch (retour.RetourCase)
            {
                case InfoChargementCacheIdentityProviderResponse.RetourOneofCase.None:
                    // The nameof argument names VerifierPasswordResponse, but it evaluates to the
                    // same "None" text that this reply's own enum would give.
                    throw new InterneException(nameof(VerifierPasswordResponse.RetourOneofCase.None));
                case InfoChargementCacheIdentityProviderResponse.RetourOneofCase.Erreur:
                    return ConverterIdentityHelper.ToRetour<InfoChargementCacheIdentityProvider>(retour.Erreur);
                case InfoChargementCacheIdentityProviderResponse.RetourOneofCase.Info:
                    // The success constructor here takes only the converted info, with no extra
                    // flags.
                    return new RetourAvecErreur<InfoChargementCacheIdentityProvider>(retour.Info.ToDto());
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        catch (Exception ex)
        {
            return new RetourAvecErreur<InfoChargementCacheIdentityProvider>(ex);
        }
    }

}
