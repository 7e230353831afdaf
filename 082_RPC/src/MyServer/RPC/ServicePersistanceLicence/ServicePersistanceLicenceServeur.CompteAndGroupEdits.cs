using MyBuilder.Engine;
using MyException.FW.Interface;
using MyIdentity.RPC.Server.Converters;
using MyIdentity.Server;
using MyIdentity.Server.Helper;
using MyKernel.Engine;
using MyKernel.RPC.Client.Converters;
using MyKernel.Server;
using MyPersistanceCenter.Interface;
using TelbeZa.RPC;
using System;
using System.Threading.Tasks;
using LogZ = GalroVik.FW.Helper.Journal;
using RetourAvecErreur = MyException.FW.Classe.RetourAvecErreur;


namespace MyServer.RPC.ServicePersistanceLicence
{
    #region Service Serveur
    public sealed partial class ServicePersistanceLicenceServeur : PersistanceLicenceService.PersistanceLicenceServiceBase
    {
#if DOUBLON
        /// <summary>
        /// Fonction qui va ajouter un nouvelle utilisateur avec sa licence dans une base de donnée
        /// </summary>
        public override async Task<UserLicenceDTOProtoResponse> AjouterUtilisateur(UserDTOProto pu_proto)
        {

            try
            {
                // The persistence call runs synchronously on the request thread and
                // Task.FromResult only wraps its finished result, so any exception it throws is
                // caught by the handler below.
                UserLicenceDTOProtoResponse lo_proto = await Task.FromResult(MyKernel.RPC.Client.Converters.ConvertersMyUtilisateurLicenceHelper.ToUserLicenceDTOProto(persistanceLicence.AjouterUtilisateur(pu_proto.ToDto())));

                return lo_proto;
            }
            catch(Exception ex)
            {
                // Failures never become a gRPC error status: they are logged, then sent back in
                // the reply's Erreur field, so a client has to check that field even when the call
                // succeeds at the transport level.
                LogZ.EcrireException(ex);
                // Unlike the other methods, this one wraps the exception in a RetourAvecErreur
                // before converting it, so the error reaches the client through that type's
                // conversion rather than the ToProto overload for exceptions.
                return new UserLicenceDTOProtoResponse() { Erreur = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(new RetourAvecErreur(ex)) } ;
            }

        }
#endif
        

        /// <summary>
        /// Fonction qui va modifier les informations d'un compte dans une base de donnée
        /// </summary>
        public override async Task<RetourAvecErreurProto> ModifierCompte(InfoCompteDTOProto pr_proto, Grpc.Core.ServerCallContext context)
        {
            try
            {
                // This is the only persistence call here that is really awaited; a faulted task is
                // rethrown at the await and handled by the same catch.
                RetourAvecErreurProto lo_proto = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(await persistanceLicence.ModifierCompte(pr_proto.ToDto()));

                return lo_proto;
            }
            catch (Exception ex)
            {
                LogZ.EcrireException(ex);
                // The method returns only an error holder, so the converted exception is the whole
                // reply.
                return  MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(ex);
            }
        }

#if DOUBLON
        public override async Task<RetourInfoCompteDTOProto> GetCompteByLogin(GetCompteByLoginRequest pr_proto)
        {
            try
            {
                // The account name is converted to its DTO form before the lookup, while the login
                // is passed as the raw proto string.
                RetourInfoCompteDTOProto lo_proto = await Task.FromResult(persistanceLicence.GetCompteByLogin(pr_proto.NomCompte.ToDto(),
                                      pr_proto.Login).ToRetourCompteDTOProto());

                return lo_proto;
            }
            catch (Exception ex)
            {
                LogZ.EcrireException(ex);
                // On failure the reply carries only Erreur, and the account fields keep their
                // protobuf defaults.
                return new RetourInfoCompteDTOProto() { Erreur = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(ex) };
            }
        }
#endif

