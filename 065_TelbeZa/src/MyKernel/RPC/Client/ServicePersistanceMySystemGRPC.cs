/*
 * Turns the synchronous persistence interface into blocking gRPC calls. Each method copies its
 * arguments into a generated request message, calls the matching unary RPC on one shared client,
 * and turns the reply back into a RetourAvecErreur with ToRetour. Groups, items, tokens and enums
 * are converted with ToProto on the way out. The channel is built once in the constructor from the
 * server configuration, and every call goes through it. Ping and GetVersion catch and log
 * failures, while the other methods that reach the server let gRPC exceptions propagate to their
 * callers. Deconnecter and the finalizer cancel the token source and dispose the lease timer.
 */
using Grpc.Core;
using Grpc.Net.Client;
using MyException.FW.Classe;
using GalroVik.FW.Helper;
using MyIdentity.BI.Interface;
using MyIdentity.Service.Converters;
using MyIdentity.Service.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.MyEngin;
using MyKernel.BI.Persistance.MyEnum;
using MyKernel.BI.Service.Persistance.Interface;
using MyKernel.RPC.Client.Converters;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using TelbeZa.RPC;

namespace MyKernel.RPC.Client;

/// <summary>
/// Proxy gRPC client pour la persistance MyKernel. Implements IPersistanceMySystemSimple
/// pour etre transparent aux appelants existants (MyServicePersistance, etc.).
///
/// Toutes les methodes migrent en gRPC direct (PersistanceMySystemService).
/// </summary>
public sealed partial class ServicePersistanceMySystemGRPC : IPersistanceMySystemSimple, IAuthentificationConnection
{
    /// <summary>
    /// The generated stub that every server call goes through. It is bound to the channel made in
    /// the constructor and is never replaced.
    /// </summary>
    private readonly PersistanceMySystemService.PersistanceMySystemServiceClient persistanceClient;
    /// <summary>
    /// Receiver for server-side callbacks, stored exactly as passed in with no null check.
    /// </summary>
    private readonly IServicePersistanceMySystemCallBack callBackHandler;
    /// <summary>
    /// Timer treated as a disposable lease. Deconnecter and the finalizer dispose it, and their
    /// null-conditional calls do nothing while it is still unset.
    /// </summary>
    private RefreshTimer? resourceLease;
    /// <summary>
    /// Handle for a server-streaming call that delivers CallBackResponsePersistanceMySystem
    /// messages. It stays null until a stream is opened.
    /// </summary>
    private AsyncServerStreamingCall<CallBackResponsePersistanceMySystem>? callBackStream;
    /// <summary>
    /// Cancelled by Deconnecter and the finalizer. It is neither disposed nor reset there, so after
    /// a disconnect it still refers to the cancelled source.
    /// </summary>
    private CancellationTokenSource? cancellationSource;

    public ServicePersistanceMySystemGRPC(IReadOnlyConfigurationServeur configuration, IServicePersistanceMySystemCallBack callBack)
    {
        // The channel options come from the same configuration as the channel. Only the client
        // keeps a reference to the channel, so the channel lives as long as this proxy.
        var channel = FabriqueGrpcChannel.Fabriquer(configuration, MyGrpcClientHelper.GenererChannelOptions(configuration));
        persistanceClient = new PersistanceMySystemService.PersistanceMySystemServiceClient(channel);
        callBackHandler = callBack;
    }

    /// <summary>
    /// Runs only once the garbage collector finds the object unreachable. Cancelling the token
    /// source and disposing the timer lets any stream or timer still tied to them stop.
    /// </summary>
    ~ServicePersistanceMySystemGRPC()
    {
        try
        {
            cancellationSource?.Cancel();
            resourceLease?.Dispose();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
        }
    }

