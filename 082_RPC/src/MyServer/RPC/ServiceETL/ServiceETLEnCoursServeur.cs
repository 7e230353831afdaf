/*
 * Answers over gRPC whether an ETL run is currently working on a given model of a given project,
 * and also serves a version query and a close call that does nothing. IsETLEnCours reads the
 * running ETL contexts from ControleurETL, filters them, and asks each engine for its in-progress
 * tasks. Any exception is logged and sent back in the response's Erreur field instead of failing
 * the call.
 */
using Grpc.Core;
using MyIdentity.Service.Converters;
using MyIdentity.BI.MyEditeur;
using MyIdentity.BI.Metier;
using IdentityModel.Client;
using GalroVik.FW.Helper;

namespace MyServer.RPC.ServiceETL
{
    public sealed class ServiceETLEnCoursServeur : TelbeZa.RPC.ETLEnCoursService.ETLEnCoursServiceBase
    {
        public ServiceETLEnCoursServeur()
        {

        }

        public override async Task<TelbeZa.RPC.GetVersionResponse> GetVersion(TelbeZa.RPC.Empty request, ServerCallContext context)
        {
            // The version string comes from Editeur.VersionComplete, wrapped in an
            // already-completed task.
            return await Task.FromResult(new TelbeZa.RPC.GetVersionResponse() { InfoVersion = Editeur.VersionComplete });
        }

        public override async Task<TelbeZa.RPC.Empty> Fermer(TelbeZa.RPC.Empty request, ServerCallContext context)
        {
            // Fermer does no work and returns an empty reply.
            return await Task.FromResult(new TelbeZa.RPC.Empty());
        }

        public override async Task<TelbeZa.RPC.IsETLEnCoursResponse> IsETLEnCours(TelbeZa.RPC.IsETLEnCoursRequest request, ServerCallContext context)
        {
            try
            {
                // Null entries are skipped before the match: a running ETL of the client's project
                // (NomProjet) that loads the client's model (IdModele).
                bool isEnCours = ((IEnumerable<EtlRunContext>)ControleurETL.GetRunningEtls()).Where(p => p != null).Where(p => p.JetonIdentification?.NomProjet == request.NomProjet).Where(a => a.ETLEnCours)
                    .Any(p => p.Etl.IsOperationEnCours().Retour?.TachesEnCours.Any(t => t.IdItem == request.IdModele) ?? false);
                // IsEnCours is false when no context matches, or when IsOperationEnCours returns a
                // null Retour, through the ?? false.
                return await Task.FromResult(new TelbeZa.RPC.IsETLEnCoursResponse() { IsEnCours = isEnCours});
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                // The caller gets the error in Erreur, and IsEnCours stays at its default value.
                return new TelbeZa.RPC.IsETLEnCoursResponse() { Erreur = ConverterIdentityHelper.ToProto(ex) };
            }
        }
    }
}
