/*
 * Serves the gRPC calls that save, rename and delete a project's items: project info, connections,
 * models, ETL info, users, folders and diffusions. Each handler reads the session key from the
 * call context and fetches that session's callback handler from PersistanceSessionRegistry. It
 * converts the proto messages to kernel types, calls the matching persistence method, and on some
 * paths then updates the permission registry, the activity journal and project caches. Each
 * handler completes synchronously through Task.FromResult. Any exception is logged and turned into
 * an error RetourAvecErreurProto, so callers read failures from the reply rather than from a
 * faulted call. Where a handler checks IsOperationReussie, the registry and caches are touched
 * only after a successful save or delete, while most diffusion handlers update the registry first.
 */
using System.Diagnostics;

using GalroVik.FW;
using GalroVik.FW.Helper;

using TelbeZa.RPC;

using MyException.FW.Classe;
using MyException.FW.Helper;
using MyException.FW.Interface;

using MyPersistance.FW.Constante;
using MyPersistance.FW.Persistance;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Donnees.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyPersistance.FW.Persistance.MyEnum;

using MyKernel.BI.BI.Classe;
using static MyKernel.BI.BI.Constante;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.BI.Classe.Message;
using MyKernel.BI.Interface.ETL;
using MyKernel.BI.Persistance.MyEnum;
using MyKernel.BI.Service.API;
using MyKernel.BI.Service.Data;
using MyKernel.BI.Service.Data.Classe;
using MyKernel.BI.Service.Message;
using MyKernel.BI.Service.Persistance;
using MyKernel.BI.Service.Progression;

using MyKernel.RPC.Client.Converters;

using MyIdentity.Server.MyEnum;
using MyIdentity.Service.Converters;

using MyServer.Service;
using MyServer.Service.Classe;

namespace MyServer.RPC
{
    public sealed partial class ServicePersistanceMySystemServeur : PersistanceMySystemService.PersistanceMySystemServiceBase
    {
        /// <summary>
        /// Saves the project-info group with the requested storage type and returns the service's
        /// result as is. It neither checks that result nor touches the permission registry or any
        /// cache.
        /// </summary>
        public override Task<RetourAvecErreurProto> EnregistrerProjectInf(EnregistrerProjectInfRequest request, Grpc.Core.ServerCallContext context)
        {
            try
            {
                // The session key read from the gRPC context selects this caller's callback
                // handler, and GetPersistanceMySystemOuLevee yields its persistence service.
                // Anything thrown while resolving it lands in the catch below.
                ServicePersistanceMySystemFichierBase servicePersistanceMySystem = PersistanceSessionRegistry.GetCallBackHandler(GalroVik.RPC.Server.Helper.MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee();
                GroupePersistantBinaire groupe = ConverterKernelHelper.ToGroupePersistantBinaire(request.Groupe);
                IRetourAvecErreur retour = servicePersistanceMySystem.EnregistrerProjectInf(groupe, ConverterMyPersistanceMySystemHelper.ToEnum(request.EnumTypeStockageMySystem));

                return Task.FromResult(ConverterIdentityHelper.ToProto(retour));
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);

                // Wrapping the exception in RetourAvecErreur keeps the reply shape the same for
                // failures, so the client receives the error in the message body.
                return Task.FromResult(ConverterIdentityHelper.ToProto(new RetourAvecErreur(ex)));
            }
        }