    public RetourAvecErreur Ping()
    {
        try
        {
            // Any failure, including an RpcException when the server is unreachable, is logged and
            // returned as a failed RetourAvecErreur built from the exception. Ping therefore never
            // throws to its caller.
            var response = persistanceClient.Ping(new Empty());
            return response.ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex);
        }
    }

    public RetourAvecErreur Deconnecter()
    {
        // Always reports success, even when nothing was ever opened. No RPC is made, so the server
        // is not told about the disconnect by this method.
        cancellationSource?.Cancel();
        resourceLease?.Dispose();
        return RetourAvecErreur.OperationReussie;
    }

    public string? GetVersion()
    {
        try
        {
            // Returns null instead of throwing on any failure, so callers must treat null as
            // "version unknown" rather than as an empty version.
            return persistanceClient.GetVersion(new Empty()).InfoVersion;
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return null;
        }
    }

    public RetourAvecErreur InitialiserFichier(string fichier, bool isLecture)
    {
        // Google.Protobuf string setters reject null with ArgumentNullException. A null fichier,
        // like a null string argument in any method below, therefore fails before the network
        // call. With no try/catch, an RpcException from the server also reaches the caller.
        var response = persistanceClient.InitialiserFichier(new InitialiserFichierRequest
        {
            Fichier = fichier,
            IsLecture = isLecture
        });
        return response.ToRetour();
    }

    public RetourAvecErreur FinaliserFichier()
    {
        var response = persistanceClient.FinaliserFichier(new Empty());
        return response.ToRetour();
    }

    public RetourAvecErreur<GroupePersistantBinaire> ChargerProjet(MyIdentity.BI.MyEditeur.MyEnum.EnumProduit produit, bool isChargerModele)
    {
        // The product enum goes through ToProto, so a value without a mapping in that converter
        // cannot be sent.
        var response = persistanceClient.ChargerProjet(new ChargerProjetRequest
        {
            Produit = produit.ToProto(),
            IsChargerModele = isChargerModele
        });
        return response.ToRetour();
    }

    public RetourAvecErreur<GroupePersistantBinaire> ChargerDossiersPublied()
    {
        var response = persistanceClient.ChargerDossiersPublied(new Empty());
        return response.ToRetour();
    }

    public RetourAvecErreur<GroupePersistantBinaire> ChargerConnexion(string pathDossier, string nom, bool isConnexionDatabase, bool isLoadTable)
    {
        var response = persistanceClient.ChargerConnexion(new ChargerConnexionRequest
        {
            CheminEtNom = new CheminEtNomProto { Chemin = pathDossier, Nom = nom },
            IsConnexionDatabase = isConnexionDatabase,
            IsLoadTable = isLoadTable
        });
        return response.ToRetour();
    }

    /// <summary>
    /// Throws NotSupportedException on every call without contacting the server. Callers of the
    /// interface must not route this request through this client.
    /// </summary>
    public RetourAvecErreur<GroupePersistantBinaire> ChargerDossierGray(string pathDossier, string nom)
    {
        throw new NotSupportedException("ChargerDossierGray supprime zalralin RPC v6.1.");
    }

    public RetourAvecErreur<List<GroupePersistantBinaire>> ChargerDictionnaire(string pathDossier, string nom)
    {
        // The reply converter builds a list of groups rather than a single one, matching the list
        // result of this method.
        var response = persistanceClient.ChargerDictionnaire(new ChargerDictionnaireRequest
        {
            CheminEtNom = new CheminEtNomProto { Chemin = pathDossier, Nom = nom }
        });
        return response.ToRetour();
    }

    public RetourAvecErreur<GroupePersistantBinaire> ChargerModele(string pathModele, string nom, int numeroHeritageFichier)
    {
        // The inheritance number is sent in the request field NiveauHeritage. The same value is
        // called niveauHeritage in the diffusion methods.
        var response = persistanceClient.ChargerModele(new ChargerModeleRequest
        {
            CheminEtNom = new CheminEtNomProto { Chemin = pathModele, Nom = nom },
            NiveauHeritage = numeroHeritageFichier
        });
        return response.ToRetour();
    }

    public RetourAvecErreur<GroupePersistantBinaire> ChargerTableCorrespondance(string nomTable, string dernierecleACharger)
    {
        var response = persistanceClient.ChargerTableCorrespondance(new ChargerTableCorrespondanceRequest
        {
            NomTable = nomTable,
            DernierecleACharger = dernierecleACharger
        });
        return response.ToRetour();
    }

    public RetourAvecErreur<GroupePersistantBinaire> ChargerDiffusion(string nomDiffusion, string nomDossier, int niveauHeritage)
    {
        var response = persistanceClient.ChargerDiffusion(new ChargerDiffusionRequest
        {
            NomDiffusion = nomDiffusion,
            NomDossier = nomDossier,
            NiveauHeritage = niveauHeritage
        });
        return response.ToRetour();
    }

    /// <summary>
    /// Like ChargerDossierGray, throws NotSupportedException for every input and makes no RPC.
    /// </summary>
    public RetourAvecErreur<GroupePersistantBinaire> ChargerDiffusionGray(string cheminDiffusion)
    {
        throw new NotSupportedException("ChargerDiffusionGray supprime zalralin RPC v6.1.");
    }

    public RetourAvecErreur<GroupePersistantBinaire> ChargerNomsDiffusions()
    {
        var response = persistanceClient.ChargerNomsDiffusions(new Empty());
        return response.ToRetour();
    }

    public RetourAvecErreur<GroupePersistantBinaire> ChargerUtilisateurOuGroupe(string loginOuId, bool isFusionnerFiltre, bool isGray, bool isRetrouverViaLogin, bool isChargerQueUtilisateur)
    {
        // The isRetrouverViaLogin argument is not read. For example, a call with
        // isRetrouverViaLogin true and isChargerQueUtilisateur false sends false in both
        // IsRetrouverViaLogin and IsChargerQueUtilisateur.
        var response = persistanceClient.ChargerUtilisateurOuGroupe(new ChargerUtilisateurOuGroupeRequest
        {
            LoginOuId = loginOuId,
            IsFusionnerFiltre = isFusionnerFiltre,
            IsGray = isGray,
            IsChargerQueUtilisateur = isChargerQueUtilisateur,
            // ChargerUtilisateurOuGroupe interne (MyKernel.Engin.MyHabilitation.MyGestionUtilisateurs) appelle le
            // persistance avec isRetrouverViaLogin=false en hardcode, tout en passant isChargerQueUtilisateur en position 5.
            // Sur le canal in-process pre-migration, le param 3 etait silencieusement ignore. Post-migration on le respecte
            // strictement (desactive le fallback String.Compare(ident, login) dans le serveur), donc on duplique la valeur
            // de isChargerQueUtilisateur dans les deux params pour reproduire le comportement legacy : recherche par login
            // UNIQUEMENT quand on cherche un user. Sinon pas de fallback @login erroe sur SQL Server.
            IsRetrouverViaLogin = isChargerQueUtilisateur
        });
        return response.ToRetour();
    }

    public RetourAvecErreur<List<GroupePersistantBinaire>> ChargerGroupes(List<string> idUtilisateurs, List<string> idgroupes, bool isXML)
    {
        // The collection initializers append each list into the repeated fields. RepeatedField
        // rejects a null list or a null entry with ArgumentNullException, while an empty list is
        // sent as an empty field.
        var response = persistanceClient.ChargerGroupes(new ChargerGroupesRequest
        {
            ListeIdUtilisateur = { idUtilisateurs },
            ListeIdGroupe = { idgroupes },
            IsXML = isXML
        });
        return response.ToRetour();
    }

    public RetourAvecErreur<GroupePersistantBinaire> ChargerUtilisateurs(bool fichierXml)
    {
        var response = persistanceClient.ChargerUtilisateurs(new ChargerUtilisateursRequest
        {
            FichierXml = fichierXml
        });
        return response.ToRetour();
    }

    public RetourAvecErreur<Dictionary<string, string>> ChargerLanguesInternationalisation()
    {
        var response = persistanceClient.ChargerLanguesInternationalisation(new Empty());
        // Here the reply carries the map and the error in separate fields, so they are combined by
        // hand rather than with ToRetour. Protobuf map keys are unique, so ToDictionary cannot
        // meet a duplicate key. Whatever entries arrived are copied even when an error is set.
        return new RetourAvecErreur<Dictionary<string, string>>(response.Retour.ToDictionary(kvp => kvp.Key, kvp => kvp.Value), response.Erreur.ToRetour());
    }

    public RetourAvecErreur<GroupePersistantBinaire> ChargerTraductionProjet(string identifiantLangue)
    {
        var response = persistanceClient.ChargerTraductionProjet(new ChargerTraductionProjetRequest { IdentifiantLangue = identifiantLangue });
        return response.ToRetour();
    }

    public RetourAvecErreur<GroupePersistantBinaire> ChargerTraductionsProjet()
    {
        var response = persistanceClient.ChargerTraductionsProjet(new Empty());
        return response.ToRetour();
    }

    public RetourAvecErreur EnregistrerModelManagement(List<GroupePersistantBinaire> groupe, EnumTypeStockageFichier typeStockageMySystem, Jeton jetonModificateur)
    {
        // The whole list of groups is converted in one ToProto call. The modifying token travels
        // with the request so the server receives it alongside the data.
        var response = persistanceClient.EnregistrerModelManagement(new EnregistrerModelManagementRequest
        {
            ListeGroupe = groupe.ToProto(),
            EnumTypeStockageMySystem = typeStockageMySystem.ToProto(),
            Jeton = jetonModificateur.ToProto()
        });
        return response.ToRetour();
    }

    public RetourAvecErreur EnregistrerInformationsExtension(GroupePersistantBinaire groupe)
    {
        // Returns success without sending the group to the server, so this call persists nothing.
        return RetourAvecErreur.OperationReussie;
    }

    public RetourAvecErreur EnregistrerProjectDictionnaire(GroupePersistantBinaire groupe, EnumTypeStockageFichier typeStockageMySystem)
    {
        var response = persistanceClient.EnregistrerProjectDictionnaire(new EnregistrerProjectDictionnaireRequest
        {
            Groupe = groupe.ToProto(),
            EnumTypeStockageMySystem = typeStockageMySystem.ToProto()
        });
        return response.ToRetour();
    }

    public RetourAvecErreur EnregistrerProjectInternationalisation(GroupePersistantBinaire groupe)
    {
        var response = persistanceClient.EnregistrerProjectInternationalisation(new EnregistrerProjectInternationalisationRequest
        {
            Groupe = groupe.ToProto()
        });
        return response.ToRetour();
    }

    public RetourAvecErreur EnregistrerProjectInf(GroupePersistantBinaire groupe, EnumTypeStockageFichier typeStockageMySystem)
    {
        var response = persistanceClient.EnregistrerProjectInf(new EnregistrerProjectInfRequest
        {
            Groupe = groupe.ToProto(),
            EnumTypeStockageMySystem = typeStockageMySystem.ToProto()
        });
        return response.ToRetour();
    }

    public RetourAvecErreur EnregistrerConnexion(ItemPersistantBinaire connexion, GroupePersistantBinaire nouveauxDroits, EnumTypeStockageFichier typeStockageMySystem, Jeton jetonModificateur)
    {
        var response = persistanceClient.EnregistrerConnexion(new EnregistrerConnexionRequest
        {
            Connexion = connexion.ToProto(),
            NouveauxDroits = nouveauxDroits.ToProto(),
            TypeStockageMySystem = typeStockageMySystem.ToProto(),
            Jeton = jetonModificateur.ToProto()
        });
        return response.ToRetour();
    }

    public RetourAvecErreur EnregistrerModele(ItemPersistantBinaire modele, GroupePersistantBinaire droitsPourCallBackEnregistrerItem, int numeroHeritageFichier, EnumTypeStockageFichier typeStockageMySystem, Jeton jetonModificateur, bool isEnregistrerAncetre)
    {
        // All six values are copied as given. Only the item, rights group, storage type and token
        // go through converters; the inheritance number and ancestor flag are sent raw.
        var request = new EnregistrerModeleRequest
        {
            Modele = modele.ToProto(),
            DroitsPourCallBackEnregistrerItem = droitsPourCallBackEnregistrerItem.ToProto(),
            NumeroHeritageFichier = numeroHeritageFichier,
            TypeStockageMySystem = typeStockageMySystem.ToProto(),
            Jeton = jetonModificateur.ToProto(),
            IsEnregistrerAncetre = isEnregistrerAncetre
        };
        var response = persistanceClient.EnregistrerModele(request);
        return response.ToRetour();
    }

    public RetourAvecErreur EnregistrerInfoETLModele(ItemPersistantBinaire groupe, EnumTypeStockageFichier typeStockageMySystem, Jeton jetonModificateur)
    {
        var response = persistanceClient.EnregistrerInfoETLModele(new EnregistrerInfoETLModeleRequest
        {
            Item = groupe.ToProto(),
            TypeStockageMySystem = typeStockageMySystem.ToProto(),
            Jeton = jetonModificateur.ToProto()
        });
        return response.ToRetour();
    }

    public RetourAvecErreur EnregistrerUtilisateurs(GestionUtilisateurs gestionUtilisateurs, Jeton jetonModificateur, bool isOcculterErreurCenterNonRenseigned, bool isEnregistrerHeritage)
    {
        // The users are serialized locally with the Complet option before sending. The resulting
        // group, not the GestionUtilisateurs object, is what crosses the wire.
        var persistantBinaire = gestionUtilisateurs.Enregistrer(EnumEnregistrerArgs.Complet);
        persistantBinaire.ToGroupePersistantDico();
        var response = persistanceClient.EnregistrerUtilisateurs(new EnregistrerUtilisateursRequest
        {
            Groupe = persistantBinaire.ToProto(),
            IsOcculterErreurCenterNonRenseigned = isOcculterErreurCenterNonRenseigned,
            Jeton = jetonModificateur.ToProto(),
            IsEnregistrerHeritage = isEnregistrerHeritage
        });
        return response.ToRetour();
    }

    public RetourAvecErreur EnregistrerDossier(ItemPersistantBinaire dossier, GroupePersistantBinaire nouveauxDroits, EnumTypeStockageFichier typeStockageMySystem, Jeton jetonModificateur)
    {
        // Field order in the initializer does not matter to protobuf. Rights, storage type and
        // token are converted the same way as in EnregistrerConnexion.
        var response = persistanceClient.EnregistrerDossier(new EnregistrerDossierRequest
        {
            Dossier = dossier.ToProto(),
            TypeStockageMySystem = typeStockageMySystem.ToProto(),
            Jeton = jetonModificateur.ToProto(),
            NouveauxDroits = nouveauxDroits.ToProto()
        });
        return response.ToRetour();
    }

    public RetourAvecErreur EnregistrerTableCorrespondance(bool isPrevenirAutreUsers, string nomTable, GroupePersistantBinaire groupe, EnumTypeStockageFichier typeStockageMySystem, Jeton jetonModificateur)
    {
        // isPrevenirAutreUsers is forwarded unchanged alongside the table name. The table group
        // goes through the same ToProto conversion as the other save methods.
        var response = persistanceClient.EnregistrerTableCorrespondance(new EnregistrerTableCorrespondanceRequest
        {
            IsPrevenirAutreUsers = isPrevenirAutreUsers,
            NomTable = nomTable,
            Groupe = groupe.ToProto(),
            TypeStockageMySystem = typeStockageMySystem.ToProto(),
            Jeton = jetonModificateur.ToProto()
        });
        return response.ToRetour();
    }

    /// <summary>
    /// When omitted, niveauHeritage is 0 and the storage type is XML (063's EnumTypeStockageFichier has no VIACLASSEDOSSIER). Callers that
    /// rely on the defaults always target that level and mode.
    /// </summary>
    public RetourAvecErreur EnregistrerDiffusion(string nomDiffusion, string nomDossier, string idDiffusion, GroupePersistantBinaire groupe, Jeton jetonModificateur, int niveauHeritage = 0, EnumTypeStockageFichier typeStockageMySystem = EnumTypeStockageFichier.XML)
    {
        // The storage type is sent in a field named TypeStockageFichier, while most other save
        // requests name it TypeStockageMySystem. The value comes from the same ToProto conversion
        // either way.
        var response = persistanceClient.EnregistrerDiffusion(new EnregistrerDiffusionRequest
        {
            NomDiffusion = nomDiffusion,
            NomDossier = nomDossier,
            IdDiffusion = idDiffusion,
            Groupe = groupe.ToProto(),
            Jeton = jetonModificateur.ToProto(),
            NiveauHeritage = niveauHeritage,
            TypeStockageFichier = typeStockageMySystem.ToProto()
        });
        return response.ToRetour();
    }

    public RetourAvecErreur EnregistrerInfoExpeditionDiffusion(string nomDiffusion, string nomDossier, GroupePersistantBinaire groupe)
    {
        // No token or storage type is sent here, unlike EnregistrerDiffusion. Only the two names
        // and the converted group travel.
        var response = persistanceClient.EnregistrerInfoExpeditionDiffusion(new EnregistrerInfoExpeditionDiffusionRequest
        {
            NomDiffusion = nomDiffusion,
            NomDossier = nomDossier,
            Groupe = groupe.ToProto()
        });
        return response.ToRetour();
    }

    /// <summary>
    /// Omitting the storage type sends XML, matching EnregistrerDiffusion's default.
    /// </summary>
    public RetourAvecErreur EnregistrerDossierDiffusion(string nomDossier, string nomParent, GroupePersistantBinaire groupe, EnumTypeStockageFichier typeStockageMySystem = EnumTypeStockageFichier.XML)
    {
        // Optional arguments are filled in at the call site. The request therefore always carries
        // an explicit storage type, XML when omitted, converted through ToProto.
        var response = persistanceClient.EnregistrerDossierDiffusion(new EnregistrerDossierDiffusionRequest
        {
            NomDossier = nomDossier,
            NomParent = nomParent,
            Groupe = groupe.ToProto(),
            TypeStockageFichier = typeStockageMySystem.ToProto()
        });
        return response.ToRetour();
    }

    public RetourAvecErreur RenommerDiffusion(string nouveauNomDiffusion, string ancienNomDiffusion, string nomDossier, bool isDossier, string identifiant, Jeton jeton)
    {
        // Old and new names are sent together with the folder, the isDossier flag and the
        // identifier, so one RPC carries the whole rename.
        var response = persistanceClient.RenommerDiffusion(new RenommerDiffusionRequest
        {
            NouveauNomDiffusion = nouveauNomDiffusion,
            AncienNomDiffusion = ancienNomDiffusion,
            NomDossier = nomDossier,
            IsDossier = isDossier,
            Identifiant = identifiant,
            Jeton = jeton.ToProto()
        });
        return response.ToRetour();
    }

    public RetourAvecErreur SupprimerModele(string identifiant, string idParent, string nomDossier, string nomModele, int niveauHeritage, Jeton jetonModificateur, bool isSupprimerDonnees)
    {
        // isSupprimerDonnees is forwarded unchanged with the inheritance level. Whether data
        // beyond the model entry is removed is decided by what the server does with that flag.
        var response = persistanceClient.SupprimerModele(new SupprimerModeleRequest
        {
            Identifiant = identifiant,
            IdParent = idParent,
            NomDossier = nomDossier,
            NomModele = nomModele,
            NiveauHeritage = niveauHeritage,
            Jeton = jetonModificateur.ToProto(),
            IsSupprimerDonnees = isSupprimerDonnees
        });
        return response.ToRetour();
    }

    public RetourAvecErreur SupprimerDossier(string identifiant, string idParent, string nomDossierParent, string nomDossier, Jeton jetonModificateur)
    {
        // Folder deletion carries both the identifier and the parent's identifier and name. All
        // four strings must be non-null for the request to be built.
        var response = persistanceClient.SupprimerDossier(new SupprimerDossierRequest
        {
            Identifiant = identifiant,
            IdParent = idParent,
            NomDossierParent = nomDossierParent,
            NomDossier = nomDossier,
            Jeton = jetonModificateur.ToProto()
        });
        return response.ToRetour();
    }

    public RetourAvecErreur SupprimerConnexion(string identifiant, string idParent, string nomDossierParent, string nomConnexion, Jeton jetonModificateur)
    {
        // Built like SupprimerDossier, with the connection's name in place of the folder's. The
        // token is the only converted value.
        var response = persistanceClient.SupprimerConnexion(new SupprimerConnexionRequest
        {
            Identifiant = identifiant,
            IdParent = idParent,
            NomDossierParent = nomDossierParent,
            NomConnexion = nomConnexion,
            Jeton = jetonModificateur.ToProto()
        });
        return response.ToRetour();
    }
}
