#pragma warning disable 0414, 1591, 8981
#region Designer generated code

using grpc = global::Grpc.Core;

namespace TelbeZa.RPC {
  public static partial class PersistanceLicenceService
  {
    /// <summary>
    /// The class is generic, so the runtime keeps a separate copy of its static field for each
    /// closed type argument T. The reflection check below therefore runs once per message type,
    /// when that type's static field is first initialized, and not on every read.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static class __Helper_MessageCache<T>
    {
      /// <summary>
      /// Holds true when T implements Google.Protobuf.IBufferMessage, the interface that declares
      /// the ParseContext and WriteContext serialization members; IsAssignableFrom also gives true
      /// when T is that interface itself. The field is static readonly, so reading
      /// __Helper_MessageCache&lt;Empty&gt;.IsBufferMessage twice does the GetTypeInfo check only
      /// once.
      /// </summary>
      public static readonly bool IsBufferMessage = global::System.Reflection.IntrospectionExtensions.GetTypeInfo(typeof(global::Google.Protobuf.IBufferMessage)).IsAssignableFrom(typeof(T));
    }

    [grpc::BindServiceMethod(typeof(PersistanceLicenceService), "BindService")]
    public abstract partial class PersistanceLicenceServiceBase
    {
      /// <summary>
      /// Handler for GetUserByCompteLogin. BindService builds its delegate from
      /// serviceImpl.GetUserByCompteLogin, and a delegate made from a virtual method on an instance
      /// dispatches to the most-derived override. So for a registered subclass the override runs,
      /// not this body.
      /// </summary>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::System.Threading.Tasks.Task<global::TelbeZa.RPC.UserLicenceDTOProtoResponse> GetUserByCompteLogin(global::TelbeZa.RPC.GetUserByCompteLoginRequest request, grpc::ServerCallContext context)
      {
        // Throwing RpcException makes the server send this exact status to the client, so the
        // caller sees StatusCode.Unimplemented with an empty detail string rather than the Unknown
        // status other exceptions produce. The exception is thrown before any Task exists, so it
        // escapes the call directly instead of faulting a returned task.
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// An override must keep ModifierUtilisateurAsyncRequest as the request and
      /// Task&lt;RetourAvecErreurProto&gt; as the return. BindService wraps this method in a
      /// UnaryServerMethod with exactly those type arguments, and the descriptor passed next to it
      /// must carry the same two.
      /// </summary>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::System.Threading.Tasks.Task<global::TelbeZa.RPC.RetourAvecErreurProto> ModifierUtilisateurAsync(global::TelbeZa.RPC.ModifierUtilisateurAsyncRequest request, grpc::ServerCallContext context)
      {
        // An override that calls base.ModifierUtilisateurAsync gets this exception back, so
        // falling through to the base only reports Unimplemented to the client.
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Takes a UserDTOProto directly instead of a dedicated request wrapper. It replies with the
      /// same UserLicenceDTOProtoResponse type as GetUserByCompteLogin, so both overrides produce
      /// the same message shape.
      /// </summary>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::System.Threading.Tasks.Task<global::TelbeZa.RPC.UserLicenceDTOProtoResponse> AjouterUtilisateur(global::TelbeZa.RPC.UserDTOProto request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Keyed by an AccountIdProto. GetGroupsByUserId, bound in BindService, returns the same
      /// RetourListGroupsLicenceProto from a UserIdProto, so the two differ only in their lookup
      /// key and their descriptors.
      /// </summary>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::System.Threading.Tasks.Task<global::TelbeZa.RPC.RetourListGroupsLicenceProto> GetGroupsADByAccountId(global::TelbeZa.RPC.AccountIdProto request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }
    }

    /// <summary>
    /// Receives the binder from the host and the service instance. Each AddMethod pairs a
    /// descriptor, which fixes the method name and the request and response types, with a
    /// UnaryServerMethod delegate; every operation here takes one request message and returns one
    /// response. When serviceImpl is null, each handler is null as well, so a binder that only
    /// needs the descriptors can still collect them without an instance.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public static void BindService(grpc::ServiceBinderBase serviceBinder, PersistanceLicenceServiceBase serviceImpl)
    {
      // The null test is repeated on each line rather than returning early, so the descriptor gets
      // registered in both cases; an early return on null would leave the binder with no methods.
      // AddMethod's generic overload infers TRequest and TResponse from both the descriptor and
      // the delegate, so changing a message type in only one of the two places does not compile.
      serviceBinder.AddMethod(__Method_GetUserByCompteLogin, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.GetUserByCompteLoginRequest, global::TelbeZa.RPC.UserLicenceDTOProtoResponse>(serviceImpl.GetUserByCompteLogin));
      // Only the descriptor field, the two message types and the method group change from line to
      // line. Adding an operation takes a matching descriptor field, a virtual handler on the base
      // class and one more AddMethod line of this shape.
      serviceBinder.AddMethod(__Method_ModifierUtilisateurAsync, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.ModifierUtilisateurAsyncRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.ModifierUtilisateurAsync));
      serviceBinder.AddMethod(__Method_AjouterUtilisateur, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.UserDTOProto, global::TelbeZa.RPC.UserLicenceDTOProtoResponse>(serviceImpl.AjouterUtilisateur));
      serviceBinder.AddMethod(__Method_GetGroupsADByAccountId, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.AccountIdProto, global::TelbeZa.RPC.RetourListGroupsLicenceProto>(serviceImpl.GetGroupsADByAccountId));
      // Shares RetourListGroupsLicenceProto with GetGroupsADByAccountId but takes a UserIdProto.
      // The binder tells these two apart by their descriptors, not by their message types.
      serviceBinder.AddMethod(__Method_GetGroupsByUserId, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.UserIdProto, global::TelbeZa.RPC.RetourListGroupsLicenceProto>(serviceImpl.GetGroupsByUserId));
      serviceBinder.AddMethod(__Method_AjouterRetirerGroupeUtilisateur, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.AjouterRetirerGroupeUtilisateurRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.AjouterRetirerGroupeUtilisateur));
      // Has the same UserIdProto-in, UserLicenceDTOProtoResponse-out pairing as GetUserById
      // further down. The two are still separate operations with separate descriptors and
      // handlers.
      serviceBinder.AddMethod(__Method_GetUserAndGroupById, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.UserIdProto, global::TelbeZa.RPC.UserLicenceDTOProtoResponse>(serviceImpl.GetUserAndGroupById));
      // RetourStringProto is the plain string reply shared by many operations below, such as
      // GetNomCompte, GetSerialServer and GenererEtGetClientIdEmbedded. The message type alone
      // therefore says nothing about what the string contains.
      serviceBinder.AddMethod(__Method_GetKeyAccount, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.AccountIdProto, global::TelbeZa.RPC.RetourStringProto>(serviceImpl.GetKeyAccount));
      // Empty here is TelbeZa.RPC.Empty, the namespace's own message, not Google.Protobuf's
      // well-known Empty. Every operation bound here that takes no input uses it.
      serviceBinder.AddMethod(__Method_GetIsNFR, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourBoolProto>(serviceImpl.GetIsNFR));
      serviceBinder.AddMethod(__Method_GetLicencesByIdUser, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.UserIdProto, global::TelbeZa.RPC.RetourListAuthLicenceDTOProto>(serviceImpl.GetLicencesByIdUser));
      // Takes a ListeStringProto, so a whole batch of identifiers arrives in one request. The
      // result for the batch comes back in a single RetourListLicenceProErreurDTOProto message.
      serviceBinder.AddMethod(__Method_GetLicencesByIds, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.ListeStringProto, global::TelbeZa.RPC.RetourListLicenceProErreurDTOProto>(serviceImpl.GetLicencesByIds));
      serviceBinder.AddMethod(__Method_HasGroupUser, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.UserIdProto, global::TelbeZa.RPC.RetourBoolProto>(serviceImpl.HasGroupUser));
      // Adding a session replies with a RetourBoolProto. SupprimerSessionLicence, bound further
      // down, replies with a RetourAvecErreurProto instead, so the two halves of the session
      // lifecycle report their outcome differently.
      serviceBinder.AddMethod(__Method_AjouterSessionLicenceAsync, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.AjouterSessionLicenceAsyncRequest, global::TelbeZa.RPC.RetourBoolProto>(serviceImpl.AjouterSessionLicenceAsync));
      serviceBinder.AddMethod(__Method_GetVersionServeur, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourVersionProto>(serviceImpl.GetVersionServeur));
      serviceBinder.AddMethod(__Method_ModifierLicence, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.AuthLicenceDTOProto, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.ModifierLicence));
      // Replies with RetourDateTimeNullableProto. SetDateFinEvaluationEmbedded replies with the
      // non-nullable RetourDateTimeProto, while its getter GetDateFinEvaluationEmbedded uses the
      // nullable form again.
      serviceBinder.AddMethod(__Method_SetEndEvaluationDateUser, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.UserIdProto, global::TelbeZa.RPC.RetourDateTimeNullableProto>(serviceImpl.SetEndEvaluationDateUser));
      serviceBinder.AddMethod(__Method_GetProjectsByAccount, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.AccountIdProto, global::TelbeZa.RPC.RetourListProjectDTOProto>(serviceImpl.GetProjectsByAccount));
      serviceBinder.AddMethod(__Method_GetCompteByNom, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.NomCompteProto, global::TelbeZa.RPC.RetourInfoCompteDTOProto>(serviceImpl.GetCompteByNom));
      serviceBinder.AddMethod(__Method_GetExtensions, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.NomProjetProto, global::TelbeZa.RPC.RetourListExtensionDTOProto>(serviceImpl.GetExtensions));
      serviceBinder.AddMethod(__Method_GetExtensionsInsideActifByClientId, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.GetExtensionsInsideActifByClientIdRequest, global::TelbeZa.RPC.RetourListExtensionDTOProto>(serviceImpl.GetExtensionsInsideActifByClientId));
      // CompteIdProto and AccountIdProto are distinct message types that both appear as keys in
      // this service. A handler cannot switch from one to the other without its descriptor
      // changing as well.
      serviceBinder.AddMethod(__Method_HasExtensionActive, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.CompteIdProto, global::TelbeZa.RPC.RetourBoolProto>(serviceImpl.HasExtensionActive));
      serviceBinder.AddMethod(__Method_GetNomCompte, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourStringProto>(serviceImpl.GetNomCompte));
      serviceBinder.AddMethod(__Method_GetComptes, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourListeCompteDTOProto>(serviceImpl.GetComptes));
      serviceBinder.AddMethod(__Method_ModifierMotDePasse, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.ModifierMotDePasseRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.ModifierMotDePasse));
      serviceBinder.AddMethod(__Method_GetConfigurationProxy, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourConfigurationProxyProto>(serviceImpl.GetConfigurationProxy));
      serviceBinder.AddMethod(__Method_GetUsersToReleaseByAccountLicenseType, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.GetUsersToReleaseByAccountLicenseTypeRequest, global::TelbeZa.RPC.RetourListUserLicenceDTOProto>(serviceImpl.GetUsersToReleaseByAccountLicenseType));
      // GenererEtGetClientIdEmbedded, GetClientSecretEmbedded and SetIdCompteAProjet all take
      // IdCompteProjectRequest and reply with RetourStringProto. GenererEtGetClientSecretEmbedded
      // on the next line has its own request type instead.
      serviceBinder.AddMethod(__Method_GenererEtGetClientIdEmbedded, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.IdCompteProjectRequest, global::TelbeZa.RPC.RetourStringProto>(serviceImpl.GenererEtGetClientIdEmbedded));
      serviceBinder.AddMethod(__Method_GenererEtGetClientSecretEmbedded, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.GenererEtGetClientSecretEmbeddedRequest, global::TelbeZa.RPC.RetourStringProto>(serviceImpl.GenererEtGetClientSecretEmbedded));
      // The getter takes an Empty and returns a RetourBoolProto. The setter on the next line takes
      // its own request and returns a RetourAvecErreurProto, the same get/set split used by
      // GetIsNFR and SetIsNFR.
      serviceBinder.AddMethod(__Method_GetIsAutoriserIframeCenter, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourBoolProto>(serviceImpl.GetIsAutoriserIframeCenter));
      serviceBinder.AddMethod(__Method_SetIsAutoriserIframeCenter, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.SetIsAutoriserIframeCenterRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.SetIsAutoriserIframeCenter));
      serviceBinder.AddMethod(__Method_GetCompteByLogin, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.GetCompteByLoginRequest, global::TelbeZa.RPC.RetourInfoCompteDTOProto>(serviceImpl.GetCompteByLogin));
      serviceBinder.AddMethod(__Method_AjouterExtension, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.AjouterExtensionPersistanceLicenceRequest, global::TelbeZa.RPC.RetourExtensionDTOProto>(serviceImpl.AjouterExtension));
      // ModifierExtensions and SupprimerExtensions have identical request and response types. Only
      // the descriptor decides whether a ListExtensionDTOProto is treated as a modification or a
      // deletion.
      serviceBinder.AddMethod(__Method_ModifierExtensions, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.ListExtensionDTOProto, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.ModifierExtensions));
      serviceBinder.AddMethod(__Method_SupprimerExtensions, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.ListExtensionDTOProto, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.SupprimerExtensions));
      serviceBinder.AddMethod(__Method_TestSerialServer, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.TestSerialServerRequest, global::TelbeZa.RPC.RetourBoolProto>(serviceImpl.TestSerialServer));
      // Setting the pending manual publication takes a dedicated request. The query, key lookup
      // and unset on the next three lines each take just a NomCompteProto.
      serviceBinder.AddMethod(__Method_SetPublicationManuelleEnAttente, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.SetPublicationManuelleEnAttenteRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.SetPublicationManuelleEnAttente));
      serviceBinder.AddMethod(__Method_GetIsPublicationManuelleEnAttente, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.NomCompteProto, global::TelbeZa.RPC.RetourBoolProto>(serviceImpl.GetIsPublicationManuelleEnAttente));
      serviceBinder.AddMethod(__Method_GetClePublicationManuelleEnAttente, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.NomCompteProto, global::TelbeZa.RPC.RetourStringProto>(serviceImpl.GetClePublicationManuelleEnAttente));
      serviceBinder.AddMethod(__Method_UnsetPublicationManuelleEnAttente, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.NomCompteProto, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.UnsetPublicationManuelleEnAttente));
      serviceBinder.AddMethod(__Method_GetCompteSystemeById, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.CompteIdProto, global::TelbeZa.RPC.RetourCompteSystemeDTOProto>(serviceImpl.GetCompteSystemeById));
      serviceBinder.AddMethod(__Method_GetCompteLightById, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.CompteIdProto, global::TelbeZa.RPC.RetourInfoCompteDTOProto>(serviceImpl.GetCompteLightById));
      serviceBinder.AddMethod(__Method_AjouterCompteAsync, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.AjouterCompteAsyncRequest, global::TelbeZa.RPC.RetourInfoCompteDTOProto>(serviceImpl.AjouterCompteAsync));
      serviceBinder.AddMethod(__Method_GetCategoriesDuCompte, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.CompteIdProto, global::TelbeZa.RPC.RetourListeCategorieDTOProto>(serviceImpl.GetCategoriesDuCompte));
      serviceBinder.AddMethod(__Method_MettreAJourCategoriesEtGroupesSystemes, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.MettreAJourCategoriesEtGroupesSystemesRequest, global::TelbeZa.RPC.RetourBoolProto>(serviceImpl.MettreAJourCategoriesEtGroupesSystemes));
      // The batch counterpart of AjouterUtilisateur. It takes a ListeUserDTOProto and answers with
      // its own AjouterUtilisateursAsyncResponse rather than the single-user response type.
      serviceBinder.AddMethod(__Method_AjouterUtilisateursAsync, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.ListeUserDTOProto, global::TelbeZa.RPC.AjouterUtilisateursAsyncResponse>(serviceImpl.AjouterUtilisateursAsync));
      // Deletes by a ListeIntProto of identifiers. The next line instead deletes by account and
      // returns a RetourListIntProto of identifiers.
      serviceBinder.AddMethod(__Method_SupprimerUtilisateursAsync, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.ListeIntProto, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.SupprimerUtilisateursAsync));
      serviceBinder.AddMethod(__Method_SupprimerUtilisateursInactifsAsync, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.CompteIdProto, global::TelbeZa.RPC.RetourListIntProto>(serviceImpl.SupprimerUtilisateursInactifsAsync));
      serviceBinder.AddMethod(__Method_ModifierCompte, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.InfoCompteDTOProto, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.ModifierCompte));
      // Replies with a RetourIntProto, unlike most mutating operations here, which reply with
      // RetourAvecErreurProto. RetirerGroupe on the next line is keyed by a GroupeIdProto.
      serviceBinder.AddMethod(__Method_AjouterGroupe, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.AjouterGroupeRequest, global::TelbeZa.RPC.RetourIntProto>(serviceImpl.AjouterGroupe));
      serviceBinder.AddMethod(__Method_RetirerGroupe, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.GroupeIdProto, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.RetirerGroupe));
      serviceBinder.AddMethod(__Method_ModifierLicenceGroupe, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.ModifierLicenceGroupeRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.ModifierLicenceGroupe));
      serviceBinder.AddMethod(__Method_BloquerUtilisateur, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.BloquerUtilisateurRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.BloquerUtilisateur));
      serviceBinder.AddMethod(__Method_ModifierIsActifUtilisateur, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.ModifierIsActifUtilisateurRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.ModifierIsActifUtilisateur));
      serviceBinder.AddMethod(__Method_ModifierNomGroupe, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.ModifierNomGroupeRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.ModifierNomGroupe));
      // Takes the same InfoCompteDTOProto that ModifierCompte takes, so deletion receives a full
      // account message rather than just an identifier.
      serviceBinder.AddMethod(__Method_SupprimerCompteAsync, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.InfoCompteDTOProto, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.SupprimerCompteAsync));
      serviceBinder.AddMethod(__Method_SupprimerSessionLicence, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.SupprimerSessionLicenceRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.SupprimerSessionLicence));
      serviceBinder.AddMethod(__Method_GetIdLicencesActives, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourListStringProto>(serviceImpl.GetIdLicencesActives));
      serviceBinder.AddMethod(__Method_SyncLicensesVersionAsync, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.SyncLicensesVersionAsyncRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.SyncLicensesVersionAsync));
      // Keyed by a GroupeIdProto. It replies with a single RetourEmbeddedLicenceDTOProto, while
      // MettreAJourLicencesEmbedded returns a list of them.
      serviceBinder.AddMethod(__Method_ActiverEmbedded, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.GroupeIdProto, global::TelbeZa.RPC.RetourEmbeddedLicenceDTOProto>(serviceImpl.ActiverEmbedded));
      serviceBinder.AddMethod(__Method_ModifierAffectationGroupeEmbedded, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.ModifierAffectationGroupeEmbeddedRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.ModifierAffectationGroupeEmbedded));
      serviceBinder.AddMethod(__Method_MettreAJourLicencesEmbedded, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.MettreAJourLicencesEmbeddedRequest, global::TelbeZa.RPC.RetourListEmbeddedLicenceDTOProto>(serviceImpl.MettreAJourLicencesEmbedded));
      serviceBinder.AddMethod(__Method_SetDateFinEvaluationEmbedded, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.CompteIdProto, global::TelbeZa.RPC.RetourDateTimeProto>(serviceImpl.SetDateFinEvaluationEmbedded));
      serviceBinder.AddMethod(__Method_GetDateFinEvaluationEmbedded, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.CompteIdProto, global::TelbeZa.RPC.RetourDateTimeNullableProto>(serviceImpl.GetDateFinEvaluationEmbedded));
      serviceBinder.AddMethod(__Method_GetNombreLicencesEmbedded, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.CompteIdProto, global::TelbeZa.RPC.RetourNombreLicenceEmbeddedProto>(serviceImpl.GetNombreLicencesEmbedded));
      // Takes an Empty and returns the password as a RetourStringProto.
      // SetPasswordAdministrationServeur, bound later, takes a dedicated request.
      serviceBinder.AddMethod(__Method_GetPasswordAdministrationServeur, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourStringProto>(serviceImpl.GetPasswordAdministrationServeur));
      serviceBinder.AddMethod(__Method_GetProjectsWithoutAccount, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourListProjectDTOProto>(serviceImpl.GetProjectsWithoutAccount));
      serviceBinder.AddMethod(__Method_SetIdCompteAProjet, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.IdCompteProjectRequest, global::TelbeZa.RPC.RetourStringProto>(serviceImpl.SetIdCompteAProjet));
      serviceBinder.AddMethod(__Method_SetConfigurationProxy, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.ConfigurationProxyProto, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.SetConfigurationProxy));
      // ModifierSource and EnregistrerSource both take a ProjectDTOProto. The first replies with
      // RetourAvecErreurProto and the second with a RetourProjectDTOProto.
      serviceBinder.AddMethod(__Method_ModifierSource, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.ProjectDTOProto, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.ModifierSource));
      serviceBinder.AddMethod(__Method_GetUsersCompteEligiblesAdmin, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.CompteIdProto, global::TelbeZa.RPC.RetourListUserLicenceDTOProto>(serviceImpl.GetUsersCompteEligiblesAdmin));
      serviceBinder.AddMethod(__Method_GetCheminDuProjet, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.GetCheminDuProjetRequest, global::TelbeZa.RPC.RetourStringProto>(serviceImpl.GetCheminDuProjet));
      serviceBinder.AddMethod(__Method_GetUtilisateursDuCompte, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.CompteIdProto, global::TelbeZa.RPC.RetourListUserLicenceDTOProto>(serviceImpl.GetUtilisateursDuCompte));
      serviceBinder.AddMethod(__Method_ImporterUtilisateursPersistanceLicence, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.ImporterUtilisateursPersistanceLicenceRequest, global::TelbeZa.RPC.RetourStringProto>(serviceImpl.ImporterUtilisateursPersistanceLicence));
      serviceBinder.AddMethod(__Method_UpdateGroupName, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.UpdateGroupNameRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.UpdateGroupName));
      serviceBinder.AddMethod(__Method_GetClientSecretEmbedded, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.IdCompteProjectRequest, global::TelbeZa.RPC.RetourStringProto>(serviceImpl.GetClientSecretEmbedded));
      serviceBinder.AddMethod(__Method_GetUserById, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.UserIdProto, global::TelbeZa.RPC.UserLicenceDTOProtoResponse>(serviceImpl.GetUserById));
      serviceBinder.AddMethod(__Method_GetNomCompteById, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.CompteIdProto, global::TelbeZa.RPC.RetourStringProto>(serviceImpl.GetNomCompteById));
      // Returns a dedicated GetUsersEtGroupesDuCompteResponse. GetUtilisateursDuCompte above, with
      // the same CompteIdProto key, returns a RetourListUserLicenceDTOProto.
      serviceBinder.AddMethod(__Method_GetUsersEtGroupesDuCompte, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.CompteIdProto, global::TelbeZa.RPC.GetUsersEtGroupesDuCompteResponse>(serviceImpl.GetUsersEtGroupesDuCompte));
      serviceBinder.AddMethod(__Method_GetAccountEmbedded, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.GetAccountEmbeddedRequest, global::TelbeZa.RPC.RetourInfoAccountEmbeddedProto>(serviceImpl.GetAccountEmbedded));
      serviceBinder.AddMethod(__Method_GetAccesEmbeddedAutorised, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.AccountIdProto, global::TelbeZa.RPC.RetourNombreAccesAutorisedEmbeddedProto>(serviceImpl.GetAccesEmbeddedAutorised));
      serviceBinder.AddMethod(__Method_GetProjetEmbedded, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.GetProjetEmbeddedRequest, global::TelbeZa.RPC.RetourInfoProjetEmbeddedProto>(serviceImpl.GetProjetEmbedded));
      serviceBinder.AddMethod(__Method_GetCompteByProjet, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.NomProjetProto, global::TelbeZa.RPC.RetourInfoCompteDTOProto>(serviceImpl.GetCompteByProjet));
      serviceBinder.AddMethod(__Method_GetProjects, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourListProjectDTOProto>(serviceImpl.GetProjects));
      serviceBinder.AddMethod(__Method_EnregistrerSource, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.ProjectDTOProto, global::TelbeZa.RPC.RetourProjectDTOProto>(serviceImpl.EnregistrerSource));
      serviceBinder.AddMethod(__Method_SupprimerSource, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.SupprimerSourceRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.SupprimerSource));
      serviceBinder.AddMethod(__Method_AjouterProjets, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.AjouterProjetsRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.AjouterProjets));
      // Reads the per-account migration data as a GetUtilisateurLicenceMigrationResponse. The next
      // line writes it back as a ListUtilisateurLicenceMigrationProto.
      serviceBinder.AddMethod(__Method_GetUtilisateurLicenceMigration, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.CompteIdProto, global::TelbeZa.RPC.GetUtilisateurLicenceMigrationResponse>(serviceImpl.GetUtilisateurLicenceMigration));
      serviceBinder.AddMethod(__Method_EnregistrerUtilisateurLicenceMigred, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.ListUtilisateurLicenceMigrationProto, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.EnregistrerUtilisateurLicenceMigred));
      serviceBinder.AddMethod(__Method_GetUserAndGroupLicenceByAccountId, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.AccountIdProto, global::TelbeZa.RPC.RetourListUserLicenceDTOProto>(serviceImpl.GetUserAndGroupLicenceByAccountId));
      serviceBinder.AddMethod(__Method_GetSerialServer, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourStringProto>(serviceImpl.GetSerialServer));
      serviceBinder.AddMethod(__Method_GetUsersActif, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourListUserLicenceDTOProto>(serviceImpl.GetUsersActif));
      serviceBinder.AddMethod(__Method_SynchroniserLicences, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.SynchroniserLicencesRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.SynchroniserLicences));
      // Takes an Empty and returns only a count as a RetourIntProto. GetUsersActif above returns
      // the full RetourListUserLicenceDTOProto list.
      serviceBinder.AddMethod(__Method_GetCountUsersActif, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourIntProto>(serviceImpl.GetCountUsersActif));
      serviceBinder.AddMethod(__Method_SetPasswordAdministrationServeur, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.SetPasswordAdministrationServeurRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.SetPasswordAdministrationServeur));
      serviceBinder.AddMethod(__Method_SetIsNFR, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.SetIsNFRRequest, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.SetIsNFR));
      // InitialiserBase, VerifierEtatBase, FermerConnexion and Ping share the Empty-in,
      // RetourAvecErreurProto-out signature. A client reaches the intended one only through its
      // descriptor.
      serviceBinder.AddMethod(__Method_InitialiserBase, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.InitialiserBase));
      serviceBinder.AddMethod(__Method_VerifierEtatBase, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.VerifierEtatBase));
      serviceBinder.AddMethod(__Method_FermerConnexion, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.FermerConnexion));
      serviceBinder.AddMethod(__Method_Ping, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.Ping));
      serviceBinder.AddMethod(__Method_ViderCacheProjet, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.NomProjetProto, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.ViderCacheProjet));
      // Takes an Empty and replies with a dedicated GetOpenIdResponse rather than one of the
      // shared Retour messages.
      serviceBinder.AddMethod(__Method_GetOpenId, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.GetOpenIdResponse>(serviceImpl.GetOpenId));
      serviceBinder.AddMethod(__Method_GetUserBySid, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.GetUserBySidRequest, global::TelbeZa.RPC.UserLicenceDTOProtoResponse>(serviceImpl.GetUserBySid));
      // The two purge operations take an Empty and reply with RetourAvecErreurProto. They are the
      // last registrations, and BindService returns nothing to the binder after adding them.
      serviceBinder.AddMethod(__Method_PurgerAccountProjectNull, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.PurgerAccountProjectNull));
      serviceBinder.AddMethod(__Method_PurgerUserGroupInvalides, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TelbeZa.RPC.Empty, global::TelbeZa.RPC.RetourAvecErreurProto>(serviceImpl.PurgerUserGroupInvalides));
    }

  }
}
#endregion
