/*
 * Client-side proxy that forwards ETL operations to a remote gRPC service and turns each reply
 * into a RetourAvecErreur result. Each method builds a proto request, calls the generated client
 * and converts the response. Exceptions are logged through Journal and become an error result, a
 * null string or nothing, instead of being thrown. AbonnerEcouteur opens a server stream and
 * passes each message to the callback given at construction, through TriggerCallBackETL. The
 * stream call and its cancellation source are shared fields, and Desabonner, SupprimerSession and
 * the finalizer cancel that token to end the read loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Grpc.Core;
using Grpc.Net.Client;
using MyCore.FW.Classe;
using MyETL.Service.RPC.Client.Converters;
using MyException.FW.Classe;
using GalroVik.FW.Helper;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.Service.Converters;
using MyIdentity.Service.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.BI.Service;
using MyKernel.BI.Service.Interface;
using MyKernel.Engine.Moteur.Classe;
using MyKernel.RPC.Client.Converters;
using MyPersistance.FW.Persistance.Classe;
using TelbeZa.RPC;

namespace MyETL.Service.RPC.Client;

public sealed class ServiceETLGRPC:IETLSimple
{
	/// <summary>
	/// Generated gRPC client on the single channel built in the constructor; shared by every call,
	/// including the long-lived listening stream.
	/// </summary>
	private readonly MyETLService.MyETLServiceClient m_clientGRPC;
	/// <summary>
	/// Holds the current server stream from AbonnerEcouteur so the finalizer can dispose it; each
	/// new subscription overwrites it.
	/// </summary>
	private AsyncServerStreamingCall<CallBackResponseETL> m_eventMyKernel;
	private readonly IServiceETLCallBack m_callBack;
	/// <summary>
	/// Null until AbonnerEcouteur first runs; each subscription replaces it, so the cancel paths
	/// act only on the latest source.
	/// </summary>
	private CancellationTokenSource? m_cancellationTokenSource;
	public ServiceETLGRPC(ConfigurationServeur configuration, IServiceETLCallBack callBack)
	{
		// The channel options are generated from the same configuration used to build the channel.
		var channel = FabriqueGrpcChannel.Fabriquer(configuration, MyGrpcClientHelper.GenererChannelOptions(configuration));
		m_clientGRPC = new MyETLService.MyETLServiceClient(channel);
		
		m_callBack = callBack;
	}

	/// <summary>
	/// Cancels the listening token before disposing the stream, so a read loop still awaiting
	/// messages ends through cancellation; any exception is logged rather than allowed to leave the
	/// finalizer.
	/// </summary>
	~ServiceETLGRPC()
	{
		try
		{
			try
			{
				// An ObjectDisposedException from Cancel is ignored so the stream disposal below
				// still runs.
				m_cancellationTokenSource?.Cancel();
			}
			catch (ObjectDisposedException)
			{
			}
			m_eventMyKernel?.Dispose();
		}
		catch (Exception ex)
		{
			Journal.EcrireException(ex);
			
		}

	}

	/// <summary>
	/// Sends the token to the server; a failure is only logged, so the caller gets no signal that
	/// initialisation failed.
	/// </summary>
	public void Initialiser(Jeton jeton)
	{
		try
		{
			var request = new InitialiserETLSimpleRequest()
			{
				Jeton = jeton.ToProto()
			};
			m_clientGRPC.InitialiserETLSimple(request);
		}
		catch (Exception ex)
		{
			Journal.EcrireException(ex);
			
		}
	}

	public string GetVersion()
	{
		try
		{
			return m_clientGRPC.GetVersion(new Empty()).InfoVersion;
		}
		catch (Exception ex)
		{
			Journal.EcrireException(ex);
			// On failure the caller receives null despite the non-nullable return type and must
			// check for it.
			return null!;
		}
	}

	public RetourAvecErreur AbonnerService()
	{
		try
		{
			return m_clientGRPC.AbonnerService(new Empty()).ToRetour();
		}
		catch (Exception ex)
		{
			Journal.EcrireException(ex);
			return new RetourAvecErreur(ex, true);
		}
	}

	public async Task<RetourAvecErreur> AbonnerEcouteur()
	{
		try
		{
			// A fresh source per subscription, so a token already cancelled by an earlier
			// Desabonner does not end the new stream immediately.
			m_cancellationTokenSource = new CancellationTokenSource();
			m_eventMyKernel = m_clientGRPC.AbonnerEcouteur(new Empty(), cancellationToken: m_cancellationTokenSource.Token);

			// Disposes the call when the method leaves, whether the loop ends by server
			// completion, cancellation or error.
			using var call = m_eventMyKernel;
			
			try
			{
				// Messages are handled one at a time on this loop, so a callback that blocks
				// delays every later update; the same token governs both the call and the read.
				await foreach (CallBackResponseETL mettreAJour in call.ResponseStream.ReadAllAsync(m_cancellationTokenSource.Token))
				{
					TriggerCallBackETL(m_callBack, mettreAJour);
				}
			}
			finally
			{
				// Runs however the loop ended: it cancels the token, with no effect if it is
				// already cancelled, and asks the server to drop the subscription.
				Desabonner();
			}

			

			// Reached only when the server closes the stream normally.
			return RetourAvecErreur.OperationReussie;

		}
		catch (RpcException ex) when (ex.StatusCode == StatusCode.Cancelled)
		{
			// Cancellation is the expected way this stream ends (Desabonner, SupprimerSession or
			// the finalizer cancel the token), so it is returned as an error result instead of
			// being logged; any other RPC failure is logged and returned below.
			return new RetourAvecErreur(ex, true);
		}
		catch (Exception ex)
		{
			Journal.EcrireException(ex);
			return new RetourAvecErreur(ex, true);
		}

	}

	/// <summary>
	/// Maps whichever oneof field is set to one callback method, converting proto tokens, states,
	/// messages and timestamps into domain types. For example, a message whose RetourCase is
	/// LancerModele calls CallBack_LancerModele with its Lancement converted to local time. A
	/// message with no case set, or with a case not listed here, is ignored without error.
	/// </summary>
	public static void TriggerCallBackETL(IServiceETLCallBack callBack, CallBackResponseETL action)
	{
		switch (action.RetourCase)
		{
			case CallBackResponseETL.RetourOneofCase.EtatETL:
				callBack.CallBack_EtatETL(action.EtatETL.IdETL, action.EtatETL.ProgramId, action.EtatETL.IdModele, action.EtatETL.Etat.ToEnumEtatProgression(), action.EtatETL.NbModeleTotal, action.EtatETL.NbModeleFini, action.EtatETL.NbModeleEnCours, action.EtatETL.Jeton.ToJeton(), action.EtatETL.IdProgrammation,
					action.EtatETL.LogDetailErreurProto.ToLogDetailErreur());
				break;
			case CallBackResponseETL.RetourOneofCase.MettreAJourNombreLigne:
				callBack.CallBack_MettreAJourNombreLigne(action.MettreAJourNombreLigne.IdETL, action.MettreAJourNombreLigne.ProgramId, action.MettreAJourNombreLigne.IdModele, action.MettreAJourNombreLigne.Message.ToMessageRessource(), action.MettreAJourNombreLigne.NbAjouted, action.MettreAJourNombreLigne.NbModified, action.MettreAJourNombreLigne.NbSupprimed, action.MettreAJourNombreLigne.NbtErreur, action.MettreAJourNombreLigne.NbWarning, action.MettreAJourNombreLigne.IdProgrammation, action.MettreAJourNombreLigne.Jeton!.ToJeton());
				break;
			case CallBackResponseETL.RetourOneofCase.LancerETL:
				// Lancement is shifted with ToLocalTime, so callbacks receive local times.
				callBack.CallBack_LancerETL(action.LancerETL.IdETL, action.LancerETL.ProgramId, action.LancerETL.Jeton.ToJeton(), action.LancerETL.IdProgrammation, action.LancerETL.Lancement.ToDateTime().ToLocalTime(), action.LancerETL.NomETL);
				break;
			case CallBackResponseETL.RetourOneofCase.ETLTermined:
				callBack.CallBack_ETLTermined(action.ETLTermined.IdETL, action.ETLTermined.ProgramId, action.ETLTermined.Jeton.ToJeton(), action.ETLTermined.IdProgrammation, action.ETLTermined.EtatProgressionEtl.ToEnumEtatProgression());
				break;
			case CallBackResponseETL.RetourOneofCase.LancerModele:
				callBack.CallBack_LancerModele(action.LancerModele.IdETL, action.LancerModele.ProgramId, action.LancerModele.IdModele, action.LancerModele.Lancement.ToDateTime().ToLocalTime(), action.LancerModele.IdProgrammation, action.LancerModele.NomModele, action.LancerModele.Jeton.ToJeton());
				break;
			case CallBackResponseETL.RetourOneofCase.ModeleTermined:
				callBack.CallBack_ModeleTermined(action.ModeleTermined.IdETL, action.ModeleTermined.ProgramId, action.ModeleTermined.IdModele, action.ModeleTermined.Etat.ToEnumEtatProgression(), action.ModeleTermined.IdProgrammation, action.ModeleTermined.Jeton.ToJeton());
				break;
			case CallBackResponseETL.RetourOneofCase.LancerMiseAJourIndex:
				// The only case that passes neither a token nor a progression state.
				callBack.CallBack_LancerMiseAJourIndex(action.LancerMiseAJourIndex.IdETL, action.LancerMiseAJourIndex.ProgramId, action.LancerMiseAJourIndex.IdModele, action.LancerMiseAJourIndex.IdProgrammation);
				break;
			case CallBackResponseETL.RetourOneofCase.MiseAJourIndexTermined:
				// Message and Detail are passed as raw strings, whereas MettreAJourNombreLigne
				// converts its message with ToMessageRessource.
				callBack.CallBack_MiseAJourIndexTermined(action.MiseAJourIndexTermined.IdETL, action.MiseAJourIndexTermined.ProgramId, action.MiseAJourIndexTermined.IdModele, action.MiseAJourIndexTermined.Etat.ToEnumEtatProgression(), action.MiseAJourIndexTermined.IdProgrammation, action.MiseAJourIndexTermined.Message, action.MiseAJourIndexTermined.Detail);
				break;
		}
	}

	/// <summary>
	/// Cancelling first stops the local read loop even if the server call below fails. This method
	/// also runs from AbonnerEcouteur's finally, so an explicit call makes the server receive
	/// Desabonner twice.
	/// </summary>
	public void Desabonner()
	{
		try
		{
			m_cancellationTokenSource?.Cancel();
			m_clientGRPC.Desabonner(new Empty());
		}
		catch (Exception ex)
		{
			Journal.EcrireException(ex);
			
		}
	}

	/// <summary>
	/// Same order as Desabonner but asks the server to remove the session; the listening loop's
	/// finally then still sends Desabonner.
	/// </summary>
	public void SupprimerSession()
	{
		try
		{
			m_cancellationTokenSource?.Cancel();
			m_clientGRPC.SupprimerSession(new Empty());
		}
		catch (Exception ex)
		{
			Journal.EcrireException(ex);
			
		}

	}

	public RetourAvecErreur<int> InitialiserETL(int idETL, RecuperateurValeurs recuperateur, EnumParallelisation parallelisation, string nomConfiguration, GroupePersistantBinaire gpConfiguration, string launcherId, string launcherName, string launcherMachine, string programId, string programName,
		string schedulesId, string schedulesName, DateTime? schedulesStartDateTime, string cheminLogErreurSecondaire, EnumProduit produit, bool isAvecBOM, bool isSimulation, int nbLigneALire, GroupePersistantBinaire? gpIdentifiantConnexion, bool isCreerTablesAVide, string dossierDestinationServeur)
	{
		try
		{
			// A null connection identifier is replaced with GroupePersistantBinaire.Empty, so the
			// builder never receives null for it.
			var request = ConverterETLHelper.BuildInitialiserRequest(idETL, recuperateur, parallelisation, nomConfiguration, gpConfiguration, launcherId, launcherName, launcherMachine, programId, programName, schedulesId, schedulesName, schedulesStartDateTime, cheminLogErreurSecondaire, produit, isAvecBOM, isSimulation,
				nbLigneALire, gpIdentifiantConnexion ?? GroupePersistantBinaire.Empty, isCreerTablesAVide, dossierDestinationServeur);
			var retour = m_clientGRPC.InitialiserETL(request!);

			// The reply is a oneof: Erreur becomes a failed result and IdETL converts into a
			// success holding the id. None or an unknown case throws, and the catch below logs it
			// and returns it as an error result.
			return retour.RetourCase switch
			{
				InitialiserETLResponse.RetourOneofCase.Erreur => retour.Erreur.ToRetour<int>(),
				InitialiserETLResponse.RetourOneofCase.IdETL => retour.IdETL,
				InitialiserETLResponse.RetourOneofCase.None => throw new InterneException("Grpc a retourné un retourCase vide."),
				_ => throw new ArgumentOutOfRangeException()
			};
		}
		catch (Exception ex)
		{
			Journal.EcrireException(ex);
			return new RetourAvecErreur<int>(ex, true);
		}


	}

	public RetourAvecErreur AjouterDossier(GroupePersistantBinaire gDossier, string idParent)
	{
		try
		{
			var request = new AjouterGenericRequest()
			{
				GroupePersistantBinaire = gDossier.ToProto(),
				IdParent = idParent
			};
			return m_clientGRPC.AjouterDossier(request).ToRetour();
		}
		catch (Exception ex)
		{
			Journal.EcrireException(ex);
			return new RetourAvecErreur(ex, true);
		}
	}

	public RetourAvecErreur AjouterConnexion(GroupePersistantBinaire gConnexion, string idParent)
	{
		try
		{
			var request = new AjouterGenericRequest()
			{
				GroupePersistantBinaire = gConnexion.ToProto(),
				IdParent = idParent
			};
			return m_clientGRPC.AjouterConnexion(request).ToRetour();
		}
		catch (Exception ex)
		{
			Journal.EcrireException(ex);
			return new RetourAvecErreur(ex, true);
		}
	}
	
	public RetourAvecErreur AjouterConnexionWebService(GroupePersistantBinaire gConnexion, string idParent)
	{
		try
		{
			var request = new AjouterGenericRequest
			{
				GroupePersistantBinaire = gConnexion.ToProto(),
				IdParent = idParent
			};
			return m_clientGRPC.AjouterConnexionWebService(request).ToRetour();
		}
		catch (Exception ex)
		{
			Journal.EcrireException(ex);
			return new RetourAvecErreur(ex, true);
		}
	}

	public RetourAvecErreur AjouterModele(int idETL, string nom, GroupePersistantBinaire modele, string idModele, string? idConnexion)
	{
		try
		{
			// The ETL id travels in IdRequest, alongside the model payload and its identifiers.
			var request = new AjouterModeleETLRequest()
			{
				IdRequest = idETL,
				Nom = nom,
				Modele = modele.ToProto(),
				IdModele = idModele,
				IdConnexion = idConnexion
			};
			return m_clientGRPC.AjouterModele(request).ToRetour();
		}
		catch (Exception ex)
		{
			Journal.EcrireException(ex);
			return new RetourAvecErreur(ex, true);
		}

	}

	public RetourAvecErreur AjouterOneDrive(GroupePersistantBinaire gOneDrive)
	{
		try
		{
			var request = new AjouterOneDriveRequest
			{
				OneDrive = gOneDrive.ToProto(),
			};
			return m_clientGRPC.AjouterOneDrive(request).ToRetour();
		}
		catch (Exception ex)
		{
			Journal.EcrireException(ex);
			return new RetourAvecErreur(ex, true);
		}
	}

	public RetourAvecErreur<List<JetonEtatTraitement>> PreparerETL(IEnumerable<string> idModeleETL)
	{
		try
		{
			// The ids are materialised into a list before conversion; an empty sequence sends an
			// empty list.
			var request = new PreparerETLRequest()
			{
				IdETL = idModeleETL.ToList().ToProto()
			};
			var retour = m_clientGRPC.PreparerETL(request);

			// Same oneof handling as InitialiserETL: Erreur becomes a failure and the token list
			// is converted through ConverterETLHelper.
			return retour.RetourCase switch
			{
				PreparerETLResponse.RetourOneofCase.Erreur => retour.Erreur.ToRetour<List<JetonEtatTraitement>>(),
				PreparerETLResponse.RetourOneofCase.ListeJetonEtatTraitement => ConverterETLHelper.ToJetonEtatTraitementList(retour.ListeJetonEtatTraitement.JetonEtatTraitement),
				PreparerETLResponse.RetourOneofCase.None => throw new InterneException("Grpc a retourné un retourCase vide."),
				_ => throw new ArgumentOutOfRangeException()
			};
		}
		catch (Exception ex)
		{
			Journal.EcrireException(ex);
			return new RetourAvecErreur<List<JetonEtatTraitement>>(ex, true);
		}
	}

	public async Task<RetourAvecErreur> LancerETLAsync(int idETL)
	{
		try
		{
			var request = new IdRequestETLProto() { Id = idETL };
			// The RPC is itself named LancerETLAsync, and the generated client appends Async to
			// its asynchronous variant, hence the doubled suffix.
			var task = await m_clientGRPC.LancerETLAsyncAsync(request);
			return task.ToRetour();
		}
		catch (Exception ex)
		{
			Journal.EcrireException(ex);
			return new RetourAvecErreur(ex, true);
		}
	}

	public RetourAvecErreur LancerMiseAJourIndex(int idETL)
	{
		try
		{
			var request = new IdRequestETLProto() { Id = idETL };
			// Unlike LancerETLAsync, this blocks the caller until the server replies.
			return m_clientGRPC.LancerMiseAJourIndex(request).ToRetour();
		}
		catch (Exception ex)
		{
			Journal.EcrireException(ex);
			return new RetourAvecErreur(ex, true);
		}
	}

	public async Task<RetourAvecErreur> PauseETL(int idETL)
	{
		try
		{
			var request = new IdRequestETLProto() { Id = idETL };
			// Pause, resume and cancel all send the same id-only request and share the same error
			// handling.
			var task = await m_clientGRPC.PauseETLAsync(request);
			return task.ToRetour();
		}
		catch (Exception ex)
		{
			Journal.EcrireException(ex);
			return new RetourAvecErreur(ex, true);
		}
	}

	public async Task<RetourAvecErreur> ReprendreETL(int idETL)
	{
		try
		{
			var request = new IdRequestETLProto() { Id = idETL };
			var task = await m_clientGRPC.ReprendreETLAsync(request);
			return task.ToRetour();
		}
		catch (Exception ex)
		{
			Journal.EcrireException(ex);
			return new RetourAvecErreur(ex, true);
		}
	}

	public async Task<RetourAvecErreur> AnnulerETL(int idETL)
	{
		try
		{
			var request = new IdRequestETLProto() { Id = idETL };
			var task = await m_clientGRPC.AnnulerETLAsync(request);
			return task.ToRetour();
		}
		catch (Exception ex)
		{
			Journal.EcrireException(ex);
			return new RetourAvecErreur(ex, true);
		}
	}

	public RetourAvecErreur<OperationsEnCours> IsOperationEnCours()
	{
		try
		{
			// The server reports running operations as a token list, which ToOperationsEnCours
			// converts; the oneof is handled as in PreparerETL.
			var retour = m_clientGRPC.IsOperationEnCours(new Empty());

			return retour.RetourCase switch
			{
				IsOperationEnCoursETLResponse.RetourOneofCase.Erreur => retour.Erreur.ToRetour<OperationsEnCours>(),
				IsOperationEnCoursETLResponse.RetourOneofCase.ListeJetonEtatTraitement => retour.ListeJetonEtatTraitement.ToOperationsEnCours(),
				IsOperationEnCoursETLResponse.RetourOneofCase.None => throw new InterneException("Grpc a retourné un retourCase vide."),
				_ => throw new ArgumentOutOfRangeException()
			};
		}
		catch (Exception ex)
		{
			Journal.EcrireException(ex);
			return new RetourAvecErreur<OperationsEnCours>(ex, true);
		}
	}

	public RetourAvecErreur Fermer()
	{
		try
		{
			return RetourAvecErreur.OperationReussie;
		}
		catch (Exception ex)
		{
			Journal.EcrireException(ex);
			return new RetourAvecErreur(ex, true);
		}
	}

}
