using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.RPC.Server.Helper;
using Google.Protobuf.Collections;
using Grpc.Core;
using VelmeRex.Engine;
using MyCore.FW.Service;
using MyException.FW.Classe;
using GalroVik.FW.Interface;
using MyIdentity.BI.MyEditeur;
using MyIdentity.RPC.Server;
using MyIdentity.Service.Converters;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Persistance.Fabrique;
using MyKernel.BI.Service.Persistance;
using MyKernel.RPC.Client.Converters;
using MyPersistance.FW.Persistance.Classe;
using TelbeZa.RPC;
using MyServer.Service;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using ProduitLogiciel = MyIdentity.BI.MyEditeur.MyEnum.EnumProduit;
using TypeStockageMySystem = MyKernel.BI.Persistance.MyEnum.EnumTypeStockageFichier;
using CheminDossierPourPersistance = string;
using FichierOuDossierOuVide = bool;

namespace MyServer.RPC
{
    public sealed partial class ServicePersistanceMySystemServeur : PersistanceMySystemService.PersistanceMySystemServiceBase
    {
        public ServicePersistanceMySystemServeur()
            : base()
        {
        }

        public override Task<RetourAvecErreurProto> InitialiserPersistanceMySystem(InitialiserPersistanceMySystemRequest request, ServerCallContext context)
        {
            try
            {
                Jeton jetonCourant = request.Jeton.ToJeton();
                ConfigurationMySystemLocal configuration = ServiceProjetsServeur.Singleton.Configurations.GetByNomProjet(jetonCourant.NomProjet);
                if (configuration == null)
                {
                    return Task.FromResult(new RetourAvecErreur(false, string.Format(Traduction.rs_Projet0Introuvable, jetonCourant.NomProjet), null, false, null).ToProto());
                }

                ServicePersistanceMySystemFichierBase servicePersistance = FabriquePersistanceMySystem.Fabriquer(configuration);
                servicePersistance.Initialiser(jetonCourant);
                MyKernel.BI.Service.Log.FabriquePersistanceLog.Fabriquer().VerifierEtatBase(configuration.CheminMySystem);

                CleSession cleSession = MyGrpcHelper.GetCleSession(context);
                RetourAvecErreur retour = PersistanceSessionRegistry.EnregistrerSession(cleSession, jetonCourant, configuration, servicePersistance, null);

                return Task.FromResult(retour.ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur(ex, true, null).ToProto());
            }
        }

        public override Task<RetourAvecErreurProto> Ping(Empty request, ServerCallContext context)
        {
            CleSession cleSession = MyGrpcHelper.GetCleSession(context);

            return Task.FromResult(PersistanceSessionRegistry.Ping(cleSession).ToProto());
        }

        private static CallBackPersistanceHandler GetSessionService(CleSession cleSession)
        {
            return PersistanceSessionRegistry.GetCallBackHandler(cleSession);
        }

        public override async Task Abonner(Empty empty, IServerStreamWriter<CallBackResponsePersistanceMySystem> responseStream, ServerCallContext context)
        {
            // Je recherche la CleSession correspondant à la session
            CleSession cleSession = MyGrpcHelper.GetCleSession(context);
            PersistanceSessionRegistry.EnregistrerSession(cleSession, null, null, null, responseStream);
            try
            {
                await Task.Delay(System.Threading.Timeout.Infinite, context.CancellationToken);
            }
            catch (OperationCanceledException)
            {
            }
        }

        public override Task<GetVersionResponse> GetVersion(Empty empty, ServerCallContext context)
        {
            return Task.FromResult(new GetVersionResponse() { InfoVersion = Editeur.VersionComplete });
        }

