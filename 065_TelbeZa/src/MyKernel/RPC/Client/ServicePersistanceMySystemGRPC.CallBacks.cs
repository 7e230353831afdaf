using GalroVik.FW.Helper;
using MyIdentity.BI;
using MyIdentity.BI.Jeton;
using MyIdentity.RPC.Client;
using MyIdentity.Service.Converters;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Modif;
using MyKernel.BI.DataTable.Classe;
using MyKernel.BI.Service.Persistance.Interface;
using MyKernel.BI.Service.Persistance.Interface.Callback;
using MyKernel.RPC.Client.Converters;
using MyPersistance.FW.Persistance.Classe;
using TelbeZa.RPC;
using System.ServiceModel;
using Grpc.Core;
using Grpc.Net.Client;
using MyException.FW.Classe;
using MyKernel.BI.BI;
using MyKernel.BI.BI.Classe.PontExcel;
using MyKernel.BI.BI.Habilitation.Dashboard;
using MyKernel.BI.BI.Script;
using MyKernel.BI.Classe;
using MyKernel.BI.DataTable;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CallBackResponsePersistanceMySystem = TelbeZa.RPC.CallBackResponsePersistanceMySystem;
#if ALIAS_MESSAGES_ABSENTS
using ContexteEnregistrementProto = TelbeZa.RPC.ContexteEnregistrementProto;
#endif
using Empty = TelbeZa.RPC.Empty;
#if ALIAS_MESSAGES_ABSENTS
using EnregistrerAdministrationRequest = TelbeZa.RPC.EnregistrerAdministrationRequest;
using EnregistrerItemRequest = TelbeZa.RPC.EnregistrerItemRequest;
using EnregistrerProgrammationRequest = TelbeZa.RPC.EnregistrerProgrammationRequest;
using EnregistrerProgrammationRequestProto = TelbeZa.RPC.EnregistrerProgrammationRequestProto;
using EnregistrerProgrammationResponseProto = TelbeZa.RPC.EnregistrerProgrammationResponseProto;
using EnregistrerProprietesCenterResponse = TelbeZa.RPC.EnregistrerProprietesCenterResponse;
using EnregistrerProprietesIdentifiantConnexionRequest = TelbeZa.RPC.EnregistrerProprietesIdentifiantConnexionRequest;
using EnregistrerProprietesOneDrivesResponse = TelbeZa.RPC.EnregistrerProprietesOneDrivesResponse;
using EnregistrerProprietesRequest = TelbeZa.RPC.EnregistrerProprietesRequest;
using EnregistrerServeurFTPResponse = TelbeZa.RPC.EnregistrerServeurFTPResponse;
using EnregistrerTokensOAuthResponse = TelbeZa.RPC.EnregistrerTokensOAuthResponse;
#endif
using Exception = System.Exception;
#if ALIAS_MESSAGES_ABSENTS
using FusionnerLogsRequest = TelbeZa.RPC.FusionnerLogsRequest;
using FusionnerLogsResponse = TelbeZa.RPC.FusionnerLogsResponse;
using FusionnerModeleRequest = TelbeZa.RPC.FusionnerModeleRequest;
using FusionnerModeleResponse = TelbeZa.RPC.FusionnerModeleResponse;
using GetDatasCallBackRequest = TelbeZa.RPC.GetDatasCallBackRequest;
using GetDatasCallBackResponse = TelbeZa.RPC.GetDatasCallBackResponse;
#endif
using GetDetailsFromLogRequest = TelbeZa.RPC.GetDetailsFromLogRequest;
#if ALIAS_MESSAGES_ABSENTS
using GetDetailsFromLogResponse = TelbeZa.RPC.GetDetailsFromLogResponse;
using GetDetailsFromLogResponseProto = TelbeZa.RPC.GetDetailsFromLogResponseProto;
using GetDictionnaireStatAttendueRequest = TelbeZa.RPC.GetDictionnaireStatAttendueRequest;
using GetDictionnaireStatAttendueResponse = TelbeZa.RPC.GetDictionnaireStatAttendueResponse;
using GetGroupeCorrespondancesRequest = TelbeZa.RPC.GetGroupeCorrespondancesRequest;
using GetGroupeCorrespondancesResponse = TelbeZa.RPC.GetGroupeCorrespondancesResponse;
using GetLogsRequest = TelbeZa.RPC.GetLogsRequest;
using GetLogsResponse = TelbeZa.RPC.GetLogsResponse;
using GetNodeRelationnellRequest = TelbeZa.RPC.GetNodeRelationnellRequest;
using GetNodeRelationnellResponse = TelbeZa.RPC.GetNodeRelationnellResponse;
using GetProgrammationStatRequest = TelbeZa.RPC.GetProgrammationStatRequest;
using GetProgrammationStatResponse = TelbeZa.RPC.GetProgrammationStatResponse;
using GetStatControlesRequest = TelbeZa.RPC.GetStatControlesRequest;
using GetStatControlesResponse = TelbeZa.RPC.GetStatControlesResponse;
using GetStatKPIRequest = TelbeZa.RPC.GetStatKPIRequest;
using GetStatKPIResponse = TelbeZa.RPC.GetStatKPIResponse;
using GetUtilisationCubeClientViewResponse = TelbeZa.RPC.GetUtilisationCubeClientViewResponse;
using GetVersionRequest = TelbeZa.RPC.GetVersionRequest;
using GetVersionResponse = TelbeZa.RPC.GetVersionResponse;
using IsUtilisateurOnLineRequest = TelbeZa.RPC.IsUtilisateurOnLineRequest;
using IsUtilisateurOnLineResponse = TelbeZa.RPC.IsUtilisateurOnLineResponse;
using NotifierServeurSMTPResponse = TelbeZa.RPC.NotifierServeurSMTPResponse;
using PostNotificationErreurProjetRequest = TelbeZa.RPC.PostNotificationErreurProjetRequest;
using PostNotificationErreurProjetResponse = TelbeZa.RPC.PostNotificationErreurProjetResponse;
using ProcessusProto = TelbeZa.RPC.ProcessusProto;
using RechercherCorrespondancesRequest = TelbeZa.RPC.RechercherCorrespondancesRequest;
using RechercherCorrespondancesResponse = TelbeZa.RPC.RechercherCorrespondancesResponse;
using ReinitialiserLogsRequest = TelbeZa.RPC.ReinitialiserLogsRequest;
using ReinitialiserLogsResponse = TelbeZa.RPC.ReinitialiserLogsResponse;
using RelierPontRequest = TelbeZa.RPC.RelierPontRequest;
using RelierPontResponse = TelbeZa.RPC.RelierPontResponse;
using RenseignerCampagneProjetRequest = TelbeZa.RPC.RenseignerCampagneProjetRequest;
using RenseignerCampagneProjetResponse = TelbeZa.RPC.RenseignerCampagneProjetResponse;
#endif
using RetourAvecErreurProto = TelbeZa.RPC.RetourAvecErreurProto;
#if ALIAS_MESSAGES_ABSENTS
using RetournerBookmarks = TelbeZa.RPC.RetournerBookmarks;
using RetournerRenseignementImportRequest = TelbeZa.RPC.RetournerRenseignementImportRequest;
using RetournerRenseignementImportResponse = TelbeZa.RPC.RetournerRenseignementImportResponse;
using RetournerVerrousModelesRequest = TelbeZa.RPC.RetournerVerrousModelesRequest;
using RetournerVerrousModelesResponse = TelbeZa.RPC.RetournerVerrousModelesResponse;
using RetournerVerrousTablesRequest = TelbeZa.RPC.RetournerVerrousTablesRequest;
using RetournerVerrousTablesResponse = TelbeZa.RPC.RetournerVerrousTablesResponse;
using RetrouverAlertesResponse = TelbeZa.RPC.RetrouverAlertesResponse;
using RetrouverComptageRequest = TelbeZa.RPC.RetrouverComptageRequest;
using RetrouverComptageResponse = TelbeZa.RPC.RetrouverComptageResponse;
using RetrouverCorrespondanceRequest = TelbeZa.RPC.RetrouverCorrespondanceRequest;
using RetrouverCorrespondanceResponse = TelbeZa.RPC.RetrouverCorrespondanceResponse;
using RetrouverDictionnaireRequest = TelbeZa.RPC.RetrouverDictionnaireRequest;
using RetrouverDictionnaireResponse = TelbeZa.RPC.RetrouverDictionnaireResponse;
using RetrouverDictionnaireTechniqueRequest = TelbeZa.RPC.RetrouverDictionnaireTechniqueRequest;
using RetrouverDictionnaireTechniqueResponse = TelbeZa.RPC.RetrouverDictionnaireTechniqueResponse;
using RetrouverIdClasseursRequest = TelbeZa.RPC.RetrouverIdClasseursRequest;
using RetrouverIdClasseursResponse = TelbeZa.RPC.RetrouverIdClasseursResponse;
using RetrouverIdDashboardsRequest = TelbeZa.RPC.RetrouverIdDashboardsRequest;
using RetrouverIdDashboardsResponse = TelbeZa.RPC.RetrouverIdDashboardsResponse;
using RetrouverIdProjetsRequest = TelbeZa.RPC.RetrouverIdProjetsRequest;
using RetrouverIdProjetsResponse = TelbeZa.RPC.RetrouverIdProjetsResponse;
using RetrouverIdReportsRequest = TelbeZa.RPC.RetrouverIdReportsRequest;
using RetrouverIdReportsResponse = TelbeZa.RPC.RetrouverIdReportsResponse;
using RetrouverListeHabilitationsRequest = TelbeZa.RPC.RetrouverListeHabilitationsRequest;
using RetrouverListeHabilitationsResponse = TelbeZa.RPC.RetrouverListeHabilitationsResponse;
using RetrouverMessageUtilisateurRequest = TelbeZa.RPC.RetrouverMessageUtilisateurRequest;
using RetrouverMessageUtilisateurResponse = TelbeZa.RPC.RetrouverMessageUtilisateurResponse;
using RetrouverModeleRequest = TelbeZa.RPC.RetrouverModeleRequest;
using RetrouverModeleResponse = TelbeZa.RPC.RetrouverModeleResponse;
using RetrouverModelesProjetRequest = TelbeZa.RPC.RetrouverModelesProjetRequest;
using RetrouverModelesProjetResponse = TelbeZa.RPC.RetrouverModelesProjetResponse;
using RetrouverObjetsProjetRequest = TelbeZa.RPC.RetrouverObjetsProjetRequest;
using RetrouverObjetsProjetResponse = TelbeZa.RPC.RetrouverObjetsProjetResponse;
using RetrouverProjetsEmailLoginRequest = TelbeZa.RPC.RetrouverProjetsEmailLoginRequest;
using RetrouverProjetsEmailLoginResponse = TelbeZa.RPC.RetrouverProjetsEmailLoginResponse;
using RetrouverProjetsManagerRequest = TelbeZa.RPC.RetrouverProjetsManagerRequest;
using RetrouverProjetsManagerResponse = TelbeZa.RPC.RetrouverProjetsManagerResponse;
using RetrouverProjetsVersionSuperieurRequest = TelbeZa.RPC.RetrouverProjetsVersionSuperieurRequest;
using RetrouverProjetsVersionSuperieurResponse = TelbeZa.RPC.RetrouverProjetsVersionSuperieurResponse;
using RetrouverScriptRequest = TelbeZa.RPC.RetrouverScriptRequest;
using RetrouverScriptResponse = TelbeZa.RPC.RetrouverScriptResponse;
using TestsAutomatiquesRequest = TelbeZa.RPC.TestsAutomatiquesRequest;
using TestsAutomatiquesResponse = TelbeZa.RPC.TestsAutomatiquesResponse;
using UnitsToMerge = TelbeZa.RPC.UnitsToMerge;
using VerifierMonitporingCampagnesProjetRequest = TelbeZa.RPC.VerifierMonitporingCampagnesProjetRequest;
using VerifierMonitporingCampagnesProjetResponse = TelbeZa.RPC.VerifierMonitporingCampagnesProjetResponse;
using VerifierSIRetoucheRequest = TelbeZa.RPC.VerifierSIRetoucheRequest;
using VerifierSIRetoucheResponse = TelbeZa.RPC.VerifierSIRetoucheResponse;
#endif
using GroupePersistantBinaire = MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire;
using MyKernel.RPC.Client.Facade.SIService.Facade;
using MyKernel.BI.BI.DataAlert;

