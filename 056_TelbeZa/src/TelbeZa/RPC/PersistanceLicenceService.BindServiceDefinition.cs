using grpc = global::Grpc.Core;
using bc = global::System.Collections.Generic;
using sys = global::System;

namespace TelbeZa.RPC {
  public static partial class PersistanceLicenceService
  {
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static void __Helper_SerializeMessage(global::Google.Protobuf.IMessage message, grpc::SerializationContext context) {
      #if !GRPC_DISABLE_FAST_SERIALIZATION
      if (message is global::Google.Protobuf.IBufferMessage) {
        context.SetPayloadLength(message.CalculateSize());
        global::Google.Protobuf.MessageExtensions.WriteTo(message, context.GetBufferWriter());
        context.Complete();
        return;
      }
      #endif
      context.Complete(global::Google.Protobuf.MessageExtensions.ToByteArray(message));
    }

    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static T __Helper_DeserializeMessage<T>(grpc::DeserializationContext context, global::Google.Protobuf.MessageParser<T> parser) where T : global::Google.Protobuf.IMessage<T> {
      #if !GRPC_DISABLE_FAST_SERIALIZATION
      if (___Helper_MessageCache<T>.IsBufferMessage) {
        return parser.ParseFrom(context.PayloadAsReadOnlySequence());
      }
      #endif
      return parser.ParseFrom(context.PayloadAsNewBuffer());
    }

    /// <summary>Service descriptor</summary>
    public static global::Google.Protobuf.Reflection.ServiceDescriptor Descriptor
    {
      get { return global::TelbeZa.RPC.PersistanceLicenceReflection.Descriptor.Services[0]; }
    }

