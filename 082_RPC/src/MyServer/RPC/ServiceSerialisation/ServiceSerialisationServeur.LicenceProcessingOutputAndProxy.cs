/*
 * Exposes gRPC handlers that resolve the caller's serialisation session from the call context and
 * pass each request, converted from its proto form, to that session's service. Every handler
 * follows the same path: get the session, and on success call the service and convert its result
 * back to proto; otherwise return the session error in the reply's proto type. Exceptions are
 * written to the journal and turned into an error reply, so clients see failures inside the
 * returned message rather than as an RPC fault. Most service calls are synchronous and are wrapped
 * with Task.FromResult so that they fit the async override signatures.
 */
using Grpc.Core;
using MyAdministrator.RPC.Client.Converters;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using MyIdentity.BI.DTO;
using MyIdentity.BI.Service;
using MyIdentity.BI.Service.Interface;
using MyIdentity.Service.Converters;
using MyIdentityProvider.Service.Converters;
using MyKernel.RPC.Client.Converters;
using TelbeZa.RPC;
using MyServer.Service;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace MyServer.RPC.ServiceSerialisation
{
    /// <summary>
    /// Serveur du service de serialisation
    /// </summary>
    public sealed partial class ServiceSerialisationServeur : SerialisationService.SerialisationServiceBase
    {

        #region Méthodes surchargées

        /// <summary>
        /// Blocks or unblocks the user identified in the request, using the flag in Valeur, and
        /// then requests a purge of the licence cache.
        /// </summary>
        public override async Task<RetourAvecErreurProto> BloquerUtilisateur(BloquerUtilisateurRequest request, ServerCallContext context)
        {
            // Any exception, including one from converting the request fields, is caught below and
            // returned as an error reply.
            try
            {
                // Resolves the session bound to this call; a missing or invalid session comes back
                // as an error result instead of an exception.
                RetourAvecErreur<ISerialisationSimple> retourSerialisation = GetSessionSerialisation(context);

                // The out target is a member of the class, not a local, so every handler writes
                // the same storage before it uses it.
                if (retourSerialisation.TryGetRetour(out serialisationSimple))
                {
                    // Appel du service
                    var r = serialisationSimple.BloquerUtilisateur(request.UserId.Id, request.Valeur);

                    // Vidange du cache license par precaution
                    DispatcherCenterAPIHelper.ViderCacheLicencesAsync();

                    // The cache purge above is not awaited, so this reply is built and sent
                    // without waiting for the purge to finish.
                    return await Task.FromResult(r.ToProto());
                }
                else
                    return retourSerialisation.ToProto();

            }

            catch (Exception e)
            {
                Journal.EcrireException(e);
                // The untyped RetourAvecErreur wraps the exception so that it fits the plain
                // RetourAvecErreurProto reply type.
                return new RetourAvecErreur(e).ToProto();
            }
        }

        /// <summary>
        /// Returns the system account for the given account id, typed as CompteSystemeDTO.
        /// </summary>
        public override async Task<RetourCompteSystemeDTOProto> GetCompteSysteme(IdCompteProto request, ServerCallContext context)
        {
            try
            {
                RetourAvecErreur<ISerialisationSimple> retourSerialisation = GetSessionSerialisation(context);

                if (retourSerialisation.TryGetRetour(out serialisationSimple))
                {
                    // Appel du service
                    var r = serialisationSimple.GetCompteSysteme(request.IdCompte);
                    return await Task.FromResult(r.ToProto());
                }
                // Session failure is copied into a typed RetourAvecErreur so that its error can
                // travel in the CompteSysteme reply proto.
                return new RetourAvecErreur<CompteSystemeDTO>(retourSerialisation).ToProto();
            }

            catch (Exception e)
            {
                Journal.EcrireException(e);
                return new RetourAvecErreur<CompteSystemeDTO>(e).ToProto();
            }
        }

        /// <summary>
        /// Returns the proxy configuration of the session; the request carries no data.
        /// </summary>
        public override async Task<RetourConfigurationProxyProto> GetConfigurationProxy(Empty request, ServerCallContext context)
        {
            try
            {
                RetourAvecErreur<ISerialisationSimple> retourSerialisation = GetSessionSerialisation(context);

                if (retourSerialisation.TryGetRetour(out serialisationSimple))
                {

                    // Appel du service
                    var r = serialisationSimple.GetConfigurationProxy();
                    return await Task.FromResult(r.ToProto());
                }
                // The type is fully qualified, which ties the conversion to the identity service's
                // ConfigurationProxy.
                return new RetourAvecErreur<MyIdentity.BI.Service.Proxy.ConfigurationProxy>(retourSerialisation).ToProto();

            }

            catch (Exception e)
            {
                Journal.EcrireException(e);
                return new RetourAvecErreur<MyIdentity.BI.Service.Proxy.ConfigurationProxy>(e).ToProto();
            }
        }

        /// <summary>
        /// Compares server versions through the service's async method and returns the flag and
        /// text pair it produces.
        /// </summary>
        public override async Task<RetourTupleBoolStringProto> ComparerVersionServeur(Empty request, ServerCallContext context)
        {
            try
            {
                RetourAvecErreur<ISerialisationSimple> retourSerialisation = GetSessionSerialisation(context);

                if (retourSerialisation.TryGetRetour(out serialisationSimple))
                {
                    // Appel du service
                    var r = await serialisationSimple.ComparerVersionServeurAsync();
                    // Unlike most handlers, the service result is truly awaited here, so the gRPC
                    // thread is not held during the comparison.
                    return r.ToProto();
                }
                else
                    return new RetourAvecErreur<Tuple<bool, string>>(retourSerialisation).ToProto();
            }
            catch (Exception e)
            {
                Journal.EcrireException(e);
                return new RetourAvecErreur<Tuple<bool, string>>(e).ToProto();
            }
        }

        /// <summary>
        /// Passes the embedded ids, the target group id and the IsAjouter flag to the service,
        /// which changes their group assignment.
        /// </summary>
        public override async Task<RetourAvecErreurProto> ModifierAffectationGroupeEmbedded(ModifierAffectationGroupeEmbeddedRequest request, ServerCallContext context)
        {
            try
            {
                RetourAvecErreur<ISerialisationSimple> retourSerialisation = GetSessionSerialisation(context);

                if (retourSerialisation.TryGetRetour(out serialisationSimple))
                {
                    // Appel du service
                    var r = serialisationSimple.ModifierAffectationGroupeEmbedded(request.IdsEmbeddeds.ToListInt(), request.GroupeId.Id, request.IsAjouter);

                    // The service returns an untyped result, so it maps straight to the plain
                    // error-bearing proto.
                    return await Task.FromResult(r.ToProto());
                }
                else
                    return retourSerialisation.ToProto();
            }

            catch (Exception e)
            {
                Journal.EcrireException(e);
                return new RetourAvecErreur(e).ToProto();
            }
        }

        /// <summary>
        /// Maps the processing key to the service's manual licence-processing exit call and returns
        /// its SortieTraitementLicence result.
        /// </summary>
        public override async Task<RetourSortieTraitementLicenceProto> SortieTraitementLicence(CleTraitementProto request, ServerCallContext context)
        {
            try
            {
                RetourAvecErreur<ISerialisationSimple> retourSerialisation = GetSessionSerialisation(context);

                if (retourSerialisation.TryGetRetour(out serialisationSimple))
                {
                    // Appel du service
                    var r = serialisationSimple.SortieProcessLicenceManuel(request.CleTraitement);
                    // The result is converted as it is, so any error it carries reaches the client
                    // in the proto.
                    return await Task.FromResult(r.ToProto());
                }
                else
                    return new RetourAvecErreur<SortieTraitementLicence>(retourSerialisation).ToProto();
            }

            catch (Exception e)
            {
                Journal.EcrireException(e);
                return new RetourAvecErreur<SortieTraitementLicence>(e).ToProto();
            }
        }

        /// <summary>
        /// Importer des utilisateurs
        /// </summary>
        /// <param name="request"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public override async Task<RetourStringProto> ImporterUtilisateurs(ImporterUtilisateursSerialisationRequest request, ServerCallContext context)
        {
            try
            {
                RetourAvecErreur<ISerialisationSimple> retourSerialisation = GetSessionSerialisation(context);

                // Users are converted with ToObjet and the identity-provider configuration with
                // ToDto before the import runs.
                if (retourSerialisation.TryGetRetour(out serialisationSimple))
                {
                    // Appel du service
                    var r = await serialisationSimple.ImporterUtilisateurs(request.Users.ToObjet(),
                        request.IsMettreAJourExistants, request.ConfigurationIdentityProvider.ToDto());
                    // The import is awaited, so the string result is only available once the
                    // service has finished.
                    return r.ToProto();
                }
                else
                    return new RetourAvecErreur<string>(retourSerialisation).ToProto();
            }
            catch (Exception e)
            {
                Journal.EcrireException(e);
                return new RetourAvecErreur<string>(e).ToProto();
            }
        }

        /// <summary>
        /// Obtenir Cle enregistrement extension
        /// </summary>
        /// <param name="request"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public override async Task<RetourStringProto> ObtenirCleEnregistrementExtensions(ObtenirCleEnregistrementExtensionsRequest request, ServerCallContext context)
        {
            try
            {
                RetourAvecErreur<ISerialisationSimple> retourSerialisation = GetSessionSerialisation(context);

                // Each extension proto is converted one by one with ToObjet into a list, which
                // goes to the service with the project name.
                if (retourSerialisation.TryGetRetour(out serialisationSimple))
                {
                    // Appel du service
                    var r = serialisationSimple.ObtenirCleEnregistrementExtensions(request.NomProjet,request.Extensions.Select(x => x.ToObjet()).ToList());
                    return await Task.FromResult(r.ToProto());
                }
                else
                    return new RetourAvecErreur<string>(retourSerialisation).ToProto();
            }
            catch (Exception e)
            {
                // Conversion failures inside the Select also end here, since the list is built
                // inside the try block.
                Journal.EcrireException(e);
                return new RetourAvecErreur<string>(e).ToProto();
            }
        }


        #endregion
    }
}
