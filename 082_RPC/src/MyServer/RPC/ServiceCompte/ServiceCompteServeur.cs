/*
 * Serves a gRPC account service in which GetComptes asks one shared CompteSimple for the accounts
 * and maps either the list or its error into a RetourListInfoCompteDTOProto, while Fermer disposes
 * that same instance. GetComptes reports failures in the Erreur field rather than as gRPC faults.
 */
using System;
using System.Threading.Tasks;
using Grpc.Core;
using TelbeZa.RPC;
using MyServer.Service.Compte;
using MyKernel.BI.Service.Compte;
using System.Linq;
using MyException.FW.Classe;
using MyIdentity.Service.Converters;
using MyKernel.RPC.Client.Converters;

namespace MyServer.RPC.ServiceCompte
{
    public sealed class ServiceCompteServeur : CompteService.CompteServiceBase
    {
        /// <summary>
        /// Created once per service object and used by every call until Fermer disposes it.
        /// </summary>
        readonly ICompteSimple compteSimple = new CompteSimple();

        public ServiceCompteServeur()
        {
        }

        public override async Task<RetourListInfoCompteDTOProto> GetComptes(Empty request, ServerCallContext context)
        {
            try
            {
                var retour = compteSimple.GetComptes();
                // When the result carries no list, its error is converted and returned with Liste
                // left unset.
                if (!retour.TryGetRetour(out var comptes))
                {
                    return new RetourListInfoCompteDTOProto()
                    {
                        Erreur = retour.ToProto()
                    };
                }

                // Each account is mapped to its proto form by ToProto and added to the repeated
                // InfoComptes field.
                return await Task.FromResult(new RetourListInfoCompteDTOProto
                {
                    Liste = new ListInfoCompteDTOProto
                    {
                        InfoComptes = { comptes.Select(proto => proto.ToProto()) }
                    }
                });
            }
            catch (Exception ex)
            {
                // Any exception, including one thrown during conversion, is logged and then
                // returned as an error reply.
                GalroVik.FW.Helper.Journal.EcrireException(ex);
                return new RetourListInfoCompteDTOProto()
                {
                    Erreur = ex.ToProto()
                };
            }
        }

        /// <summary>
        /// Releases the shared CompteSimple and replies with an empty message.
        /// </summary>
        public override Task<Empty> Fermer(Empty request, ServerCallContext context)
        {
            ((IDisposable)compteSimple).Dispose();
            return Task.FromResult(new Empty());
        }
    }
}
