using GalroVik.RPC.Server.Helper;
using MyIdentity.Service.Converters;
using Grpc.Core;
using TelbeZa.RPC;
using MyException.FW.Classe;
using MyKernel.BI.Classe;
using GalroVik.FW.Helper;
using MyKernel.BI.Service.Persistance;
using MyPersistance.FW.Persistance.Classe;
using MyServer.Service;
using VelmeRex.BI.Classe;
using MyCore.FW.Helper;
using MyKernel.BI.BI.Classe;
namespace MyServer.RPC;

public sealed partial class ServicePersistanceMySystemServeur : TelbeZa.RPC.PersistanceMySystemService.PersistanceMySystemServiceBase
{
    /// <summary>
    /// Méthode qui permet d'obtenir la liste des dashboards verrouillés
    /// A ne pas confondre avec le dashboard modifié "Modified"
    /// </summary>
    public override Task<GetDashboardsVerrouilledResponse> GetDashboardsVerrouilled(Empty empty, ServerCallContext context)
    {
        try
        {
            var dictTmp = PersistanceSessionRegistry.GetDashboardsVerrouilled();
            
            GetDashboardsVerrouilledResponse reponse = new();
            reponse.Retour.Add(dictTmp.ToDictionary(x => x.Key, x => MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(x.Value)));
            reponse.Erreur = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(MyException.FW.Classe.RetourAvecErreur.OperationReussie);

            return Task.FromResult(reponse);
        }
        catch (Exception ex)
        {
            GalroVik.FW.Helper.Journal.EcrireException(ex);
            return Task.FromResult(new GetDashboardsVerrouilledResponse()
            {
                Erreur = MyIdentity.Service.Converters.ConverterIdentityHelper
                    .ToProto(new RetourAvecErreur<Dictionary<string, Jeton>>(ex))
            });
        }
    }

#if DOUBLON
    /// <summary>
    /// Méthode qui permet d'obtenir la liste des dashboards modifiés
    /// A ne pas confondre avec le dashboard verrouillé "Verrouilled"
    /// </summary>
    public override async Task<GetDashboardsModifiedResponse> GetDashboardsModifiedAsync(GetDashboardsModifiedRequest request, ServerCallContext context)
    {
        try
        {
            var sessionTmp = MyGrpcHelper.GetCleSession(context);
            
            Jeton? jeton = MyIdentity.Service.Converters.ConverterIdentityHelper.ToJeton(request.Jeton);

            return await PersistanceSessionRegistry.GetDashboardsModifiedAsync(sessionTmp, jeton);
        }
        catch (Exception ex)
        {
            GalroVik.FW.Helper.Journal.EcrireException(ex);
            return new GetDashboardsModifiedResponse()
            {
                Erreur = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(new RetourAvecErreur(ex))
            };
        }
    }
#endif

    /// <summary>
    /// Méthode qui permet de notifier le serveur SMTP d'envoyer le mail à destination d'un Groupe MyMessenger
    /// </summary>
    public override Task<RetourAvecErreurProto> NotifierServeurSMTP(NotifierServeurSMTPRequest request, ServerCallContext context)
    {
        try
        {
            var sessionServeur = MyGrpcHelper.GetCleSession(context);
            var jeton = PersistanceSessionRegistry.GetCallBackHandler(sessionServeur).GetJeton();
            PersistanceSessionRegistry.NotifierSMTP(MyKernel.RPC.Client.Converters.ConverterKernelHelper.ToGroupePersistantBinaire(request.Groupe), jeton);

            return Task.FromResult(MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(MyException.FW.Classe.RetourAvecErreur.OperationReussie));
        }
        catch (Exception ex)
        {
            GalroVik.FW.Helper.Journal.EcrireException(ex);
            return Task.FromResult(MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(new RetourAvecErreur(ex)));
        }
    }
    
