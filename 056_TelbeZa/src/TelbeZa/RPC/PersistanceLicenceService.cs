/*
 * Declares the wire contract of a gRPC service named TelbeZa.RPC.PersistanceLicenceService. There
 * is one protobuf marshaller per message type and one unary method descriptor per remote call,
 * each pairing the service name, a method name and a request and a response marshaller. On a call,
 * the request marshaller turns a message into bytes on one side and back into a message on the
 * other, and the response marshaller does the same on the way back. All members are static
 * readonly fields, set once when the class is first used, in the order they are written.
 * Marshallers therefore come before the method descriptors that capture them. The public
 * Descriptor property gives the reflection view of the same service.
 */
#pragma warning disable 0414, 1591, 8981
#region Designer generated code

using grpc = global::Grpc.Core;

namespace TelbeZa.RPC {
  /// <summary>
  ///  La persistance des licences est chargée de gérer les licences des utilisateurs dans la base de données. Elle peut être utilisée pour 
  ///  - Mettre à jour la liste des utilisateurs et des licences
  ///  - checker l'état des licences utilisateurs avant laancement des logiciels
  ///  - De Connaitre l'état des licences (combien sont autorisées, combien sont désactivées, combien sont perdus, etc...)
  ///  </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
  public static partial class PersistanceLicenceService
  {
    /// <summary>
    /// This fully qualified name is joined with each method name to form the call path, for example
    /// "/TelbeZa.RPC.PersistanceLicenceService/GetUserByCompteLoginAsync". Clients and server must
    /// use the same string. Renaming the namespace or the service breaks every existing client even
    /// if the C# code still compiles.
    /// </summary>
    static readonly string __ServiceName = "TelbeZa.RPC.PersistanceLicenceService";

