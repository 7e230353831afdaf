/*
 * Implements IExtensionRepository on top of two remote gRPC services, one for extension and
 * project management and one for programmations, both reached over a single channel opened in the
 * constructor. Each method builds a fresh service client on that channel, sends one request and
 * turns the reply, usually a protobuf oneof, into a RetourAvecErreur result. The connection test
 * and connection URL read and write first look up the extension's connection id through
 * GetIdConnectionByIdExtension and stop with that lookup's error if it fails. Only some calls
 * carry a deadline taken from the configured timeout; the others are bounded only by the
 * cancellation token.
 */
using Extension.BE.Grpc.Client.Configuration;
using Extension.BE.Grpc.Client.Mappers;
using Extension.Domain.Abstraction;
using Extension.Domain.Commun;
using Extension.Domain.ExtensionTalneria;
using Grpc.Net.Client;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using MyException.FW.Classe;
using static TelbeZa.ExtensionManagerAPI.RPC.ExtensionManagerAPIService;
using static TelbeZa.Programmation.RPC.ProgrammationService;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// Stateless apart from the channel, logger and timeout, which are set once in the constructor and
/// only read afterwards.
/// </summary>
internal sealed class ExtensionGrpcRepository : IExtensionRepository
{
    /// <summary>
    /// Opened once per repository instance; every method wraps it in a new, short-lived client
    /// instead of keeping clients as fields.
    /// </summary>
    private readonly GrpcChannel _grpcChannel;
    private readonly ILogger<ExtensionGrpcRepository> _logger;
    /// <summary>
    /// Used as a per-call deadline relative to the current UTC time, so with TimeOutInSeconds = 10
    /// a call started at 12:00:00 UTC must finish by 12:00:10 UTC.
    /// </summary>
    private readonly TimeSpan _timeOut;

    public ExtensionGrpcRepository(IOptions<ExtensionGrpcOptions> options, ILogger<ExtensionGrpcRepository> logger)
    {
        _logger = logger;
        _grpcChannel = GrpcChannel.ForAddress(options.Value.ChannelUrl);
        // An unset option falls back to 30 seconds; an explicit value, zero included, is used as
        // given.
        _timeOut = TimeSpan.FromSeconds(options.Value.TimeOutInSeconds ?? 30);
    }

    public async Task<bool> CheckHealthAsync(CancellationToken cancellationToken)
    {
        var client = new ExtensionManagerAPIServiceClient(_grpcChannel);
        var request = new TelbeZa.ExtensionManagerAPI.RPC.CheckHealthRequest();
        // No deadline is passed here, so only cancellationToken can cut a stalled health check
        // short.
        var result = await client.CheckHealthAsync(request, cancellationToken: cancellationToken);
        return result.IsHealthy;
    }

    /// <summary>
    /// Resolves the connection that belongs to an extension, and is the first step of the
    /// connection test and of both connection URL methods.
    /// </summary>
    public async Task<RetourAvecErreur<string>> GetIdConnectionByIdExtension(IExtensionFilter filter, CancellationToken cancellationToken)
    {
        var client = new ExtensionManagerAPIServiceClient(_grpcChannel);
        var request = new TelbeZa.ExtensionManagerAPI.RPC.ExtensionProjetProto
        {
            IdProjet = filter.IdProject,
            IdExtension = filter.IdExtension
        };

        var result = await client.GetConnectionsByIdExtensionAsync(request, cancellationToken: cancellationToken);
        // No reply case yields an empty string converted to the result type; an error reply yields
        // a null value with the service's own success flag and messages; a connection list yields
        // the id of its first entry only, or an empty string when the list is empty, and later
        // entries are ignored.
        return result.RetourCase switch
        {
            TelbeZa.ExtensionManagerAPI.RPC.GetConnectionsByIdExtensionResponse.RetourOneofCase.None => (RetourAvecErreur<string>)string.Empty,
            TelbeZa.ExtensionManagerAPI.RPC.GetConnectionsByIdExtensionResponse.RetourOneofCase.Error => new RetourAvecErreur<string>(
                null, result.Error.IsOperationReussie, result.Error.MessageErreur, result.Error.DetailErreur),
            TelbeZa.ExtensionManagerAPI.RPC.GetConnectionsByIdExtensionResponse.RetourOneofCase.ConnectionList => (RetourAvecErreur<string>)(result.ConnectionList.List.FirstOrDefault()?.IdConnection ?? string.Empty),
            _ => string.Empty,
        };
    }