        /// <summary>
        /// Saves a connection item with its new rights. Only when that save succeeds does it
        /// journal the activity, record the permission in the session registry and clear the
        /// dispatcher center's project cache.
        /// </summary>
        public override Task<RetourAvecErreurProto> EnregistrerConnexion(EnregistrerConnexionRequest request, Grpc.Core.ServerCallContext context)
        {
            try
            {
                ServicePersistanceMySystemFichierBase servicePersistanceMySystem = PersistanceSessionRegistry.GetCallBackHandler(GalroVik.RPC.Server.Helper.MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee();
                Jeton jeton = ConverterIdentityHelper.ToJeton(request.Jeton);
                ItemPersistantBinaire connexion = ConverterKernelHelper.ToItemPersistantBinaire(request.Connexion);
                GroupePersistantBinaire nouveauxDroits = ConverterKernelHelper.ToGroupePersistantBinaire(request.NouveauxDroits);
                RetourAvecErreur retour = servicePersistanceMySystem.EnregistrerConnexion(connexion, nouveauxDroits, ConverterMyPersistanceMySystemHelper.ToEnum(request.TypeStockageMySystem), jeton);
                // Returning here on failure keeps the journal, the registry and the caches from
                // describing a connection that was not stored.
                if (retour.IsOperationReussie == false) return Task.FromResult(ConverterIdentityHelper.ToProto(retour));
                // Activity is journaled only when the server's activity journal is on. The logged
                // path is the folder name joined directly to the item name, e.g. folder "A/" and
                // item "c1" give "A/c1", with no separator added.
                if (ServiceProjetsServeur.Singleton.IsJournalActiviteActif) ServiceProjetsServeur.JournaliserActivite(EnumTypeActivite.EnregistrementConnexion, jeton, connexion.NomDossier + connexion.NomItem);
                // The registry entry is keyed on the item identifier and name, and carries the new
                // rights, the token and the saved item.
                PersistanceSessionRegistry.EnregistrerPermission(connexion.IdentifiantItem, connexion.NomItem, nouveauxDroits, jeton, connexion);

                // The dispatcher center's cache clear is called with the token's project name, and
                // its result is not awaited here, so the reply does not wait on it.
                DispatcherCenterAPIHelper.ViderCacheProjetAsync(jeton.NomProjet);

                return Task.FromResult(ConverterIdentityHelper.ToProto(retour));
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);

                return Task.FromResult(ConverterIdentityHelper.ToProto(new RetourAvecErreur(ex)));
            }
        }

        /// <summary>
        /// Saves a model with an empty rights group, the requested inheritance number and a false
        /// final flag. The rights the registry records come separately from
        /// DroitsPourCallBackEnregistrerItem.
        /// </summary>
        public override Task<RetourAvecErreurProto> EnregistrerModele(EnregistrerModeleRequest request, Grpc.Core.ServerCallContext context)
        {
            try
            {
                ServicePersistanceMySystemFichierBase servicePersistanceMySystem = PersistanceSessionRegistry.GetCallBackHandler(GalroVik.RPC.Server.Helper.MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee();
                ItemPersistantBinaire modele = ConverterKernelHelper.ToItemPersistantBinaire(request.Modele);
                Jeton jeton = ConverterIdentityHelper.ToJeton(request.Jeton);
                EnumTypeStockageFichier typeStockageFichier = ConverterMyPersistanceMySystemHelper.ToEnum(request.TypeStockageMySystem);
                RetourAvecErreur retour = servicePersistanceMySystem.EnregistrerModele(modele, GroupePersistantBinaire.Empty, request.NumeroHeritageFichier, typeStockageFichier, jeton, false);
                // A failed save returns at once, before the journal, the registry or the
                // dispatcher cache are touched.
                if (retour.IsOperationReussie == false) return Task.FromResult(ConverterIdentityHelper.ToProto(retour));
                if (ServiceProjetsServeur.Singleton.IsJournalActiviteActif) ServiceProjetsServeur.JournaliserActivite(EnumTypeActivite.EnregistrementModele, jeton, modele.NomDossier + modele.NomItem);

                // Converted only after a successful save, this group is used solely for the
                // registry entry below.
                GroupePersistantBinaire groupe = ConverterKernelHelper.ToGroupePersistantBinaire(request.DroitsPourCallBackEnregistrerItem);
                    
                // The permission is recorded unless the call saves an ancestor at a non-zero
                // inheritance level. With IsEnregistrerAncetre false, it is recorded at any level.
                // With IsEnregistrerAncetre true, it is recorded when NumeroHeritageFichier is 0
                // and skipped when it is 2.
                if (request.IsEnregistrerAncetre == false || request.NumeroHeritageFichier == 0)
                {
                    PersistanceSessionRegistry.EnregistrerPermission(modele.IdentifiantItem, modele.NomItem, groupe, jeton, modele);
                }

                // The dispatcher cache is cleared whether or not the registry step ran, since by
                // this point the model itself was saved.
                DispatcherCenterAPIHelper.ViderCacheProjetAsync(jeton.NomProjet);

                return Task.FromResult(ConverterIdentityHelper.ToProto(retour));
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);

                return Task.FromResult(ConverterIdentityHelper.ToProto(new RetourAvecErreur(ex)));
            }
        }

