/*
 * Serves eight gRPC calls of the Serialisation service, and each follows the same path. It
 * resolves the caller's session from the call context and stops early with a converted error reply
 * if that fails. Otherwise it forwards the request fields to the session object and converts that
 * object's result to the matching proto reply. The session lookup writes its object into the class
 * field serialisationSimple, which every method here reads right after. Exceptions are logged
 * through Journal and returned as error replies instead of being rethrown.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Grpc.Core;
using GalroVik.FW.Helper;
using TelbeZa.RPC;
using MyKernel.RPC.Client.Converters;
using MyAdministrator.RPC.Client.Converters;
using MyIdentity.Service.Converters;
using MyIdentityProvider.Service.Converters;
using MyIdentity.BI.Service.Interface;
using MyException.FW.Classe;

namespace MyServer.RPC.ServiceSerialisation
{
    /// <summary>
    /// Implémentation du service gRPC Serialisation.
    /// </summary>
    public sealed partial class ServiceSerialisationServeur : TelbeZa.RPC.SerialisationService.SerialisationServiceBase
    {
        public override async System.Threading.Tasks.Task<TelbeZa.RPC.RetourSortieGetAccountInfoProto> GetAccountAndLicenceInfo(TelbeZa.RPC.CleLicenceProto request, Grpc.Core.ServerCallContext context)
        {
            try
            {
                // GetSessionSerialisation reads the session from the call context, and its result
                // r carries either the session object or an error.
                var r = GetSessionSerialisation(context);
                // On success TryGetRetour fills the field serialisationSimple. On failure the
                // error of r is copied into a RetourAvecErreur typed for this reply, so the same
                // ToProto overload builds the reply for both outcomes.
                if (!MyException.FW.Classe.RetourAvecErreurHelper.TryGetRetour(r, out serialisationSimple)) return MyAdministrator.RPC.Client.Converters.ConverterAdministratorHelper.ToProto(new MyException.FW.Classe.RetourAvecErreur<MyIdentity.BI.Service.SortieGetAccountInfo>(r));
                // GetAccountAndLicenceInfo is called synchronously, and wrapping its result in
                // Task.FromResult makes the await complete at once, so this method never yields.
                return MyAdministrator.RPC.Client.Converters.ConverterAdministratorHelper.ToProto(await System.Threading.Tasks.Task.FromResult(serialisationSimple.GetAccountAndLicenceInfo(request.CleLicence)));
            }
            catch (System.Exception ex)
            {
                // The exception is logged on the server before the reply is built, because the
                // client only receives a result object and not the stack.
                GalroVik.FW.Helper.Journal.EcrireException(ex, null);
                // The exception becomes the error payload of a normal reply rather than a gRPC
                // fault status.
                return MyAdministrator.RPC.Client.Converters.ConverterAdministratorHelper.ToProto(new MyException.FW.Classe.RetourAvecErreur<MyIdentity.BI.Service.SortieGetAccountInfo>(ex, true));
            }
        }

        /// <summary>
        /// Unlike the lookup above, this awaits the Task returned by MettreAJourVersionManualAsync,
        /// so the call can yield while the version update runs.
        /// </summary>
        public override async System.Threading.Tasks.Task<TelbeZa.RPC.RetourSortieUpdateLicensesVersionProto> MettreAJourVersionManual(TelbeZa.RPC.CleProto request, Grpc.Core.ServerCallContext context)
        {
            try
            {
                var r = GetSessionSerialisation(context);
                if (!MyException.FW.Classe.RetourAvecErreurHelper.TryGetRetour(r, out serialisationSimple)) return MyAdministrator.RPC.Client.Converters.ConverterAdministratorHelper.ToProto(new MyException.FW.Classe.RetourAvecErreur<MyIdentity.BI.Service.SortieUpdateLicensesVersion>(r));
                return MyAdministrator.RPC.Client.Converters.ConverterAdministratorHelper.ToProto(await serialisationSimple.MettreAJourVersionManualAsync(request.Cle));
            }
            catch (System.Exception ex)
            {
                GalroVik.FW.Helper.Journal.EcrireException(ex, null);
                return MyAdministrator.RPC.Client.Converters.ConverterAdministratorHelper.ToProto(new MyException.FW.Classe.RetourAvecErreur<MyIdentity.BI.Service.SortieUpdateLicensesVersion>(ex, true));
            }
        }

        /// <summary>
        /// Still requires a valid session, but the list itself comes from the global
        /// SessionRegistry and not from serialisationSimple. The Empty request is not read.
        /// </summary>
        public override async System.Threading.Tasks.Task<TelbeZa.RPC.RetourListeLicenceJetonsDTOProto> GetAllListLicenceJetonDTOForProxy(TelbeZa.RPC.Empty request, Grpc.Core.ServerCallContext context)
        {
            try
            {
                var r = GetSessionSerialisation(context);
                if (!MyException.FW.Classe.RetourAvecErreurHelper.TryGetRetour(r, out serialisationSimple)) return MyAdministrator.RPC.Client.Converters.ConverterAdministratorHelper.ToProto(new MyException.FW.Classe.RetourAvecErreur<System.Collections.Generic.List<MyIdentity.BI.DTO.LicenceJetonsDTO>>(r));
                // RetourAvecErreurHelper.Create wraps the plain list into a result object, so it
                // converts through the same ToProto overload used by the error paths above.
                return await System.Threading.Tasks.Task.FromResult(MyAdministrator.RPC.Client.Converters.ConverterAdministratorHelper.ToProto(MyException.FW.Classe.RetourAvecErreurHelper.Create(global::SessionRegistry.GetAllListLicenceJetonDTOForProxy())));
            }
            catch (System.Exception ex)
            {
                GalroVik.FW.Helper.Journal.EcrireException(ex, null);
                return MyAdministrator.RPC.Client.Converters.ConverterAdministratorHelper.ToProto(new MyException.FW.Classe.RetourAvecErreur<System.Collections.Generic.List<MyIdentity.BI.DTO.LicenceJetonsDTO>>(ex, true));
            }
        }

        public override async System.Threading.Tasks.Task<TelbeZa.RPC.RetourAvecErreurProto> ModifierUtilisateur(TelbeZa.RPC.ModifierUtilisateurRequest request, Grpc.Core.ServerCallContext context)
        {
            try
            {
                var r = GetSessionSerialisation(context);
                // The reply type already matches the untyped error result r, so r is converted
                // directly without re-wrapping.
                if (!MyException.FW.Classe.RetourAvecErreurHelper.TryGetRetour(r, out serialisationSimple)) return MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(r);
                // request.User is converted from its proto form to the domain object before the
                // call, while IdUser is passed as received.
                return MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(await serialisationSimple.ModifierUtilisateurAsync(request.IdUser, MyAdministrator.RPC.Client.Converters.ConverterAdministratorHelper.ToObjet(request.User)));
            }
            catch (System.Exception ex)
            {
                GalroVik.FW.Helper.Journal.EcrireException(ex, null);
                return MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(new MyException.FW.Classe.RetourAvecErreur(ex, true));
            }
        }

        public override async System.Threading.Tasks.Task<TelbeZa.RPC.RetourStringProto> HelloWorldTestProxy(TelbeZa.RPC.HelloWorldTestProxyRequest request, Grpc.Core.ServerCallContext context)
        {
            try
            {
                var r = GetSessionSerialisation(context);
                if (!MyException.FW.Classe.RetourAvecErreurHelper.TryGetRetour(r, out serialisationSimple)) return MyKernel.RPC.Client.Converters.ConverterKernelHelper.ToProto(new MyException.FW.Classe.RetourAvecErreur<System.String>(r));
                // Nom and Prenom go through unchanged. Only ConfigurationProxy needs conversion,
                // and the returned string is wrapped by the kernel converter.
                return MyKernel.RPC.Client.Converters.ConverterKernelHelper.ToProto(await System.Threading.Tasks.Task.FromResult(serialisationSimple.HelloWorldTestProxy(request.Nom, request.Prenom, MyAdministrator.RPC.Client.Converters.ConverterAdministratorHelper.ToObjet(request.ConfigurationProxy))));
            }
            catch (System.Exception ex)
            {
                GalroVik.FW.Helper.Journal.EcrireException(ex, null);
                return MyKernel.RPC.Client.Converters.ConverterKernelHelper.ToProto(new MyException.FW.Classe.RetourAvecErreur<System.String>(ex, true));
            }
        }

        public override async System.Threading.Tasks.Task<TelbeZa.RPC.RetourAvecListErreurProto> SynchroniserUtilisateur(TelbeZa.RPC.SynchroniserUtilisateurRequest request, Grpc.Core.ServerCallContext context)
        {
            try
            {
                var r = GetSessionSerialisation(context);
                // This reply carries a list of errors, so the single session error is first turned
                // into a RetourAvecErreur and then wrapped in a RetourAvecListErreur.
                if (!MyException.FW.Classe.RetourAvecErreurHelper.TryGetRetour(r, out serialisationSimple)) return MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(new MyException.FW.Classe.RetourAvecListErreur(MyException.FW.Classe.RetourAvecErreurHelper.ToRetourAvecErreur(r)));
                // The identity-provider configuration is converted with the identity-provider
                // converter, whereas the other requests here use the administrator converter.
                return MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(await serialisationSimple.SynchroniserUtilisateurAsync(request.IdCompte, MyIdentityProvider.Service.Converters.ConverterIdentityProviderHelper.ToDto(request.ConfigurationIdentityProvider)));
            }
            catch (System.Exception ex)
            {
                GalroVik.FW.Helper.Journal.EcrireException(ex, null);
                // The logging is the same as in the other methods, but the exception is wrapped
                // into a list result to match this method's reply type.
                return MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(new MyException.FW.Classe.RetourAvecListErreur(ex, true));
            }
        }

        public override async System.Threading.Tasks.Task<TelbeZa.RPC.RetourAvecErreurProto> SetPublicationManuelleEnAttente(TelbeZa.RPC.SetPublicationManuelleEnAttenteRequest request, Grpc.Core.ServerCallContext context)
        {
            try
            {
                var r = GetSessionSerialisation(context);
                if (!MyException.FW.Classe.RetourAvecErreurHelper.TryGetRetour(r, out serialisationSimple)) return MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(r);
                // If NomCompte is unset in the request, reading its Nom throws. The catch below
                // then logs that exception and returns it as an error reply.
                return MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(await System.Threading.Tasks.Task.FromResult(serialisationSimple.SetPublicationManuelleEnAttente(request.NomCompte.Nom, request.CleActivation)));
            }
            catch (System.Exception ex)
            {
                GalroVik.FW.Helper.Journal.EcrireException(ex, null);
                return MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(new MyException.FW.Classe.RetourAvecErreur(ex, true));
            }
        }

        public override async System.Threading.Tasks.Task<TelbeZa.RPC.RetourSortieActivateExtensionsProto> ActiverExtensionsManuel(TelbeZa.RPC.ActiverExtensionsManuelRequest request, Grpc.Core.ServerCallContext context)
        {
            try
            {
                var r = GetSessionSerialisation(context);
                if (!MyException.FW.Classe.RetourAvecErreurHelper.TryGetRetour(r, out serialisationSimple)) return MyAdministrator.RPC.Client.Converters.ConverterAdministratorHelper.ToProto(new MyException.FW.Classe.RetourAvecErreur<MyIdentity.BI.Service.SortieActivateExtensions>(r));
                // Extensions are activated from the activation key alone, and the result is
                // converted to the extension-activation reply.
                return MyAdministrator.RPC.Client.Converters.ConverterAdministratorHelper.ToProto(await System.Threading.Tasks.Task.FromResult(serialisationSimple.ActiverExtensionsManuel(request.CleActivation)));
            }
            catch (System.Exception ex)
            {
                GalroVik.FW.Helper.Journal.EcrireException(ex, null);
                return MyAdministrator.RPC.Client.Converters.ConverterAdministratorHelper.ToProto(new MyException.FW.Classe.RetourAvecErreur<MyIdentity.BI.Service.SortieActivateExtensions>(ex, true));
            }
        }
    }
}