     /// <summary>
    /// Méthode qui permet de verrouiller l'email si erreur MyMessenger
    /// </summary>
    public override Task<RetourAvecErreurProto> VerrouillerEmailSiErreurMessenger(JetonProto request, ServerCallContext context)
    {
        try
        {
             PersistanceSessionRegistry.VerrouillerEmailSiErreurMessenger(MyIdentity.Service.Converters.ConverterIdentityHelper.ToJeton(request));

            return Task.FromResult(MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(MyException.FW.Classe.RetourAvecErreur.OperationReussie));
        }
        catch (Exception ex)
        {
            GalroVik.FW.Helper.Journal.EcrireException(ex);
            return Task.FromResult(MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(new RetourAvecErreur(ex)));
        }
    }
    
    /// <summary>
    /// Méthode qui permet de déverrouiller l'email si erreur MyMessenger
    /// </summary>
    public override Task<RetourAvecErreurProto> DeverrouillerEmailSiErreurMessenger(JetonProto request, ServerCallContext context)
    {
        try
        {
             PersistanceSessionRegistry.DeverrouillerEmailSiErreurMessenger(MyIdentity.Service.Converters.ConverterIdentityHelper.ToJeton(request));
            
            return Task.FromResult(MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(MyException.FW.Classe.RetourAvecErreur.OperationReussie));
        }
        catch (Exception ex)
        {
            GalroVik.FW.Helper.Journal.EcrireException(ex);
            return Task.FromResult(MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(new RetourAvecErreur(ex)));
        }
    }
    
    /// <summary>
    /// Méthode qui permet de savoir s'il existe des Emails Simple 
    /// ayant eu une erreur lors de la demande d'envoi à MyMessenger
    /// </summary>
    public override Task<IsEmailSiErreurMessengerVerrouilledResponse> IsEmailSiErreurMessengerVerrouilled(Empty empty, ServerCallContext context)
    {
        try
        {
            var tuple = PersistanceSessionRegistry.HasElementToResend();
            IsEmailSiErreurMessengerVerrouilledResponse reponse = new()
            {
                Retour = new BoolJetonProto()
                {
                    Bool = tuple.Item1,
                    Jeton = tuple.Item2 == null ? null : MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(tuple.Item2)
                },
                Erreur = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(MyException.FW.Classe.RetourAvecErreur.OperationReussie)
            };
            return Task.FromResult(reponse);
        }
        catch (Exception ex)
        {
            GalroVik.FW.Helper.Journal.EcrireException(ex);
            return Task.FromResult(new IsEmailSiErreurMessengerVerrouilledResponse()
            {
                Erreur = MyIdentity.Service.Converters.ConverterIdentityHelper
                    .ToProto(new RetourAvecErreur<Tuple<bool, Jeton?>>(ex))
            });
        }
    }

#if HORS_BUILD
    /// <summary>
    /// Méthode qui permet de journaliser une erreur Undo/Redo
    /// </summary>
    public override async Task<RetourAvecErreurProto> LogUndoRedo(LogUndoRedoRequest request, ServerCallContext context)
    {
        try
        {
            var session = MyGrpcHelper.GetCleSession(context);
            Jeton jeton = MyIdentity.Service.Converters.ConverterIdentityHelper.ToJeton(request.Jeton);
            DonneesLogUndoRedo donneesLog = MyTranslation.RPC.TranslationToIdentityHelper.ToDonneesLogUndoRedo(request.DonneesLog);

            TelbeZa.BI.Erreur.UndoRedo.Classe.UndoRedoLog undoRedoLog = MyAdministrator.FW.Log.UndoRedo.Classe.GestionnaireLogUndoRedo.EnregistrerDansFichierLog(MyConfigurationHelper.GetPrefixNomApplication(),
                session.GetEditeurCustumiser(), session.GetEnumProduitCustumiser(), session.GetDossierJournauxAdministrator(), session.GetProduitVersion(), session.GetPlatformeCustumiser(), session.GetDossierJournauxCustumiser(), jeton.NomProjet, jeton.NomUtilisateur, donneesLog.ArgsApplication, donneesLog.HeurePreciseSaisie, donneesLog.DonneesTraceErreurUndoRedo);

            // on calcul l'index de l'erreur dans le fichier
            int index = await MyAdministrator.FW.Log.UndoRedo.Classe.GestionnaireLogUndoRedo.GetIndexAsync(session.GetDossierJournauxAdministrator(), undoRedoLog);

            // on enregistre dans le fichier index
            MyAdministrator.FW.Log.UndoRedo.Classe.GestionnaireLogUndoRedo.AjouterNomFichierEtIndexCourantAuFichierLog(session.GetDossierJournauxAdministrator(), undoRedoLog, index);

            return MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(MyException.FW.Classe.RetourAvecErreur.OperationReussie);
        }
        catch (Exception ex)
        {
            GalroVik.FW.Helper.Journal.EcrireException(ex);
            return MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(new RetourAvecErreur(ex));
        }
    }
#endif