        /// <summary>
        /// Stores a model item's ETL information with the requested storage type. It then records a
        /// registry entry with an empty rights group, tagged with the end-of-ETL registration
        /// context.
        /// </summary>
        public override Task<RetourAvecErreurProto> EnregistrerInfoETLModele(EnregistrerInfoETLModeleRequest request, Grpc.Core.ServerCallContext context)
        {
            try
            {
                ServicePersistanceMySystemFichierBase servicePersistanceMySystem = PersistanceSessionRegistry.GetCallBackHandler(GalroVik.RPC.Server.Helper.MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee();
                ItemPersistantBinaire item = ConverterKernelHelper.ToItemPersistantBinaire(request.Item);
                Jeton jeton = ConverterIdentityHelper.ToJeton(request.Jeton);
                EnumTypeStockageFichier typeStockageFichier = ConverterMyPersistanceMySystemHelper.ToEnum(request.TypeStockageMySystem);
                RetourAvecErreur retour = servicePersistanceMySystem.EnregistrerInfoETLModele(item, typeStockageFichier, jeton);

                // Announced as the end of an ETL run, the one context of a model's ETL data that the clients read.
                PersistanceSessionRegistry.EnregistrerPermission(item.IdentifiantItem, item.NomItem, GroupePersistantBinaire.Empty, jeton, item, EnumContexteEnregistrement.EnregistrementFinETL);

                // The client receives the persistence result; nothing returned by the registry
                // call is used.
                return Task.FromResult(ConverterIdentityHelper.ToProto(retour));
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);

                return Task.FromResult(ConverterIdentityHelper.ToProto(new RetourAvecErreur(ex)));
            }
        }