        public override async Task<RetourIntProto> AjouterGroupe(AjouterGroupeRequest pr_proto, Grpc.Core.ServerCallContext context)
        {
            try
            {
                // The group name and Sid are passed as received, so an empty protobuf string
                // reaches persistence as an empty string, never as null.
                RetourIntProto rp_proto = await Task.FromResult(MyKernel.RPC.Client.Converters.ConverterKernelHelper.ToProto(persistanceLicence.AjouterGroupe(pr_proto.NomGroupe,
                                      pr_proto.Sid,
                                      pr_proto.CompteId.ToDto())));

                return rp_proto;
            }
            catch (Exception ex)
            {
                LogZ.EcrireException(ex);
                return new RetourIntProto() { Erreur = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(ex) };
            }
        }

#if DOUBLON
        public override async Task<RetourAvecErreurProto> SetIsAutoriserIframeCenter(SetIsAutoriserIframeCenterRequest pr_proto)
        {
            RetourAvecErreurProto rp_proto;
            try
            {
                // Only the boolean from the request is passed; no account or client identifier
                // goes with it.
                rp_proto = await Task.FromResult(MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(persistanceLicence.SetIsAutoriserIframeCenter(pr_proto.Value)));
                return rp_proto;
            }
            catch (Exception ex)
            {
                LogZ.EcrireException(ex);
                return MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(ex);
            }
        }
#endif

#if DOUBLON
        public override async Task<RetourListExtensionDTOProto> GetExtensionsInsideActifByClientId(GetExtensionsInsideActifByClientIdRequest pr_proto)
        {
            try
            {
                // The extensions are fetched before the conversion step, so the catch also covers
                // a failure in either stage separately.
                var extensionDTOs = persistanceLicence.GetExtensionsInsideActifByClientId(pr_proto.ClientId);

                RetourListExtensionDTOProto rp_proto = await Task.FromResult(MyKernel.RPC.Client.Converters.ConverterSerialProtoHelper.ToRetourListExtensionDTOProto(extensionDTOs));

                return rp_proto;
            }
            catch(Exception ex)
            {
                LogZ.EcrireException(ex);
                // An empty extension list and a failed call both come back with no items; only
                // Erreur tells them apart.
                return new RetourListExtensionDTOProto() { Erreur = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(ex) };
            }

        }
#endif


        public override async Task<RetourListeCategorieDTOProto> GetCategoriesDuCompte(CompteIdProto pr_proto, Grpc.Core.ServerCallContext context)
        {
            try
            {
                // Any exception thrown while the categories are converted to proto is caught in
                // the same way as one thrown by the query.
                RetourListeCategorieDTOProto rp_proto =
                    await Task.FromResult(persistanceLicence.GetCategoriesDuCompte(pr_proto.ToDto()).ToRetourListCategorieDTOProto());

                return rp_proto;
            }
            catch (Exception ex)
            {
                LogZ.EcrireException(ex);
                return new RetourListeCategorieDTOProto() { Erreur = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(ex) };
            }
        }

#if DOUBLON
        public override async Task<RetourListUserLicenceDTOProto> GetUserAndGroupLicenceByAccountId(AccountIdProto pr_proto)
        {
            try
            {
                // Users and groups for the account are returned together in one list.
                RetourListUserLicenceDTOProto rp_proto = await Task.FromResult(MyKernel.RPC.Client.Converters.ConvertersMyUtilisateurLicenceHelper.ToRetourUserLicenceDTOProto(persistanceLicence.GetUserAndGroupLicenceByAccountId(pr_proto.ToDto())));

                return rp_proto;
            }
            catch (Exception ex)
            {
                LogZ.EcrireException(ex);
                // The list stays empty on failure, with the cause given only in Erreur.
                return new RetourListUserLicenceDTOProto() { Erreur = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(ex) };
            }
        }
#endif

        public override async Task<RetourAvecErreurProto> UpdateGroupName(UpdateGroupNameRequest pr_proto, Grpc.Core.ServerCallContext context)
        {
            try
            {
                // The new name is passed unchanged, so any rule on empty or duplicate names is
                // left to persistence.
                RetourAvecErreurProto rp_proto =
                    await Task.FromResult(MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(persistanceLicence.UpdateGroupName(pr_proto.GroupeId, pr_proto.NouveauNom)));

                return rp_proto;
            }
            catch (Exception ex)
            {
                LogZ.EcrireException(ex);
                return MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(ex);
            }
        }

#if DOUBLON
        public override async Task<RetourAvecErreurProto> SupprimerSource(SupprimerSourceRequest pr_proto)
        {
            try
            {
                RetourAvecErreurProto rp_proto =
                    await Task.FromResult(MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(persistanceLicence.SupprimerSource(pr_proto.Nom)));

                return rp_proto;
            }
            catch (Exception ex)
            {
                LogZ.EcrireException(ex);
                return MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(ex);
            }

        }
#endif

#if DOUBLON
        public override async Task<RetourAvecErreurProto> InitialiserBase()
        {
            try
            {
                // This takes no request parameters, so every call asks persistence to initialise
                // the licence database again.
                RetourAvecErreurProto rp_proto =
                    await Task.FromResult(MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(persistanceLicence.InitialiserBase()));

                return rp_proto;
            }
            catch (Exception ex)
            {
                LogZ.EcrireException(ex);
                return MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(ex);
            }
        }
#endif
    }

    #endregion
}
