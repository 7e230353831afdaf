/*
 * Reports readiness by calling "health/ready" on the named client and mapping any success status
 * to Healthy and any other status to Unhealthy.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Diagnostics.HealthChecks;

namespace Extension.Storage.API.Client;

public class ApiReadyHealthCheck(IHttpClientFactory httpClientFactory) : IHealthCheck
{
    private readonly HttpClient _httpClient = httpClientFactory.CreateClient(nameof(Extension));

    public async Task<HealthCheckResult> CheckHealthAsync(
        HealthCheckContext context,
        CancellationToken cancellationToken = default)
    {
        // Exceptions from this request are not caught here and propagate to the health check
        // runner.
        var response = await _httpClient.GetAsync("health/ready", cancellationToken);
        return response.IsSuccessStatusCode
            ? HealthCheckResult.Healthy("Extension API is ready.")
            : HealthCheckResult.Unhealthy("Extension API is not ready.");
    }
}