    /// <summary>
    /// Méthode qui permet l'ajout d'un élément dans une programmation
    /// </summary>
    public override Task<RetourBoolProto> AjouterProgrammeToProgrammation(AjouterProgrammeToProgrammationRequest request, ServerCallContext context)
    {
        try
        {
            var session = MyGrpcHelper.GetCleSession(context);
            var jeton = MyIdentity.Service.Converters.ConverterIdentityHelper.ToJeton(request.Jeton);
            RetourAvecErreur<bool> retour = PersistanceSessionRegistry.GetCallBackHandler(session).GetPersistanceClient().AjouterProgrammeToProgrammation(request.NomProgrammation, request.IdProgramme, request.NomProgramme,
                MyKernel.RPC.Client.Converters.ConverterMyPersistanceMySystemHelper.ToEnum(request.Type), jeton);

            if (retour.IsOperationReussie)
            {
                PersistanceSessionRegistry.CallClientsPourNotificationProgrammation(request.NomProgrammation, jeton);
            }
            
            return Task.FromResult(MyKernel.RPC.Client.Converters.ConverterKernelHelper.ToProto(retour));
        }
        catch (Exception ex)
        {
            GalroVik.FW.Helper.Journal.EcrireException(ex);
            return Task.FromResult(MyKernel.RPC.Client.Converters.ConverterKernelHelper.ToProto(new RetourAvecErreur<bool>(ex)));
        }
    }

    /// <summary>
    /// Méthode qui permet la suppression d'un élément dans une programmation
    /// </summary>
    public override Task<RetourBoolProto> SupprimerProgrammeToProgrammation(SupprimerProgrammeToProgrammationRequest request, ServerCallContext context)
    {
        try
        {
            var session = MyGrpcHelper.GetCleSession(context);
            var jeton = MyIdentity.Service.Converters.ConverterIdentityHelper.ToJeton(request.Jeton);
            var retour = PersistanceSessionRegistry.GetCallBackHandler(session).GetPersistanceClient().SupprimerProgrammeToProgrammation(request.NomProgrammation, request.IdProgramme, request.NomProgramme, jeton);

            if (retour.IsOperationReussie)
            {
                PersistanceSessionRegistry.CallClientsPourNotificationProgrammation(request.NomProgrammation, jeton);
            }
            
            return Task.FromResult(MyKernel.RPC.Client.Converters.ConverterKernelHelper.ToProto(retour));
        }
        catch (Exception ex)
        {
            GalroVik.FW.Helper.Journal.EcrireException(ex);
            return Task.FromResult(MyKernel.RPC.Client.Converters.ConverterKernelHelper.ToProto(new RetourAvecErreur<bool>(ex)));
        }
    }

#if HORS_BUILD
    /// <summary>
    /// Méthode qui permet de journaliser un accès à un Dashboard 
    /// </summary>
    private RetourAvecErreur LogActivity(string nom, Jeton jeton)
    {
        ServiceProjetsServeur.JournaliserActivite(EnumTypeActivite.ChargementDashboardIndex, jeton, nom);

        return RetourAvecErreur.OperationReussie;
    }
#endif

