using Grpc.Core;
using MyIdentity.Service.Converters;
using MyKernel.BI;
using MyKernel.BI.Classe;
using MyKernel.RPC.Client.Converters;
using TelbeZa.RPC;
using System.Linq;
using System.Threading.Tasks;
using MyKernel.Engine.Helpers;
using MyKernel.Engine.Classes.ClasseurContainers;
using MyKernel.BI.BI.Classe;
using System.Collections.Generic;
using GalroVik.RPC.Server.Helper;

namespace MyServer.RPC
{
    public sealed partial class ServicePersistanceMySystemServeur : PersistanceMySystemService.PersistanceMySystemServiceBase
    {

        /// <summary>
        /// Failures never become gRPC status codes here. They are logged and returned in Erreur, so
        /// the call itself always completes normally.
        /// </summary>
        public override Task<IsTablesCorrespondancesVerrouilledResponse> IsTablesCorrespondancesVerrouilled(Empty empty, ServerCallContext context)
        {
            try
            {
                (bool resultat, Jeton? jeton) = PersistanceSessionRegistry.IsTablesCorrespondancesVerrouilled();
                // When no token comes back, the Jeton field is left unset. Clients tell "no
                // holder" apart from a holder by whether the field is present.
                return Task.FromResult(new IsTablesCorrespondancesVerrouilledResponse
                {
                    Retour = new BoolJetonProto
                    {
                        Bool = resultat,
                        Jeton = jeton?.ToProto(),
                    },
                    Erreur = MyException.FW.Classe.RetourAvecErreur.OperationReussie.ToProto(),
                });
            }
            catch (System.Exception esx)
            {
                GalroVik.FW.Helper.Journal.EcrireException(esx, null);
                // On failure, Retour is left unset, so the client receives only the error and no
                // lock state.
                return Task.FromResult(new IsTablesCorrespondancesVerrouilledResponse()
                {
                    Erreur = new MyException.FW.Classe.RetourAvecErreur(esx).ToProto()
                });
            }
        }

        /// <summary>
        /// The token identifies who releases the ETL management lock. Any failure is reported
        /// through the returned error object, not thrown to the client.
        /// </summary>
        public override Task<RetourAvecErreurProto> DeverrouillerGestionETL(JetonProto request, ServerCallContext context)
        {
            try
            {
                PersistanceSessionRegistry.DeverrouillerGestionETL(request.ToJeton());
                return Task.FromResult(MyException.FW.Classe.RetourAvecErreur.OperationReussie.ToProto());
            }
            catch (System.Exception esz)
            {
                GalroVik.FW.Helper.Journal.EcrireException(esz, null);
                return Task.FromResult(new MyException.FW.Classe.RetourAvecErreur(esz).ToProto());
            }
        }

        /// <summary>
        /// The token is recorded as the holder of the ETL management lock. A refusal or exception
        /// comes back as an error object.
        /// </summary>
        public override Task<RetourAvecErreurProto> VerrouillerGestionETL(JetonProto request, ServerCallContext context)
        {
            try
            {
                PersistanceSessionRegistry.VerrouillerGestionETL(request.ToJeton());
                return Task.FromResult(MyException.FW.Classe.RetourAvecErreur.OperationReussie.ToProto());
            }
            catch (System.Exception esz)
            {
                GalroVik.FW.Helper.Journal.EcrireException(esz, null);
                return Task.FromResult(new MyException.FW.Classe.RetourAvecErreur(esz).ToProto());
            }
        }

        public override Task<IsGestionETLVerrouilledResponse> IsGestionETLVerrouilled(Empty empty, ServerCallContext context)
        {
            try
            {
                (bool resultat, Jeton? jeton) = PersistanceSessionRegistry.IsGestionETLVerrouilled();
                return Task.FromResult(new IsGestionETLVerrouilledResponse
                {
                    Retour = new BoolJetonProto
                    {
                        Bool = resultat,
                        Jeton = jeton?.ToProto(),
                    },
                    Erreur = MyException.FW.Classe.RetourAvecErreur.OperationReussie.ToProto(),
                });
            }
            catch (System.Exception esy)
            {
                GalroVik.FW.Helper.Journal.EcrireException(esy, null);
                (bool resultat, Jeton? jeton) = PersistanceSessionRegistry.IsGestionETLVerrouilled();
                return Task.FromResult(new IsGestionETLVerrouilledResponse()
                {
                    Retour = new BoolJetonProto
                    {
                        Bool = resultat,
                        Jeton = jeton?.ToProto(),
                    },
                    Erreur = new MyException.FW.Classe.RetourAvecErreur(esy).ToProto()
                });
            }
        }

