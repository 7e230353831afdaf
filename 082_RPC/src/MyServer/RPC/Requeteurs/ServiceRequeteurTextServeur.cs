/*
 * Exposes over gRPC a RequeteurTexte instance kept on the server for each session key read from
 * the call context. InitialiserSession creates the instance and registers it with
 * ControleurRequeteurTexte, and FermerSession removes it. Every other handler except GetVersion
 * first fetches the instance through GetRequeteurSession, then forwards the request fields to the
 * matching RequeteurTexte method and converts the result to protobuf. Handlers with a try block
 * log exceptions through Journal and return them as an error inside the normal response.
 * InitialiserSession must therefore run first for a key, and the query initialisers also register
 * the instance with ControleurRequeteurTexte until FermerConnexion succeeds.
 */
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Helper;
using GalroVik.RPC.Server.Helper;
using MyIdentity.BI.MyEditeur;
using MyIdentity.Service.Converters;
using MyKernel.BI.Service.Requeteur;
using MyKernel.RPC.Client.Converters;
using MyKernel.RPC.Client.Converters.Requeteurs;
using MyPersistance.FW.Persistance.Classe;
using TelbeZa.RPC;
using Empty = Google.Protobuf.WellKnownTypes.Empty;
using Empty2 = TelbeZa.RPC.Empty;

namespace MyServer.RPC.Requeteurs;

public sealed class ServiceRequeteurTextServeur : RequeteurTextService.RequeteurTextServiceBase
{
	public ServiceRequeteurTextServeur()
	{
	}

	/// <summary>
	/// Permet de vérifier qu'une instance de RequeteurTexte existe bien pour la clé de session puis renvoie cette instance.
	/// </summary>
	private static RetourAvecErreur<RequeteurTexte> GetRequeteurSession(ServerCallContext context)
	{
		// The key comes from the call context in the same way as in InitialiserSession and
		// FermerSession, so lookups find the instance that InitialiserSession stored for that key.
		GalroVik.FW.Classe.CleSession cleSession = MyGrpcHelper.GetCleSession(context);
		RequeteurTexte sessionService = ControleurRequeteurTexte.GetSessionService(cleSession);
		// Null means that no instance is registered for this key, either because
		// InitialiserSession was never called or because FermerSession has removed it. Callers
		// test IsOperationReussie on the returned value before reading Retour.
		if (sessionService == null)
		{
			return new RetourAvecErreur<RequeteurTexte>(MyTranslation.FW.Traduction.rs_ErreurSessionServeur, BinaryStreamState.auh(2084176152));
		}
		// On success the instance travels in Retour. Callers cast to
		// RetourAvecErreurBase<RequeteurTexte> to read it.
		RetourAvecErreur<RequeteurTexte> rf4 = new RetourAvecErreur<RequeteurTexte>(sessionService);
		return rf4;
	}

	public override async Task<RetourAvecErreurProto> InitialiserSession(Empty2 request, ServerCallContext context)
	{
		try
		{
			// Each call builds a fresh instance and registers it under the caller's session key.
			// No query is set up yet; that waits for InitialiserRequete or
			// InitialiserRequetePourConfiguration.
			RequeteurTexte requeteurTexte = new RequeteurTexte();
			ControleurRequeteurTexte.RegisterSessionRequeteur(MyGrpcHelper.GetCleSession(context), requeteurTexte);
			RetourAvecErreurProto rf = ConverterIdentityHelper.ToProto(RetourAvecErreur.OperationReussie);
			return rf;
		}
		catch (Exception value)
		{
			Journal.EcrireException(value);
			// The exception is converted into an error response, so the client gets an ordinary
			// reply rather than a gRPC failure status.
			RetourAvecErreurProto rf2 = ConverterIdentityHelper.ToProto(new RetourAvecErreur(value));
			return rf2;
		}
	}

