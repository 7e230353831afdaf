#pragma warning disable 0414, 1591
#region Designer generated code

using grpc = global::Grpc.Core;

namespace TelbeZa.RPC {
  public static partial class PersistanceMySystemService
  {
    /// <summary>
    /// The attribute records the tool name in its first argument and a null version. The method
    /// keeps no state of its own: it reads the descriptor fields and the serviceImpl reference, and
    /// the delegates it builds capture serviceImpl, so that single instance serves every call
    /// routed through these registrations. When serviceImpl is null, every AddMethod call still
    /// runs but passes a null handler, so the binder receives the whole list of descriptors with
    /// nothing to invoke. The test on each line is needed because creating a delegate from a method
    /// of a null instance throws.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    public static void BindService(grpc::ServiceBinderBase serviceBinder, PersistanceMySystemServiceBase serviceImpl)
    {
      // Every line follows the same pattern. The descriptor field fixes the full method name and
      // the request and response message types, and AddMethod takes a Method<TRequest, TResponse>
      // together with a handler over that same pair, so a type mismatch is rejected at build time.
      // Two descriptors with identical types, however, can be swapped without any error, and calls
      // would then silently reach the wrong handler. Here Empty, a message the handler reads
      // nothing from, leads to GetVersionResponse through GetVersion.
      serviceBinder.AddMethod(getVersionMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Empty, global::GetVersionResponse>(serviceImpl.GetVersion));
      // InitialiserFichier and InitialiserPersistanceMySystem each take their own request message
      // and answer with RetourAvecErreurProto, a response type shared by many registrations below.
      // Because that type is shared, only the descriptor field decides which handler receives a
      // given call.
      serviceBinder.AddMethod(initialiserFichierMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::InitialiserFichierRequest, global::RetourAvecErreurProto>(serviceImpl.InitialiserFichier));
      serviceBinder.AddMethod(initialiserPersistanceMySystemMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::InitialiserPersistanceMySystemRequest, global::RetourAvecErreurProto>(serviceImpl.InitialiserPersistanceMySystem));
      // This is the only ServerStreamingServerMethod in the list. Abonner receives the Empty
      // request, an IServerStreamWriter of CallBackResponsePersistanceMySystem and a
      // ServerCallContext. It may write any number of messages, and the stream ends when its
      // returned Task completes. The descriptor is named callBackPersistanceMySystemMethod while
      // the handler is Abonner, so this pairing cannot be inferred from the names.
      serviceBinder.AddMethod(callBackPersistanceMySystemMethod, serviceImpl == null ? null : new grpc::ServerStreamingServerMethod<global::Empty, global::CallBackResponsePersistanceMySystem>(serviceImpl.Abonner));
      // A field named after its message shape, such as retourAvecErreurFromEmptyMethod1, only
      // tells you that the request is Empty and the response is RetourAvecErreurProto; the numeric
      // suffix is what tells the fields apart. Number 1 goes to FinaliserFichier, 2 to
      // Deconnecter, 3 to BackUpGestionUtilisateurs, 4 to ViderCacheProjet, 5 to PurgeLog and 6 to
      // Ping. All six share the same types, so exchanging two suffixes still builds.
      serviceBinder.AddMethod(retourAvecErreurFromEmptyMethod1, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Empty, global::RetourAvecErreurProto>(serviceImpl.FinaliserFichier));
      // ChargerProjet needs a ChargerProjetRequest and answers with
      // RetourGroupePersistantBinaireProto. Whether a handler in this run takes Empty or a
      // dedicated request message is fixed by its descriptor, and a client must send exactly that
      // message type.
      serviceBinder.AddMethod(chargerProjetMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::ChargerProjetRequest, global::RetourGroupePersistantBinaireProto>(serviceImpl.ChargerProjet));
      // retourGroupeFromEmptyMethod1 through 9 all pair Empty with
      // RetourGroupePersistantBinaireProto. They go to 1 ChargerDossiersPublied, 2
      // ChargerNomsDiffusions, 3 ChargerTraductionsProjet, 4 ChargerServeursFTP, 5
      // ChargerIdentifiantConnexion, 6 ChargerProprietesOneDrives, 7 ChargerTokensOAuth, 8
      // ChargerDashboardIndex and 9 GetFichierConfigExport. Exchanging any two of these fields
      // would still build and would send each call to the other handler.
      serviceBinder.AddMethod(retourGroupeFromEmptyMethod1, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Empty, global::RetourGroupePersistantBinaireProto>(serviceImpl.ChargerDossiersPublied));
      serviceBinder.AddMethod(chargerConnexionMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::ChargerConnexionRequest, global::RetourGroupePersistantBinaireProto>(serviceImpl.ChargerConnexion));
      // ChargerDictionnaire answers with RetourListeGroupePersistantBinaireProto rather than the
      // single-group wrapper. Four registrations use that list type: this one, ChargerGroupes,
      // ListerFichiersServeur and ListerDossiersDashboards. A client moving between loaders must
      // therefore expect a different response message for these four.
      serviceBinder.AddMethod(chargerDictionnaireMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::ChargerDictionnaireRequest, global::RetourListeGroupePersistantBinaireProto>(serviceImpl.ChargerDictionnaire));
      serviceBinder.AddMethod(chargerModeleMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::ChargerModeleRequest, global::RetourGroupePersistantBinaireProto>(serviceImpl.ChargerModele));
      serviceBinder.AddMethod(chargerTableCorrespondanceMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::ChargerTableCorrespondanceRequest, global::RetourGroupePersistantBinaireProto>(serviceImpl.ChargerTableCorrespondance));
      // ChargerDiffusionMethod begins with a capital letter, as do EnregistrerDiffusionMethod,
      // SupprimerFichierSourceMethod and DeplacerDashboardMethod. These fields are referenced here
      // under exactly that spelling, so renaming any of them means changing its line in this
      // method too.
      serviceBinder.AddMethod(ChargerDiffusionMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::ChargerDiffusionRequest, global::RetourGroupePersistantBinaireProto>(serviceImpl.ChargerDiffusion));
      // ChargerNomsDiffusions takes Empty and uses the single-group response, through the second
      // of the shape-named Empty descriptors.
      serviceBinder.AddMethod(retourGroupeFromEmptyMethod2, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Empty, global::RetourGroupePersistantBinaireProto>(serviceImpl.ChargerNomsDiffusions));
      serviceBinder.AddMethod(chargerUtilisateurOuGroupeMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::ChargerUtilisateurOuGroupeRequest, global::RetourGroupePersistantBinaireProto>(serviceImpl.ChargerUtilisateurOuGroupe));
      serviceBinder.AddMethod(chargerGroupesMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::ChargerGroupesRequest, global::RetourListeGroupePersistantBinaireProto>(serviceImpl.ChargerGroupes));
      serviceBinder.AddMethod(chargerUtilisateursMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::ChargerUtilisateursRequest, global::RetourGroupePersistantBinaireProto>(serviceImpl.ChargerUtilisateurs));
      // ChargerLanguesInternationalisation takes Empty and has a response type of its own,
      // ChargerLanguesInternationalisationResponse, instead of one of the shared Retour wrappers.
      serviceBinder.AddMethod(languesInternationalisationMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Empty, global::ChargerLanguesInternationalisationResponse>(serviceImpl.ChargerLanguesInternationalisation));
      // ChargerTraductionProjet needs a request and returns one group. The next line,
      // ChargerTraductionsProjet, differs by one letter, takes Empty and uses a different
      // descriptor, so the two must not be confused when editing.
      serviceBinder.AddMethod(chargerTraductionProjetMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::ChargerTraductionProjetRequest, global::RetourGroupePersistantBinaireProto>(serviceImpl.ChargerTraductionProjet));
      serviceBinder.AddMethod(retourGroupeFromEmptyMethod3, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Empty, global::RetourGroupePersistantBinaireProto>(serviceImpl.ChargerTraductionsProjet));
      // From EnregistrerModelManagement down to EnregistrerTableCorrespondance, each handler takes
      // a request message named after it and answers with RetourAvecErreurProto. Their descriptors
      // differ only in name and request type.
      serviceBinder.AddMethod(enregistrerModelManagementMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::EnregistrerModelManagementRequest, global::RetourAvecErreurProto>(serviceImpl.EnregistrerModelManagement));
      serviceBinder.AddMethod(enregistrerProjectDictionnaireMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::EnregistrerProjectDictionnaireRequest, global::RetourAvecErreurProto>(serviceImpl.EnregistrerProjectDictionnaire));
      serviceBinder.AddMethod(enregistrerProjectInternationalisationMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::EnregistrerProjectInternationalisationRequest, global::RetourAvecErreurProto>(serviceImpl.EnregistrerProjectInternationalisation));
      serviceBinder.AddMethod(enregistrerProjectInfMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::EnregistrerProjectInfRequest, global::RetourAvecErreurProto>(serviceImpl.EnregistrerProjectInf));
      serviceBinder.AddMethod(enregistrerConnexionMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::EnregistrerConnexionRequest, global::RetourAvecErreurProto>(serviceImpl.EnregistrerConnexion));
      serviceBinder.AddMethod(enregistrerModeleMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::EnregistrerModeleRequest, global::RetourAvecErreurProto>(serviceImpl.EnregistrerModele));
      serviceBinder.AddMethod(enregistrerInfoETLModeleMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::EnregistrerInfoETLModeleRequest, global::RetourAvecErreurProto>(serviceImpl.EnregistrerInfoETLModele));
      serviceBinder.AddMethod(enregistrerUtilisateursMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::EnregistrerUtilisateursRequest, global::RetourAvecErreurProto>(serviceImpl.EnregistrerUtilisateurs));
      serviceBinder.AddMethod(enregistrerDossierMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::EnregistrerDossierRequest, global::RetourAvecErreurProto>(serviceImpl.EnregistrerDossier));
      serviceBinder.AddMethod(enregistrerTableCorrespondanceMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::EnregistrerTableCorrespondanceRequest, global::RetourAvecErreurProto>(serviceImpl.EnregistrerTableCorrespondance));
      // EnregistrerDiffusion, EnregistrerInfoExpeditionDiffusion, EnregistrerDossierDiffusion and
      // RenommerDiffusion each have their own request type. Their request types keep them from
      // being interchanged even though they share a response type.
      serviceBinder.AddMethod(EnregistrerDiffusionMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::EnregistrerDiffusionRequest, global::RetourAvecErreurProto>(serviceImpl.EnregistrerDiffusion));
      serviceBinder.AddMethod(enregistrerInfoExpeditionDiffusionMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::EnregistrerInfoExpeditionDiffusionRequest, global::RetourAvecErreurProto>(serviceImpl.EnregistrerInfoExpeditionDiffusion));
      serviceBinder.AddMethod(enregistrerDossierDiffusionMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::EnregistrerDossierDiffusionRequest, global::RetourAvecErreurProto>(serviceImpl.EnregistrerDossierDiffusion));
      serviceBinder.AddMethod(renommerDiffusionMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::RenommerDiffusionRequest, global::RetourAvecErreurProto>(serviceImpl.RenommerDiffusion));
      // The Supprimer handlers for Modele, Dossier, Connexion, Diffusion and TableCorrespondance
      // each take a dedicated request and answer with RetourAvecErreurProto.
      // AjouterTableCorrespondance and SupprimerFichierSource follow the same shape.
      serviceBinder.AddMethod(supprimerModeleMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::SupprimerModeleRequest, global::RetourAvecErreurProto>(serviceImpl.SupprimerModele));
      serviceBinder.AddMethod(supprimerDossierMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::SupprimerDossierRequest, global::RetourAvecErreurProto>(serviceImpl.SupprimerDossier));
      serviceBinder.AddMethod(supprimerConnexionMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::SupprimerConnexionRequest, global::RetourAvecErreurProto>(serviceImpl.SupprimerConnexion));
      serviceBinder.AddMethod(supprimerDiffusionMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::SupprimerDiffusionRequest, global::RetourAvecErreurProto>(serviceImpl.SupprimerDiffusion));
      serviceBinder.AddMethod(supprimerTableCorrespondanceMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::SupprimerTableCorrespondanceRequest, global::RetourAvecErreurProto>(serviceImpl.SupprimerTableCorrespondance));
      serviceBinder.AddMethod(ajouterTableCorrespondanceMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::AjouterTableCorrespondanceRequest, global::RetourAvecErreurProto>(serviceImpl.AjouterTableCorrespondance));
      serviceBinder.AddMethod(SupprimerFichierSourceMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::SupprimerFichierSourceRequest, global::RetourAvecErreurProto>(serviceImpl.SupprimerFichierSource));
      serviceBinder.AddMethod(retourGroupeFromEmptyMethod4, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Empty, global::RetourGroupePersistantBinaireProto>(serviceImpl.ChargerServeursFTP));
      serviceBinder.AddMethod(enregistrerServeursFTPMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::EnregistrerServeursFTPRequest, global::RetourAvecErreurProto>(serviceImpl.EnregistrerServeursFTP));
      serviceBinder.AddMethod(chargerEmailErreurParDefautMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::ChargerEmailErreurParDefautRequest, global::RetourGroupePersistantBinaireProto>(serviceImpl.ChargerEmailErreurParDefaut));
      serviceBinder.AddMethod(enregistrerEmailErreurParDefautMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::EnregistrerEmailErreurParDefautRequest, global::RetourAvecErreurProto>(serviceImpl.EnregistrerEmailErreurParDefaut));
      serviceBinder.AddMethod(retourGroupeFromEmptyMethod5, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Empty, global::RetourGroupePersistantBinaireProto>(serviceImpl.ChargerIdentifiantConnexion));
      serviceBinder.AddMethod(enregistrerIdentifiantConnexionMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::EnregistrerIdentifiantConnexionRequest, global::RetourAvecErreurProto>(serviceImpl.EnregistrerIdentifiantConnexion));
      serviceBinder.AddMethod(retourGroupeFromEmptyMethod6, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Empty, global::RetourGroupePersistantBinaireProto>(serviceImpl.ChargerProprietesOneDrives));
      serviceBinder.AddMethod(enregistrerProprietesOneDrivesMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::EnregistrerProprietesOneDrivesRequest, global::RetourAvecErreurProto>(serviceImpl.EnregistrerProprietesOneDrives));
      serviceBinder.AddMethod(retourGroupeFromEmptyMethod7, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Empty, global::RetourGroupePersistantBinaireProto>(serviceImpl.ChargerTokensOAuth));
      serviceBinder.AddMethod(enregistrerTokensOAuthMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::EnregistrerTokensOAuthRequest, global::RetourAvecErreurProto>(serviceImpl.EnregistrerTokensOAuth));
      // ChargerProprietesCenter answers with RetourStringProto, unlike the other loaders in this
      // run. Two registrations use that type; the other is DeplacerFichierSource.
      serviceBinder.AddMethod(retourStringFromEmptyMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Empty, global::RetourStringProto>(serviceImpl.ChargerProprietesCenter));
      serviceBinder.AddMethod(enregistrerProprietesCenterMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::EnregistrerProprietesCenterRequest, global::RetourAvecErreurProto>(serviceImpl.EnregistrerProprietesCenter));
      // Deconnecter is the second Empty to RetourAvecErreurProto registration.
      serviceBinder.AddMethod(retourAvecErreurFromEmptyMethod2, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Empty, global::RetourAvecErreurProto>(serviceImpl.Deconnecter));
      // RenommerModele, RenommerConnexion, RenommerDossier and RenommerTableCorrespondance each
      // take a request of their own, so their descriptors cannot be swapped without a build error.
      serviceBinder.AddMethod(renommerModeleMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::RenommerModeleRequest, global::RetourAvecErreurProto>(serviceImpl.RenommerModele));
      serviceBinder.AddMethod(renommerConnexionMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::RenommerConnexionRequest, global::RetourAvecErreurProto>(serviceImpl.RenommerConnexion));
      serviceBinder.AddMethod(renommerDossierMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::RenommerDossierRequest, global::RetourAvecErreurProto>(serviceImpl.RenommerDossier));
      serviceBinder.AddMethod(renommerTableCorrespondanceMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::RenommerTableCorrespondanceRequest, global::RetourAvecErreurProto>(serviceImpl.RenommerTableCorrespondance));
      // The jetonMethod fields all pair JetonProto with RetourAvecErreurProto, and their numbering
      // does not keep a fixed Verrouiller/Deverrouiller order. They go to 1
      // DeverrouillerTablesCorrespondances, 2 VerrouillerTablesCorrespondances, 3
      // DeverrouillerGestionETL, 4 VerrouillerGestionETL, 5 VerrouillerModelesPublied, 6
      // DeverrouillerModelesPublied, 7 VerrouillerEmailSiErreurMessenger and 8
      // DeverrouillerEmailSiErreurMessenger. Pairing a handler with the wrong number still builds.
      serviceBinder.AddMethod(jetonMethod1, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::JetonProto, global::RetourAvecErreurProto>(serviceImpl.DeverrouillerTablesCorrespondances));
      serviceBinder.AddMethod(jetonMethod2, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::JetonProto, global::RetourAvecErreurProto>(serviceImpl.VerrouillerTablesCorrespondances));
      // Each JetonProto pair comes with a query that takes Empty and has a response type of its
      // own. The four queries are IsTablesCorrespondancesVerrouilled here,
      // IsGestionETLVerrouilled, IsModelesPubliedVerrouilled and
      // IsEmailSiErreurMessengerVerrouilled.
      serviceBinder.AddMethod(tablesCorrespondancesVerrouilledMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Empty, global::IsTablesCorrespondancesVerrouilledResponse>(serviceImpl.IsTablesCorrespondancesVerrouilled));
      serviceBinder.AddMethod(jetonMethod3, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::JetonProto, global::RetourAvecErreurProto>(serviceImpl.DeverrouillerGestionETL));
      serviceBinder.AddMethod(jetonMethod4, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::JetonProto, global::RetourAvecErreurProto>(serviceImpl.VerrouillerGestionETL));
      serviceBinder.AddMethod(gestionETLVerrouilledMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Empty, global::IsGestionETLVerrouilledResponse>(serviceImpl.IsGestionETLVerrouilled));
      // The four EcrireLog handlers and ViderJournal each take a dedicated request and answer with
      // RetourAvecErreurProto.
      serviceBinder.AddMethod(ecrireLogExpeditionCSVMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::EcrireLogExpeditionCSVRequest, global::RetourAvecErreurProto>(serviceImpl.EcrireLogExpeditionCSV));
      serviceBinder.AddMethod(ecrireLogExpeditionErrorCSVMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::EcrireLogExpeditionErrorCSVRequest, global::RetourAvecErreurProto>(serviceImpl.EcrireLogExpeditionErrorCSV));
      serviceBinder.AddMethod(ecrireLogETLCSVMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::EcrireLogETLCSVRequest, global::RetourAvecErreurProto>(serviceImpl.EcrireLogETLCSV));
      serviceBinder.AddMethod(ecrireLogETLErrorCSVMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::EcrireLogETLErrorCSVRequest, global::RetourAvecErreurProto>(serviceImpl.EcrireLogETLErrorCSV));
      serviceBinder.AddMethod(viderJournalMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::ViderJournalRequest, global::RetourAvecErreurProto>(serviceImpl.ViderJournal));
      // GetHistoriqueLancementsFromLog and GethistoriqueLancementProgrammationFromLog share
      // RetourListeLogHistoriqueLancementProto but take different requests. The second uses a
      // lowercase h in its request type and handler name, while its descriptor field is
      // getHistoriqueLancementProgrammationMethod.
      serviceBinder.AddMethod(getHistoriqueLancementsMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::GetHistoriqueLancementsFromLogRequest, global::RetourListeLogHistoriqueLancementProto>(serviceImpl.GetHistoriqueLancementsFromLog));
      serviceBinder.AddMethod(getHistoriqueLancementProgrammationMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::GethistoriqueLancementProgrammationFromLogRequest, global::RetourListeLogHistoriqueLancementProto>(serviceImpl.GethistoriqueLancementProgrammationFromLog));
      // GetDetailsFromLog answers with RetourListeLogDetailProto. GetDetailErreursOfObjetFromLog,
      // registered through the shorter field getDetailErreursFromLogMethod, answers with
      // RetourListeLogDetailErreurProto.
      serviceBinder.AddMethod(getDetailsFromLogMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::GetDetailsFromLogRequest, global::RetourListeLogDetailProto>(serviceImpl.GetDetailsFromLog));
      serviceBinder.AddMethod(getDetailErreursFromLogMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::GetDetailErreursOfObjetFromLogRequest, global::RetourListeLogDetailErreurProto>(serviceImpl.GetDetailErreursOfObjetFromLog));
      // DeplacerFichierSource is the second registration answering with RetourStringProto.
      serviceBinder.AddMethod(deplacerFichierSourceMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::DeplacerFichierSourceRequest, global::RetourStringProto>(serviceImpl.DeplacerFichierSource));
      // The descriptor renomerDossierConfigurationMethod, the request
      // RenomerDossierConfigurationSourceModeleRequest and the handler
      // RenomerDossierConfigurationSourceModel all use different spellings, and the handler name
      // has no final e. The line must use exactly these identifiers.
      serviceBinder.AddMethod(renomerDossierConfigurationMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::RenomerDossierConfigurationSourceModeleRequest, global::RetourAvecErreurProto>(serviceImpl.RenomerDossierConfigurationSourceModel));
      // ExporterFichierSource and ImporterFichierSource take separate request types and share the
      // RetourAvecErreurProto response.
      serviceBinder.AddMethod(exporterFichierSourceMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::ExporterFichierSourceRequest, global::RetourAvecErreurProto>(serviceImpl.ExporterFichierSource));
      serviceBinder.AddMethod(importerFichierSourceMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::ImporterFichierSourceRequest, global::RetourAvecErreurProto>(serviceImpl.ImporterFichierSource));
      // The ETL run registers EnregistrerETL, EnregistrerETLExecution, ChargerETL,
      // RecupererNomsETLs, SupprimerETL and RenommerETL. Only ChargerETL answers with the group
      // wrapper.
      serviceBinder.AddMethod(enregistrerETLMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::EnregistrerETLRequest, global::RetourAvecErreurProto>(serviceImpl.EnregistrerETL));
      serviceBinder.AddMethod(enregistrerETLExecutionMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::EnregistrerETLExecutionRequest, global::RetourAvecErreurProto>(serviceImpl.EnregistrerETLExecution));
      serviceBinder.AddMethod(chargerETLMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::ChargerETLRequest, global::RetourGroupePersistantBinaireProto>(serviceImpl.ChargerETL));
      // RecupererNomsETLs takes Empty and has its own response type, RecupererNomsETLsResponse.
      serviceBinder.AddMethod(recupererNomsETLsMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Empty, global::RecupererNomsETLsResponse>(serviceImpl.RecupererNomsETLs));
      serviceBinder.AddMethod(supprimerETLMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::SupprimerETLRequest, global::RetourAvecErreurProto>(serviceImpl.SupprimerETL));
      serviceBinder.AddMethod(renommerETLMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::RenommerETLRequest, global::RetourAvecErreurProto>(serviceImpl.RenommerETL));
      // The Programmation run has the same six kinds of handler as the ETL run, in a different
      // order. Lookup uses each descriptor's full name, so the order of these calls does not
      // decide which handler a call reaches.
      serviceBinder.AddMethod(enregistrerProgrammationMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::EnregistrerProgrammationRequest, global::RetourAvecErreurProto>(serviceImpl.EnregistrerProgrammation));
      serviceBinder.AddMethod(enregistrerProgrammationExecutionMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::EnregistrerProgrammationExecutionRequest, global::RetourAvecErreurProto>(serviceImpl.EnregistrerProgrammationExecution));
      serviceBinder.AddMethod(renommerProgrammationMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::RenommerProgrammationRequest, global::RetourAvecErreurProto>(serviceImpl.RenommerProgrammation));
      serviceBinder.AddMethod(chargerProgrammationMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::ChargerProgrammationRequest, global::RetourGroupePersistantBinaireProto>(serviceImpl.ChargerProgrammation));
      serviceBinder.AddMethod(recupererNomsProgrammationsMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Empty, global::RecupererNomsProgrammationsResponse>(serviceImpl.RecupererNomsProgrammations));
      serviceBinder.AddMethod(supprimerProgrammationMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::SupprimerProgrammationRequest, global::RetourAvecErreurProto>(serviceImpl.SupprimerProgrammation));
      // AjouterItemProjet, VerrouillerItem, DeverrouillerItem and RenommerItem each take a
      // dedicated request. Unlike the JetonProto pairs, the Verrouiller and Deverrouiller calls
      // here cannot be swapped without a build error.
      serviceBinder.AddMethod(ajouterItemProjetMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::AjouterItemProjetRequest, global::RetourAvecErreurProto>(serviceImpl.AjouterItemProjet));
      serviceBinder.AddMethod(verrouillerItemMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::VerrouillerItemRequest, global::RetourAvecErreurProto>(serviceImpl.VerrouillerItem));
      serviceBinder.AddMethod(deverrouillerItemMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::DeverrouillerItemRequest, global::RetourAvecErreurProto>(serviceImpl.DeverrouillerItem));
      serviceBinder.AddMethod(renommerItemMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::RenommerItemRequest, global::RetourAvecErreurProto>(serviceImpl.RenommerItem));
      // GetItemsProjetVerrouilledCollaboratif takes Empty, while GetVerrouilleursCollaboratif
      // needs a request. Each has its own response type.
      serviceBinder.AddMethod(itemsProjetVerrouilledMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Empty, global::GetItemsProjetVerrouilledCollaboratifResponse>(serviceImpl.GetItemsProjetVerrouilledCollaboratif));
      serviceBinder.AddMethod(verrouilleursCollaboratifMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::GetVerrouilleursCollaboratifRequest, global::GetVerrouilleursCollaboratifResponse>(serviceImpl.GetVerrouilleursCollaboratif));
      serviceBinder.AddMethod(jetonMethod5, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::JetonProto, global::RetourAvecErreurProto>(serviceImpl.VerrouillerModelesPublied));
      serviceBinder.AddMethod(jetonMethod6, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::JetonProto, global::RetourAvecErreurProto>(serviceImpl.DeverrouillerModelesPublied));
      serviceBinder.AddMethod(modelesPubliedVerrouilledMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Empty, global::IsModelesPubliedVerrouilledResponse>(serviceImpl.IsModelesPubliedVerrouilled));
      // IsFichierExiste, IsCheminValide and IsConsoFichierExiste answer with
      // RetourAvecErreurProto, not RetourBoolProto, so a client cannot assume a bool response from
      // the Is prefix.
      serviceBinder.AddMethod(isFichierExisteMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::IsFichierExisteRequest, global::RetourAvecErreurProto>(serviceImpl.IsFichierExiste));
      serviceBinder.AddMethod(isCheminValideMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::IsCheminValideRequest, global::RetourAvecErreurProto>(serviceImpl.IsCheminValide));
      serviceBinder.AddMethod(isConsoFichierExisteMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::IsConsoFichierExisteRequest, global::RetourAvecErreurProto>(serviceImpl.IsConsoFichierExiste));
      // ListerFichiersServeur and ListerDossiersDashboards return the list wrapper
      // RetourListeGroupePersistantBinaireProto, each from its own request type.
      serviceBinder.AddMethod(listerFichiersServeurMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::ListerFichiersServeurRequest, global::RetourListeGroupePersistantBinaireProto>(serviceImpl.ListerFichiersServeur));
      serviceBinder.AddMethod(listerDossiersDashboardsMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::ListerDossiersDashboardsRequest, global::RetourListeGroupePersistantBinaireProto>(serviceImpl.ListerDossiersDashboards));
      // boolFromEmptyMethod1 goes to IsGestionUtilisateurPink and boolFromEmptyMethod2 to
      // GetIsAuditActived. Both pair Empty with RetourBoolProto, so they can be swapped at build
      // time without any error.
      serviceBinder.AddMethod(boolFromEmptyMethod1, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Empty, global::RetourBoolProto>(serviceImpl.IsGestionUtilisateurPink));
      // RetrouverAlertes has its own request and response types, while TesterAlerte answers with
      // RetourAvecErreurProto.
      serviceBinder.AddMethod(retrouverAlertesMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::RetrouverAlertesRequest, global::RetrouverAlertesResponse>(serviceImpl.RetrouverAlertes));
      serviceBinder.AddMethod(testerAlerteMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::TesterAlerteRequest, global::RetourAvecErreurProto>(serviceImpl.TesterAlerte));
      // GetVersionProjet is separate from GetVersion: it has its own descriptor and returns
      // GetVersionProjetResponse.
      serviceBinder.AddMethod(getVersionProjetMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Empty, global::GetVersionProjetResponse>(serviceImpl.GetVersionProjet));
      // CopierFichiersDonneesPourModeleFichier and AjouterDiffusionPersistanceMySystem use request
      // types whose names differ from their descriptor fields.
      serviceBinder.AddMethod(copierFichiersDonneesMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::CopierFichiersDonneesPourModeleFichierRequest, global::RetourAvecErreurProto>(serviceImpl.CopierFichiersDonneesPourModeleFichier));
      serviceBinder.AddMethod(ajouterDiffusionPersistanceMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::AjouterDiffusionPersistanceMySystemRequest, global::RetourAvecErreurProto>(serviceImpl.AjouterDiffusionPersistanceMySystem));
      // VerrouillerDiffusion, DeverrouillerDiffusion, VerrouillerDashboard and
      // DeverrouillerDashboard each take a dedicated request rather than JetonProto.
      serviceBinder.AddMethod(verrouillerDiffusionMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::VerrouillerDiffusionRequest, global::RetourAvecErreurProto>(serviceImpl.VerrouillerDiffusion));
      serviceBinder.AddMethod(deverrouillerDiffusionMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::DeverrouillerDiffusionRequest, global::RetourAvecErreurProto>(serviceImpl.DeverrouillerDiffusion));
      serviceBinder.AddMethod(verrouillerDashboardMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::VerrouillerDashboardRequest, global::RetourAvecErreurProto>(serviceImpl.VerrouillerDashboard));
      serviceBinder.AddMethod(deverrouillerDashboardMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::DeverrouillerDashboardRequest, global::RetourAvecErreurProto>(serviceImpl.DeverrouillerDashboard));
      // GetDiffusionsVerrouilled and GetDashboardsVerrouilled take Empty and each have their own
      // response type.
      serviceBinder.AddMethod(diffusionsVerrouilledMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Empty, global::GetDiffusionsVerrouilledResponse>(serviceImpl.GetDiffusionsVerrouilled));
      serviceBinder.AddMethod(dashboardsVerrouilledMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Empty, global::GetDashboardsVerrouilledResponse>(serviceImpl.GetDashboardsVerrouilled));
      // Despite the Async suffix, GetDashboardsModifiedAsync has the same shape as every unary
      // handler. It takes the request and a ServerCallContext and returns
      // Task<GetDashboardsModifiedResponse>.
      serviceBinder.AddMethod(dashboardsModifiedMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::GetDashboardsModifiedRequest, global::GetDashboardsModifiedResponse>(serviceImpl.GetDashboardsModifiedAsync));
      // NotifierServeurSMTP takes its own request and answers with RetourAvecErreurProto.
      serviceBinder.AddMethod(notifierServeurSMTPMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::NotifierServeurSMTPRequest, global::RetourAvecErreurProto>(serviceImpl.NotifierServeurSMTP));
      serviceBinder.AddMethod(jetonMethod7, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::JetonProto, global::RetourAvecErreurProto>(serviceImpl.VerrouillerEmailSiErreurMessenger));
      serviceBinder.AddMethod(jetonMethod8, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::JetonProto, global::RetourAvecErreurProto>(serviceImpl.DeverrouillerEmailSiErreurMessenger));
      serviceBinder.AddMethod(emailSiErreurMessengerVerrouilledMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Empty, global::IsEmailSiErreurMessengerVerrouilledResponse>(serviceImpl.IsEmailSiErreurMessengerVerrouilled));
      // LogUndoRedo takes a LogUndoRedoRequest and answers with RetourAvecErreurProto.
      serviceBinder.AddMethod(logUndoRedoMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::LogUndoRedoRequest, global::RetourAvecErreurProto>(serviceImpl.LogUndoRedo));
      // AjouterProgrammeToProgrammation and SupprimerProgrammeToProgrammation answer with
      // RetourBoolProto, whereas the other Programmation handlers answer with
      // RetourAvecErreurProto or the group wrapper.
      serviceBinder.AddMethod(ajouterProgrammeToProgrammationMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::AjouterProgrammeToProgrammationRequest, global::RetourBoolProto>(serviceImpl.AjouterProgrammeToProgrammation));
      serviceBinder.AddMethod(supprimerProgrammeToProgrammationMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::SupprimerProgrammeToProgrammationRequest, global::RetourBoolProto>(serviceImpl.SupprimerProgrammeToProgrammation));
      // The Dashboard run opens with ChargerDashboardIndex, the eighth Empty to group descriptor,
      // followed by ChargerDashboard, which needs a request.
      serviceBinder.AddMethod(retourGroupeFromEmptyMethod8, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Empty, global::RetourGroupePersistantBinaireProto>(serviceImpl.ChargerDashboardIndex));
      serviceBinder.AddMethod(chargerDashboardMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::ChargerDashboardRequest, global::RetourGroupePersistantBinaireProto>(serviceImpl.ChargerDashboard));
      // The descriptor enregistrerDashboardMethod is bound to a handler named
      // EnregistrerDashboardDistant, so the method name a client calls and the handler name
      // differ.
      serviceBinder.AddMethod(enregistrerDashboardMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::EnregistrerDashboardRequest, global::RetourAvecErreurProto>(serviceImpl.EnregistrerDashboardDistant));
      serviceBinder.AddMethod(enregistrerDashboardDossierMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::EnregistrerDashboardDossierRequest, global::RetourAvecErreurProto>(serviceImpl.EnregistrerDashboardDossier));
      // SupprimerDashboard and SupprimerDashboardDossier, RenommerDashboard, DeplacerDashboard and
      // DeplacerDossierDashboard, and MettreAJourIdDashboard each take a request of their own.
      serviceBinder.AddMethod(supprimerDashboardMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::SupprimerDashboardRequest, global::RetourAvecErreurProto>(serviceImpl.SupprimerDashboard));
      serviceBinder.AddMethod(supprimerDashboardDossierMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::SupprimerDashboardDossierRequest, global::RetourAvecErreurProto>(serviceImpl.SupprimerDashboardDossier));
      serviceBinder.AddMethod(renommerDashboardMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::RenommerDashboardRequest, global::RetourAvecErreurProto>(serviceImpl.RenommerDashboard));
      serviceBinder.AddMethod(DeplacerDashboardMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::DeplacerDashboardRequest, global::RetourAvecErreurProto>(serviceImpl.DeplacerDashboard));
      serviceBinder.AddMethod(deplacerDossierDashboardMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::DeplacerDossierDashboardRequest, global::RetourAvecErreurProto>(serviceImpl.DeplacerDossierDashboard));
      serviceBinder.AddMethod(mettreAJourIdDashboardMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::MettreAJourIdDashboardRequest, global::RetourAvecErreurProto>(serviceImpl.MettreAJourIdDashboard));
      // BackUpGestionUtilisateurs and ViderCacheProjet use Empty descriptors numbered 3 and 4.
      serviceBinder.AddMethod(retourAvecErreurFromEmptyMethod3, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Empty, global::RetourAvecErreurProto>(serviceImpl.BackUpGestionUtilisateurs));
      serviceBinder.AddMethod(retourAvecErreurFromEmptyMethod4, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Empty, global::RetourAvecErreurProto>(serviceImpl.ViderCacheProjet));
      // Four handlers share NomProjetProtoRequest through different descriptors.
      // ActualiserTokensConnexions is the only registration answering with
      // RetourAvecListErreurProto. VerifierObsolescenceElements and MiseAJourIdentifiantModele
      // share both request and response types, so nomProjetMethod1 and nomProjetMethod2 could be
      // swapped without a build error. GetModelsToUpdate answers with RetourBoolProto.
      serviceBinder.AddMethod(nomProjetListErreurMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::NomProjetProtoRequest, global::RetourAvecListErreurProto>(serviceImpl.ActualiserTokensConnexions));
      serviceBinder.AddMethod(nomProjetMethod1, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::NomProjetProtoRequest, global::RetourAvecErreurProto>(serviceImpl.VerifierObsolescenceElements));
      serviceBinder.AddMethod(nomProjetMethod2, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::NomProjetProtoRequest, global::RetourAvecErreurProto>(serviceImpl.MiseAJourIdentifiantModele));
      serviceBinder.AddMethod(nomProjetBoolMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::NomProjetProtoRequest, global::RetourBoolProto>(serviceImpl.GetModelsToUpdate));
      // GetFichierConfigExport uses retourGroupeFromEmptyMethod9, the last of the Empty to group
      // series.
      serviceBinder.AddMethod(retourGroupeFromEmptyMethod9, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Empty, global::RetourGroupePersistantBinaireProto>(serviceImpl.GetFichierConfigExport));
      // EnregistrerAttribut, ExporterFichierDiffused, ImporterFichierDiffused and ChargerAttribut
      // take dedicated requests, while RecupererNomsAttributs takes Empty and returns
      // RecupererNomsAttributsResponse.
      serviceBinder.AddMethod(enregistrerAttributMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::EnregistrerAttributRequest, global::RetourAvecErreurProto>(serviceImpl.EnregistrerAttribut));
      serviceBinder.AddMethod(exporterFichierDiffusedMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::ExporterFichierDiffusedRequest, global::RetourAvecErreurProto>(serviceImpl.ExporterFichierDiffused));
      serviceBinder.AddMethod(importerFichierDiffusedMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::ImporterFichierDiffusedRequest, global::RetourAvecErreurProto>(serviceImpl.ImporterFichierDiffused));
      serviceBinder.AddMethod(recupererNomsAttributsMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Empty, global::RecupererNomsAttributsResponse>(serviceImpl.RecupererNomsAttributs));
      serviceBinder.AddMethod(chargerAttributMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::ChargerAttributRequest, global::RetourGroupePersistantBinaireProto>(serviceImpl.ChargerAttribut));
      // Audit settings come as getter and setter pairs. GetIsAuditActived returns RetourBoolProto,
      // and GetAuditDureeConservationEnJours, through intFromEmptyMethod, is the only registration
      // returning RetourIntProto. Both setters answer with RetourAvecErreurProto.
      serviceBinder.AddMethod(boolFromEmptyMethod2, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Empty, global::RetourBoolProto>(serviceImpl.GetIsAuditActived));
      serviceBinder.AddMethod(setIsAuditActivedMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::SetIsAuditActivedRequest, global::RetourAvecErreurProto>(serviceImpl.SetIsAuditActived));
      serviceBinder.AddMethod(intFromEmptyMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Empty, global::RetourIntProto>(serviceImpl.GetAuditDureeConservationEnJours));
      serviceBinder.AddMethod(setAuditDureeConservationMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::SetAuditDureeConservationEnJoursRequest, global::RetourAvecErreurProto>(serviceImpl.SetAuditDureeConservationEnJours));
      // EnregistrerAuditChamp, EnregistrerAuditDiffusionProgrammation and
      // EnregistrerAuditDashboard each take their own request and answer with
      // RetourAvecErreurProto.
      serviceBinder.AddMethod(enregistrerAuditChampMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::EnregistrerAuditChampRequest, global::RetourAvecErreurProto>(serviceImpl.EnregistrerAuditChamp));
      serviceBinder.AddMethod(enregistrerAuditDiffusionProgrammationMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::EnregistrerAuditDiffusionProgrammationRequest, global::RetourAvecErreurProto>(serviceImpl.EnregistrerAuditDiffusionProgrammation));
      serviceBinder.AddMethod(enregistrerAuditDashboardMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::EnregistrerAuditDashboardRequest, global::RetourAvecErreurProto>(serviceImpl.EnregistrerAuditDashboard));
      // The three GetImpactEtDependance handlers each pair a dedicated Request type with a
      // matching Response type, with no shared wrapper.
      serviceBinder.AddMethod(impactItemsImpactedMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::GetImpactEtDependanceItemsImpactedRequest, global::GetImpactEtDependanceItemsImpactedResponse>(serviceImpl.GetImpactEtDependanceItemsImpacted));
      serviceBinder.AddMethod(impactDetailMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::GetImpactEtDependanceDetailRequest, global::GetImpactEtDependanceDetailResponse>(serviceImpl.GetImpactEtDependanceDetail));
      serviceBinder.AddMethod(impactModelesMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::GetImpactEtDependanceModelesRequest, global::GetImpactEtDependanceModelesResponse>(serviceImpl.GetImpactEtDependanceModeles));
      // PurgeLog and Ping use Empty descriptors numbered 5 and 6, the last two of that series.
      serviceBinder.AddMethod(retourAvecErreurFromEmptyMethod5, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Empty, global::RetourAvecErreurProto>(serviceImpl.PurgeLog));
      serviceBinder.AddMethod(retourAvecErreurFromEmptyMethod6, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Empty, global::RetourAvecErreurProto>(serviceImpl.Ping));
      // DeclarerFinImportExtension and DeclarerFinSuppressionExtension each take a dedicated
      // request.
      serviceBinder.AddMethod(declarerFinImportExtensionMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::DeclarerFinImportExtensionRequest, global::RetourAvecErreurProto>(serviceImpl.DeclarerFinImportExtension));
      serviceBinder.AddMethod(declarerFinSuppressionExtensionMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::DeclarerFinSuppressionExtensionRequest, global::RetourAvecErreurProto>(serviceImpl.DeclarerFinSuppressionExtension));
      // EnregistrerPalettesProjet takes EnregistrerPalettesProjetProtoRequest, whose name carries
      // Proto unlike most request types here.
      serviceBinder.AddMethod(enregistrerPalettesProjetMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::EnregistrerPalettesProjetProtoRequest, global::RetourAvecErreurProto>(serviceImpl.EnregistrerPalettesProjet));
      // ChargerPalettesProjet takes Empty and returns ChargerPalettesProjetResponse. This method
      // registers only the descriptors it lists, so a new RPC needs both its descriptor field and
      // a matching line here before the binder knows of it.
      serviceBinder.AddMethod(chargerPalettesProjetMethod, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Empty, global::ChargerPalettesProjetResponse>(serviceImpl.ChargerPalettesProjet));
    }

  }
}
#endregion
