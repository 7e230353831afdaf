/*
 * Registers, from one extension method on the service collection, this assembly's MediatR
 * handlers, its FluentValidation validators as scoped services, a validation pipeline behavior and
 * the extension domain services.
 */
using Extension.Domain;
using FluentValidation;
using Microsoft.Extensions.DependencyInjection;

namespace Extension.Event.MediatR;

public static class Module
{
    public static IServiceCollection AddEventMediatR(this IServiceCollection services)
    {
        services.AddHandle();
        services.AddPipeLline();
        services.AddExtensionDomain();

        return services;
    }

    private static void AddPipeLline(this IServiceCollection services)
    {
        // Registering the open generic types wraps every request and response pair handled by
        // MediatR in ValidationBehavior, with a new instance per resolution.
        services.AddTransient(typeof(global::MediatR.IPipelineBehavior<,>), typeof(Behaviors.ValidationBehavior<,>));
    }

    private static void AddHandle(this IServiceCollection services)
    {
        var assembly = typeof(Module).Assembly;
        services
            .AddMediatR(config =>
                config.RegisterServicesFromAssembly(assembly));

        services.AddValidatorsFromAssembly(assembly, Microsoft.Extensions.DependencyInjection.ServiceLifetime.Scoped);
    }
}