    /// <summary>
    /// Méthode qui permet de charger la page index du projet (le serveur)
    /// </summary>
    public override async Task<RetourGroupePersistantBinaireProto> ChargerDashboardIndex(Empty empty, ServerCallContext context)
    {
        try
        {
            RetourGroupePersistantBinaireProto response = new();

            RetourAvecErreur retour = new(true);
            ItemPersistantBinaire itemPersistant = new();
            var session = MyGrpcHelper.GetCleSession(context);
            RetourAvecErreur<MyServer.Service.Classe.PersistanceMySystemClientServeur> persistanceRetour = FabriquePersistanceMySystemServeur.Persistance(session);
            if (persistanceRetour.TryGetRetour(out var persistanceTmp))
            {
                itemPersistant = persistanceTmp.GetDashboardIndexDansItemPersistantBinaire(out retour);
            }
            if (retour.IsOperationReussie)
            {
                response.Valeur = MyKernel.RPC.Client.Converters.ConverterKernelHelper.ToProto(itemPersistant.Groupe);
            }
            else
            {
                response.Erreur = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(retour);
            }

            return await Task.FromResult(response);
        }
        catch (Exception ex)
        {
            GalroVik.FW.Helper.Journal.EcrireException(ex);
            return new RetourGroupePersistantBinaireProto()
            {
                Erreur = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(new RetourAvecErreur<ItemPersistantBinaire>(ex))
            };
        }
    }
    
#if DOUBLON
    /// <summary>
    /// Méthode qui permet de charger un Dashboard
    /// </summary>
    public override async Task<RetourGroupePersistantBinaireProto> ChargerDashboard(ChargerDashboardRequest request, ServerCallContext context)
    {
        try
        {
            RetourGroupePersistantBinaireProto response = new();

            EnumOrigineChargementDashboard origine = MyKernel.RPC.Client.Converters.ConverterKernelHelper.ToEnum(request.Origine);

            ItemPersistantBinaire itemPersistant = new();
            RetourAvecErreur retour = new(true);
            var session = MyGrpcHelper.GetCleSession(context);
            RetourAvecErreur<MyServer.Service.Classe.PersistanceMySystemClientServeur> persistanceRetour = FabriquePersistanceMySystemServeur.Persistance(session);
            if (persistanceRetour.TryGetRetour(out var persistanceTmp))
            {
                itemPersistant = persistanceTmp.GetDashboardDansItemPersistantBinaire(request.IdentifiantOuNomComplet, out retour);
            }
            MyIdentity.Server.Service.ServiceJeton jetonServeur = new(MyGrpcHelper.GetCleSession(context).GetServiceJeton() as MyIdentity.Server.Service.ServiceJeton);

            if (retour.IsOperationReussie)
            {
                response.Groupe = MyKernel.RPC.Client.Converters.ConverterKernelHelper.ToProto(itemPersistant.Groupe);
                Jeton jetonTmp = MyIdentity.Service.Converters.ConverterIdentityHelper.ToJeton(request.Jeton);
                MyIdentity.BI.MyEditeur.MyEnum.EnumPermissionGroupe permissionGroupe = MyAdministrator.Service.Helper.GroupeDecouverteHelperServeur
                    .GetPermissionMaximumSurGroupe(jetonTmp.NomUtilisateur, itemPersistant.Groupe.IdParent, jetonServeur);
                
                RetourAvecErreur<MyServer.Service.Classe.ProjetServeur> retourProjetTmp = ProjectServerCache.GetProjet(jetonTmp.NomProjet);
                if (!retourProjetTmp.TryGetRetour(out var projetServeur))
                {
                    return await Task.FromResult(new RetourGroupePersistantBinaireProto() { Erreur = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(retourProjetTmp) });
                }
                var itemPersistantBase = projetServeur.GetByIdentifiantOuNomComplet(request.IdentifiantOuNomComplet);

                if (itemPersistantBase == null)
                {
                                            return await Task.FromResult(new RetourGroupePersistantBinaireProto() { Erreur = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(retourProjetTmp) });

                }
                HistoriqueChargementHelper.EnregistrerChargement(origine, jetonTmp.NomUtilisateur, itemPersistantBase.NomInterne, itemPersistantBase.GetType().Name, jetonTmp.NomProjet, itemPersistantBase.Chemin);

                response.PermissionUtilisateur = MyKernel.RPC.Client.Converters.ConverterKernelHelper.ToProto(permissionGroupe);
            }

            response.Erreur = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(retour);

            return await Task.FromResult(response);
        }
        catch (Exception ex)
        {
            GalroVik.FW.Helper.Journal.EcrireException(ex);
            return new RetourGroupePersistantBinaireProto()
            {
                Erreur = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(new RetourAvecErreur<ItemPersistantBinaire>(ex))
            };
        }
    }
#endif
    
