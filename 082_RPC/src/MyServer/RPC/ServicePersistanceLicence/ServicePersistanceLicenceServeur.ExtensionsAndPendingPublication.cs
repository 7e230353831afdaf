using System;
using System.Threading.Tasks;
using Grpc.Core;
using MyException.FW.Classe;
using GalroVik.FW.Helper;
using MyIdentity.RPC.Server.Converters;
using MyKernel.RPC.Client.Converters;
using TelbeZa.RPC;
using MyServer.Service;

namespace MyServer.RPC.ServicePersistanceLicence
{
    public sealed partial class ServicePersistanceLicenceServeur : PersistanceLicenceService.PersistanceLicenceServiceBase
    {
      
        /// <summary>
        /// Every handler is async but most await nothing, so synchronous service calls run on the
        /// gRPC thread; only SupprimerSessionLicence and ImporterUtilisateurs await.
        /// </summary>
        public override async Task<RetourListExtensionDTOProto> GetExtensions(NomProjetProto request, ServerCallContext context)
        {
            try
            {
                return MyKernel.RPC.Client.Converters.ConverterSerialProtoHelper.ToRetourListExtensionDTOProto(persistanceLicence.GetExtensions(MyIdentity.RPC.Server.Converters.ConverterPersistanceLicence.ToDto(request)));

            }
            catch (Exception e)
            {
                // Failures are logged and sent back inside the reply's Erreur field, so the call
                // still ends with an OK gRPC status and the client must read Erreur to detect a
                // fault.
                Journal.EcrireException(e);
                return new RetourListExtensionDTOProto
                {
                    Erreur = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(e)
                };
            }
        }

        public override async Task<RetourInfoAccountEmbeddedProto> GetAccountEmbedded(GetAccountEmbeddedRequest request, ServerCallContext context)
        {
            try
            {
                // ClientId is passed as received, with no conversion, unlike the other requests.
                return MyIdentity.RPC.Server.Converters.ConverterPersistanceLicence.ToRetourInfoAccountEmbeddedProto(persistanceLicence.GetAccountEmbedded(request.ClientId));
            }
            catch (Exception e)
            {
                Journal.EcrireException(e);
                return new RetourInfoAccountEmbeddedProto
                {
                    Erreur = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(e)
                };
            }
        }

        public override async Task<UserLicenceDTOProtoResponse> GetUserAndGroupById(UserIdProto request, ServerCallContext context)
        {
            try
            {
                // The persistence result is converted in a separate step so an exception in either
                // step is caught and reported the same way.
                var retourUser = persistanceLicence.GetUserAndGroupById(MyIdentity.RPC.Server.Converters.ConverterPersistanceLicence.ToDto(request));
                var retourUserDto = ConvertersMyUtilisateurLicenceHelper.ToUserLicenceDTOProto(retourUser);
                return retourUserDto;

            }
            catch (Exception e)
            {
                Journal.EcrireException(e);
                return new TelbeZa.RPC.UserLicenceDTOProtoResponse
                {
                    Erreur = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(e)
                };
            }
        }

        public override async Task<RetourAvecErreurProto> UnsetPublicationManuelleEnAttente(NomCompteProto request, ServerCallContext context)
        {
            try
            {
                // The service's own result is converted directly, so its success or error state
                // passes through unchanged.
                return MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(
                    persistanceLicence.UnsetPublicationManuelleEnAttente(MyIdentity.RPC.Server.Converters.ConverterPersistanceLicence.ToDto(request)));

            }
            catch (Exception e)
            {
                Journal.EcrireException(e);
                return MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(e);
            }
        }


        public override async Task<RetourAvecErreurProto> SupprimerSessionLicence(SupprimerSessionLicenceRequest request, ServerCallContext context)
        {
            try
            {
                // The session to end is identified by user, machine and session, with IsTSE passed
                // through unchanged; the service's outcome is converted as is, so a refusal comes
                // back as a normal reply.
                return MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(
                    await persistanceLicence.SupprimerSessionLicence(MyIdentity.RPC.Server.Converters.ConverterPersistanceLicence.ToDto(request.UserId),
                    request.Machine, request.Session, request.IsTSE));
            }
            catch (Exception e)
            {
                Journal.EcrireException(e);
                return MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(e);
            }
        }

