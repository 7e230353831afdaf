using MyException.FW.Classe;
using GalroVik.FW.Helper;
using MyIdentity.BI;
using MyIdentity.BI.DTO;
using MyIdentity.RPC.Server.Converters;
using MyIdentity.Service;
using MyIdentity.Service.Converters;
using MyIdentityProvider.Service.Converters;
using MyKernel.RPC.Client.Converters;
using TelbeZa.RPC;
using System;
using System.Threading.Tasks;

namespace MyServer.RPC.ServicePersistanceLicence
{
    public sealed partial class ServicePersistanceLicenceServeur : PersistanceLicenceService.PersistanceLicenceServiceBase
    {
        #region SetEndEvaluationDateUser

        /// <summary>
        /// GetSetEndEvaluationDateUser calls SetEndEvaluationDateUser, so despite the Get prefix
        /// this call sets the user's evaluation end date and returns the resulting nullable date.
        /// </summary>
        public async override Task<RetourDateTimeNullableProto> GetSetEndEvaluationDateUser(UserIdProto request, Grpc.Core.ServerCallContext context)
        {
            // Every method in this class follows one rule: exceptions never travel to the client
            // as gRPC faults, they are logged and carried in the Erreur field of a normal reply,
            // so callers must check Erreur before reading the value.
            try
            {
                return persistanceLicence.SetEndEvaluationDateUser(request.ToDto()).ToRetourDateTimeNullableProto();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourDateTimeNullableProto { Erreur = ex.ToProto() };
            }
        }

        #endregion

        #region GetCompteSystemeById

        public async override Task<RetourCompteSystemeDTOProto> GetCompteSystemeById(CompteIdProto request, Grpc.Core.ServerCallContext context)
        {
            try
            {
                return ConverterPersistanceLicence.ToRetourCompteSystemeDTOProto(persistanceLicence.GetCompteSystemeById(request.ToDto()));
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourCompteSystemeDTOProto { Erreur = ex.ToProto() };
            }
        }

        #endregion

        #region AjouterCompte

        public async override Task<RetourInfoCompteDTOProto> AjouterCompteAsync(AjouterCompteAsyncRequest request, Grpc.Core.ServerCallContext context)
        {
            try
            {
                // AjouterCompte and ModifierUtilisateur are the only methods that await; the
                // others run synchronously inside an async method, so the thread blocks until the
                // persistance call returns.
                return (await persistanceLicence.AjouterCompteAsync(request.CleLicence, request.NomCompte.ToDto(), request.Edition.ToDto(), request.ConfigurationIdentityProvider.ToDto(), request.IsSynchroAuto)).ToRetourCompteDTOProto();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourInfoCompteDTOProto { Erreur = ex.ToProto() };
            }
        }

        #endregion

        #region SupprimerUtlisateurs

        /// <summary>
        /// The RPC name says utilisateurs but it deletes the extensions listed in the request; the
        /// proto method name is kept as it stands so existing clients still bind to it.
        /// </summary>
        public async override Task<RetourAvecErreurProto> SupprimerUtlisateurs(ListExtensionDTOProto request, Grpc.Core.ServerCallContext context)
        {
            try
            {
                // An empty Extension list is passed straight through, so the outcome for zero
                // items depends entirely on SupprimerExtensions.
                return persistanceLicence.SupprimerExtensions(request.Extension.ToObjet()).ToProto();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                // Methods returning RetourAvecErreurProto have no value field, so the converted
                // exception itself is the whole reply.
                return ex.ToProto();
            }
        }

        #endregion

        #region GetSerialServer

#if DOUBLON
        public async override Task<RetourStringProto> GetSerialServer(VideProto _, Grpc.Core.ServerCallContext context)
        {
            try
            {
                // The converter is fully qualified here, which keeps this call bound to the Kernel
                // ToProto for strings if another imported converter namespace offers a matching
                // overload.
                return MyKernel.RPC.Client.Converters.ConverterKernelHelper.ToProto(persistanceLicence.GetSerialServer());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourStringProto { Erreur = ex.ToProto() };
            }
        }
#endif

        #endregion

        #region GetDateFinEvaluationEmbedded

        public async override Task<RetourDateTimeNullableProto> GetDateFinEvaluationEmbedded(CompteIdProto request, Grpc.Core.ServerCallContext context)
        {
            try
            {
                return persistanceLicence.GetDateFinEvaluationEmbedded(request.ToDto()).ToRetourDateTimeNullableProto();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourDateTimeNullableProto { Erreur = ex.ToProto() };
            }
        }

        #endregion

        #region ModifierUtilisateur

        public async override Task<RetourAvecErreurProto> ModifierUtilisateurAsync(ModifierUtilisateurAsyncRequest request, Grpc.Core.ServerCallContext context)
        {
            try
            {
                return (await persistanceLicence.ModifierUtilisateurAsync(request.UserId.ToDto(), request.User.ToDto())).ToProto();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return ex.ToProto();
            }
        }

        #endregion

        #region HasGroupUser

        public async override Task<RetourBoolProto> HasGroupUser(UserIdProto request, Grpc.Core.ServerCallContext context)
        {
            try
            {
                return persistanceLicence.HasGroupUser(request.ToDto()).ToProto();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourBoolProto { Erreur = ex.ToProto() };
            }
        }

        #endregion

        #region TestSerialServer

        public async override Task<RetourBoolProto> TestSerialServer(TestSerialServerRequest request, Grpc.Core.ServerCallContext context)
        {
            try
            {
                // Only the serial number sent by the client is checked; an empty
                // NumeroServeurLocal string is forwarded as is.
                return persistanceLicence.TestSerialServer(request.NumeroServeurLocal).ToProto();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourBoolProto { Erreur = ex.ToProto() };
            }
        }

        #endregion

        #region GetNombreLicenceEmbedded

        public async override Task<RetourNombreLicenceEmbeddedProto> GetNombreLicencesEmbedded(CompteIdProto request, Grpc.Core.ServerCallContext context)
        {
            try
            {
                return persistanceLicence.GetNombreLicencesEmbedded(request.ToDto()).ToRetourNombreLicenceEmbeddedProto();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourNombreLicenceEmbeddedProto { Erreur = ex.ToProto() };
            }
        }

        #endregion

        #region GetNombreAccesEmbeddedAutorised

        /// <summary>
        /// This method takes an AccountIdProto, while its embedded licence counterpart takes a
        /// CompteIdProto, so clients must build a different request type for each.
        /// </summary>
        public async override Task<RetourNombreAccesAutorisedEmbeddedProto> GetAccesEmbeddedAutorised(AccountIdProto request, Grpc.Core.ServerCallContext context)
        {
            try
            {
                return persistanceLicence.GetAccesEmbeddedAutorised(request.ToDto()).ToRetourNombreAccesAutorisedEmbeddedProto();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourNombreAccesAutorisedEmbeddedProto { Erreur = ex.ToProto() };
            }
        }

        #endregion
    }
}
