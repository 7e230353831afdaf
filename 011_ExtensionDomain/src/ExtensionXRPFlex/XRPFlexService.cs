/*
 * Manages an XRPFlex extension's connection settings, which are a URL and basic-auth credentials.
 * Both are read and written through IExtensionXRPFlex, while connection tests and programmation
 * launches go through the extension repository. Reads fetch the URL and then the credentials, and
 * a factory combines them into properties. Writes set the URL first and then the credentials, and
 * stop at the first failure. Errors travel as RetourAvecErreur values and are converted with
 * ToRetour to the caller's result type instead of being thrown.
 */
using Extension.Domain.Abstraction;
using Extension.Domain.Commun;
using Extension.Domain.Propriete;
using Microsoft.Extensions.Logging;
using MyException.FW.Classe;

namespace Extension.Domain.ExtensionXRPFlex;

/// <summary>
/// Registered both as a typed connection handler for ExtensionXRPFlex and as a generic
/// IExtensionService, so the same instance answers detail lookups and connection updates.
/// </summary>
public sealed class XRPFlexService : IExtensionConnection<XRPFlexProprietes, ExtensionXRPFlex>, IExtensionService
{
    private readonly IExtensionRepository _repository;
    /// <summary>
    /// Source and target of the stored URL and credentials; every read and write of the settings
    /// goes through it.
    /// </summary>
    private readonly IExtensionXRPFlex _extensionXrp;
    private readonly XRPFlexProprietes.Factory _factory;
    private readonly ILogger<XRPFlexService> _logger;

    public XRPFlexService(IExtensionRepository repository, IExtensionXRPFlex extensionXrp, XRPFlexProprietes.Factory factory, ILogger<XRPFlexService> logger)
    {
        _repository = repository;
        _extensionXrp = extensionXrp;
        _factory = factory;
        _logger = logger;
    }
    /// <summary>
    /// Reads the URL and then the credentials for the filter, returning the first error as a
    /// RetourAvecErreur&lt;XRPFlexProprietes&gt;, so the credentials are never requested when the
    /// URL read fails.
    /// </summary>
    public async Task<RetourAvecErreur<XRPFlexProprietes>> GetAsync(IExtensionFilter filter, CancellationToken ct)
    {
        
        var retourAvecErreurURL = await _extensionXrp.GetXRPFlexUrlAsync(filter, ct);

        if (!retourAvecErreurURL.TryGetRetour(out XRPFlexProprieteURL? url))
        {
            return retourAvecErreurURL.ToRetour<XRPFlexProprietes>();
        }

        var retourAvecErreurCDataBasicAuth = await _extensionXrp.GetConnectionCDataBasicAuth(filter, ct);

        if (!retourAvecErreurCDataBasicAuth.TryGetRetour(out ProprieteODataBasicAuth? basicAuth))
        {
            return retourAvecErreurCDataBasicAuth.ToRetour<XRPFlexProprietes>();
        }

        // Both reads succeeded at this point, so the factory receives the URL and the credentials
        // carried by the second result.
        return _factory.Creer(url!, retourAvecErreurCDataBasicAuth.Retour!);

    }

    /// <summary>
    /// Writes without testing; the first failed write is returned as is, otherwise success is reported.
    /// </summary>
    public async Task<RetourAvecErreur> UpdateConnectionAsync(IExtensionFilter filter, XRPFlexProprietes request, CancellationToken ct)
    {
        var retourConnectionUrl = await _extensionXrp.SetXRPFlexUrlAsync(filter, request.Url!, ct);

        if (!retourConnectionUrl.IsOperationReussie)
        {
            return retourConnectionUrl;
        }

        var retourConnectionBasicAuth = await _extensionXrp.SetConnectionCDataBasicAuthAsync(filter, request.BasicAuth!, ct);

        if (!retourConnectionBasicAuth.IsOperationReussie)
        {
            return retourConnectionBasicAuth;
        }

        return RetourAvecErreur.OperationReussie;
    }

