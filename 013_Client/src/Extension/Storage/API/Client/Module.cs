/*
 * Registers the detail provider in every case. The named HTTP client and its readiness check are
 * added only when the "ExtensionApi" connection string is non-empty.
 */
using System;
using Extension.Domain.Abstraction;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using MyCore.FW.Helper;

namespace Extension.Storage.API.Client;

public static class Module
{
    public static IServiceCollection AddExtensionStorageAzure(this IServiceCollection services, IConfiguration configuration)
    {
        // TryAdd keeps any provider registered earlier for this interface.
        services.TryAddTransient<IDetailExtensionProvider, DetailExtensionProvider>();

        var baseUrl = configuration.GetConnectionString("ExtensionApi") ?? string.Empty;
        // With no base URL, neither the client configuration nor the health check is registered.
        if (!StringHelper.IsStringNullOrEmpty(baseUrl))
        {
            services.AddHttpClient(nameof(Extension), client => client.BaseAddress = new Uri(baseUrl));
            services
                .AddHealthChecks()
                .AddCheck<ApiReadyHealthCheck>("Extension API Ready Check" , null, new[] {"readiness", "ready"});

        }

        return services;
    }
}