namespace MyKernel.RPC.Client
{
    public sealed partial class ServicePersistanceMySystemGRPC : IPersistanceMySystemSimple, IAuthentificationConnection
    {
        
        /// <summary>
        /// Reads the server's notification stream until it ends, is cancelled or fails, and
        /// forwards each message to callBackHandler. Being async void, nothing can await it or see
        /// its exceptions, so every failure has to be handled inside, and the outer catch logs
        /// whatever escapes.
        /// </summary>
        private async void CallBackCycleListeGRPC()
        {
            // A new token source is made on every run, so a later call to cancel only reaches the
            // subscription opened here, not an earlier one.
            this.cancellationSource = new CancellationTokenSource();

            try
            {
                // The same token is given both to the call and to the read loop below, so
                // cancelling it ends the subscription and the reading together; the read then
                // throws an RpcException with status Cancelled.
                this.callBackStream = persistanceClient.Abonner(new Empty(), cancellationToken: this.cancellationSource.Token);

                try
                {
                    // Messages are handled one at a time in arrival order, and the next one is not
                    // read until the handler call for the current one has returned. An exception
                    // from a handler or a converter leaves the loop, skips the RpcException branch
                    // and goes straight to the logging catch, so OnFaulted is not called and
                    // resourceLease is not disposed on that path.
                    await foreach (var unused in callBackStream.ResponseStream.ReadAllAsync(this.cancellationSource.Token))
                    {
                        // Each message carries exactly one case of the RetourOneof; only the
                        // sub-message of that case is read, and it is converted to the domain
                        // types (ToJeton, ToGroupePersistantBinaire, ToObjet, ToEnum) before the
                        // handler is called.
                        switch (unused.RetourCase)
                        {
                            // The server may report a fault as an ordinary message; the stream
                            // keeps being read after it.
                            case CallBackResponsePersistanceMySystem.RetourOneofCase.OnFaulted:
                                callBackHandler.OnFaulted();

                                break;
                            case CallBackResponsePersistanceMySystem.RetourOneofCase.ModificationModeleManagement:
                                // Both the folders and the modifier's token are converted before
                                // the handler runs, so a failed conversion means the handler is
                                // not called at all for this message.
                                this.callBackHandler.CallBack_ModificationModeleManagement(unused.ModificationModeleManagement.Dossiers.ToGroupePersistantBinaire(), unused.ModificationModeleManagement.JetonModificateur.ToJeton());

                                break;
                            case CallBackResponsePersistanceMySystem.RetourOneofCase.AjouterItemProjet:
                                this.callBackHandler.CallBack_AjouterItemProjet(unused.AjouterItemProjet.Conteneur.ToObjet());

                                break;
                            case CallBackResponsePersistanceMySystem.RetourOneofCase.SupprimerItemProjet:
                                this.callBackHandler.CallBack_SupprimerItemProjet(unused.SupprimerItemProjet.Conteneur.ToObjet());

                                break;
                            case CallBackResponsePersistanceMySystem.RetourOneofCase.VerrouillerItem:
                                this.callBackHandler.CallBack_VerrouillerItem(unused.VerrouillerItem.IdItem, unused.VerrouillerItem.JetonModificateur.ToJeton());

                                break;
                            case CallBackResponsePersistanceMySystem.RetourOneofCase.DeverrouillerItem:
                                this.callBackHandler.CallBack_DeverrouillerItem(unused.DeverrouillerItem.IdItem, unused.DeverrouillerItem.JetonModificateur.ToJeton());

                                break;
                            case CallBackResponsePersistanceMySystem.RetourOneofCase.VerrouillerModelesPublied:
                                this.callBackHandler.CallBack_VerrouillerModelesPublied(unused.VerrouillerModelesPublied.JetonModificateur.ToJeton());

                                break;
                            case CallBackResponsePersistanceMySystem.RetourOneofCase.DeverrouillerModelesPublied:
                                this.callBackHandler.CallBack_DeverrouillerModelesPublied();

                                break;
                            case CallBackResponsePersistanceMySystem.RetourOneofCase.RenommerTableCorrespondance:
                                this.callBackHandler.CallBack_RenommerTableCorrespondance(unused.RenommerTableCorrespondance.AncienNom, unused.RenommerTableCorrespondance.NouveauNom);

                                break;
                            case CallBackResponsePersistanceMySystem.RetourOneofCase.SupprimerTableCorrespondance:
                                this.callBackHandler.CallBack_SupprimerTableCorrespondance(unused.SupprimerTableCorrespondance.NomTableCorresp);

                                break;
                            case CallBackResponsePersistanceMySystem.RetourOneofCase.AjouterTableCorrespondance:
                                this.callBackHandler.CallBack_AjouterTableCorrespondance(unused.AjouterTableCorrespondance.TableNom, unused.AjouterTableCorrespondance.Groupe.ToGroupePersistantBinaire());

                                break;
                            case CallBackResponsePersistanceMySystem.RetourOneofCase.EnregistrerTableCorrespondance:
                                this.callBackHandler.CallBack_EnregistrerTableCorrespondance(unused.EnregistrerTableCorrespondance.TableNom, unused.EnregistrerTableCorrespondance.Groupe.ToGroupePersistantBinaire());

                                break;
                            case CallBackResponsePersistanceMySystem.RetourOneofCase.DeverrouillerTablesCorrespondances:
                                this.callBackHandler.CallBack_DeverrouillerTablesCorrespondances(unused.DeverrouillerTablesCorrespondances.JetonModificateur.ToJeton());

                                break;
                            case CallBackResponsePersistanceMySystem.RetourOneofCase.VerrouillerTablesCorrespondances:
                                this.callBackHandler.CallBack_VerrouillerTablesCorrespondances(unused.VerrouillerTablesCorrespondances.JetonModificateur.ToJeton());

                                break;
                            case CallBackResponsePersistanceMySystem.RetourOneofCase.DeverrouillerGestionETL:
                                this.callBackHandler.CallBack_DeverrouillerGestionETL(unused.DeverrouillerGestionETL.JetonModificateur.ToJeton());

                                break;
                            case CallBackResponsePersistanceMySystem.RetourOneofCase.VerrouillerGestionETL:
                                this.callBackHandler.CallBack_VerrouillerGestionETL(unused.VerrouillerGestionETL.JetonModificateur.ToJeton());

                                break;
                            case CallBackResponsePersistanceMySystem.RetourOneofCase.EnregistrerItem:
                                // The rights group, token and save context are all converted here;
                                // the context goes through ToEnum, so the handler gets the domain
                                // enum rather than the proto value.
                                this.callBackHandler.CallBack_EnregistrerItem(unused.EnregistrerItem.IdItem, unused.EnregistrerItem.NouveauxDroits.ToGroupePersistantBinaire(), unused.EnregistrerItem.JetonModificateur.ToJeton(), unused.EnregistrerItem.ContexteEnregistrement.ToEnum());

                                break;
                            case CallBackResponsePersistanceMySystem.RetourOneofCase.RenommerItem:
                                this.callBackHandler.CallBack_RenommerItem(unused.RenommerItem.IdItem, unused.RenommerItem.Nom);

                                break;
                            case CallBackResponsePersistanceMySystem.RetourOneofCase.DemanderUtilisateurDeconnecter:
                                this.callBackHandler.CallBack_DemanderUtilisateurDeconnecter();

                                break;
                            case CallBackResponsePersistanceMySystem.RetourOneofCase.AjouterDiffusion:
                                this.callBackHandler.CallBack_AjouterDiffusion(unused.AjouterDiffusion.Conteneur.ToObjet());

                                break;
                            case CallBackResponsePersistanceMySystem.RetourOneofCase.SupprimerDiffusion:
                                this.callBackHandler.CallBack_SupprimerDiffusion(unused.SupprimerDiffusion.Conteneur.ToObjet());

                                break;
                            case CallBackResponsePersistanceMySystem.RetourOneofCase.VerrouillerDiffusion:
                                this.callBackHandler.CallBack_VerrouillerDiffusion(unused.VerrouillerDiffusion.IdDiffusion, unused.VerrouillerDiffusion.JetonModificateur.ToJeton());

                                break;
                            case CallBackResponsePersistanceMySystem.RetourOneofCase.DeverrouillerDiffusion:
                                this.callBackHandler.CallBack_DeverrouillerDiffusion(unused.DeverrouillerDiffusion.IdDiffusion, unused.DeverrouillerDiffusion.JetonModificateur.ToJeton());

                                break;
                            case CallBackResponsePersistanceMySystem.RetourOneofCase.EnregistrerDiffusion:
                                this.callBackHandler.CallBack_EnregistrerDiffusion(unused.EnregistrerDiffusion.IdDiffusion, unused.EnregistrerDiffusion.JetonModificateur.ToJeton());

                                break;
                            case CallBackResponsePersistanceMySystem.RetourOneofCase.RenommerDiffusion:
                                this.callBackHandler.CallBack_RenommerDiffusion(unused.RenommerDiffusion.IdDiffusion, unused.RenommerDiffusion.Nom);

                                break;
                            case CallBackResponsePersistanceMySystem.RetourOneofCase.AjouterProgrammation:
                                this.callBackHandler.CallBack_AjouterProgrammation(unused.AjouterProgrammation.Nom, unused.AjouterProgrammation.Groupe.ToGroupePersistantBinaire());

                                break;
                            case CallBackResponsePersistanceMySystem.RetourOneofCase.EnregistrerProgrammation:
                                this.callBackHandler.CallBack_EnregistrerProgrammation(unused.EnregistrerProgrammation.Identifiant, unused.EnregistrerProgrammation.Groupe.ToGroupePersistantBinaire(), unused.EnregistrerProgrammation.JetonModificateur.ToJeton());

                                break;
                            case CallBackResponsePersistanceMySystem.RetourOneofCase.SupprimerProgrammation:
                                this.callBackHandler.CallBack_SupprimerProgrammation(unused.SupprimerProgrammation.Identifiant);

                                break;
                            case CallBackResponsePersistanceMySystem.RetourOneofCase.NotifierServeurSMTP:
                                this.callBackHandler.CallBack_NotifierServeurSMTP(unused.NotifierServeurSMTP.Groupe.ToGroupePersistantBinaire());

                                break;
                            case CallBackResponsePersistanceMySystem.RetourOneofCase.EnregistrerServeursFTP:
                                this.callBackHandler.CallBack_EnregistrerServeursFTP(unused.EnregistrerServeursFTP.Groupe.ToGroupePersistantBinaire(), unused.EnregistrerServeursFTP.Jeton.ToJeton());

                                break;
                            case CallBackResponsePersistanceMySystem.RetourOneofCase.EnregistrerProprietesOneDrives:
                                this.callBackHandler.CallBack_EnregistrerProprietesOneDrives(unused.EnregistrerProprietesOneDrives.Groupe.ToGroupePersistantBinaire(), unused.EnregistrerProprietesOneDrives.Jeton.ToJeton());

                                break;
                            case CallBackResponsePersistanceMySystem.RetourOneofCase.EnregistrerTokensOAuth:
                                // Only the event itself is forwarded; any content of the
                                // EnregistrerTokensOAuth message is not passed on.
                                this.callBackHandler.CallBack_EnregistrerTokensOAuth();

                                break;
                            case CallBackResponsePersistanceMySystem.RetourOneofCase.EnregistrerProprietesCenter:
                                this.callBackHandler.CallBack_EnregistrerProprietesCenter(unused.EnregistrerProprietesCenter.CheminCenter);

                                break;
                            case CallBackResponsePersistanceMySystem.RetourOneofCase.EnregistrerProprietesIdentifiantConnexion:
                                this.callBackHandler.CallBack_EnregistrerProprietesIdentifiantConnexion(unused.EnregistrerProprietesIdentifiantConnexion.Groupe.ToGroupePersistantBinaire());

                                break;
                            case CallBackResponsePersistanceMySystem.RetourOneofCase.VerrouillerEmailSiErreurMessenger:
                                this.callBackHandler.CallBack_VerrouillerEmailSiErreurMessenger(unused.VerrouillerEmailSiErreurMessenger.Jeton.ToJeton());

                                break;
                            case CallBackResponsePersistanceMySystem.RetourOneofCase.DeverrouillerEmailSiErreurMessenger:
                                this.callBackHandler.CallBack_DeverrouillerEmailSiErreurMessenger();

                                break;
                            case CallBackResponsePersistanceMySystem.RetourOneofCase.EnregistrerEmailErreurParDefaut:
                                this.callBackHandler.CallBack_EnregistrerEmailErreurParDefaut(unused.EnregistrerEmailErreurParDefaut.Groupe.ToGroupePersistantBinaire());

                                break;
                            case CallBackResponsePersistanceMySystem.RetourOneofCase.IsUtilisateurVivant:
                                this.callBackHandler.CallBack_IsUtilisateurVivant();

                                break;
                            case CallBackResponsePersistanceMySystem.RetourOneofCase.ModifierProgrammation:
                                this.callBackHandler.CallBack_ModifierProgrammation(unused.ModifierProgrammation.NomProgrammation, unused.ModifierProgrammation.Jeton.ToJeton());

                                break;
                            case CallBackResponsePersistanceMySystem.RetourOneofCase.VerrouillerDashboard:
                                this.callBackHandler.CallBack_VerrouillerDashboard(unused.VerrouillerDashboard.IdDashboard, unused.VerrouillerDashboard.JetonModificateur.ToJeton());

                                break;
                            case CallBackResponsePersistanceMySystem.RetourOneofCase.DeverrouillerDashboard:
                                this.callBackHandler.CallBack_DeverrouillerDashboard(unused.DeverrouillerDashboard.IdDashboard, unused.DeverrouillerDashboard.JetonModificateur.ToJeton());

                                break;
                            case CallBackResponsePersistanceMySystem.RetourOneofCase.ProjetModified:
                                this.callBackHandler.CallBack_ProjetModified(unused.ProjetModified.NomProjet, unused.ProjetModified.OrigineModification.ToEnum(), unused.ProjetModified.JetonModificateur.ToJeton());

                                break;
                            // None means no case was set in the message; it is skipped without
                            // calling the handler and reading goes on.
                            case CallBackResponsePersistanceMySystem.RetourOneofCase.None:

                                break;
                            // A case with no branch here, for example one added to the proto
                            // later, throws; that exception is caught by the outer catch, logged,
                            // and ends the subscription.
                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                    }
                }
                catch (RpcException rpcEx)
                {
                    // The lease is released before the cancellation check, so it is disposed
                    // whether the stream was cancelled on purpose or failed. The null-conditional
                    // covers runs where no lease was set.
                    this.resourceLease?.Dispose();

                    if (rpcEx.StatusCode == StatusCode.Cancelled)
                    {
                        // Ne pas traiter cette exception
                        return;
                    }

                    // Only failures other than cancellation are reported to the handler, so
                    // stopping the subscription on purpose never shows up as a fault.
                    callBackHandler.OnFaulted();

                    // Rethrowing sends the exception to the outer catch so that it is logged after
                    // the handler has been told; the method then ends without subscribing again.
                    throw;
                }
            }
            catch (Exception ex)
            {
                // Last stop for every exception in this method: it is logged and swallowed,
                // because with async void an unhandled exception would not reach any caller.
                Journal.EcrireException(ex);
            }
        }

        #region VerrouillerDashboard (#137548)
#if DOUBLON
        /// <summary>
        /// Renvoi un retour sur le verrouillage d'un dashboard (#137548)
        /// </summary>
        /// <param name="idDashboard">Dashboard à verrouiller (#137548)</param>
        /// <param name="jetonModificateur">Jeton du modificateur, null si aucun modificateur (#137548)</param>
        /// <returns>Un retour sur le verrouillage d'un dashboard (#137548)</returns>
        public async Task<RetourAvecErreur> VerrouillerDashboardAsync(string idDashboard, Jeton jetonModificateur)
        {
            // A null jetonModificateur is documented as meaning no modifier; the request sends
            // whatever jeton.ToProto() gives for it. Errors come back inside the RetourAvecErreur,
            // not as exceptions, apart from transport errors from the gRPC call itself.
            RetourAvecErreurProto retour = await this.persistanceClient.VerrouillerDashboardAsync(new VerrouillerDashboardRequest { IdDashboard = idDashboard, Jeton = jetonModificateur.ToProto() });
            return retour.ToRetour();
        }
#endif
        #endregion //VerrouillerDashboard

        #region GetDetailsFromLog
#if DOUBLON
        /// <summary>
        /// Récupère le détail d'un log
        /// </summary>
        /// <param name="typeLog">Type du log</param>
        /// <param name="date">Date du log</param>
        /// <param name="idFilter">Identifiant servant de filtre</param>
        /// <param name="isProgrammation">Indique s'il s'agit d'une programmation</param>
        /// <returns>La liste des détails du log</returns>
        public async Task<RetourAvecErreur<List<LogDetail>>> GetDetailsFromLogAsync(EnumTypeLog typeLog, string date, string idFilter, bool isProgrammation)
        {
            // The date is passed as the string given, without parsing or checking here, so its
            // format is whatever the server expects.
            var reponse = await this.persistanceClient.GetDetailsFromLogAsync(new GetDetailsFromLogRequest { TypeLog = typeLog.ToProto(), Date = date, IdFilter = idFilter, IsProgrammation = isProgrammation });
            // Each proto detail is converted in the order received. An empty reply gives an empty
            // list rather than null, and the error part is converted separately, so a reply can
            // carry both details and an error.
            return new RetourAvecErreur<List<LogDetail>>(reponse.Retour.Select(logDetail => logDetail.ToLogDetail()).ToList(), reponse.Erreur.ToRetour());
        }
#endif
        #endregion //GetDetailsFromLog

        #region EnregistrerPalettesProjet
        /// <summary>
        /// Enregistre les palettes et le thème du projet
        /// </summary>
        /// <param name="palettesManager">Groupe des palettes</param>
        /// <param name="themeProjet">Groupe du thème du projet</param>
        /// <param name="jeton">Jeton du modificateur</param>
        /// <returns>Un retour sur l'enregistrement</returns>
        public async Task<RetourAvecErreur> EnregistrerPalettesProjetAsync(GroupePersistantBinaire palettesManager, GroupePersistantBinaire themeProjet, Jeton jeton)
        {
            // The palettes, the theme and the modifier's token are sent in a single request, so
            // the server gets them together and returns one result for the whole save.
            RetourAvecErreurProto retour = await this.persistanceClient.EnregistrerPalettesProjetAsync(new EnregistrerPalettesProjetProtoRequest { PalettesManager = palettesManager.ToProto(), ThemeProjet = themeProjet.ToProto(), JetonModificateur = jeton.ToProto() });
            return retour.ToRetour();
        }
        #endregion //EnregistrerPalettesProjet
    }
}
