using Grpc.Core;
using System.Threading.Tasks;
using MyKernel.RPC.Client.Converters;
using GalroVik.FW.Helper;
using MyIdentity.Service.Converters;
using MyIdentity.RPC.Server.Converters;
using TelbeZa.RPC;

namespace MyServer.RPC.ServicePersistanceLicence
{
    public sealed partial class ServicePersistanceLicenceServeur : PersistanceLicenceService.PersistanceLicenceServiceBase
    {
        /// <summary>
        /// Every method here catches any exception, logs it and sends it back in the reply's Erreur
        /// field, so the call still ends with gRPC status OK. Clients must check Erreur rather than
        /// rely on an RpcException.
        /// </summary>
        public override async Task<RetourStringProto> GenererEtGetClientSecretEmbedded(GenererEtGetClientSecretEmbeddedRequest Request, ServerCallContext context)
        {
            try
            {
                return ConverterKernelHelper.ToProto(persistanceLicence.GenererEtGetClientSecretEmbedded(
                    Request.CompteId.ToDto(),
                    Request.NomProjet.ToDto(),
                    Request.IsReinitialiser
                    ));
            }
            catch (System.Exception ex)
            {
                // The exception is logged before the reply is built, so it is still recorded if
                // converting it with ex.ToProto throws and that error escapes as a gRPC fault.
                Journal.EcrireException(ex);
                // On failure only Erreur is set; the value field keeps its protobuf default.
                return new RetourStringProto()
                {
                    Erreur = ex.ToProto()
                };
            }
        }

        public override async Task<RetourInfoProjetEmbeddedProto> GetProjetEmbedded(GetProjetEmbeddedRequest Request, ServerCallContext context)
        {
            try
            {
                // The ClientId string goes to the store as it is, with no ToDto conversion, unlike
                // the account-based calls.
                return persistanceLicence.GetProjetEmbedded(
                    Request.ClientId
                    ).ToRetourInfoProjetEmbeddedProto();
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourInfoProjetEmbeddedProto()
                {
                    Erreur = ex.ToProto()
                };
            }
        }

#if DOUBLON
        public override async Task<RetourIntProto> GetCountUsersActif(PingProto Request, ServerCallContext context)
        {
            try
            {
                return persistanceLicence.GetCountUsersActif().ToProto();
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourIntProto()
                {
                    Erreur = ex.ToProto()
                };
            }
        }
#endif

#if DOUBLON
        public override async Task<RetourListUserLicenceDTOProto> GetUsersActif(PingProto Request, ServerCallContext context)
        {
            try
            {
                return persistanceLicence.GetUsersActif().ToRetourUserLicenceDTOProto();
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourListUserLicenceDTOProto()
                {
                    Erreur = ex.ToProto()
                };
            }
        }
#endif

        public override async Task<RetourAvecErreurProto> SynchroniserLicences(SynchroniserLicencesRequest Request, ServerCallContext context)
        {
            try
            {
                // IdsLicenceToDelete is a repeated field, so an empty list arrives as an empty
                // collection rather than null.
                return persistanceLicence.SynchroniserLicences(
                    Request.CleLicence,
                    Request.IdsLicenceToDelete.ToListString(),
                    Request.Affectation.ToDto()
                    ).ToProto();
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                // For RetourAvecErreurProto replies, ex.ToProto() already produces the whole
                // reply, so no wrapper object is built around it.
                return ex.ToProto();
            }
        }

#if DOUBLON
        public override async Task<RetourBoolProto> GetIsAutoriserIframeCenter(PingProto Request, ServerCallContext context)
        {
            try
            {
                return persistanceLicence.GetIsAutoriserIframeCenter().ToProto();
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourBoolProto()
                {
                    Erreur = ex.ToProto()
                };
            }
        }
#endif

        // ===============
        // SupprimerCompteAsync
        // ===============
        public override async Task<RetourAvecErreurProto> SupprimerCompteAsync(InfoCompteDTOProto Request, ServerCallContext context)
        {
            try
            {
                // The await sits inside the try so that a faulted deletion task is caught and
                // logged here. Returning the task without awaiting it would let the failure escape
                // this handler.
                return (await persistanceLicence.SupprimerCompteAsync(Request.ToDto())).ToProto();
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                // The error goes back as a plain RetourAvecErreurProto, the same shape a
                // successful deletion returns.
                return ex.ToProto();
            }
        }

        public override async Task<RetourDateTimeProto> SetDateFinEvaluationEmbedded(CompteIdProto Request, ServerCallContext context)
        {
            try
            {
                // The date comes from the store's result; the request only identifies the account.
                return persistanceLicence.SetDateFinEvaluationEmbedded(Request.ToDto()).ToRetourDateTimeProto();
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                // On failure the date field keeps its protobuf default, so a client must check
                // Erreur before reading it.
                return new RetourDateTimeProto()
                {
                    Erreur = ex.ToProto()
                };
            }
        }

        public override async Task<RetourAvecErreurProto> ModifierSource(ProjectDTOProto Request, ServerCallContext context)
        {
            try
            {
                return persistanceLicence.ModifierSource(Request.ToDto()).ToProto();
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                return ex.ToProto();
            }
        }

        public override async Task<RetourStringProto> GetNomCompteById(CompteIdProto Request, ServerCallContext context)
        {
            try
            {
                return persistanceLicence.GetNomCompteById(Request.ToDto()).ToProto();
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourStringProto()
                {
                    Erreur = ex.ToProto()
                };
            }
        }

        public override async Task<RetourBoolProto> HasExtensionActive(CompteIdProto Request, ServerCallContext context)
        {
            try
            {
                return persistanceLicence.HasExtensionActive(Request.ToDto()).ToProto();
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourBoolProto()
                {
                    Erreur = ex.ToProto()
                };
            }
        }
    }
}