    /// <summary>
    /// The project id from the filter is sent as the project name of the programmation to launch.
    /// </summary>
    public async Task<RetourAvecErreur> LaunchProgrammationByNameAsync(
        IExtensionFilter filter,
        string programmationName,
        CancellationToken cancellationToken)
    {
        var client = new ProgrammationServiceClient(_grpcChannel);
        var request = new TelbeZa.Programmation.RPC.LaunchProgrammationByNameRequest
        {
            ProjectName = filter.IdProject,
            ProgrammationName = programmationName
        };

        // The call is bounded by the configured timeout deadline as well as by the cancellation
        // token.
        var result = await client.LaunchProgrammationByNameAsync(request, deadline: DateTime.UtcNow.Add(_timeOut), cancellationToken: cancellationToken);

        // On failure both the message and the detail from the service are carried into the
        // returned error.
        return result.IsOperationReussie
            ? RetourAvecErreur.OperationReussie
            : new RetourAvecErreur(false, result.MessageErreur, result.DetailErreur);
    }

    public async Task<RetourAvecErreur<IEnumerable<ExtensionInfoEntity>>> GetExtensionsAsync(string projectId, CancellationToken cancellationToken)
    {
        var client = new ExtensionManagerAPIServiceClient(_grpcChannel);
        var request = new TelbeZa.ExtensionManagerAPI.RPC.GetProjectExtensionsRequest
        {
            IdProjet = projectId
        };

        var result = await client.GetProjectExtensionsAsync(request, deadline: DateTime.UtcNow.Add(_timeOut), cancellationToken: cancellationToken);

        // An empty reply and an error reply share one branch, always marked as failed; the
        // null-conditional access keeps the empty case from failing, because an unset oneof
        // message reads as null.
        return result.RetourCase switch
        {
            TelbeZa.ExtensionManagerAPI.RPC.GetProjectExtensionsResponse.RetourOneofCase.None or
            TelbeZa.ExtensionManagerAPI.RPC.GetProjectExtensionsResponse.RetourOneofCase.Error => new RetourAvecErreur<IEnumerable<ExtensionInfoEntity>>(
                null, false, false, result.Error?.MessageErreur, result.Error?.DetailErreur),
            TelbeZa.ExtensionManagerAPI.RPC.GetProjectExtensionsResponse.RetourOneofCase.Result => new RetourAvecErreur<IEnumerable<ExtensionInfoEntity>>(
                result.Result.ExtensionList.Select(ExtensionInfoMapper.MapToInfo), true, null, null),
            _ => throw new NotImplementedException("Type retour inconnu")
        };
    }

