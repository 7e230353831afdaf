/*
 * Keeps two static registries: gRPC callback writers per client session, and one identity provider
 * per configuration, built on first use. Query methods resolve the provider for a configuration
 * and delegate to it, returning its result unchanged. Cache-load events raised by providers come
 * back through IdentityProviderCallBackRelay into the four CallBack_Chargement methods. Those
 * methods push a typed message to the stream of every registered session that currently has one
 * attached. A session registers, may attach or replace its stream, and finally unregisters;
 * verrouSessions guards the writer registry and verrouCallBack guards changes to a writer's
 * stream.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using MyIdentityProvider.Abstraction.Classe;
using MyIdentityProvider.Abstraction.Interface;
using MyIdentityProvider.Abstraction.MyEnum;
using MyIdentityProvider.Service.Converters;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using MyKernel.BI.Classe;
using TelbeZa.RPC;

namespace MyIdentityProvider.Server.Classe;

public static class ControleurIdentityProvider
{
	/// <summary>
	/// Held while a writer's CallBack stream is set or cleared, so an attach and a detach for the
	/// same session do not interleave.
	/// </summary>
	private static readonly object verrouCallBack = new object();

	/// <summary>
	/// Guards the session registry as a whole; the broadcast methods hold it for their entire loop,
	/// so no session is added or removed while messages are being sent.
	/// </summary>
	private static readonly object verrouSessions = new object();

	/// <summary>
	/// Holds one writer per session key, and registering the same key again replaces the previous
	/// writer. Although this is a concurrent dictionary, every access shown here also takes
	/// verrouSessions.
	/// </summary>
	private static readonly IDictionary<CleSession, CacheLoadCallBackWriter> callBackWriters = new ConcurrentDictionary<CleSession, CacheLoadCallBackWriter>();

	/// <summary>
	/// Providers are keyed by the configuration type's own equality, so two configurations that
	/// compare equal share one provider and its cache; entries are only ever added here.
	/// </summary>
	private static readonly IDictionary<IConfigurationIdentityProvider, IIdentityProvider> identityProviders = new Dictionary<IConfigurationIdentityProvider, IIdentityProvider>();

	/// <summary>
	/// Creates the writer outside the lock and then stores it under the session key. Any exception
	/// is caught and returned as a failed RetourAvecErreur instead of being thrown; otherwise the
	/// shared success value is returned.
	/// </summary>
	internal static RetourAvecErreur RegisterCallBack(CleSession cleSession, Jeton jeton, Grpc.Core.IServerStreamWriter<CallBackResponseChargementCacheIdentityProvider> streamWriter)
	{
		try
		{
			CacheLoadCallBackWriter valeur = new CacheLoadCallBackWriter(jeton, streamWriter);
			lock (verrouSessions)
			{
				callBackWriters[cleSession] = valeur;
			}
		}
		catch (System.Exception exception)
		{
			return new RetourAvecErreur(exception, true, null);
		}
		return RetourAvecErreur.OperationReussie;
	}

	/// <summary>
	/// Returns null when the session was never registered or has already been unregistered, which
	/// both attach and detach treat as nothing to do.
	/// </summary>
	internal static CacheLoadCallBackWriter FindCallBack(CleSession cleSession)
	{
		lock (verrouSessions)
		{
			callBackWriters.TryGetValue(cleSession, out var value);
			return value;
		}
	}

	/// <summary>
	/// Builds the provider only on the first request for a configuration, handing it a new relay
	/// and the given post-refresh action. Later calls with an equal configuration get the cached
	/// provider and their action is not used, so only the first caller's action is kept.
	/// </summary>
	private static IIdentityProvider GetIdentityProvider(IConfigurationIdentityProvider configurationIdentityProvider, System.Action<InfoRechargementCacheIdentityProvider> actionApresActualisationCache)
	{
		if (!identityProviders.ContainsKey(configurationIdentityProvider))
		{
			identityProviders[configurationIdentityProvider] = FabriqueIdentityProvider.Fabriquer(configurationIdentityProvider, new IdentityProviderCallBackRelay(), actionApresActualisationCache);
		}
		return identityProviders[configurationIdentityProvider];
	}

	/// <summary>
	/// Replaces the stream of an already registered session. A null stream or an unknown session
	/// leaves everything as it was.
	/// </summary>
	internal static void AttachCallBackWriter(CleSession cleSession, Grpc.Core.IServerStreamWriter<CallBackResponseChargementCacheIdentityProvider> streamWriter)
	{
		CacheLoadCallBackWriter writer = FindCallBack(cleSession);
		lock (verrouCallBack)
		{
			if (streamWriter != null && writer != null)
			{
				writer.CallBack = streamWriter;
			}
		}
	}

	/// <summary>
	/// Clears the session's stream but keeps the writer object, so broadcasts skip it through their
	/// non-null CallBack filter. FindCallBack takes verrouSessions inside verrouCallBack here. When
	/// called from UnregisterCallBack the thread already holds verrouSessions, and Monitor allows
	/// that re-entry. Any exception is swallowed.
	/// </summary>
	private static void DetachCallBackWriter(CleSession cleSession)
	{
		try
		{
			lock (verrouCallBack)
			{
				CacheLoadCallBackWriter writer = FindCallBack(cleSession);
				if (writer != null)
				{
					writer.CallBack = null;
				}
			}
		}
		catch
		{
		}
	}

	/// <summary>
	/// Lock order is verrouSessions then verrouCallBack. AttachCallBackWriter looks the session up
	/// before taking verrouCallBack, so it never holds both.
	/// </summary>
	internal static void UnregisterCallBack(CleSession cleSession)
	{
		// Exceptions from detaching or removing are swallowed, so unregistering an unknown or
		// already removed session does nothing.
		try
		{
			lock (verrouSessions)
			{
				// The stream is cleared before the entry is removed, so a writer reference
				// obtained earlier through FindCallBack no longer points at the client stream.
				DetachCallBackWriter(cleSession);
				callBackWriters.Remove(cleSession);
			}
		}
		catch
		{
		}
	}

	public static void OnFaulted(System.String identifiant)
	{
	}

	public static void CallBack_Chargement_Debut(System.String identifiant, IConfigurationIdentityProvider configurationIdentityProvider)
	{
		// Every session with an attached stream gets the event, whatever identifiant or
		// configuration raised it. CallBackType 0 marks Debut as the filled payload field.
		lock (verrouSessions)
		{
			callBackWriters.Values.Where(status => status.CallBack != null).ForEach(delegate(CacheLoadCallBackWriter status)
			{
				// DateHeure uses the round-trip format "o", a local ISO 8601 timestamp with its
				// offset from UTC, and it is taken per session, so each message carries its own
				// send time.
				CallBackResponseChargementCacheIdentityProvider callBack = new CallBackResponseChargementCacheIdentityProvider
				{
					CallBackType = 0,
					Debut = new DebutProto { Configuration = configurationIdentityProvider.ToProto() },
					DateHeure = System.DateTime.Now.ToString("o")
				};
				// The task returned by WriteAsync is not awaited, so the loop moves on to the next
				// session without waiting for delivery, and a failed write is not observed here.
				status.CallBack.WriteAsync(callBack);
			});
		}
	}

	public static void CallBack_Chargement_EnCours(System.String identifiant, IConfigurationIdentityProvider configurationIdentityProvider, EnumProgressionChargementCacheIdP progression)
	{
		lock (verrouSessions)
		{
			callBackWriters.Values.Where(status => status.CallBack != null).ForEach(delegate(CacheLoadCallBackWriter status)
			{
				CallBackResponseChargementCacheIdentityProvider callBack = new CallBackResponseChargementCacheIdentityProvider
				{
					CallBackType = 1,
					EnCours = new EnCoursProto { Configuration = configurationIdentityProvider.ToProto(), Progression = progression.ToProtoEnum() },
					DateHeure = System.DateTime.Now.ToString("o")
				};
				status.CallBack.WriteAsync(callBack);
			});
		}
	}

	public static void CallBack_Chargement_Termine(System.String identifiant, IConfigurationIdentityProvider configurationIdentityProvider, InfoChargementCacheIdentityProvider infoChargementCacheIdP)
	{
		lock (verrouSessions)
		{
			callBackWriters.Values.Where(status => status.CallBack != null).ForEach(delegate(CacheLoadCallBackWriter status)
			{
				CallBackResponseChargementCacheIdentityProvider callBack = new CallBackResponseChargementCacheIdentityProvider
				{
					CallBackType = 2,
					Termine = new TermineProto { Configuration = configurationIdentityProvider.ToProto(), Informations = infoChargementCacheIdP.ToProto() },
					DateHeure = System.DateTime.Now.ToString("o")
				};
				status.CallBack.WriteAsync(callBack);
			});
		}
	}

	public static void CallBack_Chargement_EnErreur(System.String identifiant, IConfigurationIdentityProvider configurationIdentityProvider, System.String message)
	{
		lock (verrouSessions)
		{
			callBackWriters.Values.Where(status => status.CallBack != null).ForEach(delegate(CacheLoadCallBackWriter status)
			{
				CallBackResponseChargementCacheIdentityProvider callBack = new CallBackResponseChargementCacheIdentityProvider
				{
					CallBackType = 3,
					EnErreur = new EnErreurProto { Configuration = configurationIdentityProvider.ToProto(), Message = message },
					MessageErreur = message,
					DateHeure = System.DateTime.Now.ToString("o")
				};
				status.CallBack.WriteAsync(callBack);
			});
		}
	}

	/// <summary>
	/// Each public query below follows the same path: it resolves or builds the provider for the
	/// configuration, then returns that provider's result as is. An exception from the factory or
	/// the provider is not caught here and reaches the caller.
	/// </summary>
	public static RetourAvecErreur TesterConnexion(IConfigurationIdentityProvider configurationIdentityProvider, System.Action<InfoRechargementCacheIdentityProvider> actionApresActualisationCache = null)
	{
		return GetIdentityProvider(configurationIdentityProvider, actionApresActualisationCache).TesterConnexion();
	}

	public static RetourAvecErreurIdentityProvider<List<System.String>> GetSidsUtilisateursBySidGroupe(IConfigurationIdentityProvider configurationIdentityProvider, System.String sid, System.Action<InfoRechargementCacheIdentityProvider> actionApresActualisationCache = null)
	{
		return GetIdentityProvider(configurationIdentityProvider, actionApresActualisationCache).GetSidUtilisateursFromGroupeBySid(sid);
	}

	public static RetourAvecErreurIdentityProvider<InfoUtilisateurIdentityProvider> GetInfoUtilisateurBySid(IConfigurationIdentityProvider configurationIdentityProvider, System.String sid, System.Boolean isRecupererGroupes, System.Boolean isChargementHorsCacheAutorise = false, System.Boolean isChargerGroupesParents = false, System.Action<InfoRechargementCacheIdentityProvider> actionApresActualisationCache = null)
	{
		return GetIdentityProvider(configurationIdentityProvider, actionApresActualisationCache).GetInfoUtilisateurBySid(sid, isRecupererGroupes, isChargementHorsCacheAutorise, isChargerGroupesParents);
	}

	public static RetourAvecErreurIdentityProvider<InfoGroupeIdentityProvider> GetInfoGroupeBySid(IConfigurationIdentityProvider configurationIdentityProvider, System.String nomGroupe, System.Action<InfoRechargementCacheIdentityProvider> actionApresActualisationCache = null)
	{
		return GetIdentityProvider(configurationIdentityProvider, actionApresActualisationCache).GetInfoGroupeBySid(nomGroupe);
	}

	public static RetourAvecErreurIdentityProvider<InfoUtilisateurIdentityProvider> GetInfoUtilisateurByNom(IConfigurationIdentityProvider configurationIdentityProvider, System.String nomUtilisateur, System.Boolean isRecupererGroupes, System.Action<InfoRechargementCacheIdentityProvider> actionApresActualisationCache = null)
	{
		// The flag in third position is always false here, while GetInfoUtilisateurBySid and
		// GetInfoUtilisateurByLogin let the caller choose it.
		return GetIdentityProvider(configurationIdentityProvider, actionApresActualisationCache).GetInfoUtilisateurByNom(nomUtilisateur, isRecupererGroupes, false);
	}

	public static RetourAvecErreurIdentityProvider<List<InfoUtilisateurIdentityProvider>> GetInfosUtilisateursBySearch(IConfigurationIdentityProvider configurationIdentityProvider, System.String recherche, System.Boolean isRecupererGroupes, System.Action<InfoRechargementCacheIdentityProvider> actionApresActualisationCache = null)
	{
		return GetIdentityProvider(configurationIdentityProvider, actionApresActualisationCache).GetInfosUtilisateursBySearch(recherche, isRecupererGroupes);
	}

	public static RetourAvecErreurIdentityProvider<List<InfoGroupeIdentityProvider>> GetInfosGroupesBySearch(IConfigurationIdentityProvider configurationIdentityProvider, System.String recherche, System.Action<InfoRechargementCacheIdentityProvider> actionApresActualisationCache = null)
	{
		return GetIdentityProvider(configurationIdentityProvider, actionApresActualisationCache).GetInfosGroupesBySearch(recherche);
	}

	public static RetourAvecErreurIdentityProvider<List<InfoGroupeIdentityProvider>> GetAllInfosGroupes(IConfigurationIdentityProvider configurationIdentityProvider, System.Action<InfoRechargementCacheIdentityProvider> actionApresActualisationCache = null)
	{
		return GetIdentityProvider(configurationIdentityProvider, actionApresActualisationCache).GetAllGroupes();
	}

	public static RetourAvecErreurIdentityProvider<List<InfoGroupeIdentityProvider>> GetInfosGroupesByNoms(IConfigurationIdentityProvider configurationIdentityProvider, List<System.String> groupNames, System.Action<InfoRechargementCacheIdentityProvider> actionApresActualisationCache = null)
	{
		return GetIdentityProvider(configurationIdentityProvider, actionApresActualisationCache).GetGroupesByNoms(groupNames);
	}

	public static RetourAvecErreurIdentityProvider<List<InfoGroupeIdentityProvider>> GetInfosGroupesBySids(IConfigurationIdentityProvider configurationIdentityProvider, IList<string> sidsGroupes, System.Action<InfoRechargementCacheIdentityProvider> actionApresActualisationCache = null)
	{
		return GetIdentityProvider(configurationIdentityProvider, actionApresActualisationCache).GetGroupesBySids(sidsGroupes);
	}

	public static RetourAvecErreurIdentityProvider<List<InfoUtilisateurIdentityProvider>> GetInfosUtilisateursBySidGroupe(IConfigurationIdentityProvider configurationIdentityProvider, System.String sidGroupe, System.Boolean getOnlyIsActive, System.Action<InfoRechargementCacheIdentityProvider> actionApresActualisationCache = null)
	{
		return GetIdentityProvider(configurationIdentityProvider, actionApresActualisationCache).GetUtilisateursDuGroupe(sidGroupe, getOnlyIsActive);
	}

	public static RetourAvecErreurIdentityProvider<List<InfoUtilisateurIdentityProvider>> GetInfosUtilisateursByEmail(IConfigurationIdentityProvider configurationIdentityProvider, System.String email, System.Boolean retournerUniquementPremierResultat, System.Action<InfoRechargementCacheIdentityProvider> actionApresActualisationCache = null)
	{
		return GetIdentityProvider(configurationIdentityProvider, actionApresActualisationCache).GetInfosUtilisateursByEmail(email, retournerUniquementPremierResultat);
	}

	public static RetourAvecErreurIdentityProvider<List<InfoUtilisateurIdentityProvider>> GetInfosUtilisateursBySids(IConfigurationIdentityProvider configurationIdentityProvider, IList<string> sidsUtilisateurs, System.Action<InfoRechargementCacheIdentityProvider> actionApresActualisationCache = null)
	{
		return GetIdentityProvider(configurationIdentityProvider, actionApresActualisationCache).GetInfosUtilisateursBySids(sidsUtilisateurs);
	}

	public static RetourAvecErreurIdentityProvider<InfoUtilisateurIdentityProvider> GetInfoUtilisateurByLogin(IConfigurationIdentityProvider configurationIdentityProvider, System.String login, System.Boolean isChargementHorsCacheAutorise = false, System.Boolean isChargerGroupesParents = false, System.Action<InfoRechargementCacheIdentityProvider> actionApresActualisationCache = null)
	{
		return GetIdentityProvider(configurationIdentityProvider, actionApresActualisationCache).GetInfoUtilisateurByLogin(login, isChargementHorsCacheAutorise, isChargerGroupesParents);
	}

	public static RetourAvecListErreur VerifierExistenceUtilisateurs(IConfigurationIdentityProvider configurationIdentityProvider, List<System.String> logins, System.Action<InfoRechargementCacheIdentityProvider> actionApresActualisationCache = null)
	{
		return GetIdentityProvider(configurationIdentityProvider, actionApresActualisationCache).VerifierExistenceUtilisateurs(logins);
	}

	public static RetourAvecListErreur VerifierExistenceGroupes(IConfigurationIdentityProvider configurationIdentityProvider, List<System.String> groupNames, System.Action<InfoRechargementCacheIdentityProvider> actionApresActualisationCache = null)
	{
		return GetIdentityProvider(configurationIdentityProvider, actionApresActualisationCache).VerifierExistenceGroupes(groupNames);
	}

	public static RetourAvecErreurIdentityProvider<System.Boolean> VerifierMotDePasse(IConfigurationIdentityProvider configurationIdentityProvider, System.String login, System.String passwordCrypted, System.String sel, System.Boolean isVerifierChargementCache, System.Action<InfoRechargementCacheIdentityProvider> actionApresActualisationCache = null)
	{
		// The encrypted password and its salt are passed to the provider unchanged.
		return GetIdentityProvider(configurationIdentityProvider, actionApresActualisationCache).VerifierMotDePasse(login, passwordCrypted, sel, isVerifierChargementCache);
	}

	/// <summary>
	/// Returns the provider's task without awaiting it. Any start, progress, end or error
	/// notifications the provider raises during the load arrive through the relay and are broadcast
	/// to sessions.
	/// </summary>
	public static System.Threading.Tasks.Task<RetourAvecErreur> ChargerCacheIdentityProviderAsync(IConfigurationIdentityProvider configurationIdentityProvider, System.Action<InfoRechargementCacheIdentityProvider> actionApresActualisationCache = null)
	{
		return GetIdentityProvider(configurationIdentityProvider, actionApresActualisationCache).ChargerCacheIdentityProviderAsync();
	}

	public static RetourAvecErreur<InfoChargementCacheIdentityProvider> GetInfoChargementCacheIdentityProvider(IConfigurationIdentityProvider configurationIdentityProvider, System.Action<InfoRechargementCacheIdentityProvider> actionApresActualisationCache = null)
	{
		// As with the other methods, calling this for a configuration not seen before builds its
		// provider first, so the returned information comes from that new instance.
		return GetIdentityProvider(configurationIdentityProvider, actionApresActualisationCache).GetInfoChargementCacheIdentityProvider();
	}
}