	public override async Task<Empty2> FermerSession(Empty2 request, ServerCallContext context)
	{
		try
		{
			// Removes the session's instance from ControleurRequeteurTexte. Later calls with this
			// key then fail in GetRequeteurSession.
			ControleurRequeteurTexte.UnregisterSessionRequeteur(MyGrpcHelper.GetCleSession(context));
			Empty2 empty = new Empty2();
			return empty;
		}
		catch (Exception value)
		{
			Journal.EcrireException(value);
			// An empty reply is returned on failure too, so the client cannot tell from the
			// response whether unregistering worked. The exception is only logged.
			Empty2 empty2 = new Empty2();
			return empty2;
		}
	}

	public override async Task<StringValue> GetVersion(Empty2 request, ServerCallContext context)
	{
		// No session lookup and no try block. This handler answers even before InitialiserSession
		// and reports the full version string.
		StringValue rf = new StringValue
		{
			Value = Editeur.VersionComplete
		};
		return rf;
	}
	public override async Task<RetourBoolProto> MoveNext(Empty2 request, ServerCallContext context)
	{
		try
		{
			// Every session-bound handler begins with this lookup. Its error is rewrapped into the
			// handler's own response type so the client always receives the declared message.
			RetourAvecErreur<RequeteurTexte> retourAvecErreur = GetRequeteurSession(context);
			if (!((RetourAvecErreurBase)retourAvecErreur).IsOperationReussie)
			{
				// The session error is copied into a RetourAvecErreur<bool>, so the
				// RetourBoolProto carries the error instead of a value.
				return ConverterKernelHelper.ToProto(new RetourAvecErreur<bool>((IRetourAvecErreur)retourAvecErreur));
			}
			// Advances the instance's cursor. The instance's own result, value or error, is
			// converted as it is.
			return ConverterKernelHelper.ToProto(((RetourAvecErreurBase<RequeteurTexte>)retourAvecErreur).Retour.MoveNext());
		}
		catch (Exception value)
		{
			Journal.EcrireException(value);
			return ConverterKernelHelper.ToProto(new RetourAvecErreur<bool>(value));
		}
	}

	public override async Task<RetourAvecErreurProto> Reset(Empty2 request, ServerCallContext context)
	{
		try
		{
			RetourAvecErreur<RequeteurTexte> retourAvecErreur = GetRequeteurSession(context);
			if (!((RetourAvecErreurBase)retourAvecErreur).IsOperationReussie)
			{
				// The lookup result is returned directly, because RetourAvecErreurProto holds only
				// success or error.
				RetourAvecErreurProto rf2 = ConverterIdentityHelper.ToProto((IRetourAvecErreur)(object)retourAvecErreur);
				return rf2;
			}
			// Resets the instance. The returned status is converted as it is and passed to the
			// client.
			IRetourAvecErreur val = ((RetourAvecErreurBase<RequeteurTexte>)retourAvecErreur).Retour.Reset();
			RetourAvecErreurProto rf = ConverterIdentityHelper.ToProto((IRetourAvecErreur)(object)val);
			return rf;
		}
		catch (Exception value)
		{
			Journal.EcrireException(value);
			RetourAvecErreurProto rf3 = ConverterIdentityHelper.ToProto((IRetourAvecErreur)new RetourAvecErreur(value));
			return rf3;
		}
	}

	public override async Task<RetourCurrentProto> Current(Empty2 request, ServerCallContext context)
	{
		try
		{
			RetourAvecErreur<RequeteurTexte> retourAvecErreur = GetRequeteurSession(context);
			if (!((RetourAvecErreurBase)retourAvecErreur).IsOperationReussie)
			{
				// Only Erreur is set here, so the client must check it before reading any
				// current-row data.
				RetourCurrentProto rf = new RetourCurrentProto
				{
					Erreur = ConverterIdentityHelper.ToProto((IRetourAvecErreur)retourAvecErreur)
				};
				return rf;
			}
			// Reads the current entry from the instance and converts it through
			// ConverterRequeteur.
			return ConverterRequeteur.ToProto(((RetourAvecErreurBase<RequeteurTexte>)retourAvecErreur).Retour.Current());
		}
		catch (Exception value)
		{
			Journal.EcrireException(value);
			RetourCurrentProto rf3 = new RetourCurrentProto
			{
				Erreur = ConverterIdentityHelper.ToProto((IRetourAvecErreur)new RetourAvecErreur(value))
			};
			return rf3;
		}
	}