        /// <summary>
        /// Rebuilds a user manager for the project from the request's group and saves it through
        /// the session's persistence service. On success it clears the local project cache. It then
        /// either clears the dispatcher center's cache, or pushes the same users to the center and
        /// returns the center's result.
        /// </summary>
        public override Task<RetourAvecErreurProto> EnregistrerUtilisateurs(EnregistrerUtilisateursRequest request, Grpc.Core.ServerCallContext context)
        {
            try
            {
                GroupePersistantBinaire groupe = ConverterKernelHelper.ToGroupePersistantBinaire(request.Groupe);
                // The callback handler itself is kept here because its token later supplies the
                // project name for the cache clears.
                CallBackPersistanceHandler servicePersistanceMySystem = PersistanceSessionRegistry.GetCallBackHandler(GalroVik.RPC.Server.Helper.MyGrpcHelper.GetCleSession(context));
                
                // The project is looked up by the request token's project name. If the cache
                // cannot provide it, that lookup's error becomes the reply and nothing is saved.
                RetourAvecErreur<ProjetServeur> retourProjet = ProjectServerCache.GetProjet(request.Jeton.NomProjet);
                if (RetourAvecErreurHelper.TryGetRetour<ProjetServeur>(retourProjet, out ProjetServeur projet) == false) return Task.FromResult(ConverterIdentityHelper.ToProto(retourProjet));

                GestionUtilisateurs gestionUtilisateurs = new GestionUtilisateurs(projet);
                // The manager is filled in two steps before the save: a partial load from the
                // group's dictionary form, then FinirChargementComplet with the project's data and
                // messenger.
                gestionUtilisateurs.Charger(groupe.ToGroupePersistantDico(), EnumEnregistrerArgs.ChargementPartiel, false);
                gestionUtilisateurs.FinirChargementComplet(projet.ProjetData, projet.ProjetMessenger);

                // The token sent to persistence is converted from the request, not taken from the
                // session. The false argument and the request's inheritance flag are passed
                // through unchanged.
                RetourAvecErreur retour = servicePersistanceMySystem.GetPersistanceMySystemOuLevee().EnregistrerUtilisateurs(gestionUtilisateurs, ConverterIdentityHelper.ToJeton(request.Jeton), false, request.IsEnregistrerHeritage);
                if (retour.IsOperationReussie)
                {
                    // The local cache is cleared under the session token's project name, which
                    // comes from a different source than the request token's name used for the
                    // lookup above.
                    ProjectServerCache.ViderCacheProjet(servicePersistanceMySystem.GetJeton().NomProjet);
                }

                // This fetches the same session's handler again. Its token's project and user
                // names are what the center update below sends.
                Jeton configuration = PersistanceSessionRegistry.GetCallBackHandler(GalroVik.RPC.Server.Helper.MyGrpcHelper.GetCleSession(context)).GetJeton();

                // With IsOcculterErreurCenterNonRenseigned set, the center is only asked to drop
                // its cache and no users are pushed. The persistence result is returned as is,
                // even when the save failed.
                if (request.IsOcculterErreurCenterNonRenseigned == true)
                {
                    DispatcherCenterAPIHelper.ViderCacheProjetAsync(servicePersistanceMySystem.GetJeton().NomProjet);

                    return Task.FromResult(ConverterIdentityHelper.ToProto(retour));
                }
                else
                {
                    // Without that flag, a failed save stops here, so the center is never sent
                    // users that were not stored.
                    if (retour.IsOperationReussie == false) return Task.FromResult(ConverterIdentityHelper.ToProto(retour));

                    // The local function captures configuration, gestionUtilisateurs and the
                    // request, and runs only when AsyncHelper.CallAndWait invokes it below.
                    async Task<RetourAvecErreur> MajCacheEnregistrerUtilisateurs()
                    {
                        ProgressBase progress = ProgressBase.Empty;
                        ObserverProgressionConsole observer = new ObserverProgressionConsole();
                        ProgressionObservable progressionObservable = new ProgressionObservable(observer);
                        // Progress goes to the console observer only while a debugger is attached;
                        // otherwise ProgressBase.Empty is passed.
                        if (Debugger.IsAttached == true) progress = progressionObservable.GetProgress();

                        return await DispatcherCenterAPIHelper.EnregistrerUtilisateursProjetAsync(configuration.NomProjet, configuration.NomUtilisateur, gestionUtilisateurs, request.IsEnregistrerHeritage, progress);
                    }

                    // When no dispatcher base address is configured, the center step is skipped.
                    // Persistence has already succeeded at this point, so a plain success is
                    // returned.
                    if (DispatcherCenterAPIHelper.IsBaseAddressRenseigned() == false) return Task.FromResult(ConverterIdentityHelper.ToProto(RetourAvecErreur.OperationReussie));

                    // CallAndWait blocks this handler until the center update finishes, and the
                    // center's result, not the persistence result, becomes the reply. A successful
                    // save followed by a failed center update therefore reads as a failure.
                    return Task.FromResult(ConverterIdentityHelper.ToProto(AsyncHelper.CallAndWait(MajCacheEnregistrerUtilisateurs)));

                }
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);

                return Task.FromResult(ConverterIdentityHelper.ToProto(new RetourAvecErreur(ex)));
            }
        }