    public async Task<RetourAvecErreur<ExtensionInfoEntity>> GetInfoExtensionByIdAsync(IExtensionFilter filter, CancellationToken cancellationToken)
    {
        var client = new ExtensionManagerAPIServiceClient(_grpcChannel);
        var request = new TelbeZa.ExtensionManagerAPI.RPC.ExtensionProjetProto
        {
            IdProjet = filter.IdProject,
            IdExtension = filter.IdExtension
        };

        var result = await client.GetExtensionByIdAsync(request, deadline: DateTime.UtcNow.Add(_timeOut), cancellationToken: cancellationToken);

        // Unlike the connection lookup, an empty reply here becomes an error saying the extension
        // was not found, not an empty success.
        return result.RetourCase switch
        {
            TelbeZa.ExtensionManagerAPI.RPC.GetExtensionByIdResponse.RetourOneofCase.None => RetourAvecErreurHelper.CreateAvecErreur<ExtensionInfoEntity>(null, "Extension non trouvé"),
            TelbeZa.ExtensionManagerAPI.RPC.GetExtensionByIdResponse.RetourOneofCase.Error => RetourAvecErreurHelper.CreateAvecErreur<ExtensionInfoEntity>(null, result.Error.MessageErreur, result.Error.DetailErreur),
            TelbeZa.ExtensionManagerAPI.RPC.GetExtensionByIdResponse.RetourOneofCase.Extension => RetourAvecErreurHelper.Create(result.Extension.MapToInfo()),
            _ => throw new NotImplementedException("Type retour inconnu")
        };
    }

    public async Task<RetourAvecErreur<bool>> CheckProjectExistAsync(string projectId, CancellationToken cancellationToken)
    {
        var client = new ExtensionManagerAPIServiceClient(_grpcChannel);
        var request = new TelbeZa.ExtensionManagerAPI.RPC.CheckProjectExistsRequest { IdProjet = projectId };

        // The existence flag is converted straight into the result; this method adds no error case
        // and sets no deadline.
        var result = await client.CheckProjectExistsAsync(request, cancellationToken: cancellationToken);
        return result.Exist;
    }

    public async Task<RetourAvecErreur<bool>> CheckExtensionExistAsync(IExtensionFilter filter, CancellationToken cancellationToken)
    {
        var client = new ExtensionManagerAPIServiceClient(_grpcChannel);
        var request = new TelbeZa.ExtensionManagerAPI.RPC.ExtensionProjetProto
        {
            IdProjet = filter.IdProject,
            IdExtension = filter.IdExtension
        };

        // Same shape as the project check: the service flag becomes the result, with no deadline.
        var result = await client.CheckExtensionExistsAsync(request, cancellationToken: cancellationToken);
        return result.Exist;
    }

    /// <summary>
    /// Tests the extension's connection with a caller-supplied option string, after resolving which
    /// connection to test.
    /// </summary>
    public async Task<RetourAvecErreur<TestExtensionResult>> TestConnectionAsync(
        IExtensionFilter filter,
        string option,
        CancellationToken cancellationToken)
    {
        var client = new ExtensionManagerAPIServiceClient(_grpcChannel);
        var idConnectionResp = await (this as IExtensionRepository).GetIdConnectionByIdExtension(filter, cancellationToken);

        // A failed lookup is passed back retyped, so the caller sees the lookup's error and no
        // test request is sent.
        if (!idConnectionResp.TryGetRetour(out var idConnection))
            return idConnectionResp.ToRetour<TestExtensionResult>();

        var request = new TelbeZa.ExtensionManagerAPI.RPC.TestConnectionRequest
        {
            IdProjet = filter.IdProject,
            IdConnection = idConnection,
            Option = option
        };

        // The test call has no deadline, and the reply is turned into a result by the mapper.
        var response = await client.TestConnectionAsync(request, cancellationToken: cancellationToken);
        return response.MapToResult();
    }