	public override async Task<RetourAvecErreurProto> InitialiserRequete(InitialiserRequeteRequest request, ServerCallContext context)
	{
		try
		{
			RetourAvecErreur<RequeteurTexte> retourAvecErreur = GetRequeteurSession(context);
			if (!((RetourAvecErreurBase)retourAvecErreur).IsOperationReussie)
			{
				RetourAvecErreurProto rf = ConverterIdentityHelper.ToProto((IRetourAvecErreur)retourAvecErreur);
				return rf;
			}
			RequeteurTexte retour = ((RetourAvecErreurBase<RequeteurTexte>)retourAvecErreur).Retour;
			// The instance is registered before it is initialised, so it stays registered when
			// InitialiserRequete reports an error. FermerConnexion is the only handler here that
			// unregisters it, and only on success.
			ControleurRequeteurTexte.RegisterRequeteur(retour);
			// Each destination field is converted one by one. An empty ChampsDestination yields an
			// empty list.
			List<GroupePersistantBinaire> ch = request.ChampsDestination.Select(champ => champ.ToGroupePersistantBinaire()).ToList();
			// The arguments are passed in this order: file manager, model and connection
			// identifier groups, then the destination fields. Each group is converted from its
			// proto form first.
			IRetourAvecErreur val = retour.InitialiserRequete(request.GpGestionnaireFichier.ToGroupePersistantBinaire(), request.GpModele.ToGroupePersistantBinaire(), request.GpIdentifiantConnexion.ToGroupePersistantBinaire(), ch);
			RetourAvecErreurProto rf3 = ConverterIdentityHelper.ToProto((IRetourAvecErreur)(object)val);
			return rf3;
		}
		catch (Exception value)
		{
			Journal.EcrireException(value);
			RetourAvecErreurProto rf5 = ConverterIdentityHelper.ToProto((IRetourAvecErreur)new RetourAvecErreur(value));
			return rf5;
		}
	}

	public override async Task<RetourAvecErreurProto> InitialiserRequetePourConfiguration(InitialiserRequeteRequest request, ServerCallContext context)
	{
		try
		{
			RetourAvecErreur<RequeteurTexte> retourAvecErreur = GetRequeteurSession(context);
			if (!((RetourAvecErreurBase)retourAvecErreur).IsOperationReussie)
			{
				RetourAvecErreurProto rf = ConverterIdentityHelper.ToProto((IRetourAvecErreur)(object)retourAvecErreur);
				return rf;
			}
			RequeteurTexte retour = ((RetourAvecErreurBase<RequeteurTexte>)retourAvecErreur).Retour;
			// This handler matches InitialiserRequete step for step. It uses the same request type
			// and registration, but calls the configuration variant of the initialiser.
			ControleurRequeteurTexte.RegisterRequeteur(retour);
			List<GroupePersistantBinaire> ch = request.ChampsDestination.Select(champ => champ.ToGroupePersistantBinaire()).ToList();
			IRetourAvecErreur val = retour.InitialiserRequetePourConfiguration(request.GpGestionnaireFichier.ToGroupePersistantBinaire(), request.GpModele.ToGroupePersistantBinaire(), request.GpIdentifiantConnexion.ToGroupePersistantBinaire(), ch);
			RetourAvecErreurProto rf3 = ConverterIdentityHelper.ToProto((IRetourAvecErreur)(object)val);
			return rf3;
		}
		catch (Exception value)
		{
			Journal.EcrireException(value);
			RetourAvecErreurProto rf5 = ConverterIdentityHelper.ToProto((IRetourAvecErreur)new RetourAvecErreur(value));
			return rf5;
		}
	}

