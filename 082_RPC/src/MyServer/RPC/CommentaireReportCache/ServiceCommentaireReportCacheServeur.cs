/*
 * Serves comment lookups over gRPC by reading the requested id from the report comment cache. The
 * comment comes back as the Valeur of the reply, or an Erreur is set instead. No exception leaves
 * the call; every failure becomes an error payload, so clients must check which field is set.
 */
using Grpc.Core;
using MyException.FW.Classe;
using GalroVik.FW.Helper;
using TelbeZa.RPC;
using MyServer.Service.Classe.CommentaireReportCache;
using MyTranslation.FW;

namespace MyServer.RPC.CommentaireReportCache
{
    public sealed class ServiceCommentaireReportCacheServeur : CommentaireReportCacheService.CommentaireReportCacheServiceBase
    {
        #region Ctr
        public ServiceCommentaireReportCacheServeur()
        { }
        #endregion

        #region Membre
        public override Task<RetourStringProto> GetCommentaire(CommentaireRequest request, ServerCallContext context)
        {
            try
            {
                var commentaire = MyServer.Service.Classe.CommentaireReportCache.CommentaireReportCache.RecupererCommentaire(request.IdCommentaire);

                // A null comment and an empty comment are both treated as not found, so an empty
                // cached comment can never be returned as a value.
                if(string.IsNullOrEmpty(commentaire))
                {
                    RetourAvecErreur<string> retour = new(
                    retour: string.Empty,
                    isOperationReussie: false,
                    messageErreur: Traduction.rs_LeCommentaireNestPasRetrouveVeuillezRelancer);

                    return Task.FromResult(new RetourStringProto() { Erreur = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(retour) });
                }

                return Task.FromResult(new RetourStringProto() { Valeur = commentaire});
            }
            catch (Exception ex)
            {
                // The exception is logged before it is converted, because the client only receives
                // its proto form.
                Journal.EcrireException(ex: ex, prefixe: null);
                return Task.FromResult(new RetourStringProto() { Erreur = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(ex) });
            }
        }
        #endregion
    }
}