    /// <summary>
    /// Méthode qui permet d'enregistrer un Dashboard distant
    /// </summary>
    public override Task<RetourAvecErreurProto> EnregistrerDashboardDistant(EnregistrerDashboardRequest request, ServerCallContext context)
    {
        RetourAvecErreurProto retourProto;
        try
        {
            var session = MyGrpcHelper.GetCleSession(context);
            Jeton jetonModificateur = MyIdentity.Service.Converters.ConverterIdentityHelper.ToJeton(request.JetonModificateur);
            ItemPersistantBinaire itemPersistantBinaireDashboard = MyKernel.RPC.Client.Converters.ConverterKernelHelper.ToItemPersistantBinaire(request.Groupe);
            RetourAvecErreur<MyServer.Service.Classe.ProjetServeur> retourRecuperationProjet = ProjectServerCache.GetProjet(jetonModificateur.NomProjet);
            if (!retourRecuperationProjet.TryGetRetour(out var projetTmp))
            {
                return Task.FromResult<RetourAvecErreurProto>(MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(retourRecuperationProjet));
            }
            
            DashboardGroupe? idParentDashboard = StringHelper.IsStringNullOrEmpty(itemPersistantBinaireDashboard.IdParent) ? null : (DashboardGroupe)projetTmp.GetByIdentifiantOuNomComplet(itemPersistantBinaireDashboard.IdParent);
            Dashboard dashboardTmp = new Dashboard(
                itemPersistantBinaireDashboard.NomItem,
                idParentDashboard, 
                projetTmp.ManagerPourDashboards,
                projetTmp.PalettesManager, projetTmp.Theme);
            
            // CHARGEMENT Dashboard
            dashboardTmp.Charger(itemPersistantBinaireDashboard.Groupe);
            
            // CREATION du persistance distant du Dashboard
            ConfigurationMySystemLocal configMySystemLocalDashboard = PersistanceSessionRegistry.GetCallBackHandler(session).ObtenirConfigurationMySystemLocal();
            RetourAvecErreurDisposable<MyKernel.BI.Persistance.Classe.PersistanceMySystemClientLecture> retourRecuperationPersistance = MyKernel.BI.Persistance.Fabrique.FabriquePersistanceMySystemClient.FabriquerEtInitialiser(new MyKernel.BI.Service.Persistance.ServicePersistanceCallBackBouchon(false), configMySystemLocalDashboard, MyIdentity.BI.MyEditeur.MyEnum.EnumProduit.Server, jetonModificateur.NomUtilisateur, jetonModificateur.NomProjet);
            if (!retourRecuperationPersistance.TryGetRetour(out var persistanceMySystemClientLecture))
            {
                return Task.FromResult<RetourAvecErreurProto>(MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(retourRecuperationPersistance));
            }

            // SAUVEGARDE DU DASHBOARD
            MyException.FW.Interface.IRetourAvecErreur retourSauvegardeDashboard = ((MyAdministrator.BI.Persistance.PersistanceMySystemClientAdministrator)(MyServer.Service.Classe.PersistanceMySystemClientServeur)persistanceMySystemClientLecture).EnregistrerDashboardBase(dashboardTmp, request.IsEnregistrerAncetre);

            if (!retourSauvegardeDashboard.IsOperationReussie)
            {
                return Task.FromResult<RetourAvecErreurProto>(MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(retourSauvegardeDashboard));
            }
            
            // MAJ CACHE
            projetTmp.OnEnregistrerDashboard(dashboardTmp);

            // ON VIDE LE CACHE SI DEMANDÉ OU DANS LE CACHE DASHBOARD
            if (request.IsRegenererCacheProjet)
            {
                DispatcherCenterAPIHelper.ViderCacheProjetAsync(configMySystemLocalDashboard.NomProjet);
            }
            else
            {
                DispatcherCenterAPIHelper.MettreAJourCacheDashboardAsync(configMySystemLocalDashboard.NomProjet, itemPersistantBinaireDashboard.IdentifiantItem);
            }

            retourProto = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(retourSauvegardeDashboard);
        }
        catch (Exception ex)
        {
            GalroVik.FW.Helper.Journal.EcrireException(ex);
            retourProto = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(new RetourAvecErreur(ex));
        }
        return Task.FromResult(retourProto);
    }
    