    /// <summary>
    /// Writes the requested settings, tests them, and puts the previous settings back when the test
    /// reports no connection.
    /// </summary>
    public async Task<RetourAvecErreur<TestExtensionResult>> TryUpdateConnectionAsync(IExtensionFilter filter, ExtensionXRPFlex extensionXRPFlex, XRPFlexProprietes request, CancellationToken ct)
    {
        // Identical settings need no write, so only a test is run and its result is returned
        // unchanged.
        if (request == extensionXRPFlex.ProprietesXRPFlex)
        {
            var testConnection = await TestConnectionAsync(filter, ct);
            return testConnection;
        }

        var retourConnectionUrl = await _extensionXrp.SetXRPFlexUrlAsync(filter, request.Url!, ct);

        if (!retourConnectionUrl.IsOperationReussie)
        {
            return retourConnectionUrl.ToRetour<TestExtensionResult>();
        }

        var retourConnectionBasicAuth = await _extensionXrp.SetConnectionCDataBasicAuthAsync(filter, request.BasicAuth!, ct);

        if (!retourConnectionBasicAuth.IsOperationReussie)
        {
            return retourConnectionBasicAuth.ToRetour<TestExtensionResult>();
        }

        // The repository test runs against the values just written, which is why it comes after
        // both writes.
        var retourCanConnect = await _repository.TestConnectionAsync(filter, string.Empty, ct);

        if (!retourCanConnect.TryGetRetour(out TestExtensionResult? result))
        {
            return retourCanConnect.ToRetour<TestExtensionResult>();
        }

        // A failed connection is not an error result: the old URL and credentials from
        // extensionXRPFlex are written back, and the test outcome is then returned with CanConnect
        // false.
        if (!result.CanConnect)
        {
            var retourRestaurationUrl = await _extensionXrp.SetXRPFlexUrlAsync(filter, extensionXRPFlex.ProprietesXRPFlex!.Url!, ct);

            if (!retourRestaurationUrl.IsOperationReussie)
            {
                // When the restore itself fails, the caller receives that write error instead of
                // the test outcome.
                return retourRestaurationUrl.ToRetour<TestExtensionResult>();
            }

            var retourRestaurationBasicAuth = await _extensionXrp.SetConnectionCDataBasicAuthAsync(filter, extensionXRPFlex.ProprietesXRPFlex!.BasicAuth!, ct);

            if (!retourRestaurationBasicAuth.IsOperationReussie)
            {
                return retourRestaurationBasicAuth.ToRetour<TestExtensionResult>();
            }

            return new TestExtensionResult(result.CanConnect, result.ErrorMessage);
        }

        // Add programmation in droits
        if (request != extensionXRPFlex!.ProprietesXRPFlex)
        {
            // Launches the programmation named by InitProgrammation once the new settings connect;
            // a failure here is only logged, and the successful test result is still returned.
            var retourAjoutDroits = await _repository.LaunchProgrammationByNameAsync(filter, extensionXRPFlex!.ExtensionProprietes!.InitProgrammation, ct);

            if (!retourAjoutDroits.IsOperationReussie)
            {
                _logger.LogError("Erreur lors de la mise à jour dee l'extension : {initProgrammation}  pour le familly  {idExtension} : {@error}", extensionXRPFlex!.ExtensionProprietes!.InitProgrammation, extensionXRPFlex.ExtensionProprietes.IdExtension, retourAjoutDroits.MessageErreur);
            }
        }

        // Returning the TestExtensionResult directly relies on a conversion to
        // RetourAvecErreur<TestExtensionResult> for the declared return type.
        return new TestExtensionResult(result.CanConnect, result.ErrorMessage);
    }


    public async Task<RetourAvecErreur<TestExtensionResult>> TestConnectionAsync(IExtensionFilter filter, CancellationToken ct)
    {
        var retour = await _repository.TestConnectionAsync(filter, string.Empty, ct);

        return retour;
    }

    /// <summary>
    /// Uses infoEntity itself as the filter for reading settings, then builds an ExtensionXRPFlex
    /// from the entity's identity fields plus the InitProgrammation of detailExtaExtension.
    /// </summary>
    public async Task<RetourAvecErreur<ExtensionBase>> GetExtensionDetails(ExtensionInfoEntity infoEntity, DetailExtension detailExtaExtension, CancellationToken ct)
    {
        var retourXrpFlexProprietes = await GetAsync(infoEntity, ct);

        if (!retourXrpFlexProprietes.IsOperationReussie)
        {
            return new RetourAvecErreur<ExtensionBase>(retourXrpFlexProprietes);
        }

        // A success that carries no properties is still returned as a failure wrapper, so no
        // extension is built without settings.
        if (retourXrpFlexProprietes.Retour == null)
        {
            return new RetourAvecErreur<ExtensionBase>(retourXrpFlexProprietes);
        }

        var semanticSearch = new ExtensionXRPFlex(new ExtensionId(infoEntity.ProductKey!, infoEntity.Version)
                                                , new ExtensionProprietes()
                                                {
                                                    IdExtension = infoEntity.IdExtension,
                                                    CleProduit = infoEntity.ProductKey,
                                                    Nom = infoEntity.ExtensionName,
                                                    Version = infoEntity.Version,
                                                    InitProgrammation = detailExtaExtension.InitProgrammation,
                                                    Description = infoEntity.Description,
                                                }, retourXrpFlexProprietes.Retour!);

        return new RetourAvecErreur<ExtensionBase>(semanticSearch);
    }

    public string GetExtensionType()
    {
        // Fixed key that identifies this service's extension type.
        return "XRPFlex";
    }
}
