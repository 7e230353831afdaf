using System;
using System.Threading.Tasks;
using Grpc.Core;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW;
using GalroVik.FW.Helper;
using GalroVik.RPC.Server;
using MyIdentity.BI;
using MyIdentity.RPC.Server.Converters;
using MyIdentity.Service.Converters;
using MyIdentity.Service.Interface;
using MyKernel.BI;
using MyKernel.RPC.Client.Converters;
using TelbeZa.RPC;

namespace MyServer.RPC.ServicePersistanceLicence
{
    public sealed partial class ServicePersistanceLicenceServeur : PersistanceLicenceService.PersistanceLicenceServiceBase
    {
#if DOUBLON
        public override async Task<RetourAvecErreurProto> PurgerAccountProjectNull(EmptyRequest request, ServerCallContext context)
        {
            try
            {
                return ConverterIdentityHelper.ToProto(persistanceLicence.PurgerAccountProjectNull());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return ConverterIdentityHelper.ToProto(ex);
            }
        }
#endif

        public override async Task<RetourStringProto> RecupererPasswordAdministrateurServeur(EmptyRequest request, ServerCallContext context)
        {
            try
            {
                return ConverterKernelHelper.ToProto(persistanceLicence.GetPasswordAdministrationServeur());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourStringProto() { Erreur = ConverterIdentityHelper.ToProto(ex) };
            }
        }

        

        public override async Task<RetourListUserLicenceDTOProto> GetUsersToReleaseByAccountLicenseType(
            GetUsersToReleaseByAccountLicenseTypeRequest request, ServerCallContext context)
        {
            try
            {
                return ConvertersMyUtilisateurLicenceHelper.ToRetourUserLicenceDTOProto(persistanceLicence.GetUsersToReleaseByAccountLicenseType(ConverterPersistanceLicence.ToDto(request.CompteId), ConverterLicenceHelper.ToEnum(request.Type)));
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourListUserLicenceDTOProto() { Erreur = ConverterIdentityHelper.ToProto(ex) };
            }
        }

        public override async Task<RetourStringProto> GetKeyAccount(
            AccountIdProto request, ServerCallContext context)
        {
            try
            {
                return ConverterKernelHelper.ToProto(persistanceLicence.GetKeyAccount(ConverterPersistanceLicence.ToDto(request)));
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourStringProto() { Erreur = ConverterIdentityHelper.ToProto(ex) };
            }
        }

        public override async Task<RetourProjectDTOProto> EnregistrerSource(
            ProjectDTOProto request, ServerCallContext context)
        {
            try
            {
                return ConverterKernelHelper.ToRetourProjectDTOProto(persistanceLicence.EnregistrerSource(ConverterKernelHelper.ToDto(request)));
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourProjectDTOProto() { Erreur = ConverterIdentityHelper.ToProto(ex) };
            }
        }

        public override async Task<RetourAvecErreurProto> ModifierLicence(AuthLicenceDTOProto request, ServerCallContext context)
        {
            try
            {
                return ConverterIdentityHelper.ToProto(await persistanceLicence.ModifierLicence(ConverterAuthentificationHelper.ToDto(request)));
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return ConverterIdentityHelper.ToProto(ex);
            }
        }

        public override async Task<RetourInfoCompteDTOProto> GetCompteLightById(CompteIdProto request, ServerCallContext context)
        {
            try
            {
                return ConverterPersistanceLicence.ToRetourCompteDTOProto(persistanceLicence.GetCompteLightById(ConverterPersistanceLicence.ToDto(request)));
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourInfoCompteDTOProto() { Erreur = ConverterIdentityHelper.ToProto(ex) };
            }
        }

        public override async Task<RetourAvecErreurProto> AjouterProjets(AjouterProjetsRequest request, ServerCallContext context)
        {
            try
            {
                return ConverterIdentityHelper.ToProto(persistanceLicence.AjouterProjets(ConverterKernelHelper.ToDto(request.Projects)));
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return ConverterIdentityHelper.ToProto(ex);
            }
        }
        public override async Task<RetourAvecErreurProto> SetIsNFR(SetIsNFRRequest request, ServerCallContext context)
        {
            try
            {
                return ConverterIdentityHelper.ToProto(persistanceLicence.SetIsNFR(request.Value));
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return ConverterIdentityHelper.ToProto(ex);
            }
        }
        public override async Task<RetourListGroupsLicenceProto> GetGroupsADByAccountId(AccountIdProto request, ServerCallContext context)
        {
            try
            {
                return ConverterPersistanceLicence.ToRetourListGroupeLicenceDTOProto(persistanceLicence.GetGroupsADByAccountId(ConverterPersistanceLicence.ToDto(request)));
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourListGroupsLicenceProto() { Erreur = ConverterIdentityHelper.ToProto(new RetourAvecErreur(ex)) };
            }
        }

        public override async Task<RetourStringProto> GetCheminDuProjet(GetCheminDuProjetRequest request, ServerCallContext context)
        {
            try
            {
                return ConverterKernelHelper.ToProto(persistanceLicence.GetCheminDuProjet(ConverterPersistanceLicence.ToDto(request.NomProjet)));
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourStringProto() { Erreur = ConverterIdentityHelper.ToProto(ex) };
            }
        }
#if DOUBLON
        public override async Task<UserLicenceDTOProtoResponse> GetUserByCompteLogin(GetUserByCompteLoginRequest request, ServerCallContext context)
        {
            try
            {
                return ConverterKernelHelper.ToUserLicenceDTOProtoResponse(persistanceLicence.GetUserByCompteLogin(ConverterPersistanceLicence.ToDto(request.CompteId), ConverterPersistanceLicence.ToDto(request.Login)));
            }
            catch (Exception ex)
            {
                return new UserLicenceDTOProtoResponse() { Erreur = ConverterIdentityHelper.ToProto(ex) };
            }
        }
#endif
    }
}
