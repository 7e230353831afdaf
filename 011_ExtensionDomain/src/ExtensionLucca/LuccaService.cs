/*
 * Reads, stores and tests the Lucca connection settings, a URL and an access token, each read and
 * written through its own call on the Lucca store. Every step returns a result-with-error value,
 * and the first failure is converted to the caller's result type and returned at once, so later
 * steps never run. The guarded update writes the new settings, tests the connection through the
 * repository, and writes the previous settings back if the test cannot connect; when it can
 * connect, it starts the extension's init programmation. Details for an installed extension are
 * built by reading the settings and wrapping them with the entity's identity data.
 */
using Extension.Domain.Abstraction;
using Extension.Domain.Commun;
using Extension.Domain.Commun.EmailNotifications;
using Extension.Domain.ExtensionLucca;
using Microsoft.Extensions.Logging;
using MyException.FW.Classe;
using MyException.FW.Extension;
using MyCore.FW.Extension;

namespace Extension.Domain.ExtensionLucca;

public sealed class LuccaService(
    IExtensionRepository repository,
    IExtensionLucca extensionLucca,
    LuccaProprietes.Factory factory,
    ILogger<LuccaService> logger) :
    IExtensionConnection<LuccaProprietes, Domain.ExtensionLucca.ExtensionLucca>,
    IExtensionService
{
    private readonly IExtensionRepository _extensionRepository = repository;
    private readonly IExtensionLucca _extensionLucca = extensionLucca;
    private readonly LuccaProprietes.Factory _factory = factory;
    private readonly ILogger<LuccaService> _logger = logger;

    public async Task<RetourAvecErreur<LuccaProprietes>> GetAsync(
        IExtensionFilter filter,
        CancellationToken ct)
    {
        // The URL is read before the token, so a failed URL read means the token is never
        // requested; only when both succeed does the factory combine them into one properties
        // value.
        RetourAvecErreur<LuccaProprieteURL> retourUrl =
            await _extensionLucca.GetLuccaUrlAsync(filter, ct);

        if (!retourUrl.TryGetRetour(out LuccaProprieteURL proprieteURL))
        {
            return retourUrl.ToRetour<LuccaProprietes>();
        }

        RetourAvecErreur<LuccaProprieteAccessToken> retourToken =
            await _extensionLucca.GetLuccaAccessTokenAsync(filter, ct);

        if (!retourToken.TryGetRetour(out LuccaProprieteAccessToken proprieteToken))
        {
            return retourToken.ToRetour<LuccaProprietes>();
        }

        return _factory.Creer(proprieteURL, proprieteToken);
    }

    /// <summary>
    /// Writes both values without a test and returns the first failed write, otherwise reports
    /// success.
    /// </summary>
    public async Task<RetourAvecErreur> UpdateConnectionAsync(
        IExtensionFilter filter,
        LuccaProprietes request,
        CancellationToken ct)
    {
        RetourAvecErreur setUrlRetour =
            await _extensionLucca.SetLuccaUrlAsync(filter, request.Url, ct);

        if (!setUrlRetour.IsOperationReussie)
        {
            return setUrlRetour;
        }

        RetourAvecErreur setTokenRetour =
            await _extensionLucca.SetLuccaAccessTokenAsync(filter, request.AccessToken, ct);

        if (!setTokenRetour.IsOperationReussie)
        {
            return setTokenRetour;
        }

        return RetourAvecErreur.OperationReussie;
    }

    public async Task<RetourAvecErreur<TestExtensionResult>>
        TryUpdateConnectionAsync(
            IExtensionFilter filter,
            ExtensionLucca extensionLucca,
            LuccaProprietes request,
            CancellationToken ct)
    {
        // When the request equals the stored properties (compared with ==), nothing is written and
        // only a connection test runs, so the init programmation is not launched either.
        if (request == extensionLucca.ProprietesLucca)
        {
            RetourAvecErreur<TestExtensionResult> testExtensionResult =
                await TestConnectionAsync(filter, ct);

            return testExtensionResult;
        }

        // The URL is written before the token, and a failed write returns its error before any
        // test runs.
        RetourAvecErreur setLuccaUrlRetour =
            await _extensionLucca.SetLuccaUrlAsync(filter, request.Url, ct);

        if (!setLuccaUrlRetour.IsOperationReussie)
        {
            return setLuccaUrlRetour.ToRetour<TestExtensionResult>();
        }

        RetourAvecErreur setLuccaAccessToken =
            await _extensionLucca.SetLuccaAccessTokenAsync(
                filter,
                request.AccessToken,
                ct);

        if (!setLuccaAccessToken.IsOperationReussie)
        {
            return setLuccaAccessToken.ToRetour<TestExtensionResult>();
        }

        // The test runs against the values just stored, so it checks the requested settings.
        RetourAvecErreur<TestExtensionResult> testConnection =
            await _extensionRepository.TestConnectionAsync(
                filter,
                ExtensionType.Lucca,
                ct);

        if (!testConnection.TryGetRetour(out TestExtensionResult testResult))
        {
            return testConnection.ToRetour<TestExtensionResult>();
        }

        // If the test ran but cannot connect, the previous URL and then the previous token are
        // written back. The failed outcome is returned as a normal result (CanConnect false plus
        // its message) rather than as an error; only a failing restore write returns an error
        // instead.
        if (!testResult.CanConnect)
        {
            RetourAvecErreur restoreLuccaUrl =
                await _extensionLucca.SetLuccaUrlAsync(
                    filter,
                    extensionLucca.ProprietesLucca.Url,
                    ct);

            if (!restoreLuccaUrl.IsOperationReussie)
            {
                return restoreLuccaUrl.ToRetour<TestExtensionResult>();
            }

            RetourAvecErreur updateLuccaUrl =
                await _extensionLucca.SetLuccaAccessTokenAsync(
                    filter,
                    extensionLucca.ProprietesLucca.AccessToken,
                    ct);

            if (!updateLuccaUrl.IsOperationReussie)
            {
                return updateLuccaUrl.ToRetour<TestExtensionResult>();
            }

            return new TestExtensionResult(
                testResult.CanConnect,
                testResult.ErrorMessage);
        }

        if (request != extensionLucca.ProprietesLucca)
        {
            // A failed launch is only logged with the programmation name, the extension id and the
            // error message; the caller still receives the successful test outcome.
            RetourAvecErreur launchProgrammation =
                await _extensionRepository.LaunchProgrammationByNameAsync(
                    filter,
                    extensionLucca.ExtensionProprietes.InitProgrammation,
                    ct);

            if (!launchProgrammation.IsOperationReussie)
            {
                _logger.LogError(LoggerMessages.MessageError.message3006,
                    extensionLucca.ExtensionProprietes.InitProgrammation,
                    extensionLucca.ExtensionProprietes.IdExtension,
                    launchProgrammation.MessageErreur);
            }
        }

        return new TestExtensionResult(
            testResult.CanConnect,
            testResult.ErrorMessage);
    }

    public async Task<RetourAvecErreur<TestExtensionResult>> TestConnectionAsync(
        IExtensionFilter filter,
        CancellationToken ct)
    {
        RetourAvecErreur<TestExtensionResult> retourTestConnection =
            await _extensionRepository.TestConnectionAsync(
                filter,
                ExtensionType.Lucca,
                ct);

        return retourTestConnection;
    }

    public async Task<RetourAvecErreur<ExtensionBase>> GetExtensionDetails(
        ExtensionInfoEntity infoEntity,
        DetailExtension detailExtension,
        CancellationToken ct)
    {
        // The info entity serves as the filter for reading the settings; a failed read or a null
        // settings value is passed back re-wrapped as the extension result.
        RetourAvecErreur<LuccaProprietes> retourProprietesLucca =
            await GetAsync(infoEntity, ct);

        if (!retourProprietesLucca.IsOperationReussie
            || retourProprietesLucca.Retour is null)
        {
            return new RetourAvecErreur<ExtensionBase>(retourProprietesLucca);
        }

        // The id combines product key and version, and the descriptive properties come from the
        // entity. InitProgrammation comes from detailExtension instead, and it is the name
        // TryUpdateConnectionAsync launches after a settings change connects.
        ExtensionBase extensionExterne = new Domain.ExtensionLucca.ExtensionLucca(
            new ExtensionId(
                infoEntity.ProductKey,
                infoEntity.Version),
            new ExtensionProprietes
            {
                IdExtension = infoEntity.IdExtension,
                CleProduit = infoEntity.ProductKey,
                Nom = infoEntity.ExtensionName,
                Version = infoEntity.Version,
                Description = infoEntity.Description,
                InitProgrammation = detailExtension.InitProgrammation
            },
            retourProprietesLucca.Retour);

        return new RetourAvecErreur<ExtensionBase>(extensionExterne);
    }

    /// <summary>
    /// Returns the fixed string "Lucca" as this service's extension type name.
    /// </summary>
    public string GetExtensionType() => "Lucca";
}