    /// <summary>
    /// Explicit interface implementation, so this method can only be called through an
    /// IExtensionRepository reference.
    /// </summary>
    async Task<RetourAvecErreur<TalneriaProprieteURL>> IExtensionRepository.GetConnectionUrlAsync(IExtensionFilter filter, CancellationToken cancellationToken)
    {
        var client = new ExtensionManagerAPIServiceClient(_grpcChannel);
        var idConnectionResp = await (this as IExtensionRepository).GetIdConnectionByIdExtension(filter, cancellationToken);

        if (!idConnectionResp.TryGetRetour(out var idConnection))
            return idConnectionResp.ToRetour<TalneriaProprieteURL>();

        var request = new TelbeZa.ExtensionManagerAPI.RPC.GetConnectionUrlRequest
        {
            IdProjet = filter.IdProject,
            IdConnection = idConnection
        };

        var result = await client.GetConnectionUrlAsync(request, deadline: DateTime.UtcNow.Add(_timeOut), cancellationToken: cancellationToken);

        // An empty reply is treated as success with an empty URL, while an error reply keeps the
        // service's message and detail.
        return result.RetourCase switch
        {
            TelbeZa.ExtensionManagerAPI.RPC.GetConnectionUrlResponse.RetourOneofCase.None => RetourAvecErreurHelper.Create((TalneriaProprieteURL)string.Empty),
            TelbeZa.ExtensionManagerAPI.RPC.GetConnectionUrlResponse.RetourOneofCase.Error => RetourAvecErreurHelper.CreateAvecErreur<TalneriaProprieteURL>(null, result.Error.MessageErreur, result.Error.DetailErreur),
            TelbeZa.ExtensionManagerAPI.RPC.GetConnectionUrlResponse.RetourOneofCase.Result => RetourAvecErreurHelper.Create((TalneriaProprieteURL)result.Result.Url),
            _ => throw new NotImplementedException("Type retour inconnu"),
        };
    }

    /// <summary>
    /// Also an explicit interface implementation; it writes a new URL onto the extension's resolved
    /// connection.
    /// </summary>
    async Task<RetourAvecErreur> IExtensionRepository.SetConnectionUrlAsync(
        IExtensionFilter filter,
        TalneriaProprieteURL talneriaUrl,
        CancellationToken cancellationToken)
    {
        var client = new ExtensionManagerAPIServiceClient(_grpcChannel);
        var idConnectionResp = await (this as IExtensionRepository).GetIdConnectionByIdExtension(filter, cancellationToken);

        // If the connection cannot be resolved, the lookup's error is returned as an untyped
        // result and nothing is written.
        if (!idConnectionResp.TryGetRetour(out var idConnection))
            return idConnectionResp.ToRetourAvecErreur();

        var request = new TelbeZa.ExtensionManagerAPI.RPC.SetConnectionUrlRequest
        {
            IdProjet = filter.IdProject,
            IdConnection = idConnection,
            Url = talneriaUrl.Url
        };

        var response = await client.SetConnectionUrlAsync(request, deadline: DateTime.UtcNow.Add(_timeOut), cancellationToken: cancellationToken);

        // The service result drives the log level; on failure the message text is logged and
        // a failed result is returned.
        if (response.IsOperationReussie)
            _logger.LogInformation($"Connexion reussi pour {filter.IdProject}/{filter.IdExtension}");
        else
            _logger.LogWarning($"Connexion echoué pour {filter.IdProject}/{filter.IdExtension} : {response.MessageErreur}");

        // The failure result keeps only the service message; the detail is replaced by null,
        // unlike in the launch method.
        return response.IsOperationReussie
            ? RetourAvecErreur.OperationReussie
            : new RetourAvecErreur(false, response.MessageErreur, null);
    }

    /// <summary>
    /// Returns a plain bool instead of a result wrapper, with no deadline, so a failed or cancelled
    /// call surfaces as an exception rather than as an error result.
    /// </summary>
    public async Task<bool> CheckEditRightAsync(string projectId, string userLicenseId, CancellationToken cancellationToken)
    {
        var client = new ExtensionManagerAPIServiceClient(_grpcChannel);
        var request = new TelbeZa.ExtensionManagerAPI.RPC.CheckEditRightRequest
        {
            IdProjet = projectId,
            IdUserLicense = userLicenseId
        };

        var result = await client.CheckEditRightAsync(request, cancellationToken: cancellationToken);
        // The user is identified by a license id sent with the project id, and the reply's flag is
        // returned as is.
        return result.HasRight;
    }
}
