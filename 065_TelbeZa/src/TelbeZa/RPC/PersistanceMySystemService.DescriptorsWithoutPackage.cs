#pragma warning disable 0414, 1591, 8981

using grpc = global::Grpc.Core;

namespace TelbeZa.RPC {
  public static partial class PersistanceMySystemService
  {
    /// <summary>
    /// Service segment of every call path in this file. Grpc.Core joins "/", the service name, "/"
    /// and the method name, so the descriptor for "GetVersion" has the full name
    /// "/PersistanceMySystemService/GetVersion". There is no dot-qualified prefix, so the other
    /// side must register the service under exactly this unqualified, case-sensitive string. The
    /// field has to stay above the descriptors: it is a static readonly field rather than a const,
    /// so a descriptor initialized before it would read null.
    /// </summary>
    static readonly string serviceName = "PersistanceMySystemService";

    /// <summary>
    /// Marshaller for the global Empty type, used as the request side of each descriptor here whose
    /// request type is Empty, such as GetVersion, ChargerOptions and SauvegarderProjet.
    /// Marshallers.Create takes a Func&lt;T, byte[]&gt; and a Func&lt;byte[], T&gt;, so the
    /// ParseFrom method group binds to its byte-array overload. One instance serves all of those
    /// descriptors rather than each building its own.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::Empty> emptyMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::Empty.Parser.ParseFrom);
    /// <summary>
    /// Response marshaller for getVersionMethod. Like every marshaller here, it must be initialized
    /// before the descriptor that reads it. A descriptor declared above its marshaller would
    /// capture null, because this file's static initializers run in textual order.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::GetVersionResponse> getVersionResponseMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::GetVersionResponse.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for initialiserFichierMethod. That descriptor's wire name is
    /// "ChargerFichier", so searching for the string InitialiserFichier finds this type and field
    /// but not the name the server sees.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::InitialiserFichierRequest> initialiserFichierRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::InitialiserFichierRequest.Parser.ParseFrom);
    /// <summary>
    /// Response marshaller shared by a large group of descriptors, among them ChargerFichier,
    /// Initialiser, ArreterCallBacks, the eight jetonMethod fields and many Enregistrer, Supprimer
    /// and Renommer calls. Each reply of those calls is decoded by this one
    /// RetourAvecErreurProto.Parser.ParseFrom delegate. Because the field is typed
    /// Marshaller&lt;RetourAvecErreurProto&gt;, the compiler rejects pairing it with a descriptor
    /// whose response type differs.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::RetourAvecErreurProto> retourAvecErreurProtoMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::RetourAvecErreurProto.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for initialiserPersistanceMySystemMethod, which reaches the server under
    /// the short wire name "Initialiser", full path "/PersistanceMySystemService/Initialiser".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::InitialiserPersistanceMySystemRequest> initialiserPersistanceMySystemRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::InitialiserPersistanceMySystemRequest.Parser.ParseFrom);
    /// <summary>
    /// Response marshaller for callBackPersistanceMySystemMethod, whose wire name is
    /// "GetCallBacksResponse". Its request side uses the shared Empty marshaller.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::CallBackResponsePersistanceMySystem> callBackResponsePersistanceMySystemMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::CallBackResponsePersistanceMySystem.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for the "ChargerProjet" call, which answers through the single-group
    /// marshaller declared next.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ChargerProjetRequest> chargerProjetRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::ChargerProjetRequest.Parser.ParseFrom);
    /// <summary>
    /// Response marshaller for the descriptors that return one RetourGroupePersistantBinaireProto.
    /// These include ChargerProjet, ChargerConnexion, ChargerModele, ChargerDiffusion, ChargerETL,
    /// ChargerDashboard and the nine retourGroupeFromEmptyMethod fields. It is a different type
    /// from the list marshaller two fields below, so mixing the two up fails to compile rather than
    /// at run time.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::RetourGroupePersistantBinaireProto> retourGroupePersistantBinaireProtoMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::RetourGroupePersistantBinaireProto.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller used only by chargerConnexionMethod, wire name "ChargerConnexion".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ChargerConnexionRequest> chargerConnexionRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::ChargerConnexionRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for chargerDictionnaireMethod. Unlike ChargerConnexion, that call answers
    /// with the list type RetourListeGroupePersistantBinaireProto, so its descriptor pairs this
    /// marshaller with the list marshaller below.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ChargerDictionnaireRequest> chargerDictionnaireRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::ChargerDictionnaireRequest.Parser.ParseFrom);
    /// <summary>
    /// List-typed response marshaller, used by four descriptors: ChargerDictionnaire,
    /// ChargerGroupes, ListerFichiersServeurRequest and ListerDossiersDashboardsRequest. Every
    /// other group-returning call uses the single-group marshaller above.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::RetourListeGroupePersistantBinaireProto> retourListeGroupePersistantBinaireProtoMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::RetourListeGroupePersistantBinaireProto.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for chargerModeleMethod. Message types are written as
    /// global::ChargerModeleRequest, so they resolve from the global namespace, never from
    /// TelbeZa.RPC. A same-named type declared in this namespace would not be picked up.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ChargerModeleRequest> chargerModeleRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::ChargerModeleRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for the "ChargerTableCorrespondance" call, whose reply uses the shared
    /// single-group marshaller.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ChargerTableCorrespondanceRequest> chargerTableCorrespondanceRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::ChargerTableCorrespondanceRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for the descriptor field ChargerDiffusionMethod. That field name starts
    /// with a capital C while most neighbouring fields start lowercase, so references inside the
    /// class must use that exact casing.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ChargerDiffusionRequest> chargerDiffusionRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::ChargerDiffusionRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for chargerUtilisateurOuGroupeMethod, wire name
    /// "ChargerUtilisateurOuGroupe", which returns a single group.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ChargerUtilisateurOuGroupeRequest> chargerUtilisateurOuGroupeRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::ChargerUtilisateurOuGroupeRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "ChargerGroupes", one of the four calls answered with the list type
    /// rather than a single group.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ChargerGroupesRequest> chargerGroupesRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::ChargerGroupesRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "ChargerUtilisateurs". Unlike ChargerGroupes, that call returns a
    /// single RetourGroupePersistantBinaireProto, so the similar names do not imply the same
    /// response shape.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ChargerUtilisateursRequest> chargerUtilisateursRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::ChargerUtilisateursRequest.Parser.ParseFrom);
    /// <summary>
    /// Response marshaller for languesInternationalisationMethod, an Empty-request call whose wire
    /// name is "ChargerLanguesInternationalisation".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ChargerLanguesInternationalisationResponse> chargerLanguesInternationalisationResponseMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::ChargerLanguesInternationalisationResponse.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for chargerTraductionProjetMethod. The type says TraductionProjet but the
    /// wire name is "ChargerTraductionsProjet" with an s, and only the wire name must match the
    /// server.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ChargerTraductionProjetRequest> chargerTraductionProjetRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::ChargerTraductionProjetRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "EnregistrerModelManagement". Its counterpart read call,
    /// "ChargerModelsManagement", takes Empty instead.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::EnregistrerModelManagementRequest> enregistrerModelManagementRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::EnregistrerModelManagementRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for enregistrerProjectDictionnaireMethod. That descriptor's wire name is
    /// "EnregistrerProjectDictionnaireRequestsAsync", which differs from both this type name and
    /// the field name.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::EnregistrerProjectDictionnaireRequest> enregistrerProjectDictionnaireRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::EnregistrerProjectDictionnaireRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for the call whose wire name repeats the type name,
    /// "EnregistrerProjectInternationalisationRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::EnregistrerProjectInternationalisationRequest> enregistrerProjectInternationalisationRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::EnregistrerProjectInternationalisationRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "EnregistrerProjectInfRequest"; the wire string is the type name
    /// unchanged.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::EnregistrerProjectInfRequest> enregistrerProjectInfRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::EnregistrerProjectInfRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "EnregistrerConnexionRequest". The read side, ChargerConnexion, uses
    /// a separate request type declared above.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::EnregistrerConnexionRequest> enregistrerConnexionRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::EnregistrerConnexionRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "EnregistrerModele". Here the wire name drops the Request suffix that
    /// many sibling calls keep.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::EnregistrerModeleRequest> enregistrerModeleRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::EnregistrerModeleRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for the "EnregistrerInfoETLModele" call, answered with
    /// RetourAvecErreurProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::EnregistrerInfoETLModeleRequest> enregistrerInfoETLModeleRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::EnregistrerInfoETLModeleRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "EnregistrerUtilisateursRequest"; the wire name keeps the Request
    /// suffix.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::EnregistrerUtilisateursRequest> enregistrerUtilisateursRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::EnregistrerUtilisateursRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "EnregistrerDossierRequest". Dashboard folders use the separate
    /// EnregistrerDashboardDossierRequest type further down.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::EnregistrerDossierRequest> enregistrerDossierRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::EnregistrerDossierRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "EnregistrerTableCorrespondanceRequest". This message type is also
    /// used by no other descriptor in this file.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::EnregistrerTableCorrespondanceRequest> enregistrerTableCorrespondanceRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::EnregistrerTableCorrespondanceRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for the descriptor field EnregistrerDiffusionMethod, which is written
    /// with a capital E.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::EnregistrerDiffusionRequest> enregistrerDiffusionRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::EnregistrerDiffusionRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "EnregistrerInfoExpeditionDiffusionRequest", one of several
    /// RetourAvecErreurProto-returning diffusion calls.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::EnregistrerInfoExpeditionDiffusionRequest> enregistrerInfoExpeditionDiffusionRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::EnregistrerInfoExpeditionDiffusionRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "EnregistrerDossierDiffusionRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::EnregistrerDossierDiffusionRequest> enregistrerDossierDiffusionRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::EnregistrerDossierDiffusionRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "RenommerDiffusionRequest"; every Renommer call in this file answers
    /// with RetourAvecErreurProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::RenommerDiffusionRequest> renommerDiffusionRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::RenommerDiffusionRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshallers for the Supprimer calls start here. Each has its own request type, so
    /// each needs its own marshaller even though all share one response marshaller.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::SupprimerModeleRequest> supprimerModeleRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::SupprimerModeleRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "SupprimerDossierRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::SupprimerDossierRequest> supprimerDossierRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::SupprimerDossierRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "SupprimerConnexionRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::SupprimerConnexionRequest> supprimerConnexionRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::SupprimerConnexionRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "SupprimerDiffusionRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::SupprimerDiffusionRequest> supprimerDiffusionRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::SupprimerDiffusionRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "SupprimerTableCorrespondanceRequest". The matching add call uses the
    /// AjouterTableCorrespondanceRequest marshaller declared next.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::SupprimerTableCorrespondanceRequest> supprimerTableCorrespondanceRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::SupprimerTableCorrespondanceRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "AjouterTableCorrespondanceRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::AjouterTableCorrespondanceRequest> ajouterTableCorrespondanceRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::AjouterTableCorrespondanceRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for the descriptor field SupprimerFichierSourceMethod, capitalized unlike
    /// most descriptor fields.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::SupprimerFichierSourceRequest> supprimerFichierSourceRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::SupprimerFichierSourceRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for enregistrerServeursFTPMethod. Its wire name is
    /// "EnregistrerProprietesFTPServeurs", not a form of the type name.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::EnregistrerServeursFTPRequest> enregistrerServeursFTPRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::EnregistrerServeursFTPRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "ChargerEmailErreurParDefaut", which returns a single group through
    /// the shared marshaller.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ChargerEmailErreurParDefautRequest> chargerEmailErreurParDefautRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::ChargerEmailErreurParDefautRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "EnregistrerEmailErreurParDefaut".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::EnregistrerEmailErreurParDefautRequest> enregistrerEmailErreurParDefautRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::EnregistrerEmailErreurParDefautRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for enregistrerIdentifiantConnexionMethod, whose wire name is
    /// "EnregistrerListIdentifiantConnexion".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::EnregistrerIdentifiantConnexionRequest> enregistrerIdentifiantConnexionRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::EnregistrerIdentifiantConnexionRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for enregistrerProprietesOneDrivesMethod, whose wire name is
    /// "EnregistrerListProprietesOneDrive".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::EnregistrerProprietesOneDrivesRequest> enregistrerProprietesOneDrivesRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::EnregistrerProprietesOneDrivesRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for enregistrerTokensOAuthMethod, whose wire name is
    /// "EnregistrerListTokensOAuth".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::EnregistrerTokensOAuthRequest> enregistrerTokensOAuthRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::EnregistrerTokensOAuthRequest.Parser.ParseFrom);
    /// <summary>
    /// Response marshaller for RetourStringProto, used by exactly two descriptors:
    /// "ChargerProprietesCenter", with an Empty request, and "DeplacerFichierSourceRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::RetourStringProto> retourStringProtoMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::RetourStringProto.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "EnregistrerProprietesCenter". Its read counterpart returns
    /// RetourStringProto rather than a group.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::EnregistrerProprietesCenterRequest> enregistrerProprietesCenterRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::EnregistrerProprietesCenterRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "RenommerModeleRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::RenommerModeleRequest> renommerModeleRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::RenommerModeleRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "RenommerConnexionRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::RenommerConnexionRequest> renommerConnexionRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::RenommerConnexionRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "RenommerDossierRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::RenommerDossierRequest> renommerDossierRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::RenommerDossierRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "RenommerTableCorrespondanceRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::RenommerTableCorrespondanceRequest> renommerTableCorrespondanceRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::RenommerTableCorrespondanceRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for JetonProto, shared by the eight jetonMethod descriptors, jetonMethod1
    /// to jetonMethod8. All eight have identical type arguments, so only their wire strings tell
    /// them apart.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::JetonProto> jetonProtoMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::JetonProto.Parser.ParseFrom);
    /// <summary>
    /// Response marshaller for the Empty-request call "IsTablesCorrespondancesVerrouilled".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IsTablesCorrespondancesVerrouilledResponse> isTablesCorrespondancesVerrouilledResponseMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::IsTablesCorrespondancesVerrouilledResponse.Parser.ParseFrom);
    /// <summary>
    /// Response marshaller for the Empty-request call "IsGestionETLVerrouilled".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IsGestionETLVerrouilledResponse> isGestionETLVerrouilledResponseMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::IsGestionETLVerrouilledResponse.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "EcrireLogExpeditionCSV". Each of the four EcrireLog calls has its
    /// own request type and therefore its own marshaller.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::EcrireLogExpeditionCSVRequest> ecrireLogExpeditionCSVRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::EcrireLogExpeditionCSVRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "EcrireLogExpeditionErrorCSV".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::EcrireLogExpeditionErrorCSVRequest> ecrireLogExpeditionErrorCSVRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::EcrireLogExpeditionErrorCSVRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "EcrireLogETLCSV".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::EcrireLogETLCSVRequest> ecrireLogETLCSVRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::EcrireLogETLCSVRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "EcrireLogETLErrorCSV".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::EcrireLogETLErrorCSVRequest> ecrireLogETLErrorCSVRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::EcrireLogETLErrorCSVRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "ViderJournalRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ViderJournalRequest> viderJournalRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::ViderJournalRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "GetHistoriqueLancementsFromLogRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::GetHistoriqueLancementsFromLogRequest> getHistoriqueLancementsFromLogRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::GetHistoriqueLancementsFromLogRequest.Parser.ParseFrom);
    /// <summary>
    /// Response marshaller shared by the two history calls, "GetHistoriqueLancementsFromLogRequest"
    /// and "GethistoriqueLancementProgrammationFromLogRequest". Both decode replies into
    /// RetourListeLogHistoriqueLancementProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::RetourListeLogHistoriqueLancementProto> retourListeLogHistoriqueLancementProtoMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::RetourListeLogHistoriqueLancementProto.Parser.ParseFrom);
    /// <summary>
    /// The field name is spelled getHistorique with a capital H, but the message type it handles is
    /// GethistoriqueLancementProgrammationFromLogRequest with a lowercase h. The type name must be
    /// kept exactly as written.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::GethistoriqueLancementProgrammationFromLogRequest> getHistoriqueLancementProgrammationFromLogRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::GethistoriqueLancementProgrammationFromLogRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "GetDetailsFromLogRequest", paired with the RetourListeLogDetailProto
    /// response marshaller that follows.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::GetDetailsFromLogRequest> getDetailsFromLogRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::GetDetailsFromLogRequest.Parser.ParseFrom);
    /// <summary>
    /// Response marshaller for "GetDetailsFromLogRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::RetourListeLogDetailProto> retourListeLogDetailProtoMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::RetourListeLogDetailProto.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "GetDetailErreursOfObjetFromLogRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::GetDetailErreursOfObjetFromLogRequest> getDetailErreursOfObjetFromLogRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::GetDetailErreursOfObjetFromLogRequest.Parser.ParseFrom);
    /// <summary>
    /// Response marshaller for "GetDetailErreursOfObjetFromLogRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::RetourListeLogDetailErreurProto> retourListeLogDetailErreurProtoMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::RetourListeLogDetailErreurProto.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "DeplacerFichierSourceRequest", one of the two calls answered with
    /// RetourStringProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::DeplacerFichierSourceRequest> deplacerFichierSourceRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::DeplacerFichierSourceRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "RenomerDossierConfigurationSourceModeleRequest". The type and wire
    /// name both use the spelling Renomer, and that spelling must be kept.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::RenomerDossierConfigurationSourceModeleRequest> renomerDossierConfigurationSourceModeleRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::RenomerDossierConfigurationSourceModeleRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "ExporterFichierSourceRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ExporterFichierSourceRequest> exporterFichierSourceRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::ExporterFichierSourceRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "ImporterFichierSourceRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ImporterFichierSourceRequest> importerFichierSourceRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::ImporterFichierSourceRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "EnregistrerETLRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::EnregistrerETLRequest> enregistrerETLRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::EnregistrerETLRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "EnregistrerETLExecutionRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::EnregistrerETLExecutionRequest> enregistrerETLExecutionRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::EnregistrerETLExecutionRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "ChargerETL", which returns a single group.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ChargerETLRequest> chargerETLRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::ChargerETLRequest.Parser.ParseFrom);
    /// <summary>
    /// Response marshaller for the Empty-request call "RecupererNomsETLs".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::RecupererNomsETLsResponse> recupererNomsETLsResponseMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::RecupererNomsETLsResponse.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "SupprimerETLRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::SupprimerETLRequest> supprimerETLRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::SupprimerETLRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "RenommerETLRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::RenommerETLRequest> renommerETLRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::RenommerETLRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "EnregistrerProgrammationRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::EnregistrerProgrammationRequest> enregistrerProgrammationRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::EnregistrerProgrammationRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "EnregistrerProgrammationExecutionRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::EnregistrerProgrammationExecutionRequest> enregistrerProgrammationExecutionRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::EnregistrerProgrammationExecutionRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "RenommerProgrammationRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::RenommerProgrammationRequest> renommerProgrammationRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::RenommerProgrammationRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "ChargerProgrammationRequest", which returns a single group.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ChargerProgrammationRequest> chargerProgrammationRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::ChargerProgrammationRequest.Parser.ParseFrom);
    /// <summary>
    /// Response marshaller for the Empty-request call "RecupererNomsProgrammations".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::RecupererNomsProgrammationsResponse> recupererNomsProgrammationsResponseMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::RecupererNomsProgrammationsResponse.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "SupprimerProgrammationRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::SupprimerProgrammationRequest> supprimerProgrammationRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::SupprimerProgrammationRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "AjouterItemProjetRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::AjouterItemProjetRequest> ajouterItemProjetRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::AjouterItemProjetRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "VerrouillerItemRequest". It is a type of its own, not JetonProto, so
    /// it is not interchangeable with the jetonMethod descriptors.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::VerrouillerItemRequest> verrouillerItemRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::VerrouillerItemRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "DeverrouillerItemRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::DeverrouillerItemRequest> deverrouillerItemRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::DeverrouillerItemRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "RenommerItemRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::RenommerItemRequest> renommerItemRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::RenommerItemRequest.Parser.ParseFrom);
    /// <summary>
    /// The field drops the Get prefix, but it handles
    /// GetItemsProjetVerrouilledCollaboratifResponse, the reply of the Empty-request call
    /// "GetItemsProjetVerrouilledCollaboratif".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::GetItemsProjetVerrouilledCollaboratifResponse> itemsProjetVerrouilledCollaboratifResponseMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::GetItemsProjetVerrouilledCollaboratifResponse.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "GetVerrouilleursCollaboratif". It is one of the few calls with a
    /// dedicated response type, declared next.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::GetVerrouilleursCollaboratifRequest> getVerrouilleursCollaboratifRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::GetVerrouilleursCollaboratifRequest.Parser.ParseFrom);
    /// <summary>
    /// Response marshaller for "GetVerrouilleursCollaboratif".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::GetVerrouilleursCollaboratifResponse> getVerrouilleursCollaboratifResponseMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::GetVerrouilleursCollaboratifResponse.Parser.ParseFrom);
    /// <summary>
    /// Response marshaller for the Empty-request call "IsModelesPubliedVerrouilled".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IsModelesPubliedVerrouilledResponse> isModelesPubliedVerrouilledResponseMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::IsModelesPubliedVerrouilledResponse.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "IsFichierExisteRequest", whose reply is RetourAvecErreurProto rather
    /// than RetourBoolProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IsFichierExisteRequest> isFichierExisteRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::IsFichierExisteRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "IsCheminValideRequest", also answered with RetourAvecErreurProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IsCheminValideRequest> isCheminValideRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::IsCheminValideRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "IsConsoFichierExisteRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IsConsoFichierExisteRequest> isConsoFichierExisteRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::IsConsoFichierExisteRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "ListerFichiersServeurRequest", one of the four list-returning calls.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ListerFichiersServeurRequest> listerFichiersServeurRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::ListerFichiersServeurRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "ListerDossiersDashboardsRequest", another list-returning call.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ListerDossiersDashboardsRequest> listerDossiersDashboardsRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::ListerDossiersDashboardsRequest.Parser.ParseFrom);
    /// <summary>
    /// Response marshaller for RetourBoolProto, used by five descriptors: GetIsAdministrateur,
    /// AjouterProgrammeToProgrammation, SupprimerProgrammeToProgrammation,
    /// VerrouillerRepertoireProjet and GetIsAuditActived.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::RetourBoolProto> retourBoolProtoMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::RetourBoolProto.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "RetrouverAlertes", paired with its own response marshaller below.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::RetrouverAlertesRequest> retrouverAlertesRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::RetrouverAlertesRequest.Parser.ParseFrom);
    /// <summary>
    /// Response marshaller for "RetrouverAlertes".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::RetrouverAlertesResponse> retrouverAlertesResponseMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::RetrouverAlertesResponse.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "TesterAlerteRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::TesterAlerteRequest> testerAlerteRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::TesterAlerteRequest.Parser.ParseFrom);
    /// <summary>
    /// Response marshaller for the Empty-request call "GetVersionProjet". It is a different type
    /// from the GetVersionResponse used by "GetVersion".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::GetVersionProjetResponse> getVersionProjetResponseMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::GetVersionProjetResponse.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "CopierFichiersDonneesPourModeleFichier".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::CopierFichiersDonneesPourModeleFichierRequest> copierFichiersDonneesPourModeleFichierRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::CopierFichiersDonneesPourModeleFichierRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for ajouterDiffusionPersistanceMethod, whose wire name is
    /// "AjouterIPersistantToDiffusion".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::AjouterDiffusionPersistanceMySystemRequest> ajouterDiffusionPersistanceMySystemRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::AjouterDiffusionPersistanceMySystemRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "VerrouillerDiffusionRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::VerrouillerDiffusionRequest> verrouillerDiffusionRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::VerrouillerDiffusionRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for deverrouillerDiffusionMethod, whose wire string is spelled
    /// "DeverouillerDiffusionRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::DeverrouillerDiffusionRequest> deverrouillerDiffusionRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::DeverrouillerDiffusionRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "VerrouillerDashboardRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::VerrouillerDashboardRequest> verrouillerDashboardRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::VerrouillerDashboardRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for deverrouillerDashboardMethod, whose wire string is spelled
    /// "DeverouillerDashboardRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::DeverrouillerDashboardRequest> deverrouillerDashboardRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::DeverrouillerDashboardRequest.Parser.ParseFrom);
    /// <summary>
    /// Response marshaller for the Empty-request call "GetDiffusionsVerrouilled".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::GetDiffusionsVerrouilledResponse> getDiffusionsVerrouilledResponseMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::GetDiffusionsVerrouilledResponse.Parser.ParseFrom);
    /// <summary>
    /// Response marshaller for the Empty-request call "GetDashboardsVerrouilled".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::GetDashboardsVerrouilledResponse> getDashboardsVerrouilledResponseMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::GetDashboardsVerrouilledResponse.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "GetDashboardsModified", paired with the response marshaller that
    /// follows.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::GetDashboardsModifiedRequest> getDashboardsModifiedRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::GetDashboardsModifiedRequest.Parser.ParseFrom);
    /// <summary>
    /// Response marshaller for "GetDashboardsModified".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::GetDashboardsModifiedResponse> getDashboardsModifiedResponseMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::GetDashboardsModifiedResponse.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "NotifierServeurSMTPRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::NotifierServeurSMTPRequest> notifierServeurSMTPRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::NotifierServeurSMTPRequest.Parser.ParseFrom);
    /// <summary>
    /// Response marshaller for the Empty-request call "IsEmailSiErreurMessengerVerrouilled".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IsEmailSiErreurMessengerVerrouilledResponse> isEmailSiErreurMessengerVerrouilledResponseMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::IsEmailSiErreurMessengerVerrouilledResponse.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "LogUndoRedoRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::LogUndoRedoRequest> logUndoRedoRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::LogUndoRedoRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "AjouterProgrammeToProgrammation". That call answers with
    /// RetourBoolProto, not RetourAvecErreurProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::AjouterProgrammeToProgrammationRequest> ajouterProgrammeToProgrammationRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::AjouterProgrammeToProgrammationRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "SupprimerProgrammeToProgrammation". It is the one Supprimer call in
    /// this file whose reply is RetourBoolProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::SupprimerProgrammeToProgrammationRequest> supprimerProgrammeToProgrammationRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::SupprimerProgrammeToProgrammationRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "ChargerDashboard".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ChargerDashboardRequest> chargerDashboardRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::ChargerDashboardRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "EnregistrerDashboardRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::EnregistrerDashboardRequest> enregistrerDashboardRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::EnregistrerDashboardRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "EnregistrerDashboardDossierRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::EnregistrerDashboardDossierRequest> enregistrerDashboardDossierRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::EnregistrerDashboardDossierRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "SupprimerDashboardRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::SupprimerDashboardRequest> supprimerDashboardRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::SupprimerDashboardRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "SupprimerDashboardDossierRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::SupprimerDashboardDossierRequest> supprimerDashboardDossierRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::SupprimerDashboardDossierRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "RenommerDashboardRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::RenommerDashboardRequest> renommerDashboardRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::RenommerDashboardRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for the descriptor field DeplacerDashboardMethod, which is capitalized.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::DeplacerDashboardRequest> deplacerDashboardRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::DeplacerDashboardRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "DeplacerDossierDashboardRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::DeplacerDossierDashboardRequest> deplacerDossierDashboardRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::DeplacerDossierDashboardRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "MettreAJourIdDashboardRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::MettreAJourIdDashboardRequest> mettreAJourIdDashboardRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::MettreAJourIdDashboardRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller shared by four descriptors: ValiderPresenceFichiersProjet,
    /// ValiderValiditeFichiersProjet, ValiderEspaceMemoireProjet and VerrouillerRepertoireProjet.
    /// Their responses differ, so each descriptor picks its own response marshaller.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::NomProjetProtoRequest> nomProjetProtoRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::NomProjetProtoRequest.Parser.ParseFrom);
    /// <summary>
    /// Response marshaller used only by "ValiderPresenceFichiersProjet". It is a separate type from
    /// RetourAvecErreurProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::RetourAvecListErreurProto> retourAvecListErreurProtoMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::RetourAvecListErreurProto.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "EnregistrerAttributRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::EnregistrerAttributRequest> enregistrerAttributRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::EnregistrerAttributRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "ExporterFichierDiffusedRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ExporterFichierDiffusedRequest> exporterFichierDiffusedRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::ExporterFichierDiffusedRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "ImporterFichierDiffusedRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ImporterFichierDiffusedRequest> importerFichierDiffusedRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::ImporterFichierDiffusedRequest.Parser.ParseFrom);
    /// <summary>
    /// Response marshaller for the Empty-request call "RecupererNomsAttributs".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::RecupererNomsAttributsResponse> recupererNomsAttributsResponseMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::RecupererNomsAttributsResponse.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "ChargerAttributRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ChargerAttributRequest> chargerAttributRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::ChargerAttributRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "SetIsAuditActivedRequest". The matching read call,
    /// "GetIsAuditActived", takes Empty and returns RetourBoolProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::SetIsAuditActivedRequest> setIsAuditActivedRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::SetIsAuditActivedRequest.Parser.ParseFrom);
    /// <summary>
    /// Response marshaller used only by "GetAuditDureeConservationEnJours".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::RetourIntProto> retourIntProtoMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::RetourIntProto.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "SetAuditDureeConservationEnJoursRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::SetAuditDureeConservationEnJoursRequest> setAuditDureeConservationEnJoursRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::SetAuditDureeConservationEnJoursRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "EnregistrerAuditChampRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::EnregistrerAuditChampRequest> enregistrerAuditChampRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::EnregistrerAuditChampRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "EnregistrerAuditDiffusionProgrammationRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::EnregistrerAuditDiffusionProgrammationRequest> enregistrerAuditDiffusionProgrammationRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::EnregistrerAuditDiffusionProgrammationRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "EnregistrerAuditDashboardRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::EnregistrerAuditDashboardRequest> enregistrerAuditDashboardRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::EnregistrerAuditDashboardRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "GetImpactEtDependanceItemsImpactedRequest". Each of the three impact
    /// calls has a dedicated request and response pair.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::GetImpactEtDependanceItemsImpactedRequest> getImpactEtDependanceItemsImpactedRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::GetImpactEtDependanceItemsImpactedRequest.Parser.ParseFrom);
    /// <summary>
    /// Response marshaller for "GetImpactEtDependanceItemsImpactedRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::GetImpactEtDependanceItemsImpactedResponse> getImpactEtDependanceItemsImpactedResponseMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::GetImpactEtDependanceItemsImpactedResponse.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "GetImpactEtDependanceDetailRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::GetImpactEtDependanceDetailRequest> getImpactEtDependanceDetailRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::GetImpactEtDependanceDetailRequest.Parser.ParseFrom);
    /// <summary>
    /// Response marshaller for "GetImpactEtDependanceDetailRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::GetImpactEtDependanceDetailResponse> getImpactEtDependanceDetailResponseMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::GetImpactEtDependanceDetailResponse.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "GetImpactEtDependanceModelesRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::GetImpactEtDependanceModelesRequest> getImpactEtDependanceModelesRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::GetImpactEtDependanceModelesRequest.Parser.ParseFrom);
    /// <summary>
    /// Response marshaller for "GetImpactEtDependanceModelesRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::GetImpactEtDependanceModelesResponse> getImpactEtDependanceModelesResponseMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::GetImpactEtDependanceModelesResponse.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "DeclarerFinImportExtensionRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::DeclarerFinImportExtensionRequest> declarerFinImportExtensionRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::DeclarerFinImportExtensionRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "DeclarerFinSuppressionExtensionRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::DeclarerFinSuppressionExtensionRequest> declarerFinSuppressionExtensionRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::DeclarerFinSuppressionExtensionRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for "EnregistrerPalettesProjetProtoRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::EnregistrerPalettesProjetProtoRequest> enregistrerPalettesProjetProtoRequestMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::EnregistrerPalettesProjetProtoRequest.Parser.ParseFrom);
    /// <summary>
    /// Last marshaller, the response side of "ChargerPalettesProjet". It must stay above that
    /// descriptor at the end of the file for the same initialization-order reason as the rest.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ChargerPalettesProjetResponse> chargerPalettesProjetResponseMarshaller = grpc::Marshallers.Create(__Helper_SerializeMessage, global::ChargerPalettesProjetResponse.Parser.ParseFrom);

