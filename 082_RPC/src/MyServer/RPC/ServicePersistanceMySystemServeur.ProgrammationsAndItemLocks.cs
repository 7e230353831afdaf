using Grpc.Core;
using MyKernel.RPC.Client.Converters;
using MyKernel.BI.Classe;
using TelbeZa.RPC;
using MyPersistance.FW.Persistance.Classe;
using MyException.FW.Classe;
using MyTranslation.FW;
using GalroVik.FW.Helper;
using GalroVik.RPC.Server.Helper;
using MyServer.RPC;
using MyIdentity.Service.Converters;
using MyKernel.Server;
using MyPersistance.FW.Securite.Enumeration;

namespace MyServer.RPC
{
    public sealed partial class ServicePersistanceMySystemServeur : PersistanceMySystemService.PersistanceMySystemServiceBase
    {
        #region Programmation

        public override Task<RetourAvecErreurProto> EnregistrerProgrammation(EnregistrerProgrammationRequest request, ServerCallContext context)
        {
            try
            {
                GroupePersistantBinaire groupe = request.Groupe.ToGroupePersistantBinaire();
                Jeton jeton = request.Jeton.ToJeton();
                RetourAvecErreur resultat = PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context))
                                                        .GetPersistanceMySystemOuLevee()
                                                        .EnregistrerProgrammation(request.Nom,
                                                                                  request.Identifiant,
                                                                                  groupe,
                                                                                  request.TypeStockageFichier.ToEnum(),
                                                                                  request.IsAjout,
                                                                                  jeton,
                                                                                  request.NiveauHeritage);
                if (request.IsAjout)
                {
                    MyGrpcHelper.GetCleSession(context).VerrouillageCollaboratifMySystem.VerrouillerProgrammation(request.Nom, groupe, jeton);
                }
                else
                {
                    MyGrpcHelper.GetCleSession(context).VerrouillageCollaboratifMySystem.VerrouillerTous(request.Identifiant, groupe, jeton);
                }

                RetourAvecErreur result = Helper.VerrouillageCollaboratifHelper.GenererEventCollaboratifProgrammation(MyGrpcHelper.GetCleSession(context).GererProjets.NomProjet, request.Nom, request.Identifiant, groupe);