    /// <summary>
    /// Each marshaller pairs the shared __Helper_SerializeMessage serializer with a deserializer
    /// that hands the incoming payload, as a ReadOnlySequence of bytes, to the message type's
    /// static Parser. Malformed bytes make ParseFrom throw InvalidProtocolBufferException, so the
    /// call fails instead of yielding a half-filled message. A zero-length payload parses to an
    /// instance with every field at its default value. This one is the request marshaller for
    /// GetInternalClientSecretByIdCompteAsync, GetClientSecretByIdCompteAsync and
    /// GetCheminClientSecret, which all take IdCompteProjectRequest and return RetourStringProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IdCompteProjectRequest> __Marshaller_IdCompteProjectRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::IdCompteProjectRequest.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Response side of GetConfigurationProxyAsync only. SetConfigurationProxyAsync sends the
    /// separate ConfigurationProxyProto type through __Marshaller_ConfigurationProxyProto, so
    /// reading and writing the configuration use two distinct message types that can't be swapped.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::RetourConfigurationProxyProto> __Marshaller_RetourConfigurationProxyProto = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::RetourConfigurationProxyProto.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Used only as the request of GetUsersToReleaseByAccountLicenseTypeAsync. A field added to
    /// this message is seen by that one call and by no other method descriptor here.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::GetUsersToReleaseByAccountLicenseTypeRequest> __Marshaller_GetUsersToReleaseByAccountLicenseTypeRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::GetUsersToReleaseByAccountLicenseTypeRequest.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Shared response marshaller for five calls: GetUsersToReleaseByAccountLicenseTypeAsync,
    /// GetHourglassUtilisateurs, GetUtilisateurs, GetMonitorUtilisateurs and GetAllUtilisateurs.
    /// Changing the RetourListUserLicenceDTOProto message changes what every one of these returns,
    /// not just one.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::RetourListUserLicenceDTOProto> __Marshaller_RetourListUserLicenceDTOProto = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::RetourListUserLicenceDTOProto.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Request type of GenererEtGetClientSecretEmbeddedAsync, whose answer comes back as a
    /// RetourStringProto like the three IdCompteProjectRequest calls. The request types differ, so
    /// a client can't reuse one request object for both kinds of call.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::GenererEtGetClientSecretEmbeddedRequest> __Marshaller_GenererEtGetClientSecretEmbeddedRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::GenererEtGetClientSecretEmbeddedRequest.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Request of SetIsAutoriserIframeCenterAsync. Its read counterpart,
    /// GetIsAutoriserIframeCenterAsync, takes Empty and returns RetourBoolProto, so only the setter
    /// carries a payload.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::SetIsAutoriserIframeCenterRequest> __Marshaller_SetIsAutoriserIframeCenterRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::SetIsAutoriserIframeCenterRequest.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// GetCompteByLoginRequest is the request of GetInfoCompteByLoginAsync alone. Lookups by name
    /// such as GetInfoCompteByNomAsync and GetIdCompteByLoginAsync use NomCompteProto instead. Both
    /// families answer with account data, but their requests are distinct types.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::GetCompteByLoginRequest> __Marshaller_GetCompteByLoginRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::GetCompteByLoginRequest.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Request of AjouterExtensionAsync, the one call that returns a single
    /// RetourExtensionDTOProto. The list-based add and remove calls go through
    /// ListExtensionDTOProto and answer with RetourAvecErreurProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::AjouterExtensionPersistanceLicenceRequest> __Marshaller_AjouterExtensionPersistanceLicenceRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::AjouterExtensionPersistanceLicenceRequest.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::RetourExtensionDTOProto> __Marshaller_RetourExtensionDTOProto = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::RetourExtensionDTOProto.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// One request type serves both AjouterListExtensionsAsync and SupprimerListExtensionsAsync.
    /// Their signatures are identical, ListExtensionDTOProto to RetourAvecErreurProto, so only the
    /// method name string on the wire decides whether a list is added or removed.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ListExtensionDTOProto> __Marshaller_ListExtensionDTOProto = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::ListExtensionDTOProto.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Request of TestSerialAsync, which answers with RetourBoolProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::TestSerialServerRequest> __Marshaller_TestSerialServerRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::TestSerialServerRequest.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Only SetPublicationManuelleEnAttenteAsync sends a payload of its own type.
    /// SetPublicationInterne and SetPublicationExterne take Empty, so any parameters they act on
    /// can't travel in the request.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::SetPublicationManuelleEnAttenteRequest> __Marshaller_SetPublicationManuelleEnAttenteRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::SetPublicationManuelleEnAttenteRequest.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Response of GetInfoCompteById only. GetCompteById takes the same CompteIdProto request but
    /// returns RetourInfoCompteDTOProto, so the two calls share input yet differ in output type. A
    /// client must pick the descriptor that matches the response class it expects.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::RetourCompteSystemeDTOProto> __Marshaller_RetourCompteSystemeDTOProto = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::RetourCompteSystemeDTOProto.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Request of AjouterCompteAsync, which returns RetourInfoCompteDTOProto.
    /// AjouterCompteParNomAsync creates from a NomCompteProto and returns RetourAvecErreurProto, so
    /// the two creation calls differ in both request and response.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::AjouterCompteAsyncRequest> __Marshaller_AjouterCompteAsyncRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::AjouterCompteAsyncRequest.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Response of GetCategoriesDuCompte, which is keyed by CompteIdProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::RetourListeCategorieDTOProto> __Marshaller_RetourListeCategorieDTOProto = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::RetourListeCategorieDTOProto.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Request of MettreAJourCategoriesEtGroupesSystemeAsync. The message type name ends in
    /// "Systemes" while the method name ends in "Systeme". Both must stay exactly as they are,
    /// because the type binds to the protobuf schema and the method name forms the call path.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::MettreAJourCategoriesEtGroupesSystemesRequest> __Marshaller_MettreAJourCategoriesEtGroupesSystemesRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::MettreAJourCategoriesEtGroupesSystemesRequest.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Batch request for AjouterUtilisateursAsync. The single-user call AjouterUtilisateurAsync
    /// uses UserDTOProto and returns UserLicenceDTOProtoResponse instead of
    /// AjouterUtilisateursAsyncResponse.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ListeUserDTOProto> __Marshaller_ListeUserDTOProto = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::ListeUserDTOProto.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Dedicated response of AjouterUtilisateursAsync, used by no other method descriptor here.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::AjouterUtilisateursAsyncResponse> __Marshaller_AjouterUtilisateursAsyncResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::AjouterUtilisateursAsyncResponse.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Integer-list request of DefairePlusieursUtilisateursAsync. An empty list still serializes to
    /// a valid zero-length message, so an empty batch reaches the server as a normal call.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ListeIntProto> __Marshaller_ListeIntProto = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::ListeIntProto.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Integer-list response of GetUtilisateurNonDefait, the only call answering with
    /// RetourListIntProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::RetourListIntProto> __Marshaller_RetourListIntProto = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::RetourListIntProto.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Request of both MettreAJourCompteAsync and SupprimerCompteAsync. Their signatures match
    /// exactly (InfoCompteDTOProto to RetourAvecErreurProto), so a caller that uses the wrong
    /// descriptor sends a well-formed delete instead of an update, and nothing in the types stops
    /// it.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::InfoCompteDTOProto> __Marshaller_InfoCompteDTOProto = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::InfoCompteDTOProto.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Request of AjouterGroupeAsync, which answers with RetourIntProto rather than
    /// RetourAvecErreurProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::AjouterGroupeRequest> __Marshaller_AjouterGroupeRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::AjouterGroupeRequest.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Shared by AjouterGroupeAsync and GetNombreProjectMax, the only two calls whose response is
    /// RetourIntProto. The second takes Empty.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::RetourIntProto> __Marshaller_RetourIntProto = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::RetourIntProto.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Group key for SupprimerGroupeAsync and GetEmbeddedLicencesByGroupeIdAsync. Group renames use
    /// their own request types instead (ModifierNomGroupeRequest and UpdateGroupNameRequest).
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::GroupeIdProto> __Marshaller_GroupeIdProto = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::GroupeIdProto.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Request of ModifierLicenceGroupeAsync only.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ModifierLicenceGroupeRequest> __Marshaller_ModifierLicenceGroupeRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::ModifierLicenceGroupeRequest.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Request of BloquerUtilisateursAsync. A single request type is declared here even though the
    /// method name is plural, so any batching has to live inside the message.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::BloquerUtilisateurRequest> __Marshaller_BloquerUtilisateurRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::BloquerUtilisateurRequest.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Request of MettreAJourUtilisateurIsActifAsync only.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ModifierIsActifUtilisateurRequest> __Marshaller_ModifierIsActifUtilisateurRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::ModifierIsActifUtilisateurRequest.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Request of ModifierNomGroupeAsync. UpdateGroupNameAsync takes the separate
    /// UpdateGroupNameRequest, so the two rename calls can't share request objects.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ModifierNomGroupeRequest> __Marshaller_ModifierNomGroupeRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::ModifierNomGroupeRequest.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Request of SupprimerSessionAsync. The matching creation call, AjouterSessionAsync, uses
    /// AjouterSessionLicenceAsyncRequest and answers with RetourBoolProto rather than
    /// RetourAvecErreurProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::SupprimerSessionLicenceRequest> __Marshaller_SupprimerSessionLicenceRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::SupprimerSessionLicenceRequest.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Response of GetAllSessions, which takes Empty and is the only user of RetourListStringProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::RetourListStringProto> __Marshaller_RetourListStringProto = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::RetourListStringProto.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Request of SyncLicensesVersionAsync.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::SyncLicensesVersionAsyncRequest> __Marshaller_SyncLicensesVersionAsyncRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::SyncLicensesVersionAsyncRequest.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Singular embedded-licence response, used only by GetEmbeddedLicencesByGroupeIdAsync. The
    /// list form, RetourListEmbeddedLicenceDTOProto, belongs to GetEmbeddedLicencesAsync.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::RetourEmbeddedLicenceDTOProto> __Marshaller_RetourEmbeddedLicenceDTOProto = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::RetourEmbeddedLicenceDTOProto.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Request of ModifierAffectationGroupeEmbeddedAsync only.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ModifierAffectationGroupeEmbeddedRequest> __Marshaller_ModifierAffectationGroupeEmbeddedRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::ModifierAffectationGroupeEmbeddedRequest.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Used as the request of GetEmbeddedLicencesAsync, the only method descriptor that references
    /// this marshaller. The method name starts with Get while the message type name starts with
    /// MettreAJour. Both names are fixed by the schema and the call path, so a rename on either
    /// side breaks that call.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::MettreAJourLicencesEmbeddedRequest> __Marshaller_MettreAJourLicencesEmbeddedRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::MettreAJourLicencesEmbeddedRequest.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// List response of GetEmbeddedLicencesAsync.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::RetourListEmbeddedLicenceDTOProto> __Marshaller_RetourListEmbeddedLicenceDTOProto = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::RetourListEmbeddedLicenceDTOProto.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Non-nullable date response, used only by GetDateCreationAsync. GetDateModificationAsync,
    /// with the same CompteIdProto request, returns RetourDateTimeNullableProto, so client code
    /// must read the two results through different message classes.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::RetourDateTimeProto> __Marshaller_RetourDateTimeProto = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::RetourDateTimeProto.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Response of GetNombreLicenceEmbeddedAsync. GetNombreAccesAutorisedEmbeddedAsync uses a
    /// different response type and an AccountIdProto request rather than CompteIdProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::RetourNombreLicenceEmbeddedProto> __Marshaller_RetourNombreLicenceEmbeddedProto = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::RetourNombreLicenceEmbeddedProto.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ConfigurationProxyProto> __Marshaller_ConfigurationProxyProto = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::ConfigurationProxyProto.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Shared by AjouterProjetAsync, which returns RetourAvecErreurProto, and
    /// AjouterOuModifierProjetAsync, which returns RetourProjectDTOProto. The same project message
    /// can be sent through either, and only the response type tells them apart in code.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ProjectDTOProto> __Marshaller_ProjectDTOProto = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::ProjectDTOProto.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Request of GetCheminDuProjetByOwnerAsync, which answers with RetourStringProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::GetCheminDuProjetRequest> __Marshaller_GetCheminDuProjetRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::GetCheminDuProjetRequest.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Request of ImporterUtilisateursAsync, which answers with a RetourStringProto rather than
    /// RetourAvecErreurProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ImporterUtilisateursPersistanceLicenceRequest> __Marshaller_ImporterUtilisateursPersistanceLicenceRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::ImporterUtilisateursPersistanceLicenceRequest.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::UpdateGroupNameRequest> __Marshaller_UpdateGroupNameRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::UpdateGroupNameRequest.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Response of GetUtilisteurEtGroupeDUCompteAsync. The misspelled method name is the wire name
    /// and has to match the server exactly.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::GetUsersEtGroupesDuCompteResponse> __Marshaller_GetUsersEtGroupesDuCompteResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::GetUsersEtGroupesDuCompteResponse.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::GetAccountEmbeddedRequest> __Marshaller_GetAccountEmbeddedRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::GetAccountEmbeddedRequest.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Response of GetAccountInfoForEmbedded only.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::RetourInfoAccountEmbeddedProto> __Marshaller_RetourInfoAccountEmbeddedProto = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::RetourInfoAccountEmbeddedProto.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Response of GetNombreAccesAutorisedEmbeddedAsync only.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::RetourNombreAccesAutorisedEmbeddedProto> __Marshaller_RetourNombreAccesAutorisedEmbeddedProto = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::RetourNombreAccesAutorisedEmbeddedProto.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::GetProjetEmbeddedRequest> __Marshaller_GetProjetEmbeddedRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::GetProjetEmbeddedRequest.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Response of GetInfoProjetEmbeddedAsync only.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::RetourInfoProjetEmbeddedProto> __Marshaller_RetourInfoProjetEmbeddedProto = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::RetourInfoProjetEmbeddedProto.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::RetourProjectDTOProto> __Marshaller_RetourProjectDTOProto = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::RetourProjectDTOProto.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Request of SupprimerSourceAsync only.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::SupprimerSourceRequest> __Marshaller_SupprimerSourceRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::SupprimerSourceRequest.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Batch request of AjouterProjetsAsync. Single projects go through ProjectDTOProto instead.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::AjouterProjetsRequest> __Marshaller_AjouterProjetsRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::AjouterProjetsRequest.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Read side of the migration pair: GetUtilisateursLicenceMigrationDuCompteAsync returns this
    /// type for a CompteIdProto. The write side, InsererUtilisateursMigrationLicenceAsync, takes
    /// ListUtilisateurLicenceMigrationProto, a different message, so data read here has to be
    /// copied into that type before it can be sent back.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::GetUtilisateurLicenceMigrationResponse> __Marshaller_GetUtilisateurLicenceMigrationResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::GetUtilisateurLicenceMigrationResponse.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ListUtilisateurLicenceMigrationProto> __Marshaller_ListUtilisateurLicenceMigrationProto = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::ListUtilisateurLicenceMigrationProto.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::SynchroniserLicencesRequest> __Marshaller_SynchroniserLicencesRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::SynchroniserLicencesRequest.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Request of TruncateManual. The method name and the message type name don't match, and both
    /// are fixed by the schema and the call path.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::SetPasswordAdministrationServeurRequest> __Marshaller_SetPasswordAdministrationServeurRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::SetPasswordAdministrationServeurRequest.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Request of SetIsNFR. The reads, IsLicenceNFRAsync and GetIsNfrByAccountId, take Empty and
    /// CompteIdProto respectively and both return RetourBoolProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::SetIsNFRRequest> __Marshaller_SetIsNFRRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::SetIsNFRRequest.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Response of GetOpenId, which takes Empty. GetOpenIdProvider also takes Empty but returns a
    /// plain RetourStringProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::GetOpenIdResponse> __Marshaller_GetOpenIdResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::GetOpenIdResponse.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Request of GetUserBySid, one of five calls returning UserLicenceDTOProtoResponse.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::GetUserBySidRequest> __Marshaller_GetUserBySidRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::GetUserBySidRequest.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Request of GetUserByCompteLoginAsync, the first method descriptor declared below.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::GetUserByCompteLoginRequest> __Marshaller_GetUserByCompteLoginRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::GetUserByCompteLoginRequest.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Shared user response for GetUserByCompteLoginAsync, AjouterUtilisateurAsync,
    /// GetUserByUserIdAsync, GetUserByUserIdLite and GetUserBySid. A schema change to
    /// UserLicenceDTOProtoResponse affects all five.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::UserLicenceDTOProtoResponse> __Marshaller_UserLicenceDTOProtoResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::UserLicenceDTOProtoResponse.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Request of MettreAJourUserAsync. The method name and the message type name differ, and both
    /// are fixed.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ModifierUtilisateurAsyncRequest> __Marshaller_ModifierUtilisateurAsyncRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::ModifierUtilisateurAsyncRequest.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Generic response shared by many state-changing calls, from MettreAJourUserAsync down to
    /// ReinitialiserEmbedded. Declaring it once means all of them serialize and parse the same way.
    /// Its schema can't change for one call without changing it for all of them.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::RetourAvecErreurProto> __Marshaller_RetourAvecErreurProto = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::RetourAvecErreurProto.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::UserDTOProto> __Marshaller_UserDTOProto = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::UserDTOProto.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// AccountIdProto keys GetGroupesDisponiblesAsync, GetVersionLatestCompteAsync,
    /// GetProjectsByAccountIdAsync, GetNombreAccesAutorisedEmbeddedAsync and
    /// GetMonitorUtilisateurs. Most other account-scoped calls use CompteIdProto, a distinct
    /// message with its own marshaller, so an instance of one can't be passed where the other is
    /// declared.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::AccountIdProto> __Marshaller_AccountIdProto = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::AccountIdProto.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Group-list response shared by GetGroupesDisponiblesAsync (AccountIdProto) and
    /// GetGroupesByUserIdAsync (UserIdProto).
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::RetourListGroupsLicenceProto> __Marshaller_RetourListGroupsLicenceProto = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::RetourListGroupsLicenceProto.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// User key for GetGroupesByUserIdAsync, GetUserByUserIdAsync, GetAllLicencesByUserIdAsync,
    /// IsAdministrateurSystemeAsync, GetFirstDateSessionByUserIdAsync and GetUserByUserIdLite.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::UserIdProto> __Marshaller_UserIdProto = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::UserIdProto.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Request of AjouterOuSupprimerGroupeUtilisateurAsync. One message serves both adding and
    /// removing, so the direction must be carried inside the request.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::AjouterRetirerGroupeUtilisateurRequest> __Marshaller_AjouterRetirerGroupeUtilisateurRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::AjouterRetirerGroupeUtilisateurRequest.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// String response shared by a dozen calls, among them the client-secret lookups,
    /// GetTokenVerification, GetTokenPersistanceAsync, TruncateOnSerial and
    /// ImporterUtilisateursAsync.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::RetourStringProto> __Marshaller_RetourStringProto = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::RetourStringProto.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// global::Empty names a message type in the global namespace, not
    /// Google.Protobuf.WellKnownTypes.Empty. The two are different types, so the well-known one
    /// can't be passed to these method descriptors. Many calls take Empty as their request, and its
    /// payload is normally zero bytes, which parses to a default instance.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::Empty> __Marshaller_Empty = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::Empty.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Boolean response shared by IsLicenceNFRAsync, IsAdministrateurSystemeAsync,
    /// AjouterSessionAsync, GetIsNfrByAccountId, GetIsAutoriserIframeCenterAsync, TestSerialAsync,
    /// GetIsCompteExiste and MettreAJourCategoriesEtGroupesSystemeAsync.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::RetourBoolProto> __Marshaller_RetourBoolProto = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::RetourBoolProto.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::RetourListAuthLicenceDTOProto> __Marshaller_RetourListAuthLicenceDTOProto = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::RetourListAuthLicenceDTOProto.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// String-list request of GetLicenceProErreurAsync only.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ListeStringProto> __Marshaller_ListeStringProto = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::ListeStringProto.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Response of GetLicenceProErreurAsync only.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::RetourListLicenceProErreurDTOProto> __Marshaller_RetourListLicenceProErreurDTOProto = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::RetourListLicenceProErreurDTOProto.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::AjouterSessionLicenceAsyncRequest> __Marshaller_AjouterSessionLicenceAsyncRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::AjouterSessionLicenceAsyncRequest.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Response of GetLatestMajorMinorVersionBuildAsync. GetVersionLatestCompteAsync answers with a
    /// plain RetourStringProto instead.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::RetourVersionProto> __Marshaller_RetourVersionProto = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::RetourVersionProto.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::AuthLicenceDTOProto> __Marshaller_AuthLicenceDTOProto = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::AuthLicenceDTOProto.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::RetourDateTimeNullableProto> __Marshaller_RetourDateTimeNullableProto = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::RetourDateTimeNullableProto.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Project-list response of GetProjectsByAccountIdAsync, GetProjects and GetTousProjects. The
    /// last two both take Empty, so their names are the only thing telling them apart on the wire.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::RetourListProjectDTOProto> __Marshaller_RetourListProjectDTOProto = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::RetourListProjectDTOProto.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Name request of GetInfoCompteByNomAsync, GetIsCompteExiste, GetIdCompteByLoginAsync and
    /// AjouterCompteParNomAsync, each with a different response type.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::NomCompteProto> __Marshaller_NomCompteProto = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::NomCompteProto.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Account response of GetInfoCompteByNomAsync, GetInfoCompteByLoginAsync, GetCompteById,
    /// AjouterCompteAsync and GetInfoCompteByNomProjetAsync.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::RetourInfoCompteDTOProto> __Marshaller_RetourInfoCompteDTOProto = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::RetourInfoCompteDTOProto.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Project-name request of GetExtensionsInsideActifByProjetNameAsync,
    /// GetInfoCompteByNomProjetAsync and RemplacerAPartirDuBackup.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::NomProjetProto> __Marshaller_NomProjetProto = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::NomProjetProto.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Extension-list response of the two GetExtensionsInsideActif calls, which differ only in
    /// request type (NomProjetProto or GetExtensionsInsideActifByClientIdRequest).
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::RetourListExtensionDTOProto> __Marshaller_RetourListExtensionDTOProto = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::RetourListExtensionDTOProto.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Request of GetExtensionsInsideActifByClientIdAsync only.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::GetExtensionsInsideActifByClientIdRequest> __Marshaller_GetExtensionsInsideActifByClientIdRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::GetExtensionsInsideActifByClientIdRequest.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::CompteIdProto> __Marshaller_CompteIdProto = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::CompteIdProto.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Response of GetComptesActifsAsync, which takes Empty.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::RetourListeCompteDTOProto> __Marshaller_RetourListeCompteDTOProto = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::RetourListeCompteDTOProto.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));
    /// <summary>
    /// Request of MettreAJourMotDePasseAsync only, declared last. Any method descriptor below may
    /// reference it because every marshaller is initialized before the first descriptor.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::ModifierMotDePasseRequest> __Marshaller_ModifierMotDePasseRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => global::ModifierMotDePasseRequest.Parser.ParseFrom(context.PayloadAsReadOnlySequence()));

    /// <summary>
    /// Static field initializers run in the order written, so each descriptor here captures
    /// marshallers that were already built. Moving a descriptor above a marshaller it names would
    /// hand the constructor null. The full method name is "/" + __ServiceName + "/" + the name
    /// string, for example "/TelbeZa.RPC.PersistanceLicenceService/GetUserByCompteLoginAsync", and
    /// it is compared exactly, including case and the Async suffix. MethodType.Unary means one
    /// request message and one response message per call, with no streaming.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::GetUserByCompteLoginRequest, global::UserLicenceDTOProtoResponse> __Method_GetUserByCompteLoginAsync = new grpc::Method<global::GetUserByCompteLoginRequest, global::UserLicenceDTOProtoResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetUserByCompteLoginAsync",
        __Marshaller_GetUserByCompteLoginRequest,
        __Marshaller_UserLicenceDTOProtoResponse);

    /// <summary>
    /// Wire name "MettreAJourUserAsync". It differs from the request type's ModifierUtilisateur
    /// wording, so code can't derive either name from the other.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ModifierUtilisateurAsyncRequest, global::RetourAvecErreurProto> __Method_MettreAJourUserAsync = new grpc::Method<global::ModifierUtilisateurAsyncRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "MettreAJourUserAsync",
        __Marshaller_ModifierUtilisateurAsyncRequest,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// Single-user creation. The response is the same UserLicenceDTOProtoResponse as the lookups,
    /// so a client can handle both the same way.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::UserDTOProto, global::UserLicenceDTOProtoResponse> __Method_AjouterUtilisateurAsync = new grpc::Method<global::UserDTOProto, global::UserLicenceDTOProtoResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "AjouterUtilisateurAsync",
        __Marshaller_UserDTOProto,
        __Marshaller_UserLicenceDTOProtoResponse);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::AccountIdProto, global::RetourListGroupsLicenceProto> __Method_GetGroupesDisponiblesAsync = new grpc::Method<global::AccountIdProto, global::RetourListGroupsLicenceProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetGroupesDisponiblesAsync",
        __Marshaller_AccountIdProto,
        __Marshaller_RetourListGroupsLicenceProto);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::UserIdProto, global::RetourListGroupsLicenceProto> __Method_GetGroupesByUserIdAsync = new grpc::Method<global::UserIdProto, global::RetourListGroupsLicenceProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetGroupesByUserIdAsync",
        __Marshaller_UserIdProto,
        __Marshaller_RetourListGroupsLicenceProto);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::AjouterRetirerGroupeUtilisateurRequest, global::RetourAvecErreurProto> __Method_AjouterOuSupprimerGroupeUtilisateurAsync = new grpc::Method<global::AjouterRetirerGroupeUtilisateurRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "AjouterOuSupprimerGroupeUtilisateurAsync",
        __Marshaller_AjouterRetirerGroupeUtilisateurRequest,
        __Marshaller_RetourAvecErreurProto);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::UserIdProto, global::UserLicenceDTOProtoResponse> __Method_GetUserByUserIdAsync = new grpc::Method<global::UserIdProto, global::UserLicenceDTOProtoResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetUserByUserIdAsync",
        __Marshaller_UserIdProto,
        __Marshaller_UserLicenceDTOProtoResponse);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::AccountIdProto, global::RetourStringProto> __Method_GetVersionLatestCompteAsync = new grpc::Method<global::AccountIdProto, global::RetourStringProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetVersionLatestCompteAsync",
        __Marshaller_AccountIdProto,
        __Marshaller_RetourStringProto);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Empty, global::RetourBoolProto> __Method_IsLicenceNFRAsync = new grpc::Method<global::Empty, global::RetourBoolProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "IsLicenceNFRAsync",
        __Marshaller_Empty,
        __Marshaller_RetourBoolProto);

    /// <summary>
    /// List of AuthLicenceDTOProto entries for one UserIdProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::UserIdProto, global::RetourListAuthLicenceDTOProto> __Method_GetAllLicencesByUserIdAsync = new grpc::Method<global::UserIdProto, global::RetourListAuthLicenceDTOProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetAllLicencesByUserIdAsync",
        __Marshaller_UserIdProto,
        __Marshaller_RetourListAuthLicenceDTOProto);

    /// <summary>
    /// ListeStringProto in, RetourListLicenceProErreurDTOProto out. This is the only call with a
    /// string-list request.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ListeStringProto, global::RetourListLicenceProErreurDTOProto> __Method_GetLicenceProErreurAsync = new grpc::Method<global::ListeStringProto, global::RetourListLicenceProErreurDTOProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetLicenceProErreurAsync",
        __Marshaller_ListeStringProto,
        __Marshaller_RetourListLicenceProErreurDTOProto);

    /// <summary>
    /// Boolean answer keyed by UserIdProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::UserIdProto, global::RetourBoolProto> __Method_IsAdministrateurSystemeAsync = new grpc::Method<global::UserIdProto, global::RetourBoolProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "IsAdministrateurSystemeAsync",
        __Marshaller_UserIdProto,
        __Marshaller_RetourBoolProto);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::AjouterSessionLicenceAsyncRequest, global::RetourBoolProto> __Method_AjouterSessionAsync = new grpc::Method<global::AjouterSessionLicenceAsyncRequest, global::RetourBoolProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "AjouterSessionAsync",
        __Marshaller_AjouterSessionLicenceAsyncRequest,
        __Marshaller_RetourBoolProto);

    /// <summary>
    /// Takes no input and returns the structured RetourVersionProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Empty, global::RetourVersionProto> __Method_GetLatestMajorMinorVersionBuildAsync = new grpc::Method<global::Empty, global::RetourVersionProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetLatestMajorMinorVersionBuildAsync",
        __Marshaller_Empty,
        __Marshaller_RetourVersionProto);

    /// <summary>
    /// Sends an AuthLicenceDTOProto and gets the shared error-carrying response back.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::AuthLicenceDTOProto, global::RetourAvecErreurProto> __Method_BloquerSessionSiConnecteAsync = new grpc::Method<global::AuthLicenceDTOProto, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "BloquerSessionSiConnecteAsync",
        __Marshaller_AuthLicenceDTOProto,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// Returns the nullable date type, so the response can hold an absent value rather than a
    /// default date.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::UserIdProto, global::RetourDateTimeNullableProto> __Method_GetFirstDateSessionByUserIdAsync = new grpc::Method<global::UserIdProto, global::RetourDateTimeNullableProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetFirstDateSessionByUserIdAsync",
        __Marshaller_UserIdProto,
        __Marshaller_RetourDateTimeNullableProto);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::AccountIdProto, global::RetourListProjectDTOProto> __Method_GetProjectsByAccountIdAsync = new grpc::Method<global::AccountIdProto, global::RetourListProjectDTOProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetProjectsByAccountIdAsync",
        __Marshaller_AccountIdProto,
        __Marshaller_RetourListProjectDTOProto);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::NomCompteProto, global::RetourInfoCompteDTOProto> __Method_GetInfoCompteByNomAsync = new grpc::Method<global::NomCompteProto, global::RetourInfoCompteDTOProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetInfoCompteByNomAsync",
        __Marshaller_NomCompteProto,
        __Marshaller_RetourInfoCompteDTOProto);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::NomProjetProto, global::RetourListExtensionDTOProto> __Method_GetExtensionsInsideActifByProjetNameAsync = new grpc::Method<global::NomProjetProto, global::RetourListExtensionDTOProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetExtensionsInsideActifByProjetNameAsync",
        __Marshaller_NomProjetProto,
        __Marshaller_RetourListExtensionDTOProto);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::GetExtensionsInsideActifByClientIdRequest, global::RetourListExtensionDTOProto> __Method_GetExtensionsInsideActifByClientIdAsync = new grpc::Method<global::GetExtensionsInsideActifByClientIdRequest, global::RetourListExtensionDTOProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetExtensionsInsideActifByClientIdAsync",
        __Marshaller_GetExtensionsInsideActifByClientIdRequest,
        __Marshaller_RetourListExtensionDTOProto);

    /// <summary>
    /// Name without the Async suffix. The exact string "GetIsNfrByAccountId" is the wire identity,
    /// whatever suffix convention other methods follow.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::CompteIdProto, global::RetourBoolProto> __Method_GetIsNfrByAccountId = new grpc::Method<global::CompteIdProto, global::RetourBoolProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetIsNfrByAccountId",
        __Marshaller_CompteIdProto,
        __Marshaller_RetourBoolProto);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Empty, global::RetourStringProto> __Method_GetOpenIdProvider = new grpc::Method<global::Empty, global::RetourStringProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetOpenIdProvider",
        __Marshaller_Empty,
        __Marshaller_RetourStringProto);

    /// <summary>
    /// Takes Empty and returns RetourListeCompteDTOProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Empty, global::RetourListeCompteDTOProto> __Method_GetComptesActifsAsync = new grpc::Method<global::Empty, global::RetourListeCompteDTOProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetComptesActifsAsync",
        __Marshaller_Empty,
        __Marshaller_RetourListeCompteDTOProto);

    /// <summary>
    /// Dedicated request type, generic error-carrying response.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ModifierMotDePasseRequest, global::RetourAvecErreurProto> __Method_MettreAJourMotDePasseAsync = new grpc::Method<global::ModifierMotDePasseRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "MettreAJourMotDePasseAsync",
        __Marshaller_ModifierMotDePasseRequest,
        __Marshaller_RetourAvecErreurProto);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Empty, global::RetourConfigurationProxyProto> __Method_GetConfigurationProxyAsync = new grpc::Method<global::Empty, global::RetourConfigurationProxyProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetConfigurationProxyAsync",
        __Marshaller_Empty,
        __Marshaller_RetourConfigurationProxyProto);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::GetUsersToReleaseByAccountLicenseTypeRequest, global::RetourListUserLicenceDTOProto> __Method_GetUsersToReleaseByAccountLicenseTypeAsync = new grpc::Method<global::GetUsersToReleaseByAccountLicenseTypeRequest, global::RetourListUserLicenceDTOProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetUsersToReleaseByAccountLicenseTypeAsync",
        __Marshaller_GetUsersToReleaseByAccountLicenseTypeRequest,
        __Marshaller_RetourListUserLicenceDTOProto);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::IdCompteProjectRequest, global::RetourStringProto> __Method_GetInternalClientSecretByIdCompteAsync = new grpc::Method<global::IdCompteProjectRequest, global::RetourStringProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetInternalClientSecretByIdCompteAsync",
        __Marshaller_IdCompteProjectRequest,
        __Marshaller_RetourStringProto);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::GenererEtGetClientSecretEmbeddedRequest, global::RetourStringProto> __Method_GenererEtGetClientSecretEmbeddedAsync = new grpc::Method<global::GenererEtGetClientSecretEmbeddedRequest, global::RetourStringProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GenererEtGetClientSecretEmbeddedAsync",
        __Marshaller_GenererEtGetClientSecretEmbeddedRequest,
        __Marshaller_RetourStringProto);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Empty, global::RetourBoolProto> __Method_GetIsAutoriserIframeCenterAsync = new grpc::Method<global::Empty, global::RetourBoolProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetIsAutoriserIframeCenterAsync",
        __Marshaller_Empty,
        __Marshaller_RetourBoolProto);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::SetIsAutoriserIframeCenterRequest, global::RetourAvecErreurProto> __Method_SetIsAutoriserIframeCenterAsync = new grpc::Method<global::SetIsAutoriserIframeCenterRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SetIsAutoriserIframeCenterAsync",
        __Marshaller_SetIsAutoriserIframeCenterRequest,
        __Marshaller_RetourAvecErreurProto);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::GetCompteByLoginRequest, global::RetourInfoCompteDTOProto> __Method_GetInfoCompteByLoginAsync = new grpc::Method<global::GetCompteByLoginRequest, global::RetourInfoCompteDTOProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetInfoCompteByLoginAsync",
        __Marshaller_GetCompteByLoginRequest,
        __Marshaller_RetourInfoCompteDTOProto);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::AjouterExtensionPersistanceLicenceRequest, global::RetourExtensionDTOProto> __Method_AjouterExtensionAsync = new grpc::Method<global::AjouterExtensionPersistanceLicenceRequest, global::RetourExtensionDTOProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "AjouterExtensionAsync",
        __Marshaller_AjouterExtensionPersistanceLicenceRequest,
        __Marshaller_RetourExtensionDTOProto);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ListExtensionDTOProto, global::RetourAvecErreurProto> __Method_AjouterListExtensionsAsync = new grpc::Method<global::ListExtensionDTOProto, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "AjouterListExtensionsAsync",
        __Marshaller_ListExtensionDTOProto,
        __Marshaller_RetourAvecErreurProto);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ListExtensionDTOProto, global::RetourAvecErreurProto> __Method_SupprimerListExtensionsAsync = new grpc::Method<global::ListExtensionDTOProto, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SupprimerListExtensionsAsync",
        __Marshaller_ListExtensionDTOProto,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// Boolean result for a TestSerialServerRequest.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::TestSerialServerRequest, global::RetourBoolProto> __Method_TestSerialAsync = new grpc::Method<global::TestSerialServerRequest, global::RetourBoolProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "TestSerialAsync",
        __Marshaller_TestSerialServerRequest,
        __Marshaller_RetourBoolProto);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::SetPublicationManuelleEnAttenteRequest, global::RetourAvecErreurProto> __Method_SetPublicationManuelleEnAttenteAsync = new grpc::Method<global::SetPublicationManuelleEnAttenteRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SetPublicationManuelleEnAttenteAsync",
        __Marshaller_SetPublicationManuelleEnAttenteRequest,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// Takes NomCompteProto and returns RetourBoolProto. The name lacks the Async suffix, and it
    /// must be used exactly as written.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::NomCompteProto, global::RetourBoolProto> __Method_GetIsCompteExiste = new grpc::Method<global::NomCompteProto, global::RetourBoolProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetIsCompteExiste",
        __Marshaller_NomCompteProto,
        __Marshaller_RetourBoolProto);

    /// <summary>
    /// NomCompteProto in, plain string out.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::NomCompteProto, global::RetourStringProto> __Method_GetIdCompteByLoginAsync = new grpc::Method<global::NomCompteProto, global::RetourStringProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetIdCompteByLoginAsync",
        __Marshaller_NomCompteProto,
        __Marshaller_RetourStringProto);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::NomCompteProto, global::RetourAvecErreurProto> __Method_AjouterCompteParNomAsync = new grpc::Method<global::NomCompteProto, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "AjouterCompteParNomAsync",
        __Marshaller_NomCompteProto,
        __Marshaller_RetourAvecErreurProto);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::CompteIdProto, global::RetourCompteSystemeDTOProto> __Method_GetInfoCompteById = new grpc::Method<global::CompteIdProto, global::RetourCompteSystemeDTOProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetInfoCompteById",
        __Marshaller_CompteIdProto,
        __Marshaller_RetourCompteSystemeDTOProto);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::CompteIdProto, global::RetourInfoCompteDTOProto> __Method_GetCompteById = new grpc::Method<global::CompteIdProto, global::RetourInfoCompteDTOProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetCompteById",
        __Marshaller_CompteIdProto,
        __Marshaller_RetourInfoCompteDTOProto);

    /// <summary>
    /// Creation with a full request; returns the created account data as RetourInfoCompteDTOProto
    /// rather than an error-carrying result.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::AjouterCompteAsyncRequest, global::RetourInfoCompteDTOProto> __Method_AjouterCompteAsync = new grpc::Method<global::AjouterCompteAsyncRequest, global::RetourInfoCompteDTOProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "AjouterCompteAsync",
        __Marshaller_AjouterCompteAsyncRequest,
        __Marshaller_RetourInfoCompteDTOProto);

    /// <summary>
    /// Category list for a CompteIdProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::CompteIdProto, global::RetourListeCategorieDTOProto> __Method_GetCategoriesDuCompte = new grpc::Method<global::CompteIdProto, global::RetourListeCategorieDTOProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetCategoriesDuCompte",
        __Marshaller_CompteIdProto,
        __Marshaller_RetourListeCategorieDTOProto);

    /// <summary>
    /// Returns RetourBoolProto, not RetourAvecErreurProto, so callers get only a flag back.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::MettreAJourCategoriesEtGroupesSystemesRequest, global::RetourBoolProto> __Method_MettreAJourCategoriesEtGroupesSystemeAsync = new grpc::Method<global::MettreAJourCategoriesEtGroupesSystemesRequest, global::RetourBoolProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "MettreAJourCategoriesEtGroupesSystemeAsync",
        __Marshaller_MettreAJourCategoriesEtGroupesSystemesRequest,
        __Marshaller_RetourBoolProto);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ListeUserDTOProto, global::AjouterUtilisateursAsyncResponse> __Method_AjouterUtilisateursAsync = new grpc::Method<global::ListeUserDTOProto, global::AjouterUtilisateursAsyncResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "AjouterUtilisateursAsync",
        __Marshaller_ListeUserDTOProto,
        __Marshaller_AjouterUtilisateursAsyncResponse);

    /// <summary>
    /// Batch call taking integer identifiers through ListeIntProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ListeIntProto, global::RetourAvecErreurProto> __Method_DefairePlusieursUtilisateursAsync = new grpc::Method<global::ListeIntProto, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "DefairePlusieursUtilisateursAsync",
        __Marshaller_ListeIntProto,
        __Marshaller_RetourAvecErreurProto);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::CompteIdProto, global::RetourListIntProto> __Method_GetUtilisateurNonDefait = new grpc::Method<global::CompteIdProto, global::RetourListIntProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetUtilisateurNonDefait",
        __Marshaller_CompteIdProto,
        __Marshaller_RetourListIntProto);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::InfoCompteDTOProto, global::RetourAvecErreurProto> __Method_MettreAJourCompteAsync = new grpc::Method<global::InfoCompteDTOProto, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "MettreAJourCompteAsync",
        __Marshaller_InfoCompteDTOProto,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// Returns RetourIntProto rather than the generic error-carrying response.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::AjouterGroupeRequest, global::RetourIntProto> __Method_AjouterGroupeAsync = new grpc::Method<global::AjouterGroupeRequest, global::RetourIntProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "AjouterGroupeAsync",
        __Marshaller_AjouterGroupeRequest,
        __Marshaller_RetourIntProto);

    /// <summary>
    /// GroupeIdProto in, RetourAvecErreurProto out.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::GroupeIdProto, global::RetourAvecErreurProto> __Method_SupprimerGroupeAsync = new grpc::Method<global::GroupeIdProto, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SupprimerGroupeAsync",
        __Marshaller_GroupeIdProto,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// Dedicated request, generic error-carrying response.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ModifierLicenceGroupeRequest, global::RetourAvecErreurProto> __Method_ModifierLicenceGroupeAsync = new grpc::Method<global::ModifierLicenceGroupeRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "ModifierLicenceGroupeAsync",
        __Marshaller_ModifierLicenceGroupeRequest,
        __Marshaller_RetourAvecErreurProto);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::BloquerUtilisateurRequest, global::RetourAvecErreurProto> __Method_BloquerUtilisateursAsync = new grpc::Method<global::BloquerUtilisateurRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "BloquerUtilisateursAsync",
        __Marshaller_BloquerUtilisateurRequest,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// Dedicated request, generic error-carrying response.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ModifierIsActifUtilisateurRequest, global::RetourAvecErreurProto> __Method_MettreAJourUtilisateurIsActifAsync = new grpc::Method<global::ModifierIsActifUtilisateurRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "MettreAJourUtilisateurIsActifAsync",
        __Marshaller_ModifierIsActifUtilisateurRequest,
        __Marshaller_RetourAvecErreurProto);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ModifierNomGroupeRequest, global::RetourAvecErreurProto> __Method_ModifierNomGroupeAsync = new grpc::Method<global::ModifierNomGroupeRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "ModifierNomGroupeAsync",
        __Marshaller_ModifierNomGroupeRequest,
        __Marshaller_RetourAvecErreurProto);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::InfoCompteDTOProto, global::RetourAvecErreurProto> __Method_SupprimerCompteAsync = new grpc::Method<global::InfoCompteDTOProto, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SupprimerCompteAsync",
        __Marshaller_InfoCompteDTOProto,
        __Marshaller_RetourAvecErreurProto);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::SupprimerSessionLicenceRequest, global::RetourAvecErreurProto> __Method_SupprimerSessionAsync = new grpc::Method<global::SupprimerSessionLicenceRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SupprimerSessionAsync",
        __Marshaller_SupprimerSessionLicenceRequest,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// Takes Empty and returns RetourListStringProto, the only list-of-strings response.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Empty, global::RetourListStringProto> __Method_GetAllSessions = new grpc::Method<global::Empty, global::RetourListStringProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetAllSessions",
        __Marshaller_Empty,
        __Marshaller_RetourListStringProto);

    /// <summary>
    /// Dedicated request, generic error-carrying response.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::SyncLicensesVersionAsyncRequest, global::RetourAvecErreurProto> __Method_SyncLicensesVersionAsync = new grpc::Method<global::SyncLicensesVersionAsyncRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SyncLicensesVersionAsync",
        __Marshaller_SyncLicensesVersionAsyncRequest,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// Returns the singular embedded-licence type for a GroupeIdProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::GroupeIdProto, global::RetourEmbeddedLicenceDTOProto> __Method_GetEmbeddedLicencesByGroupeIdAsync = new grpc::Method<global::GroupeIdProto, global::RetourEmbeddedLicenceDTOProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetEmbeddedLicencesByGroupeIdAsync",
        __Marshaller_GroupeIdProto,
        __Marshaller_RetourEmbeddedLicenceDTOProto);

    /// <summary>
    /// Dedicated request, generic error-carrying response.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ModifierAffectationGroupeEmbeddedRequest, global::RetourAvecErreurProto> __Method_ModifierAffectationGroupeEmbeddedAsync = new grpc::Method<global::ModifierAffectationGroupeEmbeddedRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "ModifierAffectationGroupeEmbeddedAsync",
        __Marshaller_ModifierAffectationGroupeEmbeddedRequest,
        __Marshaller_RetourAvecErreurProto);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::MettreAJourLicencesEmbeddedRequest, global::RetourListEmbeddedLicenceDTOProto> __Method_GetEmbeddedLicencesAsync = new grpc::Method<global::MettreAJourLicencesEmbeddedRequest, global::RetourListEmbeddedLicenceDTOProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetEmbeddedLicencesAsync",
        __Marshaller_MettreAJourLicencesEmbeddedRequest,
        __Marshaller_RetourListEmbeddedLicenceDTOProto);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::CompteIdProto, global::RetourDateTimeProto> __Method_GetDateCreationAsync = new grpc::Method<global::CompteIdProto, global::RetourDateTimeProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetDateCreationAsync",
        __Marshaller_CompteIdProto,
        __Marshaller_RetourDateTimeProto);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::CompteIdProto, global::RetourDateTimeNullableProto> __Method_GetDateModificationAsync = new grpc::Method<global::CompteIdProto, global::RetourDateTimeNullableProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetDateModificationAsync",
        __Marshaller_CompteIdProto,
        __Marshaller_RetourDateTimeNullableProto);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::CompteIdProto, global::RetourNombreLicenceEmbeddedProto> __Method_GetNombreLicenceEmbeddedAsync = new grpc::Method<global::CompteIdProto, global::RetourNombreLicenceEmbeddedProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetNombreLicenceEmbeddedAsync",
        __Marshaller_CompteIdProto,
        __Marshaller_RetourNombreLicenceEmbeddedProto);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Empty, global::RetourStringProto> __Method_GetTokenVerification = new grpc::Method<global::Empty, global::RetourStringProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetTokenVerification",
        __Marshaller_Empty,
        __Marshaller_RetourStringProto);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Empty, global::RetourListProjectDTOProto> __Method_GetProjects = new grpc::Method<global::Empty, global::RetourListProjectDTOProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetProjects",
        __Marshaller_Empty,
        __Marshaller_RetourListProjectDTOProto);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::IdCompteProjectRequest, global::RetourStringProto> __Method_GetClientSecretByIdCompteAsync = new grpc::Method<global::IdCompteProjectRequest, global::RetourStringProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetClientSecretByIdCompteAsync",
        __Marshaller_IdCompteProjectRequest,
        __Marshaller_RetourStringProto);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ConfigurationProxyProto, global::RetourAvecErreurProto> __Method_SetConfigurationProxyAsync = new grpc::Method<global::ConfigurationProxyProto, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SetConfigurationProxyAsync",
        __Marshaller_ConfigurationProxyProto,
        __Marshaller_RetourAvecErreurProto);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ProjectDTOProto, global::RetourAvecErreurProto> __Method_AjouterProjetAsync = new grpc::Method<global::ProjectDTOProto, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "AjouterProjetAsync",
        __Marshaller_ProjectDTOProto,
        __Marshaller_RetourAvecErreurProto);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::CompteIdProto, global::RetourListUserLicenceDTOProto> __Method_GetHourglassUtilisateurs = new grpc::Method<global::CompteIdProto, global::RetourListUserLicenceDTOProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetHourglassUtilisateurs",
        __Marshaller_CompteIdProto,
        __Marshaller_RetourListUserLicenceDTOProto);

    /// <summary>
    /// Returns the result as a plain RetourStringProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::GetCheminDuProjetRequest, global::RetourStringProto> __Method_GetCheminDuProjetByOwnerAsync = new grpc::Method<global::GetCheminDuProjetRequest, global::RetourStringProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetCheminDuProjetByOwnerAsync",
        __Marshaller_GetCheminDuProjetRequest,
        __Marshaller_RetourStringProto);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::CompteIdProto, global::RetourListUserLicenceDTOProto> __Method_GetUtilisateurs = new grpc::Method<global::CompteIdProto, global::RetourListUserLicenceDTOProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetUtilisateurs",
        __Marshaller_CompteIdProto,
        __Marshaller_RetourListUserLicenceDTOProto);

    /// <summary>
    /// Returns RetourStringProto rather than RetourAvecErreurProto, so any error detail has to be
    /// read from that string.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ImporterUtilisateursPersistanceLicenceRequest, global::RetourStringProto> __Method_ImporterUtilisateursAsync = new grpc::Method<global::ImporterUtilisateursPersistanceLicenceRequest, global::RetourStringProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "ImporterUtilisateursAsync",
        __Marshaller_ImporterUtilisateursPersistanceLicenceRequest,
        __Marshaller_RetourStringProto);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::UpdateGroupNameRequest, global::RetourAvecErreurProto> __Method_UpdateGroupNameAsync = new grpc::Method<global::UpdateGroupNameRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "UpdateGroupNameAsync",
        __Marshaller_UpdateGroupNameRequest,
        __Marshaller_RetourAvecErreurProto);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::IdCompteProjectRequest, global::RetourStringProto> __Method_GetCheminClientSecret = new grpc::Method<global::IdCompteProjectRequest, global::RetourStringProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetCheminClientSecret",
        __Marshaller_IdCompteProjectRequest,
        __Marshaller_RetourStringProto);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::UserIdProto, global::UserLicenceDTOProtoResponse> __Method_GetUserByUserIdLite = new grpc::Method<global::UserIdProto, global::UserLicenceDTOProtoResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetUserByUserIdLite",
        __Marshaller_UserIdProto,
        __Marshaller_UserLicenceDTOProtoResponse);

    /// <summary>
    /// CompteIdProto in, plain string out.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::CompteIdProto, global::RetourStringProto> __Method_GetTokenPersistanceAsync = new grpc::Method<global::CompteIdProto, global::RetourStringProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetTokenPersistanceAsync",
        __Marshaller_CompteIdProto,
        __Marshaller_RetourStringProto);

    /// <summary>
    /// Takes CompteIdProto and returns its own dedicated response type. The misspelled wire name
    /// must be kept byte for byte.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::CompteIdProto, global::GetUsersEtGroupesDuCompteResponse> __Method_GetUtilisteurEtGroupeDUCompteAsync = new grpc::Method<global::CompteIdProto, global::GetUsersEtGroupesDuCompteResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetUtilisteurEtGroupeDUCompteAsync",
        __Marshaller_CompteIdProto,
        __Marshaller_GetUsersEtGroupesDuCompteResponse);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::GetAccountEmbeddedRequest, global::RetourInfoAccountEmbeddedProto> __Method_GetAccountInfoForEmbedded = new grpc::Method<global::GetAccountEmbeddedRequest, global::RetourInfoAccountEmbeddedProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetAccountInfoForEmbedded",
        __Marshaller_GetAccountEmbeddedRequest,
        __Marshaller_RetourInfoAccountEmbeddedProto);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::AccountIdProto, global::RetourNombreAccesAutorisedEmbeddedProto> __Method_GetNombreAccesAutorisedEmbeddedAsync = new grpc::Method<global::AccountIdProto, global::RetourNombreAccesAutorisedEmbeddedProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetNombreAccesAutorisedEmbeddedAsync",
        __Marshaller_AccountIdProto,
        __Marshaller_RetourNombreAccesAutorisedEmbeddedProto);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::GetProjetEmbeddedRequest, global::RetourInfoProjetEmbeddedProto> __Method_GetInfoProjetEmbeddedAsync = new grpc::Method<global::GetProjetEmbeddedRequest, global::RetourInfoProjetEmbeddedProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetInfoProjetEmbeddedAsync",
        __Marshaller_GetProjetEmbeddedRequest,
        __Marshaller_RetourInfoProjetEmbeddedProto);

    /// <summary>
    /// Account data from a NomProjetProto, the same response type as the other account lookups.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::NomProjetProto, global::RetourInfoCompteDTOProto> __Method_GetInfoCompteByNomProjetAsync = new grpc::Method<global::NomProjetProto, global::RetourInfoCompteDTOProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetInfoCompteByNomProjetAsync",
        __Marshaller_NomProjetProto,
        __Marshaller_RetourInfoCompteDTOProto);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Empty, global::RetourListProjectDTOProto> __Method_GetTousProjects = new grpc::Method<global::Empty, global::RetourListProjectDTOProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetTousProjects",
        __Marshaller_Empty,
        __Marshaller_RetourListProjectDTOProto);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ProjectDTOProto, global::RetourProjectDTOProto> __Method_AjouterOuModifierProjetAsync = new grpc::Method<global::ProjectDTOProto, global::RetourProjectDTOProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "AjouterOuModifierProjetAsync",
        __Marshaller_ProjectDTOProto,
        __Marshaller_RetourProjectDTOProto);

    /// <summary>
    /// Dedicated request, generic error-carrying response.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::SupprimerSourceRequest, global::RetourAvecErreurProto> __Method_SupprimerSourceAsync = new grpc::Method<global::SupprimerSourceRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SupprimerSourceAsync",
        __Marshaller_SupprimerSourceRequest,
        __Marshaller_RetourAvecErreurProto);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::AjouterProjetsRequest, global::RetourAvecErreurProto> __Method_AjouterProjetsAsync = new grpc::Method<global::AjouterProjetsRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "AjouterProjetsAsync",
        __Marshaller_AjouterProjetsRequest,
        __Marshaller_RetourAvecErreurProto);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::CompteIdProto, global::GetUtilisateurLicenceMigrationResponse> __Method_GetUtilisateursLicenceMigrationDuCompteAsync = new grpc::Method<global::CompteIdProto, global::GetUtilisateurLicenceMigrationResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetUtilisateursLicenceMigrationDuCompteAsync",
        __Marshaller_CompteIdProto,
        __Marshaller_GetUtilisateurLicenceMigrationResponse);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::ListUtilisateurLicenceMigrationProto, global::RetourAvecErreurProto> __Method_InsererUtilisateursMigrationLicenceAsync = new grpc::Method<global::ListUtilisateurLicenceMigrationProto, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "InsererUtilisateursMigrationLicenceAsync",
        __Marshaller_ListUtilisateurLicenceMigrationProto,
        __Marshaller_RetourAvecErreurProto);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::AccountIdProto, global::RetourListUserLicenceDTOProto> __Method_GetMonitorUtilisateurs = new grpc::Method<global::AccountIdProto, global::RetourListUserLicenceDTOProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetMonitorUtilisateurs",
        __Marshaller_AccountIdProto,
        __Marshaller_RetourListUserLicenceDTOProto);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Empty, global::RetourStringProto> __Method_TruncateOnSerial = new grpc::Method<global::Empty, global::RetourStringProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "TruncateOnSerial",
        __Marshaller_Empty,
        __Marshaller_RetourStringProto);

    /// <summary>
    /// Takes Empty and returns the shared user-list type, with no account filter in the request.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Empty, global::RetourListUserLicenceDTOProto> __Method_GetAllUtilisateurs = new grpc::Method<global::Empty, global::RetourListUserLicenceDTOProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetAllUtilisateurs",
        __Marshaller_Empty,
        __Marshaller_RetourListUserLicenceDTOProto);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::SynchroniserLicencesRequest, global::RetourAvecErreurProto> __Method_SynchroniserLicencesAsync = new grpc::Method<global::SynchroniserLicencesRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SynchroniserLicencesAsync",
        __Marshaller_SynchroniserLicencesRequest,
        __Marshaller_RetourAvecErreurProto);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Empty, global::RetourIntProto> __Method_GetNombreProjectMax = new grpc::Method<global::Empty, global::RetourIntProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetNombreProjectMax",
        __Marshaller_Empty,
        __Marshaller_RetourIntProto);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::SetPasswordAdministrationServeurRequest, global::RetourAvecErreurProto> __Method_TruncateManual = new grpc::Method<global::SetPasswordAdministrationServeurRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "TruncateManual",
        __Marshaller_SetPasswordAdministrationServeurRequest,
        __Marshaller_RetourAvecErreurProto);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::SetIsNFRRequest, global::RetourAvecErreurProto> __Method_SetIsNFR = new grpc::Method<global::SetIsNFRRequest, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SetIsNFR",
        __Marshaller_SetIsNFRRequest,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// First of six calls with the identical signature Empty to RetourAvecErreurProto:
    /// SetMfaObligatoire, SetMfaNonObligatoire, SetPublicationInterne, SetPublicationExterne,
    /// ForcerLogoutUsersMemoryLocalCache and ReinitialiserEmbedded. The request carries nothing, so
    /// the name string alone decides what the server does.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Empty, global::RetourAvecErreurProto> __Method_SetMfaObligatoire = new grpc::Method<global::Empty, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SetMfaObligatoire",
        __Marshaller_Empty,
        __Marshaller_RetourAvecErreurProto);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Empty, global::RetourAvecErreurProto> __Method_SetMfaNonObligatoire = new grpc::Method<global::Empty, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SetMfaNonObligatoire",
        __Marshaller_Empty,
        __Marshaller_RetourAvecErreurProto);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Empty, global::RetourAvecErreurProto> __Method_SetPublicationInterne = new grpc::Method<global::Empty, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SetPublicationInterne",
        __Marshaller_Empty,
        __Marshaller_RetourAvecErreurProto);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Empty, global::RetourAvecErreurProto> __Method_SetPublicationExterne = new grpc::Method<global::Empty, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SetPublicationExterne",
        __Marshaller_Empty,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// Takes a NomProjetProto and returns the generic error-carrying response.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::NomProjetProto, global::RetourAvecErreurProto> __Method_RemplacerAPartirDuBackup = new grpc::Method<global::NomProjetProto, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "RemplacerAPartirDuBackup",
        __Marshaller_NomProjetProto,
        __Marshaller_RetourAvecErreurProto);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Empty, global::GetOpenIdResponse> __Method_GetOpenId = new grpc::Method<global::Empty, global::GetOpenIdResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetOpenId",
        __Marshaller_Empty,
        __Marshaller_GetOpenIdResponse);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::GetUserBySidRequest, global::UserLicenceDTOProtoResponse> __Method_GetUserBySid = new grpc::Method<global::GetUserBySidRequest, global::UserLicenceDTOProtoResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetUserBySid",
        __Marshaller_GetUserBySidRequest,
        __Marshaller_UserLicenceDTOProtoResponse);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Empty, global::RetourAvecErreurProto> __Method_ForcerLogoutUsersMemoryLocalCache = new grpc::Method<global::Empty, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "ForcerLogoutUsersMemoryLocalCache",
        __Marshaller_Empty,
        __Marshaller_RetourAvecErreurProto);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Empty, global::RetourAvecErreurProto> __Method_ReinitialiserEmbedded = new grpc::Method<global::Empty, global::RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "ReinitialiserEmbedded",
        __Marshaller_Empty,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>Service descriptor</summary>
    public static global::Google.Protobuf.Reflection.ServiceDescriptor Descriptor
    {
      // Index 0 selects the first service declared in the protobuf file described by
      // PersistanceLicenceProto.Reflection. The index holds only while this service stays first
      // there. If another service were declared ahead of it, this property would return that other
      // service's descriptor even though the method fields above would still use __ServiceName.
      get { return global::PersistanceLicenceProto.Reflection.Descriptor.Services[0]; }
    }
  }
}
#endregion