    /// <summary>
    /// Unary descriptor: one Empty request in, one GetVersionResponse out. Its full name is
    /// "/PersistanceMySystemService/GetVersion". That exact, case-sensitive string is what both
    /// ends must agree on, while the field name never leaves this process.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Empty, global::GetVersionResponse> getVersionMethod = new grpc::Method<global::Empty, global::GetVersionResponse>(
        grpc::MethodType.Unary,
        serviceName,
        "GetVersion",
        emptyMarshaller,
        getVersionResponseMarshaller);

    /// <summary>
    /// The field is named for initialisation, but the wire name is "ChargerFichier", full path
    /// "/PersistanceMySystemService/ChargerFichier". Renaming the field changes nothing for peers;
    /// editing the string changes which remote method is called.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::InitialiserFichierRequest, global::RetourAvecErreurProto> initialiserFichierMethod = new grpc::Method<global::InitialiserFichierRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ChargerFichier",
        initialiserFichierRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "Initialiser". It shares its response marshaller with ChargerFichier, so both
    /// decode replies with the same RetourAvecErreurProto.Parser.ParseFrom delegate.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::InitialiserPersistanceMySystemRequest, global::RetourAvecErreurProto> initialiserPersistanceMySystemMethod = new grpc::Method<global::InitialiserPersistanceMySystemRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "Initialiser",
        initialiserPersistanceMySystemRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "GetCallBacksResponse". Because the call is unary, each invocation yields exactly
    /// one CallBackResponsePersistanceMySystem; getting another reply takes another call.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Empty, global::CallBackResponsePersistanceMySystem> callBackPersistanceMySystemMethod = new grpc::Method<global::Empty, global::CallBackResponsePersistanceMySystem>(
        grpc::MethodType.Unary,
        serviceName,
        "GetCallBacksResponse",
        emptyMarshaller,
        callBackResponsePersistanceMySystemMarshaller);

    /// <summary>
    /// First of six descriptors typed Empty to RetourAvecErreurProto,
    /// retourAvecErreurFromEmptyMethod1 to 6, numbered in declaration order. With identical type
    /// arguments the compiler cannot tell them apart. Only the wire string, here
    /// "ArreterCallBacks", decides which remote method runs, so swapping two of these fields at a
    /// call site goes unnoticed until run time.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Empty, global::RetourAvecErreurProto> retourAvecErreurFromEmptyMethod1 = new grpc::Method<global::Empty, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ArreterCallBacks",
        emptyMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "ChargerProjet", full path "/PersistanceMySystemService/ChargerProjet". It takes
    /// ChargerProjetRequest and returns a single RetourGroupePersistantBinaireProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ChargerProjetRequest, global::RetourGroupePersistantBinaireProto> chargerProjetMethod = new grpc::Method<global::ChargerProjetRequest, global::RetourGroupePersistantBinaireProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ChargerProjet",
        chargerProjetRequestMarshaller,
        retourGroupePersistantBinaireProtoMarshaller);

    /// <summary>
    /// First of nine descriptors typed Empty to RetourGroupePersistantBinaireProto,
    /// retourGroupeFromEmptyMethod1 to 9 in declaration order. The number says nothing about the
    /// operation; the wire name, here "ChargerListeDePersistants", is the only thing that
    /// distinguishes them.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Empty, global::RetourGroupePersistantBinaireProto> retourGroupeFromEmptyMethod1 = new grpc::Method<global::Empty, global::RetourGroupePersistantBinaireProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ChargerListeDePersistants",
        emptyMarshaller,
        retourGroupePersistantBinaireProtoMarshaller);

    /// <summary>
    /// Wire name "ChargerConnexion". Its request type is used by no other descriptor.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ChargerConnexionRequest, global::RetourGroupePersistantBinaireProto> chargerConnexionMethod = new grpc::Method<global::ChargerConnexionRequest, global::RetourGroupePersistantBinaireProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ChargerConnexion",
        chargerConnexionRequestMarshaller,
        retourGroupePersistantBinaireProtoMarshaller);

    /// <summary>
    /// Wire name "ChargerDictionnaire". Unlike most Charger calls it returns the list type, so its
    /// response marshaller is retourListeGroupePersistantBinaireProtoMarshaller.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ChargerDictionnaireRequest, global::RetourListeGroupePersistantBinaireProto> chargerDictionnaireMethod = new grpc::Method<global::ChargerDictionnaireRequest, global::RetourListeGroupePersistantBinaireProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ChargerDictionnaire",
        chargerDictionnaireRequestMarshaller,
        retourListeGroupePersistantBinaireProtoMarshaller);

    /// <summary>
    /// Wire name "ChargerModele", full path "/PersistanceMySystemService/ChargerModele", returning
    /// a single group.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ChargerModeleRequest, global::RetourGroupePersistantBinaireProto> chargerModeleMethod = new grpc::Method<global::ChargerModeleRequest, global::RetourGroupePersistantBinaireProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ChargerModele",
        chargerModeleRequestMarshaller,
        retourGroupePersistantBinaireProtoMarshaller);

    /// <summary>
    /// Wire name "ChargerTableCorrespondance". It uses the shared single-group response marshaller.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ChargerTableCorrespondanceRequest, global::RetourGroupePersistantBinaireProto> chargerTableCorrespondanceMethod = new grpc::Method<global::ChargerTableCorrespondanceRequest, global::RetourGroupePersistantBinaireProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ChargerTableCorrespondance",
        chargerTableCorrespondanceRequestMarshaller,
        retourGroupePersistantBinaireProtoMarshaller);

    /// <summary>
    /// The field is capitalized, ChargerDiffusionMethod, unlike most descriptor fields. The wire
    /// name is "ChargerDiffusion".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ChargerDiffusionRequest, global::RetourGroupePersistantBinaireProto> ChargerDiffusionMethod = new grpc::Method<global::ChargerDiffusionRequest, global::RetourGroupePersistantBinaireProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ChargerDiffusion",
        chargerDiffusionRequestMarshaller,
        retourGroupePersistantBinaireProtoMarshaller);

    /// <summary>
    /// Second Empty-to-group descriptor. Its wire name "ChargerOptions" is the only thing
    /// separating it from the other eight.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Empty, global::RetourGroupePersistantBinaireProto> retourGroupeFromEmptyMethod2 = new grpc::Method<global::Empty, global::RetourGroupePersistantBinaireProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ChargerOptions",
        emptyMarshaller,
        retourGroupePersistantBinaireProtoMarshaller);

    /// <summary>
    /// Wire name "ChargerUtilisateurOuGroupe", returning a single group.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ChargerUtilisateurOuGroupeRequest, global::RetourGroupePersistantBinaireProto> chargerUtilisateurOuGroupeMethod = new grpc::Method<global::ChargerUtilisateurOuGroupeRequest, global::RetourGroupePersistantBinaireProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ChargerUtilisateurOuGroupe",
        chargerUtilisateurOuGroupeRequestMarshaller,
        retourGroupePersistantBinaireProtoMarshaller);

    /// <summary>
    /// Wire name "ChargerGroupes", returning the list type.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ChargerGroupesRequest, global::RetourListeGroupePersistantBinaireProto> chargerGroupesMethod = new grpc::Method<global::ChargerGroupesRequest, global::RetourListeGroupePersistantBinaireProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ChargerGroupes",
        chargerGroupesRequestMarshaller,
        retourListeGroupePersistantBinaireProtoMarshaller);

    /// <summary>
    /// Wire name "ChargerUtilisateurs". Despite the plural, it returns a single group, not the list
    /// type used by ChargerGroupes.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ChargerUtilisateursRequest, global::RetourGroupePersistantBinaireProto> chargerUtilisateursMethod = new grpc::Method<global::ChargerUtilisateursRequest, global::RetourGroupePersistantBinaireProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ChargerUtilisateurs",
        chargerUtilisateursRequestMarshaller,
        retourGroupePersistantBinaireProtoMarshaller);

    /// <summary>
    /// Field languesInternationalisationMethod, wire name "ChargerLanguesInternationalisation". It
    /// has an Empty request and a dedicated response type.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Empty, global::ChargerLanguesInternationalisationResponse> languesInternationalisationMethod = new grpc::Method<global::Empty, global::ChargerLanguesInternationalisationResponse>(
        grpc::MethodType.Unary,
        serviceName,
        "ChargerLanguesInternationalisation",
        emptyMarshaller,
        chargerLanguesInternationalisationResponseMarshaller);

    /// <summary>
    /// Wire name "ChargerTraductionsProjet", plural, while the request type is
    /// ChargerTraductionProjetRequest. Only the string must match the server.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ChargerTraductionProjetRequest, global::RetourGroupePersistantBinaireProto> chargerTraductionProjetMethod = new grpc::Method<global::ChargerTraductionProjetRequest, global::RetourGroupePersistantBinaireProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ChargerTraductionsProjet",
        chargerTraductionProjetRequestMarshaller,
        retourGroupePersistantBinaireProtoMarshaller);

    /// <summary>
    /// Third Empty-to-group descriptor, wire name "ChargerModelsManagement".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Empty, global::RetourGroupePersistantBinaireProto> retourGroupeFromEmptyMethod3 = new grpc::Method<global::Empty, global::RetourGroupePersistantBinaireProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ChargerModelsManagement",
        emptyMarshaller,
        retourGroupePersistantBinaireProtoMarshaller);

    /// <summary>
    /// Wire name "EnregistrerModelManagement", full path
    /// "/PersistanceMySystemService/EnregistrerModelManagement".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::EnregistrerModelManagementRequest, global::RetourAvecErreurProto> enregistrerModelManagementMethod = new grpc::Method<global::EnregistrerModelManagementRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EnregistrerModelManagement",
        enregistrerModelManagementRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "EnregistrerProjectDictionnaireRequestsAsync". It keeps that full string, suffix
    /// included, as the remote method name; dropping the Async part would address a different
    /// method.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::EnregistrerProjectDictionnaireRequest, global::RetourAvecErreurProto> enregistrerProjectDictionnaireMethod = new grpc::Method<global::EnregistrerProjectDictionnaireRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EnregistrerProjectDictionnaireRequestsAsync",
        enregistrerProjectDictionnaireRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "EnregistrerProjectInternationalisationRequest", identical to the request type
    /// name.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::EnregistrerProjectInternationalisationRequest, global::RetourAvecErreurProto> enregistrerProjectInternationalisationMethod = new grpc::Method<global::EnregistrerProjectInternationalisationRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EnregistrerProjectInternationalisationRequest",
        enregistrerProjectInternationalisationRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "EnregistrerProjectInfRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::EnregistrerProjectInfRequest, global::RetourAvecErreurProto> enregistrerProjectInfMethod = new grpc::Method<global::EnregistrerProjectInfRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EnregistrerProjectInfRequest",
        enregistrerProjectInfRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "EnregistrerConnexionRequest", full path
    /// "/PersistanceMySystemService/EnregistrerConnexionRequest". The Request suffix is part of the
    /// method name here, unlike "ChargerConnexion".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::EnregistrerConnexionRequest, global::RetourAvecErreurProto> enregistrerConnexionMethod = new grpc::Method<global::EnregistrerConnexionRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EnregistrerConnexionRequest",
        enregistrerConnexionRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "EnregistrerModele", without the Request suffix that the type carries.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::EnregistrerModeleRequest, global::RetourAvecErreurProto> enregistrerModeleMethod = new grpc::Method<global::EnregistrerModeleRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EnregistrerModele",
        enregistrerModeleRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "EnregistrerInfoETLModele".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::EnregistrerInfoETLModeleRequest, global::RetourAvecErreurProto> enregistrerInfoETLModeleMethod = new grpc::Method<global::EnregistrerInfoETLModeleRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EnregistrerInfoETLModele",
        enregistrerInfoETLModeleRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "EnregistrerUtilisateursRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::EnregistrerUtilisateursRequest, global::RetourAvecErreurProto> enregistrerUtilisateursMethod = new grpc::Method<global::EnregistrerUtilisateursRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EnregistrerUtilisateursRequest",
        enregistrerUtilisateursRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "EnregistrerDossierRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::EnregistrerDossierRequest, global::RetourAvecErreurProto> enregistrerDossierMethod = new grpc::Method<global::EnregistrerDossierRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EnregistrerDossierRequest",
        enregistrerDossierRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "EnregistrerTableCorrespondanceRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::EnregistrerTableCorrespondanceRequest, global::RetourAvecErreurProto> enregistrerTableCorrespondanceMethod = new grpc::Method<global::EnregistrerTableCorrespondanceRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EnregistrerTableCorrespondanceRequest",
        enregistrerTableCorrespondanceRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// The field is capitalized, EnregistrerDiffusionMethod. The wire name is
    /// "EnregistrerDiffusionRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::EnregistrerDiffusionRequest, global::RetourAvecErreurProto> EnregistrerDiffusionMethod = new grpc::Method<global::EnregistrerDiffusionRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EnregistrerDiffusionRequest",
        enregistrerDiffusionRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "EnregistrerInfoExpeditionDiffusionRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::EnregistrerInfoExpeditionDiffusionRequest, global::RetourAvecErreurProto> enregistrerInfoExpeditionDiffusionMethod = new grpc::Method<global::EnregistrerInfoExpeditionDiffusionRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EnregistrerInfoExpeditionDiffusionRequest",
        enregistrerInfoExpeditionDiffusionRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "EnregistrerDossierDiffusionRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::EnregistrerDossierDiffusionRequest, global::RetourAvecErreurProto> enregistrerDossierDiffusionMethod = new grpc::Method<global::EnregistrerDossierDiffusionRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EnregistrerDossierDiffusionRequest",
        enregistrerDossierDiffusionRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "RenommerDiffusionRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::RenommerDiffusionRequest, global::RetourAvecErreurProto> renommerDiffusionMethod = new grpc::Method<global::RenommerDiffusionRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "RenommerDiffusionRequest",
        renommerDiffusionRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "SupprimerModeleRequest", full path
    /// "/PersistanceMySystemService/SupprimerModeleRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::SupprimerModeleRequest, global::RetourAvecErreurProto> supprimerModeleMethod = new grpc::Method<global::SupprimerModeleRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "SupprimerModeleRequest",
        supprimerModeleRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "SupprimerDossierRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::SupprimerDossierRequest, global::RetourAvecErreurProto> supprimerDossierMethod = new grpc::Method<global::SupprimerDossierRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "SupprimerDossierRequest",
        supprimerDossierRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "SupprimerConnexionRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::SupprimerConnexionRequest, global::RetourAvecErreurProto> supprimerConnexionMethod = new grpc::Method<global::SupprimerConnexionRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "SupprimerConnexionRequest",
        supprimerConnexionRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "SupprimerDiffusionRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::SupprimerDiffusionRequest, global::RetourAvecErreurProto> supprimerDiffusionMethod = new grpc::Method<global::SupprimerDiffusionRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "SupprimerDiffusionRequest",
        supprimerDiffusionRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "SupprimerTableCorrespondanceRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::SupprimerTableCorrespondanceRequest, global::RetourAvecErreurProto> supprimerTableCorrespondanceMethod = new grpc::Method<global::SupprimerTableCorrespondanceRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "SupprimerTableCorrespondanceRequest",
        supprimerTableCorrespondanceRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "AjouterTableCorrespondanceRequest". It has the same response type as the
    /// Supprimer call above, but a different request type, so the two cannot be confused at compile
    /// time.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::AjouterTableCorrespondanceRequest, global::RetourAvecErreurProto> ajouterTableCorrespondanceMethod = new grpc::Method<global::AjouterTableCorrespondanceRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "AjouterTableCorrespondanceRequest",
        ajouterTableCorrespondanceRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// The field is capitalized, SupprimerFichierSourceMethod. The wire name is
    /// "SupprimerFichierSourceRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::SupprimerFichierSourceRequest, global::RetourAvecErreurProto> SupprimerFichierSourceMethod = new grpc::Method<global::SupprimerFichierSourceRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "SupprimerFichierSourceRequest",
        supprimerFichierSourceRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Fourth Empty-to-group descriptor, wire name "ChargerListeDossierConfigurationSources".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Empty, global::RetourGroupePersistantBinaireProto> retourGroupeFromEmptyMethod4 = new grpc::Method<global::Empty, global::RetourGroupePersistantBinaireProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ChargerListeDossierConfigurationSources",
        emptyMarshaller,
        retourGroupePersistantBinaireProtoMarshaller);

    /// <summary>
    /// The field says ServeursFTP, but the wire name is "EnregistrerProprietesFTPServeurs", full
    /// path "/PersistanceMySystemService/EnregistrerProprietesFTPServeurs".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::EnregistrerServeursFTPRequest, global::RetourAvecErreurProto> enregistrerServeursFTPMethod = new grpc::Method<global::EnregistrerServeursFTPRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EnregistrerProprietesFTPServeurs",
        enregistrerServeursFTPRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "ChargerEmailErreurParDefaut". Unlike the Empty-request Charger calls, it takes a
    /// request message and returns a single group.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ChargerEmailErreurParDefautRequest, global::RetourGroupePersistantBinaireProto> chargerEmailErreurParDefautMethod = new grpc::Method<global::ChargerEmailErreurParDefautRequest, global::RetourGroupePersistantBinaireProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ChargerEmailErreurParDefaut",
        chargerEmailErreurParDefautRequestMarshaller,
        retourGroupePersistantBinaireProtoMarshaller);

    /// <summary>
    /// Wire name "EnregistrerEmailErreurParDefaut".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::EnregistrerEmailErreurParDefautRequest, global::RetourAvecErreurProto> enregistrerEmailErreurParDefautMethod = new grpc::Method<global::EnregistrerEmailErreurParDefautRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EnregistrerEmailErreurParDefaut",
        enregistrerEmailErreurParDefautRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Fifth Empty-to-group descriptor, wire name "ChargerListIdentifiantConnexion".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Empty, global::RetourGroupePersistantBinaireProto> retourGroupeFromEmptyMethod5 = new grpc::Method<global::Empty, global::RetourGroupePersistantBinaireProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ChargerListIdentifiantConnexion",
        emptyMarshaller,
        retourGroupePersistantBinaireProtoMarshaller);

    /// <summary>
    /// Wire name "EnregistrerListIdentifiantConnexion", which adds List compared with the field
    /// name.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::EnregistrerIdentifiantConnexionRequest, global::RetourAvecErreurProto> enregistrerIdentifiantConnexionMethod = new grpc::Method<global::EnregistrerIdentifiantConnexionRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EnregistrerListIdentifiantConnexion",
        enregistrerIdentifiantConnexionRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Sixth Empty-to-group descriptor, wire name "ChargerListPropietesOnedrive". It is spelled
    /// differently from its save counterpart "EnregistrerListProprietesOneDrive", in both the
    /// Propietes part and the casing of Onedrive, so neither name can be derived from the other.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Empty, global::RetourGroupePersistantBinaireProto> retourGroupeFromEmptyMethod6 = new grpc::Method<global::Empty, global::RetourGroupePersistantBinaireProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ChargerListPropietesOnedrive",
        emptyMarshaller,
        retourGroupePersistantBinaireProtoMarshaller);

    /// <summary>
    /// Wire name "EnregistrerListProprietesOneDrive".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::EnregistrerProprietesOneDrivesRequest, global::RetourAvecErreurProto> enregistrerProprietesOneDrivesMethod = new grpc::Method<global::EnregistrerProprietesOneDrivesRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EnregistrerListProprietesOneDrive",
        enregistrerProprietesOneDrivesRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Seventh Empty-to-group descriptor, wire name "ChargerListTokensOAuth".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Empty, global::RetourGroupePersistantBinaireProto> retourGroupeFromEmptyMethod7 = new grpc::Method<global::Empty, global::RetourGroupePersistantBinaireProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ChargerListTokensOAuth",
        emptyMarshaller,
        retourGroupePersistantBinaireProtoMarshaller);

    /// <summary>
    /// Wire name "EnregistrerListTokensOAuth".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::EnregistrerTokensOAuthRequest, global::RetourAvecErreurProto> enregistrerTokensOAuthMethod = new grpc::Method<global::EnregistrerTokensOAuthRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EnregistrerListTokensOAuth",
        enregistrerTokensOAuthRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// The only descriptor typed Empty to RetourStringProto, wire name "ChargerProprietesCenter".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Empty, global::RetourStringProto> retourStringFromEmptyMethod = new grpc::Method<global::Empty, global::RetourStringProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ChargerProprietesCenter",
        emptyMarshaller,
        retourStringProtoMarshaller);

    /// <summary>
    /// Wire name "EnregistrerProprietesCenter". Its reply is RetourAvecErreurProto, not the
    /// RetourStringProto of the read call.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::EnregistrerProprietesCenterRequest, global::RetourAvecErreurProto> enregistrerProprietesCenterMethod = new grpc::Method<global::EnregistrerProprietesCenterRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EnregistrerProprietesCenter",
        enregistrerProprietesCenterRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Second Empty-to-RetourAvecErreurProto descriptor, wire name "VerifDirectoryRepository".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Empty, global::RetourAvecErreurProto> retourAvecErreurFromEmptyMethod2 = new grpc::Method<global::Empty, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "VerifDirectoryRepository",
        emptyMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "RenommerModeleRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::RenommerModeleRequest, global::RetourAvecErreurProto> renommerModeleMethod = new grpc::Method<global::RenommerModeleRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "RenommerModeleRequest",
        renommerModeleRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "RenommerConnexionRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::RenommerConnexionRequest, global::RetourAvecErreurProto> renommerConnexionMethod = new grpc::Method<global::RenommerConnexionRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "RenommerConnexionRequest",
        renommerConnexionRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "RenommerDossierRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::RenommerDossierRequest, global::RetourAvecErreurProto> renommerDossierMethod = new grpc::Method<global::RenommerDossierRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "RenommerDossierRequest",
        renommerDossierRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "RenommerTableCorrespondanceRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::RenommerTableCorrespondanceRequest, global::RetourAvecErreurProto> renommerTableCorrespondanceMethod = new grpc::Method<global::RenommerTableCorrespondanceRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "RenommerTableCorrespondanceRequest",
        renommerTableCorrespondanceRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// First of the eight JetonProto-to-RetourAvecErreurProto descriptors, wire name
    /// "VerrouillerTablesCorrespondances". It and jetonMethod2 differ only in that string, so a
    /// call site that picks the wrong field still compiles and reaches the other remote method.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::JetonProto, global::RetourAvecErreurProto> jetonMethod1 = new grpc::Method<global::JetonProto, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "VerrouillerTablesCorrespondances",
        jetonProtoMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// jetonMethod2, wire name "DeverrouillerTablesCorrespondances". It shares every marshaller
    /// with jetonMethod1.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::JetonProto, global::RetourAvecErreurProto> jetonMethod2 = new grpc::Method<global::JetonProto, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "DeverrouillerTablesCorrespondances",
        jetonProtoMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "IsTablesCorrespondancesVerrouilled". It has an Empty request and a dedicated
    /// response type.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Empty, global::IsTablesCorrespondancesVerrouilledResponse> tablesCorrespondancesVerrouilledMethod = new grpc::Method<global::Empty, global::IsTablesCorrespondancesVerrouilledResponse>(
        grpc::MethodType.Unary,
        serviceName,
        "IsTablesCorrespondancesVerrouilled",
        emptyMarshaller,
        isTablesCorrespondancesVerrouilledResponseMarshaller);

    /// <summary>
    /// jetonMethod3, wire name "VerrouillerGestionETL".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::JetonProto, global::RetourAvecErreurProto> jetonMethod3 = new grpc::Method<global::JetonProto, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "VerrouillerGestionETL",
        jetonProtoMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// jetonMethod4, wire name "DeverrouillerGestionETL".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::JetonProto, global::RetourAvecErreurProto> jetonMethod4 = new grpc::Method<global::JetonProto, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "DeverrouillerGestionETL",
        jetonProtoMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "IsGestionETLVerrouilled".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Empty, global::IsGestionETLVerrouilledResponse> gestionETLVerrouilledMethod = new grpc::Method<global::Empty, global::IsGestionETLVerrouilledResponse>(
        grpc::MethodType.Unary,
        serviceName,
        "IsGestionETLVerrouilled",
        emptyMarshaller,
        isGestionETLVerrouilledResponseMarshaller);

    /// <summary>
    /// Wire name "EcrireLogExpeditionCSV", full path
    /// "/PersistanceMySystemService/EcrireLogExpeditionCSV".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::EcrireLogExpeditionCSVRequest, global::RetourAvecErreurProto> ecrireLogExpeditionCSVMethod = new grpc::Method<global::EcrireLogExpeditionCSVRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EcrireLogExpeditionCSV",
        ecrireLogExpeditionCSVRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "EcrireLogExpeditionErrorCSV".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::EcrireLogExpeditionErrorCSVRequest, global::RetourAvecErreurProto> ecrireLogExpeditionErrorCSVMethod = new grpc::Method<global::EcrireLogExpeditionErrorCSVRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EcrireLogExpeditionErrorCSV",
        ecrireLogExpeditionErrorCSVRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "EcrireLogETLCSV".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::EcrireLogETLCSVRequest, global::RetourAvecErreurProto> ecrireLogETLCSVMethod = new grpc::Method<global::EcrireLogETLCSVRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EcrireLogETLCSV",
        ecrireLogETLCSVRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "EcrireLogETLErrorCSV".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::EcrireLogETLErrorCSVRequest, global::RetourAvecErreurProto> ecrireLogETLErrorCSVMethod = new grpc::Method<global::EcrireLogETLErrorCSVRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EcrireLogETLErrorCSV",
        ecrireLogETLErrorCSVRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "ViderJournalRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ViderJournalRequest, global::RetourAvecErreurProto> viderJournalMethod = new grpc::Method<global::ViderJournalRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ViderJournalRequest",
        viderJournalRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "GetHistoriqueLancementsFromLogRequest". It uses the same response marshaller as
    /// the next descriptor, so both replies decode into RetourListeLogHistoriqueLancementProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::GetHistoriqueLancementsFromLogRequest, global::RetourListeLogHistoriqueLancementProto> getHistoriqueLancementsMethod = new grpc::Method<global::GetHistoriqueLancementsFromLogRequest, global::RetourListeLogHistoriqueLancementProto>(
        grpc::MethodType.Unary,
        serviceName,
        "GetHistoriqueLancementsFromLogRequest",
        getHistoriqueLancementsFromLogRequestMarshaller,
        retourListeLogHistoriqueLancementProtoMarshaller);

    /// <summary>
    /// Field getHistoriqueLancementProgrammationMethod. Its wire name keeps the lowercase h of the
    /// request type, "GethistoriqueLancementProgrammationFromLogRequest", and that casing must be
    /// sent unchanged, since the method path is matched case-sensitively.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::GethistoriqueLancementProgrammationFromLogRequest, global::RetourListeLogHistoriqueLancementProto> getHistoriqueLancementProgrammationMethod = new grpc::Method<global::GethistoriqueLancementProgrammationFromLogRequest, global::RetourListeLogHistoriqueLancementProto>(
        grpc::MethodType.Unary,
        serviceName,
        "GethistoriqueLancementProgrammationFromLogRequest",
        getHistoriqueLancementProgrammationFromLogRequestMarshaller,
        retourListeLogHistoriqueLancementProtoMarshaller);

    /// <summary>
    /// Wire name "GetDetailsFromLogRequest", returning RetourListeLogDetailProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::GetDetailsFromLogRequest, global::RetourListeLogDetailProto> getDetailsFromLogMethod = new grpc::Method<global::GetDetailsFromLogRequest, global::RetourListeLogDetailProto>(
        grpc::MethodType.Unary,
        serviceName,
        "GetDetailsFromLogRequest",
        getDetailsFromLogRequestMarshaller,
        retourListeLogDetailProtoMarshaller);

    /// <summary>
    /// Field getDetailErreursFromLogMethod. The wire name adds OfObjet:
    /// "GetDetailErreursOfObjetFromLogRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::GetDetailErreursOfObjetFromLogRequest, global::RetourListeLogDetailErreurProto> getDetailErreursFromLogMethod = new grpc::Method<global::GetDetailErreursOfObjetFromLogRequest, global::RetourListeLogDetailErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "GetDetailErreursOfObjetFromLogRequest",
        getDetailErreursOfObjetFromLogRequestMarshaller,
        retourListeLogDetailErreurProtoMarshaller);

    /// <summary>
    /// Wire name "DeplacerFichierSourceRequest". It is one of the two descriptors answered with
    /// RetourStringProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::DeplacerFichierSourceRequest, global::RetourStringProto> deplacerFichierSourceMethod = new grpc::Method<global::DeplacerFichierSourceRequest, global::RetourStringProto>(
        grpc::MethodType.Unary,
        serviceName,
        "DeplacerFichierSourceRequest",
        deplacerFichierSourceRequestMarshaller,
        retourStringProtoMarshaller);

    /// <summary>
    /// Field renomerDossierConfigurationMethod, wire name
    /// "RenomerDossierConfigurationSourceModeleRequest", spelled Renomer.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::RenomerDossierConfigurationSourceModeleRequest, global::RetourAvecErreurProto> renomerDossierConfigurationMethod = new grpc::Method<global::RenomerDossierConfigurationSourceModeleRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "RenomerDossierConfigurationSourceModeleRequest",
        renomerDossierConfigurationSourceModeleRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "ExporterFichierSourceRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ExporterFichierSourceRequest, global::RetourAvecErreurProto> exporterFichierSourceMethod = new grpc::Method<global::ExporterFichierSourceRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ExporterFichierSourceRequest",
        exporterFichierSourceRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "ImporterFichierSourceRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ImporterFichierSourceRequest, global::RetourAvecErreurProto> importerFichierSourceMethod = new grpc::Method<global::ImporterFichierSourceRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ImporterFichierSourceRequest",
        importerFichierSourceRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "EnregistrerETLRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::EnregistrerETLRequest, global::RetourAvecErreurProto> enregistrerETLMethod = new grpc::Method<global::EnregistrerETLRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EnregistrerETLRequest",
        enregistrerETLRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "EnregistrerETLExecutionRequest". It is a separate remote method from
    /// "EnregistrerETLRequest", with its own request type.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::EnregistrerETLExecutionRequest, global::RetourAvecErreurProto> enregistrerETLExecutionMethod = new grpc::Method<global::EnregistrerETLExecutionRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EnregistrerETLExecutionRequest",
        enregistrerETLExecutionRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "ChargerETL", full path "/PersistanceMySystemService/ChargerETL", returning a
    /// single group.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ChargerETLRequest, global::RetourGroupePersistantBinaireProto> chargerETLMethod = new grpc::Method<global::ChargerETLRequest, global::RetourGroupePersistantBinaireProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ChargerETL",
        chargerETLRequestMarshaller,
        retourGroupePersistantBinaireProtoMarshaller);

    /// <summary>
    /// Wire name "RecupererNomsETLs", Empty request with a dedicated response type.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Empty, global::RecupererNomsETLsResponse> recupererNomsETLsMethod = new grpc::Method<global::Empty, global::RecupererNomsETLsResponse>(
        grpc::MethodType.Unary,
        serviceName,
        "RecupererNomsETLs",
        emptyMarshaller,
        recupererNomsETLsResponseMarshaller);

    /// <summary>
    /// Wire name "SupprimerETLRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::SupprimerETLRequest, global::RetourAvecErreurProto> supprimerETLMethod = new grpc::Method<global::SupprimerETLRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "SupprimerETLRequest",
        supprimerETLRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "RenommerETLRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::RenommerETLRequest, global::RetourAvecErreurProto> renommerETLMethod = new grpc::Method<global::RenommerETLRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "RenommerETLRequest",
        renommerETLRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "EnregistrerProgrammationRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::EnregistrerProgrammationRequest, global::RetourAvecErreurProto> enregistrerProgrammationMethod = new grpc::Method<global::EnregistrerProgrammationRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EnregistrerProgrammationRequest",
        enregistrerProgrammationRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "EnregistrerProgrammationExecutionRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::EnregistrerProgrammationExecutionRequest, global::RetourAvecErreurProto> enregistrerProgrammationExecutionMethod = new grpc::Method<global::EnregistrerProgrammationExecutionRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EnregistrerProgrammationExecutionRequest",
        enregistrerProgrammationExecutionRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "RenommerProgrammationRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::RenommerProgrammationRequest, global::RetourAvecErreurProto> renommerProgrammationMethod = new grpc::Method<global::RenommerProgrammationRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "RenommerProgrammationRequest",
        renommerProgrammationRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "ChargerProgrammationRequest". Unlike "ChargerETL", the Request suffix is part of
    /// the method name.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ChargerProgrammationRequest, global::RetourGroupePersistantBinaireProto> chargerProgrammationMethod = new grpc::Method<global::ChargerProgrammationRequest, global::RetourGroupePersistantBinaireProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ChargerProgrammationRequest",
        chargerProgrammationRequestMarshaller,
        retourGroupePersistantBinaireProtoMarshaller);

    /// <summary>
    /// Wire name "RecupererNomsProgrammations".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Empty, global::RecupererNomsProgrammationsResponse> recupererNomsProgrammationsMethod = new grpc::Method<global::Empty, global::RecupererNomsProgrammationsResponse>(
        grpc::MethodType.Unary,
        serviceName,
        "RecupererNomsProgrammations",
        emptyMarshaller,
        recupererNomsProgrammationsResponseMarshaller);

    /// <summary>
    /// Wire name "SupprimerProgrammationRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::SupprimerProgrammationRequest, global::RetourAvecErreurProto> supprimerProgrammationMethod = new grpc::Method<global::SupprimerProgrammationRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "SupprimerProgrammationRequest",
        supprimerProgrammationRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "AjouterItemProjetRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::AjouterItemProjetRequest, global::RetourAvecErreurProto> ajouterItemProjetMethod = new grpc::Method<global::AjouterItemProjetRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "AjouterItemProjetRequest",
        ajouterItemProjetRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "VerrouillerItemRequest". Its request is a dedicated type, so it cannot be
    /// confused with the JetonProto descriptors at compile time.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::VerrouillerItemRequest, global::RetourAvecErreurProto> verrouillerItemMethod = new grpc::Method<global::VerrouillerItemRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "VerrouillerItemRequest",
        verrouillerItemRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "DeverrouillerItemRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::DeverrouillerItemRequest, global::RetourAvecErreurProto> deverrouillerItemMethod = new grpc::Method<global::DeverrouillerItemRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "DeverrouillerItemRequest",
        deverrouillerItemRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "RenommerItemRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::RenommerItemRequest, global::RetourAvecErreurProto> renommerItemMethod = new grpc::Method<global::RenommerItemRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "RenommerItemRequest",
        renommerItemRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Field itemsProjetVerrouilledMethod, wire name "GetItemsProjetVerrouilledCollaboratif", with
    /// an Empty request.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Empty, global::GetItemsProjetVerrouilledCollaboratifResponse> itemsProjetVerrouilledMethod = new grpc::Method<global::Empty, global::GetItemsProjetVerrouilledCollaboratifResponse>(
        grpc::MethodType.Unary,
        serviceName,
        "GetItemsProjetVerrouilledCollaboratif",
        emptyMarshaller,
        itemsProjetVerrouilledCollaboratifResponseMarshaller);

    /// <summary>
    /// Field verrouilleursCollaboratifMethod, wire name "GetVerrouilleursCollaboratif". It has
    /// dedicated request and response types.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::GetVerrouilleursCollaboratifRequest, global::GetVerrouilleursCollaboratifResponse> verrouilleursCollaboratifMethod = new grpc::Method<global::GetVerrouilleursCollaboratifRequest, global::GetVerrouilleursCollaboratifResponse>(
        grpc::MethodType.Unary,
        serviceName,
        "GetVerrouilleursCollaboratif",
        getVerrouilleursCollaboratifRequestMarshaller,
        getVerrouilleursCollaboratifResponseMarshaller);

    /// <summary>
    /// jetonMethod5, wire name "VerrouillerModelesPublied".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::JetonProto, global::RetourAvecErreurProto> jetonMethod5 = new grpc::Method<global::JetonProto, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "VerrouillerModelesPublied",
        jetonProtoMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// jetonMethod6, wire name "DeverrouillerModelesPublied".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::JetonProto, global::RetourAvecErreurProto> jetonMethod6 = new grpc::Method<global::JetonProto, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "DeverrouillerModelesPublied",
        jetonProtoMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "IsModelesPubliedVerrouilled".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Empty, global::IsModelesPubliedVerrouilledResponse> modelesPubliedVerrouilledMethod = new grpc::Method<global::Empty, global::IsModelesPubliedVerrouilledResponse>(
        grpc::MethodType.Unary,
        serviceName,
        "IsModelesPubliedVerrouilled",
        emptyMarshaller,
        isModelesPubliedVerrouilledResponseMarshaller);

    /// <summary>
    /// Wire name "IsFichierExisteRequest". The reply is RetourAvecErreurProto, so the caller reads
    /// the outcome from that message, not from a RetourBoolProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::IsFichierExisteRequest, global::RetourAvecErreurProto> isFichierExisteMethod = new grpc::Method<global::IsFichierExisteRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "IsFichierExisteRequest",
        isFichierExisteRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "IsCheminValideRequest", also answered with RetourAvecErreurProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::IsCheminValideRequest, global::RetourAvecErreurProto> isCheminValideMethod = new grpc::Method<global::IsCheminValideRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "IsCheminValideRequest",
        isCheminValideRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "IsConsoFichierExisteRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::IsConsoFichierExisteRequest, global::RetourAvecErreurProto> isConsoFichierExisteMethod = new grpc::Method<global::IsConsoFichierExisteRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "IsConsoFichierExisteRequest",
        isConsoFichierExisteRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "ListerFichiersServeurRequest", one of the four descriptors using the list
    /// response marshaller.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ListerFichiersServeurRequest, global::RetourListeGroupePersistantBinaireProto> listerFichiersServeurMethod = new grpc::Method<global::ListerFichiersServeurRequest, global::RetourListeGroupePersistantBinaireProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ListerFichiersServeurRequest",
        listerFichiersServeurRequestMarshaller,
        retourListeGroupePersistantBinaireProtoMarshaller);

    /// <summary>
    /// Wire name "ListerDossiersDashboardsRequest", also using the list response marshaller.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ListerDossiersDashboardsRequest, global::RetourListeGroupePersistantBinaireProto> listerDossiersDashboardsMethod = new grpc::Method<global::ListerDossiersDashboardsRequest, global::RetourListeGroupePersistantBinaireProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ListerDossiersDashboardsRequest",
        listerDossiersDashboardsRequestMarshaller,
        retourListeGroupePersistantBinaireProtoMarshaller);

    /// <summary>
    /// First of two descriptors typed Empty to RetourBoolProto, boolFromEmptyMethod1 and 2. This
    /// one's wire name is "GetIsAdministrateur".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Empty, global::RetourBoolProto> boolFromEmptyMethod1 = new grpc::Method<global::Empty, global::RetourBoolProto>(
        grpc::MethodType.Unary,
        serviceName,
        "GetIsAdministrateur",
        emptyMarshaller,
        retourBoolProtoMarshaller);

    /// <summary>
    /// Wire name "RetrouverAlertes", with a dedicated request and response pair.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::RetrouverAlertesRequest, global::RetrouverAlertesResponse> retrouverAlertesMethod = new grpc::Method<global::RetrouverAlertesRequest, global::RetrouverAlertesResponse>(
        grpc::MethodType.Unary,
        serviceName,
        "RetrouverAlertes",
        retrouverAlertesRequestMarshaller,
        retrouverAlertesResponseMarshaller);

    /// <summary>
    /// Wire name "TesterAlerteRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::TesterAlerteRequest, global::RetourAvecErreurProto> testerAlerteMethod = new grpc::Method<global::TesterAlerteRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "TesterAlerteRequest",
        testerAlerteRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "GetVersionProjet". It is distinct from "GetVersion" in both wire name and
    /// response type.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Empty, global::GetVersionProjetResponse> getVersionProjetMethod = new grpc::Method<global::Empty, global::GetVersionProjetResponse>(
        grpc::MethodType.Unary,
        serviceName,
        "GetVersionProjet",
        emptyMarshaller,
        getVersionProjetResponseMarshaller);

    /// <summary>
    /// Field copierFichiersDonneesMethod, wire name "CopierFichiersDonneesPourModeleFichier".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::CopierFichiersDonneesPourModeleFichierRequest, global::RetourAvecErreurProto> copierFichiersDonneesMethod = new grpc::Method<global::CopierFichiersDonneesPourModeleFichierRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "CopierFichiersDonneesPourModeleFichier",
        copierFichiersDonneesPourModeleFichierRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Field ajouterDiffusionPersistanceMethod, wire name "AjouterIPersistantToDiffusion", which
    /// shares no wording with the request type AjouterDiffusionPersistanceMySystemRequest.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::AjouterDiffusionPersistanceMySystemRequest, global::RetourAvecErreurProto> ajouterDiffusionPersistanceMethod = new grpc::Method<global::AjouterDiffusionPersistanceMySystemRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "AjouterIPersistantToDiffusion",
        ajouterDiffusionPersistanceMySystemRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "VerrouillerDiffusionRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::VerrouillerDiffusionRequest, global::RetourAvecErreurProto> verrouillerDiffusionMethod = new grpc::Method<global::VerrouillerDiffusionRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "VerrouillerDiffusionRequest",
        verrouillerDiffusionRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// The request type is DeverrouillerDiffusionRequest, but the wire string is
    /// "DeverouillerDiffusionRequest" with a single r after Deve. The string is what the server
    /// must register.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::DeverrouillerDiffusionRequest, global::RetourAvecErreurProto> deverrouillerDiffusionMethod = new grpc::Method<global::DeverrouillerDiffusionRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "DeverouillerDiffusionRequest",
        deverrouillerDiffusionRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "VerrouillerDashboardRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::VerrouillerDashboardRequest, global::RetourAvecErreurProto> verrouillerDashboardMethod = new grpc::Method<global::VerrouillerDashboardRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "VerrouillerDashboardRequest",
        verrouillerDashboardRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// As with the diffusion pair, the wire string is "DeverouillerDashboardRequest", spelled
    /// differently from the type DeverrouillerDashboardRequest.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::DeverrouillerDashboardRequest, global::RetourAvecErreurProto> deverrouillerDashboardMethod = new grpc::Method<global::DeverrouillerDashboardRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "DeverouillerDashboardRequest",
        deverrouillerDashboardRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "GetDiffusionsVerrouilled", Empty request with a dedicated response type.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Empty, global::GetDiffusionsVerrouilledResponse> diffusionsVerrouilledMethod = new grpc::Method<global::Empty, global::GetDiffusionsVerrouilledResponse>(
        grpc::MethodType.Unary,
        serviceName,
        "GetDiffusionsVerrouilled",
        emptyMarshaller,
        getDiffusionsVerrouilledResponseMarshaller);

    /// <summary>
    /// Wire name "GetDashboardsVerrouilled".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Empty, global::GetDashboardsVerrouilledResponse> dashboardsVerrouilledMethod = new grpc::Method<global::Empty, global::GetDashboardsVerrouilledResponse>(
        grpc::MethodType.Unary,
        serviceName,
        "GetDashboardsVerrouilled",
        emptyMarshaller,
        getDashboardsVerrouilledResponseMarshaller);

    /// <summary>
    /// Wire name "GetDashboardsModified", with dedicated request and response types.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::GetDashboardsModifiedRequest, global::GetDashboardsModifiedResponse> dashboardsModifiedMethod = new grpc::Method<global::GetDashboardsModifiedRequest, global::GetDashboardsModifiedResponse>(
        grpc::MethodType.Unary,
        serviceName,
        "GetDashboardsModified",
        getDashboardsModifiedRequestMarshaller,
        getDashboardsModifiedResponseMarshaller);

    /// <summary>
    /// Wire name "NotifierServeurSMTPRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::NotifierServeurSMTPRequest, global::RetourAvecErreurProto> notifierServeurSMTPMethod = new grpc::Method<global::NotifierServeurSMTPRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "NotifierServeurSMTPRequest",
        notifierServeurSMTPRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// jetonMethod7, wire name "VerrouillerEmailSiErreurMessenger".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::JetonProto, global::RetourAvecErreurProto> jetonMethod7 = new grpc::Method<global::JetonProto, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "VerrouillerEmailSiErreurMessenger",
        jetonProtoMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// jetonMethod8, the last JetonProto descriptor, wire name
    /// "DeverrouillerEmailSiErreurMessenger".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::JetonProto, global::RetourAvecErreurProto> jetonMethod8 = new grpc::Method<global::JetonProto, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "DeverrouillerEmailSiErreurMessenger",
        jetonProtoMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "IsEmailSiErreurMessengerVerrouilled".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Empty, global::IsEmailSiErreurMessengerVerrouilledResponse> emailSiErreurMessengerVerrouilledMethod = new grpc::Method<global::Empty, global::IsEmailSiErreurMessengerVerrouilledResponse>(
        grpc::MethodType.Unary,
        serviceName,
        "IsEmailSiErreurMessengerVerrouilled",
        emptyMarshaller,
        isEmailSiErreurMessengerVerrouilledResponseMarshaller);

    /// <summary>
    /// Wire name "LogUndoRedoRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::LogUndoRedoRequest, global::RetourAvecErreurProto> logUndoRedoMethod = new grpc::Method<global::LogUndoRedoRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "LogUndoRedoRequest",
        logUndoRedoRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "AjouterProgrammeToProgrammation". It replies with RetourBoolProto, unlike most
    /// Ajouter calls, which reply with RetourAvecErreurProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::AjouterProgrammeToProgrammationRequest, global::RetourBoolProto> ajouterProgrammeToProgrammationMethod = new grpc::Method<global::AjouterProgrammeToProgrammationRequest, global::RetourBoolProto>(
        grpc::MethodType.Unary,
        serviceName,
        "AjouterProgrammeToProgrammation",
        ajouterProgrammeToProgrammationRequestMarshaller,
        retourBoolProtoMarshaller);

    /// <summary>
    /// Wire name "SupprimerProgrammeToProgrammation", also replying with RetourBoolProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::SupprimerProgrammeToProgrammationRequest, global::RetourBoolProto> supprimerProgrammeToProgrammationMethod = new grpc::Method<global::SupprimerProgrammeToProgrammationRequest, global::RetourBoolProto>(
        grpc::MethodType.Unary,
        serviceName,
        "SupprimerProgrammeToProgrammation",
        supprimerProgrammeToProgrammationRequestMarshaller,
        retourBoolProtoMarshaller);

    /// <summary>
    /// Eighth Empty-to-group descriptor, wire name "ChargerListDashboardsConfigurations".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Empty, global::RetourGroupePersistantBinaireProto> retourGroupeFromEmptyMethod8 = new grpc::Method<global::Empty, global::RetourGroupePersistantBinaireProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ChargerListDashboardsConfigurations",
        emptyMarshaller,
        retourGroupePersistantBinaireProtoMarshaller);

    /// <summary>
    /// Wire name "ChargerDashboard", returning a single group.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ChargerDashboardRequest, global::RetourGroupePersistantBinaireProto> chargerDashboardMethod = new grpc::Method<global::ChargerDashboardRequest, global::RetourGroupePersistantBinaireProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ChargerDashboard",
        chargerDashboardRequestMarshaller,
        retourGroupePersistantBinaireProtoMarshaller);

    /// <summary>
    /// Wire name "EnregistrerDashboardRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::EnregistrerDashboardRequest, global::RetourAvecErreurProto> enregistrerDashboardMethod = new grpc::Method<global::EnregistrerDashboardRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EnregistrerDashboardRequest",
        enregistrerDashboardRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "EnregistrerDashboardDossierRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::EnregistrerDashboardDossierRequest, global::RetourAvecErreurProto> enregistrerDashboardDossierMethod = new grpc::Method<global::EnregistrerDashboardDossierRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EnregistrerDashboardDossierRequest",
        enregistrerDashboardDossierRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "SupprimerDashboardRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::SupprimerDashboardRequest, global::RetourAvecErreurProto> supprimerDashboardMethod = new grpc::Method<global::SupprimerDashboardRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "SupprimerDashboardRequest",
        supprimerDashboardRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "SupprimerDashboardDossierRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::SupprimerDashboardDossierRequest, global::RetourAvecErreurProto> supprimerDashboardDossierMethod = new grpc::Method<global::SupprimerDashboardDossierRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "SupprimerDashboardDossierRequest",
        supprimerDashboardDossierRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "RenommerDashboardRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::RenommerDashboardRequest, global::RetourAvecErreurProto> renommerDashboardMethod = new grpc::Method<global::RenommerDashboardRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "RenommerDashboardRequest",
        renommerDashboardRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// The field is capitalized, DeplacerDashboardMethod. The wire name is
    /// "DeplacerDashboardRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::DeplacerDashboardRequest, global::RetourAvecErreurProto> DeplacerDashboardMethod = new grpc::Method<global::DeplacerDashboardRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "DeplacerDashboardRequest",
        deplacerDashboardRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "DeplacerDossierDashboardRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::DeplacerDossierDashboardRequest, global::RetourAvecErreurProto> deplacerDossierDashboardMethod = new grpc::Method<global::DeplacerDossierDashboardRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "DeplacerDossierDashboardRequest",
        deplacerDossierDashboardRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "MettreAJourIdDashboardRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::MettreAJourIdDashboardRequest, global::RetourAvecErreurProto> mettreAJourIdDashboardMethod = new grpc::Method<global::MettreAJourIdDashboardRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "MettreAJourIdDashboardRequest",
        mettreAJourIdDashboardRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Third Empty-to-RetourAvecErreurProto descriptor, wire name "SauvegarderProjet", full path
    /// "/PersistanceMySystemService/SauvegarderProjet".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Empty, global::RetourAvecErreurProto> retourAvecErreurFromEmptyMethod3 = new grpc::Method<global::Empty, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "SauvegarderProjet",
        emptyMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Fourth Empty-to-RetourAvecErreurProto descriptor, wire name "ViderFichiersDeSuppression".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Empty, global::RetourAvecErreurProto> retourAvecErreurFromEmptyMethod4 = new grpc::Method<global::Empty, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ViderFichiersDeSuppression",
        emptyMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "ValiderPresenceFichiersProjet". It is the only descriptor returning
    /// RetourAvecListErreurProto; the other NomProjetProtoRequest calls return other types.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::NomProjetProtoRequest, global::RetourAvecListErreurProto> nomProjetListErreurMethod = new grpc::Method<global::NomProjetProtoRequest, global::RetourAvecListErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ValiderPresenceFichiersProjet",
        nomProjetProtoRequestMarshaller,
        retourAvecListErreurProtoMarshaller);

    /// <summary>
    /// nomProjetMethod1, wire name "ValiderValiditeFichiersProjet". It has the same type pair as
    /// nomProjetMethod2, so only the string separates them.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::NomProjetProtoRequest, global::RetourAvecErreurProto> nomProjetMethod1 = new grpc::Method<global::NomProjetProtoRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ValiderValiditeFichiersProjet",
        nomProjetProtoRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// nomProjetMethod2, wire name "ValiderEspaceMemoireProjet".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::NomProjetProtoRequest, global::RetourAvecErreurProto> nomProjetMethod2 = new grpc::Method<global::NomProjetProtoRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ValiderEspaceMemoireProjet",
        nomProjetProtoRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "VerrouillerRepertoireProjet". It takes NomProjetProtoRequest, not JetonProto, and
    /// replies with RetourBoolProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::NomProjetProtoRequest, global::RetourBoolProto> nomProjetBoolMethod = new grpc::Method<global::NomProjetProtoRequest, global::RetourBoolProto>(
        grpc::MethodType.Unary,
        serviceName,
        "VerrouillerRepertoireProjet",
        nomProjetProtoRequestMarshaller,
        retourBoolProtoMarshaller);

    /// <summary>
    /// Ninth and last Empty-to-group descriptor, wire name "ChargerListAttributs".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Empty, global::RetourGroupePersistantBinaireProto> retourGroupeFromEmptyMethod9 = new grpc::Method<global::Empty, global::RetourGroupePersistantBinaireProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ChargerListAttributs",
        emptyMarshaller,
        retourGroupePersistantBinaireProtoMarshaller);

    /// <summary>
    /// Wire name "EnregistrerAttributRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::EnregistrerAttributRequest, global::RetourAvecErreurProto> enregistrerAttributMethod = new grpc::Method<global::EnregistrerAttributRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EnregistrerAttributRequest",
        enregistrerAttributRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "ExporterFichierDiffusedRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ExporterFichierDiffusedRequest, global::RetourAvecErreurProto> exporterFichierDiffusedMethod = new grpc::Method<global::ExporterFichierDiffusedRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ExporterFichierDiffusedRequest",
        exporterFichierDiffusedRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "ImporterFichierDiffusedRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ImporterFichierDiffusedRequest, global::RetourAvecErreurProto> importerFichierDiffusedMethod = new grpc::Method<global::ImporterFichierDiffusedRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ImporterFichierDiffusedRequest",
        importerFichierDiffusedRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "RecupererNomsAttributs", Empty request with a dedicated response type.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Empty, global::RecupererNomsAttributsResponse> recupererNomsAttributsMethod = new grpc::Method<global::Empty, global::RecupererNomsAttributsResponse>(
        grpc::MethodType.Unary,
        serviceName,
        "RecupererNomsAttributs",
        emptyMarshaller,
        recupererNomsAttributsResponseMarshaller);

    /// <summary>
    /// Wire name "ChargerAttributRequest", returning a single group.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ChargerAttributRequest, global::RetourGroupePersistantBinaireProto> chargerAttributMethod = new grpc::Method<global::ChargerAttributRequest, global::RetourGroupePersistantBinaireProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ChargerAttributRequest",
        chargerAttributRequestMarshaller,
        retourGroupePersistantBinaireProtoMarshaller);

    /// <summary>
    /// boolFromEmptyMethod2, wire name "GetIsAuditActived". It shares its type pair with
    /// GetIsAdministrateur.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Empty, global::RetourBoolProto> boolFromEmptyMethod2 = new grpc::Method<global::Empty, global::RetourBoolProto>(
        grpc::MethodType.Unary,
        serviceName,
        "GetIsAuditActived",
        emptyMarshaller,
        retourBoolProtoMarshaller);

    /// <summary>
    /// Wire name "SetIsAuditActivedRequest", answered with RetourAvecErreurProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::SetIsAuditActivedRequest, global::RetourAvecErreurProto> setIsAuditActivedMethod = new grpc::Method<global::SetIsAuditActivedRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "SetIsAuditActivedRequest",
        setIsAuditActivedRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// The only descriptor returning RetourIntProto, wire name "GetAuditDureeConservationEnJours".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Empty, global::RetourIntProto> intFromEmptyMethod = new grpc::Method<global::Empty, global::RetourIntProto>(
        grpc::MethodType.Unary,
        serviceName,
        "GetAuditDureeConservationEnJours",
        emptyMarshaller,
        retourIntProtoMarshaller);

    /// <summary>
    /// Wire name "SetAuditDureeConservationEnJoursRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::SetAuditDureeConservationEnJoursRequest, global::RetourAvecErreurProto> setAuditDureeConservationMethod = new grpc::Method<global::SetAuditDureeConservationEnJoursRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "SetAuditDureeConservationEnJoursRequest",
        setAuditDureeConservationEnJoursRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "EnregistrerAuditChampRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::EnregistrerAuditChampRequest, global::RetourAvecErreurProto> enregistrerAuditChampMethod = new grpc::Method<global::EnregistrerAuditChampRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EnregistrerAuditChampRequest",
        enregistrerAuditChampRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "EnregistrerAuditDiffusionProgrammationRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::EnregistrerAuditDiffusionProgrammationRequest, global::RetourAvecErreurProto> enregistrerAuditDiffusionProgrammationMethod = new grpc::Method<global::EnregistrerAuditDiffusionProgrammationRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EnregistrerAuditDiffusionProgrammationRequest",
        enregistrerAuditDiffusionProgrammationRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "EnregistrerAuditDashboardRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::EnregistrerAuditDashboardRequest, global::RetourAvecErreurProto> enregistrerAuditDashboardMethod = new grpc::Method<global::EnregistrerAuditDashboardRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EnregistrerAuditDashboardRequest",
        enregistrerAuditDashboardRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Field impactItemsImpactedMethod, wire name "GetImpactEtDependanceItemsImpactedRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::GetImpactEtDependanceItemsImpactedRequest, global::GetImpactEtDependanceItemsImpactedResponse> impactItemsImpactedMethod = new grpc::Method<global::GetImpactEtDependanceItemsImpactedRequest, global::GetImpactEtDependanceItemsImpactedResponse>(
        grpc::MethodType.Unary,
        serviceName,
        "GetImpactEtDependanceItemsImpactedRequest",
        getImpactEtDependanceItemsImpactedRequestMarshaller,
        getImpactEtDependanceItemsImpactedResponseMarshaller);

    /// <summary>
    /// Field impactDetailMethod, wire name "GetImpactEtDependanceDetailRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::GetImpactEtDependanceDetailRequest, global::GetImpactEtDependanceDetailResponse> impactDetailMethod = new grpc::Method<global::GetImpactEtDependanceDetailRequest, global::GetImpactEtDependanceDetailResponse>(
        grpc::MethodType.Unary,
        serviceName,
        "GetImpactEtDependanceDetailRequest",
        getImpactEtDependanceDetailRequestMarshaller,
        getImpactEtDependanceDetailResponseMarshaller);

    /// <summary>
    /// Field impactModelesMethod, wire name "GetImpactEtDependanceModelesRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::GetImpactEtDependanceModelesRequest, global::GetImpactEtDependanceModelesResponse> impactModelesMethod = new grpc::Method<global::GetImpactEtDependanceModelesRequest, global::GetImpactEtDependanceModelesResponse>(
        grpc::MethodType.Unary,
        serviceName,
        "GetImpactEtDependanceModelesRequest",
        getImpactEtDependanceModelesRequestMarshaller,
        getImpactEtDependanceModelesResponseMarshaller);

    /// <summary>
    /// Fifth Empty-to-RetourAvecErreurProto descriptor, wire name
    /// "ChargerExtensionsEnImportationMultiple".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Empty, global::RetourAvecErreurProto> retourAvecErreurFromEmptyMethod5 = new grpc::Method<global::Empty, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ChargerExtensionsEnImportationMultiple",
        emptyMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Sixth and last Empty-to-RetourAvecErreurProto descriptor, wire name
    /// "ChargerPersistanceMySystemEnImportationMultiple".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Empty, global::RetourAvecErreurProto> retourAvecErreurFromEmptyMethod6 = new grpc::Method<global::Empty, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "ChargerPersistanceMySystemEnImportationMultiple",
        emptyMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "DeclarerFinImportExtensionRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::DeclarerFinImportExtensionRequest, global::RetourAvecErreurProto> declarerFinImportExtensionMethod = new grpc::Method<global::DeclarerFinImportExtensionRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "DeclarerFinImportExtensionRequest",
        declarerFinImportExtensionRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "DeclarerFinSuppressionExtensionRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::DeclarerFinSuppressionExtensionRequest, global::RetourAvecErreurProto> declarerFinSuppressionExtensionMethod = new grpc::Method<global::DeclarerFinSuppressionExtensionRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "DeclarerFinSuppressionExtensionRequest",
        declarerFinSuppressionExtensionRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Wire name "EnregistrerPalettesProjetProtoRequest".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::EnregistrerPalettesProjetProtoRequest, global::RetourAvecErreurProto> enregistrerPalettesProjetMethod = new grpc::Method<global::EnregistrerPalettesProjetProtoRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        serviceName,
        "EnregistrerPalettesProjetProtoRequest",
        enregistrerPalettesProjetProtoRequestMarshaller,
        retourAvecErreurProtoMarshaller);

    /// <summary>
    /// Last descriptor, wire name "ChargerPalettesProjet", full path
    /// "/PersistanceMySystemService/ChargerPalettesProjet". Any descriptor added after it must
    /// still follow the marshallers it reads.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Empty, global::ChargerPalettesProjetResponse> chargerPalettesProjetMethod = new grpc::Method<global::Empty, global::ChargerPalettesProjetResponse>(
        grpc::MethodType.Unary,
        serviceName,
        "ChargerPalettesProjet",
        emptyMarshaller,
        chargerPalettesProjetResponseMarshaller);
  }
}
#pragma warning restore 0414, 1591, 8981
