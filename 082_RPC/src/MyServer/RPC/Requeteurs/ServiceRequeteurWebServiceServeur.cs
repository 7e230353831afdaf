using Grpc.Core;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Helper;
using GalroVik.RPC.Server.Helper;
using MyIdentity.Service.Converters;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Service.Requeteur;
using MyKernel.RPC.Client.Converters;
using MyKernel.RPC.Client.Converters.Requeteurs;
using MyPersistance.FW.Persistance.Classe;
using TelbeZa.RPC;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MyServer.RPC.Requeteurs
{
	/// <summary>
	// Service des requeteurs sur le serveur
	/// </summary>
	public sealed class ServiceRequeteurWebServiceServeur : RequeteurWebServiceService.RequeteurWebServiceServiceBase
	{
		#region Constructeur

		/// <summary>
		/// Constructeur
		/// </summary>
		public ServiceRequeteurWebServiceServeur()
		{ }

		#endregion

		#region Methodes

		/// <summary>
		/// Recupérer le requeteur de la session
		/// </summary>
		/// <param name="context"></param>
		/// <returns></returns>
		private static RetourAvecErreur<RequeteurWebService> GetRequeteur(ServerCallContext context)
		{
			//Récupérer le requeteur
			RequeteurWebService requeteur = SessionServiceCache.GetSessionAppApi(context.GetCleSession());
			// Every service method goes through this lookup; a missing reader means no
			// initialisation ran for this session key or the connection was closed, and it is
			// reported as a translated error instead of an exception.
			if (requeteur == null)
				return new RetourAvecErreur<RequeteurWebService>(Traduction.rs_ErreurSessionServeur, TelbeZa.RPC.RS.TRADUCTION_RPC.rF_SessionReportNonTrouvee);

			// On success the result carries the cached reader itself, so changes made by one call
			// are seen by the next call of the same session.
			return new RetourAvecErreur<RequeteurWebService>(requeteur);
		}

		#endregion

		#region services

		/// <summary>
		/// Fonction pour récupérer la version
		/// </summary>
		/// <param name="request"></param>
		/// <param name="context"></param>
		/// <returns></returns>
		public async override Task<Google.Protobuf.WellKnownTypes.StringValue> GetVersion(Empty request, ServerCallContext context)
		{
			try
			{
				//Récupérer le requeteur
				RetourAvecErreur<RequeteurWebService> retour = GetRequeteur(context);
				// When the session has no reader, the version is an empty StringValue with no
				// error attached, so a caller cannot tell a missing session from an empty version.
				if (!retour.IsOperationReussie)
					return new Google.Protobuf.WellKnownTypes.StringValue();


				//Set de la version
				return new Google.Protobuf.WellKnownTypes.StringValue { Value = retour.Retour.GetVersion() };
			}
			catch (Exception ex)
			{
				Journal.EcrireException(ex);
				// Failures also come back as an empty StringValue, only the log keeps the cause.
				return new Google.Protobuf.WellKnownTypes.StringValue();
			}
		}

		/// <summary>
		/// Initialiser le requeteur pour un webservice
		/// </summary>
		/// <param name="request"></param>
		/// <param name="context"></param>
		/// <returns></returns>
		public async override Task<RetourAvecErreurProto> InitialiserRequeteWebService(InitialiserRequeteWebServiceRequest request, ServerCallContext context)
		{
			try
			{
				//Mettre à jour le requeteur
				RequeteurWebService requeteur = new();
				// Each call starts a fresh reader stored under the session key before the request
				// is converted, so a later failure still leaves that new reader in the session and
				// any earlier one is no longer reachable from it.
				SessionServiceCache.SetSessionAppApi(context.GetCleSession(), requeteur);

				//Set des groupes persistants sources
				List<GroupePersistantBinaire> listeGroupePersistantDestination = request.ChampsDestination
					.Select(c => c.ToGroupePersistantBinaire()).ToList();

				// Lancer l'appel webservice
				return requeteur.InitialiserRequete(request.GpModele.ToGroupePersistantBinaire(), request.GpConnexion.ToGroupePersistantBinaire(), listeGroupePersistantDestination).ToProto();
			}
			catch (Exception ex)
			{
				Journal.EcrireException(ex);
				return new RetourAvecErreur(ex).ToProto();
			}
		}

		/// <summary>
		/// Initialiser le requeteur pour une configuration
		/// </summary>
		/// <param name="request"></param>
		/// <param name="context"></param>
		/// <returns></returns>
		public async override Task<RetourAvecErreurProto> InitialiserRequeteWebServicePourConfiguration(InitialiserRequeteWebServiceRequest request, ServerCallContext context)
		{
			try
			{
				//Mettre à jour le requeteur
				RequeteurWebService requeteur = new();
				// Same rule as the plain initialisation: the session key is rebound to a new
				// reader first, so a configuration run always discards the previous reader of that
				// session even if this run then fails.
				SessionServiceCache.SetSessionAppApi(context.GetCleSession(), requeteur);

				//Set des groupes persistants sources
				List<GroupePersistantBinaire> listeGroupePersistantDestination = request.ChampsDestination
					.Select(c => c.ToGroupePersistantBinaire()).ToList();

				// Lancer l'appel webservice
				return requeteur.InitialiserRequetePourConfiguration(request.GpModele.ToGroupePersistantBinaire(), request.GpConnexion.ToGroupePersistantBinaire(), listeGroupePersistantDestination).ToProto();
			}
			catch (Exception ex)
			{
				Journal.EcrireException(ex);
				return new RetourAvecErreur(ex).ToProto();
			}
		}

		/// <summary>
		/// Fonction permettant de faire déboucler le reader au movenext
		/// </summary>
		/// <param name="request"></param>
		/// <param name="context"></param>
		/// <returns></returns>
		public async override Task<RetourBoolProto> MoveNext(Empty request, ServerCallContext context)
		{
			try
			{
				//Récupérer le requeteur
				RetourAvecErreur<RequeteurWebService> retour = GetRequeteur(context);
				// The lookup error is wrapped into a bool result so the client receives the
				// session error in the MoveNext response shape.
				if (!retour.IsOperationReussie)
					return new RetourAvecErreur<bool>(retour).ToProto();


				//Réponse move next
				return retour.Retour.MoveNext().ToProto();
			}
			catch (Exception ex)
			{
				Journal.EcrireException(ex);
				return new RetourAvecErreur<bool>(ex).ToProto();
			}
		}

		/// <summary>
		/// Fonction pour reset le reader
		/// </summary>
		/// <param name="request"></param>
		/// <param name="context"></param>
		/// <returns></returns>
		public async override Task<RetourAvecErreurProto> Reset(Empty request, ServerCallContext context)
		{
			try
			{
				//Récupérer le requeteur
				RetourAvecErreur<RequeteurWebService> retour = GetRequeteur(context);
				if (!retour.IsOperationReussie)
					return retour.ToProto();


				//Reset le reader
				return retour.Retour.Reset().ToProto();
			}
			catch (Exception ex)
			{
				Journal.EcrireException(ex);
				return new RetourAvecErreur(ex).ToProto();
			}
		}

		/// <summary>
		/// Fonction permettant de savoir si le fichier source targeté est identique
		/// </summary>
		/// <param name="request"></param>
		/// <param name="context"></param>
		/// <returns></returns>
		public async override Task<RetourBoolProto> IsFichierSourceIdentique(Empty request, ServerCallContext context)
		{
			try
			{
				//Récupérer le requeteur
				RetourAvecErreur<RequeteurWebService> retour = GetRequeteur(context);
				if (!retour.IsOperationReussie)
					return new RetourAvecErreur<bool>(retour).ToProto();


				//Tester si le fichier source est identique
				return retour.Retour.IsFichierSourceIdentique().ToProto();
			}
			catch (Exception ex)
			{
				Journal.EcrireException(ex);
				return new RetourAvecErreur<bool>(ex).ToProto();
			}
		}

		/// <summary>
		/// Fonction permettant de récupérer le nombre de ligne
		/// </summary>
		/// <param name="request"></param>
		/// <param name="context"></param>
		/// <returns></returns>
		public async override Task<RetourIntProto> CountValeur(Empty request, ServerCallContext context)
		{
			try
			{
				//Récupérer le requeteur
				RetourAvecErreur<RequeteurWebService> retour = GetRequeteur(context);
				if (!retour.IsOperationReussie)
					return new RetourAvecErreur<int>(retour).ToProto();


				// The count comes from the reader of the session; a missing session returns the
				// lookup error in the int result shape.
				return retour.Retour.CountValeur().ToProto();
			}
			catch (Exception ex)
			{
				Journal.EcrireException(ex);
				return new RetourAvecErreur<int>(ex).ToProto();
			}
		}

		/// <summary>
		/// Fonction pour récupérer l'element courant
		/// </summary>
		/// <param name="request"></param>
		/// <param name="context"></param>
		/// <returns></returns>
		public async override Task<RetourCurrentProto> Current(Empty request, ServerCallContext context)
		{
			try
			{
				//Récupérer le requeteur
				RetourAvecErreur<RequeteurWebService> retour = GetRequeteur(context);
				// Current has its own response type, so the lookup error travels in its Erreur
				// field and no element is set.
				if (!retour.IsOperationReussie)
					return new RetourCurrentProto { Erreur = retour.ToProto() };


				//Récupérer l'element courant
				return retour.Retour.Current().ToProto();
			}
			catch (Exception ex)
			{
				Journal.EcrireException(ex);
				return new RetourCurrentProto { Erreur = new RetourAvecErreur(ex).ToProto() };
			}
		}

		/// <summary>
		/// Fonction pour tester la connexion
		/// </summary>
		/// <param name="request"></param>
		/// <param name="context"></param>
		/// <returns></returns>
		public async override Task<RetourAvecErreurProto> TesterConnexion(Empty request, ServerCallContext context)
		{
			try
			{
				//Récupérer le requeteur
				RetourAvecErreur<RequeteurWebService> retour = GetRequeteur(context);
				if (!retour.IsOperationReussie)
					return retour.ToProto();


				//Tester la connexion
				return (await retour.Retour.TesterConnexion()).ToProto();
			}
			catch (Exception ex)
			{
				Journal.EcrireException(ex);
				return new RetourAvecErreur(ex).ToProto();
			}
		}

		/// <summary>
		/// Fonction permettant de récupérer la liste des colonnes sources
		/// </summary>
		/// <param name="request"></param>
		/// <param name="context"></param>
		/// <returns></returns>
		public async override Task<RetourListStringProto> Colonnes(Empty request, ServerCallContext context)
		{
			try
			{
				//Récupérer le requeteur
				RetourAvecErreur<RequeteurWebService> retour = GetRequeteur(context);
				if (!retour.IsOperationReussie)
					return new RetourAvecErreur<List<string>>(retour).ToProto();


				//Récupérer les colonnes
				return retour.Retour.Colonnes().ToProto();
			}
			catch (Exception ex)
			{
				Journal.EcrireException(ex);
				return new RetourAvecErreur<List<string>>(ex).ToProto();
			}
		}

		/// <summary>
		/// Fonction permettant de récupérer le tableau de données préchargé
		/// </summary>
		/// <param name="request"></param>
		/// <param name="context"></param>
		/// <returns></returns>
		public async override Task<RetourListListObjectProto> GetTableauDonneePrecharged(Empty request, ServerCallContext context)
		{
			try
			{
				//Récupérer le requeteur
				RetourAvecErreur<RequeteurWebService> retour = GetRequeteur(context);
				if (!retour.IsOperationReussie)
					return new RetourAvecErreur<List<List<object>>>(retour).ToProto();


				//Récupérer le tableau de données préchargé
				return ((RetourAvecErreur<List<List<object>>>)retour.Retour.GetTableauDonneePrecharged()).ToProto();
			}
			catch (Exception ex)
			{
				Journal.EcrireException(ex);
				return new RetourAvecErreur<List<List<object>>>(ex).ToProto();
			}
		}

		/// <summary>
		/// Récupérer les données de la table
		/// </summary>
		/// <param name="request"></param>
		/// <param name="context"></param>
		/// <returns></returns>
		public async override Task<GetTableDonneeResponse> GetTableDonnee(GetTableDonneeRequest request, ServerCallContext context)
		{
			try
			{
				//Récupérer le requeteur
				RetourAvecErreur<RequeteurWebService> retour = GetRequeteur(context);
				if (!retour.IsOperationReussie)
					return new RetourAvecErreur<InfoGetDonnees>(retour).ToProto();


				//Récupérer les données
				return retour.Retour.GetTableDonnee(request.NbRowsToDisplay).ToProto();
			}
			catch (Exception ex)
			{
				Journal.EcrireException(ex);
				return new RetourAvecErreur<InfoGetDonnees>(ex).ToProto();
			}
		}

		/// <summary>
		/// Fonction pour fermer la session de l'user
		/// </summary>
		/// <param name="request"></param>
		/// <param name="context"></param>
		/// <returns></returns>
		public async override Task<RetourAvecErreurProto> FermerConnexion(Empty request, ServerCallContext context)
		{
			try
			{
				//Récupérer le requeteur
				RetourAvecErreur<RequeteurWebService> retour = GetRequeteur(context);
				if (!retour.IsOperationReussie)
					return retour.ToProto();

				// The reader is kept in a local before its session entry is removed, so it can
				// still be closed once the session no longer holds it.
				RequeteurWebService requeteur = retour.Retour;

				//Retirer le requeteur de la session
				SessionServiceCache.SupprimerSessionAppApi(context.GetCleSession());

				// The session entry is already gone when closing runs, so an error from the
				// reader's own close still leaves the session without a reader and later calls get
				// the session-not-found error.
				return requeteur.FermerConnexion().ToProto();
			}
			catch (Exception ex)
			{
				Journal.EcrireException(ex);
				return new RetourAvecErreur(ex).ToProto();
			}
		}

		/// <summary>
		/// Permether de récupérer les tokens oAuth2
		/// </summary>
		/// <param name="request"></param>
		/// <param name="context"></param>
		/// <returns></returns>
		public async override Task<GetTokensOAuth2Response> GetTokensOAuth2(Empty request, ServerCallContext context)
		{
			//Récupérer le requeteur
			RetourAvecErreur<RequeteurWebService> retour = GetRequeteur(context);
			// This is the only method without a try/catch: a session miss is returned as an error
			// result, but an exception thrown while fetching the tokens leaves the method instead
			// of being logged and turned into an error result.
			if (!retour.IsOperationReussie)
				return new GetTokensOAuth2Response { Erreur = retour.ToProto() };


			//Appeler la fonction serveur
			return retour.Retour.GetTokensOAuth2().ToProto();
		}

		/// <summary>
		/// Fonction pour creer les champs sources en fonction de la requete
		/// </summary>
		/// <param name="request"></param>
		/// <param name="context"></param>
		/// <returns></returns>
		public async override Task<RetourGroupePersistantBinaireProto> CreerChampsSource(CreerChampsSourceRequest request, ServerCallContext context)
		{
			try
			{
				//Récupérer le requeteur
				RetourAvecErreur<RequeteurWebService> retour = GetRequeteur(context);
				if (!retour.IsOperationReussie)
					return new RetourAvecErreur<GroupePersistantBinaire>(retour).ToProto();


				//Appeler la fonction serveur
				return retour.Retour.CreerChampsSource(request.GTable.ToGroupePersistantBinaire()).ToProto();
			}
			catch (Exception ex)
			{
				Journal.EcrireException(ex);
				return new RetourAvecErreur<GroupePersistantBinaire>(ex).ToProto();
			}
		}

		/// <summary>
		/// Fonction pour récupérer le retour de la requete pour le webservice
		/// </summary>
		/// <param name="request"></param>
		/// <param name="context"></param>
		/// <returns></returns>
		public async override Task<GetTexteRetourResponse> GetTexteRetour(Empty request, ServerCallContext context)
		{
			try
			{
				//Récupérer le requeteur
				RetourAvecErreur<RequeteurWebService> retour = GetRequeteur(context);
				if (!retour.IsOperationReussie)
					return new GetTexteRetourResponse { Erreur = retour.ToProto() };


				//Appeler la fonction serveur
				return retour.Retour.GetTexteRetour().ToProto();
			}
			catch (Exception ex)
			{
				Journal.EcrireException(ex);
				// The catch builds a result typed as a string and bool pair so its conversion
				// yields the same response type as the normal path.
				return new RetourAvecErreur<Tuple<string, bool>>(ex).ToProto();
			}
		}
		#endregion
	}
}