    /// <summary>Creates service definition that can be registered with a server</summary>
    /// <param name="serviceImpl">An object implementing the server-side handling logic.</param>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public static grpc::ServerServiceDefinition BindService(PersistanceLicenceServiceBase serviceImpl)
    {
      return grpc::ServerServiceDefinition.CreateBuilder()
          .AddMethod(__Method_GetUserByCompteLogin, serviceImpl.GetUserByCompteLogin)
          .AddMethod(__Method_ModifierUtilisateurAsync, serviceImpl.ModifierUtilisateurAsync)
          .AddMethod(__Method_AjouterUtilisateur, serviceImpl.AjouterUtilisateur)
          .AddMethod(__Method_GetGroupsADByAccountId, serviceImpl.GetGroupsADByAccountId)
          .AddMethod(__Method_GetGroupsByUserId, serviceImpl.GetGroupsByUserId)
          .AddMethod(__Method_AjouterRetirerGroupeUtilisateur, serviceImpl.AjouterRetirerGroupeUtilisateur)
          .AddMethod(__Method_GetUserAndGroupById, serviceImpl.GetUserAndGroupById)
          .AddMethod(__Method_GetKeyAccount, serviceImpl.GetKeyAccount)
          .AddMethod(__Method_GetIsNFR, serviceImpl.GetIsNFR)
          .AddMethod(__Method_GetLicencesByIdUser, serviceImpl.GetLicencesByIdUser)
          .AddMethod(__Method_GetLicencesByIds, serviceImpl.GetLicencesByIds)
          .AddMethod(__Method_HasGroupUser, serviceImpl.HasGroupUser)
          .AddMethod(__Method_AjouterSessionLicenceAsync, serviceImpl.AjouterSessionLicenceAsync)
          .AddMethod(__Method_GetVersionServeur, serviceImpl.GetVersionServeur)
          .AddMethod(__Method_ModifierLicence, serviceImpl.ModifierLicence)
          .AddMethod(__Method_SetEndEvaluationDateUser, serviceImpl.SetEndEvaluationDateUser)
          .AddMethod(__Method_GetProjectsByAccount, serviceImpl.GetProjectsByAccount)
          .AddMethod(__Method_GetCompteByNom, serviceImpl.GetCompteByNom)
          .AddMethod(__Method_GetExtensions, serviceImpl.GetExtensions)
          .AddMethod(__Method_GetExtensionsInsideActifByClientId, serviceImpl.GetExtensionsInsideActifByClientId)
          .AddMethod(__Method_HasExtensionActive, serviceImpl.HasExtensionActive)
          .AddMethod(__Method_GetNomCompte, serviceImpl.GetNomCompte)
          .AddMethod(__Method_GetComptes, serviceImpl.GetComptes)
          .AddMethod(__Method_ModifierMotDePasse, serviceImpl.ModifierMotDePasse)
          .AddMethod(__Method_GetConfigurationProxy, serviceImpl.GetConfigurationProxy)
          .AddMethod(__Method_GetUsersToReleaseByAccountLicenseType, serviceImpl.GetUsersToReleaseByAccountLicenseType)
          .AddMethod(__Method_GenererEtGetClientIdEmbedded, serviceImpl.GenererEtGetClientIdEmbedded)
          .AddMethod(__Method_GenererEtGetClientSecretEmbedded, serviceImpl.GenererEtGetClientSecretEmbedded)
          .AddMethod(__Method_GetIsAutoriserIframeCenter, serviceImpl.GetIsAutoriserIframeCenter)
          .AddMethod(__Method_SetIsAutoriserIframeCenter, serviceImpl.SetIsAutoriserIframeCenter)
          .AddMethod(__Method_GetCompteByLogin, serviceImpl.GetCompteByLogin)
          .AddMethod(__Method_AjouterExtension, serviceImpl.AjouterExtension)
          .AddMethod(__Method_ModifierExtensions, serviceImpl.ModifierExtensions)
          .AddMethod(__Method_SupprimerExtensions, serviceImpl.SupprimerExtensions)
          .AddMethod(__Method_TestSerialServer, serviceImpl.TestSerialServer)
          .AddMethod(__Method_SetPublicationManuelleEnAttente, serviceImpl.SetPublicationManuelleEnAttente)
          .AddMethod(__Method_GetIsPublicationManuelleEnAttente, serviceImpl.GetIsPublicationManuelleEnAttente)
          .AddMethod(__Method_GetClePublicationManuelleEnAttente, serviceImpl.GetClePublicationManuelleEnAttente)
          .AddMethod(__Method_UnsetPublicationManuelleEnAttente, serviceImpl.UnsetPublicationManuelleEnAttente)
          .AddMethod(__Method_GetCompteSystemeById, serviceImpl.GetCompteSystemeById)
          .AddMethod(__Method_GetCompteLightById, serviceImpl.GetCompteLightById)
          .AddMethod(__Method_AjouterCompteAsync, serviceImpl.AjouterCompteAsync)
          .AddMethod(__Method_GetCategoriesDuCompte, serviceImpl.GetCategoriesDuCompte)
          .AddMethod(__Method_MettreAJourCategoriesEtGroupesSystemes, serviceImpl.MettreAJourCategoriesEtGroupesSystemes)
          .AddMethod(__Method_AjouterUtilisateursAsync, serviceImpl.AjouterUtilisateursAsync)
          .AddMethod(__Method_SupprimerUtilisateursAsync, serviceImpl.SupprimerUtilisateursAsync)
          .AddMethod(__Method_SupprimerUtilisateursInactifsAsync, serviceImpl.SupprimerUtilisateursInactifsAsync)
          .AddMethod(__Method_ModifierCompte, serviceImpl.ModifierCompte)
          .AddMethod(__Method_AjouterGroupe, serviceImpl.AjouterGroupe)
          .AddMethod(__Method_RetirerGroupe, serviceImpl.RetirerGroupe)
          .AddMethod(__Method_ModifierLicenceGroupe, serviceImpl.ModifierLicenceGroupe)
          .AddMethod(__Method_BloquerUtilisateur, serviceImpl.BloquerUtilisateur)
          .AddMethod(__Method_ModifierIsActifUtilisateur, serviceImpl.ModifierIsActifUtilisateur)
          .AddMethod(__Method_ModifierNomGroupe, serviceImpl.ModifierNomGroupe)
          .AddMethod(__Method_SupprimerCompteAsync, serviceImpl.SupprimerCompteAsync)
          .AddMethod(__Method_SupprimerSessionLicence, serviceImpl.SupprimerSessionLicence)
          .AddMethod(__Method_GetIdLicencesActives, serviceImpl.GetIdLicencesActives)
          .AddMethod(__Method_SyncLicensesVersionAsync, serviceImpl.SyncLicensesVersionAsync)
          .AddMethod(__Method_ActiverEmbedded, serviceImpl.ActiverEmbedded)
          .AddMethod(__Method_ModifierAffectationGroupeEmbedded, serviceImpl.ModifierAffectationGroupeEmbedded)
          .AddMethod(__Method_MettreAJourLicencesEmbedded, serviceImpl.MettreAJourLicencesEmbedded)
          .AddMethod(__Method_SetDateFinEvaluationEmbedded, serviceImpl.SetDateFinEvaluationEmbedded)
          .AddMethod(__Method_GetDateFinEvaluationEmbedded, serviceImpl.GetDateFinEvaluationEmbedded)
          .AddMethod(__Method_GetNombreLicencesEmbedded, serviceImpl.GetNombreLicencesEmbedded)
          .AddMethod(__Method_GetPasswordAdministrationServeur, serviceImpl.GetPasswordAdministrationServeur)
          .AddMethod(__Method_GetProjectsWithoutAccount, serviceImpl.GetProjectsWithoutAccount)
          .AddMethod(__Method_SetIdCompteAProjet, serviceImpl.SetIdCompteAProjet)
          .AddMethod(__Method_SetConfigurationProxy, serviceImpl.SetConfigurationProxy)
          .AddMethod(__Method_ModifierSource, serviceImpl.ModifierSource)
          .AddMethod(__Method_GetUsersCompteEligiblesAdmin, serviceImpl.GetUsersCompteEligiblesAdmin)
          .AddMethod(__Method_GetCheminDuProjet, serviceImpl.GetCheminDuProjet)
          .AddMethod(__Method_GetUtilisateursDuCompte, serviceImpl.GetUtilisateursDuCompte)
          .AddMethod(__Method_ImporterUtilisateursPersistanceLicence, serviceImpl.ImporterUtilisateursPersistanceLicence)
          .AddMethod(__Method_UpdateGroupName, serviceImpl.UpdateGroupName)
          .AddMethod(__Method_GetClientSecretEmbedded, serviceImpl.GetClientSecretEmbedded)
          .AddMethod(__Method_GetUserById, serviceImpl.GetUserById)
          .AddMethod(__Method_GetNomCompteById, serviceImpl.GetNomCompteById)
          .AddMethod(__Method_GetUsersEtGroupesDuCompte, serviceImpl.GetUsersEtGroupesDuCompte)
          .AddMethod(__Method_GetAccountEmbedded, serviceImpl.GetAccountEmbedded)
          .AddMethod(__Method_GetAccesEmbeddedAutorised, serviceImpl.GetAccesEmbeddedAutorised)
          .AddMethod(__Method_GetProjetEmbedded, serviceImpl.GetProjetEmbedded)
          .AddMethod(__Method_GetCompteByProjet, serviceImpl.GetCompteByProjet)
          .AddMethod(__Method_GetProjects, serviceImpl.GetProjects)
          .AddMethod(__Method_EnregistrerSource, serviceImpl.EnregistrerSource)
          .AddMethod(__Method_SupprimerSource, serviceImpl.SupprimerSource)
          .AddMethod(__Method_AjouterProjets, serviceImpl.AjouterProjets)
          .AddMethod(__Method_GetUtilisateurLicenceMigration, serviceImpl.GetUtilisateurLicenceMigration)
          .AddMethod(__Method_EnregistrerUtilisateurLicenceMigred, serviceImpl.EnregistrerUtilisateurLicenceMigred)
          .AddMethod(__Method_GetUserAndGroupLicenceByAccountId, serviceImpl.GetUserAndGroupLicenceByAccountId)
          .AddMethod(__Method_GetSerialServer, serviceImpl.GetSerialServer)
          .AddMethod(__Method_GetUsersActif, serviceImpl.GetUsersActif)
          .AddMethod(__Method_SynchroniserLicences, serviceImpl.SynchroniserLicences)
          .AddMethod(__Method_GetCountUsersActif, serviceImpl.GetCountUsersActif)
          .AddMethod(__Method_SetPasswordAdministrationServeur, serviceImpl.SetPasswordAdministrationServeur)
          .AddMethod(__Method_SetIsNFR, serviceImpl.SetIsNFR)
          .AddMethod(__Method_InitialiserBase, serviceImpl.InitialiserBase)
          .AddMethod(__Method_VerifierEtatBase, serviceImpl.VerifierEtatBase)
          .AddMethod(__Method_FermerConnexion, serviceImpl.FermerConnexion)
          .AddMethod(__Method_Ping, serviceImpl.Ping)
          .AddMethod(__Method_ViderCacheProjet, serviceImpl.ViderCacheProjet)
          .AddMethod(__Method_GetOpenId, serviceImpl.GetOpenId)
          .AddMethod(__Method_GetUserBySid, serviceImpl.GetUserBySid)
          .AddMethod(__Method_PurgerAccountProjectNull, serviceImpl.PurgerAccountProjectNull)
          .AddMethod(__Method_PurgerUserGroupInvalides, serviceImpl.PurgerUserGroupInvalides)
          .Build();
    }

  }
}
