/*
 * Reads and writes the XRPFlex address of an extension's connection by calling the extension
 * manager service over gRPC. Each method resolves the connection id from the repository before any
 * remote call and stops early with the lookup's error if there is none. The read turns the
 * service's one-of reply into an address result. The write sends the new address, logs the outcome
 * and converts a refusal into an error result.
 */
using Extension.BE.Grpc.Client.Configuration;
using Extension.Domain.Abstraction;
using Extension.Domain.Commun;
using Extension.Domain.ExtensionXRPFlex;
using Grpc.Net.Client;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using MyException.FW.Classe;
using TelbeZa.ExtensionManagerAPI.RPC;
using static TelbeZa.ExtensionManagerAPI.RPC.ExtensionManagerAPIService;

internal sealed class XRPFlexService : ExtensionGrpcClientBase, IExtensionXRPFlex
{
  /// <summary>
  /// All dependencies go straight to the base class; this type adds no state of its own.
  /// </summary>
  public XRPFlexService(IExtensionRepository extensionRepository, IOptions<ExtensionGrpcOptions> extensionGrpcOptions,
    ILogger<XRPFlexService> logger) : base(extensionRepository, extensionGrpcOptions, logger)
  {
  }

  public async Task<RetourAvecErreur<XRPFlexProprieteURL>> GetXRPFlexUrlAsync(IExtensionFilter extensionFilter, CancellationToken cancellationToken)
  {
    // The client wraps the inherited channel and is created per call, even when the lookup below
    // fails.
    var extensionManagerAPIClient = new ExtensionManagerAPIServiceClient(channel);

    var retourAvecErreurConnectionId = await repository.GetIdConnectionByIdExtension(extensionFilter, cancellationToken);
    // When no connection id comes back, the lookup's error is returned as a result of the address
    // type instead of calling the service.
    if (!retourAvecErreurConnectionId.TryGetRetour(out var connectionId))
    {
      return retourAvecErreurConnectionId.ToRetour<XRPFlexProprieteURL>();
    }

    var getConnectionUrlRequest = new GetConnectionUrlRequest { IdProjet = extensionFilter.IdProject, IdConnection = connectionId };
    // Deadline is absolute: current UTC time plus the configured timeout, computed just before the
    // call.
    var getConnectionReponse = await extensionManagerAPIClient.GetConnectionUrlAsync(getConnectionUrlRequest, deadline: DateTime.UtcNow.Add(timeout),
      cancellationToken: cancellationToken);

    // A reply with nothing set is treated as a successful empty address rather than a failure;
    // errors keep the service's message and detail, and an unexpected case throws.
    return getConnectionReponse.RetourCase switch
    {
      GetConnectionUrlResponse.RetourOneofCase.None => RetourAvecErreurHelper.Create((XRPFlexProprieteURL)string.Empty),
      GetConnectionUrlResponse.RetourOneofCase.Error => RetourAvecErreurHelper.CreateAvecErreur((XRPFlexProprieteURL)null!, getConnectionReponse.Error.MessageErreur, getConnectionReponse.Error.DetailErreur),
      GetConnectionUrlResponse.RetourOneofCase.Result => RetourAvecErreurHelper.Create((XRPFlexProprieteURL)getConnectionReponse.Result.Url),
      _ => throw new NotImplementedException("Cas non traité")!,
    };
  }

  /// <summary>
  /// Returns success when the service accepts the address; a refusal from the service is logged as
  /// a warning and returned as an error.
  /// </summary>
  public async Task<RetourAvecErreur> SetXRPFlexUrlAsync(IExtensionFilter extensionFilter, XRPFlexProprieteURL xRPFlexProprieteURL, CancellationToken cancellationToken)
  {
    var extensionManagerAPIClient = new ExtensionManagerAPIServiceClient(channel);

    var retourAvecErreurConnectionId = await repository.GetIdConnectionByIdExtension(extensionFilter, cancellationToken);
    if (!retourAvecErreurConnectionId.TryGetRetour(out var connectionId))
    {
      return retourAvecErreurConnectionId.ToRetourAvecErreur();
    }

    var setConnectionUrlRequest = new SetConnectionUrlRequest { IdProjet = extensionFilter.IdProject, IdConnection = connectionId, Url = xRPFlexProprieteURL.Url };
    var setConnectionUrlResponse = await extensionManagerAPIClient.SetConnectionUrlAsync(setConnectionUrlRequest, deadline: DateTime.UtcNow.Add(timeout), cancellationToken: cancellationToken);
    // Only the service's flag decides the outcome; its message is read only on refusal.
    if (setConnectionUrlResponse.IsOperationReussie)
    {
      logger.LogInformation("OperationReussie projectId:[{projectId}],extensionId:[{extensionId}]", extensionFilter.IdProject, extensionFilter.IdExtension);
    }
    else
    {
      logger.LogWarning("OperationReussie projectId:[{projectId}],extensionId:[{extensionId}],MessageErreur:[{MessageErreur}]", extensionFilter.IdProject, extensionFilter.IdExtension, setConnectionUrlResponse.MessageErreur);
      // The error result is created with a null address and null detail, then converted to the
      // non-generic form.
      return RetourAvecErreurHelper.CreateAvecErreur((XRPFlexProprieteURL)null!, setConnectionUrlResponse.MessageErreur, null!).ToRetourAvecErreur();
    }

    return RetourAvecErreur.OperationReussie;
  }
}