        public override Task<RetourAvecErreurProto> EcrireLogExpeditionCSV(EcrireLogExpeditionCSVRequest request, ServerCallContext context)
        {
            try
            {
                // The null-forgiving operator only silences the compiler. A null from the
                // converter reaches the engine, and any exception it raises there is caught below.
                LogExpeditionCSV log = MyKernel.RPC.Client.Converters.ConverterMyPersistanceMySystemHelper.ToObjet(request.Log)!;
                // The session is resolved from the key carried in this call's context, so the CSV
                // is written by that client's own engine.
                return Task.FromResult(PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee().EcrireLogExpeditionCSV(log, request.IsAvecBOM).ToProto());
            }
            catch (System.Exception esx)
            {
                GalroVik.FW.Helper.Journal.EcrireException(esx, null);
                return Task.FromResult(new MyException.FW.Classe.RetourAvecErreur(esx).ToProto());
            }
        }

        public override Task<RetourAvecErreurProto> EcrireLogExpeditionErrorCSV(EcrireLogExpeditionErrorCSVRequest request, ServerCallContext context)
        {
            try
            {
                // The same error-log type serves both expedition and ETL errors. PathSpecial
                // selects the target path.
                LogDetailErreur log = MyKernel.RPC.Client.Converters.ConverterMyPersistanceMySystemHelper.ToObjet(request.Log)!;
                return Task.FromResult(PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee().EcrireLogExpeditionErrorCSV(log, request.IsAvecBOM, request.PathSpecial).ToProto());
            }
            catch (System.Exception esx)
            {
                GalroVik.FW.Helper.Journal.EcrireException(esx, null);
                return Task.FromResult(new MyException.FW.Classe.RetourAvecErreur(esx).ToProto());
            }
        }

        public override Task<RetourAvecErreurProto> EcrireLogETLCSV(EcrireLogETLCSVRequest request, ServerCallContext context)
        {
            try
            {
                LogETLCSV log = MyKernel.RPC.Client.Converters.ConverterMyPersistanceMySystemHelper.ToObjet(request.Log)!;
                return Task.FromResult(PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee().EcrireLogETLCSV(log, request.IsAvecBOM).ToProto());
            }
            catch (System.Exception esx)
            {
                GalroVik.FW.Helper.Journal.EcrireException(esx, null);
                return Task.FromResult(new MyException.FW.Classe.RetourAvecErreur(esx).ToProto());
            }
        }

        public override Task<RetourAvecErreurProto> EcrireLogETLErrorCSV(EcrireLogETLErrorCSVRequest request, ServerCallContext context)
        {
            try
            {
                // The same error-log type serves both expedition and ETL errors. PathSpecial
                // selects the target path.
                LogDetailErreur log = MyKernel.RPC.Client.Converters.ConverterMyPersistanceMySystemHelper.ToObjet(request.Log)!;
                return Task.FromResult(PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee().EcrireLogETLErrorCSV(log, request.IsAvecBOM, request.PathSpecial).ToProto());
            }
            catch (System.Exception esx)
            {
                GalroVik.FW.Helper.Journal.EcrireException(esx, null);
                return Task.FromResult(new MyException.FW.Classe.RetourAvecErreur(esx).ToProto());
            }
        }

        public override Task<RetourAvecErreurProto> ViderJournal(ViderJournalRequest request, ServerCallContext context)
        {
            try
            {
                // TypeLog picks which journal is cleared, and IsErreur picks the error journal
                // rather than the normal one.
                return Task.FromResult(PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee().ViderJournal(request.TypeLog.ToEnum(), request.IsErreur, request.IsAvecBOM).ToProto());
            }
            catch (System.Exception esz)
            {
                GalroVik.FW.Helper.Journal.EcrireException(esz, null);
                return Task.FromResult(new MyException.FW.Classe.RetourAvecErreur(esz).ToProto());
            }
        }

#if DOUBLON
        /// <summary>
        /// This method has no try/catch, unlike the others. Any engine or session exception reaches
        /// gRPC as a failed call, not as an error inside the returned proto.
        /// </summary>
        public override async Task<RetourListeLogHistoriqueLancementProto> GetHistoriqueLancementsFromLog(GetHistoriqueLancementsFromLogRequest request, ServerCallContext context)
        {
            // A missing DateTimeFin is passed to the engine as null. Protobuf message fields
            // default to null when unset.
            var retour = await PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetEngine().GetHistoriqueLancementFromLogAsync(request.IsAvecDesactive, request.IsTestEnregistrementLigneCommande, request.DateTimeFin?.ToDateTime());
            return retour.ToProto();
        }
#endif

#if DOUBLON
        /// <summary>
        /// Like the launch history call, this method does not catch exceptions, so failures surface
        /// as RPC errors.
        /// </summary>
        public override async Task<RetourListeLogHistoriqueLancementProto> GethistoriqueLancementProgrammationFromLog(GethistoriqueLancementProgrammationFromLogRequest request, ServerCallContext context)
        {
            var retour = await PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetEngine().GetHistoriqueLancementProgrammationFromLogAsync();
            return retour.ToProto();
        }
#endif

#if DOUBLON
        /// <summary>
        /// This method does not catch exceptions either, so failures surface as RPC errors.
        /// </summary>
        public override async Task<RetourListeLogDetailProto> GetDetailsFromLog(GetDetailsFromLogRequest request, ServerCallContext context)
        {
            // TypeLog is optional. When it is unset, null goes to the engine rather than a default
            // enum value.
            var retour = await PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetEngine().GetDetailsFromLogAsync(request.TypeLog?.ToEnum(), request.IdLog);
            return retour.ToProto();
        }
#endif

