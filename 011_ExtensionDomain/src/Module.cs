using Extension.Domain.Commun;
using Extension.Domain.ExtensionTalneria;
using Extension.Domain.ExtensionLucca;
using Extension.Domain.ExtensionXRPFlex;
using FluentValidation;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using MyCore.FW.Containeurs.Chargements.Extensions;
using MyCore.FW.Encodages.Cryptages;
using MyCore.FW.Queries;
using MyCore.FW.Services;
using MyCore.FW.Services.ApiExternes;
using MyCore.FW.Services.ApiExternes.Connecteurs;
using MyCore.FW.Services.Gestionnaires;
using MyCore.FW.Services.Loggers;
using MyException.FW.Exceptions;
using System.Linq.Expressions;

namespace Extension.Domain;

public static class Module
{
    public static IServiceCollection AddExtensionDomain(this IServiceCollection services)
    {
        services.AddScoped<LuccaProprietes.Factory>();
        services.AddAsImplementedInterface<LuccaService>();

        services.AddScoped<XRPFlexProprietes.Factory>();
        services.AddAsImplementedInterface<XRPFlexService>();

        services.AddScoped<TalneriaProprietes.Factory>();
        services.AddAsImplementedInterface<TalneriaService>();

        services.AddValidatorsFromAssembly(typeof(Module).Assembly, ServiceLifetime.Scoped);

        services.AddScoped<ExtensionFactory>();

        return services;
    }

    /// <summary>
    /// Ajoute l'implémentation d'un service en tant que ses interfaces implémentées.
    /// </summary>
    /// <param name="services">La collection des services.</param>
    /// <param name="lifetime">Durée de vie des services (par défaut : Scoped).</param>
    /// <param name="registerImplementation">
    /// Si true, inscrit aussi l'implémentation concrète elle-même avec le même lifetime.
    /// </param>
    public static IServiceCollection AddAsImplementedInterface<TImplementation>(
        this IServiceCollection services,
        ServiceLifetime lifetime = ServiceLifetime.Scoped,
        bool registerImplementation = true)
    {
        var implementationType = typeof(TImplementation);

        // Inscrit l'implémentation elle-même
        if (registerImplementation)
            services.TryAdd(new ServiceDescriptor(implementationType, implementationType, lifetime));

        // Inscrit toutes les interfaces implémentées
        foreach (var itf in implementationType.GetInterfaces())
        {
            services.Add(new ServiceDescriptor(itf,
                sp => sp.GetRequiredService(implementationType),
                lifetime));
        }

        return services;
    }
}