	public override async Task<RetourListListObjectProto> GetTableauDonneePrecharged(Empty2 request, ServerCallContext context)
	{
		try
		{
			RetourAvecErreur<RequeteurTexte> retourAvecErreur = GetRequeteurSession(context);
			if (!((RetourAvecErreurBase)retourAvecErreur).IsOperationReussie)
			{
				// As in Current, only Erreur is filled when no session instance exists.
				RetourListListObjectProto rf = new RetourListListObjectProto
				{
					Erreur = ConverterIdentityHelper.ToProto((IRetourAvecErreur)retourAvecErreur)
				};
				return rf;
			}
			// The preloaded table comes back as rows of untyped values. The wrapped result,
			// including any error, goes to ConverterRequeteur.
			RetourAvecErreur<List<List<object>>> tableauDonneePrecharged = ((RetourAvecErreurBase<RequeteurTexte>)retourAvecErreur).Retour.GetTableauDonneePrecharged();
			return ConverterRequeteur.ToProto(tableauDonneePrecharged);
		}
		catch (Exception value)
		{
			Journal.EcrireException(value);
			RetourListListObjectProto rf2 = new RetourListListObjectProto
			{
				Erreur = ConverterIdentityHelper.ToProto((IRetourAvecErreur)new RetourAvecErreur(value))
			};
			return rf2;
		}
	}

	public override async Task<RetourAvecErreurProto> FermerConnexion(Empty2 request, ServerCallContext context)
	{
		try
		{
			RetourAvecErreur<RequeteurTexte> retourAvecErreur = GetRequeteurSession(context);
			if (!((RetourAvecErreurBase)retourAvecErreur).IsOperationReussie)
			{
				RetourAvecErreurProto rf2 = ConverterIdentityHelper.ToProto((IRetourAvecErreur)retourAvecErreur);
				return rf2;
			}
			RequeteurTexte retour = ((RetourAvecErreurBase<RequeteurTexte>)retourAvecErreur).Retour;
			IRetourAvecErreur val = retour.FermerConnexion();
			// A failed close returns its error straight away and skips UnregisterRequeteur, so the
			// instance stays registered.
			if (!((RetourAvecErreurBase)val).IsOperationReussie)
			{
				RetourAvecErreurProto rf4 = ConverterIdentityHelper.ToProto((IRetourAvecErreur)val);
				return rf4;
			}
			// Unregistering happens only after a successful close, which reverses the
			// RegisterRequeteur call made by the query initialisers.
			ControleurRequeteurTexte.UnregisterRequeteur(retour);
			return ConverterIdentityHelper.ToProto((IRetourAvecErreur)(object)val);
		}
		catch (Exception value)
		{
			Journal.EcrireException(value);
			RetourAvecErreurProto rf5 = ConverterIdentityHelper.ToProto((IRetourAvecErreur)new RetourAvecErreur(value));
			return rf5;
		}
	}

	public override async Task<RetourIntProto> CountValeur(Empty2 request, ServerCallContext context)
	{
		try
		{
			RetourAvecErreur<RequeteurTexte> retourAvecErreur = GetRequeteurSession(context);
			if (!((RetourAvecErreurBase)retourAvecErreur).IsOperationReussie)
			{
				// The session error is wrapped as RetourAvecErreur<int> so that it fits
				// RetourIntProto.
				RetourIntProto rf = ConverterKernelHelper.ToProto(new RetourAvecErreur<int>((IRetourAvecErreur)retourAvecErreur));
				return rf;
			}
			// The count comes from the instance, and its wrapped result is converted unchanged.
			return ConverterKernelHelper.ToProto(((RetourAvecErreurBase<RequeteurTexte>)retourAvecErreur).Retour.CountValeur());
		}
		catch (Exception value)
		{
			Journal.EcrireException(value);
			return ConverterKernelHelper.ToProto(new RetourAvecErreur<int>(value));
		}
	}

