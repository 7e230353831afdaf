/*
 * Registers the gRPC-backed extension services in dependency injection. AddExtensionServerBeGrpc
 * binds ExtensionGrpcOptions, calls RegisterExtensionGrpcClient and adds a readiness health check,
 * so calling it alone is enough.
 */
using Extension.BE.Grpc.Client.Configuration;
using Extension.Domain.Abstraction;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using static TelbeZa.ExtensionManagerAPI.RPC.ExtensionManagerAPIService;

namespace Extension.BE.Grpc.Client;

public static class Module
{
    public static IServiceCollection RegisterExtensionGrpcClient(this IServiceCollection services)
    {
        // TryAdd keeps any registration already present for each interface, so a second call or an
        // earlier custom registration is not replaced.
        services.TryAddTransient<IExtensionRepository, ExtensionGrpcRepository>();
        services.TryAddTransient<IExtensionTalneria, TalneriaService>();
        services.TryAddTransient<IExtensionLucca, LuccaExtensionService>();
        services.TryAddTransient<IExtensionXRPFlex, XRPFlexService>();

        // Registers the generated client with the gRPC client factory.
        services.AddGrpcClient<ExtensionManagerAPIServiceClient>();

        return services;
    }

    public static IServiceCollection AddExtensionServerBeGrpc(this IServiceCollection services, IConfiguration configuration)
    {
        // On configure les options
        services.Configure<ExtensionGrpcOptions>(options => configuration.Bind(options));

        services.RegisterExtensionGrpcClient();

        // The check carries the "ready" tag and is given 30 seconds before it times out.
        services.AddHealthChecks()
            .AddCheck<ExtensionHealthCheck>(
                "ExtensionBeGrpcClientHealthCheck",
                tags: new[] { "ready" },
                timeout: TimeSpan.FromSeconds(30));

        return services;
    }
}
