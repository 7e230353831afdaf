using Asp.Versioning;
using Asp.Versioning.Builder;
using Extension.API;
using Extension.API.Authentication;
using Extension.API.Controllers;
using Extension.API.Middleware;
using Extension.Event.MediatR;
using Microsoft.AspNetCore.Diagnostics.HealthChecks;
using Toolkit.Logging;

// Start of the Extensions API: the endpoints of 009 over the back end's ExtensionManagerAPI (gRPC, setting ChannelUrl),
// tokens checked by introspection (SecrurityServerUrl).
var builder = WebApplication.CreateBuilder(args);
builder.Logging.AddToolkitLogging(builder.Configuration);
builder.Services.AddToolkitServices();
builder.Services.AddApiServices(builder.Configuration);
builder.Services.AddAuthConfiguration(builder.Configuration);
builder.Services.AddEventMediatR();
builder.Services.AddApiVersioning(options => options.DefaultApiVersion = new ApiVersion(1, 0));
builder.Services.AddAuthorizationBuilder()
    .AddPolicy("ExtensionsWrite", policy => policy.RequireAuthenticatedUser().AddRequirements(new EditRoleRequirement()));

var app = builder.Build();
app.UseMiddleware<ExceptionHandlingMiddleware>();
app.UseMiddleware<PerfLoggingMiddleware>();
app.UseAuthentication();
app.UseAuthorization();
app.MapHealthChecks("/health/ready", new HealthCheckOptions { Predicate = check => check.Tags.Contains("ready") });
app.MapGroup(string.Empty)
    .WithApiVersionSet(app.NewApiVersionSet().HasApiVersion(new ApiVersion(1, 0)).Build())
    .MapExtensionEndpoints();
app.Run();
