#pragma warning disable 0414, 1591
#region Designer generated code

using grpc = global::Grpc.Core;

namespace TelbeZa.RPC {
  /// <summary>
  ///Service interface vers PersistanceMySystem
  /// </summary>
  public static partial class PersistanceMySystemService
  {
    /// <summary>
    /// The full service name forms the first segment of every call path
    /// ("/TelbeZa.RPC.PersistanceMySystemService/GetVersion"). It must match the server's declared
    /// package and service exactly, or every call fails as unimplemented. It is declared before the
    /// marshallers and methods because static field initializers run in textual order, and the
    /// methods read it while being built.
    /// </summary>
    static readonly string serviceName = "TelbeZa.RPC.PersistanceMySystemService";

    /// <summary>
    /// Every marshaller below has this shape: the Serialize method group writes the outgoing
    /// message, and the lambda passes the incoming context and the message type's static Parser to
    /// Deserialize. Parser is read inside the lambda, so it is fetched each time a message is
    /// decoded, not when the field is built. This marshaller serves all 34 descriptors whose
    /// request is TelbeZa.RPC.Empty, the Empty declared in this namespace. A change to that
    /// message's layout therefore reaches all 34 calls at once.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.Empty> emptyMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.Empty.Parser));
    /// <summary>
    /// Used only as the reply side of GetVersion. Like every field here it has no access modifier,
    /// so it is private to PersistanceMySystemService. The declared Marshaller&lt;T&gt; must agree
    /// with what the lambda returns for that Parser, so a field paired with another type's Parser
    /// does not type-check.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.GetVersionResponse> getVersionResponseMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.GetVersionResponse.Parser));
    /// <summary>
    /// Request side of the call whose wire name is InitialiserFichierPersistanceMySystem. The field
    /// and descriptor names drop the PersistanceMySystem suffix, but only the wire string reaches
    /// the server.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.InitialiserFichierRequest> initialiserFichierRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.InitialiserFichierRequest.Parser));
    /// <summary>
    /// The most widely shared reply marshaller. Every Enregistrer and Renommer call, every
    /// Supprimer call except SupprimerProgrammeToProgrammation, all eight JetonProto calls and six
    /// Empty-request calls decode through it. IsFichierExiste, IsCheminValide and
    /// IsConsoFichierExiste also reply with this type rather than RetourBoolProto, so their answer
    /// is read from this message.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.RetourAvecErreurProto> retourAvecErreurProtoMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.RetourAvecErreurProto.Parser));
    /// <summary>
    /// Request side of InitialiserPersistanceMySystem. Its reply goes through the same
    /// RetourAvecErreurProto marshaller as InitialiserFichierPersistanceMySystem, so both
    /// initialisation calls decode their results identically.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.InitialiserPersistanceMySystemRequest> initialiserPersistanceMySystemRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.InitialiserPersistanceMySystemRequest.Parser));
    /// <summary>
    /// Decodes the messages of the only server-streaming call, LierPersistanceMySystemToDynContext.
    /// Unlike a unary reply marshaller, it may run many times on one call, once per message the
    /// server pushes, so any per-message cost inside Deserialize repeats for the whole life of that
    /// stream.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.CallBackResponsePersistanceMySystem> callBackResponsePersistanceMySystemMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.CallBackResponsePersistanceMySystem.Parser));
    /// <summary>
    /// Used only by ChargerProjet. Each Charger call that selects what to fetch has its own request
    /// type like this one, while the Charger calls that send Empty share emptyMarshaller.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.ChargerProjetRequest> chargerProjetRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.ChargerProjetRequest.Parser));
    /// <summary>
    /// Reply marshaller shared by 22 descriptors, and every one of them has a wire name starting
    /// with Charger. Nine of those send Empty, among them ChargerOwner, ChargerProprietes and
    /// ChargerTokensOAuth. A change to RetourGroupePersistantBinaireProto or to how Deserialize
    /// reads it reaches all 22 calls together.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.RetourGroupePersistantBinaireProto> retourGroupePersistantBinaireProtoMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.RetourGroupePersistantBinaireProto.Parser));
    /// <summary>
    /// Request side of ChargerConnexion. Each of the Charger, Enregistrer, Supprimer and Renommer
    /// Connexion calls has a request type of its own, so their marshallers are not interchangeable.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.ChargerConnexionRequest> chargerConnexionRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.ChargerConnexionRequest.Parser));
    /// <summary>
    /// Request side of ChargerDictionnaire, whose reply is the list form below rather than the
    /// single-group form used by ChargerProjet and ChargerModele.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.ChargerDictionnaireRequest> chargerDictionnaireRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.ChargerDictionnaireRequest.Parser));
    /// <summary>
    /// List form of the persisted group reply, used by exactly four descriptors:
    /// ChargerDictionnaire, ChargerGroupes, ListerFichiersServeur and ListerDossiersDashboards.
    /// ChargerUtilisateurs, by contrast, replies with the single-group type, so a caller cannot
    /// swap one reply parser for the other.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.RetourListeGroupePersistantBinaireProto> retourListeGroupePersistantBinaireProtoMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.RetourListeGroupePersistantBinaireProto.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.ChargerModeleRequest> chargerModeleRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.ChargerModeleRequest.Parser));
    /// <summary>
    /// Request side of ChargerTableCorrespondance. Five TableCorrespondance calls carry their own
    /// request types (Charger, Enregistrer, Supprimer, Ajouter, Renommer), while the lock pair for
    /// the same stem sends JetonProto.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.ChargerTableCorrespondanceRequest> chargerTableCorrespondanceRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.ChargerTableCorrespondanceRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.ChargerDiffusionRequest> chargerDiffusionRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.ChargerDiffusionRequest.Parser));
    /// <summary>
    /// Request side of the call whose wire name is ChargerUtilisateurOuGroupeBy. The By suffix
    /// appears only in the wire string, not in this type or field name.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.ChargerUtilisateurOuGroupeRequest> chargerUtilisateurOuGroupeRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.ChargerUtilisateurOuGroupeRequest.Parser));
    /// <summary>
    /// Request side of ChargerGroupes, whose reply is the list type, unlike ChargerUtilisateurs,
    /// which replies with a single group.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.ChargerGroupesRequest> chargerGroupesRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.ChargerGroupesRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.ChargerUtilisateursRequest> chargerUtilisateursRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.ChargerUtilisateursRequest.Parser));
    /// <summary>
    /// Despite the Charger prefix, this type is only ever a reply.
    /// ChargerLanguesInternationalisation sends Empty and is the one descriptor that decodes
    /// through this marshaller.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.ChargerLanguesInternationalisationResponse> chargerLanguesInternationalisationResponseMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.ChargerLanguesInternationalisationResponse.Parser));
    /// <summary>
    /// Request side of ChargerTraductionProjet. Unlike ChargerLanguesInternationalisation, that
    /// call takes a request and replies with the shared group type.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.ChargerTraductionProjetRequest> chargerTraductionProjetRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.ChargerTraductionProjetRequest.Parser));
    /// <summary>
    /// First of the Enregistrer request marshallers. The descriptor using it,
    /// EnregistrerModelManagement, is the save-side partner of the Empty-request
    /// ChargerModelManagement.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.EnregistrerModelManagementRequest> enregistrerModelManagementRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.EnregistrerModelManagementRequest.Parser));
    /// <summary>
    /// Request side of EnregistrerProjectDictionnaire. The wire name spells Project, whereas the
    /// load side is simply ChargerDictionnaire, so the two are found by different strings.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.EnregistrerProjectDictionnaireRequest> enregistrerProjectDictionnaireRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.EnregistrerProjectDictionnaireRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.EnregistrerProjectInternationalisationRequest> enregistrerProjectInternationalisationRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.EnregistrerProjectInternationalisationRequest.Parser));
    /// <summary>
    /// Request side of EnregistrerProjectInf. The Inf stem appears nowhere else in this file, so
    /// this call has no matching Charger descriptor here.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.EnregistrerProjectInfRequest> enregistrerProjectInfRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.EnregistrerProjectInfRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.EnregistrerConnexionRequest> enregistrerConnexionRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.EnregistrerConnexionRequest.Parser));
    /// <summary>
    /// Request side of EnregistrerModele. EnregistrerInfoETLModele, on the next line, has a
    /// separate request type and descriptor, and nothing in this file ties the two calls together
    /// or orders them.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.EnregistrerModeleRequest> enregistrerModeleRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.EnregistrerModeleRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.EnregistrerInfoETLModeleRequest> enregistrerInfoETLModeleRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.EnregistrerInfoETLModeleRequest.Parser));
    /// <summary>
    /// Request side of EnregistrerUtilisateurs. One save message covers what ChargerUtilisateurs,
    /// ChargerGroupes and ChargerUtilisateurOuGroupeBy read back on the load side through three
    /// different descriptors.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.EnregistrerUtilisateursRequest> enregistrerUtilisateursRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.EnregistrerUtilisateursRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.EnregistrerDossierRequest> enregistrerDossierRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.EnregistrerDossierRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.EnregistrerTableCorrespondanceRequest> enregistrerTableCorrespondanceRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.EnregistrerTableCorrespondanceRequest.Parser));
    /// <summary>
    /// Request side of EnregistrerDiffusion. The next two marshallers cover
    /// EnregistrerInfoExpeditionDiffusion and EnregistrerDossierDiffusion, each with its own
    /// request type, and all three replies decode through RetourAvecErreurProto.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.EnregistrerDiffusionRequest> enregistrerDiffusionRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.EnregistrerDiffusionRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.EnregistrerInfoExpeditionDiffusionRequest> enregistrerInfoExpeditionDiffusionRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.EnregistrerInfoExpeditionDiffusionRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.EnregistrerDossierDiffusionRequest> enregistrerDossierDiffusionRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.EnregistrerDossierDiffusionRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.RenommerDiffusionRequest> renommerDiffusionRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.RenommerDiffusionRequest.Parser));
    /// <summary>
    /// First of the Supprimer request marshallers. Each Supprimer call carries its own request
    /// type, so a removal request cannot be sent on the wrong descriptor without a compile error.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.SupprimerModeleRequest> supprimerModeleRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.SupprimerModeleRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.SupprimerDossierRequest> supprimerDossierRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.SupprimerDossierRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.SupprimerConnexionRequest> supprimerConnexionRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.SupprimerConnexionRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.SupprimerDiffusionRequest> supprimerDiffusionRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.SupprimerDiffusionRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.SupprimerTableCorrespondanceRequest> supprimerTableCorrespondanceRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.SupprimerTableCorrespondanceRequest.Parser));
    /// <summary>
    /// Request side of AjouterTableCorrespondance. This call is distinct from
    /// EnregistrerTableCorrespondance even though both reply with RetourAvecErreurProto.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.AjouterTableCorrespondanceRequest> ajouterTableCorrespondanceRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.AjouterTableCorrespondanceRequest.Parser));
    /// <summary>
    /// Request side of SupprimerFichierSource. The source-file calls DeplacerFichierSource,
    /// ExporterFichierSource and ImporterFichierSource each have their own request types further
    /// down.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.SupprimerFichierSourceRequest> supprimerFichierSourceRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.SupprimerFichierSourceRequest.Parser));
    /// <summary>
    /// Request side of EnregistrerServeursFTP. This file holds no Charger descriptor with a
    /// matching FTP stem.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.EnregistrerServeursFTPRequest> enregistrerServeursFTPRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.EnregistrerServeursFTPRequest.Parser));
    /// <summary>
    /// Request side of ChargerEmailErreurParDefaut. Unlike ChargerIdentifiantParDefaut,
    /// ChargerProprietesOneDrive and ChargerTokensOAuth, which send Empty, this load carries a
    /// request message of its own.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.ChargerEmailErreurParDefautRequest> chargerEmailErreurParDefautRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.ChargerEmailErreurParDefautRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.EnregistrerEmailErreurParDefautRequest> enregistrerEmailErreurParDefautRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.EnregistrerEmailErreurParDefautRequest.Parser));
    /// <summary>
    /// Request side of the call whose wire name is EnregistrerIdentifiantParDefaut, the partner of
    /// the Empty-request ChargerIdentifiantParDefaut. The message type says IdentifiantConnexion,
    /// but only the wire string is matched by the server.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.EnregistrerIdentifiantConnexionRequest> enregistrerIdentifiantConnexionRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.EnregistrerIdentifiantConnexionRequest.Parser));
    /// <summary>
    /// Request side of EnregistrerProprietesOneDrives, with a plural wire name. Its load side is
    /// spelt ChargerProprietesOneDrive in the singular.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.EnregistrerProprietesOneDrivesRequest> enregistrerProprietesOneDrivesRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.EnregistrerProprietesOneDrivesRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.EnregistrerTokensOAuthRequest> enregistrerTokensOAuthRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.EnregistrerTokensOAuthRequest.Parser));
    /// <summary>
    /// Reply marshaller for exactly two descriptors: RecupererClefChiffrementCenter, which sends
    /// Empty, and DeplacerFichierSource. No other call replies with RetourStringProto.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.RetourStringProto> retourStringProtoMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.RetourStringProto.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.EnregistrerProprietesCenterRequest> enregistrerProprietesCenterRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.EnregistrerProprietesCenterRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.RenommerModeleRequest> renommerModeleRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.RenommerModeleRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.RenommerConnexionRequest> renommerConnexionRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.RenommerConnexionRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.RenommerDossierRequest> renommerDossierRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.RenommerDossierRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.RenommerTableCorrespondanceRequest> renommerTableCorrespondanceRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.RenommerTableCorrespondanceRequest.Parser));
    /// <summary>
    /// Request marshaller for eight descriptors that differ only in wire name: the Verrouiller and
    /// Deverrouiller pairs for TableCorrespondance, GestionETL, ItemsProjet and
    /// EmailSiErreurParDefautMessenger. All eight send JetonProto and receive
    /// RetourAvecErreurProto, so the compiler cannot catch two of their names being swapped.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.JetonProto> jetonProtoMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.JetonProto.Parser));
    /// <summary>
    /// Each of the four JetonProto pair stems has its own Empty-request status query with a
    /// distinct reply type. This one belongs to IsTablesCorrespondancesVerrouilled, and the next
    /// field belongs to IsGestionETLVerrouilled.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.IsTablesCorrespondancesVerrouilledResponse> isTablesCorrespondancesVerrouilledResponseMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.IsTablesCorrespondancesVerrouilledResponse.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.IsGestionETLVerrouilledResponse> isGestionETLVerrouilledResponseMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.IsGestionETLVerrouilledResponse.Parser));
    /// <summary>
    /// The four EcrireLog…CSV calls each carry a distinct request type (Expedition,
    /// ExpeditionError, ETL, ETLError), and all four reply through RetourAvecErreurProto. Mixing
    /// two of their requests is therefore a type error rather than a silent misroute.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.EcrireLogExpeditionCSVRequest> ecrireLogExpeditionCSVRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.EcrireLogExpeditionCSVRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.EcrireLogExpeditionErrorCSVRequest> ecrireLogExpeditionErrorCSVRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.EcrireLogExpeditionErrorCSVRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.EcrireLogETLCSVRequest> ecrireLogETLCSVRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.EcrireLogETLCSVRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.EcrireLogETLErrorCSVRequest> ecrireLogETLErrorCSVRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.EcrireLogETLErrorCSVRequest.Parser));
    /// <summary>
    /// Request side of ViderJournal. It is kept separate from the Get…FromLog queries that follow,
    /// which reply with list types rather than RetourAvecErreurProto.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.ViderJournalRequest> viderJournalRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.ViderJournalRequest.Parser));
    /// <summary>
    /// Request side of GetHistoriqueLancementsFromLog. That call and
    /// GethistoriqueLancementProgrammationFromLog take different requests but decode replies
    /// through the same RetourListeLogHistoriqueLancementProto marshaller.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.GetHistoriqueLancementsFromLogRequest> getHistoriqueLancementsFromLogRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.GetHistoriqueLancementsFromLogRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.RetourListeLogHistoriqueLancementProto> retourListeLogHistoriqueLancementProtoMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.RetourListeLogHistoriqueLancementProto.Parser));
    /// <summary>
    /// The field name capitalises Historique, but the message type and the wire name
    /// GethistoriqueLancementProgrammationFromLog use a lower-case h. gRPC method paths are
    /// case-sensitive, so the wire string has to stay exactly as the server declares it.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.GethistoriqueLancementProgrammationFromLogRequest> getHistoriqueLancementProgrammationFromLogRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.GethistoriqueLancementProgrammationFromLogRequest.Parser));
    /// <summary>
    /// Request side of GetDetailsFromLog. Its reply is RetourListeLogDetailProto, while
    /// GetDetailErreursOfObjetFromLog has a separate request and RetourListeLogDetailErreurProto
    /// reply, so the two detail queries do not share parsers.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.GetDetailsFromLogRequest> getDetailsFromLogRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.GetDetailsFromLogRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.RetourListeLogDetailProto> retourListeLogDetailProtoMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.RetourListeLogDetailProto.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.GetDetailErreursOfObjetFromLogRequest> getDetailErreursOfObjetFromLogRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.GetDetailErreursOfObjetFromLogRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.RetourListeLogDetailErreurProto> retourListeLogDetailErreurProtoMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.RetourListeLogDetailErreurProto.Parser));
    /// <summary>
    /// Request side of DeplacerFichierSource, which replies with RetourStringProto rather than
    /// RetourAvecErreurProto, unlike the neighbouring file and folder calls.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.DeplacerFichierSourceRequest> deplacerFichierSourceRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.DeplacerFichierSourceRequest.Parser));
    /// <summary>
    /// Request side of the call whose wire name is spelt RenomerDossierConfigurationSourceModele,
    /// with one m. That spelling differs from every Renommer… descriptor, so a search for Renommer
    /// will not find it.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.RenomerDossierConfigurationSourceModeleRequest> renomerDossierConfigurationSourceModeleRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.RenomerDossierConfigurationSourceModeleRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.ExporterFichierSourceRequest> exporterFichierSourceRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.ExporterFichierSourceRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.ImporterFichierSourceRequest> importerFichierSourceRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.ImporterFichierSourceRequest.Parser));
    /// <summary>
    /// Request side of EnregistrerETL. EnregistrerETLExecution, next, is a distinct call with its
    /// own request type, as are the programmation pair further down.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.EnregistrerETLRequest> enregistrerETLRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.EnregistrerETLRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.EnregistrerETLExecutionRequest> enregistrerETLExecutionRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.EnregistrerETLExecutionRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.ChargerETLRequest> chargerETLRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.ChargerETLRequest.Parser));
    /// <summary>
    /// RecupererNomsETLs, RecupererNomsProgrammations and RecupererNomsAttributs each send Empty
    /// and each have their own reply type. These three reply marshallers are not interchangeable
    /// even though the calls look alike.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.RecupererNomsETLsResponse> recupererNomsETLsResponseMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.RecupererNomsETLsResponse.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.SupprimerETLRequest> supprimerETLRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.SupprimerETLRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.RenommerETLRequest> renommerETLRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.RenommerETLRequest.Parser));
    /// <summary>
    /// Request side of EnregistrerProgrammation. Like the ETL calls, Programmation has separate
    /// save, execution-save, rename, load, name-list and delete descriptors, each with its own
    /// message types.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.EnregistrerProgrammationRequest> enregistrerProgrammationRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.EnregistrerProgrammationRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.EnregistrerProgrammationExecutionRequest> enregistrerProgrammationExecutionRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.EnregistrerProgrammationExecutionRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.RenommerProgrammationRequest> renommerProgrammationRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.RenommerProgrammationRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.ChargerProgrammationRequest> chargerProgrammationRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.ChargerProgrammationRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.RecupererNomsProgrammationsResponse> recupererNomsProgrammationsResponseMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.RecupererNomsProgrammationsResponse.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.SupprimerProgrammationRequest> supprimerProgrammationRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.SupprimerProgrammationRequest.Parser));
    /// <summary>
    /// Request side of AjouterItemProjet. The item calls VerrouillerItem, DeverrouillerItem and
    /// RenommerItem that follow carry their own request types, unlike the whole-project lock pair
    /// that sends JetonProto.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.AjouterItemProjetRequest> ajouterItemProjetRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.AjouterItemProjetRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.VerrouillerItemRequest> verrouillerItemRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.VerrouillerItemRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.DeverrouillerItemRequest> deverrouillerItemRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.DeverrouillerItemRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.RenommerItemRequest> renommerItemRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.RenommerItemRequest.Parser));
    /// <summary>
    /// The field name drops the Get prefix of GetItemsProjetVerrouilledCollaboratifResponse. It is
    /// the reply side of GetItemsProjetVerrouilledCollaboratif, which sends Empty.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.GetItemsProjetVerrouilledCollaboratifResponse> itemsProjetVerrouilledCollaboratifResponseMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.GetItemsProjetVerrouilledCollaboratifResponse.Parser));
    /// <summary>
    /// Request side of GetVerrouilleursCollaboratif, the one collaborative query that sends a
    /// request of its own, with a matching dedicated response type on the next line.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.GetVerrouilleursCollaboratifRequest> getVerrouilleursCollaboratifRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.GetVerrouilleursCollaboratifRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.GetVerrouilleursCollaboratifResponse> getVerrouilleursCollaboratifResponseMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.GetVerrouilleursCollaboratifResponse.Parser));
    /// <summary>
    /// The message type spells Publied, while the descriptor's wire name is
    /// IsModelesPublishedVerrouilled. Type names and wire names are matched separately, so changing
    /// either spelling to agree with the other is not a local edit.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.IsModelesPubliedVerrouilledResponse> isModelesPubliedVerrouilledResponseMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.IsModelesPubliedVerrouilledResponse.Parser));
    /// <summary>
    /// IsFichierExiste, IsCheminValide and IsConsoFichierExiste each have a request type of their
    /// own. All three reply through RetourAvecErreurProto, not RetourBoolProto.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.IsFichierExisteRequest> isFichierExisteRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.IsFichierExisteRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.IsCheminValideRequest> isCheminValideRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.IsCheminValideRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.IsConsoFichierExisteRequest> isConsoFichierExisteRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.IsConsoFichierExisteRequest.Parser));
    /// <summary>
    /// Request side of ListerFichiersServeur. It and ListerDossiersDashboards, next, are the two
    /// listing calls, and both reply with the list form of the group message.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.ListerFichiersServeurRequest> listerFichiersServeurRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.ListerFichiersServeurRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.ListerDossiersDashboardsRequest> listerDossiersDashboardsRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.ListerDossiersDashboardsRequest.Parser));
    /// <summary>
    /// Reply marshaller for five descriptors: CheckIsDashboardsVerrouilled and GetIsAuditActived,
    /// which send Empty, and AjouterProgrammeToProgrammation, SupprimerProgrammeToProgrammation and
    /// IsEnErreurEtDejaDeclareeNonSignalee.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.RetourBoolProto> retourBoolProtoMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.RetourBoolProto.Parser));
    /// <summary>
    /// RetrouverAlertes has a dedicated request and response pair, while RetrouverAlertesSignalees,
    /// further down, sends NomProjetProtoRequest and replies with RetourAvecListErreurProto.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.RetrouverAlertesRequest> retrouverAlertesRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.RetrouverAlertesRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.RetrouverAlertesResponse> retrouverAlertesResponseMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.RetrouverAlertesResponse.Parser));
    /// <summary>
    /// Request side of TesterAlerte, which replies through RetourAvecErreurProto rather than the
    /// RetrouverAlertesResponse type above.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.TesterAlerteRequest> testerAlerteRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.TesterAlerteRequest.Parser));
    /// <summary>
    /// Reply type for GetVersionProjet. It is distinct from GetVersionResponse, so the two version
    /// calls decode different messages even though both send Empty.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.GetVersionProjetResponse> getVersionProjetResponseMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.GetVersionProjetResponse.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.CopierFichiersDonneesPourModeleFichierRequest> copierFichiersDonneesPourModeleFichierRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.CopierFichiersDonneesPourModeleFichierRequest.Parser));
    /// <summary>
    /// Request side of AjouterDiffusionPersistanceMySystem. This call is distinct from
    /// EnregistrerDiffusion, and each has its own request message.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.AjouterDiffusionPersistanceMySystemRequest> ajouterDiffusionPersistanceMySystemRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.AjouterDiffusionPersistanceMySystemRequest.Parser));
    /// <summary>
    /// Diffusion and Dashboard locks carry their own request types, unlike the four JetonProto
    /// pairs. Their four marshallers, here through the Dashboard unlock, are therefore each used by
    /// exactly one descriptor.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.VerrouillerDiffusionRequest> verrouillerDiffusionRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.VerrouillerDiffusionRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.DeverrouillerDiffusionRequest> deverrouillerDiffusionRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.DeverrouillerDiffusionRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.VerrouillerDashboardRequest> verrouillerDashboardRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.VerrouillerDashboardRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.DeverrouillerDashboardRequest> deverrouillerDashboardRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.DeverrouillerDashboardRequest.Parser));
    /// <summary>
    /// Reply side of GetDiffusionsVerrouilled, which sends Empty. GetDashboardsVerrouilled has its
    /// own reply type on the next line, separate from the RetourBoolProto that
    /// CheckIsDashboardsVerrouilled returns.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.GetDiffusionsVerrouilledResponse> getDiffusionsVerrouilledResponseMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.GetDiffusionsVerrouilledResponse.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.GetDashboardsVerrouilledResponse> getDashboardsVerrouilledResponseMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.GetDashboardsVerrouilledResponse.Parser));
    /// <summary>
    /// GetDashboardsModified is the only dashboard query here with a dedicated request and response
    /// pair.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.GetDashboardsModifiedRequest> getDashboardsModifiedRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.GetDashboardsModifiedRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.GetDashboardsModifiedResponse> getDashboardsModifiedResponseMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.GetDashboardsModifiedResponse.Parser));
    /// <summary>
    /// Request side of NotifierServeurSMTP, which replies through RetourAvecErreurProto.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.NotifierServeurSMTPRequest> notifierServeurSMTPRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.NotifierServeurSMTPRequest.Parser));
    /// <summary>
    /// Reply type of IsEmailSiErreurParDefautMessengerVerrouilled. The message type name omits
    /// ParDefaut, which appears only in the wire string.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.IsEmailSiErreurMessengerVerrouilledResponse> isEmailSiErreurMessengerVerrouilledResponseMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.IsEmailSiErreurMessengerVerrouilledResponse.Parser));
    /// <summary>
    /// Request side of LogUndoRedo, which shares the common RetourAvecErreurProto reply.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.LogUndoRedoRequest> logUndoRedoRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.LogUndoRedoRequest.Parser));
    /// <summary>
    /// AjouterProgrammeToProgrammation and SupprimerProgrammeToProgrammation reply with
    /// RetourBoolProto. That sets them apart from the other Ajouter and Supprimer calls, which use
    /// RetourAvecErreurProto.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.AjouterProgrammeToProgrammationRequest> ajouterProgrammeToProgrammationRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.AjouterProgrammeToProgrammationRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.SupprimerProgrammeToProgrammationRequest> supprimerProgrammeToProgrammationRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.SupprimerProgrammeToProgrammationRequest.Parser));
    /// <summary>
    /// Request side of ChargerDashboard. The dashboard save, folder save, delete, folder delete,
    /// rename, move, folder move and id update calls below each have their own request marshaller.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.ChargerDashboardRequest> chargerDashboardRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.ChargerDashboardRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.EnregistrerDashboardRequest> enregistrerDashboardRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.EnregistrerDashboardRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.EnregistrerDashboardDossierRequest> enregistrerDashboardDossierRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.EnregistrerDashboardDossierRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.SupprimerDashboardRequest> supprimerDashboardRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.SupprimerDashboardRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.SupprimerDashboardDossierRequest> supprimerDashboardDossierRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.SupprimerDashboardDossierRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.RenommerDashboardRequest> renommerDashboardRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.RenommerDashboardRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.DeplacerDashboardRequest> deplacerDashboardRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.DeplacerDashboardRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.DeplacerDossierDashboardRequest> deplacerDossierDashboardRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.DeplacerDossierDashboardRequest.Parser));
    /// <summary>
    /// Request side of MettreAJourIdDashboard, the last of the dashboard request types.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.MettreAJourIdDashboardRequest> mettreAJourIdDashboardRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.MettreAJourIdDashboardRequest.Parser));
    /// <summary>
    /// Request marshaller shared by four descriptors: RetrouverAlertesSignalees,
    /// DeclarerAlerteNonSignalee, DeclarerAlerteEnErreurEtNonSignalee and
    /// IsEnErreurEtDejaDeclareeNonSignalee. Their replies come in three different types, so the
    /// reply marshaller, not the request, tells these calls apart by type.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.NomProjetProtoRequest> nomProjetProtoRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.NomProjetProtoRequest.Parser));
    /// <summary>
    /// Used only by RetrouverAlertesSignalees, the one call whose reply is
    /// RetourAvecListErreurProto.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.RetourAvecListErreurProto> retourAvecListErreurProtoMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.RetourAvecListErreurProto.Parser));
    /// <summary>
    /// Request side of EnregistrerAttribut. The attribute family also includes ChargerAttributs
    /// (Empty request), ChargerAttribut (own request) and RecupererNomsAttributs (Empty request,
    /// own reply type).
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.EnregistrerAttributRequest> enregistrerAttributRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.EnregistrerAttributRequest.Parser));
    /// <summary>
    /// ExporterFichierDiffused and ImporterFichierDiffused mirror the FichierSource export and
    /// import calls, each with its own request type and a RetourAvecErreurProto reply.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.ExporterFichierDiffusedRequest> exporterFichierDiffusedRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.ExporterFichierDiffusedRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.ImporterFichierDiffusedRequest> importerFichierDiffusedRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.ImporterFichierDiffusedRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.RecupererNomsAttributsResponse> recupererNomsAttributsResponseMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.RecupererNomsAttributsResponse.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.ChargerAttributRequest> chargerAttributRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.ChargerAttributRequest.Parser));
    /// <summary>
    /// SetIsAuditActived and SetAuditDureeConservationEnJours carry request types. Their getters
    /// send Empty and reply with RetourBoolProto and RetourIntProto.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.SetIsAuditActivedRequest> setIsAuditActivedRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.SetIsAuditActivedRequest.Parser));
    /// <summary>
    /// Used only by GetAuditDureeConservationEnJours, the one descriptor replying with
    /// RetourIntProto.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.RetourIntProto> retourIntProtoMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.RetourIntProto.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.SetAuditDureeConservationEnJoursRequest> setAuditDureeConservationEnJoursRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.SetAuditDureeConservationEnJoursRequest.Parser));
    /// <summary>
    /// The three EnregistrerAudit… calls (Champ, DiffusionProgrammation, Dashboard) each carry
    /// their own request type and share the RetourAvecErreurProto reply.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.EnregistrerAuditChampRequest> enregistrerAuditChampRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.EnregistrerAuditChampRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.EnregistrerAuditDiffusionProgrammationRequest> enregistrerAuditDiffusionProgrammationRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.EnregistrerAuditDiffusionProgrammationRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.EnregistrerAuditDashboardRequest> enregistrerAuditDashboardRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.EnregistrerAuditDashboardRequest.Parser));
    /// <summary>
    /// The three GetImpactEtDependance… calls (ItemsImpacted, Detail, Modeles) each have a
    /// dedicated request and response pair. None of their six marshallers is shared with another
    /// descriptor.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.GetImpactEtDependanceItemsImpactedRequest> getImpactEtDependanceItemsImpactedRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.GetImpactEtDependanceItemsImpactedRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.GetImpactEtDependanceItemsImpactedResponse> getImpactEtDependanceItemsImpactedResponseMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.GetImpactEtDependanceItemsImpactedResponse.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.GetImpactEtDependanceDetailRequest> getImpactEtDependanceDetailRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.GetImpactEtDependanceDetailRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.GetImpactEtDependanceDetailResponse> getImpactEtDependanceDetailResponseMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.GetImpactEtDependanceDetailResponse.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.GetImpactEtDependanceModelesRequest> getImpactEtDependanceModelesRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.GetImpactEtDependanceModelesRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.GetImpactEtDependanceModelesResponse> getImpactEtDependanceModelesResponseMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.GetImpactEtDependanceModelesResponse.Parser));
    /// <summary>
    /// DeclarerFinImportExtension and DeclarerFinSuppressionExtension carry request types, while
    /// OnFinImportExtensionsChangement sends Empty. All three reply through RetourAvecErreurProto.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.DeclarerFinImportExtensionRequest> declarerFinImportExtensionRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.DeclarerFinImportExtensionRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.DeclarerFinSuppressionExtensionRequest> declarerFinSuppressionExtensionRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.DeclarerFinSuppressionExtensionRequest.Parser));
    /// <summary>
    /// This request type is sent by the call named EnregistrerPaletteProjet, singular on the wire.
    /// ChargerPalettesProjetResponse, next, is the reply of RecupererPalettesProjet, so neither
    /// wire name matches its message name.
    /// </summary>
    static readonly grpc::Marshaller<global::TelbeZa.RPC.EnregistrerPalettesProjetProtoRequest> enregistrerPalettesProjetProtoRequestMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.EnregistrerPalettesProjetProtoRequest.Parser));
    static readonly grpc::Marshaller<global::TelbeZa.RPC.ChargerPalettesProjetResponse> chargerPalettesProjetResponseMarshaller = grpc::Marshallers.Create(Serialize, context => Deserialize(context, global::TelbeZa.RPC.ChargerPalettesProjetResponse.Parser));

    /// <summary>
    /// Constructor arguments run in a fixed order: call kind, service name, wire name, request
    /// marshaller, response marshaller. The marshaller parameters are typed
    /// Marshaller&lt;TRequest&gt; and Marshaller&lt;TResponse&gt;, so swapping them does not
    /// compile. Unary means one Empty goes out and one GetVersionResponse comes back.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.GetVersionResponse> getVersionMethod = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.GetVersionResponse>(
        grpc::MethodType.Unary,
        serviceName,
        "GetVersion",
        emptyMarshaller,
        getVersionResponseMarshaller);

    /// <summary>
    /// The wire name InitialiserFichierPersistanceMySystem is longer than the field name. The
    /// server is matched on the string, so renaming the field is free but editing the string is
    /// not.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.InitialiserFichierRequest, global::TelbeZa.RPC.RetourAvecErreurProto> initialiserFichierMethod = new grpc::Method<global::TelbeZa.RPC.InitialiserFichierRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "InitialiserFichierPersistanceMySystem",
        initialiserFichierRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Shares its reply type with the previous descriptor but has its own request type, so the two
    /// initialisation calls cannot be confused at compile time.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.InitialiserPersistanceMySystemRequest, global::TelbeZa.RPC.RetourAvecErreurProto> initialiserPersistanceMySystemMethod = new grpc::Method<global::TelbeZa.RPC.InitialiserPersistanceMySystemRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "InitialiserPersistanceMySystem",
        initialiserPersistanceMySystemRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// The only ServerStreaming descriptor. One Empty is sent, then the server may push any number
    /// of CallBackResponsePersistanceMySystem messages, none included, until it ends the call or
    /// the client cancels. The wire name LierPersistanceMySystemToDynContext shares nothing with
    /// the field name, so it is found only by searching for the string.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.CallBackResponsePersistanceMySystem> callBackPersistanceMySystemMethod = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.CallBackResponsePersistanceMySystem>(
        grpc::MethodType.ServerStreaming,
        serviceName,
        "LierPersistanceMySystemToDynContext",
        emptyMarshaller,
        callBackResponsePersistanceMySystemMarshaller);

    /// <summary>
    /// Field names ending in FromEmptyMethod and a number describe only the type pair. This one is
    /// ChargerTout, reached at "/TelbeZa.RPC.PersistanceMySystemService/ChargerTout". Six
    /// descriptors share Empty → RetourAvecErreurProto, so a mistyped string here still compiles
    /// but reaches a different or nonexistent server method.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourAvecErreurProto> retourAvecErreurFromEmptyMethod1 = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ChargerTout",
        emptyMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Sends a ChargerProjetRequest and decodes a single persisted group. The same reply parser
    /// serves every other Charger… load that returns one group.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.ChargerProjetRequest, global::TelbeZa.RPC.RetourGroupePersistantBinaireProto> chargerProjetMethod = new grpc::Method<global::TelbeZa.RPC.ChargerProjetRequest, global::TelbeZa.RPC.RetourGroupePersistantBinaireProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ChargerProjet",
        chargerProjetRequestMarshaller,
        retourGroupePersistantBinaireProtoMarshaller);

    /// <summary>
    /// ChargerModelManagement is the first of nine Empty → RetourGroupePersistantBinaireProto
    /// descriptors, numbered 1 to 9 in file order. The numbers carry only that order, and
    /// EnregistrerModelManagement is its separate save-side descriptor.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourGroupePersistantBinaireProto> retourGroupeFromEmptyMethod1 = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourGroupePersistantBinaireProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ChargerModelManagement",
        emptyMarshaller,
        retourGroupePersistantBinaireProtoMarshaller);

    /// <summary>
    /// ChargerConnexion selects by its own request type, and its reply shares the group marshaller
    /// with ChargerModele and ChargerProjet.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.ChargerConnexionRequest, global::TelbeZa.RPC.RetourGroupePersistantBinaireProto> chargerConnexionMethod = new grpc::Method<global::TelbeZa.RPC.ChargerConnexionRequest, global::TelbeZa.RPC.RetourGroupePersistantBinaireProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ChargerConnexion",
        chargerConnexionRequestMarshaller,
        retourGroupePersistantBinaireProtoMarshaller);

    /// <summary>
    /// Replies with the list form, not a single group. Code that reads its reply must use
    /// RetourListeGroupePersistantBinaireProto even though its sibling loads return
    /// RetourGroupePersistantBinaireProto.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.ChargerDictionnaireRequest, global::TelbeZa.RPC.RetourListeGroupePersistantBinaireProto> chargerDictionnaireMethod = new grpc::Method<global::TelbeZa.RPC.ChargerDictionnaireRequest, global::TelbeZa.RPC.RetourListeGroupePersistantBinaireProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ChargerDictionnaire",
        chargerDictionnaireRequestMarshaller,
        retourListeGroupePersistantBinaireProtoMarshaller);

    /// <summary>
    /// ChargerModele pairs with EnregistrerModele, SupprimerModele and RenommerModele, each sending
    /// a distinct request type and replying through a different marshaller from this one.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.ChargerModeleRequest, global::TelbeZa.RPC.RetourGroupePersistantBinaireProto> chargerModeleMethod = new grpc::Method<global::TelbeZa.RPC.ChargerModeleRequest, global::TelbeZa.RPC.RetourGroupePersistantBinaireProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ChargerModele",
        chargerModeleRequestMarshaller,
        retourGroupePersistantBinaireProtoMarshaller);

    /// <summary>
    /// Loads one table by its own request type. The lock state of tables is queried separately by
    /// IsTablesCorrespondancesVerrouilled and changed through two JetonProto descriptors.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.ChargerTableCorrespondanceRequest, global::TelbeZa.RPC.RetourGroupePersistantBinaireProto> chargerTableCorrespondanceMethod = new grpc::Method<global::TelbeZa.RPC.ChargerTableCorrespondanceRequest, global::TelbeZa.RPC.RetourGroupePersistantBinaireProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ChargerTableCorrespondance",
        chargerTableCorrespondanceRequestMarshaller,
        retourGroupePersistantBinaireProtoMarshaller);

    /// <summary>
    /// ChargerDiffusion shares the group reply type. The diffusion save, rename, delete, lock and
    /// unlock calls all reply with RetourAvecErreurProto instead.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.ChargerDiffusionRequest, global::TelbeZa.RPC.RetourGroupePersistantBinaireProto> chargerDiffusionMethod = new grpc::Method<global::TelbeZa.RPC.ChargerDiffusionRequest, global::TelbeZa.RPC.RetourGroupePersistantBinaireProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ChargerDiffusion",
        chargerDiffusionRequestMarshaller,
        retourGroupePersistantBinaireProtoMarshaller);

    /// <summary>
    /// Wire name ChargerOwner. It shares its exact type pair with eight other descriptors, so this
    /// string is the only thing that identifies it.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourGroupePersistantBinaireProto> retourGroupeFromEmptyMethod2 = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourGroupePersistantBinaireProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ChargerOwner",
        emptyMarshaller,
        retourGroupePersistantBinaireProtoMarshaller);

    /// <summary>
    /// Reached at "/TelbeZa.RPC.PersistanceMySystemService/ChargerUtilisateurOuGroupeBy", so the
    /// path carries the By suffix that the field name lacks.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.ChargerUtilisateurOuGroupeRequest, global::TelbeZa.RPC.RetourGroupePersistantBinaireProto> chargerUtilisateurOuGroupeMethod = new grpc::Method<global::TelbeZa.RPC.ChargerUtilisateurOuGroupeRequest, global::TelbeZa.RPC.RetourGroupePersistantBinaireProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ChargerUtilisateurOuGroupeBy",
        chargerUtilisateurOuGroupeRequestMarshaller,
        retourGroupePersistantBinaireProtoMarshaller);

    /// <summary>
    /// ChargerGroupes returns the list type, whereas ChargerUtilisateurs, next, returns a single
    /// group. The two loads need different reply parsers even though both concern the same save
    /// call, EnregistrerUtilisateurs.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.ChargerGroupesRequest, global::TelbeZa.RPC.RetourListeGroupePersistantBinaireProto> chargerGroupesMethod = new grpc::Method<global::TelbeZa.RPC.ChargerGroupesRequest, global::TelbeZa.RPC.RetourListeGroupePersistantBinaireProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ChargerGroupes",
        chargerGroupesRequestMarshaller,
        retourListeGroupePersistantBinaireProtoMarshaller);

    /// <summary>
    /// Returns one RetourGroupePersistantBinaireProto rather than a list, with selection carried in
    /// ChargerUtilisateursRequest.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.ChargerUtilisateursRequest, global::TelbeZa.RPC.RetourGroupePersistantBinaireProto> chargerUtilisateursMethod = new grpc::Method<global::TelbeZa.RPC.ChargerUtilisateursRequest, global::TelbeZa.RPC.RetourGroupePersistantBinaireProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ChargerUtilisateurs",
        chargerUtilisateursRequestMarshaller,
        retourGroupePersistantBinaireProtoMarshaller);

    /// <summary>
    /// The one descriptor using ChargerLanguesInternationalisationResponse. It sends Empty, while
    /// the per-project ChargerTraductionProjet sends a request and gets the generic group reply.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.ChargerLanguesInternationalisationResponse> languesInternationalisationMethod = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.ChargerLanguesInternationalisationResponse>(
        grpc::MethodType.Unary,
        serviceName,
        "ChargerLanguesInternationalisation",
        emptyMarshaller,
        chargerLanguesInternationalisationResponseMarshaller);

    /// <summary>
    /// The save partner on the wire is EnregistrerProjectInternationalisation, whose name shares no
    /// stem with ChargerTraductionProjet.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.ChargerTraductionProjetRequest, global::TelbeZa.RPC.RetourGroupePersistantBinaireProto> chargerTraductionProjetMethod = new grpc::Method<global::TelbeZa.RPC.ChargerTraductionProjetRequest, global::TelbeZa.RPC.RetourGroupePersistantBinaireProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ChargerTraductionProjet",
        chargerTraductionProjetRequestMarshaller,
        retourGroupePersistantBinaireProtoMarshaller);

    /// <summary>
    /// Wire name ChargerPeriodeConservation, the third numbered Empty → group descriptor. The audit
    /// retention getter GetAuditDureeConservationEnJours is a separate call that replies with
    /// RetourIntProto.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourGroupePersistantBinaireProto> retourGroupeFromEmptyMethod3 = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourGroupePersistantBinaireProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ChargerPeriodeConservation",
        emptyMarshaller,
        retourGroupePersistantBinaireProtoMarshaller);

    /// <summary>
    /// Save side of ChargerModelManagement. Unlike that load, it sends a request message of its
    /// own.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.EnregistrerModelManagementRequest, global::TelbeZa.RPC.RetourAvecErreurProto> enregistrerModelManagementMethod = new grpc::Method<global::TelbeZa.RPC.EnregistrerModelManagementRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EnregistrerModelManagement",
        enregistrerModelManagementRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// The wire name mixes Project with Dictionnaire and has to match the server character for
    /// character.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.EnregistrerProjectDictionnaireRequest, global::TelbeZa.RPC.RetourAvecErreurProto> enregistrerProjectDictionnaireMethod = new grpc::Method<global::TelbeZa.RPC.EnregistrerProjectDictionnaireRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EnregistrerProjectDictionnaire",
        enregistrerProjectDictionnaireRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Saves under the wire name EnregistrerProjectInternationalisation. Its reply decodes through
    /// the shared RetourAvecErreurProto parser.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.EnregistrerProjectInternationalisationRequest, global::TelbeZa.RPC.RetourAvecErreurProto> enregistrerProjectInternationalisationMethod = new grpc::Method<global::TelbeZa.RPC.EnregistrerProjectInternationalisationRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EnregistrerProjectInternationalisation",
        enregistrerProjectInternationalisationRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// EnregistrerProjectInf has no Charger counterpart among these descriptors.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.EnregistrerProjectInfRequest, global::TelbeZa.RPC.RetourAvecErreurProto> enregistrerProjectInfMethod = new grpc::Method<global::TelbeZa.RPC.EnregistrerProjectInfRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EnregistrerProjectInf",
        enregistrerProjectInfRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Saves a connection through its own request type. ChargerIdentifiantParDefaut and
    /// EnregistrerIdentifiantParDefaut are separate calls for a different stem.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.EnregistrerConnexionRequest, global::TelbeZa.RPC.RetourAvecErreurProto> enregistrerConnexionMethod = new grpc::Method<global::TelbeZa.RPC.EnregistrerConnexionRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EnregistrerConnexion",
        enregistrerConnexionRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// EnregistrerModele and EnregistrerInfoETLModele, next, differ in both wire name and request
    /// type, so each must be called on its own descriptor.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.EnregistrerModeleRequest, global::TelbeZa.RPC.RetourAvecErreurProto> enregistrerModeleMethod = new grpc::Method<global::TelbeZa.RPC.EnregistrerModeleRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EnregistrerModele",
        enregistrerModeleRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Distinct from EnregistrerModele and from EnregistrerETL. Three separate request messages are
    /// involved, and this file sets no order between the calls.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.EnregistrerInfoETLModeleRequest, global::TelbeZa.RPC.RetourAvecErreurProto> enregistrerInfoETLModeleMethod = new grpc::Method<global::TelbeZa.RPC.EnregistrerInfoETLModeleRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EnregistrerInfoETLModele",
        enregistrerInfoETLModeleRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// One save call covers what three separate load descriptors read back.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.EnregistrerUtilisateursRequest, global::TelbeZa.RPC.RetourAvecErreurProto> enregistrerUtilisateursMethod = new grpc::Method<global::TelbeZa.RPC.EnregistrerUtilisateursRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EnregistrerUtilisateurs",
        enregistrerUtilisateursRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// EnregistrerDossier, RenommerDossier and SupprimerDossier each use their own request types.
    /// EnregistrerDossierDiffusion and EnregistrerDashboardDossier are further, separate folder
    /// saves.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.EnregistrerDossierRequest, global::TelbeZa.RPC.RetourAvecErreurProto> enregistrerDossierMethod = new grpc::Method<global::TelbeZa.RPC.EnregistrerDossierRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EnregistrerDossier",
        enregistrerDossierRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Saves a table through its own request type. AjouterTableCorrespondance is a separate
    /// descriptor with a different request message.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.EnregistrerTableCorrespondanceRequest, global::TelbeZa.RPC.RetourAvecErreurProto> enregistrerTableCorrespondanceMethod = new grpc::Method<global::TelbeZa.RPC.EnregistrerTableCorrespondanceRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EnregistrerTableCorrespondance",
        enregistrerTableCorrespondanceRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// The first of three diffusion save descriptors, followed by
    /// EnregistrerInfoExpeditionDiffusion and EnregistrerDossierDiffusion.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.EnregistrerDiffusionRequest, global::TelbeZa.RPC.RetourAvecErreurProto> enregistrerDiffusionMethod = new grpc::Method<global::TelbeZa.RPC.EnregistrerDiffusionRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EnregistrerDiffusion",
        enregistrerDiffusionRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Saves expedition information for a diffusion under its own request type and wire name.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.EnregistrerInfoExpeditionDiffusionRequest, global::TelbeZa.RPC.RetourAvecErreurProto> enregistrerInfoExpeditionDiffusionMethod = new grpc::Method<global::TelbeZa.RPC.EnregistrerInfoExpeditionDiffusionRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EnregistrerInfoExpeditionDiffusion",
        enregistrerInfoExpeditionDiffusionRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Saves the diffusion folder under its own request type. The reply goes through the same
    /// parser as the other two diffusion saves.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.EnregistrerDossierDiffusionRequest, global::TelbeZa.RPC.RetourAvecErreurProto> enregistrerDossierDiffusionMethod = new grpc::Method<global::TelbeZa.RPC.EnregistrerDossierDiffusionRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EnregistrerDossierDiffusion",
        enregistrerDossierDiffusionRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// RenommerDiffusion is one of nine rename descriptors, and every one of them replies with
    /// RetourAvecErreurProto.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.RenommerDiffusionRequest, global::TelbeZa.RPC.RetourAvecErreurProto> renommerDiffusionMethod = new grpc::Method<global::TelbeZa.RPC.RenommerDiffusionRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "RenommerDiffusion",
        renommerDiffusionRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// SupprimerModele begins the Supprimer group, and each member sends a request type of its own.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.SupprimerModeleRequest, global::TelbeZa.RPC.RetourAvecErreurProto> supprimerModeleMethod = new grpc::Method<global::TelbeZa.RPC.SupprimerModeleRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "SupprimerModele",
        supprimerModeleRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// SupprimerDossier is distinct from SupprimerDashboardDossier, which has its own wire name and
    /// request type.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.SupprimerDossierRequest, global::TelbeZa.RPC.RetourAvecErreurProto> supprimerDossierMethod = new grpc::Method<global::TelbeZa.RPC.SupprimerDossierRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "SupprimerDossier",
        supprimerDossierRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Removes a connection through its own request message, replying through the shared parser.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.SupprimerConnexionRequest, global::TelbeZa.RPC.RetourAvecErreurProto> supprimerConnexionMethod = new grpc::Method<global::TelbeZa.RPC.SupprimerConnexionRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "SupprimerConnexion",
        supprimerConnexionRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// SupprimerDiffusion is distinct from DeverrouillerDiffusion, and the two use different
    /// request types.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.SupprimerDiffusionRequest, global::TelbeZa.RPC.RetourAvecErreurProto> supprimerDiffusionMethod = new grpc::Method<global::TelbeZa.RPC.SupprimerDiffusionRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "SupprimerDiffusion",
        supprimerDiffusionRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Removal counterpart of AjouterTableCorrespondance, using a separate request type.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.SupprimerTableCorrespondanceRequest, global::TelbeZa.RPC.RetourAvecErreurProto> supprimerTableCorrespondanceMethod = new grpc::Method<global::TelbeZa.RPC.SupprimerTableCorrespondanceRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "SupprimerTableCorrespondance",
        supprimerTableCorrespondanceRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// AjouterTableCorrespondance and EnregistrerTableCorrespondance both exist, and callers pick
    /// between them only by descriptor.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.AjouterTableCorrespondanceRequest, global::TelbeZa.RPC.RetourAvecErreurProto> ajouterTableCorrespondanceMethod = new grpc::Method<global::TelbeZa.RPC.AjouterTableCorrespondanceRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "AjouterTableCorrespondance",
        ajouterTableCorrespondanceRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// SupprimerFichierSource is the removal counterpart of ImporterFichierSource and
    /// DeplacerFichierSource, each with its own request type.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.SupprimerFichierSourceRequest, global::TelbeZa.RPC.RetourAvecErreurProto> supprimerFichierSourceMethod = new grpc::Method<global::TelbeZa.RPC.SupprimerFichierSourceRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "SupprimerFichierSource",
        supprimerFichierSourceRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name ChargerProprietes, the fourth numbered Empty → group descriptor.
    /// EnregistrerProprietesCenter and EnregistrerProprietesOneDrives save under separate names.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourGroupePersistantBinaireProto> retourGroupeFromEmptyMethod4 = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourGroupePersistantBinaireProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ChargerProprietes",
        emptyMarshaller,
        retourGroupePersistantBinaireProtoMarshaller);

    /// <summary>
    /// Saves FTP servers under its own request type, with no Empty or Charger counterpart among
    /// these descriptors.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.EnregistrerServeursFTPRequest, global::TelbeZa.RPC.RetourAvecErreurProto> enregistrerServeursFTPMethod = new grpc::Method<global::TelbeZa.RPC.EnregistrerServeursFTPRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EnregistrerServeursFTP",
        enregistrerServeursFTPRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// This load carries a request, unlike the other ParDefaut load, ChargerIdentifiantParDefaut,
    /// which sends Empty.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.ChargerEmailErreurParDefautRequest, global::TelbeZa.RPC.RetourGroupePersistantBinaireProto> chargerEmailErreurParDefautMethod = new grpc::Method<global::TelbeZa.RPC.ChargerEmailErreurParDefautRequest, global::TelbeZa.RPC.RetourGroupePersistantBinaireProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ChargerEmailErreurParDefaut",
        chargerEmailErreurParDefautRequestMarshaller,
        retourGroupePersistantBinaireProtoMarshaller);

    /// <summary>
    /// Save partner of ChargerEmailErreurParDefaut. It is separate from the JetonProto lock pair
    /// for EmailSiErreurParDefautMessenger.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.EnregistrerEmailErreurParDefautRequest, global::TelbeZa.RPC.RetourAvecErreurProto> enregistrerEmailErreurParDefautMethod = new grpc::Method<global::TelbeZa.RPC.EnregistrerEmailErreurParDefautRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EnregistrerEmailErreurParDefaut",
        enregistrerEmailErreurParDefautRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name ChargerIdentifiantParDefaut, the fifth numbered Empty → group descriptor.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourGroupePersistantBinaireProto> retourGroupeFromEmptyMethod5 = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourGroupePersistantBinaireProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ChargerIdentifiantParDefaut",
        emptyMarshaller,
        retourGroupePersistantBinaireProtoMarshaller);

    /// <summary>
    /// The wire name EnregistrerIdentifiantParDefaut differs from the field and request type names,
    /// which say IdentifiantConnexion.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.EnregistrerIdentifiantConnexionRequest, global::TelbeZa.RPC.RetourAvecErreurProto> enregistrerIdentifiantConnexionMethod = new grpc::Method<global::TelbeZa.RPC.EnregistrerIdentifiantConnexionRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EnregistrerIdentifiantParDefaut",
        enregistrerIdentifiantConnexionRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name ChargerProprietesOneDrive, singular. The save descriptor below uses the plural
    /// EnregistrerProprietesOneDrives, so the two strings are not mirror images.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourGroupePersistantBinaireProto> retourGroupeFromEmptyMethod6 = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourGroupePersistantBinaireProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ChargerProprietesOneDrive",
        emptyMarshaller,
        retourGroupePersistantBinaireProtoMarshaller);

    /// <summary>
    /// Sends EnregistrerProprietesOneDrivesRequest and replies through RetourAvecErreurProto.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.EnregistrerProprietesOneDrivesRequest, global::TelbeZa.RPC.RetourAvecErreurProto> enregistrerProprietesOneDrivesMethod = new grpc::Method<global::TelbeZa.RPC.EnregistrerProprietesOneDrivesRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EnregistrerProprietesOneDrives",
        enregistrerProprietesOneDrivesRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name ChargerTokensOAuth, the seventh numbered Empty → group descriptor, paired on the
    /// wire with EnregistrerTokensOAuth.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourGroupePersistantBinaireProto> retourGroupeFromEmptyMethod7 = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourGroupePersistantBinaireProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ChargerTokensOAuth",
        emptyMarshaller,
        retourGroupePersistantBinaireProtoMarshaller);

    /// <summary>
    /// Save side for the token data loaded by ChargerTokensOAuth, using its own request message.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.EnregistrerTokensOAuthRequest, global::TelbeZa.RPC.RetourAvecErreurProto> enregistrerTokensOAuthMethod = new grpc::Method<global::TelbeZa.RPC.EnregistrerTokensOAuthRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EnregistrerTokensOAuth",
        enregistrerTokensOAuthRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name RecupererClefChiffrementCenter. It sends Empty and replies with RetourStringProto,
    /// unlike the Charger loads that return groups.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourStringProto> retourStringFromEmptyMethod = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourStringProto>(
        grpc::MethodType.Unary,
        serviceName,
        "RecupererClefChiffrementCenter",
        emptyMarshaller,
        retourStringProtoMarshaller);

    /// <summary>
    /// Saves Center properties through a request type that only this descriptor uses.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.EnregistrerProprietesCenterRequest, global::TelbeZa.RPC.RetourAvecErreurProto> enregistrerProprietesCenterMethod = new grpc::Method<global::TelbeZa.RPC.EnregistrerProprietesCenterRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EnregistrerProprietesCenter",
        enregistrerProprietesCenterRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name RedemarrerAppli, the second Empty → RetourAvecErreurProto descriptor. It cannot be
    /// told apart from ChargerTout by type, only by this string.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourAvecErreurProto> retourAvecErreurFromEmptyMethod2 = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "RedemarrerAppli",
        emptyMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// RenommerModele sends its own request type. The other Renommer descriptors follow for
    /// Connexion, Dossier and TableCorrespondance.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.RenommerModeleRequest, global::TelbeZa.RPC.RetourAvecErreurProto> renommerModeleMethod = new grpc::Method<global::TelbeZa.RPC.RenommerModeleRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "RenommerModele",
        renommerModeleRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Renames a connection under the Renommer spelling with two m's.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.RenommerConnexionRequest, global::TelbeZa.RPC.RetourAvecErreurProto> renommerConnexionMethod = new grpc::Method<global::TelbeZa.RPC.RenommerConnexionRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "RenommerConnexion",
        renommerConnexionRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// RenommerDossier is distinct from RenomerDossierConfigurationSourceModele, which has a single
    /// m and a different request type.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.RenommerDossierRequest, global::TelbeZa.RPC.RetourAvecErreurProto> renommerDossierMethod = new grpc::Method<global::TelbeZa.RPC.RenommerDossierRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "RenommerDossier",
        renommerDossierRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Renames a table under its own request message, and the lock pair for tables follows.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.RenommerTableCorrespondanceRequest, global::TelbeZa.RPC.RetourAvecErreurProto> renommerTableCorrespondanceMethod = new grpc::Method<global::TelbeZa.RPC.RenommerTableCorrespondanceRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "RenommerTableCorrespondance",
        renommerTableCorrespondanceRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// jetonMethod1 to jetonMethod8 all use JetonProto → RetourAvecErreurProto and are numbered in
    /// file order. This is VerrouillerTableCorrespondance, and jetonMethod2 is its Deverrouiller
    /// partner. Exchanging the two strings would still compile and send each call to the other
    /// server method.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.JetonProto, global::TelbeZa.RPC.RetourAvecErreurProto> jetonMethod1 = new grpc::Method<global::TelbeZa.RPC.JetonProto, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "VerrouillerTableCorrespondance",
        jetonProtoMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name DeverrouillerTableCorrespondance. It is the same type pair as jetonMethod1, so the
    /// string alone makes this the unlock call.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.JetonProto, global::TelbeZa.RPC.RetourAvecErreurProto> jetonMethod2 = new grpc::Method<global::TelbeZa.RPC.JetonProto, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "DeverrouillerTableCorrespondance",
        jetonProtoMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Status query for the TableCorrespondance lock pair. It sends Empty, so the reply cannot be
    /// scoped by any request field.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.IsTablesCorrespondancesVerrouilledResponse> tablesCorrespondancesVerrouilledMethod = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.IsTablesCorrespondancesVerrouilledResponse>(
        grpc::MethodType.Unary,
        serviceName,
        "IsTablesCorrespondancesVerrouilled",
        emptyMarshaller,
        isTablesCorrespondancesVerrouilledResponseMarshaller);

    /// <summary>
    /// jetonMethod3 is VerrouillerGestionETL, and jetonMethod4, next, is its Deverrouiller partner.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.JetonProto, global::TelbeZa.RPC.RetourAvecErreurProto> jetonMethod3 = new grpc::Method<global::TelbeZa.RPC.JetonProto, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "VerrouillerGestionETL",
        jetonProtoMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name DeverrouillerGestionETL, the same JetonProto type pair as jetonMethod3.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.JetonProto, global::TelbeZa.RPC.RetourAvecErreurProto> jetonMethod4 = new grpc::Method<global::TelbeZa.RPC.JetonProto, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "DeverrouillerGestionETL",
        jetonProtoMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Status query for the GestionETL lock pair, with its own IsGestionETLVerrouilledResponse
    /// reply type.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.IsGestionETLVerrouilledResponse> gestionETLVerrouilledMethod = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.IsGestionETLVerrouilledResponse>(
        grpc::MethodType.Unary,
        serviceName,
        "IsGestionETLVerrouilled",
        emptyMarshaller,
        isGestionETLVerrouilledResponseMarshaller);

    /// <summary>
    /// First of four log writers. Each sends a distinct request type, so one log kind cannot be
    /// written through another's descriptor.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.EcrireLogExpeditionCSVRequest, global::TelbeZa.RPC.RetourAvecErreurProto> ecrireLogExpeditionCSVMethod = new grpc::Method<global::TelbeZa.RPC.EcrireLogExpeditionCSVRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EcrireLogExpeditionCSV",
        ecrireLogExpeditionCSVRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Writes the error variant of the expedition log under its own request type.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.EcrireLogExpeditionErrorCSVRequest, global::TelbeZa.RPC.RetourAvecErreurProto> ecrireLogExpeditionErrorCSVMethod = new grpc::Method<global::TelbeZa.RPC.EcrireLogExpeditionErrorCSVRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EcrireLogExpeditionErrorCSV",
        ecrireLogExpeditionErrorCSVRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Writes the ETL log, mirroring EcrireLogExpeditionCSV for a different request type.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.EcrireLogETLCSVRequest, global::TelbeZa.RPC.RetourAvecErreurProto> ecrireLogETLCSVMethod = new grpc::Method<global::TelbeZa.RPC.EcrireLogETLCSVRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EcrireLogETLCSV",
        ecrireLogETLCSVRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Writes the ETL error log. All four log writers share the RetourAvecErreurProto reply.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.EcrireLogETLErrorCSVRequest, global::TelbeZa.RPC.RetourAvecErreurProto> ecrireLogETLErrorCSVMethod = new grpc::Method<global::TelbeZa.RPC.EcrireLogETLErrorCSVRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EcrireLogETLErrorCSV",
        ecrireLogETLErrorCSVRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// ViderJournal replies with RetourAvecErreurProto, unlike the log readers that follow, which
    /// return list messages.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.ViderJournalRequest, global::TelbeZa.RPC.RetourAvecErreurProto> viderJournalMethod = new grpc::Method<global::TelbeZa.RPC.ViderJournalRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ViderJournal",
        viderJournalRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Replies with RetourListeLogHistoriqueLancementProto, the same reply type as the
    /// programmation history query next.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.GetHistoriqueLancementsFromLogRequest, global::TelbeZa.RPC.RetourListeLogHistoriqueLancementProto> getHistoriqueLancementsMethod = new grpc::Method<global::TelbeZa.RPC.GetHistoriqueLancementsFromLogRequest, global::TelbeZa.RPC.RetourListeLogHistoriqueLancementProto>(
        grpc::MethodType.Unary,
        serviceName,
        "GetHistoriqueLancementsFromLog",
        getHistoriqueLancementsFromLogRequestMarshaller,
        retourListeLogHistoriqueLancementProtoMarshaller);

    /// <summary>
    /// Reached at
    /// "/TelbeZa.RPC.PersistanceMySystemService/GethistoriqueLancementProgrammationFromLog", with a
    /// lower-case h. Writing GetHistorique here would send calls to a path the server does not
    /// match.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.GethistoriqueLancementProgrammationFromLogRequest, global::TelbeZa.RPC.RetourListeLogHistoriqueLancementProto> getHistoriqueLancementProgrammationMethod = new grpc::Method<global::TelbeZa.RPC.GethistoriqueLancementProgrammationFromLogRequest, global::TelbeZa.RPC.RetourListeLogHistoriqueLancementProto>(
        grpc::MethodType.Unary,
        serviceName,
        "GethistoriqueLancementProgrammationFromLog",
        getHistoriqueLancementProgrammationFromLogRequestMarshaller,
        retourListeLogHistoriqueLancementProtoMarshaller);

    /// <summary>
    /// GetDetailsFromLog replies with a detail list, and GetDetailErreursOfObjetFromLog, next,
    /// replies with a separate error-detail list type.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.GetDetailsFromLogRequest, global::TelbeZa.RPC.RetourListeLogDetailProto> getDetailsFromLogMethod = new grpc::Method<global::TelbeZa.RPC.GetDetailsFromLogRequest, global::TelbeZa.RPC.RetourListeLogDetailProto>(
        grpc::MethodType.Unary,
        serviceName,
        "GetDetailsFromLog",
        getDetailsFromLogRequestMarshaller,
        retourListeLogDetailProtoMarshaller);

    /// <summary>
    /// Reads error details for one object from the log. Its reply type is used by no other
    /// descriptor.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.GetDetailErreursOfObjetFromLogRequest, global::TelbeZa.RPC.RetourListeLogDetailErreurProto> getDetailErreursFromLogMethod = new grpc::Method<global::TelbeZa.RPC.GetDetailErreursOfObjetFromLogRequest, global::TelbeZa.RPC.RetourListeLogDetailErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "GetDetailErreursOfObjetFromLog",
        getDetailErreursOfObjetFromLogRequestMarshaller,
        retourListeLogDetailErreurProtoMarshaller);

    /// <summary>
    /// Replies with RetourStringProto, one of only two descriptors that do so.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.DeplacerFichierSourceRequest, global::TelbeZa.RPC.RetourStringProto> deplacerFichierSourceMethod = new grpc::Method<global::TelbeZa.RPC.DeplacerFichierSourceRequest, global::TelbeZa.RPC.RetourStringProto>(
        grpc::MethodType.Unary,
        serviceName,
        "DeplacerFichierSource",
        deplacerFichierSourceRequestMarshaller,
        retourStringProtoMarshaller);

    /// <summary>
    /// The wire name is spelt RenomerDossierConfigurationSourceModele, with one m, and must stay as
    /// the server spells it.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.RenomerDossierConfigurationSourceModeleRequest, global::TelbeZa.RPC.RetourAvecErreurProto> renomerDossierConfigurationMethod = new grpc::Method<global::TelbeZa.RPC.RenomerDossierConfigurationSourceModeleRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "RenomerDossierConfigurationSourceModele",
        renomerDossierConfigurationSourceModeleRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// ExporterFichierSource and ImporterFichierSource, next, are separate calls with separate
    /// request types and the same reply type.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.ExporterFichierSourceRequest, global::TelbeZa.RPC.RetourAvecErreurProto> exporterFichierSourceMethod = new grpc::Method<global::TelbeZa.RPC.ExporterFichierSourceRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ExporterFichierSource",
        exporterFichierSourceRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Import counterpart of ExporterFichierSource under its own request message.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.ImporterFichierSourceRequest, global::TelbeZa.RPC.RetourAvecErreurProto> importerFichierSourceMethod = new grpc::Method<global::TelbeZa.RPC.ImporterFichierSourceRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ImporterFichierSource",
        importerFichierSourceRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// EnregistrerETL and EnregistrerETLExecution, next, are distinct descriptors with distinct
    /// request types.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.EnregistrerETLRequest, global::TelbeZa.RPC.RetourAvecErreurProto> enregistrerETLMethod = new grpc::Method<global::TelbeZa.RPC.EnregistrerETLRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EnregistrerETL",
        enregistrerETLRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Saves ETL execution data under its own request type, separate from the ETL definition save
    /// above.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.EnregistrerETLExecutionRequest, global::TelbeZa.RPC.RetourAvecErreurProto> enregistrerETLExecutionMethod = new grpc::Method<global::TelbeZa.RPC.EnregistrerETLExecutionRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EnregistrerETLExecution",
        enregistrerETLExecutionRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Loads one ETL by request and decodes a single group. Its list of names comes from
    /// RecupererNomsETLs instead.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.ChargerETLRequest, global::TelbeZa.RPC.RetourGroupePersistantBinaireProto> chargerETLMethod = new grpc::Method<global::TelbeZa.RPC.ChargerETLRequest, global::TelbeZa.RPC.RetourGroupePersistantBinaireProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ChargerETL",
        chargerETLRequestMarshaller,
        retourGroupePersistantBinaireProtoMarshaller);

    /// <summary>
    /// Sends Empty and replies with a dedicated RecupererNomsETLsResponse. It shares no reply
    /// parser with the ETL load.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RecupererNomsETLsResponse> recupererNomsETLsMethod = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RecupererNomsETLsResponse>(
        grpc::MethodType.Unary,
        serviceName,
        "RecupererNomsETLs",
        emptyMarshaller,
        recupererNomsETLsResponseMarshaller);

    /// <summary>
    /// SupprimerETL uses its own request type and replies through RetourAvecErreurProto.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.SupprimerETLRequest, global::TelbeZa.RPC.RetourAvecErreurProto> supprimerETLMethod = new grpc::Method<global::TelbeZa.RPC.SupprimerETLRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "SupprimerETL",
        supprimerETLRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// RenommerETL follows the same rename pattern with its own request message.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.RenommerETLRequest, global::TelbeZa.RPC.RetourAvecErreurProto> renommerETLMethod = new grpc::Method<global::TelbeZa.RPC.RenommerETLRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "RenommerETL",
        renommerETLRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// EnregistrerProgrammation and EnregistrerProgrammationExecution, next, mirror the ETL pair
    /// with their own request types.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.EnregistrerProgrammationRequest, global::TelbeZa.RPC.RetourAvecErreurProto> enregistrerProgrammationMethod = new grpc::Method<global::TelbeZa.RPC.EnregistrerProgrammationRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EnregistrerProgrammation",
        enregistrerProgrammationRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Saves programmation execution data, separate from the programmation definition save.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.EnregistrerProgrammationExecutionRequest, global::TelbeZa.RPC.RetourAvecErreurProto> enregistrerProgrammationExecutionMethod = new grpc::Method<global::TelbeZa.RPC.EnregistrerProgrammationExecutionRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EnregistrerProgrammationExecution",
        enregistrerProgrammationExecutionRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Renames a programmation, replying through the shared RetourAvecErreurProto parser.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.RenommerProgrammationRequest, global::TelbeZa.RPC.RetourAvecErreurProto> renommerProgrammationMethod = new grpc::Method<global::TelbeZa.RPC.RenommerProgrammationRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "RenommerProgrammation",
        renommerProgrammationRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Loads one programmation by request, decoding a single group.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.ChargerProgrammationRequest, global::TelbeZa.RPC.RetourGroupePersistantBinaireProto> chargerProgrammationMethod = new grpc::Method<global::TelbeZa.RPC.ChargerProgrammationRequest, global::TelbeZa.RPC.RetourGroupePersistantBinaireProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ChargerProgrammation",
        chargerProgrammationRequestMarshaller,
        retourGroupePersistantBinaireProtoMarshaller);

    /// <summary>
    /// Sends Empty and replies with RecupererNomsProgrammationsResponse, the programmation
    /// counterpart of RecupererNomsETLs.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RecupererNomsProgrammationsResponse> recupererNomsProgrammationsMethod = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RecupererNomsProgrammationsResponse>(
        grpc::MethodType.Unary,
        serviceName,
        "RecupererNomsProgrammations",
        emptyMarshaller,
        recupererNomsProgrammationsResponseMarshaller);

    /// <summary>
    /// Removes a programmation as a whole. SupprimerProgrammeToProgrammation is a different call
    /// that replies with RetourBoolProto.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.SupprimerProgrammationRequest, global::TelbeZa.RPC.RetourAvecErreurProto> supprimerProgrammationMethod = new grpc::Method<global::TelbeZa.RPC.SupprimerProgrammationRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "SupprimerProgrammation",
        supprimerProgrammationRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// AjouterItemProjet uses its own request type and replies through RetourAvecErreurProto.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.AjouterItemProjetRequest, global::TelbeZa.RPC.RetourAvecErreurProto> ajouterItemProjetMethod = new grpc::Method<global::TelbeZa.RPC.AjouterItemProjetRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "AjouterItemProjet",
        ajouterItemProjetRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Locks one item through VerrouillerItemRequest. The whole-project lock,
    /// VerrouillerItemsProjet, sends JetonProto instead.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.VerrouillerItemRequest, global::TelbeZa.RPC.RetourAvecErreurProto> verrouillerItemMethod = new grpc::Method<global::TelbeZa.RPC.VerrouillerItemRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "VerrouillerItem",
        verrouillerItemRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Unlock partner of VerrouillerItem. The two have distinct request types, so unlike the
    /// JetonProto pairs they cannot be confused at compile time.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.DeverrouillerItemRequest, global::TelbeZa.RPC.RetourAvecErreurProto> deverrouillerItemMethod = new grpc::Method<global::TelbeZa.RPC.DeverrouillerItemRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "DeverrouillerItem",
        deverrouillerItemRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// RenommerItem renames an item through its own request message.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.RenommerItemRequest, global::TelbeZa.RPC.RetourAvecErreurProto> renommerItemMethod = new grpc::Method<global::TelbeZa.RPC.RenommerItemRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "RenommerItem",
        renommerItemRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Sends Empty and replies with GetItemsProjetVerrouilledCollaboratifResponse, the status query
    /// for project item locks.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.GetItemsProjetVerrouilledCollaboratifResponse> itemsProjetVerrouilledMethod = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.GetItemsProjetVerrouilledCollaboratifResponse>(
        grpc::MethodType.Unary,
        serviceName,
        "GetItemsProjetVerrouilledCollaboratif",
        emptyMarshaller,
        itemsProjetVerrouilledCollaboratifResponseMarshaller);

    /// <summary>
    /// The one collaborative query that sends a request of its own, with a dedicated reply type.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.GetVerrouilleursCollaboratifRequest, global::TelbeZa.RPC.GetVerrouilleursCollaboratifResponse> verrouilleursCollaboratifMethod = new grpc::Method<global::TelbeZa.RPC.GetVerrouilleursCollaboratifRequest, global::TelbeZa.RPC.GetVerrouilleursCollaboratifResponse>(
        grpc::MethodType.Unary,
        serviceName,
        "GetVerrouilleursCollaboratif",
        getVerrouilleursCollaboratifRequestMarshaller,
        getVerrouilleursCollaboratifResponseMarshaller);

    /// <summary>
    /// jetonMethod5 is VerrouillerItemsProjet, and jetonMethod6, next, is DeverrouillerItemsProjet.
    /// They have the same JetonProto type pair, so only the strings separate them.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.JetonProto, global::TelbeZa.RPC.RetourAvecErreurProto> jetonMethod5 = new grpc::Method<global::TelbeZa.RPC.JetonProto, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "VerrouillerItemsProjet",
        jetonProtoMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name DeverrouillerItemsProjet, the whole-project unlock, distinct from the single-item
    /// DeverrouillerItem.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.JetonProto, global::TelbeZa.RPC.RetourAvecErreurProto> jetonMethod6 = new grpc::Method<global::TelbeZa.RPC.JetonProto, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "DeverrouillerItemsProjet",
        jetonProtoMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Reached at "/TelbeZa.RPC.PersistanceMySystemService/IsModelesPublishedVerrouilled". The
    /// reply type is spelt Publied, but only this string is matched by the server.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.IsModelesPubliedVerrouilledResponse> modelesPubliedVerrouilledMethod = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.IsModelesPubliedVerrouilledResponse>(
        grpc::MethodType.Unary,
        serviceName,
        "IsModelesPublishedVerrouilled",
        emptyMarshaller,
        isModelesPubliedVerrouilledResponseMarshaller);

    /// <summary>
    /// Replies with RetourAvecErreurProto, as do IsCheminValide and IsConsoFichierExiste, rather
    /// than a plain boolean message.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.IsFichierExisteRequest, global::TelbeZa.RPC.RetourAvecErreurProto> isFichierExisteMethod = new grpc::Method<global::TelbeZa.RPC.IsFichierExisteRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "IsFichierExiste",
        isFichierExisteRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// IsCheminValide sends its own request type and shares the RetourAvecErreurProto reply.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.IsCheminValideRequest, global::TelbeZa.RPC.RetourAvecErreurProto> isCheminValideMethod = new grpc::Method<global::TelbeZa.RPC.IsCheminValideRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "IsCheminValide",
        isCheminValideRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// IsConsoFichierExiste is kept apart from IsFichierExiste by a distinct request message.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.IsConsoFichierExisteRequest, global::TelbeZa.RPC.RetourAvecErreurProto> isConsoFichierExisteMethod = new grpc::Method<global::TelbeZa.RPC.IsConsoFichierExisteRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "IsConsoFichierExiste",
        isConsoFichierExisteRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Lists server files by request and decodes the list form of the group message.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.ListerFichiersServeurRequest, global::TelbeZa.RPC.RetourListeGroupePersistantBinaireProto> listerFichiersServeurMethod = new grpc::Method<global::TelbeZa.RPC.ListerFichiersServeurRequest, global::TelbeZa.RPC.RetourListeGroupePersistantBinaireProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ListerFichiersServeur",
        listerFichiersServeurRequestMarshaller,
        retourListeGroupePersistantBinaireProtoMarshaller);

    /// <summary>
    /// Lists dashboard folders, also decoding the list form of the group message.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.ListerDossiersDashboardsRequest, global::TelbeZa.RPC.RetourListeGroupePersistantBinaireProto> listerDossiersDashboardsMethod = new grpc::Method<global::TelbeZa.RPC.ListerDossiersDashboardsRequest, global::TelbeZa.RPC.RetourListeGroupePersistantBinaireProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ListerDossiersDashboards",
        listerDossiersDashboardsRequestMarshaller,
        retourListeGroupePersistantBinaireProtoMarshaller);

    /// <summary>
    /// CheckIsDashboardsVerrouilled replies with RetourBoolProto, while GetDashboardsVerrouilled
    /// returns its own response type. The two dashboard lock queries therefore decode differently.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourBoolProto> boolFromEmptyMethod1 = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourBoolProto>(
        grpc::MethodType.Unary,
        serviceName,
        "CheckIsDashboardsVerrouilled",
        emptyMarshaller,
        retourBoolProtoMarshaller);

    /// <summary>
    /// RetrouverAlertes uses a dedicated request and response. RetrouverAlertesSignalees is a
    /// separate call keyed by NomProjetProtoRequest.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.RetrouverAlertesRequest, global::TelbeZa.RPC.RetrouverAlertesResponse> retrouverAlertesMethod = new grpc::Method<global::TelbeZa.RPC.RetrouverAlertesRequest, global::TelbeZa.RPC.RetrouverAlertesResponse>(
        grpc::MethodType.Unary,
        serviceName,
        "RetrouverAlertes",
        retrouverAlertesRequestMarshaller,
        retrouverAlertesResponseMarshaller);

    /// <summary>
    /// TesterAlerte replies through RetourAvecErreurProto, not through the RetrouverAlertesResponse
    /// type.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.TesterAlerteRequest, global::TelbeZa.RPC.RetourAvecErreurProto> testerAlerteMethod = new grpc::Method<global::TelbeZa.RPC.TesterAlerteRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "TesterAlerte",
        testerAlerteRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// GetVersionProjet sends Empty like GetVersion but decodes a different reply type.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.GetVersionProjetResponse> getVersionProjetMethod = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.GetVersionProjetResponse>(
        grpc::MethodType.Unary,
        serviceName,
        "GetVersionProjet",
        emptyMarshaller,
        getVersionProjetResponseMarshaller);

    /// <summary>
    /// CopierFichiersDonneesPourModeleFichier sends its own request type and replies through
    /// RetourAvecErreurProto.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.CopierFichiersDonneesPourModeleFichierRequest, global::TelbeZa.RPC.RetourAvecErreurProto> copierFichiersDonneesMethod = new grpc::Method<global::TelbeZa.RPC.CopierFichiersDonneesPourModeleFichierRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "CopierFichiersDonneesPourModeleFichier",
        copierFichiersDonneesPourModeleFichierRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// AjouterDiffusionPersistanceMySystem is separate from EnregistrerDiffusion and has its own
    /// request message.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.AjouterDiffusionPersistanceMySystemRequest, global::TelbeZa.RPC.RetourAvecErreurProto> ajouterDiffusionPersistanceMethod = new grpc::Method<global::TelbeZa.RPC.AjouterDiffusionPersistanceMySystemRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "AjouterDiffusionPersistanceMySystem",
        ajouterDiffusionPersistanceMySystemRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// The Diffusion and Dashboard lock and unlock calls take dedicated request types, so unlike
    /// the JetonProto pairs a swapped marshaller fails to compile.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.VerrouillerDiffusionRequest, global::TelbeZa.RPC.RetourAvecErreurProto> verrouillerDiffusionMethod = new grpc::Method<global::TelbeZa.RPC.VerrouillerDiffusionRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "VerrouillerDiffusion",
        verrouillerDiffusionRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Unlock partner of VerrouillerDiffusion under its own request type.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.DeverrouillerDiffusionRequest, global::TelbeZa.RPC.RetourAvecErreurProto> deverrouillerDiffusionMethod = new grpc::Method<global::TelbeZa.RPC.DeverrouillerDiffusionRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "DeverrouillerDiffusion",
        deverrouillerDiffusionRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Locks a dashboard through VerrouillerDashboardRequest.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.VerrouillerDashboardRequest, global::TelbeZa.RPC.RetourAvecErreurProto> verrouillerDashboardMethod = new grpc::Method<global::TelbeZa.RPC.VerrouillerDashboardRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "VerrouillerDashboard",
        verrouillerDashboardRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Unlock partner of VerrouillerDashboard under its own request type.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.DeverrouillerDashboardRequest, global::TelbeZa.RPC.RetourAvecErreurProto> deverrouillerDashboardMethod = new grpc::Method<global::TelbeZa.RPC.DeverrouillerDashboardRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "DeverrouillerDashboard",
        deverrouillerDashboardRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Sends Empty and replies with GetDiffusionsVerrouilledResponse, the diffusion lock status
    /// query.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.GetDiffusionsVerrouilledResponse> diffusionsVerrouilledMethod = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.GetDiffusionsVerrouilledResponse>(
        grpc::MethodType.Unary,
        serviceName,
        "GetDiffusionsVerrouilled",
        emptyMarshaller,
        getDiffusionsVerrouilledResponseMarshaller);

    /// <summary>
    /// Sends Empty and replies with GetDashboardsVerrouilledResponse, separate from the boolean
    /// CheckIsDashboardsVerrouilled.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.GetDashboardsVerrouilledResponse> dashboardsVerrouilledMethod = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.GetDashboardsVerrouilledResponse>(
        grpc::MethodType.Unary,
        serviceName,
        "GetDashboardsVerrouilled",
        emptyMarshaller,
        getDashboardsVerrouilledResponseMarshaller);

    /// <summary>
    /// GetDashboardsModified is the dashboard query with its own request and response pair.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.GetDashboardsModifiedRequest, global::TelbeZa.RPC.GetDashboardsModifiedResponse> dashboardsModifiedMethod = new grpc::Method<global::TelbeZa.RPC.GetDashboardsModifiedRequest, global::TelbeZa.RPC.GetDashboardsModifiedResponse>(
        grpc::MethodType.Unary,
        serviceName,
        "GetDashboardsModified",
        getDashboardsModifiedRequestMarshaller,
        getDashboardsModifiedResponseMarshaller);

    /// <summary>
    /// NotifierServeurSMTP sends its own request type and replies through RetourAvecErreurProto.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.NotifierServeurSMTPRequest, global::TelbeZa.RPC.RetourAvecErreurProto> notifierServeurSMTPMethod = new grpc::Method<global::TelbeZa.RPC.NotifierServeurSMTPRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "NotifierServeurSMTP",
        notifierServeurSMTPRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// jetonMethod7 is VerrouillerEmailSiErreurParDefautMessenger, and jetonMethod8 is its
    /// Deverrouiller partner. They are the last of the eight JetonProto descriptors.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.JetonProto, global::TelbeZa.RPC.RetourAvecErreurProto> jetonMethod7 = new grpc::Method<global::TelbeZa.RPC.JetonProto, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "VerrouillerEmailSiErreurParDefautMessenger",
        jetonProtoMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name DeverrouillerEmailSiErreurParDefautMessenger. It has the same type pair as the
    /// lock call above, so only the string separates them.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.JetonProto, global::TelbeZa.RPC.RetourAvecErreurProto> jetonMethod8 = new grpc::Method<global::TelbeZa.RPC.JetonProto, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "DeverrouillerEmailSiErreurParDefautMessenger",
        jetonProtoMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// The status query for the EmailSiErreurParDefautMessenger pair. Its wire name includes
    /// ParDefaut, but its reply type name does not.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.IsEmailSiErreurMessengerVerrouilledResponse> emailSiErreurMessengerVerrouilledMethod = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.IsEmailSiErreurMessengerVerrouilledResponse>(
        grpc::MethodType.Unary,
        serviceName,
        "IsEmailSiErreurParDefautMessengerVerrouilled",
        emptyMarshaller,
        isEmailSiErreurMessengerVerrouilledResponseMarshaller);

    /// <summary>
    /// LogUndoRedo sends its own request type and replies through the shared RetourAvecErreurProto
    /// parser.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.LogUndoRedoRequest, global::TelbeZa.RPC.RetourAvecErreurProto> logUndoRedoMethod = new grpc::Method<global::TelbeZa.RPC.LogUndoRedoRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "LogUndoRedo",
        logUndoRedoRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Replies with RetourBoolProto rather than RetourAvecErreurProto, unlike the other Ajouter
    /// descriptors.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.AjouterProgrammeToProgrammationRequest, global::TelbeZa.RPC.RetourBoolProto> ajouterProgrammeToProgrammationMethod = new grpc::Method<global::TelbeZa.RPC.AjouterProgrammeToProgrammationRequest, global::TelbeZa.RPC.RetourBoolProto>(
        grpc::MethodType.Unary,
        serviceName,
        "AjouterProgrammeToProgrammation",
        ajouterProgrammeToProgrammationRequestMarshaller,
        retourBoolProtoMarshaller);

    /// <summary>
    /// The only Supprimer descriptor whose reply is RetourBoolProto.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.SupprimerProgrammeToProgrammationRequest, global::TelbeZa.RPC.RetourBoolProto> supprimerProgrammeToProgrammationMethod = new grpc::Method<global::TelbeZa.RPC.SupprimerProgrammeToProgrammationRequest, global::TelbeZa.RPC.RetourBoolProto>(
        grpc::MethodType.Unary,
        serviceName,
        "SupprimerProgrammeToProgrammation",
        supprimerProgrammeToProgrammationRequestMarshaller,
        retourBoolProtoMarshaller);

    /// <summary>
    /// Wire name ChargerModelesMessenger, the eighth numbered Empty → group descriptor.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourGroupePersistantBinaireProto> retourGroupeFromEmptyMethod8 = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourGroupePersistantBinaireProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ChargerModelesMessenger",
        emptyMarshaller,
        retourGroupePersistantBinaireProtoMarshaller);

    /// <summary>
    /// Loads one dashboard by request, decoding a single group.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.ChargerDashboardRequest, global::TelbeZa.RPC.RetourGroupePersistantBinaireProto> chargerDashboardMethod = new grpc::Method<global::TelbeZa.RPC.ChargerDashboardRequest, global::TelbeZa.RPC.RetourGroupePersistantBinaireProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ChargerDashboard",
        chargerDashboardRequestMarshaller,
        retourGroupePersistantBinaireProtoMarshaller);

    /// <summary>
    /// EnregistrerDashboard and EnregistrerDashboardDossier, next, are separate saves with separate
    /// request types.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.EnregistrerDashboardRequest, global::TelbeZa.RPC.RetourAvecErreurProto> enregistrerDashboardMethod = new grpc::Method<global::TelbeZa.RPC.EnregistrerDashboardRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EnregistrerDashboard",
        enregistrerDashboardRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Saves a dashboard folder, distinct from EnregistrerDossier and EnregistrerDossierDiffusion.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.EnregistrerDashboardDossierRequest, global::TelbeZa.RPC.RetourAvecErreurProto> enregistrerDashboardDossierMethod = new grpc::Method<global::TelbeZa.RPC.EnregistrerDashboardDossierRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EnregistrerDashboardDossier",
        enregistrerDashboardDossierRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Removes a dashboard. SupprimerDashboardDossier, next, removes a dashboard folder through a
    /// different request type.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.SupprimerDashboardRequest, global::TelbeZa.RPC.RetourAvecErreurProto> supprimerDashboardMethod = new grpc::Method<global::TelbeZa.RPC.SupprimerDashboardRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "SupprimerDashboard",
        supprimerDashboardRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Dashboard folder removal, kept apart from SupprimerDossier by both wire name and request
    /// message.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.SupprimerDashboardDossierRequest, global::TelbeZa.RPC.RetourAvecErreurProto> supprimerDashboardDossierMethod = new grpc::Method<global::TelbeZa.RPC.SupprimerDashboardDossierRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "SupprimerDashboardDossier",
        supprimerDashboardDossierRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// RenommerDashboard follows the shared rename pattern with its own request type.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.RenommerDashboardRequest, global::TelbeZa.RPC.RetourAvecErreurProto> renommerDashboardMethod = new grpc::Method<global::TelbeZa.RPC.RenommerDashboardRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "RenommerDashboard",
        renommerDashboardRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// DeplacerDashboard and DeplacerDossierDashboard, next, are separate move calls for a
    /// dashboard and for a dashboard folder.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.DeplacerDashboardRequest, global::TelbeZa.RPC.RetourAvecErreurProto> deplacerDashboardMethod = new grpc::Method<global::TelbeZa.RPC.DeplacerDashboardRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "DeplacerDashboard",
        deplacerDashboardRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Moves a dashboard folder under its own request message.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.DeplacerDossierDashboardRequest, global::TelbeZa.RPC.RetourAvecErreurProto> deplacerDossierDashboardMethod = new grpc::Method<global::TelbeZa.RPC.DeplacerDossierDashboardRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "DeplacerDossierDashboard",
        deplacerDossierDashboardRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// MettreAJourIdDashboard is the last dashboard descriptor, replying through
    /// RetourAvecErreurProto.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.MettreAJourIdDashboardRequest, global::TelbeZa.RPC.RetourAvecErreurProto> mettreAJourIdDashboardMethod = new grpc::Method<global::TelbeZa.RPC.MettreAJourIdDashboardRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "MettreAJourIdDashboard",
        mettreAJourIdDashboardRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name ResetDeclarerNouveauxAlertes, the third Empty → RetourAvecErreurProto descriptor,
    /// told apart from its siblings only by this string.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourAvecErreurProto> retourAvecErreurFromEmptyMethod3 = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ResetDeclarerNouveauxAlertes",
        emptyMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name ResetSignaleesAlertes, the fourth Empty → RetourAvecErreurProto descriptor.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourAvecErreurProto> retourAvecErreurFromEmptyMethod4 = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ResetSignaleesAlertes",
        emptyMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// The first of four descriptors sending NomProjetProtoRequest, and the only one replying with
    /// RetourAvecListErreurProto.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.NomProjetProtoRequest, global::TelbeZa.RPC.RetourAvecListErreurProto> nomProjetListErreurMethod = new grpc::Method<global::TelbeZa.RPC.NomProjetProtoRequest, global::TelbeZa.RPC.RetourAvecListErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "RetrouverAlertesSignalees",
        nomProjetProtoRequestMarshaller,
        retourAvecListErreurProtoMarshaller);

    /// <summary>
    /// DeclarerAlerteNonSignalee and DeclarerAlerteEnErreurEtNonSignalee, next, have the same type
    /// pair, so the string alone decides which server method runs.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.NomProjetProtoRequest, global::TelbeZa.RPC.RetourAvecErreurProto> nomProjetMethod1 = new grpc::Method<global::TelbeZa.RPC.NomProjetProtoRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "DeclarerAlerteNonSignalee",
        nomProjetProtoRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name DeclarerAlerteEnErreurEtNonSignalee. It shares the NomProjetProtoRequest →
    /// RetourAvecErreurProto pair with the previous descriptor.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.NomProjetProtoRequest, global::TelbeZa.RPC.RetourAvecErreurProto> nomProjetMethod2 = new grpc::Method<global::TelbeZa.RPC.NomProjetProtoRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "DeclarerAlerteEnErreurEtNonSignalee",
        nomProjetProtoRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Same request type as the three descriptors above, but it replies with RetourBoolProto.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.NomProjetProtoRequest, global::TelbeZa.RPC.RetourBoolProto> nomProjetBoolMethod = new grpc::Method<global::TelbeZa.RPC.NomProjetProtoRequest, global::TelbeZa.RPC.RetourBoolProto>(
        grpc::MethodType.Unary,
        serviceName,
        "IsEnErreurEtDejaDeclareeNonSignalee",
        nomProjetProtoRequestMarshaller,
        retourBoolProtoMarshaller);

    /// <summary>
    /// Wire name ChargerAttributs, the ninth and last numbered Empty → group descriptor.
    /// ChargerAttribut, singular, takes a request further down.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourGroupePersistantBinaireProto> retourGroupeFromEmptyMethod9 = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourGroupePersistantBinaireProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ChargerAttributs",
        emptyMarshaller,
        retourGroupePersistantBinaireProtoMarshaller);

    /// <summary>
    /// EnregistrerAttribut saves through its own request type and replies through
    /// RetourAvecErreurProto.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.EnregistrerAttributRequest, global::TelbeZa.RPC.RetourAvecErreurProto> enregistrerAttributMethod = new grpc::Method<global::TelbeZa.RPC.EnregistrerAttributRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EnregistrerAttribut",
        enregistrerAttributRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// ExporterFichierDiffused and ImporterFichierDiffused, next, mirror the FichierSource export
    /// and import pair.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.ExporterFichierDiffusedRequest, global::TelbeZa.RPC.RetourAvecErreurProto> exporterFichierDiffusedMethod = new grpc::Method<global::TelbeZa.RPC.ExporterFichierDiffusedRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ExporterFichierDiffused",
        exporterFichierDiffusedRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Import counterpart of ExporterFichierDiffused under its own request type.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.ImporterFichierDiffusedRequest, global::TelbeZa.RPC.RetourAvecErreurProto> importerFichierDiffusedMethod = new grpc::Method<global::TelbeZa.RPC.ImporterFichierDiffusedRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ImporterFichierDiffused",
        importerFichierDiffusedRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Sends Empty and replies with RecupererNomsAttributsResponse, the attribute counterpart of
    /// RecupererNomsETLs.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RecupererNomsAttributsResponse> recupererNomsAttributsMethod = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RecupererNomsAttributsResponse>(
        grpc::MethodType.Unary,
        serviceName,
        "RecupererNomsAttributs",
        emptyMarshaller,
        recupererNomsAttributsResponseMarshaller);

    /// <summary>
    /// ChargerAttribut, singular, loads one attribute by request. ChargerAttributs, plural, sends
    /// Empty.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.ChargerAttributRequest, global::TelbeZa.RPC.RetourGroupePersistantBinaireProto> chargerAttributMethod = new grpc::Method<global::TelbeZa.RPC.ChargerAttributRequest, global::TelbeZa.RPC.RetourGroupePersistantBinaireProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ChargerAttribut",
        chargerAttributRequestMarshaller,
        retourGroupePersistantBinaireProtoMarshaller);

    /// <summary>
    /// GetIsAuditActived sends Empty and replies with RetourBoolProto. SetIsAuditActived, next,
    /// changes the same setting through a request.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourBoolProto> boolFromEmptyMethod2 = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourBoolProto>(
        grpc::MethodType.Unary,
        serviceName,
        "GetIsAuditActived",
        emptyMarshaller,
        retourBoolProtoMarshaller);

    /// <summary>
    /// Setter partner of GetIsAuditActived, replying through RetourAvecErreurProto.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.SetIsAuditActivedRequest, global::TelbeZa.RPC.RetourAvecErreurProto> setIsAuditActivedMethod = new grpc::Method<global::TelbeZa.RPC.SetIsAuditActivedRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "SetIsAuditActived",
        setIsAuditActivedRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// The one descriptor replying with RetourIntProto. It reads the audit retention value that
    /// SetAuditDureeConservationEnJours writes.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourIntProto> intFromEmptyMethod = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourIntProto>(
        grpc::MethodType.Unary,
        serviceName,
        "GetAuditDureeConservationEnJours",
        emptyMarshaller,
        retourIntProtoMarshaller);

    /// <summary>
    /// Setter partner of GetAuditDureeConservationEnJours, carrying its own request type.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.SetAuditDureeConservationEnJoursRequest, global::TelbeZa.RPC.RetourAvecErreurProto> setAuditDureeConservationMethod = new grpc::Method<global::TelbeZa.RPC.SetAuditDureeConservationEnJoursRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "SetAuditDureeConservationEnJours",
        setAuditDureeConservationEnJoursRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// EnregistrerAuditChamp is the first of three audit writers, each with a distinct request
    /// type.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.EnregistrerAuditChampRequest, global::TelbeZa.RPC.RetourAvecErreurProto> enregistrerAuditChampMethod = new grpc::Method<global::TelbeZa.RPC.EnregistrerAuditChampRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EnregistrerAuditChamp",
        enregistrerAuditChampRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Writes audit entries for diffusion programmation under its own request message.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.EnregistrerAuditDiffusionProgrammationRequest, global::TelbeZa.RPC.RetourAvecErreurProto> enregistrerAuditDiffusionProgrammationMethod = new grpc::Method<global::TelbeZa.RPC.EnregistrerAuditDiffusionProgrammationRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EnregistrerAuditDiffusionProgrammation",
        enregistrerAuditDiffusionProgrammationRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Writes dashboard audit entries, the last of the three audit writers.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.EnregistrerAuditDashboardRequest, global::TelbeZa.RPC.RetourAvecErreurProto> enregistrerAuditDashboardMethod = new grpc::Method<global::TelbeZa.RPC.EnregistrerAuditDashboardRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EnregistrerAuditDashboard",
        enregistrerAuditDashboardRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Each of the three GetImpactEtDependance… descriptors uses a dedicated request and response
    /// pair, so none shares a marshaller with another call.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.GetImpactEtDependanceItemsImpactedRequest, global::TelbeZa.RPC.GetImpactEtDependanceItemsImpactedResponse> impactItemsImpactedMethod = new grpc::Method<global::TelbeZa.RPC.GetImpactEtDependanceItemsImpactedRequest, global::TelbeZa.RPC.GetImpactEtDependanceItemsImpactedResponse>(
        grpc::MethodType.Unary,
        serviceName,
        "GetImpactEtDependanceItemsImpacted",
        getImpactEtDependanceItemsImpactedRequestMarshaller,
        getImpactEtDependanceItemsImpactedResponseMarshaller);

    /// <summary>
    /// Detail query of the impact family, with its own request and reply types.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.GetImpactEtDependanceDetailRequest, global::TelbeZa.RPC.GetImpactEtDependanceDetailResponse> impactDetailMethod = new grpc::Method<global::TelbeZa.RPC.GetImpactEtDependanceDetailRequest, global::TelbeZa.RPC.GetImpactEtDependanceDetailResponse>(
        grpc::MethodType.Unary,
        serviceName,
        "GetImpactEtDependanceDetail",
        getImpactEtDependanceDetailRequestMarshaller,
        getImpactEtDependanceDetailResponseMarshaller);

    /// <summary>
    /// Model query of the impact family, the last of its three descriptors.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.GetImpactEtDependanceModelesRequest, global::TelbeZa.RPC.GetImpactEtDependanceModelesResponse> impactModelesMethod = new grpc::Method<global::TelbeZa.RPC.GetImpactEtDependanceModelesRequest, global::TelbeZa.RPC.GetImpactEtDependanceModelesResponse>(
        grpc::MethodType.Unary,
        serviceName,
        "GetImpactEtDependanceModeles",
        getImpactEtDependanceModelesRequestMarshaller,
        getImpactEtDependanceModelesResponseMarshaller);

    /// <summary>
    /// Wire name LancerMAJAlertesTemporaires, the fifth Empty → RetourAvecErreurProto descriptor.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourAvecErreurProto> retourAvecErreurFromEmptyMethod5 = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "LancerMAJAlertesTemporaires",
        emptyMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name OnFinImportExtensionsChangement, the sixth and last Empty → RetourAvecErreurProto
    /// descriptor. Unlike the DeclarerFin… calls, it sends no request fields of its own type.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourAvecErreurProto> retourAvecErreurFromEmptyMethod6 = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "OnFinImportExtensionsChangement",
        emptyMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// DeclarerFinImportExtension and DeclarerFinSuppressionExtension, next, have separate request
    /// types and share the RetourAvecErreurProto reply.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.DeclarerFinImportExtensionRequest, global::TelbeZa.RPC.RetourAvecErreurProto> declarerFinImportExtensionMethod = new grpc::Method<global::TelbeZa.RPC.DeclarerFinImportExtensionRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "DeclarerFinImportExtension",
        declarerFinImportExtensionRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// The removal-side counterpart of DeclarerFinImportExtension under its own request message.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.DeclarerFinSuppressionExtensionRequest, global::TelbeZa.RPC.RetourAvecErreurProto> declarerFinSuppressionExtensionMethod = new grpc::Method<global::TelbeZa.RPC.DeclarerFinSuppressionExtensionRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "DeclarerFinSuppressionExtension",
        declarerFinSuppressionExtensionRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Reached at "/TelbeZa.RPC.PersistanceMySystemService/EnregistrerPaletteProjet", singular,
    /// although the request type says Palettes.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.EnregistrerPalettesProjetProtoRequest, global::TelbeZa.RPC.RetourAvecErreurProto> enregistrerPalettesProjetMethod = new grpc::Method<global::TelbeZa.RPC.EnregistrerPalettesProjetProtoRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EnregistrerPaletteProjet",
        enregistrerPalettesProjetProtoRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name RecupererPalettesProjet, which sends Empty and decodes
    /// ChargerPalettesProjetResponse. It is the last descriptor, so its marshallers must already be
    /// initialized above it.
    /// </summary>
    static readonly grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.ChargerPalettesProjetResponse> chargerPalettesProjetMethod = new grpc::Method<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.ChargerPalettesProjetResponse>(
        grpc::MethodType.Unary,
        serviceName,
        "RecupererPalettesProjet",
        emptyMarshaller,
        chargerPalettesProjetResponseMarshaller);
  }
}
#pragma warning restore 0414, 1591
#endregion
