/*
 * Reads and writes the Talneria address held on an extension's connection, through the remote
 * extension manager over gRPC. Both methods first look up the connection id for the extension
 * filter and return that lookup's error unchanged when it fails. Only after that do they send the
 * project id and connection id to the service. The read maps the reply into an address result, and
 * the write maps the service's success flag into a plain result.
 */
using Extension.BE.Grpc.Client.Configuration;
using Extension.Domain.Abstraction;
using Extension.Domain.Commun;
using Extension.Domain.ExtensionTalneria;
using Grpc.Net.Client;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using MyException.FW.Classe;
using TelbeZa.ExtensionManagerAPI.RPC;
using static TelbeZa.ExtensionManagerAPI.RPC.ExtensionManagerAPIService;

/// <summary>
/// Same flow as the other connection service, using the Talneria address type, with the same
/// requests and the same remote service.
/// </summary>
internal sealed class TalneriaService : ExtensionGrpcClientBase, IExtensionTalneria
{
  /// <summary>
  /// Passes every dependency to the base class unchanged; the channel, timeout, repository and
  /// logger used below are not declared in this class.
  /// </summary>
  public TalneriaService(IExtensionRepository extensionRepository, IOptions<ExtensionGrpcOptions> extensionGrpcOptions,
    ILogger<TalneriaService> logger) : base(extensionRepository, extensionGrpcOptions, logger)
  {
  }

  public async Task<RetourAvecErreur<TalneriaProprieteURL>> GetTalneriaUrlAsync(IExtensionFilter extensionFilter, CancellationToken cancellationToken)
  {
    // A new client is built over the shared channel on every call, before the lookup, so it goes
    // unused when the lookup fails.
    var extensionManagerAPIClient = new ExtensionManagerAPIServiceClient(channel);

    var retourAvecErreurConnectionId = await repository.GetIdConnectionByIdExtension(extensionFilter, cancellationToken);
    // A failed lookup ends the call here with its error carried over to the address result type,
    // and no remote call is made.
    if (!retourAvecErreurConnectionId.TryGetRetour(out var connectionId))
    {
      return retourAvecErreurConnectionId.ToRetour<TalneriaProprieteURL>();
    }

    var getConnectionUrlRequest = new GetConnectionUrlRequest { IdProjet = extensionFilter.IdProject, IdConnection = connectionId };
    // The deadline is fixed from the current UTC time plus the timeout, so with a 30 second
    // timeout the call fails if no reply arrives within 30 seconds; the token can cancel it
    // sooner.
    var getConnectionReponse = await extensionManagerAPIClient.GetConnectionUrlAsync(getConnectionUrlRequest, deadline: DateTime.UtcNow.Add(timeout),
      cancellationToken: cancellationToken);

    // An empty reply counts as success with an empty address; an error reply gives a null address
    // with the service's message and detail; a result gives its URL. Any other case throws.
    return getConnectionReponse.RetourCase switch
    {
      GetConnectionUrlResponse.RetourOneofCase.None => RetourAvecErreurHelper.Create((TalneriaProprieteURL)string.Empty),
      GetConnectionUrlResponse.RetourOneofCase.Error => RetourAvecErreurHelper.CreateAvecErreur((TalneriaProprieteURL)null!, getConnectionReponse.Error.MessageErreur, getConnectionReponse.Error.DetailErreur),
      GetConnectionUrlResponse.RetourOneofCase.Result => RetourAvecErreurHelper.Create((TalneriaProprieteURL)getConnectionReponse.Result.Url),
      _ => throw new NotImplementedException("Cas non traité")!,
    };
  }

  /// <summary>
  /// Returns success when the service accepts the address; a refusal from the service is logged as
  /// a warning and returned as an error.
  /// </summary>
  public async Task<RetourAvecErreur> SetTalneriaUrlAsync(IExtensionFilter extensionFilter, TalneriaProprieteURL talneriaProprieteURL, CancellationToken cancellationToken)
  {
    var extensionManagerAPIClient = new ExtensionManagerAPIServiceClient(channel);

    var retourAvecErreurConnectionId = await repository.GetIdConnectionByIdExtension(extensionFilter, cancellationToken);
    if (!retourAvecErreurConnectionId.TryGetRetour(out var connectionId))
    {
      return retourAvecErreurConnectionId.ToRetourAvecErreur();
    }

    var setConnectionUrlRequest = new SetConnectionUrlRequest { IdProjet = extensionFilter.IdProject, IdConnection = connectionId, Url = talneriaProprieteURL.Url };
    var setConnectionUrlResponse = await extensionManagerAPIClient.SetConnectionUrlAsync(setConnectionUrlRequest, deadline: DateTime.UtcNow.Add(timeout), cancellationToken: cancellationToken);
    if (setConnectionUrlResponse.IsOperationReussie)
    {
      logger.LogInformation("OperationReussie projectId:[{projectId}],extensionId:[{extensionId}]", extensionFilter.IdProject, extensionFilter.IdExtension);
    }
    else
    {
      logger.LogWarning("OperationReussie projectId:[{projectId}],extensionId:[{extensionId}],MessageErreur:[{MessageErreur}]", extensionFilter.IdProject, extensionFilter.IdExtension, setConnectionUrlResponse.MessageErreur);
      // Built through the generic helper with a null address and no detail, then reduced to the
      // non-generic result.
      return RetourAvecErreurHelper.CreateAvecErreur((TalneriaProprieteURL)null!, setConnectionUrlResponse.MessageErreur, null!).ToRetourAvecErreur();
    }

    return RetourAvecErreur.OperationReussie;
  }
}