        public override Task<RetourAvecErreurProto> InitialiserFichier(InitialiserFichierRequest request, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee().InitialiserFichier(request.Fichier, request.IsLecture).ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur(ex, true, null).ToProto());
            }
        }

        public override Task<RetourAvecErreurProto> FinaliserFichier(Empty empty, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee().FinaliserFichier().ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur(ex, true, null).ToProto());
            }
        }

        public override Task<RetourGroupePersistantBinaireProto> ChargerProjet(ChargerProjetRequest request, ServerCallContext context)
        {
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();

            try
            {
                ServicePersistanceMySystemFichierBase persistanceMySystem = PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee();
                ProduitLogiciel produit = request.Produit.ToEnum();
                bool isChargerModele = request.IsChargerModele;
                RetourAvecErreur<GroupePersistantBinaire> retour = persistanceMySystem.ChargerProjet(produit, isChargerModele);

                return Task.FromResult(retour.ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur<GroupePersistantBinaire>(ex, true, null).ToProto());
            }
            finally
            {
                stopwatch.Stop();
                EnumLogHelper.Ecrire(EnumJournalDiagnostic.Performance, () => "ChargerTable - Durée = " + stopwatch.Elapsed.ToString("h\\:mm\\:ss\\.fff"));
            }
        }

        public override Task<RetourGroupePersistantBinaireProto> ChargerDossiersPublied(Empty empty, ServerCallContext context)
        {
            try
            {
                ServicePersistanceMySystemFichierBase persistanceMySystem = PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee();
                RetourAvecErreur<GroupePersistantBinaire> retour = persistanceMySystem.ChargerDossiersPublied();

                return Task.FromResult(retour.ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur<GroupePersistantBinaire>(ex, true, null).ToProto());
            }
        }

        public override Task<RetourGroupePersistantBinaireProto> ChargerConnexion(ChargerConnexionRequest request, ServerCallContext context)
        {
            try
            {
                ServicePersistanceMySystemFichierBase persistanceMySystem = PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee();
                CheminDossierPourPersistance chemin = request.CheminEtNom.Chemin;
                string nom = request.CheminEtNom.Nom;
                bool isConnexionDatabase = request.IsConnexionDatabase;
                bool isLoadTable = request.IsLoadTable;
                RetourAvecErreur<GroupePersistantBinaire> retour = persistanceMySystem.ChargerConnexion(chemin, nom, isConnexionDatabase, isLoadTable);

                return Task.FromResult(retour.ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur<GroupePersistantBinaire>(ex, true, null).ToProto());
            }
        }

        public RetourAvecErreur<GroupePersistantBinaire> ChargerDossierGray(string pathDossier, string nom)
        {
            try
            {
                throw new NotImplementedException(Traduction.rs_ExecutionSurLeServeur);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<GroupePersistantBinaire>(ex, true, null);
            }
        }

        public override Task<RetourListeGroupePersistantBinaireProto> ChargerDictionnaire(ChargerDictionnaireRequest request, ServerCallContext context)
        {
            try
            {
                ServicePersistanceMySystemFichierBase persistanceMySystem = PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee();
                CheminDossierPourPersistance chemin = request.CheminEtNom.Chemin;
                string nom = request.CheminEtNom.Nom;
                RetourAvecErreur<List<GroupePersistantBinaire>> retour = persistanceMySystem.ChargerDictionnaire(chemin, nom);

                return Task.FromResult(retour.ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur<List<GroupePersistantBinaire>>(ex, true, null).ToProto());
            }
        }

        public override Task<RetourGroupePersistantBinaireProto> ChargerModele(ChargerModeleRequest request, ServerCallContext context)
        {
            try
            {
                ServicePersistanceMySystemFichierBase persistanceMySystem = PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee();
                CheminDossierPourPersistance chemin = request.CheminEtNom.Chemin;
                string nom = request.CheminEtNom.Nom;
                var niveauHeritage = request.NiveauHeritage;

                RetourAvecErreur<GroupePersistantBinaire> retour = persistanceMySystem.ChargerModele(chemin, nom, niveauHeritage);

                return Task.FromResult(retour.ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur<GroupePersistantBinaire>(ex, true, null).ToProto());
            }
        }

        public override Task<RetourGroupePersistantBinaireProto> ChargerTableCorrespondance(ChargerTableCorrespondanceRequest request, ServerCallContext context)
        {
            try
            {
                ServicePersistanceMySystemFichierBase persistanceMySystem = PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee();
                string nomTable = request.NomTable;
                string dernierecleACharger = request.DernierecleACharger;
                RetourAvecErreur<GroupePersistantBinaire> retour = persistanceMySystem.ChargerTableCorrespondance(nomTable, dernierecleACharger);

                return Task.FromResult(retour.ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur<GroupePersistantBinaire>(ex, true, null).ToProto());
            }
        }

        public override Task<RetourGroupePersistantBinaireProto> ChargerDiffusion(ChargerDiffusionRequest request, ServerCallContext context)
        {
            try
            {
                ServicePersistanceMySystemFichierBase persistanceMySystem = PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee();
                string nomDiffusion = request.NomDiffusion;
                string nomDossier = request.NomDossier;
                var niveauHeritage = request.NiveauHeritage;

                RetourAvecErreur<GroupePersistantBinaire> retour = persistanceMySystem.ChargerDiffusion(nomDiffusion, nomDossier, niveauHeritage);

                return Task.FromResult(retour.ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur<GroupePersistantBinaire>(ex, true, null).ToProto());
            }
        }

        public RetourAvecErreur<GroupePersistantBinaire> ChargerDiffusionGray(string cheminDiffusion)
        {
            try
            {
                throw new NotImplementedException(Traduction.rs_ExecutionSurLeServeur);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<GroupePersistantBinaire>(ex, true, null);
            }
        }

        public override Task<RetourGroupePersistantBinaireProto> ChargerNomsDiffusions(Empty empty, ServerCallContext context)
        {
            try
            {
                ServicePersistanceMySystemFichierBase persistanceMySystem = PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee();
                RetourAvecErreur<GroupePersistantBinaire> retour = persistanceMySystem.ChargerNomsDiffusions();

                return Task.FromResult(retour.ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur<GroupePersistantBinaire>(ex, true, null).ToProto());
            }
        }

        public override Task<RetourGroupePersistantBinaireProto> ChargerUtilisateurOuGroupe(ChargerUtilisateurOuGroupeRequest request, ServerCallContext context)
        {
            try
            {
                ServicePersistanceMySystemFichierBase persistanceMySystem = PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee();
                string loginOuId = request.LoginOuId;
                bool isFusionnerFiltre = request.IsFusionnerFiltre;
                bool isGray = request.IsGray;
                bool isRetrouverViaLogin = request.IsRetrouverViaLogin;
                bool isChargerQueUtilisateur = request.IsChargerQueUtilisateur;

                RetourAvecErreur<GroupePersistantBinaire> retour = persistanceMySystem.ChargerUtilisateurOuGroupe(loginOuId, isFusionnerFiltre, isGray, isRetrouverViaLogin, isChargerQueUtilisateur);

                return Task.FromResult(retour.ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur<GroupePersistantBinaire>(ex, true, null).ToProto());
            }
        }

        public override Task<RetourListeGroupePersistantBinaireProto> ChargerGroupes(ChargerGroupesRequest request, ServerCallContext context)
        {
            try
            {
                ServicePersistanceMySystemFichierBase persistanceMySystem = PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee();
                List<string> listeIdUtilisateur = request.ListeIdUtilisateur.ToList();
                List<string> listeIdGroupe = request.ListeIdGroupe.ToList();
                bool isXML = request.IsXML;
                RetourAvecErreur<List<GroupePersistantBinaire>> retour = persistanceMySystem.ChargerGroupes(listeIdUtilisateur, listeIdGroupe, isXML);
                return Task.FromResult(retour.ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur<List<GroupePersistantBinaire>>(ex, true, null).ToProto());
            }
        }

        public override Task<RetourGroupePersistantBinaireProto> ChargerUtilisateurs(ChargerUtilisateursRequest request, ServerCallContext context)
        {
            try
            {
                ServicePersistanceMySystemFichierBase persistanceMySystem = PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee();
                FichierOuDossierOuVide fichierXml = request.FichierXml;
                RetourAvecErreur<GroupePersistantBinaire> retour = persistanceMySystem.ChargerUtilisateurs(fichierXml);

                return Task.FromResult(retour.ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur<GroupePersistantBinaire>(ex, true, null).ToProto());
            }
        }

        public override Task<ChargerLanguesInternationalisationResponse> ChargerLanguesInternationalisation(Empty empty, ServerCallContext context)
        {
            try
            {
                ServicePersistanceMySystemFichierBase persistanceMySystem = PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee();
                RetourAvecErreur<Dictionary<string, string>> retour = persistanceMySystem.ChargerLanguesInternationalisation();
                ChargerLanguesInternationalisationResponse response = new ChargerLanguesInternationalisationResponse();
                response.Retour.Add(retour.Retour);
                response.Erreur = retour.ToProto();
                return Task.FromResult(response);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new ChargerLanguesInternationalisationResponse() { Erreur = new RetourAvecErreur<Dictionary<string, string>>(ex, true, null).ToProto() });
            }
        }

        public override Task<RetourGroupePersistantBinaireProto> ChargerTraductionProjet(ChargerTraductionProjetRequest request, ServerCallContext context)
        {
            try
            {
                ServicePersistanceMySystemFichierBase persistanceMySystem = PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee();
                string identifiantLangue = request.IdentifiantLangue;
                RetourAvecErreur<GroupePersistantBinaire> retour = persistanceMySystem.ChargerTraductionProjet(identifiantLangue);

                return Task.FromResult(retour.ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur<GroupePersistantBinaire>(ex, true, null).ToProto());
            }
        }

        public override Task<RetourGroupePersistantBinaireProto> ChargerTraductionsProjet(Empty empty, ServerCallContext context)
        {
            try
            {
                ServicePersistanceMySystemFichierBase persistanceMySystem = PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee();
                RetourAvecErreur<GroupePersistantBinaire> retour = persistanceMySystem.ChargerTraductionsProjet();

                return Task.FromResult(retour.ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur<GroupePersistantBinaire>(ex, true, null).ToProto());
            }
        }