	public override async Task<RetourListStringProto> Colonnes(Empty2 request, ServerCallContext context)
	{
		try
		{
			RetourAvecErreur<RequeteurTexte> retourAvecErreur = GetRequeteurSession(context);
			if (!((RetourAvecErreurBase)retourAvecErreur).IsOperationReussie)
			{
				// The session error is wrapped as a list-of-strings result so that it fits
				// RetourListStringProto.
				RetourListStringProto rf = ConverterKernelHelper.ToProto(new RetourAvecErreur<List<string>>((IRetourAvecErreur)retourAvecErreur));
				return rf;
			}
			// Column names come from the instance as a wrapped list of strings.
			RetourAvecErreur<List<string>> val = ((RetourAvecErreurBase<RequeteurTexte>)retourAvecErreur).Retour.Colonnes();
			RetourListStringProto rf2 = ConverterKernelHelper.ToProto(val);
			return rf2;
		}
		catch (Exception value)
		{
			Journal.EcrireException(value);
			RetourListStringProto rf3 = ConverterKernelHelper.ToProto(new RetourAvecErreur<List<string>>(value));
			return rf3;
		}
	}

	public override async Task<ListRetourListStringProto> GetLigneBrut(NbRowsToDisplayProto request, ServerCallContext context)
	{
		try
		{
			RetourAvecErreur<RequeteurTexte> retourAvecErreur = GetRequeteurSession(context);
			if (!((RetourAvecErreurBase)retourAvecErreur).IsOperationReussie)
			{
				// The response is a list of per-line results, so a session error is sent as a list
				// holding one error entry.
				return ConverterRequeteurText.ToProto(new List<RetourAvecErreur<List<string>>>
				{
					new RetourAvecErreur<List<string>>((IRetourAvecErreur)retourAvecErreur)
				});
			}
			// NbRowsToDisplay is passed through unchecked. Each returned line carries its own
			// success or error before conversion.
			return ConverterRequeteurText.ToProto(((RetourAvecErreurBase<RequeteurTexte>)retourAvecErreur).Retour.GetLigneBrut(request.NbRowsToDisplay));
		}
		catch (Exception value)
		{
			Journal.EcrireException(value);
			// An exception likewise becomes a one-entry list holding the error.
			return ConverterRequeteurText.ToProto(new List<RetourAvecErreur<List<string>>>
			{
				new RetourAvecErreur<List<string>>(value)
			});
		}
	}

	public override async Task<GetTableDonneeResponse> GetTableDonnee(NbRowsToDisplayProto request, ServerCallContext context)
	{
		try
		{
			RetourAvecErreur<RequeteurTexte> retourAvecErreur = GetRequeteurSession(context);
			if (!((RetourAvecErreurBase)retourAvecErreur).IsOperationReussie)
			{
				// Only Erreur is set when the lookup fails. Table contents are filled only on the
				// normal path below.
				GetTableDonneeResponse rf = new GetTableDonneeResponse
				{
					Erreur = ConverterIdentityHelper.ToProto((IRetourAvecErreur)retourAvecErreur)
				};
				return rf;
			}
			// The requested row count goes to GetTableDonnee, and ConverterRequeteur builds the
			// whole response from its result.
			return ConverterRequeteur.ToProto(((RetourAvecErreurBase<RequeteurTexte>)retourAvecErreur).Retour.GetTableDonnee(request.NbRowsToDisplay));
		}
		catch (Exception value)
		{
			Journal.EcrireException(value);
			GetTableDonneeResponse rf2 = new GetTableDonneeResponse
			{
				Erreur = ConverterIdentityHelper.ToProto((IRetourAvecErreur)new RetourAvecErreur(value))
			};
			return rf2;
		}
	}