    /// <summary>
    /// Méthode qui permet Enregistrer un Dossier de Dashboard
    /// </summary>
    public override Task<RetourAvecErreurProto> EnregistrerDashboardDossier(EnregistrerDashboardDossierRequest request, ServerCallContext context)
    {
        RetourAvecErreurProto retourProto;
        try
        {
            ItemPersistantBinaire itemPersistantBinaireTmp = MyKernel.RPC.Client.Converters.ConverterKernelHelper.ToItemPersistantBinaire(request.Dossier);
            var session = MyGrpcHelper.GetCleSession(context);
            CallBackPersistanceHandler persistanceTmp = PersistanceSessionRegistry.GetCallBackHandler(session);
            RetourAvecErreur<MyServer.Service.Classe.ProjetServeur> retourProjet = ProjectServerCache.GetProjet(persistanceTmp.GetJeton().NomProjet);
            if (!retourProjet.TryGetRetour(out var projetTmp))
            {
                return Task.FromResult<RetourAvecErreurProto>(MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(retourProjet));
            }
            RetourAvecErreur retour = persistanceTmp.GetPersistanceClient().EnregistrerDashboardDossier(itemPersistantBinaireTmp, MyKernel.RPC.Client.Converters.ConverterMyPersistanceMySystemHelper.ToEnum(request.TypeStockageFichier), request.NiveauHeritage);
            if (!retour.IsOperationReussie)
            {
                return Task.FromResult<RetourAvecErreurProto>(MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(retour));
            }

            DashboardGroupe? idParentDashboard = StringHelper.IsStringNullOrEmpty(itemPersistantBinaireTmp.IdParent) ? null : (DashboardGroupe)projetTmp.GetByIdentifiantOuNomComplet(itemPersistantBinaireTmp.IdParent);
            DashboardGroupe dashboardDossier = new DashboardGroupe(
                itemPersistantBinaireTmp.NomItem,
                idParentDashboard);
            dashboardDossier.Charger(itemPersistantBinaireTmp.Groupe);

            projetTmp.OnEnregistrerDashboardGroupe(dashboardDossier);

            retourProto = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(retour);
        }
        catch (Exception ex)
        {
            GalroVik.FW.Helper.Journal.EcrireException(ex);
            retourProto = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(new RetourAvecErreur(ex));
        }
        return Task.FromResult(retourProto);
    }

    /// <summary>
    /// Méthode qui permet de supprimer un Dashboard
    /// </summary>
    public override Task<RetourAvecErreurProto> SupprimerDashboard(SupprimerDashboardRequest request, ServerCallContext context)
    {
        try
        {
            var session = MyGrpcHelper.GetCleSession(context);
            Jeton jetonModificateur = MyIdentity.Service.Converters.ConverterIdentityHelper.ToJeton(request.JetonModificateur);
            RetourAvecErreur retour = PersistanceSessionRegistry.GetCallBackHandler(session).GetPersistanceClient().SupprimerDashboard(request.Nom, request.Parent, request.Identifiant, jetonModificateur, request.NiveauHeritage);
            if (!retour.IsOperationReussie)
            {
                return Task.FromResult<RetourAvecErreurProto>(MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(retour));
            }

            ProjectServerCache.SupprimerEtModifierReferencesDashboard(request.Identifiant, jetonModificateur.NomProjet);
            DispatcherCenterAPIHelper.SupprimerCacheDashboardAsync(PersistanceSessionRegistry.GetCallBackHandler(session).ObtenirConfigurationMySystemLocal().NomProjet, request.Identifiant);

            return Task.FromResult<RetourAvecErreurProto>(MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(retour));
        }
        catch (Exception ex)
        {
            GalroVik.FW.Helper.Journal.EcrireException(ex);
            return Task.FromResult<RetourAvecErreurProto>(MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(new RetourAvecErreur(ex)));
        }
    }
    
