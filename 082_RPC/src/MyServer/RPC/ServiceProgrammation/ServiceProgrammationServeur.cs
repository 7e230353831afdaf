/*
 * Exposes scheduling over gRPC: a client can subscribe a stream for callbacks, launch
 * programmations, list the operations running in several registries and cancel or inspect them.
 * Each handler resolves the session key from the call context where the callee needs it, delegates
 * to a static registry or controller, and converts the result to proto. Errors are logged and
 * returned inside the response rather than thrown, except in GetVersion, which has no handler, and
 * Initialiser, which only logs. A callback subscription lives from Initialiser until the call's
 * cancellation token fires, and Fermer can also remove it by session key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Grpc.Core;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.RPC.Server.Helper;
using MyIdentity.BI.MyEditeur;
using MyIdentity.Service.Converters;
using MyKernel.BI.Service;
using MyKernel.RPC.Client.Converters;
using TelbeZa.RPC;
using static TelbeZa.RPC.ProgrammationService;
using MyServer.RPC.ServiceETL;

namespace MyServer.RPC.ServiceProgrammation
{
	/// <summary>
	/// Overrides the handlers of the generated ProgrammationService base; holds no state of its
	/// own, so all shared state lives in the static registries it calls.
	/// </summary>
	public sealed class ServiceProgrammationServeur : ProgrammationServiceBase
	{
		#region Constructor

		public ServiceProgrammationServeur()
		{
		}

		#endregion

		#region Method

		//->Désabonner le callback
		private static void DesabonnerCallBack(CleSession cleSession)
		{
			// Removes the stream registered for this session so the scheduler stops writing to it.
			ProgrammationScheduler.DesabonnerCallBack(cleSession);
		}

		//->Initialisation
		public override async Task Initialiser(InitialiserProgrammationRequest request, IServerStreamWriter<CallBackResponseProgrammation> responseStream, ServerCallContext context)
		{
			try
			{
				// When the flag is false the method returns at once, which ends the server stream
				// with no message.
				if (request.IsAbonnerCallback)
				{
					CleSession cleSession = MyGrpcHelper.GetCleSession(context);
					// The scheduler keeps responseStream keyed by session and writes callbacks to
					// it from elsewhere; the stream stays usable only while this call has not
					// returned.
					ProgrammationScheduler.AbonnerCallBack(cleSession, responseStream);
					// Holds the call open, since returning would complete the stream; resumes only
					// when the client disconnects or the call is cancelled.
					await WaitDisconnectStreamAsync(context.CancellationToken);
					DesabonnerCallBack(cleSession);
				}
			}
			catch (Exception ex)
			{
				Journal.EcrireException(ex);
			}
		}

		//->Attendre la déconnection du stream
		private static Task WaitDisconnectStreamAsync(CancellationToken cancellationToken)
		{
			// Completes when the token is cancelled; if it is already cancelled, Register runs the
			// callback at once and the returned task is already finished.
			TaskCompletionSource<object> tcs = new TaskCompletionSource<object>();
			cancellationToken.Register(() => tcs.SetResult(null));
			return tcs.Task;
		}

		//->GetVersion: Retourner la version du server
		public override async Task<GetVersionResponse> GetVersion(Empty empty, ServerCallContext context)
		{
			// Needs no session; the version comes straight from Editeur.VersionComplete.
			return await Task.FromResult(new GetVersionResponse() { InfoVersion = Editeur.VersionComplete });
		}

		//->Fermer
		public override async Task<Empty> Fermer(Empty request, ServerCallContext context)
		{
			try
			{
				// Same removal Initialiser performs on disconnect, so a client can detach
				// explicitly by session key.
				ProgrammationScheduler.DesabonnerCallBack(MyGrpcHelper.GetCleSession(context));
			}
			catch (Exception ex)
			{
				Journal.EcrireException(ex);
			}
			return await Task.FromResult(new Empty());
		}

		//->Lancer programmation
		public override async Task<RetourAvecErreurProto> LancerProgrammation(LancerProgrammationRequest request, ServerCallContext context)
		{
			try
			{
				// Result blocks until the launch task finishes; a failure inside it surfaces as an
				// AggregateException, which the catch converts to an error proto.
				return await Task.FromResult(ProgrammationScheduler.LancerProgrammationGroupeAsync(request.NomProjet, request.LauncherName, request.Programmation.ToGroupePersistantBinaire(), MyGrpcHelper.GetCleSession(context), request.LauncherId, null, null).Result.ToProto());
			}
			catch (Exception ex)
			{
				Journal.EcrireException(ex);
				return ex.ToProto();
			}
		}

		//->LaunchProgrammationByName
		public override async Task<RetourAvecErreurProto> LaunchProgrammationByName(LaunchProgrammationByNameRequest request, ServerCallContext context)
		{
			try
			{
				// Unlike LancerProgrammation, this path passes no session key, only the
				// programmation and project names.
				return await Task.FromResult(ProgrammationScheduler.LancerProgrammationParNomAsync(request.ProgrammationName, request.ProjectName).Result.ToProto());
			}
			catch (Exception ex)
			{
				Journal.EcrireException(ex);
				return ex.ToProto();
			}
		}

		//->Get TachesEnCours
		public override async Task<RetourAvecErreurOperationsEnCoursResponse> IsOperationsEnCours(Empty empty, ServerCallContext context)
		{
			try
			{
				// Queries five sources, passing String.Empty or -1 where the Detail handlers pass
				// a single id.
				OperationsEnCours[] operationsEnCours =
					[
						ProgrammationScheduler.IsOperationEnCours(String.Empty),
						ControleurETL.GetOperationsEnCours(-1),
						ExpeditionRegistry.IsOperationsEnCours(-1),
						CommandCallBackRegistry.IsOperationsEnCours(),
						TableauSessionManager.IsOperationsEnCours(),
					];

				//=>Récupérer la liste des taches
				List<TacheEnCours> tachesEnCoursNonDoublons = operationsEnCours.SelectMany(x => x.TachesEnCours).ToList();

				//=>Vérifier si elles ne sont pas en double (Double affichage)
				List<TacheEnCours> tachesEnCoursATransferer = new();
				// Every task is compared with every task, itself included, on four keys, so a task
				// with two equal entries is added twice per occurrence: two such entries give
				// four.
				foreach (TacheEnCours tach in tachesEnCoursNonDoublons)
				{
					tachesEnCoursATransferer.AddRange
					(tachesEnCoursNonDoublons.Where((y) =>
									y.IdProgrammation.Equals(tach.IdProgrammation)
									&& y.IdTache.Equals(tach.IdTache)
									&& y.TypeTache.Equals(tach.TypeTache)
									&& Equals(y.IdItem, tach.IdItem))
					);
				}

				//=>Retirer les exceptions
				tachesEnCoursATransferer.ForEach(x => x.ExceptionNotifier = null);

				// Messages from all five sources are joined one per line, and the task list sent
				// is the combined list built above.
				return await Task.FromResult(operationsEnCours.Any() ?
					new RetourAvecErreurOperationsEnCoursResponse() { OperationsEnCours = new OperationsEnCours(string.Join(Environment.NewLine, operationsEnCours.Select(x => x.Message)), tachesEnCoursNonDoublons).ToProto() }
					: new RetourAvecErreurOperationsEnCoursResponse() { OperationsEnCours = OperationsEnCours.AucuneOperations.ToProto() });
			}
			catch (Exception ex)
			{
				Journal.EcrireException(ex);
				// On failure only Erreur is set; OperationsEnCours stays unset.
				return new RetourAvecErreurOperationsEnCoursResponse() { Erreur = ex.ToProto() };
			}
		}

		//->Annuler Programmation
		public override async Task<RetourAvecErreurProto> AnnulerProgrammation(AnnulerProgrammationRequest request, ServerCallContext context)
		{
			try
			{
				// Stops by id using the cancellation token sent by the client and the caller's
				// session key.
				return await Task.FromResult(ProgrammationScheduler.ArreterProgrammationAsync(request.IdProgrammation, request.JetonAnnulation.ToJeton(), MyGrpcHelper.GetCleSession(context)).Result.ToProto());
			}
			catch (Exception ex)
			{
				Journal.EcrireException(ex);
				return ex.ToProto();
			}
		}

		//->Annuler ETL
		public override async Task<RetourAvecErreurProto> AnnulerETL(AnnulerETLRequest request, ServerCallContext context)
		{
			try
			{
				//=>Récupérer le jeton
				CleSession cleSession = MyGrpcHelper.GetCleSession(context);
				// May return null when this session has no ETL callback; the null-conditional then
				// passes a null token to PauseEtl.
				EtlCallBackWriter etlCallBack = ControleurETL.GetSession(cleSession);

				//=>Mettre l'ETL en pause
				await ControleurETL.PauseEtl(request.IdEtl, etlCallBack?.GetJeton(), cleSession);

				//=>Attendre que l'ETL soit bien en pause
				await Task.Delay(1000);

				//=>Retourner que l'etl a bien été annulé
				return await Task.FromResult(ControleurETL.CancelEtl(request.IdEtl, request.JetonAnnulation.ToJeton()).Result.ToProto());
			}
			catch (Exception ex)
			{
				Journal.EcrireException(ex);
				return ex.ToProto();
			}
		}

		//->Annuler diffusion
		public override async Task<RetourAvecErreurProto> AnnulerDiffusion(AnnulerDiffusionRequest request, ServerCallContext context)
		{
			try
			{
				//=>Mettre la diffusion en pause
				await ExpeditionRegistry.Pause(request.IdExpedition, request.IdDiffusion, null);

				//=>Attendre que la diffusion soit bien en pause
				await Task.Delay(1000);

				//=>Retourner que la diffusion a bien été annulée
				return await Task.FromResult(ExpeditionRegistry.Annuler(request.IdExpedition, request.IdDiffusion, null).Result.ToProto());
			}
			catch (Exception ex)
			{
				Journal.EcrireException(ex);
				return ex.ToProto();
			}
		}


		//->Annuler report
		public override async Task<RetourAvecErreurProto> AnnulerReport(AnnulerReportRequest request, ServerCallContext context)
		{
			try
			{
				// The report is identified by request.Jeton, while JetonAnnulation carries the
				// cancellation token.
				return await Task.FromResult(TableauSessionManager.AnnulerReport(request.Jeton.ToJeton(), request.JetonAnnulation.ToJeton()).Result.ToProto());
			}
			catch (Exception ex)
			{
				Journal.EcrireException(ex);
				return ex.ToProto();
			}
		}

		//->Get Detail Programmation
		public override async Task<RetourAvecErreurOperationsEnCoursResponse> DetailProgrammation(DetailProgrammationRequest request, ServerCallContext context)
		{
			try
			{
				// Returns the running state of one programmation, with errors placed in Erreur as
				// in IsOperationsEnCours.
				return await Task.FromResult(new RetourAvecErreurOperationsEnCoursResponse() { OperationsEnCours = ProgrammationScheduler.IsOperationEnCours(request.IdProgrammation).ToProto() });
			}
			catch (Exception ex)
			{
				Journal.EcrireException(ex);
				return new RetourAvecErreurOperationsEnCoursResponse() { Erreur = ex.ToProto() };
			}
		}

		//->Get Detail ETL
		public override async Task<RetourAvecErreurOperationsEnCoursResponse> DetailETL(DetailRequest request, ServerCallContext context)
		{
			try
			{
				// Same shape as DetailProgrammation, for one ETL id.
				return await Task.FromResult(new RetourAvecErreurOperationsEnCoursResponse() { OperationsEnCours = ControleurETL.GetOperationsEnCours(request.Id).ToProto() });
			}
			catch (Exception ex)
			{
				Journal.EcrireException(ex);
				return new RetourAvecErreurOperationsEnCoursResponse() { Erreur = ex.ToProto() };
			}
		}

		//->Get Detail Expedition
		public override async Task<RetourAvecErreurOperationsEnCoursResponse> DetailExpedition(DetailRequest request, ServerCallContext context)
		{
			try
			{
				// Same shape again, for one expedition id.
				return await Task.FromResult(new RetourAvecErreurOperationsEnCoursResponse() { OperationsEnCours = ExpeditionRegistry.IsOperationsEnCours(request.Id).ToProto() });
			}
			catch (Exception ex)
			{
				Journal.EcrireException(ex);
				return new RetourAvecErreurOperationsEnCoursResponse() { Erreur = ex.ToProto() };
			}
		}


		#endregion
	}
}
