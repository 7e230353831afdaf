/*
 * Registers the versioned HTTP routes for extensions and passes each request to a service resolved
 * from dependency injection. Every route sits in one group that requires an authorized caller.
 * Each extension under test gets three routes: a read of its stored properties, a write that also
 * needs the ExtensionsWrite policy, and a test run. For those routes the project and environment
 * route values are combined into a ProjectFilterDto. Each handler only forwards the service's
 * typed result, so status codes and validation are decided in the services.
 */
using Extension.API.DTO;
using Microsoft.AspNetCore.Http.HttpResults;
using Microsoft.AspNetCore.Mvc;

namespace Extension.API.Controllers;

/// <summary>
/// Static so that MapExtensionEndpoints can be called as an extension method on an
/// IEndpointRouteBuilder.
/// </summary>
public static class ExtensionEndpoints
{
    public static void MapExtensionEndpoints(this IEndpointRouteBuilder app)
    {
        // The {version:apiVersion} segment takes the API version from the path, as in
        // /api/v1/extensions/project/demo; RequireAuthorization with no policy name applies the
        // default policy to every route in the group.
        var routeGroup = app.MapGroup("/api/v{version:apiVersion}/extensions")
            .RequireAuthorization()
            .WithTags("Extensions");

        // HttpContext is passed through so the service can use the current request; the Results
        // union limits the handler to these four outcomes and lets the framework describe them in
        // endpoint metadata.
        routeGroup.MapGet("/authorizations/{project}", async Task<Results<Ok<List<string>>, BadRequest<string>, NotFound<string>, ProblemHttpResult>> (
            HttpContext context,
            string project,
            [FromServices] ExtensionsEndpointsService extensionsEndpointsService, CancellationToken cancellationToken) => await extensionsEndpointsService.GetAuthorizations(context, project, cancellationToken));

        // Takes only the project name from the route, with no environment and no HttpContext, and
        // returns the project's extensions as a sequence.
        routeGroup.MapGet("/project/{project}", async Task<Results<Ok<IEnumerable<ExtensionDto>>, BadRequest<string>, NotFound<string>, ProblemHttpResult>> (
            string project,
            [FromServices] ExtensionsEndpointsService extensionsEndpointsService, CancellationToken cancellationToken) => await extensionsEndpointsService.GetExtensionsAsync(project, cancellationToken));

        /* Fonctions Test permettant de vérifier le bon fonctionnement de l'extension */
        routeGroup.MapGet("/test/lucca/{project}/{environment}", async Task<Results<Ok<LuccaProprietesDtoApi>, BadRequest<IDictionary<string, string[]>>, NotFound<string>, ProblemHttpResult>> (
            string project, string environment,
            [FromServices] LuccaEndpointsService luccaEndpointsService, CancellationToken cancellationToken) => await luccaEndpointsService.GetLuccaAsync(new ProjectFilterDto(project, environment), cancellationToken));

        // The LuccaProprietesDtoApi body is bound from the request JSON because it is a complex
        // type with no source attribute; field errors come back as BadRequest keyed by name, while
        // UnprocessableEntity still carries a TestExtensionDto.
        routeGroup.MapPost("/test/lucca/{project}/{environment}", async Task<Results<Ok<TestExtensionDto>, BadRequest<IDictionary<string, IList<ErrorInfoDto>>>, NotFound<string>, ProblemHttpResult, UnprocessableEntity<TestExtensionDto>>> (
            string project, string environment, LuccaProprietesDtoApi luccaProperties,
            [FromServices] LuccaEndpointsService luccaEndpointsService, CancellationToken cancellationToken) => await luccaEndpointsService.SetLuccaAsync(new ProjectFilterDto(project, environment), luccaProperties, cancellationToken))
            .RequireAuthorization("ExtensionsWrite");

        // Its result union has no NotFound, so a missing target can only surface as BadRequest or
        // a problem response.
        routeGroup.MapGet("/test/lucca/{project}/{environment}/{codeArticle}", async Task<Results<Ok<TestExtensionDto>, BadRequest<IDictionary<string, string[]>>, ProblemHttpResult>> (
            string project, string environment,
            [FromServices] LuccaEndpointsService luccaEndpointsService, CancellationToken cancellationToken) => await luccaEndpointsService.TestLuccaAsync(new ProjectFilterDto(project, environment), cancellationToken));
            
        // Reads XRPFlex properties for one project and environment, mirroring the Lucca read
        // route.
        routeGroup.MapGet("/test/xrpflex/{project}/{environment}", async Task<Results<Ok<XRPFlexProprietesDtoApi>, BadRequest<IDictionary<string, string[]>>, NotFound<string>, ProblemHttpResult>> (
            string project, string environment,
            [FromServices] XRPFlexEndpointsService XRPFlexEndpointsService, CancellationToken cancellationToken) => await XRPFlexEndpointsService.GetXRPFlexAsync(new ProjectFilterDto(project, environment), cancellationToken));
            
        // Writes XRPFlex properties from the JSON body; the caller must satisfy both the group's
        // default policy and ExtensionsWrite.
        routeGroup.MapPost("/test/xrpflex/{project}/{environment}", async Task<Results<Ok<TestExtensionDto>, BadRequest<IDictionary<string, IList<ErrorInfoDto>>>, NotFound<string>, ProblemHttpResult, UnprocessableEntity<TestExtensionDto>>> (
            string project, string environment, XRPFlexProprietesDtoApi xrpProperties,
            [FromServices] XRPFlexEndpointsService XRPFlexEndpointsService, CancellationToken cancellationToken) => await XRPFlexEndpointsService.SetXRPFlexAsync(new ProjectFilterDto(project, environment), xrpProperties, cancellationToken))
            .RequireAuthorization("ExtensionsWrite");

        // Runs the XRPFlex test and returns a TestExtensionDto, with no NotFound outcome in its
        // union.
        routeGroup.MapGet("/test/xrpflex/{project}/{environment}/{codeArticle}", async Task<Results<Ok<TestExtensionDto>, BadRequest<IDictionary<string, string[]>>, ProblemHttpResult>> (
            string project, string environment,
            [FromServices] XRPFlexEndpointsService XRPFlexEndpointsService, CancellationToken cancellationToken) => await XRPFlexEndpointsService.TestXRPFlexAsync(new ProjectFilterDto(project, environment), cancellationToken));
        
        // Reads Talneria properties for one project and environment through
        // TalneriaEndpointsService.
        routeGroup.MapGet("/test/talneria/{project}/{environment}", async Task<Results<Ok<TalneriaProprietesDtoApi>, BadRequest<IDictionary<string, string[]>>, NotFound<string>, ProblemHttpResult>> (
            string project, string environment,
            [FromServices] TalneriaEndpointsService talneriaEndpointsService, CancellationToken cancellationToken) => await talneriaEndpointsService.GetTalneriaAsync(new ProjectFilterDto(project, environment), cancellationToken));
            
        // Writes Talneria properties from the JSON body; as with the other writes, ExtensionsWrite
        // is required on top of the group authorization.
        routeGroup.MapPost("/test/talneria/{project}/{environment}", async Task<Results<Ok<TestExtensionDto>, BadRequest<IDictionary<string, IList<ErrorInfoDto>>>, NotFound<string>, ProblemHttpResult, UnprocessableEntity<TestExtensionDto>>> (
            string project, string environment, TalneriaProprietesDtoApi talneriaProperties,
            [FromServices] TalneriaEndpointsService talneriaEndpointsService, CancellationToken cancellationToken) => await talneriaEndpointsService.SetTalneriaAsync(new ProjectFilterDto(project, environment), talneriaProperties, cancellationToken))
            .RequireAuthorization("ExtensionsWrite");

        // Runs the Talneria test and returns a TestExtensionDto or an error result; it is the last
        // route added to the group.
        routeGroup.MapGet("/test/talneria/{project}/{environment}/{codeArticle}", async Task<Results<Ok<TestExtensionDto>, BadRequest<IDictionary<string, string[]>>, ProblemHttpResult>> (
            string project, string environment,
            [FromServices] TalneriaEndpointsService talneriaEndpointsService, CancellationToken cancellationToken) => await talneriaEndpointsService.TestTalneriaAsync(new ProjectFilterDto(project, environment), cancellationToken));
    }
}