    /// <summary>
    /// Méthode qui permet de supprimer un Dashboard dossier
    /// </summary>
    public override Task<RetourAvecErreurProto> SupprimerDashboardDossier(SupprimerDashboardDossierRequest request, ServerCallContext context)
    {            
        try
        {
            List<string> listIdentifiants = [.. request.Identifiant];

            var session = MyGrpcHelper.GetCleSession(context);
            Jeton jetonModificateur = MyIdentity.Service.Converters.ConverterIdentityHelper.ToJeton(request.JetonModificateur);
            RetourAvecErreur retour = PersistanceSessionRegistry.GetCallBackHandler(session).GetPersistanceClient().SupprimerDashboardDossier(request.Nom, request.Parent, listIdentifiants, jetonModificateur, request.IdentifiantDashboardDossier);
            if (!retour.IsOperationReussie)
            {
                return Task.FromResult<RetourAvecErreurProto>(MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(retour));
            }

            ProjectServerCache.SupprimerEtModifierReferencesDashboard(jetonModificateur.NomProjet, request.Parent, listIdentifiants, request.IdentifiantDashboardDossier);
            ConfigurationMySystemLocal configurationMySystemLocal = PersistanceSessionRegistry.GetCallBackHandler(session).ObtenirConfigurationMySystemLocal();
            foreach (var idTmp in listIdentifiants)
            {
                DispatcherCenterAPIHelper.SupprimerCacheDashboardAsync(configurationMySystemLocal.NomProjet, idTmp);
            }
            return Task.FromResult<RetourAvecErreurProto>(MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(RetourAvecErreur.OperationReussie));
        }
        catch (Exception ex)
        {
            GalroVik.FW.Helper.Journal.EcrireException(ex);
            return Task.FromResult<RetourAvecErreurProto>(MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(new RetourAvecErreur(ex)));
        }
    }

    /// <summary>
    /// Méthode qui permet de renommer un Dashboard
    /// </summary>
    public override Task<RetourAvecErreurProto> RenommerDashboard(RenommerDashboardRequest request, ServerCallContext context)
    {
        try
        {
            var session = MyGrpcHelper.GetCleSession(context);
            Jeton jetonModificateur = MyIdentity.Service.Converters.ConverterIdentityHelper.ToJeton(request.JetonModificateur);

            RetourAvecErreur retour = PersistanceSessionRegistry.GetCallBackHandler(session).GetPersistanceClient().RenommerDashboard(request.NomDossier, request.AncienNom, request.NouveauNom, request.IsDossier, request.Identifiant, jetonModificateur);
                
            if (!retour.IsOperationReussie)
            {
                return Task.FromResult<RetourAvecErreurProto>(MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(retour));
            }

            PersistanceSessionRegistry.ModifierNomDashboardInDetailsProjet(request.Identifiant, request.NouveauNom, jetonModificateur);

            ConfigurationMySystemLocal configurationMySystemLocal = PersistanceSessionRegistry.GetCallBackHandler(session).ObtenirConfigurationMySystemLocal();
            DispatcherCenterAPIHelper.ViderCacheProjetAsync(configurationMySystemLocal.NomProjet);
            return Task.FromResult(MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(retour));
        }
        catch (Exception ex)
        {
            GalroVik.FW.Helper.Journal.EcrireException(ex);
            return Task.FromResult<RetourAvecErreurProto>(MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(new RetourAvecErreur(ex)));
        }
    }
}