        /// <summary>
        /// Saves a folder with its new rights. Only after success does it journal the activity and
        /// record the folder's permission. Unlike the connection and model saves, it does not clear
        /// the dispatcher center's cache.
        /// </summary>
        public override Task<RetourAvecErreurProto> EnregistrerDossier(EnregistrerDossierRequest request, Grpc.Core.ServerCallContext context)
        {
            try
            {
                ServicePersistanceMySystemFichierBase servicePersistanceMySystem = PersistanceSessionRegistry.GetCallBackHandler(GalroVik.RPC.Server.Helper.MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee();
                ItemPersistantBinaire dossier = ConverterKernelHelper.ToItemPersistantBinaire(request.Dossier);
                GroupePersistantBinaire nouveauxDroits = ConverterKernelHelper.ToGroupePersistantBinaire(request.NouveauxDroits);
                Jeton jeton = ConverterIdentityHelper.ToJeton(request.Jeton);
                EnumTypeStockageFichier typeStockageFichier = ConverterMyPersistanceMySystemHelper.ToEnum(request.TypeStockageMySystem);
                RetourAvecErreur retour = servicePersistanceMySystem.EnregistrerDossier(dossier, nouveauxDroits, typeStockageFichier, jeton);
                if(retour.IsOperationReussie == false) return Task.FromResult(ConverterIdentityHelper.ToProto(retour));
                if (ServiceProjetsServeur.Singleton.IsJournalActiviteActif) ServiceProjetsServeur.JournaliserActivite(EnumTypeActivite.EnregistrementDossier, jeton, dossier.NomDossier + dossier.NomItem);
                PersistanceSessionRegistry.EnregistrerPermission(dossier.IdentifiantItem, dossier.NomItem, nouveauxDroits, jeton, dossier);

                return Task.FromResult(ConverterIdentityHelper.ToProto(retour));
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);

                return Task.FromResult(ConverterIdentityHelper.ToProto(new RetourAvecErreur(ex)));
            }
        }

        /// <summary>
        /// Records the diffusion's permission before saving it, so the registry entry is already
        /// written when the save then fails or throws. The reply is the save's result.
        /// </summary>
        public override Task<RetourAvecErreurProto> EnregistrerDiffusion(EnregistrerDiffusionRequest request, Grpc.Core.ServerCallContext context)
        {
            try
            {
                ServicePersistanceMySystemFichierBase servicePersistanceMySystem = PersistanceSessionRegistry.GetCallBackHandler(GalroVik.RPC.Server.Helper.MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee();
                GroupePersistantBinaire groupe = ConverterKernelHelper.ToGroupePersistantBinaire(request.Groupe);
                Jeton jeton = ConverterIdentityHelper.ToJeton(request.Jeton);

                PersistanceSessionRegistry.EnregistrerPermissionDiffusion(request.NomDiffusion, request.IdDiffusion, jeton, groupe, request.NomDossier);

                // The inheritance level and the storage type are used only by the save; the
                // registry call above received the name, id, token, group and folder.
                RetourAvecErreur retour = servicePersistanceMySystem.EnregistrerDiffusion(request.NomDiffusion, request.NomDossier, request.IdDiffusion, groupe, jeton, request.NiveauHeritage, ConverterMyPersistanceMySystemHelper.ToEnum(request.TypeStockageFichier));

                return Task.FromResult(ConverterIdentityHelper.ToProto(retour));
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);

                return Task.FromResult(ConverterIdentityHelper.ToProto(new RetourAvecErreur(ex)));
            }
        }

        /// <summary>
        /// Saves dispatch information for a named diffusion in a folder from the request's group.
        /// No token is read, and neither the registry nor any cache is touched.
        /// </summary>
        public override Task<RetourAvecErreurProto> EnregistrerInfoExpeditionDiffusion(EnregistrerInfoExpeditionDiffusionRequest request, Grpc.Core.ServerCallContext context)
        {
            try
            {
                ServicePersistanceMySystemFichierBase servicePersistanceMySystem = PersistanceSessionRegistry.GetCallBackHandler(GalroVik.RPC.Server.Helper.MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee();
                GroupePersistantBinaire groupe = ConverterKernelHelper.ToGroupePersistantBinaire(request.Groupe);
                RetourAvecErreur retour = servicePersistanceMySystem.EnregistrerInfoExpeditionDiffusion(request.NomDiffusion, request.NomDossier, groupe);

                return Task.FromResult(ConverterIdentityHelper.ToProto(retour));
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);

                return Task.FromResult(ConverterIdentityHelper.ToProto(new RetourAvecErreur(ex)));
            }
        }

