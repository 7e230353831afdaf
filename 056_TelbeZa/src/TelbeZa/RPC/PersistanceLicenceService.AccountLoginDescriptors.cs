#pragma warning disable 0414, 1591, 8981
#region Designer generated code

using grpc = global::Grpc.Core;

namespace TelbeZa.RPC {
  public static partial class PersistanceLicenceService {
    /// <summary>
    /// This is passed as the serviceName argument of every Method below. Grpc.Core builds each call
    /// path as a slash, this name, a slash and the method name, so client and server must hold this
    /// exact value character for character or calls will not reach a handler. The + joins only
    /// split a long literal across lines; the split points mean nothing and only the joined text
    /// counts. Any edit here, escape sequences included, changes every route at once.
    /// </summary>
    static readonly string __ServiceName = "Renlator.RPC/Protos/Services/PersistanceLicenceService.proto\022\005Serva" +
        "l\032Renlator.RPC/Protos/DTO/AccountDTO.proto" +
        "\032)Renlator.RPC/Protos/DTO/AuthLicenceDTO.p" +
        "roto\032*Renlator.RPC/Protos/DTO/ExtensionDT" +
        "O.proto\032\'Renlator.RPC/Protos/DTO/ListStrin" +
        "g.proto\032 Renlator.RPC/Protos/DTO/ProjectD" +
        "TO.proto\032-Renlator.RPC/Protos/DTO/Utilisat" +
        "eurLicenceDTO.proto";