#if HORS_BUILD
        public override Task<RetourAvecErreurProto> EnregistrerModelManagement(EnregistrerModelManagementRequest request, ServerCallContext context)
        {
            try
            {
                ServicePersistanceMySystemFichierBase persistanceMySystem = PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee();
                List<GroupePersistantBinaire> listeModele = request.ListeGroupe.ToListeGroupePersistantBinaire();
                Jeton jeton = request.Jeton.ToJeton();
                TypeStockageMySystem enumTypeStockageMySystem = request.EnumTypeStockageMySystem.ToEnum();
                RetourAvecErreur retour = persistanceMySystem.EnregistrerModelManagement(listeModele, enumTypeStockageMySystem, jeton);

                if (retour.IsOperationReussie)
                {
                    GroupePersistantList listeAEnregistrer = new GroupePersistantList(GalroVik.Libelles.rs_ChargerModele, listeModele.Count);
                    listeAEnregistrer.AddRange(listeModele.Select(p => new GroupePersistantDico(p)));
                    PersistanceSessionRegistry.EcrireHistorique(listeAEnregistrer, jeton);
                    PersistanceSessionRegistry.ReinitialiserAuditeurDonnee(jeton);
                }

                return Task.FromResult(retour.ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur(ex, true, null).ToProto());
            }
        }