        /// <summary>
        /// Records a diffusion folder under its parent in the registry, then saves it and returns
        /// the save's result.
        /// </summary>
        public override Task<RetourAvecErreurProto> EnregistrerDossierDiffusion(EnregistrerDossierDiffusionRequest request, Grpc.Core.ServerCallContext context)
        {
            try
            {
                GroupePersistantBinaire groupe = ConverterKernelHelper.ToGroupePersistantBinaire(request.Groupe);
                CallBackPersistanceHandler callBackPersistance = PersistanceSessionRegistry.GetCallBackHandler(GalroVik.RPC.Server.Helper.MyGrpcHelper.GetCleSession(context));
                ServicePersistanceMySystemFichierBase servicePersistanceMySystem = callBackPersistance.GetPersistanceMySystemOuLevee();
                // This registry overload takes folder and parent names instead of an item. It
                // identifies the caller by the handler's GetTicketFilAriane value rather than a
                // request token, which is why the handler is kept in its own variable.
                PersistanceSessionRegistry.EnregistrerPermission(request.NomDossier, request.NomParent, groupe, callBackPersistance.GetTicketFilAriane());

                // The storage type is converted here with the proto enum's ToEnum extension
                // instead of ConverterMyPersistanceMySystemHelper.
                RetourAvecErreur retour = servicePersistanceMySystem.EnregistrerDossierDiffusion(request.NomDossier, request.NomParent, groupe, request.TypeStockageFichier.ToEnum());

                return Task.FromResult(ConverterIdentityHelper.ToProto(retour));
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);

                return Task.FromResult(ConverterIdentityHelper.ToProto(new RetourAvecErreur(ex)));
            }
        }

        /// <summary>
        /// Renames a diffusion or a diffusion folder, as chosen by IsDossier. The registry label
        /// changes to the new name before the stored item is renamed, and the rename result is
        /// returned.
        /// </summary>
        public override Task<RetourAvecErreurProto> RenommerDiffusion(RenommerDiffusionRequest request, Grpc.Core.ServerCallContext context)
        {
            try
            {
                ServicePersistanceMySystemFichierBase servicePersistanceMySystem = PersistanceSessionRegistry.GetCallBackHandler(GalroVik.RPC.Server.Helper.MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee();
                Jeton jeton = ConverterIdentityHelper.ToJeton(request.Jeton);

                PersistanceSessionRegistry.ModifierLibelle(request.Identifiant, request.NouveauNomDiffusion, jeton);

                // Storage receives both the old and the new names plus the folder, whereas the
                // registry above was updated by identifier only.
                RetourAvecErreur retour = servicePersistanceMySystem.RenommerDiffusion(request.NouveauNomDiffusion, request.AncienNomDiffusion, request.NomDossier, request.IsDossier, request.Identifiant, jeton);

                return Task.FromResult(ConverterIdentityHelper.ToProto(retour));
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);

                return Task.FromResult(ConverterIdentityHelper.ToProto(new RetourAvecErreur(ex)));
            }
        }

        /// <summary>
        /// Deletes a model, with its data when IsSupprimerDonnees is set. Its registry association
        /// is removed only when the delete succeeds, so a failed delete leaves the registry
        /// unchanged.
        /// </summary>
        public override Task<RetourAvecErreurProto> SupprimerModele(SupprimerModeleRequest request, Grpc.Core.ServerCallContext context)
        {
            try
            {
                ServicePersistanceMySystemFichierBase servicePersistanceMySystem = PersistanceSessionRegistry.GetCallBackHandler(GalroVik.RPC.Server.Helper.MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee();
                Jeton jeton = ConverterIdentityHelper.ToJeton(request.Jeton);
                RetourAvecErreur retour = servicePersistanceMySystem.SupprimerModele(request.Identifiant, request.IdParent, request.NomDossier, request.NomModele, request.NiveauHeritage, jeton, request.IsSupprimerDonnees);
                if (retour.IsOperationReussie == false) return Task.FromResult(ConverterIdentityHelper.ToProto(retour));

                // The association is removed by item type, identifier and parent id; the two
                // handlers below make the same call with Dossier and Connexion.
                PersistanceSessionRegistry.SupprimerAssociation(EnumItemProjetType.Modele, request.Identifiant, request.IdParent, jeton);

                return Task.FromResult(ConverterIdentityHelper.ToProto(retour));
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);

                return Task.FromResult(ConverterIdentityHelper.ToProto(new RetourAvecErreur(ex)));
            }
        }

        /// <summary>
        /// Deletes a folder under its parent. On success, it removes the folder's association from
        /// the registry.
        /// </summary>
        public override Task<RetourAvecErreurProto> SupprimerDossier(SupprimerDossierRequest request, Grpc.Core.ServerCallContext context)
        {
            try
            {
                ServicePersistanceMySystemFichierBase servicePersistanceMySystem = PersistanceSessionRegistry.GetCallBackHandler(GalroVik.RPC.Server.Helper.MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee();
                Jeton jeton = ConverterIdentityHelper.ToJeton(request.Jeton);
                RetourAvecErreur retour = servicePersistanceMySystem.SupprimerDossier(request.Identifiant, request.IdParent, request.NomDossierParent, request.NomDossier, jeton);
                if (retour.IsOperationReussie == false) return Task.FromResult(ConverterIdentityHelper.ToProto(retour));

                PersistanceSessionRegistry.SupprimerAssociation(EnumItemProjetType.Dossier, request.Identifiant, request.IdParent, jeton);

                return Task.FromResult(ConverterIdentityHelper.ToProto(retour));
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);

                return Task.FromResult(ConverterIdentityHelper.ToProto(new RetourAvecErreur(ex)));
            }
        }

        /// <summary>
        /// Deletes a named connection from its parent folder. On success, it removes the
        /// connection's registry association.
        /// </summary>
        public override Task<RetourAvecErreurProto> SupprimerConnexion(SupprimerConnexionRequest request, Grpc.Core.ServerCallContext context)
        {
            try
            {
                ServicePersistanceMySystemFichierBase servicePersistanceMySystem = PersistanceSessionRegistry.GetCallBackHandler(GalroVik.RPC.Server.Helper.MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee();
                Jeton jeton = ConverterIdentityHelper.ToJeton(request.Jeton);
                RetourAvecErreur retour = servicePersistanceMySystem.SupprimerConnexion(request.Identifiant, request.IdParent, request.NomDossierParent, request.NomConnexion, jeton);
                if (retour.IsOperationReussie == false) return Task.FromResult(ConverterIdentityHelper.ToProto(retour));

                PersistanceSessionRegistry.SupprimerAssociation(EnumItemProjetType.Connexion, request.Identifiant, request.IdParent, jeton);

                return Task.FromResult(ConverterIdentityHelper.ToProto(retour));
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);

                return Task.FromResult(ConverterIdentityHelper.ToProto(new RetourAvecErreur(ex)));
            }
        }

        /// <summary>
        /// Removes a diffusion's permissions from the registry first, then deletes the diffusion
        /// and returns the delete's result.
        /// </summary>
        public override Task<RetourAvecErreurProto> SupprimerDiffusion(SupprimerDiffusionRequest request, Grpc.Core.ServerCallContext context)
        {
            try
            {
                Jeton jeton = ConverterIdentityHelper.ToJeton(request.Jeton);

                // This runs before the session's service is resolved, so the registry change stays
                // in effect when the lookup or the delete below throws or fails.
                PersistanceSessionRegistry.SupprimerPermissionDepuisDescendant(request.Identifiant, request.IsDossier, jeton);

                ServicePersistanceMySystemFichierBase servicePersistanceMySystem = PersistanceSessionRegistry.GetCallBackHandler(GalroVik.RPC.Server.Helper.MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee();

                // The delete receives IsDossier, the data folder name, IsSupprimerDonnees and the
                // inheritance number exactly as the request gives them.
                RetourAvecErreur retour = servicePersistanceMySystem.SupprimerDiffusion(request.Identifiant, request.NomDiffusion, request.NomDossier, request.IsDossier, request.NomDossierDonnees, request.IsSupprimerDonnees, jeton, request.NumeroHeritageFichier);

                return Task.FromResult(ConverterIdentityHelper.ToProto(retour));
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);

                return Task.FromResult(ConverterIdentityHelper.ToProto(new RetourAvecErreur(ex)));
            }
        }
    }
}