    #region Marshaller and serialization code
    /// <summary>
    /// Marshallers.Create pairs a serializer with a deserializer. The serializer is
    /// MessageExtensions.ToByteArray, which writes the protobuf wire form. The deserializer is the
    /// type's static Parser.ParseFrom(byte[]), which throws InvalidProtocolBufferException on
    /// malformed bytes, so a bad payload fails the call instead of yielding a partial message. Both
    /// delegates capture nothing, so one instance can serve any number of concurrent calls. This
    /// one is the request marshaller of GetUserLicenceByAccountLoginAsync only.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<GetUserByCompteLoginRequest> __Marshaller_GetUserByCompteLoginRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), GetUserByCompteLoginRequest.Parser.ParseFrom);
    /// <summary>
    /// This response marshaller is shared by GetUserLicenceByAccountLoginAsync,
    /// GetUserLicenceByAccountLoginFromUserInstanceAsync, GetUserLicenceByUserIdAsync,
    /// GetUtilisateurLicenceAsync and GetUserInfoeBySidUser. A field change in
    /// UserLicenceDTOProtoResponse therefore reaches all five Methods together.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<UserLicenceDTOProtoResponse> __Marshaller_UserLicenceDTOProtoResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), UserLicenceDTOProtoResponse.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for ModifierUtilisateurAsync and nothing else.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<ModifierUtilisateurAsyncRequest> __Marshaller_ModifierUtilisateurAsyncRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), ModifierUtilisateurAsyncRequest.Parser.ParseFrom);
    /// <summary>
    /// This is the most widely shared response marshaller in the class. Many Methods, from
    /// ModifierUtilisateurAsync down to DeconnecterToutLesUtilisateurs, reply with
    /// RetourAvecErreurProto, so any change to that message's fields affects every one of them.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<RetourAvecErreurProto> __Marshaller_RetourAvecErreurProto = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), RetourAvecErreurProto.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for GetUserLicenceByAccountLoginFromUserInstanceAsync, which sends a
    /// whole UserDTOProto rather than an id.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<UserDTOProto> __Marshaller_UserDTOProto = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), UserDTOProto.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for GetListGroupsDuCompteAsync, GetURINonAccesLicence,
    /// GetListProjetsEmbeddedAsync, GetNombreAccesAutorisedEmbeddedAsync and
    /// GetListUtilisateurConnectesAsync. AccountIdProto is a different type from CompteIdProto, and
    /// the generic parameters of a Method must match its marshallers, so the two cannot be swapped
    /// for each other.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<AccountIdProto> __Marshaller_AccountIdProto = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), AccountIdProto.Parser.ParseFrom);
    /// <summary>
    /// Response marshaller shared by GetListGroupsDuCompteAsync and GetListGroupesUtilisateurAsync.
    /// Those two Methods differ only in request type, AccountIdProto versus UserIdProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<RetourListGroupsLicenceProto> __Marshaller_RetourListGroupsLicenceProto = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), RetourListGroupsLicenceProto.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for GetListGroupesUtilisateurAsync, GetUserLicenceByUserIdAsync,
    /// GetListLicenceAuthByUser, VerifierSessionLicenceAuthAsync,
    /// GetDateExpirationSessionLicenceAuthAsync and GetUtilisateurLicenceAsync.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<UserIdProto> __Marshaller_UserIdProto = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), UserIdProto.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for AjouterRetirerGroupeUtilisateurAsync alone.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<AjouterRetirerGroupeUtilisateurRequest> __Marshaller_AjouterRetirerGroupeUtilisateurRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), AjouterRetirerGroupeUtilisateurRequest.Parser.ParseFrom);
    /// <summary>
    /// Response marshaller shared by many Methods that reply with a RetourStringProto, among them
    /// GetURINonAccesLicence, both client-secret Methods, the GetCheminDuProjet variants,
    /// GetMachineID, GetProjetExterneAsync, GetProjetInterneAsync and GetNomProjetEmbeddedAsync.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<RetourStringProto> __Marshaller_RetourStringProto = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), RetourStringProto.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for every Method that takes Empty, such as ExistLicenceManager,
    /// GetVersion, GetMachineID and GetPortTcp. Empty here resolves inside TelbeZa.RPC's scope,
    /// since the only using alias is grpc. A protobuf message with no fields set serializes to zero
    /// bytes, and ParseFrom on zero bytes returns an instance with every field at its default.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<Empty> __Marshaller_Empty = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), Empty.Parser.ParseFrom);
    /// <summary>
    /// Response marshaller shared by ExistLicenceManager, VerifierSessionLicenceAuthAsync,
    /// AjouterSessionLicenceAsync, EstUnCompteEmbedded, GetIsAutoriserIframeCenterAsync,
    /// TestSerialisationDesIdServeurDuClient, ExistPublicationManuelleEnAttente and
    /// MettreAJourCategoriesEtGroupesSystemesAsync.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<RetourBoolProto> __Marshaller_RetourBoolProto = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), RetourBoolProto.Parser.ParseFrom);
    /// <summary>
    /// Response marshaller for GetListLicenceAuthByUser only.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<RetourListAuthLicenceDTOProto> __Marshaller_RetourListAuthLicenceDTOProto = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), RetourListAuthLicenceDTOProto.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for GetListLicenceProErreurDTOAsync. ListeStringProto is not the same
    /// type as RetourListStringProto at 133, which is a response type used by another Method.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<ListeStringProto> __Marshaller_ListeStringProto = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), ListeStringProto.Parser.ParseFrom);
    /// <summary>
    /// Response marshaller for GetListLicenceProErreurDTOAsync.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<RetourListLicenceProErreurDTOProto> __Marshaller_RetourListLicenceProErreurDTOProto = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), RetourListLicenceProErreurDTOProto.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for AjouterSessionLicenceAsync, which replies with RetourBoolProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<AjouterSessionLicenceAsyncRequest> __Marshaller_AjouterSessionLicenceAsyncRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), AjouterSessionLicenceAsyncRequest.Parser.ParseFrom);
    /// <summary>
    /// Response marshaller for GetVersion, whose request is Empty.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<RetourVersionProto> __Marshaller_RetourVersionProto = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), RetourVersionProto.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for HasLicenceDesactiveLicence. It carries a full AuthLicenceDTOProto,
    /// not an id.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<AuthLicenceDTOProto> __Marshaller_AuthLicenceDTOProto = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), AuthLicenceDTOProto.Parser.ParseFrom);
    /// <summary>
    /// Response marshaller shared by GetDateExpirationSessionLicenceAuthAsync, keyed by
    /// UserIdProto, and GetDateExpirationReinitialisationSessionLicenceAuthAsync, keyed by
    /// CompteIdProto. GetLastDateConnexionSessionLicenceAuthAsync uses RetourDateTimeProto at 145
    /// instead, so the two date wrappers are not interchangeable.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<RetourDateTimeNullableProto> __Marshaller_RetourDateTimeNullableProto = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), RetourDateTimeNullableProto.Parser.ParseFrom);
    /// <summary>
    /// Response marshaller shared by GetListProjetsEmbeddedAsync, which takes AccountIdProto, and
    /// by GetListProjetsAsync and GetListProjetsDesComptesDistantsAsync, which both take Empty.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<RetourListProjectDTOProto> __Marshaller_RetourListProjectDTOProto = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), RetourListProjectDTOProto.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for GetInfoCompteEmbeddedAsync, ExistPublicationManuelleEnAttente,
    /// GetAndDeletePublicationManuelleEnAttente and
    /// ResetDateExpirationReinitialisationSessionLicence.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<NomCompteProto> __Marshaller_NomCompteProto = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), NomCompteProto.Parser.ParseFrom);
    /// <summary>
    /// Response marshaller shared by GetInfoCompteEmbeddedAsync, GetCompteByLogin,
    /// GetInfoCompteDTOAsync, AjouterCompteAsync and GetInfoCompteFromProjetEmbeddedAsync. These
    /// Methods reach the same result type from five different request types.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<RetourInfoCompteDTOProto> __Marshaller_RetourInfoCompteDTOProto = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), RetourInfoCompteDTOProto.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for GetListExtensionEmbeddedAsync, GetInfoCompteFromProjetEmbeddedAsync
    /// and GetSiteAutorise.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<NomProjetProto> __Marshaller_NomProjetProto = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), NomProjetProto.Parser.ParseFrom);
    /// <summary>
    /// Response marshaller shared by GetListExtensionEmbeddedAsync and
    /// GetListExtensionsActifIsFromClientEmbedded. The single-item form, RetourExtensionDTOProto,
    /// is at 91.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<RetourListExtensionDTOProto> __Marshaller_RetourListExtensionDTOProto = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), RetourListExtensionDTOProto.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for GetListExtensionsActifIsFromClientEmbedded. The type name and the
    /// Method name are worded differently, so trace the link through this field rather than by
    /// searching for text.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<GetExtensionsInsideActifByClientIdRequest> __Marshaller_GetExtensionsInsideActifByClientIdRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), GetExtensionsInsideActifByClientIdRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller with the widest reuse after Empty. It serves EstUnCompteEmbedded,
    /// GetCompteSystemeDTOAsync, GetInfoCompteDTOAsync, GetCategoriesCompteAsync,
    /// GetListSidCategorieCompteAsync, GetLastDateConnexionSessionLicenceAuthAsync,
    /// GetDateExpirationReinitialisationSessionLicenceAuthAsync,
    /// RecupererNombreLicenceEmbeddedAsync, GetListUtilisateurReinitAsync,
    /// GetListUtilisateurComptePersistanceLicenceAsync, GetNomProjetEmbeddedAsync,
    /// GetUsersEtGroupesDuCompteAsync and GetListUtilisateurLicenceMigrationAsync.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<CompteIdProto> __Marshaller_CompteIdProto = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), CompteIdProto.Parser.ParseFrom);
    /// <summary>
    /// Response marshaller for GetListeCompteEmbeddedAsync, whose request is Empty.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<RetourListeCompteDTOProto> __Marshaller_RetourListeCompteDTOProto = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), RetourListeCompteDTOProto.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for ModifierMotDePasseAsync only.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<ModifierMotDePasseRequest> __Marshaller_ModifierMotDePasseRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), ModifierMotDePasseRequest.Parser.ParseFrom);
    /// <summary>
    /// Response marshaller for GetConfiguationProxyAsync. Its counterpart
    /// SetConfigurationProxyAsync sends ConfigurationProxyProto at 149, so reading and writing the
    /// setting use two different message types.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<RetourConfigurationProxyProto> __Marshaller_RetourConfigurationProxyProto = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), RetourConfigurationProxyProto.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for GetUsersToReleaseByAccountLicenseTypeAsync.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<GetUsersToReleaseByAccountLicenseTypeRequest> __Marshaller_GetUsersToReleaseByAccountLicenseTypeRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), GetUsersToReleaseByAccountLicenseTypeRequest.Parser.ParseFrom);
    /// <summary>
    /// Response marshaller shared by GetUsersToReleaseByAccountLicenseTypeAsync,
    /// GetListUtilisateurReinitAsync, GetListUtilisateurComptePersistanceLicenceAsync,
    /// GetListUtilisateurConnectesAsync and GetListeTousUtilisateursAsync.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<RetourListUserLicenceDTOProto> __Marshaller_RetourListUserLicenceDTOProto = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), RetourListUserLicenceDTOProto.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for GetCheminDuProjetEmbeddedAsync, GetCheminDuProjetServeurAsync and
    /// GetProjetExterneAsync. All three also return RetourStringProto, so they share one full
    /// signature and are told apart on the wire only by their name strings. GetCheminDuProjetAsync
    /// uses its own GetCheminDuProjetRequest at 153.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<IdCompteProjectRequest> __Marshaller_IdCompteProjectRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), IdCompteProjectRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for GenererEtGetClientSecretEmbeddedAsync. The similarly named
    /// GenerateAndGetClientSecretEmbedded takes Empty and never uses this marshaller.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<GenererEtGetClientSecretEmbeddedRequest> __Marshaller_GenererEtGetClientSecretEmbeddedRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), GenererEtGetClientSecretEmbeddedRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for SetIsAutoriserIframeCenterAsync. The matching getter takes Empty and
    /// replies with RetourBoolProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<SetIsAutoriserIframeCenterRequest> __Marshaller_SetIsAutoriserIframeCenterRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), SetIsAutoriserIframeCenterRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for GetCompteByLogin, which replies with RetourInfoCompteDTOProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<GetCompteByLoginRequest> __Marshaller_GetCompteByLoginRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), GetCompteByLoginRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for AjouterExtensionPersistanceLicence only.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<AjouterExtensionPersistanceLicenceRequest> __Marshaller_AjouterExtensionPersistanceLicenceRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), AjouterExtensionPersistanceLicenceRequest.Parser.ParseFrom);
    /// <summary>
    /// Response marshaller for AjouterExtensionPersistanceLicence. It is the single-item wrapper,
    /// distinct from the list wrapper at 65.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<RetourExtensionDTOProto> __Marshaller_RetourExtensionDTOProto = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), RetourExtensionDTOProto.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller shared by AjouterListExtension and ModifierListExtension. Both also reply
    /// with RetourAvecErreurProto, so only the method name separates them.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<ListExtensionDTOProto> __Marshaller_ListExtensionDTOProto = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), ListExtensionDTOProto.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for TestSerialisationDesIdServeurDuClient.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<TestSerialServerRequest> __Marshaller_TestSerialServerRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), TestSerialServerRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for SetPublicationManuelleEnAttente. The read side,
    /// ExistPublicationManuelleEnAttente and GetAndDeletePublicationManuelleEnAttente, sends
    /// NomCompteProto instead.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<SetPublicationManuelleEnAttenteRequest> __Marshaller_SetPublicationManuelleEnAttenteRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), SetPublicationManuelleEnAttenteRequest.Parser.ParseFrom);
    /// <summary>
    /// Response marshaller for GetCompteSystemeDTOAsync only.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<RetourCompteSystemeDTOProto> __Marshaller_RetourCompteSystemeDTOProto = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), RetourCompteSystemeDTOProto.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for AjouterCompteAsync, which replies with the same
    /// RetourInfoCompteDTOProto used by the account lookups.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<AjouterCompteAsyncRequest> __Marshaller_AjouterCompteAsyncRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), AjouterCompteAsyncRequest.Parser.ParseFrom);
    /// <summary>
    /// Response marshaller for GetCategoriesCompteAsync only.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<RetourListeCategorieDTOProto> __Marshaller_RetourListeCategorieDTOProto = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), RetourListeCategorieDTOProto.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for MettreAJourCategoriesEtGroupesSystemesAsync, which replies with
    /// RetourBoolProto rather than RetourAvecErreurProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<MettreAJourCategoriesEtGroupesSystemesRequest> __Marshaller_MettreAJourCategoriesEtGroupesSystemesRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), MettreAJourCategoriesEtGroupesSystemesRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for AjouterUtilisateursAsync. That is the only Method whose reply uses
    /// AjouterUtilisateursAsyncResponse at 109.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<ListeUserDTOProto> __Marshaller_ListeUserDTOProto = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), ListeUserDTOProto.Parser.ParseFrom);
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<AjouterUtilisateursAsyncResponse> __Marshaller_AjouterUtilisateursAsyncResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), AjouterUtilisateursAsyncResponse.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for SynchroniserCategoriesUtilisateurAsync. RetourListIntProto at 113 is
    /// a separate response type, used by GetListSidCategorieCompteAsync.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<ListeIntProto> __Marshaller_ListeIntProto = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), ListeIntProto.Parser.ParseFrom);
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<RetourListIntProto> __Marshaller_RetourListIntProto = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), RetourListIntProto.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller shared by ModifierCompte and ModifierEtatServiceAsync. Both reply with
    /// RetourAvecErreurProto, so their wire shapes are identical. InfoCompteDTOProto is a different
    /// type from RetourInfoCompteDTOProto at 61.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<InfoCompteDTOProto> __Marshaller_InfoCompteDTOProto = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), InfoCompteDTOProto.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for AjouterGroupe, which replies with RetourIntProto rather than an error
    /// wrapper.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<AjouterGroupeRequest> __Marshaller_AjouterGroupeRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), AjouterGroupeRequest.Parser.ParseFrom);
    /// <summary>
    /// Response marshaller shared by AjouterGroupe and GetPortTcp.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<RetourIntProto> __Marshaller_RetourIntProto = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), RetourIntProto.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller shared by SupprimerGroupe and RecupererLicenceEmbeddedAsync. Their
    /// response types differ.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<GroupeIdProto> __Marshaller_GroupeIdProto = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), GroupeIdProto.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for ModifierLicenceGroupe.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<ModifierLicenceGroupeRequest> __Marshaller_ModifierLicenceGroupeRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), ModifierLicenceGroupeRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for BloquerUtilisateur.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<BloquerUtilisateurRequest> __Marshaller_BloquerUtilisateurRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), BloquerUtilisateurRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for ModifierIsActifUtilisateur.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<ModifierIsActifUtilisateurRequest> __Marshaller_ModifierIsActifUtilisateurRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), ModifierIsActifUtilisateurRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for ModifierNomGroupeAsync. UpdateGroupNameAsync uses the separate
    /// UpdateGroupNameRequest type at 157.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<ModifierNomGroupeRequest> __Marshaller_ModifierNomGroupeRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), ModifierNomGroupeRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for SupprimerSessionLicenceAsync.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<SupprimerSessionLicenceRequest> __Marshaller_SupprimerSessionLicenceRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), SupprimerSessionLicenceRequest.Parser.ParseFrom);
    /// <summary>
    /// Response marshaller for GetListStringPortQuiNeRépondentPlus only.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<RetourListStringProto> __Marshaller_RetourListStringProto = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), RetourListStringProto.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for the Method whose wire name is SyncLicensesVersionsAsync, with a
    /// plural Versions, while this type name is singular. Link the two through the field rather
    /// than by text search.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<SyncLicensesVersionAsyncRequest> __Marshaller_SyncLicensesVersionAsyncRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), SyncLicensesVersionAsyncRequest.Parser.ParseFrom);
    /// <summary>
    /// Response marshaller for RecupererLicenceEmbeddedAsync, which is keyed by GroupeIdProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<RetourEmbeddedLicenceDTOProto> __Marshaller_RetourEmbeddedLicenceDTOProto = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), RetourEmbeddedLicenceDTOProto.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for ModifierAffectationGroupeEmbeddedAsync.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<ModifierAffectationGroupeEmbeddedRequest> __Marshaller_ModifierAffectationGroupeEmbeddedRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), ModifierAffectationGroupeEmbeddedRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for MettreAJourLicencesEmbedded. It replies with the list wrapper at 143,
    /// not with RetourAvecErreurProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<MettreAJourLicencesEmbeddedRequest> __Marshaller_MettreAJourLicencesEmbeddedRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), MettreAJourLicencesEmbeddedRequest.Parser.ParseFrom);
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<RetourListEmbeddedLicenceDTOProto> __Marshaller_RetourListEmbeddedLicenceDTOProto = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), RetourListEmbeddedLicenceDTOProto.Parser.ParseFrom);
    /// <summary>
    /// Response marshaller for GetLastDateConnexionSessionLicenceAuthAsync only. It is a different
    /// type from the nullable date wrapper at 55.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<RetourDateTimeProto> __Marshaller_RetourDateTimeProto = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), RetourDateTimeProto.Parser.ParseFrom);
    /// <summary>
    /// Response marshaller for RecupererNombreLicenceEmbeddedAsync.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<RetourNombreLicenceEmbeddedProto> __Marshaller_RetourNombreLicenceEmbeddedProto = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), RetourNombreLicenceEmbeddedProto.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for SetConfigurationProxyAsync. It is the write-side type that pairs with
    /// the read-side RetourConfigurationProxyProto at 75.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<ConfigurationProxyProto> __Marshaller_ConfigurationProxyProto = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), ConfigurationProxyProto.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller shared by ModifierInfosProjetAsync, which replies with
    /// RetourAvecErreurProto, and AjouterProjetEmbeddedAsync, which replies with
    /// RetourProjectDTOProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<ProjectDTOProto> __Marshaller_ProjectDTOProto = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), ProjectDTOProto.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for GetCheminDuProjetAsync only. The other GetCheminDuProjet Methods send
    /// IdCompteProjectRequest.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<GetCheminDuProjetRequest> __Marshaller_GetCheminDuProjetRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), GetCheminDuProjetRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for ImporterUtilisateursPersistanceLicenceAsync, which replies with
    /// RetourStringProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<ImporterUtilisateursPersistanceLicenceRequest> __Marshaller_ImporterUtilisateursPersistanceLicenceRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), ImporterUtilisateursPersistanceLicenceRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for UpdateGroupNameAsync.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<UpdateGroupNameRequest> __Marshaller_UpdateGroupNameRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), UpdateGroupNameRequest.Parser.ParseFrom);
    /// <summary>
    /// Response marshaller for GetUsersEtGroupesDuCompteAsync, keyed by CompteIdProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<GetUsersEtGroupesDuCompteResponse> __Marshaller_GetUsersEtGroupesDuCompteResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), GetUsersEtGroupesDuCompteResponse.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for GetInfoAccountEmbeddedAsync.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<GetAccountEmbeddedRequest> __Marshaller_GetAccountEmbeddedRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), GetAccountEmbeddedRequest.Parser.ParseFrom);
    /// <summary>
    /// Response marshaller for GetInfoAccountEmbeddedAsync.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<RetourInfoAccountEmbeddedProto> __Marshaller_RetourInfoAccountEmbeddedProto = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), RetourInfoAccountEmbeddedProto.Parser.ParseFrom);
    /// <summary>
    /// Response marshaller for GetNombreAccesAutorisedEmbeddedAsync, keyed by AccountIdProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<RetourNombreAccesAutorisedEmbeddedProto> __Marshaller_RetourNombreAccesAutorisedEmbeddedProto = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), RetourNombreAccesAutorisedEmbeddedProto.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for GetInfoProjetEmbeddedAsync.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<GetProjetEmbeddedRequest> __Marshaller_GetProjetEmbeddedRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), GetProjetEmbeddedRequest.Parser.ParseFrom);
    /// <summary>
    /// Response marshaller for GetInfoProjetEmbeddedAsync.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<RetourInfoProjetEmbeddedProto> __Marshaller_RetourInfoProjetEmbeddedProto = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), RetourInfoProjetEmbeddedProto.Parser.ParseFrom);
    /// <summary>
    /// Response marshaller for AjouterProjetEmbeddedAsync, the only Method that replies with
    /// RetourProjectDTOProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<RetourProjectDTOProto> __Marshaller_RetourProjectDTOProto = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), RetourProjectDTOProto.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for SupprimerSourceProjetEmbeddedAsync.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<SupprimerSourceRequest> __Marshaller_SupprimerSourceRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), SupprimerSourceRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for AjouterProjetsAuCompteDistantAsync.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<AjouterProjetsRequest> __Marshaller_AjouterProjetsRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), AjouterProjetsRequest.Parser.ParseFrom);
    /// <summary>
    /// Response marshaller for GetListUtilisateurLicenceMigrationAsync.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<GetUtilisateurLicenceMigrationResponse> __Marshaller_GetUtilisateurLicenceMigrationResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), GetUtilisateurLicenceMigrationResponse.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for CreerOuModifierUtilisateursLicenceEmbeddedAsync. Its type is
    /// different from the response type at 177, even though the names are close.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<ListUtilisateurLicenceMigrationProto> __Marshaller_ListUtilisateurLicenceMigrationProto = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), ListUtilisateurLicenceMigrationProto.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for SynchroniserLicencesExterneAsync.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<SynchroniserLicencesRequest> __Marshaller_SynchroniserLicencesRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), SynchroniserLicencesRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for SetPasswordAdministrationServeurAsync.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<SetPasswordAdministrationServeurRequest> __Marshaller_SetPasswordAdministrationServeurRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), SetPasswordAdministrationServeurRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for SetIsNFRAsync. GetIsNFRAsync takes Empty and replies with
    /// RetourAvecErreurProto, not with a bool wrapper.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<SetIsNFRRequest> __Marshaller_SetIsNFRRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), SetIsNFRRequest.Parser.ParseFrom);
    /// <summary>
    /// Response marshaller for GetOpenIdAsync, whose request is Empty.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<GetOpenIdResponse> __Marshaller_GetOpenIdResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), GetOpenIdResponse.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for GetUserInfoeBySidUser. This is the last marshaller, and it must stay
    /// above the Methods region, because a Method placed earlier in the file would read a field
    /// that is still null when its initializer runs.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<GetUserBySidRequest> __Marshaller_GetUserBySidRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), GetUserBySidRequest.Parser.ParseFrom);
    #endregion

    #region Methods
    /// <summary>
    /// MethodType.Unary means one request message and one response message per call, with no
    /// streaming. The string argument is the wire name and must match the server's name exactly;
    /// the C# field name is only a handle inside this class. Renaming the field affects only code
    /// in the class, while editing the string breaks calls between the two ends. This Method and
    /// GetUserLicenceByAccountLoginFromUserInstanceAsync return the same type from different
    /// request types.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<GetUserByCompteLoginRequest, UserLicenceDTOProtoResponse> __Method_GetUserLicenceByAccountLoginAsync = new grpc::Method<GetUserByCompteLoginRequest, UserLicenceDTOProtoResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetUserLicenceByAccountLoginAsync",
        __Marshaller_GetUserByCompteLoginRequest,
        __Marshaller_UserLicenceDTOProtoResponse);

    /// <summary>
    /// Replies with the shared RetourAvecErreurProto, so the reply type carries nothing specific to
    /// this operation. Callers have to read the reply's fields.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<ModifierUtilisateurAsyncRequest, RetourAvecErreurProto> __Method_ModifierUtilisateurAsync = new grpc::Method<ModifierUtilisateurAsyncRequest, RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "ModifierUtilisateurAsync",
        __Marshaller_ModifierUtilisateurAsyncRequest,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// Sends a full UserDTOProto and gets back the same UserLicenceDTOProtoResponse as the
    /// login-keyed lookup above. The two Methods differ on the wire by name and request type.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<UserDTOProto, UserLicenceDTOProtoResponse> __Method_GetUserLicenceByAccountLoginFromUserInstanceAsync = new grpc::Method<UserDTOProto, UserLicenceDTOProtoResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetUserLicenceByAccountLoginFromUserInstanceAsync",
        __Marshaller_UserDTOProto,
        __Marshaller_UserLicenceDTOProtoResponse);

    /// <summary>
    /// Has the same response type as GetListGroupesUtilisateurAsync. This one is keyed by
    /// AccountIdProto, the other by UserIdProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<AccountIdProto, RetourListGroupsLicenceProto> __Method_GetListGroupsDuCompteAsync = new grpc::Method<AccountIdProto, RetourListGroupsLicenceProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetListGroupsDuCompteAsync",
        __Marshaller_AccountIdProto,
        __Marshaller_RetourListGroupsLicenceProto);

    /// <summary>
    /// Keyed by UserIdProto and returns the group list wrapper shared with
    /// GetListGroupsDuCompteAsync.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<UserIdProto, RetourListGroupsLicenceProto> __Method_GetListGroupesUtilisateurAsync = new grpc::Method<UserIdProto, RetourListGroupsLicenceProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetListGroupesUtilisateurAsync",
        __Marshaller_UserIdProto,
        __Marshaller_RetourListGroupsLicenceProto);

    /// <summary>
    /// Uses one request type for the combined operation named in the string. Whatever flag or list
    /// selects between the two actions lives inside that message.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<AjouterRetirerGroupeUtilisateurRequest, RetourAvecErreurProto> __Method_AjouterRetirerGroupeUtilisateurAsync = new grpc::Method<AjouterRetirerGroupeUtilisateurRequest, RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "AjouterRetirerGroupeUtilisateurAsync",
        __Marshaller_AjouterRetirerGroupeUtilisateurRequest,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// Has the same signature, UserIdProto to UserLicenceDTOProtoResponse, as
    /// GetUtilisateurLicenceAsync at 794. Only the name string routes a call to one or the other.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<UserIdProto, UserLicenceDTOProtoResponse> __Method_GetUserLicenceByUserIdAsync = new grpc::Method<UserIdProto, UserLicenceDTOProtoResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetUserLicenceByUserIdAsync",
        __Marshaller_UserIdProto,
        __Marshaller_UserLicenceDTOProtoResponse);

    /// <summary>
    /// Keyed by AccountIdProto and returns a RetourStringProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<AccountIdProto, RetourStringProto> __Method_GetURINonAccesLicence = new grpc::Method<AccountIdProto, RetourStringProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetURINonAccesLicence",
        __Marshaller_AccountIdProto,
        __Marshaller_RetourStringProto);

    /// <summary>
    /// Takes Empty, so the request carries nothing to choose by. The answer depends only on
    /// server-side state or call context.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<Empty, RetourBoolProto> __Method_ExistLicenceManager = new grpc::Method<Empty, RetourBoolProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "ExistLicenceManager",
        __Marshaller_Empty,
        __Marshaller_RetourBoolProto);

    /// <summary>
    /// Keyed by UserIdProto. It is the only user of the RetourListAuthLicenceDTOProto marshaller.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<UserIdProto, RetourListAuthLicenceDTOProto> __Method_GetListLicenceAuthByUser = new grpc::Method<UserIdProto, RetourListAuthLicenceDTOProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetListLicenceAuthByUser",
        __Marshaller_UserIdProto,
        __Marshaller_RetourListAuthLicenceDTOProto);

    /// <summary>
    /// Sends a ListeStringProto, a repeated-value wrapper, and gets back a list wrapper. An empty
    /// input list still forms a valid request, since a protobuf message with no set fields
    /// serializes to zero bytes.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<ListeStringProto, RetourListLicenceProErreurDTOProto> __Method_GetListLicenceProErreurDTOAsync = new grpc::Method<ListeStringProto, RetourListLicenceProErreurDTOProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetListLicenceProErreurDTOAsync",
        __Marshaller_ListeStringProto,
        __Marshaller_RetourListLicenceProErreurDTOProto);

    /// <summary>
    /// Shares UserIdProto to RetourBoolProto only with itself. The session-expiry getter at 314
    /// uses the same key but a date reply.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<UserIdProto, RetourBoolProto> __Method_VerifierSessionLicenceAuthAsync = new grpc::Method<UserIdProto, RetourBoolProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "VerifierSessionLicenceAuthAsync",
        __Marshaller_UserIdProto,
        __Marshaller_RetourBoolProto);

    /// <summary>
    /// Uses a dedicated request type and answers with RetourBoolProto, not with the shared error
    /// wrapper.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<AjouterSessionLicenceAsyncRequest, RetourBoolProto> __Method_AjouterSessionLicenceAsync = new grpc::Method<AjouterSessionLicenceAsyncRequest, RetourBoolProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "AjouterSessionLicenceAsync",
        __Marshaller_AjouterSessionLicenceAsyncRequest,
        __Marshaller_RetourBoolProto);

    /// <summary>
    /// Takes Empty and returns RetourVersionProto. It is the only Method using that response
    /// marshaller.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<Empty, RetourVersionProto> __Method_GetVersion = new grpc::Method<Empty, RetourVersionProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetVersion",
        __Marshaller_Empty,
        __Marshaller_RetourVersionProto);

    /// <summary>
    /// Sends a whole AuthLicenceDTOProto and replies with the shared RetourAvecErreurProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<AuthLicenceDTOProto, RetourAvecErreurProto> __Method_HasLicenceDesactiveLicence = new grpc::Method<AuthLicenceDTOProto, RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "HasLicenceDesactiveLicence",
        __Marshaller_AuthLicenceDTOProto,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// Keyed by UserIdProto. The reply is the nullable date wrapper it shares with
    /// GetDateExpirationReinitialisationSessionLicenceAuthAsync at 690, which is keyed by
    /// CompteIdProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<UserIdProto, RetourDateTimeNullableProto> __Method_GetDateExpirationSessionLicenceAuthAsync = new grpc::Method<UserIdProto, RetourDateTimeNullableProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetDateExpirationSessionLicenceAuthAsync",
        __Marshaller_UserIdProto,
        __Marshaller_RetourDateTimeNullableProto);

    /// <summary>
    /// Keyed by AccountIdProto. It shares its response type with GetListProjetsAsync and
    /// GetListProjetsDesComptesDistantsAsync, both of which take Empty.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<AccountIdProto, RetourListProjectDTOProto> __Method_GetListProjetsEmbeddedAsync = new grpc::Method<AccountIdProto, RetourListProjectDTOProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetListProjetsEmbeddedAsync",
        __Marshaller_AccountIdProto,
        __Marshaller_RetourListProjectDTOProto);

    /// <summary>
    /// Keyed by NomCompteProto, a name wrapper, rather than by an id type. It returns the
    /// account-info wrapper used by four other Methods.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<NomCompteProto, RetourInfoCompteDTOProto> __Method_GetInfoCompteEmbeddedAsync = new grpc::Method<NomCompteProto, RetourInfoCompteDTOProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetInfoCompteEmbeddedAsync",
        __Marshaller_NomCompteProto,
        __Marshaller_RetourInfoCompteDTOProto);

    /// <summary>
    /// Keyed by NomProjetProto. It shares its response type with
    /// GetListExtensionsActifIsFromClientEmbedded.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<NomProjetProto, RetourListExtensionDTOProto> __Method_GetListExtensionEmbeddedAsync = new grpc::Method<NomProjetProto, RetourListExtensionDTOProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetListExtensionEmbeddedAsync",
        __Marshaller_NomProjetProto,
        __Marshaller_RetourListExtensionDTOProto);

    /// <summary>
    /// The wire name here differs in wording from its request type's name. The field and its
    /// marshaller are what tie the two together.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<GetExtensionsInsideActifByClientIdRequest, RetourListExtensionDTOProto> __Method_GetListExtensionsActifIsFromClientEmbedded = new grpc::Method<GetExtensionsInsideActifByClientIdRequest, RetourListExtensionDTOProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetListExtensionsActifIsFromClientEmbedded",
        __Marshaller_GetExtensionsInsideActifByClientIdRequest,
        __Marshaller_RetourListExtensionDTOProto);

    /// <summary>
    /// Keyed by CompteIdProto and returns RetourBoolProto. That exact pair appears nowhere else in
    /// the class.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<CompteIdProto, RetourBoolProto> __Method_EstUnCompteEmbedded = new grpc::Method<CompteIdProto, RetourBoolProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "EstUnCompteEmbedded",
        __Marshaller_CompteIdProto,
        __Marshaller_RetourBoolProto);

    /// <summary>
    /// Takes Empty and returns RetourStringProto, like GetMachineID and GetProjetInterneAsync.
    /// GenererEtGetClientSecretEmbeddedAsync at 410 is a separate wire operation that takes a
    /// request message.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<Empty, RetourStringProto> __Method_GenerateAndGetClientSecretEmbedded = new grpc::Method<Empty, RetourStringProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GenerateAndGetClientSecretEmbedded",
        __Marshaller_Empty,
        __Marshaller_RetourStringProto);

    /// <summary>
    /// Takes Empty and is the only Method replying with RetourListeCompteDTOProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<Empty, RetourListeCompteDTOProto> __Method_GetListeCompteEmbeddedAsync = new grpc::Method<Empty, RetourListeCompteDTOProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetListeCompteEmbeddedAsync",
        __Marshaller_Empty,
        __Marshaller_RetourListeCompteDTOProto);

    /// <summary>
    /// Uses a dedicated request type and replies with the shared error wrapper.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<ModifierMotDePasseRequest, RetourAvecErreurProto> __Method_ModifierMotDePasseAsync = new grpc::Method<ModifierMotDePasseRequest, RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "ModifierMotDePasseAsync",
        __Marshaller_ModifierMotDePasseRequest,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// The wire string is spelled GetConfiguationProxyAsync and must be kept exactly as written, or
    /// calls will not match the server. The write side is SetConfigurationProxyAsync at 730.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<Empty, RetourConfigurationProxyProto> __Method_GetConfiguationProxyAsync = new grpc::Method<Empty, RetourConfigurationProxyProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetConfiguationProxyAsync",
        __Marshaller_Empty,
        __Marshaller_RetourConfigurationProxyProto);

    /// <summary>
    /// Uses a dedicated request type and returns the user-licence list wrapper, shared with four
    /// other list getters.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<GetUsersToReleaseByAccountLicenseTypeRequest, RetourListUserLicenceDTOProto> __Method_GetUsersToReleaseByAccountLicenseTypeAsync = new grpc::Method<GetUsersToReleaseByAccountLicenseTypeRequest, RetourListUserLicenceDTOProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetUsersToReleaseByAccountLicenseTypeAsync",
        __Marshaller_GetUsersToReleaseByAccountLicenseTypeRequest,
        __Marshaller_RetourListUserLicenceDTOProto);

    /// <summary>
    /// Its signature, IdCompteProjectRequest to RetourStringProto, is identical to those at 722 and
    /// 786. A mix-up in the name string would send the call to one of those handlers without any
    /// type error.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<IdCompteProjectRequest, RetourStringProto> __Method_GetCheminDuProjetEmbeddedAsync = new grpc::Method<IdCompteProjectRequest, RetourStringProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetCheminDuProjetEmbeddedAsync",
        __Marshaller_IdCompteProjectRequest,
        __Marshaller_RetourStringProto);

    /// <summary>
    /// Takes GenererEtGetClientSecretEmbeddedRequest, unlike the Empty-taking Method at 362. The
    /// two are separate routes even though both return RetourStringProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<GenererEtGetClientSecretEmbeddedRequest, RetourStringProto> __Method_GenererEtGetClientSecretEmbeddedAsync = new grpc::Method<GenererEtGetClientSecretEmbeddedRequest, RetourStringProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GenererEtGetClientSecretEmbeddedAsync",
        __Marshaller_GenererEtGetClientSecretEmbeddedRequest,
        __Marshaller_RetourStringProto);

    /// <summary>
    /// Takes Empty and returns RetourBoolProto. It is paired with the setter at 426, which uses its
    /// own request type and the error wrapper.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<Empty, RetourBoolProto> __Method_GetIsAutoriserIframeCenterAsync = new grpc::Method<Empty, RetourBoolProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetIsAutoriserIframeCenterAsync",
        __Marshaller_Empty,
        __Marshaller_RetourBoolProto);

    /// <summary>
    /// The setter counterpart of 418. Writes answer with RetourAvecErreurProto, while the read
    /// answers with RetourBoolProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<SetIsAutoriserIframeCenterRequest, RetourAvecErreurProto> __Method_SetIsAutoriserIframeCenterAsync = new grpc::Method<SetIsAutoriserIframeCenterRequest, RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SetIsAutoriserIframeCenterAsync",
        __Marshaller_SetIsAutoriserIframeCenterRequest,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// Keyed by GetCompteByLoginRequest and returns the same account-info wrapper as
    /// GetInfoCompteEmbeddedAsync and GetInfoCompteDTOAsync.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<GetCompteByLoginRequest, RetourInfoCompteDTOProto> __Method_GetCompteByLogin = new grpc::Method<GetCompteByLoginRequest, RetourInfoCompteDTOProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetCompteByLogin",
        __Marshaller_GetCompteByLoginRequest,
        __Marshaller_RetourInfoCompteDTOProto);

    /// <summary>
    /// Returns a single-item extension wrapper, unlike the list-based Methods at 450 and 458, which
    /// reply with the error wrapper.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<AjouterExtensionPersistanceLicenceRequest, RetourExtensionDTOProto> __Method_AjouterExtensionPersistanceLicence = new grpc::Method<AjouterExtensionPersistanceLicenceRequest, RetourExtensionDTOProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "AjouterExtensionPersistanceLicence",
        __Marshaller_AjouterExtensionPersistanceLicenceRequest,
        __Marshaller_RetourExtensionDTOProto);

    /// <summary>
    /// Has the same request and response types as ModifierListExtension at 458. The wire name is
    /// the only thing that separates the two operations.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<ListExtensionDTOProto, RetourAvecErreurProto> __Method_AjouterListExtension = new grpc::Method<ListExtensionDTOProto, RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "AjouterListExtension",
        __Marshaller_ListExtensionDTOProto,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// See 450: the same ListExtensionDTOProto in and RetourAvecErreurProto out, routed apart from
    /// AjouterListExtension only by this string.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<ListExtensionDTOProto, RetourAvecErreurProto> __Method_ModifierListExtension = new grpc::Method<ListExtensionDTOProto, RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "ModifierListExtension",
        __Marshaller_ListExtensionDTOProto,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// Uses a dedicated request type and replies with RetourBoolProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<TestSerialServerRequest, RetourBoolProto> __Method_TestSerialisationDesIdServeurDuClient = new grpc::Method<TestSerialServerRequest, RetourBoolProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "TestSerialisationDesIdServeurDuClient",
        __Marshaller_TestSerialServerRequest,
        __Marshaller_RetourBoolProto);

    /// <summary>
    /// The write side uses a dedicated request type. The two read Methods that follow are keyed by
    /// NomCompteProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<SetPublicationManuelleEnAttenteRequest, RetourAvecErreurProto> __Method_SetPublicationManuelleEnAttente = new grpc::Method<SetPublicationManuelleEnAttenteRequest, RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SetPublicationManuelleEnAttente",
        __Marshaller_SetPublicationManuelleEnAttenteRequest,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// Keyed by NomCompteProto and returns RetourBoolProto. It shares its request type with 490 and
    /// 498.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<NomCompteProto, RetourBoolProto> __Method_ExistPublicationManuelleEnAttente = new grpc::Method<NomCompteProto, RetourBoolProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "ExistPublicationManuelleEnAttente",
        __Marshaller_NomCompteProto,
        __Marshaller_RetourBoolProto);

    /// <summary>
    /// Keyed by NomCompteProto like 482 but replies with RetourStringProto. The wire name describes
    /// a read combined with a delete in one call.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<NomCompteProto, RetourStringProto> __Method_GetAndDeletePublicationManuelleEnAttente = new grpc::Method<NomCompteProto, RetourStringProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetAndDeletePublicationManuelleEnAttente",
        __Marshaller_NomCompteProto,
        __Marshaller_RetourStringProto);

    /// <summary>
    /// The third NomCompteProto-keyed Method in this group. It replies with the error wrapper.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<NomCompteProto, RetourAvecErreurProto> __Method_ResetDateExpirationReinitialisationSessionLicence = new grpc::Method<NomCompteProto, RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "ResetDateExpirationReinitialisationSessionLicence",
        __Marshaller_NomCompteProto,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// Keyed by CompteIdProto. It is the only user of the RetourCompteSystemeDTOProto marshaller.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<CompteIdProto, RetourCompteSystemeDTOProto> __Method_GetCompteSystemeDTOAsync = new grpc::Method<CompteIdProto, RetourCompteSystemeDTOProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetCompteSystemeDTOAsync",
        __Marshaller_CompteIdProto,
        __Marshaller_RetourCompteSystemeDTOProto);

    /// <summary>
    /// Keyed by CompteIdProto. It returns the account-info wrapper shared with the name-keyed and
    /// login-keyed lookups.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<CompteIdProto, RetourInfoCompteDTOProto> __Method_GetInfoCompteDTOAsync = new grpc::Method<CompteIdProto, RetourInfoCompteDTOProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetInfoCompteDTOAsync",
        __Marshaller_CompteIdProto,
        __Marshaller_RetourInfoCompteDTOProto);

    /// <summary>
    /// Uses a dedicated request type and returns the account-info wrapper rather than the error
    /// wrapper, so the reply carries a RetourInfoCompteDTOProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<AjouterCompteAsyncRequest, RetourInfoCompteDTOProto> __Method_AjouterCompteAsync = new grpc::Method<AjouterCompteAsyncRequest, RetourInfoCompteDTOProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "AjouterCompteAsync",
        __Marshaller_AjouterCompteAsyncRequest,
        __Marshaller_RetourInfoCompteDTOProto);

    /// <summary>
    /// Keyed by CompteIdProto. It is the only Method using the RetourListeCategorieDTOProto
    /// marshaller.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<CompteIdProto, RetourListeCategorieDTOProto> __Method_GetCategoriesCompteAsync = new grpc::Method<CompteIdProto, RetourListeCategorieDTOProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetCategoriesCompteAsync",
        __Marshaller_CompteIdProto,
        __Marshaller_RetourListeCategorieDTOProto);

    /// <summary>
    /// Uses a dedicated request type and replies with RetourBoolProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<MettreAJourCategoriesEtGroupesSystemesRequest, RetourBoolProto> __Method_MettreAJourCategoriesEtGroupesSystemesAsync = new grpc::Method<MettreAJourCategoriesEtGroupesSystemesRequest, RetourBoolProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "MettreAJourCategoriesEtGroupesSystemesAsync",
        __Marshaller_MettreAJourCategoriesEtGroupesSystemesRequest,
        __Marshaller_RetourBoolProto);

    /// <summary>
    /// Sends a ListeUserDTOProto list. It is the only Method replying with
    /// AjouterUtilisateursAsyncResponse.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<ListeUserDTOProto, AjouterUtilisateursAsyncResponse> __Method_AjouterUtilisateursAsync = new grpc::Method<ListeUserDTOProto, AjouterUtilisateursAsyncResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "AjouterUtilisateursAsync",
        __Marshaller_ListeUserDTOProto,
        __Marshaller_AjouterUtilisateursAsyncResponse);

    /// <summary>
    /// Sends a ListeIntProto and replies with the error wrapper. Do not confuse its request type
    /// with RetourListIntProto, used at 562.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<ListeIntProto, RetourAvecErreurProto> __Method_SynchroniserCategoriesUtilisateurAsync = new grpc::Method<ListeIntProto, RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SynchroniserCategoriesUtilisateurAsync",
        __Marshaller_ListeIntProto,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// Keyed by CompteIdProto and returns RetourListIntProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<CompteIdProto, RetourListIntProto> __Method_GetListSidCategorieCompteAsync = new grpc::Method<CompteIdProto, RetourListIntProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetListSidCategorieCompteAsync",
        __Marshaller_CompteIdProto,
        __Marshaller_RetourListIntProto);

    /// <summary>
    /// Has the same signature, InfoCompteDTOProto to RetourAvecErreurProto, as
    /// ModifierEtatServiceAsync at 626. Only the wire name separates them.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<InfoCompteDTOProto, RetourAvecErreurProto> __Method_ModifierCompte = new grpc::Method<InfoCompteDTOProto, RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "ModifierCompte",
        __Marshaller_InfoCompteDTOProto,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// Uses a dedicated request type and returns RetourIntProto, the same response type as
    /// GetPortTcp at 930.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<AjouterGroupeRequest, RetourIntProto> __Method_AjouterGroupe = new grpc::Method<AjouterGroupeRequest, RetourIntProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "AjouterGroupe",
        __Marshaller_AjouterGroupeRequest,
        __Marshaller_RetourIntProto);

    /// <summary>
    /// Keyed by GroupeIdProto. It shares that request type with RecupererLicenceEmbeddedAsync at
    /// 658, but replies with the error wrapper.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<GroupeIdProto, RetourAvecErreurProto> __Method_SupprimerGroupe = new grpc::Method<GroupeIdProto, RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SupprimerGroupe",
        __Marshaller_GroupeIdProto,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// Uses a dedicated request type and replies with the error wrapper.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<ModifierLicenceGroupeRequest, RetourAvecErreurProto> __Method_ModifierLicenceGroupe = new grpc::Method<ModifierLicenceGroupeRequest, RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "ModifierLicenceGroupe",
        __Marshaller_ModifierLicenceGroupeRequest,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// Uses a dedicated request type and replies with the error wrapper.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<BloquerUtilisateurRequest, RetourAvecErreurProto> __Method_BloquerUtilisateur = new grpc::Method<BloquerUtilisateurRequest, RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "BloquerUtilisateur",
        __Marshaller_BloquerUtilisateurRequest,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// Uses a dedicated request type and replies with the error wrapper.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<ModifierIsActifUtilisateurRequest, RetourAvecErreurProto> __Method_ModifierIsActifUtilisateur = new grpc::Method<ModifierIsActifUtilisateurRequest, RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "ModifierIsActifUtilisateur",
        __Marshaller_ModifierIsActifUtilisateurRequest,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// Uses ModifierNomGroupeRequest. UpdateGroupNameAsync at 778 is a separate operation with its
    /// own request type, and both reply with the error wrapper.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<ModifierNomGroupeRequest, RetourAvecErreurProto> __Method_ModifierNomGroupeAsync = new grpc::Method<ModifierNomGroupeRequest, RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "ModifierNomGroupeAsync",
        __Marshaller_ModifierNomGroupeRequest,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// See 570: the same InfoCompteDTOProto request and RetourAvecErreurProto reply, distinguished
    /// on the wire only by this string.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<InfoCompteDTOProto, RetourAvecErreurProto> __Method_ModifierEtatServiceAsync = new grpc::Method<InfoCompteDTOProto, RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "ModifierEtatServiceAsync",
        __Marshaller_InfoCompteDTOProto,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// Uses a dedicated request type and replies with the error wrapper.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<SupprimerSessionLicenceRequest, RetourAvecErreurProto> __Method_SupprimerSessionLicenceAsync = new grpc::Method<SupprimerSessionLicenceRequest, RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SupprimerSessionLicenceAsync",
        __Marshaller_SupprimerSessionLicenceRequest,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// The wire name contains the non-ASCII character é. Both ends must use the identical string,
    /// so the source file encoding must keep that character intact.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<Empty, RetourListStringProto> __Method_GetListStringPortQuiNeRépondentPlus = new grpc::Method<Empty, RetourListStringProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetListStringPortQuiNeRépondentPlus",
        __Marshaller_Empty,
        __Marshaller_RetourListStringProto);

    /// <summary>
    /// The wire name is SyncLicensesVersionsAsync while the request type is
    /// SyncLicensesVersionAsyncRequest. Both are used exactly as written.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<SyncLicensesVersionAsyncRequest, RetourAvecErreurProto> __Method_SyncLicensesVersionsAsync = new grpc::Method<SyncLicensesVersionAsyncRequest, RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SyncLicensesVersionsAsync",
        __Marshaller_SyncLicensesVersionAsyncRequest,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// Keyed by GroupeIdProto and returns the single embedded-licence wrapper. The list form of
    /// that wrapper is returned by MettreAJourLicencesEmbedded at 674.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<GroupeIdProto, RetourEmbeddedLicenceDTOProto> __Method_RecupererLicenceEmbeddedAsync = new grpc::Method<GroupeIdProto, RetourEmbeddedLicenceDTOProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "RecupererLicenceEmbeddedAsync",
        __Marshaller_GroupeIdProto,
        __Marshaller_RetourEmbeddedLicenceDTOProto);

    /// <summary>
    /// Uses a dedicated request type and replies with the error wrapper.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<ModifierAffectationGroupeEmbeddedRequest, RetourAvecErreurProto> __Method_ModifierAffectationGroupeEmbeddedAsync = new grpc::Method<ModifierAffectationGroupeEmbeddedRequest, RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "ModifierAffectationGroupeEmbeddedAsync",
        __Marshaller_ModifierAffectationGroupeEmbeddedRequest,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// Uses a dedicated request type and replies with a list of embedded licences rather than with
    /// the error wrapper.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<MettreAJourLicencesEmbeddedRequest, RetourListEmbeddedLicenceDTOProto> __Method_MettreAJourLicencesEmbedded = new grpc::Method<MettreAJourLicencesEmbeddedRequest, RetourListEmbeddedLicenceDTOProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "MettreAJourLicencesEmbedded",
        __Marshaller_MettreAJourLicencesEmbeddedRequest,
        __Marshaller_RetourListEmbeddedLicenceDTOProto);

    /// <summary>
    /// Keyed by CompteIdProto and replies with the non-nullable date wrapper. The nearby expiry
    /// getters use the nullable one instead.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<CompteIdProto, RetourDateTimeProto> __Method_GetLastDateConnexionSessionLicenceAuthAsync = new grpc::Method<CompteIdProto, RetourDateTimeProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetLastDateConnexionSessionLicenceAuthAsync",
        __Marshaller_CompteIdProto,
        __Marshaller_RetourDateTimeProto);

    /// <summary>
    /// Keyed by CompteIdProto and replies with the nullable date wrapper, like the user-keyed
    /// getter at 314.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<CompteIdProto, RetourDateTimeNullableProto> __Method_GetDateExpirationReinitialisationSessionLicenceAuthAsync = new grpc::Method<CompteIdProto, RetourDateTimeNullableProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetDateExpirationReinitialisationSessionLicenceAuthAsync",
        __Marshaller_CompteIdProto,
        __Marshaller_RetourDateTimeNullableProto);

    /// <summary>
    /// Keyed by CompteIdProto and returns RetourNombreLicenceEmbeddedProto, the only use of that
    /// marshaller.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<CompteIdProto, RetourNombreLicenceEmbeddedProto> __Method_RecupererNombreLicenceEmbeddedAsync = new grpc::Method<CompteIdProto, RetourNombreLicenceEmbeddedProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "RecupererNombreLicenceEmbeddedAsync",
        __Marshaller_CompteIdProto,
        __Marshaller_RetourNombreLicenceEmbeddedProto);

    /// <summary>
    /// Takes Empty and returns RetourStringProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<Empty, RetourStringProto> __Method_GetMachineID = new grpc::Method<Empty, RetourStringProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetMachineID",
        __Marshaller_Empty,
        __Marshaller_RetourStringProto);

    /// <summary>
    /// Takes Empty and shares its response type with 322 and 850.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<Empty, RetourListProjectDTOProto> __Method_GetListProjetsAsync = new grpc::Method<Empty, RetourListProjectDTOProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetListProjetsAsync",
        __Marshaller_Empty,
        __Marshaller_RetourListProjectDTOProto);

    /// <summary>
    /// Has the same signature as 402 and 786. Only this string routes the call.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<IdCompteProjectRequest, RetourStringProto> __Method_GetCheminDuProjetServeurAsync = new grpc::Method<IdCompteProjectRequest, RetourStringProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetCheminDuProjetServeurAsync",
        __Marshaller_IdCompteProjectRequest,
        __Marshaller_RetourStringProto);

    /// <summary>
    /// The write side for the proxy setting. It sends ConfigurationProxyProto and gets the error
    /// wrapper back.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<ConfigurationProxyProto, RetourAvecErreurProto> __Method_SetConfigurationProxyAsync = new grpc::Method<ConfigurationProxyProto, RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SetConfigurationProxyAsync",
        __Marshaller_ConfigurationProxyProto,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// Sends ProjectDTOProto and gets the error wrapper back. The same request type at 858 gets a
    /// RetourProjectDTOProto instead.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<ProjectDTOProto, RetourAvecErreurProto> __Method_ModifierInfosProjetAsync = new grpc::Method<ProjectDTOProto, RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "ModifierInfosProjetAsync",
        __Marshaller_ProjectDTOProto,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// Keyed by CompteIdProto and returns the user-licence list wrapper. It shares that exact
    /// signature with 762.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<CompteIdProto, RetourListUserLicenceDTOProto> __Method_GetListUtilisateurReinitAsync = new grpc::Method<CompteIdProto, RetourListUserLicenceDTOProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetListUtilisateurReinitAsync",
        __Marshaller_CompteIdProto,
        __Marshaller_RetourListUserLicenceDTOProto);

    /// <summary>
    /// Uses GetCheminDuProjetRequest, unlike the other three project-path style Methods, which send
    /// IdCompteProjectRequest.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<GetCheminDuProjetRequest, RetourStringProto> __Method_GetCheminDuProjetAsync = new grpc::Method<GetCheminDuProjetRequest, RetourStringProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetCheminDuProjetAsync",
        __Marshaller_GetCheminDuProjetRequest,
        __Marshaller_RetourStringProto);

    /// <summary>
    /// Has the same signature, CompteIdProto to RetourListUserLicenceDTOProto, as
    /// GetListUtilisateurReinitAsync at 746. Only the wire name separates them.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<CompteIdProto, RetourListUserLicenceDTOProto> __Method_GetListUtilisateurComptePersistanceLicenceAsync = new grpc::Method<CompteIdProto, RetourListUserLicenceDTOProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetListUtilisateurComptePersistanceLicenceAsync",
        __Marshaller_CompteIdProto,
        __Marshaller_RetourListUserLicenceDTOProto);

    /// <summary>
    /// Uses a dedicated request type and replies with RetourStringProto rather than the error
    /// wrapper.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<ImporterUtilisateursPersistanceLicenceRequest, RetourStringProto> __Method_ImporterUtilisateursPersistanceLicenceAsync = new grpc::Method<ImporterUtilisateursPersistanceLicenceRequest, RetourStringProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "ImporterUtilisateursPersistanceLicenceAsync",
        __Marshaller_ImporterUtilisateursPersistanceLicenceRequest,
        __Marshaller_RetourStringProto);

    /// <summary>
    /// Uses UpdateGroupNameRequest and replies with the error wrapper. It is a separate route from
    /// ModifierNomGroupeAsync at 618.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<UpdateGroupNameRequest, RetourAvecErreurProto> __Method_UpdateGroupNameAsync = new grpc::Method<UpdateGroupNameRequest, RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "UpdateGroupNameAsync",
        __Marshaller_UpdateGroupNameRequest,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// The third Method with the IdCompteProjectRequest to RetourStringProto signature, after 402
    /// and 722.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<IdCompteProjectRequest, RetourStringProto> __Method_GetProjetExterneAsync = new grpc::Method<IdCompteProjectRequest, RetourStringProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetProjetExterneAsync",
        __Marshaller_IdCompteProjectRequest,
        __Marshaller_RetourStringProto);

    /// <summary>
    /// Has the same signature as GetUserLicenceByUserIdAsync at 242. Each reaches a different
    /// server handler only through its name string.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<UserIdProto, UserLicenceDTOProtoResponse> __Method_GetUtilisateurLicenceAsync = new grpc::Method<UserIdProto, UserLicenceDTOProtoResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetUtilisateurLicenceAsync",
        __Marshaller_UserIdProto,
        __Marshaller_UserLicenceDTOProtoResponse);

    /// <summary>
    /// Keyed by CompteIdProto and returns RetourStringProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<CompteIdProto, RetourStringProto> __Method_GetNomProjetEmbeddedAsync = new grpc::Method<CompteIdProto, RetourStringProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetNomProjetEmbeddedAsync",
        __Marshaller_CompteIdProto,
        __Marshaller_RetourStringProto);

    /// <summary>
    /// Keyed by CompteIdProto. It is the only user of GetUsersEtGroupesDuCompteResponse.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<CompteIdProto, GetUsersEtGroupesDuCompteResponse> __Method_GetUsersEtGroupesDuCompteAsync = new grpc::Method<CompteIdProto, GetUsersEtGroupesDuCompteResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetUsersEtGroupesDuCompteAsync",
        __Marshaller_CompteIdProto,
        __Marshaller_GetUsersEtGroupesDuCompteResponse);

    /// <summary>
    /// Uses a dedicated request type and a dedicated response type. Neither marshaller is shared.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<GetAccountEmbeddedRequest, RetourInfoAccountEmbeddedProto> __Method_GetInfoAccountEmbeddedAsync = new grpc::Method<GetAccountEmbeddedRequest, RetourInfoAccountEmbeddedProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetInfoAccountEmbeddedAsync",
        __Marshaller_GetAccountEmbeddedRequest,
        __Marshaller_RetourInfoAccountEmbeddedProto);

    /// <summary>
    /// Keyed by AccountIdProto, not CompteIdProto. It returns a dedicated wrapper.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<AccountIdProto, RetourNombreAccesAutorisedEmbeddedProto> __Method_GetNombreAccesAutorisedEmbeddedAsync = new grpc::Method<AccountIdProto, RetourNombreAccesAutorisedEmbeddedProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetNombreAccesAutorisedEmbeddedAsync",
        __Marshaller_AccountIdProto,
        __Marshaller_RetourNombreAccesAutorisedEmbeddedProto);

    /// <summary>
    /// Uses a dedicated request type and a dedicated response type.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<GetProjetEmbeddedRequest, RetourInfoProjetEmbeddedProto> __Method_GetInfoProjetEmbeddedAsync = new grpc::Method<GetProjetEmbeddedRequest, RetourInfoProjetEmbeddedProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetInfoProjetEmbeddedAsync",
        __Marshaller_GetProjetEmbeddedRequest,
        __Marshaller_RetourInfoProjetEmbeddedProto);

    /// <summary>
    /// Keyed by NomProjetProto. It returns the account-info wrapper shared with the other account
    /// lookups.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<NomProjetProto, RetourInfoCompteDTOProto> __Method_GetInfoCompteFromProjetEmbeddedAsync = new grpc::Method<NomProjetProto, RetourInfoCompteDTOProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetInfoCompteFromProjetEmbeddedAsync",
        __Marshaller_NomProjetProto,
        __Marshaller_RetourInfoCompteDTOProto);

    /// <summary>
    /// Takes Empty and returns the project list wrapper shared with 322 and 714.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<Empty, RetourListProjectDTOProto> __Method_GetListProjetsDesComptesDistantsAsync = new grpc::Method<Empty, RetourListProjectDTOProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetListProjetsDesComptesDistantsAsync",
        __Marshaller_Empty,
        __Marshaller_RetourListProjectDTOProto);

    /// <summary>
    /// Sends ProjectDTOProto and returns RetourProjectDTOProto. It is the only Method with that
    /// response.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<ProjectDTOProto, RetourProjectDTOProto> __Method_AjouterProjetEmbeddedAsync = new grpc::Method<ProjectDTOProto, RetourProjectDTOProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "AjouterProjetEmbeddedAsync",
        __Marshaller_ProjectDTOProto,
        __Marshaller_RetourProjectDTOProto);

    /// <summary>
    /// Uses a dedicated request type and replies with the error wrapper.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<SupprimerSourceRequest, RetourAvecErreurProto> __Method_SupprimerSourceProjetEmbeddedAsync = new grpc::Method<SupprimerSourceRequest, RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SupprimerSourceProjetEmbeddedAsync",
        __Marshaller_SupprimerSourceRequest,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// Uses a dedicated request type and replies with the error wrapper.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<AjouterProjetsRequest, RetourAvecErreurProto> __Method_AjouterProjetsAuCompteDistantAsync = new grpc::Method<AjouterProjetsRequest, RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "AjouterProjetsAuCompteDistantAsync",
        __Marshaller_AjouterProjetsRequest,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// Keyed by CompteIdProto and returns GetUtilisateurLicenceMigrationResponse. The matching
    /// write at 890 sends ListUtilisateurLicenceMigrationProto.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<CompteIdProto, GetUtilisateurLicenceMigrationResponse> __Method_GetListUtilisateurLicenceMigrationAsync = new grpc::Method<CompteIdProto, GetUtilisateurLicenceMigrationResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetListUtilisateurLicenceMigrationAsync",
        __Marshaller_CompteIdProto,
        __Marshaller_GetUtilisateurLicenceMigrationResponse);

    /// <summary>
    /// Sends the migration list type and replies with the error wrapper.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<ListUtilisateurLicenceMigrationProto, RetourAvecErreurProto> __Method_CreerOuModifierUtilisateursLicenceEmbeddedAsync = new grpc::Method<ListUtilisateurLicenceMigrationProto, RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "CreerOuModifierUtilisateursLicenceEmbeddedAsync",
        __Marshaller_ListUtilisateurLicenceMigrationProto,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// Keyed by AccountIdProto and returns the user-licence list wrapper.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<AccountIdProto, RetourListUserLicenceDTOProto> __Method_GetListUtilisateurConnectesAsync = new grpc::Method<AccountIdProto, RetourListUserLicenceDTOProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetListUtilisateurConnectesAsync",
        __Marshaller_AccountIdProto,
        __Marshaller_RetourListUserLicenceDTOProto);

    /// <summary>
    /// Takes Empty and returns RetourStringProto, the same signature as GetMachineID and
    /// GenerateAndGetClientSecretEmbedded.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<Empty, RetourStringProto> __Method_GetProjetInterneAsync = new grpc::Method<Empty, RetourStringProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetProjetInterneAsync",
        __Marshaller_Empty,
        __Marshaller_RetourStringProto);

    /// <summary>
    /// Takes Empty and returns the user-licence list wrapper. It is the only list getter in that
    /// family with no key.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<Empty, RetourListUserLicenceDTOProto> __Method_GetListeTousUtilisateursAsync = new grpc::Method<Empty, RetourListUserLicenceDTOProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetListeTousUtilisateursAsync",
        __Marshaller_Empty,
        __Marshaller_RetourListUserLicenceDTOProto);

    /// <summary>
    /// Uses a dedicated request type and replies with the error wrapper.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<SynchroniserLicencesRequest, RetourAvecErreurProto> __Method_SynchroniserLicencesExterneAsync = new grpc::Method<SynchroniserLicencesRequest, RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SynchroniserLicencesExterneAsync",
        __Marshaller_SynchroniserLicencesRequest,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// Takes Empty and returns RetourIntProto, shared with AjouterGroupe.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<Empty, RetourIntProto> __Method_GetPortTcp = new grpc::Method<Empty, RetourIntProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetPortTcp",
        __Marshaller_Empty,
        __Marshaller_RetourIntProto);

    /// <summary>
    /// Uses a dedicated request type and replies with the error wrapper.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<SetPasswordAdministrationServeurRequest, RetourAvecErreurProto> __Method_SetPasswordAdministrationServeurAsync = new grpc::Method<SetPasswordAdministrationServeurRequest, RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SetPasswordAdministrationServeurAsync",
        __Marshaller_SetPasswordAdministrationServeurRequest,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// The write side of the pair with 954. It uses a dedicated request type.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<SetIsNFRRequest, RetourAvecErreurProto> __Method_SetIsNFRAsync = new grpc::Method<SetIsNFRRequest, RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SetIsNFRAsync",
        __Marshaller_SetIsNFRRequest,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// Takes Empty and replies with the error wrapper, not with a bool wrapper, so callers read the
    /// value from RetourAvecErreurProto fields.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<Empty, RetourAvecErreurProto> __Method_GetIsNFRAsync = new grpc::Method<Empty, RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetIsNFRAsync",
        __Marshaller_Empty,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// One of several Empty-to-RetourAvecErreurProto Methods, along with 970, 978, 1010 and 1018.
    /// They share one signature, and each is routed only by its name string.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<Empty, RetourAvecErreurProto> __Method_GetHashAdminServeurAsync = new grpc::Method<Empty, RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetHashAdminServeurAsync",
        __Marshaller_Empty,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// Empty to RetourAvecErreurProto, like 962. A typo in this string would not be caught by the
    /// type system.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<Empty, RetourAvecErreurProto> __Method_GetSaltAdminServeurAsync = new grpc::Method<Empty, RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetSaltAdminServeurAsync",
        __Marshaller_Empty,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// Empty to RetourAvecErreurProto, routed only by this name string.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<Empty, RetourAvecErreurProto> __Method_GetMotDePasseEnClairAdminServeurAsync = new grpc::Method<Empty, RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetMotDePasseEnClairAdminServeurAsync",
        __Marshaller_Empty,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// Keyed by NomProjetProto and replies with the error wrapper, unlike the other NomProjetProto
    /// Methods, which return list or account wrappers.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<NomProjetProto, RetourAvecErreurProto> __Method_GetSiteAutorise = new grpc::Method<NomProjetProto, RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetSiteAutorise",
        __Marshaller_NomProjetProto,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// Takes Empty. It is the only user of GetOpenIdResponse.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<Empty, GetOpenIdResponse> __Method_GetOpenIdAsync = new grpc::Method<Empty, GetOpenIdResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetOpenIdAsync",
        __Marshaller_Empty,
        __Marshaller_GetOpenIdResponse);

    /// <summary>
    /// Uses GetUserBySidRequest and returns UserLicenceDTOProtoResponse, making it the fifth Method
    /// with that response type. The wire name GetUserInfoeBySidUser must be kept exactly as
    /// written.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<GetUserBySidRequest, UserLicenceDTOProtoResponse> __Method_GetUserInfoeBySidUser = new grpc::Method<GetUserBySidRequest, UserLicenceDTOProtoResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetUserInfoeBySidUser",
        __Marshaller_GetUserBySidRequest,
        __Marshaller_UserLicenceDTOProtoResponse);

    /// <summary>
    /// Empty to RetourAvecErreurProto. The wire name GetSessionLicneces is used exactly as written,
    /// because the server matches it character for character.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<Empty, RetourAvecErreurProto> __Method_GetSessionLicneces = new grpc::Method<Empty, RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetSessionLicneces",
        __Marshaller_Empty,
        __Marshaller_RetourAvecErreurProto);

    /// <summary>
    /// The last Method in the class, again Empty to RetourAvecErreurProto. Because it sits after
    /// every marshaller in the file, its initializer sees __Marshaller_Empty and
    /// __Marshaller_RetourAvecErreurProto already set.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<Empty, RetourAvecErreurProto> __Method_DeconnecterToutLesUtilisateurs = new grpc::Method<Empty, RetourAvecErreurProto>(
        grpc::MethodType.Unary,
        __ServiceName,
        "DeconnecterToutLesUtilisateurs",
        __Marshaller_Empty,
        __Marshaller_RetourAvecErreurProto);

    #endregion
  }
}
#endregion
