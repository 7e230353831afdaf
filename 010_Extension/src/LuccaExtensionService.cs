using Extension.BE.Grpc.Client.Configuration;
using Extension.Domain.Abstraction;
using Extension.Domain.Commun;
using Extension.Domain.ExtensionLucca;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using MyException.FW.Classe;
using MyException.FW.Interface;
using TelbeZa.ExtensionManagerAPI.RPC;
using static TelbeZa.ExtensionManagerAPI.RPC.ExtensionManagerAPIService;

/// <summary>
/// Repository Lucca.
/// </summary>
internal sealed class LuccaExtensionService : IExtensionLucca
{
    private readonly Grpc.Net.Client.GrpcChannel _channel;
    private readonly ILogger<LuccaExtensionService> _logger;
    private readonly IExtensionRepository _extensionRepository;
    private readonly TimeSpan _timeout;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="extensionRepository">extensionRepository.</param>
    /// <param name="options">options.</param>
    /// <param name="logger">logger.</param>
    public LuccaExtensionService(IExtensionRepository extensionRepository, IOptions<ExtensionGrpcOptions> options
        , ILogger<LuccaExtensionService> logger)
    {
        this._logger = logger;

        // One channel is created per service instance and shared by every call it makes; each
        // method only wraps it in a lightweight generated client. ChannelUrl defaults to empty, so
        // an unset option fails here when the service is resolved.
        this._channel = Grpc.Net.Client.GrpcChannel.ForAddress(options.Value.ChannelUrl);
        // A missing TimeOutInSeconds gives 30 seconds; a value of 0 or below makes every call's
        // deadline already passed.
        this._timeout = TimeSpan.FromSeconds(options.Value.TimeOutInSeconds ?? 30);

        this._extensionRepository = extensionRepository;
    }

    /// <inheritdoc/>
    public async Task<RetourAvecErreur<LuccaProprieteURL>> GetLuccaUrlAsync(IExtensionFilter filter, CancellationToken token)
    {
        ExtensionManagerAPIServiceClient client = new(this._channel);

        // Recuperation de l'id connection.
        var idConnectionResult = await this._extensionRepository.GetIdConnectionByIdExtension(filter, token);

        // Si ce n'est pas un success, cela veut dire que c'est une exception. On retourne l'exception.
        if (!idConnectionResult.TryGetRetour(out var idConnection))
        {
            return idConnectionResult.ToRetour<LuccaProprieteURL>();
        }

        // Appelle le service pour récupérer l'URL Lucca.
        GetConnectionUrlRequest request = new()
        {
            IdProjet = filter.IdProject,
            IdConnection = idConnection,
        };

        // The deadline is computed per call from UtcNow, so a 30-second timeout gives each request
        // its own 30-second budget. Transport failures and an expired deadline surface as
        // exceptions, not as an error result.
        var getUrl = await client.GetConnectionUrlAsync(request, deadline: DateTime.UtcNow.Add(this._timeout), cancellationToken: token);

        switch (getUrl.RetourCase)
        {
            // An empty oneof means the server set neither result nor error; it is treated as
            // success with an empty URL rather than as a failure.
            case GetConnectionUrlResponse.RetourOneofCase.None:
                return RetourAvecErreurHelper.Create<LuccaProprieteURL>(string.Empty);
            case GetConnectionUrlResponse.RetourOneofCase.Error:
                // The server-side error is turned into a failed result carrying its message and
                // detail, so callers see it without an exception.
                return RetourAvecErreurHelper.CreateAvecErreur<LuccaProprieteURL>(null, getUrl.Error.MessageErreur, getUrl.Error.DetailErreur);
            case GetConnectionUrlResponse.RetourOneofCase.Result:
                return RetourAvecErreurHelper.Create<LuccaProprieteURL>(getUrl.Result.Url);
        }

        // Only reached if the response holds a oneof case unknown to this switch.
        throw new NotImplementedException("Type de retour non géré.");
    }