        public override async Task<RetourStringProto> ImporterUtilisateursPersistanceLicence(ImporterUtilisateursPersistanceLicenceRequest request, ServerCallContext context)
        {
            try
            {
                // request.Liste.Liste is passed without a null check; a missing list surfaces as
                // an exception caught below. IsMettreAJourExistants chooses whether matching
                // existing users are updated.
                var retour = await persistanceLicence.ImporterUtilisateurs(MyIdentity.RPC.Server.Converters.ConverterPersistanceLicence.ToDto(request.Liste.Liste), request.IsMettreAJourExistants);

                return MyKernel.RPC.Client.Converters.ConverterKernelHelper.ToProto(retour);
            }
            catch (Exception e)
            {
                Journal.EcrireException(e);
                return new RetourStringProto()
                {
                    Erreur = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(e)
                };
            }
        }

        /// <summary>
        /// Self-test that touches neither the persistence layer nor the journal, so success only
        /// proves the service is reachable and answering.
        /// </summary>
        public override async Task<RetourAvecErreurProto> Testing(EmptyRequest request, ServerCallContext context)
        {
            // Task.FromResult wraps a value that is already computed; the await only satisfies the
            // async signature.
            return await Task.FromResult(MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(RetourAvecErreur.OperationReussie));
        }

#if DOUBLON
        public override async Task<GetOpenIdResponse> GetOpenId(TelbeZa.RPC.EmptyRequest request, ServerCallContext context)
        {

            try
            {
                return MyIdentity.RPC.Server.Converters.ConverterPersistanceLicence.ToRetourOpenIdProto(persistanceLicence.GetOpenId());

            }
            catch (Exception e)
            {
                Journal.EcrireException(e);
                return new GetOpenIdResponse
                {
                    Erreur = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(e)
                };
            }
        }
#endif

        public override async Task<GetUsersEtGroupesDuCompteResponse> GetUsersEtGroupesDuCompte(CompteIdProto request, ServerCallContext context)
        {
            try
            {
                var result = persistanceLicence.GetUsersEtGroupesDuCompte(MyIdentity.RPC.Server.Converters.ConverterPersistanceLicence.ToDto(request));

                // Only result.Retour is converted; any error carried by the service result itself
                // is not copied into the reply's Erreur, which is set only when an exception is
                // thrown.
                return new GetUsersEtGroupesDuCompteResponse() { TupleUserGroupLicence = MyIdentity.RPC.Server.Converters.ConverterPersistanceLicence.ToProto(result.Retour) };
            }
            catch (Exception e)
            {
                Journal.EcrireException(e);
                return new GetUsersEtGroupesDuCompteResponse
                {
                    Erreur = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(e)
                };
            }
        }

        public override async Task<RetourBoolProto> GetIsPublicationManuelleEnAttente(NomCompteProto request, ServerCallContext context)
        {
            try
            {
                return MyKernel.RPC.Client.Converters.ConverterKernelHelper.ToProto(persistanceLicence.GetIsPublicationManuelleEnAttente(MyIdentity.RPC.Server.Converters.ConverterPersistanceLicence.ToDto(request)));

            }
            catch (Exception e)
            {
                Journal.EcrireException(e);
                return new RetourBoolProto
                {
                    Erreur = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(e)
                };
            }
        }

        public override async Task<RetourAvecErreurProto> BloquerUtilisateur(BloquerUtilisateurRequest request, ServerCallContext context)
        {
            try
            {
                // The block is applied even if the cache clearing below fails afterwards; the
                // returned result reflects only the persistence call.
                var retour = persistanceLicence.BloquerUtilisateur(ConverterPersistanceLicence.ToDto(request.UserId), request.Valeur);

                // The licence cache is emptied only after the block has been written, so a
                // refreshed cache sees the new state. The call is not awaited, so the reply does
                // not wait for it and its failures do not reach this catch.
                DispatcherCenterAPIHelper.ViderCacheLicencesAsync();

                return MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(retour);
            }
            catch (Exception e)
            {
                Journal.EcrireException(e);
                return MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(e);
            }
        }
    }
}
