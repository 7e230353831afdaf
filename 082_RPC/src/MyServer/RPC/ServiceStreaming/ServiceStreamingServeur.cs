/*
 * Exposes file streaming over gRPC for a client session, delegating the actual work to an
 * IStreamingSimple looked up by the session key taken from the call context. InitialiserStreaming
 * must run first for a session: it builds a StreamingHelper from the project configuration and
 * registers it with ControleurStreaming, and every other handler fetches that registered instance
 * through GetStreamingService. Uploads arrive as client streams and are buffered in memory before
 * being handed over; downloads are read back and pushed in chunks. Send and broadcast failures
 * come back inside the response, while the other handlers raise an RpcException with status
 * Internal.
 */
using Grpc.Core;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Service.Streaming;
using MyKernel.BI.Service.Streaming.Interface;
using MyKernel.RPC.Client.Converters;
using TelbeZa.RPC;
using MyServer.Service;
using System;
using System.Threading.Tasks;
using MyIdentity.Service.Converters;

namespace MyServer.RPC.ServiceStreaming
{
	public sealed class ServiceStreamingServeur : StreamingService.StreamingServiceBase
	{
		/// <summary>
		/// Shared by every call on this instance and reassigned at the start of each handler, so it
		/// holds whichever session's service was looked up most recently.
		/// </summary>
		private IStreamingSimple _streamingService;

		public ServiceStreamingServeur() { }

		public override Task<Empty> InitialiserStreaming(InitialiserStreamingRequest request, ServerCallContext context)
		{
			try
			{
				var cle = GalroVik.RPC.Server.Helper.MyGrpcHelper.GetCleSession(context);

				// The project name in the request picks which loaded configuration the new helper
				// is built from.
				var configuration = ConfigurationMySystemLocalHelper.GetByNomProjet(ServiceProjetsServeur.Singleton.Configurations, request.NomProjet);

				_streamingService = new StreamingHelper(configuration);
				// Registers under the session key so that later calls carrying the same key
				// resolve to this helper through GetStreamingService.
				ControleurStreaming.RegisterStream(cle, _streamingService);

				return Task.FromResult(new Empty());

			}
			catch (Exception ex)
			{
				GalroVik.FW.Helper.Journal.EcrireException(ex);

				throw new RpcException(new Status(StatusCode.Internal, ex.Message));
			}
		}

		public override Task<GetVersionResponse> GetVersion(Empty request,ServerCallContext context)
		{
			_streamingService = GetStreamingService(context);
			// With the null-conditional operator, a null lookup result yields a null InfoVersion
			// rather than an exception.
			return Task.FromResult(new GetVersionResponse { InfoVersion = _streamingService?.GetVersion() });
		}

		public override async Task<EnvoyerFichierResponse> EnvoyerFichier(IAsyncStreamReader<EnvoyerFichierRequest> requestStream, ServerCallContext context)
		{
			try
			{
				_streamingService = GetStreamingService(context);

				// The whole upload is accumulated in memory, so memory use grows with file size.
				await using var ms = new System.IO.MemoryStream();
				string nomDossier = string.Empty;
				string nomFichier = string.Empty;
				// These defaults are what gets sent if the stream never carries an
				// InformationFichier message: empty names and the ConfigurationLocale location.
				EnumEmplacementFichier emplacement = EnumEmplacementFichier.ConfigurationLocale;

				await foreach (var item in requestStream.ReadAllAsync())
				{
					// Each message holds either file metadata or a data chunk. Metadata may come
					// at any point and a later one overwrites an earlier one, while chunks are
					// appended in arrival order.
					switch (item.EnvoyerFichierEntreeCase)
					{
						case EnvoyerFichierRequest.EnvoyerFichierEntreeOneofCase.None:
							break;
						case EnvoyerFichierRequest.EnvoyerFichierEntreeOneofCase.InformationFichier:
							nomDossier = item.InformationFichier.NomDossier;
							nomFichier = item.InformationFichier.NomFichier;
							emplacement = item.InformationFichier.Emplacement.ToEnum();
							break;
						case EnvoyerFichierRequest.EnvoyerFichierEntreeOneofCase.Chunk:
							// Chunks are concatenated as they arrive, so the file is rebuilt in
							// the order the client sent them.
							ms.Write(item.Chunk.ToByteArray());
							break;
						default:
							throw new ArgumentOutOfRangeException();
					}
				}

				// Only runs after the client has finished the stream, so the service always
				// receives the complete buffered content.
				var retour = await _streamingService.EnvoyerFichier(new MyStreamMessage(nomDossier, nomFichier, emplacement, ms));
				
				return retour.IsOperationReussie ?
					new EnvoyerFichierResponse { NomEtChemin = new NomEtChemin { CheminComplet = retour.CheminComplet, NomFichier = retour.NomFichier } } :
					new EnvoyerFichierResponse { RetourAvecErreur = new RetourAvecErreurProto { IsOperationReussie = retour.IsOperationReussie, DetailErreur = retour.DetailErreur, IsException = retour.IsException, MessageErreur = retour.MessageErreur, PileAppel = retour.PileAppel } };
			}
			catch (Exception ex)
			{
				GalroVik.FW.Helper.Journal.EcrireException(ex);

				// The exception is reported in the response, marked IsException, instead of
				// failing the gRPC call, so the client always gets a reply.
				return new EnvoyerFichierResponse { RetourAvecErreur = new RetourAvecErreurProto { IsOperationReussie = false, DetailErreur = ex.Message, IsException = true, MessageErreur = ex.Message, PileAppel = ex.StackTrace } };
			}
		}