        public override Task<GetImpactEtDependanceItemsImpactedResponse> GetImpactEtDependanceItemsImpacted(GetImpactEtDependanceItemsImpactedRequest request, ServerCallContext context)
        {
            try
            {
                // The session is fetched once and reused, so the project name and both engine
                // calls refer to the same client session.
                CallBackPersistanceHandler session = PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context));
                var projet = ProjectServerCache.GetProjet(session.GetCleSession().NomProjet).Retour;
                // An unknown or unscanned project gives a response with only Erreur set and no
                // Valeur. Callers must check Erreur before reading the result.
                if (projet == null)
                {
                    return Task.FromResult(new GetImpactEtDependanceItemsImpactedResponse()
                    {
                        Erreur = new MyException.FW.Classe.RetourAvecErreur(false, MyTranslation.FW.Traduction.rs_ProjetNonRetrouveOuNonScanne, null, false, null).ToProto()
                    });
                }
                // Keys are built as (IdentifiantModele, IdentifiantChamp) in that order. The project lookup and
                // the workbook lookup must use the same tuple order, or the merge below will not
                // line up entries for the same field.
                List<(string, string)> clesChamp = request.ClesChamp.Select(x => (x.IdentifiantModele, x.IdentifiantChamp)).ToList();

                var retour = projet.GetImpactEtDependanceItemImpacted(clesChamp);

                // The engine fills reader impacts into retour itself, so this call has to run
                // after the project lookup creates the dictionary and before the merge.
                session.GetEngine().ChargerImpactsEtDependancesLecteurs(retour);

                var retourClasseur = session.GetEngine().GetImpactsEtDependancesClasseursImpacted(clesChamp);
                // If the workbook lookup fails, its error is dropped. The response still succeeds
                // and holds only the project and reader impacts.
                if (retourClasseur.IsOperationReussie)
                {
                    foreach (var retourItem in retourClasseur.Retour!)
                    {
                        // Merge step: if the project found 2 items for a key and the workbook
                        // lookup found 3, that key ends up with 5. A key known only to the
                        // workbook lookup gets a new list. Duplicate items are not removed.
                        if(!retour.ContainsKey(retourItem.Key))
                        {
                            retour[retourItem.Key] = new List<ImpactEtDependanceItemImpacted>();
                        }
                        retour[retourItem.Key].AddRange(retourItem.Value);
                    }
                }

                var response = (new GetImpactEtDependanceItemsImpactedResponse()
                {
                    Valeur = new ItemsImpactedParChampsProto()
                    {
                        ItemsImpactedParCleChamp = { retour.Select(kvp => kvp.ToProto()) }
                    },
                });
                return Task.FromResult(response);
            }
            catch (System.Exception esx)
            {
                GalroVik.FW.Helper.Journal.EcrireException(esx, null);
                return Task.FromResult(new GetImpactEtDependanceItemsImpactedResponse()
                {
                    Erreur = new MyException.FW.Classe.RetourAvecErreur(esx).ToProto()
                });
            }
        }

        public override Task<GetImpactEtDependanceModelesResponse> GetImpactEtDependanceModeles(GetImpactEtDependanceModelesRequest request, ServerCallContext context)
        {
            try
            {
                var projet = ProjectServerCache.GetProjet(PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetCleSession().NomProjet).Retour;
                // As with the field lookup, a missing project gives an error-only response with
                // Valeur unset.
                if (projet == null)
                {
                    return Task.FromResult(new GetImpactEtDependanceModelesResponse()
                    {
                        Erreur = new MyException.FW.Classe.RetourAvecErreur(false, MyTranslation.FW.Traduction.rs_ProjetNonRetrouveOuNonScanne, null, false, null).ToProto()
                    });
                }

                // Unlike the field lookup, this result comes only from the project cache, with no
                // reader or workbook merge.
                var retour = projet.GetImpactEtDependanceModeles(request.IdentifiantModeles);

                var response = (new GetImpactEtDependanceModelesResponse()
                {
                    Valeur = new ItemsImpactedParModeleProto()
                    {
                        ItemsImpactedParCleModele = { retour.Select(kvp => kvp.ToProto()) }
                    },
                });
                return Task.FromResult(response);
            }
            catch (System.Exception esx)
            {
                GalroVik.FW.Helper.Journal.EcrireException(esx, null);
                return Task.FromResult(new GetImpactEtDependanceModelesResponse()
                {
                    Erreur = new MyException.FW.Classe.RetourAvecErreur(esx).ToProto()
                });
            }
        }
    }
}
