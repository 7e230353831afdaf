/*
 * Gives client-side access to a remote serialisation service over gRPC. Each public method turns
 * its arguments into a request message, makes one call on the generated client and converts the
 * reply into the application's result types. Initialiser must succeed before two server streams
 * are opened: one delivers licence connection and disconnection events to the callback object, and
 * the other is read and its messages are dropped. The stream calls and their cancellation sources
 * are fields shared by the two listeners, DesabonnerEcouteur and the finalizer, which cancels and
 * disposes them. Failures come back as error results logged through Journal, not as exceptions.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Grpc.Core;
using MyAdministrator.RPC.Client.Converters;
using MyException.FW.Classe;
using GalroVik.FW.Helper;
using MyIdentity.BI;
using MyIdentity.BI.DTO;
using MyIdentity.BI.Interface;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.BI.MyEnum;
using MyIdentity.BI.Service;
using MyIdentity.BI.Service.Interface;
using MyIdentity.BI.Service.Proxy;
using MyIdentity.Service.Converters;
using MyIdentity.Service.Helper;
using MyIdentity.Service.Interface;
using MyIdentityProvider.Abstraction.Interface;
using MyIdentityProvider.Service.Converters;
using MyKernel.BI.Classe;
using MyKernel.BI.Helper;
using MyKernel.RPC.Client.Converters;
using TelbeZa.RPC;
using MyTranslation.FW;

#endregion

namespace MyAdministrator;

/// <summary>
/// Implements ISerialisationSimple by forwarding each operation to the server. Each method that
/// contacts the server wraps the whole call in a catch-all, writes the exception to Journal and
/// returns it inside the method's own result type. Callers therefore inspect the returned result
/// instead of catching exceptions.
/// </summary>
internal sealed class MyManagerRepository : ISerialisationSimple
{
    /// <summary>
    /// Generated gRPC client bound to the channel built in the constructor. Every server call in
    /// this class goes through it: blocking for the synchronous methods, awaited for the Async
    /// ones.
    /// </summary>
    private readonly SerialisationService.SerialisationServiceClient _proxy;
    /// <summary>
    /// Receives the connection and disconnection notifications and the OnFaulted signal produced by
    /// the read loop in EcouterCallBack.
    /// </summary>
    private readonly IServiceSerialisationCallBack _callBack;
    /// <summary>
    /// Channel target, kept so that the connection-failure message built in Initialiser can name
    /// the server.
    /// </summary>
    private readonly string _adresseRPC;
    /// <summary>
    /// Event stream opened by EcouterCallBack. It stays null until Initialiser succeeds, and is
    /// replaced if listening starts again. The finalizer disposes it.
    /// </summary>
    private AsyncServerStreamingCall<CallBackSerialisationResponse> _appelEcouteur;
    /// <summary>
    /// Token source for the event stream, given to both the call and its read loop.
    /// DesabonnerEcouteur and the finalizer cancel it, and EcouterCallBack then ends through its
    /// Cancelled branch without calling OnFaulted.
    /// </summary>
    private CancellationTokenSource _annulationEcouteur;
    /// <summary>
    /// Second server stream, opened by EcouterSerialisation, whose messages are read and dropped.
    /// </summary>
    private AsyncServerStreamingCall<Empty> _appelSerialisation;
    /// <summary>
    /// Its token reaches only the read loop of the serialisation stream, not the call itself. Only
    /// the finalizer cancels it.
    /// </summary>
    private CancellationTokenSource _annulationSerialisation;
    
    /// <summary>
    /// Builds the channel from the server configuration, with the channel options produced by
    /// MyGrpcClientHelper for that same configuration. Nothing in the constructor sends an RPC or
    /// starts a stream.
    /// </summary>
    internal MyManagerRepository(IReadOnlyConfigurationServeur configurationServeur, IServiceSerialisationCallBack callBack)
    {
        var client = FabriqueGrpcChannel.Fabriquer(configurationServeur, MyGrpcClientHelper.GenererChannelOptions(configurationServeur));

        _proxy = new SerialisationService.SerialisationServiceClient(client);
        // Target is the address string the channel was created for. Initialiser substitutes it
        // into its translated connection-failure message and passes it to TraductionSSLHelper.
        _adresseRPC = client.Target;
        _callBack = callBack;
    }

    /// <summary>
    /// Releases both streams when the object is collected. Each Cancel has its own guard, so an
    /// already-disposed source does not skip the steps after it. Any other exception is logged,
    /// because an exception escaping a finalizer would terminate the process.
    /// </summary>
    ~MyManagerRepository()
    {
        try
        {
            try
            {
                // Cancelling before disposing lets the event read loop end through its Cancelled
                // branch rather than through a broken call.
                _annulationEcouteur?.Cancel();
            }
            catch (ObjectDisposedException)
            {
            }

            _appelEcouteur?.Dispose();

            try
            {
                // The serialisation call was not created with this token, so cancelling it stops
                // only the read loop. Disposing the call on the next step is what closes that
                // stream.
                _annulationSerialisation?.Cancel();
            }
            catch (ObjectDisposedException)
            {
            }

            _appelSerialisation?.Dispose();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
        }
    }

    /// <summary>
    /// Opens the session. The unary Initialiser RPC runs first, and a refused result is returned as
    /// is with no stream opened. Only a successful result starts the two listeners. Calling this
    /// again after a success starts a second pair of listeners and overwrites the four stream
    /// fields with the new ones.
    /// </summary>
    public RetourAvecErreur Initialiser()
    {
        try
        {
            var retour = _proxy.Initialiser(new Empty()).ToRetour();

            if (!retour.IsOperationReussie)
            {
                return retour;
            }

            // Both listeners are async void. Each runs synchronously up to its first await and
            // then returns here, so Initialiser returns without waiting for any event. None of
            // their exceptions can reach this caller, so each listener handles its own.
            EcouterCallBack();
            EcouterSerialisation();

            return retour;
        }
        catch (Exception ex)
        {
            // A thrown exception, for example an unreachable server, becomes a result carrying a
            // translated message that has _adresseRPC inserted into its format string.
            Journal.EcrireException(ex);

            var retour = new RetourAvecErreur(ex, true, string.Format(Traduction.rs_ConnexionAuServeurXAEchoue, _adresseRPC));

            // When TraductionSSLHelper can translate the exception for this address, its result
            // replaces the generic one. Otherwise the generic connection-failure result built
            // above is returned.
            if (TraductionSSLHelper.TryGetTraduire(ex, _adresseRPC, out var retourSsl))
            {
                retour = retourSsl;
            }

            return retour;
        }
    }

    /// <summary>
    /// Event listener for the session. Each message carries exactly one case of a oneof and is
    /// dispatched by the switch below. The loop ends when the server completes the stream, when the
    /// token is cancelled or when any exception is raised.
    /// </summary>
    private async void EcouterCallBack()
    {
        try
        {
            _annulationEcouteur = new CancellationTokenSource();
            // The same token is given to the call and to ReadAllAsync, so one Cancel stops both
            // the stream and the loop.
            _appelEcouteur = _proxy.AbonnerEcouteur(new Empty(), cancellationToken: _annulationEcouteur.Token);

            await foreach (var reponse in _appelEcouteur.ResponseStream.ReadAllAsync(_annulationEcouteur.Token))
            {
                // Messages are handled one at a time in arrival order, because the next one is
                // read only after the callback has returned. A slow handler therefore delays every
                // later event.
                switch (reponse.RetourCase)
                {
                    case CallBackSerialisationResponse.RetourOneofCase.Connexion:
                        // The licence is converted with ToObjet and the token with ToJeton before
                        // both reach the callback.
                        _callBack.CallBack_Connexion(reponse.Connexion.Licence.ToObjet(), reponse.Connexion.Jeton.ToJeton());
                        break;
                    case CallBackSerialisationResponse.RetourOneofCase.Deconnexion:
                        _callBack.CallBack_Deconnexion(reponse.Deconnexion.Licence.ToObjet(), reponse.Deconnexion.Jeton.ToJeton());
                        break;
                    // Ghost-connection removals are received but produce no callback.
                    case CallBackSerialisationResponse.RetourOneofCase.ConnexionFantomeSupprimed:
                        break;
                    // Any other case, including a message with no case set, throws here. The
                    // general catch below only logs it and the loop stops, so no further events
                    // are delivered until listening starts again.
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }
        catch (RpcException ex) when (ex.StatusCode == StatusCode.Cancelled)
        {
        }
        catch (RpcException)
        {
            // Any RPC failure other than cancellation, such as a dropped connection, is reported
            // through OnFaulted. Cancellation is the expected end after DesabonnerEcouteur or the
            // finalizer and stays silent, because the filtered clause above is tested first.
            _callBack.OnFaulted();
        }
        catch (Exception ex)
        {
            // Non-RPC exceptions, such as one thrown by a callback handler or a converter, are
            // only logged, and OnFaulted is not raised for them.
            Journal.EcrireException(ex);
        }
    }

    /// <summary>
    /// Opens the serialisation stream and reads it to its end without using the messages, so the
    /// call stays active for as long as the server keeps it open. Every exception is only logged,
    /// cancellation included, and no callback is told.
    /// </summary>
    private async void EcouterSerialisation()
    {
        try
        {
            _appelSerialisation = _proxy.AbonnerSerialisation(new Empty());
            // Created after the call, and used only by ReadAllAsync. Cancelling it therefore stops
            // the reading without cancelling the call.
            _annulationSerialisation = new CancellationTokenSource();

            // The discard and the empty body mean each message is awaited and dropped.
            await foreach (var _ in _appelSerialisation.ResponseStream.ReadAllAsync(_annulationSerialisation.Token))
            {
            }
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
        }
    }

    /// <summary>
    /// Sends both names in one unary request and returns the server's string reply. Generated
    /// protobuf string properties reject null, so a null name throws while the request is being
    /// built and comes back as an error result without reaching the server.
    /// </summary>
    public RetourAvecErreur<string> HelloWorld(string nom, string prenom)
    {
        try
        {
            return _proxy.HelloWorld(new HelloWorldRequest { Nom = nom, Prenom = prenom }).ToRetour();
        }
        catch (Exception ex)
        {
            // The same shape repeats in every method below: the exception is logged and wrapped in
            // the method's own result type, so no failure escapes to the caller.
            Journal.EcrireException(ex);

            return new RetourAvecErreur<string>(ex);
        }
    }

    /// <summary>
    /// Like HelloWorld, with the proxy configuration converted by ToProto added to the request. The
    /// configuration is only sent to the server; it does not change this client's channel.
    /// </summary>
    public RetourAvecErreur<string> HelloWorldTestProxy(string nom, string prenom, ConfigurationProxy configurationProxy)
    {
        try
        {
            var request = new HelloWorldTestProxyRequest
            {
                Nom = nom,
                Prenom = prenom,
                ConfigurationProxy = configurationProxy.ToProto()
            };

            return _proxy.HelloWorldTestProxy(request).ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);

            return new RetourAvecErreur<string>(ex);
        }
    }

    /// <summary>
    /// Sends the client version, the product and the server name in one request. The reply is
    /// converted into a result that can hold warnings as well as errors.
    /// </summary>
    public RetourAvecErreurEtWarning ValiderCompatibiliteVersion(Version versionClient, EnumProduit produit, string nomServeur)
    {
        try
        {
            var request = new ValiderCompatibiliteVersionSerialisationRequest
            {
                VersionClient = versionClient.ToProto(),
                Produit = produit.ToProto(),
                NomServeur = nomServeur
            };

            return _proxy.ValiderCompatibiliteSerialisationVersion(request).ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);

            // On any exception the result carries a translated cannot-connect message that names
            // nomServeur. That error result is wrapped in the error-and-warning type the method
            // returns.
            return new RetourAvecErreurEtWarning(new RetourAvecErreur(ex, true, string.Format(Traduction.rs_ConnexionServeurImpossible, nomServeur)));
        }
    }
    
    /// <summary>
    /// All five strings go into a single request, and the reply is converted back into an
    /// ExtensionDTO. A null in any of them throws while the request is being built and is returned
    /// as an error.
    /// </summary>
    public RetourAvecErreur<ExtensionDTO> AjouterExtension(string cleProduit, string cleLicence, string commentaire, string nomProjet, string version)
    {
        try
        {
            var request = new AjouterExtensionSerialisationRequest
            {
                CleProduit = cleProduit,
                CleLicence = cleLicence,
                Commentaire = commentaire,
                NomProjet = nomProjet,
                Version = version
            };

            return _proxy.AjouterExtension(request).ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);

            return new RetourAvecErreur<ExtensionDTO>(ex);
        }
    }

    public RetourAvecErreur<string> ObtenirCleEnregistrementExtensions(string nomProjet, List<ExtensionDTO> extensions)
    {
        try
        {
            // The collection initializer adds the converted items to the request's empty repeated
            // field, so exactly the items passed are sent.
            var request = new ObtenirCleEnregistrementExtensionsRequest
            {
                NomProjet = nomProjet,
                Extensions = { extensions.ToProto() }
            };

            return _proxy.ObtenirCleEnregistrementExtensions(request).ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);

            return new RetourAvecErreur<string>(ex);
        }
    }
    
    /// <summary>
    /// The collection initializer passes the whole list to the repeated field's Add. A null list
    /// makes Add throw, and the catch turns that into an error result.
    /// </summary>
    public RetourAvecErreur<string> GetCleDemandeDesactivationExtensions(string nomProjet, List<string> licencesId)
    {
        try
        {
            var request = new GetCleDemandeDesactivationExtensionsRequest
            {
                NomProjet = nomProjet,
                LicencesId = { licencesId }
            };

            return _proxy.GetCleDemandeDesactivationExtensions(request).ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);

            return new RetourAvecErreur<string>(ex);
        }
    }

    /// <summary>
    /// Sends the converted extensions in a repeated field. The reply carries only success or error,
    /// with no value.
    /// </summary>
    public RetourAvecErreur ModifierExtensions(List<ExtensionDTO> extensions)
    {
        try
        {
            var request = new ModifierExtensionsRequest
            {
                Extensions = { extensions.ToProto() }
            };

            return _proxy.ModifierExtensions(request).ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);

            return new RetourAvecErreur(ex);
        }
    }

    /// <summary>
    /// Sends the project name and the converted extensions, and returns the server's activation
    /// output as SortieActivateExtensions.
    /// </summary>
    public RetourAvecErreur<SortieActivateExtensions> ActiverExtensions(string nomProjet, List<ExtensionDTO> extensions)
    {
        try
        {
            var request = new ActiverExtensionsRequest
            {
                NomProjet = nomProjet,
                Extensions = { extensions.ToProto() }
            };

            return _proxy.ActiverExtensions(request).ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);

            return new RetourAvecErreur<SortieActivateExtensions>(ex);
        }
	}
    
    /// <summary>
    /// Activates from an activation key alone instead of a list of extensions, and returns the same
    /// result type as ActiverExtensions.
    /// </summary>
    public RetourAvecErreur<SortieActivateExtensions> ActiverExtensionsManuel(string cleActivation)
    {
        try
        {
            var request = new ActiverExtensionsManuelRequest
            {
                CleActivation = cleActivation
            };

            return _proxy.ActiverExtensionsManuel(request).ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);

            return new RetourAvecErreur<SortieActivateExtensions>(ex);
        }
    }

    /// <summary>
    /// Takes the same project name and licence ids as GetCleDemandeDesactivationExtensions. It
    /// calls a different RPC and returns SortieDesactivateExtensions instead of a string.
    /// </summary>
    public RetourAvecErreur<SortieDesactivateExtensions> DesactiverExtensions(string nomProjet, List<string> licencesId)
    {
        try
        {
            var request = new DesactiverExtensionsRequest
            {
                NomProjet = nomProjet,
                LicencesId = { licencesId }
            };

            return _proxy.DesactiverExtensions(request).ToRetour();
        }
        catch (Exception ex)
        {
	        Journal.EcrireException(ex);

	        return new RetourAvecErreur<SortieDesactivateExtensions>(ex);
        }
    }

    /// <summary>
    /// Same request shape as ModifierExtensions, with a different RPC, and a result holding only
    /// success or error.
    /// </summary>
    public RetourAvecErreur SupprimerExtensions(List<ExtensionDTO> extensions)
    {
        try
        {
            var request = new SupprimerExtensionsRequest
            {
                Extensions = { extensions.ToProto() }
            };

            return _proxy.SupprimerExtensions(request).ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);

            return new RetourAvecErreur(ex);
        }
    }
    
    /// <summary>
    /// A failure returns an error result rather than a plain false, so the result must be checked
    /// before its value is read.
    /// </summary>
    public RetourAvecErreur<bool> HasExtensionActive(int idCompte)
    {
        try
        {
            var request = new HasExtensionActiveRequest
            {
                IdCompte = idCompte,
            };

            return _proxy.HasExtensionActive(request).ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);

            return new RetourAvecErreur<bool>(ex);
        }
    }

    /// <summary>
    /// Sends the licence key wrapped in CleLicenceProto and returns the V2 account-info output
    /// type.
    /// </summary>
    public RetourAvecErreur<SortieGetAccountInfoV2> GetLicenceInfo(string cleLicence)
    {
	    try
	    {
	        var request = new CleLicenceProto
	        {
	            CleLicence = cleLicence,
	        };
        
	        return _proxy.GetLicenceInfo(request).ToRetour();
	    }
	    catch (Exception ex)
	    {
	        Journal.EcrireException(ex);

	        return new RetourAvecErreur<SortieGetAccountInfoV2>(ex);
	    }
    }
    
    /// <summary>
    /// Same CleLicenceProto request as GetLicenceInfo, but a different RPC and the
    /// SortieGetAccountInfo result type.
    /// </summary>
    public RetourAvecErreur<SortieGetAccountInfo> GetAccountAndLicenceInfo(string cleLicence)
    {
	    try
	    {
	        var request = new CleLicenceProto
	        {
	            CleLicence = cleLicence,
	        };
        
	        return _proxy.GetAccountAndLicenceInfo(request).ToRetour();
	    }
	    catch (Exception ex)
	    {
	        Journal.EcrireException(ex);

	        return new RetourAvecErreur<SortieGetAccountInfo>(ex);
	    }
    }

    /// <summary>
    /// Converts the EntreeTraitementLicenceDTO and returns the server's string. ProcessLicence
    /// takes the same DTO but returns a SortieTraitementLicence.
    /// </summary>
    public RetourAvecErreur<string> EntreeProcessLicenceManuel(EntreeTraitementLicenceDTO dto)
    {
	    try
	    {
		    var proto = dto.ToProto();

		    return _proxy.EntreeProcessLicenceManuel(proto).ToRetour();
	    }
	    catch (Exception ex)
	    {
		    Journal.EcrireException(ex);

		    return new RetourAvecErreur<string>(ex);
	    }
    }
    
    /// <summary>
    /// The account name travels inside a NomCompteProto, the same wrapper the Get and Unset methods
    /// below send. The activation key is sent alongside it.
    /// </summary>
    public RetourAvecErreur SetPublicationManuelleEnAttente(string nomCompte, string cleActivation)
    {
        try
        {
            var request = new SetPublicationManuelleEnAttenteRequest
            {
                NomCompte = new NomCompteProto{Nom = nomCompte},
                CleActivation = cleActivation,
            };

            return _proxy.SetPublicationManuelleEnAttente(request).ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);

            return new RetourAvecErreur(ex);
        }
    }
    
    /// <summary>
    /// Failure returns an error result, not false, so a failed call cannot be read as no pending
    /// publication.
    /// </summary>
    public RetourAvecErreur<bool> GetIsPublicationManuelleEnAttente(string nomCompte)
    {
        try
        {
            return _proxy.GetIsPublicationManuelleEnAttente(new NomCompteProto {Nom = nomCompte}).ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);

            return new RetourAvecErreur<bool>(ex);
        }
    }

    /// <summary>
    /// Same NomCompteProto request as the method above, returning the stored string instead of a
    /// flag.
    /// </summary>
    public RetourAvecErreur<string> GetClePublicationManuelleEnAttente(string nomCompte)
    {
	    try
	    {
		    return _proxy.GetClePublicationManuelleEnAttente(new NomCompteProto {Nom = nomCompte}).ToRetour();
	    }
	    catch (Exception ex)
	    {
		    Journal.EcrireException(ex);

		    return new RetourAvecErreur<string>(ex);
	    }
    }
    
    /// <summary>
    /// Sends only the account name, and the result holds no value.
    /// </summary>
    public RetourAvecErreur UnsetPublicationManuelleEnAttente(string nomCompte)
    {
        try
        {
            return _proxy.UnsetPublicationManuelleEnAttente(new NomCompteProto {Nom = nomCompte}).ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);

            return new RetourAvecErreur(ex);
        }
    }

    /// <summary>
    /// The processing key goes into a CleTraitementProto, the same message CleTraitementValide
    /// sends.
    /// </summary>
    public RetourAvecErreur<SortieTraitementLicence> SortieProcessLicenceManuel(string cleTraitement)
    {
	    try
	    {
		    var proto = new CleTraitementProto
	        {
	            CleTraitement = cleTraitement
	        };
	        
		    return _proxy.SortieProcessLicenceManuel(proto).ToRetour();
	    }
	    catch (Exception ex)
	    {
		    Journal.EcrireException(ex);

		    return new RetourAvecErreur<SortieTraitementLicence>(ex);
	    }
    }
    
    /// <summary>
    /// Validity check on the same processing key that SortieProcessLicenceManuel accepts. An error
    /// result is distinct from false.
    /// </summary>
    public RetourAvecErreur<bool> CleTraitementValide(string cleTraitement)
    {
	    try
	    {
		    return _proxy.CleTraitementValide(new CleTraitementProto{CleTraitement = cleTraitement}).ToRetour();
	    }
	    catch (Exception ex)
	    {
		    Journal.EcrireException(ex);

		    return new RetourAvecErreur<bool>(ex);
	    }
    }

    /// <summary>
    /// Converts the DTO inline and returns SortieTraitementLicence, the type
    /// MettreAJourLicencesEmbedded takes as input.
    /// </summary>
    public RetourAvecErreur<SortieTraitementLicence> ProcessLicence(EntreeTraitementLicenceDTO dto)
    {
	    try
	    {
			return _proxy.ProcessLicence(dto.ToProto()).ToRetour();
	    }
	    catch (Exception ex)
	    {
		    Journal.EcrireException(ex);

		    return new RetourAvecErreur<SortieTraitementLicence>(ex);
	    }
    }

    /// <summary>
    /// Sends an empty request and converts the reply into a list of CompteDTO.
    /// </summary>
    public RetourAvecErreur<List<CompteDTO>> GetComptes()
    {
        try
        {
            return _proxy.GetComptes(new Empty()).ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);

            return new RetourAvecErreur<List<CompteDTO>>(ex);
        }
    }

    /// <summary>
    /// The account id is wrapped in IdCompteProto, the same wrapper used by most per-account calls
    /// here.
    /// </summary>
    public RetourAvecErreur<CompteSystemeDTO> GetCompteSysteme(int idCompte)
    {
	    try
	    {
	        return _proxy.GetCompteSysteme(new IdCompteProto{IdCompte = idCompte}).ToRetour();
	    }
	    catch (Exception ex)
	    {
		    Journal.EcrireException(ex);

		    return new RetourAvecErreur<CompteSystemeDTO>(ex);
	    }
    }
    
    public RetourAvecErreur<CompteDTO> GetComptePresentation(int idCompte)
    {
	    try
	    {
	        // Uses ToRetourCompteDTO, the converter AjouterCompteAsync also uses, rather than the
	        // generic ToRetour.
	        return _proxy.GetComptePresentation(new IdCompteProto { IdCompte = idCompte }).ToRetourCompteDTO();
        }
	    catch (Exception ex)
	    {
		    Journal.EcrireException(ex);

		    return new RetourAvecErreur<CompteDTO>(ex);
	    }
    }

    public RetourAvecErreur<List<LicenceProErreurDTO>> GetLicencesByIds(List<string> ids)
    {
	    try
	    {
		    // Ids are added to the repeated field. Passing a null list throws here and is returned
		    // as an error.
		    var request = new GetLicencesByIdsRequest
		    {
			    Ids = { ids }
		    };

		    return _proxy.GetLicencesByIds(request).ToRetour();
	    }
	    catch (Exception ex)
	    {
		    Journal.EcrireException(ex);

		    return new RetourAvecErreur<List<LicenceProErreurDTO>>(ex);
	    }
    }
    
    /// <summary>
    /// The await sits inside the try, so a failure during the asynchronous call is caught exactly
    /// as in the blocking methods. The edition and the identity-provider configuration are
    /// converted with ToProto before sending.
    /// </summary>
    public async Task<RetourAvecErreur<CompteDTO>> AjouterCompteAsync(string cleLicence, string nomCompte, EnumEditionProduit edition, IConfigurationIdentityProvider configurationIdentityProvider, bool isSynchroAuto)
    {
        try
        {
            var request = new AjouterCompteRequest
            {
                CleLicence = cleLicence,
                NomCompte = nomCompte,
                Edition = edition.ToProto(),
                ConfigurationIdentityProvider = configurationIdentityProvider.ToProto(),
                IsSynchroAuto = isSynchroAuto
            };

            var result = await _proxy.AjouterCompteAsync(request);

            return result.ToRetourCompteDTO();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);

            return new RetourAvecErreur<CompteDTO>(ex);
        }
    }

    public RetourAvecErreur<List<CategorieDTO>> GetCategoriesDuCompte(int idCompte)
    {
	    try
	    {
	        return _proxy.GetCategoriesDuCompte(new IdCompteProto{IdCompte = idCompte}).ToRetour();
        }
	    catch (Exception ex)
	    {
		    Journal.EcrireException(ex);

		    return new RetourAvecErreur<List<CategorieDTO>>(ex);
	    }
    }

    public RetourAvecErreur<bool> MettreAJourCategoriesEtGroupesSystemes(int idCompte, List<CategorieDTO> categories)
    {
	    try
	    {
	        // Unlike GetCategoriesDuCompte, the account id travels in a CompteIdProto. Categories
	        // is assigned one message built by ToProto rather than filled as a repeated field.
	        var request = new MettreAJourCategoriesEtGroupesSystemesRequest
	        {
	            CompteId = new CompteIdProto {Id = idCompte},
	            Categories = categories.ToProto()
	        };
        
	        return _proxy.MettreAJourCategoriesEtGroupesSystemes(request).ToRetour();
        }
	    catch (Exception ex)
	    {
		    Journal.EcrireException(ex);

		    return new RetourAvecErreur<bool>(ex);
	    }
    }

    /// <summary>
    /// On success the list is whatever ToObjet builds from the reply. On failure it holds exactly
    /// one error entry, whatever the number of users passed, so its length cannot be matched
    /// against the input in that case.
    /// </summary>
    public async Task<List<RetourAvecErreur<UserLicenceDTO>>> AjouterUtilisateursAsync(IEnumerable<UserDTO> users)
    {
        try
        {
            var result = await _proxy.AjouterUtilisateursAsync(users.ToProto());

            return result.ToObjet();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);

            return new List<RetourAvecErreur<UserLicenceDTO>>
            {
                new(ex)
            };
        }
    }

    public async Task<RetourAvecErreur> SupprimerUtilisateursAsync(IEnumerable<int> users)
    {
        try
        {
            // User ids are added to the repeated field IdUserToDelete. A null sequence throws
            // while the request is being built and is returned as an error.
            var result = await _proxy.SupprimerUtilisateursAsync(new SupprimerUtilisateurRequest
            {
                IdUserToDelete = { users }
            });

            return result.ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);

            return new RetourAvecErreur(ex);
        }
    }
    
    public async Task<RetourAvecErreur<List<int>>> SupprimerUtilisateursInactifsAsync(int idCompte)
    {
        try
        {
            var result = await _proxy.SupprimerUtilisateursInactifsAsync(new IdCompteProto{IdCompte = idCompte});

            // The reply is converted by ToRetourListInt into a result holding a list of integers.
            return result.ToRetourListInt();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);

            return new RetourAvecErreur<List<int>>(ex);
        }
    }
    
    public async Task<RetourAvecErreur> ModifierUtilisateurAsync(int idUser, UserDTO user)
    {
        try
        {
            // The id is sent separately from the converted user DTO, so the id given here, not
            // anything inside the DTO, travels in the IdUser field.
            var request = new ModifierUtilisateurRequest
            {
                IdUser = idUser,
                User = user.ToProto()
            };
            var result = await _proxy.ModifierUtilisateurAsync(request);

            return result.ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);

            return new RetourAvecErreur(ex);
        }
    }
    
    public async Task<RetourAvecErreur> ModifierCompteAsync(CompteDTO compte)
    {
        try
        {
            // The whole account DTO is converted and sent, and only success or error comes back.
            var result = await _proxy.ModifierCompteAsync(compte.ToProto());

            return result.ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);

            return new RetourAvecErreur(ex);
        }
    }
    
    public RetourAvecErreur AjouterRetirerGroupeUtilisateur(int idUser, int idGroupe, bool valeur)
    {
        try
        {
            // One RPC serves both directions: valeur is sent unchanged next to the user and group
            // ids.
            var request = new AjouterRetirerGroupeUtilisateurRequest
            {
                UserId = new UserIdProto { Id = idUser },
                GroupeId = new GroupeIdProto { Id = idGroupe },
                Valeur = valeur
            };
            return _proxy.AjouterRetirerGroupeUtilisateur(request).ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);

            return new RetourAvecErreur(ex);
        }
    }

    public RetourAvecErreur<int> AjouterGroupe(string nom, string sid, int idCompte)
    {
        try
        {
            // Name, sid and account id go into one request, and the integer from the reply is
            // returned as the result value.
            var request = new AjouterGroupeRequest
            {
                NomGroupe = nom,
                Sid = sid,
                CompteId = new CompteIdProto { Id = idCompte }
            };
            return _proxy.AjouterGroupe(request).ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);

            return new RetourAvecErreur<int>(ex);
        }
    }
    
    public RetourAvecErreur RetirerGroupe(int idGroupe)
    {
        try
        {
            // The group id travels in an IdGroupeProto, unlike the GroupeIdProto wrapper used by
            // the request messages above.
            return _proxy.RetirerGroupe(new IdGroupeProto {IdGroupe = idGroupe}).ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);

            return new RetourAvecErreur(ex);
        }
    }

    public RetourAvecErreur ModifierLicenceGroupe(int idCompte, int idGroupe, EnumLicence type, bool isLocatif, bool isAjout, EnumInside inside, string cleEditeurInside)
    {
        try
        {
            // All seven parameters go into one request. The two enums are converted by ToProto,
            // while the ids, booleans and key are sent unchanged.
            var request = new ModifierLicenceGroupeRequest
            {
                CompteId = new CompteIdProto{Id = idCompte},
                GroupeId = new GroupeIdProto {Id = idGroupe},
                Type = type.ToProto(),
                IsLocatif = isLocatif,
                IsAjout = isAjout,
                Inside = inside.ToProto(),
                CleEditeurInside = cleEditeurInside,
            };
            return _proxy.ModifierLicenceGroupe(request).ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);

            return new RetourAvecErreur(ex);
        }
    }

    public RetourAvecErreur BloquerUtilisateur(int idUser, bool valeur)
    {
        try
        {
            // valeur is sent unchanged with the user id, so the same call both sets and clears the
            // blocked state.
            var request = new BloquerUtilisateurRequest
            {
                UserId = new UserIdProto { Id = idUser },
                Valeur = valeur
            };
            return _proxy.BloquerUtilisateur(request).ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);

            return new RetourAvecErreur(ex);
        }
    }
    
    public RetourAvecErreur ModifierIsActifUtilisateur(int idUser, bool isActif)
    {
        try
        {
            // Same shape as BloquerUtilisateur, carrying the active flag instead.
            var request = new ModifierIsActifUtilisateurRequest
            {
                UserId = new UserIdProto { Id = idUser },
                IsActif = isActif
            };
            return _proxy.ModifierIsActifUtilisateur(request).ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);

            return new RetourAvecErreur(ex);
        }
    }

    public async Task<RetourAvecErreur> SupprimerCompteAsync(CompteDTO compte)
    {
        try
        {
            // The whole account DTO is converted and sent to the delete RPC, as
            // ModifierCompteAsync does for updates.
            var result = await _proxy.SupprimerCompteAsync(compte.ToProto());

            return result.ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);

            return new RetourAvecErreur(ex);
        }
    }
    
    /// <summary>
    /// Sends no RPC. The event stream is opened by Initialiser through EcouterCallBack, and this
    /// method reports success unconditionally.
    /// </summary>
    public RetourAvecErreur AbonnerEcouteur()
    {
        return RetourAvecErreur.OperationReussie;
    }
    
    public RetourAvecErreur DesabonnerEcouteur()
    {
        try
        {
            // The local cancel comes first, so EcouterCallBack ends through its Cancelled branch
            // instead of calling OnFaulted. Before Initialiser the source is null and only the RPC
            // is sent. The serialisation stream is left running.
            _annulationEcouteur?.Cancel();

            return _proxy.DesabonnerEcouteur(new Empty()).ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);

            return new RetourAvecErreur(ex);
        }
    }

    public RetourAvecErreur<List<LicenceJetonsDTO>> GetLicencesConnected()
    {
        try
        {
			// Empty request; the reply is converted into the list of licences with their tokens.
			return _proxy.GetLicencesConnected(new Empty()).ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);

            return new RetourAvecErreur<List<LicenceJetonsDTO>>(ex);
        }
    }

    public RetourAvecErreur DeconnecterLicence(Jeton jeton)
    {
        try
        {
            // The token is converted back to its proto form, the reverse of the ToJeton conversion
            // used for events.
            return _proxy.DeconnecterLicence(jeton.ToProto()).ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);

            return new RetourAvecErreur(ex);
        }
    }

    public async Task<RetourAvecErreur> SupprimerSessionLicence(int idUser, string machine, string session, bool isTSE)
    {
        try
        {
            // The user id, machine, session and TSE flag are sent unchanged to the asynchronous
            // RPC.
            var request = new SupprimerSessionLicenceRequest
            {
                UserId = new UserIdProto{Id = idUser},
                Machine = machine,
                Session = session,
                IsTSE = isTSE
            };
            var result = await _proxy.SupprimerSessionLicenceAsync(request);

            return result.ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);

            return new RetourAvecErreur(ex);
        }
    }

    public async Task<RetourAvecErreur<string>> GetCleDemandeMettreAJourVersionAsync()
    {
        try
        {
            // Empty request; the string from the reply is returned.
            var result = await _proxy.GetCleDemandeMettreAJourVersionAsync(new Empty());

            return result.ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);

            return new RetourAvecErreur<string>(ex);
        }
    }

    public async Task<RetourAvecErreur<SortieUpdateLicensesVersion>> MettreAJourVersionAsync()
    {
        try
        {
	        // Empty request; same result type as MettreAJourVersionManualAsync.
	        var result = await _proxy.MettreAJourVersionAsync(new Empty());

            return result.ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);

            return new RetourAvecErreur<SortieUpdateLicensesVersion>(ex);
        }
    }
    
    public async Task<RetourAvecErreur<SortieUpdateLicensesVersion>> MettreAJourVersionManualAsync(string cle)
    {
        try
        {
            // The key is wrapped in a CleProto, and the result type matches
            // MettreAJourVersionAsync.
            var request = new CleProto{Cle = cle};
	        var result = await _proxy.MettreAJourVersionManualAsync(request);

            return result.ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);

            return new RetourAvecErreur<SortieUpdateLicensesVersion>(ex);
        }
    }
    
    public async Task<RetourAvecErreur<Tuple<bool, string>>> ComparerVersionServeurAsync()
    {
        try
        {
            // The reply is converted into a pair of a flag and a string.
            var result = await _proxy.ComparerVersionServeurAsync(new Empty());

            return result.ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);

            return new RetourAvecErreur<Tuple<bool, string>>(ex);
        }
    }

    public RetourAvecErreur<EmbeddedLicenceDTO> ActiverEmbedded(int idGroupe)
    {
	    try
	    {
		    // The group id is wrapped in IdGroupeProto, and one EmbeddedLicenceDTO comes back.
		    var request = new IdGroupeProto {IdGroupe = idGroupe};

		    return _proxy.ActiverEmbedded(request).ToRetour();
	    }
	    catch (Exception ex)
	    {
		    Journal.EcrireException(ex);

		    return new RetourAvecErreur<EmbeddedLicenceDTO>(ex);
	    }
    }
    
    public RetourAvecErreur ModifierAffectationGroupeEmbedded(List<int> idsEmbeddeds, int idGroupe, bool isAjouter)
    {
	    try
	    {
		    // The ids are first wrapped in their own ListeIntProto message, which then becomes one
		    // field of the request. isAjouter is sent unchanged.
		    var listeIdsProto = new ListeIntProto{Liste = { idsEmbeddeds }};
		    var request = new ModifierAffectationGroupeEmbeddedRequest
		    {
			    IdsEmbeddeds = listeIdsProto,
			    GroupeId = new GroupeIdProto {Id = idGroupe},
			    IsAjouter = isAjouter,
		    };
		    return _proxy.ModifierAffectationGroupeEmbedded(request).ToRetour();
        }
	    catch (Exception ex)
	    {
		    Journal.EcrireException(ex);

		    return new RetourAvecErreur(ex);
	    }
    }
    
    public RetourAvecErreur<List<EmbeddedLicenceDTO>> MettreAJourLicencesEmbedded(SortieTraitementLicence sortie, int idCompte)
    {
	    try
	    {
		    // The SortieTraitementLicence returned by ProcessLicence or SortieProcessLicenceManuel
		    // is the type converted back to proto here, together with the account id.
		    var request = new MettreAJourLicencesEmbeddedRequest
		    {
			    Sortie = sortie.ToProto(),
			    CompteId = new CompteIdProto { Id = idCompte }
		    };

		    return _proxy.MettreAJourLicencesEmbedded(request).ToRetour();
        }
	    catch (Exception ex)
	    {
		    Journal.EcrireException(ex);

		    return new RetourAvecErreur<List<EmbeddedLicenceDTO>>(ex);
	    }
    }

    public RetourAvecErreur<DateTime> SetDateFinEvaluationEmbedded(int idCompte)
    {
        try
        {
			// ToRetourDateTime gives a non-nullable date.
			return _proxy.SetDateFinEvaluationEmbedded(new IdCompteProto {IdCompte = idCompte}).ToRetourDateTime();
        }
	    catch (Exception ex)
	    {
		    Journal.EcrireException(ex);

		    return new RetourAvecErreur<DateTime>(ex);
	    }
    }
    
    public RetourAvecErreur<DateTime?> GetDateFinEvaluationEmbedded(int idCompte)
    {
	    try
	    {
		    // ToRetourDateTimeNullable lets a successful result carry null. That null is a
		    // distinct case from an error result.
		    return _proxy.GetDateFinEvaluationEmbedded(new IdCompteProto {IdCompte = idCompte}).ToRetourDateTimeNullable();
	    }
	    catch (Exception ex)
	    {
		    Journal.EcrireException(ex);

		    return new RetourAvecErreur<DateTime?>(ex);
	    }
    }
    
    public RetourAvecErreur<NombreLicenceEmbedded> GetNombreLicencesEmbedded(int idCompte)
    {
        try
        {
            // Sends the account id and returns the converted counts.
            return _proxy.GetNombreLicencesEmbedded(new IdCompteProto { IdCompte = idCompte }).ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);

            return new RetourAvecErreur<NombreLicenceEmbedded>(ex);
        }
    }
    
    public RetourAvecErreur<NombreConsultationEmbedded> GetNombreConsultationsDuMois(int idCompte, int mois, int annee)
    {
	    try
	    {
		    // Month and year are sent as given, with no range check here, so a month of 13 reaches
		    // the server unchanged.
		    var request = new GetNombreConsultationsDuMoisRequest
		    {
			    IdCompte = idCompte,
                Mois = mois,
                Annee = annee
            };

		    return _proxy.GetNombreConsultationsDuMois(request).ToRetour();
        }
	    catch (Exception ex)
	    {
		    Journal.EcrireException(ex);

		    return new RetourAvecErreur<NombreConsultationEmbedded>(ex);
	    }
    }
    
    public RetourAvecErreur<bool> IsMotDePasseAdminSystemValide(string mdp)
    {
	    try
	    {
	        // The string goes into MdpCryp exactly as received; no transformation happens in this
	        // method.
	        var request = new IsMotDePasseAdminSystemValideRequest {MdpCryp = mdp};
        
	        return _proxy.IsMotDePasseAdminSystemValide(request).ToRetour();
	    }
	    catch (Exception ex)
	    {
		    Journal.EcrireException(ex);

		    return new RetourAvecErreur<bool>(ex);
	    }
    }

    public RetourAvecErreur<List<ProjectDTO>> GetProjectsWithoutAccount()
    {
        try
        {
            // Uses the dedicated ToRetourListProjectDTO converter on an empty request.
            return _proxy.GetProjectsWithoutAccount(new Empty()).ToRetourListProjectDTO();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);

            return new RetourAvecErreur<List<ProjectDTO>>(ex);
        }
    }
    
    public RetourAvecErreur<string> SetIdCompteAProjet(int idCompte, string nomProjet)
    {
        try
        {
            // Account id and project name share one request, and the reply string is returned.
            return _proxy.SetIdCompteAProjet(new SetIdCompteAProjetRequest {IdCompte = idCompte, NomProjet = nomProjet}).ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);

            return new RetourAvecErreur<string>(ex);
        }
    }

    public RetourAvecErreur<bool> GetIsNFR()
    {
	    try
	    {
		    // Empty request; failure returns an error result, not false.
		    return _proxy.GetIsNFR(new Empty()).ToRetour();
	    }
	    catch (Exception ex)
	    {
		    Journal.EcrireException(ex);

		    return new RetourAvecErreur<bool>(ex);
	    }
    }

    public RetourAvecErreur<ConfigurationProxy> GetConfigurationProxy()
    {
        try
        {
            // The ConfigurationProxy read here is the same type SetConfigurationProxy and
            // HelloWorldTestProxy send.
            return _proxy.GetConfigurationProxy(new Empty()).ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);

            return new RetourAvecErreur<ConfigurationProxy>(ex);
        }
    }
    
    public RetourAvecErreur SetConfigurationProxy(ConfigurationProxy configurationProxy)
    {
        try
        {
            // The configuration is converted with ToProto and sent, and only success or error
            // comes back.
            return _proxy.SetConfigurationProxy(configurationProxy.ToProto()).ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);

            return new RetourAvecErreur(ex);
        }
    }


    public RetourAvecErreur ModifierProjet(ProjectDTO project)
    {
        try
        {
            // The whole project DTO is converted and sent, and only success or error comes back.
            return _proxy.ModifierProjet(project.ToProto()).ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);

            return new RetourAvecErreur(ex);
        }
    }
    
    public RetourAvecErreur<List<UserLicenceDTO>> GetUtilisateursDuCompte(int idCompte)
    {
	    try
	    {
	        // Sends the account id and returns the converted list of users with their licences.
	        return _proxy.GetUtilisateursDuCompte(new IdCompteProto {IdCompte = idCompte}).ToRetour();
	    }
	    catch (Exception ex)
	    {
		    Journal.EcrireException(ex);

		    return new RetourAvecErreur<List<UserLicenceDTO>>(ex);
	    }
    }
    
    public async Task<RetourAvecListErreur> SynchroniserUtilisateurAsync(int idCompte, IConfigurationIdentityProvider configurationIdentityProvider)
    {
	    try
	    {
		    // This is the only method here that returns RetourAvecListErreur. On failure that list
		    // type wraps the single caught exception.
		    var request = new SynchroniserUtilisateurRequest {IdCompte = idCompte, ConfigurationIdentityProvider = configurationIdentityProvider.ToProto()};
		    var result = await _proxy.SynchroniserUtilisateurAsync(request);

		    return result.ToRetour();
	    }
	    catch (Exception ex)
	    {
		    Journal.EcrireException(ex);

		    return new RetourAvecListErreur(ex);
	    }
    }
    
    public async Task<RetourAvecErreur<string>> ImporterUtilisateurs(List<UserDTO> donnees, bool isMettreAJourExistants, IConfigurationIdentityProvider provider)
    {
	    try
	    {
		    // Users is assigned one message built by ToProto. The update flag and the converted
		    // identity-provider configuration are sent alongside it.
		    var request = new ImporterUtilisateursSerialisationRequest
		    {
			    Users = donnees.ToProto(),
			    IsMettreAJourExistants = isMettreAJourExistants,
			    ConfigurationIdentityProvider = provider.ToProto()
		    };

		    var result = await _proxy.ImporterUtilisateursSerialisationAsync(request);

		    return result.ToRetour();
	    }
	    catch (Exception ex)
	    {
		    Journal.EcrireException(ex);
		    
		    return new RetourAvecErreur<string>(ex);
	    }
    }
    
    public RetourAvecErreur UpdateGroupName(string oldName, string newName)
    {
	    try
	    {
		    // The current name travels in the request's GroupeId field and the new one in
		    // NouveauNom.
		    return _proxy.UpdateGroupName(new UpdateGroupNameRequest { GroupeId = oldName, NouveauNom = newName }).ToRetour();
        }
	    catch (Exception ex)
	    {
		    Journal.EcrireException(ex);
		    return new RetourAvecErreur(ex);
	    }
    }
    
    public RetourAvecErreur Fermer()
    {
	    try
	    {
		    // Only sends the close RPC; neither listening stream is cancelled by this method.
		    return _proxy.Fermer(new Empty()).ToRetour();
	    }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex);
        }
    }
}