    /// <inheritdoc/>
    public async Task<RetourAvecErreur<LuccaProprieteAccessToken>> GetLuccaAccessTokenAsync(IExtensionFilter filter, CancellationToken token)
    {
        ExtensionManagerAPIServiceClient client = new(this._channel);

        // Recuperation de l'id connection.
        var idConnectionResult = await this._extensionRepository.GetIdConnectionByIdExtension(filter, token);

        // Si ce n'est pas un success, cela veut dire que c'est une exception. On retourne l'exception.
        if (!idConnectionResult.TryGetRetour(out var idConnection))
        {
            return idConnectionResult.ToRetour<LuccaProprieteAccessToken>();
        }

        // Appelle le service pour récupérer l'Access Token Lucca.
        GetConnectionCustomHeaderRequest request = new()
        {
            IdProjet = filter.IdProject,
            IdConnection = idConnection,
        };

        var getAccessToken = await client.GetConnectionCustomHeaderAsync(request, deadline: DateTime.UtcNow.Add(this._timeout), cancellationToken: token);

        switch (getAccessToken.RetourCase)
        {
            // As with the URL, an empty response becomes a successful empty value.
            case GetConnectionCustomHeaderResponse.RetourOneofCase.None:
                return RetourAvecErreurHelper.Create<LuccaProprieteAccessToken>(string.Empty);
            case GetConnectionCustomHeaderResponse.RetourOneofCase.Error:
                return RetourAvecErreurHelper.CreateAvecErreur<LuccaProprieteAccessToken>(null, getAccessToken.Error.MessageErreur, getAccessToken.Error.DetailErreur);
            case GetConnectionCustomHeaderResponse.RetourOneofCase.Result:
                return RetourAvecErreurHelper.Create<LuccaProprieteAccessToken>(getAccessToken.Result.CustomHeader);
        }

        // Only reached if the response holds a oneof case unknown to this switch.
        throw new NotImplementedException("Type de retour non géré.");
    }

    /// <inheritdoc/>
    public async Task<RetourAvecErreur> SetLuccaUrlAsync(IExtensionFilter filter, LuccaProprieteURL luccaUrl, CancellationToken token)
    {
        ExtensionManagerAPIServiceClient client = new(this._channel);

        // Recuperation de l'id connection.
        var idConnectionResult = await this._extensionRepository.GetIdConnectionByIdExtension(filter, token);

        // Si ce n'est pas un success, cela veut dire que c'est une exception. On retourne l'exception.
        if (!idConnectionResult.TryGetRetour(out var idConnection))
        {
            return idConnectionResult.ToRetourAvecErreur();
        }

        // Appelle le service pour modifier l'URL Lucca.
        SetConnectionUrlRequest request = new()
        {
            IdProjet = filter.IdProject,
            IdConnection = idConnection,
            Url = luccaUrl.Url,
        };

        var getConnectionSecret = await client.SetConnectionUrlAsync(request, deadline: DateTime.UtcNow.Add(this._timeout), cancellationToken: token);

        // A failed update is logged as a warning with the server's message and returned as an error.
        if (getConnectionSecret.IsOperationReussie)
        {
            this._logger.LogInformation("La mise à jour de l'URL Lucca a été réalisée pour le projet {IdProject} et l'extension {IdExtension}.", filter.IdProject, filter.IdExtension);
        }
        else
        {
            this._logger.LogWarning("La mise à jour de l'URL Lucca a échoué pour le projet {IdProject} et l'extension {IdExtension}. Erreur : {MessageErreur}.", filter.IdProject, filter.IdExtension, getConnectionSecret.MessageErreur);
            return RetourAvecErreurHelper.CreateAvecErreur<LuccaProprieteURL>(null, getConnectionSecret.MessageErreur, null).ToRetourAvecErreur();
        }

        // Success is returned only when the server confirmed the update.
        return RetourAvecErreur.OperationReussie;
    }

    /// <inheritdoc/>
    public async Task<RetourAvecErreur> SetLuccaAccessTokenAsync(IExtensionFilter filter, LuccaProprieteAccessToken luccaAccessToken, CancellationToken token)
    {
        ExtensionManagerAPIServiceClient client = new(this._channel);

        // Recuperation de l'id connection.
        var idConnectionResult = await this._extensionRepository.GetIdConnectionByIdExtension(filter, token);

        // Si ce n'est pas un success, cela veut dire que c'est une exception. On retourne l'exception.
        if (!idConnectionResult.TryGetRetour(out var idConnection))
        {
            return idConnectionResult.ToRetourAvecErreur();
        }

        // Appelle le service pour modifier l'Access Token Lucca.
        SetConnectionCustomHeaderRequest request = new()
        {
            IdProjet = filter.IdProject,
            IdConnection = idConnection,
            CustomHeader = luccaAccessToken.CustomHeader,
        };

        var setAccessToken = await client.SetConnectionCustomHeaderAsync(request, deadline: DateTime.UtcNow.Add(this._timeout), cancellationToken: token);

        if (setAccessToken.IsOperationReussie)
        {
            this._logger.LogInformation("La mise à jour de l'access token Lucca a été réalisée pour le projet {IdProject} et l'extension {IdExtension}.", filter.IdProject, filter.IdExtension);
        }
        else
        {
            this._logger.LogWarning("La mise à jour de l'access token Lucca a échoué pour le projet {IdProject} et l'extension {IdExtension}. Erreur : {MessageErreur}.", filter.IdProject, filter.IdExtension, setAccessToken.MessageErreur);
            return RetourAvecErreurHelper.CreateAvecErreur<LuccaProprieteAccessToken>(null, setAccessToken.MessageErreur, null).ToRetourAvecErreur();
        }

        // Success is returned only when the server confirmed the update.
        return RetourAvecErreur.OperationReussie;
    }
}
