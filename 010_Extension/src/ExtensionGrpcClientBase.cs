using System;
using System.Threading;
using System.Threading.Tasks;
using Extension.BE.Grpc.Client.Configuration;
using Extension.Domain.Abstraction;
using Extension.Domain.Commun;
using Extension.Domain.Propriete;
using Grpc.Net.Client;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using MyException.FW.Classe;
using TelbeZa.ExtensionManagerAPI.RPC;
using static TelbeZa.ExtensionManagerAPI.RPC.ExtensionManagerAPIService;

/// <summary>
/// This base class holds one gRPC channel per instance. Derived services reuse that channel for
/// every call.
/// </summary>
internal abstract class ExtensionGrpcClientBase
{
    protected readonly GrpcChannel _channel;
    protected readonly IExtensionRepository _repository;
    protected readonly ILogger<ExtensionGrpcClientBase> _logger;
    protected readonly TimeSpan _timeOut;
    protected GrpcChannel channel => _channel;
    protected IExtensionRepository repository => _repository;
    protected ILogger<ExtensionGrpcClientBase> logger => _logger;
    protected TimeSpan timeout => _timeOut;

    /// <summary>
    /// The channel is opened once from ChannelUrl, so each call only creates a lightweight client
    /// on top of it.
    /// </summary>
    public ExtensionGrpcClientBase(IExtensionRepository repository, IOptions<ExtensionGrpcOptions> options, ILogger<ExtensionGrpcClientBase> logger)
    {
        _logger = logger;
        _repository = repository;
        _channel = GrpcChannel.ForAddress(options.Value.ChannelUrl);
        // A missing TimeOutInSeconds falls back to 30, so every call gets a deadline 30 seconds
        // ahead. A value of 0 gives a deadline that has already passed.
        _timeOut = TimeSpan.FromSeconds(options.Value.TimeOutInSeconds ?? 30);
    }

    /// <summary>
    /// This resolves the connection id first, then asks the remote service for the basic-auth
    /// credentials. An empty reply gives empty login and password without an error. A remote error
    /// gives empty credentials plus its message and detail. An unrecognised reply case throws
    /// NotImplementedException.
    /// </summary>
    public async Task<RetourAvecErreur<ProprieteODataBasicAuth>> GetConnectionCDataBasicAuth(IExtensionFilter filter, CancellationToken cancellationToken)
    {
        // Création du client grpc (à chaque fois car channel unique dans l'application)
        var client = new ExtensionManagerAPIServiceClient(_channel);

        // Récupération de l'id connection à utiliser
        var retourIdConnection = await _repository.GetIdConnectionByIdExtension(filter, cancellationToken);

        // Si on n'a pas de retour on stoppe
        if (!RetourAvecErreurHelper.TryGetRetour(retourIdConnection, out string? idConnection))
        {
            // If the connection id cannot be resolved, its error is carried over as is and no
            // remote call is made.
            return RetourAvecErreurHelper.ToRetour<ProprieteODataBasicAuth>(retourIdConnection);
        }

        // Par défaut les timouts sont infinis donc on les positionne
        var request = new GetConnectionCDataBasicAuthRequest { IdProjet = filter.IdProject, IdConnection = idConnection };
        // The deadline is computed at call time from UtcNow, not at construction, so each call
        // gets the full timeout.
        var reply = await client.GetConnectionCDataBasicAuthAsync(request, deadline: DateTime.UtcNow.Add(_timeOut), cancellationToken: cancellationToken);

        // On gère le type de retour
        return reply.RetourCase switch
            {
                GetConnectionCDataBasicAuthResponse.RetourOneofCase.None => RetourAvecErreurHelper.Create(new ProprieteODataBasicAuth(string.Empty, string.Empty, true)),

                GetConnectionCDataBasicAuthResponse.RetourOneofCase.Error
                => RetourAvecErreurHelper.CreateAvecErreur(
                    new ProprieteODataBasicAuth(string.Empty, string.Empty, true),
                    reply.Error.MessageErreur,
                    reply.Error.DetailErreur
                ),

                GetConnectionCDataBasicAuthResponse.RetourOneofCase.Result
                => RetourAvecErreurHelper.Create(new ProprieteODataBasicAuth(reply.Result.Login, reply.Result.Password, true)),

                _ => throw new NotImplementedException($"{nameof(GetConnectionCDataBasicAuthResponse)} retour inconnu"),
            };
    }

    public async Task<RetourAvecErreur> SetConnectionCDataBasicAuthAsync(IExtensionFilter filter, ProprieteODataBasicAuth property, CancellationToken cancellationToken)
    {
        // Création du client grpc (à chaque fois car channel unique dans l'application)
        var client = new ExtensionManagerAPIServiceClient(_channel);

        // Récupération de l'id connection à utiliser
        var retourIdConnection = await _repository.GetIdConnectionByIdExtension(filter, cancellationToken);

        // Si on n'a pas de retour on stoppe
        if (!RetourAvecErreurHelper.TryGetRetour(retourIdConnection, out string? idConnection))
        {
            // This is the same early exit as the read path, with the error converted to a result
            // that has no value.
            return RetourAvecErreurHelper.ToRetourAvecErreur(retourIdConnection);
        }

        // Appel du service
        var request = new SetConnectionCDataBasicAuthRequest
        {
            IdProjet = filter.IdProject,
            IdConnection = idConnection,
            BasicAuth = new BasicAuthProto
            {
                Login = property.Login,
                Password = property.Password,
            }
        };

        // Par défaut les timouts sont infinis donc on les positionne
        var reply = await client.SetConnectionCDataBasicAuthAsync(request, deadline: DateTime.UtcNow.Add(_timeOut), cancellationToken: cancellationToken);
        // The remote outcome is logged with the project and extension ids, and the remote error
        // message when the operation is not successful, which is then returned as an error.
        if (reply.IsOperationReussie)
        {
            _logger.LogInformation(LogMessage.SendInformationResultByEmail_IsOperationReussie, filter.IdProject, filter.IdExtension);
        }
        else
        {
            _logger.LogWarning(LogMessage.SendInformationResultByEmail_IsNotOperationReussie, filter.IdProject, filter.IdExtension, reply.MessageErreur);
            return new RetourAvecErreur(false, reply.MessageErreur, reply.DetailErreur);
        }

        return RetourAvecErreur.OperationReussie;
    }
}
