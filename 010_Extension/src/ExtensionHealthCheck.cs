/*
 * Asks the repository whether it is reachable and reports the result as a health check: true gives
 * Healthy, false gives Unhealthy, and any exception becomes Unhealthy with its message instead of
 * propagating.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Extension.Domain.Abstraction;
using Microsoft.Extensions.Diagnostics.HealthChecks;

internal sealed class ExtensionHealthCheck : IHealthCheck
{
    private readonly IExtensionRepository _repository;

    public ExtensionHealthCheck(IExtensionRepository repository)
    {
        _repository = repository;
    }

    public async Task<HealthCheckResult> CheckHealthAsync(HealthCheckContext context, CancellationToken cancellationToken = default)
    {
        try
        {
            var ok = await _repository.CheckHealthAsync(cancellationToken);

            // Both outcomes use the gRPC service name as the description, so the report names the
            // remote service.
            return ok switch
            {
                true => HealthCheckResult.Healthy(TelbeZa.ExtensionManagerAPI.RPC.ExtensionManagerAPIService.ExtensionManagerAPIServiceClient.ServiceName),
                _ => HealthCheckResult.Unhealthy(TelbeZa.ExtensionManagerAPI.RPC.ExtensionManagerAPIService.ExtensionManagerAPIServiceClient.ServiceName),
            };
        }
        catch (Exception ex)
        {
            // Cancellation also lands here and is reported as Unhealthy.
            return HealthCheckResult.Unhealthy($"{TelbeZa.ExtensionManagerAPI.RPC.ExtensionManagerAPIService.ExtensionManagerAPIServiceClient.ServiceName} : {ex.Message}");
        }
    }
}