	public override async Task<RetourBoolProto> IsFichierSourceIdentique(Empty2 request, ServerCallContext context)
	{
		try
		{
			RetourAvecErreur<RequeteurTexte> retourAvecErreur = GetRequeteurSession(context);
			if (!((RetourAvecErreurBase)retourAvecErreur).IsOperationReussie)
			{
				return ConverterKernelHelper.ToProto(new RetourAvecErreur<bool>((IRetourAvecErreur)retourAvecErreur));
			}
			// Asks the instance whether the source file is the same. The boolean result or its
			// error is converted to RetourBoolProto.
			RetourAvecErreur<bool>	val = ((RetourAvecErreurBase<RequeteurTexte>)retourAvecErreur).Retour.IsFichierSourceIdentique();
			return ConverterKernelHelper.ToProto((RetourAvecErreur<bool>)(object)val);
		}
		catch (Exception value)
		{
			Journal.EcrireException(value);
			return ConverterKernelHelper.ToProto(new RetourAvecErreur<bool>(value));
		}
	}

	public override async Task<RetourGroupePersistantBinaireProto> CreerChampsSource(CreerChampsSourceRequest request, ServerCallContext context)
	{
		try
		{
			RetourAvecErreur<RequeteurTexte> retourAvecErreur = GetRequeteurSession(context);
			if (!((RetourAvecErreurBase)retourAvecErreur).IsOperationReussie)
			{
				RetourGroupePersistantBinaireProto rf = new RetourGroupePersistantBinaireProto
				{
					Erreur = ConverterIdentityHelper.ToProto((IRetourAvecErreur)retourAvecErreur)
				};
				return rf;
			}
			// The table group is converted from its proto form before CreerChampsSource builds the
			// source fields from it.
			GroupePersistantBinaire gTable = request.GTable.ToGroupePersistantBinaire();
			RetourAvecErreur<GroupePersistantBinaire> val = ((RetourAvecErreurBase<RequeteurTexte>)retourAvecErreur).Retour.CreerChampsSource(gTable);
			// The resulting group, or the error in its place, is converted to
			// RetourGroupePersistantBinaireProto.
			return ConverterKernelHelper.ToProto(val);
		}
		catch (Exception value)
		{
			Journal.EcrireException(value);
			RetourGroupePersistantBinaireProto rf2 = new RetourGroupePersistantBinaireProto
			{
				Erreur = ConverterIdentityHelper.ToProto((IRetourAvecErreur)new RetourAvecErreur(value))
			};
			return rf2;
		}
	}

	public override async Task<RetourAvecErreurProto> TesterConnexion(Empty2 request, ServerCallContext context)
	{
		try
		{
			RetourAvecErreur<RequeteurTexte> retourAvecErreur = GetRequeteurSession(context);
			if (!((RetourAvecErreurBase)retourAvecErreur).IsOperationReussie)
			{
				RetourAvecErreurProto rf = ConverterIdentityHelper.ToProto((IRetourAvecErreur)retourAvecErreur);
				return rf;
			}
			// This is the only RequeteurTexte call that is awaited. Its exceptions reach the catch
			// below like the others.
			IRetourAvecErreur val = await ((RetourAvecErreurBase<RequeteurTexte>)retourAvecErreur).Retour.TesterConnexion();
			RetourAvecErreurProto rf2 = ConverterIdentityHelper.ToProto((IRetourAvecErreur)(object)val);
			return rf2;
		}
		catch (Exception value)
		{
			Journal.EcrireException(value);
			RetourAvecErreurProto rf3 = ConverterIdentityHelper.ToProto((IRetourAvecErreur)new RetourAvecErreur(value));
			return rf3;
		}
	}
}