                if (!result.IsOperationReussie)
                {
                    return Task.FromResult(result.ToProto());
                }
                return Task.FromResult(resultat.ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur(ex).ToProto());
            }
        }

        public override Task<RetourAvecErreurProto> EnregistrerProgrammationExecution(EnregistrerProgrammationExecutionRequest request, ServerCallContext context)
        {
            try
            {
                GroupePersistantBinaire groupe = request.Groupe.ToGroupePersistantBinaire();

                return Task.FromResult(PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context))
                                                    .GetPersistanceMySystemOuLevee()
                                                    .EnregistrerProgrammationExecution(request.Nom, groupe)
                                                    .ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur(ex).ToProto());
            }
        }

        public override Task<RetourAvecErreurProto> RenommerProgrammation(RenommerProgrammationRequest request, ServerCallContext context)
        {
            try
            {
                RetourAvecErreur result = PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context))
                                                    .GetPersistanceMySystemOuLevee()
                                                    .RenommerProgrammation(request.AncienNom,
                                                                            request.NouveauNom,
                                                                            request.Identifiant);
                MyGrpcHelper.GetCleSession(context)
                            .GererProjets
                            .RenommerProgrammationDansTousLesProjets(MyGrpcHelper.GetCleSession(context).GererProjets.NomProjet,
                                                                     request.NouveauNom,
                                                                     request.Identifiant);

                return Task.FromResult(result.ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur(ex).ToProto());
            }
        }

        public override Task<RetourGroupePersistantBinaireProto> ChargerProgrammation(ChargerProgrammationRequest request, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context))
                                                    .GetPersistanceMySystemOuLevee()
                                                    .ChargerProgrammation(request.NomProgrammation, request.NiveauHeritage)
                                                    .ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur<GroupePersistantBinaire>(ex).ToProto());
            }
        }

        public override Task<RecupererNomsProgrammationsResponse> RecupererNomsProgrammations(Empty empty, ServerCallContext context)
        {
            try
            {
                RetourAvecErreur<List<string>> result = PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context))
                                                                    .GetPersistanceMySystemOuLevee()
                                                                    .RecupererNomsProgrammations();
                return Task.FromResult(new RecupererNomsProgrammationsResponse
                {
                    Retour = { result.Retour },
                    Erreur = RetourAvecErreur.OperationReussie.ToProto()
                });
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RecupererNomsProgrammationsResponse
                {
                    Erreur = new RetourAvecErreur(ex).ToProto()
                });
            }
        }

        public override Task<RetourAvecErreurProto> SupprimerProgrammation(SupprimerProgrammationRequest request, ServerCallContext context)
        {
            try
            {
                Jeton jeton = request.Jeton.ToJeton();
                RetourAvecErreur result = PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context))
                                                    .GetPersistanceMySystemOuLevee()
                                                    .SupprimerProgrammation(request.Nom, 
                                                                            request.Identifiant,
                                                                            jeton,
                                                                            request.NiveauHeritage);
                if (!result.IsOperationReussie)
                {
                    return Task.FromResult(result.ToProto());
                }
                MyGrpcHelper.GetCleSession(context).Projet.RetirerProgrammation(request.Identifiant, jeton);
                MyGrpcHelper.GetCleSession(context)
                            .GererProjets
                            .RetirerProgrammatioBDansTousLesProjets(MyGrpcHelper.GetCleSession(context).GererProjets.NomProjet,
                                                                    request.Identifiant);
                return Task.FromResult(result.ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur(ex).ToProto());
            }
        }

        #endregion

        #region Projet

        public override Task<RetourAvecErreurProto> AjouterItemProjet(AjouterItemProjetRequest request, ServerCallContext context)
        {
            try
            {
                GroupePersistantBinaire groupe = request.Groupe.ToGroupePersistantBinaire();
                GroupePersistantBinaire droit = request.Droit.ToGroupePersistantBinaire();
                Jeton jeton = request.Jeton.ToJeton();
                MyGrpcHelper.GetCleSession(context).Projet.AjouterItemProjet(request.Type.ToEnum(), request.IdItem, request.IdParent, jeton, groupe, droit);
                return Task.FromResult(RetourAvecErreur.OperationReussie.ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur(ex).ToProto());
            }
        }

        public override Task<RetourAvecErreurProto> VerrouillerItem(VerrouillerItemRequest request, ServerCallContext context)
        {
            try
            {
                Jeton jeton = request.Jeton.ToJeton();
                MyGrpcHelper.GetCleSession(context).VerrouillageCollaboratifTelbeZa.VerrouillerItemProjet(request.IdItem, jeton);
                return Task.FromResult(RetourAvecErreur.OperationReussie.ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur(ex).ToProto());
            }
        }

        public override Task<RetourAvecErreurProto> DeverrouillerItem(DeverrouillerItemRequest request, ServerCallContext context)
        {
            try
            {
                Jeton jeton = request.Jeton.ToJeton();
                MyGrpcHelper.GetCleSession(context).VerrouillageCollaboratifTelbeZa.DeverrouillerItemProjet(request.IdItem, jeton);
                return Task.FromResult(RetourAvecErreur.OperationReussie.ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur(ex).ToProto());
            }
        }

        public override Task<RetourAvecErreurProto> RenommerItem(RenommerItemRequest request, ServerCallContext context)
        {
            try
            {
                Jeton jeton = request.Jeton.ToJeton();
                MyGrpcHelper.GetCleSession(context).Projet.RenommerItem(request.IdItem, request.Nom, jeton);
                return Task.FromResult(RetourAvecErreur.OperationReussie.ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur(ex).ToProto());
            }
        }

        public override Task<GetItemsProjetVerrouilledCollaboratifResponse> GetItemsProjetVerrouilledCollaboratif(Empty empty, ServerCallContext context)
        {
            try
            {
                Dictionary<string, Jeton> result = MyGrpcHelper.GetCleSession(context).VerrouillageCollaboratifTelbeZa.GetItemsProjetVerrouilled();

                GetItemsProjetVerrouilledCollaboratifResponse getItemsProjetVerrouilledCollaboratifResponse = new();
                getItemsProjetVerrouilledCollaboratifResponse.Retour.Add(result.ToDictionary(x => x.Key, x => x.Value.ToProto()));
                getItemsProjetVerrouilledCollaboratifResponse.Erreur = RetourAvecErreur.OperationReussie.ToProto();
                return Task.FromResult(getItemsProjetVerrouilledCollaboratifResponse);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new GetItemsProjetVerrouilledCollaboratifResponse
                {
                    Erreur = new RetourAvecErreur(ex).ToProto()
                });
            }
        }

        public override Task<GetVerrouilleursCollaboratifResponse> GetVerrouilleursCollaboratif(GetVerrouilleursCollaboratifRequest request, ServerCallContext context)
        {
            try
            {
                List<Jeton> result = MyGrpcHelper.GetCleSession(context).VerrouillageCollaboratifTelbeZa.GetVerrouilleurs(request.NomProjet);
                return Task.FromResult(new GetVerrouilleursCollaboratifResponse
                {
                    ListeJeton = new ListJetonProto
                    {
                        Liste = { result.Select(x => x.ToProto()) }
                    },
                });
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new GetVerrouilleursCollaboratifResponse
                {
                    Erreur = new RetourAvecErreur(ex).ToProto()
                });
            }
        }

        #endregion

        #region Modeles Publiés

        public override Task<RetourAvecErreurProto> VerrouillerModelesPublied(JetonProto request, ServerCallContext context)
        {
            try
            {
                Jeton jeton = request.ToJeton();
                MyGrpcHelper.GetCleSession(context).VerrouillageCollaboratifTelbeZa.VerrouillerModelesPublied(jeton);
                return Task.FromResult(RetourAvecErreur.OperationReussie.ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur(ex).ToProto());
            }
        }

        public override Task<RetourAvecErreurProto> DeverrouillerModelesPublied(JetonProto request, ServerCallContext context)
        {
            try
            {
                Jeton jeton = request.ToJeton();
                MyGrpcHelper.GetCleSession(context).VerrouillageCollaboratifTelbeZa.DeverrouillerModelesPublied(jeton);
                return Task.FromResult(RetourAvecErreur.OperationReussie.ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur(ex).ToProto());
            }
        }

        public override Task<IsModelesPubliedVerrouilledResponse> IsModelesPubliedVerrouilled(Empty empty, ServerCallContext context)
        {
            try
            {
                Tuple<bool, Jeton?> result;
                result = MyGrpcHelper.GetCleSession(context).VerrouillageCollaboratifTelbeZa.IsModelesPubliedVerrouilled();

                IsModelesPubliedVerrouilledResponse isModelesPubliedVerrouilledResponse = new();
                isModelesPubliedVerrouilledResponse.Retour = new BoolJetonProto { Bool = result.Item1, Jeton = result.Item2?.ToProto() };
                isModelesPubliedVerrouilledResponse.Erreur = RetourAvecErreur.OperationReussie.ToProto();
                return Task.FromResult(isModelesPubliedVerrouilledResponse);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new IsModelesPubliedVerrouilledResponse
                {
                    Erreur = new RetourAvecErreur(ex).ToProto()
                });
            }
        }
        #endregion

        #region Utilitaires

        public override Task<RetourAvecErreurProto> IsFichierExiste(IsFichierExisteRequest request, ServerCallContext context)
        {
            try
            {
                GroupePersistantBinaire IdentifiantConnexion = request.GpIdentifiantConnexion.ToGroupePersistantBinaire();

                return Task.FromResult(PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context))
                                                    .GetPersistanceMySystemOuLevee()
                                                    .IsFichierExiste(request.Dossier,
                                                                    request.CheminFichier,
                                                                    request.Emplacement.ToEnum(),
                                                                    IdentifiantConnexion)
                                                    .ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur(false, string.Format(Traduction.rs_FichierNonAccessibleParServeur, request.CheminFichier)).ToProto());
            }
        }

        public override Task<RetourAvecErreurProto> IsCheminValide(IsCheminValideRequest request, ServerCallContext context)
        {
            try
            {
                GroupePersistantBinaire IdentifiantConnexion = request.GpIdentifiantConnexion.ToGroupePersistantBinaire();

                return Task.FromResult(PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context))
                                                    .GetPersistanceMySystemOuLevee()
                                                    .IsCheminValide(request.Chemin,
                                                                    IdentifiantConnexion)
                                                    .ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur(false, string.Format(Traduction.rs_DossierNonAccessibleParServeur, request.Chemin)).ToProto());
            }
        }

        public override Task<RetourAvecErreurProto> IsConsoFichierExiste(IsConsoFichierExisteRequest request, ServerCallContext context)
        {
            try
            {
                GroupePersistantBinaire IdentifiantConnexion = request.GpIdentifiantConnexion.ToGroupePersistantBinaire();

                return Task.FromResult(PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context))
                                                .GetPersistanceMySystemOuLevee()
                                                .IsConsoFichierExiste(request.Dossier,
                                                                    request.Masque,
                                                                    IdentifiantConnexion)
                                                .ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur(false, string.Format(Traduction.rs_DossierNonAccessibleParServeur, request.Dossier)).ToProto());
            }
        }

        public override Task<RetourListeGroupePersistantBinaireProto> ListerFichiersServeur(ListerFichiersServeurRequest request, ServerCallContext context)
        {
            try
            {
                GroupePersistantBinaire IdentifiantConnexion = request.GpIdentifiantConnexion.ToGroupePersistantBinaire();

                return Task.FromResult(PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context))
                                                .GetPersistanceMySystemOuLevee()
                                                .ListerFichiersServeur(
                                                    request.DossierServeur,
                                                    IdentifiantConnexion,
                                            request.CheminRelatif)
                                                .ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur<List<GroupePersistantBinaire>>(ex).ToProto());
            }
        }

        public override Task<RetourBoolProto> IsGestionUtilisateurPink(Empty empty, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context))
                                                .GetPersistanceMySystemOuLevee()
                                                .IsGestionUtilisateurPink()
                                                .ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur<bool>(ex).ToProto());
            }
        }

#if DOUBLON
        public override async Task<RetrouverAlertesResponse> RetrouverAlertes(RetrouverAlertesRequest request, ServerCallContext context)
        {
            try
            {
                GroupePersistantBinaire identifiantConnexion = request.Identifiant.ToGroupePersistantBinaire();
                Jeton UtilisateurProprietaire = request.Proprietaire.ToJeton();
                Jeton jeton = request.Jeton.ToJeton();
                ConditionPersistanceBinaire condition = request.Condition?.ToConditionPersistanceBinaire();
                RetourAvecErreurProto result = await PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context))
                                                                    .GetPersistanceMySystemOuLevee()
                                                                    .RetrouverAlertes(identifiantConnexion,
                                                                                        UtilisateurProprietaire,
                                                                                        jeton,
                                                                                        condition)
                                                                    .ToProtoAsync<List<GroupePersistantBinaire>>();
                return new RetrouverAlertesResponse
                {
                    Erreur = result
                };
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetrouverAlertesResponse
                {
                    Erreur = new RetourAvecErreur(ex).ToProto()
                };
            }
        }
#endif

        #endregion
    }
}
