using MyIdentity.Service.Converters;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MyKernel.BI.BI.Classe;
using MyKernel.BI;
using GalroVik.RPC.Server.Helper;
using MyKernel.RPC.Client.Converters;
using MyPersistance.FW.Wcf.Session;
using MyPersistance.FW.Persistance.Classe;
using MyKernel.RPC.Client.Helper;
using TelbeZa.RPC;
using MyKernel.Server.BI.Tableau;
using MyKernel.RPC.Client;
using MyPersistance.FW.Wcf.Classe;
using MyCore.FW;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Interface;
using MyIdentity.Service;
using MyKernel.BI.Moteur.MyEnum;
using MyPersistance.FW.Moteur;
using MyException.FW.Classe;
using GalroVik.RPC.Client;
using GalroVik.RPC.Server.Classe;
using MyPersistance.FW.DataSource;
using MyPersistance.FW.Helper;
using MyKernel.BI.BI.Moteur;
using MyKernel.BI.BI.Classe.DifferentielPersistance;
using MyServer.RPC.ServiceProgrammation;
using MyServer.Service;
using MyPersistance.FW.Constante;
using MyException.FW.Interface;
using Grpc.Core;
using static PersistanceSessionRegistry;
using GalroVik.FW.Classe;

namespace MyServer.RPC
{
    /// <summary>
    /// Ce service est appelable par les clients
    /// </summary>
    public sealed partial class ServicePersistanceMySystemServeur : TelbeZa.RPC.PersistanceMySystemService.PersistanceMySystemServiceBase
    {
#if HORS_BUILD
        /// <summary>
        /// Tests an alert for the session's user and project. Any exception is logged and returned
        /// inside the reply instead of failing the call.
        /// </summary>
        public override async Task<RetourAvecErreurProto> TesterAlerte(TesterAlerteRequest request, Grpc.Core.ServerCallContext context)
        {
            try
            {
                // The user identity and the project both come from the same session, found by the
                // key carried in the call context.
                var cleSession = MyGrpcHelper.GetCleSession(context);
                var identifiant = ctx(cleSession).MyId;
                var projet = ctx(cleSession).Projet;
                var ge = request.GpIdentifiantConnexion.ToGroupePersistantBinaire();


                // The alert test runs synchronously, so it is moved to a worker task. The
                // conversion to proto happens inside that task too.
                var retour = await Task.Factory.StartNew(() => MyId.Service.ExecuterDepuisIClient.TesterAlerte(identifiant, projet, ge).ToProto());
                return retour;
            }
            catch (Exception e)
            {
                GalroVik.FW.Helper.Journal.EcrireException(e);
                // The error reply uses the same result type as the success path, so the client
                // decodes both replies the same way.
                var retour = await Task.Run(() => new RetourAvecErreur<ValueTuple<EnumTypeResultatTestAlerte, string>>(e, true).ToProto());
                return retour;
            }
        }
#endif

        /// <summary>
        /// Returns the identifiers of the session project's dashboards that changed since the
        /// versions the client sent, keyed by identifier.
        /// </summary>
        public override async Task<GetDashboardsModifiedResponse> GetDashboardsModified(GetDashboardsModifiedRequest request, ServerCallContext context)
        {
            try
            {
                var session = ctx(MyGrpcHelper.GetCleSession(context));

                // Each dashboard the client sent is keyed by its identifier with its version, as 065's client
                // sends them (Dashboards).
                var eae = await ProjectServerCache.GetDashboardsModified(session.Projet.NomProjet, request.Dashboards.ToDictionary(p => p.Identifiant, p => p.Version));

                if (eae.TryGetRetour(out var res))
                {
                    // On success, Erreur is still filled with OperationReussie, so the client
                    // always finds a status. The identifiers go where 065's client reads them (Retour).
                    return new GetDashboardsModifiedResponse { Retour = { res}, Erreur = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(RetourAvecErreur.OperationReussie) };
                }
                else
                {
                    return new GetDashboardsModifiedResponse { Erreur = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(eae) };
                }
            }
            catch (Exception e)
            {
                GalroVik.FW.Helper.Journal.EcrireException(e);
                // On an exception, Retour stays empty and Erreur carries the exception.
                return new GetDashboardsModifiedResponse() { Erreur = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(new RetourAvecErreur<IEnumerable<(string, GroupePersistantBinaire)>>(e, true)) };
            }
        }
    }
}
