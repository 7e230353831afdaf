/*
 * Exposes the authentication gRPC service, which ties each call to a server session and answers
 * licence, account, project and extension queries for that session. Every handler reads the
 * caller's session key from the call context with MyGrpcHelper.GetCleSession. Most handlers then
 * resolve the session's Authentification through GetAuthentification and either return its error
 * or delegate to it and convert the result to a proto message. Clients call Initialiser first,
 * then Authentifier, which confirms the session in SessionRegistry only after every check passes;
 * AbonnerEcouteur keeps a push stream open until the call is cancelled. CreerProjetDistant and
 * DefinirAdminsProjet write project and user data and update the shared
 * ServiceProjetsServeur.Singleton and ProjectServerCache.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Google.Protobuf;
using Grpc.Core;
using MyAdministrator.BI.Classe;
using MyCore.FW.Classe;
using MyData.BI.Persistance.Classe;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyFile.Data.Helper;
using GalroVik.FW.Events;
using GalroVik.FW.Helper;
using GalroVik.RPC.Server.Helper;
using MyIdentity.BI.DTO;
using MyIdentity.BI.MyEditeur;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.BI.MyEnum;
using MyIdentity.BI.Service;
using MyIdentity.Server;
using MyIdentity.Server.ServicePersistanceLicence;
using MyIdentity.Service.Converters;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Helper;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Securite.Classe;
using MyKernel.RPC.Client.Converters;
using MyKernel.Server;
using MyKernel.Server.Migration;
using TelbeZa.RPC;
using MyServer.Service;
using MyServer.Service.Classe;
using MyTranslation.FW;

namespace MyServer.RPC;

/// <summary>
/// gRPC implementation of AuthentificationService. Instances hold no state, so every call depends
/// only on the static SessionRegistry, caches and singletons it reads. Most handlers catch
/// exceptions, write them to Journal and return them in an error field instead of failing the gRPC
/// call.
/// </summary>
public sealed class ServiceAuthentificationServeur : AuthentificationService.AuthentificationServiceBase
{
    #region Events

    /// <summary>
    /// Static event raised once a remote project has been created, saved and registered by
    /// CreerProjetDistant. Subscribers attach to the type rather than to an instance, and the
    /// sender they receive is null.
    /// </summary>
    public static event EventHandler<EventArgs<SourceProjetServeur>>? AjoutProjetChanged;

    /// <summary>
    /// The null-conditional invoke makes this a no-op when nothing is subscribed; the argument is
    /// wrapped by FabriqueEventArgs.Fabriquer before dispatch.
    /// </summary>
    private static void OnAjoutProjet(SourceProjetServeur? sourceProjet)
    {
        AjoutProjetChanged?.Invoke(null, FabriqueEventArgs.Fabriquer(sourceProjet));
    }

    #endregion

    #region Constructeurs

    /// <summary>
    /// Empty constructor: all data the handlers use comes from the call context and static
    /// registries, so the gRPC host can create any number of instances.
    /// </summary>
    public ServiceAuthentificationServeur()
    {
    }

    #endregion

    #region Méthodes statiques

    /// <summary>
    /// Registers the caller's session key with SessionRegistry and returns its result. An exception
    /// is logged and sent back as a RetourAvecErreur built from the exception instead of surfacing
    /// as a gRPC fault.
    /// </summary>
    public override Task<RetourAvecErreurProto> Initialiser(Empty request, ServerCallContext context)
    {
        try
        {
            IRetourAvecErreur retour = SessionRegistry.Initialiser(MyGrpcHelper.GetCleSession(context));
            return Task.FromResult(retour.ToProto());
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            return Task.FromResult(new RetourAvecErreur(e, true).ToProto());
        }
    }

    /// <summary>
    /// Forwards the session key to SessionRegistry.Ping. This handler has no try/catch, so an
    /// exception here reaches the gRPC layer as a call failure rather than as an error field.
    /// </summary>
    public override Task<RetourAvecErreurProto> Ping(Empty request, ServerCallContext context)
    {
        IRetourAvecErreur retour = SessionRegistry.Ping(MyGrpcHelper.GetCleSession(context));
        return Task.FromResult(retour.ToProto());
    }

    /// <summary>
    /// Authenticates the session's user in up to three stages: the session must exist, the
    /// credentials must pass Authentification.Authentifier, and, when requested, the product right
    /// must pass VerifierDroitProduit. Only after all of them does SessionRegistry confirm the
    /// session. Session and exception errors go in Erreur; credential and product-right failures go
    /// in TupleEnumErreurLicenceOld.
    /// </summary>
    public override Task<AuthentifierResponse> Authentifier(AuthentifierRequest request, ServerCallContext context)
    {
        // The stopwatch covers every exit path, because the finally block below stops it and logs
        // the elapsed milliseconds even after an early return or an exception.
        Stopwatch stopwatch = new Stopwatch();
        stopwatch.Start();
        try
        {
            RetourAvecErreur<Authentification> retourAuthentification = GetAuthentification(context);
            // With no session behind the key, the error is returned in Erreur and none of the
            // credential checks run.
            if (!retourAuthentification.TryGetRetour(out Authentification? authentification))
            {
                return Task.FromResult(new AuthentifierResponse { Erreur = retourAuthentification.ToProto() });
            }

            // Passes account, login, encrypted password, the Jeton converted from proto and the
            // request flags. The outcome pairs an EnumErreurLicence with the user DTO.
            RetourAvecErreur<Tuple<EnumErreurLicence, AuthUserDTO>> authentifier = authentification.Authentifier(request.Compte, request.Login,
                request.MotDePasseCrypted, request.IsDroitProduitCreation, request.Jeton.ToJeton(),
                request.IsTestPassword, request.IsVerifierDroitProjet, request.IsVerifierSession, request.IsAuthorizedForViewer);

            // A failed credential check is still sent through TupleEnumErreurLicenceOld, built
            // from authentifier.Retour, so the client reads the licence error code there. The
            // session is not confirmed.
            if (!authentifier.TryGetRetour(out _))
            {
                return Task.FromResult(new AuthentifierResponse { TupleEnumErreurLicenceOld = authentifier.Retour.ToProto() });
            }

            // This check runs after the credential check because VerifierDroitProduit reads the
            // Jeton and Licence of this same Authentification. On failure the client gets
            // EnumErreurLicence.DroitProduit paired with the licence, and the failing result's
            // message.
            if (request.IsVerifierDroitProjet)
            {
                RetourAvecErreur autorisationEnCours = VerifierDroitProduit(request.IsDroitProduitCreation, context);
                if (!autorisationEnCours.IsOperationReussie)
                    return Task.FromResult(new AuthentifierResponse { TupleEnumErreurLicenceOld = Tuple.Create(EnumErreurLicence.DroitProduit, authentification.Licence).ToProto(autorisationEnCours) });
            }

            // Reached only when every earlier check passed, so a session whose authentication
            // failed at any stage stays unconfirmed.
            SessionRegistry.ConfirmerAuthentification(MyGrpcHelper.GetCleSession(context));
            return Task.FromResult(new AuthentifierResponse { TupleEnumErreurLicenceOld = authentifier.Retour.ToProto() });
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            return Task.FromResult(new AuthentifierResponse {Erreur = e.ToProto()});
        }
        finally
        {
            stopwatch.Stop();
            // The message is passed as a lambda, so the duration string is built only when
            // EnumLogHelper invokes it.
            EnumLogHelper.Ecrire(EnumJournalDiagnostic.Performance, () => $"{nameof(Authentifier)} : {stopwatch.ElapsedMilliseconds} ms");
        }
    }

    /// <summary>
    /// Server-streaming call. The response stream is stored as the session's listener so that other
    /// code can push CallBackAuthResponse messages through it. The handler then waits for the
    /// call's cancellation token, which holds the stream open for as long as the client stays
    /// connected.
    /// </summary>
    public override async Task AbonnerEcouteur(Empty request, IServerStreamWriter<CallBackAuthResponse> responseStream, ServerCallContext context)
    {
        SessionRegistry.SetEcouteur(MyGrpcHelper.GetCleSession(context), responseStream);

        await MyGrpcHelper.AwaitCancellation(context.CancellationToken);

        // Runs after cancellation, so ending the stream is the point at which the session is
        // disconnected.
        SessionRegistry.Deconnecter(MyGrpcHelper.GetCleSession(context));
    }

    /// <summary>
    /// Returns the Center, API and authentication server addresses from the ServiceProjetsServeur
    /// singleton without checking the session. A null or empty address becomes null. Any other
    /// address goes through InsureSeparatorFinal with the URL separator, so clients get a base
    /// address in one consistent form.
    /// </summary>
    public override Task<GetInfosCenterResponse> GetInfosCenter(Empty request, ServerCallContext context)
    {
        try
        {
            string? adresseServeurCenter = string.IsNullOrEmpty(ServiceProjetsServeur.Singleton.AdresseServeurCenter) ? null : InsureSeparatorFinalHelper.InsureSeparatorFinal(ServiceProjetsServeur.Singleton.AdresseServeurCenter, EnumSeparateurDossier.UrlSeparator);
            string? adresseServeurApi = string.IsNullOrEmpty(ServiceProjetsServeur.Singleton.AdresseServeurAPI) ? null : InsureSeparatorFinalHelper.InsureSeparatorFinal(ServiceProjetsServeur.Singleton.AdresseServeurAPI, EnumSeparateurDossier.UrlSeparator);
            string? adresseServeurAuthentification = string.IsNullOrEmpty(ServiceProjetsServeur.Singleton.AdresseServeurAuthentification) ? null : InsureSeparatorFinalHelper.InsureSeparatorFinal(ServiceProjetsServeur.Singleton.AdresseServeurAuthentification, EnumSeparateurDossier.UrlSeparator);
            return Task.FromResult(new GetInfosCenterResponse
            {
                InfosCenter = new InfosCenterDTO(adresseServeurCenter, adresseServeurApi, adresseServeurAuthentification).ToProto()
            });
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            return Task.FromResult(new GetInfosCenterResponse
            {
                Erreur = e.ToProto()
            });
        }
    }

    /// <summary>
    /// Requires a live session. It then generates or fetches the embedded client id for the account
    /// id and project name in the request.
    /// </summary>
    public override Task<RetourStringProto> GenererEtGetClientIdEmbedded(GetClientRequest request, ServerCallContext context)
    {
        try
        {
            RetourAvecErreur<Authentification> Retour = GetAuthentification(context);

            if (Retour.IsOperationEnEchec)
            {
                return Task.FromResult(new RetourStringProto { Erreur = Retour.ToProto() });
            }

            return Task.FromResult(Retour.Retour.GenererEtGetClientIdEmbedded(request.IdCompte, request.NomProjet).ToProto());
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            return Task.FromResult(new RetourStringProto { Erreur = e.ToProto() });
        }
    }

    /// <summary>
    /// Requires a live session. Returns whether the session's authentication allows the Center
    /// iframe, or the session error in Erreur.
    /// </summary>
    public override Task<RetourBoolProto> GetIsAutoriserIframeCenter(Empty request, ServerCallContext context)
    {
        try
        {
            RetourAvecErreur<Authentification> GetAuthentificationRequete = GetAuthentification(context);

            if (GetAuthentificationRequete.IsOperationEnEchec)
            {
                return Task.FromResult(new RetourBoolProto{ Erreur = GetAuthentificationRequete.ToProto()});
            }

            Task<RetourBoolProto> retour = Task.FromResult<RetourBoolProto>(GetAuthentificationRequete.Retour.GetIsAutoriserIframeCenter().ToProto());
            return retour;
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            return Task.FromResult(new RetourBoolProto { Erreur = e.ToProto() });
        }
    }

    /// <summary>
    /// Like GenererEtGetClientIdEmbedded, but for the client secret. IsReinitialiser is forwarded
    /// unchanged to Authentification.GenererEtGetClientSecretEmbedded.
    /// </summary>
    public override Task<RetourStringProto> GenererEtGetClientSecretEmbedded(GenererEtGetClientSecretEmbeddedAvecSessionRequest request, ServerCallContext context)
    {
        try
        {
            RetourAvecErreur<Authentification> Retour = GetAuthentification(context);

            if (Retour.IsOperationEnEchec == true)
            {
                return Task.FromResult(new RetourStringProto() { Erreur = Retour.ToProto() });
            }

            return Task.FromResult(Retour.Retour.GenererEtGetClientSecretEmbedded(request.IdCompte, request.NomProjet, request.IsReinitialiser).ToProto());
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            return Task.FromResult(new RetourStringProto { Erreur = e.ToProto() });
        }
    }

    /// <summary>
    /// Reads the embedded client secret for the account and project through the session's
    /// Authentification. Session errors and exceptions come back in Erreur.
    /// </summary>
    public override Task<RetourStringProto> GetClientSecretEmbedded(GetClientRequest request, ServerCallContext context)
    {
        try
        {
            RetourAvecErreur<Authentification> Retour = GetAuthentification(context);

            if (Retour.IsOperationEnEchec)
            {
                return Task.FromResult(new RetourStringProto { Erreur = Retour.ToProto() });
            }

            return Task.FromResult(Retour.Retour.GetClientSecretEmbedded(request.IdCompte, request.NomProjet).ToProto());
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            return Task.FromResult(new RetourStringProto { Erreur = e.ToProto() });
        }
    }

    /// <summary>
    /// Lists the projects visible to the session.
    /// </summary>
    public override Task<RetourListProjetDTOProto> GetProjets(Empty request, ServerCallContext context)
    {
        try
        {
            RetourAvecErreur<Authentification> Retour = GetAuthentification(context);

            if (Retour.IsOperationEnEchec)
            {
                return Task.FromResult(new RetourListProjetDTOProto { Erreur = Retour.ToProto() });
            }

            // Blocks on the async call with .Result, so the handler thread waits for it. An
            // exception thrown inside the task surfaces wrapped in an AggregateException, which
            // the generic catch below logs and returns.
            RetourAvecErreur<List<ProjetDTO>> retour = Retour.Retour.GetProjetsAsync().Result;
            if (!retour.TryGetRetour(out List<ProjetDTO>? projets))
            {
                return Task.FromResult(new RetourListProjetDTOProto { Erreur = retour.ToProto() });
            }
            return Task.FromResult(new RetourListProjetDTOProto { Projets = projets.ToProto() });
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            return Task.FromResult(new RetourListProjetDTOProto { Erreur = e.ToProto() });
        }
    }

    /// <summary>
    /// Looks up an account by name through the session's Authentification. Both a missing session
    /// and a failed lookup are reported in Erreur.
    /// </summary>
    public override Task<RetourInfoCompteDTOProto> GetCompteByName(NomCompteRequest request, ServerCallContext context)
    {
        try
        {
            RetourAvecErreur<Authentification> Retour = GetAuthentification(context);

            if (Retour.IsOperationEnEchec)
            {
                return Task.FromResult(new RetourInfoCompteDTOProto { Erreur = Retour.ToProto() });
            }

            RetourAvecErreur<InfoCompteDTO> infoCompteDTO = Retour.Retour.GetCompteByName(request.NomCompte);

            if (!infoCompteDTO.TryGetRetour(out InfoCompteDTO dto))
            {
                return Task.FromResult(new RetourInfoCompteDTOProto { Erreur = infoCompteDTO.ToProto() });
            }

            return Task.FromResult(new RetourInfoCompteDTOProto { InfoCompte = dto.ToProto() });
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            return Task.FromResult(new RetourInfoCompteDTOProto { Erreur = e.ToProto() });
        }
    }

    /// <summary>
    /// Decides whether the authenticated user may use the product requested by the Jeton. It
    /// resolves the session's Authentification and licence persistence, then the project path and
    /// the cached server project. Next it loads the user with groups and finds them by licence id.
    /// Admins pass at once; any other user must be allowed the product option, and a denial returns
    /// a message chosen by option.
    /// </summary>
    private static RetourAvecErreur VerifierDroitProduit(bool isDroitProduitCreation, ServerCallContext context)
    {
        RetourAvecErreur<Authentification> authentificationRetourAvecErreur = GetAuthentification(context);
        if (!authentificationRetourAvecErreur.TryGetRetour(out Authentification? authentification))
        {
            return authentificationRetourAvecErreur.ToRetourAvecErreur();
        }

        // Licence persistence comes from the same session as the Authentification above, so both
        // describe one caller.
        RetourAvecErreur<IPersistanceLicenceSimple> licenceRetourAvecErreur = GetLicence(context);
        if (!licenceRetourAvecErreur.TryGetRetour(out IPersistanceLicenceSimple? persistanceLicence))
        {
            return licenceRetourAvecErreur.ToRetourAvecErreur();
        }

        // The project is named by the Jeton, not by the request. A failed path lookup is rebuilt
        // as a non-generic failure that keeps its message and detail.
        RetourAvecErreur<string?> cheminDuProjetRetourAvecErreur = persistanceLicence.GetCheminDuProjet(authentification.Jeton.NomProjet);
        if (!cheminDuProjetRetourAvecErreur.TryGetRetour(out string? cheminMySystemsProjet))
        {
            return new RetourAvecErreur(
                false,
                cheminDuProjetRetourAvecErreur.MessageErreur,
                cheminDuProjetRetourAvecErreur.DetailErreur);
        }

        // Local configuration for the Jeton's product, pointed at the project path and carrying
        // the project name from the Jeton.
        ConfigurationMySystemLocal configurationMySystemLocal = new ConfigurationMySystemLocal(authentification.Jeton.Produit);
        configurationMySystemLocal.SetCheminMySystem(cheminMySystemsProjet);
        configurationMySystemLocal.NomProjet = authentification.Jeton.NomProjet;

        // The project comes from ProjectServerCache by name. A cache miss ends the check with the
        // cache's message and detail.
        RetourAvecErreur<ProjetServeur> retourAvecErreur = ProjectServerCache.GetProjet(authentification.Jeton.NomProjet);
        if (!retourAvecErreur.TryGetRetour(out ProjetServeur? projetServeur))
        {
            return new RetourAvecErreur(
                false,
                retourAvecErreur.MessageErreur,
                retourAvecErreur.DetailErreur);
        }
        PersistanceProjetServeur persistanceProjetServeur = projetServeur.SourceProjet.PersistanceProjet;
        PersistanceMySystemClientLecture persistanceMySystemClientLecture = persistanceProjetServeur.GetPersistance();
        // Loads the licence user and their groups into the cached project using the licence's
        // login, id and SID. This must run before the lookup below so that the user and their
        // current groups are present in GestionUtilisateurs.
        RetourAvecListErreurEtWarnings chargerUtilisateurAvecGroupes = persistanceProjetServeur.ChargerUtilisateurAvecGroupes(persistanceMySystemClientLecture, authentification.Licence.Login, authentification.Licence.Id, authentification.Licence.SidUser);
        if (!chargerUtilisateurAvecGroupes.IsOperationReussie)
        {
            return new RetourAvecErreur(chargerUtilisateurAvecGroupes.IsOperationReussie, chargerUtilisateurAvecGroupes.MessageErreur, chargerUtilisateurAvecGroupes.DetailErreur);
        }

        // The user is matched by licence id, not by login. If none is found the check fails with
        // rs_UtilisateurInexistant.
        Utilisateur? utilisateurConnecte = persistanceProjetServeur.Projet.GestionUtilisateurs.GetUtilisateurByIdLicence(authentification.Licence.Id);
        if (utilisateurConnecte is null)
        {
            return new RetourAvecErreur(false, Traduction.rs_UtilisateurInexistant,null);
        }

        // Project administrators pass without the product option check.
        if (persistanceProjetServeur.Projet.GestionUtilisateurs.IsUtilisateurAdmin(utilisateurConnecte))
        {
            return RetourAvecErreur.OperationReussie;
        }

        // The option checked depends on the creation flag, so one Jeton can map to a creation
        // right or a use right.
        EnumProduitsOptions enumProduitsOptions = authentification.Jeton.GetProduit(isDroitProduitCreation);
        if (!persistanceProjetServeur.Projet.GestionUtilisateurs.CanUtilisateurUtiliserProduitOption(enumProduitsOptions, utilisateurConnecte))
        {
            // A denied option picks its message by kind. Administrator, Integrator,
            // IntegratorModelisateur, Jobs, VisuOnly and OldJobs report the product's label;
            // ReportCreator and ReportViewer get report-specific messages. Extension and
            // WorkflowManagement report the feature label. Any other denied option throws
            // ArgumentOutOfRangeException, which Authentifier's catch turns into an Erreur
            // response.
            if (enumProduitsOptions == EnumProduitsOptions.Administrator
                || enumProduitsOptions == EnumProduitsOptions.Integrator
                || enumProduitsOptions == EnumProduitsOptions.IntegratorModelisateur
                || enumProduitsOptions == EnumProduitsOptions.Jobs
                || enumProduitsOptions == EnumProduitsOptions.VisuOnly
                || enumProduitsOptions == EnumProduitsOptions.OldJobs)
            {
                return new RetourAvecErreur(false, string.Format(Traduction.rs_Utilisateur0APasAccesAuProduit1, utilisateurConnecte.NomUtilisateur, Editeur.GetLibelle(enumProduitsOptions.GetProduitFromFonctionnalite())), string.Empty, false, null);
            }
            if (enumProduitsOptions == EnumProduitsOptions.ReportCreator)
            {
                return new RetourAvecErreur(false, string.Format(Traduction.rs_LUtilisateurXNaPasLesDroitsCreationRapport, utilisateurConnecte.NomUtilisateur), string.Empty, false, null);
            }
            if (enumProduitsOptions == EnumProduitsOptions.ReportViewer)
            {
                return new RetourAvecErreur(false, string.Format(Traduction.rs_LUtilisateurXNaPasLesDroitsVisualisationDeRapport, utilisateurConnecte.NomUtilisateur), string.Empty, false, null);
            }

            if (enumProduitsOptions == EnumProduitsOptions.Extension)
            {
                return new RetourAvecErreur(false, string.Format(Traduction.rs_Utilisateur0APasAccesAFonctionalite1, utilisateurConnecte.NomUtilisateur, enumProduitsOptions.GetLibelle()), string.Empty, false, null);
            }

            if (enumProduitsOptions == EnumProduitsOptions.WorkflowManagement)
            {
                return new RetourAvecErreur(false, string.Format(Traduction.rs_Utilisateur0APasAccesAFonctionalite1, utilisateurConnecte.NomUtilisateur, enumProduitsOptions.GetLibelle()), string.Empty, false, null);
            }
            throw new ArgumentOutOfRangeException();
        }

        
        return RetourAvecErreur.OperationReussie;
    }

    /// <summary>
    /// Builds a server project persistence for the Jeton's product, the given configuration, the
    /// Jeton's project name and the session account. It loads a new Projet through that persistence
    /// and, only on success, attaches the project to it. A failed load is returned converted to the
    /// generic result type, and the persistence is not returned.
    /// </summary>
    private static RetourAvecErreur<PersistanceProjetServeur> ChargeerProjet(Authentification authentification, ConfigurationMySystemLocal configurationMySystemLocal, bool isChargementSeul)
    {
        PersistanceProjetServeur persistance = FabriquePersistanceProjet.Creer(authentification.Jeton.Produit, configurationMySystemLocal, authentification.Jeton.NomProjet, authentification.InfoCompte.ToCompte());
        Projet projet = new Projet(authentification.Jeton.Produit);

        RetourAvecErreur retourAvecErreur = persistance.GetPersistance().ChargerProjet(projet, true);

        if (!retourAvecErreur.IsOperationReussie)
        {

            return retourAvecErreur.ToRetour<PersistanceProjetServeur>();

        }
        persistance.Projet = projet;
        return (RetourAvecErreur<PersistanceProjetServeur>)persistance;
    }

    /// <summary>
    /// Creates a new project folder under the server's reference MySystem path, seeds it with
    /// default users plus the requesting creator as admin, and saves it. It then registers the
    /// project with the singleton configuration, the source manager, the scheduler and
    /// ProjectServerCache. It does not read the caller's session.
    /// </summary>
    public override Task<RetourAvecErreurProto> CreerProjetDistant(CreerProjetDistantRequest request, ServerCallContext context)
    {
        try
        {
            ManagerProjetServer manager = new ManagerProjetServer(EnumProduit.Server);
            // Without a configured reference path there is nowhere to create the folder, so the
            // call stops with rs_CheminMySystemsNonConfigured.
            if (string.IsNullOrEmpty(manager.ConfigurationServer.CheminReferenceMySystem))
            {
                return Task.FromResult(new RetourAvecErreur(false, Traduction.rs_CheminMySystemsNonConfigured, null).ToProto());
            }

            // The name becomes a folder under the reference path, so names with invalid file-name
            // characters, ".", or ".." are rejected. For example "..", combined with the reference
            // path, would point at its parent. The ArgumentException is caught by the outer catch
            // and returned as an error.
            if (request.Nom.IndexOfAny(PathHelper.GetInvalidFileNameChars()) >= 0 || request.Nom == "." || request.Nom == "..")
            {
                throw new ArgumentException(nameof(request.Nom));
            }

            string nomdossier = PathHelper.Combiner(manager.ConfigurationServer.CheminReferenceMySystem, request.Nom);
            // Three duplicate checks share one message: a folder already on disk, a registered
            // source already using that path, or a registered source with the same name.
            if (DirectoryHelper.IsDossierExiste(nomdossier))
            {
                return Task.FromResult(new RetourAvecErreur(false, string.Format(Traduction.rs_Projet0DejaExistantSurServeur, request.Nom), null).ToProto());
            }

            if (manager.Sources.Any(x => x.Configuration.CheminMySystem == nomdossier))
            {
                return Task.FromResult(new RetourAvecErreur(false, string.Format(Traduction.rs_Projet0DejaExistantSurServeur, request.Nom), null).ToProto());
            }

            if (manager.Sources.Any(x => x.Nom == request.Nom))
            {
                return Task.FromResult(new RetourAvecErreur(false, string.Format(Traduction.rs_Projet0DejaExistantSurServeur, request.Nom), null).ToProto());
            }

            // Configuration for the new folder, created before the folder itself and reused for
            // singleton, scheduler and cache registration below.
            ConfigurationMySystemLocal configurationMySystemLocal = new ConfigurationMySystemLocal(nomdossier, EnumProduit.Server);
            try
            {
                // Only a permissions failure gets its own message naming the server product. Other
                // I/O exceptions go to the outer catch.
                DirectoryHelper.CreerDossier(nomdossier);
            }
            catch (UnauthorizedAccessException)
            {
                return Task.FromResult(new RetourAvecErreur(false, string.Format(Traduction.rs_App0NaPasLesDroitsEcritureDossierMySsystems, Editeur.GetNomProduit(EnumProduit.Server, true, EnumGamme.Long)), null).ToProto());
            }

            // The lookup's success flag is ignored, so infoCompte can be null and is passed on as
            // is.
            SessionLicenceState.InfoCompte(request.IdCompte).TryGetRetour(out InfoCompte? infoCompte);

            // The source's identifier is the name, an underscore and a new GUID, so projects
            // created with the same name get distinct identifiers. The project is built for
            // MySystem_4_0.
            SourceProjetServeur sourceProjetAjoute = new SourceProjetServeur(configurationMySystemLocal, request.Nom, infoCompte, $"{request.Nom}_{Guid.NewGuid()}", Fabrique<EnumProduit, Projet>.Fabriquer(EnumProduit.MySystem_4_0));
            // The cast requires the source's persistence to be the read-write kind; any other kind
            // throws InvalidCastException, which the outer catch reports.
            PersistanceMySystemClientLectureEcriture persistance = (PersistanceMySystemClientLectureEcriture)sourceProjetAjoute.GetPersistance();

            Projet projet = sourceProjetAjoute.GetProjet();
            projet.CreerDatawarehouseSiNull();
            // Default users are set up before the creator is added, so the creator joins a user
            // set that already has its defaults.
            projet.GestionUtilisateurs.GestionUtilisateurParDefaut(projet);

            // The creator's login, name, email, SID, licence id and active flag come from the
            // request's InfoCreateur.
            InfoUserLicenceDTO dtomigration = request.InfoCreateur.ToDto();
            Utilisateur utilisateur = new Utilisateur(projet, projet.GestionUtilisateurs, dtomigration.Login) { NomUtilisateur = dtomigration.Nom, Prenom = dtomigration.Prenom, Email = dtomigration.Email };
            utilisateur.Sid = dtomigration.Sid;
            utilisateur.IdUtilisateurLicence = dtomigration.IdUtilisateurLicence;
            utilisateur.IsActif = dtomigration.IsActive;

            // Only non-AD creators get a generated identifier; AD creators keep the SID copied
            // above.
            if (!dtomigration.IsAD)
            {
                GenerateurIdentifiant.GenererEtModifierId(projet.GestionUtilisateurs, utilisateur, true, String.Empty, true, null);
            }

            // The creator is made an admin so the new project has at least one administrator.
            projet.GestionUtilisateurs.AjouterUtilisateurAGestionEtGroupeAdmin(utilisateur);

            // Users, project info and the project are saved in this order. The first failure
            // returns at once and the later steps, including every registration below, do not run.
            IRetourAvecErreur retour = persistance.EnregistrerUtilisateurs(projet.GestionUtilisateurs, true, false);

            if (!retour.IsOperationReussie)
            {
                return Task.FromResult(retour.ToProto());
            }
            retour = persistance.EnregistrerProjectInf(projet);
            if (!retour.IsOperationReussie)
            {
                return Task.FromResult(retour.ToProto());
            }
            retour = persistance.EnregistrerProjet(projet, true, false);
            if (!retour.IsOperationReussie)
            {
                return Task.FromResult(retour.ToProto());
            }

            // The configuration is added to the singleton before InitialiserUnProjet runs. The
            // source is recorded by the manager before the event fires, so subscribers see a
            // registered project.
            ServiceProjetsServeur.Singleton.Configurations.Add(configurationMySystemLocal);
            RetourAvecListErreur retourAvecErreur = UtilitaireServeur.InitialiserUnProjet(sourceProjetAjoute);
            if (!retourAvecErreur.IsOperationReussie)
            {
                return Task.FromResult(retourAvecErreur.ToRetourAvecErreur().ToProto());
            }
            RetourAvecErreur<SourceProjetServeur> retourAvecErreurAjouterSource = manager.EnregistrerSource(sourceProjetAjoute, infoCompte, true);

            if (!retourAvecErreurAjouterSource.IsOperationReussie)
            {
                return Task.FromResult(retourAvecErreurAjouterSource.ToRetourAvecErreur().ToProto());
            }

            OnAjoutProjet(sourceProjetAjoute);

            // The scheduler and the project cache are updated last, after the event has fired.
            ProgrammationScheduler.EnregistrerService(configurationMySystemLocal);
            ProjectServerCache.AjouterProjet(configurationMySystemLocal, sourceProjetAjoute);

            return Task.FromResult(RetourAvecErreur.OperationReussie.ToProto());

        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            return Task.FromResult(new RetourAvecErreur(e, true).ToProto());
        }
    }

    /// <summary>
    /// Checks the client version and product from the request's Jeton against the server named in
    /// the request. An exception is logged and wrapped in a RetourAvecErreurEtWarning.
    /// </summary>
    public override Task<RetourAvecErreurEtWarningsProto> ValiderCompatibiliteAuthentificationVersion(ValiderCompatibiliteVersionAuthentificationRequest request, ServerCallContext context)
    {
        try
        {
            return Task.FromResult(CompatibiliteVersion.ValiderCompatibiliteVersion(request.Jeton.ToJeton().VersionClient, request.Jeton.ToJeton().Produit, request.NomServeur).ToProto());
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            return Task.FromResult(new RetourAvecErreurEtWarning( new RetourAvecErreur(e, true)).ToProto());
        }
    }

    /// <summary>
    /// Answers any legacy authentication request with ErreurCompatibiliteVersion and a message
    /// naming the client product, the server product, the server name and the server's full
    /// version. Unlike the other handlers, its catch does not write to Journal.
    /// </summary>
    public override Task<RetourAvecErreurEtWarningsProto> AuthentifierLegacy(AuthentifierLegacyRequest request, ServerCallContext context)
    {
        try
        {
            string nomProduit = Editeur.GetNomProduit(EnumProduit.Server, true, EnumGamme.Long);
            string nomProduitDemandeur = Editeur.GetNomProduit(request.Jeton.ToJeton().Produit, true, EnumGamme.Long);

            return Task.FromResult(new RetourAvecErreurEtWarning(EnumRetour.ErreurCompatibiliteVersion, string.Format(Traduction.rs_ClientTropAncien, nomProduitDemandeur, nomProduit, request.NomServeur, Editeur.VersionComplete), string.Empty).ToProto());
        }
        catch (Exception e)
        {
            return Task.FromResult(new RetourAvecErreurEtWarning(new RetourAvecErreur(e, true)).ToProto());
        }
    }

    /// <summary>
    /// Returns the server's full version string. On an exception it logs and returns an empty
    /// version rather than an error field.
    /// </summary>
    public override Task<VersionStringProto> GetVersion(Empty request, ServerCallContext context)
    {
        try
        {

            return Task.FromResult(new VersionStringProto { Version = Editeur.VersionComplete });
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            return Task.FromResult(new VersionStringProto { Version = "" });
        }
    }

    /// <summary>
    /// Requires a live session. Returns whether the session's authentication is multi-account.
    /// </summary>
    public override Task<RetourBoolProto> IsMultiCompte(Empty request, ServerCallContext context)
    {
        try
        {
            RetourAvecErreur<Authentification> GetAuthentificationRequete = GetAuthentification(context);

            if (GetAuthentificationRequete.IsOperationEnEchec)
            {
                return Task.FromResult(new RetourBoolProto{Erreur = GetAuthentificationRequete.ToProto()});
            }

            return Task.FromResult<RetourBoolProto>(GetAuthentificationRequete.Retour.IsMultiCompte().ToProto());
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            return Task.FromResult(new RetourBoolProto { Erreur = e.ToProto() });
        }
    }

    /// <summary>
    /// Returns the account name of the session's Authentification, or the session error in Erreur.
    /// </summary>
    public override Task<RetourStringProto> GetNomCompte(Empty request, ServerCallContext context)
    {
        try
        {
            RetourAvecErreur<Authentification> GetAuthentificationRequete = GetAuthentification(context);

            if (GetAuthentificationRequete.IsOperationEnEchec)
            {
                return Task.FromResult(new RetourStringProto { Erreur = GetAuthentificationRequete.ToProto() });
            }

            return Task.FromResult(GetAuthentificationRequete.Retour.GetNomCompte().ToProto());
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            return Task.FromResult(new RetourStringProto { Erreur = e.ToProto() });
        }
    }

    /// <summary>
    /// Fetches account details for the requested account name and login through the session's
    /// Authentification. Failures go in Erreur; success fills InfoCompte.
    /// </summary>
    public override Task<RetourInfoCompteDTOProto> GetInfoCompte(CompteRequest request, ServerCallContext context)
    {
        try
        {
            RetourAvecErreur<Authentification> authentificationRetourAvecErreur = GetAuthentification(context);
            if (!authentificationRetourAvecErreur.TryGetRetour(out Authentification? authentificationToreset))
            {
                return Task.FromResult(new RetourInfoCompteDTOProto { Erreur = authentificationRetourAvecErreur.ToProto() });
            }

            RetourAvecErreur<InfoCompteDTO> retourAvecErreur = authentificationToreset.GetInfoCompte(request.NomCompte, request.Login);
            if (!retourAvecErreur.IsOperationReussie)
                return Task.FromResult(new RetourInfoCompteDTOProto { Erreur = retourAvecErreur.ToProto() });
            return Task.FromResult(new RetourInfoCompteDTOProto { InfoCompte = retourAvecErreur.Retour.ToProto() });
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            return Task.FromResult(new RetourInfoCompteDTOProto { Erreur = e.ToProto() });
        }
    }

    /// <summary>
    /// Fetches the licence user for the requested account and login.
    /// IsChargementIdPHorsCacheAutorise is forwarded to decide whether identity-provider data may
    /// be loaded outside the cache.
    /// </summary>
    public override Task<GetInfoUserLicenceResponse> GetInfoUserLicence(GetInfoUserLicenceRequest request, ServerCallContext context)
    {
        try
        {
            RetourAvecErreur<Authentification> retourAuthentification = GetAuthentification(context);

            if (!retourAuthentification.TryGetRetour(out Authentification? authentification))
            {
                return Task.FromResult(new GetInfoUserLicenceResponse { Erreur = retourAuthentification.ToProto() });
            }

            RetourAvecErreur<InfoUserLicenceDTO> retourLicence = authentification.GetInfoUserLicence(request.Requete.NomCompte, request.Requete.Login, request.IsChargementIdPHorsCacheAutorise);

            if (!retourLicence.TryGetRetour(out InfoUserLicenceDTO infoUserLicenceDTO))
            {
                return Task.FromResult(new GetInfoUserLicenceResponse { Erreur = retourLicence.ToProto() });
            }

            return Task.FromResult(new GetInfoUserLicenceResponse { InfoUserLicence = infoUserLicenceDTO.ToProto() });
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            return Task.FromResult(new GetInfoUserLicenceResponse { Erreur = e.ToProto() });
        }
    }
    /// <summary>
    /// Lists the extensions of the named project for the session. The result, success or failure,
    /// is converted as a whole by ToRetourListExtensionDTOProto.
    /// </summary>
    public override Task<RetourListExtensionDTOProto> GetExtensions(NomProjetRequest request, ServerCallContext context)
    {
        try
        {
            RetourAvecErreur<Authentification> Retour = GetAuthentification(context);

            if (Retour.IsOperationEnEchec)
            {
                return Task.FromResult(new RetourListExtensionDTOProto() {Erreur = Retour.ToProto()});
            }

            RetourAvecErreur<List<ExtensionDTO>> listes = Retour.Retour.GetExtensions(request.NomProjet);
            return Task.FromResult(listes.ToRetourListExtensionDTOProto());
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            return Task.FromResult(new RetourListExtensionDTOProto { Erreur = e.ToProto() });
        }
    }

    /// <summary>
    /// Verifies a product key through the session's Authentification and returns the extension
    /// verification output or the error.
    /// </summary>
    public override Task<VerifierCleProduitResponse> VerifierCleProduit(CleProduitRequest request, ServerCallContext context)
    {
        try
        {
            RetourAvecErreur<Authentification> Retour = GetAuthentification(context);

            if (Retour.IsOperationEnEchec)
            {
                return Task.FromResult(new VerifierCleProduitResponse { Erreur = Retour.ToProto() });
            }

            RetourAvecErreur<SortieVerifCleProduitExtensions> VerifRetour = Retour.Retour.VerifierCleProduit(request.CleProduit);

            if (!VerifRetour.IsOperationReussie)
            {
                return Task.FromResult(new VerifierCleProduitResponse { Erreur = VerifRetour.ToProto() });
            }
            return Task.FromResult(new VerifierCleProduitResponse { SortieVerifCleProduitExtension = VerifRetour.Retour.ToProto() });

        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            return Task.FromResult(new VerifierCleProduitResponse { Erreur = e.ToProto() });
        }
    }

    /// <summary>
    /// Disconnects the session behind the call's key. It returns Empty even when an exception was
    /// caught, so the client cannot tell a failure from a success.
    /// </summary>
    public override Task<Empty> Deconnecter(Empty request, ServerCallContext context)
    {
        try
        {
            SessionRegistry.Deconnecter(MyGrpcHelper.GetCleSession(context));
            return Task.FromResult(new Empty());
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            return Task.FromResult(new Empty());
        }
    }

    /// <summary>
    /// Changes a user's password for the given account and login through the session. The session
    /// error is returned directly as the RetourAvecErreurProto result.
    /// </summary>
    public override Task<RetourAvecErreurProto> ModifierMotDePasse(ModifierMotDePasseAvecSessionRequest request, ServerCallContext context)
    {
        try
        {
            RetourAvecErreur<Authentification> Retour = GetAuthentification(context);

            if (Retour.IsOperationEnEchec)
            {
                return Task.FromResult(Retour.ToProto());
            }

            IRetourAvecErreur retour = Retour.Retour.ModifierMotDePasse(request.IdCompte,request.LoginUser,request.NouveauMotDePasse);
            return Task.FromResult(retour.ToProto());
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            return Task.FromResult(new RetourAvecErreur(e, true).ToProto());
        }
    }

    /// <summary>
    /// Requires a live session. Returns the GetIsNFR flag of the session's authentication.
    /// </summary>
    public override Task<RetourBoolProto> GetIsNFR(Empty request, ServerCallContext context)
    {
        try
        {
            RetourAvecErreur<Authentification> GetAuthentificationRequete = GetAuthentification(context);

            if (GetAuthentificationRequete.IsOperationEnEchec)
            {
                return Task.FromResult(new RetourBoolProto{ Erreur = GetAuthentificationRequete.ToProto()});
            }

            Task<RetourBoolProto> retour = Task.FromResult<RetourBoolProto>(GetAuthentificationRequete.Retour.GetIsNFR().ToProto());
            return retour;
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            return Task.FromResult(new RetourBoolProto { Erreur = e.ToProto() });
        }
    }

    /// <summary>
    /// Lists, for the requested account, the projects that GetProjetsSansAdmin returns, as names. A
    /// failed lookup is converted to a non-generic result before it is sent.
    /// </summary>
    public override Task<RetourAvecErreurDeListeStringProto> GetProjetsSansAdmin(IdCompteRequest request, ServerCallContext context)
    {
        try
        {
            RetourAvecErreur<Authentification> GetAuthentificationRequete = GetAuthentification(context);

            if (GetAuthentificationRequete.IsOperationEnEchec)
            {
                return Task.FromResult(new RetourAvecErreurDeListeStringProto { Erreur = GetAuthentificationRequete.ToProto() });
            }

            RetourAvecErreur<List<string>> retourListeAvecErreur = GetAuthentificationRequete.Retour.GetProjetsSansAdmin(request.IdCompte);

            if (!retourListeAvecErreur.TryGetRetour(out List<string>? projetsSansAdmin))
            {
                return Task.FromResult(new RetourAvecErreurDeListeStringProto { Erreur = retourListeAvecErreur.ToRetourAvecErreur().ToProto() });
            }

            return Task.FromResult(new RetourAvecErreurDeListeStringProto
            {
                ListeStringProto = projetsSansAdmin.ToProto()
            });
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            return Task.FromResult(new RetourAvecErreurDeListeStringProto { Erreur = e.ToProto() });
        }
    }

    /// <summary>
    /// Makes the listed licence users admins of the named project. It uses only the session's
    /// licence persistence, not its Authentification. Users are inserted or updated in the migrated
    /// administrator project, saved, and the cached project is refreshed.
    /// </summary>
    public override Task<RetourAvecErreurProto> DefinirAdminsProjet(DefinirAdminsProjetRequest request, ServerCallContext context)
    {
        // Declared outside the try so the finally block can disconnect the persistence on every
        // exit after it has been created, including early returns and exceptions.
        PersistanceMySystemClientProgramation? persistance = null;
        try
        {
            RetourAvecErreur<IPersistanceLicenceSimple> retourLicence = GetLicence(context);
            if (!retourLicence.IsOperationReussie)
            {
                return Task.FromResult(retourLicence.ToProto());
            }

            RetourAvecErreur<string?> retourChemin = retourLicence.Retour.GetCheminDuProjet(request.NomProjet);

            if (!retourChemin.IsOperationReussie)
            {
                return Task.FromResult(retourChemin.ToRetourAvecErreur().ToProto());
            }

            // The configuration is always built for MySystem_4_0 and pointed at the path the
            // licence gives for the requested project.
            ConfigurationMySystemLocal configurationMySystemLocal = new ConfigurationMySystemLocal(EnumProduit.MySystem_4_0);
            configurationMySystemLocal.SetCheminMySystem(retourChemin.Retour);
            configurationMySystemLocal.NomProjet = request.NomProjet;

            SourceProjetServeur sourceProjetServeur = new SourceProjetServeur(configurationMySystemLocal, configurationMySystemLocal.NomProjet);
            persistance = (PersistanceMySystemClientProgramation)sourceProjetServeur.PersistanceProjet.GetPersistance();

            // Migration yields the ProjetAdministrator whose user list is edited below. Only Item1
            // is used.
            RetourAvecErreur<(ProjetAdministrator, ConfigurationMySystemLocal)> retourMigration = MigrationUtilisateurProjet.ProcessusMigration(configurationMySystemLocal.CheminMySystem, request.IdCompte);
            if (!retourMigration.TryGetRetour(out (ProjetAdministrator, ConfigurationMySystemLocal) tuple))
            {
                return Task.FromResult(retourMigration.ToProto());
            }

            ProjetAdministrator projetAdmin = tuple.Item1;

            foreach (UserLicenceDTO userLicenceDTO in request.ListUserLicenceDTO.Users.ToListUserLicenceDTO())
            {
                // Users are matched by Login. A match has its name, first name, SID, email,
                // licence id and active flag overwritten. No match builds a new user with the same
                // fields.
                Utilisateur? utilisateur = projetAdmin.GestionUtilisateurs.Utilisateurs.FirstOrDefault(u => u.Login == userLicenceDTO.Login);
                if (utilisateur is null)
                {
                    Utilisateur utilisateurAAjouter = new(projetAdmin, projetAdmin.GestionUtilisateurs, userLicenceDTO.Login) { NomUtilisateur = userLicenceDTO.Nom, Prenom = userLicenceDTO.Prenom };
                    utilisateurAAjouter.Sid = userLicenceDTO.Sid;
                    utilisateurAAjouter.Email = userLicenceDTO.Email;
                    utilisateurAAjouter.IdUtilisateurLicence = userLicenceDTO.Id;
                    utilisateurAAjouter.IsActif = userLicenceDTO.IsActive;
                    utilisateur = utilisateurAAjouter;

                }
                else
                {
                    utilisateur.NomUtilisateur = userLicenceDTO.Nom;
                    utilisateur.Prenom = userLicenceDTO.Prenom;
                    utilisateur.Sid = userLicenceDTO.Sid;
                    utilisateur.Email = userLicenceDTO.Email;
                    utilisateur.IdUtilisateurLicence = userLicenceDTO.Id;
                    utilisateur.IsActif = userLicenceDTO.IsActive;
                }

                // Each user, new or existing, goes through
                // AjouterUtilisateurAGestionEtGroupeAdmin, so every listed user ends up in the
                // admin group.
                projetAdmin.GestionUtilisateurs.AjouterUtilisateurAGestionEtGroupeAdmin(utilisateur);
            }

            // The users are saved through the persistence of the source built above, not through
            // the migration's own configuration. The cache refresh below runs only after a
            // successful save.
            RetourAvecErreur retour = persistance.EnregistrerUtilisateurs(projetAdmin.GestionUtilisateurs, true, false);

            if (!retour.IsOperationReussie)
            {
                return Task.FromResult(retour.ToRetourAvecErreur().ToProto());
            }

            // Refreshes the cached project by the migrated project's name, so later lookups such
            // as VerifierDroitProduit see the new admins.
            ProjectServerCache.ActualiserProjet(projetAdmin.Nom);

            return Task.FromResult(RetourAvecErreur.OperationReussie.ToProto());

        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            return Task.FromResult(new RetourAvecErreur(e, true).ToProto());
        }
        finally
        {
            persistance?.Deconnecter();
        }
    }


    /// <summary>
    /// Returns the licence users of the requested account that can be made admins. Each DTO is
    /// converted one by one into UserLicences, so an empty list yields an empty, non-null
    /// UserLicences.
    /// </summary>
    public override Task<GetUsersCompteEligiblesAdminResponse> GetUsersCompteEligiblesAdmin(IdCompteRequest request, ServerCallContext context)
    {
        try
        {
            RetourAvecErreur<Authentification> Retour = GetAuthentification(context);

            if (Retour.IsOperationEnEchec)
            {
                return Task.FromResult(new GetUsersCompteEligiblesAdminResponse()
                {
                    Erreur = Retour.ToProto()
                });
            }

            RetourAvecErreur<List<UserLicenceDTO>> retourListeAvecErreur = Retour.Retour.GetUsersCompteEligiblesAdmin(request.IdCompte);

            if (retourListeAvecErreur.IsOperationEnEchec)
            {
                return Task.FromResult(new GetUsersCompteEligiblesAdminResponse()
                {
                    Erreur = retourListeAvecErreur.ToProto()
                });
            }

            GetUsersCompteEligiblesAdminResponse listeRetour = new() { UserLicences = new ListUserLicenceDTOProto() };

            retourListeAvecErreur.Retour.ForEach(x => listeRetour.UserLicences.Users.Add(x.ToProto()));

            return Task.FromResult(listeRetour);
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            return Task.FromResult(new GetUsersCompteEligiblesAdminResponse { Erreur = e.ToProto() });
        }
    }

    /// <summary>
    /// Builds an export input from the request's licence key, login, email, product key and
    /// converted tree, and passes it to the session's Authentification. ToRetour turns the result
    /// into the response.
    /// </summary>
    public override Task<ExporterInfosExtensionResponse> ExporterInfosExtension(EntreeCheckExtensionExportProto request, ServerCallContext context)
    {
        try
        {
            RetourAvecErreur<Authentification> Retour = GetAuthentification(context);

            if (Retour.IsOperationEnEchec)
            {
                return Task.FromResult(new ExporterInfosExtensionResponse
                {
                    Erreur = Retour.ToProto()
                });
            }

            return Task.FromResult(Retour.Retour.ExporterInfosExtension(new EntreeCheckExtensionExport(request.CleLicence, request.Login, request.Email, request.CleProduit, request.Arborescence.ToDto())).ToRetour());
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            return Task.FromResult(new ExporterInfosExtensionResponse{Erreur = e.ToProto()});
        }
    }


    #endregion

    #region Méthodes privées

    /// <summary>
    /// Shared session resolution for most handlers. With no callback writer for the call's session
    /// key it returns rs_ErreurSessionServeur; otherwise it returns whatever the session's
    /// GetAuthentification yields, success or failure.
    /// </summary>
    private static RetourAvecErreur<Authentification> GetAuthentification(ServerCallContext context)
    {
        LicenceAuthCallBackWriter? session = SessionRegistry.GetCallBackWriter(MyGrpcHelper.GetCleSession(context));
        if (session is null)
        {
            return new RetourAvecErreur<Authentification>(Traduction.rs_ErreurSessionServeur);
        }
        return session.GetAuthentification();
    }

    /// <summary>
    /// Like GetAuthentification, but returns the session's licence persistence wrapped as a result,
    /// with the same rs_ErreurSessionServeur error when no session matches the key.
    /// </summary>
    private static RetourAvecErreur<IPersistanceLicenceSimple> GetLicence(ServerCallContext context)
    {
        LicenceAuthCallBackWriter? session = SessionRegistry.GetCallBackWriter(MyGrpcHelper.GetCleSession(context));
        if (session is null)
        {
            return new RetourAvecErreur<IPersistanceLicenceSimple>(Traduction.rs_ErreurSessionServeur);
        }
        return new RetourAvecErreur<IPersistanceLicenceSimple>(session.GetPersistanceLicence());
    }

    #endregion

}
