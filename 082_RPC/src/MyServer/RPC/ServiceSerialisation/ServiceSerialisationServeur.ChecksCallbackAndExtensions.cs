/*
 * Exposes gRPC endpoints that forward password, processing-key, licence, extension, account and
 * group requests to the caller's session serialisation object, and endpoints that register or
 * remove the caller's callback stream. Most handlers follow one path:
 * GetSessionSerialisation(context) resolves the session object, a failed lookup is turned into the
 * endpoint's own reply type, and otherwise the synchronous result is converted with ToProto. The
 * resolved object is stored in serialisationSimple, which is a class member rather than a local.
 * The callback handlers use SessionRegistry, keyed by the CleSession read from the call context.
 * Every handler logs exceptions with Journal.EcrireException and returns them as an error reply
 * instead of letting them reach gRPC.
 */
using Grpc.Core;
using MyAdministrator.RPC.Client.Converters;
using MyException.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.RPC.Server.Helper;
using MyIdentity.BI.Service.Interface;
using MyIdentity.Service.Converters;
using MyKernel.RPC.Client.Converters;
using TelbeZa.RPC;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MyServer.RPC.ServiceSerialisation
{
	/// <summary>
	/// Classe du service de sérialisation
	/// </summary>
	public sealed partial class ServiceSerialisationServeur : SerialisationService.SerialisationServiceBase
	{
		/// <summary>
		/// Vérifie le mot de passe crypté de l'administrateur système
		/// </summary>
		/// <param name="request"></param>
		/// <param name="context"></param>
		/// <returns></returns>
		public override async Task<RetourBoolProto> IsMotDePasseAdminSystemValide(IsMotDePasseAdminSystemValideRequest request, ServerCallContext context)
		{
			try
			{
				// The lookup reports failure in a result object rather than throwing, so a caller
				// without a usable session still gets a normal reply.
				RetourAvecErreur<ISerialisationSimple> eol = GetSessionSerialisation(context);

				// A failed lookup is rewrapped as RetourAvecErreur<bool> so its error fits the
				// RetourBoolProto this endpoint must return. On success, serialisationSimple holds
				// the session object.
				if (!eol.TryGetRetour(out serialisationSimple))
					return new RetourAvecErreur<bool>(eol).ToProto();

				// The check runs synchronously, and Task.FromResult only satisfies the async
				// signature. The encrypted password is passed on exactly as received.
				return (await Task.FromResult(serialisationSimple.IsMotDePasseAdminSystemValide(request.MdpCryp).ToProto()));
			}
			catch (System.Exception ex)
			{
				// Logging here keeps a server-side trace, because the client only receives the
				// converted error reply.
				Journal.EcrireException(ex);
				return new RetourAvecErreur<bool>(ex, true).ToProto();
			}
		}

		/// <summary>
		/// Vérifie la validité d'une clé de traitement
		/// </summary>
		/// <param name="request"></param>
		/// <param name="context"></param>
		/// <returns></returns>
		public override async Task<RetourBoolProto> CleTraitementValide(CleTraitementProto request, ServerCallContext context)
		{
			try
			{
				RetourAvecErreur<ISerialisationSimple> eol = GetSessionSerialisation(context);

				// This uses the same lookup-and-rewrap pattern as the password check, with the
				// error carried in a bool-typed reply.
				if (!eol.TryGetRetour(out serialisationSimple))
					return new RetourAvecErreur<bool>(eol).ToProto();

				// The key from the request is handed unchanged to the session object, which alone
				// decides whether it is valid.
				return (await Task.FromResult(serialisationSimple.CleTraitementValide(request.CleTraitement).ToProto()));
			}
			catch (System.Exception ex)
			{
				Journal.EcrireException(ex);
				return new RetourAvecErreur<bool>(ex, true).ToProto();
			}
		}

        /// <summary>
        /// Indique si la licence est de type NFR
        /// </summary>
        /// <param name="request"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public override async Task<RetourBoolProto> GetIsNFR(TelbeZa.RPC.Empty request, ServerCallContext context)
        {
            try
            {
                RetourAvecErreur<ISerialisationSimple> eol = GetSessionSerialisation(context);

                if (!eol.TryGetRetour(out serialisationSimple))
                    return new RetourAvecErreur<bool>(eol).ToProto();

                // The request carries no data, so the answer comes entirely from the caller's
                // session object.
                return (await Task.FromResult(serialisationSimple.GetIsNFR().ToProto()));
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<bool>(ex, true).ToProto();
            }
        }

        /// <summary>
        /// Libère la session de l'appelant
        /// </summary>
        /// <param name="request"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public override async Task<RetourAvecErreurProto> TesterConnexion(TelbeZa.RPC.Empty request, ServerCallContext context)
		{
			try
			{
				// Unlike the other handlers, this one needs no session serialisation object, only
				// the key that identifies the caller's session.
				GalroVik.FW.Classe.CleSession cleSession = MyGrpcHelper.GetCleSession(context);

                // The only effect of this endpoint is removing the caller's callback listener. The
                // reply that follows is a fixed success value.
                SessionRegistry.SupprimerEcouteurSerialisation(cleSession);

                return (await Task.FromResult(RetourAvecErreur.OperationReussie.ToProto()));
			}
			catch (System.Exception ex)
			{
				Journal.EcrireException(ex);
				return new RetourAvecErreur(ex, true).ToProto();
			}
		}

        /// <summary>
        /// Abonne la session de l'appelant aux rappels jusqu'à l'annulation de l'appel
        /// </summary>
        /// <param name="request"></param>
        /// <param name="writer"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public override async Task<RetourAvecErreurProto> SubscribeCallback(TelbeZa.RPC.Empty request, IServerStreamWriter<CallBackSerialisationResponse> writer, ServerCallContext context)
		{
			try
			{
				GalroVik.FW.Classe.CleSession cleSession = MyGrpcHelper.GetCleSession(context);

                // The stream writer is stored under the session key so that other code can push
                // CallBackSerialisationResponse messages to this client while the call stays open.
                SessionRegistry.AjouterEcouteurSerialisation(cleSession, writer);

                // Holding the handler here keeps the server stream open. It only continues once
                // the call's cancellation token fires.
                await MyGrpcHelper.AwaitCancellation(context.CancellationToken);

                // The writer is removed so nothing is left registered against a stream that closes
                // as soon as this method returns.
                SessionRegistry.SupprimerEcouteurSerialisation(cleSession);

                return (await Task.FromResult(RetourAvecErreur.OperationReussie.ToProto()));
			}
			catch (System.Exception ex)
			{
				Journal.EcrireException(ex);
				return new RetourAvecErreur(ex, true).ToProto();
			}
		}

        /// <summary>
        /// Modifie les extensions
        /// </summary>
        /// <param name="request"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public override async Task<RetourAvecErreurProto> ModifierExtensions(ModifierExtensionsRequest request, ServerCallContext context)
        {
            try
            {
                RetourAvecErreur<ISerialisationSimple> eol = GetSessionSerialisation(context);

                // The failed result is returned through its own ToProto, because this reply
                // carries no value and needs no rewrapping.
                if (!eol.IsOperationReussie)
                    return eol.ToProto();

                serialisationSimple = eol.Retour;

                // The protobuf extension list is converted with ToObjet before the session object
                // applies the change.
                return (await Task.FromResult(serialisationSimple.ModifierExtensions(request.Extensions.ToObjet()).ToProto()));
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex, true).ToProto();
            }
        }

        /// <summary>
        /// Supprime les extensions
        /// </summary>
        /// <param name="request"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public override async Task<RetourAvecErreurProto> SupprimerExtensions(SupprimerExtensionsRequest request, ServerCallContext context)
        {
            try
            {
                RetourAvecErreur<ISerialisationSimple> eol = GetSessionSerialisation(context);

                if (!eol.IsOperationReussie)
                    return eol.ToProto();

                serialisationSimple = eol.Retour;

                // The same conversion is used as for modification, but the converted extensions
                // are removed instead.
                return (await Task.FromResult(serialisationSimple.SupprimerExtensions(request.Extensions.ToObjet()).ToProto()));
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex, true).ToProto();
            }
        }

        /// <summary>
        /// Retourne la liste des comptes
        /// </summary>
        /// <param name="request"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public override async Task<RetourListeCompteDTOProto> GetComptes(TelbeZa.RPC.Empty request, ServerCallContext context)
        {
            try
            {
                RetourAvecErreur<ISerialisationSimple> eol = GetSessionSerialisation(context);

                // The failure is rewrapped with the list of CompteDTO type so it fits
                // RetourListeCompteDTOProto.
                if (!eol.TryGetRetour(out serialisationSimple))
                    return new RetourAvecErreur<List<MyIdentity.BI.DTO.CompteDTO>>(eol).ToProto();

                return (await Task.FromResult(serialisationSimple.GetComptes().ToProto()));
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                // Even an exception produces a list-typed reply, so the client always receives
                // RetourListeCompteDTOProto.
                return new RetourAvecErreur<List<MyIdentity.BI.DTO.CompteDTO>>(ex, true).ToProto();
            }
        }

        /// <summary>
        /// Retire un groupe
        /// </summary>
        /// <param name="request"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public override async Task<RetourAvecErreurProto> RetirerGroupe(IdGroupeProto request, ServerCallContext context)
        {
            try
            {
                RetourAvecErreur<ISerialisationSimple> eol = GetSessionSerialisation(context);

                // No value is expected back, so the error result is converted directly. The group
                // is identified only by request.IdGroupe.
                if (!eol.TryGetRetour(out serialisationSimple))
                    return eol.ToProto();

                return (await Task.FromResult(serialisationSimple.RetirerGroupe(request.IdGroupe).ToProto()));
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex, true).ToProto();
            }
        }
    }
}
