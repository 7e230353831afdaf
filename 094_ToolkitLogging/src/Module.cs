/*
 * Provides two setup extensions: one builds options, lets an optional callback adjust them and
 * registers them as a singleton; the other swaps the logging providers for a Serilog logger built
 * from configuration.
 */
using System;

using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

using Serilog;

using Toolkit.Logging.Configurations;

namespace Toolkit.Logging;

public static class Module
{
    public static IServiceCollection AddToolkitServices(this IServiceCollection services, Action<LoggerOptions> option = default)
    {
        var options = new LoggerOptions();
        // With no callback, the default-constructed options are registered.
        option?.Invoke(options);

        services.AddSingleton(options);
        return services;
    }

    public static ILoggingBuilder AddToolkitLogging(this ILoggingBuilder loggingBuilder, IConfiguration configuration)
    {
        // Clearing first leaves Serilog as the only provider this method adds.
        loggingBuilder.ClearProviders();

        var configureLogger = new LoggerConfiguration().ReadFrom.Configuration(configuration).CreateLogger();
        loggingBuilder.AddSerilog(configureLogger);
        return loggingBuilder;
    }
}