#endif

        public override Task<RetourAvecErreurProto> EnregistrerProjectDictionnaire(EnregistrerProjectDictionnaireRequest request, ServerCallContext context)
        {
            try
            {
                ServicePersistanceMySystemFichierBase persistanceMySystem = PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee();
                GroupePersistantBinaire groupeDictionnaire = request.Groupe.ToGroupePersistantBinaire();
                TypeStockageMySystem enumTypeStockageMySystem = request.EnumTypeStockageMySystem.ToEnum();
                RetourAvecErreur retour = persistanceMySystem.EnregistrerProjectDictionnaire(groupeDictionnaire, enumTypeStockageMySystem);

                return Task.FromResult(retour.ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur(ex, true, null).ToProto());
            }
        }

        public override Task<RetourAvecErreurProto> EnregistrerProjectInternationalisation(EnregistrerProjectInternationalisationRequest request, ServerCallContext context)
        {
            try
            {
                ServicePersistanceMySystemFichierBase persistanceMySystem = PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee();
                GroupePersistantBinaire GroupeteInternationalisation = request.Groupe.ToGroupePersistantBinaire();
                RetourAvecErreur retour = persistanceMySystem.EnregistrerProjectInternationalisation(GroupeteInternationalisation);

                return Task.FromResult(retour.ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur(ex, true, null).ToProto());
            }
        }
    }

}