		public override async Task<EnvoyerFichierResponse> DiffuserFichier(IAsyncStreamReader<DiffuserFichierRequest> requestStream, ServerCallContext context)
		{
			try
			{
				_streamingService = GetStreamingService(context);

				await using var ms = new System.IO.MemoryStream();
				var cheminDestination = string.Empty;
				var cheminDeplacement = string.Empty;
				// Stays null unless an InformationDiffusion message supplies a connection
				// identifier.
				var identifiant = default(MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire);
				await foreach (var item in requestStream.ReadAllAsync())
				{
					switch (item.DiffuserFichierEntreeCase)
					{
						case DiffuserFichierRequest.DiffuserFichierEntreeOneofCase.None:
							break;
						case DiffuserFichierRequest.DiffuserFichierEntreeOneofCase.InformationDiffusion:
							(cheminDestination, cheminDeplacement) = (item.InformationDiffusion.CheminDestination, item.InformationDiffusion.CheminDeplacement);
							identifiant = item.InformationDiffusion.IdentifiantConnexion.ToGroupePersistantBinaire();
							break;
						case DiffuserFichierRequest.DiffuserFichierEntreeOneofCase.Chunk:
							ms.Write(item.Chunk.ToByteArray());
							break;
						default:
							throw new ArgumentOutOfRangeException();
					}
				}

				// Unlike EnvoyerFichier, the broadcast request carries a destination path, a move
				// path and the connection identifier instead of a folder, name and location.
				var retour = await _streamingService.DiffuserFichier(new InfoFichierDiffused(ms, cheminDestination, cheminDeplacement, identifiant));

				return retour.IsOperationReussie ?
					new EnvoyerFichierResponse { NomEtChemin = new NomEtChemin { CheminComplet = retour.CheminComplet, NomFichier = retour.NomFichier } } :
					new EnvoyerFichierResponse { RetourAvecErreur = new RetourAvecErreurProto { IsOperationReussie = retour.IsOperationReussie, DetailErreur = retour.DetailErreur, IsException = retour.IsException, MessageErreur = retour.MessageErreur, PileAppel = retour.PileAppel } };
			}
			catch (Exception ex)
			{
				GalroVik.FW.Helper.Journal.EcrireException(ex);

				return new EnvoyerFichierResponse { RetourAvecErreur = new RetourAvecErreurProto { IsOperationReussie = false, DetailErreur = ex.Message, IsException = true, MessageErreur = ex.Message, PileAppel = ex.StackTrace } };
			}
		}

		public override Task<RetourAvecErreurProto> DupliquerRepertoire(DupliquerRepertoireRequest request, ServerCallContext context)
		{
			try
			{
				_streamingService = GetStreamingService(context);

				var retour = _streamingService.DupliquerRepertoire(request.RepertoireSource, request.RepertoireDestination, request.Emplacement.ToEnum());

				return Task.FromResult(retour.ToProto());
			}
			catch (Exception ex)
			{
				GalroVik.FW.Helper.Journal.EcrireException(ex);

				// Exceptions are wrapped into the same error object the service returns, so the
				// client sees one reply shape for both outcomes.
				return Task.FromResult(new MyException.FW.Classe.RetourAvecErreur(ex, true).ToProto());
			}
		}

		public override Task<Empty> SupprimerFichier(InformationFichierRequest request, ServerCallContext context)
		{
			try
			{
				_streamingService = GetStreamingService(context);

				_streamingService.SupprimerFichier(request.NomDossier, request.NomFichier, request.Emplacement.ToEnum());

				return Task.FromResult(new Empty());
			}
			catch (Exception ex)
			{
				GalroVik.FW.Helper.Journal.EcrireException(ex);

				throw new RpcException(new Status(StatusCode.Internal, ex.Message));
			}
		}

		public override async Task RecevoirFichierAvecNom(RecevoirFichierAvecNomRequest request, IServerStreamWriter<RecevoirFichierAvecNomResponse> responseStream, ServerCallContext context)
		{
			try
			{
				_streamingService = GetStreamingService(context);

				// The returned object is disposed at the end of the method, once every chunk has
				// been written.
				using var envoiAvecErreur = await _streamingService.RecevoirFichierAvecNom(new MyMessageParametre(request.NomDossier, request.NomFichier, request.Emplacement.ToEnum()));
				
				// 1 MiB read buffer: a 2.5 MiB file goes out as three messages of 1 MiB, 1 MiB and
				// 0.5 MiB.
				var buffer = new byte[1024 * 1024];

				int bytesRead;
				// The loop stops when ReadAsync returns 0, which marks the end of the source
				// stream.
				while ((bytesRead = await envoiAvecErreur.Stream.ReadAsync(buffer)) > 0)
				{
					await responseStream.WriteAsync(new RecevoirFichierAvecNomResponse
					{
						Chunk = Google.Protobuf.ByteString.CopyFrom(buffer[..bytesRead])
					});
				}
			}
			catch (Exception ex)
			{
				GalroVik.FW.Helper.Journal.EcrireException(ex);

				throw new RpcException(new Status(StatusCode.Internal, ex.Message));
			}
		}

		/// <summary>
		/// Returns whatever ControleurStreaming holds for the caller's session key, which is the
		/// service registered by InitialiserStreaming for that key.
		/// </summary>
		private static IStreamingSimple GetStreamingService(ServerCallContext context)
		{
			var cle = GalroVik.RPC.Server.Helper.MyGrpcHelper.GetCleSession(context);

			return ControleurStreaming.FindStream(cle);
		}
	}
}
