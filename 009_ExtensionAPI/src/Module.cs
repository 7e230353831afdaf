/*
 * Extension methods register the API's dependencies: scoped endpoint services, validators, the
 * gRPC and storage clients, and an authorization handler; a second method configures OAuth2 token
 * introspection and a named HTTP client. Both return the same collection so the calls can be
 * chained.
 */
using Extension.API.Authentication;
using Extension.API.Controllers;
using Extension.BE.Grpc.Client;
using Extension.Storage.API.Client;
using FluentValidation;
using MyException.FW.Exceptions;
using IdentityModel.AspNetCore.OAuth2Introspection;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using Microsoft.OpenApi.Models;
using Sec.FW.Const;
using Sec.FW.Const.Configuration;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Extension.API;

public static class Module
{
    #region Methodes publiques
    public static IServiceCollection AddApiServices(this IServiceCollection services, IConfiguration configuration)
    {
        services.AddScoped<ExtensionsEndpointsService>();
        services.AddScoped<LuccaEndpointsService>();
        services.AddScoped<XRPFlexEndpointsService>();
        services.AddScoped<TalneriaEndpointsService>();
        // Scans the assembly that contains Module, so validators such as ProjectFilterDtoValidator
        // are registered without listing them one by one.
        services.AddValidatorsFromAssembly(typeof(Module).Assembly);
        services.AddExtensionServerBeGrpc(configuration);
        services.AddExtensionStorageAzure(configuration);
        // This is a singleton, so the handler must not take scoped services such as the endpoint
        // services above.
        services.AddSingleton<IAuthorizationHandler,EditRoleRequirementHandler>();
        return services;
    }

    public static IServiceCollection AddAuthConfiguration(this IServiceCollection services, IConfiguration configuration)
    {
        services.AddAuthentication()
            .AddOAuth2Introspection(options =>
            {
                options.Authority = configuration["SecrurityServerUrl"];
                options.ClientId = configuration["SecrurityClientId"];
                options.ClientSecret = configuration["SecrurityClientSecret"];
                // Discovery against the authority requires HTTPS.
                options.DiscoveryPolicy.RequireHttps = true;
                // Makes the user's Name come from the email claim of the introspection result.
                options.NameClaimType = "email";
            });

        services.AddHttpClient("tokenClient", client =>
        {
            // Every request sent through the "tokenClient" named client carries the first entry of
            // ClearTextApiKeys in the x-api-key header.
            client.DefaultRequestHeaders.Add("x-api-key", ApiKeys.ClearTextApiKeys.FirstOrDefault());
        });

        return services;
    }

    #endregion
}
