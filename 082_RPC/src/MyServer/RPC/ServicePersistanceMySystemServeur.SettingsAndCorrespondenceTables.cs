/*
 * Serves the gRPC calls that persist correspondence tables and the settings groups for FTP
 * servers, default error emails, connection identifiers, OneDrive properties, OAuth tokens and the
 * center path, plus renames and table locking. Nearly every handler follows one path: convert the
 * proto request into domain types, read the session key from the call context, get that session's
 * callback handler from PersistanceSessionRegistry, call the matching method on the object
 * returned by GetPersistanceMySystemOuLevee, and convert the result back to proto. Save handlers
 * for settings then push the same values into PersistanceSessionRegistry for the calling session.
 * Every exception is caught, written to Journal and returned as an error result, so the returned
 * task completes normally and the client reads the failure from the reply body.
 */
using Grpc.Core;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Helper;
using GalroVik.RPC.Server.Helper;
using MyIdentity.Service.Converters;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.RPC.Client.Converters;
using MyPersistance.FW.Persistance.Classe;
using TelbeZa.RPC;
using MyServer.Service;
using MyServer.Service.Classe;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace MyServer.RPC
{
    public sealed partial class ServicePersistanceMySystemServeur : PersistanceMySystemService.PersistanceMySystemServiceBase
    {
        /// <summary>
        /// Order matters here: the project lookup must succeed before anything is written, other
        /// users are registered before the save, and the cache clear and project notification run
        /// after the save whatever result it reports, because that result is only returned, never
        /// inspected.
        /// </summary>
        public override Task<RetourAvecErreurProto> EnregistrerTableCorrespondance(EnregistrerTableCorrespondanceRequest request, ServerCallContext context)
        {
            try
            {
                GroupePersistantBinaire groupe = request.Groupe.ToGroupePersistantBinaire();
                Jeton jeton = request.Jeton.ToJeton();
                // The project is looked up by the project name carried in the caller's token, not
                // by the session's project.
                RetourAvecErreur<ProjetServeur> projetRetour = ProjectServerCache.GetProjet(jeton.NomProjet);
                if (!projetRetour.TryGetRetour(out ProjetServeur projet))
                {
                    // A failed lookup returns its own error unchanged, so nothing is saved, no
                    // other user is registered and no cache is cleared.
                    return Task.FromResult(projetRetour.ToProto());
                }

                if (request.IsPrevenirAutreUsers)
                {
                    // This call has already run by the time the save's outcome is known, so the
                    // registration stands even when the save below reports an error or throws.
                    PersistanceSessionRegistry.EnregistrerTableAutresUsers(request.NomTable, groupe, jeton);
                }

                // The handler is looked up from the session key again, so a call whose session has
                // no handler throws here and ends in the catch block.
                RetourAvecErreur retour = PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee().EnregistrerTableCorrespondance(request.IsPrevenirAutreUsers, request.NomTable, groupe, request.TypeStockageMySystem.ToEnum(), jeton);
                // The project name for the cache clear comes from the session's project info,
                // which may differ from the token's project used for the lookup above.
                DispatcherCenterAPIHelper.ViderCacheProjetAsync(PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetInfosProjet().NomProjet);
                // The same group that was saved is wrapped in an item keyed by the
                // table-correspondence variable name and the table name; the empty strings fill
                // the remaining text fields.
                projet.OnEnregistrerItem(string.Empty, request.NomTable, new ItemPersistantBinaire(CacheClient.NomVariable.TableCorrespondance, request.NomTable, string.Empty, string.Empty, groupe));
                return Task.FromResult(retour.ToProto());
            }
            catch (Exception ex)
            {
                // Failures from any step, including request conversion and the project lookup, end
                // here with the exception logged and wrapped.
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur(ex).ToProto());
            }
        }

        /// <summary>
        /// The lock check runs first; its return value is not used, so it can only stop the delete
        /// by throwing, which sends the call to the catch block with no deletion attempted.
        /// </summary>
        public override Task<RetourAvecErreurProto> SupprimerTableCorrespondance(SupprimerTableCorrespondanceRequest request, ServerCallContext context)
        {
            try
            {
                Jeton jeton = request.Jeton.ToJeton();
                PersistanceSessionRegistry.VerifierSiTableEstVerrouille(request.TableNom, jeton);
                return Task.FromResult(PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee().SupprimerTableCorrespondance(request.TableNom, jeton).ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur(ex).ToProto());
            }
        }

        /// <summary>
        /// Unlike the delete, the lock check here also receives the group being added, and the
        /// storage type is converted from its proto enum before the add.
        /// </summary>
        public override Task<RetourAvecErreurProto> AjouterTableCorrespondance(AjouterTableCorrespondanceRequest request, ServerCallContext context)
        {
            try
            {
                GroupePersistantBinaire groupe = request.Groupe.ToGroupePersistantBinaire();
                Jeton jeton = request.Jeton.ToJeton();
                PersistanceSessionRegistry.VerifierSiTableEstVerrouille(request.TableNom, groupe, jeton);
                return Task.FromResult(PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee().AjouterTableCorrespondance(request.TableNom, groupe, request.TypeStockageMySystem.ToEnum(), jeton).ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur(ex).ToProto());
            }
        }

        /// <summary>
        /// A plain pass-through: no token is read and no lock is checked before the source file
        /// named in the request is deleted.
        /// </summary>
        public override Task<RetourAvecErreurProto> SupprimerFichierSource(SupprimerFichierSourceRequest request, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee().SupprimerFichierSource(request.NomFichier).ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur(ex).ToProto());
            }
        }

        /// <summary>
        /// The failure reply uses the generic RetourAvecErreur typed on GroupePersistantBinaire so
        /// that its ToProto matches this call's reply type.
        /// </summary>
        public override Task<RetourGroupePersistantBinaireProto> ChargerServeursFTP(Empty empty, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee().ChargerServeursFTP().ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur<GroupePersistantBinaire>(ex).ToProto());
            }
        }

        /// <summary>
        /// The persisted save runs first; if it throws, the registry is never updated, but if it
        /// returns an error result the registry update still runs, since the result is not checked.
        /// </summary>
        public override Task<RetourAvecErreurProto> EnregistrerServeursFTP(EnregistrerServeursFTPRequest request, ServerCallContext context)
        {
            try
            {
                GroupePersistantBinaire groupe = request.Groupe.ToGroupePersistantBinaire();
                RetourAvecErreur retour = PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee().EnregistrerServeursFTP(groupe);
                // The registry receives the group converted to a list form, together with the
                // caller's session key.
                PersistanceSessionRegistry.EnregistrerServeursFTP(groupe.ToGroupePersistantList(), MyGrpcHelper.GetCleSession(context));
                return Task.FromResult(retour.ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur(ex).ToProto());
            }
        }

        /// <summary>
        /// Not an override of the service base, so it is not exposed as a gRPC call by itself;
        /// every call logs an exception and returns it as an error result, never a group.
        /// </summary>
        public RetourAvecErreur<GroupePersistantBinaire> ChargerServeurSMTPGray()
        {
            try
            {
                throw new NotImplementedException("Plus supporté");
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<GroupePersistantBinaire>(ex);
            }
        }

        /// <summary>
        /// The product enum from the request selects which default error email group is loaded.
        /// </summary>
        public override Task<RetourGroupePersistantBinaireProto> ChargerEmailErreurParDefaut(ChargerEmailErreurParDefautRequest request, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee().ChargerEmailErreurParDefaut(request.EnumProduit.ToEnum()).ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur<GroupePersistantBinaire>(ex).ToProto());
            }
        }

        /// <summary>
        /// The product enum is passed to the persisted save, while the registry update below
        /// receives only the group and the session key.
        /// </summary>
        public override Task<RetourAvecErreurProto> EnregistrerEmailErreurParDefaut(EnregistrerEmailErreurParDefautRequest request, ServerCallContext context)
        {
            try
            {
                GroupePersistantBinaire groupe = request.Groupe.ToGroupePersistantBinaire();
                RetourAvecErreur retour = PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee().EnregistrerEmailErreurParDefaut(groupe, request.EnumProduit.ToEnum());
                PersistanceSessionRegistry.EnregistrerEmailErreurParDefaut(groupe, MyGrpcHelper.GetCleSession(context));
                return Task.FromResult(retour.ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur(ex).ToProto());
            }
        }

        /// <summary>
        /// Same load pattern as the other settings groups, with no request data beyond the session
        /// taken from the context.
        /// </summary>
        public override Task<RetourGroupePersistantBinaireProto> ChargerIdentifiantConnexion(Empty empty, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee().ChargerIdentifiantConnexion().ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur<GroupePersistantBinaire>(ex).ToProto());
            }
        }

        /// <summary>
        /// Persisted save first, then the registry copy for this session; a thrown save skips the
        /// registry update.
        /// </summary>
        public override Task<RetourAvecErreurProto> EnregistrerIdentifiantConnexion(EnregistrerIdentifiantConnexionRequest request, ServerCallContext context)
        {
            try
            {
                GroupePersistantBinaire groupe = request.Groupe.ToGroupePersistantBinaire();
                RetourAvecErreur retour = PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee().EnregistrerIdentifiantConnexion(groupe);
                PersistanceSessionRegistry.EnregistrerIdentifiantConnexion(groupe, MyGrpcHelper.GetCleSession(context));
                return Task.FromResult(retour.ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur(ex).ToProto());
            }
        }

        /// <summary>
        /// Loads the OneDrive properties group through the session's persistence object and returns
        /// it as a group proto.
        /// </summary>
        public override Task<RetourGroupePersistantBinaireProto> ChargerProprietesOneDrives(Empty empty, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee().ChargerProprietesOneDrives().ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur<GroupePersistantBinaire>(ex).ToProto());
            }
        }

        /// <summary>
        /// The registry is updated with the same group object that was passed to the persisted
        /// save.
        /// </summary>
        public override Task<RetourAvecErreurProto> EnregistrerProprietesOneDrives(EnregistrerProprietesOneDrivesRequest request, ServerCallContext context)
        {
            try
            {
                GroupePersistantBinaire proprietes = request.Groupe.ToGroupePersistantBinaire();
                var retour = PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee().EnregistrerProprietesOneDrives(proprietes);
                PersistanceSessionRegistry.EnregistrerProprietesOneDrives(proprietes, MyGrpcHelper.GetCleSession(context));
                return Task.FromResult(retour.ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur(ex).ToProto());
            }

        }

        /// <summary>
        /// Loads the OAuth token group through the session's persistence object; errors come back
        /// typed on GroupePersistantBinaire to fit the reply.
        /// </summary>
        public override Task<RetourGroupePersistantBinaireProto> ChargerTokensOAuth(Empty empty, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee().ChargerTokensOAuth().ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur<GroupePersistantBinaire>(ex).ToProto());
            }
        }

        /// <summary>
        /// Besides saving the group, each token it contains is rebuilt as a token object and
        /// registered with ControleurTokenOAuth under the session's project, so the token
        /// controller holds the saved tokens as well.
        /// </summary>
        public override Task<RetourAvecErreurProto> EnregistrerTokensOAuth(EnregistrerTokensOAuthRequest request, ServerCallContext context)
        {
            try
            {
                GroupePersistantBinaire proprietes = request.Groupe.ToGroupePersistantBinaire();
                // The handler is fetched once and reused for both the save and the project name
                // used when registering tokens.
                CallBackPersistanceHandler session = PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context));
                var retour = session.GetPersistanceMySystemOuLevee().EnregistrerTokensOAuth(proprietes);
                // The extraction works on a dictionary converted from the group after it was
                // saved, so it has no bearing on what was written; a null result means there is no
                // token list and the loop is skipped.
                GroupePersistantList groupesTokens = proprietes.ToGroupePersistantDico().GetGroupeListAndRemove(Projet.KeysTokensConfig);
                if (groupesTokens != null)
                {
                    // Entries that are not GroupePersistantDico are skipped without error.
                    foreach (GroupePersistantDico group in groupesTokens.OfType<GroupePersistantDico>())
                    {
                        TokenBase token;
                        // Only the CData token type gets a TokenCData; every other TypeToken
                        // value, including any not listed in the enum, gets a TokenOAuth.
                        if (group.GetPropriete<EnumTypeToken>("TypeToken") != EnumTypeToken.CData)
                        {
                            token = new TokenOAuth();
                        }
                        else
                        {
                            token = new TokenCData();
                        }

                        // The token reads its values from the dictionary entry using the Charger
                        // mode of EnumEnregistrerArgs.
                        token.Charger(group, MyPersistance.FW.Persistance.Interface.EnumEnregistrerArgs.Charger, false);
                        // Tokens are keyed by the session's project name; if AjouterToken throws
                        // partway through, tokens already added stay added and the registry notice
                        // below is skipped.
                        ControleurTokenOAuth.AjouterToken(session.GetInfosProjet().NomProjet, token);
                    }
                }

                // Unlike the other settings saves, the registry is told only the session key, not
                // the saved group.
                PersistanceSessionRegistry.EnregistrerTokensOAuth(MyGrpcHelper.GetCleSession(context));
                return Task.FromResult(retour.ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur(ex).ToProto());
            }
        }

        /// <summary>
        /// This reply carries a string, so the failure path builds a RetourAvecErreur typed on
        /// string.
        /// </summary>
        public override Task<RetourStringProto> ChargerProprietesCenter(Empty empty, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee().ChargerProprietesCenter().ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur<string>(ex).ToProto());
            }
        }

        /// <summary>
        /// The center path from the request goes to the persisted save first and then to the
        /// registry for this session.
        /// </summary>
        public override Task<RetourAvecErreurProto> EnregistrerProprietesCenter(EnregistrerProprietesCenterRequest request, ServerCallContext context)
        {
            try
            {
                var retour = PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee().EnregistrerProprietesCenter(request.CheminCenter);
                PersistanceSessionRegistry.EnregistrerProprietesCenter(request.CheminCenter, MyGrpcHelper.GetCleSession(context));
                return Task.FromResult(retour.ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur(ex).ToProto());
            }
        }

        /// <summary>
        /// A rename with no token and no lock check; the inheritance level from the request is
        /// passed through unchanged.
        /// </summary>
        public override Task<RetourAvecErreurProto> RenommerModele(RenommerModeleRequest request, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee().RenommerModele(request.PathDossier, request.AncienNom, request.NouveauNom, request.NiveauHeritage).ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur(ex).ToProto());
            }
        }

        /// <summary>
        /// Connection renames take the folder path plus the old and new names, with no lock check.
        /// </summary>
        public override Task<RetourAvecErreurProto> RenommerConnexion(RenommerConnexionRequest request, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee().RenommerConnexion(request.PathDossier, request.AncienNom, request.NouveauNom).ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur(ex).ToProto());
            }
        }

        /// <summary>
        /// Folder renames follow the same shape as connection renames: folder path, old name, new
        /// name.
        /// </summary>
        public override Task<RetourAvecErreurProto> RenommerDossier(RenommerDossierRequest request, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee().RenommerDossier(request.PathDossier, request.AncienNom, request.NouveauNom).ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur(ex).ToProto());
            }
        }

        /// <summary>
        /// The lock check receives both the old and new names, so a lock on either can stop the
        /// rename by throwing before the persistence call.
        /// </summary>
        public override Task<RetourAvecErreurProto> RenommerTableCorrespondance(RenommerTableCorrespondanceRequest request, ServerCallContext context)
        {
            try
            {
                Jeton jeton = request.Jeton.ToJeton();
                PersistanceSessionRegistry.VerifierSiTableEstVerrouille(request.AncienNom, request.NouveauNom, jeton);
                return Task.FromResult(PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee().RenommerTableCorrespondance(request.AncienNom, request.NouveauNom, jeton).ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur(ex).ToProto());
            }
        }

        /// <summary>
        /// Acts only on the registry with the caller's token; the session key is not read, and
        /// success is reported whenever the call does not throw.
        /// </summary>
        public override Task<RetourAvecErreurProto> DeverrouillerTablesCorrespondances(JetonProto request, ServerCallContext context)
        {
            try
            {
                PersistanceSessionRegistry.DeverrouillerTablesCorrespondances(request.ToJeton());
                return Task.FromResult(RetourAvecErreur.OperationReussie.ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur(ex).ToProto());
            }
        }

        /// <summary>
        /// Mirror of the unlock call: the token alone identifies the locks, and OperationReussie is
        /// returned unless the registry throws.
        /// </summary>
        public override Task<RetourAvecErreurProto> VerrouillerTablesCorrespondances(JetonProto request, ServerCallContext context)
        {
            try
            {
                PersistanceSessionRegistry.VerrouillerTablesCorrespondances(request.ToJeton());
                return Task.FromResult(RetourAvecErreur.OperationReussie.ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur(ex).ToProto());
            }
        }
    }
}
